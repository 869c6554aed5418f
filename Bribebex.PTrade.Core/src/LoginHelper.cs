/*
 * Logs users into the trading counters for securities, credit, options, swaps, OTC swaps, OTC
 * operators and futures, and records each session in the shared Global object and the user
 * configuration. Each public login builds a request from settings and machine details, calls the
 * matching API, maps the response into a user object and runs the optional checks that are
 * switched on (account level, id number, appropriateness, agreements). It then registers the user,
 * persists it through a Save method and publishes a UserLoginMessage. CheckUser blocks its caller
 * on a background auto-login that replays the accounts saved under the securities account group,
 * and HandleAutoLoginResult reports the outcome. Several paths read Global.SecuUser: the group and
 * relation checks, the id-number checks and the credit, option, futures and non-swap-mode swap
 * Save methods. Those paths therefore expect a securities user to be logged in first.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
	public static class LoginHelper
	{
		/// <summary>
		/// The static fields up to isCheckUserGroup are read once, at type initialization, so later
		/// changes to those settings are not seen by this class. An exception here, such as a
		/// failed cast from IoC, turns into a TypeInitializationException on every later use of
		/// LoginHelper.
		/// </summary>
		private static readonly Global Global = (Global)IoC.Get<IGlobal>(null);
		private static readonly char opEntrustWaySecu = SettingService.Read<char>("System/OpEntrustWay/Secu");
		private static readonly char opEntrustWayCredit = SettingService.Read<char>("System/OpEntrustWay/Credit");
		/// <summary>
		/// Extra text that StationHelper.GetOpStation adds to the op station of securities and
		/// credit logins. Option, OTC operator and futures logins pass null instead.
		/// </summary>
		private static readonly string EntrustExtra = SettingService.Read<string>("System/OpStationFormat/EntrustExtra");
		private static readonly string securityInfo = SettingService.Read<string>("DefaultConfig/SecurityInfo");
		private static readonly string clientInfo = SettingService.Read<string>("DefaultConfig/ClientInfo");
		/// <summary>
		/// When false, the user token from the response is dropped in favor of an empty string. The
		/// node-type blocks after each user is built can still set it back from the response.
		/// </summary>
		private static readonly bool isSupportUserToken = SettingService.Read<bool>("DefaultConfig/IsSupportUserToken");
		private static readonly bool isCheckAccountRelation = SettingService.Read<bool>("DefaultConfig/IsCheckAccountRelation");
		/// <summary>
		/// This only drives IsEncode in SecuLogin. The Base64 step on the password, and IsEncode in
		/// CreditLogin and OptionLogin, follow Global.IsEncryPW instead.
		/// </summary>
		private static readonly bool isEncrpyPW = SettingService.Read<bool>("DefaultConfig/IsEncryPW");
		/// <summary>
		/// Read by CreditLogin and OptionLogin. When set, the fund account must appear in the
		/// securities user's group query before any login request is sent.
		/// </summary>
		private static readonly bool isCheckUserGroup = SettingService.Read<bool>("DefaultConfig/IsCheckUserGroup");
		/// <summary>
		/// Native helpers used only by FUTUUFTLogin. The result strings come back through
		/// StringBuilder buffers, and each ref length receives how many characters of that buffer
		/// are valid.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("Libs\\HsFutuSystemInfo.dll", EntryPoint = "alnonex_encrypt")]
		private static extern int AlnonexEncrypt(string inString, int inLength, StringBuilder outString, ref int outLength, string key);
		[System.Runtime.InteropServices.DllImport("Libs\\HsFutuSystemInfo.dll", EntryPoint = "alnonex_getsysteminfo")]
		private static extern int AlnonexGetSystemInfo(StringBuilder sbSysInfo, ref int iSysInfoLen, StringBuilder sbSysInfoIntegrity, ref int iSysInfoIntegrityLen);
		[System.Runtime.InteropServices.DllImport("Libs\\HsFutuSystemInfo.dll", EntryPoint = "alnonex_getdetailerror")]
		private static extern bool AlnonexGetDetailError(string pszSysInfoIntegrity, StringBuilder sbDetailInfo, ref int iDetailInfoLen);
		/// <summary>
		/// Used only by CTPLogin. The native function fills the byte array and sets len to the
		/// number of bytes written, and its return value is 0 on the success path that the caller
		/// checks for.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("Libs\\CTPAPI\\WinDataCollect.dll", EntryPoint = "?CTP_GetSystemInfo@@YAHPEADAEAH@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
		private static extern int CTPGetSystemInfo([System.Runtime.InteropServices.Out] byte[] pSystemInfo, ref int len);
		/// <summary>
		/// Cached connections. optionT2DataHandler is rebuilt whenever it is null or reports not
		/// Connected. oTCT2DataHandler is built once and then always returned as is.
		/// </summary>
		private static TORREBEX.Communication.T2DataHandler optionT2DataHandler;
		private static TORREBEX.Communication.T2DataHandler oTCT2DataHandler;
		/// <summary>
		/// Returns the Key of every UserList entry whose "type" attribute equals
		/// userType.ToString(), which is the form SaveLoginUser and SaveLoginSwapUser write. When
		/// UserList is missing from the user config, the result is an empty list rather than null.
		/// </summary>
		public static List<string> ReadLoginUsers(UserType userType)
		{
			var item = Global.UserConfig.GetItem("UserList");
			if (item != null)
			{
				return (from i in item.Items
						where i.GetAttribute("type") == userType.ToString()
						select i.Key).ToList();
			}
			return new List<string>();
		}
		/// <summary>
		/// Reads NeedUserAttribute from the plugin's own type (inherit is false). A plugin without
		/// it needs no login and gets UserType.None; otherwise CheckUser decides what is still
		/// missing.
		/// </summary>
		public static UserType CheckPlugin(IPlugin plugin)
		{
			var needUserAttribute = plugin.GetType().GetCustomAttributes(typeof(NeedUserAttribute), false).Cast<NeedUserAttribute>().FirstOrDefault();
			if (needUserAttribute == null)
			{
				return UserType.None;
			}
			return CheckUser(needUserAttribute.UserType);
		}
		/// <summary>
		/// Returns the user type that still has to be logged in, or None when nothing more is
		/// needed. The flags are checked in the order Futu, Option, Credit, Swap, and the first
		/// requested flag whose Global user already exists ends the check with None. Otherwise an
		/// auto-login is attempted and HandleAutoLoginResult turns its reply into the return value.
		/// </summary>
		public static UserType CheckUser(UserType userType)
		{
			if (userType == UserType.None)
			{
				return UserType.None;
			}
			if (userType.HasFlag(UserType.Futu) && Global.FutuUser != null)
			{
				return UserType.None;
			}
			if (userType.HasFlag(UserType.Option) && Global.OptionUser != null)
			{
				return UserType.None;
			}
			if (userType.HasFlag(UserType.Credit) && Global.CreUser != null)
			{
				return UserType.None;
			}
			if (userType.HasFlag(UserType.Swap) && Global.SwapUser != null)
			{
				return UserType.None;
			}
			// Starts as an empty Reply. If HandleAutoLogin throws, the finally block still
			// releases the wait and this default reply reaches HandleAutoLoginResult.
			var result = new Bribebex.TradeApi.Reply();
			using (var evt = new AutoResetEvent(false))
			{
				// The auto-login runs on a pool thread with ConfigureAwait(false), so its
				// continuations never need the caller's context. Meanwhile the caller stays
				// blocked in WaitOne until the finally block signals the event.
				Task.Run(async () =>
				{
					try
					{
						result = await HandleAutoLogin(userType).ConfigureAwait(false);
					}
					finally
					{
						evt.Set();
					}
				});
				evt.WaitOne();
			}
			// The event is disposed by now, and result holds whatever reply the task stored before
			// signalling.
			return HandleAutoLoginResult(userType, result);
		}
		public static async Task<Reply> SecuLogin(string fundAccount, string password, string managerNo, int systemNo = 0, bool isMulti = false, bool agreementFlag = true)
		{
			// Replaces the password with the Base64 of its Encoding.Default bytes; for example
			// "abc" becomes "YWJj". Everything after this step, including the quota check, the
			// request and the stored user, sees the encoded form. SaveCreditUser and
			// SaveOptionUser undo it before persisting.
			if (Global.IsEncryPW)
			{
				byte[] bytes = Encoding.Default.GetBytes(password);
				password = Convert.ToBase64String(bytes);
			}
			// In XC mode the system number is always sent as 0, whatever the caller passed.
			if (UfxCallback.IsXCMode)
			{
				systemNo = 0;
			}
			// For a single (non-multi) login of an account known to QuotaDistributionService, the
			// entered password (already encoded above) must equal the stored pwd. The returned
			// code is then sent to the server in its place, so the server never sees the typed
			// password for such accounts.
			if (!isMulti && QuotaDistributionService.CheckAccount(fundAccount, out string code, out string pwd))
			{
				if (password != pwd)
				{
					return new Bribebex.TradeApi.Reply(-1, "账号或密码错误！");
				}
				password = code;
			}
			// '0' is the asset property passed for securities when the station format is built.
			// The format is also kept on the user as OpStationFormat.
			var opStationFormat = await StationHelper.GetOpStationFormat(fundAccount, '0').ConfigureAwait(false);
			var opStation = StationHelper.GetOpStation(opStationFormat, UserType.Secu, null, EntrustExtra);
			// IsEncode is "2" when isEncrpyPW is set and "0" otherwise. ClientGuid is a fresh Guid
			// per attempt and is copied onto the user below.
			var request = new LoginRequest
			{
				OpEntrustWay = opEntrustWaySecu,
				OpStation = opStation,
				FundAccount = fundAccount,
				Password = password,
				ClientIP = AppEnvironment.GetRealIP(),
				ClientMAC = AppEnvironment.GetMac(':'),
				DiskSerial = AppEnvironment.DiskSerialNumber,
				SecurityInfo = securityInfo,
				ClientVersion = AppEnvironment.AppVersion,
				ClientGuid = Guid.NewGuid().ToString(),
				ClientInfo = clientInfo,
				ClientMD5 = AppEnvironment.MD5,
				ManagerNo = managerNo,
				IsEncode = isEncrpyPW ? "2" : "0",
				SystemNo = systemNo,
				ClientRemark = GetClientRemark()
			};
			var authSettings = SettingService.ReadCurrentTradeGroup();
			// The three authorization fields are sent only when the current trade group has a
			// non-empty authorization_id. Otherwise they keep their request defaults.
			if (!string.IsNullOrEmpty(authSettings.GetAttribute("authorization_id")))
			{
				request.AuthOrizationId = authSettings.GetAttribute("authorization_id");
				request.AppId = authSettings.GetAttribute("app_id");
				request.AuthOrizeCode = authSettings.GetAttribute("authorize_code");
			}
			// AGW credentials come from the user config item AGWAccountConfig, and its stored
			// password is decrypted with LicenseHelper before it is sent.
			if (SettingService.Read<bool>("System/LoginSetting/IsEnableAGWConfig"))
			{
				var agwUserConfig = Global.UserConfig.GetItem("AGWAccountConfig");
				if (agwUserConfig != null)
				{
					request.AGWAccount = agwUserConfig.GetAttribute("account");
					request.AGWPassword = Bribebex.License.LicenseHelper.Decrypt(agwUserConfig.GetAttribute("password"));
				}
			}
			// A new API instance is made per login, either PTradeApi or UFTApi depending on
			// System/EnablePTrade. On success it becomes user.Api, so all later trading for this
			// user goes through it.
			var api = CreateSecuApi();
			var reply = await api.Login(request).ConfigureAwait(false);
			if (!reply.HasError)
			{
				var response = reply.Response;
				// A non-empty message from ValidAccountLevel turns a successful server login into
				// an error. The method returns before any user object is built or registered.
				var errorMessage = ValidAccountLevel(response);
				if (!string.IsNullOrEmpty(errorMessage))
				{
					reply.SetError(errorMessage);
					return reply;
				}
				// SysnodeId comes from the caller's systemNo in cloud-unity mode and from the
				// response otherwise. Password is the value actually sent, so it may be the Base64
				// form or the quota code.
				var user = new SecuUser
				{
					InitDate = response.InitDate,
					ClientId = response.ClientId,
					ClientName = response.ClientName,
					FundAccount = response.FundAccount,
					CorpEndDate = response.CorpEndDate,
					UserToken = isSupportUserToken ? response.UserToken : string.Empty,
					BranchNo = response.BranchNo,
					Password = password,
					OpStationFormat = opStationFormat,
					OpStation = response.OpStation,
					OpEntrustWay = response.OpEntrustWay,
					AssetProp = response.AssetProp,
					SysnodeId = UfxCallback.IsCloudUnityMode ? systemNo : response.SysnodeId,
					NodeType = (NodeType)response.NodeType,
					OrganFlag = response.OrganFlag,
					Api = api,
					ClientRights = response.ClientRights,
					ClientGuid = request.ClientGuid,
					ClientInfo = request.ClientInfo,
					ClientIP = request.ClientIP,
					ClientMAC = request.ClientMAC,
					DiskSerial = request.DiskSerial,
					SecurityInfo = request.SecurityInfo,
					ClientVersion = request.ClientVersion,
					ClientMD5 = request.ClientMD5,
					IsEncode = request.IsEncode,
					IsTwoHub = response.IsTwoHub,
					ParttionId = response.ParttionId,
					SysVersionNo = response.SysVersionNo,
					QuantServerId = response.QuantServerId,
					IsWeakPwdCheck = response.WeakPwdCheckFlag == '1'
				};
				// For these node types the response token is kept even when isSupportUserToken is
				// false.
				if (user.NodeType == NodeType.NormalUser || user.NodeType == NodeType.StockHolderAgent || user.NodeType == NodeType.EConsultingAgent || user.NodeType == NodeType.FofAgent || user.NodeType == NodeType.CreditAgent || user.NodeType == NodeType.BrokerMoveUser || user.NodeType == NodeType.HftUser)
				{
					user.UserToken = response.UserToken;
				}
				user.Api.ClientName = user.ClientName;
				// Challenge(false) runs before LoadData here and in CreditLogin, while
				// OptionO32Login and CreditTradeXLogin call LoadData first.
				user.Challenge(false);
				user.LoadData();
				// The abnormal-behavior risk settings are initialized only for the primary login
				// and only outside XC mode.
				if (!UfxCallback.IsXCMode && !isMulti)
				{
					await AbnormalBehaviorRiskService.InitSettingInfos(user).ConfigureAwait(false);
				}
				// For an extra (multi) securities account, the id number of stock account "1" must
				// match that of the already logged-in Global.SecuUser. Both values are fetched
				// through each user's TradeData.
				if (isMulti && SettingService.Read<bool>("DefaultConfig/IsCheckAccountIdNo"))
				{
					var stockAccountIdNo = await user.TradeData.GetStockAccountIdNo("1").ConfigureAwait(false);
					var subscribeAccountIdNo = await Global.SecuUser.TradeData.GetStockAccountIdNo("1").ConfigureAwait(false);
					if (stockAccountIdNo != subscribeAccountIdNo)
					{
						reply.SetError("登录账户和当前账户身份信息不一致，禁止登录！");
						return reply;
					}
				}
				// When enabled, the appropriateness query must succeed, and its CorpEndDate
				// overwrites the one taken from the login response.
				if (SettingService.Read<bool>("DefaultConfig/EnableApproprateCheck"))
				{
					var appropriateCheckReply = await api.QueryAppropriateEnjoy(new AppropriateEnjoyQryRequest(user)).ConfigureAwait(false);
					if (appropriateCheckReply.HasError)
					{
						return appropriateCheckReply;
					}
					user.CorpRiskLevel = appropriateCheckReply.Response.CorpRiskLevel;
					user.ProfFlag = appropriateCheckReply.Response.ProfFlag;
					user.CorpEndDate = appropriateCheckReply.Response.CorpEndDate;
				}
				// AgreementCheck may block on a dialog. When it returns the agreement query reply
				// itself (for example with agreementFlag false), the rows are attached to the
				// login response so HandleAutoLoginResult can show them later.
				var agreementCheckReply = await AgreementCheck(user, agreementFlag).ConfigureAwait(false);
				if (agreementCheckReply.HasError)
				{
					return agreementCheckReply;
				}
				if (agreementCheckReply is Bribebex.TradeApi.Reply<AgreementInfoQryResponse> multResp)
				{
					reply.Response.AgreementInfos = multResp.Result;
				}
				// Every successful securities login, multi or not, is added to
				// MultiAccountService. Only a primary login becomes Global.SecuUser, is saved to
				// config and triggers the UserLoginMessage.
				MultiAccountService.AddUser(UserType.Secu, user);
				if (!isMulti)
				{
					Global.SecuUser = user;
					Global.SecuUsers.Add(user);
					SaveSecuUser(user);
					NotifyUserLogin(UserType.Secu);
				}
				// The weak-password check runs after the user is already registered and announced.
				// Only the returned reply carries the error, after the password-change dialog has
				// been shown.
				if (user.IsWeakPwdCheck && !Global.PasswordForceUpdateInfo.IsValidAlphanumeric(user.Password))
				{
					//强制密码链接
					PasswordForceUpdate(UserType.Secu, user.FundAccount);
					reply.SetError("密码校验不通过，无法登录！");
				}
			}
			else
			{
				// On a failed login, terminal notices of publish type '1' for this fund account
				// are queried. If that query fails, the original login reply is returned after
				// logging its error info.
				var noticeReq = new TerminalNoticeQryRequest
				{
					NoticePublishType = '1',
					FundAccount = request.FundAccount,
					AssetProp = '0'
				};
				var noticeRpl = await api.QueryTerminalNotice(noticeReq).ConfigureAwait(false);
				if (noticeRpl.HasError)
				{
					UcfContext.LogDebug(reply.ErrorInfo, "初始化终端公告");
					return reply;
				}
				var notices = noticeRpl.Result;
				// Any notices returned are handed to the TerminalNoticeQueryViewModel plugin and
				// shown modally. The login error reply is still what the caller receives.
				if (notices.Count() > 0)
				{
					var p = IoC.Get<IPlugin>("TerminalNoticeQueryViewModel");
					p.UpdateParam(notices);
					IoC.Get<WindowManager>().ShowDialog(p);
				}
			}
			return reply;
		}
		/// <summary>
		/// Unlike SecuLogin, a primary credit login first looks for a credit user already held by
		/// MultiAccountService. If one is found it is reused without contacting the server, and the
		/// method returns the empty reply created below as success.
		/// </summary>
		public static async Task<Reply> CreditLogin(string fundAccount, string password, bool isMulti = false, bool agreementFlag = true, int systemNo = 0)
		{
			// If the group query itself fails, the check is skipped and the login goes on. Only a
			// successful query that lacks this fund account rejects it.
			if (isCheckUserGroup)
			{
				// 检测信用即期权账号是否同组
				var userGroupRpl = await Global.SecuUser.Api.UserGroupAccountQry(new UserGroupAccountQryRequest(Global.SecuUser)).ConfigureAwait(false);
				if (!userGroupRpl.HasError && userGroupRpl.Result.FirstOrDefault(a => a.FundAccount == fundAccount) == null)
				{
					return new Reply(999, "该账号与证券主账号不是同一组，请更换账号登录！");
				}
			}
			if (UfxCallback.IsXCMode)
			{
				systemNo = 0;
			}
			// The same Encoding.Default plus Base64 step as SecuLogin, done after the group check,
			// so the cached-user comparison below compares encoded forms.
			if (Global.IsEncryPW)
			{
				byte[] bytes = Encoding.Default.GetBytes(password);
				password = Convert.ToBase64String(bytes);
			}
			// An empty success reply. It is what the cached-user path returns, and it is replaced
			// by the server reply on the fresh-login path.
			var reply = new Bribebex.TradeApi.Reply<LoginResponse>();
			var user = (CreUser)MultiAccountService.GetUser(UserType.Credit, fundAccount);
			// The cached user's stored password must equal the encoded input. With
			// isCheckAccountRelation on, its ClientId must also equal the securities user's
			// ClientId.
			if (!isMulti && user != null)
			{
				if (user.Password != password)
				{
					return new Reply(999, "账号或密码错误!");
				}
				if (isCheckAccountRelation && user.ClientId != Global.SecuUser.ClientId)
				{
					return new Reply(999, "信用账号与证券账号不匹配!");
				}
			}
			else
			{
				// '7' is used as the credit asset property both for the station format and in the
				// request.
				var opStationFormat = await StationHelper.GetOpStationFormat(fundAccount, '7').ConfigureAwait(false);
				var opStation = StationHelper.GetOpStation(opStationFormat, UserType.Credit, null, EntrustExtra);
				var request = new LoginRequest
				{
					OpEntrustWay = opEntrustWayCredit,
					OpStation = opStation,
					FundAccount = fundAccount,
					Password = password,
					AssetProp = '7',
					ClientIP = AppEnvironment.GetRealIP(),
					ClientMAC = AppEnvironment.GetMac(':'),
					DiskSerial = AppEnvironment.DiskSerialNumber,
					SecurityInfo = securityInfo,
					ClientVersion = AppEnvironment.AppVersion,
					ClientGuid = Guid.NewGuid().ToString(),
					ClientInfo = clientInfo,
					ClientMD5 = AppEnvironment.MD5,
					IsEncode = Global.IsEncryPW ? "2" : "0",
					SystemNo = systemNo,
					ClientRemark = GetClientRemark()
				};
				var api = CreateSecuApi();
				reply = await api.Login(request).ConfigureAwait(false);
				if (reply.HasError)
				{
					return reply;
				}
				// The relation check is skipped for multi logins, so an extra credit account may
				// belong to another client.
				if (!isMulti && isCheckAccountRelation && reply.Response.ClientId != Global.SecuUser.ClientId)
				{
					return new Reply(999, "信用账号与证券账号不匹配!");
				}
				var response = reply.Response;
				// A reply without HasError can still carry a non-zero ErrorNo and an ErrorInfo
				// text. For a primary login that text is published as a warning LoginNotice
				// instead of failing the login.
				if (!isMulti && response.ErrorNo != 0 && !string.IsNullOrEmpty(response.ErrorInfo))
				{
					IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<NotifyMessage>>().Publish(new NotifyMessage
					{
						NotificationType = NotificationType.LoginNotice,
						Icon = MessageBoxImage.Warning,
						Message = response.ErrorInfo
					});
				}
				user = new CreUser
				{
					InitDate = response.InitDate,
					ClientId = response.ClientId,
					ClientName = response.ClientName,
					FundAccount = response.FundAccount,
					CorpEndDate = response.CorpEndDate,
					UserToken = isSupportUserToken ? response.UserToken : string.Empty,
					BranchNo = response.BranchNo,
					Password = password,
					OpStationFormat = opStationFormat,
					OpStation = response.OpStation,
					OpEntrustWay = response.OpEntrustWay,
					AssetProp = response.AssetProp,
					SysnodeId = UfxCallback.IsCloudUnityMode ? systemNo : response.SysnodeId,
					NodeType = (NodeType)response.NodeType,
					OrganFlag = response.OrganFlag,
					Api = api,
					ClientRights = response.ClientRights,
					ClientGuid = request.ClientGuid,
					ClientInfo = request.ClientInfo,
					ClientIP = request.ClientIP,
					ClientMAC = request.ClientMAC,
					DiskSerial = request.DiskSerial,
					SecurityInfo = request.SecurityInfo,
					ClientVersion = request.ClientVersion,
					ClientMD5 = request.ClientMD5,
					IsEncode = request.IsEncode,
					IsWeakPwdCheck = response.WeakPwdCheckFlag == '1'
				};
				// Same token rule as SecuLogin, except that BrokerMoveUser is not in this list.
				if (user.NodeType == NodeType.NormalUser || user.NodeType == NodeType.StockHolderAgent || user.NodeType == NodeType.EConsultingAgent || user.NodeType == NodeType.FofAgent || user.NodeType == NodeType.CreditAgent || user.NodeType == NodeType.HftUser)
				{
					user.UserToken = response.UserToken;
				}
				user.Api.ClientName = user.ClientName;
				user.Challenge(false);
				user.LoadData();
				// Stock accounts are queried here, ahead of the optional id-number comparison
				// below.
				await user.TradeData.QueryStockAccount().ConfigureAwait(false);
				// Unlike SecuLogin, this comparison runs for primary and multi credit logins
				// alike.
				if (SettingService.Read<bool>("DefaultConfig/IsCheckAccountIdNo"))
				{
					var creditStockAccountIdNo = await user.TradeData.GetStockAccountIdNo("1").ConfigureAwait(false);
					var secuStockAccountIdNo = await Global.SecuUser.TradeData.GetStockAccountIdNo("1").ConfigureAwait(false);
					if (creditStockAccountIdNo != secuStockAccountIdNo)
					{
						reply.SetError("登录账户和当前账户身份信息不一致，禁止登录！");
						return reply;
					}
				}
				if (SettingService.Read<bool>("DefaultConfig/EnableApproprateCheck"))
				{
					var appropriateCheckReply = await api.QueryAppropriateEnjoy(new AppropriateEnjoyQryRequest(user)).ConfigureAwait(false);
					if (appropriateCheckReply.HasError)
					{
						return appropriateCheckReply;
					}
					user.CorpRiskLevel = appropriateCheckReply.Response.CorpRiskLevel;
					user.ProfFlag = appropriateCheckReply.Response.ProfFlag;
					user.CorpEndDate = appropriateCheckReply.Response.CorpEndDate;
				}
				var agreementCheckReply = await AgreementCheck(user, agreementFlag).ConfigureAwait(false);
				if (agreementCheckReply.HasError)
				{
					return agreementCheckReply;
				}
				if (agreementCheckReply is Bribebex.TradeApi.Reply<AgreementInfoQryResponse> multResp)
				{
					reply.Response.AgreementInfos = multResp.Result;
				}
				MultiAccountService.AddUser(UserType.Credit, user);
			}
			// Both the cached and the freshly logged-in user reach this point. A primary login
			// makes it Global.CreUser and saves it, and SaveCreditUser needs Global.SecuUser's
			// account group item to exist.
			if (!isMulti)
			{
				Global.CreUser = user;
				SaveCreditUser(user);
				NotifyUserLogin(UserType.Credit);
			}
			// As in SecuLogin, the user is already registered when the weak-password check fails.
			// Only the reply is turned into an error.
			if (user.IsWeakPwdCheck && !Global.PasswordForceUpdateInfo.IsValidAlphanumeric(user.Password))
			{
				//强制密码链接
				PasswordForceUpdate(UserType.Credit, user.FundAccount);
				reply.SetError("密码校验不通过，无法登录！");
			}
			return reply;
		}
		/// <summary>
		/// Follows the same cached-user pattern as CreditLogin. The fresh path can run over a
		/// dedicated option connection or the shared T2 connection, and any exception there is
		/// logged and returned as an error reply.
		/// </summary>
		public static async Task<Reply> OptionLogin(string fundAccount, string password, bool isMulti = false, bool agreementFlag = true)
		{
			if (isCheckUserGroup)
			{
				// 检测信用即期权账号是否同组
				var userGroupRpl = await Global.SecuUser.Api.UserGroupAccountQry(new UserGroupAccountQryRequest(Global.SecuUser)).ConfigureAwait(false);
				if (!userGroupRpl.HasError && userGroupRpl.Result.FirstOrDefault(a => a.FundAccount == fundAccount) == null)
				{
					return new Reply(999, "该账号与证券主账号不是同一组，请更换账号登录！");
				}
			}
			// Unlike SecuLogin and CreditLogin, there is no XC-mode or systemNo handling here.
			if (Global.IsEncryPW)
			{
				byte[] bytes = Encoding.Default.GetBytes(password);
				password = Convert.ToBase64String(bytes);
			}
			var reply = new Bribebex.TradeApi.Reply<LoginResponse>();
			var user = (OptionUser)MultiAccountService.GetUser(UserType.Option, fundAccount);
			if (!isMulti && user != null)
			{
				if (user.Password != password)
				{
					return new Reply(999, "账号或密码错误!");
				}
				if (isCheckAccountRelation && user.ClientId != Global.SecuUser.ClientId)
				{
					return new Reply(999, "期权账号与证券账号不匹配!");
				}
			}
			else
			{
				try
				{
					// System/OptionIndependent selects a separate counter. CreateOptionConnect
					// then supplies the cached dedicated handler; otherwise the shared
					// UcfContext.T2 is used and the station format is built against it.
					var isIndependentOption = SettingService.Read<bool>("System/OptionIndependent");
					TORREBEX.Communication.IT2DataHandler t2 = isIndependentOption ? CreateOptionConnect() : UcfContext.T2;
					var opStationFormat = await StationHelper.GetOpStationFormat(fundAccount, 'B').ConfigureAwait(false);
					var opStation = StationHelper.GetOpStation(opStationFormat, UserType.Option, t2, null);
					// 'B' above is the option asset property for the station format. The request
					// starts with only the fields common to both connection modes.
					var request = new LoginRequest
					{
						OpEntrustWay = SettingService.Read<char>("System/OpEntrustWay/Option"),
						OpStation = opStation,
						FundAccount = fundAccount,
						Password = password,
						IsEncode = Global.IsEncryPW ? "2" : "0",
					};
					Bribebex.TradeApi.IOptionApi OptionApi;
					// The shared-connection path fills the machine fields and uses
					// OptionPTradeApi. The independent path sends none of them and uses OptionApi
					// with SysNodeId read from configuration.
					if (!isIndependentOption)
					{
						request.ClientIP = AppEnvironment.GetRealIP();
						request.ClientMAC = AppEnvironment.GetMac(':');
						request.DiskSerial = AppEnvironment.DiskSerialNumber;
						request.SecurityInfo = securityInfo;
						request.ClientVersion = AppEnvironment.AppVersion;
						request.ClientGuid = Guid.NewGuid().ToString();
						request.ClientInfo = clientInfo;
						request.ClientMD5 = AppEnvironment.MD5;
						OptionApi = new OptionPTradeApi(t2);
					}
					else
					{
						OptionApi = new Bribebex.TradeApi.OptionApi(t2) { SysNodeId = SettingService.Read<int>("System/OptionIndependent/SysNodeId") };
					}
					reply = await OptionApi.Login(request).ConfigureAwait(false);
					if (reply.HasError)
					{
						// Only the option counter's own connection is closed; the shared trade connection stays open.
						if (isIndependentOption) t2.ReleaseT2DataHandler(t2);
						return reply;
					}
					if (!isMulti && isCheckAccountRelation && reply.Response.ClientId != Global.SecuUser.ClientId)
					{
						return new Reply(999, "期权账号与证券账号不匹配!");
					}
					var response = reply.Response;
					// The same warning-notice rule as CreditLogin applies for primary logins.
					if(!isMulti && response.ErrorNo != 0 && !string.IsNullOrEmpty(response.ErrorInfo))
					{
						IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<NotifyMessage>>().Publish(new NotifyMessage
						{
							NotificationType = NotificationType.LoginNotice,
							Icon = MessageBoxImage.Warning,
							Message = response.ErrorInfo
						});
					}
					user = new OptionUser
					{
						InitDate = response.InitDate,
						ClientId = response.ClientId,
						ClientName = response.ClientName,
						FundAccount = response.FundAccount,
						UserToken = isSupportUserToken ? response.UserToken : string.Empty,
						BranchNo = response.BranchNo,
						Password = password,
						OpStationFormat = opStationFormat,
						OpStation = response.OpStation,
						OpEntrustWay = response.OpEntrustWay,
						AssetProp = response.AssetProp,
						SysnodeId = response.SysnodeId,
						NodeType = (Bribebex.PBOXFAST.Infrastructure.NodeType)response.NodeType,
						Api = OptionApi
					};
					// A smaller node-type list than the securities and credit logins: only these
					// three keep the response token when isSupportUserToken is off.
					if (user.NodeType == NodeType.StockHolderAgent || user.NodeType == NodeType.FofAgent || user.NodeType == NodeType.EConsultingAgent)
					{
						user.UserToken = response.UserToken;
					}
					// Machine and client fields are copied onto the user only for the
					// shared-connection mode, where they were also sent in the request.
					if (!isIndependentOption)
					{
						user.ClientRights = response.ClientRights;
						user.ClientGuid = request.ClientGuid;
						user.ClientInfo = request.ClientInfo;
						user.ClientIP = request.ClientIP;
						user.ClientMAC = request.ClientMAC;
						user.DiskSerial = request.DiskSerial;
						user.SecurityInfo = request.SecurityInfo;
						user.ClientVersion = request.ClientVersion;
						user.ClientMD5 = request.ClientMD5;
						user.IsEncode = request.IsEncode;
					}
					// LoadData must precede the two TradeData queries, which load option stock
					// accounts and option codes before the optional id-number comparison.
					user.LoadData();
					await user.TradeData.QueryOptionStockAccount().ConfigureAwait(false);
					await user.TradeData.QueryOptionCodes().ConfigureAwait(false);
					if (SettingService.Read<bool>("DefaultConfig/IsCheckAccountIdNo"))
					{
						var optionStockAccountIdNo = await user.TradeData.GetStockAccountIdNo("1").ConfigureAwait(false);
						var secuStockAccountIdNo = await Global.SecuUser.TradeData.GetStockAccountIdNo("1").ConfigureAwait(false);
						if (optionStockAccountIdNo != secuStockAccountIdNo)
						{
							reply.SetError("登录账户和当前账户身份信息不一致，禁止登录！");
							return reply;
						}
					}
					// Challenge and the agreement check run only in shared-connection mode, so an
					// independent option login never shows an agreement dialog.
					if (!isIndependentOption)
					{
						user.Challenge(false);
						var agreementReply = await AgreementCheck(user, agreementFlag).ConfigureAwait(false);
						if (agreementReply.HasError)
						{
							return agreementReply;
						}
						if (agreementReply is Bribebex.TradeApi.Reply<AgreementInfoQryResponse> multResp)
						{
							reply.Response.AgreementInfos = multResp.Result;
						}
					}
					MultiAccountService.AddUser(UserType.Option, user);
				}
				catch (Exception ex)
				{
					// Every exception in the fresh-login path ends here. It is logged, and its
					// message becomes the reply's error.
					UcfContext.LogException(ex);
					reply.SetError(ex.Message);
					return reply;
				}
			}
			// The rest mirrors CreditLogin: a primary login becomes Global.OptionUser and is saved
			// and announced. There is no weak-password check for options.
			if (!isMulti)
			{
				Global.OptionUser = user;
				SaveOptionUser(user);
				NotifyUserLogin(UserType.Option);
			}
			return reply;
		}
		/// <summary>
		/// A first login (fristLogin) reuses the shared UcfContext.T2. Later logins build a new
		/// connection from the current swap group with isSwapConnect set, so CreateConnect picks
		/// the server from the swap-station settings.
		/// </summary>
		public static async Task<Reply> SwapLogin(string fundAccount, string password, string token = "", bool fristLogin = false)
		{
			try
			{
				// Any exception in the whole method, including connection and config lookups, is
				// caught below and returned as an error reply with code -1.
				var reply = new Bribebex.TradeApi.Reply<SwapLoginResponse>();
				IT2DataHandler t2 = null;
				if (fristLogin)
				{
					t2 = UcfContext.T2;
				}
				else
				{
					var stations = SettingService.ReadCurrentSwapGroup();
					if (stations == null)
					{
						return new Reply(999, "请先配置收益互换交易站点。");
					}
					t2 = CreateConnect(stations, null, true);
				}
				var SwapApi = new SwapApi(t2);
				var request = new SwapLoginRequest
				{
					FundAccount = fundAccount,
					Password = password,
					AssetProp = 'a',
					OpEntrustWay = SettingService.Read<char>("System/OTCIndependent/OpEntrustWay"),
					AppInfo = clientInfo,
					MacAddress = AppEnvironment.GetMac(':'),
					InternetIP = AppEnvironment.GetRealIP(),
					InternetPort = AppEnvironment.GetRealPort(t2),
					InternalIP = AppEnvironment.GetLocalIP(t2),
					CPUID = AppEnvironment.CPUSerialNumber,
					DiskId = AppEnvironment.DiskSerialNumber,
					DiskPart = AppEnvironment.DiskPartitionInfo,
					VolInfo = AppEnvironment.DiskVolumeSerialNumber,
					CpqName = AppEnvironment.HostName,
					ClientIP = AppEnvironment.GetRealIP(),
					ClientMAC = AppEnvironment.GetMac(':'),
					Token = token
				};
                reply = await SwapApi.SwapLogin(request);
                if (reply.HasError)//发起交易失败 不建立连接
                {
                    return reply;
                }
                // initDate is the trading date derived from the local clock: before 05:00 the
                // previous calendar day is used. For example, at 04:59 it is yesterday's yyyyMMdd
                // as an int, and at 05:00 it is today's. Convert.ToDateTime("05:00:00") yields
                // today at 05:00, and only its TimeOfDay is compared.
                DateTime BtimeNow = DateTime.Now;
                TimeSpan timeNow = BtimeNow.TimeOfDay;
                BtimeNow = Convert.ToDateTime("05:00:00");//设置中间时间
                int initDate;
                if (timeNow >= BtimeNow.TimeOfDay)
                {
                    BtimeNow = DateTime.Now;
                    initDate = Convert.ToInt32(BtimeNow.ToString("yyyyMMdd"));
                }
                else
                {
                    BtimeNow = DateTime.Now;
                    BtimeNow = BtimeNow.AddDays(-1);
                    initDate = Convert.ToInt32(BtimeNow.ToString("yyyyMMdd"));
                }
                var response = reply.Response;
                // In swap mode the swap account also acts as the securities user. A SecuUser is
                // built with the fund account as ClientId and ClientName and becomes
                // Global.SecuUser, so later code that reads Global.SecuUser has a user.
                if (Global.IsSwapMode)
                {
                    var user = new SecuUser
                    {
                        FundAccount = response.FundAccount,
                        UserToken = response.UserToken,
                        Password = password,
                        ClientName = response.FundAccount,
                        AssetProp = response.AssetProp,
                        Api = CreateSecuApi(),
                        ClientId = response.FundAccount,
                        InitDate = initDate
                    };
                    user.LoadData();
                    Global.SecuUser = user;
                    Global.SecuUsers.Add(user);
                }
                var swapUser = new SwapUser
                {
                    FundAccount = response.FundAccount,
                    UserToken = response.UserToken,
                    Password = password,
                    Api = SwapApi,
                    AssetProp = response.AssetProp,
                    InitDate = initDate
                };
                // swap_node_type must name a SwapNodeType member. Empty values, and names that
                // Enum.Parse rejects, both fall back to ZYUST. A missing DefaultConfig/IsSwapMode
                // item makes GetItem return null, and the resulting exception ends in the outer
                // catch.
                var swapNodeType = Global.SystemConfig.GetItem("DefaultConfig/IsSwapMode").GetAttribute("swap_node_type");
                if (!string.IsNullOrEmpty(swapNodeType))
                {
                    try
                    {
                        swapUser.SwapNodeType = (SwapNodeType)Enum.Parse(typeof(SwapNodeType), swapNodeType);
                    }
                    catch (Exception)
                    {
                        swapUser.SwapNodeType = SwapNodeType.ZYUST;
                    }
                }
                else
                {
                    swapUser.SwapNodeType = SwapNodeType.ZYUST;
                }
                swapUser.LoadData();
                // A positive PollingInterval from the server replaces the TradeData default. Zero
                // or negative keeps the default.
                if (response.PollingInterval > 0)
                {
                    swapUser.TradeData.RobinCheckInterval = response.PollingInterval;
                }
                await swapUser.TradeData.QueryCodeInfo(swapUser);
                Global.SwapUser = swapUser;
                // The token is saved only when non-empty, and HandleAutoLogin reads it back only
                // for the "ZX" node type.
                SaveSwapUser(swapUser, token);
                NotifyUserLogin(UserType.Swap);
                return reply;
            }
            catch(System.Exception ex)
            {
                UcfContext.LogException(ex);
                return new Reply(-1, ex.Message);
            }
		}
		/// <summary>
		/// Uses an OTCSwapApi created without a connection argument, and sends the swap account as
		/// AccountContent with PasswordType '2' and InputContent '0'. Nothing here catches
		/// exceptions.
		/// </summary>
		public static async Task<Reply> OTCSwapLogin(string swapAccount, string password)
		{
			var reply = new Bribebex.TradeApi.Reply<OTCSwapLoginResponse>();
			var api = new OTCSwapApi();
			var request = new OTCSwapLoginRequest
			{
				Password = password,
				AssetProp = 'a',
				OpEntrustWay = SettingService.Read<char>("System/OTCIndependent/OpEntrustWay"),
				PasswordType = '2',
				InputContent = '0',
				AccountContent = swapAccount
			};
			reply = await api.OTCSwapLogin(request);
			if (reply.HasError)
			{
				return reply;
			}
			var response = reply.Response;
			// One response fills two users: a SecuUser on a fresh securities API becomes
			// Global.SecuUser, and the OTCSwapUser keeps the OTC swap API.
			var user = new SecuUser
			{
				InitDate = response.InitDate,
				BranchNo = response.BranchNo,
				ClientId = response.ClientId,
				ClientName = response.ClientName,
				CorpRiskLevel = response.CorpRiskLevel,
				CorpEndDate = response.CorpEndDate,
				FundAccount = response.FundAccount,
				ClientRights = response.ClientRights,
				SysnodeId = response.SysnodeId,
				UserToken = response.UserToken,
				Password = password,
				Api = CreateSecuApi()
			};
			user.LoadData();
			Global.SecuUser = user;
			Global.SecuUsers.Add(user);
			var oTCSwapUser = new OTCSwapUser
			{
				InitDate = response.InitDate,
				BranchNo = response.BranchNo,
				ClientId = response.ClientId,
				ClientName = response.ClientName,
				CorpRiskLevel = response.CorpRiskLevel,
				CorpEndDate = response.CorpEndDate,
				FundAccount = response.FundAccount,
				ClientRights = response.ClientRights,
				SysnodeId = response.SysnodeId,
				UserToken = response.UserToken,
				Password = password,
				Api = api
			};
			Global.OTCSwapUser = oTCSwapUser;
			MultiAccountService.AddUser(UserType.OTCSwap, oTCSwapUser);
			SaveOTCSwapUser(oTCSwapUser);
			NotifyUserLogin(UserType.OTCSwap);
			return reply;
		}
		/// <summary>
		/// Logs the operator in through OTCApi, then performs an ordinary securities login with the
		/// fund account and password that the operator reply returns.
		/// </summary>
		public static async Task<Reply> OTCOperatorLogin(string operatorNo, string opPassword)
		{
			var api = new OTCApi
			{
				SysNodeId = 0
			};
			var opStationFormat = await StationHelper.GetOpStationFormat(operatorNo, '0').ConfigureAwait(false);
			var opStation = StationHelper.GetOpStation(opStationFormat, UserType.Secu, null, null);
			var request = new OTCOperatorLoginRequest(null)
			{
				OpEntrustWay = opEntrustWaySecu,
				OpStation = opStation,
				ClientIP = AppEnvironment.GetRealIP(),
				ClientMAC = AppEnvironment.GetMac(':'),
				DiskSerial = AppEnvironment.DiskSerialNumber,
				ClientGuid = Guid.NewGuid().ToString(),
				ClientInfo = clientInfo,
				OperatorNo = operatorNo,
				OpPassword = opPassword
			};
			var otcReply = await api.OTCOperatorLogin(request).ConfigureAwait(false);
			if (otcReply.HasError)
			{
				return otcReply;
			}
			var operatorInfo = new OTCOperator
			{
				OperatorNo = operatorNo,
				OpPassword = opPassword,
				OperatorKind = otcReply.Response.OperatorKind,
				OperatorName = otcReply.Response.OperatorName
			};
			// The operator and the direct-mode flag must be set before SecuLogin, because
			// SaveSecuUser reads them to store the operator instead of the fund account. Both are
			// cleared again if the securities login fails.
			Global.OTCOperator = operatorInfo;
			Global.IsOTCDirectMode = true;
			// The returned password goes through SecuLogin's usual steps, so it is Base64-encoded
			// when Global.IsEncryPW is set.
			var reply = await SecuLogin(otcReply.Response.FundAccount, otcReply.Response.Password, string.Empty).ConfigureAwait(false);
			if (reply.HasError)
			{
				Global.OTCOperator = null;
				Global.IsOTCDirectMode = false;
			}
			return reply;
		}
		/// <summary>
		/// Futures passwords are not Base64-encoded. Dispatch depends on the station's api_type:
		/// FUTUUFT goes to FUTUUFTLogin and any other parsed value to CTPLogin.
		/// </summary>
		public static async Task<Reply> FutuLogin(string fundAccount, string password, bool isAutoLogin = false)
		{
			Reply reply = new Reply();
			var station = SettingService.ReadCurrentFutureStation();
			if (station == null)
			{
				return new Reply(999, "请先配置期货交易站点。");
			}
			// Enum.Parse throws when api_type is missing or names no ApiType member, and nothing
			// in this method catches it.
			var apiType = (ApiType)(Enum.Parse(typeof(ApiType), station.GetAttribute("api_type")));
			if (apiType == ApiType.FUTUUFT)
			{
				reply = await FUTUUFTLogin(station, fundAccount, password, isAutoLogin).ConfigureAwait(false);
			}
			else
			{
				reply = await CTPLogin(station, fundAccount, password).ConfigureAwait(false);
			}
			// The UserLoginMessage and FutureLoginMessage are published here, for both counter
			// types, and only on success.
			if (!reply.HasError)
			{
				NotifyUserLogin(UserType.Futu);
				IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<FutureLoginMessage>>().Publish(new FutureLoginMessage());
			}
			return reply;
		}
		private static async Task<Reply> FUTUUFTLogin(Bribebex.Core.ConfigItem station, string fundAccount, string password, bool isAutoLogin)
		{
			try
			{
				// A dedicated connection is made from the station item. Each early failure below
				// releases it before returning.
				var t2 = CreateConnect(station, null);
				var api = new FutuUFTApi(t2);
				var appSysInfo = string.Empty;
				var appSysInfoIntegrity = string.Empty;
				// Keeps '\0' when enable_auth is off. The auth path sets it to the digit form of
				// the collection result.
				char appAbnormalType = '\0'; // 0 正常
				var appId = station.GetAttribute("product_info");
				// With enable_auth, terminal authentication runs in a fixed order: get a session,
				// encrypt the session id with the station's auth_code, send the client auth, then
				// collect and submit system info. Each step needs the session id from the first.
				if (string.Equals(station.GetAttribute("enable_auth"), "true", StringComparison.OrdinalIgnoreCase))
				{
					// 取得终端验证密钥
					var sessionReq = new FutuGetSessionRequest { FundAccount = fundAccount, Password = password };
					var sessionRpl = await api.GetSession(sessionReq).ConfigureAwait(false);
					if (sessionRpl.HasError)
					{
						t2.ReleaseT2DataHandler(t2);
						return sessionRpl;
					}
					// 加密验证密钥
					int iKeyLength = 0;
					var encryptString = new StringBuilder();
					var sessionId = sessionRpl.Response.SessionId;
					var authCode = station.GetAttribute("auth_code");
					AlnonexEncrypt(sessionId, sessionId.Length, encryptString, ref iKeyLength, authCode);
					var ncryptedSession = encryptString.ToString(0, iKeyLength);
					// 发送终端验证申请
					var clientAuthReq = new FutuClientAuthRequest
					{
						FundAccount = fundAccount,
						AppId = appId,
						SessionId = sessionId,
						EncryptedSessionId = ncryptedSession,
					};
					var clientAuthRpl = await api.ClientAuth(clientAuthReq).ConfigureAwait(false);
					if (clientAuthRpl.HasError)
					{
						t2.ReleaseT2DataHandler(t2);
						return clientAuthRpl;
					}
					// 终端信息采集
					int iSysInfoLen = 0, iSysInfoIntegrityLen = 0;
					var sbSysInfo = new StringBuilder(500);
					var sbSysInfoIntegrity = new StringBuilder(500);
					var iRet = AlnonexGetSystemInfo(sbSysInfo, ref iSysInfoLen, sbSysInfoIntegrity, ref iSysInfoIntegrityLen);
					// A non-zero result only adds a warning to the log, with detail text when
					// AlnonexGetDetailError succeeds. Collection failure does not stop the login:
					// the submission below is still sent.
					if (iRet != 0)
					{
						string szTemp = "错误";
						if (iRet == 1)
							szTemp = "终端信息采集为空";
						else if (iRet == 2)
							szTemp = "终端采集数据加密密钥版本异常";
						else if (iRet == 3)
							szTemp = "终端信息数据异常";
						int iDetailInfoLen = 0;
						StringBuilder sbDetailInfo = new StringBuilder(200);
						if (AlnonexGetDetailError(sbSysInfoIntegrity.ToString(0, iSysInfoIntegrityLen), sbDetailInfo, ref iDetailInfoLen))
							UcfContext.LogWarn($"{szTemp}:{sbDetailInfo.ToString(0, iDetailInfoLen)}!");
						else
							UcfContext.LogWarn($"{szTemp}!");
					}
					// 提交终端采集信息
					var submitSystemInfoReq = new FutuSubmitSystemInfoRequest
					{
						FundAccount = fundAccount,
						AppId = appId,
						SessionId = sessionId,
						AppSysInfo = sbSysInfo.ToString(0, iSysInfoLen),
						AppSysInfoIntegrity = sbSysInfoIntegrity.ToString(0, iSysInfoIntegrityLen),
						AppAbnormalType = (char)(iRet + '0')
					};
					appSysInfo = submitSystemInfoReq.AppSysInfo;
					appSysInfoIntegrity = submitSystemInfoReq.AppSysInfoIntegrity;
					appAbnormalType = submitSystemInfoReq.AppAbnormalType;
					var submitSystemInfoRpl = await api.SubmitSystemInfo(submitSystemInfoReq).ConfigureAwait(false);
					if (submitSystemInfoRpl.HasError)
					{
						t2.ReleaseT2DataHandler(t2);
						return submitSystemInfoRpl;
					}
				}
				// The station's op_entrust_way wins over System/OpEntrustWay/Futu, and only its
				// first character is sent. If both are empty, entrustWay[0] throws and the catch
				// below returns that message as the error.
				var entrustWay = station.GetAttribute("op_entrust_way");
				if (string.IsNullOrEmpty(entrustWay))
				{
					entrustWay = SettingService.Read<string>("System/OpEntrustWay/Futu");
				}
				// With no op_station_format on the station, a format is requested with an empty
				// account and '\0' as the asset property.
				var format = station.GetAttribute("op_station_format");
				if (string.IsNullOrEmpty(format))
				{
					format = await StationHelper.GetOpStationFormat(string.Empty, '\0');
				}
				var opStation = StationHelper.GetOpStation(format, UserType.Futu, t2, null);
				var request = new FutuLoginRequest
				{
					OpEntrustWay = entrustWay[0],
					OpStation = opStation,
					FundAccount = fundAccount,
					Password = password,
					UserProductInfo = AppEnvironment.AppVersion
				};
				var reply = await api.Login(request).ConfigureAwait(false);
				if (reply.HasError)
				{
					t2.ReleaseT2DataHandler(t2);
					return reply;
				}
				var response = reply.Response;
				// As in the credit and option logins, a non-zero ErrorNo with text on a successful
				// reply is shown as a warning notice.
				if (response.ErrorNo != 0 && !string.IsNullOrEmpty(response.ErrorInfo))
				{
					IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<NotifyMessage>>().Publish(new NotifyMessage
					{
						NotificationType = NotificationType.LoginNotice,
						Icon = MessageBoxImage.Warning,
						Message = response.ErrorInfo
					});
				}
				// RequireConfirmSettlement comes from TabConfirmFlag '1'. LoginStation and the
				// machine fields are filled here so the login-log request below can copy them from
				// the user.
				var user = new FutuUser
				{
					InitDate = response.InitDate,
					LastDate = response.LastDate,
					ClientId = response.ClientId,
					ClientName = response.ClientName,
					FundAccount = response.FundAccount,
					UserToken = isSupportUserToken ? response.UserToken : string.Empty,
					BranchNo = response.BranchNo,
					Password = password,
					OpStationFormat = format,
					OpStation = response.OpStation,
					OpEntrustWay = request.OpEntrustWay,
					AssetProp = response.AssetProp,
					RequireConfirmSettlement = response.TabConfirmFlag == '1',
					Api = api,
					LoginStation = $"{station.GetAttribute("address")}:{station.GetAttribute("port")}",
					ClientOsType = AppEnvironment.OSVersion,
					ClientCompName = AppEnvironment.HostName,
					ClientIP = AppEnvironment.GetRealIP(),
					ClientMAC = AppEnvironment.GetMac(':'),
					TerminalVersion = AppEnvironment.AppVersion,
					AppSysInfo = appSysInfo,
					AppSysInfoIntegrity = appSysInfoIntegrity,
					AppAbnormalType = appAbnormalType,
					AppId = appId,
					FutureCounterType = "UFT"
				};
				// 期货登录日志插入
				var futuLogInsertReq = new FutuLoginLogInsertRequest(user)
				{
					LoginStation = user.LoginStation,
					ClientOsType = user.ClientOsType,
					ClientCompName = user.ClientCompName,
					ClientIP = user.ClientIP,
					ClientMAC = user.ClientMAC,
					TerminalVersion = user.TerminalVersion,
					LoginType = 'I'
				};
				// A failed login-log insert is logged as an error, and the login still succeeds.
				var futuLogInsertRpl = await api.FutuLoginLogInsert(futuLogInsertReq).ConfigureAwait(false);
				if (futuLogInsertRpl.HasError)
				{
					UcfContext.LogError(futuLogInsertRpl.ErrorInfo, "FutuLoginLogInsert");
				}
				Global.FutuUser = user;
				Global.FutuUsers.Add(user);
				user.LoadData();
				// Settlement confirmation is skipped for auto-login because HandleAutoLoginResult
				// calls ConfirmSettlement itself after a successful futures auto-login.
				if (!isAutoLogin)
				{
					ConfirmSettlement(user);
				}
				SaveFutuUser(user);
				return reply;
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				return new Reply(-1, ex.Message);
			}
		}
		/// <summary>
		/// Logs in through CTPApi over its own TraderFront address instead of a T2 connection.
		/// Unlike FUTUUFTLogin, no login-log insert or settlement confirmation happens here.
		/// </summary>
		private static async Task<Reply> CTPLogin(Bribebex.Core.ConfigItem station, string fundAccount, string password)
		{
			var appSysInfo = string.Empty;
			var appSysInfoIntegrity = string.Empty;
			// CTP采集终端数据
			try
			{
				// System info collection is best effort. Any non-zero result or exception is
				// logged, and the login continues with empty AppSysInfo and AppSysInfoIntegrity.
				var buffer = new byte[500];
				var len = 0;
				var ret = CTPGetSystemInfo(buffer, ref len);
				if (ret != 0)
				{
					UcfContext.LogWarn($"CTPGetSystemInfo发生错误，iRet={ret}");
				}
				else
				{
					// AppSysInfo holds the first len bytes as Base64, and AppSysInfoIntegrity
					// holds len as text; e.g. len 120 gives "120".
					appSysInfo = System.Convert.ToBase64String(buffer, 0, len);
					appSysInfoIntegrity = len.ToString();
				}
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
			}
			int timeout = 0;
			try
			{
				// checked makes an out-of-range UfxFunction.Timeout throw OverflowException
				// instead of wrapping. It is logged and timeout stays 0, so the API falls back to
				// 10000.
				timeout = checked((int)UfxFunction.Timeout);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex, "CTPLogin_Timeout");
			}
			var api = timeout == 0 ? new CTPApi(10000) : new CTPApi(timeout);
			// The station's broker_id wins, and System/BrokerId is the fallback when it is empty.
			var brokerId = station.GetAttribute("broker_id");
			if (string.IsNullOrEmpty(brokerId))
			{
				brokerId = SettingService.Read<string>("System/BrokerId");
			}
			var request = new FutuLoginRequest
			{
				BrokerId = brokerId,
				FundAccount = fundAccount,
				Password = password,
				IP = UcfContext.T2.SelfAddress,
				MAC = UcfContext.T2.SelfMac,
				UserProductInfo = SettingService.Read<string>("System/UserProductInfo"),
				EnableClientAuth = SettingService.Read<bool>("System/EnableClientAuth"),
				AuthCode = SettingService.Read<string>("System/AuthCode"),
				TraderFront = string.Format("tcp://{0}:{1}", station.GetAttribute("address"), station.GetAttribute("port"))
			};
			// When the station enables auth, its product_info and auth_code replace the values
			// read from System settings.
			if (string.Equals(station.GetAttribute("enable_auth"), "true", StringComparison.OrdinalIgnoreCase))
			{
				request.EnableClientAuth = true;
				request.UserProductInfo = station.GetAttribute("product_info");
				request.AuthCode = station.GetAttribute("auth_code");
			}
			var reply = await api.Login(request).ConfigureAwait(false);
			if (reply.HasError)
			{
				// For error number 140, a partial user with the credentials just tried is handed
				// to ModifyPasswordWhenLoginViewModel and shown modally. The original error reply
				// is still returned.
				if (reply.ErrorNo == 140)
				{
					var p = IoC.Get<IPlugin>("ModifyPasswordWhenLoginViewModel");
					var user = new FutuUser
					{
						BrokerId = brokerId,
						FundAccount = fundAccount,
						Password = password,
						Api = api,
						AppSysInfo = appSysInfo,
						AppSysInfoIntegrity = appSysInfoIntegrity,
						AppId = station.GetAttribute("product_info"),
						FutureCounterType = "CTP"
					};
					p.UpdateParam(user);
					IoC.Get<WindowManager>().ShowDialog(p);
				}
				return reply;
			}
			var response = reply.Response;
			// FundAccount comes from the response's UserId. FrontId, SessionId and MaxOrderRef are
			// kept on the user from the login response.
			var futureUser = new FutuUser
			{
				BrokerId = response.BrokerId,
				InitDate = response.InitDate,
				FundAccount = response.UserId,
				Password = password,
				FrontId = response.FrontId,
				SessionId = response.SessionId,
				MaxOrderRef = response.MaxOrderRef,
				Api = api,
				AppSysInfo = appSysInfo,
				AppSysInfoIntegrity = appSysInfoIntegrity,
				AppId = station.GetAttribute("product_info"),
				FutureCounterType = "CTP"
			};
			futureUser.LoadData();
			Global.FutuUser = futureUser;
			Global.FutuUsers.Add(futureUser);
			SaveFutuUser(futureUser);
			return reply;
		}
		/// <summary>
		/// Reuses the cached handler while it is connected. Otherwise a new one is built with
		/// Init's second argument true, server, license and decrypted password from
		/// System/OptionIndependent, and SafeLevel "none".
		/// </summary>
		private static TORREBEX.Communication.IT2DataHandler CreateOptionConnect()
		{
			if (optionT2DataHandler == null || !optionT2DataHandler.Connected)
			{
				optionT2DataHandler = new TORREBEX.Communication.T2DataHandler();
				optionT2DataHandler.Init("Config\\t2sdk.ini", true);
				optionT2DataHandler.Configuration.Servers = SettingService.Read<string>("System/OptionIndependent/Server");
				optionT2DataHandler.Configuration.LicenseFile = SettingService.Read<string>("System/OptionIndependent/License");
				optionT2DataHandler.Configuration.CertPwd = Bribebex.License.LicenseHelper.Decrypt(SettingService.Read<string>("System/OptionIndependent/LicensePassword"));
				optionT2DataHandler.Configuration.SafeLevel = "none";
				optionT2DataHandler.SaveConfiguration(false, null);
				optionT2DataHandler.Connect(10000u);
			}
			return optionT2DataHandler;
		}
		private static TORREBEX.Communication.IT2DataHandler CreateOTCConnect()
		{
			// The handler is built only once. Because the field is assigned before Init and
			// Connect, an exception after that point is only logged, and later calls return that
			// same handler without rebuilding it.
			try
			{
				if (oTCT2DataHandler == null)
				{
					oTCT2DataHandler = new TORREBEX.Communication.T2DataHandler();
					oTCT2DataHandler.Init("Config\\t2sdk.ini", true);
					oTCT2DataHandler.Configuration.Servers = SettingService.Read<string>("System/OTCIndependent/Server");
					oTCT2DataHandler.Configuration.LicenseFile = SettingService.Read<string>("System/OTCIndependent/License");
					oTCT2DataHandler.Configuration.CertPwd = Bribebex.License.LicenseHelper.Decrypt(SettingService.Read<string>("System/OTCIndependent/LicensePassword"));
					// An empty SafeLevel setting means "none". Any other value also loads CertFile
					// and CertPwd, and that CertPwd replaces the license password set just above.
					if (string.IsNullOrEmpty(SettingService.Read<string>("System/OTCIndependent/SafeLevel")))
					{
						oTCT2DataHandler.Configuration.SafeLevel = "none";
					}
					else
					{
						oTCT2DataHandler.Configuration.SafeLevel = SettingService.Read<string>("System/OTCIndependent/SafeLevel");
						oTCT2DataHandler.Configuration.CertFile = SettingService.Read<string>("System/OTCIndependent/CertFile");
						oTCT2DataHandler.Configuration.CertPwd = Bribebex.License.LicenseHelper.Decrypt(SettingService.Read<string>("System/OTCIndependent/CertPwd"));
					}
					oTCT2DataHandler.SaveConfiguration(false, null);
					oTCT2DataHandler.Connect(10000u);
				}
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
			}
			return oTCT2DataHandler;
		}
		/// <summary>
		/// Configures and connects a T2 handler from a station config item, reusing the t2 passed
		/// in or making a new one. A station group with child items yields a server list. A single
		/// station item without children yields one "address:port" with no trailing semicolon.
		/// </summary>
		public static TORREBEX.Communication.IT2DataHandler CreateConnect(Bribebex.Core.ConfigItem stations, TORREBEX.Communication.IT2DataHandler t2 = null, bool isSwapConnect = false)
		{
			if (t2 == null)
			{
				t2 = new TORREBEX.Communication.T2DataHandler();
			}
			t2.Init("Config\\t2sdk.ini", false);
			{
				if (stations.Items.Count > 0)
				{
					// This local Global shadows the static field of the same name within the
					// block.
					var Global = (Bribebex.PBOXFAST.Infrastructure.Global)IoC.Get<IGlobal>();
					//获取地址
					t2.Configuration.Servers = "";
					var defaultTradeStation = isSwapConnect ? Global.UserConfig.GetItem("Default/SwapStation") : Global.UserConfig.GetItem("Default/TradeStation");
					// Multi-station mode (IsMulSwapStation for swap, IsMulStation otherwise, both
					// defaulting to true) joins every child, e.g. items at A:1 and B:2 give
					// "A:1;B:2;".
					if (isSwapConnect ? ConfigHelper.Read<bool>("Default", "IsMulSwapStation", value: true) : ConfigHelper.Read<bool>("Default", "IsMulStation", value: true))
					{
						stations.Items.ForEach(e =>
						{
							t2.Configuration.Servers += $"{e.GetAttribute("address")}:{e.GetAttribute("port")};";
						});
					}
					else
					{
						// Single-station mode takes the child whose Name equals the saved default
						// station. When no saved value exists, or nothing matches, the first child
						// is used.
						var selectedStation = stations.Items.Find(e => e.Name == (defaultTradeStation?.Value == null ? "" : defaultTradeStation?.Value));
						if (selectedStation != null)
						{
							t2.Configuration.Servers = $"{selectedStation.GetAttribute("address")}:{selectedStation.GetAttribute("port")};";
						}
						else
						{
							selectedStation = stations.Items.FirstOrDefault();
							t2.Configuration.Servers = $"{selectedStation.GetAttribute("address")}:{selectedStation.GetAttribute("port")};";
						}
					}
				}
				else
				{
					t2.Configuration.Servers = $"{stations.GetAttribute("address")}:{stations.GetAttribute("port")}";
				}
			}
			// License file and password are applied only when the station sets them. The password
			// is decrypted and written through SetConfigItem under the t2sdk section.
			var licenseFile = stations.GetAttribute("license_file");
			if (!string.IsNullOrEmpty(licenseFile))
			{
				t2.Configuration.LicenseFile = licenseFile;
			}
			var licensePwd = stations.GetAttribute("license_pwd");
			if (!string.IsNullOrEmpty(licensePwd))
			{
				t2.SetConfigItem("t2sdk", "license_pwd", Bribebex.License.LicenseHelper.Decrypt(licensePwd));
			}
			var safeLevel = stations.GetAttribute("safe_level");
			if (string.IsNullOrEmpty(safeLevel))
			{
				t2.Configuration.SafeLevel = "none";
			}
			else
			{
				t2.Configuration.SafeLevel = safeLevel;
			}
			// Certificate file and decrypted password are read only when the effective SafeLevel
			// is exactly "ssl".
			if (t2.Configuration.SafeLevel == "ssl")
			{
				t2.Configuration.CertFile = stations.GetAttribute("cert_file");
				t2.Configuration.CertPwd = Bribebex.License.LicenseHelper.Decrypt(stations.GetAttribute("cert_pwd"));
			}
			t2.SaveConfiguration(false, null);
			t2.Connect(10000u);
			return t2;
		}
		private static ISecuApi CreateSecuApi()
		{
			if (SettingService.Read<bool>("System/EnablePTrade"))
			{
				return new PTradeApi();
			}
			return new UFTApi();
		}
		/// <summary>
		/// Agreements are queried and signed through Global.SecuUser's API. Only before any
		/// securities user exists is the user itself used, and then it must be a SecuUser because
		/// of the cast.
		/// </summary>
		private static async Task<Bribebex.TradeApi.Reply> AgreementCheck(IUser user, bool agreementFlag)
		{
			var secuUser = (SecuUser)(Global.SecuUser ?? user);
			// A securities user flagged IsWithoutDataBase skips agreements entirely and gets an
			// empty success reply.
			if (secuUser.IsWithoutDataBase)
			{
				return new Bribebex.TradeApi.Reply();
			}
			var result = await secuUser.Api.QueryAgreementInfo(new AgreementInfoQryRequest(user)).ConfigureAwait(false);
			if (result.HasError)
			{
				return result;
			}
			// An empty list, and a call with agreementFlag false, both return the query reply
			// unsigned. The login methods then attach its rows for HandleAutoLoginResult.
			if (result.Result.Count == 0)
			{
				return result;
			}
			if (!agreementFlag)
			{
				return result;
			}
			var pConfirmAgreement = IoC.Get<IPlugin>("AgreementCheckViewModel");
			pConfirmAgreement.UpdateParam(result.Result);
			var dlgResult = IoC.Get<WindowManager>().ShowDialog(pConfirmAgreement);
			// Anything other than an explicit true from the dialog, including closing it, counts
			// as refusal and yields error 999.
			if (dlgResult != true)
			{
				return new Bribebex.TradeApi.Reply(999, "协议未签署");
			}
			return await secuUser.Api.SignAgreementInfo(new AgreementInfoSignRequest(user)
			{
				TerminalVersion = AppEnvironment.AppVersion,
				AgreementInfos = result.Result
			}).ConfigureAwait(false);
		}
		/// <summary>
		/// Turns an auto-login reply into the user type still missing: it becomes None only on
		/// confirmed success and otherwise stays as passed in. The branches compare with ==, so a
		/// combined flag value matches none of them and is returned unchanged.
		/// </summary>
		private static UserType HandleAutoLoginResult(UserType userType, Bribebex.TradeApi.Reply autoLoginReply)
		{
			if (userType == UserType.Credit || userType == UserType.Option)
			{
				if (autoLoginReply.HasError)
				{
					// Error replies with blank ErrorInfo stay silent. HandleAutoLogin returns
					// Reply(999, "") when no saved credentials exist, so a missing auto-login
					// setup shows no message.
					if (!string.IsNullOrEmpty(autoLoginReply.ErrorInfo.Trim()))
					{
						Notification.Error($"{(userType == UserType.Credit ? "信用" : "期权")}用户自动登录失败：\r\n{autoLoginReply.ErrorInfo}");
					}
				}
				else if (autoLoginReply is Bribebex.TradeApi.Reply<LoginResponse> reply)
				{
					// Agreements attached during login (agreementFlag false) are confirmed here
					// instead. Refusal removes the account from MultiAccountService and clears the
					// matching Global user.
					if (reply.Response.AgreementInfos.Count > 0)
					{
						var p = IoC.Get<IPlugin>("AgreementCheckViewModel");
						p.UpdateParam(reply.Response.AgreementInfos);
						var dlgResult = IoC.Get<WindowManager>().ShowDialog(p);
						if (dlgResult != true)
						{
							if (userType == UserType.Credit)
							{
								MultiAccountService.DeleteUser(userType, Global.CreUser.FundAccount);
								Global.CreUser = null;
							}
							else
							{
								MultiAccountService.DeleteUser(userType, Global.OptionUser.FundAccount);
								Global.OptionUser = null;
							}
							Notification.Error("协议未签署");
						}
						else
						{
							// Signing runs on a pool thread while this thread waits on the event.
							// The lambda captures userType itself, so its assignment of None is
							// visible here after WaitOne returns.
							using (var evt = new AutoResetEvent(false))
							{
								Task.Run(async () =>
								{
									var result = await Global.SecuUser.Api.SignAgreementInfo(new AgreementInfoSignRequest(userType == UserType.Credit ? Global.CreUser : Global.OptionUser)
									{
										TerminalVersion = AppEnvironment.AppVersion,
										AgreementInfos = reply.Response.AgreementInfos
									});
									if (result.HasError)
									{
										MultiAccountService.DeleteUser(userType, userType == UserType.Credit ? Global.CreUser.FundAccount : Global.OptionUser.FundAccount);
										Notification.Error($"{(userType == UserType.Credit ? "信用" : "期权")}用户自动登录失败：\r\n{result.ErrorInfo}");
									}
									else
									{
										Notification.Success($"{(userType == UserType.Credit ? "信用" : "期权")}用户自动登录成功！");
										userType = UserType.None;
									}
									evt.Set();
								});
								evt.WaitOne();
							}
						}
					}
					else
					{
						Notification.Success($"{(userType == UserType.Credit ? "信用" : "期权")}用户自动登录成功！");
						userType = UserType.None;
					}
				}
			}
			if (userType == UserType.Futu)
			{
				if (autoLoginReply.HasError)
				{
					if (!string.IsNullOrEmpty(autoLoginReply.ErrorInfo.Trim()))
					{
						Notification.Error($"期货用户自动登录失败：\r\n{autoLoginReply.ErrorInfo}");
					}
				}
				else if (autoLoginReply is Bribebex.TradeApi.Reply<FutuLoginResponse>)
				{
					Notification.Success($"期货用户自动登录成功！");
					userType = UserType.None;
					ConfirmSettlement(Global.FutuUser);
				}
			}
			if (userType == UserType.Swap)
			{
				if (autoLoginReply.HasError)
				{
					if (!string.IsNullOrEmpty(autoLoginReply.ErrorInfo.Trim()))
					{
						Notification.Error($"收益互换用户自动登录失败：\r\n{autoLoginReply.ErrorInfo}");
					}
				}
				else if (autoLoginReply is Bribebex.TradeApi.Reply<SwapLoginResponse>)
				{
					Notification.Success($"收益互换用户自动登录成功！");
					userType = UserType.None;
				}
			}
			return userType;
		}
		/// <summary>
		/// Builds a securities user without a server login. Only the partition id is queried, and
		/// it defaults to 1.
		/// </summary>
		public static async Task<Reply> QuantizationOfflineLogin(string fundAccount, string password)
		{
			if (Global.IsEncryPW)
			{
				byte[] bytes = Encoding.Default.GetBytes(password);
				password = Convert.ToBase64String(bytes);
			}
			int ParttionId = 1;
			var queryParttionIdReq = new QueryParttionIdRequest
			{
				FundAccount = fundAccount,
				Password = password
			};
			var api = CreateSecuApi();
			var queryParttionIdRpl = await api.QueryParttionId(queryParttionIdReq).ConfigureAwait(false);
			// Error 122003 aborts and is returned to the caller. Any other query error is ignored
			// and the default partition 1 is kept.
			if (!queryParttionIdRpl.HasError)
			{
				ParttionId = queryParttionIdRpl.Response.ParttionId;
			}
			else if (queryParttionIdRpl.HasError && queryParttionIdRpl.ErrorNo == 122003)
			{
				return queryParttionIdRpl;
			}
			// The fund account doubles as ClientName, and no token, node type or client id is set.
			var user = new SecuUser
			{
				ClientName = fundAccount,
				FundAccount = fundAccount,
				Password = password,
				Api = api,
				ParttionId = ParttionId
			};
			user.LoadData();
			Global.SecuUser = user;
			Global.SecuUsers.Add(user);
			SaveSecuUser(user);
			NotifyUserLogin(UserType.Secu);
			await Task.Delay(1);
			return new Reply();
		}
		/// <summary>
		/// Persists the current securities login. Nothing is written when the fund account is
		/// empty.
		/// </summary>
		private static void SaveSecuUser(SecuUser user)
		{
			if (!string.IsNullOrEmpty(user.FundAccount))
			{
				Bribebex.Core.ConfigItem item;
				// In OTC direct mode the operator number, not the fund account, is stored as
				// current login, account-group key and UserList entry of type OTCOperator.
				if (Global.IsOTCDirectMode)
				{
					var operatorNo = Global.OTCOperator.OperatorNo;
					item = Global.UserConfig.SetItem("Default/CurrentOTCOperator", operatorNo);
					item.SetAttribute("nodetype", user.NodeType.ToString());
					Global.UserConfig.SetItem($"{"Default/AccountGroup"}/{operatorNo}", operatorNo);
					SaveLoginUser(Global.OTCOperator.OperatorNo, UserType.OTCOperator, user.NodeType);
				}
				else
				{
					// A BrokerMoveUser account is split: the first 4 characters become organno,
					// the next 4 sectionno, and the rest the current user. For example
					// "ABCD1234XYZ" gives "ABCD", "1234" and "XYZ". An account shorter than 8
					// characters makes Substring throw.
					if (user.NodeType == NodeType.BrokerMoveUser)
					{
						var fundAccount = user.FundAccount.Substring(8);
						item = Global.UserConfig.SetItem("Default/CurrentUser", fundAccount);
						item.SetAttribute("organno", user.FundAccount.Substring(0, 4));
						item.SetAttribute("sectionno", user.FundAccount.Substring(4, 4));
					}
					else
					{
						item = Global.UserConfig.SetItem("Default/CurrentUser", user.FundAccount);
					}
					if (UfxCallback.IsCloudUnityMode)
					{
						Global.UserConfig.SetItem("Default/CurrentCloudNode", user.SysnodeId);
					}
					// The account-group item keyed by the full fund account is what the credit,
					// option, futures and swap Save methods later extend with their accounts and
					// passwords, and what HandleAutoLogin reads.
					Global.UserConfig.SetItem($"{"Default/AccountGroup"}/{user.FundAccount}", user.FundAccount);
					SaveLoginUser(user.FundAccount, UserType.Secu, user.NodeType);
					item.SetAttribute("nodetype", user.NodeType.ToString());
				}
			}
		}
		/// <summary>
		/// Writes the current credit user to AccountConfig, unlike the securities user, which goes
		/// to UserConfig. The auto-login data is stored on the securities user's account-group
		/// item, which must already exist.
		/// </summary>
		private static void SaveCreditUser(CreUser user)
		{
			Bribebex.Core.ConfigItem item;
			if (user.NodeType == NodeType.BrokerMoveUser)
			{
				var fundAccount = user.FundAccount.Substring(8);
				item = Global.AccountConfig.SetItem("Default/CurrentCreditUser", fundAccount);
				item.SetAttribute("organno", user.FundAccount.Substring(0, 4));
				item.SetAttribute("sectionno", user.FundAccount.Substring(4, 4));
				item.SetAttribute("nodetype", user.NodeType.ToString());
			}
			else
			{
				item = Global.AccountConfig.SetItem("Default/CurrentCreditUser", user.FundAccount);
				item.SetAttribute("nodetype", user.NodeType.ToString());
			}
			// The item variable is reused here, so the lines below write to the account-group
			// item, not to the credit item above.
			item = Global.UserConfig.GetItem(string.Format("{0}/{1}", "Default/AccountGroup", Global.SecuUser.FundAccount));
			item.SetAttribute("credit_fund_account", user.FundAccount);
			if (SettingService.Read<bool>("System/LoginSetting/IsAutoLogin"))
			{
				var psw = user.Password;
				// The stored password is the plain one: the Base64 step from CreditLogin is undone
				// before LicenseHelper.Encrypt. HandleAutoLogin's Decrypt then yields a password
				// that CreditLogin encodes again.
				if (Global.IsEncryPW)
				{
					byte[] bytespsw = System.Convert.FromBase64String(psw);
					psw = Encoding.Default.GetString(bytespsw);
				}
				item.SetAttribute("credit_password", Bribebex.License.LicenseHelper.Encrypt(psw));
			}
			// The cloud node saved here is what HandleAutoLogin parses back into the systemNo of
			// an automatic credit login.
			if (UfxCallback.IsCloudUnityMode)
			{
				Global.UserConfig.SetItem("Default/CurrentCrdtCloudNode", user.SysnodeId);
			}
			SaveLoginUser(user.FundAccount, UserType.Credit, user.NodeType);
		}
		private static void SaveFutuUser(FutuUser user)
		{
			// Futures passwords are never Base64-encoded by the login methods, so the password is
			// encrypted as stored.
			Global.UserConfig.SetItem("Default/CurrentFutuUser", user.FundAccount);
			Bribebex.Core.ConfigItem item = Global.UserConfig.GetItem(string.Format("{0}/{1}", "Default/AccountGroup", Global.SecuUser.FundAccount));
			item.SetAttribute("futu_fund_account", user.FundAccount);
			if (SettingService.Read<bool>("System/LoginSetting/IsAutoLogin"))
			{
				item.SetAttribute("futu_password", Bribebex.License.LicenseHelper.Encrypt(user.Password));
			}
			SaveLoginUser(user.FundAccount, UserType.Futu, user.NodeType);
		}
		/// <summary>
		/// Same pattern as SaveCreditUser: the current user goes to AccountConfig, and the decoded,
		/// re-encrypted password goes to the securities account group.
		/// </summary>
		private static void SaveOptionUser(OptionUser user)
		{
			Global.AccountConfig.SetItem("Default/CurrentOptionUser", user.FundAccount);
			Bribebex.Core.ConfigItem item = Global.UserConfig.GetItem(string.Format("{0}/{1}", "Default/AccountGroup", Global.SecuUser.FundAccount));
			item.SetAttribute("option_fund_account", user.FundAccount);
			if (SettingService.Read<bool>("System/LoginSetting/IsAutoLogin"))
			{
				var psw = user.Password;
				if (Global.IsEncryPW)
				{
					byte[] bytespsw = System.Convert.FromBase64String(psw);
					psw = Encoding.Default.GetString(bytespsw);
				}
				item.SetAttribute("option_password", Bribebex.License.LicenseHelper.Encrypt(psw));
			}
			SaveLoginUser(user.FundAccount, UserType.Option, user.NodeType);
		}
		private static void SaveSwapUser(SwapUser user, string token = "")
		{
			Bribebex.Core.ConfigItem item;
			// In swap mode the swap account is also the current user and owns its account group,
			// and its UserList entry records swapnodetype and token. Otherwise it is attached to
			// the securities user's group like the other secondary accounts.
			if (Global.IsSwapMode)
			{
				// The first SetItem result is overwritten at once, so swapnodetype and token are
				// set on the CurrentSwapUser item.
				item = Global.UserConfig.SetItem("Default/CurrentUser", user.FundAccount);
				item = Global.UserConfig.SetItem("Default/CurrentSwapUser", user.FundAccount);
				item.SetAttribute("swapnodetype", user.SwapNodeType.ToString());
				if (!string.IsNullOrEmpty(token))
				{
					item.SetAttribute("token", token);
				}
				Global.UserConfig.SetItem($"{"Default/AccountGroup"}/{user.FundAccount}", user.FundAccount);
				SaveLoginSwapUser(user.FundAccount, UserType.Swap, user.SwapNodeType, token);
			}
			else
			{
				item = Global.UserConfig.SetItem("Default/CurrentSwapUser", user.FundAccount);
				item = Global.UserConfig.GetItem(string.Format("{0}/{1}", "Default/AccountGroup", Global.SecuUser.FundAccount));
				item.SetAttribute("swap_fund_account", user.FundAccount);
				if (SettingService.Read<bool>("System/LoginSetting/IsAutoLogin"))
				{
					item.SetAttribute("swap_password", Bribebex.License.LicenseHelper.Encrypt(user.Password));
				}
				// swap_token is written only for a non-empty token, and HandleAutoLogin reads it
				// back only when swap_node_type is "ZX".
				if (!string.IsNullOrEmpty(token))
				{
					item.SetAttribute("swap_token", token);
				}
				SaveLoginUser(user.FundAccount, UserType.Swap, user.NodeType);
			}
		}
		private static void SaveOTCSwapUser(OTCSwapUser user)
		{
			// The OTC swap account becomes both the current user and the owner of its own account
			// group, as the swap-mode branch of SaveSwapUser does.
			Global.UserConfig.SetItem("Default/CurrentUser", user.FundAccount);
			var item = Global.UserConfig.SetItem("Default/CurrentOTCSwapUser", user.FundAccount);
			Global.UserConfig.SetItem($"{"Default/AccountGroup"}/{user.FundAccount}", user.FundAccount);
			SaveLoginUser(user.FundAccount, UserType.OTCSwap, user.NodeType);
			item.SetAttribute("nodetype", user.NodeType.ToString());
		}
		/// <summary>
		/// Adds one UserList entry per fund account and user type. An existing pair returns early,
		/// so nodetype keeps the value from the first time the pair was saved.
		/// </summary>
		private static void SaveLoginUser(string fundAccount, UserType userType, NodeType nodeType)
		{
			var users = Global.UserConfig["UserList"].Items;
			foreach (var item in users)
			{
				if (item.Key == fundAccount && item.GetAttribute("type") == userType.ToString())
				{
					return;
				}
			}
			var i = new Bribebex.Core.ConfigItem();
			i.Key = fundAccount;
			i.SetAttribute("type", userType.ToString());
			i.SetAttribute("nodetype", nodeType.ToString());
			users.Add(i);
		}
		/// <summary>
		/// Same deduplication as SaveLoginUser, but records swapnodetype instead of nodetype, and a
		/// token only when one was given.
		/// </summary>
		private static void SaveLoginSwapUser(string fundAccount, UserType userType, SwapNodeType swapNodeType = SwapNodeType.ZYUST, string token = "")
		{
			var users = Global.UserConfig["UserList"].Items;
			foreach (var item in users)
			{
				if (item.Key == fundAccount && item.GetAttribute("type") == userType.ToString())
				{
					return;
				}
			}
			var i = new Bribebex.Core.ConfigItem();
			i.Key = fundAccount;
			i.SetAttribute("type", userType.ToString());
			i.SetAttribute("swapnodetype", swapNodeType.ToString());
			if (token != "")
			{
				i.SetAttribute("token", token);
			}
			users.Add(i);
		}
		/// <summary>
		/// Derives a credit user from Global.SecuUser with no server call, giving it a PTradeApi
		/// bound to the securities node. Used by HandleAutoLogin for StockHolderAgent node types.
		/// </summary>
		public static Bribebex.TradeApi.Reply<LoginResponse> CreditO32Login()
		{
			var secuUser = Global.SecuUser;
			var user = new CreUser
			{
				InitDate = secuUser.InitDate,
				ClientId = secuUser.ClientId,
				ClientName = secuUser.ClientName,
				FundAccount = secuUser.FundAccount,
				CorpEndDate = secuUser.CorpEndDate,
				UserToken = secuUser.UserToken,
				BranchNo = secuUser.BranchNo,
				Password = secuUser.Password,
				OpStationFormat = secuUser.OpStationFormat,
				OpStation = secuUser.OpStation,
				OpEntrustWay = secuUser.OpEntrustWay,
				AssetProp = secuUser.AssetProp,
				SysnodeId = secuUser.SysnodeId,
				NodeType = secuUser.NodeType,
				OrganFlag = secuUser.OrganFlag,
				Api = new PTradeApi() { SysNodeId = secuUser.SysnodeId },
				ClientRights = secuUser.ClientRights,
				ClientGuid = secuUser.ClientGuid,
				ClientInfo = secuUser.ClientInfo,
				ClientIP = secuUser.ClientIP,
				ClientMAC = secuUser.ClientMAC,
				DiskSerial = secuUser.DiskSerial,
				SecurityInfo = secuUser.SecurityInfo,
				ClientVersion = secuUser.ClientVersion,
				ClientMD5 = secuUser.ClientMD5,
				AccountCode = secuUser.AccountCode,
				AssetNo = secuUser.AssetNo
			};
			user.Challenge(false);
			user.LoadData();
			Global.CreUser = user;
			SaveCreditUser(user);
			NotifyUserLogin(UserType.Credit);
			MultiAccountService.AddUser(UserType.Credit, user);
			// Always reports success: the returned reply carries no error and no agreement data.
			Notification.Success($"信用用户自动登录成功！");
			return new Bribebex.TradeApi.Reply<LoginResponse>();
		}
		/// <summary>
		/// Derives a futures user from the securities user over the shared T2 connection.
		/// RequireConfirmSettlement is true, but ConfirmSettlement acts only for FutuUFTApi, so no
		/// settlement dialog follows from this path.
		/// </summary>
		private static Bribebex.TradeApi.Reply<LoginResponse> FUTUO32Login()
		{
			var secuUser = Global.SecuUser;
			// The first character of System/OpEntrustWay/Futu is used when it is set; otherwise
			// the securities user's entrust way is kept.
			var opEntrustWay = SettingService.Read<string>("System/OpEntrustWay/Futu");
			var user = new FutuUser
			{
				InitDate = secuUser.InitDate,
				LastDate = secuUser.LastDate,
				ClientId = secuUser.ClientId,
				ClientName = secuUser.ClientName,
				FundAccount = secuUser.FundAccount,
				UserToken = secuUser.UserToken,
				BranchNo = secuUser.BranchNo,
				Password = secuUser.Password,
				OpStationFormat = secuUser.OpStationFormat,
				OpStation = secuUser.OpStation,
				OpEntrustWay = string.IsNullOrEmpty(opEntrustWay) ? secuUser.OpEntrustWay : opEntrustWay[0],
				AssetProp = secuUser.AssetProp,
				RequireConfirmSettlement = true,
				Api = new FutuPTradeApi(UcfContext.T2) { SysNodeId = secuUser.SysnodeId },
				NodeType = secuUser.NodeType,
				AccountCode = secuUser.AccountCode,
				AssetNo = secuUser.AssetNo
			};
			Global.FutuUser = user;
			Global.FutuUsers.Add(user);
			user.LoadData();
			SaveFutuUser(user);
			NotifyUserLogin(UserType.Futu);
			IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<FutureLoginMessage>>().Publish(new FutureLoginMessage());
			Notification.Success($"期货用户自动登录成功！");
			return new Bribebex.TradeApi.Reply<LoginResponse>();
		}
		/// <summary>
		/// Derives an option user from the securities user over the shared T2 connection. Unlike
		/// the credit version it awaits the option stock-account and option-code queries after
		/// LoadData and before Challenge.
		/// </summary>
		public static async Task<Bribebex.TradeApi.Reply<LoginResponse>> OptionO32Login()
		{
			var secuUser = Global.SecuUser;
			var user = new OptionUser
			{
				InitDate = secuUser.InitDate,
				ClientId = secuUser.ClientId,
				ClientName = secuUser.ClientName,
				FundAccount = secuUser.FundAccount,
				UserToken = secuUser.UserToken,
				BranchNo = secuUser.BranchNo,
				Password = secuUser.Password,
				OpStationFormat = secuUser.OpStationFormat,
				OpStation = secuUser.OpStation,
				OpEntrustWay = secuUser.OpEntrustWay,
				AssetProp = secuUser.AssetProp,
				SysnodeId = secuUser.SysnodeId,
				NodeType = secuUser.NodeType,
				Api = new OptionPTradeApi(UcfContext.T2) { SysNodeId = secuUser.SysnodeId },
				ClientRights = secuUser.ClientRights,
				ClientGuid = secuUser.ClientGuid,
				ClientInfo = secuUser.ClientInfo,
				ClientIP = secuUser.ClientIP,
				ClientMAC = secuUser.ClientMAC,
				DiskSerial = secuUser.DiskSerial,
				SecurityInfo = secuUser.SecurityInfo,
				ClientVersion = secuUser.ClientVersion,
				ClientMD5 = secuUser.ClientMD5,
				AccountCode = secuUser.AccountCode,
				AssetNo = secuUser.AssetNo
			};
			user.LoadData();
			await user.TradeData.QueryOptionStockAccount().ConfigureAwait(false);
			await user.TradeData.QueryOptionCodes().ConfigureAwait(false);
			user.Challenge(false);
			Global.OptionUser = user;
			SaveOptionUser(user);
			NotifyUserLogin(UserType.Option);
			MultiAccountService.AddUser(UserType.Option, user);
			Notification.Success($"期权用户自动登录成功！");
			return new Bribebex.TradeApi.Reply<LoginResponse>();
		}
		/// <summary>
		/// Like CreditO32Login, but asset property '7' replaces the securities value and IsEncode
		/// is copied, while AccountCode and AssetNo are not.
		/// </summary>
		public static Bribebex.TradeApi.Reply<LoginResponse> CreditTradeXLogin()
		{
			var secuUser = Global.SecuUser;
			var user = new CreUser
			{
				InitDate = secuUser.InitDate,
				ClientId = secuUser.ClientId,
				ClientName = secuUser.ClientName,
				FundAccount = secuUser.FundAccount,
				CorpEndDate = secuUser.CorpEndDate,
				UserToken = secuUser.UserToken,
				BranchNo = secuUser.BranchNo,
				Password = secuUser.Password,
				OpStationFormat = secuUser.OpStationFormat,
				OpStation = secuUser.OpStation,
				OpEntrustWay = secuUser.OpEntrustWay,
				AssetProp = '7',
				SysnodeId = secuUser.SysnodeId,
				NodeType = secuUser.NodeType,
				OrganFlag = secuUser.OrganFlag,
				Api = new PTradeApi() { SysNodeId = secuUser.SysnodeId },
				ClientRights = secuUser.ClientRights,
				ClientGuid = secuUser.ClientGuid,
				ClientInfo = secuUser.ClientInfo,
				ClientIP = secuUser.ClientIP,
				ClientMAC = secuUser.ClientMAC,
				DiskSerial = secuUser.DiskSerial,
				SecurityInfo = secuUser.SecurityInfo,
				ClientVersion = secuUser.ClientVersion,
				ClientMD5 = secuUser.ClientMD5,
				IsEncode = secuUser.IsEncode
			};
			user.Api.ClientName = user.ClientName;
			user.LoadData();
			user.Challenge(false);
			Global.CreUser = user;
			SaveCreditUser(user);
			NotifyUserLogin(UserType.Credit);
			MultiAccountService.AddUser(UserType.Credit, user);
			return new Bribebex.TradeApi.Reply<LoginResponse>();
		}
		/// <summary>
		/// Chooses and runs one automatic login for the requested type.
		/// </summary>
		private static async Task<Bribebex.TradeApi.Reply> HandleAutoLogin(UserType userType)
		{
			// StockHolderAgent users skip saved credentials: the first flag present, in the order
			// Credit, Futu, Option, selects a clone of the securities user. A Swap request falls
			// through to the saved-credential path.
			if (Global.SecuUser.NodeType == NodeType.StockHolderAgent)
			{
				if (userType.HasFlag(UserType.Credit))
				{
					return CreditO32Login();
				}
				else if (userType.HasFlag(UserType.Futu))
				{
					return FUTUO32Login();
				}
				else if (userType.HasFlag(UserType.Option))
				{
					return await OptionO32Login().ConfigureAwait(false);
				}
			}
			// Saved credentials are read from the securities user's account-group item, and only
			// when System/LoginSetting/IsAutoLogin is on. The flags are tried in the order Futu,
			// Option, Credit, Swap.
			var conf = Global.UserConfig.GetItem($"{"Default/AccountGroup"}/{Global.SecuUser.FundAccount}");
			if (conf != null && SettingService.Read<bool>("System/LoginSetting/IsAutoLogin"))
			{
				if (userType.HasFlag(UserType.Futu))
				{
					var fundAccount = conf.GetAttribute("futu_fund_account");
					var password = conf.GetAttribute("futu_password");
					if (!string.IsNullOrEmpty(fundAccount) && !string.IsNullOrEmpty(password))
					{
						var psw = Bribebex.License.LicenseHelper.Decrypt(password);
						return await FutuLogin(fundAccount, psw, true).ConfigureAwait(false);
					}
					else
					{
						// A missing account or password yields error 999 with empty text, which
						// HandleAutoLoginResult reports without a message.
						return new Reply(999, "");
					}
				}
				else if (userType.HasFlag(UserType.Option))
				{
					var fundAccount = conf.GetAttribute("option_fund_account");
					var password = conf.GetAttribute("option_password");
					if (!string.IsNullOrEmpty(fundAccount) && !string.IsNullOrEmpty(password))
					{
						var psw = Bribebex.License.LicenseHelper.Decrypt(password);
						// isMulti false makes it a primary login, and agreementFlag false attaches
						// any agreements for HandleAutoLoginResult instead of prompting here.
						return await OptionLogin(fundAccount, psw, false, false).ConfigureAwait(false);
					}
					else
					{
						return new Reply(999, "");
					}
				}
				else if (userType.HasFlag(UserType.Credit))
				{
					var fundAccount = conf.GetAttribute("credit_fund_account");
					var password = conf.GetAttribute("credit_password");
					// 云统一模式，从账户配置中读取SysNodeId
					int cloudNodeId = 0;
					if (UfxCallback.IsCloudUnityMode)
					{
						// In cloud-unity mode the credit node saved by SaveCreditUser becomes the
						// systemNo. An empty or unparsable value leaves it at 0.
						var cloudNode = Global.UserConfig.GetItem("Default/CurrentCrdtCloudNode")?.Value;
						if (!string.IsNullOrEmpty(cloudNode))
						{
							int.TryParse(cloudNode, out cloudNodeId);
						}
					}
					if (!string.IsNullOrEmpty(fundAccount) && !string.IsNullOrEmpty(password))
					{
						var psw = Bribebex.License.LicenseHelper.Decrypt(password);
						return await CreditLogin(fundAccount, psw, false, false, cloudNodeId).ConfigureAwait(false);
					}
					else
					{
						return new Reply(999, "");
					}
				}
				else if (userType.HasFlag(UserType.Swap))
				{
					var fundAccount = conf.GetAttribute("swap_fund_account");
					var password = conf.GetAttribute("swap_password");
					// The saved token is passed only when swap_node_type is "ZX"; otherwise an
					// empty token is sent.
					var token = Global.SystemConfig.GetItem("DefaultConfig/IsSwapMode").GetAttribute("swap_node_type") == "ZX" ? conf.GetAttribute("swap_token") : "";
					if (!string.IsNullOrEmpty(fundAccount) && !string.IsNullOrEmpty(password))
					{
						var psw = Bribebex.License.LicenseHelper.Decrypt(password);
						return await SwapLogin(fundAccount, psw, token).ConfigureAwait(false);
					}
					else
					{
						return new Reply(999, "");
					}
				}
			}
			// No account group or auto-login disabled: an empty success reply. Since it is not one
			// of the typed replies, HandleAutoLoginResult keeps the user type as still missing.
			return new Bribebex.TradeApi.Reply();
		}
		private static void NotifyUserLogin(UserType userType)
		{
			IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<UserLoginMessage>>().Publish(new UserLoginMessage
			{
				UserType = userType
			});
		}
		/// <summary>
		/// Opens the settlement confirmation dialog only for UFT futures users whose login required
		/// confirmation and whose stored confirm date is older than LastDate. A missing
		/// UserProfile/{account}/ConfirmDate counts as 0, so any positive LastDate shows the
		/// dialog; a non-numeric value makes int.Parse throw.
		/// </summary>
		private static void ConfirmSettlement(FutuUser user)
		{
			if (user.Api is FutuUFTApi && user.RequireConfirmSettlement)
			{
				var confirmDateConfig = ((Bribebex.PBOXFAST.Infrastructure.Global)IoC.Get<IGlobal>()).UserConfig.GetItem(string.Format("UserProfile/{0}/ConfirmDate", user.FundAccount));
				var confirmDate = 0;
				if (confirmDateConfig != null)
				{
					confirmDate = int.Parse(confirmDateConfig.Value);
				}
				if (confirmDate < user.LastDate)
				{
					var p = IoC.Get<IPlugin>("SettlementConfirmViewModel");
					IoC.Get<WindowManager>().ShowDialog(p);
				}
			}
		}
		/// <summary>
		/// Returns an error text when the account level does not match the configured login plugin,
		/// and an empty string otherwise. It only applies with the setting on and the server
		/// reporting IsEnableVipFlag.
		/// </summary>
		private static string ValidAccountLevel(LoginResponse response)
		{
			var errorMessage = string.Empty;
			if (SettingService.Read<bool>("System/LoginSetting/IsEnableAccountLevelMatch"))
			{
				//交易站点开启了账户等级匹配，且服务器返回账户等级
				if (response.IsEnableVipFlag)
				{
					var plugin = SettingService.Read<string>("System/LoginSetting/LoginPlugin");
					// VipFlag '1' maps to 1 and any other character to 0. Level 1 is rejected for
					// NewLoginViewModel and level 0 for CJNewLoginViewModel, and other plugin
					// names never produce an error.
					var vipFlag = response.VipFlag == '1' ? 1 : 0;
					//账户等级与登录页面不匹配
					if (vipFlag == 1 && plugin == "NewLoginViewModel")
					{
						errorMessage = "请下载安装PTrade交易终端（极速版）登录使用！";
					}
					if (vipFlag == 0 && plugin == "CJNewLoginViewModel")
					{
						errorMessage = "请下载安装PTrade交易终端（简版）登录使用！";
					}
				}
			}
			return errorMessage;
		}
		/// <summary>
		/// When the privacy-agreement setting casts to true, defaulting to false, the remark sent
		/// at login states that the user acknowledged the agreement named by its title attribute.
		/// Otherwise the remark is empty.
		/// </summary>
		private static string GetClientRemark()
		{
			var configItem = Global.SystemConfig.GetItem("System/LoginSetting/IsEnablePrivacyAgreement");
			if (configItem != null && Bribebex.Core.ObjectHelper.CastTo(configItem.Value, false))
			{
				var title = configItem.GetAttribute("title");
				return $"用户已知晓该协议（{title}）并同意";
			}
			return string.Empty;
		}
		/// <summary>
		/// Shows the error, then records in PasswordForceUpdateInfo that this account of this type
		/// must change its password before opening SystemSettingViewModel modally. The settings
		/// screen can read those values while it is open.
		/// </summary>
		private static void PasswordForceUpdate(UserType accountType,string account)
		{
			MessageBox.Error($"密码不符合要求，请立即修改，{Global.PasswordForceUpdateInfo.AlphanumericErrorMessage}！", "错误");
			Global.PasswordForceUpdateInfo.IsNeedPasswordForceUpdate = true;
			Global.PasswordForceUpdateInfo.AccountType = accountType;
			Global.PasswordForceUpdateInfo.Account = account;
			var p = IoC.Get<IScreen>("SystemSettingViewModel");
			var res = IoC.Get<Bribebex.WPF.Core.WindowManager>().ShowDialog(p);
		}
	}
}
