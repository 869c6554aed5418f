using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using SELLAFEN;
using SELLAFEN.ETFArbitrage;
using SELLAFEN.GridTrade;
using Xunit;

namespace PTrade.Tests.Sellafen
{
    public class EtfAndGridTests
    {
        private static void Publish(string code, string market, decimal last, decimal bid, decimal offer, int amount)
        {
            ((QuaberixQuoteAdapter)QuaberixContext.QuoteAdapter).Publish(new QuoteSnapshot
            {
                ProdCode = code, MarketCode = market, LastPrice = last, PreClose = last, TickSize = 0.01m, UpPrice = last * 1.1m, DownPrice = last * 0.9m, IOPV = last,
                BidInfos = new List<BidOfferInfo> { new BidOfferInfo { No = 0, Price = bid, Amount = amount } },
                OfferInfos = new List<BidOfferInfo> { new BidOfferInfo { No = 0, Price = offer, Amount = amount } },
            });
        }

        private static ETFDetailInfoResponse Basket(string etf, string first, string second)
        {
            return new ETFDetailInfoResponse
            {
                ETFCode = etf, ETFName = "ETF", MintradeUnit = 1000, CashBalance = 50,
                Complist = new List<EtfComponentInfo>
                {
                    new EtfComponentInfo { ComponentCode = first, ComponentMarket = "SH", ComponentAmount = 100, ReplaceFlag = '1' },
                    new EtfComponentInfo { ComponentCode = second, ComponentMarket = "SH", ComponentAmount = 200, ReplaceFlag = '1' },
                },
            };
        }

        [Fact]
        public void TheMonitorPricesThePremiumFromTheComponentQuotes()
        {
            Publish("600801", "SH", 10.00m, 9.99m, 10.01m, 1000);
            Publish("600802", "SH", 5.00m, 4.99m, 5.01m, 1000);
            Publish("510801", "MKT#550", 2.02m, 2.02m, 2.03m, 100000);
            var item = new ETFMonitorItem();
            // The rates come from the WPF host in SetContainer; the test hands them in directly.
            typeof(ETFMonitorItem).GetMethod("SetGlobalManager", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, new object[] { new ETFGlobalManger() });

            item.Init(Basket("510801", "600801", "600802"), new ETFArbitragerepareSetting());

            Assert.Equal((50 + 100 * 10.01 + 200 * 5.01) / 1000, item.BuyIOPV, 6);
            Assert.Equal((50 + 100 * 9.99 + 200 * 4.99) / 1000, item.SellIOPV, 6);
            Assert.Equal(2.02 - item.BuyIOPV, item.PremiumSpread, 6);
            // A repeated quote changes no balance, so the fees stay as they were.
            double fee = item.PremiumBuyFee;
            Publish("600801", "SH", 10.00m, 9.99m, 10.01m, 1000);
            Assert.Equal(fee, item.PremiumBuyFee, 6);
        }

        [Fact]
        public void BasketQuotesGiveEachComponentItsBookAndImpactCost()
        {
            var details = new ETFTradeDetails();
            details.Init(new ETFArbitragerepareSetting(), Basket("510811", "600811", "600812"));
            details.SetTradeAmount(3);
            Publish("600811", "SH", 10.00m, 9.99m, 10.10m, 1000);
            // Another subscriber's quote of the same code in another market is not the basket's.
            QuaberixContext.QuoteAdapter.Subscribe("600812", "SZ", new object(), SubscribeType.Quote);
            Publish("600812", "SZ", 5.00m, 4.99m, 5.01m, 1000);

            var first = details.DetailsList[0];
            Assert.Equal(300, first.TargetAmount);
            Assert.Equal(10.10, first.SellFirstPrice, 6);
            Assert.Equal(1.0, first.ImpactPercent, 6);
            Assert.Equal(0, details.DetailsList[1].SellFirstPrice);
        }

        [Fact]
        public void ACashSubstitutedRowClonesWithItsSubstitution()
        {
            Publish("600821", "SH", 10.00m, 9.99m, 10.01m, 1000);
            var row = new ETFTradeETFItem();
            row.Init(new EtfComponentInfo { ComponentCode = "600821", ComponentMarket = "SH", ComponentAmount = 100, ReplaceRatio = 0.1, ReplaceFlag = '2', ReplaceBalance = 1234 });

            var copy = row.ETFClone();

            Assert.Equal((true, 1234.0, "SH"), (copy.IsReplace, copy.ReplaceBalance, copy.Market));
        }

        [Fact]
        public void FeesKeepTheStockMinimumAndSellsAddStampDuty()
        {
            var rates = new ETFArbitrageRateSetting();

            Assert.Equal(5, rates.GetStockFee(10000, EntrustBS.Buy, "SH"), 6);
            Assert.Equal(100000 * 0.00062, rates.GetStockFee(100000, EntrustBS.Sell, "SH"), 6);
            Assert.Equal(100000 * 0.0006, rates.GetStockFee(100000, EntrustBS.Sell, "SZ"), 6);
            Assert.Equal(3, rates.GetFundFee(10000, EntrustBS.Buy, "SH"), 6);
            Assert.Equal(0, rates.GetFundFee(0, EntrustBS.Sell, "SZ"));
        }

        [Fact]
        public void LevelOrderSizesGrowOutwardFromTheReferenceByTheTriggerMode()
        {
            var setting = new GTTradePrepareSetting { UpperGridNumber = 3, LowerGridNumber = 2, Multiple = 3 };

            Assert.Equal(new[] { 8, 4, 2, 0, 2, 4 }, setting.OrderNumberList(TriggerMode.DoubleFlat, 2));
            Assert.Equal(new[] { 2, 2, 2, 0, 2, 2 }, setting.OrderNumberList(TriggerMode.EqulaFlat, 2));
            Assert.Equal(new[] { 18, 6, 2, 0, 2, 6 }, setting.OrderNumberList((TriggerMode)9, 2));
        }

        [Fact]
        public void ALevelCountsFillsOnItsOwnSideAsDoneAndTheOtherSideAsRotation()
        {
            var high = new GTTriggerItem { TriggerType = TriggersType.High };
            var fills = new List<QueryResponse>
            {
                new StockEntrustQueryResponse { EntrustBS = EntrustBS.Sell, BusinessAmount = 300, BusinessBalance = 3060 },
                new StockEntrustQueryResponse { EntrustBS = EntrustBS.Sell, BusinessAmount = 200, BusinessBalance = 2040 },
                new StockEntrustQueryResponse { EntrustBS = EntrustBS.Buy, BusinessAmount = 100, BusinessBalance = 1000 },
            };

            high.SetResponse(fills);
            var low = new GTTriggerItem { TriggerType = TriggersType.Low };
            low.SetResponse(fills);

            Assert.Equal(500, high.BusinessAmount);
            Assert.Equal(100, high.RotationNumber);
            Assert.Equal(100, low.BusinessAmount);
            Assert.Equal(500, low.RotationNumber);
        }

        [Fact]
        public void TheBreakPriceCrossesTheBookAndAnEmptySideFallsBackToTheDayLimit()
        {
            var setting = new GTTradePrepareSetting { MarketCode = "SH.A" };
            var quote = new QuoteSnapshot
            {
                LastPrice = 10.00m, UpPrice = 11.00m, DownPrice = 9.00m,
                BidInfos = new List<BidOfferInfo> { new BidOfferInfo { No = 0, Price = 0m } },
                OfferInfos = new List<BidOfferInfo> { new BidOfferInfo { No = 0, Price = 10.02m, Amount = 100 } },
            };

            Assert.Equal(10.02, setting.StopLoss(quote, EntrustBS.Buy), 6);
            Assert.Equal(9.00, setting.StopLoss(quote, EntrustBS.Sell), 6);
            setting.StopLossStyle = StopLossMode.HandicapMidPrice;
            Assert.Equal(9.51, setting.StopLoss(quote), 6);
            setting.StopLossStyle = StopLossMode.LastPrice;
            Assert.Equal(10.00, setting.StopLoss(quote, EntrustBS.Sell), 6);
        }
    }
}
