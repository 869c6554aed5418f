using System.Collections.Generic;
using System.Linq;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // The grab limit-up screen (GrabLimitUpViewModel) is a WPF plug-in, which does not load under
    // Mono. Its send-and-cancel rule runs through classes that do: the monitor (GrabLimitUpMonitorInfo)
    // prices the order at its book level plus the offset, capped at the limit-up price, and sizes it to
    // the whole lots its balance buys; the screen sends that amount's split as one batch buy through
    // SecuUser.BatchEntrust (EntrustAsync), marks the monitor triggered (only a triggered monitor is
    // checked for the cancel), and cancels the batch's orders by their numbers through
    // SecuUser.BatchWithdraw (CancelTriggeredEntrusts) when the sealed board thins.
    public class GrabLimitUpMonitorTests
    {
        [Fact]
        public void ALimitUpBuyIsCappedAtTheLimitInWholeLotsSentAsOneBatchAndCancelledByItsNumbers()
        {
            var global = PTradeCore.CoreGlobal.Global;
            var row = new ConfigItem { Key = "SHA" };
            var before = global.SecuUser;
            try
            {
                TradeDataTests.Run(() =>
                {
                    var market = MarketExchangeTypeHelper.ExchangeTypeToMarketCode("1");
                    var stockType = MarketExchangeTypeHelper.MarketCodeToStockType(market);
                    row.SetAttribute("STOCK_TYPE", stockType);
                    row.SetAttribute("EXCHANGE_TYPE", "1");
                    row.SetAttribute("amount_step", "100");
                    row.SetAttribute("amount_min", "100");
                    row.SetAttribute("amount_max", "1000000");
                    row.SetAttribute("price_step", "0.01");
                    global.SystemConfig["TradeParams"].Items.Add(row);
                    var user = new SecuUser { FundAccount = "100054", NodeType = NodeType.UF20, QueryRequestNum = 50, Api = new PTradeApi() };
                    TradeDataTests.Fund(user.FundAccount, 100000);
                    global.SecuUser = user;
                    global.UserConfig.SetItem("UseDemoData", true);
                    try { user.LoadData(); }
                    finally { global.UserConfig.Modules.RemoveAll(m => m.Key == "UseDemoData"); }

                    var parameter = new GrabLimitUpParameter { EntrustBalance = 100000, EntrustHandicap = Handicap.BidPrice1, HandicapOffset = 3, SplitType = SplitTypeEnum.NoSplit };
                    var snapshot = new QuoteSnapshot
                    {
                        ProdCode = "600000", MarketCode = market, Name = "s", LastPrice = 10.2m, PreClose = 9.27m, UpPrice = 10.2m, DownPrice = 8.34m,
                        BidInfos = { new BidOfferInfo { No = 0, Price = 10.2m, Amount = 5000 } },
                    };
                    var info = new GrabLimitUpMonitorInfo(parameter, snapshot);
                    info.StartMonitor();

                    // 10.20 + 3 ticks is capped at the limit (below the counter's last price 10.50, so the
                    // buys stay reported); 100000 / 10.2 = 9803 shares, 9800 in lots.
                    Assert.Equal(10.2, info.EntrustPrice, 6);
                    Assert.Equal(9800, info.EntrustAmount);
                    var amounts = TradeHelper.GetSplitAmountList(info.SplitType, SplitModeEnum.SecuSplit, stockType, info.ExchangeType, "0", info.EntrustAmount, true, user.NodeType);
                    Assert.Equal(9800, amounts.Sum());

                    var sent = TradeDataTests.Answer(user.BatchEntrust(amounts.Select(a => new EntrustRequest(user)
                    {
                        StockAccount = "A100054", ExchangeType = info.ExchangeType, StockCode = info.StockCode,
                        EntrustBs = '1', EntrustPrice = info.EntrustPrice, EntrustAmount = a,
                    }).ToList()));
                    Assert.False(sent.HasError, sent.ErrorInfo);
                    Assert.Equal(amounts.Count, sent.Response.SuccessNum);

                    info.CompleteMonitor();
                    Assert.Equal(GrabLimitUpMonitorStatus.Triggered, info.MonitorStatus);
                    var triggered = new GrabLimitUpTriggeredInfo { StockCode = info.StockCode, ExchangeType = info.ExchangeType, EntrustType = '0', EntrustNos = sent.Response.Responses.Select(r => r.EntrustNo).ToList() };

                    var cancelled = TradeDataTests.Answer(user.BatchWithdraw(triggered.EntrustNos.Select(no => new WithdrawRequest(user) { EntrustNo = no, EntrustProp = "0", ExchangeType = triggered.ExchangeType }).ToList()));
                    Assert.False(cancelled.HasError, cancelled.ErrorInfo);
                    Assert.Equal(triggered.EntrustNos.Count, cancelled.Response.SuccessNum);
                    return 0;
                });
            }
            finally
            {
                global.SecuUser = before;
                global.SystemConfig["TradeParams"].Items.Remove(row);
            }
        }
    }
}
