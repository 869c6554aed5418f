/*
 * Login and logout for the trade API, plus two helpers: one picks a stock account for an exchange,
 * one reads an error code from an unpacked reply. LoginAsync and LogoutAsync each build a
 * UfxFunction with a function number, fill the outgoing packet in PackerHandler, and await Call.
 * Their handlers are closures that write into the local Reply that the method returns. LoginAsync
 * also overwrites the shared SysNodeId that later UfxFunction instances are built with. Logout
 * therefore goes to the node learned at login, as long as login ran first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.Debug;
using System.Runtime.CompilerServices;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// Returns string.Empty if no accounts are loaded or none match exchangeType. With several
        /// matches it prefers the first one whose MainFlag is '1', and otherwise takes the first
        /// match. For example, if two accounts match and only the second has MainFlag '1', the
        /// second one's StockAccount is returned. A single match is returned whatever its flag.
        /// </summary>
        private string GetMalorneVexAccount(string exchangeType)
        {
            if (StockAccountInfos == null || StockAccountInfos.Count == 0)
            {
                return string.Empty;
            }
            // Where is deferred, so the Count() and First() calls below each enumerate
            // StockAccountInfos again.
            var stockAccountInfos = StockAccountInfos.Where(s => s.ExchangeType == exchangeType);
            if (stockAccountInfos == null || stockAccountInfos.Count() == 0)
            {
                return string.Empty;
            }
            // The main-flag preference only applies when there is more than one match.
            if (stockAccountInfos.Count() > 1)
            {
                if (stockAccountInfos.Any(s => s.MainFlag == '1'))
                {
                    return stockAccountInfos.First(s => s.MainFlag == '1').StockAccount;
                }
            }
            return stockAccountInfos.First().StockAccount;
        }

        /// <summary>
        /// Returns the raw text of the first non-empty column among error_no, ERROR_NO and
        /// title_status, checked in that order. It returns string.Empty when all three are empty or
        /// missing, because each lookup defaults to "".
        /// </summary>
        private string ReadErrorMessage(IT2UnPacker unpacker)
        {
            string errorNoStr = unpacker.GetStr("error_no", "");
            if (!string.IsNullOrEmpty(errorNoStr)) { return errorNoStr; }
            errorNoStr = unpacker.GetStr("ERROR_NO", "");
            if (!string.IsNullOrEmpty(errorNoStr)) { return errorNoStr; }
            errorNoStr = unpacker.GetStr("title_status", "");
            if (!string.IsNullOrEmpty(errorNoStr)) { return errorNoStr; }
            return string.Empty;
        }

        #region 用户登录
        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<LoginResponse>> LoginAsync(LoginRequest request)
        {
            Reply<LoginResponse> reply = new Reply<LoginResponse>();
            // The function is built with the SysNodeId current at call time. Before a successful
            // login this is whatever value the field already holds.
            await new UfxFunction(this.t2DataHandler, SysNodeId)
            {
                FunctionNo = 362100,
                PackerHandler = packer =>
                {
                    #region 发送请求包
                    // Common sender fields go first. The login-specific fields declared below come
                    // after them.
                    this.packSender(packer);
                    #region 超长字段
                    packer.AddField("entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("version_no_s", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("branch_no_s", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("ver_no", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("s_version_no", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("terminal_no", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("secu_token", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("access_type", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("unitfrom", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("mp_terminal_code", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("auth_code", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("mp_client_guid", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("mp_client_md5", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("mp_client_parm", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("mp_ip", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("mp_mac", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("security_info", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("mp_client_version", T2PackerFieldType.Chars, 16000000, 4);
                    #endregion
                    // The values below are added in the same sequence as the fields declared
                    // above. Reordering, adding or removing on either side shifts values into the
                    // wrong columns.
                    this.packRequestSender(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.SessionNo);
                    packer.AddValue(request.TerminalType);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.IsEncode);
                    packer.AddValue(request.CheckKeyFlag);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.DiskSerial);
                    packer.AddValue(request.ClientIP);
                    // TerminalType, ClientIP, ClientMAC and ClientVersion are each sent twice in
                    // this list, filling two different columns apiece.
                    packer.AddValue(request.TerminalType);
                    packer.AddValue(request.ClientVersion);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientMD5);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.SecurityInfo);
                    packer.AddValue(request.ClientVersion);
                    #endregion
                },
                UnPackerHandler = unpacker =>
                {
                    #region 返回数据包解析
                    // Fields are written straight onto reply.Response, so the caller reads them
                    // from the returned reply once Call completes.
                    LoginResponse response = reply.Response;
                    response.BranchNo = unpacker.GetInt("branch_no", 0);
                    response.InitDate = unpacker.GetInt("init_date", 0);
                    response.ClientId = unpacker.GetStr("client_id", "");
                    response.ClientName = unpacker.GetStr("client_name", "");
                    response.FundAccount = unpacker.GetStr("fund_account", "");
                    response.UserToken = unpacker.GetStr("user_token", "");
                    response.AssetProp = unpacker.GetChar("asset_prop", '0');
                    // OpStation is copied from the request, not read from the reply.
                    response.OpStation = request.OpStation;
                    response.SysnodeId = unpacker.GetInt("sysnode_id", 0);
                    // This assignment changes the shared routing node for every later UfxFunction
                    // call. In XC mode it is forced to 0. Otherwise it takes the server's
                    // sysnode_id, which is 0 if the column is absent.
                    SysNodeId = UfxCallback.IsXCMode ? 0 : unpacker.GetInt("sysnode_id", 0);
                    response.NodeType = unpacker.GetInt("node_type", 0);
                    response.ClientRights = unpacker.GetStr("client_rights", "");
                    // FindColIndex returns -1 when the reply has no entrust_way column. In that
                    // case the entrust way sent in the request is kept, instead of being replaced
                    // by the '0' default.
                    if (unpacker.FindColIndex("entrust_way") == -1)
                    {
                        response.OpEntrustWay = request.OpEntrustWay;
                    }
                    else
                    {
                        response.OpEntrustWay = unpacker.GetChar("entrust_way", '0');
                    }
                    // A server-side error code lands here on the response and does not go through
                    // SetError. Callers must check ErrorNo as well as the reply's error state.
                    response.ErrorNo = unpacker.GetInt("error_no", 0);
                    response.ErrorInfo = unpacker.GetStr("error_info", "");
                    #endregion
                },
                ExceptionHandler = ex =>
                {
                    // Exceptions raised during the call mark the reply as failed with the
                    // exception message. The method still returns the reply instead of throwing.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }
        #endregion
        #region 退出请求
        /// <summary>
        /// 退出请求
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<LogoutResponse>> LogoutAsync(LogoutRequest request)
        {
            Reply<LogoutResponse> reply = new Reply<LogoutResponse>();
            // The call uses the SysNodeId set by the last LoginAsync, so logging out before
            // logging in targets whatever node the field held.
            await new UfxFunction(this.t2DataHandler, SysNodeId)
            {
                FunctionNo = 362614,
                PackerHandler = packer =>
                {
                    #region 发送请求包
                    this.packSender(packer);
                    // Twelve fields are declared here, matched in order by the twelve AddValue
                    // calls after packRequestSender.
                    packer.AddField("op_station", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("mp_client_guid", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("mp_client_parm", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("mp_ip", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("mp_mac", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("mp_client_version", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("search_reason", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("operate_entid", T2PackerFieldType.Chars, 16000000, 4);
                    packer.AddField("date", T2PackerFieldType.Chars, 16000000, 4);
                    this.packRequestSender(packer, request);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    // From here on, the values fill the mp_client_version, search_reason,
                    // operate_entid and date columns. OpStation, ClientIP and ClientMAC are sent a
                    // second time.
                    packer.AddValue(request.TerminalVersion);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    #endregion
                },
                ExceptionHandler = ex =>
                {
                    // With no UnPackerHandler set, nothing from the server reply is parsed. The
                    // returned reply reports only whether an exception occurred.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }
        #endregion
    }
}
