/*
 * Checks BuildDate.GetDateFromVersion: revision 32400 gives 18:00, which is 64800 seconds, so each
 * revision step counts two seconds.
 */
using System;
using AudioStarProConfigApp.Utilities;
using Xunit;

namespace Tests.App
{
    public class BuildDateTests
    {
        [Fact]
        public void LateRevisionGivesTheTimeOfDay()
        {
            Assert.Equal(new DateTime(2000, 1, 2, 18, 0, 0), BuildDate.GetDateFromVersion(new Version(1, 0, 1, 32400)));
        }
    }
}
