using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using QUABERIX.Adapter.Quote;
using QUABERIX.Core;
using Newtonsoft.Json;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.ArbitrageTool.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using SELLAFEN;
using SELLAFEN.DataCenter;
using Xunit;
using EntrustBS = SELLAFEN.EntrustBS;
using EntrustStatus = SELLAFEN.EntrustStatus;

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

        // The arbitrage tool's data service (062 DataApi) for the logged-in account, on its trade
        // API and the T2 stand-in.
        private static DataApi Api(Func<SecuUser> user = null)
        {
            var secu = Login.LoginTests.LogIn();
            return Infrastructure.TradeDataTests.Run(() => new DataApi { SecuUser = user == null ? secu : user() });
        }

        // The plug-ins hand the program's order reports to the data service (UpdateSecuEntrust),
        // which raises them to the modules' entrust data.
        [Fact]
        public void ReportsReachTheSubscribersOfTheirOrderAndAccountUntilCancelled()
        {
            var api = Api();
            var data = new EntrustData();
            data.SetDataApi(api);
            var order = new Recorder();
            var account = new Recorder();
            var other = new Recorder();
            data.AddSubscriber("600000" + "17", order);
            data.AddSubscriber("10001", account, SubscriberLevel.Low);
            data.AddSubscriber("600000" + "18", other);

            api.UpdateSecuEntrust(new EntrustQryResponse { StockCode = "600000", EntrustNo = "17", BusinessAmount = 100 });
            data.CancelSubscriber("", order);
            api.UpdateSecuEntrust(new EntrustQryResponse { StockCode = "600000", EntrustNo = "17", BusinessAmount = 200 });

            Assert.Single(order.Received);
            Assert.Equal(2, account.Received.Count);
            Assert.Empty(other.Received);
            Assert.Equal(200, data.GetResponse("60000017", new Account { AccountID = "10001" }).BusinessAmount);
        }

        [Fact]
        public void SettingsSavedThroughTheDataServiceLoadBackWithTheirValues()
        {
            var data = new EntrustData();
            data.SetDataApi(Api());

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

        // An order of the logged-in account that stays reported at the stand-in (a buy below 600000's
        // last price there) is withdrawn and its rest placed again at the quote's level: the counter
        // cancels the first and numbers the second.
        [Fact]
        public void AWithdrawnRestIsPlacedAgainAtItsLevelAndTheOrderFinishesWhenDealt()
        {
            ((QuaberixQuoteAdapter)QuaberixContext.QuoteAdapter).Publish(new QuoteSnapshot
            {
                ProdCode = "600000", MarketCode = "XSHG", LastPrice = 10.00m, TickSize = 0.01m, UpPrice = 11m, DownPrice = 9m,
                OfferInfos = new List<BidOfferInfo> { new BidOfferInfo { No = 0, Price = 10.02m, Amount = 500 } },
                BidInfos = new List<BidOfferInfo> { new BidOfferInfo { No = 0, Price = 9.99m, Amount = 500 } },
            });
            var api = Api();
            var data = new EntrustData();
            data.SetDataApi(api);
            var first = api.StockEntrust(new StockEntrustRequest { StockCode = "600000", ExchangeType = "XSHG", EntrustBS = EntrustBS.Buy, EntrustAmount = 100, EntrustPrice = 10.00 });
            Assert.False(first.HasError, first.ErrorInfo);
            var manager = new WithdrawManager(data);
            var placed = new List<SELLAFEN.Request>();
            WithdrawInfo finished = null;
            var info = new WithdrawInfo(100)
            {
                Code = "600000", Market = "XSHG", EntrustBS = EntrustBS.Buy, Handicap = Handicap.Sell1, Offset = 2, OffsetType = OffsetType.Value,
                NeedWithdraw = true, MaxWithDrawTimes = 3, LastResponse = new StockEntrustQueryResponse { StockCode = "600000", EntrustNo = first.EntrustNo, AccountID = "10001", EntrustAmount = 100 },
                RequestAction = (i, r) => placed.Add(r), FinishEvent = i => finished = i,
            };
            info.EntrustNos.TryAdd("600000" + first.EntrustNo, false);
            manager.AddWithdraw(info);

            manager.ManualWithdrawRedeem(info);
            Assert.Equal(EntrustStatus.EntrustState_nt_cancel, api.QueryStockEntrust("10001").Single(e => e.EntrustNo == first.EntrustNo).EntrustStatus);
            manager.UpdateResponse(new StockEntrustQueryResponse { StockCode = "600000", EntrustNo = first.EntrustNo, EntrustAmount = 100, BusinessAmount = 30, EntrustStatus = EntrustStatus.EntrustState_nt_part_cancel });

            var again = (StockEntrustRequest)placed.Single();
            Assert.Equal(70, again.EntrustAmount);
            Assert.Equal(10.04, again.EntrustPrice, 6);
            Assert.Equal(70, info.EntrustAmount);
            Assert.False(info.IsFinish);
            var second = info.EntrustNos.Keys.Single().Substring("600000".Length);
            Assert.Equal(70, api.QueryStockEntrust("10001").Single(e => e.EntrustNo == second).EntrustAmount);

            manager.UpdateResponse(new StockEntrustQueryResponse { StockCode = "600000", EntrustNo = second, EntrustAmount = 70, BusinessAmount = 70, EntrustStatus = EntrustStatus.EntrustState_nt_success });
            Assert.Same(info, finished);
            Assert.Equal(0, info.EntrustAmount);
            Assert.Equal(100, info.Response.BusinessAmount);
        }

        // A data service whose user names no account: the counter refuses the replacement, which
        // ends the order.
        [Fact]
        public void ARefusedReplacementIsReportedAndEndsTheOrderAndAManualWithdrawPlacesNothing()
        {
            var api = Api(() => new SecuUser { FundAccount = "", Api = new UFTApi() });
            var data = new EntrustData();
            data.SetDataApi(api);
            var manager = new WithdrawManager(data);
            var errors = new List<string>();
            var placed = 0;
            var info = new WithdrawInfo(100) { Code = "600000", Market = "XSHG", EntrustBS = EntrustBS.Sell, NeedWithdraw = true, MaxWithDrawTimes = 1, ErrorAction = (i, r) => errors.Add(r.ErrorInfo), RequestAction = (i, r) => placed++ };
            info.EntrustNos.TryAdd("60000031", false);
            manager.AddWithdraw(info);
            manager.UpdateResponse(new StockEntrustQueryResponse { StockCode = "600000", EntrustNo = "31", EntrustAmount = 100, EntrustStatus = EntrustStatus.EntrustState_nt_cancel });
            Assert.Contains("names no fund account", Assert.Single(errors));
            Assert.True(info.IsFinish);

            // A manual withdraw of the logged-in account's reported order cancels it at the counter
            // and places nothing again.
            var live = Api();
            var order = live.StockEntrust(new StockEntrustRequest { StockCode = "600000", ExchangeType = "XSHG", EntrustBS = EntrustBS.Buy, EntrustAmount = 100, EntrustPrice = 10.00 });
            var liveData = new EntrustData();
            liveData.SetDataApi(live);
            var manual = new WithdrawManager(liveData);
            var other = new WithdrawInfo(100)
            {
                Code = "600000", Market = "XSHG", NeedWithdraw = true, MaxWithDrawTimes = 3, LastResponse = new StockEntrustQueryResponse { StockCode = "600000", EntrustNo = order.EntrustNo, AccountID = "10001", EntrustAmount = 100 },
                ErrorAction = (i, r) => errors.Add(r.ErrorInfo), RequestAction = (i, r) => placed++
            };
            other.EntrustNos.TryAdd("600000" + order.EntrustNo, false);
            manual.AddWithdraw(other);
            manual.ManualWithdraw(other);
            Assert.Equal(EntrustStatus.EntrustState_nt_cancel, live.QueryStockEntrust("10001").Single(e => e.EntrustNo == order.EntrustNo).EntrustStatus);
            manual.UpdateResponse(new StockEntrustQueryResponse { StockCode = "600000", EntrustNo = order.EntrustNo, EntrustAmount = 100, EntrustStatus = EntrustStatus.EntrustState_nt_cancel });
            Assert.Equal((1, 0), (errors.Count, placed));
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

            Assert.True(SpinWait.SpinUntil(() => other.Done, 20000));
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
