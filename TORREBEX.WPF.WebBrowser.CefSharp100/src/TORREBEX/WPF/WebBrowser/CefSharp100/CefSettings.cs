/*
 * Settings type whose windowless rendering starts off, so Init skips its windowless-only switches
 * by default.
 */
using System.Runtime.CompilerServices;
using CefSharp;
namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public class CefSettings : CefSettingsBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CefSettings()
        {
            base.WindowlessRenderingEnabled = false;
        }
    }
}
