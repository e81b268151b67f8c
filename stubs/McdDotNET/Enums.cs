// Stands in for the McdDotNET.Enums library: the instrument's USB product id.
namespace McdDotNET.Enums
{
    public enum Instrument : ushort
    {
        AudioStarProEx = 0x4008
    }
}
