/*
 * Carries the parameters of one request on the base Request with its own FunctionNo. All five
 * properties are plain field wrappers, and only QueryType is given a starting value by the
 * constructor.
 */
namespace Bribebex.TradeApi
{
	public class SecuprtEntrustQryRequest : Request
	{
		public SecuprtEntrustQryRequest(IUser user) : base(user)
		{
			base.FunctionNo = 8042;
			// Sets '1' in place of the '\0' default, and the setter can overwrite it afterwards.
			this.QueryType = '1';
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

		public string EntrustProp
		{
			get
			{
				return this.entrustProp;
			}
			set
			{
				this.entrustProp = value;
			}
		}

		private string positionStr;

		private int requestNum;

		private string enEntrustProp;

		private char queryType;

		private string entrustProp;
	}
}
