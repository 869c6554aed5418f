/*
 * Uint flags with one bit; zero, TF_DTLBI_NONE, means no bit is set.
 */
using System;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    [Flags]
    public enum TF_DTLBI : uint
    {
        TF_DTLBI_NONE = 0u,
        TF_DTLBI_USEPROFILEICON = 1u
    }
}
