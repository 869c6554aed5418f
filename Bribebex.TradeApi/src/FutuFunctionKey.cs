/*
 * Maps named requests to integer function numbers as compile-time constants on a class with no
 * other members. Many of these names also appear in FutuPTradeFunctionKey with different numbers.
 * For example, FUNC_ORDERINSERT is 338202 here and 362450 there, so the class a caller qualifies
 * the name with decides which number it gets.
 */
namespace Bribebex.TradeApi
{
    public class FutuFunctionKey
    {
        public const int FUNC_GET_CLIENT_CONNECTION_SESSION_ID = 331480;
        public const int FUNC_CLIENT_AUTH = 331481;
        public const int FUNC_CLIENT_SYS_INFO_SUBMIT = 331482;
        public const int FUNC_CLIENT_LOGIN = 331100;
        public const int FUNC_CLIENT_PWD_MOD = 331101;
        public const int FUNC_FUTU_CONTRACTBAIL_QRY = 330851;
        /// <summary>
        /// FUNC_SETTLEMENT_INFO_CONFIRM and FUNC_SETTLEMENTINFO_QRY differ in their underscores as
        /// well as their suffix.
        /// </summary>
        public const int FUNC_SETTLEMENT_INFO_CONFIRM = 331851;
        public const int FUNC_ORDERINSERT = 338202;
        public const int FUNC_ARGORDERINSERT = 338204;
        public const int FUNC_ORDERACTION = 338217;
        public const int FUNC_TRADINGACCOUNT_QRY = 338300;
        public const int FUNC_ORDER_QRY = 338301;
        public const int FUNC_TRADE_QRY = 338302;
        public const int FUNC_INVESTORPOSITION_QRY = 338303;
        public const int FUNC_INSTRUMENTMARGINRATE_QRY = 338305;
        public const int FUNC_FUTU_LOGIN_LOG_INSERT = 338401;
        public const int FUNC_SETTLEMENTINFO_QRY = 339851;
        public const int FUNC_HISORDER_QRY = 339852;
        public const int FUNC_HISTRADE_QRY = 339853;
        public const int FUNC_QH_ENTRUST_DEAL_SUBSCRIBE = 620001;
    }
}
