/*
 * Splash window that shares the close, progress and drag handling of NewSplashScreen, while its
 * tip and load handlers do nothing. CloseSplashScreen passes Close to the dispatcher.
 * SetProgressState takes the bar out of indeterminate mode and puts it back, running the width
 * animation only when both animation fields are non-null. Dragging works only for presses near the
 * bottom of MainGrid, and the style getters return constants.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Core;
using Bribebex.Core;

namespace Bribebex.PTrade
{
    /// <summary>
    /// PANewSplashScreen.xaml 的交互逻辑
    /// </summary>
    public partial class PANewSplashScreen : Window, ISplashScreen
    {
        private string lastTip;
        private List<string> tips;
        private int tipIndex;
        private Storyboard _tipFadeOutStoryboard;
        private Storyboard _tipFadeInStoryboard;
        Storyboard _storyBoard;
        DoubleAnimation _doubleAnimation;
        private double _progressValue;
        public PANewSplashScreen()
        {
            InitializeComponent();
        }

        public void CloseSplashScreen()
        {
            // Invoke blocks a background caller until Close has run on the UI thread.
            Dispatcher.Invoke(new Action(delegate
            {
                this.Close();
            }));
        }

        public void Progress(double value)
        {
        }

        private void UpdateTip()
        {
        }

        public void SetProgressState(bool isIndeterminate)
        {
            ProgressBar.IsIndeterminate = false;

            // Window_Loaded here leaves both fields unset; in that case the guard skips straight
            // to turning indeterminate mode back on.
            if (_doubleAnimation != null && _storyBoard != null)
            {
                // For example, an ActualWidth of 200 yields a target of 150.
                _doubleAnimation.To = this.ProgressBar.ActualWidth - this.ProgressBar.ActualWidth / 4;
                _storyBoard.Begin();
            }
            ProgressBar.IsIndeterminate = true;
        }

        private void ProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press must lie less than 200 pixels above MainGrid's bottom edge. A height of
            // 500 and Y = 350 gives 150, so DragMove runs while the left button is still held.
            if (this.MainGrid.ActualHeight - e.GetPosition(this.MainGrid).Y < 200)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Returns 0 for any item; GetForeground and GetFontWeight likewise return null and
        /// FontWeights.Normal.
        /// </summary>
        private double GetFontSize(ConfigItem item)
        {
            return 0;
        }

        private SolidColorBrush GetForeground(ConfigItem item)
        {
            return null;
        }

        private FontWeight GetFontWeight(ConfigItem item)
        {
            return FontWeights.Normal;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void TipFadeOut_Completed(object sender, EventArgs e)
        {
        }
    }
}
