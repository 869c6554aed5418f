/*
 * Wraps a password change for an OTC swap account as a Request built for the given user, holding
 * the branch, the password type and the new password.
 */
using TORREBEX.Communication;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class OTCSwapModPasswordRequest : Request
    {
		public OTCSwapModPasswordRequest(IUser user)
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

		/// <summary>
		/// NewPassword is held as given, with no length or content check.
		/// </summary>
		private string _NewPassword;
		public string NewPassword
		{
			get
			{
				return _NewPassword;
			}
			set
			{
				_NewPassword = value;
			}
		}

    }
}
