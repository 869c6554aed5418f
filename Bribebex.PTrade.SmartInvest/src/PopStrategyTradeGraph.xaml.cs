/*
 * Pop-up showing the graph for one trade id; closing it disposes the graph control and calls
 * AIRobotContext.CloseGraphWindow(false).
 */
using TORREBEX.WPF.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.SmartInvest
{
    public partial class PopStrategyTradeGraph : CWindow
    {
        public PopStrategyTradeGraph(string tradeId)
        {
            InitializeComponent();
            TradeGraph.InitStrategyTradeGraph(tradeId);
            Closed += (a, e) =>
            {
                TradeGraph.Dispose();
                AIRobotContext.CloseGraphWindow(false);
            };
        }
    }
}
