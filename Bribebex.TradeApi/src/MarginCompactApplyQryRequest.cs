
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询可融标的证券（客户端）(MarginCompactApplyQry)
    /// 本接口用于查询当前融资融券交易的可融资证券及可融券证券
    /// </summary>
    public class MarginCompactApplyQryRequest : Request
    {
        /// <summary>
        /// CompactType is a char code, '0' for financing and '1' for securities lending; unset it
        /// is '\0', which is neither. Dates are ints and read 0 when unset. Paging works through
        /// PositionStr and RequestNum.
        /// </summary>
        public MarginCompactApplyQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 合约种类
        /// 0 融资- 1 融券
        /// </summary>
        public char CompactType { get; set; }

        /// <summary>
        /// 市场代码
        /// 如为空则查询所有可担保证券
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 起始日期
        /// </summary>
        public int BeginDate {get;set;}

        /// <summary>
        /// 截止日期
        /// </summary>
        public int EndDate {get;set;}

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求行数
        /// </summary>
        public int RequestNum {get;set;}

    }
}
