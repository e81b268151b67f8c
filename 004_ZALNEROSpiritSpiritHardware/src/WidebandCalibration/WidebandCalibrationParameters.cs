/*
 * Immutable wideband calibration settings, with a factory for the Spirit values: four waveguide
 * lengths, radius 0.002, sample frequency 22050, four tubes and 1024 blocks.
 */
namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration
{
    public class WidebandCalibrationParameters
    {
        /// <summary>
        /// Stored as passed, so a caller holding the same array can still change its contents.
        /// </summary>
        public double[] WaveGuideLengths { get; }

        public double WaveGuideRadius { get; }

        public int SampleFrequency { get; }

        public int NumberOfTubes { get; }

        public int NumberOfBlocks { get; }

        public WidebandCalibrationParameters(double[] waveGuideLengths, double waveGuideRadius, int sampleFrequency, int numberOfTubes, int numberOfBlocks)
        {
            WaveGuideLengths = waveGuideLengths;
            WaveGuideRadius = waveGuideRadius;
            SampleFrequency = sampleFrequency;
            NumberOfTubes = numberOfTubes;
            NumberOfBlocks = numberOfBlocks;
        }

        public static WidebandCalibrationParameters GetSpiritParameters()
        {
            var waveGuideLengths = new[] {0.012, 0.0145, 0.0175, 0.02};
            var waveGuideRadius = 0.002;
            var numberOfBlocks = 1024;

            // NumberOfTubes is 4, matching the four waveguide lengths above.
            var calibrationParameters = new WidebandCalibrationParameters(waveGuideLengths, waveGuideRadius, 22050, 4, numberOfBlocks);
            return calibrationParameters;
        }
    }
}
