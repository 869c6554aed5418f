/*
 * UserControl code-behind; its content is declared entirely in the paired XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.SystemSetting.Views
{
    /// <summary>
    /// StockLimitSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class StockLimitSettingView : UserControl
    {
        public StockLimitSettingView()
        {
            // Creates the declared elements and assigns any named fields.
            InitializeComponent();
        }
    }
}
