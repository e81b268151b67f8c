/*
 * Computes the Bessel function of the first kind for integer order and complex argument. Arguments
 * with magnitude up to 20 use 100 terms of the power series; larger ones use 20 terms of the
 * large-argument asymptotic expansion. The real-valued overload passes its argument as a complex
 * number and returns the real part.
 */
namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration
{
    using System;
    using System.Numerics;

    using MathNet.Numerics;

    /// <summary>
    /// Bessel function of the first kind, also working with a complex input.
    /// Notice however, that it only seem to work with an integer order (nu)
    /// 
    /// Also implemented an Asymptotic Large Values version
    /// 
    /// Asymptotic series described in: http://dlmf.nist.gov/10.17
    /// </summary>
    public class Bessel
    {
        private const int DefaultIterationsSmallValues = 100;

        private const int DefaultIterationsLargeValues = 20;

        /// <summary>
        /// The boundary is inclusive: |z| = 20 still uses the power series.
        /// </summary>
        private const int SmallValueLimit = 20;

        public static double BesselJ(int nu, double x)
        {
            // For example, BesselJ(0, 5.0) has magnitude 5, so it is evaluated by the series.
            return BesselJ(nu, new Complex(x, 0)).Real;
        }

        public static Complex BesselJ(int nu, Complex z)
        {
            if (IsSmall(z))
            {
                return BesselJSmall(nu, z);
            }

            return BesselJLarge(nu, z);
        }

        private static bool IsSmall(Complex value) => value.Magnitude <= SmallValueLimit;

        private static Complex BesselJSmall(int nu, Complex x, int iterations = DefaultIterationsSmallValues)
        {
            // Evaluates (z/2)^nu · Σ (−z²/4)^k / (k!·(nu+k)!) for k from 0 to 99, using factorials
            // from the math library.
            var prefactor = (x / 2).Power(nu);

            var sum = new Complex(0, 0);
            for (var k = 0; k < iterations; k++)
            {
                // notice the sign
                var upper = ((0 - x.Power(2)) / 4).Power(k);

                var factk = SpecialFunctions.Factorial(k);
                var faknu = SpecialFunctions.Factorial(nu + k);

                sum += upper / factk / faknu;
            }

            return prefactor * sum;
        }

        private static Complex BesselJLarge(int nu, Complex z, int iterations = DefaultIterationsLargeValues)
        {
            // chi = z − (nu·π/2 + π/4). The result is sqrt(2/(π·z)) · (cos(chi)·P − sin(chi)·Q),
            // where P and Q are the even and odd alternating sums built below.
            var chi = z - new Complex((nu * Math.PI / 2) + (Math.PI / 4), 0);
            var prefactor = new Complex(2 / Math.PI, 0) / z;
            prefactor = prefactor.Power(1.0 / 2);

            var firstSum = new Complex(0, 0);
            var secondSum = new Complex(0, 0);
            for (var k = 0; k < iterations; k++)
            {
                // Term k of P uses coefficient A(2k) over z^(2k), and term k of Q uses A(2k+1)
                // over z^(2k+1). Both alternate in sign with (−1)^k.
                firstSum += (new Complex(Math.Pow(-1, k) * A(2 * k, nu), 0)) / z.Power(2 * k);
                secondSum += (new Complex(Math.Pow(-1, k) * A(2 * k + 1, nu), 0)) / z.Power(2 * k + 1);
            }

            var chiCosine = Trig.Cos(chi) * firstSum;
            var chiSine = Trig.Sin(chi) * secondSum;

            return prefactor * (chiCosine - chiSine);
        }

        /// <summary>
        /// Coefficients for the asymptotic series
        /// </summary>
        private static double A(int k, int nu)
        {
            if (k == 0)
            {
                return 1;
            }

            double prod = 1;
            // A(k, nu) = Π_{i=1..k} (4nu² − (2i−1)²) / (k!·8^k). For nu = 0: A(1) = −1/8 = −0.125
            // and A(2) = (−1)(−9)/(2·64) = 0.0703125.
            for (var i = 1; i <= k; i++)
            {
                prod *= 4 * nu * nu - Math.Pow(2 * i - 1, 2);
            }

            return (prod / SpecialFunctions.Factorial(k) / Math.Pow(8, k));
        }
    }
}
