/*
 * Mirrors the freeze request: an operator code and a remark, assigned after construction.
 */
namespace Bribebex.TradeApi
{
    public class OTCOperatorUnfreezeRequest : Request
    {
        public OTCOperatorUnfreezeRequest(IUser user) : base(user) { }


        /// <summary>
        /// 操作员代码
        /// </summary>
        public string OperatorNo { get; set; }
        public string OpRemark { get; set; }
    }
}
