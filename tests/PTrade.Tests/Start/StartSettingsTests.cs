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
        private static readonly Lazy<Global> Loaded = new Lazy<Global>(() =>
        {
            var global = new Global();
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? global : throw new InvalidOperationException(service.Name);
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            global.Load();
            return global;
        });

        [Fact]
        public void TheShippedSettingsNameTheLoginView()
        {
            Assert.Same(Loaded.Value, IoC.Get<IGlobal>());
            Assert.Equal("LoginViewModel", SettingService.Read<string>("Boot"));
        }

        [Fact]
        public void EveryMenuItemOpensItsPlugInByContractName()
        {
            var items = Loaded.Value.MenuConfig["BASE"].Items.Select(i => new { MenuId = i.Key, Contract = i.GetAttribute("Class") }).ToList();
            Assert.NotEmpty(items);
            Assert.All(items, i => Assert.False(string.IsNullOrEmpty(i.Contract), i.MenuId));
            Assert.Equal(items.Count, items.Select(i => i.MenuId).Distinct().Count());
            Assert.Contains(items, i => i.MenuId == "FutuEntrustViewModel" && i.Contract == "FutuEntrustViewModel");
        }
    }
}
