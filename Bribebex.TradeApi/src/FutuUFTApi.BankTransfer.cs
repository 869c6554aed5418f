/*
 * Wraps back-end UFX functions for the futures account, covering the login log, bank transfer
 * record query, bank-securities transfer and password change, as async calls that each return a
 * Reply. Each method builds a UfxFunction on the shared DataHandler and sets its function number.
 * A PackerHandler declares the request fields and then appends the request values, an optional
 * UnPackerHandler reads the result rows, and an ExceptionHandler copies the error message into the
 * Reply. Failures seen by the ExceptionHandler are recorded on the Reply rather than rethrown. The
 * transfer query pages through results by feeding each page's last position string back into the
 * request.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期货UFT接口实现类
    /// </summary>
    public partial class FutuUFTApi : IFutuApi, ITradeApi
    {
        #region 登录相关
        /// <summary>
        /// 370900-登录日志插入
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<FutuLoginLogInsertResponse>> FutuLoginLogInsert(FutuLoginLogInsertRequest request)
        {
            // Delegates to the static overload using this instance's DataHandler and node id 0.
            return FutuLoginLogInsert(DataHandler, 0, request);
        }

        /// <summary>
        /// 370900 sent on the given connection and node (FutuPTradeApi sends its login log so too).
        /// </summary>
        internal static async Task<Reply<FutuLoginLogInsertResponse>> FutuLoginLogInsert(IT2DataHandler t2, int sysNodeId, FutuLoginLogInsertRequest request)
        {
            // Created before the call so that the handler lambdas can capture it and write into
            // it. There is no UnPackerHandler here, so on success the response carries no returned
            // fields.
            var reply = new Reply<FutuLoginLogInsertResponse>();
            await new UfxFunction(t2, sysNodeId)
            {
                FunctionNo = 370900,
                PackerHandler = (packer) =>
                {
                    // All fields are declared first and the values are appended afterwards in the
                    // same order. AddValue takes no field name, so each value lines up with its
                    // field by position. Reordering one list without the other shifts every later
                    // value into the wrong field.
                    packer.AddField("2315", T2PackerFieldType.CHAR, 16000000, 4);//委托方向
                    packer.AddField("10040", T2PackerFieldType.STRING, 16000000, 4);//操作站点
                    packer.AddField("1180", T2PackerFieldType.INT, 16000000, 4);//分支机构代码
                    packer.AddField("1205", T2PackerFieldType.STRING, 16000000, 4);//客户代码
                    packer.AddField("1206", T2PackerFieldType.STRING, 16000000, 4);//资金账号
                    packer.AddField("1208", T2PackerFieldType.STRING, 16000000, 4);//密码
                    packer.AddField("8418", T2PackerFieldType.STRING, 16000000, 4);//用户令牌
                    packer.AddField("8440", T2PackerFieldType.STRING, 16000000, 4);//登陆站点
                    packer.AddField("8464", T2PackerFieldType.CHAR, 16000000, 4);//登陆方式
                    packer.AddField("10070", T2PackerFieldType.STRING, 16000000, 4);//客户端程序版本号
                    packer.AddField("8314", T2PackerFieldType.STRING, 16000000, 4);//客户端操作系统类型
                    packer.AddField("8346", T2PackerFieldType.STRING, 16000000, 4);//计算机名
                    packer.AddField("8382", T2PackerFieldType.STRING, 16000000, 4);//计算机登陆用户名
                    packer.AddField("8258", T2PackerFieldType.STRING, 16000000, 4);//客户端IP
                    packer.AddField("8288", T2PackerFieldType.STRING, 16000000, 4);//客户端MAC
                    packer.AddField("3246", T2PackerFieldType.CHAR, 16000000, 4);//登录场景
                    packer.AddField("3612", T2PackerFieldType.STRING, 16000000, 4);//备注
                    // The order must match the AddField calls above: OpEntrustWay fills 2315,
                    // OpStation fills 10040, and so on down to Remark in 3612.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.LoginStation);
                    packer.AddValue(request.ClientType);
                    packer.AddValue(request.TerminalVersion);
                    packer.AddValue(request.ClientOsType);
                    packer.AddValue(request.ClientCompName);
                    packer.AddValue(request.ClientUserName);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.LoginType);
                    packer.AddValue(request.Remark);
                },
                ExceptionHandler = (ex) =>
                {
                    // The exception message becomes the reply's error text. The awaited Call is
                    // not expected to surface the exception to this method.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // Returned both on success and on failure, and callers tell the two apart from the
            // reply's error state.
            return reply;
        }
        #endregion

        /// <summary>
        /// 332250银证流水查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<BankTransferQryResponse>> BankTransferQry(BankTransferQryRequest request)
        {
            Reply<BankTransferQryResponse> reply = new Reply<BankTransferQryResponse>();
            // Seeding count with the page size guarantees the loop body runs at least once.
            int count = request.QueryRequestNum;
            string positionStr = "";
            // Keeps requesting pages while the last page came back full and no error was recorded.
            // For example, with QueryRequestNum 50, a first page of 50 rows triggers another
            // request, and a second page of 12 rows ends the loop because 12 < 50. If
            // QueryRequestNum is 0 or less, the loop stops only on an empty page or an error.
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                // Reset before each call so that count holds only the rows of the page just
                // fetched.
                count = 0;
                await new UfxFunction(DataHandler)
                {
                    FunctionNo = 332250,
                    PackerHandler = (packer) =>
                    {
                        packer.AddField("1180", T2PackerFieldType.INT, 16000000, 4);//分支机构代码
                        packer.AddField("2315", T2PackerFieldType.CHAR, 16000000, 4);//委托方向
                        packer.AddField("10040", T2PackerFieldType.STRING, 16000000, 4);//操作站点
                        packer.AddField("1205", T2PackerFieldType.STRING, 16000000, 4);//客户代码
                        packer.AddField("1206", T2PackerFieldType.STRING, 16000000, 4);//资金账号
                        packer.AddField("1208", T2PackerFieldType.STRING, 16000000, 4);//密码
                        packer.AddField("8418", T2PackerFieldType.STRING, 16000000, 4);//用户令牌
                        packer.AddField("3536", T2PackerFieldType.CHAR, 16000000, 4);//资产属性
                        packer.AddField("346", T2PackerFieldType.STRING, 16000000, 4);//委托编号
                        packer.AddField("1032", T2PackerFieldType.INT, 16000000, 4);//功能键
                        // Carries the paging position. On the first pass it is whatever the caller
                        // put in request.PositionStr, and on later passes it is the last row's
                        // position from the previous page.
                        packer.AddField("3536", T2PackerFieldType.STRING, 16000000, 4);//定位串
                        packer.AddField("6116", T2PackerFieldType.INT, 16000000, 4);//查询请求数量
                       
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.EntrustNo);
                        packer.AddValue(request.ActionIn);
                        packer.AddValue(request.PositionStr);
                        packer.AddValue(request.QueryRequestNum);

                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // Reads rows until the unpacker reports end of data. Rows from every page
                        // are appended to the same reply.Result.
                        while (!unpacker.IsEOF)
                        {
                            var command = new BankTransferQryResponse()
                            {
                                EntrustTime= unpacker.GetInt("584"), 
                                BankName= unpacker.GetStr("7728"), 
                                EntrustNo= unpacker.GetStr("346"), 
                                MoneyType= unpacker.GetStr("3650"), 
                                TransName= unpacker.GetStr("7790"), 
                                OccurBalance= unpacker.GetDouble("7814"), 
                                BktransStatus= unpacker.GetChar("7844"), 
                                CancelInfo= unpacker.GetStr("1466"), 
                                BankErrorInfo= unpacker.GetStr("7876"), 
                                PositionStr = unpacker.GetStr("3536"),                   
                            };
                            // Overwritten on each row, so after the page it holds the last row's
                            // position string, which is where the next page starts.
                            positionStr = command.PositionStr;
                            // Only the very first row across all pages becomes reply.Response.
                            // Later pages find Result non-empty and skip this step.
                            if (reply.Result.Count == 0)
                            {
                                reply.Response = command;
                            }
                            reply.Result.Add(command);
                            unpacker.Next();
                            ++count;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        reply.SetError(ex.Message);
                    }
                }.Call();
                // Mutates the caller's request object, so after the method returns its PositionStr
                // points past the last row fetched.
                request.PositionStr = positionStr;
                // An empty page ends paging even when QueryRequestNum is 0 or less, where the loop
                // condition alone would not stop it.
                if (count == 0)
                    break;
            }

            // Result holds every row collected before paging stopped. If a later page fails, the
            // rows from earlier pages remain alongside the error.
            return reply;
        }

        /// <summary>
        /// 332200银证转帐
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request)
        {
            Reply<BankSecuTransferResponse> reply = new Reply<BankSecuTransferResponse>();
            await new UfxFunction(DataHandler)
            {
                FunctionNo = 332200,
                PackerHandler = (packer) =>
                {
                    packer.AddField("1180", T2PackerFieldType.INT, 16000000, 4);//分支机构代码
                    packer.AddField("2315", T2PackerFieldType.CHAR, 16000000, 4);//委托方向
                    packer.AddField("10040", T2PackerFieldType.STRING, 16000000, 4);//操作站点
                    packer.AddField("1205", T2PackerFieldType.STRING, 16000000, 4);//客户代码
                    packer.AddField("1206", T2PackerFieldType.STRING, 16000000, 4);//资金账号
                    packer.AddField("1208", T2PackerFieldType.STRING, 16000000, 4);//密码
                    packer.AddField("8418", T2PackerFieldType.STRING, 16000000, 4);//用户令牌
                    packer.AddField("3536", T2PackerFieldType.CHAR, 16000000, 4);//资产属性
                    packer.AddField("7910", T2PackerFieldType.STRING, 16000000, 4);//银行密码
                    packer.AddField("7940", T2PackerFieldType.STRING, 16000000, 4);//资金密码
                    packer.AddField("3650", T2PackerFieldType.STRING, 16000000, 4);//币种
                    packer.AddField("7750", T2PackerFieldType.STRING, 16000000, 4);//银行账号
                    packer.AddField("7814", T2PackerFieldType.STRING, 16000000, 4);//发生金额
                    packer.AddField("7970", T2PackerFieldType.CHAR, 16000000, 4);//转账方向

                    // Values follow the field order above, one per field. For example,
                    // OccurBalance goes into 7814 and TransferDirection into 7970.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.BankPassword);
                    packer.AddValue(request.FundPassword);
                    packer.AddValue(request.MoneyType);
                    packer.AddValue(request.BankNo);
                    packer.AddValue(request.OccurBalance);
                    packer.AddValue(request.TransferDirection);
                   
                },
                UnPackerHandler = (unpacker) =>
                {
                    // The entrust number of the transfer is the only value read from a successful
                    // reply.
                    reply.Response.EntrustNo = unpacker.GetStr("346");
                },
                ExceptionHandler = (ex) =>
                {
                    // Casts the exception to UfxException to reach the raw reply buffer, because
                    // the error packet may still hold data worth keeping.
                    var buffer = (ex as UfxException).Buffer;
                    // Unpacks the error buffer with a T2 unpacker taken from UcfContext. That
                    // unpacker is handed back by the ReleaseT2UnPacker call below.
                    var t2UnPacker = TORREBEX.WPF.Core.UcfContext.T2.GetT2UnPacker(buffer);
                    var outActioin = reply.Response;
                    // Only when field 838 of the error packet equals -65 is the entrust number
                    // from that packet kept on the response. The caller then sees both the number
                    // and the error.
                    if (t2UnPacker.GetInt("838") == -65)
                    {
                        outActioin.EntrustNo = t2UnPacker.GetStr("346");
                    }
                    // Releases the unpacker before the error is recorded. Any other outcome of
                    // field 838 still passes through this release.
                    UcfContext.T2.ReleaseT2UnPacker(t2UnPacker);
                    // Error text is set last, after any entrust number has been copied across.
                    reply.SetError(ex.Message);
                }

            }.Call();
            return reply;
        }

        /// <summary>
        /// 331101  密码修改
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ModifyPwdResponse>> ModifyPwd(ModifyPwdRequest request)
        {
            Reply<ModifyPwdResponse> reply = new Reply<ModifyPwdResponse>();
            // The function number comes from the FutuFunctionKey constant instead of a literal.
            await new UfxFunction(DataHandler)
            {
                FunctionNo = FutuFunctionKey.FUNC_CLIENT_PWD_MOD,
                PackerHandler = (packer) =>
                {
                    packer.AddField("1180", T2PackerFieldType.INT, 16000000, 4);//分支机构代码
                    packer.AddField("2315", T2PackerFieldType.CHAR, 16000000, 4);//委托方向
                    packer.AddField("10040", T2PackerFieldType.STRING, 16000000, 4);//操作站点
                    packer.AddField("1205", T2PackerFieldType.STRING, 16000000, 4);//客户代码
                    packer.AddField("1206", T2PackerFieldType.STRING, 16000000, 4);//资金账号
                    packer.AddField("1208", T2PackerFieldType.STRING, 16000000, 4);//密码
                    packer.AddField("8010", T2PackerFieldType.CHAR, 16000000, 4);//修改密码类型
                    packer.AddField("8418", T2PackerFieldType.STRING, 16000000, 4);//用户令牌
                    packer.AddField("3536", T2PackerFieldType.CHAR, 16000000, 4);//资产属性
                    packer.AddField("8040", T2PackerFieldType.STRING, 16000000, 4);//新密码

                    // Values match the field order above. PasswordType sits between Password and
                    // UserToken, just as 8010 sits between 1208 and 8418.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.PasswordType);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.NewPassword);
                },
                ExceptionHandler = (ex) =>
                {
                    // With no UnPackerHandler, the reply reports success or failure only and
                    // carries no response fields.
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }
    }
}
