namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ConvertibleAutoArbitrageT0ViewModel
    {
        // Where the screen keeps its parameters and black list in the user's settings (own names: nothing
        // ships under them, so the parameters start at the defaults InitParameter gives).
        private const string MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE = "MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE";
        private const string KEY_IS_USED = "KEY_IS_USED";
        private const string KEY_PREMIUM_RATE = "KEY_PREMIUM_RATE";
        private const string KEY_MIN_PREMIUM_RATE = "KEY_MIN_PREMIUM_RATE";
        private const string KEY_ENTRUST_AMOUNT = "KEY_ENTRUST_AMOUNT";
        private const string KEY_BOND_HANDICAP = "KEY_BOND_HANDICAP";
        private const string KEY_STOCK_HANDICAP = "KEY_STOCK_HANDICAP";
        private const string KEY_BOND_CLOSE_TYPE = "KEY_BOND_CLOSE_TYPE";
        private const string KEY_STOCK_CLOSE_TYPE = "KEY_STOCK_CLOSE_TYPE";
        private const string KEY_BLACK_LIST = "KEY_BLACK_LIST";
        private const string MODULE_ATTRIBUTE_PROD_CODE = "MODULE_ATTRIBUTE_PROD_CODE";
        private const string MODULE_ATTRIBUTE_MARKET_CODE = "MODULE_ATTRIBUTE_MARKET_CODE";
    }
}
