/*
 * Turns a CWindow into a borderless window with a custom WindowChrome, and hooks its Win32 message
 * loop once the handle exists. The chrome's caption height and resize border come from the window
 * and are kept in step through property-change listeners, which are released when the window
 * closes. The message hook handles two messages. WM_GETMINMAXINFO is answered so that a maximised
 * window fills the work area of its nearest monitor and keeps its MinWidth and MinHeight.
 * WM_SETCURSOR is routed to OnNcActivate, which makes an active owned CWindow blink when its
 * inactive owner is clicked.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Shell;
using CoreBase = Bribebex.WPF.Core;

namespace Bribebex.WPF.Controls.Behaviors
{
    /// <summary>
    /// BorderlessWindowBehavior
    /// </summary>
    public class BorderlessWindowBehavior : System.Windows.Interactivity.Behavior<CWindow>
    {
        /// <summary>
        /// 当附加到依赖对象时，运行： <see cref="Behavior.OnAttached"/>
        /// </summary>
        /// <remarks>
        /// 当行为附加到其 <see cref="System.Windows.Interactivity.Behavior.AssociatedObject"/> 并且 <see cref="System.Windows.Interactivity.Behavior.AssociatedObject"/> 成功设置后引发此事件。
        /// 因为此行为在处理设计时渐近时依赖于此事件，所以这种情况通常发生在派生类。
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnAttached()
        {
            base.OnAttached();

            var window = this.AssociatedObject;

            window.SourceInitialized += (o, s) =>
            {
                // The handle only exists once SourceInitialized fires, which is why the hook and
                // the style change are deferred to this handler.
                IntPtr handle = (new WindowInteropHelper(window)).Handle;
                HwndSource.FromHwnd(handle)?.AddHook(new HwndSourceHook(this.WindowProc));

                int style = CoreBase.Win32.GetWindowLong(handle, CoreBase.Win32.GWL_STYLE);
                // XOR flips the 0x80000 bit rather than clearing it, so the result depends on
                // whether the style already had that bit set.
                style = style ^ 0x80000;
                CoreBase.Win32.SetWindowLong(handle, CoreBase.Win32.GWL_STYLE, style);
            };

            // Gives zero thickness unless the window can resize; otherwise any side with a zero
            // border gets 1 so a resize edge still exists, e.g. BorderThickness (0,2,0,2) becomes
            // (1,2,1,2).
            Thickness GetResizeBorderThickness(Window w)
            {
                Thickness result = new Thickness(0);
                if (w.ResizeMode == ResizeMode.CanResize)
                {
                    result = new Thickness()
                    {
                        Left = (w.BorderThickness.Left == 0) ? 1 : w.BorderThickness.Left,
                        Top = (w.BorderThickness.Top == 0) ? 1 : w.BorderThickness.Top,
                        Right = (w.BorderThickness.Right == 0) ? 1 : w.BorderThickness.Right,
                        Bottom = (w.BorderThickness.Bottom == 0) ? 1 : w.BorderThickness.Bottom
                    };
                }

                return result;
            };

            var chrome = new WindowChrome()
            {
                CaptionHeight = window.CaptionHeight,
                CornerRadius = window.CornerRadius,
                ResizeBorderThickness = GetResizeBorderThickness(window),
                GlassFrameThickness = new Thickness(0)

            };
            // Setting the chrome on the window replaces the standard frame; with
            // GlassFrameThickness 0 no glass is drawn.
            window.SetValue(WindowChrome.WindowChromeProperty, chrome);

            // These handlers keep the chrome in step with later changes to ResizeMode and
            // CaptionHeight; the listeners are removed when the window closes.
            var resizeModeDescriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(Window.ResizeModeProperty, typeof(Window));
            EventHandler onResizeModeChanged = (o, s) =>
            {
                // The chrome is read back from the window instead of the local variable, so the
                // update goes to whichever WindowChrome is set at the time of the change.
                var c = window.GetValue(WindowChrome.WindowChromeProperty) as WindowChrome;
                c.ResizeBorderThickness = GetResizeBorderThickness(window);
            };
            resizeModeDescriptor.AddValueChanged(this.AssociatedObject, onResizeModeChanged);

            var captionHeightDescriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(CWindow.CaptionHeightProperty, typeof(CWindow));
            EventHandler onCaptionHeightChanged = (o, s) =>
            {
                var c = window.GetValue(WindowChrome.WindowChromeProperty) as WindowChrome;
                c.CaptionHeight = window.CaptionHeight;
            };
            captionHeightDescriptor.AddValueChanged(this.AssociatedObject, onCaptionHeightChanged);

            // AddValueChanged holds a strong reference to the window and its handler, so the
            // listeners are removed here to let a closed window be collected.
            window.Closed += (o, s) =>
            {
                resizeModeDescriptor.RemoveValueChanged(window, onResizeModeChanged);
                captionHeightDescriptor.RemoveValueChanged(window, onCaptionHeightChanged);
            };

        }

        /// <summary>
        /// WndProc
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IntPtr WindowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Every other message is passed through with handled left unchanged.
            switch (msg)
            {
                case 0x0020: // WM_SETCURSOR
                    {
                        // OnNcActivate decides handled itself, so a click that ends up blinking an
                        // owned window is swallowed.
                        this.OnNcActivate(lParam, ref handled);
                        break;
                    };
                case CoreBase.Win32.WM_GETMINMAXINFO:
                    {
                        this.OnGetMinMaxInfo(hWnd, lParam);
                        // Marking the message handled keeps default processing from overriding the
                        // MINMAXINFO values written back.
                        handled = true;
                        break;
                    };
            }

            // Zero is returned for every message, whether or not it was handled.
            return IntPtr.Zero;
        }

        /// <summary>
        /// OnGetMinMaxInfo
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="lParam"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnGetMinMaxInfo(IntPtr hWnd, IntPtr lParam)
        {
            // The structure is copied out of lParam, edited, and written back at the end of the
            // method; edits to the copy have no effect until then.
            var mmi = (CoreBase.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(CoreBase.MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            var pMonitor = CoreBase.Win32.MonitorFromWindow(hWnd, CoreBase.Win32.MONITOR_DEFAULTTONEAREST);
            // If no monitor is found, the structure is written back unchanged.
            if (pMonitor != IntPtr.Zero)
            {
                var monitorInfo = new CoreBase.MONITORINFO();
                CoreBase.Win32.GetMonitorInfo(pMonitor, monitorInfo);
                var rcWorkArea = monitorInfo.Work;
                var rcMonitorArea = monitorInfo.Monitor;

                // MaxPosition is relative to the monitor, so the work area's offset puts the
                // maximised window at the top-left corner of the work area.
                mmi.MaxPosition.X = Math.Abs(rcWorkArea.Left - rcMonitorArea.Left);
                // Example: a 1920x1080 monitor with a 40-pixel bar along its top has work area
                // (0,40)-(1920,1080), giving MaxPosition (0,40) and MaxSize 1920x1040.
                mmi.MaxPosition.Y = Math.Abs(rcWorkArea.Top - rcMonitorArea.Top);
                mmi.MaxSize.X = Math.Abs(rcWorkArea.Right - rcWorkArea.Left);
                mmi.MaxSize.Y = Math.Abs(rcWorkArea.Bottom - rcWorkArea.Top);


                var window = this.AssociatedObject;
                // A zero minimum leaves the system's own minimum tracking size; non-zero values
                // are truncated to whole units by the int cast.
                if (window.MinWidth != 0)
                {
                    mmi.MinTrackSize.X = (int)window.MinWidth;
                }
                if (window.MinHeight != 0)
                {
                    mmi.MinTrackSize.Y = (int)window.MinHeight;
                }

            }

            // The final argument tells the marshaller to release the old contents at lParam before
            // writing.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// OnNcActivate
        /// </summary>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnNcActivate(IntPtr lParam, ref bool handled)
        {

            // Only these two exact lParam values lead to the owned-window check; any other value
            // ends with handled set to false.
            if ((lParam.ToInt32() == 0x0203FFFE
                || lParam.ToInt32() == 0x0201FFFE))
            {
                var window = this.AssociatedObject;
                // When the owner is inactive but owns windows, the first active owned CWindow
                // found raises Blink, and the message is marked handled.
                if (!window.IsActive && window.OwnedWindows.Count > 0)
                {
                    foreach (Window item in window.OwnedWindows)
                    {
                        if ((item as CWindow)?.IsActive == true)
                        {
                            var routedEventArgs = new RoutedEventArgs(CWindow.BlinkRoutedEvent, item);
                            (item as CWindow).RaiseEvent(routedEventArgs);

                            handled = true;
                            return;
                        }
                    }
                }
            }

            handled = false;
        }
    }
}
