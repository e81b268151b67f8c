/*
 * Tests ViewService.View on two inputs: an existing empty temporary file, for which no viewer is
 * found and a FrameworkException with the message "Missing PDF viewer" is raised, and an empty
 * path, for which View returns without raising anything.
 */
using System.IO;
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Services;
using Xunit;

namespace Tests.ObdeVo
{
    public class ViewServiceTests
    {
        [Fact]
        public void FileWithNoViewerRaisesFrameworkException()
        {
            var path = Path.GetTempFileName();

            var exception = Assert.Throws<FrameworkException>(() => new ViewService().View(path));

            Assert.Equal("Missing PDF viewer", exception.Message);
            File.Delete(path);
        }

        [Fact]
        public void EmptyPathReturnsWithoutStartingAViewer()
        {
            // Starting a viewer here throws, as the test above shows.
            Assert.Null(Record.Exception(() => new ViewService().View("")));
        }
    }
}
