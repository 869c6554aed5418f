/*
 * Uint status flags; HIDDEN and DISABLED use the low bits and BTN_TOGGLED uses bit 16, so all
 * three combine.
 */
using System;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    [Flags]
    public enum TF_LBI_STATUS : uint
    {
        TF_LBI_STATUS_HIDDEN = 1u,
        TF_LBI_STATUS_DISABLED = 2u,
        TF_LBI_STATUS_BTN_TOGGLED = 0x10000u
    }
}
