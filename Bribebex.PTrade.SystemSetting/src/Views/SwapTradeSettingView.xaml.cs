/*
 * UserControl code-behind adding no behaviour beyond loading its paired XAML markup.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.SystemSetting.Views
{
    /// <summary>
    /// SwapTradeSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class SwapTradeSettingView : UserControl
    {
        public SwapTradeSettingView()
        {
            // Loads the markup; removing this call leaves the control empty.
            InitializeComponent();
        }
    }
}
