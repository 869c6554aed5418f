/*
 * Places the window on each size change and closes it once it shrinks back. Until the window has
 * grown taller than originalWindowHeigh, each change does one of two things. It restores the saved
 * bounds when restoring is enabled and those bounds still touch a screen, or else it pins the
 * window to the work area's right edge and slides it up from the bottom. After that, the flag set
 * by AdjustViewSize, which runs second, limits placement to pulling the window above the work
 * area's bottom.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Interactivity;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using System.Windows.Media.Animation;

namespace Bribebex.PTrade.Shell.Behaviors {
    /// <summary>
    /// 自适应界面位置的behavior
    /// </summary>
    public class ViewLocationAdaptionBehavior : Behavior<Window> {
        /// <summary>
        /// Once true it is never reset, so placement by saved bounds or by animation happens only
        /// before the window first grows.
        /// </summary>
        bool isResetLocation = false;
        int originalWindowHeigh;
        public ViewLocationAdaptionBehavior() {
            originalWindowHeigh = 2;
        }

        protected override void OnAttached() {
            base.OnAttached();

            base.AssociatedObject.SizeChanged += AssociatedObject_SizeChanged;
        }

        void AssociatedObject_SizeChanged(object sender, SizeChangedEventArgs e) {
            Window window = sender as Window;

            if (window != null) {
                AdjustViewLocation(window);
                AdjustViewSize(window);
            }
        }

        /// <summary>
        /// 调整界面的位置
        /// </summary>
        /// <param name="window"></param>
        void AdjustViewLocation(Window window) {
            window.UpdateLayout();

            // For a work area ending at 1920 and 1040 and a 300 by 200 window, left is 1620 and
            // top is 840.
            double left = SystemParameters.WorkArea.Right - window.ActualWidth;
            double top = SystemParameters.WorkArea.Bottom - window.ActualHeight;

            try {
                // 退出时候不修改界面位置
                if (!isResetLocation) {
                    string workPlaceBounds = SettingService.Read<string>(Constant.SYSTEM_SHELL_WINDOW_BOUNDS);
                    bool autoReset = SettingService.Read<bool>("AutoAdjustWindowLocation");

                    // 上次初始的位置
                    if (!string.IsNullOrEmpty(workPlaceBounds) && autoReset) {
                        // A malformed bounds string makes Rect.Parse throw, and the catch below
                        // logs it and leaves the window where it is.
                        System.Windows.Rect wprect = System.Windows.Rect.Parse(string.Format("{0}", workPlaceBounds));

                        var targetBounds = new System.Drawing.Rectangle((int)wprect.X, (int)wprect.Y, (int)wprect.Width, (int)wprect.Height);

                        // 上次的位置仍在某个屏幕内
                        if (System.Windows.Forms.Screen.AllScreens.Any(x => x.Bounds.IntersectsWith(targetBounds))) {
                            window.Top = wprect.Top;
                            window.Left = wprect.Left;
                        }
                        else {
                            window.Left = left;

                            DoubleAnimation animationY = new DoubleAnimation {
                                Duration = TimeSpan.FromMilliseconds(500),
                                From = SystemParameters.WorkArea.Bottom,
                                To = top
                            };

                            window.BeginAnimation(Window.TopProperty, animationY);
                        }
                    }
                    else {
                        window.Left = left;

                        DoubleAnimation animationY = new DoubleAnimation {
                            Duration = TimeSpan.FromMilliseconds(500),
                            From = SystemParameters.WorkArea.Bottom,
                            To = top
                        };

                        window.BeginAnimation(Window.TopProperty, animationY);
                    }
                }

                // 如果退出的时候，将顶部设置在任务栏之上
                else {
                    // True when the window's bottom edge is at or below the work area's bottom;
                    // the window is then moved up to top, keeping its left and passing Width and
                    // Height rounded up.
                    if (SystemParameters.WorkArea.Bottom - window.Top - window.ActualHeight <= 0) {
                        Win32.MoveWindow(new WindowInteropHelper(window).Handle,
                            (int)Math.Ceiling(window.Left),
                            (int)Math.Ceiling(top),
                            (int)Math.Ceiling(window.Width),
                            (int)Math.Ceiling(window.Height), true);
                    }
                }
            }
            catch (Exception ex) {
                LogHelper.LogException(ex);
            }
        }

        void AdjustViewSize(Window window) {
            if (window.ActualHeight > originalWindowHeigh)
                isResetLocation = true;

            // Only an exact match closes the window, and only after it has grown, so the starting
            // height alone never closes it.
            if (isResetLocation && window.ActualHeight == originalWindowHeigh)
                window.Close();
        }
    }
}
