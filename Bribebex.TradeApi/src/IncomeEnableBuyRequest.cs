
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 收益凭证可买数量查询
    /// </summary>
    public class IncomeEnableBuyRequest: Request
    {
        /// <summary>
        /// EntrustPrice is a double and starts at 0 when unset, so set it before asking how much
        /// can be bought at that price.
        /// </summary>
        public IncomeEnableBuyRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 市场代码
        /// </summary>
        public string ExchangeType {get;set;}

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode {get;set;}

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice {get;set;}

        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp {get;set;}

    }
}
