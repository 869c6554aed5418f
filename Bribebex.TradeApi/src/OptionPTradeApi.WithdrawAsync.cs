/*
 * Cancels an option order by sending its entrust number through remote function 362014. It follows
 * the same request pattern as the other calls of this class: sender helpers, then field
 * declarations, then values in matching order. No response fields are read, so the returned Reply
 * reports only whether an error was recorded by the exception handler.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using FieldNames = FieldNameTable.FieldNames;

namespace Bribebex.TradeApi
{
    public partial class OptionPTradeApi : IOptionApi
    {
        public async Task<Reply<OptionWithdrawResponse>> WithdrawAsync(OptionWithdrawRequest request)
        {
            // Created before the call so the exception handler can record an error on the object
            // that is returned.
            Reply<OptionWithdrawResponse> reply = new Reply<OptionWithdrawResponse>();
            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362014,
                PackerHandler = (IT2Packer packer) =>
                {
                    // packSender comes before the field declarations and packRequestSender before
                    // the values, keeping the header fields aligned with their values.
                    packSender(packer);
                    // Field names come from FieldNames.Get for each numeric id rather than from
                    // string literals. The values below still fill these fields strictly by
                    // position.
                    packer.AddField(FieldNames.Get(15346), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNames.Get(5540), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNames.Get(3628), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNames.Get(1032), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNames.Get(94), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNames.Get(8010), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNames.Get(142), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNames.Get(346), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNames.Get(1002), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNames.Get(8686), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNames.Get(8712), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNames.Get(8418), T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField(FieldNames.Get(8440), T2PackerFieldType.Str, 16000000, 4);

                    packRequestSender(packer, request);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    // EntrustNo is the eleventh value, so it fills field 346, the eleventh
                    // declared field. Reordering either list would put the entrust number into the
                    // wrong field.
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = (IT2UnPacker unpacker) =>
                {
                },
                ExceptionHandler = (Exception ex) =>
                {
                    // Only the message text is kept on the reply.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Returned whether or not the call failed. Callers check the reply for an error.
            return reply;
        }
    }
}
