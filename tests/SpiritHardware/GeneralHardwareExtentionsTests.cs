/*
 * Tests SafeCheck on unconnected hardware with id 0x4008: it reads PcControlMode through
 * IPcControlMode, and it gives the result type's default when the interface is not served, as
 * expected for IRealTimeClock, or when the reading delegate throws, here 0 for int.
 */
using System;
using Xunit;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Spirit.SpiritHardware;
using ZALNERO.Spirit.SpiritHardware.Extentions;

namespace Tests.SpiritHardware
{
    public class GeneralHardwareExtentionsTests
    {
        [Fact]
        public void SafeCheckGivesTheDefaultForAMissingInterfaceOrAFault()
        {
            var hardware = SpiritHardwareFactory.CreateHardware(0x4008);

            Assert.Equal(PcControlMode.Pc, hardware.SafeCheck<IPcControlMode, PcControlMode>(mode => mode.PcControlMode));
            Assert.Equal(default(DateTime), hardware.SafeCheck<IRealTimeClock, DateTime>(clock => clock.DateTime));
            Assert.Equal(0, hardware.SafeCheck<IPcControlMode, int>(mode => { throw new InvalidOperationException(); }));
        }
    }
}
