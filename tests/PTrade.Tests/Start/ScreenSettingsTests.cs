using System;
using System.Reflection;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.Start
{
    // The settings that screens read as they open, from the shipped server.registry (their view models
    // are WPF plug-ins: what they read and run without WPF).
    public class ScreenSettingsTests
    {
        private static Global Global => PTradeCore.CoreGlobal.Global;

        [Fact]
        public void TheHistoryQueriesOpenOnTodaysDates()
        {
            // The algo T+0 and programmatic T+0 statistics and the margin cash flow set their dates so.
            Assert.Equal(DateTime.Today, PTradeCore.CoreGlobal.Run(() => SettingService.GetEndDate()).Date);
            Assert.Equal(DateTime.Today, PTradeCore.CoreGlobal.Run(() => SettingService.GetStartDate()).Date);
        }

        [Fact]
        public void TheAlgoSchemeDetailShowsItsColumnsAndTheSwapScreensTakeTheirPlainForms()
        {
            // AlgoQuerySchemeDetailViewModel's constructor, ReturnSwapViewModel.InitialPanels and the swap login;
            // the five algo tools' scheme query (AlgoQuerySchemeViewModel's constructor) hides its T+0 profit column.
            Assert.False(ObjectHelper.CastTo<bool>(Global.SystemConfig.GetItem("T0PROFIT").Value));
            Assert.False(ObjectHelper.CastTo<bool>(Global.SystemConfig.GetItem("HideAlgoSchemeProfitColumn").Value));
            Assert.False(ObjectHelper.CastTo<bool>(Global.SystemConfig.GetItem("HideAlgoDetailDealBalance").Value));
            Assert.NotEqual("1", Global.SystemConfig.GetItem("Swap").GetAttribute("IsSwap"));
            Assert.Null(Global.SystemConfig.GetItem("DefaultConfig/IsSwapMode").GetAttribute("swap_node_type"));
        }

        [Fact]
        public void TheShellsStatusBarFindsTheStationThatTheLoginConnected()
        {
            // The login connects T2 to the group's stations by address and port; the shell's status bar
            // (BottomViewModel.InitTradeAddress, a WPF plug-in) finds the connected one by ip and port.
            LoginTests.LogIn();
            var station = TradeDataTests.Run(() => SettingService.ReadCurrentTradeStation(TORREBEX.WPF.Core.UcfContext.T2.ServerAddress));
            Assert.Equal(("LocalT2", "127.0.0.1", "9002"), (station.Name, station.GetAttribute("ip"), station.GetAttribute("port")));
        }

        [Fact]
        public void TheFuturesLoginConnectsToTheShippedStationOnThisMachine()
        {
            LoginTests.LogIn();
            var reply = TradeDataTests.Run(() =>
            {
                var station = SettingService.ReadCurrentFutureStation();
                Assert.Equal("127.0.0.1", station.GetAttribute("address"));
                // The login's futures station page (FutureStationConfigViewModel) lists it.
                Assert.Equal(station.Name, Global.SystemConfig.GetItem(Constant.MODULE_FUTURE_STATION).Items[0].Name);
                Assert.Equal(SettingService.ReadCurrentTradeGroup().Items[0].GetAttribute("port"), station.GetAttribute("port"));
                return TradeDataTests.Answer(LoginHelper.FutuLogin("30001", "111111"));
            });

            // Past the station (absent, the login threw), the T2 connection and the op-station format,
            // the test host, which has no entry assembly, stops at the login request.
            Assert.NotEqual("请先配置期货交易站点。", reply.ErrorInfo);
        }

        // The shell (051 ShellView) opens maximized until its close saves its state and bounds
        // (028 WindowPositionHelper, which needs a WPF window); the login sets the shown shell to the saved state.
        [Fact]
        public void TheShellsSavedWindowStateIsTheOneTheLoginSetsAtTheNextStart()
        {
            var user = PTradeCore.CoreGlobal.Global.UserConfig;
            try
            {
                PTradeCore.CoreGlobal.Run(() =>
                {
                    Assert.Equal("Maximized", SettingService.Read<string>(Constant.SYSTEM_SHELL_WINDOW_STATE));
                    SettingService.Save("System/ShellWindowSetting/WindowState", "Normal");
                    SettingService.Save("System/ShellWindowSetting/WindowBounds", "100,50,1280,720");
                    Assert.Equal("Normal", SettingService.Read<string>(Constant.SYSTEM_SHELL_WINDOW_STATE));
                    return 0;
                });
            }
            finally
            {
                user["System"].Items.RemoveAll(i => i.Key == "ShellWindowSetting");
            }
        }

        [Fact]
        public void TheETFAutoArbitrageAndItsSettingsWindowReadTheirShippedMonitorWindow()
        {
            // As they open (WPF plug-ins): ETFAutoArbitrageViewModel.LoadSettting and its settings window,
            // under the tokens the screen's hidden lookup gives; an empty time threw there.
            var lookup = typeof(AlgoBarService).Assembly.GetType("Bribebex.PTrade.Stock.Advance.RDIS").GetMethod("qrkIsRDIS", BindingFlags.NonPublic | BindingFlags.Static);
            string Token(string argument) => (string)lookup.Invoke(null, new object[] { argument });
            TimeSpan Time(string key) => Convert.ToDateTime(PTradeCore.CoreGlobal.Run(() => SettingService.Read<string>(key))).TimeOfDay;

            Assert.Equal(new TimeSpan(9, 30, 0), Time(Token("Ta02OHTxQrFB8s8Vh85qWHpuoQy2sOe)rAqj5")));
            Assert.Equal(new TimeSpan(15, 0, 0), Time(Token("sGgPQErxC3hwtRosDQPBnZOWF%iQLKHpiTDNK")));
        }
    }
}
