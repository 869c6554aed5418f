/*
 * Holds the login fields for an OTC swap session as a Request property bag.
 */
using TORREBEX.Communication;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class OTCSwapLoginRequest : Request
    {
		/// <summary>
		/// Unlike the other requests, this one is built without an IUser and passes null as the
		/// base's user argument.
		/// </summary>
		public OTCSwapLoginRequest()
			: base(null)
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
		/// InputContent is a single char and AccountContent a string, and both are stored
		/// unchanged.
		/// </summary>
		private char _InputContent;
		public char InputContent
		{
			get
			{
				return _InputContent;
			}
			set
			{
				_InputContent = value;
			}
		}

		private string _AccountContent;
		public string AccountContent
		{
			get
			{
				return _AccountContent;
			}
			set
			{
				_AccountContent = value;
			}
		}

    }
}
