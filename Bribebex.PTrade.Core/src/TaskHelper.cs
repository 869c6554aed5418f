/*
 * Wrappers around Task.Run that log the task's exception through UcfContext if the task is already
 * faulted when Task.Run returns. Each overload returns the task unchanged.
 */
using TORREBEX.WPF.Core;
using System;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Core
{
    public class TaskHelper
    {      
        public static Task Run(Action action)
        {
            Task task = Task.Run(action);
            // The task is checked only here, right after it starts, so a fault that happens later
            // reaches only code that observes the returned task.
            if (task.IsFaulted && task.Exception != null)
            {
                UcfContext.LogException(task.Exception);
            }
            return task;
        }

        public static Task Run<TResult>(Func<Task> function)
        {
            Task task = Task.Run(function);
            if (task.IsFaulted && task.Exception != null)
            {
              
                UcfContext.LogException(task.Exception);
            }
            return task;
        }

        public static Task<TResult> Run<TResult>(Func<TResult> function)
        {
            Task<TResult> task = Task.Run(function);
            if (task.IsFaulted && task.Exception != null)
            {             
                UcfContext.LogException(task.Exception);
            }
            return task;
        }

        public static Task<TResult> Run<TResult>(Func<Task<TResult>> function)
        {
            Task<TResult> task = Task.Run(function);
            if (task.IsFaulted && task.Exception != null)
            {
                UcfContext.LogException(task.Exception);
            }
            return task;
        }

    }
}
