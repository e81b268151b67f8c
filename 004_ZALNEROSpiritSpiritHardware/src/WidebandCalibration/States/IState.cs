/*
 * Declares one calibration step: adult and prompt flags, tube, completion, and its successor.
 */
namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration.States
{
    internal interface IState
    {
        bool IsAdult { get; }
        bool Prompt { get; }
        int Tube { get; }
        bool IsDone { get; }
        IState NextState();
    }
}
