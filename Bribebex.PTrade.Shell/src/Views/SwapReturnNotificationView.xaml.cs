/*
 * Code-behind for a user control; its constructor only calls InitializeComponent to load the
 * content declared in markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// SwapReturnNotificationView.xaml 的交互逻辑
    /// </summary>
    public partial class SwapReturnNotificationView : UserControl
    {
        public SwapReturnNotificationView()
        {
            InitializeComponent();
        }
    }
}
