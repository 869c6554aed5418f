using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /**
     * 互换交易人资产查询Request
     */
    public class OTCSwapAssetQryRequest : Request
    {
        /// <summary>
        /// The user goes to the base Request. Only the branch and password type are carried; unset,
        /// they stay null and '\0'.
        /// </summary>
        public OTCSwapAssetQryRequest(IUser user) : base(user)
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
