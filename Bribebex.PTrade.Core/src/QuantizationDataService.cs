/*
 * Exposes the client's market data and securities trading to local programs through two NetMQ
 * sockets bound to 127.0.0.1. On the request-reply socket, each JSON request carries a
 * function_id. DataHandle routes it to one handler, and that handler's QuantizationDataResponse is
 * serialized back as the single reply. On the publisher socket, three BlockingCollection queues
 * are filled by event callbacks: entrust updates, asynchronous error responses and quote
 * snapshots. Background tasks drain these queues and send two-frame messages made of a topic and
 * JSON. The constructor binds both sockets, records the bind outcomes in the shared global result
 * object, and starts every loop and subscription. The two public Stop methods close the sockets.
 */
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using NetMQ;
using NetMQ.Sockets;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core.Models.QuantizationData;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;


namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Created once and started entirely by its constructor; it holds both sockets, the three
    /// outgoing queues, and the trading user whose API and cached trade data the handlers use.
    /// </summary>
    public class QuantizationDataService
    {
        /// <summary>
        /// Shared application object; the bind outcomes of both sockets are written to its
        /// QuantizationDataServiceResult, so other code can read whether the service started.
        /// </summary>
        private Global global;

        private SecuUser secuUser;

        private string zmqRequestModePort;

        private string zmqPublishModePort;

        /// <summary>
        /// Replaced by a new socket inside StartZmqRequestMode's task; keeping it in this field is
        /// what lets StoptZmqRequestMode reach the socket that the receive loop is using.
        /// </summary>
        private ResponseSocket responder = new ResponseSocket();

        /// <summary>
        /// Disposed and replaced in StartZmqPublishMode; written to from three consumer tasks, so
        /// every send goes through publisherLock.
        /// </summary>
        private PublisherSocket publisher = new PublisherSocket();

        /// <summary>
        /// Serializes the three publishing tasks so that one message's topic frame and data frame
        /// are never interleaved with another message's frames on the shared socket.
        /// </summary>
        private readonly object publisherLock = new object();

        /// <summary>
        /// Filled by the event-aggregator subscription in EntrustReturnMsg and drained by
        /// HandleEntrustReturns, which publishes each item under topic 8001.
        /// </summary>
        private BlockingCollection<SecuEntrustUpdateMessage> secuEntrustReturns = new BlockingCollection<SecuEntrustUpdateMessage>();

        /// <summary>
        /// Filled by the quote adapter's OnPublished event and drained by
        /// HandleQuoteSnapshotCocurrent, which publishes each item under topic 9001.
        /// </summary>
        private BlockingCollection<QuoteSnapshot> quoteSnapshotReturns = new BlockingCollection<QuoteSnapshot>();

        /// <summary>
        /// Filled from the trade API's error callback and drained by
        /// HandleAsyncEntrustErrorReturns, which publishes each item under topic 8002.
        /// </summary>
        private BlockingCollection<QuantizationDataAsyncEntrustErrorInfo> asyncEntrustErrorReturns = new BlockingCollection<QuantizationDataAsyncEntrustErrorInfo>();


        /// <summary>
        /// The publisher is bound synchronously, before any consumer can send. The request socket
        /// is bound on a background task, so the constructor can return before that bind has
        /// finished; the global IsInited flag marks its completion. Items raised before a consumer
        /// task starts are kept in the BlockingCollection and are not lost.
        /// </summary>
        public QuantizationDataService()
        {
            // If the registered IGlobal is not a Global, the `as` cast yields null and the next
            // line throws, so construction fails.
            global = IoC.Get<IGlobal>() as Global;
            secuUser = global.SecuUser;
            zmqRequestModePort = SettingService.Read<string>("System/Quantization/InterfaceService/RequestModePort");
            zmqPublishModePort = SettingService.Read<string>("System/Quantization/InterfaceService/PublishModePort");
            // Runs before StartZmqRequestMode, so the publish-mode error fields are already set
            // when the request task later sets IsInited.
            StartZmqPublishMode();
            StartZmqRequestMode();
            // The snapshot consumer starts before the snapshot event is hooked; any snapshot
            // raised in between waits in the queue.
            HandleQuoteSnapshotCocurrent();
            SnapshotReturnMsg();
            EntrustReturnMsg();

            // Every error response raised by this callback is queued for publishing under 8002.
            // The record carries request_id, so a client can match it to the id returned by 3003
            // or 3004.
            Bribebex.TradeApi.UfxCallback.OnErrorResponse += UfxCallback_OnErrorResponse;
            HandleEntrustReturns();
            HandleAsyncEntrustErrorReturns();
        }

        /// <summary>
        /// 成交信息
        /// </summary>
        private void EntrustReturnMsg()
        {
            // The handler only enqueues, so the publishing thread does the serialization and
            // socket work instead of the thread that raised the event.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Subscribe(msg =>
            {
                secuEntrustReturns.Add(msg);
            });
        }

        /// <summary>
        /// 快照信息
        /// </summary>
        private void SnapshotReturnMsg()
        {
            // Snapshots are pushed by the adapter for codes subscribed with this service as the
            // subscriber (see OnSubscribeCodes), and are handed to the 9001 publisher through the
            // queue.
            QuaberixContext.QuoteAdapter.OnPublished += SnapshotPublishedHandler;
        }

        private void SnapshotPublishedHandler(object s, QuoteSnapshot e)
        {
            quoteSnapshotReturns.Add(e);
        }

        /// <summary>
        /// Copies the callback arguments into the snake_case record that clients receive as the
        /// data of an 8002 message.
        /// </summary>
        private void UfxCallback_OnErrorResponse(int errorNo, string errorInfo, int functionNo, int requestId)
        {
            QuantizationDataAsyncEntrustErrorInfo quantizationDataAsyncEntrustErrorInfo = new QuantizationDataAsyncEntrustErrorInfo()
            {
                error_no = errorNo,
                error_info = errorInfo,
                function_no = functionNo,
                request_id = requestId,
            };
            // Non-blocking add; publishing happens later on the HandleAsyncEntrustErrorReturns
            // task.
            asyncEntrustErrorReturns.Add(quantizationDataAsyncEntrustErrorInfo);
        }

        /// <summary>
        /// Runs the whole reply-socket lifetime on one background task: create, bind, report the
        /// result, then loop forever doing receive, handle and reply. NetMQ sockets belong to one
        /// thread, so the socket is created and used entirely inside this task.
        /// </summary>
        private void StartZmqRequestMode()
        {
            QtDataLogInfo($"启动请求-应答模式服务，端口号：{zmqRequestModePort}");
            Task.Run(() =>
            {
                // Disposes the socket made by the field initializer (or an earlier start) before
                // creating the one this loop will own.
                this.responder?.Dispose();
                // The chained assignment stores the new socket in the field so StoptZmqRequestMode
                // can close it; `using` disposes it when the loop ends or the task returns early
                // after a failed bind.
                using (var responder = this.responder = new ResponseSocket())
                {
                    // An empty string means the bind succeeded; the finally block below turns this
                    // into error number 0 or -1.
                    string bindFailedMsg = string.Empty;
                    try
                    {
                        responder.Bind($"tcp://127.0.0.1:{zmqRequestModePort}");
                    }
                    catch (AddressAlreadyInUseException)
                    {
                        bindFailedMsg = "该端口已被占用";
                        QtDataLogError($"请求-应答模式{zmqRequestModePort}端口启动失败，失败原因：{bindFailedMsg}");
                    }
                    catch (Exception e)
                    {
                        bindFailedMsg = e.Message;
                        QtDataLogError($"请求-应答模式{zmqRequestModePort}端口启动失败，失败原因：{bindFailedMsg}");
                    }
                    finally
                    {
                        // The finally block runs on both success and failure, so the error fields
                        // and IsInited are always set once a bind has been attempted.
                        global.QuantizationDataServiceResult.RequestModeErrorNo = string.IsNullOrEmpty(bindFailedMsg) ? 0 : -1;
                        global.QuantizationDataServiceResult.RequestModeErrorInfo = bindFailedMsg;
                        // Set only here, after the publish-mode fields were written synchronously
                        // in the constructor, so it marks that both bind results are available.
                        global.QuantizationDataServiceResult.IsInited = true;
                    }
                    // On a failed bind the task ends and the `using` block disposes the socket;
                    // requests are not served until the service is started again.
                    if (global.QuantizationDataServiceResult.RequestModeErrorNo == -1)
                        return;

                    // The loop ends once the socket is disposed, which StoptZmqRequestMode does
                    // from another thread.
                    while (!responder.IsDisposed)
                    {
                        try
                        {
                            // Blocks until a client request arrives; DataHandle then sends exactly
                            // one reply, which keeps the receive-then-send order a response socket
                            // requires.
                            var receivedMsg = responder.ReceiveFrameString();
                            DataHandle(receivedMsg);
                        }
                        catch (Exception e)
                        {
                            // A closed socket makes the blocked receive throw; in that case no
                            // reply is attempted and the while condition ends the loop.
                            if (!responder.IsDisposed)
                            {
                                // When a handler throws before replying, for example on malformed
                                // JSON or an empty parameter list, this error reply is still sent
                                // so the client gets an answer and the socket can accept the next
                                // request.
                                var data = JsonConvert.SerializeObject(new QuantizationDataResponse() { error_no = -1, reply_info = $"处理报错，错误信息：{e.Message}" });
                                responder.SendFrame(data);
                                QtDataLogInfo($"数据处理结束，处理结果：{data}");
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Binds the publisher on the constructor's thread and records the outcome in the
        /// publish-mode fields; unlike request mode, it does not set IsInited.
        /// </summary>
        private void StartZmqPublishMode()
        {
            QtDataLogInfo($"启动订阅-主推模式服务，端口号：{zmqPublishModePort}");
            string bindFailedMsg = string.Empty;
            try
            {
                // Disposes the field-initialized socket before replacing it, so only one publisher
                // is bound to the port.
                publisher?.Dispose();
                publisher = new PublisherSocket();
                // Subscribers connect to this address and filter on the first frame, one of the
                // topics 8001, 8002 or 9001.
                publisher.Bind($"tcp://127.0.0.1:{zmqPublishModePort}");
            }
            catch (AddressAlreadyInUseException)
            {
                bindFailedMsg = "该端口已被占用";
                QtDataLogError($"订阅-主推模式{zmqPublishModePort}端口启动失败，失败原因：{bindFailedMsg}");
            }
            catch (Exception e)
            {
                bindFailedMsg = e.Message;
                QtDataLogError($"订阅-主推模式{zmqPublishModePort}端口启动失败，失败原因：{bindFailedMsg}");
            }
            // Written after the try/catch, so a bind failure is recorded in the global result
            // instead of being thrown out of the constructor.
            global.QuantizationDataServiceResult.PublishModeErrorNo = string.IsNullOrEmpty(bindFailedMsg) ? 0 : -1;
            global.QuantizationDataServiceResult.PublishModeErrorInfo = bindFailedMsg;
        }


        /// <summary>
        /// Public stop for request mode. Closing the socket from this thread makes the receive
        /// loop's blocked call throw and then exit; see the IsDisposed checks in
        /// StartZmqRequestMode.
        /// </summary>
        public void StoptZmqRequestMode()
        {
            QtDataLogInfo($"请求-应答模式端口{zmqRequestModePort}服务已停止");
            if (responder != null)
            {
                // Close followed by Dispose; after this, the loop's IsDisposed check is true and
                // the task finishes.
                responder.Close();
                responder.Dispose();
            }

        }

        /// <summary>
        /// Public stop for publish mode. The consumer tasks keep running, and any later send on the
        /// disposed socket throws inside their try blocks, where it is logged.
        /// </summary>
        public void StopPublishModeService()
        {
            QtDataLogInfo($"订阅-主推模式端口{zmqPublishModePort}服务已停止");
            if (publisher != null)
            {
                publisher.Close();
                publisher.Dispose();
            }
        }

        /// <summary>
        /// Parses one request, routes it by function_id, and sends exactly one serialized reply.
        /// Parsing errors and handler exceptions propagate to the loop in StartZmqRequestMode,
        /// which sends the error reply instead.
        /// </summary>
        private void DataHandle(string receiveStr)
        {
            QtDataLogInfo($"收到客户端请求：{receiveStr}");
            QuantizationDataResponse response;
            // A null or empty frame is answered with error -1 without parsing.
            if (string.IsNullOrEmpty(receiveStr))
            {
                response = new QuantizationDataResponse() { error_no = -1, reply_info = "请求为空不处理！" };
            }
            else
            {
                // Expects an object with function_id and prams. A body of "null" gives a null
                // request, and reading function_id then throws, which leads to the loop's error
                // reply.
                var quantizationDataRequest = JsonConvert.DeserializeObject<QuantizationDataRequest>(receiveStr);
                string functionId = quantizationDataRequest.function_id;
                var prams = quantizationDataRequest.prams;
                QtDataLogInfo($"客户端请求解析成功，功能号：{functionId}");
                // Function ids group by leading digit: 1xxx for market data, 2xxx for trade
                // queries, 3xxx for orders and withdrawals, and 4001 for heartbeat. Any other id
                // gets error -1.
                switch (functionId)
                {
                    case "1001": //  行情订阅
                        // The second argument selects the action: 1 subscribes, and any other
                        // value unsubscribes.
                        response = OnSubscribeCodes(prams, 1);
                        break;
                    case "1002": // 行情退订
                        // Same handler as 1001 with subType 2, which takes the unsubscribe branch.
                        response = OnSubscribeCodes(prams, 2);
                        break;
                    case "1003": // 订阅市场
                        response = OnSubscribeMarkets(prams, 1);
                        break;
                    case "1004": // 退订市场
                        response = OnSubscribeMarkets(prams, 2);
                        break;
                    case "1005": // 快照查询
                        response = OnQueryCodeSnapshots(prams);
                        break;
                    case "1009": // k线查询
                        response = OnQueryKlineByRange(prams);
                        break;
                    case "2001": // 证券委托查询
                        response = QuerySecuEntrustInfo();
                        break;
                    case "2002": // 证券成交查询
                        response = QuerySecuDealInfo();
                        break;
                    case "2003": // 证券持仓查询
                        response = QuerySecuPositionInfo();
                        break;
                    case "2004": // 证券资金查询
                        response = QuerySecuCapitalInfo();
                        break;
                    case "3001": // 证券委托
                        response = SecuEntrust(prams);
                        break;
                    case "3002": // 证券撤单
                        response = SecuWithdraw(prams);
                        break;
                    case "3003": // 证券异步委托
                        response = SecuEntrustAsync(prams);
                        break;
                    case "3004": // 证券异步撤单
                        response = SecuWithdrawAsync(prams);
                        break;
                    case "4001": // 心跳维持
                        response = Heartbeat();
                        break;
                    default:
                        response = new QuantizationDataResponse() { error_no = -1, reply_info = "无效的功能号不处理！" };
                        break;
                }
            }
            // The only send on the success path; the reply is the QuantizationDataResponse as
            // JSON, and handler data sits in body as a separately serialized JSON string.
            responder.SendFrame(JsonConvert.SerializeObject(response));
            QtDataLogInfo($"客户端请求处理结束，应答已返回");
        }

        /// <summary>
        /// Consumer loop for topic 8001: each queued entrust update is wrapped with function_id
        /// 8001 and published. GetConsumingEnumerable blocks while the queue is empty and never
        /// completes, since nothing marks it complete.
        /// </summary>
        private void HandleEntrustReturns()
        {
            Task.Run(() =>
            {
                // The loop variable named `file` holds one queued entrust update message.
                foreach (var file in this.secuEntrustReturns.GetConsumingEnumerable())
                {
                    try
                    {
                        var data = JsonConvert.SerializeObject(
                            new QuantizationDataPublish()
                            {
                                function_id = "8001",
                                data = file
                            });
                        // The topic frame goes first so subscribers can filter by prefix, and the
                        // lock keeps this two-frame message from mixing with the other publishing
                        // tasks' frames.
                        lock (publisherLock) publisher.SendMoreFrame("8001").SendFrame(data);
                    }
                    catch (Exception ex)
                    {
                        // A failed serialization or send drops only this message; the loop
                        // continues with the next item.
                        QtDataLogError($"HandleEntrustReturns：{ex.Message}");
                    }
                }
            });
        }

        /// <summary>
        /// Consumer loop for topic 8002: publishes the error responses queued by
        /// UfxCallback_OnErrorResponse in arrival order.
        /// </summary>
        private void HandleAsyncEntrustErrorReturns()
        {
            Task.Run(() =>
            {
                foreach (var file in this.asyncEntrustErrorReturns.GetConsumingEnumerable())
                {
                    try
                    {
                        var data = JsonConvert.SerializeObject(
                            new QuantizationDataPublish()
                            {
                                function_id = "8002",
                                data = file
                            });
                        // Same topic-then-data framing as 8001, under the same lock.
                        lock (publisherLock) publisher.SendMoreFrame("8002").SendFrame(data);
                    }
                    catch (Exception ex)
                    {
                        QtDataLogError($"HandleAsyncEntrustErrorReturns：{ex.Message}");
                    }
                }
            });
        }

        /// <summary>
        /// Consumer loop for topic 9001: publishes each quote snapshot pushed by the adapter.
        /// </summary>
        private void HandleQuoteSnapshotCocurrent()
        {
            // Started with Task.Factory.StartNew using default options, while the other two
            // consumers use Task.Run; each loop blocks its thread for the service's lifetime.
            Task.Factory.StartNew(() =>
            {
                foreach (var file in this.quoteSnapshotReturns.GetConsumingEnumerable())
                {
                    try
                    {
                        var data = JsonConvert.SerializeObject(
                            new QuantizationDataPublish()
                            {
                                function_id = "9001",
                                data = file
                            });
                        // The quote snapshot is embedded as the data field of the published
                        // wrapper; the topic and JSON frames are sent under the shared lock.
                        lock (publisherLock) publisher.SendMoreFrame("9001").SendFrame(data);
                    }
                    catch (Exception ex)
                    {
                        QtDataLogError($"HandleQuoteSnapshotCocurrent：{ex.Message}");
                    }
                }
            });
        }


        /// <summary>
        /// Every info line is prefixed with QtDataServiceLog so this service's entries can be found
        /// in the shared log.
        /// </summary>
        private void QtDataLogInfo(string info)
        {
            LogHelper.LogInfo($"QtDataServiceLog：{info}");
        }

        /// <summary>
        /// The error-level counterpart of QtDataLogInfo, using the same prefix.
        /// </summary>
        private void QtDataLogError(string info)
        {
            LogHelper.LogError($"QtDataServiceLog：{info}");
        }

        /// <summary>
        /// 行情订阅
        /// </summary>
        /// <param name="prams">行情代码列表</param>
        /// <returns></returns>
        private QuantizationDataResponse OnSubscribeCodes(object prams, int subType)
        {
            // Collects the codes to send to the quote adapter. Entries missing either stock_code
            // or market_code are skipped without an error.
            var requestCodes = new List<QuoteCode>();
            // prams arrives as a parsed JSON token; its text is parsed again into the typed list.
            // A missing or null prams makes ToString throw, which the request loop turns into an
            // error reply.
            var subCodeRequests = JsonConvert.DeserializeObject<List<QuantizationDataSubCodeRequest>>(prams.ToString());
            for (int i = 0; i < subCodeRequests.Count; i++)
            {
                if (!string.IsNullOrEmpty(subCodeRequests[i].stock_code) && !string.IsNullOrEmpty(subCodeRequests[i].market_code))
                {
                    // The client sends an exchange type, which is converted to the adapter's
                    // market code; for example, a request
                    // [{"stock_code":"600000","market_code":X}] becomes one QuoteCode with
                    // MarketCode set to the converted value of X.
                    QuoteCode QuoteCode = new QuoteCode
                    {
                        ProdCode = subCodeRequests[i].stock_code,
                        MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(subCodeRequests[i].market_code),
                    };
                    requestCodes.Add(QuoteCode);
                }
            }
            QuantizationDataResponse quantizationDataResponse = new QuantizationDataResponse();
            // If every entry was skipped (or the list was empty), error -1 is returned and the
            // adapter is not called.
            if (requestCodes.Count == 0)
            {
                string info = $"{(subType == 1 ? "订阅" : "取消订阅")}的代码为空，不处理！";
                quantizationDataResponse.error_no = -1;
                quantizationDataResponse.reply_info = info;
                QtDataLogError($"OnSubscribeCodes：错误信息：{info}");
            }
            else
            {
                try
                {
                    // Passing this service as the subscriber ties the subscription to it; pushed
                    // snapshots then reach SnapshotPublishedHandler and are published on 9001.
                    if (subType == 1)
                    {
                        QuaberixContext.QuoteAdapter.Subscribe(requestCodes, this, SubscribeType.Full);
                    }
                    else
                    {
                        // Unsubscribing from codes goes through Subscribe with
                        // SubscribeType.UnSubscribe, while OnSubscribeMarkets uses CancelSubscribe
                        // for the same action.
                        QuaberixContext.QuoteAdapter.Subscribe(requestCodes, this, SubscribeType.UnSubscribe);
                    }
                    string info = $"{(subType == 1 ? "订阅" : "取消订阅")}成功";
                    quantizationDataResponse.error_no = 0;
                    quantizationDataResponse.reply_info = info;
                    QtDataLogInfo($"OnSubscribeCodes：{info}，总数：{requestCodes.Count}");

                }
                catch (Exception ex)
                {
                    quantizationDataResponse.error_no = -1;
                    quantizationDataResponse.reply_info = ex.Message;
                    QtDataLogError($"OnSubscribeCodes：报错：{ex.Message}");

                }
            }
            return quantizationDataResponse;
        }

        /// <summary>
        /// 订阅市场
        /// </summary>
        /// <param name="prams"></param>
        /// <returns></returns>
        private QuantizationDataResponse OnSubscribeMarkets(object prams, int subType)
        {
            // Builds market-only QuoteCodes; the adapter expands them into product codes further
            // down.
            var quoteCodes = new List<QuoteCode>();
            var subMarketRequests = JsonConvert.DeserializeObject<List<QuantizationDataSubMarketRequest>>(prams.ToString());
            for (int i = 0; i < subMarketRequests.Count; i++)
            {
                // Only entries with a non-empty market_code are kept; unlike OnSubscribeCodes, the
                // value is used as given, without ExchangeTypeToMarketCode.
                if (!string.IsNullOrEmpty(subMarketRequests[i].market_code))
                {
                    QuoteCode QuoteCode = new QuoteCode
                    {
                        MarketCode = subMarketRequests[i].market_code,
                    };
                    quoteCodes.Add(QuoteCode);
                }
            }
            QuantizationDataResponse quantizationDataResponse = new QuantizationDataResponse();
            if (quoteCodes.Count == 0)
            {
                string info = $"{(subType == 1 ? "订阅" : "取消订阅")}的市场为空，不处理！";
                quantizationDataResponse.error_no = -1;
                quantizationDataResponse.reply_info = info;
                QtDataLogError($"OnSubscribeMarkets：错误信息：{info}");
            }
            else
            {
                try
                {
                    // Expands each market into its product list and removes duplicates with
                    // QuoteCodeDistinctProvince, so a code listed by two requested markets is
                    // subscribed once. The logged total is the count after removing duplicates.
                    var requestCodes = QuaberixContext.QuoteAdapter.GetProductList(quoteCodes).Distinct(new QuoteCodeDistinctProvince()).ToList();
                    if (subType == 1)
                    {
                        QuaberixContext.QuoteAdapter.Subscribe(requestCodes, this, SubscribeType.Full);
                    }
                    else
                    {
                        // Cancels the expanded codes for this subscriber. Any subType other than 1
                        // reaches this branch.
                        QuaberixContext.QuoteAdapter.CancelSubscribe(requestCodes, this);
                    }
                    string info = $"{(subType == 1 ? "订阅" : "取消订阅")}成功";
                    quantizationDataResponse.error_no = 0;
                    quantizationDataResponse.reply_info = $"{(subType == 1 ? "订阅" : "取消订阅")}成功";
                    QtDataLogInfo($"OnSubscribeMarkets：{info}，总数：{requestCodes.Count}");

                }
                catch (Exception ex)
                {
                    quantizationDataResponse.error_no = -1;
                    quantizationDataResponse.reply_info = ex.Message;
                    QtDataLogError($"OnSubscribeMarkets：报错：{ex.Message}");
                }
            }
            return quantizationDataResponse;
        }

        /// <summary>
        /// 快照查询
        /// </summary>
        /// <param name="prams"></param>
        /// <returns></returns>
        private QuantizationDataResponse OnQueryCodeSnapshots(object prams)
        {
            // Filters entries the same way as OnSubscribeCodes: both codes must be present, and
            // the exchange type is converted to a market code.
            var requestCodes = new List<QuoteCode>();
            var subCodeRequests = JsonConvert.DeserializeObject<List<QuantizationDataSubCodeRequest>>(prams.ToString());
            for (int i = 0; i < subCodeRequests.Count; i++)
            {
                if (!string.IsNullOrEmpty(subCodeRequests[i].stock_code) && !string.IsNullOrEmpty(subCodeRequests[i].market_code))
                {
                    QuoteCode QuoteCode = new QuoteCode
                    {
                        ProdCode = subCodeRequests[i].stock_code,
                        MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(subCodeRequests[i].market_code),
                    };
                    requestCodes.Add(QuoteCode);
                }
            }
            QuantizationDataResponse quantizationDataResponse = new QuantizationDataResponse();
            if (requestCodes.Count == 0)
            {
                string info = $"快照查询代码为空，不处理！";
                quantizationDataResponse.error_no = -1;
                quantizationDataResponse.reply_info = info;
                QtDataLogError($"OnQueryCodeSnapshots：错误信息：{info}");
            }
            else
            {
                try
                {
                    // A one-time snapshot request for the listed codes; it creates no
                    // subscription, so nothing is published on 9001 as a result.
                    var quoteSnapshots = QuaberixContext.QuoteAdapter.GetSnapshot(requestCodes, null, null);
                    quantizationDataResponse.error_no = 0;
                    quantizationDataResponse.reply_info = string.Empty;
                    // The snapshot list is serialized into body, so the client decodes the reply
                    // JSON first and then body.
                    quantizationDataResponse.body = JsonConvert.SerializeObject(quoteSnapshots);
                    QtDataLogInfo($"OnQueryCodeSnapshots：快照查询成功：{quoteSnapshots.Count}");

                }
                catch (Exception ex)
                {
                    quantizationDataResponse.error_no = -1;
                    quantizationDataResponse.reply_info = ex.Message;
                    QtDataLogError($"OnQueryCodeSnapshots：快照查询报错：{ex.Message}");
                }
            }
            return quantizationDataResponse;
        }

        /// <summary>
        /// Handles 1009. Only the first element of the prams list is used; an empty list throws on
        /// index 0, and the request loop answers it with an error reply.
        /// </summary>
        private QuantizationDataResponse OnQueryKlineByRange(object prams)
        {

            // The fields read below are stock_code, market_code, start_datetime, end_datetime and
            // period; any extra list elements are ignored.
            var subKlineRequests = JsonConvert.DeserializeObject<List<QuantizationDataKLineRequest>>(prams.ToString());
            string stockCode = subKlineRequests[0].stock_code;
            string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(subKlineRequests[0].market_code);
            long startDatetime = subKlineRequests[0].start_datetime;
            long endDatetime = subKlineRequests[0].end_datetime;
            int curPeriod = subKlineRequests[0].period;
            QuantizationDataResponse quantizationDataResponse = new QuantizationDataResponse();
            // marketCode is checked after conversion, so an exchange type that converts to an
            // empty value is rejected here as well.
            if (string.IsNullOrEmpty(stockCode) || string.IsNullOrEmpty(marketCode))
            {
                string info = $"K线查询报错，入参为空！";
                quantizationDataResponse.error_no = -1;
                quantizationDataResponse.reply_info = info;
                QtDataLogError($"OnQueryCodeSnapshots：错误信息：{info}");
                return quantizationDataResponse;
            }
            else
            {
                try
                {
                    // The integer period is cast straight to KLinePeriod, and
                    // RightRecoveryMode.None is passed; the range bounds are handed through as
                    // received.
                    var kLineInfos = QuaberixContext.QuoteAdapter.GetKLineByRange(stockCode, marketCode, startDatetime, endDatetime, (KLinePeriod)curPeriod, RightRecoveryMode.None);
                    quantizationDataResponse.error_no = 0;
                    quantizationDataResponse.reply_info = string.Empty;
                    quantizationDataResponse.body = JsonConvert.SerializeObject(kLineInfos);
                    QtDataLogInfo($"OnQueryKlineByRange：K线查询成功");

                }
                catch (Exception ex)
                {
                    quantizationDataResponse.error_no = -1;
                    quantizationDataResponse.reply_info = ex.Message;
                    QtDataLogError($"OnQueryKlineByRange：K线查询报错：{ex.Message}");
                }
            }
            return quantizationDataResponse;
        }

        /// <summary>
        /// Handles 2004. Refreshes capital data through the async trade API, waits for it, then
        /// returns the cached CapitalInfos.
        /// </summary>
        private QuantizationDataResponse QuerySecuCapitalInfo()
        {
            Reply reply = new Reply();
            // The async query runs on a pool thread, and the assignment to reply in the closure is
            // read after the wait.
            var queryCapitalInfoTask = Task.Run(async () =>
            {
                reply = await secuUser.TradeData.QueryCapitalInfo();
            });
            // Blocks the request thread until the query finishes, so one request is answered at a
            // time. If the query throws, WaitAll throws AggregateException and the loop sends the
            // error reply.
            Task.WaitAll(queryCapitalInfoTask);
            QuantizationDataResponse quantizationDataResponse = new QuantizationDataResponse();
            if (reply.HasError)
            {
                quantizationDataResponse.error_no = -1;
                quantizationDataResponse.reply_info = reply.ErrorInfo;
                QtDataLogError($"QuerySecuCapitalInfo：证券资金查询报错：{reply.ErrorInfo}");
            }
            else
            {
                quantizationDataResponse.error_no = 0;
                quantizationDataResponse.reply_info = string.Empty;
                // The query's Reply only signals success; the data itself comes from the TradeData
                // collection that the query refreshed, copied with ToList before serialization.
                quantizationDataResponse.body = JsonConvert.SerializeObject(secuUser.TradeData.CapitalInfos.ToList());
                QtDataLogInfo($"QuerySecuCapitalInfo：证券资金查询成功");
            }
            return quantizationDataResponse;
        }

        /// <summary>
        /// Handles 2001 with the same wait-then-read-cache pattern: refreshes entrusts, then maps
        /// each cached entry to QtDataEntrustResponse.
        /// </summary>
        private QuantizationDataResponse QuerySecuEntrustInfo()
        {
            Reply reply = new Reply();
            var queryEntrustInfoTask = Task.Run(async () =>
            {
                reply = await secuUser.TradeData.QueryEntrustInfo();
            });
            Task.WaitAll(queryEntrustInfoTask);
            QuantizationDataResponse quantizationDataResponse = new QuantizationDataResponse();
            if (reply.HasError)
            {
                quantizationDataResponse.error_no = -1;
                quantizationDataResponse.reply_info = reply.ErrorInfo;
                QtDataLogError($"QuerySecuEntrustInfo：证券委托查询报错：{reply.ErrorInfo}");
            }
            else
            {
                var qtDataEntrustResponses = new List<QtDataEntrustResponse>();
                // Reads the values of EntrustDictionary after the refresh, copying only the listed
                // fields into the reply type.
                foreach (var item in secuUser.TradeData.EntrustDictionary.Values)
                {
                    var qtDataEntrustResponse = new QtDataEntrustResponse()
                    {
                        EntrustNo = item.EntrustNo,
                        ExchangeType = item.ExchangeType,
                        StockCode = item.StockCode,
                        EntrustTime = item.EntrustTime,
                        EntrustBS = item.EntrustBS,
                        EntrustPrice = item.EntrustPrice,
                        EntrustStatus = item.EntrustStatus,
                        EntrustAmount = item.EntrustAmount,
                        BusinessAmount = item.BusinessAmount,
                        EntrustType = item.EntrustType,
                        EntrustProp = item.EntrustProp
                    };
                    qtDataEntrustResponses.Add(qtDataEntrustResponse);
                }
                quantizationDataResponse.error_no = 0;
                quantizationDataResponse.reply_info = string.Empty;
                quantizationDataResponse.body = JsonConvert.SerializeObject(qtDataEntrustResponses);
                QtDataLogInfo($"QuerySecuEntrustInfo：证券委托查询成功：{qtDataEntrustResponses.Count}");
            }
            return quantizationDataResponse;
        }

        /// <summary>
        /// Handles 2002 with the same pattern; deal records come from DealDictionary after the
        /// refresh.
        /// </summary>
        private QuantizationDataResponse QuerySecuDealInfo()
        {
            Reply reply = new Reply();
            var queryDealInfoTask = Task.Run(async () =>
            {
                reply = await secuUser.TradeData.QueryDealInfo();
            });
            Task.WaitAll(queryDealInfoTask);

            QuantizationDataResponse quantizationDataResponse = new QuantizationDataResponse();
            if (reply.HasError)
            {
                quantizationDataResponse.error_no = -1;
                quantizationDataResponse.reply_info = reply.ErrorInfo;
                QtDataLogError($"QuerySecuDealInfo：证券成交查询报错：{reply.ErrorInfo}");
            }
            else
            {
                var qtDataDealResponses = new List<QtDataDealResponse>();
                // Each cached deal is reduced to the fields of QtDataDealResponse; the body is an
                // empty JSON array if the dictionary is empty.
                foreach (var item in secuUser.TradeData.DealDictionary.Values)
                {
                    var qtDataDealResponse = new QtDataDealResponse()
                    {
                        ExchangeType = item.ExchangeType,
                        EntrustNo = item.EntrustNo,
                        BusinessId = item.BusinessId,
                        StockCode = item.StockCode,
                        EntrustBS = item.EntrustBS,
                        BusinessAmount = item.BusinessAmount,
                        BusinessPrice = item.BusinessPrice,
                        BusinessBalance = item.BusinessBalance,
                        BusinessTime = item.BusinessTime
                    };
                    qtDataDealResponses.Add(qtDataDealResponse);
                }
                quantizationDataResponse.error_no = 0;
                quantizationDataResponse.reply_info = string.Empty;
                quantizationDataResponse.body = JsonConvert.SerializeObject(qtDataDealResponses);
                QtDataLogInfo($"QuerySecuDealInfo：证券成交查询成功：{qtDataDealResponses.Count}");
            }
            return quantizationDataResponse;
        }

        /// <summary>
        /// Handles 2003 with the same pattern; positions come from PositionInfos after the refresh.
        /// </summary>
        private QuantizationDataResponse QuerySecuPositionInfo()
        {
            Reply reply = new Reply();
            var queryPositionInfoTask = Task.Run(async () =>
            {
                reply = await secuUser.TradeData.QueryPositionInfo();
            });
            Task.WaitAll(queryPositionInfoTask);

            QuantizationDataResponse quantizationDataResponse = new QuantizationDataResponse();
            if (reply.HasError)
            {
                quantizationDataResponse.error_no = -1;
                quantizationDataResponse.reply_info = reply.ErrorInfo;
                QtDataLogError($"QuerySecuPositionInfo：证券持仓查询报错：{reply.ErrorInfo}");
            }
            else
            {
                var qtDataPositionResponses = new List<QtDataPositionResponse>();
                // Copies the exchange, code, amounts and prices of each position into
                // QtDataPositionResponse.
                foreach (var item in secuUser.TradeData.PositionInfos)
                {
                    var qtDataPositionResponse = new QtDataPositionResponse()
                    {
                        ExchangeType = item.ExchangeType,
                        StockCode = item.StockCode,
                        CurrentAmount = item.CurrentAmount,
                        EnableAmount = item.EnableAmount,
                        LastPrice = item.LastPrice,
                        CostPrice = item.CostPrice
                    };
                    qtDataPositionResponses.Add(qtDataPositionResponse);
                }
                quantizationDataResponse.error_no = 0;
                quantizationDataResponse.reply_info = string.Empty;
                quantizationDataResponse.body = JsonConvert.SerializeObject(qtDataPositionResponses);
                QtDataLogInfo($"QuerySecuPositionInfo：证券持仓查询成功：{qtDataPositionResponses.Count}");
            }
            return quantizationDataResponse;
        }

        /// <summary>
        /// Handles 3001, a synchronous order. Only the first list element is used, and the reply
        /// waits until the trade API returns an entrust number or an error.
        /// </summary>
        private QuantizationDataResponse SecuEntrust(object prams)
        {
            QuantizationDataResponse quantizationDataResponse = new QuantizationDataResponse();
            var quantizationDataEntrustRequests = JsonConvert.DeserializeObject<List<QuantizationDataEntrustRequest>>(prams.ToString());
            // exchange_type, stock_code and entrust_prop must be non-empty, and entrust_bs must be
            // non-zero. Price and amount are passed on without checks here.
            if (string.IsNullOrEmpty(quantizationDataEntrustRequests[0].exchange_type) ||
                string.IsNullOrEmpty(quantizationDataEntrustRequests[0].stock_code) ||
                string.IsNullOrEmpty(quantizationDataEntrustRequests[0].entrust_prop) ||
                quantizationDataEntrustRequests[0].entrust_bs == 0
                )
            {
                string info = $"证券委托入参错误！";
                quantizationDataResponse.error_no = -1;
                quantizationDataResponse.reply_info = info;
                QtDataLogError($"SecuEntrust：证券委托报错：{info}");
                return quantizationDataResponse;
            }
            else
            {
                // Initialized so that `reply` holds a value even before the task has assigned the
                // API result.
                Reply<EntrustResponse> reply = new Reply<EntrustResponse>();
                var entrustTask = Task.Run(async () =>
                {
                    var entrustRequest = new EntrustRequest(secuUser)
                    {
                        ExchangeType = quantizationDataEntrustRequests[0].exchange_type,
                        StockCode = quantizationDataEntrustRequests[0].stock_code,
                        EntrustPrice = quantizationDataEntrustRequests[0].entrust_price,
                        EntrustAmount = quantizationDataEntrustRequests[0].entrust_amount,
                        EntrustBs = quantizationDataEntrustRequests[0].entrust_bs,
                        EntrustProp = quantizationDataEntrustRequests[0].entrust_prop
                    };
                    reply = await secuUser.Api.Entrust(entrustRequest);
                });
                // Waits for the order call; the reply holds the API result that was assigned
                // inside the task.
                Task.WaitAll(entrustTask);
                if (reply.HasError)
                {
                    quantizationDataResponse.error_no = -1;
                    quantizationDataResponse.reply_info = reply.ErrorInfo;
                    QtDataLogError($"SecuEntrust：证券委托报错：{reply.ErrorInfo}");
                }
                else
                {
                    quantizationDataResponse.error_no = 0;
                    quantizationDataResponse.reply_info = "委托成功";
                    // On success, body is the JSON of the returned entrust number; a client can
                    // later match it with the 8001 updates and the 2001 query results.
                    quantizationDataResponse.body = JsonConvert.SerializeObject(reply.Response.EntrustNo);
                    QtDataLogInfo($"SecuEntrust：证券委托成功：{reply.Response.EntrustNo}");
                }
            }
            return quantizationDataResponse;
        }

        /// <summary>
        /// Handles 3002, a synchronous withdrawal of one order identified by entrust_no and
        /// exchange_type from the first list element.
        /// </summary>
        private QuantizationDataResponse SecuWithdraw(object prams)
        {
            QuantizationDataResponse quantizationDataResponse = new QuantizationDataResponse();
            var quantizationDataWithdrawRequests = JsonConvert.DeserializeObject<List<QuantizationDataWithdrawRequest>>(prams.ToString());
            // Both the exchange type and the entrust number must be non-empty; otherwise error -1
            // is returned without calling the API.
            if (string.IsNullOrEmpty(quantizationDataWithdrawRequests[0].exchange_type) ||
                string.IsNullOrEmpty(quantizationDataWithdrawRequests[0].entrust_no))
            {
                string info = $"证券撤单入参错误！";
                quantizationDataResponse.error_no = -1;
                quantizationDataResponse.reply_info = info;
                QtDataLogError($"SecuWithdraw：证券撤单报错：{info}");
                return quantizationDataResponse;
            }
            else
            {
                Reply<WithdrawResponse> reply = new Reply<WithdrawResponse>();
                var withdrawTask = Task.Run(async () =>
                {
                    var withdrawRequest = new WithdrawRequest(secuUser)
                    {
                        EntrustNo = quantizationDataWithdrawRequests[0].entrust_no,
                        ExchangeType = quantizationDataWithdrawRequests[0].exchange_type,
                    };
                    // Withdrawals go through SecuApiService, while orders go through Api; the
                    // reply reports that the withdrawal was submitted.
                    reply = await secuUser.SecuApiService.Withdraw(withdrawRequest);
                });
                Task.WaitAll(withdrawTask);
                if (reply.HasError)
                {
                    quantizationDataResponse.error_no = -1;
                    quantizationDataResponse.reply_info = reply.ErrorInfo;
                    QtDataLogError($"SecuWithdraw：证券撤单报错：{reply.ErrorInfo}");
                }
                else
                {
                    quantizationDataResponse.error_no = 0;
                    quantizationDataResponse.reply_info = "撤单提交成功";
                    quantizationDataResponse.body = JsonConvert.SerializeObject(reply.Response.EntrustNo);
                    QtDataLogInfo($"SecuWithdraw：证券撤单提交成功：{reply.Response.EntrustNo}");
                }
            }
            return quantizationDataResponse;
        }

        /// <summary>
        /// Handles 3003. It sends the order without waiting for a result and returns a request id
        /// right away; failures reported later arrive as 8002 messages carrying that id.
        /// </summary>
        private QuantizationDataResponse SecuEntrustAsync(object prams)
        {
            QuantizationDataResponse quantizationDataResponse = new QuantizationDataResponse();
            var quantizationDataEntrustRequests = JsonConvert.DeserializeObject<List<QuantizationDataEntrustRequest>>(prams.ToString());
            if (string.IsNullOrEmpty(quantizationDataEntrustRequests[0].exchange_type) ||
                string.IsNullOrEmpty(quantizationDataEntrustRequests[0].stock_code) ||
                string.IsNullOrEmpty(quantizationDataEntrustRequests[0].entrust_prop) ||
                quantizationDataEntrustRequests[0].entrust_bs == 0
                )
            {
                string info = $"证券异步委托入参错误！";
                quantizationDataResponse.error_no = -1;
                quantizationDataResponse.reply_info = info;
                QtDataLogError($"SecuEntrustAsync：证券异步委托报错：{info}");
            }
            else
            {
                // The id is created here so it can be given both to the API and to the client.
                int requestId = RequestId.New();
                var entrustRequest = new EntrustRequest(secuUser)
                {
                    ExchangeType = quantizationDataEntrustRequests[0].exchange_type,
                    StockCode = quantizationDataEntrustRequests[0].stock_code,
                    EntrustPrice = quantizationDataEntrustRequests[0].entrust_price,
                    EntrustAmount = quantizationDataEntrustRequests[0].entrust_amount,
                    EntrustBs = quantizationDataEntrustRequests[0].entrust_bs,
                    EntrustProp = quantizationDataEntrustRequests[0].entrust_prop
                };
                // Not awaited, so the reply is built as soon as the call returns, and errors
                // arrive through UfxCallback_OnErrorResponse.
                secuUser.Api.EntrustAsync(entrustRequest, requestId);
                quantizationDataResponse.error_no = 0;
                quantizationDataResponse.reply_info = "异步委托已发送";
                // For example, if RequestId.New returned 42, the reply body is "42", and an error
                // for this order is later published on 8002 with request_id 42.
                quantizationDataResponse.body = JsonConvert.SerializeObject(requestId);
                QtDataLogInfo($"SecuEntrustAsync：证券异步委托已发送：requestId={requestId}");
            }
            return quantizationDataResponse;
        }

        /// <summary>
        /// Handles 3004, the asynchronous counterpart of SecuWithdraw, using the same validation
        /// and the same request-id flow as SecuEntrustAsync.
        /// </summary>
        private QuantizationDataResponse SecuWithdrawAsync(object prams)
        {
            QuantizationDataResponse quantizationDataResponse = new QuantizationDataResponse();
            var quantizationDataWithdrawRequests = JsonConvert.DeserializeObject<List<QuantizationDataWithdrawRequest>>(prams.ToString());
            if (string.IsNullOrEmpty(quantizationDataWithdrawRequests[0].exchange_type) ||
                string.IsNullOrEmpty(quantizationDataWithdrawRequests[0].entrust_no))
            {
                string info = $"证券异步撤单入参错误！";
                quantizationDataResponse.error_no = -1;
                quantizationDataResponse.reply_info = info;
                QtDataLogError($"SecuWithdrawAsync：证券异步撤单报错：{info}");
            }
            else
            {
                int requestId = RequestId.New();
                var withdrawRequest = new WithdrawRequest(secuUser)
                {
                    EntrustNo = quantizationDataWithdrawRequests[0].entrust_no,
                    ExchangeType = quantizationDataWithdrawRequests[0].exchange_type,
                };
                // Called without waiting; an error for this withdrawal comes back through the
                // error callback and is published on 8002 under the returned requestId.
                secuUser.SecuApiService.WithdrawAsync(withdrawRequest, requestId);
                quantizationDataResponse.error_no = 0;
                quantizationDataResponse.reply_info = "异步撤单提交成功";
                quantizationDataResponse.body = JsonConvert.SerializeObject(requestId);
                QtDataLogInfo($"SecuWithdrawAsync：证券异步撤单提交成功：requestId={requestId}");
            }
            return quantizationDataResponse;
        }

        /// <summary>
        /// Answers 4001 with a fixed success reply and no body, letting a client check that the
        /// request loop is still receiving and replying.
        /// </summary>
        private QuantizationDataResponse Heartbeat()
        {
            return new QuantizationDataResponse() { error_no = 0, reply_info = "成功！" };
        }
    }
}
