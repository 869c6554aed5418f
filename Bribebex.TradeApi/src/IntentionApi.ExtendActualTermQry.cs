/*
 * Queries the redemption/transfer interval for a client through one asynchronous UFX function
 * call. The request's fourteen properties are packed as named fields, the three fields read back
 * are copied into the reply's response, and any exception message is stored on the reply rather
 * than thrown from the handler. The caller gets the same reply object either way.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class IntentionApi : IIntentionApi, ITradeApi
    {

        #region 4.45 获取客户赎回转调区间

        /// <summary>
        /// 获取客户赎回转调区间
        /// </summary>
        public async Task<Reply<IntentionExtendActualTermQryResponse>> IntentionExtendActualTermQryAsync(IntentionExtendActualTermQryRequest request)
        {
            // The reply is created before the call so the packer, unpacker and exception handlers
            // can all write into it through the closure.
            var reply = new Reply<IntentionExtendActualTermQryResponse>();
            await new UfxFunction(this.dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_INTENTION_EXTEND_ACTUAL_TERM_QRY,
                PackerHandler = (packer) =>
                {
                    // All field definitions are declared first, then values are added in exactly
                    // the same order, so the nth AddValue belongs to the nth field. A new field
                    // needs its definition and its value inserted at matching positions.
                    packer.AddField("OpEntrustWay", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("OpStation", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("BranchNo", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("ClientId", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("FundAccount", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("Password", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("UserToken", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("AssetProp", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("ClientGuid", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("ClientInfo", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("ClientIP", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("ClientMAC", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("CompactEndDate", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("EntrustTerm", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.CompactEndDate);
                    packer.AddValue(request.EntrustTerm);
                },
                UnPackerHandler = (unpacker) =>
                {
                    var response = reply.Response;
                    // Each getter supplies a default, so a missing field yields an empty string or
                    // 0. A FactExpireDate of 0 cannot be told apart from an absent one.
                    response.PositionStr = unpacker.GetStr("PositionStr", "");
                    response.ActualTerm = unpacker.GetInt("ActualTerm", 0);
                    response.FactExpireDate = unpacker.GetInt("FactExpireDate", 0);
                },
                ExceptionHandler = (ex) =>
                {
                    // Only the exception message is kept, so callers must inspect the reply for an
                    // error.
                    reply.SetError(ex.Message);

                }
            }.Call();

            return reply;
        }

        #endregion
    }
}
