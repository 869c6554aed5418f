/*
 * Receives frames either as a shared handle or as a pixel buffer with width, height and a target
 * WPF Image; it is disposable.
 */
using System;
using System.Windows.Controls;
using CefSharp.Structs;
using Rect = CefSharp.Structs.Rect;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public interface IRenderHandler : IDisposable
    {
        void OnAcceleratedPaint(bool isPopup, Rect dirtyRect, IntPtr sharedHandle);

        void OnPaint(bool isPopup, Rect dirtyRect, IntPtr buffer, int width, int height, Image image);
    }
}
