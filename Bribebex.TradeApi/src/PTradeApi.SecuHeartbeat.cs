/*
 * Sends four requests to a trading server and turns the answers into typed replies. Each method
 * creates a reply, builds a UfxFunction on SysNodeId with a fixed function number, and attaches
 * callbacks. A packer callback declares every field before adding its values in the same order. In
 * T3 mode (UfxCallback.MSApiModel) an ESB callback writes the same inputs as a UTF-8 JSON body. An
 * unpacker callback reads result rows into the reply, and an exception callback records failures
 * on it. The callbacks capture the reply, so they fill it during the awaited Call, and the method
 * then returns that same object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading.Tasks;
using Bribebex.WPF.Core;
using Newtonsoft.Json;
using TORREBEX.Communication;
using PS = FieldNameTable.FieldNames;
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 交易服务API
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        #region 多策略一体化
        /// <summary>
        /// 多策略一体化数据查询
        /// </summary>
        public async Task<Reply<MultiStrategyDataQryResponse>> MultiStrategyDataQry(MultiStrategyDataQryRequest request)
        {
            // Every callback below writes into this one reply instance, so it must exist before
            // any of them is assigned and must be the object returned after Call.
            Reply<MultiStrategyDataQryResponse> reply = new Reply<MultiStrategyDataQryResponse>();
            // The function number picks the server operation; each method in this class uses a
            // different one.
            UfxFunction ufxFunc = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362649
            };
            // Only in T3 mode is an ESB callback attached; in other modes the message is built
            // solely by the packer callback below.
            if (UfxCallback.MSApiModel == MSApiModel.T3)
                ufxFunc.ESBHandler = esbmsg =>
                {
                    StringBuilder sb = new StringBuilder();
                    // The using block ends before sb is read, so everything written, including the
                    // closing brace, is in sb when it is encoded.
                    using (JsonWriter writer = new JsonTextWriter(new StringWriter(sb)))
                    {
                        writer.WriteStartObject();
                        // Property names come from PS.yqHGJ2SXdjj with the same numeric arguments
                        // as the matching packer fields, and each is followed directly by its
                        // request value.
                        writer.WritePropertyName(PS.yqHGJ2SXdjj(44498));
                        writer.WriteValue(request.FundAccount);
                        writer.WritePropertyName(PS.yqHGJ2SXdjj(44272));
                        writer.WriteValue(request.StrategyAccount);
                        writer.WritePropertyName(PS.yqHGJ2SXdjj(44522));
                        writer.WriteValue(request.AnalysisDate);
                        writer.WritePropertyName(PS.yqHGJ2SXdjj(44518));
                        writer.WriteValue(request.CashWarnFlag);
                        writer.WritePropertyName(PS.yqHGJ2SXdjj(44540));
                        writer.WriteValue(request.ScaleWarnFlag);
                        writer.WritePropertyName(PS.yqHGJ2SXdjj(44562));
                        writer.WriteValue(request.AssetProp);
                        writer.WritePropertyName(PS.yqHGJ2SXdjj(17540));
                        writer.WriteValue(request.ClientIP);
                        writer.WritePropertyName(PS.yqHGJ2SXdjj(17560));
                        writer.WriteValue(request.ClientMAC);
                        writer.WritePropertyName(PS.yqHGJ2SXdjj(44586));
                        writer.WriteValue(request.DataProp);
                        writer.WriteEndObject();
                    }
                    // The JSON text becomes the message body as UTF-8 bytes.
                    esbmsg.MsgBody = Encoding.UTF8.GetBytes(sb.ToString());
                    // Three strings from PS.yqHGJ2SXdjj are stored at positions 0, 1 and 2 of item
                    // 23; SecuHeartbeat sets the same three strings.
                    esbmsg.GetItem(23).SetString(PS.yqHGJ2SXdjj(24108), 0);
                    esbmsg.GetItem(23).SetString(PS.yqHGJ2SXdjj(24122), 1);
                    esbmsg.GetItem(23).SetString(PS.yqHGJ2SXdjj(24144), 2);
                };
            // This callback is assigned in every mode, so a T3 call carries both an ESB callback
            // and a packer callback.
            ufxFunc.PackerHandler = packer =>
            {
                // HeaderPacker runs first in every packer callback, ahead of this method's own
                // fields.
                HeaderPacker(packer);
                // Each field is declared with a name, a type and the same two trailing numeric
                // arguments used for every field in this class.
                packer.AddField(PS.yqHGJ2SXdjj(44498), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(PS.yqHGJ2SXdjj(44272), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(PS.yqHGJ2SXdjj(44522), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(PS.yqHGJ2SXdjj(44518), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(PS.yqHGJ2SXdjj(44540), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(PS.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(PS.yqHGJ2SXdjj(17540), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(PS.yqHGJ2SXdjj(17560), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(PS.yqHGJ2SXdjj(44586), T2PackerFieldType.Char, 16000000, 4);
                // RequestPacker comes after the last AddField and before the first AddValue, the
                // same order every method here uses.
                RequestPacker(packer, request);
                // Values must be added in exactly the order the fields were declared, since each
                // AddValue fills the next declared field.
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.StrategyAccount);
                packer.AddValue(request.AnalysisDate);
                packer.AddValue(request.CashWarnFlag);
                packer.AddValue(request.ScaleWarnFlag);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.DataProp);
            };
            // The result can span several rows, and all rows are read until IsEOF.
            ufxFunc.UnPackerHandler = unpacker =>
            {
                StringBuilder sb = new StringBuilder();
                while (!unpacker.IsEOF)
                {
                    // UfxCallback.IsXCMode selects which of two field names holds each row's text.
                    if (!UfxCallback.IsXCMode)
                    {
                        // A row without the field adds the default "", so it contributes nothing.
                        sb.Append(unpacker.GetStr(PS.yqHGJ2SXdjj(44266), ""));
                    }
                    else
                    {
                        sb.Append(unpacker.GetStr(PS.yqHGJ2SXdjj(44162), ""));
                    }
                    // Next must run on every pass, or IsEOF never turns true and the loop does not
                    // end.
                    unpacker.Next();
                }
                // Row fragments are joined with no separator: rows "ab" and "cd" give "abcd", and
                // no rows give an empty string.
                reply.Response.MultiStrategyData = sb.ToString();
            };
            // A UfxException keeps its own code on the reply; any other exception records only its
            // message.
            ufxFunc.ExceptionHandler = ex =>
            {
                if (ex is UfxException ufxException)
                    reply.SetError(ufxException.ExceptionCode, ufxException.Message);
                else
                    reply.SetError(ex.Message);
            };
            // Call drives the callbacks above, so after the await the reply holds either the
            // parsed data or the recorded error.
            await ufxFunc.Call();
            return reply;
        }
        #endregion
        #region 风险信息提示
        /// <summary>
        /// 风险股票信息及提示信息查询
        /// </summary>
        public async Task<Reply<RiskStockPromptInfoQryResponse>> RiskStockPromptInfoQry(RiskStockPromptInfoQryRequest request)
        {
            var reply = new Reply<RiskStockPromptInfoQryResponse>();
            // This method attaches no ESB callback, so the request is built only by the packer
            // callback whatever MSApiModel is.
            var ufxFunc = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362652,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField(PS.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4); //用户令牌
                    packer.AddField(PS.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4); //资金账号
                    packer.AddField(PS.yqHGJ2SXdjj(8712), T2PackerFieldType.String, 16000000, 4); //客户信息
                    packer.AddField(PS.yqHGJ2SXdjj(8686), T2PackerFieldType.String, 16000000, 4); //客户GUID
                    packer.AddField(PS.yqHGJ2SXdjj(8418), T2PackerFieldType.String, 16000000, 4); //客户IP
                    packer.AddField(PS.yqHGJ2SXdjj(8440), T2PackerFieldType.String, 16000000, 4); //客户mac地址
                    packer.AddField(PS.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4); //资产标识
                    // The seven values that follow match the seven fields above in the same order.
                    RequestPacker(packer, request);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AssetProp);
                },
                UnPackerHandler = unpacker =>
                {
                    // Rows are appended to the list the reply already exposes as Result, so
                    // nothing new is assigned to the reply.
                    List<RiskStockPromptInfoQryResponse> response = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        // A missing character field falls back to ' ' and a missing text field to
                        // "", so an incomplete row still yields an entry.
                        RiskStockPromptInfoQryResponse r = new RiskStockPromptInfoQryResponse
                        {
                            RiskStockType = unpacker.GetChar(PS.yqHGJ2SXdjj(44314), ' '), //风险股票类型
                            ForceNoticeFlag = unpacker.GetChar(PS.yqHGJ2SXdjj(44348), ' '), //是否强制需客户进行二次确认标志
                            EnableFlag = unpacker.GetChar(PS.yqHGJ2SXdjj(14062), ' '), //有效标志
                            RiskNoticeInfo = unpacker.GetStr(PS.yqHGJ2SXdjj(44386), ""), //风险提示信息
                        };
                        // One entry is added per row; if no rows come back, the list stays as the
                        // reply created it.
                        response.Add(r);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    if (ex is UfxException ufxException)
                        reply.SetError(ufxException.ExceptionCode, ufxException.Message);
                    else
                        reply.SetError(ex.Message);
                }
            };
            await ufxFunc.Call();
            return reply;
        }
        #endregion

        #region 心跳
        /// <summary>
        /// 券商心跳
        /// </summary>
        public async Task<Reply<SecuHeartbeatResponse>> SecuHeartbeat(SecuHeartbeatRequest request)
        {
            // The heartbeat returns no data, so its reply carries only an error when one is
            // recorded.
            var reply = new Reply<SecuHeartbeatResponse>();
            var ufxFunc = new UfxFunction(SysNodeId);
            ufxFunc.FunctionNo = 362600;
            // Unlike MultiStrategyDataQry, the packer callback here is set only in the else
            // branch, so each mode gets exactly one way to build the message.
            if (UfxCallback.MSApiModel == MSApiModel.T3)
                ufxFunc.ESBHandler = esbmsg =>
                {
                    StringBuilder sb = new StringBuilder();
                    using (JsonWriter writer = new JsonTextWriter(new StringWriter(sb)))
                    {
                        writer.WriteStartObject();
                        writer.WritePropertyName(PS.yqHGJ2SXdjj(1032));
                        writer.WriteValue(request.FundAccount);
                        writer.WritePropertyName(PS.yqHGJ2SXdjj(2732));
                        writer.WriteValue(request.AssetProp);
                        writer.WritePropertyName(PS.yqHGJ2SXdjj(17540));
                        writer.WriteValue(request.ClientIP);
                        writer.WritePropertyName(PS.yqHGJ2SXdjj(17560));
                        writer.WriteValue(request.ClientMAC);
                        writer.WriteEndObject();
                    }
                    esbmsg.MsgBody = Encoding.UTF8.GetBytes(sb.ToString());
                    esbmsg.GetItem(23).SetString(PS.yqHGJ2SXdjj(24108), 0);
                    esbmsg.GetItem(23).SetString(PS.yqHGJ2SXdjj(24122), 1);
                    esbmsg.GetItem(23).SetString(PS.yqHGJ2SXdjj(24144), 2);
                };
            else
            {
                // The four fields and the four values below use the same names and order as the
                // JSON properties in the T3 branch.
                ufxFunc.PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField(PS.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4); //资金账号
                    packer.AddField(PS.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4); //资产标识
                    packer.AddField(PS.yqHGJ2SXdjj(17540), T2PackerFieldType.String, 16000000, 4); //客户IP地址
                    packer.AddField(PS.yqHGJ2SXdjj(17560), T2PackerFieldType.String, 16000000, 4); //客户mac地址
                    RequestPacker(packer, request);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                };
            }
            // The callback is assigned but reads nothing, because a successful heartbeat leaves
            // the reply as constructed.
            ufxFunc.UnPackerHandler = unpacker => { };
            // Failures are handled as in the other methods and are the only thing the caller can
            // see on the reply.
            ufxFunc.ExceptionHandler = ex =>
            {
                if (ex is UfxException ufxException)
                    reply.SetError(ufxException.ExceptionCode, ufxException.Message);
                else
                    reply.SetError(ex.Message);
            };
            await ufxFunc.Call();
            return reply;
        }
        #endregion
        #region 极速交易心跳
        /// <summary>
        /// 极速交易心跳
        /// </summary>
        public async Task<Reply<BizSecuHeartbeatResponse>> BizSecuHeartbeat(BizSecuHeartbeatRequest request)
        {
            var reply = new Reply<BizSecuHeartbeatResponse>();
            // This function number differs from SecuHeartbeat's, and no ESB branch is set up here.
            var ufxFunc = new UfxFunction(SysNodeId)
            {
                FunctionNo = 369999,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField(PS.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4); //操作员方式
                    packer.AddField(PS.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4); //操作员站点
                    packer.AddField(PS.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4); //营业部代码
                    packer.AddField(PS.yqHGJ2SXdjj(3628), T2PackerFieldType.String, 16000000, 4); //客户代码
                    packer.AddField(PS.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4); //用户令牌
                    packer.AddField(PS.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4); //资产标识
                    packer.AddField(PS.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4); //资金账号
                    packer.AddField(PS.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4); //资金密码
                    packer.AddField(PS.yqHGJ2SXdjj(43856), T2PackerFieldType.String, 16000000, 4); //客户IP
                    packer.AddField(PS.yqHGJ2SXdjj(43880), T2PackerFieldType.String, 16000000, 4); //客户mac地址
                    // The ten values follow the declared field order; BranchNo fills the one Int
                    // field and the rest are Char or String.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker => { },
                ExceptionHandler = ex =>
                {
                    if (ex is UfxException ufxException)
                        reply.SetError(ufxException.ExceptionCode, ufxException.Message);
                    else
                        reply.SetError(ex.Message);
                }
            };
            // With an empty unpacker callback, the returned reply only shows whether the call
            // failed and, if so, why.
            await ufxFunc.Call();
            return reply;
        }
        #endregion
    }
}
