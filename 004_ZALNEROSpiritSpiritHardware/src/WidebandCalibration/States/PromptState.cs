/*
 * Prompt step for one tube: Prompt is true, and the next state is Measure1State for the same tube,
 * which gives the cycle prompt, measure 1, measure 2.
 */
namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration.States
{
    internal class PromptState : IState
    {
        public PromptState(int tube)
        {
            Tube = tube;
        }

        public bool IsAdult => false;

        public int Tube { get; }

        public bool Prompt => true;

        public bool IsDone => false;

        public IState NextState()
        {
            return new Measure1State(Tube);
        }
    }
}
