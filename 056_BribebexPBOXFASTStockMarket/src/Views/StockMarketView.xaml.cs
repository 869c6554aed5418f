using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PBOXFAST.StockMarket.Views
{
    /// <summary>
    /// StockMarketView.xaml 的交互逻辑
    /// </summary>
    public partial class StockMarketView : UserControl
    {
        /// <summary>
        /// Only builds the bid/offer control; click handling lives in StockMarketViewModel through
        /// commands.
        /// </summary>
        public StockMarketView()
        {
            InitializeComponent();                       
        }

    }
}
