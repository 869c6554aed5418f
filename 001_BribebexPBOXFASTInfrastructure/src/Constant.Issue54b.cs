namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Settings keys that 018's grab-trade screen reads and no file gives (named in the README).
    /// </summary>
    public static partial class Constant
    {
        /// <summary>The grab-trade screen's parameter section (an own name: the screen's).</summary>
        public const string CONFIG_TOOL_GRABTRADE = "GrabTradeViewModel";

        /// <summary>The grab-trade screen's big-font switch (an own-name key: off).</summary>
        public const string MODULECONFIG_ISENABLEBIGFONTSIZE = "MODULECONFIG_ISENABLEBIGFONTSIZE";

        /// <summary>The position double-click sends the code to the sell panel: the switch 028's order panels read for
        /// the same rule.</summary>
        public const string SETTING_POSITION_DOUBLECLICK_CLEAR_BOARD = "SystemSetting/IsClickPositionToSell";
    }
}
