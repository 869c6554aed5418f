/*
 * Declares plain response types that only carry data: a strategy signal record derived from the
 * Response base class, and two swap records that implement IResponse directly instead.
 */
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public class StratetgySignalResponse: Response
    {
        public int CreateDate { get; set; }
        public int SignalProviderId { get; set; }
        public string SignalProviderName { get; set; }
        public string SignalNo { get; set; }
        public string StrategyCode { get; set; }
        public string ExchangeType { get; set; }
        public string StockCode { get; set; }
        /// <summary>
        /// Single-character fields; left unset they hold the null character, while unset numeric
        /// properties stay zero and strings stay null.
        /// </summary>
        public char EntrustBS { get; set; }
        public char EntrustOC { get; set; }
        public double EntrustPrice { get; set; }
        public double LimitPrice { get; set; }
        public double StopProfitPrice { get; set; }
        public double StopLossPrice { get; set; }
        public int CreateTime { get; set; }
        public int ExpireTime { get; set; }
        public string Remark { get; set; }
        public string PositionStr { get; set; }
    }

    public class SwapContractRelaInfoResponse : IResponse
    {
        public string ParentContractId { get; set; }
        public string ContractId { get; set; }
        public string SeqNo { get; set; }
    }
    public class SwapGetSplitFinishResponse : IResponse
    {
        /// <summary>
        /// The status is kept as a string, so no set of allowed values is enforced here.
        /// </summary>
        public string FinishedStatus { get; set; }
    }
}
