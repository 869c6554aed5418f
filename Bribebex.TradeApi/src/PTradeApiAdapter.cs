/*
 * Wraps four gateway requests as async calls: login, branch lookup, password change and menu
 * fetch. Each method creates a Reply, then configures a UfxFunction with a function number and
 * handlers. PackerHandler declares the request fields with AddField and then supplies the values
 * with AddValue. UnPackerHandler copies response columns into the reply, and ExceptionHandler
 * records failures on it. Login stores SysNodeId on the instance, and ModifyPwd passes that stored
 * value to its UfxFunction, so the password change targets the node chosen at login.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.Log;
using Newtonsoft.Json;


namespace Bribebex.TradeApi 
{
	/// <summary>
	///     PTrade普通模式SDK适配器
	/// </summary>
	public partial class PTradeApi : ISecuApi, ITradeApi
	{

		/// <summary>
		///     登录
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public async Task<Reply<LoginResponse>> Login(LoginRequest request) {
			// The reply is created before the call because the handler lambdas capture it and fill
			// it in while the call runs.
			var reply = new Reply<LoginResponse>();
			// Login is the only call here built with the system number taken from the request;
			// ModifyPwd uses the node stored below, and the other two calls use none.
			var call = new UfxFunction(request.SystemNo) {
				FunctionNo = 362100,
				PackerHandler = packer => {
					// HeaderPacker runs first, then this method's nine field declarations, then
					// RequestPacker, and only then the values.
					HeaderPacker(packer);
					packer.AddField("login_type", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("yyb_no", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("opstation", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("rmt_app_info", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("account_type", T2PackerFieldType.Char, 16000000, 4);
					RequestPacker(packer, request);
					// The nine values follow the order of the nine fields declared above, so the
					// two lists must be reordered together.
					packer.AddValue(request.LoginType);
					packer.AddValue(request.Password);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.YybNo);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.ClientMAC);
					packer.AddValue(request.ClientIP);
					packer.AddValue(request.RmtAppInfo);
					packer.AddValue(request.AccountType);
				},
				UnPackerHandler = unpacker => {
					// Results go into the reply's single Response object rather than a list, and
					// are read from the unpacker's current row only.
					LoginResponse result = reply.Response;
					result.BranchNo = unpacker.GetInt("branch_no", 0);
					result.InitDate = unpacker.GetInt("init_date");
					result.ClientId = unpacker.GetStr("client_id", "");
					result.FundAccount = unpacker.GetStr("fund_account");
					// ClientName falls back to FundAccount when the column is missing; the
					// following check also covers a column that is present but empty, for example
					// client_name "" gives the fund account.
					result.ClientName = unpacker.GetStr("client_name", result.FundAccount);
					if (string.IsNullOrEmpty(result.ClientName)) {
						result.ClientName = unpacker.GetStr("fund_account");
					}
					result.UserToken = unpacker.GetStr("user_token", "");
					// AssetProp and, below, OpEntrustWay keep the caller's own values when the
					// gateway does not return them.
					result.AssetProp = unpacker.GetChar("asset_prop", request.AssetProp);
					result.OpStation = request.OpStation;
					// A column index of -1 means op_entrust_way is absent from the response. In
					// that case the request's value is used instead of the '0' default.
					if (unpacker.FindColIndex("op_entrust_way") == -1) {
						result.OpEntrustWay = request.OpEntrustWay;
					}
					else {
						result.OpEntrustWay = unpacker.GetChar("op_entrust_way", '0');
					}
					result.SysnodeId = unpacker.GetInt("sysnode_id", 0);
					
					// SysNodeId is instance state used later by ModifyPwd. Cloud unity mode keeps
					// the request's system number, XC mode forces 0, and otherwise the returned
					// sysnode_id is used, or 0 if it is missing.
					if (UfxCallback.IsCloudUnityMode)
					{
						this.SysNodeId = request.SystemNo;
					}
					else
					{
						this.SysNodeId = UfxCallback.IsXCMode ? 0 : unpacker.GetInt("sysnode_id", 0);  //XC单机模式原本的逻辑是0
					}
					result.NodeType = unpacker.GetInt("node_type", 0);
					result.ClientRights = unpacker.GetStr("client_rights", "");
					result.CorpRiskLevel = unpacker.GetInt("corp_risk_level", 0);
					result.OrganFlag = unpacker.GetChar("organ_flag", '0');
					result.SysStatus = unpacker.GetChar("sys_status", '0');
					result.ErrorNo = unpacker.GetInt("error_no", 0);
					result.ErrorInfo = unpacker.GetStr("error_info", "");
					result.ParttionId = unpacker.GetInt("partition_id", 1);
					result.QuantServerId = unpacker.GetStr("quant_server_id", "");
					result.SysVersionNo = unpacker.GetStr("sys_version_no", "");
					// Presence and value are tracked separately: IsEnableVipFlag is true whenever
					// the column exists, and VipFlag is '0' when it does not.
					result.IsEnableVipFlag = unpacker.FindColIndex("is_enable_vip_flag") != -1;
					result.VipFlag = unpacker.GetChar("is_enable_vip_flag", '0');
					result.WeakPwdCheckFlag = unpacker.GetChar("weak_pwd_check_flag", '0');
					// A response with two or more rows marks the login as two-hub, even though
					// only the first row's values are copied.
					result.IsTwoHub = unpacker.RowCount > 1;
				},
				ExceptionHandler = ex => {
					// A UfxException keeps its error code in the reply; any other exception
					// contributes only its message.
					UfxException ufxEx;
					if ((ufxEx = (ex as UfxException)) != null) {
						reply.SetError(ufxEx.ExceptionCode, ufxEx.Message);
					}
					else {
						reply.SetError(ex.Message);
					}
				}
			}.Call();
			// The handlers fill reply during the call, so it must be awaited before the reply is
			// returned.
			await call;
			return reply;
		}

		/// <summary>
		///     券商分支查询
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public async Task<Reply<QueryBranchInfoResponse>> QueryBranchInfo(QueryBranchInfoRequest request) {
			var reply0 = new Reply<QueryBranchInfoResponse>();
			// No system number is passed here, unlike Login and ModifyPwd.
			var response0 = new UfxFunction() {
				FunctionNo = 362799,
				PackerHandler = packer => {
					HeaderPacker(packer);
					packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
					RequestPacker(packer, request);
					packer.AddValue(request.FundAccount);
				},
				UnPackerHandler = unpacker => {
					// Each row becomes one list entry. Without Next the loop would never reach
					// EOF, and an empty response leaves Result empty.
					while (!unpacker.IsEOF) {
						reply0.Result.Add(new QueryBranchInfoResponse {
							FundAccount = unpacker.GetStr("fund_account", ""),
							AssetProp = unpacker.GetChar("asset_prop", '\0'),
							BranchName = unpacker.GetStr("branch_name", ""),
							BranchNo = unpacker.GetStr("branch_no", ""),
							ClientId = unpacker.GetStr("client_id", ""),
							Orgid = unpacker.GetStr("orgid", "")
						});
						unpacker.Next();
					}
				},
				ExceptionHandler = ex => {
					// Only the message is kept, so a UfxException's code is dropped here.
					reply0.SetError(ex.Message);
				}
			}.Call();
			await response0;
			return reply0;
		}

		/// <summary>
		///     修改客户账户密码
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public async Task<Reply<ModifyPwdResponse>> ModifyPwd(ModifyPwdRequest request) {
			var reply0 = new Reply<ModifyPwdResponse>();
			// The function number comes from the request. There is no UnPackerHandler, so a
			// successful reply carries no response data.
			var response0 = new UfxFunction(SysNodeId) {
				FunctionNo = request.FunctionNo,
				PackerHandler = packer => {
					HeaderPacker(packer);
					packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
					packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("op_orgid", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("terminal_type", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("new_password", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("user_guid", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("user_info", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("user_ip", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("user_mac", T2PackerFieldType.String, 16000000, 4);
					RequestPacker(packer, request);
					// The fifteen values match the field order above. op_orgid receives OpStation,
					// and the user_guid, user_info, user_ip and user_mac fields receive the
					// Client-named properties.
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.PasswordType);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.TerminalType);
					packer.AddValue(request.NewPassword);
					packer.AddValue(request.AssetProp);
					packer.AddValue(request.ClientGuid);
					packer.AddValue(request.ClientInfo);
					packer.AddValue(request.ClientIP);
					packer.AddValue(request.ClientMAC);
				},
				ExceptionHandler = ex => {
					reply0.SetError(ex.Message);
				}
			}.Call();
			await response0;
			return reply0;
		}

		/// <summary>
		///     获取菜单信息
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public async Task<Reply<AcquireMenuResponse>> AcquireMenu(AcquireMenuRequest request) {
			var reply0 = new Reply<AcquireMenuResponse>();
			// Both an ESB message and a T2 pack are configured for this call; nothing in this
			// method chooses between them.
			var response0 = new UfxFunction() {
				FunctionNo = 102285,
				ESBHandler = esbmsg => {
					// Builds the JSON body {"fund_account": ..., "asset_prop": ...}. The text is
					// read after the using block, once the writer has been disposed.
					StringBuilder stringBuilder = new StringBuilder();
					using (JsonWriter jsonWriter = new JsonTextWriter(new StringWriter(stringBuilder))) {
						jsonWriter.WriteStartObject();
						jsonWriter.WritePropertyName("fund_account");
						jsonWriter.WriteValue(request.FundAccount);
						jsonWriter.WritePropertyName("asset_prop");
						jsonWriter.WriteValue(request.AssetProp);
						jsonWriter.WriteEndObject();
					}
					esbmsg.MsgBody = Encoding.UTF8.GetBytes(stringBuilder.ToString());
					// Item 23 gets three strings at indexes 0, 1 and 2, in this order.
					esbmsg.GetItem(23).SetString("SelectUserPath", 0);
					esbmsg.GetItem(23).SetString("YJRZ", 1);
					esbmsg.GetItem(23).SetString("getMenu", 2);
				},
				PackerHandler = packer => {
					HeaderPacker(packer);
					packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("op_orgid", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
					packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("terminal_type", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("user_guid", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("user_info", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("user_ip", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("user_mac", T2PackerFieldType.String, 16000000, 4);
					RequestPacker(packer, request);
					packer.AddValue(request.OpEntrustWay);
					// As in ModifyPwd, op_orgid is filled from OpStation, and the twelve values
					// follow the twelve fields above.
					packer.AddValue(request.OpStation);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.TerminalType);
					packer.AddValue(request.AssetProp);
					packer.AddValue(request.ClientGuid);
					packer.AddValue(request.ClientInfo);
					packer.AddValue(request.ClientIP);
					packer.AddValue(request.ClientMAC);
				},
				UnPackerHandler = unpacker => {
					// Reads every row into the list until EOF, advancing with Next each time; zero
					// rows leave Result empty.
					while (!unpacker.IsEOF) {
						reply0.Result.Add(new AcquireMenuResponse {
							MenuId = unpacker.GetStr("menu_id", ""),
							MenuName = unpacker.GetStr("menu_name", ""),
							MenuSite = unpacker.GetStr("menu_site", ""),
							MenuParentId = unpacker.GetStr("menu_upid", ""),
							MenuPath = unpacker.GetStr("menu_path", ""),
							MenuIcon = unpacker.GetStr("menu_icon", ""),
							CustomFlag = unpacker.GetChar("rownum", '0')
						});
						unpacker.Next();
					}
				},
				ExceptionHandler = ex => {
					// Errors keep only the exception message, whatever its type.
					reply0.SetError(ex.Message);
				}
			}.Call();
			await response0;
			return reply0;
		}
	}
}
