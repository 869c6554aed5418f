/*
 * Three asynchronous trade-server calls, each of which builds a UfxFunction with a fixed function
 * number and returns a Reply. Each call works the same way. HeaderPacker runs first, then the
 * method declares its own fields, then RequestPacker runs, then the values are added in the same
 * order as those declared fields. The unpack handler maps the returned fields onto response
 * objects, and the exception handler records failures on the reply instead of throwing. The first
 * and third calls go to SysNodeId and the second to node 0. Only the third checks ReloginRequired
 * before sending and reports failures to DetectReloginRequired.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.Debug;
using Newtonsoft.Json;
using TORREBEX.Communication;
using TORREBEX.Log;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {

        /// <summary>
        /// Returns one QueryStrategyStockCodeResponse per returned row. An empty result leaves
        /// reply.Result empty with no error set.
        /// </summary>
        public async Task<Reply<QueryStrategyStockCodeResponse>> QueryStrategyStockCodeAsync(QueryStrategyStockCodeRequest request)
        {
            var reply = new Reply<QueryStrategyStockCodeResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 5180343,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // The AddValue calls below must follow this field order exactly, from
                    // OpStation for "5540" down to Password for "94". If the two lists are
                    // reordered separately, values end up under the wrong field ids.
                    packer.AddField("5540", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1002", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("2732", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("48546", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("2558", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("11368", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                    // RequestPacker receives the request after every field of this call is
                    // declared and before any value is added. Moving it would change where its
                    // output falls in the packet.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.StrategyProviderId);
                    packer.AddValue(request.StrategyId);
                    packer.AddValue(request.ValidFlag);
                    packer.AddValue(request.Password);
                },
                UnPackerHandler = unpacker =>
                {
                    // Each pass reads the current row and then calls Next. If Next is left out,
                    // the loop never reaches IsEOF and keeps adding the same row.
                    while (!unpacker.IsEOF)
                    {
                        var response = new QueryStrategyStockCodeResponse();
                        response.StrategyProviderId = unpacker.GetInt("48546");  // 策略提供方代码
                        response.StrategyProviderName = unpacker.GetStr("50108");  // 服务提供方名称
                        response.StrategyId = unpacker.GetInt("2558");  // 策略标识
                        response.StrategyName = unpacker.GetStr("47444");  // 策略名称
                        response.MarketNo = unpacker.GetStr("2134");  // 市场代码
                        // Only StockCode and StockName pass a fallback value here. Every other
                        // field in this loop is read without one.
                        response.StockCode = unpacker.GetStr("1712", "");  // 证券代码
                        response.StockName = unpacker.GetStr("1736", "");  // 证券名称
                        response.Ratio = unpacker.GetDouble("51526");  // 持股控制比例
                        response.Status = unpacker.GetChar("30268");  // 状态
                        response.UploadedDate = unpacker.GetInt("51540");  // 策略调仓日期
                        reply.Result.Add(response);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // A UfxException keeps its own ExceptionCode on the reply. Any other exception
                    // contributes only its message.
                    var e = ex as UfxException;
                    if (e != null)
                    {
                        reply.SetError(e.ExceptionCode, e.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// Unlike the other two calls, this one targets node 0 rather than SysNodeId and skips the
        /// ReloginRequired check. It fills the single reply.Response instead of appending to
        /// reply.Result.
        /// </summary>
        public async Task<Reply<CYZTBrowserLoginResponse>> CYZTBrowserLoginAsync(CYZTBrowserLoginRequest request)
        {
            var reply = new Reply<CYZTBrowserLoginResponse>();
            await new UfxFunction(0)
            {
                FunctionNo = 5180901,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("51570", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("51610", T2PackerFieldType.String, 16000000, 4);
                    RequestPacker(packer, request);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.OpStation);
                },
                UnPackerHandler = unpacker =>
                {
                    // Only the current row is read, with no loop or Next, so any further rows are
                    // ignored. Every read has a fallback, so a missing field leaves 0 or "".
                    var response = reply.Response;
                    // The server's error number and text are copied into the response and are
                    // never passed to SetError. A nonzero ErrorNo therefore does not put the reply
                    // itself into an error state.
                    response.ErrorNo = unpacker.GetInt("838", 0);  // 错误码
                    response.ErrorInfo = unpacker.GetStr("858", "");  // 错误原因
                    response.AccessToken = unpacker.GetStr("51646", "");  // accesstoken
                    response.OperatorNo = unpacker.GetInt("14816", 0);  // 操作员代码
                    response.InvestunitId = unpacker.GetInt("51674", 0);  // 投资单元ID
                    response.BusinessDate = unpacker.GetInt("10022", 0);  // 业务日期
                    response.CompanyId = unpacker.GetInt("51704", 0);  // 公司ID
                },
                ExceptionHandler = ex =>
                {
                    var e = ex as UfxException;
                    if (e != null)
                    {
                        reply.SetError(e.ExceptionCode, e.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }
                }
            }.Call();
            return reply;
        }

        public async Task<Reply<QueryAlgoOpenSetResponse>> QueryAlgoOpenSetAsync(QueryAlgoOpenSetRequest request)
        {
            var reply = new Reply<QueryAlgoOpenSetResponse>();
            // When ReloginRequired is already set, ReplyWithError fills the reply and the method
            // returns without packing or sending anything.
            if (ReloginRequired)
            {
                this.ReplyWithError(reply);
                return reply;
            }
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 5180927,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("5540", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("2732", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.Password);
                },
                UnPackerHandler = unpacker =>
                {
                    var responseList = new List<QueryAlgoOpenSetResponse>();
                    // The rows arrive nested inside the raw value of field "51728" rather than as
                    // top-level rows, so they need their own unpacker from UcfContext.T2. A null
                    // sub-packet leaves Result empty and sets no error.
                    var subPacket = unpacker.GetRaw("51728");
                    if (subPacket != null)
                    {
                        var subUnpacker = UcfContext.T2.GetT2UnPacker(subPacket);
                        while (!subUnpacker.IsEOF)
                        {
                            var response = new QueryAlgoOpenSetResponse();
                            response.CreateDate = subUnpacker.GetInt("2532", 0);  // 日期
                            response.StrategyId = subUnpacker.GetStr("2558", "");  // 策略标识
                            response.SchemeNo = subUnpacker.GetStr("1608", "");  // 方案编号
                            response.MarketNo = subUnpacker.GetStr("2134", "");  // 市场代码
                            response.ReportCode = subUnpacker.GetStr("2108", "");  // 委托代码
                            response.StockName = subUnpacker.GetStr("1736", "");  // 证券名称
                            // The accumulated open count is read as a decimal, with 0m when the
                            // field is missing.
                            response.AccumulatedDailyOpen = subUnpacker.GetDecimal("51756", 0m);  // 当日累计开仓股数
                            responseList.Add(response);
                            subUnpacker.Next();
                        }
                    }
                    // Rows go into Result in one step after the whole sub-packet has been read,
                    // not one at a time as in the strategy stock query.
                    reply.Result.AddRange(responseList);
                },
                ExceptionHandler = ex =>
                {
                    var e = ex as UfxException;
                    if (e != null)
                    {
                        reply.SetError(e.ExceptionCode, e.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }
                    // DetectReloginRequired runs for every failure, whatever the exception type,
                    // and only after the error is already on the reply. It sees only the message
                    // text.
                    this.DetectReloginRequired(ex.Message);
                }
            }.Call();
            // The reply is returned on every path, so callers tell success from failure by the
            // error state set above.
            return reply;
        }
    }
}
