using System;
using System.Collections.Concurrent;
using System.Reflection;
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
            var e = Assert.Throws<TargetInvocationException>(() => Call("Run", d => throw new InvalidOperationException()));
            Assert.IsType<InvalidOperationException>(e.InnerException);
        }

        [Fact]
        public void RunAsyncThrowsWhatTheActionThrewOnTheCallersContext()
        {
            var saved = SynchronizationContext.Current;
            var context = new QueueContext();
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                Call("RunAsync", d => throw new InvalidOperationException());
                Assert.True(context.Posted.TryTake(out var completed, 10000));
                Assert.Throws<InvalidOperationException>(completed);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(saved);
            }
        }

        /// <summary>
        /// The tests do not reference WindowsBase, so the Action&lt;Dispatcher&gt; parameter is
        /// given an Action&lt;object&gt; through reflection.
        /// </summary>
        private static void Call(string method, Action<object> action)
        {
            typeof(ThreadingHelper).GetMethod(method).Invoke(null, new object[] { action });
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
