/*
 * Wraps another IDeviceSync. Its patient list is a PatientList1Wrapper built once around the
 * master's list. The combined protocol list is read from the master on every access. The master's
 * data transfer events are re-raised as this object's own.
 */
using ZALNERO.Common.GeneralHardware.DeviceSync;

namespace ZALNERO.Spirit.SpiritHardware.DeviceSync
{
    public class DeviceSyncCompatibilityWrapper : IDeviceSync
    {
        private readonly IDeviceSync master;

        /// <summary>
        /// Starts with an empty handler, so NotifyDataTransferEvent can invoke it without a null
        /// check.
        /// </summary>
        public event DataTransferDelegate DataTransferEvent = () => { };
        public DeviceSyncCompatibilityWrapper(IDeviceSync master)
        {
            this.master = master;
            PatientList = new PatientList1Wrapper(master.PatientList);
            master.DataTransferEvent += NotifyDataTransferEvent;
        }

        public IPatientList PatientList { get; }

        public ICombinedProtocolList CombinedProtocolList
        {
            get { return master.CombinedProtocolList; }
        }

        public void NotifyDataTransferEvent()
        {
            DataTransferEvent();
        }
    }
}
