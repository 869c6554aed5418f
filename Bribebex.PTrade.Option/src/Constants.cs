using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Option
{
    /// <summary>
    /// 期权界面的提示标题与组合策略代码
    /// </summary>
    internal static class Constants
    {
        public const string ERROR = "错误";
        public const string INFO = "提示";
        public const string ErrorTitle = "错误";

        /// <summary>认购牛市价差</summary>
        public const string BullSpread = Constant.DICT_OPT_COMB_CODE_CNSJC;
        /// <summary>认沽熊市价差</summary>
        public const string BearSpread = Constant.DICT_OPT_COMB_CODE_PXSJC;
        /// <summary>跨式空头</summary>
        public const string ProtectiveClause = Constant.DICT_OPT_COMB_CODE_KS;
        /// <summary>宽跨式空头</summary>
        public const string HiddenClature = Constant.DICT_OPT_COMB_CODE_KKS;

        /// <summary>组合编码：第一腿合约-第二腿合约</summary>
        public const string OptionCombCode = "{0}-{1}";
    }
}
