/*
 * Compares Bessel.BesselJ with known values to nine decimal places: J1 at the real arguments 1 and
 * 30, and J0 at the complex argument i, where both the real and the imaginary part are checked.
 */
using System.Numerics;
using ZALNERO.Spirit.SpiritHardware.WidebandCalibration;
using Xunit;

namespace Tests.SpiritHardware
{
    public class BesselTests
    {
        [Theory]
        [InlineData(1, 1.0, 0.4400505857449335)]
        // beyond 20 the asymptotic expansion is used
        [InlineData(1, 30.0, -0.1187510626166229)]
        public void RealArgumentsMatchTabulatedValues(int nu, double x, double expected)
        {
            Assert.Equal(expected, Bessel.BesselJ(nu, x), 9);
        }

        [Fact]
        public void ComplexArgumentMatchesModifiedBessel()
        {
            // J0(i x) = I0(x), I0(1) = 1.2660658777520082
            var value = Bessel.BesselJ(0, new Complex(0, 1));

            Assert.Equal(1.2660658777520082, value.Real, 9);
            Assert.Equal(0, value.Imaginary, 9);
        }
    }
}
