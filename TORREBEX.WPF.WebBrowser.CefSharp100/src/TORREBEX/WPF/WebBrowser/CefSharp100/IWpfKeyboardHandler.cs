/*
 * Disposable keyboard bridge that is given an HwndSource through Setup and receives WPF key-press
 * and text-input events.
 */
using System;
using System.Windows.Input;
using System.Windows.Interop;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public interface IWpfKeyboardHandler : IDisposable
    {
        void Setup(HwndSource source);

        void HandleKeyPress(KeyEventArgs e);

        void HandleTextInput(TextCompositionEventArgs e);
    }
}
