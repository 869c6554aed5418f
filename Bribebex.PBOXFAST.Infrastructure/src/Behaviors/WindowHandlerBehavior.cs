/*
 * Connects the attached window to MarketProcess's message handling. After the window loads, its
 * native handle is stored as MarketProcess.Instance.NotifyHandle and a hook is added to its
 * message loop. The hook copies each WM_COPYDATA payload from lParam into a COPYDATASTRUCT and
 * passes it to MarketProcess.Instance.HandleMessage.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Interop;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure.Behaviors
{
    /// <summary>
    /// 主窗口行为
    /// </summary>
    public class WindowHandlerBehavior : Behavior<Window>
    {
        private Global global;
        private Window window;

        protected override void OnAttached()
        {
            base.OnAttached();
            this.global = (Global)IoC.Get<IGlobal>();
            this.window = this.AssociatedObject;

            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }


        /// <summary>
        /// 窗户加载后执行的函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // PresentationSource.FromVisual returns the window's HwndSource only once a native
            // window exists, which holds by the time Loaded is raised.
            var _source = PresentationSource.FromVisual(window) as HwndSource;

            MarketProcess.Instance.NotifyHandle = _source.Handle;

            _source.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            switch (msg)
            {
                case 74: //WM_COPYDATA的消息标志
                    COPYDATASTRUCT copyData = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));

                    MarketProcess.Instance.HandleMessage(copyData);
                    break;
            }
            // handled is never set, so every message, including WM_COPYDATA, still reaches later
            // hooks and the default window procedure.
            return IntPtr.Zero;
        }


    }
}
