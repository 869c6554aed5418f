namespace Bribebex.TradeApi
{
    /// <summary>
/// 【债券簿记建档】 
/// 查询上周期收盘价in
/// </summary>
public partial class BondBidCbpPriceQryRequest : Request
{
    
        /// <summary>
        /// 证券代码
        /// </summary>  
        public  string StockCode{get; set;}
        
        /// <summary>
        /// 交易市场
        /// </summary>  
        public  string ExchangeType{get; set;}
        
        /// <summary>
        /// 委托查询方式
        /// </summary>  
        public  string EntrustHqType{get; set;}
        
        /// <summary>
        /// 定位串
        /// </summary>  
        public  string PositionStr{get; set;}
        
        /// <summary>
        /// 请求行数
        /// </summary>  
        public  int RequestNum{get; set;}
        
        /// <summary>
        /// 无权益类别
        /// </summary>  
        public  string EntrustProp{get; set;}
        
        /// <summary>
        /// 委托买卖类别
        /// </summary>  
        public  char EntrustBS{get; set;}
        /// <summary>
        /// The base Request is built with the user first, then InitRequest runs. EntrustBS starts
        /// as '\0' and RequestNum as 0 unless set there or by the caller.
        /// </summary>
        public BondBidCbpPriceQryRequest(IUser user) : base(user){
            InitRequest();
        }
    /// <summary>
    /// If left unimplemented, this partial hook and its call disappear at compile time.
    /// </summary>
    partial void InitRequest();
}
}
