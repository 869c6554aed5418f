/*
 * Uint single-bit flags from 0x1 to 0x800; opposing pairs such as LABELS and NOLABELS use separate
 * bits, so both can be set.
 */
using System;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    [Flags]
    public enum TF_SFT : uint
	{
		TF_SFT_SHOWNORMAL = 1u,
		TF_SFT_DOCK = 2u,
		TF_SFT_MINIMIZED = 4u,
		TF_SFT_HIDDEN = 8u,
		TF_SFT_NOTRANSPARENCY = 0x10u,
		TF_SFT_LOWTRANSPARENCY = 0x20u,
		TF_SFT_HIGHTRANSPARENCY = 0x40u,
		TF_SFT_LABELS = 0x80u,
		TF_SFT_NOLABELS = 0x100u,
		TF_SFT_EXTRAICONSONMINIMIZED = 0x200u,
		TF_SFT_NOEXTRAICONSONMINIMIZED = 0x400u,
		TF_SFT_DESKBAND = 0x800u
	}
}
