namespace Bribebex.TradeApi
{
    /// <summary>
    /// Function codes passed to the trading gateway to select an option operation; they are not in
    /// numeric order, so duplicates must be checked across the whole class before adding a code.
    /// Values are compiled into callers as constants, so changing one needs those callers rebuilt.
    /// </summary>
    public class OptionFunctionKey
    {
        /// <summary>
        /// 功能号：客户端登陆
        /// </summary>
        public const int FUNC_CLIENT_LOGIN = 331100;

        /// <summary>
        /// 功能号：查询期权、期权组合合约信息
        /// </summary>
        public const int FUNC_OPT_OPTCODE_QRY = 338000;

        /// <summary>
        /// 功能号：查询期权、期权组合合约信息-YT，查询OPTION_CURRENT合约信息（带有key信息）
        /// </summary>
        public const int FUNC_OPT_OPTOBJECTCODE_QRY = 338001;

        /// <summary>
        /// 功能号：期权合约委托
        /// </summary>
        public const int FUNC_OPT_ENTRUST = 338011;

        /// <summary>
        /// 功能号：期权合约撤单
        /// </summary>
        public const int FUNC_OPT_WITHDRAW = 338012;

        /// <summary>
        /// 功能号：期权合约委托查询
        /// </summary>
        public const int FUNC_OPT_ENTRUST_QRY = 338020;

        /// <summary>
        /// 功能号：期权客户实时查询
        /// </summary>
        public const int FUNC_OPT_REALTIME_QRY = 338021;

        /// <summary>
        /// 功能号：期权客户资金查询
        /// </summary>
        public const int FUNC_OPT_ASSET_QRY = 338022;

        /// <summary>
        /// 功能号：期权客户持仓信息查询
        /// </summary>
        public const int FUNC_OPT_HOLD_QRY = 338023;

        /// <summary>
        /// 功能号：期权合约委托成交信息查询
        /// </summary>
        public const int FUNC_OPT_EN_TRADE = 338010;

        /// <summary>
        /// 功能号：期权备兑可划转额度查询
        /// </summary>
        public const int FUNC_OPT_COVERED_QRY = 338030;

        /// <summary>
        /// 功能号：期权备兑划转
        /// </summary>
        public const int FUNC_OPT_COVERED_TRANS = 338031;

        /// <summary>
        /// 功能号：期权合约行权指派查询
        /// </summary>
        public const int FUNC_OPT_ASSIGN_QRY = 338024;

        //-------------------- 期权组合 --------------------//

        /// <summary>
        /// 功能号：期权组合下单
        /// </summary>
        public const int FUNC_OPTCOMB_ENTRUST = 338013;

        /// <summary>
        /// 功能号：期权组合合约/信息查询
        /// </summary>
        public const int FUNC_OPTCOMB_OPTCODE_ENTER = 338014;

        /// <summary>
        /// 功能号：持期权组合查询
        /// </summary>
        public const int FUNC_OPTCOMB_HOLD_QRY = 338060;

        /// <summary>
        /// 功能号：查询组合合约委托
        /// </summary>
        public const int FUNC_OPTCOMB_ENTRUST_QRY = 338061;

        /// <summary>
        /// 功能号：提交组合行权委托
        /// </summary>
        public const int FUNC_COMB_EXERCISE_ENTRUST = 338018;

        /// <summary>
        /// 功能号：组合行权单查询
        /// </summary>
        public const int FUNC_COMB_EXERCISE_ORDER_QRY = 338033;

        /// <summary>
        /// 功能号：组合行权合约信息查询
        /// </summary>
        public const int FUNC_COMB_EXERCISE_CODE_ENTER = 338034;
    }
}
