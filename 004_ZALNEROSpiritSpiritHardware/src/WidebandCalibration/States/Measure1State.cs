/*
 * First measurement of a tube, with IsAdult false and no prompt; it always moves on to
 * Measure2State for the same tube.
 */
namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration.States
{
    internal class Measure1State : IState
    {
        public Measure1State(int tube)
        {
            Tube = tube;
        }

        public bool IsAdult => false;

        public bool IsDone => false;

        public bool Prompt => false;

        public int Tube { get; }

        public IState NextState()
        {
            return new Measure2State(Tube);
        }
    }
}
