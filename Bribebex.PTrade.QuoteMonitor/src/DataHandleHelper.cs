/*
 * Loads market metadata from an H5 session into the static marketInfoDictionary, and uses it to
 * subscribe to quotes and to turn raw snapshot and K-line records into objects with scaled prices.
 * QueryAllMarketInfo asks the server for its list of exchanges and calls QueryMarketInfo once per
 * exchange. It keys each market by "mic@blockCode". SnapshotRecordSort and QueryKlineByRangeHandle
 * look up that map through GetMarketInfoByMic to get PriceScale and PricePrecision, so
 * QueryAllMarketInfo must run before them. The handlers report errors through error_no and
 * reply_info, and they dispose every SDK reply they receive.
 */
using System.Collections.Generic;
using Alnonex.H5.SDK;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using System;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.QuoteMonitor
{
    /// <summary>
    /// Every member is static and shares processId and marketInfoDictionary. Nothing in the class
    /// takes a lock. processId is only read here, as the process number written into log lines.
    /// </summary>
    public static class DataHandleHelper
    {
        /// <summary>
        /// 进程Id
        /// </summary>
        public static int processId;

        /// <summary>
        /// 市场Map缓存
        /// </summary>
        public static Dictionary<string, H5SdkMarketInfo> marketInfoDictionary;

        /// <summary>
        /// 首次加载市场列表缓存并初始化Map
        /// </summary>
        /// <param name="h5Session"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static QuoteMonitorResponse QueryAllMarketInfo(ISession h5Session)
        {
            // The field gets a new, empty dictionary before any query runs. A lookup made through
            // GetMarketInfoByMic while this method runs sees only the markets added so far. If the
            // server query fails, the map stays empty rather than keeping older entries.
            marketInfoDictionary = new Dictionary<string, H5SdkMarketInfo>();

            QuoteMonitorResponse response = new QuoteMonitorResponse();
            // Only a failed server-info query adds text here. A per-exchange failure is logged but
            // not added, so the response can report error_no 0 even when some exchanges returned
            // nothing.
            StringBuilder errMsg = new StringBuilder();
            var operRep = H5SdkHelper.QueryServerInfo(h5Session);
            if (operRep.HasError)
            {
                // Each error line starts with the local time as yyyyMMddHHmmss; for example,
                // 3:04:05 pm on the 7th of a month gives "...07150405".
                errMsg.AppendLine(DateTime.Now.ToString("yyyyMMddHHmmss") + " 服务器信息查询失败：" + operRep.ErrorInfo);
                LogHelper.LogError(string.Format("进程id：{0} 查询服务器信息成功，信息不合法 {1}", processId, operRep.ErrorInfo));
            }
            else
            {
                // Each record of group 20052 yields one exchange, and that exchange is queried on
                // its own below. When the group is absent, no exchange is queried and the map
                // stays empty, but the method still returns error_no 0.
                var serGroup = operRep.HsCommMessage.GetGroup(20052);
                if (serGroup != null)
                {
                    LogHelper.LogInfo(string.Format("进程id：{0} 查询服务器信息成功，其中有市场数量{1}", processId, serGroup.RecordCount));
                    // The record count is read once into i, so the loop runs exactly RecordCount
                    // times, with j going from 0 to RecordCount-1.
                    for (int i = serGroup.RecordCount, j = 0; j < i; j++)
                    {
                        // Item 20018 of each record is the mic string passed to QueryMarketInfo.
                        var mic = serGroup.GetRecord(j).GetItem(20018).GetString(0);
                        var listMarket = QueryMarketInfo(h5Session, mic);
                        // QueryMarketInfo returns null only when its SDK call reports an error.
                        // Any other outcome, including a reply with no markets, gives a list that
                        // is not null, so this retry runs only after an error.
                        if (listMarket == null)
                        {
                            LogHelper.LogInfo(string.Format("进程id：{0} 查询所有市场信息，首次失败，休眠3秒后重试", processId));
                            // Waits 3000 ms before the single retry. The calling thread is blocked
                            // for that time, once per exchange that fails its first attempt.
                            Thread.Sleep(3000);
                            listMarket = QueryMarketInfo(h5Session, mic);
                        }
                        if (listMarket != null)
                        {
                            for (int s = 0; s < listMarket.Count; s++)
                            {
                                var info = listMarket[s];
                                // If two exchanges report the same "mic@blockCode", the first one
                                // added is kept and later ones are dropped without being logged.
                                if (!marketInfoDictionary.ContainsKey(info.MarketCode))
                                {
                                    marketInfoDictionary.Add(info.MarketCode, info);
                                }
                            }
                            // A list that is not null, even an empty one, skips the "data empty"
                            // log below.
                            continue;
                        }
                        // Reached only when both attempts returned null. The loop then moves on to
                        // the next exchange.
                        LogHelper.LogInfo(string.Format("进程id：{0} 查询所有市场信息，此次数据为空(不影响下次)", processId));
                    }

                }
            }

            LogHelper.LogInfo(string.Format("进程id：{0} 查询所有市场信息，最终初始化构建市场信息Map成功,其中有{1}条数据", processId, marketInfoDictionary.Count));
            // The server-info reply is disposed whether or not the query reported an error.
            H5SdkHelper.ResponseDispose(operRep.HsCommMessage);

            // error_no is -1 exactly when errMsg collected text, which happens only on the
            // server-info failure path.
            if (!string.IsNullOrEmpty(errMsg.ToString()))
            {
                response.error_no = -1;
                response.reply_info = errMsg.ToString();
            }
            else
            {
                response.error_no = 0;
            }
            return response;
        }

        /// <summary>
        /// 首次根据交易所MIC查询市场信息
        /// </summary>
        /// <param name="h5Session"></param>
        /// <param name="marketMic"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<H5SdkMarketInfo> QueryMarketInfo(ISession h5Session, string marketMic)
        {
            LogHelper.LogError(string.Format("进程id：{0} 查询市场信息开始，市场mic：{1}", processId, marketMic));
            // The return contract is: null means the SDK call reported an error, and a list that
            // is not null (possibly empty) means it succeeded. QueryAllMarketInfo relies on this
            // to decide whether to retry.
            List<H5SdkMarketInfo> listInfo = null;
            var operRep = H5SdkHelper.QueryMarketInfo(h5Session, new List<string> { marketMic });
            if (operRep.HasError)
            {
                listInfo = null;//清空列表
                LogHelper.LogError(string.Format("进程id：{0} 查询市场信息失败，原因：{1}", processId, operRep.ErrorInfo));
            }
            else
            {
                // On success the list starts empty, so a reply without group 30065, or without
                // sub-groups, returns an empty list rather than null.
                listInfo = new List<H5SdkMarketInfo>();
                // Each record of group 30065 is one exchange. Each record of its nested group
                // 20022 becomes one H5SdkMarketInfo.
                var group = operRep.HsCommMessage.GetGroup(30065);
                if (group != null)
                {
                    for (int i = group.RecordCount, j = 0; j < i; j++)
                    {
                        var record = group.GetRecord(j);

                        var mic = record.GetItem(20018).GetString(0);

                        var g = record.GetGroup(20022);
                        if (g != null)
                        {
                            LogHelper.LogInfo(string.Format("进程id：{0} 查询市场信息结果，交易所：{1},其中有{2}条原始市场信息", processId, mic, g.RecordCount));
                            // As in the other loops, k holds the sub-record count, read once, and
                            // l is the index.
                            for (int k = g.RecordCount, l = 0; l < k; l++)
                            {
                                var subrecord = g.GetRecord(l);
                                var marketName = subrecord.GetItem(20023).GetString(0);
                                var blockCode = subrecord.GetItem(167).GetString(0);

                                // PriceScale and PricePrecision read here become the divisor and
                                // the rounding digits for every price field built later in
                                // SnapshotRecordSort and QueryKlineByRangeHandle.
                                var priecScale = (int)subrecord.GetItem(20024).GetInt32(0);
                                var pricePrecision = (int)subrecord.GetItem(71).GetInt32(0);
                                // MarketDate comes from the outer exchange record, so every market
                                // under one exchange shares it. MarketCode joins mic and
                                // blockCode; for example, mic "XSHG" and block "30" give
                                // "XSHG@30", the same shape of key that SubMarketHandle builds.
                                H5SdkMarketInfo info = new H5SdkMarketInfo
                                {
                                    Mic = mic,
                                    MarketDate = (int)record.GetItem(230).GetInt32(0),
                                    Name = marketName,
                                    MarketCode = string.Format("{0}@{1}", mic, blockCode),//市场代码=mic + "@" + blockCode(版块代码)
                                    BlockCode = blockCode,
                                    PriceScale = priecScale,
                                    PricePrecision = pricePrecision
                                };

                                listInfo.Add(info);
                                LogHelper.LogInfo(string.Format("进程id：{0} 查询市场信息结果，交易所：{1}，市场代码：{2}", processId, mic, info.MarketCode));
                            }
                        }
                        else
                        {
                            LogHelper.LogInfo(string.Format("进程id：{0} 查询市场信息结果，交易所：{1}，为空", processId, mic));
                        }
                    }
                }
                else
                {
                    LogHelper.LogInfo(string.Format("进程id：{0} 查询市场信息结果，为空。", processId));
                }
            }

            // The reply is disposed after all records are copied out, on both the error and
            // success paths.
            H5SdkHelper.ResponseDispose(operRep.HsCommMessage);
            return listInfo;
        }

        /// <summary>
        /// 处理股票订阅方法
        /// </summary>
        /// <param name="h5Session"></param>
        /// <param name="listCodes"></param>
        /// <param name="subType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static QuoteMonitorResponse SubCodesHandle(ISession h5Session, List<H5SdkQuoteCode> listCodes, uint subType)
        {
            // Every path below fills error_no and reply_info before returning this object.
            QuoteMonitorResponse response = new QuoteMonitorResponse();

            // A list with no codes is rejected before any SDK call. The list itself must not be
            // null, since Count is read on it directly.
            if (listCodes.Count <= 0)
            {
                // subType 1 is labelled as a live subscription, and any other value as a cancel.
                // Only this text depends on it; the value itself is passed through to the SDK.
                string replyText = string.Format("{0}订阅股票，列表为空", subType == 1 ? "实时" : "取消");
                response.error_no = -1;
                response.reply_info = replyText;
                LogHelper.LogError(string.Format("进程id：{0} 股票订阅异常,原因：{1}", processId, replyText));
                return response;
            }

            // The uint is narrowed to a byte, so values above 255 wrap; for example, 257 becomes
            // 1.
            var operRep = H5SdkHelper.Subscribe(h5Session, listCodes, (byte)subType);
            if (operRep.HasError)
            {
                response.error_no = -1;
                response.reply_info = operRep.ErrorInfo;
                LogHelper.LogError(string.Format("进程id：{0} 股票订阅异常,原因：{1}", processId, operRep.ErrorInfo));
            }
            else
            {
                // The reported count is the number of codes sent in one request. Unlike
                // SubMarketHandle, this method does not split the codes into batches.
                string json = string.Format("{0}订阅股票，成功,数量：{1}", subType == 1 ? "实时" : "取消", listCodes.Count);
                response.error_no = 0;
                response.reply_info = json;
                LogHelper.LogInfo(string.Format("进程id：{0} 订阅股票结果,{1}", processId, json));
            }
            // Disposed after reply_info has copied ErrorInfo, so the response holds no reference
            // into the reply.
            H5SdkHelper.ResponseDispose(operRep.HsCommMessage);
            return response;
        }

        /// <summary>
        /// 处理市场订阅方法
        /// </summary>
        /// <param name="h5Session"></param>
        /// <param name="market"></param>
        /// <param name="subType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static QuoteMonitorResponse SubMarketHandle(ISession h5Session, string market, uint subType)
        {
            QuoteMonitorResponse response = new QuoteMonitorResponse();
            // Collects one line per failure: the code query, an empty result, or a batch that
            // failed twice. A non-empty buffer makes error_no -1.
            StringBuilder errMsg = new StringBuilder();

            var operRep = H5SdkHelper.QueryMarketCodes(h5Session, market);
            if (operRep.HasError)
            {
                errMsg.AppendLine(operRep.ErrorInfo);
                LogHelper.LogError(string.Format("进程id：{0} 根据市场订阅异常1,原因：{1}", processId, operRep.ErrorInfo));
            }
            else
            {
                // Item 20018 sits at the top of the reply, so one mic value serves every code in
                // group 20030.
                var mic = operRep.HsCommMessage.GetItem(20018).GetString(0);
                var group = operRep.HsCommMessage.GetGroup(20030);
                if (group == null)
                {
                    var errText = string.Format("没有查询到{0}市场可订阅的代码", market);
                    errMsg.AppendLine(errText);
                    LogHelper.LogError(string.Format("进程id：{0} 根据市场订阅异常2,原因：{1}", processId, errText));
                }
                else
                {
                    LogHelper.LogInfo(string.Format("进程id：{0} 根据市场订阅股票，市场：{1}，查询到{2}条代码", processId, market, group.RecordCount));
                    List<H5SdkQuoteCode> listCodes = new List<H5SdkQuoteCode>();
                    for (int i = 0; i < group.RecordCount; i++)
                    {
                        var record = group.GetRecord(i);
                        var prodCode = record.GetItem(48).GetString(0);
                        var blockCode = record.GetItem(167).GetString(0);
                        // Each code's market is built as "mic@blockCode", the same key format that
                        // QueryMarketInfo uses for the market map.
                        listCodes.Add(new H5SdkQuoteCode(prodCode, string.Format("{0}@{1}", mic, blockCode)));
                    }

                    // DataHelper.GetCodesSplitDic is given 200 as its batch-size argument. Each
                    // dictionary entry is sent as one subscribe request, and its key is quoted as
                    // the batch number in logs and error text.
                    var dicCodes = DataHelper.GetCodesSplitDic(listCodes, 200);
                    foreach (var item in dicCodes)
                    {
                        // A failed batch does not stop the loop; the remaining batches are still
                        // sent.
                        var rep = H5SdkHelper.Subscribe(h5Session, item.Value, (byte)subType);
                        if (rep.HasError)
                        {
                            LogHelper.LogError(string.Format("进程id：{0} 根据市场订阅股票【首次】:第{1}批订阅失败（休眠3秒后重试），原因：{2}", processId, item.Key, rep.ErrorInfo));
                            // The first failed reply is disposed before rep is reassigned, because
                            // otherwise it would no longer be reachable for disposal.
                            H5SdkHelper.ResponseDispose(rep.HsCommMessage);
                            // The retry is sent right after the failure, without a wait. Only its
                            // result decides whether the batch counts as failed.
                            rep = H5SdkHelper.Subscribe(h5Session, item.Value, (byte)subType);
                            if (rep.HasError)
                            {
                                LogHelper.LogError(string.Format("进程id：{0} 根据市场订阅股票【第二次】异常:第{1}批订阅失败，原因：{2}", processId, item.Key, rep.ErrorInfo));
                                var errText = string.Format("{0}市场,第{1}批订阅异常,{2}", market, item.Key, rep.ErrorInfo);
                                // Only a batch that fails on both attempts adds to errMsg. A batch
                                // that succeeds on retry leaves the overall result successful.
                                errMsg.AppendLine(errText);
                            }
                            else
                            {
                                LogHelper.LogInfo(string.Format("进程id：{0} 根据市场订阅股票【第二次】成功:市场{1}，第{2}批订阅成功", processId, market, item.Key));
                            }
                        }
                        else
                        {
                            LogHelper.LogInfo(string.Format("进程id：{0} 根据市场订阅股票【首次】成功:市场{1}，第{2}批订阅成功", processId, market, item.Key));

                        }
                        // A retried batch's first reply was disposed before the retry, so the last
                        // reply is disposed here.
                        H5SdkHelper.ResponseDispose(rep.HsCommMessage);
                    }
                }
            }


            // The code-list reply is disposed only after all batches finish. The codes were
            // already copied into listCodes.
            H5SdkHelper.ResponseDispose(operRep.HsCommMessage);
            if (!string.IsNullOrEmpty(errMsg.ToString()))
            {
                response.error_no = -1;
                response.reply_info = errMsg.ToString();
            }
            else
            {
                response.error_no = 0;
                // Success returns an empty reply_info, so callers get no count of the codes
                // subscribed.
                response.reply_info = string.Empty;
            }

            return response;

        }

        /// <summary>
        /// 根据证券代码查询快照
        /// </summary>
        /// <param name="h5Session"></param>
        /// <param name="listCodes"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static QuoteMonitorResponse QueryCodeSnapshotHandle(ISession h5Session, List<H5SdkQuoteCode> listCodes)
        {
            QuoteMonitorResponse response = new QuoteMonitorResponse();
            // The list must not be null. An empty list returns -1 without calling the SDK.
            if (listCodes.Count <= 0)
            {
                response.error_no = -1;
                response.reply_info = "请求核心失败，请求的股票列表为空";
                LogHelper.LogError(string.Format("进程id：{0} 发送任务请求，股票列表为空参数错误", processId));
                return response;
            }

            var operRep = H5SdkHelper.QuerySnapshot(h5Session, listCodes);
            if (operRep.HasError)
            {
                response.error_no = -1;
                response.reply_info = operRep.ErrorInfo;
                LogHelper.LogError(string.Format("进程id：{0} 发送任务请求，请求核心失败，原因：{1}", processId, operRep.ErrorInfo));
            }
            else
            {
                // Starts empty, so a successful reply without group 20030 still serializes to an
                // empty JSON array.
                List<H5SdkSnapshot> list = new List<H5SdkSnapshot>();
                var group = operRep.HsCommMessage.GetGroup(20030);
                if (group != null)
                {
                    LogHelper.LogError(string.Format("进程id：{0} 查询证券快照，股票共有{1}条返回", processId, group.RecordCount));
                    for (int i = group.RecordCount, j = 0; j < i; j++)
                    {
                        var record = group.GetRecord(j);
                        // Records that come back null are skipped, so the returned list can be
                        // shorter than RecordCount.
                        if (record != null)
                        {
                            // SnapshotRecordSort looks up the market map, so QueryAllMarketInfo
                            // must have run first.
                            var info = SnapshotRecordSort(record);
                            list.Add(info);
                        }
                    }
                }

                response.error_no = 0;
                response.reply_info = string.Empty;
                // The snapshots are returned as a JSON string in body. QueryMarketSnapshotHandle
                // instead returns the list object in ResultResponse.
                response.body = JsonConvert.SerializeObject(list);
            }
            H5SdkHelper.ResponseDispose(operRep.HsCommMessage);
            return response;
        }

        /// <summary>
        /// 根据范围查询历史K线
        /// </summary>
        /// <param name="h5Session"></param>
        /// <param name="quoteCode"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static QueryResultResponse QueryKlineByRangeHandle(ISession h5Session, H5SdkQuoteCode quoteCode, int startDate, int endDate)
        {
            // ResultResponse starts as a bare object. It stays that way on the error path, and is
            // replaced by the K-line list only on success.
            QueryResultResponse queryResponse = new QueryResultResponse()
            {
                QueryResponse = new QuoteMonitorResponse(),
                ResultResponse = new object()
            };

            List<H5SdkKlineInfo> list = new List<H5SdkKlineInfo>();
            // The int dates are cast to uint, so a negative value wraps to a large number; for
            // example, -1 becomes 4294967295.
            var apiResp = H5SdkHelper.QueryKLineByRange(h5Session, quoteCode, 6, (uint)startDate, (uint)endDate);
            if (apiResp.HasError)
            {
                queryResponse.QueryResponse.error_no = -1;
                queryResponse.QueryResponse.reply_info = apiResp.ErrorInfo;
                LogHelper.LogError(string.Format("进程id：{0} 发送任务请求，请求核心失败，原因：{1}", processId, apiResp.ErrorInfo));
            }
            else
            {
                var prodCode = apiResp.HsCommMessage.GetItem(48).GetString(0);
                // Item 167 of the reply is used both as the MarketCode of each K-line and as the
                // key into the market map.
                var marketCode = apiResp.HsCommMessage.GetItem(167).GetString(0);

                // An unknown key gives a default H5SdkMarketInfo whose PriceScale has been forced
                // to 1.
                var marketInfo = GetMarketInfoByMic(marketCode);

                // Without group 20050 the list stays empty, but the call still counts as a
                // success.
                var g = apiResp.HsCommMessage.GetGroup(20050);
                if (g != null)
                {
                    LogHelper.LogError(string.Format("进程id：{0} 查询范围k线，历史K线有{1}条返回", processId, g.RecordCount));
                    for (int i = g.RecordCount, j = 0; j < i; j++)
                    {
                        var record = g.GetRecord(j);
                        // Each price is divided by PriceScale and rounded to PricePrecision
                        // digits; for example, 123456 with scale 1000 and precision 2 gives
                        // 123.46. TotalAmount is divided by 100 without rounding. TotalBalance and
                        // Position are copied unscaled.
                        H5SdkKlineInfo info = new H5SdkKlineInfo
                        {
                            ProdCode = prodCode,
                            MarketCode = marketCode,
                            Date = (int)record.GetItem(20041).GetInt32(0),
                            OpenPrice = Math.Round(record.GetItem(10018).GetDouble(0) / marketInfo.PriceScale, marketInfo.PricePrecision),
                            ClosePrice = Math.Round(record.GetItem(10204).GetDouble(0) / marketInfo.PriceScale, marketInfo.PricePrecision),
                            HighPrice = Math.Round(record.GetItem(332).GetDouble(0) / marketInfo.PriceScale, marketInfo.PricePrecision),
                            LowPrice = Math.Round(record.GetItem(333).GetDouble(0) / marketInfo.PriceScale, marketInfo.PricePrecision),
                            SettlementPrice = Math.Round(record.GetItem(27).GetDouble(0) / marketInfo.PriceScale, marketInfo.PricePrecision),
                            Position = (long)record.GetItem(95).GetInt64(0),
                            TotalBalance = record.GetItem(8504).GetDouble(0),
                            TotalAmount = record.GetItem(387).GetDouble(0) / 100,
                            PreClose = Math.Round(record.GetItem(140).GetDouble(0) / marketInfo.PriceScale, marketInfo.PricePrecision),
                            DownPrice = Math.Round(record.GetItem(20029).GetDouble(0) / marketInfo.PriceScale, marketInfo.PricePrecision),
                            UpPrice = Math.Round(record.GetItem(20028).GetDouble(0) / marketInfo.PriceScale, marketInfo.PricePrecision)
                        };
                        list.Add(info);
                    }
                }
            }

            H5SdkHelper.ResponseDispose(apiResp.HsCommMessage);
            // Only the error branch above sets -1. Any other path gets 0, an empty reply_info, and
            // the K-line list, even when the list is empty.
            if (queryResponse.QueryResponse.error_no != -1)
            {
                queryResponse.QueryResponse.error_no = 0;
                queryResponse.QueryResponse.reply_info = string.Empty;
                queryResponse.ResultResponse = list;
            }

            return queryResponse;
        }

        /// <summary>
        /// 根据市场查询快照
        /// </summary>
        /// <param name="h5Session"></param>
        /// <param name="market"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static QueryResultResponse QueryMarketSnapshotHandle(ISession h5Session, string market)
        {
            QueryResultResponse queryResponse = new QueryResultResponse()
            {
                QueryResponse = new QuoteMonitorResponse(),
                ResultResponse = new object()
            };

            // Unlike QueryCodeSnapshotHandle, this method does no empty-input check. The market
            // string goes straight to QueryMarketCodes.
            StringBuilder errMsg = new StringBuilder();
            List<H5SdkSnapshot> list = new List<H5SdkSnapshot>();
            var operRep = H5SdkHelper.QueryMarketCodes(h5Session, market);
            if (operRep.HasError)
            {
                errMsg.AppendLine(operRep.ErrorInfo);
                LogHelper.LogError(string.Format("进程id：{0} 发送根据市场查询快照任务请求异常1,原因：{1}", processId, operRep.ErrorInfo));
            }
            else
            {
                var mic = operRep.HsCommMessage.GetItem(20018).GetString(0);
                var group = operRep.HsCommMessage.GetGroup(20030);
                if (group == null)
                {
                    errMsg.AppendLine(string.Format("没有查询到{0}市场可订阅的代码", market));
                    LogHelper.LogError(string.Format("进程id：{0} 发送根据市场查询快照任务请求异常2，市场：{1},没有查询到股票", processId, market));
                }
                else
                {
                    List<H5SdkQuoteCode> listCodes = new List<H5SdkQuoteCode>();
                    for (int i = 0; i < group.RecordCount; i++)
                    {
                        var record = group.GetRecord(i);
                        var prodCode = record.GetItem(48).GetString(0);
                        var blockCode = record.GetItem(167).GetString(0);
                        // Builds "mic@blockCode" keys in the same way as SubMarketHandle, so the
                        // snapshot lookups find the markets loaded by QueryAllMarketInfo.
                        listCodes.Add(new H5SdkQuoteCode(prodCode, string.Format("{0}@{1}", mic, blockCode)));
                    }

                    // Same batching as SubMarketHandle: one snapshot request per dictionary entry,
                    // with 200 passed as the batch-size argument.
                    var dicCodes = DataHelper.GetCodesSplitDic(listCodes, 200);
                    foreach (var item in dicCodes)
                    {
                        // A failed batch is recorded in errMsg and not retried. Its codes are
                        // simply missing from the result.
                        var rep = H5SdkHelper.QuerySnapshot(h5Session, item.Value);
                        if (rep.HasError)
                        {
                            var errText = string.Format("{0}市场,第{1}批查询失败,{2}", market, item.Key, rep.ErrorInfo);
                            errMsg.AppendLine(errText);
                            LogHelper.LogError(string.Format("进程id：{0} 查询证券快照3,原因：{1}", processId, errText));
                        }
                        else
                        {
                            // A successful batch without group 20030 adds nothing and records no
                            // error.
                            var subGroup = rep.HsCommMessage.GetGroup(20030);
                            if (subGroup != null)
                            {
                                for (int i = subGroup.RecordCount, j = 0; j < i; j++)
                                {
                                    var record = subGroup.GetRecord(j);
                                    if (record != null)
                                    {
                                        var info = SnapshotRecordSort(record);
                                        list.Add(info);
                                    }
                                }

                            }

                        }
                        // Each batch reply is disposed inside the loop after its records are
                        // converted, whether or not the batch failed.
                        H5SdkHelper.ResponseDispose(rep.HsCommMessage);
                    }
                }

            }

            H5SdkHelper.ResponseDispose(operRep.HsCommMessage);
            // Any recorded failure makes error_no -1, but the list below is still attached.
            // Callers can therefore receive partial snapshots along with an error.
            if (!string.IsNullOrEmpty(errMsg.ToString()))
            {
                queryResponse.QueryResponse.error_no = -1;
                queryResponse.QueryResponse.reply_info = errMsg.ToString();
            }
            else
            {
                queryResponse.QueryResponse.error_no = 0;
                queryResponse.QueryResponse.reply_info = string.Empty;
            }

            // Set on every path. An early failure yields an empty list rather than the placeholder
            // object.
            queryResponse.ResultResponse = list;

            return queryResponse;
        }

        /// <summary>
        /// 快照数据重新排序
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static H5SdkSnapshot SnapshotRecordSort(IRecord record)
        {
            // Turns one snapshot record into an H5SdkSnapshot. Each field is read from its own
            // item id, and prices are scaled with the market's PriceScale and PricePrecision.
            H5SdkSnapshot snapshot = new H5SdkSnapshot();
            snapshot.ProdCode = record.GetItem(48).GetString(0);
            snapshot.ProdName = record.GetItem(55).GetString(0);
            snapshot.MarketCode = record.GetItem(167).GetString(0);
            // Looked up by the record's item 167. marketInfoDictionary must already be built, or
            // the lookup fails on a null map.
            snapshot.MarketInfo = GetMarketInfoByMic(snapshot.MarketCode);
            // Price fields follow one rule: raw divided by PriceScale, then rounded to
            // PricePrecision digits. With scale 100 and precision 2, a raw value of 1050 gives
            // 10.5.
            snapshot.W52HighPrice = Math.Round(record.GetItem(20036).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.W52LowPrice = Math.Round(record.GetItem(20035).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.ExercisePrice = Math.Round(record.GetItem(20103).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.AvgPrice = Math.Round(record.GetItem(49).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.WAvgPrice = Math.Round(record.GetItem(50).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.LastPrice = Math.Round(record.GetItem(31).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.ClosePrice = Math.Round(record.GetItem(10204).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.HighPrice = Math.Round(record.GetItem(332).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.OpenPrice = Math.Round(record.GetItem(10018).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.DownPrice = Math.Round(record.GetItem(20029).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.UpPrice = Math.Round(record.GetItem(20028).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.PreClose = Math.Round(record.GetItem(140).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.WAvgBidPrice = Math.Round(record.GetItem(10039).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.WAvgOfferPrice = Math.Round(record.GetItem(10040).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.LowPrice = Math.Round(record.GetItem(333).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.PreSettlementPrice = Math.Round(record.GetItem(28).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.SettlementPrice = Math.Round(record.GetItem(27).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.BusinessFinalPrice = Math.Round(record.GetItem(149).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            snapshot.SpecialClosePrice = Math.Round(record.GetItem(171).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision);
            // These ratio fields are divided by PriceScale but not rounded, so they keep the full
            // double result.
            snapshot.PB = record.GetItem(45).GetDouble(0) / snapshot.MarketInfo.PriceScale;
            snapshot.TTMPE = record.GetItem(55271).GetDouble(0) / snapshot.MarketInfo.PriceScale;
            snapshot.PE = record.GetItem(20064).GetDouble(0) / snapshot.MarketInfo.PriceScale;
            snapshot.VolRatio = record.GetItem(34).GetDouble(0) / snapshot.MarketInfo.PriceScale;
            snapshot.TurnoverRatio = record.GetItem(34).GetDouble(0) / snapshot.MarketInfo.PriceScale;
            snapshot.Change = record.GetItem(20037).GetDouble(0) / snapshot.MarketInfo.PriceScale;
            // Mic and MarketName come from the map entry, not from the record. For a market
            // missing from the map, they hold whatever a new H5SdkMarketInfo contains.
            snapshot.Mic = snapshot.MarketInfo.Mic;
            snapshot.MarketName = snapshot.MarketInfo.Name;
            snapshot.FallCount = (int)record.GetItem(125).GetInt32(0);
            snapshot.BusinessCount = record.GetItem(8503).GetInt32(0);
            snapshot.RiseCount = (int)record.GetItem(124).GetInt32(0);
            snapshot.BusinessAmountAfterMarket = record.GetItem(55263).GetDouble(0);
            snapshot.BusinessBalanceAfterMarket = record.GetItem(55264).GetDouble(0);
            snapshot.BusinessLastClosedate = (int)record.GetItem(148).GetInt32(0);
            snapshot.Gamma = record.GetItem(20130).GetDouble(0);
            snapshot.MemberCount = (int)record.GetItem(126).GetInt32(0);
            snapshot.Underlying = record.GetItem(20101).GetString(0);
            snapshot.ExerciseDate = (int)record.GetItem(20102).GetInt32(0);
            snapshot.ContractUnit = (int)record.GetItem(20104).GetInt32(0);
            snapshot.ContractCode = record.GetItem(20105).GetString(0);
            snapshot.CallPut = record.GetItem(20107).GetString(0);
            snapshot.StartTradeDate = (int)record.GetItem(20108).GetInt32(0);
            snapshot.ExpireDate = (int)record.GetItem(20110).GetInt32(0);
            snapshot.TickSize = (int)record.GetItem(20112).GetInt32(0);
            snapshot.SecurityStatusFlag = (int)record.GetItem(20111).GetInt32(0);
            snapshot.EndTradeDate = (int)record.GetItem(20109).GetInt32(0);
            snapshot.Delta = record.GetItem(20131).GetInt64(0);
            snapshot.TotalBalance = record.GetItem(8504).GetDouble(0);
            // Fields marked scale 2 are divided by 100 as doubles; for example, 12345 becomes
            // 123.45. The plain values beside them are copied as the SDK returns them.
            snapshot.TotalAmount = record.GetItem(387).GetDouble(0) / 100;                                      //scale 2
            snapshot.CurrentAmount = record.GetItem(30).GetDouble(0) / 100;
            snapshot.OutAmount = record.GetItem(20034).GetDouble(0) / 100;                                      //scale 2
            snapshot.InAmount = record.GetItem(20033).GetDouble(0) / 100;                                       //scale 2
            snapshot.Amplitude = record.GetItem(46).GetDouble(0) / 100;                                         //scale 2
            snapshot.ChangePctMin5 = record.GetItem(47).GetDouble(0) / 100;                                     //scale 2
            snapshot.ChangePct = record.GetItem(20038).GetDouble(0) / 100;                                      //scale 2
            snapshot.EntrustDiff = record.GetItem(101).GetDouble(0) / 100;                                      //scale 2
            snapshot.EntrustRate = record.GetItem(99).GetDouble(0) / 100;                                       //scale 2
            snapshot.SharesPerHand = (int)record.GetItem(72).GetInt32(0);
            snapshot.TradeMinutes = (int)record.GetItem(20059).GetInt32(0);
            snapshot.TradeStatus = record.GetItem(10135).GetString(0);
            snapshot.TimeStamp = record.GetItem(10178).GetInt32(0);
            snapshot.MarketDate = (int)record.GetItem(230).GetInt32(0);
            snapshot.TotalOffer = record.GetItem(20179).GetDouble(0);
            snapshot.TotalOfferBalance = record.GetItem(20181).GetDouble(0);
            // IOPV is scaled by PriceScale without rounding. The check below can then divide it
            // further.
            snapshot.IOPV = record.GetItem(29).GetDouble(0) / snapshot.MarketInfo.PriceScale;
            // The IsNullOrEmpty test comes first, so a default map entry with no MarketCode never
            // reaches Equals. An exact, case-sensitive match on "XSHG@30" is needed for the extra
            // division.
            if (!string.IsNullOrEmpty(snapshot.MarketInfo.MarketCode) && snapshot.MarketInfo.MarketCode.Equals("XSHG@30"))
            {
                // For the "XSHG@30" market only, IOPV is divided by 100 on top of the PriceScale
                // division. Other markets keep just the PriceScale division.
                snapshot.IOPV = snapshot.IOPV / 100;
            }
            snapshot.AmountDelta = (long)record.GetItem(123).GetInt64(0);
            snapshot.Position = (long)record.GetItem(95).GetInt64(0);
            snapshot.BPS = (int)record.GetItem(94).GetInt32(0);
            snapshot.EPS = (int)record.GetItem(112).GetInt32(0);
            snapshot.CirculationValue = record.GetItem(111).GetDouble(0);
            snapshot.TotalBid = record.GetItem(20180).GetDouble(0);
            snapshot.TotalShares = record.GetItem(20063).GetDouble(0);
            snapshot.MarketValue = record.GetItem(91).GetDouble(0);
            snapshot.TotalBidBalance = record.GetItem(20182).GetDouble(0);
            snapshot.CirculationShares = record.GetItem(110).GetDouble(0);
            // BidInfos and OfferInfos are always set to a list, which is empty when the record
            // lacks groups 10068 or 10069.
            snapshot.BidInfos = new List<H5SdkBidGroup>();
            var bidbidGroup = record.GetGroup(10068);
            var bidOfferGroup = record.GetGroup(10069);
            if (bidbidGroup != null)
            {
                // No is taken from the loop index n. A null sub-record leaves a gap; for example,
                // if record 1 of 3 is null, the levels are numbered 0 and 2.
                for (int l = bidbidGroup.RecordCount, n = 0; n < l; n++)
                {
                    var subRecord = bidbidGroup.GetRecord(n);
                    if (subRecord != null)
                    {
                        // Amount uses integer division on the long, so the remainder is dropped;
                        // for example, 12399 becomes 123.
                        H5SdkBidGroup bidGroup = new H5SdkBidGroup
                        {
                            No = n,
                            Price = Math.Round(subRecord.GetItem(20067).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision),
                            Amount = (long)subRecord.GetItem(39).GetInt64(0) / 100,
                            EntrustCount = subRecord.GetItem(10067).GetInt32(0)
                        };

                        snapshot.BidInfos.Add(bidGroup);
                    }
                }
            }

            snapshot.OfferInfos = new List<H5SdkBidGroup>();
            if (bidOfferGroup != null)
            {
                // Offer levels follow the same rules as the bid loop: No is the index j, a null
                // record leaves a gap, and Amount is truncated by the integer division by 100.
                for (int i = bidOfferGroup.RecordCount, j = 0; j < i; j++)
                {
                    var subRecord = bidOfferGroup.GetRecord(j);
                    if (subRecord != null)
                    {
                        H5SdkBidGroup bidGroup = new H5SdkBidGroup
                        {
                            No = j,
                            Price = Math.Round(subRecord.GetItem(20067).GetDouble(0) / snapshot.MarketInfo.PriceScale, snapshot.MarketInfo.PricePrecision),
                            Amount = (long)subRecord.GetItem(39).GetInt64(0) / 100,
                            EntrustCount = subRecord.GetItem(10067).GetInt32(0)
                        };

                        snapshot.OfferInfos.Add(bidGroup);
                    }
                }
            }

            return snapshot;
        }

        /// <summary>
        /// 根据市场mic获取市场信息
        /// </summary>
        /// <param name="mic"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static H5SdkMarketInfo GetMarketInfoByMic(string mic)
        {
            // Starts from a new instance, so a mic missing from the map still returns an object
            // that is not null, and the callers' divisions keep working.
            H5SdkMarketInfo info = new H5SdkMarketInfo();//市场信息
            // Throws if marketInfoDictionary is still null, which means QueryAllMarketInfo must be
            // called before any lookup.
            if (marketInfoDictionary.ContainsKey(mic))
            {
                info = marketInfoDictionary[mic];
            }
            else
            {
                //Map中不包含该mic数据，日志记录
                LogHelper.LogInfo(string.Format("进程id：{0} 获取市场信息，无该Map数据,市场mic：{1} 市场数据数量：{2}", processId, mic, marketInfoDictionary.Count));
            }

            // A PriceScale of 0, from a missing entry or from the server, is replaced with 1. The
            // callers divide doubles by it, and a 0 would turn every price into Infinity or NaN.
            // With 1, raw values pass through unscaled.
            if (info.PriceScale == 0)
            {
                info.PriceScale = 1;
            }
            return info;
        }

    }







}
