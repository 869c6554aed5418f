/*
 * Code-behind for the hot-market user control; its constructor only loads the XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PBOXFAST.StockMarket.Views
{
    /// <summary>
    /// HotMarketView.xaml 的交互逻辑
    /// </summary>
    public partial class HotMarketView : UserControl
    {
        public HotMarketView()
        {
            InitializeComponent();
        }
    }
}
