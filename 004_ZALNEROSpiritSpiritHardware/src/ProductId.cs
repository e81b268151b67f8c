/*
 * Integer product ids as public constants. SpiritHardwareFactory.AllHardware enumerates them by
 * reflection, and SpiritHardware takes the company from the high four bits of each value.
 */
namespace ZALNERO.Spirit.SpiritHardware
{
    internal class ProductId
    {
        /// <summary>
        /// Shares the value 0x7 with AD629. AllHardware removes the duplicate, so 0x7 appears only
        /// once there.
        /// </summary>
        public const int Production = 0x7;

        public const int MA4x = 0x100F;
        public const int RA800 = 0x1013;
        public const int Rome = 0x1017;
        public const int Paris = 0x101A;
        public const int Venice = 0x1022;
        
        public const int AD629 = 0x7;
        public const int AC40 = 0x9;
        public const int AT235 = 0xC;
        public const int AA222 = 0xD;
        public const int MontBlanc = 0x1A;
        public const int MonteBianco = 0x1B;
        public const int Courmayeur = 0x1C;
        
        public const int Armstrong = 0x4001;
        public const int Edison = 0x4002;
        public const int Bell = 0x4003;
        public const int Cuda = 0x4007;
        public const int Shelby = 0x4008;
        public const int RoadRunner = 0x4009;
    }
}
