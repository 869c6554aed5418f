/*
 * Code-behind for the risk notice panel control; its constructor only loads the XAML markup, and
 * it uses none of the extra namespaces it imports.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// StockRiskNoticePanelView.xaml 的交互逻辑
    /// </summary>
    public partial class StockRiskNoticePanelView : UserControl
    {
        public StockRiskNoticePanelView()
        {
            this.InitializeComponent();
        }
    }
}
