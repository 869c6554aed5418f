/*
 * Declares three enums naming the algorithm kind, order side and trade kind; most members carry a
 * Description attribute whose text can be read by reflection, and the side codes are fixed at 301
 * to 304 rather than counting from zero.
 */
using System;
using System.ComponentModel;

namespace Bribebex.PTrade.Swap.Models
{
    /// <summary>
    /// 算法类型
    /// </summary>
    [Serializable]
    public enum AlgoType
    {
        [Description("TWAP")]
        TWAP = 0,
        [Description("VWAP")]
        VWAP = 1,
        [Description("POV")]
        POV = 2,
        [Description("ICEBERG")]
        ICEBERG = 3,
        [Description("SNIPER")]
        SNIPER = 4
    }

    /// <summary>
    /// 买卖方向类型
    /// </summary>
    [Serializable]
    public enum OrderSideType
    {
        [Description("买入")]
        Buy = 301,
        [Description("卖出")]
        Sell = 302,
        [Description("卖空")]
        ShortSell = 303,
        [Description("平空")]
        FlatSell = 304
    }

    /// <summary>
    /// 交易类型
    /// </summary>
    public enum TradeType
    {
        [Description("交易")]
        Trade = 0,
        [Description("算法")]
        Algo = 1,
        /// <summary>
        /// Quick alone has no Description attribute.
        /// </summary>
        Quick = 2

    }
}
