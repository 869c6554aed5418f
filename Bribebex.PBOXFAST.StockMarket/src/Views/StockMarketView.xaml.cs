using System.Windows;
using System.Windows.Controls;
using Bribebex.PBOXFAST.StockMarket.ViewModels;
using TORREBEX.WPF.Core;

namespace Bribebex.PBOXFAST.StockMarket.Views
{
    /// <summary>
    /// StockMarketView.xaml 的交互逻辑
    /// </summary>
    public partial class StockMarketView : UserControl
    {
        /// <summary>
        /// Only builds the bid/offer control and hands its clicks on: click handling lives in
        /// StockMarketViewModel through commands (a click on a level reaches ClickPriceCommand).
        /// </summary>
        public StockMarketView()
        {
            InitializeComponent();                       
            quaberixQuotePrice.BidOfferClicked += (s, e) => ((StockMarketViewModel)DataContext).ClickPriceCommand.Execute(new ExCommandParameter { Sender = s, EventArgs = e });
        }

    }
}
