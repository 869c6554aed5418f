using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.StrategyMonitor
{
    /// <summary>
    /// The HK order types of the monitor dialog, read from the settings where 074's HK order panel
    /// reads them: item "1" is the one order type a buy offers, item "2" the other one a sell adds.
    /// </summary>
    internal static class TradeDomain
    {
        internal static class EntrustProp
        {
            internal static string 限价盘
            {
                get { return HKEntrustProp("1"); }
            }

            internal static string 竞价盘
            {
                get { return HKEntrustProp("2"); }
            }

            private static string HKEntrustProp(string key)
            {
                return ((Global)IoC.Get<IGlobal>()).SystemConfig["hkEntrustProp"][key].Value;
            }
        }
    }

    /// <summary>
    /// The name of the order-split settings page's entry in the settings menu, which the add-monitor dialog
    /// selects as it opens the settings window (the member's own name: no shipped menu entry has it).
    /// </summary>
    internal static class TradeConstants
    {
        internal const string EntrustSplitSettingView = "EntrustSplitSettingView";
    }
}
