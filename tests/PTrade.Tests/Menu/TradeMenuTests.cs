using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Menu.Trade.ViewModels;
using Bribebex.WPF.Core;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.Menu
{
    // The trade menu page (014 TradeView, BASE MENU_TRADE) asks the container for its market and
    // trade panels; a panel that no part exports is logged and the page still opens, empty.
    public class TradeMenuTests
    {
        [Fact]
        public void APanelThatNoPartExportsLeavesThePageOpenAndEmpty()
        {
            var before = IoC.GetInstance;
            // As the bootstrapper's fallback: an unexported contract is created from its type.
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? CoreGlobal.Global : Activator.CreateInstance(service);
            try
            {
                var page = new TradeViewModel();
                Assert.Null(page.MarketPlugin);
                Assert.Null(page.TradePlugin);
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }

        // The page's trade plug-in (TradePluginV2) is the trade tree, which builds its groups and
        // screens from the shipped menu.registry (menu_broad) behind the user's menu rights, each
        // screen under the contract that its item's plug-in attribute names.
        [Fact]
        public void EveryScreenOfTheShippedTradeTreeIsExported()
        {
            Assert.Equal(new[] { "Bribebex.PTrade.Menu.Trade.ViewModels.ScenarizedTradeViewModel" }, Exports.ByContract["TradePluginV2"]);
            var items = CoreGlobal.Global.MenuConfig["menu_broad"].Items;

            // Without the trade menu's rights the groups stand empty.
            var tree = Run(() => Fill(items, Constant.MENU_TRADE));
            Assert.NotEmpty(tree);
            Assert.All(tree, g => Assert.Empty((List<object>)g));

            // The user's menu rights, as the counter's menu query gives them: every item of each group.
            foreach (var group in items)
            {
                var menu = new UserMenu { MenuId = group.Key };
                group.Items.ForEach(i => menu.SubMenus.Add(i.Key, new UserMenu { MenuId = i.Key }));
                CoreGlobal.Global.UserMenus.Add(group.Key, menu);
            }
            tree = Run(() => Fill(items, Constant.MENU_TRADE));
            Assert.All(tree, g => Assert.NotEmpty((List<object>)g));
            var screens = tree.SelectMany(g => (List<object>)g).Cast<string>().ToList();
            Assert.True(screens.Count > 100);
            Assert.All(screens, c => Assert.True(Exports.Has(c), c + " is exported by no part"));
        }

        // The instrument menu's add-tools dialog (043 PluginConfigViewModel.LoadItems) lists the
        // tools of its token module under its token contract attribute: the instrument menu's
        // tools, each an exported plug-in.
        [Fact]
        public void TheAddToolsDialogListsTheInstrumentToolsAndEachIsExported()
        {
            var global = CoreGlobal.Global;
            var listed = Run(() => global.MenuConfig[Hidden("Instrument", "ResourcePaths", "Fl7Ceq4iy", 370)].Items
                .Where(i => RightHelper.HasRight(i, Constant.MENU_INSTRUMENT))
                .Select(i => i.GetAttribute(Hidden("Instrument", "ResourcePaths", "Fl7Ceq4iy", 394))).ToList());
            var tools = global.MenuConfig["instrument"].Items.Select(i => i.GetAttribute("contract")).ToList();
            Assert.NotEmpty(tools);
            Assert.Equal(tools, listed);
            Assert.All(tools, c => Assert.True(Exports.Has(c), c + " is exported by no part"));
        }

        // As ScenarizedTradeViewModel.FillPlugin: an item the user has no right to is left out; one
        // that names a plug-in is a screen (its contract); one that names none is a group of the
        // items below it, checked against the group's key.
        private static List<object> Fill(IEnumerable<ConfigItem> items, string rightKey)
        {
            var plugin = Hidden("Trade", "StringResources", "EWbtoyXoO", 1412);
            var plugins = new List<object>();
            foreach (var item in items.Where(i => RightHelper.HasRight(i, rightKey)))
            {
                var contract = item.GetAttribute(plugin);
                plugins.Add(string.IsNullOrEmpty(contract) ? Fill(item.Items, item.Key) : (object)contract);
            }
            return plugins;
        }

        // A menu part's hidden-string token (the stand-in's), under which the part reads menu.registry.
        private static string Hidden(string part, string table, string method, int index)
        {
            var type = System.Reflection.Assembly.Load("Bribebex.PTrade.Menu." + part).GetType("Bribebex.PTrade.Menu." + part + "." + table);
            return (string)type.GetMethod(method, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, new object[] { index });
        }

        // The shared settings and a logged-in stock user; the user's menu rights are dropped after.
        private static T Run<T>(Func<T> job)
        {
            var global = CoreGlobal.Global;
            var before = IoC.GetInstance;
            var user = global.SecuUser;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? global : null;
            try
            {
                global.SecuUser = new SecuUser();
                return job();
            }
            finally
            {
                IoC.GetInstance = before;
                global.UserMenus.Clear();
                global.SecuUser = user;
            }
        }
    }
}
