namespace Bribebex.PBOXFAST.Infrastructure
{
    public static partial class Constant
    {
        /// <summary>
        /// 074's bond-bid screen: its id and scene type are own-name keys (no scene ships under
        /// it, so the screen builds its default layout); its query group is the one query-group
        /// export; its three tabs (自己报价, 机构报价, 价差预警) take own names, as no export
        /// holds those titles.
        /// </summary>
        public const string BOND_BID_ENTRUST_ID = "BOND_BID_ENTRUST_ID", MENU_BOND_BID = "MENU_BOND_BID",
            BOND_BID_ID_QUERY_GROUP_PANEL = MENU_VIEW_QUERYENTRUST, BOND_BID_ID_ENTRUST_STATE = "BOND_BID_ID_ENTRUST_STATE",
            BOND_BID_ID_CONFIRMED = "BOND_BID_ID_CONFIRMED", BOND_BID_ID_WITHDRAW = "BOND_BID_ID_WITHDRAW";
    }
}
