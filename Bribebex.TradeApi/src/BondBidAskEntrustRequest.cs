namespace Bribebex.TradeApi
{
    /// <summary>
/// 【债券报价-主动报价】 
/// 主动报价in
/// </summary>
public partial class BondBidAskEntrustRequest : Request
{
    
        /// <summary>
        /// 交易市场
        /// </summary>  
        public  string ExchangeType{get; set;}
        
        /// <summary>
        /// 股东账号
        /// </summary>  
        public  string StockAccount{get; set;}
        
        /// <summary>
        /// 委托数量
        /// </summary>  
        public  int EntrustAmount{get; set;}
        
        /// <summary>
        /// 无权益类别
        /// </summary>  
        public  string EntrustProp{get; set;}
        
        /// <summary>
        /// 证券代码
        /// </summary>  
        public  string StockCode{get; set;}
        
        /// <summary>
        /// 原委托号
        /// </summary>  
        public  string OrigEntrustNo{get; set;}
        
        /// <summary>
        /// 债券交收日期
        /// </summary>  
        public  int JoinInitDate{get; set;}
        
        /// <summary>
        /// 报价编号
        /// </summary>  
        public  string BidId{get; set;}
        
        /// <summary>
        /// 备注
        /// </summary>  
        public  string Remark{get; set;}
        /// <summary>
        /// Takes the logged-in user and passes it to the base Request. The base constructor always
        /// runs before InitRequest below.
        /// </summary>
        public BondBidAskEntrustRequest(IUser user) : base(user){
            InitRequest();
        }
    /// <summary>
    /// Hook for another part of this partial class to set defaults. If no part implements it, the
    /// compiler drops the call.
    /// </summary>
    partial void InitRequest();
}
}
