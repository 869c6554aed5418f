/*
 * Describes a query over OTC swap records by contract number, archive number and an int date
 * range, built on Request with the given user passed to its base. Each property simply stores and
 * returns its value.
 */
using TORREBEX.Communication;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class OTCSwapEtrustQryRequest : Request
    {
		public OTCSwapEtrustQryRequest(IUser user)
			: base(user)
		{
		}

		private string _OpBranchNo;
		public string OpBranchNo
		{
			get
			{
				return _OpBranchNo;
			}
			set
			{
				_OpBranchNo = value;
			}
		}

		private char _PasswordType;
		public char PasswordType
		{
			get
			{
				return _PasswordType;
			}
			set
			{
				_PasswordType = value;
			}
		}

		private string _SwapcompactNo;
		public string SwapcompactNo
		{
			get
			{
				return _SwapcompactNo;
			}
			set
			{
				_SwapcompactNo = value;
			}
		}

		private string _ConfirmArchiveNo;
		public string ConfirmArchiveNo
		{
			get
			{
				return _ConfirmArchiveNo;
			}
			set
			{
				_ConfirmArchiveNo = value;
			}
		}

		private int _BeginDate;
		public int BeginDate
		{
			get
			{
				return _BeginDate;
			}
			set
			{
				_BeginDate = value;
			}
		}

		private int _EndDate;
		public int EndDate
		{
			get
			{
				return _EndDate;
			}
			set
			{
				_EndDate = value;
			}
		}

		/// <summary>
		/// PositionStr is kept as an opaque string that nothing here reads or builds, and it is
		/// null until a caller sets it.
		/// </summary>
		private string _PositionStr;
		public string PositionStr
		{
			get
			{
				return _PositionStr;
			}
			set
			{
				_PositionStr = value;
			}
		}

    }
}
