using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // The multi-account screens keep the extra logged-in accounts by kind; an account is found by
    // kind and fund account, or by fund account alone (securities, then credit, then options), and
    // a securities account by the client it belongs to.
    public class MultiAccountServiceTests
    {
        private static T Made<T>(System.Func<T> make)
        {
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? CoreGlobal.Global : null;
            try
            {
                return make();
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }

        [Fact]
        public void AnAddedAccountIsFoundByItsKindAndByItsClient()
        {
            var secu = Made(() => new SecuUser { FundAccount = "71001", ClientId = "C71" });
            var option = Made(() => new OptionUser { FundAccount = "71002", ClientId = "C71" });
            Made(() =>
            {
                MultiAccountService.AddUser(UserType.Secu, secu);
                MultiAccountService.AddUser(UserType.Option, option);
                return 0;
            });

            Assert.Same(secu, MultiAccountService.GetUser(UserType.Secu, "71001"));
            Assert.Null(MultiAccountService.GetUser(UserType.Credit, "71001"));
            Assert.Same(option, MultiAccountService.GetUser("71002"));
            Assert.Same(secu, MultiAccountService.GetRelatedSecuUser("C71"));
            Assert.Same(secu, MultiAccountService.GetRelatedSecuUser("71001", isHTS: true));
            Assert.Null(MultiAccountService.GetUser(UserType.None, "71001"));
        }
    }
}
