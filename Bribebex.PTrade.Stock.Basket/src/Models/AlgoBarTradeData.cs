/*
 * Turns pushed algorithmic-trading packets into application events for each account in
 * MultiAccountService's MultiSecuUsers and MultiCreUsers lists. The constructor reads one config
 * flag, starts a background consumer over a blocking queue, and subscribes each account's MC2
 * subscriber to four topics. It repeats the account diff whenever the account set changes or an
 * auto-login occurs. OnAlgoMessagesPublished dispatches each packet by topic name. Entrust, deal
 * and task-status packets are unpacked and published at once, while scheme summaries are queued
 * for the consumer. The consumer fills in stock code, market and direction from a cache, or from a
 * query on a cache miss, before publishing. Dispose detaches the account-change handlers and the
 * publish handler from each tracked account.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.Debug;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.Models
{
    /// <summary>
    /// 通过推送获得的算法交易数据，包括方案下单统计、订阅消息、委托查询等
    /// </summary>
    public class AlgoBarTradeData
    {
        /// <summary>
        /// Read once in the constructor, with false as the fallback passed to CastTo. When true,
        /// QuerySchemeInsInfos sends a second query with the Margin exchange type and appends its
        /// results.
        /// </summary>
        private bool _IsGetAlgoSpeedQry;//柜台是否有算法实例查询速度汇总协议
        private Global _Global;
        /// <summary>
        /// Filled only by HandleSchemeSumReturn with every instance a query returns, not just the
        /// one asked for. TryAdd keeps the first entry seen for a code, and the shown code never
        /// removes entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, QuerySchemeInsInfoResponse> _AlgoInstanceInfoDic; //算法实例合约方向等属性查询的cache, SchemeInsCode作为Key
        /// <summary>
        /// The MC2 callback is the producer and the single task started in the constructor is the
        /// consumer, so a slow instance query does not run on the callback thread.
        /// </summary>
        private readonly BlockingCollection<AlgoBarSchemSumReturn> _SchemSumReturns; //方案下单统计缓存队列
        /// <summary>
        /// Holds the accounts that currently carry OnAlgoMessagesPublished. It is the "before" side
        /// of the diff in MultiSecuMultiCreUsers, the list Dispose detaches from, and where
        /// HandleSchemeSumReturn finds the user for a fund account.
        /// </summary>
        private ConcurrentBag<IUser> _MultiSecuMultiCreUserSet; //多账户的账户列表
        /// <summary>
        /// Used only to build OpStation for instance queries.
        /// </summary>
        private int _toolMenuId;
        private IEventAggregator eventAgg;

        /// <summary>
        /// 消息事件管理
        /// </summary>
        private IEventAggregator EventAgg
        {
            get { return eventAgg; }
            set { eventAgg = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="toolMenuId"></param>
        public AlgoBarTradeData(int toolMenuId)
        {
            _AlgoInstanceInfoDic = new ConcurrentDictionary<string, QuerySchemeInsInfoResponse>();
            _SchemSumReturns = new BlockingCollection<AlgoBarSchemSumReturn>();
            _MultiSecuMultiCreUserSet = new ConcurrentBag<IUser>();
            _toolMenuId = toolMenuId;
            _Global = (Global)IoC.Get<IGlobal>();
            EventAgg = IoC.Get<IEventAggregator>();

            // Must run before any summary is handled, because QuerySchemeInsInfos reads this flag
            // on every call.
            _IsGetAlgoSpeedQry = ObjectHelper.CastTo<bool>(_Global.SystemConfig.GetItem(PubConstant.SYSCfgKey.GET_ALGO_SPEED_QRY_FLAG).Value, false);

            //开启消费线程处理方案下单统计
            AlgoBarSchemeSumReturnConsumer();
            //获得所有账户，并订阅相关消息
            MultiSecuMultiCreUsers();

            //多账户事件
            MultiAccountService.Instance.OnMultiAccountChange += new MultiAccountService.OnMultiAccountDelegate(OnMultiAccountChange);
            // Auto-login reuses the same handler, so accounts that log in after construction are
            // also diffed and subscribed.
            MultiAccountService.Instance.OnAutoLogined += new MultiAccountService.OnAutoLoginedDelegate(OnMultiAccountChange);
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            //多账户事件取消注册
            MultiAccountService.Instance.OnMultiAccountChange -= new MultiAccountService.OnMultiAccountDelegate(OnMultiAccountChange);
            // Removal with a fresh delegate works because delegate equality compares target and
            // method, so these match the delegates added in the constructor.
            MultiAccountService.Instance.OnAutoLogined -= new MultiAccountService.OnAutoLoginedDelegate(OnMultiAccountChange);

            //取消订阅消息
            foreach (var acct in _MultiSecuMultiCreUserSet)
            {
                // The subscriber is looked up again from the pool per account. Only the handler is
                // detached here; no topic is unsubscribed.
                var mc2Subscriber = MC2SubscriberPool.Instance.GetMC2Subscriber((User)acct);
                mc2Subscriber.OnPublished -= new OnReceivedPubMsgEventHandler(OnAlgoMessagesPublished);
            }
        }

        /// <summary>
        /// 获得所有账户，并订阅相关消息
        /// </summary>
        private void MultiSecuMultiCreUsers()
        {
            // Built fresh on each call from the two account lists, so it always reflects the
            // service's current state.
            var multiAccts = new List<IUser>();
            multiAccts.AddRange(MultiAccountService.Instance.MultiSecuUsers);
            multiAccts.AddRange(MultiAccountService.Instance.MultiCreUsers);

            //订阅产品段号
            foreach (var acct in multiAccts)
            {
                // Only untracked accounts are subscribed, so an account present both before and
                // after keeps a single handler. Example: tracked {A,B}, current {B,C} subscribes
                // C, detaches A below, leaves B alone, and ends with {B,C}.
                if (!_MultiSecuMultiCreUserSet.Contains(acct))
                    SubscribeAlgoMessages(acct);
            }

            //取消已移除账户的消息处理
            foreach (var acct in _MultiSecuMultiCreUserSet)
            {
                // Containment here and above uses the default equality of the account objects. An
                // account missing from the current lists loses the handler, but its topic
                // subscriptions are left in place.
                if (!multiAccts.Contains(acct))
                {
                    var mc2Subscriber = MC2SubscriberPool.Instance.GetMC2Subscriber((User)acct);
                    mc2Subscriber.OnPublished -= new OnReceivedPubMsgEventHandler(OnAlgoMessagesPublished);
                }
            }

            // Replaced only after both loops, so both comparisons run against the previous set.
            _MultiSecuMultiCreUserSet = new ConcurrentBag<IUser>(multiAccts);
        }

        /// <summary>
        /// 启动线程
        /// </summary>
        private void AlgoBarSchemeSumReturnConsumer()
        {
            // GetConsumingEnumerable blocks while the queue is empty and yields items in arrival
            // order. The shown code never calls CompleteAdding, so this loop lives for the
            // process.
            Task.Run(() =>
            {
                foreach (var item in _SchemSumReturns.GetConsumingEnumerable())
                {
                    try
                    {
                        // A summary that hits the cache, or needs no query, is published before
                        // this call returns.
                        HandleSchemeSumReturn(item);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogException(ex);
                    }
                }
            });
        }

        /// <summary>
        /// 处理消息
        /// </summary>
        /// <param name="sumReturn"></param>
        private async void HandleSchemeSumReturn(AlgoBarSchemSumReturn sumReturn)
        {
            // Covers both the cache lookup and the query. On failure the summary is still
            // published below, carrying only the fields taken from the packet.
            try
            {
                // 1. 查询推送的算法方案实例内的合约代码四个字段，代码，市场，方向，现价
                if (_AlgoInstanceInfoDic.TryGetValue(sumReturn.SchemeInsCode, out QuerySchemeInsInfoResponse schemeInfoResp))
                {
                    // On a cache hit the three fields are copied and no query is made.
                    sumReturn.StockCode = schemeInfoResp.ReportCode;
                    sumReturn.ExchangeType = schemeInfoResp.MarketNo;
                    sumReturn.EntrustBs = schemeInfoResp.EntrustDirection;
                }
                else
                {
                    // The account is matched by FundAccount among the tracked accounts, and only a
                    // SecuUser is queried. A credit account or an unmatched one (null fails the is
                    // test) leaves the fields unset, and nothing is cached, so the next summary
                    // for it checks again.
                    var user = _MultiSecuMultiCreUserSet.FirstOrDefault(e => e.FundAccount == sumReturn.FundAccount);
                    if (user is SecuUser)
                    {
                        // This is the first await in an async void method. The consumer loop regains
                        // control here and takes the next queued item, so summaries needing a query
                        // can be published after later ones. Exceptions are caught and logged inside
                        // this method.
                        var schemeInsInfoResps = await QuerySchemeInsInfos(user as SecuUser, sumReturn.SchemeCode);
                        // The query returns every instance of the scheme, and only the one with
                        // this SchemeInsCode fills the summary. If none matches, the fields stay
                        // unset.
                        var schemeInfo = schemeInsInfoResps.FirstOrDefault(e => e.SchemeInsCode == sumReturn.SchemeInsCode);
                        if (schemeInfo != null)
                        {
                            sumReturn.StockCode = schemeInfo.ReportCode;
                            sumReturn.ExchangeType = schemeInfo.MarketNo;
                            sumReturn.EntrustBs = schemeInfo.EntrustDirection;
                        }

                        //加入cache，以后不用再查询
                        schemeInsInfoResps.ForEach(e => _AlgoInstanceInfoDic.TryAdd(e.SchemeInsCode, e));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }

            // Runs whether or not enrichment succeeded and sits outside the try, so a summary is
            // published once per dequeued item. The envelope repeats AssetProp and FundAccount
            // from the summary.
            EventAgg.GetEvent<PubSubEvent<AlgoBarSumReturnMessage>>().Publish(new AlgoBarSumReturnMessage
            {
                SchemSumReturn = sumReturn,
                AssetProp = sumReturn.AssetProp,
                FundAccount = sumReturn.FundAccount
            });
        }

        /// <summary>
        /// 查询方案实例列表
        /// </summary>
        /// <param name="secuUser"></param>
        /// <param name="schemeCode"></param>
        /// <returns></returns>
        private async Task<List<QuerySchemeInsInfoResponse>> QuerySchemeInsInfos(SecuUser secuUser, long schemeCode)
        {
            // Collects results from one or two queries. A reply with HasError adds nothing and is
            // not logged, so a failed query yields an empty or partial list instead of an
            // exception.
            var resps = new List<QuerySchemeInsInfoResponse>();
            var req = new QuerySchemeInsInfoRequest(secuUser);
            req.OpStation = TradeHelper.GetOpStationWithEntrustExtra(_toolMenuId, secuUser);
            // The first query always uses the SH exchange type.
            req.ExchangeType = PubConstant.ExchangeType.SH;
            req.SchemeCode = schemeCode;
            // The cast requires the account's Api to be a PTradeApi. Otherwise it throws
            // InvalidCastException, which the try in HandleSchemeSumReturn catches and logs.
            var reply = await ((PTradeApi)secuUser.Api).QuerySchemeInsInfos(req);
            if (!reply.HasError)
                resps.AddRange(reply.Result);

            if (_IsGetAlgoSpeedQry)
            {
                // The same request object is reused with only ExchangeType changed. An instance
                // returned by both queries appears twice, and the caller's TryAdd keeps the SH
                // copy because it comes first.
                req.ExchangeType = PubConstant.ExchangeType.Margin;
                reply = await ((PTradeApi)secuUser.Api).QuerySchemeInsInfos(req);
                if (!reply.HasError)
                    resps.AddRange(reply.Result);
            }

            return resps;
        }

        /// <summary>
        /// 订阅算法相关消息
        /// </summary>
        /// <param name="acct"></param>
        private void SubscribeAlgoMessages(IUser acct)
        {
            // The outer try guards the pool lookup and handler attach. Each topic has its own try,
            // so a failure on one topic is logged and shown as an error, and the remaining topics
            // are still attempted.
            try
            {
                MC2Subscriber subscriber = MC2SubscriberPool.Instance.GetMC2Subscriber((User)acct);
                // Attached once per call, and MultiSecuMultiCreUsers calls this only for untracked
                // accounts, so handlers do not stack.
                subscriber.OnPublished += new OnReceivedPubMsgEventHandler(OnAlgoMessagesPublished);

                //方案成交统计
                string topicName = SettingService.Read<string>(AlgoBarConstant.SettingKeys.MC2_TOPICNAME_ALGO_SCHEMEDEALSUMMARY);
                try
                {
                    var parameter = new MC2SubscribeParameter();
                    // The topic name must equal the one OnAlgoMessagesPublished reads from the
                    // same setting key, because dispatch is by topic name alone. The filters
                    // restrict pushes to this account's fund account and asset prop.
                    parameter.TopicName = topicName;
                    parameter.SetFilter("fund_account", acct.FundAccount);
                    parameter.SetFilter("asset_prop", acct.AssetProp.ToString());
                    subscriber.Subscribe(parameter, 10000);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    Notification.Error($"订阅主题失败，原因：{ex.Message}");
                }

                //委托统计
                topicName = SettingService.Read<string>(AlgoBarConstant.SettingKeys.MC2_TOPICNAME_ALGO_ENTRUST);
                try
                {
                    // Same filters for the entrust topic; it is handled by the second branch of
                    // OnAlgoMessagesPublished.
                    var parameter = new MC2SubscribeParameter();
                    parameter.TopicName = topicName;
                    parameter.SetFilter("fund_account", acct.FundAccount);
                    parameter.SetFilter("asset_prop", acct.AssetProp.ToString());
                    subscriber.Subscribe(parameter, 10000);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    Notification.Error($"订阅主题失败，原因：{ex.Message}");
                }

                //成交统计
                topicName = SettingService.Read<string>(AlgoBarConstant.SettingKeys.MC2_TOPICNAME_ALGO_DEALINFO);
                try
                {
                    // Same filters for the deal topic; it is handled by the third branch of
                    // OnAlgoMessagesPublished.
                    var parameter = new MC2SubscribeParameter();
                    parameter.TopicName = topicName;
                    parameter.SetFilter("fund_account", acct.FundAccount);
                    parameter.SetFilter("asset_prop", acct.AssetProp.ToString());
                    subscriber.Subscribe(parameter, 10000);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    Notification.Error($"订阅主题失败，原因：{ex.Message}");
                }

                //算法任务状态消息
                topicName = SettingService.Read<string>(AlgoBarConstant.SettingKeys.MC2_TOPICNAME_ALGO_TASK_CHANGED);
                try
                {
                    // Same filters for the task-status topic; it is handled by the last branch of
                    // OnAlgoMessagesPublished.
                    var parameter = new MC2SubscribeParameter();
                    parameter.TopicName = topicName;
                    parameter.SetFilter("fund_account", acct.FundAccount);
                    parameter.SetFilter("asset_prop", acct.AssetProp.ToString());
                    subscriber.Subscribe(parameter, 10000);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    Notification.Error($"订阅主题失败，原因：{ex.Message}");
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"订阅算法交易消息失败，原因：{ex.Message}");
            }
        }

        /// <summary>
        /// 处理订阅消息回调函数
        /// </summary>
        /// <param name="timeout"></param>
        /// <param name="pubMsg"></param>
        /// <param name="recvData"></param>
        private void OnAlgoMessagesPublished(int timeout, byte[] pubMsg, SubscribeRecvData recvData)
        {
            // One handler serves every account's subscriber, and the account is known only from
            // fields inside the packet. The setting is reread for each comparison, and a topic
            // matching none of the four is ignored.
            var topicName = recvData.TopicName;

            //方案成交统计
            if (topicName == SettingService.Read<string>(AlgoBarConstant.SettingKeys.MC2_TOPICNAME_ALGO_SCHEMEDEALSUMMARY))
            {
                // Each branch forwards the raw packet to DebugHelper with its own code before
                // unpacking.
                DebugHelper.SendT2Return(pubMsg, 3600031);

                var unpacker = UcfContext.T2.GetT2UnPacker(pubMsg);
                // For an empty packet nothing is queued. The release after the if runs on both
                // paths.
                if (!unpacker.IsEmpty)
                {
                    // Missing fields fall back to zero, empty string, '\0' status or AssetProp
                    // '0'. StockCode, ExchangeType and EntrustBs are not in the packet and are
                    // filled in by HandleSchemeSumReturn.
                    var schemeSummary = new AlgoBarSchemSumReturn
                    {
                        AlgoStatus = unpacker.GetChar("algo_status", '\0'),
                        DealAmount = unpacker.GetInt("deal_amount", 0),
                        DealAvgPrice = unpacker.GetDouble("deal_avg_price", R.D0),
                        DealBalance = unpacker.GetDouble("deal_balance", R.D0),
                        EntrustAmount = unpacker.GetInt("entrust_amount", 0),
                        EntrustBalance = unpacker.GetDouble("entrust_balance", R.D0),
                        InsAmount = unpacker.GetInt("ins_amount", 0),
                        InsBalance = unpacker.GetDouble("ins_balance", R.D0),
                        SchemeCode = unpacker.GetInt64("scheme_code", 0),
                        SchemeInsCode = unpacker.GetStr("scheme_ins_code", R.EMP),
                        StrategyId = unpacker.GetStr("strategy_id", R.EMP),
                        StrategyProviderId = unpacker.GetStr("strategy_provider_id", R.EMP),
                        EntrustAvgPrice = unpacker.GetDouble("entrust_avg_price", R.D0),
                        FundAccount = unpacker.GetStr(AlgoBarConstant.PackerKeys.FUND_ACCOUNT, R.EMP),
                        AssetProp = unpacker.GetChar(AlgoBarConstant.PackerKeys.ASSET_PROP, '0')
                    };
                    LogHelper.LogInfo(JsonConvert.SerializeObject(schemeSummary), "方案实例统计结果");
                    // Queued instead of published, so the instance query runs on the consumer task
                    // and not on this callback.
                    _SchemSumReturns.Add(schemeSummary);
                }
                UcfContext.T2.ReleaseT2UnPacker(unpacker);
            }
            //委托统计
            else if (topicName == SettingService.Read<string>(AlgoBarConstant.SettingKeys.MC2_TOPICNAME_ALGO_ENTRUST))
            {
                DebugHelper.SendT2Return(pubMsg, 3600032);

                var unpacker = UcfContext.T2.GetT2UnPacker(pubMsg);
                if (!unpacker.IsEmpty)
                {
                    // EntrustProp and EntrustType are fixed values and are not read from the
                    // packet.
                    var entrustInfo = new EntrustQryResponse
                    {
                        EntrustNo = unpacker.GetStr("entrust_no", R.EMP),
                        StockCode = unpacker.GetStr("stock_code", R.EMP),
                        EntrustStatus = unpacker.GetChar("entrust_status", ' '),
                        EntrustProp = PubConstant.EntrustProp.MY,
                        EntrustType = '0',
                        ExchangeType = unpacker.GetStr("exchange_type", R.EMP),
                        EntrustDirection = unpacker.GetStr("entrust_direction", R.EMP),
                        InitDate = unpacker.GetInt("init_date", 0),
                        EntrustTime = unpacker.GetInt("entrust_time", 0),
                        EntrustPrice = unpacker.GetDouble("entrust_price", R.D0),
                        EntrustAmount = unpacker.GetInt("entrust_amount", 0),
                        FundAccount = unpacker.GetStr(AlgoBarConstant.PackerKeys.FUND_ACCOUNT, R.EMP),
                        AssetProp = unpacker.GetChar(AlgoBarConstant.PackerKeys.ASSET_PROP, '0'),
                        SchemeCode = unpacker.GetStr("scheme_code", R.EMP)
                    };
                    // When entrust_no is absent or empty, child_order_no is used instead.
                    if (string.IsNullOrEmpty(entrustInfo.EntrustNo))
                    {
                        entrustInfo.EntrustNo = unpacker.GetStr("child_order_no", R.EMP);
                    }
                    // The exchange type is appended as a suffix: entrust_no "5001" with
                    // exchange_type "2" becomes "5001.2". A missing exchange type leaves a
                    // trailing dot, as in "5001.".
                    entrustInfo.EntrustNo = $"{entrustInfo.EntrustNo}.{entrustInfo.ExchangeType}";
                    LogHelper.LogInfo(JsonConvert.SerializeObject(entrustInfo), "算法交易委托回报消息");
                    EventAgg.GetEvent<PubSubEvent<AlgoBarEntrustReturnMessage>>().Publish(new AlgoBarEntrustReturnMessage
                    {
                        EntrustInfo = entrustInfo,
                        AssetProp = entrustInfo.AssetProp,
                        FundAccount = entrustInfo.FundAccount
                    });
                }
                UcfContext.T2.ReleaseT2UnPacker(unpacker);
            }
            //成交统计
            else if (topicName == SettingService.Read<string>(AlgoBarConstant.SettingKeys.MC2_TOPICNAME_ALGO_DEALINFO))
            {
                DebugHelper.SendT2Return(pubMsg, 3600033);

                var unpacker = UcfContext.T2.GetT2UnPacker(pubMsg);
                if (!unpacker.IsEmpty)
                {
                    // RealType, RealStatus, EntrustProp and EntrustType are fixed values; the rest
                    // comes from the packet.
                    var dealInfo = new DealReturn
                    {
                        BusinessId = unpacker.GetStr("business_id", R.EMP),
                        EntrustNo = unpacker.GetStr("entrust_no", R.EMP),
                        StockCode = unpacker.GetStr("stock_code", R.EMP),
                        EntrustProp = PubConstant.EntrustProp.MY,
                        EntrustType = '0',
                        ExchangeType = unpacker.GetStr("exchange_type", R.EMP),
                        EntrustBS = unpacker.GetChar("entrust_bs", ' '),
                        InitDate = unpacker.GetInt("init_date", 0),
                        BusinessTime = unpacker.GetInt("business_time", 0),
                        BusinessAmount = unpacker.GetInt("business_amount", 0),
                        BusinessPrice = unpacker.GetDouble("business_price", R.D0),
                        BusinessBalance = unpacker.GetDouble("business_balance", R.D0),
                        FundAccount = unpacker.GetStr(AlgoBarConstant.PackerKeys.FUND_ACCOUNT, R.EMP),
                        AssetProp = unpacker.GetChar(AlgoBarConstant.PackerKeys.ASSET_PROP, '0'),
                        RealType = '0',
                        RealStatus = '0',
                        SchemeCode = unpacker.GetStr("scheme_code", R.EMP)
                    };
                    if (string.IsNullOrEmpty(dealInfo.EntrustNo))
                    {
                        dealInfo.EntrustNo = unpacker.GetStr("child_order_no", R.EMP);
                    }
                    // Built the same way as the entrust number in the entrust branch: fall back to
                    // child_order_no, then add ".exchange_type".
                    dealInfo.EntrustNo = $"{dealInfo.EntrustNo}.{dealInfo.ExchangeType}";
                    LogHelper.LogInfo(JsonConvert.SerializeObject(dealInfo), "算法交易成交回报消息");
                    // Published as a general NotifyMessage tagged AlgoDealReturn, not as an
                    // algo-specific message type. The envelope carries AssetProp but not
                    // FundAccount, which remains inside dealInfo.
                    EventAgg.GetEvent<PubSubEvent<NotifyMessage>>().Publish(new NotifyMessage
                    {
                        Message = dealInfo,
                        AssetProp = dealInfo.AssetProp,
                        NotificationType = NotificationType.AlgoDealReturn
                    });
                }
                UcfContext.T2.ReleaseT2UnPacker(unpacker);
            }
            //算法任务状态消息
            else if (topicName == SettingService.Read<string>(AlgoBarConstant.SettingKeys.MC2_TOPICNAME_ALGO_TASK_CHANGED))
            {
                DebugHelper.SendT2Return(pubMsg, 3600034);

                var unpacker = UcfContext.T2.GetT2UnPacker(pubMsg);
                if (!unpacker.IsEmpty)
                {
                    var rtn = new AlgoBarStatusMessage
                    {
                        FundAccount = unpacker.GetStr(AlgoBarConstant.PackerKeys.FUND_ACCOUNT, R.EMP),
                        AssetProp = unpacker.GetChar(AlgoBarConstant.PackerKeys.ASSET_PROP, '0'),
                        SchemeCode = unpacker.GetStr("scheme_code", R.EMP),
                        SchemeStatus = unpacker.GetChar("scheme_status", '\0'),
                        SchemeInsCode = unpacker.GetStr("scheme_ins_code", R.EMP)
                    };
                    // Only packets without a scheme instance code are logged and published.
                    // Packets for a single instance are unpacked and then dropped.
                    if (string.IsNullOrEmpty(rtn.SchemeInsCode))
                    {
                        LogHelper.LogInfo(JsonConvert.SerializeObject(rtn), "算法交易状态全摘要消息");
                        EventAgg.GetEvent<PubSubEvent<AlgoBarStatusMessage>>().Publish(rtn);
                    }
                }
                UcfContext.T2.ReleaseT2UnPacker(unpacker);
            }
        }

        /// <summary>
        /// 多账户事件
        /// </summary>
        private void OnMultiAccountChange()
        {
            // Reruns the subscribe/detach diff against the service's current account lists.
            MultiSecuMultiCreUsers();
        }
    }
}
