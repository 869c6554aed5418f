/*
 * Carries the fields of one query result on top of the Response base type: account, stock, order
 * and business identifiers, term, rate and amount figures, inquiry results and counterparty
 * details, all plain settable properties except CanConfirm, which is computed from ConfirmStatus.
 */
namespace Bribebex.TradeApi
{
    public class IntentionDealQryResponse : Response
    {
        public string StockAccount { get; set; }

        public string StockCode { get; set; }

        public string OrderId { get; set; }

        public string BusinessId { get; set; }

        public int BusinessTime { get; set; }

        /// <summary>
        /// Single status character; CanConfirm tests whether it belongs to a fixed set of allowed
        /// codes.
        /// </summary>
        public char ConfirmStatus { get; set; }

        public char RealStatus { get; set; }

        public int BusinessTerm { get; set; }

        public double BusinessRate { get; set; }

        public int BusinessAmount { get; set; }

        public int RecoverDate { get; set; }

        public string PositionStr { get; set; }

        /// <summary>
        /// Looks up table entry 1784 and checks whether that string contains ConfirmStatus, so it
        /// is true exactly when the one-character status appears anywhere in that entry.
        /// </summary>
        public bool CanConfirm { get { return FieldNameTable.FieldNames.GetString(1784).Contains(ConfirmStatus.ToString()); } }
        public int InquireResultId { get; set; }

        public int BusinessDate { get; set; }

        public string CompactId { get; set; }

        public string ExchangeType { get; set; }

        public string RivalOrgName { get; set; }

        public double InqyRsltAmount { get; set; }

        public int InqyRsltTerm { get; set; }

        public double InqyRsltRate { get; set; }

        public int DsgnTradeDate { get; set; }

        public int BusinessOperateClass { get; set; }

        public string ExtSystemMemo { get; set; }

        public string RivalContact { get; set; }

        public string StockName { get; set; }

        public string RivalPhone { get; set; }

        /// <summary>
        /// 外部申请编号
        /// </summary>
        public string ExtRequestNo { get; set; }
    }
}
