using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.DayTrade
{
    // The day-trade panels (049 keyboard, mouse, fast and handicap trade) send orders through the
    // cash account's DayTradeSecuService. Without quota distribution the day's quota of a stock is
    // the position held; an order is checked against what is left of it, counting the amounts of
    // orders already sent, and one past it is refused with the amount left, never reaching the counter.
    public class DayTradeServiceTests
    {
        // The logged-in account's holding of 600000 at the stand-in: a sell of 100 (it stays reported, above the last price),
        // then one of the whole holding, which is past what is left.
        [Fact]
        public void ADayTradeOrderOnAHeldStockGetsItsNumberAndOnePastWhatIsLeftOfTheQuotaIsRefused()
        {
            var secu = Login.LoginTests.LogIn();
            var (held, first, second) = TradeDataTests.Run(() =>
            {
                PTradeCore.CoreGlobal.Global.SecuUser = secu;
                TradeDataTests.Query(() => secu.TradeData.QueryPositionInfo());
                int amount = secu.TradeData.PositionInfos.Single(p => p.StockCode == "600000").HoldAmount;
                var service = new DayTradeSecuService();
                return (amount, service.Entrust("600000", "1", 10.8, 100, '2', "0").Result, service.Entrust("600000", "1", 10.8, amount, '2', "0").Result);
            });

            Assert.True(held > 100);
            Assert.False(first.HasError, first.ErrorInfo);
            Assert.Matches("^[0-9]+$", ((Reply<EntrustResponse>)first).Response.EntrustNo);
            Assert.Contains($"当日可委托数量：{held - 100}", second.ErrorInfo);
            // The sell sent is cancelled: the holding is left as it was.
            var cancel = TradeDataTests.Run(() => TradeDataTests.Answer(secu.Api.Withdraw(new WithdrawRequest(secu) { EntrustNo = ((Reply<EntrustResponse>)first).Response.EntrustNo, ExchangeType = "1", EntrustProp = "0" })));
            Assert.False(cancel.HasError, cancel.ErrorInfo);
        }

        // The service's order list (GetStockEntrustInfos, beside each stock of the panels) keeps the
        // account's ordinary orders from its trade data's order query: a buy of 600000 sent through the
        // account's trade API under the last price, which stays reported, is listed once the list refreshes.
        [Fact]
        public void TheOrderListKeepsAnOrdinaryOrderOfTheAccount()
        {
            var secu = Login.LoginTests.LogIn();
            var (service, order) = TradeDataTests.Run(() =>
            {
                PTradeCore.CoreGlobal.Global.SecuUser = secu;
                var sent = TradeDataTests.Answer(secu.Api.Entrust(new EntrustRequest(secu) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.0, EntrustBs = EntrustBs.Buy, EntrustProp = "0" }));
                Assert.False(sent.HasError, sent.ErrorInfo);
                var day = new DayTradeSecuService();
                TradeDataTests.Query(() => day.QueryEntrustInfos());
                day.HandleEntrustInfoUpdateMessage(new EntrustInfoUpdateMessage { FundAccount = secu.FundAccount });
                return (day, sent.Response.EntrustNo);
            });

            Assert.True(System.Threading.SpinWait.SpinUntil(() => service.GetStockEntrustInfos("600000", "1").Any(e => e.EntrustNo == order), 20000), "the order is not listed");
            var cancel = TradeDataTests.Run(() => TradeDataTests.Answer(secu.Api.Withdraw(new WithdrawRequest(secu) { EntrustNo = order, ExchangeType = "1", EntrustProp = "0" })));
            Assert.False(cancel.HasError, cancel.ErrorInfo);
        }
    }
}
