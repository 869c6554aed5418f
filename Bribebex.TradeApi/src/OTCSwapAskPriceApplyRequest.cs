using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /**
     * 互换报价申请Request
     */
    public class OTCSwapAskPriceApplyRequest : Request
    {
        /// <summary>
        /// The user goes to the base Request; this constructor sets nothing else. Every field below
        /// starts at its default until the caller sets it: null strings, '\0' chars, and 0 for the
        /// dates, OccurBalance and OccurAmount. So a quote applied for without its quantities set
        /// carries zeros.
        /// </summary>
        public OTCSwapAskPriceApplyRequest(IUser user) : base(user)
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
		///  买卖方向 & OptExchangeType
		/// </summary>
		public char OptExchangeType { get; set; }

		/// <summary>
		///  合约代码 & OptUnderlyCode
		/// </summary>
		public string OptUnderlyCode { get; set; }

		/// <summary>
		///  发生数量 & OccurBalance
		/// </summary>
		public double OccurBalance { get; set; }

		/// <summary>
		///  发生金额 & OccurAmount
		/// </summary>
		public double OccurAmount { get; set; }

		/// <summary>
		///  期/权标志(期权首选) & EquityPosition
		/// </summary>
		public char EquityPosition { get; set; }

		/// <summary>
		///  起始日期 & BeginDate
		/// </summary>
		public int BeginDate { get; set; }

		/// <summary>
		///  结束日期 & EndDate
		/// </summary>
		public int EndDate { get; set; }

    }
}
