/*
 * Carries the parameters of one request on the base Request with its own FunctionNo. The three
 * properties are plain field wrappers with no checks, so the strings stay null and RequestNum
 * stays zero until they are set.
 */
namespace Bribebex.TradeApi
{
	public class SecuprtDealQryRequest : Request
	{
		public SecuprtDealQryRequest(IUser user) : base(user)
		{
			base.FunctionNo = 8041;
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

		private string positionStr;

		private int requestNum;

		private string enEntrustProp;
	}
}
