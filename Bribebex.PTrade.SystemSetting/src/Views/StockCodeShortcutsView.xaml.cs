/*
 * Code-behind for a UserControl that adds nothing beyond loading its XAML markup.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.SystemSetting.Views
{
    /// <summary>
    /// StockCodeShortcutsView.xaml 的交互逻辑
    /// </summary>
    public partial class StockCodeShortcutsView : UserControl
    {
        public StockCodeShortcutsView()
        {
            // Without this call the control would render empty.
            InitializeComponent();
        }
    }
}
