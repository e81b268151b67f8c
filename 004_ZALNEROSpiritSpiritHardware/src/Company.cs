using System.Diagnostics.CodeAnalysis;

namespace ZALNERO.Spirit.SpiritHardware
{
    /// <summary>
    /// Values are spaced by 0x1000, so a company can be combined with a low 12-bit value.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    internal enum Company
    {
        Evrovex = 0x0000,
        Dratelio = 0x1000,
        ValbeLia = 0x4000
    }
}
