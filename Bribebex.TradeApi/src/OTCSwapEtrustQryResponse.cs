/*
 * Carries one row of query results as twelve read-write properties over private fields,
 * implementing IResponse. The accessors copy values without any checks. Unlike the other responses
 * in this set, it has no ErrorNo or ErrorInfo members.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	public class OTCSwapEtrustQryResponse : IResponse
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

		string swapcompactNo;

		public string SwapcompactNo
		{
			get { return swapcompactNo; }
			set { swapcompactNo = value; }
		}

		string confirmArchiveNo;

		public string ConfirmArchiveNo
		{
			get { return confirmArchiveNo; }
			set { confirmArchiveNo = value; }
		}

		int businessFlag;

		public int BusinessFlag
		{
			get { return businessFlag; }
			set { businessFlag = value; }
		}

		/// <summary>
		/// Held as a string, so any arithmetic on it needs the caller to parse it first.
		/// </summary>
		string equityPosition;

		public string EquityPosition
		{
			get { return equityPosition; }
			set { equityPosition = value; }
		}

		string optorderStatus;

		public string OptorderStatus
		{
			get { return optorderStatus; }
			set { optorderStatus = value; }
		}

		/// <summary>
		/// A single char; if never assigned it reads as '\0', not as a blank or a digit.
		/// </summary>
		char optExchangeType;

		public char OptExchangeType
		{
			get { return optExchangeType; }
			set { optExchangeType = value; }
		}

		string optUnderlyCode;

		public string OptUnderlyCode
		{
			get { return optUnderlyCode; }
			set { optUnderlyCode = value; }
		}

		string optUnderlyName;

		public string OptUnderlyName
		{
			get { return optUnderlyName; }
			set { optUnderlyName = value; }
		}

		/// <summary>
		/// Kept as an opaque string; the class neither builds it nor splits it into parts.
		/// </summary>
		string positionStr;

		public string PositionStr
		{
			get { return positionStr; }
			set { positionStr = value; }
		}
	}
}
