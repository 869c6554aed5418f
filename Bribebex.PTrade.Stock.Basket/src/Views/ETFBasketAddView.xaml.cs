/*
 * Gives the code-behind for the ETF basket add window, which only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Basket.Views
{
    /// <summary>
    /// ETFBasketAddView.xaml 的交互逻辑
    /// </summary>
    public partial class ETFBasketAddView : CWindow
    {
        public ETFBasketAddView()
        {
            InitializeComponent();
        }
    }
}
