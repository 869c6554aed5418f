/*
 * Wraps each swap trading request as a UFX call over the shared dataHandler and returns the
 * outcome inside a Reply object. Every method follows the same sequence: create the Reply,
 * configure a UfxFunction with a function number and three callbacks, await Call, then return the
 * Reply. The packer callback declares every request field first and then appends the values in
 * that same order, so each value lines up with its declared column. The unpacker callback fills
 * the Reply from the response rows, and the exception callback records failures on the Reply, so
 * callers check the Reply for errors.
 */
using TORREBEX.Communication;
using Bribebex.Core;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 互换API接口层
    /// </summary>
    public partial class SwapApi : ISwapApi, ITradeApi
    {
        /// <summary>
        /// 互换登出
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapLogoutResponse>> SwapLogout(SwapLogoutRequest request)
        {
            // The reply is created before the call so the callbacks can capture and fill it.
            var reply = new Reply<SwapLogoutResponse>();
            // Logout reads nothing from the response, so the unpacker callback is empty and leaves
            // the reply's payload untouched.
            await new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_LOGOUT,
                PackerHandler = packer =>
                {
                    // Only the session token is sent.
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddValue(request.UserToken);
                },
                UnPackerHandler = unpacker =>
                {

                },
                ExceptionHandler = ex =>
                {
                    // Only the exception message is kept here; any code carried by a UfxException
                    // is not recorded, unlike in QuerySwapContractRelaInfo.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // The reply is returned after Call completes, carrying whatever the callbacks wrote
            // into it.
            return reply;
        }

        /// <summary>
        /// 互换交易客户端密码修改
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapPwdModResponse>> SwapPwdMod(SwapPwdModRequest request)
        {
            var reply = new Reply<SwapPwdModResponse>();
            await new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_PASSWORD_MOD,
                PackerHandler = packer =>
                {
                    // Three columns are declared before any value is added. The values then follow
                    // in the same order: token, old password, new password. Reordering the
                    // AddValue calls would send each value under the wrong column.
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("old_password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("new_password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.OldPassword);
                    packer.AddValue(request.NewPassword);
                },
                UnPackerHandler = unpacker =>
                {
                    // The token returned by the server is copied onto the reply's Response; if the
                    // field is absent, it becomes an empty string.
                    reply.Response.UserToken = unpacker.GetStr("user_token", "");
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 互换合同查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapContractQryResponse>> QuerySwapContract(SwapContractQryRequest request)
        {
            var reply = new Reply<SwapContractQryResponse>();
            await new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_CONTRACT_QRY,
                PackerHandler = packer =>
                {
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddValue(request.UserToken);
                },
                UnPackerHandler = unpacker =>
                {
                    // Each response row becomes one item in reply.Result. If there are no rows,
                    // IsEOF is already true and the list stays empty.
                    while (!unpacker.IsEOF)
                    {
                        // Missing columns fall back to defaults: an empty string for text, 0 for
                        // enable_balance, and a space for cross_flag.
                        var rsp = new SwapContractQryResponse
                        {
                            ContractId = unpacker.GetStr("contract_id", ""),
                            EnableBalance = unpacker.GetDouble("enable_balance", 0),
                            FundAccount = unpacker.GetStr("fund_account", ""),
                            ClientId = unpacker.GetStr("client_id", ""),
                            ClientName = unpacker.GetStr("client_name", ""),
                            CrossFlag = unpacker.GetChar("cross_flag", ' '),
                            ProductName = unpacker.GetStr("product_name", ""),
                            MoneyType = unpacker.GetStr("money_type", ""),
                        };
                        reply.Result.Add(rsp);
                        // Next must run on every pass; without it IsEOF never changes and the loop
                        // does not end.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 互换子合同类型查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapSubContractTypeQryResponse>> QuerySwapSubContractType(SwapSubContractTypeQryRequest request)
        {
            var reply = new Reply<SwapSubContractTypeQryResponse>();
            await new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_SUB_CONTRACT_TYPE_QRY,
                PackerHandler = packer =>
                {
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    // contract_id limits the query to one contract. It is declared second, so its
                    // value is also added second.
                    packer.AddField("contract_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ContractId);
                },
                UnPackerHandler = unpacker =>
                {
                    while (!unpacker.IsEOF)
                    {
                        // compo_flag is read as a string here, while cross_flag is read as a
                        // single character with a space as default.
                        var rsp = new SwapSubContractTypeQryResponse
                        {
                            ContractId = unpacker.GetStr("contract_id", ""),
                            FundAccount = unpacker.GetStr("fund_account", ""),
                            ClientId = unpacker.GetStr("client_id", ""),
                            ClientName = unpacker.GetStr("client_name", ""),
                            CrossFlag = unpacker.GetChar("cross_flag", ' '),
                            MoneyType = unpacker.GetStr("money_type", ""),
                            CompoFlag = unpacker.GetStr("compo_flag", ""),
                        };
                        reply.Result.Add(rsp);
                        // Advancing the cursor is what ends the loop once the last row has been
                        // read.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }


        /// <summary>
        /// 互换合同关联合同信息查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapContractRelaInfoResponse>> QuerySwapContractRelaInfo(SwapContractRelaInfoRequest request)
        {
            var reply = new Reply<SwapContractRelaInfoResponse>();
            await new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_CONTRACT_RELATION_QRY,
                PackerHandler = packer =>
                {
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddValue(request.UserToken);
                },
                UnPackerHandler = unpacker =>
                {
                    while (!unpacker.IsEOF)
                    {
                        // Each row links a contract to its parent contract together with a
                        // sequence number, and all three are read as strings.
                        var rsp = new SwapContractRelaInfoResponse
                        {
                            ContractId = unpacker.GetStr("contract_id", ""),
                            ParentContractId = unpacker.GetStr("parent_contract_id", ""),
                            SeqNo = unpacker.GetStr("seq_no", "")
                        };
                        reply.Result.Add(rsp);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // A UfxException contributes its code as well as its message, so callers of
                    // this query can tell server error codes apart. Other exceptions set only the
                    // message.
                    if (ex is UfxException ufxEx)
                        reply.SetError(ufxEx.ExceptionCode, ufxEx.Message);
                    else
                        reply.SetError(ex.Message);
                }
            }.Call();
            // On failure the reply holds the error, plus any rows added before the exception.
            return reply;
        }
    }
}
