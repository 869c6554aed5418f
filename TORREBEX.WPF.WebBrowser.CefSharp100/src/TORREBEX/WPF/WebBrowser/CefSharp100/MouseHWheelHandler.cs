/*
 * Hooks a window's message loop to catch WM_MOUSEHWHEEL and forwards it to the owning
 * ChromiumWebBrowser as MouseHWheelEventArgs. Setup attaches the hook to one HwndSource until
 * UnSetup removes it. Dispose also detaches the hook and drops the owner, so later messages are
 * ignored.
 */
namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    using System;
    using System.Windows.Input;
    using System.Windows.Interop;

    public class MouseHWheelHandler : IDisposable
    {
        private const int WM_MOUSEHWHEEL = 0x020E;

        private bool _setup;
        private ChromiumWebBrowser _owner;
        private HwndSource _hwndSource;

        public MouseHWheelHandler(ChromiumWebBrowser browser)
        {
            _owner = browser;
        }

        public void Dispose()
        {
            _hwndSource?.RemoveHook(HwndHook);
            _hwndSource = null;
            _owner = null;
        }

        public void Setup(HwndSource source)
        {
            // A second Setup call is ignored, even with a different source, until UnSetup resets
            // the flag.
            if (_setup)
            {
                return;
            }
            _hwndSource = source;
            _setup = true;
            _hwndSource.AddHook(HwndHook);
        }

        public void UnSetup()
        {
            _hwndSource?.RemoveHook(HwndHook);
            _hwndSource = null;
            _setup = false;
        }

        private IntPtr HwndHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_MOUSEHWHEEL:
                    {
                        var delta = GetHiInt(wParam);
                        var args = new MouseHWheelEventArgs(Mouse.PrimaryDevice, delta);
                        _owner?.OnMouseHWheel(args);
                        handled = args.Handled;
                        // When the owner set Handled, the message is marked handled and 1 is
                        // returned; otherwise 0.
                        return args.Handled ? (IntPtr)1 : IntPtr.Zero;
                    }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// The wheel delta is the signed high word of wParam: 0x00780000 gives 120 and 0xFF880000
        /// gives -120, because the short cast keeps the sign.
        /// </summary>
        private static int GetHiInt(IntPtr intPtr)
        {
            if (Environment.Is64BitProcess)
            {
                return (short)((intPtr.ToInt64() >> 16) & 0xffff);
            }

            var x = intPtr.ToInt32();
            return (short)((x >> 16) & 0xffff);
        }
    }
}
