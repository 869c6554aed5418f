namespace Bribebex.PBOXFAST.Infrastructure
{
    public static partial class Constant
    {
        /// <summary>
        /// 019's auto-import basket screen. The confirm setting is the key its template reader reads
        /// the same flag under; the two hotkeys are the two shortcuts its InitKeys registers (upload
        /// imports, auto-run places); the map separator is the one its saved-row loader keys the same
        /// map with; the menu module and item of its portfolio upload service, the log category and
        /// the row flag take their own names; the withdrawn swap order statuses are an inert token.
        /// </summary>
        public const string EntrustConfirm = "BasketImport_NeedConfirmEntrust";
        public const string QueryKey = "BasketAutoImportView_Upload";
        public const string EntrustKey = "BasketAutoImportView_AutoRun";
        public const string StrLinkage = "094*4494913.353***2099740.13*8314361978*8";
        public const string MENU_BASKET_NORMALSTOCK = "MENU_BASKET_NORMALSTOCK";
        public const string MENU_CLASS_BATCH_TOOL = "MENU_CLASS_BATCH_TOOL";
        public const string LogPydm = "LogPydm";
        public const string Yes = "Yes";
        public const string OrderWithdawred = "{Constant:OrderWithdawred}";
    }
}
