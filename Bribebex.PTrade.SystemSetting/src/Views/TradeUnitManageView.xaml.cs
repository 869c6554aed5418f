/*
 * Code-behind for the trade unit management view; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.SystemSetting.Views
{
    /// <summary>
    /// TradeUnitManageView.xaml 的交互逻辑
    /// </summary>
    public partial class TradeUnitManageView : UserControl
    {
        public TradeUnitManageView()
        {
            InitializeComponent();
        }
    }
}
