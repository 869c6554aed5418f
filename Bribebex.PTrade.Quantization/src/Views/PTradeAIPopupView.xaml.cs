/*
 * Sizes a popup window from saved settings and the screen's working area, and persists its size.
 * The constructor reads the stored width and height, raises each to a floor and applies them
 * through WindowRectSet; hiding or closing writes Width and Height back under the same
 * "aipopup-view" keys for the next construction. A debounced listener, once set up, snaps the
 * embedded Browser width to whole device pixels using the system DPI scale, sharing isResizing and
 * scaleTimer between the size handler and the resize step.
 */
namespace Bribebex.PTrade.Quantization.Views
{
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Quantization.ViewModels;
    using Bribebex.PBOXFAST.Infrastructure;

    using TORREBEX.WPF.Controls;

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Threading;

    public partial class PTradeAIPopupView : HsWindow
    {
        /// <summary>
        /// Defaults that also act as floors: settings below 360 or 770 are raised to them.
        /// </summary>
        private double hBorderWidth = 360.0;
        private double hToolbarHeight = 770.0;

        // DPI 比例
        private double dpiScale = 1.0;
        private DispatcherTimer scaleTimer;
        /// <summary>
        /// True only while BrowserScaleFix_OnDpiChanged sets Browser.Width, so size events raised
        /// meanwhile do not restart the timer.
        /// </summary>
        private bool isResizing;



        #region 窗口初始空白比例设置

        public PTradeAIPopupView()
        {
            this.Name = "_BRIBEBEX_AI_POPUP_WINDOW_";
            InitializeComponent();

            // For example, a saved width of 300 becomes 360, so the window never reopens narrower
            // than the floor.
            hBorderWidth = Math.Max(ConfigHelper.Read<double>("aipopup-view", "BorderWidth", 360.0, true), 360);
            hToolbarHeight = Math.Max(ConfigHelper.Read<double>("aipopup-view", "WindowHeight", 770.0, true), 770);

            WindowRectSet();
            this.IsVisibleChanged += WindowIsVisibleChanged;
        }

        #endregion 窗口初始空白比例设置

        #region 窗口改变大小时处理

        private void WindowIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Fires on both show and hide; only hiding saves, in addition to the save in OnClosed.
            if (Visibility != Visibility.Visible)
            {
                ConfigHelper.Save("aipopup-view", "BorderWidth", Width, true);
                ConfigHelper.Save("aipopup-view", "WindowHeight", Height, true);
                LogHelper.LogInfo($"窗口离开前保存大小:{Height},{Width}", "WindowIsVisibleChanged");
            }
        }
        protected override void OnClosed(EventArgs e)
        {
            ConfigHelper.Save("aipopup-view", "BorderWidth", Width, true);
            ConfigHelper.Save("aipopup-view", "WindowHeight", Height, true);
            LogHelper.LogInfo($"窗口离开前保存大小:{Height},{Width}", "OnClosed");
             
            base.OnClosed(e);
        }

        /// <summary>
        /// Re-applies the stored size rather than the current one, so a manual resize is
        /// overwritten.
        /// </summary>
        private void cbGridWidthChanged(object sender, RoutedEventArgs e)
        {
            WindowRectSet();
        }

        #endregion 窗口改变大小时处理


        #region 窗口空白自动比例设置大小
        private void WindowRectSet()
        {
            var workingArea = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle).WorkingArea;
            var workingAreaHeight = workingArea.Height;

            // 计算窗口高度
            // 如果屏幕高度小于设定值，使用0.7倍屏幕高度，否则使用设定高度
            double windowHeight;
            double windowWidth;

            // Compared against the stored height, not the 770 floor: with a saved height of 900
            // and a working area of 880, this branch gives 616.
            if (workingAreaHeight <= hToolbarHeight)
            {
                // For a 720-pixel working area, height and minimum height both become 504, while
                // width still comes from hBorderWidth.
                windowHeight = workingAreaHeight * 0.7;
                MinHeight = windowHeight;
                windowWidth = hBorderWidth;
            }
            else
            {
                MinHeight = 770;
                windowHeight = hToolbarHeight;
                windowWidth = hBorderWidth;
            }

            MinWidth = 360;
            Height = windowHeight;
            Width = windowWidth;
            LogHelper.LogInfo(
                $"WindowRectSet called. MinHeight:{MinHeight}, MinWidth:{MinWidth}, Height:{Height}, Width:{Width}",
                "WindowRectSet");
        }
        #endregion 窗口空白自动比例设置大小

        
        #region Browser 缩放逻辑
        /// <summary>
        /// 初始化 DPI 比例，并在窗口大小改变后延迟调整 Browser 宽度
        /// </summary>
        private void BrowserScaleFix_SetupDpiListener()
        {
            // 延迟缩放，确保布局完成
            scaleTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(200)
            };

            // 初始化记录 DPI比例
            UpdateSystemDpiScale();

            // Stopping here makes the timer one-shot, so each burst of size changes yields a
            // single adjustment 200 ms after the last one.
            scaleTimer.Tick += (sender, e) =>
            {
                scaleTimer.Stop();
                BrowserScaleFix_OnDpiChanged();
            };

            // 监听窗口大小改变事件
            this.SizeChanged += (sender, e) =>
            {
                if (isResizing)
                {
                    return; // 避免重入
                }

                scaleTimer.Stop();
                scaleTimer.Start();
            };
        }


        /// <summary>
        /// 根据 DPI 比例调整 Browser 宽度
        /// </summary>
        private void BrowserScaleFix_OnDpiChanged()
        {
            // Raised before touching Browser.Width so the SizeChanged handler ignores events
            // caused by this step.
            isResizing = true;

            try
            {
                // 计算有效的基础宽度
                var baseWidth = Math.Floor(this.ActualWidth - 2);
                // Widths outside the window's own limits leave the browser width unchanged.
                if (baseWidth >= this.MinWidth && baseWidth <= this.MaxWidth)
                {
                    // 根据 DPI 比例计算等效的 CEF 设置值
                    // 公式：硬件像素宽度 = 等效设置值 * DPI 缩放比例
                    // 反推：等效设置值 = 硬件像素宽度 / DPI 缩放比例
                    var scaledWidth = Math.Floor(baseWidth * dpiScale);
                    // Worked example: ActualWidth 400.6 gives base 398; at scale 1.25 that is
                    // floor(497.5) = 497 device pixels, so the browser gets 397.6.
                    var equivalentCefWidth = scaledWidth / dpiScale;

                    // 直接设置 Browser 的 Width 属性，控制 CEF 浏览器渲染尺寸
                    this.Browser.Width = equivalentCefWidth;
                    LogHelper.LogInfo(
                        $"Total width: {this.Width} px,Browser width: {this.Browser.Width} px, Scaled width: {scaledWidth} px",
                        "BrowserScaleFix");
                }
            }
            finally
            {
                // Reset in finally so a failed update does not leave resize events suppressed.
                isResizing = false;
            }
        }

        /// <summary>
        /// 获取系统当前DPI比例
        /// </summary>
        private void UpdateSystemDpiScale()
        {
            // 通过系统参数获取 DPI（值 96 = 100%, 120 = 125%, 144 = 150%）
            var dpiXValue = typeof(SystemParameters).GetProperty("Dpi",
                System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                .GetValue(null, null);

            int dpiValue = (int)dpiXValue;

            // For example, 120 gives 1.25, which BrowserScaleFix_OnDpiChanged uses to multiply and
            // then divide widths.
            dpiScale = dpiValue / 96.0;
        }
        #endregion Browser 缩放逻辑
    }
}
