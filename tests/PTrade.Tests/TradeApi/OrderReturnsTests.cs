using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // The order and deal returns that the counter pushes as it books, fills and cancels, which the
    // logged-in accounts' trade data subscribe to as the login starts them (SecuTradeData, CreTradeData,
    // OptionTradeData, SwapTradeData), on the shipped settings and with PTrade on.
    public class OrderReturnsTests
    {
        /// <summary>An order's number, without the exchange or other parts of the key its list keeps it under.</summary>
        internal static string Number(string key) => key.Split('&', ':')[0];

        internal static void Until(Func<bool> shown, string what) => Assert.True(System.Threading.SpinWait.SpinUntil(shown, 20000), what);

        // The stock order screen's fund-flow tab (QueryFundEntryPluginViewModel) lists a fill's payment.
        [Fact]
        public void TheFundFlowTabListsAFillsPayment()
        {
            var secu = LoginTests.LogIn();
            var flows = TradeDataTests.Run(() =>
            {
                var fill = TradeDataTests.Answer(secu.Api.Entrust(new EntrustRequest(secu) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.5, EntrustBs = EntrustBs.Buy, EntrustProp = "0" }));
                Assert.False(fill.HasError, fill.ErrorInfo);
                return TradeDataTests.Answer(secu.Api.QueryCapitalFlow(new CapitalFlowQryRequest(secu)));
            });

            Assert.False(flows.HasError, flows.ErrorInfo);
            Assert.Contains(flows.Result, f => Math.Abs(f.OccurBalance + 1050) < 0.01);
        }

        // Each order that the counter fills at once reaches the order subscribers (018's grid tool, the chase
        // limit-up monitors) once as filled, with its amount.
        [Fact]
        public void EachFillReachesTheOrderSubscribersOnceAsFilledWithItsAmount()
        {
            var secu = LoginTests.LogIn();
            var data = (SecuTradeData)secu.TradeData;
            TradeDataTests.Fund(secu.FundAccount, 3 * 1050);
            var filled = new List<(string, int)>();
            // Those of this user's trade data (other tests' users of the account publish theirs too).
            Action<SecuEntrustUpdateMessage> update = m =>
            {
                lock (filled) if (m.EntrustInfo.EntrustStatus == '8' && data.EntrustDictionary.Values.Contains(m.EntrustInfo)) filled.Add((Number(m.EntrustInfo.EntrustNo), m.EntrustInfo.BusinessAmount));
            };
            var hub = TradeDataTests.events.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>();
            hub.Subscribe(update);
            try
            {
                var orders = TradeDataTests.Run(() => Enumerable.Range(0, 3).Select(i => Number(TradeDataTests.Answer(secu.Api.Entrust(new EntrustRequest(secu)
                {
                    ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.5, EntrustBs = EntrustBs.Buy, EntrustProp = "0"
                })).Response.EntrustNo)).ToList());
                Until(() => { lock (filled) return orders.All(o => filled.Any(f => f.Item1 == o)); }, "the fills did not reach the order subscribers");
                System.Threading.Thread.Sleep(1000);
                lock (filled) Assert.Equal(orders.Select(o => (o, 100)), filled.Where(f => orders.Contains(f.Item1)));
            }
            finally
            {
                hub.Unsubscribe(update);
            }
        }

        // The basket screens (019's file and basket auto-import) read an order's update from the message's own status
        // and amounts: a fill's reaches them as filled with its amount, a cancel's, from its first, as cancelled with the
        // amount withdrawn.
        [Fact]
        public void TheUpdatesCarryTheOrdersStatusAndAmounts()
        {
            var secu = LoginTests.LogIn();
            var data = (SecuTradeData)secu.TradeData;
            TradeDataTests.Fund(secu.FundAccount, 1050 + 1000);
            var updates = new List<(string, char, int, int)>();
            Action<SecuEntrustUpdateMessage> update = m =>
            {
                lock (updates) if (data.EntrustDictionary.Values.Contains(m.EntrustInfo)) updates.Add((Number(m.EntrustInfo.EntrustNo), m.EntrustStatus, m.BusinessAmount, m.WithdrawAmount));
            };
            var hub = TradeDataTests.events.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>();
            hub.Subscribe(update);
            try
            {
                EntrustRequest Buy(double price) => new EntrustRequest(secu) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = price, EntrustBs = EntrustBs.Buy, EntrustProp = "0" };
                var (filled, cancelled) = TradeDataTests.Run(() =>
                {
                    string rest = TradeDataTests.Answer(secu.Api.Entrust(Buy(10.0))).Response.EntrustNo;
                    string fill = TradeDataTests.Answer(secu.Api.Entrust(Buy(10.5))).Response.EntrustNo;
                    Assert.False(TradeDataTests.Answer(secu.Api.Withdraw(new WithdrawRequest(secu) { EntrustNo = rest, ExchangeType = "1", EntrustProp = "0" })).HasError);
                    return (Number(fill), Number(rest));
                });
                Until(() => { lock (updates) return updates.Any(u => u.Item1 == filled && u.Item2 == '8') && updates.Any(u => u.Item1 == cancelled && u.Item2 == '6'); },
                    "the fill and the cancel did not reach the order subscribers with their status");
                lock (updates)
                {
                    Assert.Equal(100, updates.First(u => u.Item1 == filled && u.Item2 == '8').Item3);
                    Assert.Equal((0, 100), updates.Where(u => u.Item1 == cancelled && u.Item2 == '6').Select(u => (u.Item3, u.Item4)).First());
                }
            }
            finally
            {
                hub.Unsubscribe(update);
            }
        }

        // The basket, file-import and fast-trade screens find their new order by the request id of its answer's
        // message: an order whose return comes before its answer (as a counter may send them; its answer is held
        // back here until the return has put the order in the list) keeps the answer's request id.
        [Fact]
        public void AnOrderWhoseReturnComesBeforeItsAnswerTakesTheAnswersRequestId()
        {
            var secu = LoginTests.LogIn();
            var data = (SecuTradeData)secu.TradeData;
            Until(() => data.TradeDataInitialized, "the trade data were not loaded");
            TradeDataTests.Fund(secu.FundAccount, 1050);
            int requestId = RequestId.New();
            string number = null;
            bool returnedFirst = false;
            var answers = new List<SecuEntrustUpdateMessage>();
            Action<SecuEntrustUpdateMessage> update = m => { lock (answers) if (m.IsByEntrustResponse && data.EntrustDictionary.Values.Contains(m.EntrustInfo)) answers.Add(m); };
            OnEntrustResponse hold = (response, functionNo, id) =>
            {
                if (id == requestId) returnedFirst = System.Threading.SpinWait.SpinUntil(() => data.EntrustDictionary.ContainsKey(number = response.EntrustNo), 20000);
            };
            // The user's own handler of the answers runs after the hold.
            var own = (OnEntrustResponse)typeof(SecuTradeData).GetMethod("ParseEntrustReply", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).CreateDelegate(typeof(OnEntrustResponse), data);
            var hub = TradeDataTests.events.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>();
            hub.Subscribe(update);
            UfxCallback.OnEntrustResponse -= own;
            UfxCallback.OnEntrustResponse += hold;
            UfxCallback.OnEntrustResponse += own;
            try
            {
                TradeDataTests.Run(() => secu.Api.EntrustAsync(new EntrustRequest(secu) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.5, EntrustBs = EntrustBs.Buy, EntrustProp = "0" }, requestId));
                Until(() => { lock (answers) return answers.Any(m => m.EntrustInfo.EntrustNo == number); }, "the answer did not reach the order subscribers");
                Assert.True(returnedFirst, "the order's return did not come");
                lock (answers) Assert.Equal(requestId, answers.First(m => m.EntrustInfo.EntrustNo == number).EntrustInfo.RequestId);
            }
            finally
            {
                UfxCallback.OnEntrustResponse -= hold;
                hub.Unsubscribe(update);
            }
        }

        // The basket screens (019) follow a Hong Kong connect order, sent as they send it (HKEntrustAsync under a request
        // id), in their Hong Kong rows only: each of its updates says so, and the last carry its fill and its cancel.
        [Fact]
        public void AHongKongOrdersUpdatesAreEachMarkedHongKong()
        {
            var secu = LoginTests.LogIn();
            var data = (SecuTradeData)secu.TradeData;
            Until(() => data.TradeDataInitialized, "the trade data were not loaded");
            var config = CoreGlobal.Global.SystemConfig;
            int levels = int.Parse(config["entrustProp"]["EntrustAttribute"].Items[0].Key);
            int bought = RequestId.New(), sold = RequestId.New();
            var updates = new List<(EntrustQryResponse Row, bool HK, char Status, int Filled, int Withdrawn)>();
            Action<SecuEntrustUpdateMessage> update = m =>
            {
                lock (updates) if (data.HKEntrustDictionary.Values.Contains(m.EntrustInfo) || data.EntrustDictionary.Values.Contains(m.EntrustInfo))
                    updates.Add((m.EntrustInfo, m.IsHKEntrust, m.EntrustStatus, m.BusinessAmount, m.WithdrawAmount));
            };
            List<(EntrustQryResponse Row, bool HK, char Status, int Filled, int Withdrawn)> Of(int request) { lock (updates) return updates.Where(u => u.Row.RequestId == request).ToList(); }
            void Send(char bs, double price, string prop, int request) => TradeDataTests.Run(() => secu.Api.HKEntrustAsync(new EntrustRequest(secu)
            {
                ExchangeType = "G", StockCode = "00700", EntrustPrice = price, EntrustAmount = 100, EntrustBs = bs, EntrustProp = prop, MaxPriceLevels = levels
            }, request));
            var hub = TradeDataTests.events.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>();
            hub.Subscribe(update);
            try
            {
                // 00700's last price at the stand-in is 320.00: the buy fills, the sell above it stays open.
                Send('1', 320, config["hkEntrustProp"]["1"].Value, bought);
                Until(() => Of(bought).Any(u => u.Status == '8'), "the buy's fill did not reach the order subscribers");
                Send('2', 330, config["hkEntrustProp"]["2"].Value, sold);
                Until(() => Of(sold).Any(u => u.Status == '2'), "the sell was not booked");
                var row = Of(sold)[0].Row;
                var cancel = TradeDataTests.Call(() => secu.BatchWithdraw(new List<WithdrawRequest> { new WithdrawRequest(secu) { EntrustNo = row.EntrustNo, EntrustProp = row.EntrustProp, ExchangeType = row.ExchangeType } }));
                Assert.Equal(1, cancel.Response.SuccessNum);
                Until(() => Of(sold).Any(u => u.Status == '6'), "the sell's cancel did not reach the order subscribers");
                System.Threading.Thread.Sleep(500);
                Assert.All(Of(bought).Concat(Of(sold)), u => Assert.True(u.HK, $"an update '{u.Status}' was not marked Hong Kong"));
                Assert.Equal(('8', 100), Of(bought).Select(u => (u.Status, u.Filled)).Last());
                Assert.Equal(('6', 0, 100), Of(sold).Select(u => (u.Status, u.Filled, u.Withdrawn)).Last());
            }
            finally
            {
                hub.Unsubscribe(update);
            }
        }

        // With united entrust on (PTradeTradeData), a Hong Kong connect order whose return carries no order property (as
        // counters send them) reaches the order list.
        [Fact]
        public void AHongKongOrderWithNoPropertyReachesTheUnitedEntrustOrderList()
        {
            var secu = LoginTests.LogInWith("UseUnitedEntrust", () => CoreGlobal.Global.UserConfig.Modules.RemoveAll(m => m.Key == "UseUnitedEntrust"));
            var data = Assert.IsType<PTradeTradeData>(secu.TradeData);
            Until(() => data.TradeDataInitialized, "the trade data were not loaded");
            // A buy below 00700's last price at the stand-in (320.00) stays open.
            TradeDataTests.Fund(secu.FundAccount, 310 * 100);
            var sent = TradeDataTests.Run(() => TradeDataTests.Ok(secu.Api.HKEntrust(new EntrustRequest(secu)
            {
                ExchangeType = "G", StockCode = "00700", EntrustPrice = 310, EntrustAmount = 100, EntrustBs = '1', EntrustProp = ""
            })));
            Until(() => data.HKEntrustDictionary.Values.Any(e => Number(e.EntrustNo) == Number(sent.Response.EntrustNo) && e.EntrustStatus == '2'), "the order did not reach the order list");
        }

        // A booked buy holds its cost back from the funds; a buy that fills shows filled and not
        // cancellable, with its deal, and the funds and holdings refresh; a cancelled open buy shows
        // cancelled: with no query. The same for a credit financing
        // buy, an option buy-open and a swap order sent under its contract, which its contract's lists
        // take.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OrdersFillsAndCancelsReachEachAccountsListsWithNoQuery(bool ptrade)
        {
            var secu = ptrade ? LoginTests.LogInOnPTrade() : LoginTests.LogIn();
            var credit = ptrade ? LoginTests.CreditLogInOnPTrade() : LoginTests.CreditLogIn();
            var data = (SecuTradeData)secu.TradeData;
            var creditData = (CreTradeData)credit.TradeData;
            Until(() => data.TradeDataInitialized, "the trade data were not loaded");
            // The funds and holdings as the user queries them before ordering (the account's earlier fills may still be refreshing).
            TradeDataTests.Run(() => (TradeDataTests.Query(() => data.QueryCapitalInfo()), TradeDataTests.Query(() => data.QueryPositionInfo())));
            // A refresh replaces the funds' row, which stands empty for a moment while it does.
            double Enable() => data.CapitalInfo?.EnableBalance ?? double.NaN;
            double balance = double.NaN;
            Until(() => !double.IsNaN(balance = Enable()), "the funds were not loaded");
            int held = data.GetPositionInfos(p => p.StockCode == "600000").Sum(p => p.CurrentAmount);

            // 600000's last price at the stand-in is 10.50: a buy at it fills, one below it stays open.
            EntrustRequest Buy(double price) => new EntrustRequest(secu) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = price, EntrustBs = EntrustBs.Buy, EntrustProp = "0" };
            var (filled, open, financed) = TradeDataTests.Run(() =>
            {
                // The shipped trade API's order awaits its answer; PTradeApi's as the order panels send it.
                string Sent(EntrustRequest buy) => ptrade ? TradeDataTests.Answer(secu.BatchEntrust(new[] { buy })).Response.Responses.Single().EntrustNo : TradeDataTests.Answer(secu.Api.Entrust(buy)).Response.EntrustNo;
                string rest = Sent(Buy(10.0));
                Until(() => Math.Abs(Enable() - (balance - 1000)) < 0.01, "the funds did not follow the booked buy");
                string fill = Sent(Buy(10.5));
                var financing = TradeDataTests.Answer(credit.Api.MarginEntrust(new MarginEntrustRequest(credit)
                {
                    ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.5, EntrustBs = '1', EntrustProp = "0", EntrustType = '6'
                }));
                Assert.False(financing.HasError, financing.ErrorInfo);
                var cancel = TradeDataTests.Answer(secu.BatchWithdraw(new List<WithdrawRequest> { new WithdrawRequest(secu) { EntrustNo = rest, EntrustProp = "0", ExchangeType = "1" } }));
                Assert.Equal(1, cancel.Response.SuccessNum);
                return (fill, rest, financing.Response.EntrustNo);
            });

            EntrustQryResponse Row(string order) => data.EntrustDictionary.Values.SingleOrDefault(e => Number(e.EntrustNo) == Number(order));
            // The order return sets the status and the deal return, on a queue and thread of its own, the filled row's price: both are awaited.
            Until(() => Row(filled)?.EntrustStatus == '8' && Row(filled).BusinessPrice > 0 && Row(open)?.EntrustStatus == '6', "the orders' rows did not follow the counter");
            Assert.False(Row(filled).CanCancel);
            // The filled row's average price is its deals' balance over the shares filled.
            Assert.Equal(10.5, Row(filled).BusinessPrice, 2);
            var deal = Assert.Single(data.GetDealInfos(d => Number(d.EntrustNo) == Number(filled)));
            Until(() => Math.Abs(Enable() - (balance - deal.BusinessBalance)) < 0.01 && deal.BusinessBalance > 0 && data.GetPositionInfos(p => p.StockCode == "600000").Sum(p => p.CurrentAmount) == held + 100,
                "the funds and holdings did not refresh");
            Until(() => creditData.EntrustDictionary.Values.SingleOrDefault(e => Number(e.EntrustNo) == Number(financed))?.EntrustStatus == '8'
                && creditData.GetDealInfos(d => Number(d.EntrustNo) == Number(financed)).Count == 1, "the financing buy's row and deal did not follow the counter");

            if (ptrade) return;
            var option = LoginTests.OptionLogIn();
            var optionData = (OptionTradeData)option.TradeData;
            // As the option order panel sends it (OptionUser.BatchEntrust, numbered through the callbacks): a new row.
            var known = optionData.EntrustDictionary.Keys.ToList();
            var optionOrder = TradeDataTests.Run(() => TradeDataTests.Answer(option.BatchEntrust(new[] { new OptionEntrustRequest(option)
            {
                ExchangeType = "1", OptionCode = "10004001", EntrustBS = '1', EntrustOC = 'O', CoveredFlag = '0', EntrustAmount = 1, EntrustPrice = 0.12, EntrustProp = "0"
            } })));
            Assert.Equal(1, optionOrder.Response.SuccessNum);
            Until(() => optionData.EntrustDictionary.Values.Any(e => !known.Contains(e.EntrustNo) && e.EntrustStatus == '8'
                && optionData.GetOptionDealInfos().Count(d => d.EntrustNo == e.EntrustNo) == 1), "the option buy-open's row and deal did not follow the counter");

            var swapOrder = Swap.SwapOrderTests.AsSwapUser(swap =>
            {
                // As the return swap's order panel sends it: under its trade data's contract.
                Assert.False(TradeDataTests.Query(() => swap.TradeData.QueryContractInfo()).HasError);
                return (swap, TradeDataTests.Answer(swap.Api.SwapSecuEntrust(new SwapSecuEntrustRequest(swap)
                {
                    ContractId = swap.TradeData.ContractInfo.ContractId, SecurityCode = "600000", ExchangeType = "1", OrderSide = 1, OrderType = 0, EntrustAmount = 100, EntrustPrice = 10.5
                })));
            });
            Assert.False(swapOrder.Item2.HasError, swapOrder.Item2.ErrorInfo);
            var swapData = (SwapTradeData)swapOrder.swap.TradeData;
            string id = swapOrder.Item2.Response.OrderId;
            // The contract's order and deal lists, which the return swap screens show.
            Until(() => swapData.GetEntrustInfos(swapData.ContractInfo).Any(o => o.OrderId == id && o.OrderStatus == '8')
                && swapData.GetDealInfos(swapData.ContractInfo).Count(d => d.OrderId == id) == 1, "the swap order's row and deal did not follow the counter");
            // The order query reads it back under the contract.
            Assert.False(TradeDataTests.Run(() => TradeDataTests.Query(() => swapData.QueryEntrustInfo())).HasError);
            Assert.Equal(("600000", 100), swapData.GetEntrustInfos(swapData.ContractInfo).Where(o => o.OrderId == id).Select(o => (o.SecurityCode, o.EntrustAmount)).Single());
        }
    }
}
