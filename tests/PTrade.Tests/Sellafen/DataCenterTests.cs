using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using QUABERIX.Adapter.Quote;
using QUABERIX.Core;
using Newtonsoft.Json;
using QUABERIX.Common.Models;
using SELLAFEN;
using SELLAFEN.DataCenter;
using Xunit;

namespace PTrade.Tests.Sellafen
{
    public class DataCenterTests
    {
        private class Recorder : IUpdateResponse
        {
            public readonly List<QueryResponse> Received = new List<QueryResponse>();

            public void UpdateResponse(QueryResponse response)
            {
                Received.Add(response);
            }
        }

        private class Portfolio : Setting
        {
            public string Name
            {
                get { return GetValue(() => Name); }
                set { SetValue(() => Name, value); }
            }

            public int Amount
            {
                get { return GetValue(() => Amount); }
                set { SetValue(() => Amount, value); }
            }
        }

        [Fact]
        public void ReportsReachTheSubscribersOfTheirOrderAndAccountUntilCancelled()
        {
            var api = new FakeDataApi();
            var data = new EntrustData();
            data.SetDataApi(api);
            var order = new Recorder();
            var account = new Recorder();
            var other = new Recorder();
            data.AddSubscriber("600000" + "17", order);
            data.AddSubscriber("A1", account, SubscriberLevel.Low);
            data.AddSubscriber("600000" + "18", other);

            api.RaiseSecu(new StockEntrustQueryResponse { AccountID = "A1", StockCode = "600000", EntrustNo = "17", BusinessAmount = 100 });
            data.CancelSubscriber("", order);
            api.RaiseSecu(new StockEntrustQueryResponse { AccountID = "A1", StockCode = "600000", EntrustNo = "17", BusinessAmount = 200 });

            Assert.Single(order.Received);
            Assert.Equal(2, account.Received.Count);
            Assert.Empty(other.Received);
            Assert.Equal(200, data.GetResponse("60000017", new Account { AccountID = "A1" }).BusinessAmount);
        }

        [Fact]
        public void SettingsSavedThroughTheDataServiceLoadBackWithTheirValues()
        {
            var api = new FakeDataApi();
            var data = new EntrustData();
            data.SetDataApi(api);

            data.Save("A1", "Grid", "portfolio", new Portfolio { Name = "IF", Amount = 3 });
            var loaded = data.Load<Portfolio>("A1", "Grid", "portfolio");

            Assert.Equal("IF", loaded.Name);
            Assert.Equal(3, loaded.Amount);
            Assert.Null(data.Load<Portfolio>("A1", "Grid", "missing"));
        }

        [Fact]
        public void RegionValuesRaisePropertyChangedOnlyWhenTheyChange()
        {
            var portfolio = new Portfolio();
            var changed = new List<string>();
            portfolio.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            portfolio.Amount = 5;
            portfolio.Amount = 5;
            portfolio.Name = "IC";

            Assert.Equal(new[] { "Amount", "Name" }, changed);
        }

        [Fact]
        public void AnOrderManagerCountsDealsAndDropsTheWithdrawnRest()
        {
            var manager = new ResponseManger();
            manager.AddEntrsut(100);

            manager.UpdateResponse(new StockEntrustQueryResponse { StockCode = "000001", EntrustNo = "5", EntrustAmount = 100, BusinessAmount = 40, BusinessBalance = 400, EntrustStatus = EntrustStatus.EntrustState_nt_partsuccess });
            Assert.Equal(60, manager.EntrustAmount);

            manager.UpdateResponse(new StockEntrustQueryResponse { StockCode = "000001", EntrustNo = "5", EntrustAmount = 100, BusinessAmount = 40, BusinessBalance = 400, EntrustStatus = EntrustStatus.PartDealedAndCanceled });
            Assert.Equal(0, manager.EntrustAmount);
            Assert.Equal(40, manager.BusinessAmount);
            Assert.Equal(400, manager.BusinessBalance);
        }

        [Fact]
        public void AWithdrawnRestIsPlacedAgainAtItsLevelAndTheOrderFinishesWhenDealt()
        {
            ((QuaberixQuoteAdapter)QuaberixContext.QuoteAdapter).Publish(new QuoteSnapshot
            {
                ProdCode = "600701", MarketCode = "SH", LastPrice = 10.00m, TickSize = 0.01m, UpPrice = 11m, DownPrice = 9m,
                OfferInfos = new List<BidOfferInfo> { new BidOfferInfo { No = 0, Price = 10.02m, Amount = 500 } },
                BidInfos = new List<BidOfferInfo> { new BidOfferInfo { No = 0, Price = 9.99m, Amount = 500 } },
            });
            var api = new FakeDataApi();
            var data = new EntrustData();
            data.SetDataApi(api);
            var manager = new WithdrawManager(data);
            var placed = new List<SELLAFEN.Request>();
            WithdrawInfo finished = null;
            var info = new WithdrawInfo(100)
            {
                Code = "600701", Market = "SH", EntrustBS = EntrustBS.Buy, Handicap = Handicap.Sell1, Offset = 2, OffsetType = OffsetType.Value,
                NeedWithdraw = true, MaxWithDrawTimes = 3, LastResponse = new StockEntrustQueryResponse { StockCode = "600701", EntrustNo = "20", AccountID = "A1", EntrustAmount = 100 },
                RequestAction = (i, r) => placed.Add(r), FinishEvent = i => finished = i,
            };
            info.EntrustNos.TryAdd("60070120", false);
            manager.AddWithdraw(info);

            manager.ManualWithdrawRedeem(info);
            Assert.Equal("20", api.StockWithdrawals.Single().EntrustNo);
            manager.UpdateResponse(new StockEntrustQueryResponse { StockCode = "600701", EntrustNo = "20", EntrustAmount = 100, BusinessAmount = 30, EntrustStatus = EntrustStatus.EntrustState_nt_part_cancel });

            var again = api.StockOrders.Single();
            Assert.Equal(70, again.EntrustAmount);
            Assert.Equal(10.04, again.EntrustPrice, 6);
            Assert.Same(again, placed.Single());
            Assert.Equal(70, info.EntrustAmount);
            Assert.False(info.IsFinish);

            manager.UpdateResponse(new StockEntrustQueryResponse { StockCode = "600701", EntrustNo = "9", EntrustAmount = 70, BusinessAmount = 70, EntrustStatus = EntrustStatus.EntrustState_nt_success });
            Assert.Same(info, finished);
            Assert.Equal(0, info.EntrustAmount);
            Assert.Equal(100, info.Response.BusinessAmount);
        }

        [Fact]
        public void ARefusedReplacementIsReportedAndEndsTheOrderAndAManualWithdrawPlacesNothing()
        {
            var api = new FakeDataApi { StockAnswer = r => new StockEntrustResponse { HasError = true, ErrorInfo = "refused" } };
            var data = new EntrustData();
            data.SetDataApi(api);
            var manager = new WithdrawManager(data);
            string error = null;
            var info = new WithdrawInfo(100) { Code = "600702", Market = "SH", EntrustBS = EntrustBS.Sell, NeedWithdraw = true, MaxWithDrawTimes = 1, ErrorAction = (i, r) => error = r.ErrorInfo };
            info.EntrustNos.TryAdd("60070231", false);
            manager.AddWithdraw(info);
            manager.UpdateResponse(new StockEntrustQueryResponse { StockCode = "600702", EntrustNo = "31", EntrustAmount = 100, EntrustStatus = EntrustStatus.EntrustState_nt_cancel });
            Assert.Equal("refused", error);
            Assert.True(info.IsFinish);

            var other = new WithdrawInfo(100) { Code = "600702", Market = "SH", NeedWithdraw = true, MaxWithDrawTimes = 3, LastResponse = new StockEntrustQueryResponse { StockCode = "600702", EntrustNo = "32", EntrustAmount = 100 } };
            other.EntrustNos.TryAdd("60070232", false);
            manager.AddWithdraw(other);
            manager.ManualWithdraw(other);
            manager.UpdateResponse(new StockEntrustQueryResponse { StockCode = "600702", EntrustNo = "32", EntrustAmount = 100, EntrustStatus = EntrustStatus.EntrustState_nt_cancel });
            Assert.Single(api.StockOrders);
            Assert.True(other.IsFinish);
        }

        [Fact]
        public void ActionsAddedUnderAKeyOrItsExtensionsStopTogether()
        {
            var timer = new ActionTimer();
            int runs = 0;
            timer.AddAction(DateTime.Now.AddMilliseconds(300), o => Interlocked.Increment(ref runs), "algo-1");
            timer.AddAction(DateTime.Now.AddMilliseconds(300), o => Interlocked.Increment(ref runs), "algo-1_Work");
            var other = timer.AddOneTimeAction(TimeSpan.FromMilliseconds(50), o => Interlocked.Increment(ref runs));

            Assert.Equal(2, timer.StopActions("algo-1"));
            Thread.Sleep(600);

            Assert.True(SpinWait.SpinUntil(() => other.Done, 5000));
            Assert.Equal(1, runs);
        }

        [Fact]
        public void TheOrderBookGivesTheCostOfAnAmountAndBlocksBuyingAtTheUpperLimit()
        {
            var snapshot = new QuoteSnapshot
            {
                LastPrice = 10.2m,
                UpPrice = 11m,
                DownPrice = 9m,
                OfferInfos = new List<BidOfferInfo> { new BidOfferInfo { No = 0, Price = 10.2m, Amount = 100 }, new BidOfferInfo { No = 1, Price = 10.3m, Amount = 200 } },
            };

            Assert.Equal(100 * 10.2 + 200 * 10.3 + 100 * 10.3, ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Buy, 400, snapshot), 6);
            Assert.Equal(10.3, ArbitrageHelper.GetHandicapPrice(EntrustBS.Buy, 150, snapshot, null));
            Assert.True(ArbitrageHelper.CanEntrust(LimitHandleMode.BeyondLimitNoEntrust, EntrustBS.Buy, snapshot));

            snapshot.LastPrice = 11m;
            Assert.False(ArbitrageHelper.CanEntrust(LimitHandleMode.BeyondLimitNoEntrust, EntrustBS.Buy, snapshot));
            Assert.True(ArbitrageHelper.CanEntrust(LimitHandleMode.BeyondLimitNoEntrust, EntrustBS.Sell, snapshot));
        }
    }
}
