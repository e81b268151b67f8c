/*
 * Implements IGeneralHardware for one USB device. It pairs a standard communication channel with a
 * remote-control client that builds proxies for the exported interface types of the
 * general-hardware and license assemblies. Connect opens the channel, runs the company-specific
 * handshake, and fetches the remote root object. It then puts that object into the configured PC
 * control mode and takes its IGeneralHardware interface; Disconnect and HardwareConnectionLost
 * clear that state again. A null hardware field marks the disconnected state, and connectionLock
 * guards connect, disconnect and the Connected check. GetInterface answers a few types locally and
 * forwards the rest to the device proxies.
 */
namespace ZALNERO.Spirit.SpiritHardware
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Threading;

    using Seldavex.Common.HardwareTools.Extentions;

    using ZALNERO.Common.CommonTools.CollectionTools;
    using ZALNERO.Common.CommunicationTools;
    using ZALNERO.Common.GeneralHardware;
    using ZALNERO.Common.GeneralHardware.Audiometer;
    using ZALNERO.Common.GeneralHardware.Auxiliary;
    using ZALNERO.Common.GeneralHardware.DeviceSync;
    using ZALNERO.Common.GeneralHardware.Impedance.Calibration;
    using ZALNERO.Common.InterfaceRemoteControl;
    using ZALNERO.Common.StandardCommunication;
    using ZALNERO.Common.UsbCommunication;
    using ZALNERO.Spirit.SpiritHardware.DeviceSync;
    using ZALNERO.Common.StandardCommunication.Tools;
    using ZALNERO.Common.License;
    using ZALNERO.Common.AutoRemoteStub;
    using ZALNERO.Spirit.SpiritHardware.Disconnected;
    using ZALNERO.Spirit.SpiritHardware.Extentions;
    using ZALNERO.Spirit.SpiritHardware.WidebandCalibration;

    using AudiometerConstants = ZALNERO.Common.GeneralHardware.Audiometer.Constants; 
    using PcControlMode = ZALNERO.Common.InterfaceRemoteControl.PcControlMode;

    internal sealed class SpiritHardware : IGeneralHardware, ICommunicationControl, IPcControlMode
    {
        public event ConnectionLostDelegate ConnectionLost = () => { };
        public event CommunicationChangedDelegate CommunicationChangedDelegate = hardware => { };
        public event ConnectionEstablishedDelegate ConnectionEstablished = () => { };

        /// <summary>
        /// Replaceable through the Communication setter. That setter changes only this field; the
        /// remote-control client keeps the channel it was constructed with.
        /// </summary>
        private IStandardCommunication communication;

        private readonly RemoteControlClientSide remoteControlClient;
        private IMasterInterface master;
        
        private ISupportRequest supportRequest;
        private IGeneralHardware hardware;
        /// <summary>
        /// Sent to the device on every Connect. TrySetPcControlMode can change it while
        /// disconnected, and the new value then applies at the next Connect.
        /// </summary>
        private PcControlMode pcControlMode;

        private readonly object connectionLock = new object();

        private readonly ImageFilesTransfer imageFilesTransfer;
        private readonly ILicense disconnectedLicense;
        private readonly bool setClockOnConnect;
        private readonly DeviceSyncFactory deviceSyncFactory;

        /// <summary>
        /// True only between a Connect that used IndependentNoAutoShutdown and the next Disconnect.
        /// Disconnect stops a running measurement only when this is true.
        /// </summary>
        private bool inPcControlMode;

        private readonly DratelioCommunication dratelioCommunication;

        /// <summary>
        /// A type is included only when its namespace equals one of these strings exactly;
        /// sub-namespaces that are not listed here are left out.
        /// </summary>
        private readonly string[] namespaces =
        {
            "ZALNERO.Common.GeneralHardware",
            "ZALNERO.Common.GeneralHardware.Audiometer",
            "ZALNERO.Common.GeneralHardware.Audiometer.Calibration",
            "ZALNERO.Common.GeneralHardware.Auxiliary",
            "ZALNERO.Common.GeneralHardware.Auxiliary.Calibration",
            "ZALNERO.Common.GeneralHardware.Calibration",
            "ZALNERO.Common.GeneralHardware.Common.Calibration",
            "ZALNERO.Common.GeneralHardware.DeviceSync",
            "ZALNERO.Common.GeneralHardware.HardwareCalibration",
            "ZALNERO.Common.GeneralHardware.Impedance",
            "ZALNERO.Common.GeneralHardware.Impedance.Calibration",
            "ZALNERO.Common.License"
        };

        /// <summary>
        /// Full type names removed from the proxy type list even though their namespaces match the
        /// list above.
        /// </summary>
        private readonly string[] exclutedInterfaces =
        {
            "ZALNERO.Common.GeneralHardware.Auxiliary.IHardwareSetup",
            "ZALNERO.Common.GeneralHardware.Auxiliary.ICodecSetup",
            "ZALNERO.Common.GeneralHardware.Auxiliary.IAudioFile",
            "ZALNERO.Common.GeneralHardware.Auxiliary.IAudioFiles",
            "ZALNERO.Common.GeneralHardware.Impedance.Calibration.IWideBandCalibration",
            "ZALNERO.Common.GeneralHardware.Impedance.Calibration.Complex",
            "ZALNERO.Common.GeneralHardware.Impedance.Calibration.CalibrationConfig",
            "ZALNERO.Common.GeneralHardware.Impedance.Calibration.CalibrationOutput",
            "ZALNERO.Common.GeneralHardware.Impedance.Calibration.TubeData",
            "ZALNERO.Common.GeneralHardware.Impedance.Calibration.EarTip",
            "ZALNERO.Common.GeneralHardware.Impedance.Calibration.AirVec",
            "ZALNERO.Common.GeneralHardware.Calibration.ICalibrationNode2"
        };

        public SpiritHardware(int pid, IEnumerable<Type> additionalTypes = null, IStandardCommunication overrideCommunication = null)
        {
            this.ProductId = pid;
            // Keeps only the top four bits. For example, 0x4001 gives 0x4000, 0x101A gives 0x1000,
            // and 0x7 gives 0.
            var companyId = (Company) (pid & 0xf000);

            if (companyId == Company.Evrovex)
            {
                this.imageFilesTransfer = new ImageFilesTransfer();
                this.disconnectedLicense = new DisconnectedLicense();
            }

            // Throws ArgumentOutOfRangeException for company bits other than the three handled in
            // FindDefaultPcControlMode, so such pids cannot be constructed at all.
            this.pcControlMode = FindDefaultPcControlMode(companyId);
            this.setClockOnConnect = companyId == Company.Dratelio || companyId == Company.Evrovex;

            this.communication = overrideCommunication ?? GetUsbCommunication(pid);
            // Both this and the device's own ConnectionLost event, subscribed in Connect, lead to
            // HardwareConnectionLost.
            this.communication.SurpriseRemoved += this.HardwareConnectionLost;

            // Collects the public types from the two assemblies and keeps those whose namespace is
            // listed and whose full name is not excluded. Sorting by full name gives the list a
            // fixed order, independent of how GetExportedTypes returns the types.
            var interfaces = new[]
                                 {
                                     typeof (IGeneralHardware).Assembly, typeof(ILicense).Assembly
                                 }
                                .SelectMany(assembly => assembly.GetExportedTypes(),
                                            (assembly, type) => new {assembly, type})
                                .Where(a => this.namespaces.Any(test => test == a.type.Namespace))
                                .Where(a => !this.exclutedInterfaces.Contains(a.type.FullName))
                                .OrderBy(a => a.type.FullName)
                                .Select(a => a.type)
                                .ToList();

            // A null argument adds nothing; any caller-supplied types are appended after the
            // sorted list.
            additionalTypes = additionalTypes ?? new Type[0];
            interfaces.AddRange(additionalTypes);
            interfaces.Add(typeof(IEnumerable<Common.License.Enumerators.Types>)); // Must NOT be removed or obfuscated 
            this.remoteControlClient = new RemoteControlClientSide(this.communication, interfaces);

            if (companyId == Company.Dratelio)
            {
                // Only Dratelio pids get this object; for other companies the field stays null.
                this.dratelioCommunication = new DratelioCommunication(this.communication, this.remoteControlClient);
            }

            var loggerComm = new CommunicationHelper(1 << 0xd, this.communication);
            LoggerManager.CreateTraceLogger("", loggerComm).EnableLogging = true;

            this.deviceSyncFactory = new DeviceSyncFactory(companyId);
        }

        /// <summary>
        /// Queries the channel on every read; nothing is cached.
        /// </summary>
        public IList<long> DetectedHardware
        {
            get
            {
                return this.communication.FindDevices();
            }
        }

        public long Serial
        {
            get
            {
                // Keeps the low 26 bits, with mask 0x3FFFFFF. For example, a raw serial of
                // 0x4000005 reads as 5.
                return this.communication.Serial & ((1 << 26) - 1);
            }
        }

        public bool Connected
        {
            get
            {
                // Returns false without taking the lock while no hardware interface is held.
                // Otherwise the answer comes from the channel under the lock.
                if (this.hardware == null)
                {
                    return false;
                }

                lock (this.connectionLock)
                {
                    return this.communication.Connected;
                }
            }
        }

        public bool Connect(long serialnumber)
        {
            lock (this.connectionLock)
            {
                if (this.hardware != null)
                {
                    // A serial of 0 accepts whichever device is already connected; a different
                    // serial, or a dropped link, falls through to a full disconnect and reconnect.
                    if (this.hardware.Connected && (serialnumber == 0 || serialnumber == this.Serial))
                    {
                        return true;
                    }

                    // Monitor locks are re-entrant, so Disconnect can take connectionLock again
                    // here on the same thread.
                    this.Disconnect();
                }

                // From here on, each failed step returns false through DoDisconnect, which tears
                // down whatever was already set up.
                if (this.communication.Connect(serialnumber))
                {
                    try
                    {
                        // dratelioCommunication is only created for Dratelio pids. TryDratelioConnect
                        // is a null-safe extension that returns true for other companies. Any
                        // exception in this block goes to the catch and disconnects.
                        if (!this.dratelioCommunication.TryDratelioConnect())
                        {
                            return this.DoDisconnect();
                        }

                        this.remoteControlClient.Connected();
                    }
                    catch
                    {
                        return this.DoDisconnect();
                    }

                    // The root object is used right away, without a null check; only the
                    // IGeneralHardware interface fetched below is checked for null.
                    this.master = this.remoteControlClient.GetRootObject();

                    // The device must accept the configured control mode; otherwise the connection
                    // is dropped and Connect returns false.
                    if (!this.master.SetPcControlledMode(this.pcControlMode))
                    {
                        return this.DoDisconnect();
                    }

                    this.supportRequest = this.remoteControlClient.SupportRequest;
                    this.hardware = this.master.GetInterface<IGeneralHardware>();

                    if (this.hardware == null)
                    {
                        return this.DoDisconnect();
                    }

                    this.hardware.ConnectionLost += this.HardwareConnectionLost;
                    // Prefers the product string from the USB descriptor when the channel is a
                    // UsbCommunication, and otherwise asks the device.
                    this.ProductName = (this.communication as UsbCommunication)?.ProductInformation.Product ?? this.hardware.ProductName;

                    // Only Dratelio and Evrovex devices have their clock set to the PC's local
                    // time, and only if they expose IRealTimeClock.
                    if (this.setClockOnConnect)
                    {
                        var clock = this.hardware.GetInterface<IRealTimeClock>();

                        if (clock != null)
                        {
                            clock.DateTime = DateTime.Now;
                        }
                    }

                    // Raised while connectionLock is still held, so handlers run inside the lock.
                    this.ConnectionEstablished();
                    this.inPcControlMode = this.pcControlMode == PcControlMode.IndependentNoAutoShutdown;

                    return true;
                }

                // Reached when the channel itself failed to connect. hardware is already null
                // here, because any previously held interface was released by Disconnect above.
                this.hardware = null;
                return false;
            }
        }

        public void Disconnect()
        {
            lock (this.connectionLock)
            {
                // Stops a running measurement only if this session was connected in
                // IndependentNoAutoShutdown mode.
                if (this.RunningMeasurement != null && this.inPcControlMode)
                {
                    this.RunningMeasurement.Stop();
                }

                if (this.remoteControlClient.Communication.Connected)
                {
                    if (this.remoteControlClient != null)
                    {
                        this.remoteControlClient.CleanUp();
                        // The root object is fetched again after CleanUp. The device is then
                        // returned to Independent mode before the channel is closed.
                        this.master = this.remoteControlClient.GetRootObject();
                    }

                    this.master?.SetPcControlledMode(PcControlMode.Independent);
                    
                    this.communication.Disconnect();
                }

                // Cleared even if the channel was already down. The device-sync factory is reset
                // and the file handler dropped, so later calls start fresh on the next connection.
                this.master = null;
                this.hardware = null;
                this.deviceSyncFactory.Reset();

                if (this.imageFilesTransfer != null)
                {
                    this.imageFilesTransfer.FileHandler = null;
                }
            }

            // Reset outside the lock, after all teardown.
            this.inPcControlMode = false;
        }

        public ConnectionType ConnectionType => ConnectionType.Usb;

        public string ProductName { get; private set; }
        
        public int ProductId { get; }

        public T CreateMeasurement<T>()
        {
            // Returns null or default while disconnected, and also when the device raises
            // GeneralErrorException.
            if (this.hardware == null)
            {
                return default(T);
            }

            try
            {
                var measurement = this.hardware.CreateMeasurement<T>();

                // If the device provides no IWideBandCalibration2, a local implementation is built
                // on top of the connected hardware instead.
                if (typeof(T) == typeof(IWideBandCalibration2) && measurement == null)
                {
                    return (T)(object)WidebandCalibration2.Create(this.hardware);
                }

                // For audiometer measurements, the six channel and monitor properties are read
                // before returning. Their values are discarded, so only the reads themselves
                // matter.
                var audiometer = measurement as IAudiometer;

                if (audiometer == null)
                {
                    return measurement;
                }

                // ReSharper disable UnusedVariable
                var forceCalculation1 = audiometer.VirtualChannel1.HardwareChannel1;
                var forceCalculation2 = audiometer.VirtualChannel1.HardwareChannel2;
                var forceCalculation3 = audiometer.VirtualChannel2.HardwareChannel1;
                var forceCalculation4 = audiometer.VirtualChannel2.HardwareChannel2;
                var forceCalculation5 = audiometer.Monitor1;
                var forceCalculation6 = audiometer.Monitor2;
                // ReSharper restore UnusedVariable
                return measurement;
            }
            catch (GeneralErrorException)
            {
                return default(T);
            }
        }

        public IMeasurement RunningMeasurement
        {
            get
            {
                // Gives null while disconnected, or when the device reports that it is not found
                // or that the object is invalid; other exceptions propagate.
                try
                {
                    return this.hardware?.RunningMeasurement;
                }
                catch (DeviceNotFoundException)
                {
                }
                catch (ObjectInvalidException)
                {
                }

                return null;
            }
        }

        /// <summary>
        /// The order of checks matters: HardwareId, IPcControlMode, ISupportRequest and
        /// IImageFilesTransfer are answered before the connection check, so they work while
        /// disconnected.
        /// </summary>
        public T GetInterface<T>()
        {
            var typeofT = typeof (T);

            if (typeofT == typeof (HardwareId))
            {
                // Maps four product names to ids. Any other name, including a null ProductName
                // before the first connect, falls through to the lookups below.
                switch (this.ProductName)
                {
                    case "AD629": return (T)(object)HardwareId.Fit100;
                    case "AA222": return (T)(object)HardwareId.Aurical;
                    case "AC640": return (T)(object)HardwareId.Affinity;
                    case "AT235": return (T)(object)HardwareId.Astra3;
                }
            }

            if (typeofT == typeof (IPcControlMode))
            {
                return (T) (object) this;
            }

            if (typeofT == typeof (ISupportRequest))
            {
                // Null until the first successful Connect sets it.
                return (T) (object) this.supportRequest;
            }

            // Only Evrovex devices get image transfer. For every other company this returns null.
            if (typeofT == typeof (IImageFilesTransfer))
            {
                if (this.imageFilesTransfer == null)
                {
                    return default(T);
                }

                // The file handler is fetched from the device the first time this is requested. It
                // is cleared on disconnect or connection loss, so it is fetched again for each
                // connection.
                if (this.imageFilesTransfer.FileHandler == null)
                {
                    this.imageFilesTransfer.FileHandler = this.SafeGetInterface<IFileHandler>();
                }

                return (T) (object) this.imageFilesTransfer;
            }

            if (this.hardware == null)
            {
                // While disconnected, only ILicense is answered, and only for Evrovex. Every
                // other type returns null.
                if (typeofT == typeof (ILicense))
                {
                     return (T) (object) this.disconnectedLicense;
                }

                return default(T);
            }

            if (typeofT == typeof (IDeviceSync))
            {
                // Each request gets a new object from the factory, built for the current hardware.
                return (T)(object)this.deviceSyncFactory.CreateDeviceSync(this.hardware);
            }

            if (typeofT == typeof (ICommunicationControl))
            {
                return (T) (object) this;
            }

            // Everything else is looked up on the device hardware interface first, then on the
            // root object.
            return this.SafeGetInterface<T>();
        }

        public bool GetFeatureSupported(string name)
        {
            const string AudiometerFeatureBase = "IAudiometer";
            
            // The base audiometer feature and its tone and speech features are always reported as
            // supported, even while disconnected. Every other name needs a connected device that
            // confirms it.
            if (name == AudiometerFeatureBase || 
                name == AudiometerFeatureBase + ".Tone" ||
                name == AudiometerFeatureBase + ".Speech")
            {
                return true;
            }

            return this.hardware != null && this.hardware.Connected && this.hardware.GetFeatureSupported(name);
        }

        public IStandardCommunication Communication
        {
            get
            {
                return this.communication;
            }

            // Raises CommunicationChangedDelegate with the new channel after storing it.
            set
            {
                this.communication = value;
                this.CommunicationChangedDelegate(value);
            }
        }

        Common.GeneralHardware.Auxiliary.PcControlMode IPcControlMode.PcControlMode
        {
            get
            {
                // The two PcControlMode enums are converted by numeric value in both directions.
                return (Common.GeneralHardware.Auxiliary.PcControlMode)this.pcControlMode;
            }

            set
            {
                // If the device refuses the new mode, the whole connection is dropped.
                if (!this.TrySetPcControlMode(value))
                {
                    this.Disconnect();
                }
            }
        }

        public bool TrySetPcControlMode(Common.GeneralHardware.Auxiliary.PcControlMode newPcControlMode)
        {
            // If the mode is unchanged, this returns true without contacting the device.
            if (this.pcControlMode == (PcControlMode)newPcControlMode)
            {
                return true;
            }

            // Stored before asking the device, so a refused mode stays the configured value. While
            // disconnected, this method only records the mode for the next Connect and returns
            // true.
            this.pcControlMode = (PcControlMode)newPcControlMode;

            if (this.Connected && !this.master.SetPcControlledMode(this.pcControlMode))
            {
                return false;
            }

            return true;
        }

        private T SafeGetInterface<T>()
        {
            try
            {
                // Tries the hardware interface first and falls back to the root object. A
                // GeneralErrorException from either lookup gives default.
                var result = this.hardware.SafeGetInterface<T>();

                if (result != null)
                {
                    return result;
                }

                return this.master != null
                    ? this.master.GetInterface<T>()
                    : default(T);
            }
            catch (GeneralErrorException)
            {
                return default(T);
            }
        }

        /// <summary>
        /// Reached from both the channel's surprise-removal event and the device's ConnectionLost
        /// event. It clears the hardware state without closing the channel, then raises
        /// ConnectionLost.
        /// </summary>
        private void HardwareConnectionLost()
        {
            this.hardware = null;
            this.deviceSyncFactory.Reset();

            if (this.imageFilesTransfer != null)
            {
                this.imageFilesTransfer.FileHandler = null;
            }

            this.ConnectionLost();
        }

        /// <summary>
        /// Evrovex and Dratelio start in IndependentNoAutoShutdown and ValbeLia in Pc; any other
        /// company throws.
        /// </summary>
        private static PcControlMode FindDefaultPcControlMode(Company companyId)
        {
            switch (companyId)
            {
                case Company.Evrovex:
                case Company.Dratelio:
                    return PcControlMode.IndependentNoAutoShutdown;
                case Company.ValbeLia:
                    return PcControlMode.Pc;
                default:
                    throw new ArgumentOutOfRangeException(nameof(companyId));
            }
        }

        private static bool TimeoutHandler(WaitHandle waitResponse)
        {
            var t = new Stopwatch();
            t.Start();
            // Waits up to 20 seconds, then checks the handle once more without waiting. The result
            // is true if it was signalled by either check.
            var result = waitResponse.WaitOne(20000);
            t.Stop();
            return result || waitResponse.WaitOne(0);
        }

        private bool DoDisconnect()
        {
            this.Disconnect();
            return false;
        }

        /// <summary>
        /// Builds a UsbCommunication for the pid, with the timeout handler above and fixed transfer
        /// settings.
        /// </summary>
        private static IStandardCommunication GetUsbCommunication(int pid) => new UsbCommunication(pid, false)
                                                                     {
                                                                         TimeoutHandler = TimeoutHandler,
                                                                         SlowestTransferRate = 4000,
                                                                         MinimalBulkSize = 64
                                                                     };
    }
}
