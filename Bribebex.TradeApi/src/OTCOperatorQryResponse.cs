/*
 * Carries the fields of one OTC operator query reply on top of the base Response, as plain
 * settable properties with no logic or validation.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Status and kind are single char codes, so they default to '\0' when unset.
    /// </summary>
    public class OTCOperatorQryResponse:Response
    {

        //操作员编码

        public string OperatorNo { get; set;}

        //操作员姓名

        public string OperatorName { get; set;}

        //操作员类型

        public char OperatorKind { get; set;}

        //操作员状态

        public char OperStatus { get; set;}

    
        /// <summary>
        /// Sets nothing, so strings start null and InitDate zero until a caller fills them.
        /// </summary>
        public OTCOperatorQryResponse()
        {
        }
        public int InitDate { get; set; }
        public string AccountCode { get; set; }
        public string AssetNo { get; set; }
        public string AgencyNo { get; set; }
        public char OtcOpType { get; set; }
        public string OperatorPermission { get; set; }
        /// <summary>
        /// Stored separately from OperatorNo; setting one leaves the other unchanged.
        /// </summary>
        public string OperatorCode { get; set; }
        /// <summary>
        /// Stored separately from OperStatus; the two are never synced.
        /// </summary>
        public char OperatorStatus { get; set; }
        public char HaveReadRly { get; set; }
        public string EmployeeCode { get; set; }
        public string RealTraderCode { get; set; }
        public string Remark { get; set; }
    }
}
