using System;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Account;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.Transfer
{
    // 072's bank transfer screen (BankTransferTradeViewModel, a WPF plug-in) lists each logged-in
    // account that the shipped rights item (menu.registry, FundAccount "Deposit_Transfer") grants,
    // looks the chosen one up again and sends its transfer through that account's API: here the
    // default API, UFTApi, to the T2 stand-in.
    public class BankTransferTests
    {
        [Fact]
        public void AGrantedAccountsTransferReachesTheCounterThroughItsOwnApi()
        {
            // The data file's account 10001, which links the bank B01, beside the accounts listed (Login.LoginTests.Unlisted).
            var reply = TradeDataTests.Run(() => Login.LoginTests.Unlisted(MultiAccountService.Instance.MultiSecuUsers, () =>
            {
                var global = CoreGlobal.Global;
                var item = global.MenuConfig[BankTransferNamesName.CommonXML_MoneyType].Items.First(i => i.GetAttribute("FundAccount") == "Deposit_Transfer");
                var user = new SecuUser { FundAccount = "10001", NodeType = NodeType.UF20, Api = new UFTApi() };
                var before = global.SecuUser;
                global.SecuUser = user;
                try
                {
                    Assert.True(RightHelper.HasRight(item, null, user));
                }
                finally
                {
                    global.SecuUser = before;
                }
                MultiAccountService.AddUser(UserType.Secu, user);

                var chosen = (SecuUser)MultiAccountService.GetUser(UserType.Secu, "10001");
                var request = new BankSecuTransferRequest(chosen)
                {
                    BankPassword = "bank",
                    FundPassword = "fund",
                    MoneyType = MoneyTypeEnum.RMB,
                    BankNo = "B01",
                    BankAccount = "6222",
                    OccurBalance = 500,
                    TransferDirection = Constant.DICT_BANK_SECU,
                };
                return TradeDataTests.Answer(chosen.Api.BankSecuTransfer(request));
            }));

            Assert.False(reply.HasError, reply.ErrorInfo);
        }

        // The screen's custody-transfer page (CustodyTransferViewModel, which it asks for as BankTransfer2)
        // sends 064's 转托管 request as the page fills it (PtEntrustSrc its TradeMenuId, which BankTransferViewModel
        // leaves 0), through the logged-in securities user's API: the
        // counter books the transfer, which the fund order list (GetAHFundEntrustInfos) shows with its
        // transfer code.
        [Fact]
        public void ACustodyTransferIsBookedAndListedWithItsTransferCode()
        {
            var secu = Login.LoginTests.LogIn();
            var sent = TradeDataTests.Run(() => TradeDataTests.Answer(secu.Api.AHFundTrans(new AHFundTransRequest(secu)
            {
                ExchangeType = "1", StockCode = "501001", TransCode = "A001", EntrustAmount = 100, PtEntrustSrc = 0
            })));
            Assert.False(sent.HasError, sent.ErrorInfo);

            var listed = TradeDataTests.Run(() => TradeDataTests.Answer(CompanyService.Instance.GetCompany(secu).GetAHFundEntrustInfos(null)))
                .Single(e => e.EntrustNo == sent.Response.EntrustNo);
            Assert.Equal(("A001", 100, "501001"), (listed.TransCode, listed.EntrustAmount, listed.StockCode));
        }

        // The same screen under each API: the cash account's (UFTApi), the PTrade securities account's (PTradeApi), the
        // option account's (OptionPTradeApi) and the futures account's (FutuUFTApi). Each lists its bank of the data
        // file, takes a transfer from it, and the balance query (LoadBalance: a serial number, then the transfer
        // result under it, which the screen reads as its Response) shows the bank's balance less the transfer.
        [Fact]
        public void EachAccountsTransferFromItsBankLeavesTheBankLess()
        {
            var cash = Login.LoginTests.LogIn();
            var secu = Login.LoginTests.LogInOnPTrade();
            var option = Login.LoginTests.OptionLogIn();
            var futures = Login.LoginTests.FuturesLogIn();
            TradeDataTests.Run(() =>
            {
                void Transfer(IUser user, Func<BankInfoQryRequest, Task<Reply<BankInfoQryResponse>>> banks, Func<SerialNoQryRequest, Task<Reply<SerialNoQryResponse>>> serialNo,
                    Func<BankTransferQryRequest, Task<Reply<BankTransferQryResponse>>> result, Func<BankSecuTransferRequest, Task<Reply<BankSecuTransferResponse>>> transfer)
                {
                    var bank = Assert.Single(TradeDataTests.Ok(banks(new BankInfoQryRequest(user))).Result);
                    double Balance() => TradeDataTests.Ok(result(new BankTransferQryRequest(user)
                    {
                        EntrustNo = TradeDataTests.Ok(serialNo(new SerialNoQryRequest(user) { BankNo = bank.BankNo, MoneyType = bank.MoneyType })).Response.SerialNo.ToString(), ActionIn = 0
                    })).Response.OccurBalance;
                    var before = Balance();
                    BankSecuTransferRequest From(string bankNo) => new BankSecuTransferRequest(user)
                    {
                        BankPassword = "bank", FundPassword = "fund", MoneyType = bank.MoneyType, BankNo = bankNo, OccurBalance = 100, TransferDirection = Constant.DICT_BANK_SECU
                    };
                    TradeDataTests.Ok(transfer(From(bank.BankNo)));
                    Assert.Equal(before - 100, Balance());
                }
                Transfer(cash, cash.Api.QueryBankInfo, cash.Api.QuerySerialNo, cash.Api.QueryBankTransfer, cash.Api.BankSecuTransfer);
                Transfer(secu, secu.Api.QueryBankInfo, secu.Api.QuerySerialNo, secu.Api.QueryBankTransfer, secu.Api.BankSecuTransfer);
                Transfer(option, option.Api.BankInfoQuery, option.Api.SerialNoQuery, option.Api.BankTransferQuery, option.Api.BankSecuTransfer);
                Transfer(futures, futures.Api.BankInfoQuery, futures.Api.SerialNoQuery, futures.Api.BankTransferQuery, futures.Api.BankSecuTransfer);
                return 0;
            });
        }

        // A transfer that the counter answers with nothing, as when the connection is lost, comes back to the
        // screen as a reply with the error, which the screen shows, not as a thrown exception.
        [Fact]
        public void ATransferTheCounterDoesNotAnswerComesBackWithAnError()
        {
            Task<Reply<BankSecuTransferResponse>> transfer = null;
            TradeApi.PTradeApiTests.Sent(332200, () => transfer = new UFTApi().BankSecuTransfer(new BankSecuTransferRequest(null)
            {
                FundAccount = "10001", BankNo = "B01", OccurBalance = 100, TransferDirection = Constant.DICT_BANK_SECU
            }));

            Assert.True(transfer.Result.HasError);
        }
    }
}
