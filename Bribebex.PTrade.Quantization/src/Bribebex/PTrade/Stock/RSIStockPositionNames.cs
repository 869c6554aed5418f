using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock
{
    /// <summary>Names the RSI position screen compares or opens: its refresh shortcut (compared with the shortcut
    /// names the shell sends; its own name) and the settings window that shows the clear-position page.</summary>
    internal static class Constants
    {
        public const string RefreshPositionShortcutKey = "RefreshPositionShortcutKey";
        public const string ClearPositionSettingName = Constant.PLUGIN_SYSTEM_SETTING;
    }

    /// <summary>Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it.</summary>
    internal static class SettingConstants
    {
        public const string HandicapYourPrice = "SettingConstants/HandicapYourPrice";
        public const string HandicapPercentage = "SettingConstants/HandicapPercentage";
        public const string HandicapBuyPrice = "SettingConstants/HandicapBuyPrice";
        public const string RSIStockBuyWay = "SettingConstants/RSIStockBuyWay";
        public const string CounterUserName = "SettingConstants/CounterUserName";
    }

    /// <summary>Order kinds of the RSI position screen's sells; each is sent by its name (ToString).</summary>
    internal enum HKLimitsEntrustMode
    {
        Normal,
        FiveFastConvert,
        ChaseSell
    }
}
