/*
 * Lists function numbers under option-related names as public integer constants and nothing else.
 * Since they are const, code that uses them keeps the value it was compiled with until it is
 * rebuilt. No two constants here share a value, so each name picks a distinct number.
 */
namespace Bribebex.TradeApi
{
    public class OptionPTradeFunctionKey
    {
        public const int FUNC_CLIENT_LOGIN = 362100;
        public const int FUNC_CLIENT_LOGOUT = 362614;
        public const int FUNC_OPT_OPTCODE_QRY = 362843;
        public const int FUNC_OPT_ENTRUST = 362400;
        public const int FUNC_OPT_WITHDRAW = 362401;
        public const int FUNC_OPT_ENTRUST_QRY = 362844;
        public const int FUNC_OPT_REALTIME_QRY = 362845;
        public const int FUNC_OPT_ASSET_QRY = 362846;
        public const int FUNC_OPT_HOLD_QRY = 362847;
        public const int FUNC_OPT_EN_TRADE = 362848;
        public const int FUNC_OPT_COVERED_QRY = 362849;
        public const int FUNC_OPT_COVERED_TRANS = 362402;
        public const int FUNC_OPT_ASSIGN_QRY = 362850;
        public const int FUNC_OPTCOMB_ENTRUST = 362403;
        public const int FUNC_OPTCOMB_OPTCODE_ENTER = 362874;
        public const int FUNC_OPTCOMB_HOLD_QRY = 362875;
        public const int FUNC_OPTCOMB_ENTRUST_QRY = 362876;
        public const int FUNC_COMB_EXERCISE_ENTRUST = 362404;
        public const int FUNC_COMB_EXERCISE_ORDER_QRY = 362877;
        public const int FUNC_COMB_EXERCISE_CODE_ENTER = 362878;
        public const int FUNC_OPT_EXERCISE_ENTRUST = 362010;
        public const int FUNC_OPT_EXERCISE_WITHDRAW = 362011;
        public const int FUNC_OPT_EXERCISE_ENTRUST_QRY = 362853;
        public const int FUNC_OPT_CONVERED_ENTRUST_QRY = 362856;
    }
}
