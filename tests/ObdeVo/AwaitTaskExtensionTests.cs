/*
 * Checks the Await and AwaitResult task extensions: they rethrow the task's own exception type,
 * not a wrapper, and their timeout overloads, in milliseconds or as a TimeSpan, throw
 * TimeoutException when the wait runs out.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using ValbeLia.ObdeVo.Threading;
using Xunit;

namespace Tests.ObdeVo
{
    public class AwaitTaskExtensionTests
    {
        [Fact]
        public void AwaitRethrowsTheTasksOwnException()
        {
            Assert.Throws<InvalidOperationException>(
                () => Task.Run(() => throw new InvalidOperationException()).Await());
            Assert.Throws<InvalidOperationException>(
                () => Task.Run(new Func<int>(() => throw new InvalidOperationException())).AwaitResult());
        }

        [Fact]
        public void AwaitHonoursItsTimeout()
        {
            var slow = Task.Delay(10000);
            var slowResult = slow.ContinueWith(task => 1);
            var watch = Stopwatch.StartNew();

            Assert.Throws<TimeoutException>(() => slow.Await(100));
            Assert.Throws<TimeoutException>(() => slowResult.AwaitResult(TimeSpan.FromMilliseconds(100)));

            // Both 100 ms waits must end long before the ten-second delay would.
            Assert.True(watch.ElapsedMilliseconds < 5000);
        }
    }
}
