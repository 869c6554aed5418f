/*
 * Code-behind for a user control whose only logic is the constructor building its content from the
 * paired markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// StrategyNotificationView.xaml 的交互逻辑
    /// </summary>
    public partial class StrategyNotificationView : UserControl
    {
        public StrategyNotificationView()
        {
            InitializeComponent();
        }
    }
}
