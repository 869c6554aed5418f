/*
 * Keeps JavaScript callbacks per event name in two maps: one holds listeners that stay registered,
 * and the other holds listeners that fire once. Emit starts every listener for an event without
 * waiting for it to finish. It runs the persistent listeners first, then the once listeners, and
 * that once list is emptied as it fires.
 */
using CefSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace TORREBEX.WPF.WebBrowser.CefSharp100.Sdk;

/// <summary>
/// 事件发射器
/// </summary>
public class EventEmitter : TORREBEX.WPF.Core.IEventEmitter
{
    private readonly ConcurrentDictionary<string, List<IJavascriptCallback>> _evt;
    private readonly ConcurrentDictionary<string, List<IJavascriptCallback>> _onceEvt;

    /// <summary>
    /// 脚本执行超时（毫秒）
    /// </summary>
    public int ExecuteTimeout { get; set; } = 5000;

    public EventEmitter()
    {
        _evt = new ConcurrentDictionary<string, List<IJavascriptCallback>>();
        _onceEvt = new ConcurrentDictionary<string, List<IJavascriptCallback>>();
    }

    public void On(string eventName, object listener)
    {
        // Listeners that are not IJavascriptCallback are ignored without error. Adding the same
        // callback twice makes it run twice per Emit.
        if (listener is not IJavascriptCallback callback)
            return;

        var list = _evt.GetOrAdd(eventName, _ => new List<IJavascriptCallback>());
        list.Add(callback);
    }

    public void Once(string eventName, object listener)
    {
        if (listener is not IJavascriptCallback callback)
            return;

        var list = _onceEvt.GetOrAdd(eventName, _ => new List<IJavascriptCallback>());
        list.Add(callback);
    }

    public void Off(string eventName, object listener)
    {
        if (listener is not IJavascriptCallback callback)
            return;

        if (_evt.TryGetValue(eventName, out var list))
        {
            // List.Remove drops only the first match, so a callback added twice needs two Off
            // calls; the callback is removed from both maps.
            list.Remove(callback);
        }

        if (!_onceEvt.TryGetValue(eventName, out list))
        {
            return;
        }

        if (!list.Contains(callback))
        {
            return;
        }

        list.Remove(callback);
    }

    public void Emit(string eventName, params object[] parms)
    {
        List<IJavascriptCallback> clones;
        if (_evt.TryGetValue(eventName, out var list))
        {
            // Iterates a copy, so listeners added or removed during the loop do not break
            // enumeration. Disposed or non-executable callbacks are skipped, and synchronous
            // exceptions are swallowed.
            clones = new List<IJavascriptCallback>(list);
            foreach (var item in clones)
            {
                try
                {
                    if (item.IsDisposed || !item.CanExecute)
                        continue;

                    item.ExecuteWithTimeoutAsync(TimeSpan.FromMilliseconds(ExecuteTimeout), parms);
                }
                catch
                {
                }
            }
        }

        if (!_onceEvt.TryGetValue(eventName, out list))
        {
            return;
        }

        clones = new List<IJavascriptCallback>(list);
        // The list is emptied before invoking, so each once registration fires at most one time
        // even if a listener emits the same event again.
        list.Clear();

        foreach (var item in clones)
        {
            try
            {
                if (item.IsDisposed || !item.CanExecute)
                    continue;

                item.ExecuteWithTimeoutAsync(TimeSpan.FromMilliseconds(ExecuteTimeout), parms);
            }
            catch
            {
            }
        }
    }

    public void RemoveAllListeners()
    {
        _evt.Clear();
        _onceEvt.Clear();
    }
}
