using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 点击成交委托对象-主动方
    /// </summary>
    public class BondClickEntrustRequest : Request
    {
        /// <summary>
        /// 交易所类型
        /// <para>0001-上海证券交易所 0002-深圳证券交易所 0004-银行间</para>
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 股东帐户代码
        /// <para>债券账户</para>
        /// </summary>
        public string StockAccount { get; set; }
        /// <summary>
        /// 证券代码
        /// <para>债券代码，短代码或长代码</para>
        /// </summary>
        public string StockCode { get; set; }
        /// <summary>
        /// 委托数量
        /// <para>单位：万元</para>
        /// </summary>
        public int EntrustAmount { get; set; }
        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice { get; set; }
        /// <summary>
        /// 买卖方向
        /// <para>B-买入 S-卖出</para>
        /// </summary>
        public char EntrustBs { get; set; }
        /// <summary>
        /// 交易员代码
        /// </summary>
        public string TraderId { get; set; }
        /// <summary>
        /// 对敲交易员资产代码
        /// </summary>
        public string BondInvestorId { get; set; }
        /// <summary>
        /// 机构名称
        /// </summary>
        public string BrpInvestorName { get; set; }
        /// <summary>
        /// 对方机构
        /// </summary>
        public string AgencyNo { get; set; }
        /// <summary>
        /// 投资者类型
        /// <para>1-协议账户 3-机构相对价值账户 5-指数账户</para>
        /// </summary>
        public string BondInvestorType { get; set; }
        /// <summary>
        /// 匿名标志
        /// <para>0-否 1-是</para>
        /// </summary>
        public char AnonymousFlag { get; set; }
        /// <summary>
        /// 结算类型
        /// <para>1-T+0 2-T+1</para>
        /// </summary>
        public string SettleType { get; set; }
        /// <summary>
        /// 最小成交量
        /// </summary>
        public int MinDealAmount { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="user">用户</param>
        public BondClickEntrustRequest(IUser user)
            : base(user)
        {
        }
        public string ExecInfo { get; set; }
        public string OppoAgency { get; set; }
        public string OppoBondInvestorId { get; set; }
        public string OppoBondInvestorType { get; set; }
        public string OppoTraderId { get; set; }
    }
}
