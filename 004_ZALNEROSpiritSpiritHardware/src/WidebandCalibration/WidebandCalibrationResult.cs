/*
 * Holds the outcome of a wideband calibration: incident and reflectance samples with their scales,
 * the correction impedance split into real and imaginary parts, error curves and the maximum
 * error. Private intermediate matrices are kept only to write the result out as Matlab-style
 * assignments through the extension helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using ZALNERO.Common.GeneralHardware.Impedance.Calibration;

namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration
{
    public class WidebandCalibrationResult : IWBCalibrationResult
    {
        public short[] Incident { get; }
        public float IncidentScale { get; }
        public short[] Reflectance { get; }
        public float ReflectanceScale { get; }
        public IEnumerable<double> Z_Corr_Real { get; }
        public IEnumerable<double> Z_Corr_Imag { get; }

        public IEnumerable<IEnumerable<Point2D>> Errors { get; }
        public float MaxError { get; }

        /// <summary>
        /// Kept whole for the text output; the public real and imaginary parts come from it.
        /// </summary>
        private IEnumerable<Complex> Z_corr { get; }

        private IEnumerable<IEnumerable<Complex>> Zx { get; } 

        private IEnumerable<IEnumerable<Complex>> Zi { get; } 

        private IEnumerable<IEnumerable<Complex>> Ri { get; } 

        private IEnumerable<IEnumerable<Complex>> Error { get; } 
        public WidebandCalibrationResult(short[] incident, float incidentScale, short[] reflectance, float reflectanceScale, float maxError, 
            IEnumerable<Complex> zCorr, IEnumerable<IEnumerable<Point2D>> errors,
            IEnumerable<IEnumerable<Complex>> zx, IEnumerable<IEnumerable<Complex>> zi, IEnumerable<IEnumerable<Complex>> ri, IEnumerable<IEnumerable<Complex>> error)
        {
            Incident = incident;
            IncidentScale = incidentScale;
            Reflectance = reflectance;
            ReflectanceScale = reflectanceScale;
            Errors = errors;
            MaxError = maxError;
            Zx = zx;
            Zi = zi;
            Ri = ri;
            Error = error;
            Z_corr = zCorr;
            // Materialised once, so the two public parts read one shared list and never
            // re-enumerate zCorr. Each is still a lazy Select over that list.
            var z_corr = Z_corr.ToList();
            Z_Corr_Real = z_corr.Select(x => x.Real);
            Z_Corr_Imag = z_corr.Select(x => x.Imaginary);
        }

        public override string ToString()
        {
            // Writes five assignments, one per line, in the order Zx, Zi, Ri, error, Z_corr.
            // Z_corr is enumerated again here.
            return Zx.ToString("Zx") + Environment.NewLine
                                              + Zi.ToString("Zi") + Environment.NewLine
                                              + Ri.ToString("Ri") + Environment.NewLine
                                              + Error.ToString("error") + Environment.NewLine
                                              + Z_corr.ToString("Z_corr") + Environment.NewLine;
        }

        /// <summary>
        /// Gives the same output with every name qualified, so prefix cal gives lines such as
        /// cal.Zx = [...]; which Matlab reads as struct fields.
        /// </summary>
        public string ToString(string prefix)
        {
            return Zx.ToString(prefix + ".Zx") + Environment.NewLine
                                              + Zi.ToString(prefix + ".Zi") + Environment.NewLine
                                              + Ri.ToString(prefix + ".Ri") + Environment.NewLine
                                              + Error.ToString(prefix + ".error") + Environment.NewLine
                                              + Z_corr.ToString(prefix + ".Z_corr") + Environment.NewLine;
        }
    }
}
