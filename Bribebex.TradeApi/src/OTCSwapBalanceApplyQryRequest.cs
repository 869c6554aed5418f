using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /**
     * 互换平仓申请查询Request
     */
    public class OTCSwapBalanceApplyQryRequest : Request
    {
        /// <summary>
        /// The user goes to the base Request. Unset fields keep their defaults: null for AllotNo
        /// and PositionStr, 0 for both dates. A caller that skips a filter sends that default
        /// rather than leaving the field out.
        /// </summary>
        public OTCSwapBalanceApplyQryRequest(IUser user) : base(user)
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
		///  起始日期 & BeginDate
		/// </summary>
		public int BeginDate { get; set; }

		/// <summary>
		///  结束日期 & EndDate
		/// </summary>
		public int EndDate { get; set; }

		/// <summary>
		///  平仓申请明细号 & AllotNo
		/// </summary>
		public string AllotNo { get; set; }

		/// <summary>
		///  持仓组合 & PositionStr
		/// </summary>
		public string PositionStr { get; set; }

    }
}
