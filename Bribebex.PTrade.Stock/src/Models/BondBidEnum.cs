/*
 * Defines the bond tender award modes as an enum whose members are numbered from 1 and carry
 * Chinese display text in Description attributes.
 */
namespace Bribebex.PTrade.Stock.Models
{
    /// <summary>
    /// Because no member is 0, default(BondBidEnum) and an unset field match no named mode.
    /// </summary>
    public enum BondBidEnum
    {
        /// <summary>
        /// 单一主体价格招标
        /// </summary>
        [System.ComponentModel.Description("单一主体中标")]
        SingleDeal = 1,
        /// <summary>
        /// 多主体单一价格招标
        /// </summary>
        [System.ComponentModel.Description("多主体单一价格中标")]
        MulBodyOnePriceDeal = 2,
        /// <summary>
        /// 多主体多重价格招标
        /// </summary>
        [System.ComponentModel.Description("多主体多重价格中标")]
        MulBodyMulPriceDeal = 3
    }
}
