/*
 * Splash window whose working parts are closing through the dispatcher, a synchronous empty
 * dispatch in Progress, restarting the bar animation, and dragging from the lower part of
 * MainGrid. SetProgressState requires _storyBoard and _doubleAnimation to be non-null when it is
 * called.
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
    /// SplashScreen.xaml 的交互逻辑
    /// </summary>
    public partial class SplashScreen : Window, ISplashScreen
    {
        private string lastTip;
        private List<string> tips;
        private int tipIndex;
        private Storyboard _tipFadeOutStoryboard;
        private Storyboard _tipFadeInStoryboard;
        Storyboard _storyBoard;
        DoubleAnimation _doubleAnimation;
        private double _progressValue;
        public SplashScreen()
        {
            InitializeComponent();
        }

        public void CloseSplashScreen()
        {
            Dispatcher.Invoke(new Action(delegate
            {
                this.Close();
            }));
        }

        public void Progress(double value)
        {
            // The delegate is empty, so the call only waits for the UI thread to process one
            // dispatched item.
            Dispatcher.Invoke(new Action(delegate
            {
            }));
        }

        private void UpdateTip()
        {
        }

        public void SetProgressState(bool isIndeterminate)
        {
           
            ProgressBar.IsIndeterminate = false;

            // The target is ActualWidth minus a quarter of it, so a width of 320 becomes 240.
            _doubleAnimation.To = this.ProgressBar.ActualWidth - this.ProgressBar.ActualWidth / 4;
            _storyBoard.Begin();
            ProgressBar.IsIndeterminate = true;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove runs only when the press is less than 200 pixels above MainGrid's bottom
            // edge.
            if (this.MainGrid.ActualHeight - e.GetPosition(this.MainGrid).Y < 200)
            {
                this.DragMove();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void TipFadeOut_Completed(object sender, EventArgs e)
        {
        }
    }
}
