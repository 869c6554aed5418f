/*
 * Code-behind for a CWindow-based window whose constructor only loads its XAML.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// HandicapSpreadTradeModifyView.xaml 的交互逻辑
    /// </summary>
    public partial class HandicapSpreadTradeModifyView : CWindow
    {
        public HandicapSpreadTradeModifyView()
        {
            // This method is generated from the XAML at build time.
            InitializeComponent();
        }
    }
}
