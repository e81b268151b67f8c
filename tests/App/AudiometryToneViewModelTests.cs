/*
 * Checks that FrequencyItem.Equals returns false, and does not throw, when compared with a plain
 * object.
 */
using AudioStarProConfigApp.ViewModel;
using Xunit;

namespace Tests.App
{
    public class AudiometryToneViewModelTests
    {
        [Fact]
        public void FrequencyItemIsNotEqualToAnObjectOfAnotherType()
        {
            Assert.False(new AudiometryToneViewModel.FrequencyItem(1000).Equals(new object()));
        }
    }
}
