/*
 * Holds the parameters for an OTC swap contract signing request as a plain property bag on top of
 * Request, and hands the user given at construction straight to the base constructor. Every
 * property is a backing field whose getter and setter return and store the value unchanged.
 * Nothing is validated or defaulted here, so callers must fill the fields before the request is
 * used.
 */
using TORREBEX.Communication;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class OTCSwapContractSignRequest : Request
    {
		public OTCSwapContractSignRequest(IUser user)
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

		private char _OptExchangeType;
		public char OptExchangeType
		{
			get
			{
				return _OptExchangeType;
			}
			set
			{
				_OptExchangeType = value;
			}
		}

		private string _OptUnderlyCode;
		public string OptUnderlyCode
		{
			get
			{
				return _OptUnderlyCode;
			}
			set
			{
				_OptUnderlyCode = value;
			}
		}

		/// <summary>
		/// OccurBalance and the other amount fields are doubles stored exactly as given, so zero
		/// and negative values pass through.
		/// </summary>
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

		private double _OccurAmount;
		public double OccurAmount
		{
			get
			{
				return _OccurAmount;
			}
			set
			{
				_OccurAmount = value;
			}
		}

		private double _FixedRatio;
		public double FixedRatio
		{
			get
			{
				return _FixedRatio;
			}
			set
			{
				_FixedRatio = value;
			}
		}

		private char _EquityPosition;
		public char EquityPosition
		{
			get
			{
				return _EquityPosition;
			}
			set
			{
				_EquityPosition = value;
			}
		}

		/// <summary>
		/// BeginDate and EndDate are plain ints with no range check, and both stay 0 if never set.
		/// </summary>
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

    }
}
