/*
 * Second measurement of a tube, with IsAdult true; it ends calibration after tube 3 and otherwise
 * prompts for the next tube.
 */
namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration.States
{
    internal class Measure2State : IState
    {
        public Measure2State(int tube)
        {
            Tube = tube;
        }

        public bool IsAdult => true;

        public bool IsDone => false;

        public bool Prompt => false;

        public int Tube { get; }

        public IState NextState()
        {
            // Tube 2 leads to PromptState(3), and tube 3 leads to DoneState.
            return Tube == 3 ? new DoneState() : (IState)new PromptState(Tube + 1);
        }
    }
}
