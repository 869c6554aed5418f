using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 换股委托更新消息
    /// </summary>
    public class SwapEntrustUpdateMessage : MessageBase
    {
        #region 基础数据

        /// <summary>
        /// 资金账户（由于查询委托使用的主账户，后面所有查询使用）
        /// </summary>
        public string FundAccount { get; set; }

        /// <summary>
        /// 资产性质
        /// </summary>
        public char AssetProp { get; set; }

        /// <summary>
        /// 委托信息详情
        /// </summary>
        public SwapEntrustQryResponse EntrustInfo { get; set; }

        #endregion

        #region 更新使用数据

        /// <summary>
        /// 出委托状态
        /// </summary>
        public char OrderStatus { get; set; }

        /// <summary>
        /// 撤单数量（出）
        /// </summary>
        public int WithdrawAmount { get; set; }

        /// <summary>
        /// 成交数量（出）
        /// </summary>
        public int BusinessAmount { get; set; }

        /// <summary>
        /// 成交均价（出）
        /// </summary>
        public double BusinessPrice { get; set; }

        /// <summary>
        /// 成交金额（出）
        /// </summary>
        public double BusinessBalance { get; set; }

        #endregion
    }
}
