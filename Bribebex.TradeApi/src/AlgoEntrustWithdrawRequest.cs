/*
 * Holds the data for a batch cancel of algo orders: a list of withdraw entries, plus single values
 * such as fund, market, entrust number, strategy and business date, all filled in by the caller.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Cancels several algo orders in one request under one exchange type.
    /// </summary>
    public class AlgoEntrustWithdrawRequest : Request
    {
        /// <summary>
        /// Only hands the user to the base request, so the withdraw list stays null until the
        /// caller assigns one.
        /// </summary>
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
        public string BackType { get; set; }
        public string BusType { get; set; }
        public int BusinessDate { get; set; }
        public string ClassCode { get; set; }
        public string EntrustNo { get; set; }
        public string FundCode { get; set; }
        public string LogId { get; set; }
        public string MarketNo { get; set; }
        public string OperatorNo { get; set; }
        public int StrategyId { get; set; }
        public string SubjectCode { get; set; }
    }
}
