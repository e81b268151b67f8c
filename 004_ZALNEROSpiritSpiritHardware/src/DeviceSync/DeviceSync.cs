/*
 * Minimal IDeviceSync that builds a PatientList from the given file handler and has no combined
 * protocol list. It raises DataTransferEvent when NotifyDataTransferEvent is called. With the
 * second constructor, it also re-raises the event each time the other sync object raises its own.
 */
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.GeneralHardware.DeviceSync;

namespace ZALNERO.Spirit.SpiritHardware.DeviceSync
{
    public class DeviceSync : IDeviceSync
    {
        private readonly PatientList patientList;
        public DeviceSync(IFileHandler fileHandler)
        {
            patientList = new PatientList(fileHandler);
        }
          public DeviceSync(IFileHandler fileHandler, IDeviceSync deviceSync)
        {
            patientList = new PatientList(fileHandler);
            // No matching unsubscribe exists in this class, so the other sync object keeps a
            // reference to this instance.
            deviceSync.DataTransferEvent += DeviceSyncOnDataTransferEvent;
        }

        private void DeviceSyncOnDataTransferEvent()
        {
            DataTransferEvent?.Invoke();
        }

        public IPatientList PatientList => patientList;

        /// <summary>
        /// Always null, so callers must cope with a missing combined protocol list.
        /// </summary>
        public ICombinedProtocolList CombinedProtocolList => null;

        public event DataTransferDelegate DataTransferEvent;

        public void NotifyDataTransferEvent()
        {
            DataTransferEvent?.Invoke();    
        }
    }
}
