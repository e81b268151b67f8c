namespace ZALNERO.Spirit.SpiritHardware.Extentions
{
    internal static class DratelioCommunicationExtensions
    {
        /// <summary>
        /// Treats a missing object or not being in Dratelio mode as success. Only in Dratelio mode
        /// does the result depend on StartCalibrationMode.
        /// </summary>
        internal static bool TryDratelioConnect(this DratelioCommunication dratelioCommunication)
        {
            if (dratelioCommunication == null) return true;
            if (dratelioCommunication.IsDratelioMode())
            {
                return dratelioCommunication.StartCalibrationMode();
            }
            return true;
        }
    }
}
