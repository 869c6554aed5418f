using System.Windows.Controls;
using AlnoNex.CF.Collections.Generic;
using Bribebex.Core;
using Bribebex.Core.Contract;
using Bribebex.PTrade.Core.BLL;
using Bribebex.PTrade.Core.CodeRule;
using Bribebex.TradeApi.Models.TradeMsgHand;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// QueryMarginHisDealView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryMarginHisDealView : UserControl
    {
        /// <summary>
        /// Every grid layout is declared in XAML with no visibility set, so choosing which system's
        /// grid shows happens outside this constructor.
        /// </summary>
        public QueryMarginHisDealView()
        {
            InitializeComponent();
        }
    }
}
