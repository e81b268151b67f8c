/*
 * Defines two closed sets of print settings on the Enumeration base: PaperLocation with Header and
 * Footer, and PaperSize with A4 and Letter. Each static constructor creates the instances from a
 * moniker and a localized display string from Resources, then sets DefaultValue. Private
 * constructors stop other code from adding instances.
 */
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Properties;

namespace ValbeLia.ObdeVo.Printing
{
    public sealed class PaperLocation : Enumeration<PaperLocation>
    {
        public static readonly PaperLocation Header;

        public static readonly PaperLocation Footer;


        static PaperLocation()
        {
            Header = new PaperLocation("Header", Resources.PaperLocationHeader);
            Footer = new PaperLocation("Footer", Resources.PaperLocationFooter);

            // Header is the location used when none is chosen.
            DefaultValue = Header;
        }

        private PaperLocation(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }
    }

    public sealed class PaperSize : Enumeration<PaperSize>
    {
        public static readonly PaperSize A4;

        public static readonly PaperSize Letter;


        static PaperSize()
        {
            A4 = new PaperSize("A4", Resources.PaperSizeA4);
            Letter = new PaperSize("Letter", Resources.PaperSizeLetter);

            // Letter, not A4, is the size used when none is chosen.
            DefaultValue = Letter;
        }

        private PaperSize(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }
    }
}
