/*
 * Carries one response's account and client details as twenty read-write properties over private
 * fields, implementing IResponse: identity, group, risk level, a begin and end pair, rights, a
 * node id, error details and a token. The accessors only copy values, so fields never set read 0
 * for ints, null for strings and '\0' for chars.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	public class OTCSwapLoginResponse : IResponse
	{
		/// <summary>
		/// PasswordType, SysStatus and OrganFlag are single chars, so each holds exactly one code
		/// character.
		/// </summary>
		char passwordType;

		public char PasswordType
		{
			get { return passwordType; }
			set { passwordType = value; }
		}

		int initDate;

		public int InitDate
		{
			get { return initDate; }
			set { initDate = value; }
		}

		char sysStatus;

		public char SysStatus
		{
			get { return sysStatus; }
			set { sysStatus = value; }
		}

		string companyName;

		public string CompanyName
		{
			get { return companyName; }
			set { companyName = value; }
		}

		string accountContent;

		public string AccountContent
		{
			get { return accountContent; }
			set { accountContent = value; }
		}

		int branchNo;

		public int BranchNo
		{
			get { return branchNo; }
			set { branchNo = value; }
		}

		string clientId;

		public string ClientId
		{
			get { return clientId; }
			set { clientId = value; }
		}

		string clientName;

		public string ClientName
		{
			get { return clientName; }
			set { clientName = value; }
		}

		int corpClientGroup;

		public int CorpClientGroup
		{
			get { return corpClientGroup; }
			set { corpClientGroup = value; }
		}

		int corpRiskLevel;

		public int CorpRiskLevel
		{
			get { return corpRiskLevel; }
			set { corpRiskLevel = value; }
		}

		/// <summary>
		/// CorpBeginDate and CorpEndDate are separate ints; the class keeps no relation between
		/// them, so any ordering is for readers to check.
		/// </summary>
		int corpBeginDate;

		public int CorpBeginDate
		{
			get { return corpBeginDate; }
			set { corpBeginDate = value; }
		}

		int corpEndDate;

		public int CorpEndDate
		{
			get { return corpEndDate; }
			set { corpEndDate = value; }
		}

		string fundAccount;

		public string FundAccount
		{
			get { return fundAccount; }
			set { fundAccount = value; }
		}

		string clientRights;

		public string ClientRights
		{
			get { return clientRights; }
			set { clientRights = value; }
		}

		char organFlag;

		public char OrganFlag
		{
			get { return organFlag; }
			set { organFlag = value; }
		}

		string cifAccount;

		public string CifAccount
		{
			get { return cifAccount; }
			set { cifAccount = value; }
		}

		int sysnodeId;

		public int SysnodeId
		{
			get { return sysnodeId; }
			set { sysnodeId = value; }
		}
		
		/// <summary>
		/// ErrorNo is a string here, while the other responses in this set use int; when unset it
		/// reads null rather than 0, so callers must compare it as text.
		/// </summary>
		string errorNo;

		public string ErrorNo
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

		string userToken;

		public string UserToken
		{
			get { return userToken; }
			set { userToken = value; }
		}

	}
}
