/*
 * Sends UFX function 362546 with client identity fields and a scheme number, and returns the
 * server's serial number. Unlike the delete and detail calls, it carries no strategy number or
 * detail number, so it packs thirteen fields. Fields are declared first and values appended in the
 * same order, with HeaderPacker and RequestPacker leading each phase. The integer serial_no or an
 * error message is written to a Reply created before the call, and that Reply is returned.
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
    /// 362546：策略投顾-方案取消
    /// </summary>
    public async Task<Reply<StrategySchemeWithdrawResponse>> StrategySchemeWithdraw(StrategySchemeWithdrawRequest request)
    {
        // The callbacks capture this Reply, so its contents are set while Call runs.
        var reply = new Reply<StrategySchemeWithdrawResponse>();
        await new UfxFunction(SysNodeId)
        {
            FunctionNo = 362546,
            PackerHandler = packer =>
            {
                HeaderPacker(packer);
                // The field names come from nameof, so the server receives the exact C# property
                // names.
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
                // SchemeNo is the last declared field here, so its value must also be appended
                // last.
                packer.AddField(nameof(request.SchemeNo), T2PackerFieldType.STRING, 16000000, 4);

                // Values bind to fields by position, so this list must mirror the declarations
                // exactly, after RequestPacker.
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
            },
            UnPackerHandler = unpacker =>
            {
                // Only serial_no is read back, as an integer.
                reply.Response.SerialNo = unpacker.GetInt("serial_no");
            },
            ExceptionHandler = ex =>
            {
                // The failure is recorded as the exception message rather than thrown.
                reply.SetError(ex.Message);
            }
        }.Call();
        return reply;
    }
}
