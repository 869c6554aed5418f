/*
 * Gathers integer function numbers as public const fields on a class with no other members. Being
 * const, each value is copied into the code that names it when that code is compiled, so changing
 * a number here needs every referencing assembly rebuilt. Several requests come in pairs with an
 * H5 form, such as FUNC_QRY_SCHEME_INFO and FUNC_QRY_H5_SCHEME_INFO, and each member of a pair
 * carries its own number.
 */
namespace Bribebex.TradeApi
{
    public class AlgoBusFunctionKey
    {
        public const int FUNC_QRY_SCHEME_INFO = 5180020;
        public const int FUNC_QRY_H5_SCHEME_INFO = 5180905;
        public const int FUNC_QRY_SCHEME_INS_INFO = 5180030;
        public const int FUNC_QRY_H5_SCHEME_INS_INFO = 5180917;
        public const int FUNC_QRY_STRATEGY_PARAMETER = 5180324;
        public const int FUNC_QRY_STRATEGY_INFO = 5180332;
        public const int FUNC_SCHEME_ORDER = 5180999;
        public const int FUNC_SCHEME_FORCE_CANCEL_YUERAN = 5180014;
        public const int FUNC_SCHEME_FORCE_CANCEL = 5180010;
        public const int FUNC_QRY_ALGO_ENTRUST = 402052;
        public const int FUNC_QRY_H5_ALGO_ENTRUST = 5180912;
        public const int FUNC_QRY_ALGO_DEAL = 402053;
        public const int FUNC_QRY_H5_ALGO_DEAL = 5180913;
        public const int FUNC_SCHEME_RECOVER_OR_PAUSE = 5180016;
        public const int FUNC_SCHEME_UPDATE = 5181004;
        public const int FUNC_QRY_HIS_SCHEME_INFO = 5180025;
        public const int FUNC_QRY_HIS_SCHEME_DETAIL_INFO = 5180026;
        public const int FUNC_QRY_ACCOUNT_PROFIT = 402034;
        public const int FUNC_SYNC_PASSWORD = 402754;
        public const int FUNC_QRY_ALGOBUS_FRONT_ID = 5180366;
        public const int FUNC_ALGO_ENTRUST_WITHDRAW = 5180205;
        public const int FUNC_QRY_STRATEGY_STOCK_CODE = 5180343;
        public const int FUNC_SCHEME_DETAIL_CANCEL = 5180015;
        /// <summary>
        /// The H5 marker is a suffix here but a prefix in the other H5 names, so look these
        /// constants up by their exact spelling.
        /// </summary>
        public const int FUNC_SCHEME_DETAIL_CANCEL_H5 = 5180951;
        public const int FUNC_SCHEME_TERMINATE = 5180914;
        public const int FUNC_CYZTBROWSER_LOGIN = 5180901;
        public const int FUNC_QRY_ALGO_OPENSET = 5180927;
        public const int FUNC_UPDATE_ALGO_OPENSET = 5180928;
        public const int FUNC_H5_STRATEGY_QRY = 5180903;
        public const int FUNC_QRY_ALGO_STOCK_GRADE = 404158;
    }
}
