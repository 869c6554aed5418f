/*
 * Wraps four account-session calls over the shared T2 connection. They are login logging, session
 * lookup, client authentication and system-info submission. Each call builds a UfxFunction with a
 * function number, packs its request into named fields, and awaits Call(). The calls report back
 * through a Reply object that the handler lambdas fill in. Only GetSession reads a result. It
 * takes the session id from the std term id field, and ClientAuth and SubmitSystemInfo send a
 * request's SessionId back under that same field.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

using Newtonsoft.Json;
using TORREBEX.Communication;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class FutuUFTApi : IFutuApi, ITradeApi
    {
        #region 登录连接
        /// <summary>
        /// Sends fund account, password and asset property. No UnPackerHandler is set, so nothing
        /// is read back; the caller learns the outcome only from whether an error was set on the
        /// reply.
        /// </summary>
        public Task<Reply<FutuLoginLogInsertResponse>> LoginLogInsert(FutuLoginLogInsertRequest request)
        {
            // The public method is not async itself; it returns the Task of this local async
            // function, so the request is packed only when that task runs.
            async Task<Reply<FutuLoginLogInsertResponse>> GetTask()
            {
                // Created before Call so the handler lambdas below can capture it and write into
                // it while the call runs.
                Reply<FutuLoginLogInsertResponse> reply = new Reply<FutuLoginLogInsertResponse>();
                await new UfxFunction(T2)
                {
                    FunctionNo = FutuFunctionKey.FUNC_FUTU_LOGIN_LOG_INSERT,
                    PackerHandler = packer =>
                    {
                        // All fields are declared first and values appended afterwards. AddValue
                        // carries no field name, so each value is linked to the field at the same
                        // position; reordering one list without the other would put values under
                        // the wrong fields.
                        packer.AddField(fldFundAccount, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(fldAccountPassword, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(fldAssetProp, T2PackerFieldType.CHAR, 16000000, 4);

                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.AssetProp);
                    },
                    ExceptionHandler = ex =>
                    {
                        // Only the exception message is kept; when this handler runs, the failure
                        // surfaces as an error on the returned reply rather than as a thrown
                        // exception.
                        reply.SetError(ex.Message);
                    }
                }.Call();

                return reply;
            }
            return GetTask();
        }

        /// <summary>
        /// Packs the same three inputs as LoginLogInsert but under a different function number, and
        /// reads a result back.
        /// </summary>
        public Task<Reply<FutuGetSessionResponse>> GetSession(FutuGetSessionRequest request)
        {
            async Task<Reply<FutuGetSessionResponse>> GetTask()
            {
                Reply<FutuGetSessionResponse> reply = new Reply<FutuGetSessionResponse>();
                await new UfxFunction(T2)
                {
                    FunctionNo = FutuFunctionKey.FUNC_GET_CLIENT_CONNECTION_SESSION_ID,
                    PackerHandler = packer =>
                    {
                        packer.AddField(fldFundAccount, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(fldAccountPassword, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(fldAssetProp, T2PackerFieldType.CHAR, 16000000, 4);

                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.AssetProp);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // The session id comes from the std term id field. This is the value later
                        // sent as SessionId by ClientAuth and SubmitSystemInfo, which pack it
                        // under the same field.
                        reply.Response.SessionId = unpacker.GetStr(fldStdTermId);
                    },
                    ExceptionHandler = ex =>
                    {
                        reply.SetError(ex.Message);
                    }
                }.Call();

                return reply;
            }
            return GetTask();
        }

        /// <summary>
        /// Authenticates the client with the app id, the session id and its encrypted form, plus
        /// the account and asset property.
        /// </summary>
        public Task<Reply<FutuClientAuthResponse>> ClientAuth(FutuClientAuthRequest request)
        {
            async Task<Reply<FutuClientAuthResponse>> GetTask()
            {
                Reply<FutuClientAuthResponse> reply = new Reply<FutuClientAuthResponse>();
                await new UfxFunction(T2)
                {
                    FunctionNo = FutuFunctionKey.FUNC_CLIENT_AUTH,
                    PackerHandler = packer =>
                    {
                        packer.AddField(fldFundAccount, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(fldAppId, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(fldStdTermId, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(fldEncryptedSessionId, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(fldAssetProp, T2PackerFieldType.CHAR, 16000000, 4);

                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.AppId);
                        // SessionId goes under fldStdTermId, matching the field GetSession read it
                        // from.
                        packer.AddValue(request.SessionId);
                        packer.AddValue(request.EncryptedSessionId);
                        packer.AddValue(request.AssetProp);
                    },
                    ExceptionHandler = ex =>
                    {
                        reply.SetError(ex.Message);
                    }
                }.Call();

                return reply;
            }
            return GetTask();
        }

        /// <summary>
        /// Submits the client's system information with its integrity value and abnormal type,
        /// keyed by account, app id and session id.
        /// </summary>
        public Task<Reply<FutuSubmitSystemInfoResponse>> SubmitSystemInfo(FutuSubmitSystemInfoRequest request)
        {
            async Task<Reply<FutuSubmitSystemInfoResponse>> GetTask()
            {
                Reply<FutuSubmitSystemInfoResponse> reply = new Reply<FutuSubmitSystemInfoResponse>();
                await new UfxFunction(T2)
                {
                    FunctionNo = FutuFunctionKey.FUNC_CLIENT_SYS_INFO_SUBMIT,
                    PackerHandler = packer =>
                    {
                        packer.AddField(fldFundAccount, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(fldAppId, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(fldStdTermId, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(fldAppSysInfo, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(fldAppSysInfoIntegrity, T2PackerFieldType.STRING, 16000000, 4);
                        // AppAbnormalType is packed as CHAR like AssetProp; its position here must
                        // stay matched with its AddValue below.
                        packer.AddField(fldAppAbnormalType, T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(fldAssetProp, T2PackerFieldType.CHAR, 16000000, 4);

                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.AppId);
                        packer.AddValue(request.SessionId);
                        packer.AddValue(request.AppSysInfo);
                        packer.AddValue(request.AppSysInfoIntegrity);
                        packer.AddValue(request.AppAbnormalType);
                        packer.AddValue(request.AssetProp);
                    },
                    ExceptionHandler = ex =>
                    {
                        reply.SetError(ex.Message);
                    }
                }.Call();

                // The reply is returned whether or not the exception handler ran, so callers must
                // check it for an error.
                return reply;
            }
            return GetTask();
        }

        #endregion
    }
}
