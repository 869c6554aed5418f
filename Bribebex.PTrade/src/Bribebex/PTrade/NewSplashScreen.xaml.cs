/*
 * Splash window with the same close, tip and progress logic as CJNewSplashScreen, but its load
 * handler sets nothing up. SetProgressState therefore checks the animation fields for null. When
 * they are unset it only toggles the bar's indeterminate state. A left-button press near the
 * bottom of MainGrid lets the user drag the window. The three style getters return fixed values
 * whatever ConfigItem they receive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// NewSplashScreen.xaml 的交互逻辑
    /// </summary>
    public partial class NewSplashScreen : Window, ISplashScreen
    {
        private string lastTip;
        private List<string> tips;
        private int tipIndex;
        private Storyboard _tipFadeOutStoryboard;
        private Storyboard _tipFadeInStoryboard;
        Storyboard _storyBoard;
        DoubleAnimation _doubleAnimation;
        private double _progressValue;
        public NewSplashScreen()
        {
            InitializeComponent();
        }

        public void CloseSplashScreen()
        {
            // Passes Close to the UI thread and waits until it has run.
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
            if (!SettingsManager.Get<bool>("ShowTips", true))
            {
                TipTextBlock.Visibility = Visibility.Collapsed;
                return;
            }

            // Tips defaults to false, so unless it is set, the method returns before reading tips
            // or changing the text.
            if (!SettingsManager.Get<bool>("Tips", false))
            {
                return;
            }
            Random r;
            string tip;

            do
            {
                r = new Random(Guid.NewGuid().GetHashCode());

                // Each pass seeds from a new Guid hash and retries until the pick differs from
                // lastTip.
                var index = r.Next(tips.Count);
                tip = tips[index];

            } while (tip == lastTip);

            lastTip = tip;
            TipTextBlock.Text = tip;
            _tipFadeInStoryboard.Begin();
        }

        public void SetProgressState(bool isIndeterminate)
        {
            ProgressBar.IsIndeterminate = false;

            // With either field null, the animation is skipped and only the IsIndeterminate switch
            // happens.
            if (_doubleAnimation != null && _storyBoard != null)
            {
                // An ActualWidth of 400 gives a target of 400 - 400 / 4 = 300.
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
            // Dragging starts only within 200 pixels of MainGrid's bottom edge. With a height of
            // 600, a click at Y = 450 leaves 150 and drags; one at Y = 300 leaves 300 and does
            // not.
            if (this.MainGrid.ActualHeight - e.GetPosition(this.MainGrid).Y < 200)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Ignores item and always returns 0; the next two getters likewise return null and
        /// FontWeights.Normal for any item.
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

        /// <summary>
        /// Leaves _storyBoard and _doubleAnimation null, so SetProgressState skips the animation on this window.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void TipFadeOut_Completed(object sender, EventArgs e)
        {
        }
    }
}
