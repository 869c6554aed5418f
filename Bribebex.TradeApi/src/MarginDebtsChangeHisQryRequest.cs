namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询待偿合约变更记录 (MarginDebtsChangeHisQry)
    /// </summary>
    public class MarginDebtsChangeHisQryRequest: Request
    {
        /// <summary>
        /// BeginDate 0 means all records of the contract. EndDate 0 limits the query to the begin
        /// date, or with no begin date returns everything. Pages go by PositionStr and RequestNum.
        /// </summary>
        public MarginDebtsChangeHisQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 合约编号
        /// </summary>
        public string CompactId {get;set;}

        /// <summary>
        /// 变更起始日期
        /// 如为0，则查询合约所有的成交明细
        /// </summary>
        public int BeginDate {get;set;}

        /// <summary>
        /// 截止日期
        /// 0为只查询起始日，当无指定起始日期时，如果0，则查询所有的的成交明细
        /// </summary>
        public int EndDate {get;set;}

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr {get;set;}

        /// <summary>
        /// 请求数量
        /// </summary>
        public int RequestNum {get;set;}

    }
}
