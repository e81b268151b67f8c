/*
 * Checks that AppSupport.LoadConfig rejects XML with an unclosed root element by throwing
 * InvalidDataException.
 */
using System.IO;
using AudioStarProConfigApp.Helpers;
using Xunit;

namespace Tests.App
{
    public class AppSupportTests
    {
        [Fact]
        public void LoadConfigOfXmlThatDoesNotParseThrows()
        {
            Assert.Throws<InvalidDataException>(() => AppSupport.LoadConfig("<GsiAudConfiguration>"));
        }
    }
}
