using System.Xml.Serialization;

namespace Bribebex.TradeApi
{   
    /// <summary>
    /// Summary of quoted lending and borrowing offers for one security: side, term, rate and the
    /// quantity still available.
    /// </summary>
    public class IntentionTargetSummaryQryResponse : Response
    {       
        /// <summary>
        /// 证券代码
        /// </summary>
		public string StockCode{get;set;}
        /// <summary>
        /// 买卖方向
        /// </summary>
		public int OrderSide{get;set;}
        /// <summary>
        /// 委托期限
        /// </summary>
		public int EntrustTerm{get;set;}
        /// <summary>
        /// 委托利率
        /// </summary>
		public double EntrustRate{get;set;}
        /// <summary>
        /// 可委托数量
        /// </summary>
		public int EnableAmount{get;set;}
        /// <summary>
        /// 委托交易类型
        /// </summary>
		public char TradeType{get;set;}
        /// <summary>
        /// 持仓串
        /// </summary>
		public string PositionStr{get;set;}
        public string FundAccount { get; set; }
        public string AssetProp { get; set; }
        public int BorrowEnableAmount { get; set; }
        public int LendEnableAmount { get; set; }
    }
}
