
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Both markets use 28 characters (10+6+2+10), but the field order differs. Shanghai puts the
    /// code before the account, and Shenzhen puts the account first.
    /// </summary>
    public class IntentionDealQryRequest : Request
    {
        /// <summary>
        /// 证券账户
        /// </summary>
        public string StockAccount { get; set; }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string OrderId { get; set; }

        /// <summary>
        /// 头寸段请求串 上 意向成交证券编号（10）+证券代码（6）+交易市场（2）+股东代码（10）    深   意向成交证券编号（10）+股东代码（10）+交易市场（2）+证券代码（6）
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求数
        /// </summary>
        public int RequestNum { get; set; }

        public IntentionDealQryRequest(IUser user) : base(user)
		{
		}


        public string IntentionCode { get; set; }
        public int ExchangeType { get; set; }
    }
}
