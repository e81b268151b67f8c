/*
 * Blocking waits on a Task that rethrow the task's own exception instead of the AggregateException
 * that Task.Wait wraps it in. Each overload calls the matching Task.Wait. The timeout forms turn a
 * false return into a TimeoutException. UnwrapException throws the single inner exception, or the
 * whole AggregateException when there are several.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValbeLia.ObdeVo.Threading
{
    public static class AwaitTaskExtension
    {
        public static void Await(this Task task)
        {
            try
            {
                task.Wait();
            }
            catch (AggregateException ae)
            {
                // Unwrap AggregateException and throw original exception.
                throw UnwrapException(ae);
            }
        }

        /// <summary>
        /// If the token is cancelled, Wait throws OperationCanceledException directly and
        /// unwrapped, so it bypasses the catch block.
        /// </summary>
        public static void Await(this Task task, CancellationToken cancellationToken)
        {
            try
            {
                task.Wait(cancellationToken);
            }
            catch (AggregateException ae)
            {
                // Unwrap AggregateException and throw original exception.
                throw UnwrapException(ae);
            }
        }


        public static void Await(this Task task, TimeSpan timeout)
        {
            try
            {
                // Wait returns false on timeout and does not stop the task; only then is
                // TimeoutException thrown, and the catch does not intercept it.
                if (!task.Wait(timeout))
                {
                    throw new TimeoutException();
                }
            }
            catch (AggregateException ae)
            {
                // Unwrap AggregateException and throw original exception.
                throw UnwrapException(ae);
            }
        }

        /// <summary>
        /// Same as the TimeSpan form; a value of -1 waits without limit.
        /// </summary>
        public static void Await(this Task task, int millisecondsTimeout)
        {
            try
            {
                if (!task.Wait(millisecondsTimeout))
                {
                    throw new TimeoutException();
                }
            }
            catch (AggregateException ae)
            {
                // Unwrap AggregateException and throw original exception.
                throw UnwrapException(ae);
            }
        }

        /// <summary>
        /// Timeout ends in TimeoutException and cancellation ends in OperationCanceledException;
        /// only task failures are unwrapped.
        /// </summary>
        public static void Await(this Task task, int millisecondsTimeout, CancellationToken cancellationToken)
        {
            try
            {
                if (!task.Wait(millisecondsTimeout, cancellationToken))
                {
                    throw new TimeoutException();
                }
            }
            catch (AggregateException ae)
            {
                // Unwrap AggregateException and throw original exception.
                throw UnwrapException(ae);
            }
        }

        /// <summary>
        /// Never returns normally, since both branches throw; the throw at each call site only
        /// makes the catch block compile. One inner exception, for example an IOException raised by
        /// the task, escapes as that IOException, while two or more rethrow the AggregateException
        /// so that none is lost.
        /// </summary>
        private static Exception UnwrapException(AggregateException ae)
        {
            if (ae.InnerExceptions.Count > 1)
            {
                throw ae;
            }

            throw ae.InnerExceptions.First();
        }
    }
}
