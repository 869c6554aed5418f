/*
 * Gathers the fields for an OTC swap balance-out application on a Request that takes the caller's
 * user. It mirrors the balance-in request but adds a settlement date, and every property stores
 * and returns its value with no checks.
 */
using TORREBEX.Communication;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class OTCSwapOutBalanceApplyRequest : Request
    {
		public OTCSwapOutBalanceApplyRequest(IUser user)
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

		private string _BankAccount;
		public string BankAccount
		{
			get
			{
				return _BankAccount;
			}
			set
			{
				_BankAccount = value;
			}
		}

		private string _BankAccountName;
		public string BankAccountName
		{
			get
			{
				return _BankAccountName;
			}
			set
			{
				_BankAccountName = value;
			}
		}

		/// <summary>
		/// SettleDate is an int rather than a date type, so any integer is accepted, and a request
		/// that never sets it carries 0.
		/// </summary>
		private int _SettleDate;
		public int SettleDate
		{
			get
			{
				return _SettleDate;
			}
			set
			{
				_SettleDate = value;
			}
		}

		private double _OccurBalance;
		public double OccurBalance
		{
			get
			{
				return _OccurBalance;
			}
			set
			{
				_OccurBalance = value;
			}
		}

		private string _Remark;
		public string Remark
		{
			get
			{
				return _Remark;
			}
			set
			{
				_Remark = value;
			}
		}

    }
}
