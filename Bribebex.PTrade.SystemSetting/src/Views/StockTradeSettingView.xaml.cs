/*
 * Code-behind for a UserControl that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.SystemSetting.Views
{
    /// <summary>
    /// StockTradeSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class StockTradeSettingView : UserControl
    {
        public StockTradeSettingView()
        {
            // Named elements from the markup are available only after this returns.
            InitializeComponent();
        }
    }
}
