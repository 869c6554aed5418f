/*
 * Moves calls between blocking and asynchronous code. GetResponseAsync runs the blocking
 * Request.GetResponse call on the thread pool. RunSync and RunSyncTask work the other way: they
 * start an async function and block the caller until it completes. All of these synchronous runs
 * go through one factory, built in the static constructor.
 */
using QUABERIX.Core;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Backtesting.Client
{
    internal static class RequestExtensions
    {
        private static readonly TaskFactory factory;

        public static async Task<Response> GetResponseAsync(this Request request)
        {
            return await Task.Run(() => request.GetResponse());
        }

        public static TResult RunSync<TResult>(Func<Task<TResult>> function)
        {
            // StartNew on the default scheduler runs the function off the caller's context, so its
            // continuations do not wait on the blocked thread. Unwrap follows the inner task, and
            // GetResult rethrows that task's exception directly instead of wrapped in an
            // AggregateException.
            return RequestExtensions.factory.StartNew<Task<TResult>>(function).Unwrap<TResult>().GetAwaiter().GetResult();
        }

        public static void RunSyncTask(Func<Task> function)
        {
            RequestExtensions.factory.StartNew<Task>(function).Unwrap().GetAwaiter().GetResult();
        }

        static RequestExtensions()
        {
            // No cancellation, default creation and continuation options, and the thread-pool
            // scheduler.
            RequestExtensions.factory = new TaskFactory(CancellationToken.None, TaskCreationOptions.None, TaskContinuationOptions.None, TaskScheduler.Default);
        }
    }
}
