/*
 * Checks that ThreadingHelper passes on an exception thrown by its work. Run throws it directly.
 * RunAsync delivers it through the caller's SynchronizationContext, which the async test replaces
 * with a queue so the posted callback can be run on the test thread.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using AudioStarProConfigApp.Utilities;
using Xunit;

namespace Tests.App
{
    public class ThreadingHelperTests
    {
        [Fact]
        public void RunThrowsWhatTheActionThrew()
        {
            Assert.Throws<InvalidOperationException>(() => ThreadingHelper.Run(d => throw new InvalidOperationException()));
        }

        [Fact]
        public void RunAsyncThrowsWhatTheActionThrewOnTheCallersContext()
        {
            var saved = SynchronizationContext.Current;
            var context = new QueueContext();
            // Installed before RunAsync so its completion is posted here; the finally puts back
            // the saved context so later code on this thread is unaffected.
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                ThreadingHelper.RunAsync(d => throw new InvalidOperationException());
                // Waits up to ten seconds for a posted callback; a false result means nothing
                // reached this context.
                Assert.True(context.Posted.TryTake(out var completed, 10000));
                Assert.Throws<InvalidOperationException>(completed);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(saved);
            }
        }

        /// <summary>
        /// Keeps what is posted to it, for the test to run on its own thread.
        /// </summary>
        private class QueueContext : SynchronizationContext
        {
            public readonly BlockingCollection<Action> Posted = new BlockingCollection<Action>();

            public override void Post(SendOrPostCallback d, object state) => this.Posted.Add(() => d(state));
        }
    }
}
