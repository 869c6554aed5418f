using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QUABERIX.QuoteDataProcess;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NetMQ;
using NetMQ.Sockets;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 本地量化数据服务相关
    /// </summary>
    public class LocalQuantizationDataService
    {
        #region 
        /// <summary>
        /// Resolved from IoC in the constructor; its QuantizationDataServiceResult receives the
        /// bind outcome of both sockets, and the request task reads RequestModeErrorNo from it to
        /// decide whether to enter the receive loop.
        /// </summary>
        private readonly Global global;
        private readonly SecuUser? secuUser;
        private string zmqRequestModePort;
        private string zmqPublishModePort;
        /// <summary>
        /// The field initializer's socket is disposed and replaced inside StartZmqRequestMode's
        /// using block. DataHandle replies through this field, so it has to be the same socket the
        /// loop is receiving on, which that assignment ensures.
        /// </summary>
        private ResponseSocket responder = new ResponseSocket();
        /// <summary>
        /// Replaced by StartZmqPublishMode before any consumer task starts, because the constructor
        /// calls that method first; every later send reads this field inside the lock.
        /// </summary>
        private PublisherSocket publisher = new PublisherSocket();
        // 推送线程共用同一个发布套接字，发送时需串行
        private readonly object publisherLock = new object();

        // 市场代码映射表（后缀 ↔ 量化协议 HqTypeCode）
        private static readonly Dictionary<string, string> StockSuffixToMarketCode = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"XSHG", "XSHG.ESA.M"},
            {"XSHE", "XSHE.ESA.M"},
            {"SS", "XSHG.ESA.M"},
            {"SZ", "XSHE.ESA.M"}
        };

        /// <summary>
        /// Used by ResolveExchangeSuffix to turn a snapshot's MarketCode back into the suffix
        /// clients send. Several market codes collapse onto one suffix, e.g. "XSHE.EM.ETF" and
        /// "XSHE.D.REPO" both give "XSHE". Lookups ignore case; codes not listed fall back to the
        /// text before the first dot.
        /// </summary>
        private static readonly Dictionary<string, string> MarketCodeToStockSuffix = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"XSHG.ESA.M", "XSHG"},
            {"XSHG.EU", "XSHG"},
            {"XSHG.EM.LOF", "XSHG"},
            {"XSHG.EM.ETF", "XSHG"},
            {"XSHG.D", "XSHG"},
            {"XSHG.D.CCF", "XSHG"},
            {"XSHG.D.REPO", "XSHG"},
            {"XSHG.KSH", "XSHG"},
            {"XSHE.ESA.M", "XSHE"},
            {"XSHE.EU", "XSHE"},
            {"XSHE.EM.LOF", "XSHE"},
            {"XSHE.EM.ETF", "XSHE"},
            {"XSHE.D", "XSHE"},
            {"XSHE.D.CCF", "XSHE"},
            {"XSHE.D.REPO", "XSHE"}
        };

        // 数据转换相关常量
        private const int AMOUNT_CONVERSION_FACTOR = 100; // 成交量转换系数（手转股）
        /// <summary>
        /// Scales the (High − Low) / PreClose ratio in CalculateAmplitude into an integer: High
        /// 10.5, Low 9.9 and PreClose 10 give 0.06 × 10000 = 600.
        /// </summary>
        private const int AMPLITUDE_PERCENTAGE_FACTOR = 10000; // 振幅计算百分比系数
        /// <summary>
        /// Multiplies TotalBalance after Convert.ToInt64 has rounded it to a whole number, so a
        /// balance of 1234.56 becomes 1235 × 1000 = 1235000 in business_balance_scale.
        /// </summary>
        private const int AMPLITUDE_BALANCE_SCALE_FACTOR = 1000; // 成交额计量系数
        /// <summary>
        /// Caps bid_grp and offer_grp at five entries each. Null entries are skipped before
        /// counting, so the five kept are the first five non-null levels.
        /// </summary>
        private const int MAX_HANDICAP_LEVELS = 5; // 最大买卖档数
        /// <summary>
        /// The request.search_direction value that selects SearchDirection.Backward; every other
        /// value, including 0 and negatives, falls through to Forward.
        /// </summary>
        private const int SEARCH_DIRECTION_BACKWARD_VALUE = 2; // 向后查找的枚举值

        /// <summary>
        /// Unbounded FIFO buffer between the aggregator event and HandleEntrustReturns, so Add
        /// never blocks the thread that raises the event.
        /// </summary>
        private readonly BlockingCollection<SecuEntrustUpdateMessage> secuEntrustReturns = new BlockingCollection<SecuEntrustUpdateMessage>();
        /// <summary>
        /// Filled on the quote adapter's event thread by SnapshotPublishedHandler and drained by
        /// HandleQuoteSnapshotCocurrent, so the adapter never waits for serialization or a socket
        /// send.
        /// </summary>
        private readonly BlockingCollection<QuoteSnapshot> quoteSnapshotReturns = new BlockingCollection<QuoteSnapshot>();
        /// <summary>
        /// Holds UFX error callbacks converted by UfxCallback_OnErrorResponse until
        /// HandleAsyncEntrustErrorReturns publishes them in arrival order.
        /// </summary>
        private readonly BlockingCollection<QuantizationDataAsyncEntrustErrorInfo> asyncEntrustErrorReturns = new BlockingCollection<QuantizationDataAsyncEntrustErrorInfo>();

        /// <summary>
        /// Step order matters. The publisher is bound before any producer is wired, so the first
        /// queued message already finds a bound socket. Consumers may start after producers because
        /// early items simply wait in their queues. Request mode binds on a background task, so
        /// RequestModeErrorNo and IsInited are written only after the constructor has returned.
        /// </summary>
        public LocalQuantizationDataService()
        {
            // The registered IGlobal must actually be a Global. Otherwise the as-cast yields null
            // and the next line throws NullReferenceException, stopping construction.
            global = IoC.Get<IGlobal>() as Global;
            secuUser = global.SecuUser;
            // Both ports are read once here. Changing the settings later has no effect until
            // StartZmqRequestMode or StartZmqPublishMode runs again on a new instance.
            zmqRequestModePort = SettingService.Read<string>("System/Quantization/InterfaceService/LocalRequestModePort");
            zmqPublishModePort = SettingService.Read<string>("System/Quantization/InterfaceService/LocalPublishModePort");
            // Publish mode binds synchronously on the constructor's thread, so its error fields
            // are set before the constructor continues.
            StartZmqPublishMode();
            StartZmqRequestMode();
            // Started before SnapshotReturnMsg attaches the event handler; snapshots raised in
            // between are queued, not lost.
            HandleQuoteSnapshotCocurrent();
            SnapshotReturnMsg();
            EntrustReturnMsg();

            // Routes every UFX error response into asyncEntrustErrorReturns, which feeds the 8002
            // topic.
            UfxCallback.OnErrorResponse += new OnErrorResponse(UfxCallback_OnErrorResponse);
            HandleEntrustReturns();
            HandleAsyncEntrustErrorReturns();
        }

        /// <summary>
        /// 委托回报推送处理逻辑
        /// </summary>
        private void EntrustReturnMsg()
        {
            // The handler only enqueues, so whichever thread publishes the event returns without
            // waiting on JSON serialization or the publisher lock.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Subscribe((msg) =>
            {
                secuEntrustReturns.Add(msg);
            });
        }

        /// <summary>
        /// 行情数据快照推送处理逻辑
        /// </summary>
        private void SnapshotReturnMsg()
        {
            // Every snapshot the adapter raises through OnPublished ends up on the 9001 topic; no
            // filtering by code happens in this class.
            QuaberixContext.QuoteAdapter.OnPublished += SnapshotPublishedHandler;
        }

        /// <summary>
        /// 订阅行情函数的回调，将数据放入属性
        /// </summary>
        private void SnapshotPublishedHandler(object s, QuoteSnapshot e)
        {
            // Runs on the adapter's event thread; Add on the unbounded collection returns at once.
            quoteSnapshotReturns.Add(e);
        }

        /// <summary>
        /// 异步委托错误处理
        /// </summary>
        private void UfxCallback_OnErrorResponse(int errorNo,
                       string errorInfo,
                       int functionNo,
                       int requestId)
        {
            // The four callback arguments are copied unchanged into the snake_case fields that
            // subscribers receive in the 8002 message body.
            QuantizationDataAsyncEntrustErrorInfo asyncEntrustErrorInfo = new QuantizationDataAsyncEntrustErrorInfo
            {
                error_no = errorNo,
                error_info = errorInfo,
                function_no = functionNo,
                request_id = requestId
            };

            asyncEntrustErrorReturns.Add(asyncEntrustErrorInfo);
        }

        /// <summary>
        /// ZMQ请求-应答模式
        /// </summary>
        void StartZmqRequestMode()
        {
            QtDataLogInfo($"启动本地请求-应答模式服务，端口号：{zmqRequestModePort}");
            // On the first call this disposes the unbound socket from the field initializer. If an
            // older loop were still receiving on the previous socket, disposal would make its
            // ReceiveFrameString throw, and ProcessRequestLoop would exit through its IsDisposed
            // check.
            responder?.Dispose();
            // The bind and the blocking receive loop run on a thread-pool task, so the constructor
            // does not wait for a client.
            Task.Run(() =>
            {
                // Assigning the field inside the using lets StopRequestMode and DataHandle reach
                // this socket. The using disposes it when the loop ends or when binding fails.
                using (responder = new ResponseSocket())
                {
                    var errorInfo = BindZmqSocket(responder);
                    UpdateRequestModeStatus(errorInfo);
                    // -1 is what UpdateRequestModeStatus writes for a non-empty error; the task
                    // then leaves the using, disposing the unbound socket without ever receiving.
                    if (global.QuantizationDataServiceResult.RequestModeErrorNo == -1)
                    {
                        return;
                    }
                    //处理请求逻辑
                    ProcessRequestLoop(responder);
                }
            });
        }

        /// <summary>
        /// 绑定请求-应答模式端口，返回错误信息（成功时为空）
        /// </summary>
        private string BindZmqSocket(ResponseSocket socket)
        {
            try
            {
                socket.Bind($"tcp://127.0.0.1:{zmqRequestModePort}");
                return string.Empty;
            }
            catch (Exception ex)
            {
                // A port clash gets a fixed message; any other exception passes its own message.
                // The caller treats any non-empty return as failure, so this string is the only
                // failure signal.
                var errorInfo = ex is AddressAlreadyInUseException ? "该端口已被占用" : ex.Message;
                QtDataLogError($"请求-应答模式{zmqRequestModePort}端口启动失败，失败原因：{errorInfo}");
                return errorInfo;
            }
        }

        /// <summary>
        /// 更新请求-应答模式启动状态
        /// </summary>
        private void UpdateRequestModeStatus(string errorInfo)
        {
            // The error number comes from the string alone: empty means 0, anything else -1.
            // IsInited is set in both cases, so it marks that the attempt finished, not that it
            // succeeded.
            global.QuantizationDataServiceResult.RequestModeErrorNo = string.IsNullOrEmpty(errorInfo) ? 0 : -1;
            global.QuantizationDataServiceResult.RequestModeErrorInfo = errorInfo;
            global.QuantizationDataServiceResult.IsInited = true;
        }

        /// <summary>
        /// 循环处理请求
        /// </summary>
        private void ProcessRequestLoop(ResponseSocket socket)
        {
            // The flag is set only when an exception arrives after the socket has been disposed,
            // which is how StopRequestMode ends the loop.
            bool isClose = false;
            while (!isClose)
            {
                try
                {
                    // Blocks until a frame arrives. A REP socket must send one reply before it can
                    // receive again; DataHandle sends it on the normal path and HandleRequestError
                    // when processing throws.
                    var receiveStr = socket.ReceiveFrameString();
                    DataHandle(receiveStr);
                }
                catch (Exception ex)
                {
                    // Disposal from another thread makes the pending receive throw; IsDisposed
                    // separates that shutdown from a processing error.
                    if (socket.IsDisposed)
                    {
                        isClose = true;
                    }
                    else
                    {
                        // Any other exception still gets an error reply, which returns the REP
                        // socket to its receiving state and completes the client's pending
                        // request.
                        HandleRequestError(socket, ex);
                    }
                }
            }
        }

        /// <summary>
        /// 错误应答
        /// </summary>
        private void HandleRequestError(ResponseSocket socket, Exception ex)
        {
            // Covers the socket being disposed between the catch and this call, when no reply can
            // be sent.
            if (socket.IsDisposed)
            {
                return;
            }

            // Same shape as CreateErrorResponse, with the exception message after a fixed prefix;
            // data is an empty list so the field serializes as an empty JSON array.
            LocalQuantizationDataResponse errorResponse = new LocalQuantizationDataResponse
            {
                error_no = -1,
                error_info = $"处理报错，错误信息：{ex.Message}",
                data = new List<object>()
            };
            var errorApp = JsonConvert.SerializeObject(errorResponse);

            // 发送错误应答
            socket.SendFrame(errorApp);
            QtDataLogError($"数据处理失败：{errorApp}");
        }

        /// <summary>
        /// ZMQ订阅-主推模式
        /// </summary>
        void StartZmqPublishMode()
        {
            QtDataLogInfo($"启动本地订阅-主推模式服务，端口号：{zmqPublishModePort}");

            // Stays empty when Bind succeeds, which yields PublishModeErrorNo 0 below.
            var errorInfo = string.Empty;
            try
            {
                // A fresh socket is created on every call. The one from the field initializer is
                // disposed and replaced without being bound.
                publisher?.Dispose();
                publisher = new PublisherSocket();
                // Loopback only, like request mode. PUB sockets only send; subscribers choose
                // messages by the first frame, which the consumers set to "8001", "8002" or
                // "9001".
                publisher.Bind($"tcp://127.0.0.1:{zmqPublishModePort}");
            }
            catch (Exception ex)
            {
                // Same message mapping as BindZmqSocket. The publisher field still holds the
                // failed socket afterwards, and the consumers use it as is.
                errorInfo = ex is AddressAlreadyInUseException ? "该端口已被占用" : ex.Message;
                QtDataLogError($"订阅-主推模式{zmqPublishModePort}端口启动失败，失败原因：{errorInfo}");
            }

            // Unlike UpdateRequestModeStatus, only the two publish error fields are written here;
            // IsInited is left to the request task.
            global.QuantizationDataServiceResult.PublishModeErrorNo = string.IsNullOrEmpty(errorInfo) ? 0 : -1;
            global.QuantizationDataServiceResult.PublishModeErrorInfo = errorInfo;
        }

        /// <summary>
        /// 关闭本地请求-应答模式
        /// </summary>
        public void StopRequestMode()
        {
            // Close then Dispose. Disposal makes the blocked ReceiveFrameString on the request
            // task throw, and ProcessRequestLoop treats that as shutdown.
            QtDataLogInfo($"请求-应答模式端口{zmqRequestModePort}服务已停止");
            responder?.Close();
            responder?.Dispose();
        }

        /// <summary>
        /// 关闭本地订阅-主推模式
        /// </summary>
        public void StopPublishMode()
        {
            // The three consumer tasks keep running after this; any exception from sending on the
            // closed socket is caught and logged inside their loops, one message at a time.
            QtDataLogInfo($"订阅-主推模式端口{zmqPublishModePort}服务已停止");
            publisher?.Close();
            publisher?.Dispose();
        }

        /// <summary>
        /// 数据处理函数
        /// </summary>
        void DataHandle(string receiveStr)
        {
            // Logs the whole raw request before any validation, including empty frames.
            QtDataLogInfo($"收到本地客户端请求：{receiveStr}");

            LocalQuantizationDataResponse response;

            // Empty or whitespace-only frames still get a reply, keeping the REP request/reply
            // cycle intact.
            if (string.IsNullOrWhiteSpace(receiveStr))
            {
                response = CreateErrorResponse("请求为空不处理！");
            }
            else
            {
                // Malformed JSON comes back as null instead of throwing; ProcessRequest turns that
                // into an error reply.
                var request = DeserializeRequest(receiveStr);
                response = ProcessRequest(request);
            }

            // 统一发送响应
            responder.SendFrame(JsonConvert.SerializeObject(response));
            // Logged only after SendFrame returns, so a send exception skips this line and reaches
            // ProcessRequestLoop's catch instead.
            QtDataLogInfo($"本地客户端请求处理结束，应答已返回");
        }

        /// <summary>
        /// 创建错误响应
        /// </summary>
        private LocalQuantizationDataResponse CreateErrorResponse(string errorInfo)
        {
            // Used for the two request-level failures in DataHandle and ProcessRequest. Handlers
            // whose data is a keyed dictionary build their own error objects so the key stays
            // present.
            return new LocalQuantizationDataResponse
            {
                error_no = -1,
                error_info = errorInfo,
                data = new List<object>()
            };
        }

        /// <summary>
        /// 反序列化请求
        /// </summary>
        private LocalQuantizationDataRequest? DeserializeRequest(string receiveStr)
        {
            try
            {
                // The JSON literal null also deserializes to null and is handled the same way as a
                // parse failure.
                return JsonConvert.DeserializeObject<LocalQuantizationDataRequest>(receiveStr);
            }
            catch (Exception ex)
            {
                QtDataLogError($"请求反序列化失败：{ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// 处理请求
        /// </summary>
        private LocalQuantizationDataResponse ProcessRequest(LocalQuantizationDataRequest request)
        {
            // One check covers both a failed parse and a request without function_name.
            if (request == null || string.IsNullOrWhiteSpace(request.function_name))
            {
                return CreateErrorResponse("功能号为空或解析失败！");
            }

            // Lowercasing makes dispatch case-insensitive: "Snapshot" and "SNAPSHOT" both reach
            // OnSnapshot. The unknown-name message still shows the original casing.
            var functionName = request.function_name.ToLowerInvariant();
            
            // Each handler gets the raw prams value (a string, a JToken or another object), parses
            // it with its own Parse method, and catches its own quote-call exceptions, so a
            // response object is returned on every path shown.
            return functionName switch
            {
                "snapshot" => OnSnapshot(request.prams),
                "stock_pool" => OnStockPool(request.prams),
                "underlying_code" => OnUnderlyingCode(request.prams),
                "tick_direction" => OnTickDirection(request.prams),
                "kline" => OnKline(request.prams),
                "trend_before_trading" => OnTrendBeforeTrading(request.prams),
                "block_stocks" => OnBlockStocks(request.prams),
                "delisting_marker_code" => OnDelistingMarkerCode(request.prams),
                "msg_sort" => OnMsgSort(request.prams),
                _ => CreateErrorResponse($"不支持的功能号：{request.function_name}")
            };
        }

        /// <summary>
        /// 处理快照请求
        /// </summary>
        private LocalQuantizationDataResponse OnSnapshot(object? prams)
        {
            // Validation has two stages: a missing or empty stock_list, then no entry that
            // TryParseStock accepts. Entries that fail parsing are dropped silently, so a mixed
            // list returns data only for the valid ones.
            var response = new LocalQuantizationDataResponse();

            // 解析请求参数
            var snapshotRequest = ParseSnapshotParams(prams);
            if (snapshotRequest?.stock_list == null || snapshotRequest.stock_list.Count == 0)
            {
                var error = "snapshot请求股票列表为空！";
                response.error_no = -1;
                response.error_info = error;
                response.data = new List<object>();
                QtDataLogError($"OnSnapshot：{error}");
                return response;
            }

            // 构建股票代码列表
            var stocks = BuildQuoteCodes(snapshotRequest.stock_list);
            if (stocks.Count == 0)
            {
                var error = "snapshot请求未解析到有效的股票代码！";
                response.error_no = -1;
                response.error_info = error;
                response.data = new List<object>();
                QtDataLogError($"OnSnapshot：{error}");
                return response;
            }

            // 获取快照数据
            try
            {
                // A synchronous adapter call; a null result is treated as no data, which gives a
                // successful response with an empty list.
                var snapshots = QuaberixContext.QuoteAdapter.GetSnapshot(stocks)?.ToList() ?? new List<QuoteSnapshot>();
                var data = new List<Dictionary<string, object>>();

                foreach (var snapshot in snapshots)
                {
                    var payload = BuildSnapshotPayload(snapshot);
                    // stock_code is rebuilt from the snapshot's own codes, not copied from the
                    // request. If "600000.SS" was requested and the snapshot's MarketCode is
                    // "XSHG.ESA.M", TryParseStock had mapped SS to that code and
                    // ResolveExchangeSuffix maps it back to "XSHG", so the row reads
                    // "600000.XSHG".
                    payload["stock_code"] = BuildSnapshotKey(snapshot);
                    data.Add(payload);
                }

                response.error_no = 0;
                response.error_info = string.Empty;
                response.data = data;
                QtDataLogInfo($"OnSnapshot：处理成功，返回{data.Count}条数据");
            }
            catch (Exception ex)
            {
                response.error_no = -1;
                response.error_info = $"snapshot处理失败：{ex.Message}";
                response.data = new List<object>();
                QtDataLogError($"OnSnapshot：{ex.Message}");
            }

            return response;
        }

        /// <summary>
        /// 解析快照请求参数
        /// </summary>
        private LocalQuantizationDataSnapshotRequest? ParseSnapshotParams(object? prams)
        {
            // Accepts three shapes: a JSON string, an already-parsed JToken (what Newtonsoft
            // produces for an object-typed property), or any other object, which JToken.FromObject
            // serializes first.
            if (prams == null)
            {
                return null;
            }

            try
            {
                JToken? token = null;

                if (prams is string strParams)
                {
                    token = JToken.Parse(strParams);
                }
                else if (prams is JToken jt)
                {
                    token = jt;
                }
                else
                {
                    token = JToken.FromObject(prams);
                }

                if (token == null)
                {
                    return null;
                }

                // prams 是数组类型，提取第一个对象
                if (token.Type == JTokenType.Array)
                {
                    // Only the first array element is used, and only if it is an object; for
                    // [{...},{...}] the second object is ignored. An array whose first element is
                    // not an object also fails the Object check below and yields null.
                    var first = token.FirstOrDefault();
                    if (first is { Type: JTokenType.Object })
                    {
                        return first.ToObject<LocalQuantizationDataSnapshotRequest>();
                    }
                }

                // 如果 prams 直接是一个对象
                if (token.Type == JTokenType.Object)
                {
                    return token.ToObject<LocalQuantizationDataSnapshotRequest>();
                }
            }
            catch (Exception ex)
            {
                // Bad JSON and type mismatches in ToObject are logged and reported as null, which
                // OnSnapshot turns into the empty-list error.
                QtDataLogError($"ParseSnapshotParams异常：{ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// 解析市场股票池请求参数
        /// </summary>
        private LocalQuantizationDataStockPoolRequest? ParseStockPoolParams(object? prams)
        {
            // Same parsing rules as ParseSnapshotParams, mapped onto the stock pool request;
            // scalar tokens such as a bare number match neither branch and give null.
            if (prams == null)
            {
                return null;
            }

            try
            {
                JToken? token = null;

                if (prams is string strParams)
                {
                    token = JToken.Parse(strParams);
                }
                else if (prams is JToken jt)
                {
                    token = jt;
                }
                else
                {
                    token = JToken.FromObject(prams);
                }

                if (token == null)
                {
                    return null;
                }

                // prams 是数组类型，提取第一个对象
                if (token.Type == JTokenType.Array)
                {
                    var first = token.FirstOrDefault();
                    if (first is { Type: JTokenType.Object })
                    {
                        return first.ToObject<LocalQuantizationDataStockPoolRequest>();
                    }
                }

                // 如果prams直接是一个对象
                if (token.Type == JTokenType.Object)
                {
                    return token.ToObject<LocalQuantizationDataStockPoolRequest>();
                }
            }
            catch (Exception ex)
            {
                QtDataLogError($"ParseStockPoolParams异常：{ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// 构建行情代码列表
        /// </summary>
        private List<QuoteCode> BuildQuoteCodes(IEnumerable<string> stockList)
        {
            // Keeps input order and duplicates: "600000.SS" and "600000.XSHG" produce the same
            // QuoteCode, and both go to the quote call.
            var stocks = new List<QuoteCode>();
            foreach (var stock in stockList)
            {
                if (TryParseStock(stock, out var prodCode, out var marketCode))
                {
                    stocks.Add(new QuoteCode { ProdCode = prodCode, MarketCode = marketCode });
                }
            }
            return stocks;
        }

        /// <summary>
        /// 解析股票代码
        /// </summary>
        private bool TryParseStock(string stock, out string prodCode, out string marketCode)
        {
            prodCode = string.Empty;
            marketCode = string.Empty;

            if (string.IsNullOrWhiteSpace(stock))
            {
                return false;
            }

            // Empty pieces are removed, so "600000..SS" reads like "600000.SS", while ".SS" gives
            // prodCode "SS" with no suffix and then fails the market check. Only the first two
            // pieces count: "A.XSHG.EM.ETF" takes suffix "XSHG".
            var parts = stock.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return false;
            }

            prodCode = parts[0];
            var suffix = parts.Length > 1 ? parts[1] : string.Empty;

            // Known suffixes are mapped case-insensitively, so "000001.sz" gives "XSHE.ESA.M".
            // Unknown suffixes pass through unchanged as the market code, so "00700.HK" keeps
            // "HK".
            if (!string.IsNullOrEmpty(suffix) && StockSuffixToMarketCode.TryGetValue(suffix, out var market))
            {
                marketCode = market;
            }
            else
            {
                marketCode = suffix;
            }

            // A code without a suffix, such as "600000", fails here because marketCode stays
            // empty; callers skip it or report it.
            return !string.IsNullOrEmpty(prodCode) && !string.IsNullOrEmpty(marketCode);
        }

        /// <summary>
        /// 构建快照Key
        /// </summary>
        private string BuildSnapshotKey(QuoteSnapshot snapshot)
        {
            // ResolveExchangeSuffix returns empty only for an empty market code, so the bare
            // ProdCode is used only then.
            var exchangeSuffix = ResolveExchangeSuffix(snapshot.MarketCode);
            return !string.IsNullOrEmpty(exchangeSuffix)
                ? $"{snapshot.ProdCode}.{exchangeSuffix}"
                : snapshot.ProdCode;
        }

        /// <summary>
        /// 将市场代码列表转换为行情代码列表
        /// </summary>
        private List<QuoteCode> BuildMarketQuoteCodes(IEnumerable<string> marketList)
        {
            // Market entries are used verbatim as MarketCode with an empty ProdCode; they do not
            // go through TryParseStock, so the suffix table does not apply. Whitespace-only
            // entries are dropped.
            var marketCodes = new List<QuoteCode>();
            if (marketList == null)
            {
                return marketCodes;
            }

            foreach (var market in marketList)
            {
                if (!string.IsNullOrWhiteSpace(market))
                {
                    marketCodes.Add(new QuoteCode 
                    { 
                        ProdCode = string.Empty, 
                        MarketCode = market 
                    });
                }
            }

            return marketCodes;
        }

        /// <summary>
        /// 处理市场股票池请求
        /// </summary>
        private LocalQuantizationDataResponse OnStockPool(object? prams)
        {
            // Error and success paths both put a list under "stock_pool", so clients can read
            // data.stock_pool in either case.
            var response = new LocalQuantizationDataResponse();

            // 解析请求参数
            var request = ParseStockPoolParams(prams);
            if (request?.market_list == null || request.market_list.Count == 0)
            {
                var error = "stock_pool请求市场列表为空！";
                response.error_no = -1;
                response.error_info = error;
                response.data = new Dictionary<string, object>
                {
                    { "stock_pool", new List<string>() }
                };
                QtDataLogError($"OnStockPool：{error}");
                return response;
            }

            // 构建市场代码列表
            var markets = BuildMarketQuoteCodes(request.market_list);
            if (markets.Count == 0)
            {
                var error = "stock_pool请求未解析到有效的市场代码！";
                response.error_no = -1;
                response.error_info = error;
                response.data = new Dictionary<string, object>
                {
                    { "stock_pool", new List<string>() }
                };
                QtDataLogError($"OnStockPool：{error}");
                return response;
            }

            // 调用QuoteHelper.GetProductList获取股票池
            try
            {
                // QuoteHelper reports through success and failure callbacks. The
                // TaskCompletionSource turns them into one value to wait on, and TrySetResult
                // ignores any later call, so the first callback wins.
                var tcs = new TaskCompletionSource<List<QuoteSnapshot>>();
                QuoteHelper.GetProductList(
                    markets,
                    list =>
                    {
                        tcs.TrySetResult(list ?? new List<QuoteSnapshot>());
                    },
                    () =>
                    {
                        tcs.TrySetResult(new List<QuoteSnapshot>());
                    });

                // Blocks the request thread until a callback completes the task; no other request
                // is served meanwhile, and no timeout is applied here.
                var stockPoolSnapshots = tcs.Task.Result;
                // 确保stockPoolSnapshots不为null，如果为null则返回空列表
                stockPoolSnapshots ??= new List<QuoteSnapshot>();
                var stockList = new List<string>();

                // 将QuoteSnapshot列表转换为字符串列表
                foreach (var snapshot in stockPoolSnapshots)
                {
                    // Rows without a ProdCode are skipped; the rest become "code.suffix" keys in
                    // the order QuoteHelper returned them.
                    if (snapshot != null && !string.IsNullOrWhiteSpace(snapshot.ProdCode))
                    {
                        var key = BuildSnapshotKey(snapshot);
                        // 对于这个功能还是需要带带品种后缀的
                        if (!string.IsNullOrWhiteSpace(key))
                        {
                            stockList.Add(key);
                        }
                    }
                }

                response.error_no = 0;
                response.error_info = string.Empty;
                response.data = new Dictionary<string, object>
                {
                    { "stock_pool", stockList }
                };
                QtDataLogInfo($"OnStockPool：处理成功，返回{stockList.Count}条数据");
            }
            catch (Exception ex)
            {
                response.error_no = -1;
                response.error_info = $"stock_pool处理失败：{ex.Message}";
                response.data = new Dictionary<string, object>
                {
                    { "stock_pool", new List<string>() }
                };
                QtDataLogError($"OnStockPool：{ex.Message}");
            }

            return response;
        }

        /// <summary>
        /// 解析标的证券代码请求参数
        /// </summary>
        private LocalQuantizationDataUnderlyingCodeRequest? ParseUnderlyingCodeParams(object? prams)
        {
            if (prams == null)
            {
                return null;
            }

            try
            {
                JToken? token = null;

                if (prams is string strParams)
                {
                    token = JToken.Parse(strParams);
                }
                else if (prams is JToken jt)
                {
                    token = jt;
                }
                else
                {
                    token = JToken.FromObject(prams);
                }

                if (token == null)
                {
                    return null;
                }

                // prams 是数组类型，提取第一个对象
                if (token.Type == JTokenType.Array)
                {
                    var first = token.FirstOrDefault();
                    if (first is { Type: JTokenType.Object })
                    {
                        return first.ToObject<LocalQuantizationDataUnderlyingCodeRequest>();
                    }
                }

                // 如果prams直接是一个对象
                if (token.Type == JTokenType.Object)
                {
                    return token.ToObject<LocalQuantizationDataUnderlyingCodeRequest>();
                }
            }
            catch (Exception ex)
            {
                QtDataLogError($"ParseUnderlyingCodeParams异常：{ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// 处理标的证券代码请求
        /// </summary>
        private LocalQuantizationDataResponse OnUnderlyingCode(object? prams)
        {
            // Each underlying entry becomes its own row, so one requested code can produce several
            // rows, and a code with no entries produces none.
            var response = new LocalQuantizationDataResponse();

            // 解析请求参数
            var request = ParseUnderlyingCodeParams(prams);
            if (request?.stock_list == null || request.stock_list.Count == 0)
            {
                var error = "underlying_code请求股票列表为空！";
                response.error_no = -1;
                response.error_info = error;
                response.data = new List<object>();
                QtDataLogError($"OnUnderlyingCode：{error}");
                return response;
            }

            // 构建股票代码列表
            var stocks = BuildQuoteCodes(request.stock_list);
            if (stocks.Count == 0)
            {
                var error = "underlying_code请求未解析到有效的股票代码！";
                response.error_no = -1;
                response.error_info = error;
                response.data = new List<object>();
                QtDataLogError($"OnUnderlyingCode：{error}");
                return response;
            }

            // 调用QuoteHelper.GetUnderlyingCode获取标的证券代码
            try
            {
                // A synchronous call; its exceptions land in the catch below and fail the whole
                // request rather than a single stock.
                var underlyingCodeList = QuoteHelper.GetUnderlyingCode(stocks);
                var data = new List<Dictionary<string, object>>();

                foreach (var underlyingCodeGroup in underlyingCodeList)
                {
                    if (underlyingCodeGroup != null)
                    {
                        foreach (var underlyingInfo in underlyingCodeGroup.UnderlyingCodeArray)
                        {
                            // Both codes take the underlying's HqTypeCode as their suffix, not the
                            // suffix that was requested: ProdCode "A", Underlying "B" and
                            // HqTypeCode "C" give stock_code "A.C" and underlying_code "B.C".
                            var stockCode = $"{underlyingCodeGroup.ProdCode}.{underlyingInfo.HqTypeCode}";
                            var payload = new Dictionary<string, object>
                            {
                                { "stock_code", stockCode },
                                { "underlying_type", underlyingInfo.UnderlyingType },
                                { "underlying_code", $"{underlyingInfo.Underlying}.{underlyingInfo.HqTypeCode}" }
                            };
                            data.Add(payload);
                        }
                    }
                }

                response.error_no = 0;
                response.error_info = string.Empty;
                response.data = data;
                QtDataLogInfo($"OnUnderlyingCode：处理成功，返回{data.Count}条数据");
            }
            catch (Exception ex)
            {
                response.error_no = -1;
                response.error_info = $"underlying_code处理失败：{ex.Message}";
                response.data = new List<object>();
                QtDataLogError($"OnUnderlyingCode：{ex.Message}");
            }

            return response;
        }

        /// <summary>
        /// 解析分笔数据请求参数
        /// </summary>
        private LocalQuantizationDataTickDirectionRequest? ParseTickDirectionParams(object? prams)
        {
            if (prams == null)
            {
                return null;
            }

            try
            {
                JToken? token = null;

                if (prams is string strParams)
                {
                    token = JToken.Parse(strParams);
                }
                else if (prams is JToken jt)
                {
                    token = jt;
                }
                else
                {
                    token = JToken.FromObject(prams);
                }

                if (token == null)
                {
                    return null;
                }

                // prams是数组类型，提取第一个对象
                if (token.Type == JTokenType.Array)
                {
                    var first = token.FirstOrDefault();
                    if (first is { Type: JTokenType.Object })
                    {
                        return first.ToObject<LocalQuantizationDataTickDirectionRequest>();
                    }
                }

                // 如果prams直接是一个对象
                if (token.Type == JTokenType.Object)
                {
                    return token.ToObject<LocalQuantizationDataTickDirectionRequest>();
                }
            }
            catch (Exception ex)
            {
                QtDataLogError($"ParseTickDirectionParams异常：{ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// 处理分笔数据请求
        /// </summary>
        private LocalQuantizationDataResponse OnTickDirection(object? prams)
        {
            // Only stock_list and a non-numeric query_date are rejected; start_pos and data_count
            // go to QuoteHelper unchecked.
            var response = new LocalQuantizationDataResponse();

            // 解析请求参数
            var request = ParseTickDirectionParams(prams);
            if (request?.stock_list == null || request.stock_list.Count == 0)
            {
                return CreateTickDirectionErrorResponse(response, "tick_direction请求股票列表为空！");
            }

            // 解析日期
            var queryDate = ParseTickDirectionDate(request.query_date);
            // ParseTickDirectionDate returns 0 for blank text and null only for non-numeric text,
            // so "abc" is rejected here while a missing date passes as 0.
            if (queryDate == null && !string.IsNullOrWhiteSpace(request.query_date))
            {
                return CreateTickDirectionErrorResponse(response, $"tick_direction请求日期格式错误：{request.query_date}");
            }

            // 设置检索方向
            var searchDirection = ParseSearchDirection(request.search_direction);

            // 处理每个股票
            try
            {
                // queryDate cannot be null at this point because the check above returned, so the
                // fallback only converts int? to int.
                var data = ProcessTickDirectionStockList(
                    request.stock_list, 
                    queryDate ?? 0, 
                    request.start_pos, 
                    searchDirection, 
                    request.data_count);

                response.error_no = 0;
                response.error_info = string.Empty;
                response.data = data;
                // The count is of stocks, not of ticks.
                QtDataLogInfo($"OnTickDirection：处理成功，返回{data.Count}个股票的分笔数据");
            }
            catch (Exception ex)
            {
                response.error_no = -1;
                response.error_info = $"tick_direction处理失败：{ex.Message}";
                response.data = new List<object>();
                QtDataLogError($"OnTickDirection：{ex.Message}");
            }

            return response;
        }

        /// <summary>
        /// 创建分笔数据错误响应
        /// </summary>
        private LocalQuantizationDataResponse CreateTickDirectionErrorResponse(LocalQuantizationDataResponse response, string errorInfo)
        {
            response.error_no = -1;
            response.error_info = errorInfo;
            response.data = new List<object>();
            QtDataLogError($"OnTickDirection：{errorInfo}");
            return response;
        }

        /// <summary>
        /// 解析日期字符串
        /// </summary>
        private int? ParseTickDirectionDate(string queryDateStr)
        {
            // Blank becomes 0, which is passed to GetTickList as the date. Any integer is
            // accepted, including negatives, with no range check.
            if (string.IsNullOrWhiteSpace(queryDateStr))
            {
                return 0;
            }

            if (int.TryParse(queryDateStr, out var date))
            {
                return date;
            }

            return null;
        }

        /// <summary>
        /// 解析检索方向
        /// </summary>
        private SearchDirection ParseSearchDirection(int searchDirectionValue)
        {
            // 2 gives Backward; 1, 0, 3 and -1 all give Forward.
            return searchDirectionValue switch
            {
                SEARCH_DIRECTION_BACKWARD_VALUE => SearchDirection.Backward,
                _ => SearchDirection.Forward // 1或其他值默认为向前查找
            };
        }

        /// <summary>
        /// 处理股票列表的分笔数据
        /// </summary>
        private List<Dictionary<string, object>> ProcessTickDirectionStockList(
            List<string> stockList, 
            int queryDate, 
            int startPos, 
            SearchDirection searchDirection, 
            int dataCount)
        {
            var data = new List<Dictionary<string, object>>();

            // Blank entries are skipped here and unparsable ones inside
            // ProcessSingleStockTickDirection, so the result can have fewer rows than stock_list.
            foreach (var stock in stockList)
            {
                if (string.IsNullOrWhiteSpace(stock))
                {
                    continue;
                }

                // Each stock runs its own blocking quote call, one after another, so response time
                // grows with the list length.
                var stockResult = ProcessSingleStockTickDirection(stock, queryDate, startPos, searchDirection, dataCount);
                if (stockResult != null)
                {
                    data.Add(stockResult);
                }
            }

            return data;
        }

        /// <summary>
        /// 处理单个股票的分笔数据
        /// </summary>
        private Dictionary<string, object>? ProcessSingleStockTickDirection(
            string stock, 
            int queryDate, 
            int startPos, 
            SearchDirection searchDirection, 
            int dataCount)
        {
            // 解析股票代码
            if (!TryParseStock(stock, out var prodCode, out var marketCode))
            {
                QtDataLogError($"OnTickDirection：股票代码解析失败：{stock}");
                return null;
            }

            // 使用QuoteHelper.GetTickList接口获取分笔数据
            var tickList = GetTickListData(prodCode, marketCode, queryDate, startPos, searchDirection, dataCount);
            
            var tickDataList = BuildTickDirectionDataList(tickList);

            // stock_code echoes the requested text unchanged, unlike snapshot rows, which rebuild
            // it from the snapshot.
            var stockResult = new Dictionary<string, object>
            {
                { "stock_code", stock },
                { "tick_direction", tickDataList }
            };

            return stockResult;
        }

        /// <summary>
        /// 获取分笔数据列表
        /// </summary>
        private List<TickInfo> GetTickListData(string prodCode, string marketCode, int queryDate, int startPos, SearchDirection searchDirection, int dataCount)
        {
            // Same callback-to-blocking pattern as OnStockPool. The failure callback yields an
            // empty list, so a failed lookup appears as a stock with an empty tick_direction, not
            // as an error.
            var tcs = new TaskCompletionSource<List<TickInfo>>();
            QuoteHelper.GetTickList(
                prodCode,
                marketCode,
                queryDate,
                startPos,
                searchDirection,
                dataCount,
                list => tcs.TrySetResult(list ?? new List<TickInfo>()),
                () => tcs.TrySetResult(new List<TickInfo>()));

            return tcs.Task.Result ?? new List<TickInfo>();
        }

        /// <summary>
        /// 构建分笔数据列表
        /// </summary>
        private List<Dictionary<string, object>> BuildTickDirectionDataList(List<TickInfo> tickList)
        {
            var tickDataList = new List<Dictionary<string, object>>();
            foreach (var tick in tickList)
            {
                if (tick != null)
                {
                    var tickPayload = BuildTickDirectionPayload(tick);
                    tickDataList.Add(tickPayload);
                }
            }
            return tickDataList;
        }

        /// <summary>
        /// 构建分笔数据载荷
        /// </summary>
        private Dictionary<string, object> BuildTickDirectionPayload(TickInfo tickInfo)
        {
            // Formats the tick time as 17 digits (year through milliseconds) and parses them; 17
            // digits fit in a long. If parsing fails, timeStamp stays 0.
            _ = long.TryParse(tickInfo.DateTime.ToString("yyyyMMddHHmmssfff"), out var timeStamp);
            // business_amount multiplies Amount by 100 (12 becomes 1200), business_direction is
            // the Direction enum's integer value, and hq_px64, start_index and end_index are fixed
            // at 0.
            return new Dictionary<string, object>
            {
                { "time_stamp", timeStamp },
                { "hq_px", Convert.ToDouble(tickInfo.Price) },
                { "hq_px64", 0 },
                { "business_amount", Convert.ToInt64(tickInfo.Amount * AMOUNT_CONVERSION_FACTOR) },
                { "business_balance", Convert.ToInt64(tickInfo.Balance) },
                { "business_count", tickInfo.Count },
                { "business_direction", Convert.ToInt32(tickInfo.Direction) },
                { "amount", tickInfo.Position },
                { "start_index", 0 },
                { "end_index", 0 }
            };
        }

        /// <summary>
        /// 解析K线数据请求参数
        /// </summary>
        private LocalQuantizationDataKlineRequest? ParseKlineParams(object? prams)
        {
            // Same parsing rules as ParseSnapshotParams, mapped onto the kline request.
            if (prams == null)
            {
                return null;
            }

            try
            {
                JToken? token = null;

                if (prams is string strParams)
                {
                    token = JToken.Parse(strParams);
                }
                else if (prams is JToken jt)
                {
                    token = jt;
                }
                else
                {
                    token = JToken.FromObject(prams);
                }

                if (token == null)
                {
                    return null;
                }

                // prams是数组类型，提取第一个对象
                if (token.Type == JTokenType.Array)
                {
                    var first = token.FirstOrDefault();
                    if (first is { Type: JTokenType.Object })
                    {
                        return first.ToObject<LocalQuantizationDataKlineRequest>();
                    }
                }

                // 如果prams直接是一个对象
                if (token.Type == JTokenType.Object)
                {
                    return token.ToObject<LocalQuantizationDataKlineRequest>();
                }
            }
            catch (Exception ex)
            {
                QtDataLogError($"ParseKlineParams异常：{ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// 处理K线数据请求
        /// </summary>
        private LocalQuantizationDataResponse OnKline(object? prams)
        {
            var response = new LocalQuantizationDataResponse();

            // 解析请求参数
            var request = ParseKlineParams(prams);
            // Only stock_list and a non-numeric period are rejected; the date range is not taken
            // from the request.
            if (request?.stock_list == null || request.stock_list.Count == 0)
            {
                return CreateKlineErrorResponse(response, "kline请求股票列表为空！");
            }

            // 解析频率
            var period = ParseKlinePeriod(request.period);
            // Null comes only from non-numeric text; blank text already defaulted to OneMinute.
            if (period == null)
            {
                return CreateKlineErrorResponse(response, $"kline请求周期格式错误：{request.period}");
            }

            // 处理每个股票
            try
            {
                var data = ProcessKlineStockList(request.stock_list, period.Value);

                response.error_no = 0;
                response.error_info = string.Empty;
                response.data = data;
                QtDataLogInfo($"OnKline：处理成功，返回{data.Count}个股票的K线数据");
            }
            catch (Exception ex)
            {
                response.error_no = -1;
                response.error_info = $"kline处理失败：{ex.Message}";
                response.data = new List<object>();
                QtDataLogError($"OnKline：{ex.Message}");
            }

            return response;
        }

        /// <summary>
        /// 创建K线数据错误响应
        /// </summary>
        private LocalQuantizationDataResponse CreateKlineErrorResponse(LocalQuantizationDataResponse response, string errorInfo)
        {
            response.error_no = -1;
            response.error_info = errorInfo;
            response.data = new List<object>();
            QtDataLogError($"OnKline：{errorInfo}");
            return response;
        }

        /// <summary>
        /// 解析K线频率
        /// </summary>
        private KLinePeriod? ParseKlinePeriod(string periodStr)
        {
            if (string.IsNullOrWhiteSpace(periodStr))
            {
                return KLinePeriod.OneMinute;
            }

            if (int.TryParse(periodStr, out var periodValue))
            {
                // Any integer is cast, even one with no matching KLinePeriod member; C# enum casts
                // do not check, and the value goes to QuoteHelper as is.
                return (KLinePeriod)periodValue;
            }

            return null;
        }

        /// <summary>
        /// 处理K线股票列表
        /// </summary>
        private List<Dictionary<string, object>> ProcessKlineStockList(List<string> stockList, KLinePeriod period)
        {
            var data = new List<Dictionary<string, object>>();

            foreach (var stock in stockList)
            {
                if (string.IsNullOrWhiteSpace(stock))
                {
                    continue;
                }

                // Blank entries are skipped and unparsable ones are logged and dropped inside
                // ProcessSingleStockKline.
                var stockResult = ProcessSingleStockKline(stock, period);
                if (stockResult != null)
                {
                    data.Add(stockResult);
                }
            }

            return data;
        }

        /// <summary>
        /// 处理单个股票的K线数据
        /// </summary>
        private Dictionary<string, object>? ProcessSingleStockKline(string stock, KLinePeriod period)
        {
            // 解析股票代码
            if (!TryParseStock(stock, out var prodCode, out var marketCode))
            {
                QtDataLogError($"OnKline：股票代码解析失败：{stock}");
                return null;
            }

            // 使用QuoteHelper.GetKlineByRange接口获取当天K线数据
            var today = DateTime.Now.ToString("yyyyMMdd");
            // The local date as yyyyMMdd digits is used for both the start and the end of the
            // range, so only today's bars are asked for, with
            // RightRecoveryMode.ForwardWithUpDownLimit.
            _ = long.TryParse(today, out var todayDate);
            // A synchronous call; a null result becomes an empty list, so the stock still appears
            // with empty kline_data.
            var kLineList = QuoteHelper.GetKlineByRange(prodCode, marketCode, todayDate, todayDate, period, RightRecoveryMode.ForwardWithUpDownLimit, null) 
                ?? new List<KLineInfo>();

            // 构建K线数据列表
            var klineDataList = BuildKlineDataList(kLineList);

            var stockResult = new Dictionary<string, object>
            {
                { "stock_code", stock },
                { "kline_data", klineDataList }
            };

            return stockResult;
        }

        /// <summary>
        /// 构建K线数据列表
        /// </summary>
        private List<Dictionary<string, object>> BuildKlineDataList(IList<KLineInfo> klines)
        {
            var klineDataList = new List<Dictionary<string, object>>();
            foreach (var kline in klines)
            {
                if (kline != null)
                {
                    var klinePayload = BuildKlinePayload(kline);
                    klineDataList.Add(klinePayload);
                }
            }
            return klineDataList;
        }

        /// <summary>
        /// 构建K线数据载荷
        /// </summary>
        private Dictionary<string, object> BuildKlinePayload(KLineInfo klineInfo)
        {
            // min_time keeps minute resolution: a 12-digit yyyyMMddHHmm number, or 0 if parsing
            // fails.
            _ = long.TryParse(klineInfo.DateTime.ToString("yyyyMMddHHmm"), out var minTime);
            // Prices are converted to double and volume is multiplied by 100, as in the tick
            // payload; up_px and down_px pass through unconverted, so their JSON type follows
            // KLineInfo.
            return new Dictionary<string, object>
            {
                { "min_time", minTime },
                { "open_px", Convert.ToDouble(klineInfo.OpenPrice) },
                { "high_px", Convert.ToDouble(klineInfo.HighPrice) },
                { "low_px", Convert.ToDouble(klineInfo.LowPrice) },
                { "close_px", Convert.ToDouble(klineInfo.ClosePrice) },
                { "business_amount", Convert.ToInt64(klineInfo.Amount * AMOUNT_CONVERSION_FACTOR) },
                { "business_balance", Convert.ToInt64(klineInfo.Balance) },
                { "preclose_px", Convert.ToDouble(klineInfo.PreClosePrice) },
                { "up_px", klineInfo.UpPrice },
                { "down_px", klineInfo.DownPrice }
            };
        }

        /// <summary>
        /// 解析交易前趋势请求参数
        /// </summary>
        private LocalQuantizationDataTrendBeforeTradingRequest? ParseTrendBeforeTradingParams(object? prams)
        {
            // Same parsing rules as ParseSnapshotParams, mapped onto the trend request.
            if (prams == null)
            {
                return null;
            }

            try
            {
                JToken? token = null;

                if (prams is string strParams)
                {
                    token = JToken.Parse(strParams);
                }
                else if (prams is JToken jt)
                {
                    token = jt;
                }
                else
                {
                    token = JToken.FromObject(prams);
                }

                if (token == null)
                {
                    return null;
                }

                // prams是数组类型，提取第一个对象
                if (token.Type == JTokenType.Array)
                {
                    var first = token.FirstOrDefault();
                    if (first is { Type: JTokenType.Object })
                    {
                        return first.ToObject<LocalQuantizationDataTrendBeforeTradingRequest>();
                    }
                }

                // 如果prams直接是一个对象
                if (token.Type == JTokenType.Object)
                {
                    return token.ToObject<LocalQuantizationDataTrendBeforeTradingRequest>();
                }
            }
            catch (Exception ex)
            {
                QtDataLogError($"ParseTrendBeforeTradingParams异常：{ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// 处理交易前趋势请求
        /// </summary>
        private LocalQuantizationDataResponse OnTrendBeforeTrading(object? prams)
        {
            var response = new LocalQuantizationDataResponse();

            // 解析请求参数
            var request = ParseTrendBeforeTradingParams(prams);
            // A bad entry does not fail the request: codes that do not parse, or that return no
            // trend data, are logged and skipped, and the response still reports success.
            if (request?.stock_list == null || request.stock_list.Count == 0)
            {
                var error = "trend_before_trading请求股票列表为空！";
                response.error_no = -1;
                response.error_info = error;
                response.data = new List<object>();
                QtDataLogError($"OnTrendBeforeTrading：{error}");
                return response;
            }

            // 处理每个股票
            try
            {
                var data = new List<Dictionary<string, object>>();

                foreach (var stock in request.stock_list)
                {
                    if (string.IsNullOrWhiteSpace(stock))
                    {
                        continue;
                    }

                    // 解析股票代码
                    if (!TryParseStock(stock, out var prodCode, out var marketCode))
                    {
                        QtDataLogError($"OnTrendBeforeTrading：股票代码解析失败：{stock}");
                        continue;
                    }

                    // 使用QuoteHelper.GetTrend接口获取930开始的趋势数据
                    var trendList = QuoteHelper.GetTrend(prodCode, marketCode, 930);

                    // GetTrend is called synchronously once per stock, with the value 930 passed
                    // as given.
                    if (trendList == null || trendList.Count == 0)
                    {
                        QtDataLogError($"OnTrendBeforeTrading：未获取到趋势数据：{stock}");
                        continue;
                    }

                    // 取第一个趋势数据
                    var firstTrend = trendList[0];
                    // Only the first element of the returned list is reported; stock_code is the
                    // requested text, added after the payload is built.
                    var trendPayload = BuildTrendBeforeTradingPayload(firstTrend);
                    trendPayload["stock_code"] = stock;
                    data.Add(trendPayload);
                }

                response.error_no = 0;
                response.error_info = string.Empty;
                response.data = data;
                QtDataLogInfo($"OnTrendBeforeTrading：处理成功，返回{data.Count}个股票的趋势数据");
            }
            catch (Exception ex)
            {
                response.error_no = -1;
                response.error_info = $"trend_before_trading处理失败：{ex.Message}";
                response.data = new List<object>();
                QtDataLogError($"OnTrendBeforeTrading：{ex.Message}");
            }

            return response;
        }

        /// <summary>
        /// 构建交易前趋势数据载荷
        /// </summary>
        private Dictionary<string, object> BuildTrendBeforeTradingPayload(TrendInfo trendInfo)
        {
            // Minute resolution, like min_time. business_amount multiplies by the row's own
            // SharesPerHand instead of the fixed 100 (Amount 5 with 100 per hand gives 500), and
            // the (long) casts truncate toward zero, so 12.7 becomes 12, unlike Convert.ToInt64
            // elsewhere, which rounds.
            _ = long.TryParse(trendInfo.DateTime.ToString("yyyyMMddHHmm"), out var timeStamp);
            return new Dictionary<string, object>
            {
                { "time_stamp", timeStamp },
                { "hq_px", Convert.ToDouble(trendInfo.Price) },
                { "wavg_px", Convert.ToDouble(trendInfo.AvgPrice) },
                { "business_amount", (long)(trendInfo.Amount * trendInfo.SharesPerHand) },
                { "business_balance", (long)trendInfo.Balance },
                { "amount", trendInfo.Position } // amount (持仓量)
            };
        }

        /// <summary>
        /// 解析板块成份股请求参数
        /// </summary>
        private LocalQuantizationDataBlockStocksRequest? ParseBlockStocksParams(object? prams)
        {
            // Same parsing rules as ParseSnapshotParams, mapped onto the block stocks request.
            if (prams == null)
            {
                return null;
            }

            try
            {
                JToken? token = null;

                if (prams is string str)
                {
                    token = JToken.Parse(str);
                }
                else if (prams is JToken jt)
                {
                    token = jt;
                }
                else
                {
                    token = JToken.FromObject(prams);
                }

                if (token == null)
                {
                    return null;
                }

                // prams是数组类型，提取第一个对象
                if (token.Type == JTokenType.Array)
                {
                    var first = token.FirstOrDefault();
                    if (first is { Type: JTokenType.Object })
                    {
                        return first.ToObject<LocalQuantizationDataBlockStocksRequest>();
                    }
                }

                // 如果prams直接是一个对象
                if (token.Type == JTokenType.Object)
                {
                    return token.ToObject<LocalQuantizationDataBlockStocksRequest>();
                }
            }
            catch (Exception ex)
            {
                QtDataLogError($"ParseBlockStocksParams异常：{ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// 处理板块成份股请求
        /// </summary>
        private LocalQuantizationDataResponse OnBlockStocks(object? prams)
        {
            var response = new LocalQuantizationDataResponse();

            // 解析请求参数
            var request = ParseBlockStocksParams(prams);
            // This function takes one stock_code string, not a list; every response keeps
            // "block_stocks" as a list under data.
            if (request == null || string.IsNullOrWhiteSpace(request.stock_code))
            {
                var error = "block_stocks请求股票代码为空！";
                response.error_no = -1;
                response.error_info = error;
                response.data = new Dictionary<string, object>
                {
                    { "block_stocks", new List<string>() }
                };
                QtDataLogError($"OnBlockStocks：{error}");
                return response;
            }

            // 解析股票代码
            if (!TryParseStock(request.stock_code, out var prodCode, out var marketCode))
            {
                var error = $"block_stocks请求股票代码解析失败：{request.stock_code}";
                response.error_no = -1;
                response.error_info = error;
                response.data = new Dictionary<string, object>
                {
                    { "block_stocks", new List<string>() }
                };
                QtDataLogError($"OnBlockStocks：{error}");
                return response;
            }

            try
            {
                // 使用QuoteHelper.Sort获取排序数据
                var tcs = new TaskCompletionSource<List<QuoteSnapshot>>();
                // Sort is called with the parsed code, the two callbacks and an empty string as
                // the last argument; the returned snapshots become code.suffix keys in the order
                // they arrive.
                QuoteHelper.Sort(
                    prodCode,
                    marketCode,
                    list =>
                    {
                        tcs.TrySetResult(list ?? new List<QuoteSnapshot>());
                    },
                    () =>
                    {
                        tcs.TrySetResult(new List<QuoteSnapshot>());
                    },
                    "");

                var sortedSnapshots = tcs.Task.Result ?? new List<QuoteSnapshot>();
                var blockStocks = new List<string>();

                // 将QuoteSnapshot列表转换为字符串列表
                foreach (var snapshot in sortedSnapshots)
                {
                    if (snapshot != null && !string.IsNullOrWhiteSpace(snapshot.ProdCode))
                    {
                        var key = BuildSnapshotKey(snapshot);
                        if (!string.IsNullOrWhiteSpace(key))
                        {
                            blockStocks.Add(key);
                        }
                    }
                }

                response.error_no = 0;
                response.error_info = string.Empty;
                response.data = new Dictionary<string, object>
                {
                    { "block_stocks", blockStocks }
                };
                QtDataLogInfo($"OnBlockStocks：处理成功，返回{blockStocks.Count}条数据");
            }
            catch (Exception ex)
            {
                response.error_no = -1;
                response.error_info = $"block_stocks处理失败：{ex.Message}";
                response.data = new Dictionary<string, object>
                {
                    { "block_stocks", new List<string>() }
                };
                QtDataLogError($"OnBlockStocks：{ex.Message}");
            }

            return response;
        }

        /// <summary>
        /// 解析退市标记股票查询请求参数
        /// </summary>
        private LocalQuantizationDataDelistingMarkerCodeRequest? ParseDelistingMarkerCodeParams(object? prams)
        {
            // Same parsing rules as ParseSnapshotParams, mapped onto the delisting-marker request.
            if (prams == null)
            {
                return null;
            }

            try
            {
                JToken? token = null;

                if (prams is string str)
                {
                    token = JToken.Parse(str);
                }
                else if (prams is JToken jt)
                {
                    token = jt;
                }
                else
                {
                    token = JToken.FromObject(prams);
                }

                if (token == null)
                {
                    return null;
                }

                // prams是数组类型，提取第一个对象
                if (token.Type == JTokenType.Array)
                {
                    var first = token.FirstOrDefault();
                    if (first is { Type: JTokenType.Object })
                    {
                        return first.ToObject<LocalQuantizationDataDelistingMarkerCodeRequest>();
                    }
                }

                // 如果prams直接是一个对象
                if (token.Type == JTokenType.Object)
                {
                    return token.ToObject<LocalQuantizationDataDelistingMarkerCodeRequest>();
                }
            }
            catch (Exception ex)
            {
                QtDataLogError($"ParseDelistingMarkerCodeParams异常：{ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// 处理退市标记股票查询请求
        /// </summary>
        private LocalQuantizationDataResponse OnDelistingMarkerCode(object? prams)
        {
            var response = new LocalQuantizationDataResponse();

            // 解析请求参数
            var request = ParseDelistingMarkerCodeParams(prams);
            if (request?.stock_list == null || request.stock_list.Count == 0)
            {
                var error = "delisting_marker_code请求股票列表为空！";
                response.error_no = -1;
                response.error_info = error;
                response.data = new Dictionary<string, object>
                {
                    { "delisting_marker_code", new List<string>() }
                };
                QtDataLogError($"OnDelistingMarkerCode：{error}");
                return response;
            }

            // 构建股票代码列表
            var stocks = BuildQuoteCodes(request.stock_list);
            // As in OnSnapshot, unparsable codes are dropped; the query fails only when none
            // remain.
            if (stocks.Count == 0)
            {
                var error = "delisting_marker_code请求未解析到有效的股票代码！";
                response.error_no = -1;
                response.error_info = error;
                response.data = new Dictionary<string, object>
                {
                    { "delisting_marker_code", new List<string>() }
                };
                QtDataLogError($"OnDelistingMarkerCode：{error}");
                return response;
            }

            // 通过接口查询股票的特殊标记，筛选带退市标记的股票
            try
            {
                // 使用QuoteHelper.GetSnapshotList获取特殊标记
                var tcs = new TaskCompletionSource<List<QuoteSnapshot>>();
                // Results come through callbacks and are awaited by blocking, as in OnStockPool.
                QuoteHelper.GetSnapshotList(
                    stocks,
                    list =>
                    {
                        tcs.TrySetResult(list ?? new List<QuoteSnapshot>());
                    },
                    () =>
                    {
                        tcs.TrySetResult(new List<QuoteSnapshot>());
                    });

                var snapshots = tcs.Task.Result ?? new List<QuoteSnapshot>();
                var delistingStocks = new List<string>();

                // 筛选带有退市标记的股票
                foreach (var snapshot in snapshots)
                {
                    // SpecialMarker is text parsed as a long; values that do not parse, such as an
                    // empty string, skip the stock. With "3" bit 0 is set and the stock is kept;
                    // with "2" it is not.
                    if (snapshot != null && !string.IsNullOrWhiteSpace(snapshot.ProdCode))
                    {
                        // 解析特殊标记
                        // SpecialMarker 是 QuoteSnapshot 类中的字段，表示股票的特殊标记信息
                        // 这里通过解析 Bit0 位判断股票是否为退市标记
                        if (long.TryParse(snapshot.SpecialMarker, out var specialMarker))
                        {
                            // Bit0为1表示退市标记
                            if ((specialMarker & 1) != 0)
                            {
                                var key = BuildSnapshotKey(snapshot);
                                if (!string.IsNullOrWhiteSpace(key))
                                {
                                    delistingStocks.Add(key);
                                }
                            }
                        }
                    }
                }

                response.error_no = 0;
                response.error_info = string.Empty;
                response.data = new Dictionary<string, object>
                {
                    { "delisting_marker_code", delistingStocks }
                };
                QtDataLogInfo($"OnDelistingMarkerCode：处理成功，返回{delistingStocks.Count}条数据");
            }
            catch (Exception ex)
            {
                response.error_no = -1;
                response.error_info = $"delisting_marker_code处理失败：{ex.Message}";
                response.data = new Dictionary<string, object>
                {
                    { "delisting_marker_code", new List<string>() }
                };
                QtDataLogError($"OnDelistingMarkerCode：{ex.Message}");
            }

            return response;
        }

        /// <summary>
        /// 解析个股涨跌排序请求参数
        /// </summary>
        private LocalQuantizationDataMsgSortRequest? ParseMsgSortParams(object? prams)
        {
            // Same parsing rules as ParseSnapshotParams, mapped onto the sort request.
            if (prams == null)
            {
                return null;
            }

            try
            {
                JToken? token = null;

                if (prams is string str)
                {
                    token = JToken.Parse(str);
                }
                else if (prams is JToken jt)
                {
                    token = jt;
                }
                else
                {
                    token = JToken.FromObject(prams);
                }

                if (token == null)
                {
                    return null;
                }

                // prams是数组类型，提取第一个对象
                if (token.Type == JTokenType.Array)
                {
                    var first = token.FirstOrDefault();
                    if (first is { Type: JTokenType.Object })
                    {
                        return first.ToObject<LocalQuantizationDataMsgSortRequest>();
                    }
                }

                // 如果prams直接是一个对象
                if (token.Type == JTokenType.Object)
                {
                    return token.ToObject<LocalQuantizationDataMsgSortRequest>();
                }
            }
            catch (Exception ex)
            {
                QtDataLogError($"ParseMsgSortParams异常：{ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// 处理个股涨跌排序请求
        /// </summary>
        private LocalQuantizationDataResponse OnMsgSort(object? prams)
        {
            var response = new LocalQuantizationDataResponse();

            // 解析请求参数
            var request = ParseMsgSortParams(prams);
            // Both sort_type_grp and sort_field_name are required; sort_type and data_count are
            // used as given.
            if (request == null || string.IsNullOrWhiteSpace(request.sort_type_grp) ||
                string.IsNullOrWhiteSpace(request.sort_field_name))
            {
                var error = "msg_sort请求参数不完整！";
                response.error_no = -1;
                response.error_info = error;
                response.data = new List<object>();
                QtDataLogError($"OnMsgSort：{error}");
                return response;
            }

            // 调用QuoteHelper.GetSortGroup获取排序数据
            try
            {
                // markets stays empty and typeList stays null; the group is passed only through
                // mkts, a one-element list holding sort_type_grp.
                var markets = new List<QuoteCode>();
                var mkts = new List<string> { request.sort_type_grp };
                var fld = request.sort_field_name;
                // The integer is cast to SortType without checking that it names a member.
                var sortType = (SortType)request.sort_type;
                var count = request.data_count;

                List<string>? typeList = null;

                // 使用QuoteHelper.GetSortGroup方法
                var tcs = new TaskCompletionSource<List<QuoteSnapshot>>();
                QuoteHelper.GetSortGroup(
                    markets,
                    mkts,
                    fld,
                    typeList,
                    list =>
                    {
                        tcs.TrySetResult(list ?? new List<QuoteSnapshot>());
                    },
                    () =>
                    {
                        tcs.TrySetResult(new List<QuoteSnapshot>());
                    },
                    sortType,
                    count);

                // Rows come back in QuoteHelper's order, which the response keeps; null rows are
                // skipped below.
                var snapshots = tcs.Task.Result ?? new List<QuoteSnapshot>();
                var data = new List<Dictionary<string, object>>();

                // 将QuoteSnapshot列表转换为字典格式
                foreach (var snapshot in snapshots)
                {
                    if (snapshot != null)
                    {
                        var payload = BuildMsgSortPayload(snapshot);
                        data.Add(payload);
                    }
                }

                response.error_no = 0;
                response.error_info = string.Empty;
                response.data = data;
                QtDataLogInfo($"OnMsgSort：处理成功，返回{data.Count}条数据");
            }
            catch (Exception ex)
            {
                response.error_no = -1;
                response.error_info = $"msg_sort处理失败：{ex.Message}";
                response.data = new List<object>();
                QtDataLogError($"OnMsgSort：{ex.Message}");
            }

            return response;
        }

        /// <summary>
        /// 构建个股涨跌排序数据载荷
        /// </summary>
        private Dictionary<string, object> BuildMsgSortPayload(QuoteSnapshot snapshot)
        {
            // Combines the flat quote fields with the rise and fall leader lists of the same row.
            var payload = new Dictionary<string, object>();

            // 基本字段
            BuildMsgSortBaseFields(payload, snapshot);

            // 涨跌第一因子中的领涨数据
            BuildRiseFallLeaders(payload, snapshot);

            return payload;
        }

        // 构建排序数据的基本字段
        private void BuildMsgSortBaseFields(Dictionary<string, object> payload, QuoteSnapshot snapshot)
        {
            // Unlike BuildSnapshotPayload, prices here become doubles and amounts are not
            // multiplied by SharesPerHand; time_stamp uses the same MarketDate and TimeStamp join.
            payload["prod_code"] = snapshot.ProdCode ?? string.Empty;
            payload["prod_name"] = snapshot.Name ?? string.Empty;
            payload["hq_type_code"] = snapshot.MarketCode ?? string.Empty;
            payload["time_stamp"] = BuildHsTimestamp(snapshot);
            payload["trade_mins"] = snapshot.TradeMinutes;
            // "DELISTED" replaces the status only when IsDelisted infers it from a missing name
            // and zero open and previous-close prices; otherwise the TradeStatus text is used.
            payload["trade_status"] = IsDelisted(snapshot) ? "DELISTED" : snapshot.TradeStatus.ToString();
            payload["preclose_px"] = Convert.ToDouble(snapshot.PreClose);
            payload["open_px"] = Convert.ToDouble(snapshot.OpenPrice);
            payload["last_px"] = Convert.ToDouble(snapshot.LastPrice);
            payload["high_px"] = Convert.ToDouble(snapshot.HighPrice);
            payload["low_px"] = Convert.ToDouble(snapshot.LowPrice);
            payload["wavg_px"] = Convert.ToDouble(snapshot.WAvgPrice);
            payload["business_amount"] = Convert.ToInt64(snapshot.TotalAmount);
            payload["business_balance"] = Convert.ToInt64(snapshot.TotalBalance);
            // Computed, not read: LastPrice 10.3 with PreClose 10 gives 0.3.
            payload["px_change"] = Convert.ToDouble(snapshot.LastPrice - snapshot.PreClose);
            payload["amplitude"] = CalculateAmplitude(snapshot);
            payload["px_change_rate"] = Convert.ToDouble(snapshot.ChangePct);
            payload["circulation_amount"] = Convert.ToInt64(snapshot.CirculationShares);
            payload["total_shares"] = Convert.ToInt64(snapshot.TotalShares);
            payload["market_value"] = Convert.ToInt64(snapshot.MarketValue);
            payload["circulation_value"] = Convert.ToInt64(snapshot.CirculationValue);
            payload["vol_ratio"] = Convert.ToDouble(snapshot.VolRatio);
            payload["shares_per_hand"] = Convert.ToInt64(snapshot.SharesPerHand);
            payload["rise_count"] = snapshot.RiseCount;
            payload["fall_count"] = snapshot.FallCount;
            payload["member_count"] = snapshot.MemberCount;
        }

        // 计算振幅
        private long CalculateAmplitude(QuoteSnapshot snapshot)
        {
            // A PreClose of 0 or less gives 0 instead of dividing. Convert.ToInt64 rounds to
            // nearest, so a ratio of 0.0123456 becomes 123.456 and then 123.
            return snapshot.PreClose > 0
                ? Convert.ToInt64(((snapshot.HighPrice - snapshot.LowPrice) / snapshot.PreClose) * AMPLITUDE_PERCENTAGE_FACTOR)
                : 0;
        }

        // 构建涨跌领涨数据
        private void BuildRiseFallLeaders(Dictionary<string, object> payload, QuoteSnapshot snapshot)
        {
            var riseFirstGrp = new List<Dictionary<string, object>>();
            var fallFirstGrp = new List<Dictionary<string, object>>();

            // Without RiseFallLeaders both keys are still set, each to an empty list.
            if (snapshot.RiseFallLeaders != null)
            {
                riseFirstGrp = BuildLeaderList(snapshot.RiseFallLeaders.RiseLeaders);
                fallFirstGrp = BuildLeaderList(snapshot.RiseFallLeaders.FallLeaders);
            }

            payload["rise_first_grp"] = riseFirstGrp;
            payload["fall_first_grp"] = fallFirstGrp;
        }

        // 构建领涨列表
        private List<Dictionary<string, object>> BuildLeaderList(IEnumerable<QuoteSnapshot>? leaders)
        {
            // Each leader is reduced to code, name, market, last price and change rate; null
            // leaders are skipped.
            var leaderList = new List<Dictionary<string, object>>();

            if (leaders == null)
            {
                return leaderList;
            }

            foreach (var leader in leaders)
            {
                if (leader != null)
                {
                    var leaderPayload = new Dictionary<string, object>
                    {
                        { "prod_code", leader.ProdCode ?? string.Empty },
                        { "prod_name", leader.Name ?? string.Empty },
                        { "hq_type_code", leader.MarketCode ?? string.Empty },
                        { "last_px", Convert.ToDouble(leader.LastPrice) },
                        { "px_change_rate", Convert.ToDouble(leader.ChangePct) }
                    };

                    leaderList.Add(leaderPayload);
                }
            }

            return leaderList;
        }

        /// <summary>
        /// 尝试解析交易所后缀，返回量化协议定义的交易所简称
        /// </summary>
        private string ResolveExchangeSuffix(string marketCode)
        {
            // Three-step fallback: table lookup, then the text before the first dot ("XSHG.NEW"
            // gives "XSHG"), then the whole string when there is no dot or the dot comes first.
            if (string.IsNullOrEmpty(marketCode))
            {
                return string.Empty;
            }

            if (MarketCodeToStockSuffix.TryGetValue(marketCode, out var suffix))
            {
                return suffix;
            }

            var dotIndex = marketCode.IndexOf('.');
            if (dotIndex > 0)
            {
                return marketCode.Substring(0, dotIndex);
            }

            return marketCode;
        }

        /// <summary>
        /// Builds the snapshot row. Volumes are multiplied by SharesPerHand, and Math.Max keeps the
        /// factor at least 1, so a missing 0 leaves volumes unchanged instead of zeroing them.
        /// TotalAmount 12.5 with 100 per hand gives 1250; MidpointRounding.AwayFromZero turns 0.5
        /// with 1 per hand into 1.
        /// </summary>
        private Dictionary<string, object> BuildSnapshotPayload(QuoteSnapshot snapshot)
        {
            var sharesPerHand = Math.Max(1L, Convert.ToInt64(snapshot.SharesPerHand));
            var totalAmountShares = Convert.ToInt64(Math.Round(Convert.ToDecimal(snapshot.TotalAmount) * sharesPerHand, MidpointRounding.AwayFromZero));
            var inAmountShares = Convert.ToInt64(Math.Round(Convert.ToDecimal(snapshot.InAmount) * sharesPerHand, MidpointRounding.AwayFromZero));
            var outAmountShares = Convert.ToInt64(Math.Round(Convert.ToDecimal(snapshot.OutAmount) * sharesPerHand, MidpointRounding.AwayFromZero));
            var currentAmountShares = Convert.ToInt64(Math.Round(Convert.ToDecimal(snapshot.CurrentAmount) * sharesPerHand, MidpointRounding.AwayFromZero));
            // Divided by 100 in decimal arithmetic, so fractions are kept: 356 becomes 3.56.
            var turnoverRatioRaw = Convert.ToDecimal(snapshot.TurnoverRatio) / AMOUNT_CONVERSION_FACTOR;
            var entrustRateRaw = Convert.ToDecimal(snapshot.EntrustRate) / AMOUNT_CONVERSION_FACTOR;

            // Most values pass through unconverted, so their JSON types follow QuoteSnapshot;
            // issue_date and type_flag are fixed at 0, and string fields are set to empty when
            // null.
            var payload = new Dictionary<string, object>
            {
                { "hsTimeStamp", BuildHsTimestamp(snapshot) },
                { "trade_mins", snapshot.TradeMinutes },
                { "trade_status", IsDelisted(snapshot) ? "DELISTED" : snapshot.TradeStatus.ToString() },
                { "preclose_px", snapshot.PreClose },
                { "open_px", snapshot.OpenPrice },
                { "last_px", snapshot.LastPrice },
                { "high_px", snapshot.HighPrice },
                { "low_px", snapshot.LowPrice },
                { "wavg_px", snapshot.WAvgPrice },
                { "up_px", snapshot.UpPrice },
                { "down_px", snapshot.DownPrice },
                { "business_count", snapshot.BusinessCount },
                { "business_amount", totalAmountShares },
                { "business_amount_in", inAmountShares },
                { "business_amount_out", outAmountShares },
                { "business_balance", snapshot.TotalBalance },
                { "current_amount", currentAmountShares },
                { "issue_date", 0 },
                { "amount", snapshot.Position },
                { "settlement", snapshot.SettlementPrice },
                { "prev_settlement", snapshot.PreSettlementPrice },
                { "turnover_ratio", turnoverRatioRaw },
                { "type_flag", 0 },
                { "business_balance_scale", Convert.ToInt64(snapshot.TotalBalance) * AMPLITUDE_BALANCE_SCALE_FACTOR },
                { "entrust_rate", entrustRateRaw },
                { "vol_ratio", snapshot.VolRatio },
                { "entrust_diff", snapshot.EntrustDiff },
                { "px_change_rate", snapshot.ChangePct },
                { "pe_rate", snapshot.PE },
                { "pb_rate", snapshot.PB },
                { "circulation_amount", Convert.ToInt64(snapshot.CirculationShares) },
                { "total_bidqty", Convert.ToInt64(snapshot.TotalBid) },
                { "total_offerqty", Convert.ToInt64(snapshot.TotalOffer) },
                { "iopv", snapshot.IOPV },
                { "exercise_date", snapshot.ExerciseDate },
                { "exercise_price", snapshot.ExercisePrice },
                { "contract_unit", snapshot.ContractUnit },
                { "contract_code", snapshot.ContractCode ?? string.Empty },
                { "exercise_type", snapshot.ExerciseType ?? string.Empty },
                { "call_put", snapshot.CallPut ?? string.Empty },
                { "start_trade_date", snapshot.StartTradeDate },
                { "end_trade_date", snapshot.EndTradeDate },
                { "expire_date", snapshot.ExpireDate },
                { "security_status_flag", snapshot.SecurityStatusFlag },
                { "tick_size", Convert.ToDouble(snapshot.TickSize) },
                { "bid_grp", BuildHandicapGroup(snapshot.BidInfos?.Cast<object>(), sharesPerHand) },
                { "offer_grp", BuildHandicapGroup(snapshot.OfferInfos?.Cast<object>(), sharesPerHand) }
            };

            return payload;
        }

        /// <summary>
        /// 判断股票是否处于退市状态（通过数据缺失推断）
        /// </summary>
        private bool IsDelisted(QuoteSnapshot snapshot)
        {
            // 如果股票名称为空且行情数据缺失，推断为退市
            return string.IsNullOrEmpty(snapshot.Name) && 
                   snapshot.OpenPrice == 0 && 
                   snapshot.PreClose == 0;
        }

        /// <summary>
        /// Appends TimeStamp, left-padded to 8 digits, to MarketDate's text: 930000 becomes
        /// "00930000". An 8-digit date plus 8 digits gives 16 digits, which fits in a long; if
        /// parsing fails, the raw TimeStamp is returned.
        /// </summary>
        private long BuildHsTimestamp(QuoteSnapshot snapshot)
        {
            var datePart = snapshot.MarketDate.ToString();
            var timePart = snapshot.TimeStamp.ToString().PadLeft(8, '0');
            var compact = datePart + timePart;
            return long.TryParse(compact, out var value) ? value : snapshot.TimeStamp;
        }

        /// <summary>
        /// Takes plain objects and reads Amount, Price and EntrustCount through dynamic, so the
        /// same code serves both bid and offer entries. One level with Amount 3 and 100 per hand
        /// gives total_entrust_amount 300.
        /// </summary>
        private List<Dictionary<string, object>> BuildHandicapGroup(IEnumerable<object>? infos, long sharesPerHand)
        {
            var list = new List<Dictionary<string, object>>();
            if (infos == null)
            {
                return list;
            }

            int level = 0;
            foreach (var info in infos)
            {
                if (info == null)
                {
                    continue;
                }

                level++;
                if (level > MAX_HANDICAP_LEVELS)
                {
                    break;
                }

                // Dynamic members are bound at run time. A missing Amount or Price throws and
                // fails the whole snapshot request through OnSnapshot's catch, while a missing or
                // unconvertible EntrustCount falls back to 0.
                dynamic dyn = info;
                long amountSharesNoScale = Convert.ToInt64(Math.Round(Convert.ToDecimal(dyn.Amount) * sharesPerHand, MidpointRounding.AwayFromZero));
                long entrustCount = 0;
                try
                {
                    entrustCount = Convert.ToInt64(dyn.EntrustCount);
                }
                catch
                {
                    entrustCount = 0;
                }

                var payload = new Dictionary<string, object>();
                payload.Add("entrust_px", Convert.ToDouble(dyn.Price));
                payload.Add("total_entrust_amount", amountSharesNoScale);
                payload.Add("entrust_count", entrustCount);
                // entrust_grp is present but empty at every level.
                payload.Add("entrust_grp", new List<Dictionary<string, object>>());
                list.Add(payload);
            }

            return list;
        }
        #endregion

        #region 委托回报、行情推送
        /// <summary>
        /// GetConsumingEnumerable blocks while the queue is empty and ends only after
        /// CompleteAdding, which this class does not call, so the task keeps consuming for as long
        /// as the process runs.
        /// </summary>
        void HandleEntrustReturns()
        {
            Task.Run(() =>
            {
                // 使用阻塞消费，从集合中取出交易委托回报数据，进行处理
                foreach (var entrustReturn in secuEntrustReturns.GetConsumingEnumerable())
                {
                    // The per-message try means one message that fails to serialize or send is
                    // logged and skipped without ending the consumer.
                    try
                    {
                        //七、模式二实例（ZMQ模式订阅-主推模式，消息推送处理）
                        var msg = JsonConvert.SerializeObject(new QuantizationDataPublish
                        {
                            function_id = "8001",
                            data = entrustReturn
                        });

                        lock (publisherLock)
                        {
                            // The topic frame goes first and the JSON second; the lock keeps
                            // another consumer's frames from being interleaved between them.
                            // function_id repeats the topic inside the body.
                            publisher.SendMoreFrame("8001").SendFrame(msg);
                        }
                    }
                    catch (Exception ex)
                    {
                        QtDataLogError($"HandleEntrustReturns：{ex.Message}");
                    }
                }
            });
        }

        void HandleAsyncEntrustErrorReturns()
        {
            // Same pattern as HandleEntrustReturns, for UFX errors on topic 8002; it runs as a
            // plain Task.Run on the thread pool.
            Task.Run(() =>
            {
                // 使用阻塞消费，从集合中取出异步委托错误数据，进行处理
                foreach (var entrustErrorReturn in asyncEntrustErrorReturns.GetConsumingEnumerable())
                {
                    try
                    {
                        //七、模式二实例（ZMQ模式订阅-主推模式，消息推送处理）
                        var msg = JsonConvert.SerializeObject(new QuantizationDataPublish
                        {
                            function_id = "8002",
                            data = entrustErrorReturn
                        });

                        lock (publisherLock)
                        {
                            publisher.SendMoreFrame("8002").SendFrame(msg);
                        }
                    }
                    catch (Exception ex)
                    {
                        QtDataLogError($"HandleAsyncEntrustErrorReturns：{ex.Message}");
                    }
                }
            });
        }

        void HandleQuoteSnapshotCocurrent()
        {
            //启动线程，开始持续消费
            Task.Factory.StartNew(() =>
            {
                // Started with LongRunning, which asks the scheduler for a dedicated thread
                // because this loop blocks indefinitely.
                foreach (var quoteSnapshot in quoteSnapshotReturns.GetConsumingEnumerable())
                {
                    try
                    {
                        //七、模式二实例（ZMQ模式订阅-主推模式，消息推送处理）
                        var msg = JsonConvert.SerializeObject(new QuantizationDataPublish
                        {
                            function_id = "9001",
                            data = quoteSnapshot
                        });

                        lock (publisherLock)
                        {
                            // Each snapshot is serialized as a whole into data, unlike the request
                            // path, which reshapes it through BuildSnapshotPayload.
                            publisher.SendMoreFrame("9001").SendFrame(msg);
                        }
                    }
                    catch (Exception ex)
                    {
                        QtDataLogError($"HandleQuoteSnapshotCocurrent：{ex.Message}");
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }
        #endregion

        #region 日志及状态控制
        private void QtDataLogInfo(string info)
        {
            // The fixed prefix marks every entry from this service, so its lines can be filtered
            // in the shared log.
            LogHelper.LogInfo($"LocalQtDataServiceLog：{info}");
        }

        private void QtDataLogError(string info)
        {
            LogHelper.LogError($"LocalQtDataServiceLog：{info}");
        }
        #endregion
    }
}
