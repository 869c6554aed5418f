using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /**
     * 银行卡信息查询Request
     */
    public class OTCSwapBankCardQryRequest : Request
    {
        /// <summary>
        /// The user goes to the base Request. Only the branch and password type are carried; unset,
        /// they stay null and '\0'.
        /// </summary>
        public OTCSwapBankCardQryRequest(IUser user) : base(user)
        {

        }

		/// <summary>
		///  营业部 & OpBranchNo
		/// </summary>
		public string OpBranchNo { get; set; }

		/// <summary>
		///  密码类型 & PasswordType
		/// </summary>
		public char PasswordType { get; set; }

    }
}
