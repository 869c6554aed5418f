/*
 * Names the operator to act on and a remark; only the user reaches the base constructor.
 */
namespace Bribebex.TradeApi
{
    public class OTCOperatorFreezeRequest : Request
    {
        public OTCOperatorFreezeRequest(IUser user) : base(user) { }


        /// <summary>
        /// 操作员代码
        /// </summary>
        public string OperatorNo { get; set; }
        public string OpRemark { get; set; }
    }
}
