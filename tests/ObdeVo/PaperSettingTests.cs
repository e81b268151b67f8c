/*
 * Checks the paper size and location settings: their shared default instances, and their ToString
 * text, which is upper case for a location looked up by moniker.
 */
using ValbeLia.ObdeVo.Printing;
using Xunit;

namespace Tests.ObdeVo
{
    public class PaperSettingTests
    {
        [Fact]
        public void PaperSettingsGiveTheirDefaultAndLocalizedText()
        {
            Assert.Same(PaperSize.Letter, PaperSize.DefaultValue);
            Assert.Same(PaperLocation.Header, PaperLocation.DefaultValue);
            Assert.Equal("A4", PaperSize.A4.ToString());
            Assert.Equal("FOOTER", PaperLocation.FromMoniker("Footer").ToString());
        }
    }
}
