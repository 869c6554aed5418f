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
    }
}
