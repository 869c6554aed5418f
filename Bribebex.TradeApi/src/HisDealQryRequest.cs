/*
 * Carries the parameters of one request on the base Request with its own FunctionNo. Every
 * property is a plain field wrapper that accepts any value without checks, including null or
 * negative values.
 */
namespace Bribebex.TradeApi
{
	public class HisDealQryRequest : Request
	{
		public HisDealQryRequest(IUser user) : base(user)
		{
			base.FunctionNo = 207;
		}

		public int StartDate
		{
			get
			{
				return this.startDate;
			}
			set
			{
				this.startDate = value;
			}
		}

		public int EndDate
		{
			get
			{
				return this.endDate;
			}
			set
			{
				this.endDate = value;
			}
		}

		public string PositionStr
		{
			get
			{
				return this.positionStr;
			}
			set
			{
				this.positionStr = value;
			}
		}

		public int RequestNum
		{
			get
			{
				return this.requestNum;
			}
			set
			{
				this.requestNum = value;
			}
		}

		public string StockCode
		{
			get
			{
				return this.stockCode;
			}
			set
			{
				this.stockCode = value;
			}
		}

		/// <summary>
		/// Unset fields stay at their defaults: 0 for the dates and the count, and null for the
		/// strings.
		/// </summary>
		private int startDate;

		private int endDate;

		private string positionStr;

		private int requestNum;

		private string stockCode;
	}
}
