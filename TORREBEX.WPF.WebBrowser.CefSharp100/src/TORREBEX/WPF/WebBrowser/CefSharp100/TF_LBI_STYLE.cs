/*
 * Uint style flags combined by OR: six display bits from 0x1 to 0x20, and three button kinds at
 * bits 16 to 18.
 */
using System;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    [Flags]
    public enum TF_LBI_STYLE : uint
	{
		TF_LBI_STYLE_HIDDENSTATUSCONTROL = 1u,
		TF_LBI_STYLE_SHOWNINTRAY = 2u,
		TF_LBI_STYLE_HIDEONNOOTHERITEMS = 4u,
		TF_LBI_STYLE_SHOWNINTRAYONLY = 8u,
		TF_LBI_STYLE_HIDDENBYDEFAULT = 0x10u,
		TF_LBI_STYLE_TEXTCOLORICON = 0x20u,
		TF_LBI_STYLE_BTN_BUTTON = 0x10000u,
		TF_LBI_STYLE_BTN_MENU = 0x20000u,
		TF_LBI_STYLE_BTN_TOGGLE = 0x40000u
	}
}
