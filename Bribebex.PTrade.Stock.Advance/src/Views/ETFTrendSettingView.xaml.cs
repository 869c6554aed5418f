/*
 * Code-behind for a CWindow window whose XAML defines everything shown.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// ETFTrendSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class ETFTrendSettingView : CWindow
    {
        public ETFTrendSettingView()
        {
            // Loads the XAML markup.
            InitializeComponent();
        }
    }
}
