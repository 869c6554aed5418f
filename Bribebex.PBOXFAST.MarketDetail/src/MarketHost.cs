/*
 * Hosts a native child window inside WPF and lends its handle to the MarketProcess singleton,
 * which embeds the market display in it. BuildWindowCore creates the window when WPF builds the
 * host, the first Loaded event hands the handle over for embedding, and every later size change is
 * sent on as a whole-number width and height. DestroyWindowCore releases the window when the host
 * is torn down.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.MarketDetail
{
    public class MarketHost : HwndHost
    {
        /// <summary>
        /// Loaded can fire more than once, for example after the control is re-added to the tree;
        /// this flag keeps the embedding to a single call.
        /// </summary>
        private bool _isEmbed = false;//是否嵌入成功

        public MarketHost()
        {
            this.Loaded += MarketHost_Loaded;
            this.SizeChanged += MarketHost_SizeChanged;
        }

        private void MarketHost_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isEmbed)
            {
                MarketProcess.Instance.EmbedMarket(this.Handle);
                _isEmbed = true;
            }
        }

        private void MarketHost_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Math.Ceiling rounds fractional sizes up, so 100.2 by 50.7 is sent as 101 by 51.
            int width = (int)Math.Ceiling(e.NewSize.Width);
            int height = (int)Math.Ceiling(e.NewSize.Height);
            MarketProcess.Instance.UpdateMarketSize(width, height);
        }

        /// <summary>
        /// 创建一个顶级子窗口，在该窗口中运行外部exe
        /// </summary>
        /// <param name="hwndParent">行情标签的句柄</param>
        /// <returns>返回该子窗口的句柄</returns>
        protected override System.Runtime.InteropServices.HandleRef BuildWindowCore(System.Runtime.InteropServices.HandleRef hwndParent)
        {
            // Created with zero width and height; the real size arrives later through SizeChanged.
            IntPtr childHwnd = Win32.CreateWindowEx(
                0,
                Constant.MARKET_PROCESS_NAME,
                "",
                0x52000000, // WS_CHILD | WS_VISIBLE | WS_CLIPCHILDREN
                0,
                0,
                0,
                0,
                hwndParent.Handle,
                (IntPtr)2,
                IntPtr.Zero,
                0);
            // The HandleRef ties the new window to this host, and WPF later passes it back to
            // DestroyWindowCore.
            return new System.Runtime.InteropServices.HandleRef(this, childHwnd);
        }

        /// <summary>
        /// 销毁之前创建的子窗口
        /// </summary>
        /// <param name="hwnd"></param>
        protected override void DestroyWindowCore(System.Runtime.InteropServices.HandleRef hwnd)
        {
            Win32.DestroyWindow(hwnd.Handle);
        }
    }
}
