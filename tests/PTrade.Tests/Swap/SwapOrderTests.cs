using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.Swap
{
    // The return swap's order panel (067 ReturnSwapEntrustViewModel) sends its orders through the
    // swap user that LoginHelper.SwapLogin logs in; the order names its account by the login's
    // token alone.
    public class SwapOrderTests
    {
        /// <summary>Runs work as the swap user that the login panel logs in beside the logged-in securities
        /// account (LoginHelper.SwapLogin on the shared connection, the stand-in's account 10005).</summary>
        internal static T AsSwapUser<T>(System.Func<SwapUser, T> work)
        {
            // The swap account is saved under the logged-in securities account's group.
            Login.LoginTests.LogIn();
            return Infrastructure.TradeDataTests.Run(() =>
            {
                var login = Infrastructure.TradeDataTests.Answer(LoginHelper.SwapLogin("10005", "111111", "", true));
                Assert.False(login.HasError, login.ErrorInfo);
                return work((SwapUser)CoreGlobal.Global.SwapUser);
            });
        }

        // As the login panel logs the swap account in beside the securities account, on the shared
        // connection, against the stand-in's account 10005: an order gets the counter's number.
        [Fact]
        public void ASwapOrderOfTheLoggedInSwapAccountGetsItsNumber()
        {
            var reply = AsSwapUser(swap => Infrastructure.TradeDataTests.Answer(swap.Api.SwapSecuEntrust(new SwapSecuEntrustRequest(swap)
            {
                SecurityCode = "600000", ExchangeType = "1", OrderSide = 1, OrderType = 0, EntrustAmount = 100, EntrustPrice = 10.0
            })));

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.Matches("^[0-9]+$", reply.Response.OrderId);
        }
    }
}
