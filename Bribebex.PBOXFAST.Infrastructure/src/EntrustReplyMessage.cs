/*
 * Holds one pushed entrust reply as a MessageBase subclass with only auto-properties and no logic,
 * so the sender fills every field and receivers read them as given. Nothing checks or converts
 * values; identifiers stay strings, and dates, times and amounts stay plain integers.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 网页委托回报推送消息
    /// </summary>
    public class EntrustReplyMessage: MessageBase
    {
        public int FunctionNo { get; set; }
        public string FundAccount { get; set; }
        public char AssetProp { get; set; }
        public string AccountCode { get; set; }
        public string BatchNo { get; set; }
        public string QuoteNo { get; set; }
        public string EntrustNo { get; set; }
        public int InitDate { get; set; }
        public int EntrustTime { get; set; }
        public char EntrustStatus { get; set; }
        public double EntrustPrice { get; set; }
        public int EntrustAmount { get; set; }
        public string ExchangeType { get; set; }
        public string EntrustProp { get; set; }
        public char EntrustType { get; set; }
        public string EntrustBS { get; set; }
        public string EntrustOC { get; set; }
        public string StockCode { get; set; }
        /// <summary>
        /// Kept separate from EntrustAmount; nothing in this class relates the two.
        /// </summary>
        public int WithdrawAmount { get; set; }
        public string SettleWay { get; set; }
        public string OppoTraderId { get; set; }
        public string OppoBondInvestorId { get; set; }
        public string CbpconferID { get; set; }
    }
}
