/*
 * Holds the fields of an off-exchange electronic contract confirmation reply as a plain data
 * object derived from Response. Every value sits in an ordinary field or auto-property, so nothing
 * here checks, converts or links values; callers set and read each one as is.
 */
using TORREBEX.Communication;
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 场外电子合同确认返回
    /// </summary>
    public class OfEcontractSignResponse : Response
    {
        /// <summary>
        /// A plain backing field, so the value store sends no change notification.
        /// </summary>
        private int _serialNo;

        /// <summary>
        /// 成功的成交流水
        /// </summary>
        /// 
        public int SerialNo
        {
            // Reads and writes _serialNo directly, not through the GetValue/SetValue calls used by
            // OptionQryCombExerciseFlowResponse.
            get { return _serialNo; }
            set { _serialNo = value;}
        }
        public string Remark { get; set; }
        public string PositionStr { get; set; }
        /// <summary>
        /// Dates and times are held as int, and this class does not define how their digits are
        /// laid out.
        /// </summary>
        public int InitDate { get; set; }
        public int EcontractDate { get; set; }
        public int EcontractTime { get; set; }
        public int BranchNo { get; set; }
        public string ClientId { get; set; }
        public string FundAccount { get; set; }
        public string ProdAccount { get; set; }
        public string TransAccount { get; set; }
        /// <summary>
        /// Single-character code fields like IdKind list no allowed values here, so any char is
        /// stored.
        /// </summary>
        public char IdKind { get; set; }
        public string IdNo { get; set; }
        public string ClientName { get; set; }
        public char ClientType { get; set; }
        public string ProdCode { get; set; }
        public string ProdtaNo { get; set; }
        public char SubRiskFlag { get; set; }
        public char OpEntrustWay { get; set; }
        public char ChargeType { get; set; }
        public string EcontractId { get; set; }
        public char EcontractStatus { get; set; }
        public char OfriskFlag { get; set; }
        public char TrusteeCheckStatus { get; set; }
        public char ManagerCheckStatus { get; set; }
        public string EcontractVersion { get; set; }
    }
}
