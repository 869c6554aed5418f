/*
 * Runs actions on the WPF application's dispatcher thread, in a blocking, fire-and-forget or
 * awaitable form. Each method first checks whether the caller is already on that thread, and if so
 * runs the action directly.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Bribebex.WPF.Core
{
    public static class Execute
    {
        static readonly Dispatcher dispatcher;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Execute()
        {
            // Read once, so the first use of this class must come after Application.Current
            // exists.
            dispatcher = Application.Current.Dispatcher;
        }
        /// <summary>
        /// 在UI线程执行同步方法
        /// </summary>
        /// <param name="action"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OnUIThread(this Action action)
        {
            if (dispatcher.CheckAccess())
            {
                action();
                return;
            }

            Exception exception = null;
            Action syncAction = () =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // Captured instead of thrown inside the dispatcher, so it can be rethrown on
                    // the calling thread after Invoke returns, with the original exception as
                    // InnerException.
                    exception = ex;
                }
            };
            dispatcher.Invoke(syncAction);
            if (exception != null)
            {
                throw new TargetInvocationException(Resource.ExceptionOnUIThread, exception);
            }
        }

        /// <summary>
        /// 在UI线程上异步执行
        /// </summary>
        /// <param name="action"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BeginOnUIThread(this Action action)
        {
            if (dispatcher.CheckAccess())
            {
                action();
                return;
            }

            // Returns at once; the action runs later, and any exception from it surfaces on the
            // dispatcher, not here.
            dispatcher.BeginInvoke(action);
        }

        /// <summary>
        ///  在UI线程上异步执行方法，并返回一个Task对象
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Task OnUIThreadAsync(this Action action)
        {
            if (dispatcher.CheckAccess())
            {
                action();
                // On the UI thread the action has already run, so a completed task is returned and
                // any exception is thrown directly rather than through the task.
                return Task.FromResult(false);
            }

            var tcs = new TaskCompletionSource<object>();
            Action asyncAction = delegate
            {
                try
                {
                    action();
                    tcs.SetResult(null);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            };
            dispatcher.BeginInvoke(asyncAction);
            return tcs.Task;
        }
    }
}
