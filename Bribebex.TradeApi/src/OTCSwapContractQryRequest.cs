using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /**
     * 互换合约查询Request
     */
    public class OTCSwapContractQryRequest : Request
    {
        /// <summary>
        /// The user goes to the base Request. Every filter is optional here. The string filters
        /// default to null, while OptExchangeType and PasswordType default to '\0' rather than to a
        /// real direction or type. EnSwapcompactStatus is a plain string, so any status format
        /// passes through without a check.
        /// </summary>
        public OTCSwapContractQryRequest(IUser user) : base(user)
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

		/// <summary>
		///  互换合同编号 & SwapcompactNo
		/// </summary>
		public string SwapcompactNo { get; set; }

		/// <summary>
		///  确认书编号 & ConfirmArchiveNo
		/// </summary>
		public string ConfirmArchiveNo { get; set; }

		/// <summary>
		///  买卖方向 & OptExchangeType
		/// </summary>
		public char OptExchangeType { get; set; }

		/// <summary>
		///  合约代码 & OptUnderlyCode
		/// </summary>
		public string OptUnderlyCode { get; set; }

		/// <summary>
		///  合同状态_EN & EnSwapcompactStatus
		/// </summary>
		public string EnSwapcompactStatus { get; set; }

		/// <summary>
		///  持仓组合 & PositionStr
		/// </summary>
		public string PositionStr { get; set; }

    }
}
