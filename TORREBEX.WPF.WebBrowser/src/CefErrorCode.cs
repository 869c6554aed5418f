using System;

namespace TORREBEX.WPF.WebBrowser
{
    /// <summary>
    /// The engine's network error code, carried by number from the browser plug-in.
    /// </summary>
    public enum CefErrorCode
    {
        None = 0,
    }

    /// <summary>
    /// The engine's certificate status flags, carried by number from the browser plug-in.
    /// </summary>
    [Flags]
    public enum CertStatus
    {
        None = 0,
    }
}
