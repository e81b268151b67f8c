// Stands in for the instrument's wideband impedance hardware. The probe responses it plays back
// are text files in the folder Wideband of the instrument's folder, one file per probe size and
// tube: Infant1.txt .. Infant4.txt and Adult1.txt .. Adult4.txt. Each line of a file is one data
// packet: the response values as invariant-culture numbers separated by white space, sent as
// little-endian 32-bit floats. The calibration tables sent to the signal processor are recorded
// in WidebandDspTables.
namespace Stubs.Instrument
{
    using System.Collections.Generic;
    using System.IO;

    using ZALNERO.Common.GeneralHardware.Impedance;

    public partial class FolderInstrument
    {
        public const string WidebandFolder = "Wideband";

        /// <summary>
        /// The tables sent to the signal processor, in the order they were sent.
        /// </summary>
        public IList<WidebandDspTable> WidebandDspTables { get; } = new List<WidebandDspTable>();

        /// <summary>
        /// WidebandImpedance is supported when the instrument's folder holds the folder Wideband.
        /// </summary>
        private bool GetWidebandFeatureSupported(string name)
        {
            return name == "WidebandImpedance" && Directory.Exists(Path.Combine(this.folder, WidebandFolder));
        }

        /// <summary>
        /// A new low-level wideband calibration for IWidebandCalibrationLowLevel when supported, else
        /// the default.
        /// </summary>
        private T CreateWidebandMeasurement<T>()
        {
            var supported = typeof(T) == typeof(IWidebandCalibrationLowLevel) && this.GetWidebandFeatureSupported("WidebandImpedance");
            return supported
                       ? (T)(object)new FolderWidebandCalibration(Path.Combine(this.folder, WidebandFolder), this.WidebandDspTables)
                       : default(T);
        }
    }
}
