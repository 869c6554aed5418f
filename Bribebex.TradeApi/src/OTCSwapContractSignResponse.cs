/*
 * Carries one response's values, implementing IResponse, as six read-write properties over private
 * fields; the accessors only copy values in and out, with no checks, so any field never set keeps
 * its default of 0 or null.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	public class OTCSwapContractSignResponse : IResponse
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

		string confirmArchiveNo;

		public string ConfirmArchiveNo
		{
			get { return confirmArchiveNo; }
			set { confirmArchiveNo = value; }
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
