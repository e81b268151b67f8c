// Stands in for the Seldavex.Common.HardwareTools library: null-safe interface lookup on hardware.
namespace Seldavex.Common.HardwareTools.Extentions
{
    using ZALNERO.Common.GeneralHardware;

    public static class GeneralHardwareExtensions
    {
        /// <summary>
        /// The hardware's interface T, or null when the hardware is null or has none.
        /// </summary>
        public static T SafeGetInterface<T>(this IGeneralHardware hardware)
        {
            return hardware == null ? default(T) : hardware.GetInterface<T>();
        }
    }
}
