/*
 * Splash window with dispatcher-based closing and a progress-animation restart, while its tip,
 * progress-value, mouse and load handlers are empty. SetProgressState uses both animation fields
 * without a null check, so they must be set beforehand. It always leaves the bar in indeterminate
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Core;
using Bribebex.Core;

namespace Bribebex.PTrade
{
    /// <summary>
    /// TFNewSplashScreen.xaml 的交互逻辑
    /// </summary>
    public partial class TFNewSplashScreen : Window, ISplashScreen
    {
        private string lastTip;
        private List<string> tips;
        private int tipIndex;
        private Storyboard _tipFadeOutStoryboard;
        private Storyboard _tipFadeInStoryboard;
        Storyboard _storyBoard;
        DoubleAnimation _doubleAnimation;
        private double _progressValue;
        public TFNewSplashScreen()
        {
            InitializeComponent();
        }

        public void CloseSplashScreen()
        {
            // The synchronous Invoke runs Close on the window's own thread.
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

            // Three quarters of the current width, so a width of 480 becomes 360.
            _doubleAnimation.To = this.ProgressBar.ActualWidth - this.ProgressBar.ActualWidth / 4;
            _storyBoard.Begin();
            ProgressBar.IsIndeterminate = true;
        }

        private void ProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        /// <summary>
        /// Left-button presses are received but ignored, so this window cannot be dragged.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void TipFadeOut_Completed(object sender, EventArgs e)
        {
        }
    }
}
