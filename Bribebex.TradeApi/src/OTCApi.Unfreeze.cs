/*
 * Sends an OTC unfreeze request as a numbered remote function call on the node given by SysNodeId,
 * packing the request fields as ordered parameters. It returns a reply object that the call's
 * handlers write into, and its exception handler records an error's message on that reply.
 */
using TORREBEX.Communication;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using Bribebex.Core;
using Bribebex.Debug;


namespace Bribebex.TradeApi
{
    public partial class OTCApi: IOTCApi, ITradeApi
    {
        public async Task< Reply<OTCOperatorUnfreezeResponse>> OTCUnfreeze(OTCOperatorUnfreezeRequest request)
        {
            // Created before the call so the handlers below can reach it by closure.
            Reply<OTCOperatorUnfreezeResponse> reply = new Reply<OTCOperatorUnfreezeResponse>();

            // The call is awaited, so the reply is returned only after Call's task completes.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362640,
                PackerHandler = (packer) =>
                {
                    // Parameters carry no names, so their order here is the order sent; inserting
                    // or moving one shifts every later field.
                    packer.AddParameter(request.Symbol)
                    .AddParameter(request.Exchange)
                    .AddParameter(request.OptBranchNo)
                    .AddParameter(request.OptFundAccount)
                    .AddParameter(request.OptEntrustWay)
                    .AddParameter(request.OptFundAccount)
                    .AddParameter(request.ExchangeType)
                    .AddParameter(request.EntrustType)
                    .AddParameter(request.Password)
                    .AddParameter(request.ASN)
                    .AddParameter(request.FundAcco)
                    .AddParameter(request.BranchNo)
                    .AddParameter(request.EntrustWay)
                    .AddParameter(request.ClientVersion)
                    .AddParameter(request.ClientID);

                }
                ,
                UnPackerHandler = (unpacker) =>
                {
                    var obj = reply.Response;
                }
            ,
                ExceptionHandler = (ex) =>
                {
                    // Only the message text is kept on the reply, not the exception object.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }
    }
}
