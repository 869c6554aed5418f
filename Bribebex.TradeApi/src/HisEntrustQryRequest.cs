/*
 * Carries the parameters of one request on the base Request with its own FunctionNo. All
 * properties are plain field wrappers, and only QueryType gets a starting value, '1', in the
 * constructor.
 */
namespace Bribebex.TradeApi
{
	public class HisEntrustQryRequest : Request
	{
		public HisEntrustQryRequest(IUser user) : base(user)
		{
			base.FunctionNo = 206;
			// Without this assignment queryType would stay '\0'. Callers can still overwrite it
			// through the setter after construction.
			this.QueryType = '1';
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

		public string EnEntrustProp
		{
			get
			{
				return this.enEntrustProp;
			}
			set
			{
				this.enEntrustProp = value;
			}
		}

		public char QueryType
		{
			get
			{
				return this.queryType;
			}
			set
			{
				this.queryType = value;
			}
		}

		private int startDate;

		private int endDate;

		private string positionStr;

		private int requestNum;

		private string enEntrustProp;

		private char queryType;
	}
}
