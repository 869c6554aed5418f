/*
 * Code-behind for a user control that keeps its two tab items each at half its actual width, and
 * moves a media element forward one millisecond when the media opens. The width handler is
 * attached through a property descriptor. It is detached on Unloaded, and on each Loaded it is
 * detached, reattached and run once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;
using System.ComponentModel;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// ZalbelixV1AutoTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class KSAIV1AutoTradeView : UserControl
    {
        public KSAIV1AutoTradeView()
        {
            InitializeComponent();
            // This must come after InitializeComponent, because the handler sets the named tab
            // items.
            LocalNewsControl();
        }

        public void LocalNewsControl()
        {
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(UserControl.ActualWidthProperty, typeof(UserControl));
            if (descriptor != null)
            {
                EventHandler handler = new EventHandler(onVideoActualWidth);
                descriptor.AddValueChanged(this, handler);
                Unloaded += (s, e) => descriptor.RemoveValueChanged(this, handler);
                // Removing before adding stops repeated Loaded events from stacking duplicate
                // handlers. The direct call applies the current width at once.
                Loaded += (s, e) => { descriptor.RemoveValueChanged(this, handler); descriptor.AddValueChanged(this, handler); onVideoActualWidth(this, EventArgs.Empty); };
            }
        }

        private void onVideoActualWidth(object sender, EventArgs e)
        {
            // For example, an ActualWidth of 800 gives each tab 400.
            cTabItem1.Width = this.ActualWidth / 2;
            cTabItem2.Width = this.ActualWidth / 2;
        }

        void NewsMediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            MediaElement media = (MediaElement)sender;
            //为了去掉边框现象
            media.Position = media.Position.Add(TimeSpan.FromMilliseconds(1));
        }
    }

}
