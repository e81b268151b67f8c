// Stands in for the instrument's low-level wideband calibration measurement: plays back the probe
// responses of the instrument's Wideband folder (layout in FolderInstrument.Wideband.cs) and
// records the tables sent to the signal processor.
namespace Stubs.Instrument
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    using ZALNERO.Common.GeneralHardware;
    using ZALNERO.Common.GeneralHardware.Impedance;

    public class FolderWidebandCalibration : IWidebandCalibrationLowLevel
    {
        private readonly string folder;
        private readonly IList<WidebandDspTable> dspTables;
        private int infantMeasurements;
        private int adultMeasurements;

        public FolderWidebandCalibration(string folder, IList<WidebandDspTable> dspTables)
        {
            this.folder = folder;
            this.dspTables = dspTables;
        }

        public event Action<byte[]> NewData = data => { };

        /// <summary>
        /// Never raised: playing back files cannot fail part way.
        /// </summary>
        public event EndMeasurementDelegate EndMeasurement = errorCode => { };

        /// <summary>
        /// A new calibration begins again with tube 1 of each size.
        /// </summary>
        public void Start()
        {
            this.infantMeasurements = this.adultMeasurements = 0;
        }

        public void Stop()
        {
        }

        /// <summary>
        /// Measures the next tube of the size: each packet of its file is raised as NewData before
        /// the call returns. A missing file gives one empty packet.
        /// </summary>
        public void StartSingle(bool isAdult)
        {
            var tube = isAdult ? ++this.adultMeasurements : ++this.infantMeasurements;
            var file = Path.Combine(this.folder, (isAdult ? "Adult" : "Infant") + tube + ".txt");
            var packets = File.Exists(file)
                              ? File.ReadAllLines(file).Where(line => line.Trim().Length > 0)
                              : new[] { string.Empty };

            foreach (var packet in packets.ToList())
            {
                var values = packet.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                    .Select(value => float.Parse(value, CultureInfo.InvariantCulture));
                this.NewData(values.SelectMany(BitConverter.GetBytes).ToArray());
            }
        }

        public void SendIncidentDataToDsp(bool largeDiameter, short[] data, float scale)
        {
            this.dspTables.Add(new WidebandDspTable("Incident", largeDiameter, data, scale));
        }

        public void SendReflectanceDataToDsp(bool largeDiameter, short[] data, float scale)
        {
            this.dspTables.Add(new WidebandDspTable("Reflectance", largeDiameter, data, scale));
        }
    }

    /// <summary>
    /// A calibration table as the signal processor received it.
    /// </summary>
    public class WidebandDspTable
    {
        public WidebandDspTable(string kind, bool largeDiameter, short[] data, float scale)
        {
            this.Kind = kind;
            this.LargeDiameter = largeDiameter;
            this.Data = data;
            this.Scale = scale;
        }

        /// <summary>
        /// Incident or Reflectance.
        /// </summary>
        public string Kind { get; }

        public bool LargeDiameter { get; }

        public short[] Data { get; }

        public float Scale { get; }
    }
}
