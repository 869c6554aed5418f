namespace Bribebex.PBOXFAST.Infrastructure
{
    public static partial class Constant
    {
        // 031's quote list (OptionalStockViewModel) finds its parts in OptionalStockView.xaml by these
        // names: the one element of each type, and of the two quote boards the default one as the
        // main board and the extended one as the option board.
        public const string ALL_QUOTE_BOARD = "QuoteSimpleBoardDefault";
        public const string OPTION_QUOTE_BOARD = "QuoteSimpleBoardExtend";
        public const string OPTION_QUICK_SELECTION = "OptionalStockComboBox";
        public const string MRI_QUICK_SELECTION = "MRIComboBox";
        public const string MENU_LOGO = "QuoteBlockMenu";
        public const string QUOTE_CHART = "kLineChart";

        // Its list and menu texts, board categories, sort column and fund-flow block, which no file
        // gives: opaque tokens made from their names (compared only with each other, or with menu
        // names of the quote server's menu files, which then never match).
        public const string MY_STOCK = "{Constant:MY_STOCK}";
        public const string HOLD_STOCK = "{Constant:HOLD_STOCK}";
        public const string CREDIT_HOLD_STOCK = "{Constant:CREDIT_HOLD_STOCK}";
        public const string MY_FAVORITES = "{Constant:MY_FAVORITES}";
        public const string MRI_SH_SZ = "{Constant:MRI_SH_SZ}";
        public const string MRI_HOT = "{Constant:MRI_HOT}";
        public const string PRICE_UP_OVER_5 = "{Constant:PRICE_UP_OVER_5}";
        public const string PRICE_UP_DOWN_3 = "{Constant:PRICE_UP_DOWN_3}";
        public const string MARKET_SETTING = "{Constant:MARKET_SETTING}";
        public const string ALL_MARKET = "{Constant:ALL_MARKET}";
        public const string FUND_FLOW = "{Constant:FUND_FLOW}";
        public const string MENU_STOCK_OPTION = "{Constant:MENU_STOCK_OPTION}";
        public const string MENU_MRI = "{Constant:MENU_MRI}";
        public const string RANK_SORT_COLUMN = "{Constant:RANK_SORT_COLUMN}";

        // A key into the program's own settings (its own name; the shipped settings hold no value under it).
        public const string QUOTATION_PAGE_SETINFO_CONFIG = "QUOTATION_PAGE_SETINFO_CONFIG";

        // The window class of the outside market program that 031's MarketHost embeds (an opaque token).
        public const string MARKET_PROCESS_NAME = "{Constant:MARKET_PROCESS_NAME}";
    }
}
