/*
 * Holds function numbers as constants under names it shares with FutuFunctionKey but with other
 * values, plus FUNC_INSTRUMENTCOMMISSIONRATE_QRY, which that class lacks; being const, they are
 * embedded into referencing code when it is compiled.
 */
namespace Bribebex.TradeApi
{
    public class FutuPTradeFunctionKey
    {
        public const int FUNC_FUTU_CONTRACTBAIL_QRY = 362858;
        public const int FUNC_SETTLEMENT_INFO_CONFIRM = 362860;
        public const int FUNC_ORDERINSERT = 362450;
        public const int FUNC_ORDERACTION = 362451;
        public const int FUNC_TRADINGACCOUNT_QRY = 362861;
        public const int FUNC_ORDER_QRY = 362863;
        public const int FUNC_TRADE_QRY = 362864;
        public const int FUNC_INVESTORPOSITION_QRY = 362862;
        public const int FUNC_INSTRUMENTMARGINRATE_QRY = 362867;
        public const int FUNC_INSTRUMENTCOMMISSIONRATE_QRY = 362871;
        public const int FUNC_SETTLEMENTINFO_QRY = 362859;
        public const int FUNC_HISORDER_QRY = 362865;
        public const int FUNC_HISTRADE_QRY = 362866;
    }
}
