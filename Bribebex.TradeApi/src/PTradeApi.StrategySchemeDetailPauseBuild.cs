/*
 * Two calls, UFX functions 362506 and 362538, pack an identical fifteen-field request: the client
 * identity fields followed by a scheme number, a scheme detail number and a strategy number. Each
 * builds a UfxFunction on SysNodeId whose packer callback declares the typed fields and then
 * appends the values in the same order. HeaderPacker and RequestPacker run first in their
 * respective phases. Both read back only the integer serial_no into a Reply created up front, and
 * both record a failure's message on that Reply rather than raising it. The methods differ only in
 * function number and in their request and response types.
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
    /// 362506：策略投顾-方案细项暂停
    /// </summary>
    public async Task<Reply<StrategySchemeDetailPauseResponse>> StrategySchemeDetailPause(StrategySchemeDetailPauseRequest request)
    {
        // The packer, unpacker and exception callbacks all write into this captured Reply, which
        // is returned after Call finishes.
        var reply = new Reply<StrategySchemeDetailPauseResponse>();
        await new UfxFunction(SysNodeId)
        {
            FunctionNo = 362506,
            PackerHandler = packer =>
            {
                // HeaderPacker precedes these declarations, mirroring RequestPacker before the
                // values. The two hooks must stay paired, or the declared fields and appended
                // values fall out of step.
                HeaderPacker(packer);
                // The wire field names are produced by nameof, so each one equals the C# property
                // name. The CHAR, INT32 and STRING types must agree with what AddValue is given
                // for that property below.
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
                // SchemeDetailNo is declared as a string between SchemeNo and the INT32
                // StrategyNo. Its value at the matching position below must keep the same slot.
                packer.AddField(nameof(request.SchemeDetailNo), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(nameof(request.StrategyNo), T2PackerFieldType.INT32, 16000000, 4);

                // Values are matched to fields purely by position. Inserting a field means adding
                // both an AddField line and an AddValue line at the same index.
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
                packer.AddValue(request.SchemeDetailNo);
                packer.AddValue(request.StrategyNo);
            },
            UnPackerHandler = unpacker =>
            {
                // Only serial_no is read, as an integer, so the pause call exposes nothing else
                // from the response.
                reply.Response.SerialNo = unpacker.GetInt("serial_no");
            },
            ExceptionHandler = ex =>
            {
                // The exception is not rethrown here; its message becomes the Reply's error.
                reply.SetError(ex.Message);
            }
        }.Call();
        return reply;
    }

    /// <summary>
    /// 362538：策略投顾-方案细项调仓
    /// </summary>
    public async Task<Reply<StrategySchemeDetailBuildResponse>> StrategySchemeDetailBuildAsync(StrategySchemeDetailBuildRequest request)
    {
        // This Reply is built the same way as in the pause call, but the two methods share no
        // code. Any change to the common field list must be made in both.
        var reply = new Reply<StrategySchemeDetailBuildResponse>();
        await new UfxFunction(SysNodeId)
        {
            FunctionNo = 362538,
            PackerHandler = packer =>
            {
                // Header fields go first, then this call's own fifteen fields, in the same order
                // as the pause request.
                HeaderPacker(packer);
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
                // SchemeDetailNo identifies the detail item inside the scheme and occupies the
                // fourteenth of the declared fields, counted after the header.
                packer.AddField(nameof(request.SchemeDetailNo), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(nameof(request.StrategyNo), T2PackerFieldType.INT32, 16000000, 4);

                // RequestPacker runs before the values so that its output lines up with the header
                // declared by HeaderPacker.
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
                packer.AddValue(request.SchemeDetailNo);
                // StrategyNo is appended last, matching its INT32 declaration as the final field.
                packer.AddValue(request.StrategyNo);
            },
            UnPackerHandler = unpacker =>
            {
                // The response yields only the integer serial_no.
                reply.Response.SerialNo = unpacker.GetInt("serial_no");
            },
            ExceptionHandler = ex =>
            {
                // On failure, only the exception message is stored, and the Reply is still
                // returned to the caller.
                reply.SetError(ex.Message);
            }
        }.Call();
        return reply;
    }
}
