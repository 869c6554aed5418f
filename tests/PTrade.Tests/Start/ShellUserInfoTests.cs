using System;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.Start
{
    // With PTrade on, the shell (051 ShellViewModel.QueryUserInfo, a WPF view model whose notice
    // marquee does not load under Mono) asks its securities user's PTradeApi for the user info and
    // shows it in the marquee, split by line.
    public class ShellUserInfoTests
    {
        [Fact]
        public void ThePTradeShellsUserInfoHoldsTheAccountsNoticesALine()
        {
            var secu = LoginTests.LogInOnPTrade();
            var reply = TradeDataTests.Run(() => TradeDataTests.Answer(((PTradeApi)secu.Api).QueryUserInfo(new UserInfoQryRequest((IUser)secu))));

            Assert.False(reply.HasError, reply.ErrorInfo);
            // The two notices of account 10001 in the shipped data file.
            Assert.Equal(2, reply.Response.StrConfig.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Length);
        }
    }
}
