/*
 * Bridges blocking and asynchronous code. GetResponseAsync moves the blocking request.GetResponse
 * onto the thread pool so that callers can await it. RunSync and RunSyncWithResult go the other
 * way: they start an async delegate through the shared factory, unwrap the nested task, and block
 * the caller until that task ends.
 */
using QUABERIX.Core;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace AsyncBridge
{
    static class AsyncHelpers
    {
        /// <summary>
        /// Bound to TaskScheduler.Default, so delegates start on pool threads that lack the
        /// caller's synchronization context. Their awaits therefore do not resume on the blocked
        /// caller thread.
        /// </summary>
        static readonly TaskFactory _taskFactory;
        static AsyncHelpers()   // static constructor
        {
            // 创建一个 TaskFactory (Default TaskScheduler)
            _taskFactory = new TaskFactory(CancellationToken.None,
                                           TaskCreationOptions.None,
                                           TaskContinuationOptions.None,
                                           TaskScheduler.Default);
        }

        /// <summary>
        /// 将任务包装到线程池里执行
        /// </summary>
        /// <param name="request">请求对象</param>
        public static async Task<Response> GetResponseAsync(this Request request)
        {
            // 将任务包装到线程池中执行
            return await Task.Run(() => request.GetResponse());
        }

        /// <summary>
        /// 通过不使用 ConfigureAwait(false).GetAwaiter().GetResult() 构造， 以上方法解决了死锁问题。
        /// </summary>
        /// <param name="func">原来的代码</param>
        public static TResult RunSyncWithResult<TResult>(Func<Task<TResult>> func)
        {
            // StartNew on a Func<Task<TResult>> yields Task<Task<TResult>>. Unwrap gives the task
            // for the delegate's whole run, and GetResult rethrows its exception directly rather
            // than as an AggregateException.
            return _taskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }

        /// <summary>
        /// 通过不使用 ConfigureAwait(false).GetAwaiter().GetResult() 构造， 以上方法解决了死锁问题。
        /// </summary>
        /// <param name="func">原来的代码</param>
        public static void RunSync(Func<Task> func)
        {
            // Without Unwrap this would wait only until func returned its task, not until that
            // task completed.
            _taskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }
    }
}
