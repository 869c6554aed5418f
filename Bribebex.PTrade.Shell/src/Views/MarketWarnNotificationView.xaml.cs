/*
 * Code-behind for a plain WPF UserControl whose constructor only loads its XAML-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// MarketWarnNotificationView.xaml 的交互逻辑
    /// </summary>
    public partial class MarketWarnNotificationView : UserControl
    {
        public MarketWarnNotificationView()
        {
            InitializeComponent();
        }
    }
}
