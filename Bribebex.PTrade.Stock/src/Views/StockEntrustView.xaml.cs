/*
 * Code-behind for the stock order entry view control; its constructor does nothing beyond loading
 * the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// StockEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class StockEntrustView : UserControl
    {
        public StockEntrustView()
        {
            InitializeComponent();
        }
    }
}
