using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using T2Sdk;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // What the counter (the T2 stand-in) refuses or books of the orders that the logged-in accounts
    // send through their trade APIs (064) on the shipped settings, as a counter does.
    public class CounterRefusalTests
    {
        /// <summary>Funds an account as 072's transfer screen does (a bank-to-securities transfer through UFTApi).</summary>
        internal static void Fund(string fundAccount, double amount) => TradeDataTests.Run(() =>
        {
            var user = new SecuUser { FundAccount = fundAccount, NodeType = NodeType.UF20, Api = new UFTApi() };
            var reply = TradeDataTests.Answer(user.Api.BankSecuTransfer(new BankSecuTransferRequest(user) { OccurBalance = amount, TransferDirection = Constant.DICT_BANK_SECU }));
            Assert.False(reply.HasError, reply.ErrorInfo);
            return reply;
        });

        // The cash account 10001: a code the counter does not list, or none,
        // a sell beyond what it holds and a buy beyond its funds are refused; a batch part of no code
        // is refused beside a good one, which is numbered.
        [Fact]
        public void AnUnlistedCodeAnOverSellAnOverBuyAndABadBatchPartAreRefused()
        {
            var secu = LoginTests.LogIn();
            Reply<EntrustResponse> Order(string code, char bs, int amount) => TradeDataTests.Run(() => TradeDataTests.Answer(secu.Api.Entrust(new EntrustRequest(secu)
            {
                ExchangeType = "1", StockCode = code, EntrustAmount = amount, EntrustPrice = 10.5, EntrustBs = bs, EntrustProp = "0"
            })));
            var batch = TradeDataTests.Run(() => TradeDataTests.Answer(secu.Api.SecuBatchEntrust(new SecuBatchEntrustRequest(secu)
            {
                EntrustNum = 2, ExchangeTypeStr = "11", EntrustBsStr = "11", StockCodeStr = "|600000|", EntrustPriceStr = "10|10|", EntrustAmountStr = "100|100|", EntrustPropStr = "00"
            })));

            Assert.Contains("No stock", Order("600570", EntrustBs.Buy, 100).ErrorInfo);
            Assert.Contains("No stock", Order("", EntrustBs.Buy, 100).ErrorInfo);
            Assert.Contains("enable amount", Order("600000", EntrustBs.Sell, 1000000000).ErrorInfo);
            Assert.Contains("enable balance", Order("600000", EntrustBs.Buy, 1000000000).ErrorInfo);
            Assert.False(batch.HasError, batch.ErrorInfo);
            Assert.Equal(("10", 1, 1), (batch.Response.EntrustResult, batch.Response.SuccessNum, batch.Response.FailNum));
            Assert.Contains("No stock", batch.Response.EntrustErrinfoStr);
        }

        // With PTrade on, the repay panel's return of shares (PTradeApi.MarginSecuReturn) of the credit
        // account 10002 is an order of the counter's book: cancelled while open, and not twice.
        [Fact]
        public void AShareReturnIsBookedAndCancelledWhileOpen()
        {
            var credit = LoginTests.CreditLogInOnPTrade();
            var (returned, cancel, again) = TradeDataTests.Run(() =>
            {
                var reply = TradeDataTests.Answer(credit.Api.MarginSecuReturn(new MarginSecuReturnRequest(credit)
                {
                    ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustBs = '2', EntrustType = '9', CashGroupProp = '1', WithdrawFlag = '0', EntrustProp = "0"
                }));
                Assert.False(reply.HasError, reply.ErrorInfo);
                MarginWithdrawRequest Cancel() => new MarginWithdrawRequest(credit) { EntrustNo = reply.Response.EntrustNo, ExchangeType = "1" };
                return (reply, TradeDataTests.Answer(credit.BatchWithdraw(new List<MarginWithdrawRequest> { Cancel() })), TradeDataTests.Answer(credit.BatchWithdraw(new List<MarginWithdrawRequest> { Cancel() })));
            });

            Assert.Equal(1, cancel.Response.SuccessNum);
            Assert.Equal(0, again.Response.SuccessNum);
            Assert.Contains("no longer open", again.ErrorInfo);
        }

        // 019's futures basket rows send their open and close as 'O' and 'C' (FuturesEntrustApply): at
        // the last price (3800, 300 a lot, margin 0.12) an open takes its margin from the futures
        // account 10004's funds and the close gives it back.
        [Fact]
        public void ABasketFuturesOpenTakesMarginAndItsCloseGivesItBack()
        {
            var futures = LoginTests.FuturesLogIn();
            var data = (FutuTradeData)futures.TradeData;
            double Balance() => TradeDataTests.Run(() =>
            {
                TradeDataTests.Query(() => data.QueryBalanceInfo());
                return data.BalanceInfos.Single().TotalBalance;
            });
            void Row(char bs, char direction) => Assert.False(TradeDataTests.Run(() => TradeDataTests.Answer(futures.Api.Entrust(new FutuEntrustRequest(futures)
            {
                ExchangeType = "F4", ContractCode = "IF2512", EntrustBS = bs, FuturesDirection = direction, EntrustAmount = 1, EntrustPrice = 3800
            }))).HasError);
            double before = Balance();

            Row('1', 'O');
            Assert.Equal(before - 3800 * 300 * 0.12, Balance(), 2);
            Row('2', 'C');
            Assert.Equal(before, Balance(), 2);
        }

        // The option account 10003: an exercise naming a holder account the counter does not know is
        // refused, and so is an unlock of more of 10001's 000001 than it locked.
        [Fact]
        public void AnUnknownHoldersExerciseAndAnUnlockBeyondTheLockAreRefused()
        {
            var option = LoginTests.OptionLogIn();
            OptionCoveredTransRequest Lock(char direction, int amount) => new OptionCoveredTransRequest(option)
            {
                FundAccount = "10001", FundAccountOpt = option.FundAccount, ExchangeType = "2", StockCode = "000001", EntrustAmount = amount, LockDirection = direction
            };
            var (exercise, beyond) = TradeDataTests.Run(() =>
            {
                var refused = TradeDataTests.Answer(option.Api.UstExercise(new OptionEntrustRequest(option)
                {
                    StockAccount = "A999999999", ExchangeType = "1", OptionCode = "10004001", EntrustBS = '1', EntrustOC = 'O', EntrustAmount = 2, EntrustPrice = 0.12
                }));
                Assert.False(TradeDataTests.Answer(option.Api.OptionCoveredTrans(Lock('1', 100))).HasError);
                var unlock = TradeDataTests.Answer(option.Api.OptionCoveredTrans(Lock('2', 200)));
                Assert.False(TradeDataTests.Answer(option.Api.OptionCoveredTrans(Lock('2', 100))).HasError);
                return (refused, unlock);
            });

            Assert.Equal(T2Counter.ErrorNoAccount, exercise.ErrorNo);
            Assert.True(beyond.HasError);
            Assert.Contains("not locked", beyond.ErrorInfo);
        }
    }
}
