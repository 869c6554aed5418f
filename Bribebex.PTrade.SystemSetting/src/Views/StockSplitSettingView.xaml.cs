/*
 * UserControl whose visual tree is built solely from its paired XAML.
 */
namespace Bribebex.PTrade.SystemSetting.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// StockSplitSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class StockSplitSettingView : UserControl
    {
        public StockSplitSettingView()
        {
            // Builds that visual tree when the control is constructed.
            InitializeComponent();
        }
    }
}
