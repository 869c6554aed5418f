/*
 * Uint bit flags; BTNALL 0x7 is ICON|TEXT|TOOLTIP, BMPALL 0xC is TOOLTIP|BITMAP, BMPBTNALL 0xE
 * adds TEXT, and STATUS sits alone at bit 16.
 */
using System;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    [Flags]
    public enum TF_LBI : uint
    {
        TF_LBI_ICON = 1u,
        TF_LBI_TEXT = 2u,
        TF_LBI_TOOLTIP = 4u,
        TF_LBI_BITMAP = 8u,
        TF_LBI_BALLOON = 0x10u,
        TF_LBI_CUSTOMUI = 0x20u,
        TF_LBI_BMPALL = 0xCu,
        TF_LBI_BMPBTNALL = 0xEu,
        TF_LBI_BTNALL = 0x7u,
        TF_LBI_STATUS = 0x10000u
    }
}
