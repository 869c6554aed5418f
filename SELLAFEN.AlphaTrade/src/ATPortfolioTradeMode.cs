/*
 * Names the two ways a portfolio can trade, automatic (0) or manual (1), each with a display
 * description.
 */
using System.ComponentModel;

namespace SELLAFEN.AlphaTrade
{
    public enum ATPortfolioTradeMode
    {
        /// <summary>
        /// 自动交易
        /// </summary>
        [Description("自动交易")]
        Auto = 0,

        /// <summary>
        /// 手动交易
        /// </summary>
        [Description("手动交易")]
        Manual = 1

    }
}
