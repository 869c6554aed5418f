/*
 * Wraps three remote trade-system calls, a terminal notice confirmation, a terminal notice list
 * query and a strategy mall menu query, as async methods that each return a Reply. Each method
 * creates a UfxFunction for SysNodeId and sets its function number. It then picks one request path
 * by UfxCallback.MSApiModel: an ESB message handler in T3 mode, otherwise a packer handler that
 * declares fields and pushes values. The handlers all share the local reply: the unpacker handler
 * adds decoded rows to reply.Result, and the exception handler records the message through
 * SetError. Every handler is assigned before the single awaited Call, and the same reply object is
 * returned whether it holds rows or an error.
 */
using System;
using TORREBEX.Communication;
using Bribebex.WPF;
using Bribebex.Core;
using TORREBEX.WPF.Core;
using TORREBEX.Log;
using System.Threading.Tasks;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        #region 用户终端公告确认(361619)(异步)
        /// <summary>
        /// 用户终端公告确认(361619)(异步)
        /// </summary>
        public async Task<Reply<TerminalNoticeConfirmResponse>> TerminalNoticeConfirmAsync(TerminalNoticeConfirmRequest request)
        {
            // The reply is created first because both the unpacker and exception lambdas capture
            // it; whatever they do to it during Call is what the caller receives.
            var reply = new Reply<TerminalNoticeConfirmResponse>();
            // One UfxFunction per invocation, bound to this instance's SysNodeId; no function
            // object is reused between calls.
            var func = new UfxFunction(SysNodeId);
            

            func.FunctionNo = 362619;
            // Only one of ESBHandler or PackerHandler is assigned per call; the mode check decides
            // which one.
            if (UfxCallback.MSApiModel == MSApiModel.T3)
            {
                #region 设置ESBHandler处理器
                // In T3 mode this handler sets nothing on the message, so no body or header items
                // are written here for the confirmation.
                func.ESBHandler = esbmsg =>
                {
                };
                #endregion
            }
            else
            {
                #region 设置PackerHandler处理器
                // Non-T3 path: HeaderPacker and RequestPacker are called around this method's own
                // field list, so the packed request mixes their contributions with the fields
                // below.
                func.PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // 请求域
                    packer.AddField("content", T2PackerFieldType.CHAR, 16000000, 4);
                    // Every field is declared with the same two numeric arguments, 16000000 and 4;
                    // only the name and type vary.
                    packer.AddField("subject", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("bull_no", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("client_gc", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("capital_mode", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("operator_no", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("remark", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("change_date", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("change_time", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("init_date", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("bull_no", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_company", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ex_info", T2PackerFieldType.STRING, 16000000, 4);
                    // 添加请求参数
                    RequestPacker(packer, request);
                    // 添加请求值
                    packer.AddValue(request.OpEntrustWay);
                    // Values are pushed in exactly this sequence after RequestPacker, so
                    // reordering these lines changes what is sent in each position.
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    // InitDate and BullNo follow the client fields, then ClientIP and ClientMAC
                    // are pushed a second time.
                    packer.AddValue(request.InitDate);
                    packer.AddValue(request.BullNo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                };
                #endregion
            }

            #region 设置UnPackerHandler处理器
            // The handler reads no rows, so on success the reply holds only what the Reply
            // constructor gave it.
            func.UnPackerHandler = unpacker =>
            {
            };
            #endregion
            #region 设置ExceptionHandler处理器
            // Failures raised through the function are turned into an error on the reply instead
            // of being thrown to the caller.
            func.ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };
            #endregion

            // Awaiting Call is the step that runs the request; all handlers must already be in
            // place at this point.
            await func.Call();
            // Returned after Call completes, either filled, empty or marked with an error by
            // SetError.
            return reply;
        }
        #endregion

        #region 获取终端公告列表(361620)(异步)
        /// <summary>
        /// 获取终端公告列表(361620)(异步)
        /// </summary>
        /// <remarks>
        /// 编辑自定义调用代码。
        /// </remarks>
        public async Task<Reply<TerminalNoticeQryResponse>> QueryTerminalNotice(TerminalNoticeQryRequest request)
        {
            // Shared by the unpacker handler, which adds rows to its Result, and by the exception
            // handler.
            var reply = new Reply<TerminalNoticeQryResponse>();
            var func = new UfxFunction(SysNodeId);
            

            func.FunctionNo = 362620;
            // T3 mode sends a JSON body through the ESB message; the other mode builds a packed
            // field list.
            if (UfxCallback.MSApiModel == MSApiModel.T3)
            {
                #region 设置ESBHandler处理器
                // Builds the request as a compact JSON object holding three properties and stores
                // it as the message body.
                func.ESBHandler = esbmsg =>
                {
                    #region 插入自定义TCP通讯代码
                    // The JsonTextWriter writes into this builder through a StringWriter, so the
                    // finished text is read back from the builder.
                    StringBuilder query = new StringBuilder();
                    // Disposing the writer at the end of the using block flushes it, so
                    // query.ToString() after the block sees the closing brace.
                    using (var jsonWriter = new JsonTextWriter(new StringWriter(query)))
                    {
                        // For a FundAccount of "A1" the text starts as
                        // {"fund_account":"A1","asset_prop":… and ends with the
                        // notice_publish_type value and }.
                        jsonWriter.WriteStartObject();
                        jsonWriter.WritePropertyName("fund_account");
                        jsonWriter.WriteValue(request.FundAccount);
                        jsonWriter.WritePropertyName("asset_prop");
                        jsonWriter.WriteValue(request.AssetProp);
                        jsonWriter.WritePropertyName("notice_publish_type");
                        jsonWriter.WriteValue(request.NoticePublishType);
                        jsonWriter.WriteEndObject();
                    }

                    // The JSON text is sent as UTF-8 bytes.
                    esbmsg.MsgBody = Encoding.UTF8.GetBytes(query.ToString());
                    // Literal strings "method", "service" and "version" are written at positions
                    // 0, 1 and 2 of item 23.
                    esbmsg.GetItem(23).SetString("method", 0);
                    esbmsg.GetItem(23).SetString("service", 1);
                    esbmsg.GetItem(23).SetString("version", 2);
                    #endregion
                };
                #endregion
            }
            else
            {
                #region 设置PackerHandler处理器
                // Same header and request packing as the other methods, with notice_publish_type
                // as the extra declared field.
                func.PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // 请求域
                    packer.AddField("content", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("subject", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("bull_no", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("client_gc", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("capital_mode", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("operator_no", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("remark", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("change_date", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("change_time", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("notice_publish_type", T2PackerFieldType.CHAR, 16000000, 4);
                    // 添加请求参数
                    RequestPacker(packer, request);
                    // 添加请求值
                    packer.AddValue(request.OpEntrustWay);
                    // Common client values are pushed in the same sequence used by the other two
                    // methods, then NoticePublishType last.
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.NoticePublishType);
                };
                #endregion
            }

            #region 设置UnPackerHandler处理器
            // Decodes every returned row into a TerminalNoticeQryResponse and appends it; zero
            // rows leaves Result without additions.
            func.UnPackerHandler = unpacker =>
            {
                // Result is taken once and rows are appended to it, so the caller sees them
                // through reply.Result.
                var response = reply.Result;
                // Loops until the unpacker reports end of data; each pass handles one row.
                while (!unpacker.IsEOF)
                {
                    #region 获得当前行数据对应的实体,填充相应属性值
                    // ConfirmStatus reads confirm_flag when UfxCallback.IsXCMode is true and
                    // confirm_status otherwise, both with '0' as the second argument; the string
                    // reads here pass no second argument.
                    var row = new TerminalNoticeQryResponse()
                                          {
                                              InitDate = unpacker.GetInt("init_date"),
                                              BullNo = unpacker.GetStr("bull_no"),
                                              BullTitle = unpacker.GetStr("bull_title"),
                                              BullContent = unpacker.GetStr("bull_content"),
                                              StartDate = unpacker.GetInt("start_date"),
                                              EndDate = unpacker.GetInt("end_date"),
                                              UpdateDate = unpacker.GetInt("update_date"),
                                              UpdateTime = unpacker.GetInt("update_time"),
                                              NoticeContentType = unpacker.GetChar("notice_content_type", '0'),
                                              ConfirmStatus = UfxCallback.IsXCMode?unpacker.GetChar("confirm_flag", '0'):unpacker.GetChar("confirm_status", '0')
                                          };
                    // Rows are added in the order the unpacker yields them.
                    response.Add(row);   // 加入当前行数据到对应的结果集中
                    // The loop only stops once IsEOF becomes true, so this advance must come after
                    // each row is read.
                    unpacker.Next();     // 处理下一行数据
                    #endregion
                }
            };
            #endregion

            #region 设置ExceptionHandler处理器
            // An exception becomes an error message on the same reply that may already hold some
            // rows added before it.
            func.ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };
            #endregion

            // Runs the request; rows and errors reach the reply only through the handlers set
            // above.
            await func.Call();
            return reply;
        }
        #endregion

        #region 获取策略商城菜单(361703)(异步)
        /// <summary>
        /// 获取策略商城菜单(361703)(异步)
        /// </summary>
        public async Task<Reply<StratetgyMallMenuResponse>> StratetgyMallMenuAsync(StratetgyMallMenuRequest request)
        {
            var reply = new Reply<StratetgyMallMenuResponse>();
            var func = new UfxFunction(SysNodeId);
            

            // The function number set here is the value sent, whatever the method's summary says.
            func.FunctionNo = 362621;
            // In T3 mode only the empty ESB handler is set; the packer path below is used
            // otherwise.
            if (UfxCallback.MSApiModel == MSApiModel.T3)
            {
                #region 设置ESBHandler处理器
                // No message body or items are written here, so nothing from the request reaches
                // the ESB message.
                func.ESBHandler = esbmsg =>
                {
                };
                #endregion
            }
            else
            {
                #region 设置PackerHandler处理器
                // Packs header, shared request fields, then query_flag and mark_strategy_type,
                // matching the last two values pushed.
                func.PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // 请求域
                    packer.AddField("content", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("subject", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("bull_no", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("client_gc", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("capital_mode", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("operator_no", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("remark", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("change_date", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("change_time", T2PackerFieldType.STRING, 16000000, 4);
                    // query_flag is declared as a string and mark_strategy_type as a char.
                    packer.AddField("query_flag", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("mark_strategy_type", T2PackerFieldType.CHAR, 16000000, 4);
                    // 添加请求参数
                    RequestPacker(packer, request);
                    // 添加请求值
                    packer.AddValue(request.OpEntrustWay);
                    // Positional sequence shared with the other methods; QueryFlag and
                    // MarkStrategyType follow ClientMAC.
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.QueryFlag);
                    packer.AddValue(request.MarkStrategyType);
                };
                #endregion
            }

            #region 设置UnPackerHandler处理器
            // Reads each returned row into a StratetgyMallMenuResponse and appends it to
            // reply.Result.
            func.UnPackerHandler = unpacker =>
            {
                var response = reply.Result;
                while (!unpacker.IsEOF)
                {
                    #region 获得当前行数据对应的实体,填充相应属性值
                    // Every read passes a second argument: "" for strings, 0 for integers, '\0'
                    // for mark_strategy_type and "1" for link_type.
                    var row = new StratetgyMallMenuResponse()
                                          {
                                              StrategyID = unpacker.GetStr("strategy_id", ""),
                                              StrategyName = unpacker.GetStr("strategy_name", ""),
                                              StrategyStatus = unpacker.GetStr("strategy_status", ""),
                                              Remark = unpacker.GetStr("remark", ""),
                                              StrategyIntroduce = unpacker.GetStr("strategy_introduce", ""),
                                              CreateDate = unpacker.GetInt("create_date", 0),
                                              StrategyAdjustFlag = unpacker.GetStr("strategy_adjust_flag", ""),
                                              StrategyAuthor = unpacker.GetStr("strategy_author", ""),
                                              StrategyBacktestFlag = unpacker.GetStr("strategy_backtest_flag", ""),
                                              StrategyContentFlag = unpacker.GetStr("strategy_content_flag", ""),
                                              StrategyForbidFlag = unpacker.GetStr("strategy_forbid_flag", ""),
                                              StrategyPositionFlag = unpacker.GetStr("strategy_position_flag", ""),
                                              StrategyScore = unpacker.GetInt("strategy_score", 0),
                                              StrategySubscribeUrl = unpacker.GetStr("strategy_subscribe_url", ""),
                                              StrategySuitFund = unpacker.GetStr("strategy_suit_fund", ""),
                                              StrategyTag = unpacker.GetStr("strategy_tag", ""),
                                              StrategyUnsubscribeUrl = unpacker.GetStr("strategy_unsubscribe_url", ""),
                                              NewStrategyStatus = unpacker.GetStr("new_strategy_status", ""),
                                              StrategyPayFlag = unpacker.GetStr("strategy_pay_flag", ""),
                                              MarkStrategyType = unpacker.GetChar("mark_strategy_type", '\0'),
                                              BeginDate = unpacker.GetInt("begin_date", 0),
                                              EndDate = unpacker.GetInt("end_date", 0),
                                              LinkType = unpacker.GetStr("link_type", "1")
                                          };
                    // Rows keep the order in which the unpacker returns them.
                    response.Add(row);   // 加入当前行数据到对应的结果集中
                    // Moves to the next row; without it the IsEOF check would keep seeing the same
                    // position.
                    unpacker.Next();     // 处理下一行数据
                    #endregion
                }
            };
            #endregion
            #region 设置ExceptionHandler处理器
            // Records the exception text on the reply so the caller checks the reply instead of
            // catching.
            func.ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };
            #endregion

            // The request runs here and the method returns the shared reply once the call
            // completes.
            await func.Call();
            return reply;
        }
        #endregion
    }
}
