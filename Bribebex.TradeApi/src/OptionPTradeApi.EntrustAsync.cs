/*
 * Sends one option order to the server through remote function 362010 and returns the outcome as a
 * Reply. The packer handler first declares the request fields and then fills a single row of
 * values from the request. The unpacker handler copies the answer row into reply.Response. If the
 * exception handler is invoked, the exception's message is recorded as an error on the same reply.
 * The method awaits the call and hands back that one Reply object, so callers read success or
 * failure from it rather than from a thrown exception.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class OptionPTradeApi : IOptionApi
    {
        public async Task<Reply<OptionEntrustResponse>> EntrustAsync(OptionEntrustRequest request)
        {
            // Created before the call so that the unpacker and exception closures can both write
            // into the object that is finally returned.
            Reply<OptionEntrustResponse> reply = new Reply<OptionEntrustResponse>();
           
            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362010,
                PackerHandler = (IT2Packer packer) =>
                {
                    // packSender runs before the field list, just as packRequestSender runs before
                    // the value list, so the two helpers keep matching positions.
                    packSender(packer);
                    // Each AddField declares one column, and the AddValue calls below fill the
                    // columns strictly by position. Adding a field here therefore needs its value
                    // inserted at the same position below.
                    packer.AddField("15346", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("5508", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("5540", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);

                    packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8010", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("2732", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("1002", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1060", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("456", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("1110", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("8686", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8712", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8418", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8440", T2PackerFieldType.String, 16000000, 4);
                    packRequestSender(packer, request);
                    // Values pair with fields by position, so the first BranchNo fills "15346" and
                    // the second one, four values later, fills "1690".
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // This constant fills field "8010", the eighth declared field, by position.
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.OptionCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.CoveredFlag);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = (IT2UnPacker unpacker) =>
                {
                    // Writes into the Response object already held by reply. Any integer missing
                    // from the answer is set to 0 through the default argument.
                    OptionEntrustResponse r = reply.Response;
                    r.InitDate = unpacker.GetInt("1356",0);
                    r.EntrustNo = ReadErrorMessage(unpacker);
                    r.ReportNo = unpacker.GetInt( "1426",0);
                    r.BatchNo = unpacker.GetInt( "982",0);
                    r.EntrustTime = unpacker.GetInt( "584",0);
                },
                ExceptionHandler = (Exception ex) =>
                {
                    // Only the exception's message is kept; the exception object itself is not
                    // stored on the reply.
                    reply.SetError(ex.Message);
                }

            }.Call();

            // The reply is returned on both the success and the error path.
            return reply;

        }
    }
}
