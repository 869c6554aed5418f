/*
 * A UserControl whose constructor loads its XAML-declared content and adds no behaviour of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// FastTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class FastTradeView : UserControl
    {
        public FastTradeView()
        {
            InitializeComponent();
        }
    }
}
