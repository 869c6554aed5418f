using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Xunit;

namespace PTrade.Tests.Futures
{
    // The futures position tab reads the account's holds from its trade data (FutuUFTTradeData, the
    // counter's rows as they come).
    public class FuturesTests
    {
        // Through the futures account that LoginHelper.FutuLogin logs in at the shipped futures
        // station (FutuUFTApi), against the stand-in's account 10004: a buy to open at the
        // contract's last price fills, and the hold query shows the long lots grown by it, at their
        // average price (持仓均价: each fill's 3800), not their cost.
        [Fact]
        public void AFuturesOrderGetsItsNumberAndItsFillShowsInTheHolds()
        {
            var futures = Login.LoginTests.FuturesLogIn();
            var data = (FutuTradeData)futures.TradeData;
            int Held() => Infrastructure.TradeDataTests.Run(() =>
            {
                Infrastructure.TradeDataTests.Query(() => data.QueryHoldInfo());
                return data.HoldInfos.Where(h => h.ContractCode == "IF2512" && h.EntrustBS == '1').Sum(h => h.HoldAmount);
            });
            int before = Held();
            var order = Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(futures.Api.Entrust(new FutuEntrustRequest(futures)
            {
                ExchangeType = "F4", ContractCode = "IF2512", EntrustBS = '1', FuturesDirection = '1', EntrustAmount = 2, EntrustPrice = 3800
            })));

            Assert.False(order.HasError, order.ErrorInfo);
            Assert.Matches("^[0-9]+$", order.Response.EntrustNo);
            Assert.Equal(before + 2, Held());
            Assert.Equal(3800, data.HoldInfos.Single(h => h.ContractCode == "IF2512" && h.EntrustBS == '1').OpenPrice, 2);
        }

        // The capital tab reads the funds from the account's trade data: each buy to open that
        // fills at the last price (3800, 300 a lot) takes its margin (0.12 of its value), not its
        // whole value, and an order of no lots is refused and takes nothing.
        [Fact]
        public void AFilledFuturesBuyTakesItsMarginFromTheFundsAndAnOrderOfNoLotsIsRefused()
        {
            var futures = Login.LoginTests.FuturesLogIn();
            var data = (FutuTradeData)futures.TradeData;
            double Balance() => Infrastructure.TradeDataTests.Run(() =>
            {
                Infrastructure.TradeDataTests.Query(() => data.QueryBalanceInfo());
                return data.BalanceInfos.Single().TotalBalance;
            });
            Reply<FutuEntrustResponse> Buy(int lots) => Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(futures.Api.Entrust(new FutuEntrustRequest(futures)
            {
                ExchangeType = "F4", ContractCode = "IF2512", EntrustBS = '1', FuturesDirection = '1', EntrustAmount = lots, EntrustPrice = 3800
            })));
            double before = Balance();

            Assert.False(Buy(1).HasError);
            Assert.Equal(before - 3800 * 300 * 0.12, Balance(), 2);
            Assert.False(Buy(2).HasError);
            Assert.True(Buy(0).HasError);
            Assert.Equal(before - 3 * 3800 * 300 * 0.12, Balance(), 2);
        }

        // The contracts that the futures trade data lists (FutuUFTTradeData.QueryContractCode, which
        // the login runs on an empty list) take the counter's margin rates of their long and short sides.
        [Fact]
        public void TheTradeDatasContractsTakeTheCountersMarginRates()
        {
            var futures = Login.LoginTests.FuturesLogIn();
            var contract = Infrastructure.TradeDataTests.Run(() =>
            {
                FutuTradeData.ContractCodes = new System.Collections.Generic.List<FutuQryContractCodeResponse>();
                Assert.True(futures.TradeData.QueryContractCode().Wait(20000), "no answer");
                return FutuTradeData.ContractCodes.Single(c => c.ContractCode == "IF2512");
            });

            Assert.Equal((0.12, 0.12), (contract.LongMarginRatio, contract.ShortMarginRatio));
        }

        // A buy below the contract's last price stays reported: the order panel's cancel takes
        // it back whole, and a second cancel of it is refused.
        [Fact]
        public void AReportedFuturesOrderIsCancelledAndACancelledOneIsRefused()
        {
            var futures = Login.LoginTests.FuturesLogIn();
            var (cancel, again) = Infrastructure.TradeDataTests.Run(() =>
            {
                var order = Infrastructure.TradeDataTests.Answer(futures.Api.Entrust(new FutuEntrustRequest(futures)
                {
                    ExchangeType = "F4", ContractCode = "IF2512", EntrustBS = '1', FuturesDirection = '1', EntrustAmount = 3, EntrustPrice = 3700
                }));
                Assert.False(order.HasError, order.ErrorInfo);
                var withdraw = new FutuWithdrawRequest(futures) { ExchangeType = "F4", EntrustNo = order.Response.EntrustNo };
                return (Infrastructure.TradeDataTests.Answer(futures.Api.Withdraw(withdraw)), Infrastructure.TradeDataTests.Answer(futures.Api.Withdraw(withdraw)));
            });

            Assert.False(cancel.HasError, cancel.ErrorInfo);
            Assert.Equal(('6', 3), (cancel.Response.EntrustStatus, cancel.Response.WithdrawAmount));
            Assert.True(again.HasError);
        }
    }
}
