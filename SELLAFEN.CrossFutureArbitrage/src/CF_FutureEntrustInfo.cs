/*
 * A plain record that pairs a futures order query response with its trade category and three
 * status flags about redemption and withdrawal.
 */
using SELLAFEN.Common;

namespace SELLAFEN.CrossFutureArbitrage
{
    public class CF_FutureEntrustInfo
    {
        /// <summary>
        /// 期货响应
        /// </summary>
        public FutureEntrustQueryResponse response { get; set; }
        /// <summary>
        /// 委托类型
        /// </summary>
        public ArbitrageTradeCategoriesEnum OrderType { get; set; }
        /// <summary>
        /// 平仓时是否已经赎回
        /// </summary>
        public bool IsReedemed { get; set; }
        /// <summary>
        /// 交易后是否需要赎回
        /// </summary>
        public bool IsNeedReedem { get; set; }
        /// <summary>
        /// 交易结束后，等待撤单的合约，撤单后，此属性设为ture
        /// </summary>
        public bool IsWithdrawed { get; set; }

        /// <summary>
        /// All three flags start false, the same as the bool default, so a new entry counts as not
        /// redeemed, not needing redemption and not withdrawn.
        /// </summary>
        public CF_FutureEntrustInfo()
        {
            IsReedemed = false;
            IsNeedReedem = false;
            IsWithdrawed = false;
        }
    }
}
