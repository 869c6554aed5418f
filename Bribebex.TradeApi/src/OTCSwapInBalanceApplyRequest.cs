/*
 * Collects the inputs for an OTC swap balance-in application: bank account details, an amount and
 * a remark. It builds on a Request that receives the caller's user, and its properties are plain
 * stored values with no validation.
 */
using TORREBEX.Communication;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class OTCSwapInBalanceApplyRequest : Request
    {
		public OTCSwapInBalanceApplyRequest(IUser user)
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

		/// <summary>
		/// Remark and the other string fields stay null unless set, and no default or trimming is
		/// applied.
		/// </summary>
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
