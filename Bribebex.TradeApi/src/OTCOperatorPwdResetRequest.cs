/*
 * Pairs an operator code with a password string; both stay null until assigned, since the
 * constructor forwards only the user.
 */
namespace Bribebex.TradeApi
{
    public class OTCOperatorPwdResetRequest : Request
    {
        public OTCOperatorPwdResetRequest(IUser user) : base(user) { }


        /// <summary>
        /// 操作员代码
        /// </summary>
        public string OperatorNo { get; set; }
        /// <summary>
        /// 操作员操作密码
        /// </summary>
        public string OpPassword { get; set; }
    }
}
