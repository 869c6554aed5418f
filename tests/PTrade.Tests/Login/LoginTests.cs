using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Login;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using T2Sdk;
using TORREBEX.WPF.Core;
using Xunit;

namespace PTrade.Tests.Login
{
    // The login panel (061 LoginPanel) is a WPF view model: these follow what its Login runs, the
    // T2 connection to the trade group that the shipped settings name
    // (LoginPanel.PingRun → CreateConnect) and the counter login that LoginHelper.SecuLogin sends.
    public class LoginTests
    {
        private static T2StandInServer server;

        [Fact]
        public void TheLoginConnectsToTheShippedTradeGroupAndTheCounterAnswersItsLogin()
        {
            var reply = PTradeCore.CoreGlobal.Run(() =>
            {
                // The first trade style is the login's default; a passed login opens the shell by its contract.
                Assert.Equal("Shell", PTradeCore.CoreGlobal.Global.SystemConfig.GetItem(Constant.MODULE_TRADE_STYLE).Items[0].GetAttribute("shell"));
                var group = SettingService.ReadCurrentTradeGroup();
                var station = group.Items.Single();
                Assert.Equal("127.0.0.1", station.GetAttribute("address"));
                server = server ?? new T2StandInServer(int.Parse(station.GetAttribute("port"))).Start();

                var t2 = UcfContext.T2;
                LoginHelper.CreateConnect(group, t2, false);
                Assert.True(t2.Connected);
                Assert.Equal(server.Address, t2.ServerAddress);

                return new UFTApi().Login(new LoginRequest { FundAccount = "10001", Password = "111111", OpEntrustWay = '7' }).Result;
            });
            Assert.False(reply.HasError, reply.ErrorInfo);
        }

        private static SecuUser user;

        /// <summary>
        /// The securities user as the login panel logs it in (LoginHelper.SecuLogin, once), on the
        /// shipped trade group and the trade API of the shipped settings; the trade screens then
        /// trade through it.
        /// </summary>
        internal static SecuUser LogIn()
        {
            if (user != null) return user;
            return Infrastructure.TradeDataTests.Run(() =>
            {
                var group = SettingService.ReadCurrentTradeGroup();
                server = server ?? new T2StandInServer(int.Parse(group.Items.Single().GetAttribute("port"))).Start();
                LoginHelper.CreateConnect(group, UcfContext.T2, false);
                // As at a start, no securities user is logged in yet (other tests leave theirs).
                PTradeCore.CoreGlobal.Global.SecuUser = null;

                var reply = Infrastructure.TradeDataTests.Answer(LoginHelper.SecuLogin("10001", "111111", string.Empty));
                Assert.False(reply.HasError, reply.ErrorInfo);
                return user = (SecuUser)PTradeCore.CoreGlobal.Global.SecuUser;
            });
        }

        private static SecuUser ptradeUser;

        /// <summary>
        /// The securities user as the login panel logs it in (LoginHelper.SecuLogin, once) with
        /// PTrade turned on in the user settings, as a user turns it on; the securities user of
        /// the other tests is left as it was.
        /// </summary>
        internal static SecuUser LogInOnPTrade()
        {
            if (ptradeUser != null) return ptradeUser;
            return Infrastructure.TradeDataTests.Run(() =>
            {
                var global = PTradeCore.CoreGlobal.Global;
                var group = SettingService.ReadCurrentTradeGroup();
                server = server ?? new T2StandInServer(int.Parse(group.Items.Single().GetAttribute("port"))).Start();
                LoginHelper.CreateConnect(group, UcfContext.T2, false);
                var before = global.SecuUser;
                global.UserConfig.SetItem("System/EnablePTrade", true);
                try
                {
                    global.SecuUser = null;
                    var reply = Infrastructure.TradeDataTests.Answer(LoginHelper.SecuLogin("10001", "111111", string.Empty));
                    Assert.False(reply.HasError, reply.ErrorInfo);
                    return ptradeUser = (SecuUser)global.SecuUser;
                }
                finally
                {
                    global.UserConfig["System"].Items.RemoveAll(i => i.Key == "EnablePTrade");
                    global.SecuUser = before;
                }
            });
        }

        [Fact]
        public void WithPTradeOnTheSecuritiesLoginLogsInThroughPTradeApi()
        {
            Assert.IsType<PTradeApi>(LogInOnPTrade().Api);
        }

        [Fact]
        public void TheSecuritiesLoginLogsTheUserInOnTheDefaultTradeApi()
        {
            var secu = LogIn();

            // System/EnablePTrade is off in the shipped settings; past the counter login, the
            // risk settings and the agreements are asked on the same API.
            Assert.IsType<UFTApi>(secu.Api);
            Assert.NotNull(secu.SecuApiService);
        }
    }
}
