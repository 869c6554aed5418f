using System;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Transfer
{
    // 072's account screens (WPF plug-ins, followed through their code) send their calls through the
    // chosen account's trade API, here the ones the login panel logs in on the shipped settings, to
    // the T2 stand-in: its funds, holdings and the banks of its data file.
    public class AccountTransferTests
    {
        // OneKeyTransferTradeViewModel: the account's banks, a bank's balance (a serial number, then
        // the transfer result under it), a transfer from the bank, which the flows then list and which
        // moves the bank's and the account's funds.
        [Fact]
        public void AOneKeyTransferMovesTheBanksAndTheAccountsFundsAndIsListed()
        {
            var credit = Login.LoginTests.CreditLogIn();
            TradeDataTests.Run(() =>
            {
                var bank = Assert.Single(TradeDataTests.Answer(credit.Api.QueryBankInfo(new BankInfoQryRequest(credit))).Result);
                double BankBalance()
                {
                    var serial = TradeDataTests.Answer(credit.Api.QuerySerialNo(new SerialNoQryRequest(credit) { BankNo = bank.BankNo, MoneyType = bank.MoneyType }));
                    Assert.False(serial.HasError, serial.ErrorInfo);
                    var result = TradeDataTests.Answer(credit.Api.QueryBankTransfer(new BankTransferQryRequest(credit) { EntrustNo = serial.Response.SerialNo.ToString(), ActionIn = 0 })).Result.First();
                    Assert.Equal('2', result.BktransStatus);
                    return result.OccurBalance;
                }
                double Funds() => TradeDataTests.Answer(credit.Api.QueryClientCapital(new ClientCapitalQryRequest(credit))).Result[0].EnableBalance;
                BankSecuTransferRequest Transfer(double amount) => new BankSecuTransferRequest(credit) { BankPassword = "bank", MoneyType = bank.MoneyType, BankNo = bank.BankNo, OccurBalance = amount, TransferDirection = '1' };
                var before = (BankBalance(), Funds());

                var transfer = TradeDataTests.Answer(credit.Api.OneKeyTransfer(Transfer(1000)));
                Assert.False(transfer.HasError, transfer.ErrorInfo);
                Assert.Equal((before.Item1 - 1000, before.Item2 + 1000), (BankBalance(), Funds()));
                var flows = TradeDataTests.Answer(credit.Api.QueryBankTransfer(new BankTransferQryRequest(credit) { ActionIn = 0 })).Result;
                Assert.Contains(flows, f => f.EntrustNo == transfer.Response.EntrustNo && f.OccurBalance == 1000);
                return 0;
            });
        }

        // QueryBankTransferFlowViewModel and its history list an account's bank transfers under its own
        // API: the securities account's (UFTApi), the option account's (OptionPTradeApi) and the futures
        // account's (FutuUFTApi), each a transfer of 072's transfer screen.
        [Fact]
        public void TheTransferFlowsListEachAccountsTransfersUnderItsApi()
        {
            var secu = Login.LoginTests.LogIn();
            var option = Login.LoginTests.OptionLogIn();
            var futures = Login.LoginTests.FuturesLogIn();
            TradeDataTests.Run(() =>
            {
                var transfer = TradeDataTests.Answer(secu.Api.BankSecuTransfer(new BankSecuTransferRequest(secu) { BankNo = "B01", OccurBalance = 300, TransferDirection = Constant.DICT_SECU_BANK }));
                Assert.False(transfer.HasError, transfer.ErrorInfo);
                var flows = TradeDataTests.Answer(secu.Api.QueryBankTransfer(new BankTransferQryRequest(secu) { ActionIn = 0 }));
                Assert.Contains(flows.Result, f => f.EntrustNo == transfer.Response.EntrustNo && f.OccurBalance == 300);
                void Listed(IUser user, Func<BankInfoQryRequest, Task<Reply<BankInfoQryResponse>>> banks, Func<BankSecuTransferRequest, Task<Reply<BankSecuTransferResponse>>> send,
                    Func<BankTransferQryRequest, Task<Reply<BankTransferQryResponse>>> list)
                {
                    var bank = Assert.Single(TradeDataTests.Ok(banks(new BankInfoQryRequest(user))).Result);
                    var sent = TradeDataTests.Ok(send(new BankSecuTransferRequest(user)
                    {
                        BankPassword = "bank", FundPassword = "fund", MoneyType = bank.MoneyType, BankNo = bank.BankNo, OccurBalance = 200, TransferDirection = Constant.DICT_BANK_SECU
                    }));
                    Assert.Contains(TradeDataTests.Ok(list(new BankTransferQryRequest(user) { ActionIn = 0 })).Result, f => f.EntrustNo == sent.Response.EntrustNo && f.OccurBalance == 200);
                }
                Listed(option, option.Api.BankInfoQuery, option.Api.BankSecuTransfer, option.Api.BankTransferQuery);
                Listed(futures, futures.Api.BankInfoQuery, futures.Api.BankSecuTransfer, futures.Api.BankTransferQuery);
                return 0;
            });
        }

        // CapitalAllocateViewModel moves funds into the fast system and lists the client capital of each
        // system (QueryClientCapitalViewModel), for the securities and the option account; ExchangeTypeAllocateViewModel
        // allocates funds to an exchange, which its capital list (QueryClientUFTCapitalViewModel, the trade data's
        // capital query) then shows gone from the account's funds.
        [Fact]
        public void ACapitalTransferMovesFundsIntoTheFastSystemWhichTheClientCapitalLists()
        {
            var secu = Login.LoginTests.LogIn();
            var option = Login.LoginTests.OptionLogIn();
            TradeDataTests.Run(() =>
            {
                CapitalTransferRequest Transfer(User user, double amount) => new CapitalTransferRequest(user) { OccurBalance = amount, TransDirection = '0', MoneyType = "0", ExchangeType = "1" };
                var before = TradeDataTests.Answer(secu.Api.QueryClientCapital(new ClientCapitalQryRequest(secu))).Result;
                var transfer = TradeDataTests.Answer(secu.Api.CapitalTransfer(Transfer(secu, 1000)));
                Assert.False(transfer.HasError, transfer.ErrorInfo);
                var after = TradeDataTests.Answer(secu.Api.QueryClientCapital(new ClientCapitalQryRequest(secu))).Result;
                Assert.Equal(before[0].EnableBalance - 1000, after[0].EnableBalance, 6);
                Assert.Equal(before.Skip(1).Sum(c => c.EnableBalance) + 1000, after.Skip(1).Sum(c => c.EnableBalance), 6);

                var optionTransfer = TradeDataTests.Answer(option.Api.CapitalTransfer(Transfer(option, 100)));
                Assert.False(optionTransfer.HasError, optionTransfer.ErrorInfo);
                Assert.Equal(2, TradeDataTests.Answer(((OptionPTradeApi)option.Api).QueryClientCapital(new ClientCapitalQryRequest(option))).Result.Count);
                double Unallocated() => ((Reply<CapitalQryResponse>)TradeDataTests.Query(() => secu.TradeData.QueryCapitalInfo())).Result[0].EnableBalance;
                var unallocated = Unallocated();
                var allocate = TradeDataTests.Answer(secu.Api.USTExchangeTransfer(new CapitalTransferRequest(secu) { OccurBalance = 500, TransDirection = '0', MoneyType = "0", ExchangeType = "G" }));
                Assert.False(allocate.HasError, allocate.ErrorInfo);
                Assert.Equal(unallocated - 500, Unallocated(), 6);
                return 0;
            });
        }

        // SecuTransferViewModel moves shares into the fast system, which its share list
        // (QueryClientStockViewModel, a PTradeApi call) then shows.
        [Fact]
        public void ASecuritiesTransferMovesSharesIntoTheFastSystemWhichItsListShows()
        {
            var secu = Login.LoginTests.LogInOnPTrade();
            TradeDataTests.Run(() =>
            {
                SecuTransferRequest Transfer(int amount, char direction) => new SecuTransferRequest(secu) { OccurAmount = amount, TransDirection = direction, ExchangeType = "1", StockCode = "600000" };
                var transfer = TradeDataTests.Answer(secu.Api.SecuTransfer(Transfer(100, '0')));
                Assert.False(transfer.HasError, transfer.ErrorInfo);
                var shares = TradeDataTests.Answer(((PTradeApi)secu.Api).QuerySecufastStock(new SecufastStockQryRequest(secu) { StockCode = "600000", ExchangeType = "1" }));
                var held = Assert.Single(shares.Result);
                Assert.True(held.CurrentAmount >= 100);
                return 0;
            });
        }

        // ExchangeTypeAllocateViewModel lists the logged-in cash users whose capital rows (the trade data's capital query,
        // which its balance view refreshes) are more than one: 10001, whose data file ships its Hong Kong dollars beside
        // its funds, under the shipped settings and with PTrade on.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheExchangeAllocationFindsTheAccountsSecondCurrencysCapitalRow(bool ptrade)
        {
            var secu = ptrade ? Login.LoginTests.LogInOnPTrade() : Login.LoginTests.LogIn();
            var rows = TradeDataTests.Run(() =>
            {
                // Asked again while it only joins the account's own refresh, which has not yet set the rows.
                Assert.False(TradeDataTests.Query(() => secu.TradeData.QueryCapitalInfo()).HasError);
                return secu.TradeData.CapitalInfos;
            });

            Assert.Equal(new[] { "0", "2" }, rows.Select(c => c.MoneyType));
            Assert.Equal(80000, rows[1].EnableBalance);
        }
    }
}
