// Stands in for the instrument (the USB device): the folder named by the environment variable
// SPIRIT_INSTRUMENT_DIR is one attached instrument, whose file system is that folder.
namespace Stubs.Instrument
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using ZALNERO.Common.GeneralHardware;
    using ZALNERO.Common.GeneralHardware.Auxiliary;
    using ZALNERO.Common.GeneralHardware.DeviceSync;
    using ZALNERO.Common.InterfaceRemoteControl;

    using PcControlMode = ZALNERO.Common.InterfaceRemoteControl.PcControlMode;

    /// <summary>
    /// The attached instrument: its master object and the interfaces it answers.
    /// </summary>
    public partial class FolderInstrument : IMasterInterface, IGeneralHardware, IRealTimeClock, IPlatformSettings
    {
        public const string FolderSetting = "SPIRIT_INSTRUMENT_DIR";

        private static readonly Dictionary<string, FolderInstrument> attached = new Dictionary<string, FolderInstrument>();

        private readonly string folder;
        private readonly FolderFileHandler fileHandler;
        private readonly HashSet<PlatformFeature> disabledFeatures = new HashSet<PlatformFeature>();
        private TimeSpan clockOffset;

        private FolderInstrument(string folder, long serial)
        {
            this.folder = folder;
            this.Serial = serial;
            this.fileHandler = new FolderFileHandler(folder);
        }

        public event ConnectionLostDelegate ConnectionLost = () => { };

        /// <summary>
        /// The mode the instrument was last set to.
        /// </summary>
        public PcControlMode PcControlMode { get; private set; }

        /// <summary>
        /// Instruments are numbered from 1 in the order their folders are first found.
        /// </summary>
        public long Serial { get; }

        public bool Connected => Directory.Exists(this.folder);

        /// <summary>
        /// The instrument is named after its folder.
        /// </summary>
        public string ProductName => Path.GetFileName(this.folder);

        public IList<long> DetectedHardware => new List<long> { this.Serial };

        /// <summary>
        /// The instrument runs no measurements.
        /// </summary>
        public IMeasurement RunningMeasurement => null;

        DateTime IRealTimeClock.DateTime
        {
            get { return DateTime.Now + this.clockOffset; }
            set { this.clockOffset = value - DateTime.Now; }
        }

        /// <summary>
        /// The instrument of the folder SPIRIT_INSTRUMENT_DIR names, or null when it is unset or the
        /// folder does not exist. The same folder gives the same instrument.
        /// </summary>
        public static FolderInstrument Find()
        {
            var setting = Environment.GetEnvironmentVariable(FolderSetting);

            if (string.IsNullOrEmpty(setting) || !Directory.Exists(setting))
            {
                return null;
            }

            var folder = Path.GetFullPath(setting).TrimEnd(Path.DirectorySeparatorChar);

            lock (attached)
            {
                FolderInstrument instrument;

                if (!attached.TryGetValue(folder, out instrument))
                {
                    instrument = new FolderInstrument(folder, attached.Count + 1);
                    attached.Add(folder, instrument);
                }

                return instrument;
            }
        }

        public bool SetPcControlledMode(PcControlMode mode)
        {
            this.PcControlMode = mode;
            return true;
        }

        /// <summary>
        /// The file handler for IFileHandler, the device sync (or null) for IDeviceSync, this object
        /// for the interfaces it implements, else null.
        /// </summary>
        public T GetInterface<T>()
        {
            var answer = typeof(T) == typeof(IFileHandler) ? this.fileHandler : typeof(T) == typeof(IDeviceSync) ? this.GetDeviceSync() : (object)this;
            return answer is T ? (T)answer : default(T);
        }

        public bool Connect(long serialnumber)
        {
            return this.Connected && (serialnumber == 0 || serialnumber == this.Serial);
        }

        /// <summary>
        /// The link is dropped by UsbCommunication; the instrument itself holds nothing.
        /// </summary>
        public void Disconnect()
        {
        }

        /// <summary>
        /// The instrument offers the wideband calibration measurement only.
        /// </summary>
        public T CreateMeasurement<T>()
        {
            return this.CreateWidebandMeasurement<T>();
        }

        /// <summary>
        /// The instrument's only measurement feature is WidebandImpedance.
        /// </summary>
        public bool GetFeatureSupported(string name)
        {
            return this.GetWidebandFeatureSupported(name);
        }

        public bool IsEnabled(PlatformFeature feature)
        {
            return !this.disabledFeatures.Contains(feature);
        }

        public void EnableFeature(PlatformFeature feature, bool enable)
        {
            if (enable)
            {
                this.disabledFeatures.Remove(feature);
            }
            else
            {
                this.disabledFeatures.Add(feature);
            }
        }
    }
}
