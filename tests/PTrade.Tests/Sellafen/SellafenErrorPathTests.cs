using System.Collections.Generic;
using System.Linq;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using SELLAFEN;
using SELLAFEN.AlgoTrade;
using SELLAFEN.ETFArbitrage;
using Xunit;

namespace PTrade.Tests.Sellafen
{
    // Error paths of the SELLAFEN algorithm and ETF jobs, through the parts' own monitor classes.
    // 035's order error replies (UpdateError) need an AlgoPortfolioMonitorItem, whose constructor
    // goes through Application.Current, and its setting checks cast to the WPF QCControl.
    // 076's grid refusals all sit in methods that reach the WPF GridTrade control or a GTMonitorItem
    // (which holds that control in a field), so none loads under Mono.
    public class SellafenErrorPathTests
    {
        private static void Publish(string code, string market, decimal last, TradeStatus status = TradeStatus.NonTradeTime)
        {
            ((QuaberixQuoteAdapter)QuaberixContext.QuoteAdapter).Publish(new QuoteSnapshot
            {
                ProdCode = code, MarketCode = market, LastPrice = last, PreClose = last, TickSize = 0.01m, UpPrice = last * 1.1m, DownPrice = last * 0.9m, TradeStatus = status,
                BidInfos = new List<BidOfferInfo> { new BidOfferInfo { No = 0, Price = last, Amount = 1000 } },
                OfferInfos = new List<BidOfferInfo> { new BidOfferInfo { No = 0, Price = last, Amount = 1000 } },
            });
        }

        private class LimitedAlgo : AlgoTradeMonitor
        {
            public LimitedAlgo()
            {
                TradeSetings = new AlgorithmSetting { EntrustBS = EntrustBS.Buy };
            }

            public double? Limit(QuoteSnapshot shot, RelativeLimitPriceType type, double client) => GetLimitPrice(shot, type, LimitFormType.Count, 0, client);
        }

        [Fact]
        public void AnAlgorithmLimitOutsideTheDayBandIsPulledInAndAnUnknownLimitBaseIsRefused()
        {
            var algo = new LimitedAlgo();
            var shot = new QuoteSnapshot { LastPrice = 10m, PreClose = 10m, UpPrice = 11m, DownPrice = 9m };

            Assert.Equal(11.0, algo.Limit(shot, RelativeLimitPriceType.Client, 12.5));
            Assert.Equal(10.5, algo.Limit(shot, RelativeLimitPriceType.Client, 10.5));
            var refused = Assert.Throws<System.Exception>(() => algo.Limit(shot, RelativeLimitPriceType.OpenPrice, 10.5));
            Assert.Equal("参数解析失败", refused.Message);
        }

        // Stands in for the ETFArbitrage control, which the monitor item reaches through its dynamic Container.
        public class EtfModule
        {
            public EtfApi DataApi = new EtfApi();
            public EtfSuspensions SuspensionInfoRegion = new EtfSuspensions();
        }

        public class EtfApi
        {
            public bool Refuse;
            public List<StockEntrustRequest> Sent = new List<StockEntrustRequest>();

            public ComStockEntrustResponse ComStockBatchEntrust(List<StockEntrustRequest> entrusts, int batchNo)
            {
                Sent.AddRange(entrusts);
                return new ComStockEntrustResponse { HasError = Refuse, ErrorInfo = Refuse ? "柜台拒绝" : null, stockEntrustResponses = new List<StockEntrustResponse>() };
            }
        }

        public class EtfSuspensions
        {
            public List<StockEntrustRequest> Listed = new List<StockEntrustRequest>();

            public void ETFSuspensionsList(List<StockEntrustRequest> requests) => Listed.AddRange(requests);
        }

        private static EtfModule BuyBasket(bool refuse)
        {
            var details = new ETFTradeDetails();
            details.Init(new ETFArbitragerepareSetting(), new ETFDetailInfoResponse
            {
                ETFCode = "510911", ETFName = "ETF", MintradeUnit = 1000,
                Complist = new List<EtfComponentInfo>
                {
                    new EtfComponentInfo { ComponentCode = "600911", ComponentMarket = "SH", ComponentAmount = 100, ReplaceFlag = '1' },
                    new EtfComponentInfo { ComponentCode = "600912", ComponentMarket = "SH", ComponentAmount = 200, ReplaceFlag = '1' },
                },
            });
            details.SetTradeAmount(1);
            var module = new EtfModule();
            module.DataApi.Refuse = refuse;
            new ETFTradeMonitorItem { TradeKey = "7", TradeItem = details, Container = module }.StockTrade(EntrustBS.Buy);
            Assert.Contains(module.DataApi.Sent, r => r.StockCode == "600911");
            Assert.DoesNotContain(module.DataApi.Sent, r => r.StockCode == "600912");
            Assert.Equal(0, details.DetailsList.Single(d => d.StockCode == "600912").TargetAmount);
            return module;
        }

        [Fact]
        public void ARefusedEtfBasketOrderSendsNoSuspensionList()
        {
            Publish("600911", "SH", 10.00m);
            Publish("600912", "SH", 5.00m, TradeStatus.Closed);

            Assert.Empty(BuyBasket(true).SuspensionInfoRegion.Listed);
            Assert.Equal("600912", BuyBasket(false).SuspensionInfoRegion.Listed.Single().StockCode);
        }
    }
}
