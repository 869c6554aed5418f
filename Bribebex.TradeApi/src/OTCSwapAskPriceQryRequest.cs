using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /**
     * 互换报价查询Request
     */
    public class OTCSwapAskPriceQryRequest : Request
    {
        /// <summary>
        /// The user goes to the base Request. Unset filters keep their defaults: null for
        /// OptUnderlyCode and PositionStr, 0 for both dates and '\0' for PasswordType. Callers must
        /// set each filter they mean to apply.
        /// </summary>
        public OTCSwapAskPriceQryRequest(IUser user) : base(user)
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
		///  合约代码 & OptUnderlyCode
		/// </summary>
		public string OptUnderlyCode { get; set; }

		/// <summary>
		///  起始日期 & BeginDate
		/// </summary>
		public int BeginDate { get; set; }

		/// <summary>
		///  结束日期 & EndDate
		/// </summary>
		public int EndDate { get; set; }

		/// <summary>
		///  持仓组合 & PositionStr
		/// </summary>
		public string PositionStr { get; set; }

    }
}
