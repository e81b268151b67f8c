/*
 * Runs an action on a BackgroundWorker thread and hands it the Dispatcher of the thread that set
 * the worker up, so the action can post work back to that thread. RunAsync starts the worker and
 * returns at once. Run starts it and then waits until the worker is no longer busy. After the
 * wait, Run rethrows any exception the action threw. CreateWorker builds the worker for both
 * methods.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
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
                // CreateWorker returns null only for a null action, and a null action is already
                // ruled out above.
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
                // The action's exception is kept here and thrown to the caller once the wait ends.
                Exception error = null;
                // The wrapper catches the action's exception itself. DoWork then ends normally,
                // and the exception goes to the caller of Run instead of to RunWorkerCompleted.
                BackgroundWorker worker = CreateWorker(d =>
                {
                    try
                    {
                        backgroundAction(d);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                });
                if (worker != null)
                {
                    worker.RunWorkerAsync();

                    // Polls every 10 ms and blocks the calling thread for the whole run.
                    while (worker.IsBusy)
                    {
                        Thread.Sleep(10);
                    }

                    if (error != null)
                    {
                        // Capture(...).Throw() keeps the action's original stack trace. A plain
                        // throw would start the trace here.
                        ExceptionDispatchInfo.Capture(error).Throw();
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

                // Read on the calling thread before the worker starts. The action therefore gets
                // the caller's dispatcher, not one for the pool thread it runs on.
                Dispatcher myDisp = Dispatcher.CurrentDispatcher;

                // BackgroundWorker catches exceptions thrown in DoWork. RunWorkerCompleted throws
                // them again on the caller's context.
                worker.DoWork += (s, e) =>
                {
                    backgroundAction(myDisp);
                };
                worker.RunWorkerCompleted += (s, e) =>
                {
                    if (e.Error != null)
                    {
                        ExceptionDispatchInfo.Capture(e.Error).Throw();
                    }
                };
            }

            return worker;
        }
    }
}
