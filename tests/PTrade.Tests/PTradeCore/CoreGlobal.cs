using System;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace PTrade.Tests.PTradeCore
{
    // The core's helpers take the Global that IoC hands out once and keep it, so these tests share
    // one: loaded from the settings shipped beside the program, as at start, then filled as the
    // program's system and user settings would be.
    internal static class CoreGlobal
    {
        public static readonly Global Global = Make();

        private static Global Make()
        {
            var global = new Global();
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? global : before(service, key);
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                global.Load();
            }
            finally
            {
                IoC.GetInstance = before;
            }
            var trade = global.SystemConfig["ShortcutsSetting"]["TradeShortcuts"];
            trade.Items.Add(Item("Buy", "F1"));
            trade.Items.Add(Item("Sell", "F2"));
            var user = global.UserConfig["ShortcutsSetting"];
            user["TradeShortcuts"].Items.Add(Item("Sell", "F1"));
            var stock = user["StockCodeShortcuts"];
            stock.Items.Add(Item("1", "Ctrl+1"));
            stock.Items[0].SetAttribute("code", "600000");
            stock.Items[0].SetAttribute("market", "SH");
            stock.Items[0].SetAttribute("amount", "lots");
            stock.Items.Add(Item("2", "Ctrl+2"));
            stock.Items[1].SetAttribute("code", "000001");
            // As the bootstrapper's container: the work that logged-in users run in the background
            // (their queries, timers and counter answers) finds the settings outside any test's own.
            var events = new EventAggregator();
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? global : service == typeof(IEventAggregator) ? events : before(service, key);
            return global;
        }

        private static ConfigItem Item(string key, string value) => new ConfigItem { Key = key, Value = value };

        public static T Run<T>(Func<T> job)
        {
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? Global : before(service, key);
            try
            {
                return job();
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }
    }
}
