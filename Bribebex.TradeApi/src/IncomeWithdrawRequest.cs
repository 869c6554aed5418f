using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 收益凭证取消预约
    /// </summary>
    public class IncomeWithdrawRequest: Request
    {
        /// <summary>
        /// Unlike the two bond cancels, this one carries ExchangeType as well as EntrustNo.
        /// </summary>
        public IncomeWithdrawRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo {get;set;}

        /// <summary>
        /// 市场代码
        /// </summary>
        public string ExchangeType {get;set;}


    }
}
