/*
 * Blocking waits on a Task<TResult> that return its result and rethrow the task's own exception
 * instead of the AggregateException that Task.Wait produces. Each overload calls the matching
 * Task.Wait and reads Result only after the wait has finished. The timeout forms throw
 * TimeoutException when Wait returns false. UnwrapException throws the single inner exception, or
 * the whole AggregateException when there are several.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValbeLia.ObdeVo.Threading
{
    public static class AwaitTaskResultExtension
    {
        public static TResult AwaitResult<TResult>(this Task<TResult> task)
        {
            try
            {
                task.Wait();
                // Result is read only after Wait has returned, so it comes back at once; a faulted
                // task would already have thrown from Wait.
                return task.Result;
            }
            catch (AggregateException ae)
            {
                // Unwrap AggregateException and throw original exception.
                throw UnwrapException(ae);
            }
        }

        public static TResult AwaitResult<TResult>(this Task<TResult> task, CancellationToken cancellationToken)
        {
            try
            {
                // A cancelled token makes Wait throw OperationCanceledException unwrapped, so the
                // catch does not see it and Result is never read.
                task.Wait(cancellationToken);
                return task.Result;
            }
            catch (AggregateException ae)
            {
                // Unwrap AggregateException and throw original exception.
                throw UnwrapException(ae);
            }
        }

        public static TResult AwaitResult<TResult>(this Task<TResult> task, TimeSpan timeout)
        {
            try
            {
                // On timeout the task keeps running and its result is abandoned; the
                // TimeoutException passes through the catch untouched.
                if (!task.Wait(timeout))
                {
                    throw new TimeoutException();
                }
                return task.Result;
            }
            catch (AggregateException ae)
            {
                // Unwrap AggregateException and throw original exception.
                throw UnwrapException(ae);
            }
        }

        public static TResult AwaitResult<TResult>(this Task<TResult> task, int millisecondsTimeout)
        {
            try
            {
                // Same as the TimeSpan form; a value of -1 waits without limit before Result is
                // read.
                if (!task.Wait(millisecondsTimeout))
                {
                    throw new TimeoutException();
                }
                return task.Result;
            }
            catch (AggregateException ae)
            {
                // Unwrap AggregateException and throw original exception.
                throw UnwrapException(ae);
            }
        }

        public static TResult AwaitResult<TResult>(this Task<TResult> task, int millisecondsTimeout, CancellationToken cancellationToken)
        {
            try
            {
                // Timeout ends in TimeoutException and cancellation ends in
                // OperationCanceledException; Result is reached only when the task has completed
                // in time.
                if (!task.Wait(millisecondsTimeout, cancellationToken))
                {
                    throw new TimeoutException();
                }
                return task.Result;
            }
            catch (AggregateException ae)
            {
                // Unwrap AggregateException and throw original exception.
                throw UnwrapException(ae);
            }
        }

        /// <summary>
        /// Never returns normally, since both branches throw; the throw at each call site only
        /// makes the catch block compile. One inner exception, such as an InvalidOperationException
        /// raised by the task, is thrown as it is, while two or more rethrow the AggregateException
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
