namespace Bribebex.PBOXFAST.Infrastructure
{
    public static partial class Constant
    {
        /// <summary>
        /// 074's bond-bid screen: its id and scene type are own-name keys (no scene ships under
        /// it, so the screen builds its default layout); its query group is the one query-group
        /// export; its spread-warning tab (价差预警) takes an own name, as no export holds that title.
        /// </summary>
        public const string BOND_BID_ENTRUST_ID = "BOND_BID_ENTRUST_ID", MENU_BOND_BID = "MENU_BOND_BID",
            BOND_BID_ID_QUERY_GROUP_PANEL = MENU_VIEW_QUERYENTRUST, BOND_BID_ID_WITHDRAW = "BOND_BID_ID_WITHDRAW";

        /// <summary>
        /// Shortcut keys that 033's margin resale screen handles (own names: no shipped shortcut
        /// setting names them).
        /// </summary>
        public const string SHORTCUT_POSITION = "SHORTCUT_POSITION", SHORTCUT_CANCEL = "SHORTCUT_CANCEL",
            SHORTCUT_CANCEL_BUY = "SHORTCUT_CANCEL_BUY", SHORTCUT_CANCEL_SELL = "SHORTCUT_CANCEL_SELL",
            SHORTCUT_NEGATIVE_CONTROL = "SHORTCUT_NEGATIVE_CONTROL", SHORTCUT_CIRCLE = "SHORTCUT_CIRCLE",
            SHORTCUT_MODIFY = "SHORTCUT_MODIFY", SHORTCUT_CANCEL_ALL = "SHORTCUT_CANCEL_ALL", SHORTCUT_DEAL = "SHORTCUT_DEAL";
    }
}
