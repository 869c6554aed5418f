/*
 * Queries a partition id and an operating-station format, and submits an intraday strategy scheme
 * order, each over a UfxFunction bound to SysNodeId. Each method creates a Reply, attaches
 * handlers that encode the request, decode the answer into reply.Response, or record an error,
 * then awaits Call and returns the reply. The two queries pick JSON over an ESB message when
 * UfxCallback.MSApiModel is T3, and a field packer otherwise. The scheme order always uses the
 * packer: its detail rows are packed first into a separate buffer that travels as one CLOB field,
 * and its answer carries a nested result set that is unpacked row by row.
 */
using Newtonsoft.Json; 
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using TORREBEX.Communication;
using System.Collections.Concurrent;
using TORREBEX.WPF.Core;
namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary> 行情分区查询 </summary>
        public async Task<Reply<QueryParttionIdResponse>> QueryParttionId(QueryParttionIdRequest request)
        {
            // Handlers below write into this object, so it must exist before any of them are
            // attached.
            var reply = new Reply<QueryParttionIdResponse>();
            var function = new UfxFunction(SysNodeId);
            function.FunctionNo = 362656;
            // The model is read once here, so only one of the two encoders is ever attached to
            // this function.
            if(UfxCallback.MSApiModel == MSApiModel.T3)
            {
                function.ESBHandler  = esbmsg =>
                {
                    var json = new StringBuilder();
                    // The using block disposes the writer before json.ToString is read, so the
                    // object is closed and flushed into the builder.
                    using (JsonWriter writer = new JsonTextWriter(new StringWriter(json)))
                    {
                        writer.WriteStartObject();
                        writer.WritePropertyName("client_id");
                        writer.WriteValue(request.ClientId);
                        writer.WritePropertyName("uft_code");
                        writer.WriteValue(request.UftCode);
                        writer.WriteEndObject();
                    }
                    // For example, a request with ClientId "A" and UftCode "B" sends the UTF-8
                    // bytes of {"client_id":"A","uft_code":"B"}.
                    esbmsg.MsgBody = Encoding.UTF8.GetBytes(json.ToString());
                    // Positions 0, 1 and 2 of item 23 receive the client id, branch number and
                    // entrust way from TradeMessage rather than from the request.
                    esbmsg.GetItem(23).SetString(TradeMessage.client_id, 0);
                    esbmsg.GetItem(23).SetString(TradeMessage.branch_no, 1);
                    esbmsg.GetItem(23).SetString(TradeMessage.op_entrust_way, 2);
                };
            }
            else
            {
                function.PackerHandler = packer =>
                {
                    // HeaderPacker runs before the fields here are declared, and RequestPacker
                    // runs after them but before the values are added.
                    HeaderPacker.Invoke(packer);
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("uft_code", T2PackerFieldType.STRING, 16000000, 4);
                    RequestPacker.Invoke(packer, request);
                    // Values are added in the same order as the fields declared above, so a change
                    // to one list needs the same change to the other.
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UftCode);
                };
            }
            function.UnPackerHandler = unpacker =>
            {
                // Each missing field falls back to the empty string given as the second argument.
                reply.Response.ClientId = unpacker.GetStr("client_id", "");
                reply.Response.UftCode = unpacker.GetStr("uft_code", "");
                reply.Response.UftKeyCode = unpacker.GetStr("uft_key_code", "");
                reply.Response.PartitionId = unpacker.GetStr("partition_id", "");
            };
            // An error only sets a message on the reply; the method still returns the same reply
            // object after Call.
            function.ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };

            // The reply is returned only after Call completes, holding whatever the unpacker or
            // exception handler wrote.
            await function.Call();
            return reply;
        }

        /// <summary> 开放经营站查询 </summary>
        public async Task<Reply<QueryOpStationFormatResponse>> QueryOpStationFormat(QueryOpStationFormatRequest request)
        {
            var reply = new Reply<QueryOpStationFormatResponse>();
            var function = new UfxFunction(SysNodeId);
            function.FunctionNo = 362657;
            // Uses the same T3 versus packer choice as QueryParttionId, with fund account and
            // asset property as the inputs.
            if (UfxCallback.MSApiModel == MSApiModel.T3)
            {
                function.ESBHandler = esbmsg =>
                {
                    var json = new StringBuilder();
                    using (JsonWriter writer = new JsonTextWriter(new StringWriter(json)))
                    {
                        writer.WriteStartObject();
                        writer.WritePropertyName("fund_account");
                        writer.WriteValue(request.FundAccount);
                        writer.WritePropertyName("asset_prop");
                        writer.WriteValue(request.AssetProp);
                        writer.WriteEndObject();
                    }
                    esbmsg.MsgBody = Encoding.UTF8.GetBytes(json.ToString());
                    esbmsg.GetItem(23).SetString(TradeMessage.client_id, 0);
                    esbmsg.GetItem(23).SetString(TradeMessage.branch_no, 1);
                    esbmsg.GetItem(23).SetString(TradeMessage.op_entrust_way, 2);
                };
            }
            else
            {
                function.PackerHandler = packer =>
                {
                    HeaderPacker.Invoke(packer);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    // asset_prop is declared as CHAR here while fund_account is a STRING; the
                    // values that follow keep the same order.
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                    RequestPacker.Invoke(packer, request);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                };
            }
            function.UnPackerHandler = unpacker =>
            {
                // Only one output field is read from the answer.
                reply.Response.OpStationFormat = unpacker.GetStr("op_station_format", "");
            };
            function.ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };

            await function.Call();
            return reply;
        }

        /// <summary> 日内交易策略方案委托 </summary>
        public async Task<Reply<StrategySchemeEntrustResponse>> StrategySchemeEntrust(StrategySchemeEntrustRequest request)
        {
            var reply = new Reply<StrategySchemeEntrustResponse>();
            //处理方案明细信息
            var clobPacker = new T2Packer();
            clobPacker.BeginPack();
            clobPacker.AddField("scheme_code", T2PackerFieldType.STRING, 16000000, 4);
            clobPacker.AddField("exchange_type", T2PackerFieldType.STRING, 16000000, 4);
            clobPacker.AddField("report_amount", T2PackerFieldType.INT, 16000000, 4);
            clobPacker.AddField("entrust_bs", T2PackerFieldType.CHAR, 16000000, 4);
            // One row per item, in list order: two SchemeCodeInfos give two rows, an empty list
            // gives a buffer with the four fields and no rows, and a null list throws before any
            // call is made.
            foreach (var item in request.SchemeCodeInfos)
            {
                clobPacker.AddValue(item.SchemeCode);
                clobPacker.AddValue(item.ExchangeType);
                clobPacker.AddValue(item.ReportAmount);
                clobPacker.AddValue(item.EntrustBS);
            }
            // EndPack must come before PackerBuffer is read inside the packer handler.
            clobPacker.EndPack();

            var function = new UfxFunction(SysNodeId);
            function.FunctionNo = 362504;
            // No ESB handler is attached here, so this method is sent through the packer whatever
            // the MSApiModel is.
            function.PackerHandler = packer =>
            {
                HeaderPacker.Invoke(packer);
                packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("strategy_no", T2PackerFieldType.INT, 16000000, 4);
                packer.AddField("strategy_param", T2PackerFieldType.STRING, 16000000, 4);
                // The nested row buffer is declared as a CLOB field, and its value is
                // clobPacker.PackerBuffer, added in the same position further down.
                packer.AddField("scheme_stock_list", T2PackerFieldType.CLOB, 16000000, 4);
                packer.AddField("init_date", T2PackerFieldType.INT, 16000000, 4);
                packer.AddField("valid_date", T2PackerFieldType.INT, 16000000, 4);
                packer.AddField("total_quota", T2PackerFieldType.DOUBLE, 16000000, 4);
                packer.AddField("pt_entrust_src", T2PackerFieldType.INT, 16000000, 4);
                packer.AddField("scheme_name", T2PackerFieldType.STRING, 16000000, 4);
                RequestPacker.Invoke(packer, request);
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
                packer.AddValue(request.StrategyNo);
                packer.AddValue(request.StrategyParam);
                // The buffer built above is sent as one value, keeping the row count and layout
                // chosen when it was packed.
                packer.AddValue(clobPacker.PackerBuffer);
                packer.AddValue(request.InitDate);
                packer.AddValue(request.ValidDate);
                packer.AddValue(request.TotalQuota);
                packer.AddValue(request.PtEntrustSrc);
                packer.AddValue(request.SchemeName);
            };
            function.UnPackerHandler = unpacker =>
            {
                var response = reply.Response;
                response.SchemeNo = unpacker.GetStr("scheme_no");
                response.SchemeStatus = unpacker.GetChar("scheme_status");

                // The scheme_stock_result field holds raw bytes that are turned into their own
                // unpacker so each detail row can be read.
                var resultData = unpacker.GetRaw("scheme_stock_result");
                var resultUnpacker = UcfContext.T2.GetT2UnPacker(resultData);
                // Reads every row until IsEOF; Next must be called each pass or the loop never
                // ends. A result of three rows adds three detail infos in the order received.
                while(!resultUnpacker.IsEOF)
                {
                    var info = new DayTradeStrategySchemeDetailInfo { SchemeCode = resultUnpacker.GetStr("scheme_code"), ExchangeType = resultUnpacker.GetStr("exchange_type"), SchemeDetailNo = resultUnpacker.GetStr("scheme_detail_no"), SchemeDetailStatus = resultUnpacker.GetChar("scheme_detail_status") };
                    response.SchemeDetailInfos.Add(info);
                    resultUnpacker.Next();
                }
            };
            // The same error path covers both the main packet and the nested result unpacking if
            // they raise.
            function.ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };

            await function.Call();
            return reply;
        }

    }
}
