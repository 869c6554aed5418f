using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Menu.Trade.ViewModels;
using Bribebex.WPF.Core;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.Menu
{
    // The trade menu page (014 TradeView, BASE MENU_TRADE) and its trade tree.
    public class TradeMenuTests
    {
        private const string Market = "Bribebex.PTrade.Menu.Trade.Plugins.RationalMarket.TianJiDaTongPlugin";

        // The page's view model asks the container for its market plug-in and then for its trade
        // plug-in, the trade tree, each in its own try. As the bootstrapper resolves a name: an exported
        // contract gives its export (both are WPF plug-ins, which Mono cannot make), another falls back
        // to creating the asked type, which for an interface throws.
        [Fact]
        public void ThePageAsksForItsMarketAndThenItsTradeTreeAndBothAreExported()
        {
            var asked = new List<string>();
            var before = IoC.GetInstance;
            var page = System.Threading.Thread.CurrentThread;
            IoC.GetInstance = (service, key) =>
            {
                if (service == typeof(IGlobal)) return CoreGlobal.Global;
                // Only the page's own lookups: other tests' background work asks the container too.
                if (System.Threading.Thread.CurrentThread == page) asked.Add(key);
                return Exports.Has(key) ? null : Activator.CreateInstance(service);
            };
            try
            {
                new TradeViewModel();
            }
            finally
            {
                IoC.GetInstance = before;
            }
            Assert.Equal(new[] { Market, "TradePluginV2" }, asked);
            Assert.Equal(new[] { Market }, Exports.ByContract[Market]);
            Assert.Equal(new[] { "Bribebex.PTrade.Menu.Trade.ViewModels.ScenarizedTradeViewModel" }, Exports.ByContract["TradePluginV2"]);
        }

        // After the login (LoginHelper.SecuLogin) the trade tree (ScenarizedTradeViewModel.FillPlugin,
        // which Mono cannot load) shows each group of menu_broad, and in it each screen that
        // RightHelper grants under the group's key from the menu rights the counter answers
        // SecuUser.LoadUserMenu; the container makes a shown screen from the contract its item names.
        [Fact]
        public void AfterTheLoginTheTreeShowsTheScreensThatTheCountersMenuRightsGrant()
        {
            var global = CoreGlobal.Global;
            var plugin = Hidden("Trade", "StringResources", "EWbtoyXoO", 1412);
            var shown = TradeDataTests.Run(() => Login.LoginTests.Unlisted(MultiAccountService.Instance.MultiSecuUsers, () =>
            {
                global.SecuUser = null;
                var login = TradeDataTests.Answer(LoginHelper.SecuLogin("10001", "111111", string.Empty));
                Assert.False(login.HasError, login.ErrorInfo);
                var secu = (SecuUser)global.SecuUser;
                // The login loads the rights in the background too: wait for its answer, so that it
                // does not replace this test's own between the reads below.
                Assert.True(SpinWait.SpinUntil(() => secu.UserMenus.Count > 0, 20000), "no menu rights from the login");
                var before = secu.UserMenus;
                secu.LoadUserMenu();
                Assert.True(SpinWait.SpinUntil(() => secu.UserMenus != before, 20000), "no menu rights");
                // The checks read the rights that the counter answered.
                Assert.Same(secu.UserMenus, global.UserMenus);

                var groups = global.MenuConfig["menu_broad"].Items;
                Assert.All(groups, g => Assert.True(RightHelper.HasRight(g, Constant.MENU_TRADE)));
                // The shell's main menus (ShellViewModel, on PTradeApi) are granted under Shell.
                Assert.All(global.MenuConfig["BASE"].Items, i => Assert.True(RightHelper.HasRight(i, "Shell"), i.Key));
                Assert.All(groups.SelectMany(g => g.Items.Select(i => (g, i))), p => Assert.True(RightHelper.HasRight(p.i, p.g.Key), p.i.Key));
                return groups.SelectMany(g => g.Items.Where(i => RightHelper.HasRight(i, g.Key))).Select(i => i.GetAttribute(plugin)).ToList();
            }));
            Assert.NotEmpty(shown);
            Assert.All(shown, c => Assert.True(Exports.Has(c), c + " is exported by no part"));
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

        // A menu part's hidden-string token (the stand-in's), under which the part reads menu.registry.
        private static string Hidden(string part, string table, string method, int index)
        {
            var type = System.Reflection.Assembly.Load("Bribebex.PTrade.Menu." + part).GetType("Bribebex.PTrade.Menu." + part + "." + table);
            return (string)type.GetMethod(method, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, new object[] { index });
        }

        // The shared settings and a logged-in stock user.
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
                global.SecuUser = user;
            }
        }
    }
}
