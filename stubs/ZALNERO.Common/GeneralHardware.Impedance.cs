// Stands in for the ZALNERO.Common.GeneralHardware.Impedance libraries: the wideband
// calibration contracts.
namespace ZALNERO.Common.GeneralHardware.Impedance
{
    using System;

    /// <summary>
    /// The instrument's single probe measurements for the wideband calibration.
    /// </summary>
    public interface IWidebandCalibrationLowLevel
    {
        event Action<byte[]> NewData;

        event EndMeasurementDelegate EndMeasurement;

        void Start();

        void Stop();

        void StartSingle(bool isAdult);

        void SendIncidentDataToDsp(bool largeDiameter, short[] data, float scale);

        void SendReflectanceDataToDsp(bool largeDiameter, short[] data, float scale);
    }
}

namespace ZALNERO.Common.GeneralHardware.Impedance.Calibration
{
    using System;
    using System.Collections.Generic;

    public interface IWideBandCalibration2
    {
        event Action<string> OnUpdateStatus;

        event Action CalibrationPaused;

        event EndMeasurementDelegate EndMeasurement;

        int MinTemperature { get; }

        int MaxTemperature { get; }

        int MinAltitude { get; }

        int MaxAltitude { get; }

        double MaxAcceptableError { get; }

        int Tube { get; }

        double Temperature { get; set; }

        double Altitude { get; set; }

        IWBCalibrationResult InfantResult { get; }

        IWBCalibrationResult AdultResult { get; }

        bool IsSuccess { get; }

        void Start();

        void Stop();

        void Continue();

        void Reset();
    }

    public interface IWBCalibrationResult
    {
        short[] Incident { get; }

        float IncidentScale { get; }

        short[] Reflectance { get; }

        float ReflectanceScale { get; }

        IEnumerable<double> Z_Corr_Real { get; }

        IEnumerable<double> Z_Corr_Imag { get; }

        float MaxError { get; }
    }

    /// <summary>
    /// A point of a calibration error curve.
    /// </summary>
    public struct Point2D
    {
        public Point2D(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }
}
