/*
 * Carries the fields of an OTC swap contract stop application. The user passed to the constructor
 * goes to the Request base, and each property value is stored exactly as set, with no checks.
 */
using TORREBEX.Communication;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class OTCSwapContractStopApplyRequest : Request
    {
		public OTCSwapContractStopApplyRequest(IUser user)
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

		/// <summary>
		/// ApplyAmount is a double with no sign or range check, and it holds 0 until a caller sets
		/// it.
		/// </summary>
		private double _ApplyAmount;
		public double ApplyAmount
		{
			get
			{
				return _ApplyAmount;
			}
			set
			{
				_ApplyAmount = value;
			}
		}

    }
}
