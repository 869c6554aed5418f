/*
 * Sends UFX function 362537 to the SysNodeId node with client identity fields plus a scheme number
 * and a strategy number, and returns the server's serial number. The packer callback first
 * declares fourteen typed fields named after request properties, then appends their values in the
 * same order. HeaderPacker runs before the declarations and RequestPacker before the values. A
 * successful reply fills only SerialNo on the Reply created before the call. A failure passed to
 * the exception callback stores its message on that same Reply, so callers must check the returned
 * Reply for an error.
 */
namespace Bribebex.TradeApi;

using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.Log;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.Debug;

public partial class PTradeApi
{
    /// <summary>
    /// 362537：策略投顾-方案删除
    /// </summary>
    public async Task<Reply<StrategySchemeDeleteResponse>> StrategySchemeDelete(StrategySchemeDeleteRequest request)
    {
        // The three callbacks below close over this object, so it is filled in during Call and
        // returned once the call completes.
        var reply = new Reply<StrategySchemeDeleteResponse>();
        await new UfxFunction(SysNodeId)
        {
            FunctionNo = 362537,
            PackerHandler = packer =>
            {
                HeaderPacker(packer);
                // Each wire field name comes from nameof, so the field is sent as the C# property
                // name, for example "OpEntrustWay". Renaming a request property silently changes
                // what the server receives.
                packer.AddField(nameof(request.OpEntrustWay), T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField(nameof(request.OpStation), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(nameof(request.BranchNo), T2PackerFieldType.INT32, 16000000, 4);
                packer.AddField(nameof(request.ClientId), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(nameof(request.FundAccount), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(nameof(request.Password), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(nameof(request.UserToken), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(nameof(request.AssetProp), T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField(nameof(request.ClientGuid), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(nameof(request.ClientInfo), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(nameof(request.ClientIP), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(nameof(request.ClientMAC), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(nameof(request.SchemeNo), T2PackerFieldType.STRING, 16000000, 4);
                // StrategyNo is declared as INT32 after the string SchemeNo, and its value must
                // keep that last slot below.
                packer.AddField(nameof(request.StrategyNo), T2PackerFieldType.INT32, 16000000, 4);

                // Values are appended by position, so this sequence must match the AddField
                // sequence above one for one. RequestPacker sits at the same point here as
                // HeaderPacker does before the declarations.
                RequestPacker(packer, request);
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
                packer.AddValue(request.SchemeNo);
                packer.AddValue(request.StrategyNo);
            },
            UnPackerHandler = unpacker =>
            {
                // Only serial_no is read back, as an integer. No other response field reaches the
                // caller.
                reply.Response.SerialNo = unpacker.GetInt("serial_no");
            },
            ExceptionHandler = ex =>
            {
                // Only the exception's message text is kept on the Reply.
                reply.SetError(ex.Message);
            }
        }.Call();
        return reply;
    }
}
