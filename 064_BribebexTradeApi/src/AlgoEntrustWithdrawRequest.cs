using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Cancels several algo orders in one request under one exchange type.
    /// </summary>
    public class AlgoEntrustWithdrawRequest : Request
    {
        public AlgoEntrustWithdrawRequest(IUser user) : base(user)
        {

        }

        /// <summary>
        /// 交易类型
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 批量撤单
        /// </summary>
        public List<AlgoEntrustWithdrawInfo> AlgoEntrustWithdrawInfos { get; set; }
    }
}
