/*
 * Uint menu-item flags with one bit each, so CHECKED|GRAYED gives 0x11.
 */
using System;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    [Flags]
    public enum TF_LBMENUF : uint
    {
        TF_LBMENUF_CHECKED = 1u,
        TF_LBMENUF_SUBMENU = 2u,
        TF_LBMENUF_SEPARATOR = 4u,
        TF_LBMENUF_RADIOCHECKED = 8u,
        TF_LBMENUF_GRAYED = 0x10u
    }
}
