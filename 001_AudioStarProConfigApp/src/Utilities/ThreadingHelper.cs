using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace AudioStarProConfigApp.Utilities
{
    public static class ThreadingHelper
    {
        public static void RunAsync(Action<Dispatcher> backgroundAction)
        {
            if (backgroundAction != null)
            {
                BackgroundWorker worker = CreateWorker(backgroundAction);
                if (worker != null)
                {
                    worker.RunWorkerAsync();
                }
            }
        }

        public static void Run(Action<Dispatcher> backgroundAction)
        {
            if (backgroundAction != null)
            {
                BackgroundWorker worker = CreateWorker(backgroundAction);
                if (worker != null)
                {
                    worker.RunWorkerAsync();

                    // Blocks the calling thread, checking every 10 ms, until the worker is no
                    // longer busy.
                    while (worker.IsBusy)
                    {
                        Thread.Sleep(10);
                    }
                }
            }
        }

        private static BackgroundWorker CreateWorker(Action<Dispatcher> backgroundAction)
        {
            BackgroundWorker worker = null;

            if (backgroundAction != null)
            {
                worker = new BackgroundWorker();

                // Read on the calling thread before the worker starts, so the action gets the
                // caller's dispatcher, not one created for the pool thread.
                Dispatcher myDisp = Dispatcher.CurrentDispatcher;

                // BackgroundWorker catches exceptions thrown in DoWork. With no RunWorkerCompleted
                // handler, a failing action is not reported to the caller.
                worker.DoWork += (s, e) =>
                {
                    backgroundAction(myDisp);
                };
            }

            return worker;
        }
    }
}
