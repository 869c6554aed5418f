/*
 * View code-behind whose base type comes from its XAML part; the constructor only loads the
 * markup.
 */
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// AHStockTradePanelView.xaml 的交互逻辑
    /// </summary>
    public partial class AHStockTradePanelView 
    {
	    [MethodImpl(MethodImplOptions.NoInlining)]
        public AHStockTradePanelView()
        {
            InitializeComponent();
        }
    }
}
