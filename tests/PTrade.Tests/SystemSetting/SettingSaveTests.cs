using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Xunit;

namespace PTrade.Tests.SystemSetting
{
    // The settings pages save through SettingService: a changed value goes to the user settings
    // over the server's default and is announced, so the services that read it reload; saving the
    // same value again announces nothing.
    public class SettingSaveTests
    {
        [Fact]
        public void TheDayTradeDefaultAmountIsSavedReadBackAndAnnouncedOnlyWhenChanged()
        {
            var global = PTradeCore.CoreGlobal.Global;
            global.SystemConfig.SetItem(Constant.DAYTRADE_DEFAULT_AMOUNT, 100);
            var announced = Announced(() =>
            {
                SettingService.Save(Constant.DAYTRADE_DEFAULT_AMOUNT, 300);
                SettingService.Save(Constant.DAYTRADE_DEFAULT_AMOUNT, 300);
                Assert.Equal(300, SettingService.Read<int>(Constant.DAYTRADE_DEFAULT_AMOUNT));
            });
            Assert.Equal("100", global.SystemConfig.GetItem(Constant.DAYTRADE_DEFAULT_AMOUNT).Value);
            Assert.Equal(new[] { Constant.DAYTRADE_DEFAULT_AMOUNT }, announced);
        }

        // The parameter page (017 ParameterSettingViewModel.SaveConfig) saves the quote-late monitor's switch and
        // limit and the query screens' re-query seconds where 028's QuoteMonitorService (StartMonitor, and again on
        // the name announced) and QueryPlugin.StartReQueryTimer read them, off until saved.
        [Fact]
        public void TheParameterPagesQuoteMonitorAndReQuerySettingsReachTheirReaders()
        {
            var announced = Announced(() =>
            {
                Assert.False(SettingService.Read<bool>("SystemSetting/IsMonitorQuote"));
                Assert.Equal(0, SettingService.Read<int>(Constant.REQUERY_TIME));
                SettingService.Save(Constant.IS_MONITOR_QUOTE, true);
                SettingService.Save(Constant.MAX_QUOTE_LATER_TIME, 3000);
                SettingService.Save(Constant.REQUERY_TIME, 10);
                Assert.True(SettingService.Read<bool>("SystemSetting/IsMonitorQuote"));
                Assert.Equal(3000, SettingService.Read<int>("SystemSetting/MaxQuoteLaterTime"));
                Assert.Equal(10, SettingService.Read<int>(Constant.REQUERY_TIME));
            }, Constant.IS_MONITOR_QUOTE, Constant.MAX_QUOTE_LATER_TIME, Constant.REQUERY_TIME);
            Assert.Equal(new[] { "SystemSetting/IsMonitorQuote", "SystemSetting/MaxQuoteLaterTime", Constant.REQUERY_TIME }, announced);
        }

        // The switches that screens save as they change: 019's auto-import basket's auto-run, 018's ETF trend
        // dialog's withdraw time, the login panel's auto-login box; and the day-trade screen's credit switch (059
        // DayTradeViewModel), which the day-trade order panels follow (028 ConfigBindableData).
        [Fact]
        public void TheSwitchesThatScreensSaveAsTheyChangeAreKeptAndTheDayTradeCreditSwitchReachesItsPanels()
        {
            var announced = Announced(() =>
            {
                var panels = new ConfigBindableData();
                // The panels take the change on a background thread: it is awaited by its notice, not by reading the
                // value while that thread writes it (BindableBase keeps its values in a plain dictionary).
                var changed = new System.Threading.ManualResetEventSlim();
                panels.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(panels.DayTradeEnbaleCredit)) changed.Set(); };
                SettingService.Save("Constant_SaveIsAutoRun", true);
                SettingService.Save("AutoWithdrawTime", 30);
                SettingService.Save(Constant.SYSTEM_LOGINSETTING_IS_AUTO_LOGIN, true);
                SettingService.Save(Constant.DAYTRADE_ENABLE_CREDIT, true);
                Assert.Equal(new[] { "True", "30", "True" }, new[] { "Constant_SaveIsAutoRun", "AutoWithdrawTime", Constant.SYSTEM_LOGINSETTING_IS_AUTO_LOGIN }.Select(SettingService.Read<string>));
                Assert.True(changed.Wait(5000) && panels.DayTradeEnbaleCredit);
                // As the panels set it at each start.
                SettingService.Save(Constant.DAYTRADE_ENABLE_CREDIT, false);
            }, "Constant_SaveIsAutoRun", "AutoWithdrawTime", Constant.SYSTEM_LOGINSETTING_IS_AUTO_LOGIN);
            Assert.Contains(Constant.DAYTRADE_ENABLE_CREDIT, announced);
        }

        // The settings pages (WPF plug-ins, which Mono cannot make: their saves are followed here) save each choice
        // under the key that the program reads it by, and the save announces that key: 017's stock limit page the
        // order panels' linked default price and price step (028 EntrustPanel.SetDefaultEntrustPrice,
        // ConfigBindableData), its stock trade page the order confirm (EntrustPanel.NeedConfirmEntrust), the
        // new-share popup (074 NewSharePopupViewModel) and the fund refresh after fills (001 TradeData), its sound page
        // the fill-push sound (TradeData), its parameter page the shell's daily restart (051 ShellViewModel) and lock
        // hotkey, its AI tool page the notice's days (051 AIToolNoticeViewModel.IsAITrial), and 072's account page the
        // linked futures account that the auto-login uses (028 LoginHelper.HandleAutoLogin).
        [Fact]
        public void EachPagesChoiceIsSavedWhereTheProgramReadsIt()
        {
            var global = PTradeCore.CoreGlobal.Global;
            ConfigBindableData panels = null;
            var announced = Announced(() =>
            {
                // StockLimitSettingViewModel.SaveBaseConfig and SavePriceConfig; StockTradeSettingViewModel.SaveConfigValue;
                // StockSoundSettingViewModel.SaveConfig; ParameterSettingViewModel.SaveConfig.
                SettingService.Save(Constant.IS_TRADE_RELATION, true.ToString());
                SettingService.Save(Constant.DEFAULT_PRICE, Handicap.BidPrice1.ToString());
                SettingService.Save(Constant.PRICE_STEP_LENGTH, 2.0.ToString());
                SettingService.Save(Constant.IS_ENTRUST_CONFIRM, true.ToString());
                SettingService.Save("PopupWindow", true.ToString());
                SettingService.Save("DefaultConfig/HoldFundCalculateEnabled", false.ToString());
                SettingService.Save(Constant.DEAL_PUSH_SOUND, "deal.wav");
                SettingService.Save("DailyRestart", true);
                SettingService.Save("DailyRestartTime", System.DateTime.Today.AddHours(8.5).ToString("HH:mm:ss"));
                var lockTrade = ShortcutService.ShortcutRead("Lock");
                lockTrade.Value = "Ctrl+Shift+L";
                Assert.False(ShortcutService.ShortcutCheck(lockTrade));
                ShortcutService.ShortcutsSave("LockTradeShortcuts", null);
                // AIToolSettingViewModel.SaveConfig; AccountSettingViewModel.SaveConfig.
                ConfigHelper.Save("CloseAIToolNoticeWindow", "OffLine", 3, true);
                var accountKey = string.Format(Constant.USERTYPE_ACCOUNT, Constant.LOCAL, "10001");
                global.UserConfig.SetItem(accountKey, "10001");
                global.UserConfig.GetItem(accountKey).SetAttribute(Constant.FUTU_FUND_ACCOUNT_KEY, "20001");
                panels = new ConfigBindableData();

                Assert.True(SettingService.Read<bool>("SystemSetting/IsTradeRelation"));
                Assert.Equal(Handicap.BidPrice1, SettingService.Read<Handicap>("SystemSetting/DefaultPrice"));
                Assert.True(SettingService.Read<bool>("SystemSetting/IsEntrustConfirm") && SettingService.Read<bool>("PopupWindow"));
                Assert.False(SettingService.Read<bool>("DefaultConfig/HoldFundCalculateEnabled"));
                Assert.Equal("deal.wav", SettingService.Read<string>("SystemSetting/DealPushSound"));
                Assert.True(SettingService.Read<bool>("DailyRestart"));
                Assert.Equal(System.DateTime.Today.AddHours(8.5), System.Convert.ToDateTime(SettingService.Read<string>("DailyRestartTime")));
                Assert.Equal("Ctrl+Shift+L", ShortcutService.ShortcutRead("Lock").Value);
                Assert.Equal(3, ConfigHelper.Read<int>("CloseAIToolNoticeWindow", "OffLine", 7, true));
                Assert.Equal("20001", global.UserConfig.GetItem("Default/AccountGroup/10001").GetAttribute("futu_fund_account"));

                lockTrade.Value = "";
                ShortcutService.ShortcutCheck(lockTrade);
                ShortcutService.ShortcutsSave("LockTradeShortcuts", null);
                global.UserConfig.GetItem(accountKey).SetAttribute(Constant.FUTU_FUND_ACCOUNT_KEY, null);
            });
            global.UserConfig.GetItem("ShortcutsSetting")?.Items.RemoveAll(i => i.Key == "LockTradeShortcuts");
            global.AccountConfig.GetItem("CloseAIToolNoticeWindow")?.Items.RemoveAll(i => i.Key == "OffLine");
            Assert.Equal(2d, panels.PriceIntervalMultiple);
            Assert.Contains(Constant.PRICE_STEP_LENGTH, announced);
            Assert.Contains("DefaultConfig/HoldFundCalculateEnabled", announced);
            Assert.Contains("DailyRestart", announced);
        }

        // Readers that read under a hidden lookup, and the pages that save for them under the same lookup: the lock
        // service (001 LockService, restarted at each unlock) takes its minutes from the shipped settings and again as
        // the parameter page saves them (ParameterSettingViewModel); the option order panel's split limit
        // (OptionEntrustPanelViewModel.Entrust) ships as the split page's (which saves both); the login panel keeps its
        // auto-login box (LoginPanel.AutoLogin) where it reads it back as it opens; the quick order parses the price
        // mode that its settings dialog saves (QuickEntrustSettingViewModel; QuickEntrustViewModel.GetSelectMode, a
        // plug-in Mono cannot load).
        [Fact]
        public void TheSettingsSavedUnderTheirReadersLookupsReachTheirReaders()
        {
            string Lookup(string assembly, string type, string method, int key) =>
                (string)Assembly.Load(assembly).GetType(type).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { key });
            object Call(object on, string method, params object[] args) =>
                on.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(on, args);
            var lockMinutes = Lookup("Bribebex.PBOXFAST.Infrastructure", "Bribebex.PBOXFAST.Infrastructure.lqLGtbWMX1pQtnETtF+nyfZndRw0De21B2hDP", "QBiW2L5BQx", 8716);
            var splitLimit = Lookup("Bribebex.PTrade.Option", "EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9", "aX7VyJWgQi", 6454);
            var autoLogin = Lookup("Bribebex.PBOXFAST.Login", "EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn", "hhgT7hyC1k", 7446);
            var priceMode = Lookup("Bribebex.PTrade.Stock.Advance", "Bribebex.PTrade.Stock.Advance.ViewModels.QuickEntrustViewModel+StringTable", "Get", 93930);
            var service = (LockService)FormatterServices.GetUninitializedObject(typeof(LockService));
            var timeout = typeof(LockService).GetField("timeout", BindingFlags.Instance | BindingFlags.NonPublic);
            Announced(() =>
            {
                Call(service, "LoadConfig");
                Assert.Equal(30, timeout.GetValue(service));
                SettingService.Save(lockMinutes, 5U);
                Call(service, "OnConfigChanged", new ConfigChangedMessage { ConfigName = lockMinutes });
                Assert.Equal(5, timeout.GetValue(service));

                Assert.Equal(SettingService.Read<int>(Constant.SPLIT_TOP_LIMIT), SettingService.Read<int>(splitLimit));

                SettingService.Save(Constant.SYSTEM_LOGINSETTING_IS_AUTO_LOGIN, true);
                SettingService.Save(autoLogin, true);
                Assert.True(SettingService.Read<bool>(autoLogin));

                Assert.Equal(0, int.Parse(SettingService.Read<string>(priceMode)));
                SettingService.Save(priceMode, "2");
                Assert.Equal(2, int.Parse(SettingService.Read<string>(priceMode)));
            }, lockMinutes, Constant.SYSTEM_LOGINSETTING_IS_AUTO_LOGIN, autoLogin, priceMode);
        }

        /// <summary>Runs saves under the program's settings and its events and gives the names they announced; the
        /// user settings written at the given paths and at those announced are removed after.</summary>
        private static List<string> Announced(System.Action saves, params string[] written)
        {
            var global = PTradeCore.CoreGlobal.Global;
            var events = new EventAggregator();
            var announced = new List<string>();
            events.GetEvent<PubSubEvent<ConfigChangedMessage>>().Subscribe(m => announced.Add(m.ConfigName));
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IEventAggregator) ? events : before(service, key);
            try
            {
                PTradeCore.CoreGlobal.Run(() => { saves(); return 0; });
            }
            finally
            {
                IoC.GetInstance = before;
                foreach (var path in written.Concat(announced))
                {
                    var sep = path.LastIndexOf('/');
                    if (sep < 0) global.UserConfig.Modules.RemoveAll(m => m.Key == path);
                    else global.UserConfig.GetItem(path.Substring(0, sep))?.Items.RemoveAll(i => i.Key == path.Substring(sep + 1));
                }
            }
            return announced;
        }
    }
}
