using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 证券委托更新消息
    /// </summary>
    public class SecuEntrustUpdateMessage : MessageBase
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
        /// 账户代码（子账户）
        /// </summary>
        public string AccountCode { get; set; }

        /// <summary>
        /// 委托信息详情
        /// </summary>
        public EntrustQryResponse EntrustInfo { get; set; }

        #endregion

        #region 更新使用数据

        /// <summary>
        /// 是否为港股交易
        /// </summary>
        public bool IsHKEntrust { get; set; }

        /// <summary>
        /// 委托状态（根据股票和期权）
        /// </summary>
        public char EntrustStatus { get; set; }

        /// <summary>
        /// 成交价格
        /// </summary>
        public double BusinessPrice { get; set; }

        /// <summary>
        /// 成交数量
        /// </summary>
        public int BusinessAmount { get; set; }

        /// <summary>
        /// 撤单数量
        /// </summary>
        public int WithdrawAmount { get; set; }

        /// <summary>
        /// 成交金额
        /// </summary>
        public double BusinessBalance { get; set; }

        /// <summary>
        /// 委托参考
        /// </summary>
        public string EntrustReference { get; set; }

        /// <summary>
        /// Hash值
        /// </summary>
        public string HashValue { get; set; }

        /// <summary>
        /// 是否委托响应
        /// </summary>
        public bool IsByEntrustResponse { get; set; }

        /// <summary>
        /// 是否已导出列表
        /// </summary>
        public bool ExportChecked { get; set; }
        #endregion
    }
}
