using System.Linq;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using TORREBEX.WPF.Core;
using Xunit;

namespace PTrade.Tests.Login
{
    // The option login (LoginHelper.OptionLogin) runs on the main trade connection while
    // System/OptionIndependent is off, as shipped.
    public class OptionLoginTests
    {
        // The counter refuses the option account 10003 with a wrong password: the refusal comes
        // back, and the securities user's next request still goes out on the open trade connection.
        [Fact]
        public void ARefusedOptionLoginLeavesTheTradeConnectionOpen()
        {
            var secu = LoginTests.LogIn();
            var (refused, open, accounts) = Infrastructure.TradeDataTests.Run(() =>
            {
                var reply = Infrastructure.TradeDataTests.Answer(LoginHelper.OptionLogin("10003", "wrong", true));
                return (reply, UcfContext.T2.Connected, Infrastructure.TradeDataTests.Answer(secu.Api.QueryStockAccount(new StockAccountQryRequest(secu))));
            });

            Assert.True(refused.HasError);
            Assert.True(open);
            Assert.False(accounts.HasError, accounts.ErrorInfo);
            Assert.Contains(accounts.Result, a => a.StockAccount == "A000010001");
        }
    }
}
