// Stands in for the ZALNERO.Common.License library: the licence contract and its module enums.
namespace ZALNERO.Common.License
{
    using ZALNERO.Common.License.Enumerators;

    public interface ILicense
    {
        bool IsLicensed(Types module, Types features);

        bool IsLicensedGeneral(GeneralTypes module, GeneralTypes features);

        bool SetLicenseKey(string licenseKey);

        string GetLicenseKey();
    }
}

namespace ZALNERO.Common.License.Enumerators
{
    /// <summary>
    /// Licensed modules; the project names none.
    /// </summary>
    public enum Types
    {
    }

    public enum GeneralTypes
    {
        Dratelio_Demo
    }
}
