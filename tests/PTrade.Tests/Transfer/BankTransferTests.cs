using System.Linq;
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
            var reply = TradeDataTests.Run(() =>
            {
                var global = CoreGlobal.Global;
                var item = global.MenuConfig[BankTransferNamesName.CommonXML_MoneyType].Items.First(i => i.GetAttribute("FundAccount") == "Deposit_Transfer");
                var user = new SecuUser { FundAccount = "100072", NodeType = NodeType.UF20, Api = new UFTApi() };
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

                var chosen = (SecuUser)MultiAccountService.GetUser(UserType.Secu, "100072");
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
            });

            Assert.False(reply.HasError, reply.ErrorInfo);
        }

        // The screen's custody-transfer page (CustodyTransferViewModel, which it asks for as BankTransfer2)
        // sends 064's 转托管 request as the page fills it, through the logged-in securities user's API: the
        // counter books the transfer, which the fund order list (GetAHFundEntrustInfos) shows with its
        // transfer code.
        [Fact]
        public void ACustodyTransferIsBookedAndListedWithItsTransferCode()
        {
            var secu = Login.LoginTests.LogIn();
            var sent = TradeDataTests.Run(() => TradeDataTests.Answer(secu.Api.AHFundTrans(new AHFundTransRequest(secu)
            {
                ExchangeType = "1", StockCode = "501001", TransCode = "A001", EntrustAmount = 100
            })));
            Assert.False(sent.HasError, sent.ErrorInfo);

            var listed = TradeDataTests.Run(() => TradeDataTests.Answer(CompanyService.Instance.GetCompany(secu).GetAHFundEntrustInfos(null)))
                .Single(e => e.EntrustNo == sent.Response.EntrustNo);
            Assert.Equal(("A001", 100, "501001"), (listed.TransCode, listed.EntrustAmount, listed.StockCode));
        }
    }
}
