// Stands in for the ZALNERO.Common.InterfaceRemoteControl library: the instrument's master
// object and its control modes.
namespace ZALNERO.Common.InterfaceRemoteControl
{
    /// <summary>
    /// Who controls the instrument. The numbers match GeneralHardware.Auxiliary.PcControlMode.
    /// </summary>
    public enum PcControlMode
    {
        Independent = 0,
        Pc = 1,
        RemoteControlled = 2,
        IndependentNoAutoShutdown = 3
    }

    /// <summary>
    /// The root object of a connected instrument.
    /// </summary>
    public interface IMasterInterface
    {
        bool SetPcControlledMode(PcControlMode mode);

        /// <summary>
        /// Returns null when the instrument has no such interface.
        /// </summary>
        T GetInterface<T>();
    }
}
