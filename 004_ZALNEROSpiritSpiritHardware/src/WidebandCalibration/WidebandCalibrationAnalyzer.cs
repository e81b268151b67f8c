using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using MathNet.Numerics.IntegralTransforms;
using ZALNERO.Common.GeneralHardware.Impedance.Calibration;
using ZALNERO.Spirit.SpiritHardware.Properties;

namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration
{
    /// <summary>
    /// Computes the wideband calibration of one probe size from its responses in the closed
    /// reference tubes. The probe is taken as a source pressure Ps behind a source impedance Zs, so
    /// tube i with admittance Yi gives the pressure Pi = Ps / (1 + Zs·Yi). Ps and Zs are fitted by
    /// least squares over the tubes at each frequency.
    /// </summary>
    public class WidebandCalibrationAnalyzer
    {
        /// <summary>
        /// Ratio of the specific heats of air.
        /// </summary>
        private const double HeatRatio = 1.4;

        private const double PrandtlNumber = 0.71;

        /// <summary>
        /// Specific gas constant of dry air, J/(kg·K).
        /// </summary>
        private const double GasConstant = 287.05;

        private const double SeaLevelPressure = 101325;

        private const double ZeroCelsius = 273.15;

        private readonly WidebandCalibrationParameters parameters;

        public WidebandCalibrationAnalyzer(WidebandCalibrationParameters parameters)
        {
            this.parameters = parameters;
        }

        /// <summary>
        /// Calibrates from one response per tube, each made of NumberOfBlocks blocks of equal size
        /// that are averaged to one sample each.
        /// </summary>
        /// <param name="waveForm">The responses, one per tube in the order of WaveGuideLengths.</param>
        /// <param name="temperature">Air temperature in degrees Celsius.</param>
        /// <param name="altitude">Altitude in metres above sea level.</param>
        /// <param name="isAdult">The probe size; both sizes are calibrated in the same tubes.</param>
        public IWBCalibrationResult DoCalibration(double[][] waveForm, double temperature, double altitude, bool isAdult)
        {
            var kelvin = temperature + ZeroCelsius;
            var speedOfSound = 331.3 * Math.Sqrt(kelvin / ZeroCelsius);
            var density = SeaLevelPressure * Math.Pow(1 - 2.25577e-5 * altitude, 5.25588) / (GasConstant * kelvin);
            // Sutherland's law
            var viscosity = 1.458e-6 * Math.Pow(kelvin, 1.5) / (kelvin + 110.4);
            var radius = parameters.WaveGuideRadius;
            var area = Math.PI * radius * radius;
            var characteristicImpedance = density * speedOfSound / area;

            var bins = parameters.NumberOfBlocks / 2;
            var frequencies = new double[bins];
            frequencies.ConvertInPlaceFromPrevious(0, f => f + (double)parameters.SampleFrequency / parameters.NumberOfBlocks);

            var micGain = double.Parse(Resources.WideBandMicGain, CultureInfo.InvariantCulture);
            var pressures = waveForm.Select(response => GetSpectrum(response, micGain)).ToArray();
            var waveGuides = frequencies.Select(f => GetWaveGuide(f, radius, density, speedOfSound, viscosity)).ToArray();
            // A closed tube takes no flow at 0 Hz, so its admittance there is 0.
            var admittances = parameters.WaveGuideLengths
                .Select(length => waveGuides.Select((w, k) => k == 0 ? Complex.Zero : Complex.Tanh(w.Propagation * length) / w.Impedance).ToArray())
                .ToArray();

            // Least squares of Ps - Zs·Ui = Pi with Ui = Pi·Yi, from its normal equations.
            var tubes = parameters.NumberOfTubes;
            var u = pressures.Select((p, i) => p.Select((value, k) => value * admittances[i][k]).ToArray()).ToArray();
            var sumP = pressures.Flatten().Sum4().ToArray();
            var sumU = u.Flatten().Sum4().ToArray();
            var sumUU = u.Select(row => row.Select(value => new Complex(value.Magnitude * value.Magnitude, 0)).ToArray()).ToArray().Flatten().Sum4().ToArray();
            var sumUP = u.Select((row, i) => row.Select((value, k) => Complex.Conjugate(value) * pressures[i][k]).ToArray()).ToArray().Flatten().Sum4().ToArray();

            var sourcePressure = new Complex[bins];
            var sourceImpedance = new Complex[bins];
            for (var k = 0; k < bins; k++)
            {
                var determinant = tubes * sumUU[k] - sumU[k] * Complex.Conjugate(sumU[k]);
                // Where the tubes leave Zs undetermined, as at 0 Hz, Zs is 0 and Ps the mean pressure.
                if (determinant == Complex.Zero)
                {
                    sourcePressure[k] = sumP[k] / tubes;
                    continue;
                }

                sourcePressure[k] = (sumUU[k] * sumP[k] - sumU[k] * sumUP[k]) / determinant;
                sourceImpedance[k] = (Complex.Conjugate(sumU[k]) * sumP[k] - tubes * sumUP[k]) / determinant;
            }

            // The errors leave out 0 Hz, where a closed tube has no finite impedance.
            var zx = pressures.Select(p => p.ZipThree(sourcePressure, sourceImpedance, (pi, ps, zs) => zs * pi / (ps - pi)).Skip(1).ToArray()).ToArray();
            var zi = admittances.Select(y => y.Skip(1).Select(value => 1 / value).ToArray()).ToArray();
            var ri = zi.Select(z => z.Select(value => (value - characteristicImpedance) / (value + characteristicImpedance)).ToArray()).ToArray();
            var error = zx.Select((z, i) => z.Zip(zi[i], (measured, ideal) => (measured - ideal) / (measured + ideal)).ToArray()).ToArray();
            var errors = error.Select(e => e.Select((value, k) => new Point2D(frequencies[k + 1], value.Magnitude)).ToArray()).ToArray();
            var maxError = error.SelectMany(e => e).Max(value => value.Magnitude);

            // The incident pressure that goes into a reflectionless load, and the source reflectance.
            var incident = sourcePressure.Zip(sourceImpedance, (ps, zs) => ps * characteristicImpedance / (zs + characteristicImpedance)).ToArray();
            var reflectance = sourceImpedance.Select(zs => (zs - characteristicImpedance) / (zs + characteristicImpedance)).ToArray();
            float incidentScale, reflectanceScale;
            var incidentValues = ToShorts(GetResponse(incident), out incidentScale);
            var reflectanceValues = ToShorts(GetResponse(reflectance), out reflectanceScale);

            return new WidebandCalibrationResult(
                incidentValues, incidentScale, reflectanceValues, reflectanceScale, (float)maxError,
                sourceImpedance, errors, zx, zi, ri, error);
        }

        /// <summary>
        /// The spectrum of the averaged response, in pressure, from 0 Hz up to below half the
        /// sample frequency.
        /// </summary>
        private Complex[] GetSpectrum(double[] response, double micGain)
        {
            var blocks = parameters.NumberOfBlocks;
            var blockSize = response.Length / blocks;
            if (blockSize == 0 || response.Length % blocks != 0)
                throw new InvalidDataException($"A response of {response.Length} values does not make {blocks} blocks");

            var samples = response.Sum(blockSize).Select(sum => new Complex(sum / blockSize / micGain, 0)).ToArray();
            Fourier.Forward(samples, FourierOptions.Matlab);
            return samples.Take(blocks / 2).ToArray();
        }

        /// <summary>
        /// Characteristic impedance and propagation constant of the tube with viscous and thermal
        /// wall losses (low reduced frequency model): series impedance jωρ / (A·(1 - G(kv·a))) and
        /// shunt admittance jωA / (ρc²)·(1 + (γ - 1)·G(kt·a)), with G(x) = 2·J1(x) / (x·J0(x)).
        /// </summary>
        private static (Complex Impedance, Complex Propagation) GetWaveGuide(double frequency, double radius, double density, double speedOfSound, double viscosity)
        {
            if (frequency == 0)
                return (Complex.Zero, Complex.Zero);

            var omega = 2 * Math.PI * frequency;
            var area = Math.PI * radius * radius;
            var viscous = radius * Complex.Sqrt(new Complex(0, -omega * density / viscosity));
            var thermal = viscous * Math.Sqrt(PrandtlNumber);
            var series = new Complex(0, omega * density) / (area * (1 - WallFunction(viscous)));
            var shunt = new Complex(0, omega * area / (density * speedOfSound * speedOfSound)) * (1 + (HeatRatio - 1) * WallFunction(thermal));
            return (Complex.Sqrt(series / shunt), Complex.Sqrt(series * shunt));
        }

        private static Complex WallFunction(Complex x)
        {
            return 2 * Bessel.BesselJ(1, x) / (x * Bessel.BesselJ(0, x));
        }

        /// <summary>
        /// The real time response of a spectrum given from 0 Hz up to below half the sample
        /// frequency; the bin at half the sample frequency is 0.
        /// </summary>
        private Complex[] GetResponse(Complex[] spectrum)
        {
            var samples = new Complex[parameters.NumberOfBlocks];
            samples[0] = spectrum[0];
            for (var k = 1; k < spectrum.Length; k++)
            {
                samples[k] = spectrum[k];
                samples[samples.Length - k] = Complex.Conjugate(spectrum[k]);
            }

            Fourier.Inverse(samples, FourierOptions.Matlab);
            return samples;
        }

        /// <summary>
        /// The real parts as shorts; each value is the short times the scale.
        /// </summary>
        private static short[] ToShorts(Complex[] values, out float scale)
        {
            var max = values.Max(value => Math.Abs(value.Real));
            var step = max > 0 ? max / short.MaxValue : 1;
            scale = (float)step;
            return values.Select(value => (short)Math.Round(value.Real / step)).ToArray();
        }
    }
}
