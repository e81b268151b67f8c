using ZALNERO.Common.License;
using ZALNERO.Common.License.Enumerators;

namespace ZALNERO.Spirit.SpiritHardware.Disconnected
{
    /// <summary>
    /// Licence used with no device: every module is reported unlicensed except the Dratelio demo
    /// feature.
    /// </summary>
    internal class DisconnectedLicense : ILicense
    {
        public bool IsLicensed(Types module, Types features)
        {
            return false;
        }

        public bool SetLicenseKey(string licenseKeyParm)
        {
            // The key is not stored, yet the call reports success.
            return true;
        }

        public string GetLicenseKey()
        {
            return "";
        }

        public bool IsLicensedGeneral(GeneralTypes module, GeneralTypes features)
        {
            if (features == GeneralTypes.Dratelio_Demo) return true;
            return false;
        }
    }
}
