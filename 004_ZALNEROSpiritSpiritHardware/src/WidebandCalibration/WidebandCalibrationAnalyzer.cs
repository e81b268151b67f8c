using System;
using ZALNERO.Common.GeneralHardware.Impedance.Calibration;

namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration
{
    /// <summary>
    /// Computes the wideband calibration from the measured tube responses. The computation is not
    /// written yet; until it is, DoCalibration throws.
    /// </summary>
    internal class WidebandCalibrationAnalyzer
    {
        private readonly WidebandCalibrationParameters parameters;

        public WidebandCalibrationAnalyzer(WidebandCalibrationParameters parameters)
        {
            this.parameters = parameters;
        }

        public IWBCalibrationResult DoCalibration(double[][] waveForm, double temperature, double altitude, bool isAdult)
        {
            throw new NotImplementedException("The wideband calibration analysis is not written yet.");
        }
    }
}
