/*
 * Hands out one cached IDeviceSync and rebuilds it whenever a different hardware object is passed
 * in. A new instance is one of three things: the hardware's own sync, a disconnected placeholder,
 * or, for Evrovex, a compatibility wrapper around the hardware's sync when ISupportRequest does
 * not confirm IPatientList.NewPatient.
 */
using ZALNERO.Common.CommonTools.ConstructionTools;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.GeneralHardware.DeviceSync;
using ZALNERO.Spirit.SpiritHardware.Disconnected;
using Seldavex.Common.HardwareTools.Extentions;

namespace ZALNERO.Spirit.SpiritHardware.DeviceSync
{
    internal class DeviceSyncFactory
    {
        private readonly SingleInstanceManager<IDeviceSync> deviceSyncManager;
        private readonly Company company;
        private IGeneralHardware hardware;
        /// <summary>
        /// Created only for Evrovex, so for other companies it stays null and a missing hardware or
        /// sync makes creation return null.
        /// </summary>
        private readonly DisconnectedDeviceSync disconnectedDeviceSync;

        public DeviceSyncFactory(Company company)
        {
            this.company = company;
            if (company == Company.Evrovex)
            {
                disconnectedDeviceSync = new DisconnectedDeviceSync();
            }
            // The manager is given the private parameterless factory, which reads the hardware
            // field, so that field must be set before GetInstance.
            deviceSyncManager = new SingleInstanceManager<IDeviceSync>(CreateDeviceSync);
        }

        public IDeviceSync CreateDeviceSync(IGeneralHardware newHardware)
        {
            // Interface operands compare by reference: the same hardware again returns the cached
            // sync, while a different object, including null, drops it.
            if (hardware != newHardware) deviceSyncManager.Reset();
            // Assigned before GetInstance because the factory method reads this field.
            hardware = newHardware;
            return deviceSyncManager.GetInstance();
        }

        public void Reset()
        {
            deviceSyncManager.Reset();
        }

        private IDeviceSync CreateDeviceSync()
        {
            var sync = hardware.SafeGetInterface<IDeviceSync>();
            // No hardware or no sync interface falls back to the disconnected placeholder.
            if (hardware == null || sync == null) return disconnectedDeviceSync;
            if (company != Company.Evrovex) return sync;
            // A hardware object without ISupportRequest counts as failing this check.
            var isSiemens = hardware.SafeGetInterface<ISupportRequest>()?.HasMethod<IPatientList>(nameof(IPatientList.NewPatient), 1) ?? false;
            // Hardware failing the check gets its patient list routed through PatientList1Wrapper.
            if (isSiemens == false)
            {
                IDeviceSync compatibelSync = new DeviceSyncCompatibilityWrapper(sync);
                return compatibelSync;
            }
            return sync;
        }
    }
}
