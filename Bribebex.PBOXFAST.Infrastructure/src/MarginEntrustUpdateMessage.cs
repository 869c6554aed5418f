using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 融资融券委托查询更新消息，发给ViewModel的
    /// </summary>
    public class MarginEntrustUpdateMessage : MessageBase
    {
        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount { get; set; }
        /// <summary>
        /// 资产属性
        /// </summary>
        public char AssetProp { get; set; }
        /// <summary>
        /// 股东代码
        /// </summary>
        public string AccountCode { get; set; }
        /// <summary>
        /// 合同序号
        /// </summary>
        public string EntrustReference { get; set; }
        /// <summary>
        /// 查询信息
        /// </summary>
        public MarginEntrustQryResponse EntrustInfo { get; set; }
        /// <summary>
        /// 委托状态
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
        /// 成交金额
        /// </summary>
        public double BusinessBalance { get; set; }
        /// <summary>
        /// 撤单数量
        /// </summary>
        public int WithdrawAmount { get; set; }
        /// <summary>
        /// 是否由委托推送转化而来
        /// </summary>
        public bool IsByEntrustResponse { get; set; }
        /// <summary>
        /// 导出标示
        /// </summary>
        public bool ExportChecked { get; set; }
    }
}
