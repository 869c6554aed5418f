using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /**
     * 互换报价撤销Request
     */
    public class OTCSwapAskPriceWithdrawRequest : Request
    {
        /// <summary>
        /// The user goes to the base Request. SerialNo and InitDate default to 0 and OptquoteNo to
        /// null, so all three keep those values unless the caller sets them.
        /// </summary>
        public OTCSwapAskPriceWithdrawRequest(IUser user) : base(user)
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
		///  序列号 & SerialNo
		/// </summary>
		public int SerialNo { get; set; }

		/// <summary>
		///  请求日期 & InitDate
		/// </summary>
		public int InitDate { get; set; }

		/// <summary>
		///  报价号码 & OptquoteNo
		/// </summary>
		public string OptquoteNo { get; set; }

    }
}
