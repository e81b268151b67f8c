// Stands in for the ValbeLia.AudiometryPrivateInterface library: the contract of the instrument
// service that holds the instrument while no program uses it. No such service runs here.
namespace ValbeLia.AudiometryPrivateInterface
{
    using System.ServiceModel;

    [ServiceContract]
    public interface IPrivateInterfaceService
    {
        /// <summary>
        /// Releases the instrument, waiting up to waitTime seconds for the service to let it go.
        /// </summary>
        [OperationContract]
        void DisconnectDeviceEx(int waitTime, int deviceId);

        /// <summary>
        /// Takes the instrument back.
        /// </summary>
        [OperationContract]
        void ConnectDeviceEx(int deviceId);
    }
}
