/*
 * Code-behind for a CWindow-based window defined wholly in XAML.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// ETFTrendSingleEntrustConfirmView.xaml 的交互逻辑
    /// </summary>
    public partial class ETFTrendSingleEntrustConfirmView : CWindow
    {
        public ETFTrendSingleEntrustConfirmView()
        {
            // Named elements exist only after this call.
            InitializeComponent();
        }
    }
}
