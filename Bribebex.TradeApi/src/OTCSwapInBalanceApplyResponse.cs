/*
 * Carries one response as five read-write properties over private fields, implementing IResponse,
 * with the same members and types as the stop-apply response above; the accessors copy values
 * without any checks.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	public class OTCSwapInBalanceApplyResponse : IResponse
	{
		int initDate;

		public int InitDate
		{
			get { return initDate; }
			set { initDate = value; }
		}

		int serialNo;

		public int SerialNo
		{
			get { return serialNo; }
			set { serialNo = value; }
		}

		string allotNo;

		public string AllotNo
		{
			get { return allotNo; }
			set { allotNo = value; }
		}

		int errorNo;

		public int ErrorNo
		{
			get { return errorNo; }
			set { errorNo = value; }
		}

		string errorInfo;

		public string ErrorInfo
		{
			get { return errorInfo; }
			set { errorInfo = value; }
		}
	}
}
