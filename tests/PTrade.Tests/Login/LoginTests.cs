using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Login;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using T2Sdk;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Xunit;

namespace PTrade.Tests.Login
{
    // The login panel (061 LoginPanel) is a WPF view model: these follow what its Login runs, the
    // T2 connection to the trade group that the shipped settings name
    // (LoginPanel.PingRun → CreateConnect) and the counter login that LoginHelper.SecuLogin sends.
    public class LoginTests
    {
        [Fact]
        public void TheLoginConnectsToTheShippedTradeGroupAndTheCounterRefusesAWrongPasswordOrAccountKind()
        {
            var replies = PTradeCore.CoreGlobal.Run(() =>
            {
                // The first trade style is the login's default; a passed login opens the shell by its contract.
                Assert.Equal("Shell", PTradeCore.CoreGlobal.Global.SystemConfig.GetItem(Constant.MODULE_TRADE_STYLE).Items[0].GetAttribute("shell"));
                var group = SettingService.ReadCurrentTradeGroup();
                Assert.Equal("127.0.0.1", group.Items.Single().GetAttribute("address"));
                var server = Infrastructure.TradeDataTests.Connect();

                var t2 = UcfContext.T2;
                LoginHelper.CreateConnect(group, t2, false);
                Assert.True(t2.Connected);
                Assert.Equal(server.Address, t2.ServerAddress);

                // A wrong password, and the cash account 10001 logging in as credit.
                return new[] { Infrastructure.TradeDataTests.Answer(LoginHelper.SecuLogin("10001", "wrong", string.Empty)), Infrastructure.TradeDataTests.Answer(LoginHelper.CreditLogin("10001", "111111")) };
            });
            Assert.True(replies[0].HasError);
            Assert.Contains("password", replies[0].ErrorInfo);
            Assert.True(replies[1].HasError);
            Assert.Contains("no credit account", replies[1].ErrorInfo);
        }

        // The panel's trade-channel page (061 TradeStationConfigViewModel, built as the panel opens)
        // lists the trade groups that the login connects to: groups by 标签, stations by address and port;
        // with no saved choice the first group's first station is the default, and each station is
        // speed-tested over T2 as the page opens. The shipped one is the T2 stand-in.
        [Fact]
        public void TheTradeChannelPageListsTheShippedChannelAndItAnswersTheSpeedTest()
        {
            Infrastructure.TradeDataTests.Connect();
            var group = Bribebex.Core.Config.Open("系统.主界面及交易设置").GetItem("普通交易分组配置").Items.Single();
            Assert.False(string.IsNullOrEmpty(group.GetAttribute("标签")));
            var station = group.Items.Single();
            Assert.NotNull(T2DataHandler.GetNetWorkSpeed(station.GetAttribute("address"), ushort.Parse(station.GetAttribute("port")), null));
        }

        // The swap station page (061 SwapStationConfigViewModel, a WPF plug-in) lists the shipped swap group; its save
        // keeps a station the user adds to the group, the one picked and the single-station choice where a later swap
        // login (LoginHelper.SwapLogin) reads them: it connects to the current group's picked station alone.
        [Fact]
        public void AStationAddedAndPickedOnTheSwapPageIsTheOneALaterSwapLoginConnectsTo()
        {
            var user = PTradeCore.CoreGlobal.Global.UserConfig;
            var t2 = new T2DataHandler();
            try
            {
                Infrastructure.TradeDataTests.Run(() =>
                {
                    var shipped = SettingService.ReadCurrentSwapGroup();
                    // SaveStations and SaveDefaultStation: a station at a port where nothing listens.
                    var group = new Bribebex.Core.ConfigItem();
                    group.SetAttribute("标签", shipped.GetAttribute("标签"));
                    var mine = new Bribebex.Core.ConfigItem { Key = "Mine", Name = "Mine" };
                    mine.SetAttribute("address", "127.0.0.1");
                    mine.SetAttribute("port", "9");
                    group.Items.Add(mine);
                    user["现货交易分组设置"].Items.Add(group);
                    user.SetItem("Default/SwapStation", "Mine");
                    ConfigHelper.Save("Default", "IsMulSwapStation", false, false);
                    Assert.Equal(2, SettingService.ReadCurrentSwapGroup().Items.Count);
                    return Assert.Throws<T2CommunicationException>(() => LoginHelper.CreateConnect(SettingService.ReadCurrentSwapGroup(), t2, true));
                });
                Assert.Equal("127.0.0.1:9;", t2.Configuration.Servers);
            }
            finally
            {
                user.Modules.RemoveAll(m => m.Key == "现货交易分组设置");
                user["Default"].Items.RemoveAll(i => i.Key == "SwapStation" || i.Key == "IsMulSwapStation");
            }
        }

        // A trade group of several stations (LoginHelper.CreateConnect, as the panel's PingRun calls it): with no
        // multi-station choice saved (Default/IsMulStation, on by default), T2 is given them all and takes the first
        // that answers, here the stand-in behind a station where nothing listens.
        [Fact]
        public void ALoginToAGroupOfSeveralStationsConnectsToTheOneThatAnswers()
        {
            var server = Infrastructure.TradeDataTests.Connect();
            var group = new Bribebex.Core.ConfigItem { Key = "Two" };
            foreach (var port in new[] { "1", server.Port.ToString() })
            {
                var station = new Bribebex.Core.ConfigItem { Key = "Port" + port };
                station.SetAttribute("address", "127.0.0.1");
                station.SetAttribute("port", port);
                group.Items.Add(station);
            }
            var t2 = new T2DataHandler();
            try
            {
                PTradeCore.CoreGlobal.Run(() => LoginHelper.CreateConnect(group, t2, false));
                Assert.True(t2.Connected);
                Assert.Equal(server.Address, t2.ServerAddress);
            }
            finally
            {
                t2.ReleaseT2DataHandler(t2);
            }
        }

        private static SecuUser user;
        private static Reply<LoginResponse> login;

        /// <summary>
        /// The securities user as the login panel logs it in (LoginHelper.SecuLogin, once), on the
        /// shipped trade group and the trade API of the shipped settings; the trade screens then
        /// trade through it.
        /// </summary>
        internal static SecuUser LogIn()
        {
            // Other tests log in users of their own: the logged-in user is this one again.
            if (user != null) return (SecuUser)(PTradeCore.CoreGlobal.Global.SecuUser = user);
            return Infrastructure.TradeDataTests.Run(() =>
            {
                // As at a start, no securities user is logged in yet (other tests leave theirs).
                PTradeCore.CoreGlobal.Global.SecuUser = null;

                login = (Reply<LoginResponse>)Infrastructure.TradeDataTests.Answer(LoginHelper.SecuLogin("10001", "111111", string.Empty));
                Assert.False(login.HasError, login.ErrorInfo);
                return user = (SecuUser)PTradeCore.CoreGlobal.Global.SecuUser;
            });
        }

        private static SecuUser ptradeUser;

        /// <summary>
        /// Runs a login on the given account list emptied first, as at a start; afterwards the
        /// securities user of the other tests and the accounts listed before are as they were, and
        /// none of them is logged out (a login of a listed account replaces it).
        /// </summary>
        internal static T Unlisted<TUser, T>(System.Collections.Generic.ICollection<TUser> users, System.Func<T> login)
        {
            var global = PTradeCore.CoreGlobal.Global;
            var before = global.SecuUser;
            var listed = users.ToList();
            users.Clear();
            try
            {
                return login();
            }
            finally
            {
                global.SecuUser = before;
                users.Clear();
                listed.ForEach(users.Add);
            }
        }

        /// <summary>
        /// The securities user as the login panel logs it in (LoginHelper.SecuLogin, once) with
        /// PTrade turned on in the user settings, as a user turns it on, beside the other tests'
        /// (Unlisted).
        /// </summary>
        internal static SecuUser LogInOnPTrade() =>
            ptradeUser ?? (ptradeUser = LogInWith("System/EnablePTrade", () => PTradeCore.CoreGlobal.Global.UserConfig["System"].Items.RemoveAll(i => i.Key == "EnablePTrade")));

        /// <summary>
        /// The securities user as the login panel logs it in (LoginHelper.SecuLogin) with a user
        /// setting turned on for the login (removed by <paramref name="remove"/>), beside the other
        /// tests' (Unlisted).
        /// </summary>
        internal static SecuUser LogInWith(string setting, System.Action remove) => Infrastructure.TradeDataTests.Run(() => Unlisted(MultiAccountService.Instance.MultiSecuUsers, () =>
        {
            var global = PTradeCore.CoreGlobal.Global;
            global.UserConfig.SetItem(setting, true);
            try
            {
                global.SecuUser = null;
                Infrastructure.TradeDataTests.Ok(LoginHelper.SecuLogin("10001", "111111", string.Empty));
                return (SecuUser)global.SecuUser;
            }
            finally
            {
                remove();
            }
        }));

        private static CreUser ptradeCredit;

        /// <summary>
        /// The credit user as the account panel logs it in beside the PTrade securities user, with
        /// PTrade on (LoginHelper.CreditLogin as a further account, once), beside the other tests'
        /// credit users (Unlisted).
        /// </summary>
        internal static CreUser CreditLogInOnPTrade()
        {
            if (ptradeCredit != null) return ptradeCredit;
            var secu = LogInOnPTrade();
            return Infrastructure.TradeDataTests.Run(() => Unlisted(MultiAccountService.Instance.MultiCreUsers, () =>
            {
                var global = PTradeCore.CoreGlobal.Global;
                global.UserConfig.SetItem("System/EnablePTrade", true);
                try
                {
                    global.SecuUser = secu;
                    var reply = Infrastructure.TradeDataTests.Answer(LoginHelper.CreditLogin("10002", "111111", true));
                    Assert.False(reply.HasError, reply.ErrorInfo);
                    return ptradeCredit = (CreUser)MultiAccountService.GetUser(UserType.Credit, "10002");
                }
                finally
                {
                    global.UserConfig["System"].Items.RemoveAll(i => i.Key == "EnablePTrade");
                }
            }));
        }

        [Fact]
        public void WithPTradeOnTheSecuritiesAndCreditLoginsFillTheUsersThroughPTradeApi()
        {
            var secu = LogInOnPTrade();
            var credit = CreditLogInOnPTrade();

            Assert.IsType<PTradeApi>(secu.Api);
            Assert.Equal(("10001", "1000", '0'), (secu.FundAccount, secu.ClientId, secu.AssetProp));
            Assert.IsType<PTradeApi>(credit.Api);
            Assert.Equal(("10002", "1000", '7'), (credit.FundAccount, credit.ClientId, credit.AssetProp));
        }

        // Before the login, the panel's account check (LoginPanel.CheckTradeAccount) asks the
        // counter for the account's branch on a PTradeApi of its own: none means no such account.
        [Fact]
        public void TheLoginPanelsAccountCheckFindsTheBranchOfAKnownAccountOnly()
        {
            var replies = Infrastructure.TradeDataTests.Run(() => new[] { "10001", "99999" }
                .Select(a => Infrastructure.TradeDataTests.Answer(new PTradeApi().QueryBranchInfo(new QueryBranchInfoRequest { FundAccount = a }))).ToList());

            Assert.All(replies, r => Assert.False(r.HasError, r.ErrorInfo));
            var branch = Assert.Single(replies[0].Result);
            Assert.Equal(("10001", "1", "1000", '0'), (branch.FundAccount, branch.BranchNo, branch.ClientId, branch.AssetProp));
            Assert.Empty(replies[1].Result);
        }

        [Fact]
        public void TheSecuritiesLoginLogsTheCountersAccountInOnTheDefaultTradeApi()
        {
            var secu = LogIn();

            // System/EnablePTrade is off in the shipped settings; past the counter login, the
            // risk settings and the agreements are asked on the same API.
            Assert.IsType<UFTApi>(secu.Api);
            Assert.NotNull(secu.SecuApiService);
            // The account's row of the stand-in's shipped data file.
            Assert.Equal("10001", secu.FundAccount);
            Assert.Equal("1000", secu.ClientId);
            Assert.Equal('0', secu.AssetProp);
            Assert.NotEmpty(login.Response.UserToken);
        }

        // After the login the trade data ask the counter's ETF, risk-prompt and OF code lists
        // (SecuTradeData.InitialQuery4Async), which the ETF order panel and the order panels' risk notices read.
        [Fact]
        public void AfterTheLoginTheTradeDataHoldTheCountersETFsAndRiskPrompts()
        {
            var data = (SecuTradeData)LogIn().TradeData;
            TradeApi.OrderReturnsTests.Until(() => data.TradeDataInitialized, "the trade data were not loaded");

            Assert.Contains("510050", data.ETFFundCodeDictionary.Keys);
            // The data file's one prompt, of risk type 'e'.
            var prompt = Assert.Single(PTradeCore.CoreGlobal.Global.RiskStockNoticeDic.Values);
            Assert.Equal(('e', '1', '1'), (prompt.RiskStockType, prompt.ForceNoticeFlag, prompt.EnableFlag));
            Assert.Contains("退出整理期", prompt.RiskNoticeInfo);
        }
    
        // The client's credit, option and futures accounts of the stand-in's data file, each logged
        // in once beside the securities user as the account panel's logins do.
        private static readonly System.Collections.Generic.Dictionary<string, object> users = new System.Collections.Generic.Dictionary<string, object>();

        private static T LogIn<T>(string fundAccount, System.Func<System.Threading.Tasks.Task<Reply>> login, System.Func<T> user)
        {
            var secu = LogIn();
            if (!users.ContainsKey(fundAccount))
            {
                Infrastructure.TradeDataTests.Run(() =>
                {
                    // The securities user is the main one, beside which the others log in.
                    PTradeCore.CoreGlobal.Global.SecuUser = secu;
                    var reply = Infrastructure.TradeDataTests.Answer(login());
                    Assert.False(reply.HasError, reply.ErrorInfo);
                    return users[fundAccount] = user();
                });
            }
            return (T)users[fundAccount];
        }

        internal static CreUser CreditLogIn() => LogIn("10002", () => LoginHelper.CreditLogin("10002", "111111"), () => (CreUser)PTradeCore.CoreGlobal.Global.CreUser);

        internal static OptionUser OptionLogIn() => LogIn("10003", () => LoginHelper.OptionLogin("10003", "111111"), () => (OptionUser)PTradeCore.CoreGlobal.Global.OptionUser);

        internal static FutuUser FuturesLogIn()
        {
            // The futures login request names the program's version, read from the entry assembly,
            // which the test host lacks: as at a start, one is run first (it does nothing).
            if (System.Reflection.Assembly.GetEntryAssembly() == null)
            {
                var dir = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName())).FullName;
                var program = System.AppDomain.CurrentDomain.DefineDynamicAssembly(new System.Reflection.AssemblyName("Program"), System.Reflection.Emit.AssemblyBuilderAccess.Save, dir);
                var type = program.DefineDynamicModule("Program.exe").DefineType("Program");
                var main = type.DefineMethod("Main", System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.Static, typeof(void), System.Type.EmptyTypes);
                main.GetILGenerator().Emit(System.Reflection.Emit.OpCodes.Ret);
                type.CreateType();
                program.SetEntryPoint(main);
                program.Save("Program.exe");
                System.AppDomain.CurrentDomain.ExecuteAssembly(System.IO.Path.Combine(dir, "Program.exe"));
            }
            return LogIn("10004", () => LoginHelper.FutuLogin("10004", "111111"), () => PTradeCore.CoreGlobal.Global.FutuUser);
        }

        // The account panel's one-key login (051 MultiAccountManageViewModel.LoginAccount, no agreement dialog of the
        // login's own) gets the agreements each account has to sign from its login, and signs them after the
        // agreement dialog's OK as the panel does: the data file's 10006 has one, which its next login no longer lists.
        [Fact]
        public void TheOneKeyLoginListsAnAccountsAgreementUntilItIsSigned()
        {
            var secu = LogIn();
            var (first, again) = Infrastructure.TradeDataTests.Run(() => Unlisted(MultiAccountService.Instance.MultiSecuUsers, () =>
            {
                Reply<LoginResponse> OneKeyLogin()
                {
                    PTradeCore.CoreGlobal.Global.SecuUser = secu;
                    var reply = (Reply<LoginResponse>)Infrastructure.TradeDataTests.Answer(LoginHelper.SecuLogin("10006", "111111", string.Empty, secu.SysnodeId, true, false));
                    Assert.False(reply.HasError, reply.ErrorInfo);
                    return reply;
                }
                var agreements = OneKeyLogin().Response.AgreementInfos;
                Infrastructure.TradeDataTests.Ok(secu.Api.SignAgreementInfo(new AgreementInfoSignRequest(MultiAccountService.GetUser(UserType.Secu, "10006"))
                {
                    TerminalVersion = AppEnvironment.AppVersion, AgreementInfos = agreements
                }));
                return (agreements, OneKeyLogin().Response.AgreementInfos);
            }));

            var agreement = Assert.Single(first);
            Assert.Equal(("1001", "港股通投资者协议", 1), (agreement.FileNum, agreement.FileName, agreement.FileVersion));
            Assert.Empty(again);
        }

        [Fact]
        public void TheCreditOptionAndFuturesLoginsLogTheClientsOtherAccountsIn()
        {
            Assert.Equal(('7', "1000"), (CreditLogIn().AssetProp, CreditLogIn().ClientId));
            Assert.Equal("10003", OptionLogIn().FundAccount);
            Assert.Equal("10004", FuturesLogIn().FundAccount);
        }
    }
}
