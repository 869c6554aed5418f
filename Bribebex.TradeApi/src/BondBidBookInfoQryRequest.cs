namespace Bribebex.TradeApi
{
    /// <summary>
/// 【债券定盘报价】 
/// 本方报价查询in
/// </summary>
public partial class BondBidBookInfoQryRequest : Request
{
    
        /// <summary>
        /// 交易市场
        /// </summary>  
        public  string ExchangeType{get; set;}
        
        /// <summary>
        /// 定位串
        /// </summary>  
        public  string PositionStr{get; set;}
        
        /// <summary>
        /// 请求行数
        /// </summary>  
        public  int RequestNum{get; set;}
        /// <summary>
        /// RequestNum starts at 0 and PositionStr at null until InitRequest or the caller sets
        /// them.
        /// </summary>
        public BondBidBookInfoQryRequest(IUser user) : base(user){
            InitRequest();
        }
    partial void InitRequest();
}
}
