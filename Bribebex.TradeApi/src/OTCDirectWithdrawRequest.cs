namespace Bribebex.TradeApi
{
    /// <summary>
    /// 直销撤单请求
    /// </summary>
    public class OTCDirectWithdrawRequest : Request
    {
        public OTCDirectWithdrawRequest(IUser user) : base(user)
        {
        }

        public int DirectNo { get; set; }

        public int InitDate { get; set; }

        public string OperatorNo { get; set; }

        public string OpPassword { get; set; }

        public string OpRemark { get; set; }

        public string OrderNo { get; set; }

        public char WithdrawType { get; set; }
    }
}
