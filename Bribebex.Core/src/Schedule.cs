/*
 * Runs one-shot actions once the local clock reaches a given time of day. A timer started in the
 * static constructor ticks every second. On each tick, under a shared lock, it runs every queued
 * task whose time has come and then drops those tasks. Run and Cancel take the same lock, so the
 * list never changes during a tick.
 */
using System;
using System.Timers;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Timer = System.Timers.Timer;

namespace Bribebex.Core
{
    /// <summary>
    /// 计划任务
    /// </summary>
    public static class Schedule
    {
        /// <summary>
        /// 定时器
        /// </summary>
        private static readonly Timer timer;
        /// <summary>
        /// 消息锁
        /// </summary>
        private static readonly object @lock;
        /// <summary>
        /// 任务列表
        /// </summary>
        private static readonly List<TimerTask> tasks;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Schedule()
        {
            @lock = new object();
            tasks = [];
            timer = new Timer();
            timer.Interval = 1000;
            timer.Elapsed += OnElapsed;
            timer.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnElapsed(Object sender, ElapsedEventArgs e)
        {
            lock (@lock)
            {
                // Due tasks are gathered here and removed after the loop, because removing from
                // Schedule.tasks inside its foreach would throw.
                List<TimerTask> tasks = [];
                foreach (var task in Schedule.tasks)
                {
                    // The time is compared as an HHmm integer. For example, 14:05 gives 1405, so a
                    // task with Time 1405 runs on the first tick at or after 14:05. A task whose
                    // time has already passed runs on the next tick.
                    if (Int32.Parse(DateTime.Now.ToString("HHmm")) >= task.Time)
                    {
                        // Actions run inside the lock, so a slow action delays every other task;
                        // one that throws is still removed and the rest of this tick goes on.
                        tasks.Add(task);
                        try
                        {
                            task.Action.Invoke();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                foreach (var task in tasks)
                {
                    Schedule.tasks.Remove(task);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TimerTask Run(Action action, Int32 time)
        {
            var task = new TimerTask();
            task.Action = action;
            task.Time = time;

            lock (@lock)
            {
                tasks.Add(task);
            }

            return task;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Cancel(TimerTask task)
        {
            lock (@lock)
            {
                tasks.Remove(task);
            }
        }
    }
}
