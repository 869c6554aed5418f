using System;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Xunit;

namespace PTrade.Tests.Start
{
    // At start the Bootstrapper loads the global settings shipped beside the program: the system
    // settings name the login view, and the menu configuration lists the shell's menu items.
    public class StartSettingsTests
    {
        private static readonly Lazy<Global> Loaded = new Lazy<Global>(() => PTradeCore.CoreGlobal.Global);

        [Fact]
        public void TheShippedSettingsNameTheLoginView()
        {
            Assert.Equal("LoginViewModel", PTradeCore.CoreGlobal.Run(() => SettingService.Read<string>("Boot")));
            // A logged-in user pages its trade queries by this size; at zero a paged query never ends.
            Assert.True(PTradeCore.CoreGlobal.Run(() => SettingService.Read<int>("QueryRequestNum")) > 0);
        }

        [Fact]
        public void EveryMenuItemOpensItsPageOrPlugIn()
        {
            // The shell makes each main menu's page from its assembly and class.
            var pages = Loaded.Value.MenuConfig["BASE"].Items;
            Assert.NotEmpty(pages);
            Assert.All(pages, i => Assert.StartsWith(i.GetAttribute("Dll") + ".", i.GetAttribute("Class")));
            Assert.Contains(pages, i => i.GetAttribute("Class") == "Bribebex.PTrade.Menu.Instrument.Views.InstrumentView");

            // The instrument menu opens each tool by the contract that its plug-in exports.
            var contracts = Loaded.Value.MenuConfig["instrument"].Items.Select(i => i.GetAttribute("contract")).ToList();
            Assert.All(contracts, c => Assert.False(string.IsNullOrEmpty(c)));
            Assert.Equal(contracts.Count, contracts.Distinct().Count());
            Assert.Contains("AlgoBarViewModel", contracts);

            // The settings window opens its first menu's pages, each by the type its plug-in exports.
            var settings = Loaded.Value.MenuConfig[Constant.MENU_SYSTEM_SETTING].Items[0].Items;
            Assert.Contains(settings, i => i.GetAttribute("type") == "StockTradeSettingViewModel");
        }
    }
}
