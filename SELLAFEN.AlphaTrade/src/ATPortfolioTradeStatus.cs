using System.ComponentModel;

namespace SELLAFEN.AlphaTrade
{
    /// <summary>
    /// Default (0) is the value of a new or unset status; its summary says untraded while its label
    /// reads normal, and explicit numbers keep stored statuses stable.
    /// </summary>
    public enum ATPortfolioTradeStatus
    {
        /// <summary>
        /// 未交易
        /// </summary>
        [Description("正常")]
        Default = 0,

        /// <summary>
        /// 买入中
        /// </summary>
        [Description("买入")]
        Buying = 1,

        /// <summary>
        /// 卖出中
        /// </summary>
        [Description("卖出")]
        Selling = 2,

        /// <summary>
        /// 调仓中
        /// </summary>
        [Description("调仓")]
        Transferring = 3
    }
}
