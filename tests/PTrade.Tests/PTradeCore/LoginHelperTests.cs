using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // The login screens offer the accounts saved in the user settings, each of its own kind; a
    // screen that needs a kind of account asks for a login only while none is logged in.
    public class LoginHelperTests
    {
        [Fact]
        public void TheLoginScreenOffersTheSavedAccountsOfItsKind()
        {
            var list = CoreGlobal.Global.UserConfig["UserList"].Items;
            list.Clear();
            list.Add(Saved("1001", UserType.Secu));
            list.Add(Saved("2001", UserType.Option));
            list.Add(Saved("1002", UserType.Secu));

            var secu = CoreGlobal.Run(() => LoginHelper.ReadLoginUsers(UserType.Secu));

            Assert.Equal(new[] { "1001", "1002" }, secu);
            Assert.Equal(new[] { "2001" }, CoreGlobal.Run(() => LoginHelper.ReadLoginUsers(UserType.Option)));
        }

        [Fact]
        public void AScreenAsksForNoLoginWhileItsAccountIsLoggedIn()
        {
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? CoreGlobal.Global : null;
            try
            {
                CoreGlobal.Global.OptionUser = new OptionUser { FundAccount = "2001" };
                Assert.Equal(UserType.None, LoginHelper.CheckUser(UserType.Option));
                Assert.Equal(UserType.None, LoginHelper.CheckUser(UserType.None));
            }
            finally
            {
                CoreGlobal.Global.OptionUser = null;
                IoC.GetInstance = before;
            }
        }

        [Fact]
        public void AnAutoLoginThatFailsLeavesTheScreenAskingForALogin()
        {
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? CoreGlobal.Global : null;
            var secu = CoreGlobal.Global.SecuUser;
            var swap = CoreGlobal.Global.SwapUser;
            try
            {
                // With no securities user the background auto-login throws.
                CoreGlobal.Global.SecuUser = null;
                CoreGlobal.Global.SwapUser = null;
                var check = System.Threading.Tasks.Task.Run(() => LoginHelper.CheckUser(UserType.Swap));
                Assert.True(check.Wait(10000), "the caller is still blocked");
                Assert.Equal(UserType.Swap, check.Result);
            }
            finally
            {
                CoreGlobal.Global.SecuUser = secu;
                CoreGlobal.Global.SwapUser = swap;
                IoC.GetInstance = before;
            }
        }

        private static ConfigItem Saved(string account, UserType type)
        {
            var item = new ConfigItem { Key = account };
            item.SetAttribute("type", type.ToString());
            return item;
        }
    }
}
