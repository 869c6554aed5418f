/*
 * Carries the parameters of one request: the constructor passes the user to the base Request and
 * sets FunctionNo, and callers then fill the properties, each of which stores its value unchanged
 * in a private field.
 */
using Bribebex.TradeApi;

namespace Bribebex.TradeApi
{
	public class HisCapitalFlowQryRequest : Request
	{
		public HisCapitalFlowQryRequest(IUser user) : base(user)
		{
			base.FunctionNo = 110;
		}

		public string MoneyType
		{
			get
			{
				return this.moneyType;
			}
			set
			{
				this.moneyType = value;
			}
		}

		public int BeginDate
		{
			get
			{
				return this.beginDate;
			}
			set
			{
				this.beginDate = value;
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

		/// <summary>
		/// Fields left unset keep the C# defaults, which are null for the strings and zero for the
		/// ints.
		/// </summary>
		private string moneyType;

		private int beginDate;

		private int endDate;

		private string positionStr;

		private int requestNum;
	}
}
