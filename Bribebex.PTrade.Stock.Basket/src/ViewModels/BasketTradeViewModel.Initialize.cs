/*
 * Startup for the basket trade view: InitializeData runs first, and the trade number choices are
 * filled only if some basket trade entry is set up for trading. LoadContent is updated before each
 * step.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketTradeViewModel : ToolPlugin
    {
        public async Task Initialize()
        {
            stopwatch.Stop();
            LoadContent = "初始化交易界面";
            await InitializeData();
            // This runs only when at least one BasketTrades value has non-null TradeKeys and a
            // non-empty DyTradeFunc; otherwise Initialize ends after InitializeData.
            if (BasketTrades.Count(r => r.Value.TradeKeys != null && r.Value.DyTradeFunc.Count() > 0) > 0)
            {
                LoadContent = "加载交易参数";
                await InitTestBaskTrade();
            }
        }

        public async Task InitTestBaskTrade()
        {
            BasketTradeNoInfo tradeNoInfo;
            // Adds choices "1" to "20", with key and name equal; TradeNoInfo is reassigned on each
            // pass, so it ends on the entry for 20.
            for (int tradeNo = 1; tradeNo <= 20; tradeNo++)
            {
                tradeNoInfo = new BasketTradeNoInfo { TradeNoKey = tradeNo.ToString(), TradeNoName = tradeNo.ToString() };
                TradeNoInfos.Add(tradeNoInfo);
                TradeNoInfo = tradeNoInfo;
            }
        }
    }
}
