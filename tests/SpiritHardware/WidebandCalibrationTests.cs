/*
 * Tests wideband calibration against tube responses synthesised from a known source: a pressure
 * P(k) delayed by 20 samples and an impedance Zs(k) loading four closed 2 mm radius tubes with
 * wall losses. The analyser must recover Zs, incident pressure and reflectance. On a connected
 * instrument, Start and four Continue calls send tables for both probes, or none when a response
 * is corrupted or a tube gets two packets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using MathNet.Numerics.IntegralTransforms;
using Stubs.Instrument;
using Xunit;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Impedance.Calibration;
using ZALNERO.Common.UsbCommunication;
using ZALNERO.Spirit.SpiritHardware;
using ZALNERO.Spirit.SpiritHardware.WidebandCalibration;

namespace Tests.SpiritHardware
{
    [Collection("Instrument")]
    public class WidebandCalibrationTests : InstrumentFolderTest
    {
        /// <summary>
        /// Transform length: bin k stands for k times 22050/1024, about 21.5 Hz per bin, and bins 1
        /// to 511 are the ones checked.
        /// </summary>
        private const int Blocks = 1024;
        private const double SampleFrequency = 22050;

        [Fact]
        public void SynthesisedTubesGiveTheSourceBack()
        {
            var air = new Air(30, 1500);
            var result = new WidebandCalibrationAnalyzer(WidebandCalibrationParameters.GetSpiritParameters())
                .DoCalibration(Responses(air), 30, 1500, true);

            // The synthetic responses carry no noise beyond the paired offsets, so the fit error
            // is held near zero.
            Assert.InRange(result.MaxError, 0, 1e-6);
            var fitted = result.Z_Corr_Real.Zip(result.Z_Corr_Imag, (re, im) => new Complex(re, im)).ToArray();
            Assert.Equal(Blocks / 2, fitted.Length);
            // Bin 0 is skipped because the synthesised spectrum leaves it unloaded by the tube.
            for (var k = 1; k < Blocks / 2; k++)
            {
                Assert.InRange((fitted[k] - SourceImpedance(k)).Magnitude / SourceImpedance(k).Magnitude, 0, 1e-6);
            }

            // the responses sent to the DSP: incident pressure and source reflectance against Z0
            var incident = Spectrum(result.Incident, result.IncidentScale);
            var reflectance = Spectrum(result.Reflectance, result.ReflectanceScale);
            for (var k = 1; k < Blocks / 2; k++)
            {
                var zs = SourceImpedance(k);
                // Incident pressure is the divider P·Z0/(Zs+Z0), and reflectance is
                // (Zs−Z0)/(Zs+Z0); the looser 1e-3 bound allows for the values coming back as
                // shorts times a float scale.
                Assert.InRange((incident[k] - SourcePressure(k) * air.Z0 / (zs + air.Z0)).Magnitude, 0, 1e-3);
                Assert.InRange((reflectance[k] - (zs - air.Z0) / (zs + air.Z0)).Magnitude, 0, 1e-3);
            }
        }

        [Fact]
        public void CalibrationOnTheInstrumentSendsBothProbeSizesToTheDsp()
        {
            // The same four responses are written for the infant and the adult probe.
            var instrument = this.Instrument(Responses(new Air(23, 0)));
            var calibration = Connect();
            var endCodes = new List<int>();
            var pauses = 0;
            calibration.EndMeasurement += endCodes.Add;
            calibration.CalibrationPaused += () => pauses++;

            calibration.Start();
            // One Continue per tube; each tube also raises CalibrationPaused, four in all.
            for (var tube = 0; tube < 4; tube++) calibration.Continue();

            Assert.Equal(new[] { (int)ErrorCode.Success }, endCodes);
            Assert.True(calibration.IsSuccess);
            Assert.Equal(4, pauses);
            var sent = instrument.WidebandDspTables;
            // Tables for the small probe (LargeDiameter false) go first, then the large probe's,
            // each as incident then reflectance.
            Assert.Equal(new[] { "Incident", "Reflectance", "Incident", "Reflectance" }, sent.Select(t => t.Kind));
            Assert.Equal(new[] { false, false, true, true }, sent.Select(t => t.LargeDiameter));
            Assert.Equal(calibration.InfantResult.Incident, sent[0].Data);
            Assert.Equal(calibration.AdultResult.ReflectanceScale, sent[3].Scale);
        }

        [Fact]
        public void CorruptedResponseFailsAndSendsNothing()
        {
            var responses = Responses(new Air(23, 0));
            var random = new Random(5);
            // Seeded noise between −0.5 and 0.5 replaces the third tube, which pushes the fit
            // error over the limit; the seed keeps the run repeatable.
            responses[2] = responses[2].Select(value => random.NextDouble() - 0.5).ToArray();
            var instrument = this.Instrument(responses);
            var calibration = Connect();
            var endCodes = new List<int>();
            calibration.EndMeasurement += endCodes.Add;

            calibration.Start();
            for (var tube = 0; tube < 4; tube++) calibration.Continue();

            Assert.Equal(new[] { (int)ErrorCode.FailedToCalibrateNotAcceptable }, endCodes);
            Assert.False(calibration.IsSuccess);
            Assert.True(calibration.InfantResult.MaxError > calibration.MaxAcceptableError);
            Assert.Empty(instrument.WidebandDspTables);
        }

        [Fact]
        public void SecondPacketForATubeIsRefused()
        {
            var instrument = this.Instrument(Responses(new Air(23, 0)));
            var file = Path.Combine(this.Folder, FolderInstrument.WidebandFolder, "Infant1.txt");
            // Appending the file to itself leaves two lines, so the first tube gets a second
            // packet.
            File.AppendAllText(file, File.ReadAllText(file));
            var calibration = Connect();

            calibration.Start();

            Assert.Equal("Data already sent", Assert.Throws<InvalidDataException>(() => calibration.Continue()).Message);
            Assert.Empty(instrument.WidebandDspTables);
        }

        private static IWideBandCalibration2 Connect()
        {
            var hardware = SpiritHardwareFactory.CreateHardware(0x4008);
            Assert.True(hardware.Connect(0));
            return hardware.CreateMeasurement<IWideBandCalibration2>();
        }

        /// <summary>
        /// An instrument folder that plays back the responses for both probe sizes.
        /// </summary>
        private FolderInstrument Instrument(double[][] responses)
        {
            var wideband = Directory.CreateDirectory(Path.Combine(this.Folder, FolderInstrument.WidebandFolder)).FullName;
            for (var tube = 0; tube < responses.Length; tube++)
            {
                // The "R" format with the invariant culture writes each float so it parses back to
                // the same value, with a dot as the separator; each file holds one line.
                var line = string.Join(" ", responses[tube].Select(value => ((float)value).ToString("R", CultureInfo.InvariantCulture))) + Environment.NewLine;
                File.WriteAllText(Path.Combine(wideband, $"Infant{tube + 1}.txt"), line);
                File.WriteAllText(Path.Combine(wideband, $"Adult{tube + 1}.txt"), line);
            }

            return FolderInstrument.Find();
        }

        /// <summary>
        /// Magnitude 0.5 with phase −2πk·20/1024, a delay of 20 samples; at k = 1 the phase is
        /// about −0.123 rad.
        /// </summary>
        private static Complex SourcePressure(int k) => Complex.FromPolarCoordinates(0.5, -2 * Math.PI * k * 20 / Blocks);

        /// <summary>
        /// A 3e7 resistance plus a reactance that rises with angular frequency; at k = 1, ω is
        /// about 135.3 rad/s and the imaginary part about 2.71e5.
        /// </summary>
        private static Complex SourceImpedance(int k) => new Complex(3e7, 2 * Math.PI * k * SampleFrequency / Blocks * 2000);

        /// <summary>
        /// The responses of the known source in the four tubes, modelled with viscous and thermal
        /// wall losses. Each sample comes as two values whose mean it is.
        /// </summary>
        private static double[][] Responses(Air air)
        {
            var area = Math.PI * 0.002 * 0.002;
            // Wall loss factor 2J1(x)/(x·J0(x)) at a complex argument, used in both the series and
            // the shunt term.
            Func<Complex, Complex> wall = x => 2 * Bessel.BesselJ(1, x) / (x * Bessel.BesselJ(0, x));
            return new[] { 0.012, 0.0145, 0.0175, 0.02 }.Select(length =>
                {
                    var spectrum = new Complex[Blocks];
                    spectrum[0] = SourcePressure(0);
                    for (var k = 1; k < Blocks / 2; k++)
                    {
                        var omega = 2 * Math.PI * k * SampleFrequency / Blocks;
                        var viscous = 0.002 * Complex.Sqrt(new Complex(0, -omega * air.Density / air.Viscosity));
                        var series = new Complex(0, omega * air.Density) / (area * (1 - wall(viscous)));
                        var shunt = new Complex(0, omega * area / (air.Density * air.Speed * air.Speed)) * (1 + 0.4 * wall(viscous * Math.Sqrt(0.71)));
                        // Input admittance of the closed tube, tanh(ΓL)/Zc, with Γ =
                        // sqrt(series·shunt) and Zc = sqrt(series/shunt).
                        var admittance = Complex.Tanh(Complex.Sqrt(series * shunt) * length) / Complex.Sqrt(series / shunt);
                        // Source and tube form a divider: P/(1+Zs·Y) equals P·Zt/(Zs+Zt) with Zt =
                        // 1/Y.
                        spectrum[k] = SourcePressure(k) / (1 + SourceImpedance(k) * admittance);
                        // The mirrored conjugates make the inverse transform real; bin 512 stays
                        // zero.
                        spectrum[Blocks - k] = Complex.Conjugate(spectrum[k]);
                    }

                    // With Matlab options the inverse scales by 1/N and the forward transform not
                    // at all, which matches Spectrum below.
                    Fourier.Inverse(spectrum, FourierOptions.Matlab);
                    // Each sample v becomes v + 0.1·(i mod 3) and v − 0.1·(i mod 3), 2048 values
                    // per tube; at i = 2 the pair is v + 0.2 and v − 0.2, at i = 3 it is two
                    // copies of v.
                    return spectrum.SelectMany((value, i) => new[] { value.Real + 0.1 * (i % 3), value.Real - 0.1 * (i % 3) }).ToArray();
                }).ToArray();
        }

        private static Complex[] Spectrum(short[] values, float scale)
        {
            // The shorts are multiplied back by the float scale before the unscaled forward
            // transform.
            var samples = values.Select(value => new Complex(value * scale, 0)).ToArray();
            Fourier.Forward(samples, FourierOptions.Matlab);
            return samples;
        }

        private class Air
        {
            public Air(double celsius, double altitude)
            {
                // At 23 °C and sea level the speed is about 345 m/s, the density about 1.192 kg/m³
                // and the viscosity about 1.83e-5; Z0 = ρc/area is then about 3.27e7.
                var kelvin = celsius + 273.15;
                this.Speed = 331.3 * Math.Sqrt(kelvin / 273.15);
                this.Density = 101325 * Math.Pow(1 - 2.25577e-5 * altitude, 5.25588) / (287.05 * kelvin);
                this.Viscosity = 1.458e-6 * Math.Pow(kelvin, 1.5) / (kelvin + 110.4);
                this.Z0 = this.Density * this.Speed / (Math.PI * 0.002 * 0.002);
            }

            public double Speed { get; }

            public double Density { get; }

            public double Viscosity { get; }

            public double Z0 { get; }
        }
    }
}
