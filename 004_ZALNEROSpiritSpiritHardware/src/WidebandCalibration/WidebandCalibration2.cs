/*
 * Runs a wideband impedance calibration as a sequence of states. Each state either pauses for the
 * user, starts one adult or infant measurement on the low-level device, or marks the end. Incoming
 * samples are stored per tube in separate four-slot adult and infant arrays, and each arrival
 * advances the sequence. At the end, both data sets are analyzed on background tasks using the
 * current temperature and altitude, and the correction tables go to the DSP only when both results
 * are within the error limit. Start must come before Continue, and Stop restores the platform
 * features that Start disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using ZALNERO.Common.CommonTools.CollectionTools;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.GeneralHardware.Impedance;
using ZALNERO.Common.GeneralHardware.Impedance.Calibration;
using ZALNERO.Common.CommonTools;
using ZALNERO.Spirit.SpiritHardware.PlatformSettings;
using ZALNERO.Spirit.SpiritHardware.WidebandCalibration.States;

namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration
{
    // ReSharper disable once InconsistentNaming
    internal class WidebandCalibration2 : IWideBandCalibration2, IMeasurement
    {
        private readonly IWidebandCalibrationLowLevel lowLevelMeasurement;
        private readonly IPlatformSettings platformSettings;
        /// <summary>
        /// Current step of the sequence. It is null before Start and after Stop or Reset, and then
        /// Tube reads 0.
        /// </summary>
        private IState state;
        public event Action<string> OnUpdateStatus = a => { };
        public event Action CalibrationPaused = () => { };
        public event EndMeasurementDelegate EndMeasurement = a => { };

        private WidebandCalibration2(
            IWidebandCalibrationLowLevel widebandCalibrationLowLevel,
            IPlatformSettings platformSettings)
        {
            lowLevelMeasurement = widebandCalibrationLowLevel;
            this.platformSettings = platformSettings;

            // Device data and device-side end signals both come back through these handlers for
            // the lifetime of the object.
            lowLevelMeasurement.NewData += HandleNewMeasurement;
            lowLevelMeasurement.EndMeasurement += OnEndMeasurement;
            Temperature = 23;
            Altitude = 0;
        }
        public int MinTemperature => 15;
        public int MaxTemperature => 35;
        public int MinAltitude => 0;
        public int MaxAltitude => 2500;

        public double MaxAcceptableError => 0.1;

        /// <summary>
        /// Zero-based tube number supplied by the current state; HandleNewMeasurement uses it to
        /// index the four-slot waveform arrays.
        /// </summary>
        public int Tube => state?.Tube ?? 0;

        public double Temperature { get; set; }

        public double Altitude { get; set; }

        public IWBCalibrationResult InfantResult { get; private set; }

        public IWBCalibrationResult AdultResult { get; private set; }

        public bool IsSuccess { get; private set; }

        /// <summary>
        /// Returns null when the hardware lacks the "WidebandImpedance" feature or cannot create
        /// the low-level measurement; otherwise returns an instance wired to the hardware's
        /// platform settings.
        /// </summary>
        public static object Create(IGeneralHardware hardware)
        {
            if (!hardware.GetFeatureSupported("WidebandImpedance"))
            {
                return null;
            }

            var measurement = hardware.CreateMeasurement<IWidebandCalibrationLowLevel>();
            return measurement == null
                       ? null
                       : new WidebandCalibration2(measurement, hardware.GetInterface<IPlatformSettings>());
        }

        public int MeasurementId => 131081;

        public Type GetInterfaceType => typeof(IWideBandCalibration2);

        /// <summary>
        /// Does nothing by default. Start swaps in the event-sourcing logger when the toggle is on,
        /// and that logger then stays in place for later runs.
        /// </summary>
        private Action<string, Func<string>> dataLogger = (a, b) => { };

        public void Start()
        {
            if (FeatureToggle.FeatureEnabled("WidebandCalibrationEventSourcing"))
                dataLogger = new EventSourcingLogger("WidebandCalibration");

            dataLogger($"Starting Temperature: {Temperature}, Altitude: {Altitude}", null);
            // All hardware platform features are disabled for the duration of the run; Stop
            // restores them.
            platformFeatureDisableRestore.Disable(platformSettings);
            lowLevelMeasurement.Start();
            // Clearing the state makes GotoNextState begin again at PromptState(0), so the first
            // state decides whether to pause or to measure.
            state = null;
            ClearMeasurements();
            Running = true;
            GotoNextState();
        }

        public void Stop()
        {
            lowLevelMeasurement.Stop();
            state = null;
            Running = false;
            platformFeatureDisableRestore.Restore(platformSettings);
        }

        public void Continue()
        {
            // Status shows the tube one-based, so Tube 0 is reported as "Tube 1", before the state
            // advances.
            NotifyUpdateStatus($"Tube {Tube + 1}");
            GotoNextState();
        }

        public void Reset()
        {
            ClearMeasurements();
            state = null;
        }

        private void StartMeasurement(bool isAdult)
        {
            lowLevelMeasurement.StartSingle(isAdult);
        }

        private void GotoNextState()
        {
            // From a null state the sequence starts at PromptState(0); otherwise the current state
            // chooses its successor.
            state = state?.NextState() ?? new PromptState(0);

            // Only one branch runs: done finalizes, prompt raises CalibrationPaused and waits for
            // Continue, and otherwise a single measurement starts whose data returns through
            // HandleNewMeasurement.
            if (state.IsDone)
            {
                FinalizeMeasurement();
            }
            else if (state.Prompt)
            {
                CalibrationPaused();
            }
            else
            {
                StartMeasurement(state.IsAdult);
            }
        }

        private void ClearMeasurements()
        {
            // A null slot means no data yet. HandleNewMeasurement rejects a non-null slot as a
            // duplicate, and FinalizeMeasurement rejects any remaining null.
            for (int i = 0; i < waveFormDataInfant.Length; i++)
            {
                waveFormDataInfant[i] = null;
            }
            for (int i = 0; i < waveFormDataAdult.Length; i++)
            {
                waveFormDataAdult[i] = null;
            }
            InfantResult = AdultResult = null;
            IsSuccess = false;
        }

        public bool GetFeatureSupported(string name)
        {
            return false;
        }

        public bool Running { get; private set; }

        /// <summary>
        /// Four slots per patient type, indexed by Tube.
        /// </summary>
        private readonly double[][] waveFormDataAdult = new double[4][];
        private readonly double[][] waveFormDataInfant = new double[4][];
        private readonly PlatformFeatureDisableRestore platformFeatureDisableRestore =
            new PlatformFeatureDisableRestore(PlatformFeature.AllHardwareFeatures);

        /// <summary>
        /// FinalizeMeasurement passes largeDiameter false for the infant tables and true for the
        /// adult tables.
        /// </summary>
        private void WriteCalibrationToDsp(bool largeDiameter, short[] incident, float scaleIncident, short[] sourceReflectance, float scaleSourceReflectance)
        {
            lowLevelMeasurement.SendIncidentDataToDsp(largeDiameter, incident, scaleIncident);
            lowLevelMeasurement.SendReflectanceDataToDsp(largeDiameter, sourceReflectance, scaleSourceReflectance);
        }

        private void HandleNewMeasurement(byte[] bytes)
        {
            // The current state decides which array receives the data, so data must only arrive
            // while a measuring state is active.
            var isAdult = state.IsAdult;
            var waveFormData = isAdult
                                   ? waveFormDataAdult
                                   : waveFormDataInfant;

            // A second packet for the same tube and type throws rather than overwriting the first.
            if (waveFormData[Tube] != null)
                throw new InvalidDataException("Data already sent");

            // The bytes are read as 32-bit floats and widened to double.
            var values = bytes.ReadAsFloat32().Convert<double>().ToArray();
            waveFormData[Tube] = values;
            var tube = Tube + 1;
            var typeText = isAdult ? "Adult" : "Infant";
            // The raw-data lambda formats the values as a C# property initializer and is only
            // evaluated by the logger.
            NotifyUpdateStatus(
                $"Data for tube {tube}, {typeText}",
                () => $"double[] {typeText}Tube{tube}Data {{ get; }} = {GetTextValues(values)}");
            GotoNextState();
        }

        private static string GetTextValues(double[] values)
        {
            // Invariant culture keeps '.' as the decimal separator in every locale, so values 1.5
            // and 2 become "{1.5, 2};".
            return "{" + string.Join(", ", values.Select(value => value.ToString(System.Globalization.CultureInfo.InvariantCulture))) + "};";
        }

        private void FinalizeMeasurement()
        {
            NotifyUpdateStatus(" - Done");
            // All eight slots, four infant and four adult, must be filled before analysis.
            if (waveFormDataInfant.AnyHasValue(null) || waveFormDataAdult.AnyHasValue(null))
                throw new InvalidDataException("Not enough data received");

            // run in parallel from here ...
            NotifyUpdateStatus("Calculating infant calibration...");
            // Both tasks start before either Result is read, so the two analyses run concurrently;
            // reading Result blocks this thread until each one finishes.
            var infantTask = DoCalibration(waveFormDataInfant, false);
            NotifyUpdateStatus("Calculating adult calibration...");
            var adultTask = DoCalibration(waveFormDataAdult, true);
            // ... until here

            InfantResult = infantTask.Result;
            NotifyUpdateStatus(
                "Infant results: Real = " + WriteValues(InfantResult.Z_Corr_Real)
                + " Imaginary = " + WriteValues(InfantResult.Z_Corr_Imag),
                () => WriteEndResult("Infant", InfantResult));

            AdultResult = adultTask.Result;
            NotifyUpdateStatus(
                "Adult result: Real = " + WriteValues(AdultResult.Z_Corr_Real)
                + " Imaginary = " + WriteValues(AdultResult.Z_Corr_Imag),
                () => WriteEndResult("Adult", AdultResult));

            // Both results must be non-null with MaxError at most 0.1. For example, errors of 0.08
            // and 0.12 fail, and nothing is written to the DSP.
            IsSuccess = IsAcceptable(InfantResult) && IsAcceptable(AdultResult);
            if (IsSuccess)
            {
                WriteCalibrationToDsp(false, InfantResult.Incident, InfantResult.IncidentScale, InfantResult.Reflectance, InfantResult.ReflectanceScale);
                WriteCalibrationToDsp(true, AdultResult.Incident, AdultResult.IncidentScale, AdultResult.Reflectance, AdultResult.ReflectanceScale);

                FinalizeMeasurement(ErrorCode.Success);
            }
            else
            {
                FinalizeMeasurement(ErrorCode.FailedToCalibrateNotAcceptable);
            }
        }

        private static string WriteEndResult(string type, IWBCalibrationResult result)
        {
            var incidentValues = result.Incident.Select(value => (double)value).ToArray();
            var reflectanceValues = result.Reflectance.Select(value => (double)value).ToArray();
            return $"double[] {type}ZCorrReal {{ get; }} = {GetTextValues(result.Z_Corr_Real.ToArray())}" + Environment.NewLine
                   + $"double[] {type}ZCorrImaginary {{ get; }} = {GetTextValues(result.Z_Corr_Imag.ToArray())}" + Environment.NewLine
                   + $"double[] {type}Incident {{ get; }} = {GetTextValues(incidentValues)}" + Environment.NewLine
                   + $"double {type}IncidentScale {{ get; }} = {result.IncidentScale};" + Environment.NewLine
                   + $"double[] {type}Reflectance {{ get; }} = {GetTextValues(reflectanceValues)}" + Environment.NewLine
                   + $"double {type}ReflectanceScale {{ get; }} = {result.ReflectanceScale};";
        }

        private static string WriteValues(IEnumerable<double> values)
        {
            // The "0" format rounds to whole numbers for the short status line, so 12.6 is shown
            // as "13".
            var measuresAsText = values.Select(value => $"{value:0}").ToArray();
            return "{" + string.Join(", ", measuresAsText) + "}";
        }

        private bool IsAcceptable(IWBCalibrationResult result)
        {
            return result != null && result.MaxError <= MaxAcceptableError;
        }

        private async Task<IWBCalibrationResult> DoCalibration(double[][] waveForm, bool isAdult)
        {
            // Each call builds a fresh analyzer with the Spirit parameters, and Temperature and
            // Altitude are read on the background thread when the task runs.
            return await Task.Run(() =>
                new WidebandCalibrationAnalyzer(WidebandCalibrationParameters.GetSpiritParameters())
                    .DoCalibration(waveForm, Temperature, Altitude, isAdult));
        }

        private void FinalizeMeasurement(ErrorCode errorCode)
        {
            // Reports the numeric code to subscribers, then clears Running. Used both for analysis
            // outcomes and for ends signaled by the device.
            EndMeasurement((int)errorCode);
            Running = false;
        }

        private void OnEndMeasurement(int errorCode)
        {
            // The device's end code is cast straight to ErrorCode.
            FinalizeMeasurement((ErrorCode)errorCode);
        }

        public void NotifyUpdateStatus(string log, Func<string> rawData = null)
        {
            // Status goes to subscribers and to the data logger; rawData is a deferred text
            // builder and may be null.
            OnUpdateStatus(log);
            dataLogger(log, rawData);
        }
    }
}
