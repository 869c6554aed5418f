namespace Bribebex.TradeApi
{
    /// <summary>
    /// 直销复核请求
    /// </summary>
    public class OTCDirectAuditRequest : Request
    {
        public OTCDirectAuditRequest(IUser user) : base(user)
        {
        }

        public int DirectNo { get; set; }

        public int InitDate { get; set; }

        public string OperatorNo { get; set; }

        public string OpPassword { get; set; }

        public string OpRemark { get; set; }

        public char AuditFlag { get; set; }

        public string BizSerialNo { get; set; }

        public char ExamineType { get; set; }

        public char OpFlag { get; set; }

        public string Remark { get; set; }
    }
}
