/*
 * Code-behind for a view built on CWindow; the constructor only loads its paired XAML markup.
 */
using Bribebex.WPF.Controls;
namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// BuryBuyEntrustParaTempView.xaml 的交互逻辑
    /// </summary>
    public partial class BuryBuyEntrustParaTempView : CWindow
    {
        public BuryBuyEntrustParaTempView()
        {
            InitializeComponent();
        }
    }
}
