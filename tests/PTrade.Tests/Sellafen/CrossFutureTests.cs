using System.Collections.Generic;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using SELLAFEN;
using SELLAFEN.Common;
using SELLAFEN.CrossFutureArbitrage;
using Xunit;

namespace PTrade.Tests.Sellafen
{
    using Strategy = SELLAFEN.CrossFutureArbitrage.Strategy;

    public class CrossFutureTests
    {
        /// <summary>The module as PortfolioDetail reaches it through its dynamic container: its message box, the schemes' detail switch and the withdraw of the arbitrage info region.</summary>
        public class Module : Region
        {
            public readonly List<string> Shown = new List<string>();
            public readonly List<object[]> Withdrawals = new List<object[]>();
            public new Module MessageBox => this;
            public Module SchemesRegion => this;
            public Module CF_ArbitrageInfoMonitorRegion => this;
            public Module CF_ArbitrageInfoRegion => this;
            public event Schemes.DetailShowChanged DetialShowChanged;

            public void Show(string text) => Shown.Add(text);
            public void ManualWithdraw(HashSet<string> a, HashSet<string> b, string strategyID, ArbitrageDirectionEnum direction) => Withdrawals.Add(new object[] { a, b, strategyID, direction });
        }

        private static void Book(string code, decimal last, decimal? bid, decimal? offer)
        {
            var q = new QuoteSnapshot { ProdCode = code, MarketCode = "CFFEX", LastPrice = last, UpPrice = last * 2, DownPrice = last / 2 };
            if (bid.HasValue) q.BidInfos.Add(new BidOfferInfo { No = 0, Price = bid.Value, Amount = 5 });
            if (offer.HasValue) q.OfferInfos.Add(new BidOfferInfo { No = 0, Price = offer.Value, Amount = 7 });
            ((QuaberixQuoteAdapter)QuaberixContext.QuoteAdapter).Publish(q);
        }

        private static Portfolio Port(string id, double divider, string code, int amount)
        {
            var port = new Portfolio { PortfolioID = id, BasisDivider = divider };
            port.PortfolioElementCollection.Add(new PortfolioElement { Code = code, OrderCode = code.ToLower(), Market = "CFFEX", Amount = amount, Multiplier = 10, PriceTick = 0.2 });
            return port;
        }

        private static Strategy Pair(string a, string b)
        {
            return new Strategy
            {
                StrategyID = a + b,
                PortA = Port("A", 2, a, 2),
                PortB = Port("B", 1, b, 1),
                BuildSetting = new CF_OrderSetting { OrderDirection = GroupOrderDirection.Forward, GroupADirection = FuturesOrderDirection.Open, GroupBDirection = FuturesOrderDirection.Open },
                CloseSetting = new CF_OrderSetting { OrderDirection = GroupOrderDirection.Backward, GroupADirection = FuturesOrderDirection.Close_Today, GroupBDirection = FuturesOrderDirection.Close_Today },
            };
        }

        [Fact]
        public void TheSpreadsOfAPairAreTakenFromEachLegsBookWeightedAndDivided()
        {
            Book("CFSA2503", 100.5m, 100m, 101m);
            Book("CFSB2506", 98.5m, 98m, 99m);
            var item = new CFAMonitorItem(Pair("CFSA2503", "CFSB2506"));

            item.MonitorSubscribe();
            item.SetSpreadOnShow();

            // A: price × 2 lots × 10 / divider 2; B: price × 1 lot × 10 / 1. Open buys A at its offer and sells B at its bid.
            Assert.Equal(1010 - 980, item.ForwardOpenSpread, 6);
            Assert.Equal(1000 - 990, item.ForwardCloseSpread, 6);
            Assert.Equal(1005 - 985, item.ForwarLastSpread, 6);
            Assert.Equal(-10, item.ReverseOpenSpread, 6);
            Assert.Equal(-30, item.ReverseCloseSpread, 6);
        }

        [Fact]
        public void ALegWithAnEmptySideOfItsBookIsPricedAtItsLastPrice()
        {
            Book("CFEA2503", 100.5m, 100m, null);
            Book("CFEB2506", 98.5m, null, 99m);
            var item = new CFAMonitorItem(Pair("CFEA2503", "CFEB2506"));

            item.MonitorSubscribe();
            item.SetSpreadOnShow();

            Assert.Equal(1005 - 985, item.ForwardOpenSpread, 6);
            Assert.Equal(1000 - 990, item.ForwardCloseSpread, 6);
        }

        [Fact]
        public void APartlyFilledLiveOrderCountsItsFillsAsDealtAndItsRestAsOpen()
        {
            var port = new PortInfo();
            port.Responses.Add("1", new FutureEntrustQueryResponse { EntrustStatus = EntrustStatus.partDeal, EntrustAmount = 10, BusinessAmount = 3, EntrustPrice = 4000 });

            port.Update();

            Assert.Equal(3, port.CumulateDealAmount);
            Assert.Equal(7, port.UnDealAmount);
        }

        [Fact]
        public void TheOpenAndCloseLegsOfAStrategyFollowItsSettings()
        {
            Book("CFLA2503", 100.5m, 100m, 101m);
            Book("CFLB2506", 98.5m, 98m, 99m);
            var item = new CFAMonitorItem(Pair("CFLA2503", "CFLB2506"));
            item.TradeSections = new List<TradeSection> { new TradeSection { OpenMinutes = 570, CloseMinutes = 900 } };

            item.Init();

            Assert.Equal(ArbitrageDirections.Forward, item.ArbitrageDirection);
            var openA = item.BuildDetail.APortDetail["CFLA2503"];
            Assert.Equal(new object[] { FutureDirections.Open_Long, 2 }, new object[] { openA.EntrustDirection, openA.WeightAmount });
            Assert.Equal(FutureDirections.Open_Short, item.BuildDetail.BPortDetail["CFLB2506"].EntrustDirection);
            Assert.Equal(FutureDirections.Close_Today_Long, item.CloseDetail.APortDetail["CFLA2503"].EntrustDirection);
            Assert.Equal(FutureDirections.Close_Today_Short, item.CloseDetail.BPortDetail["CFLB2506"].EntrustDirection);
        }

        [Fact]
        public void AWithdrawWithNoStrategyShownIsRefusedWithAMessage()
        {
            var module = new Module();
            var detail = new PortfolioDetail();
            detail.SetContainer(module);

            detail.WithdrawCommand.Execute(null);

            Assert.Single(module.Shown);
            Assert.Empty(module.Withdrawals);
        }

        [Fact]
        public void ATradeIsDoneWhenEveryLegIsFilledAndItsDealSpreadComesFromTheFills()
        {
            var data = new CF_ArbitrageData { PortADivider = 2, PortBDivider = 1, ArbitrageEntrustNumber = 2 };
            var a = new CF_DealTargetFutu { TargetDealAmount = 2 };
            var b = new CF_DealTargetFutu { TargetDealAmount = 1 };
            data.FutureTargetA.Add("CFDA2503Buying", a);
            data.FutureTargetB.Add("CFDB2506Selling", b);
            a.Responses.Add("1", new CF_FutureEntrustInfo { response = new FutureEntrustQueryResponse { BusinessAmount = 2, BusinessBalance = 2020 } });
            b.Responses.Add("2", new CF_FutureEntrustInfo { response = new FutureEntrustQueryResponse { BusinessAmount = 0, BusinessBalance = 0 } });
            a.Update();
            b.Update();

            data.Update();
            Assert.Equal(ArbitrageStatusEnum.进行中, data.ArbitrageState);
            Assert.Equal(1, data.ArbitrageDealNumber);

            b.Responses["2"].response = new FutureEntrustQueryResponse { BusinessAmount = 1, BusinessBalance = 980 };
            b.Update();
            data.Update();

            Assert.Equal(ArbitrageStatusEnum.未开始, data.ArbitrageState);
            Assert.Equal(1010 - 980, data.ArbitrageDealSpread, 6);
        }
    }
}
