/*
 * Code-behind for the stock order entry panel control; its constructor only loads the control's
 * XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// StockEntrustPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class StockEntrustPanelView : UserControl
    {
        public StockEntrustPanelView()
        {
            this.InitializeComponent();
        }
    }
}
