namespace Bribebex.TradeApi
{
    /// <summary>
/// 【债券定盘报价】 
/// 本方报单in
/// </summary>
public partial class BondBidBookEntrustRequest : Request
{
    
        /// <summary>
        /// 经纪商代码
        /// </summary>  
        public  string AgencyNo{get; set;}
        
        /// <summary>
        /// 债券投资人类别
        /// </summary>  
        public  string BondInvestorType{get; set;}
        
        /// <summary>
        /// 交易市场
        /// </summary>  
        public  string ExchangeType{get; set;}
        
        /// <summary>
        /// 股东账号
        /// </summary>  
        public  string StockAccount{get; set;}
        
        /// <summary>
        /// 证券代码
        /// </summary>  
        public  string StockCode{get; set;}
        
        /// <summary>
        /// 委托数量
        /// </summary>  
        public  int EntrustAmount{get; set;}
        
        /// <summary>
        /// 交易员代码
        /// </summary>  
        public  string TraderId{get; set;}
        
        /// <summary>
        /// 债券投资人代码
        /// </summary>  
        public  string BondInvestorId{get; set;}
        
        /// <summary>
        /// 债券投资人帐户名
        /// </summary>  
        public  string BrpInvestorName{get; set;}
        
        /// <summary>
        /// 报价成交方式
        /// </summary>  
        public  string BidDealWay{get; set;}
        
        /// <summary>
        /// 价格档下限
        /// </summary>  
        public  decimal DownPrice{get; set;}
        
        /// <summary>
        /// 价格档上限
        /// </summary>  
        public  decimal UpPrice{get; set;}
        
        /// <summary>
        /// 最低成交量
        /// </summary>  
        public  int MinDealAmount{get; set;}
        
        /// <summary>
        /// 无权益类别
        /// </summary>  
        public  string EntrustProp{get; set;}
        
        /// <summary>
        /// 报价交易日
        /// </summary>  
        public  int BidTradeDate{get; set;}
        
        /// <summary>
        /// 匿名标记
        /// </summary>  
        public  char AnonymousFlag{get; set;}
        
        /// <summary>
        /// 备注
        /// </summary>  
        public  string Remark{get; set;}
        
        /// <summary>
        /// 结算方式
        /// </summary>  
        public  string SettleType{get; set;}
        /// <summary>
        /// The base constructor runs first and InitRequest second, so defaults set in InitRequest
        /// can overwrite whatever the base assigns. Until then the numeric fields are zero and
        /// AnonymousFlag is '\0'.
        /// </summary>
        public BondBidBookEntrustRequest(IUser user) : base(user){
            // This class sets no property itself. Any starting values, such as for DownPrice and
            // UpPrice (both 0), belong in InitRequest.
            InitRequest();
        }
    /// <summary>
    /// Optional partial hook that is implicitly private and returns void. With no implementing
    /// part, the call above compiles away.
    /// </summary>
    partial void InitRequest();
}
}
