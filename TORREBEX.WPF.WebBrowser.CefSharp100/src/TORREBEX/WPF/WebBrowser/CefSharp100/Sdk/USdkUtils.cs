/*
 * Requests a JavaScript heap garbage collection through the browser's DevTools client. It holds
 * the browser only weakly, so this helper never keeps it alive.
 */
using CefSharp;
using CefSharp.DevTools;
using System;

namespace TORREBEX.WPF.WebBrowser.CefSharp100.Sdk;

public class USdkUtils : TORREBEX.WPF.Core.IUSdkUtils
{
    private readonly WeakReference _w;

    public USdkUtils(IWebBrowser browser)
    {
        _w = new WeakReference(browser);
    }

    /// <summary>
    /// 触发 js gc
    /// </summary>
    public void CollectGarbage()
    {
        var b = _w.Target as IWebBrowser;
        if (b is null)
            return;

        // Any exception is swallowed, and the collection request is not awaited.
        try
        {
            using var client = b.GetDevToolsClient();
            client.HeapProfiler.CollectGarbageAsync();

        }
        catch
        {
        }
    }
}
