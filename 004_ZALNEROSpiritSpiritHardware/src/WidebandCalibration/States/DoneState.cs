/*
 * Final calibration state: IsDone is true, NextState returns null, the tube is 0 and there is no
 * prompt.
 */
namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration.States
{
    internal class DoneState : IState
    {
        public bool IsAdult => false;

        public int Tube => 0;

        public bool Prompt => false;

        public IState NextState()
        {
            return null;
        }

        public bool IsDone => true;
    }
}
