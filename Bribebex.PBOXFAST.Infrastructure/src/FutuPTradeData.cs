/*
 * Loads futures account data for one user by running balance, holding, entrust and deal queries
 * once per asset entry of the securities user's trade data, merging the per-asset replies and
 * replacing the shared observable collections with the result. Contract codes are cached in a
 * static list on FutuTradeData and supply the multiplier used to turn summed cost values into
 * per-unit prices. After the initial queries, entrust and deal pushes arrive through one
 * subscriber filtered by fund account; each parsed message is queued in the inherited
 * entrustReturns or dealReturns collection, and an event is published. HandleEntrustReturn merges
 * a pushed entrust into EntrustInfos and EntrustDictionary. Code that touches both entrust and
 * deal collections takes EntrustLocker before DealLocker.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using Bribebex.WPF.Controls;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class FutuPTradeData : FutuUFTTradeData
    {
        /// <summary>
        /// Securities user taken from the global container at construction; its
        /// TradeData.AmAssetInfos list decides which accounts every query loop visits.
        /// </summary>
        private SecuUser _secuInfo;

        #region 构造函数

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="user">用户</param>
        public FutuPTradeData(FutuUser user) : base(user)
        {
            _secuInfo = (SecuUser)IoC.Get<IGlobal>().SecuUser;
        }

        /// <summary>
        /// Empty override, so registration does nothing for this variant.
        /// </summary>
        protected override void OnRegister()
        {
        }

        public override void InitData()
        {
            InitContractCode();
            // Each StartRefresh call only queues a Task.Run and returns at once, so the four
            // queries overlap with each other and with Subscribe and finish in any order.
            StartRefreshBalance();
            StartRefreshHold();
            StartRefreshEntrust();
            StartRefreshDeal();
            HandleReturnCocurrent();
            Subscribe();
            StartRefreshTimer();
        }

        public override async Task QueryContractCode()
        {
            // The contract list is static and shared, so only the first caller with an empty cache
            // sends the query; later callers return at once.
            if (FutuTradeData.ContractCodes == null
                     || FutuTradeData.ContractCodes.Count == 0)
            {
                var reply = new Reply<FutuQryContractCodeResponse>();
                var commInfo = ((Global)IoC.Get<IGlobal>()).UserConfig.GetItem("CommInfo");
                // Without the CommInfo configuration item the method returns before querying and
                // leaves the cache as it was.
                if (commInfo == null)
                {
                    UcfContext.LogError("服务端推送的CommInfo.xml为空，请排查！");
                    return;
                }
                
                // First with a predicate throws if no asset entry is marked IsDefault, so one
                // default entry must exist before this runs.
                var assetInfo = _secuInfo.TradeData.AmAssetInfos.First(r => r.IsDefault);
                var request = new FutuQryContractCodeRequest(User); 
                request.AccountCode = assetInfo.AccountCode;
                request.AssetNo = assetInfo.AssetNo;
                var replies = await User.Api.QueryContractCode(request);
                if (!replies.HasError)
                {
                    reply.Result.AddRange(replies.Result);
                }
                else
                {
                    UcfContext.LogError($"查询合约代码失败！\r\nReply ErrorInfo：{replies.ErrorInfo}");
                }
               

                // On a failed query the empty list is still stored, and because its Count is 0 the
                // next call queries again.
                FutuTradeData.ContractCodes = reply.Result;
            }
        }

        /// <summary>
        /// 查询账户信息
        /// </summary>
        /// <returns></returns>
        public override async Task<Reply> QueryBalanceInfo()
        {
            // Requests go out one asset at a time; a failed asset is logged and skipped, so the
            // combined reply may hold partial results and carries no error of its own.
            var reply = new Reply<FutuQryBalanceResponse>();
            
            foreach (var item in _secuInfo.TradeData.AmAssetInfos)
            {
                var request = new FutuQryBalanceRequest(User);
                request.AccountCode = item.AccountCode;
                request.AssetNo = item.AssetNo;
                var reply2 = await User.Api.QueryBalance(request);
                if (!reply2.HasError)
                {
                    reply.Result.AddRange(reply2.Result);
                }
                else
                {
                    UcfContext.LogError($"查询账户信息失败！\r\nReply ErrorInfo：{reply2.ErrorInfo}");
                }
            }

            // Balances are replaced and the update message published only when at least one row
            // came back; a round where all assets fail or return nothing keeps the previous data.
            if (reply.Result.Count > 0)
            {
                BalanceInfos = new ObservableCollection<FutuQryBalanceResponse>(reply.Result);
               EventAggregator.GetEvent<PubSubEvent<BalanceUpdateMessage>>().Publish(new BalanceUpdateMessage { FundAccount = User.FundAccount });
            }

            return reply;
        }

        /// <summary>
        /// 查询持仓信息
        /// </summary>
        /// <returns></returns>
        public override async Task<Reply> QueryHoldInfo()
        {
            var reply = new Reply<FutuQryHoldResponse>();

            foreach (var item in _secuInfo.TradeData.AmAssetInfos)
            {
                var request = new FutuQryHoldRequest(User);
                request.AccountCode = item.AccountCode;
                request.AssetNo = item.AssetNo;
                var reply2 = await User.Api.QueryHold(request);
                if (!reply2.HasError)
                {
                    reply.Result.AddRange(reply2.Result);
                }
                else
                {
                    UcfContext.LogError($"查询持仓信息失败！\r\nReply ErrorInfo：{reply2.ErrorInfo}");
                }
            }

          
            
            if (reply.Result.Count > 0)
            {
                //聚合
                var hl = reply.Result.GroupBy(h => new { h.HSFlag, h.ContractCode, h.EntrustBS, h.HedgeType, h.ExchangeType, h.AccountCode }).Select(g => new FutuQryHoldResponse
                {
                    HSFlag = g.Key.HSFlag,
                    ContractCode = g.Key.ContractCode,
                    EntrustBS = g.Key.EntrustBS,
                    HedgeType = g.Key.HedgeType,
                    ExchangeType = g.Key.ExchangeType,
                    AccountCode = g.Key.AccountCode,
                    HoldAmount = g.Sum(i => i.HoldAmount),
                    TodayHoldAmount = g.Sum(i => i.TodayHoldAmount),
                    OldHoldAmount = g.Sum(i => i.OldHoldAmount),
                    EnableAmount = g.Sum(i => i.EnableAmount),
                    TodayEnableAmount = g.Sum(i => i.TodayEnableAmount),
                    OldEnableAmount = g.Sum(i => i.OldEnableAmount),
                    OpenPrice = g.Sum(i => i.OpenPrice),
                    PositionPrice = g.Sum(i => i.PositionPrice),
                    Margin = g.Sum(i => i.Margin),
                    HoldProfit = g.Sum(i => i.HoldProfit),
                }).ToList();
                
                foreach (var hold in hl)
                {
                    var code = FutuTradeData.ContractCodes.FirstOrDefault(c => c.ContractCode == hold.ContractCode);
                    
                    // Division is skipped for contracts missing from the cache or with zero
                    // HoldAmount, leaving the summed value in place. Example: summed OpenPrice
                    // 50000, HoldAmount 2, Multiplier 10 gives 50000 / (10 × 2) = 2500.
                    if (code != null && hold.HoldAmount > 0)
                    {
                        hold.OpenPrice = hold.OpenPrice / (code.Multiplier * hold.HoldAmount);
                        hold.PositionPrice = hold.PositionPrice / (code.Multiplier * hold.HoldAmount);
                    }
                }
                    
                // HoldInfos gets the aggregated rows, while the returned reply still holds the raw
                // per-asset rows.
                HoldInfos = new ObservableCollection<FutuQryHoldResponse>(hl);
                EventAggregator.GetEvent<PubSubEvent<HoldUpdateMessage>>().Publish(new HoldUpdateMessage { FundAccount = User.FundAccount });
            }
            
            return reply;
        }

        /// <summary>
        /// 查询委托信息
        /// </summary>
        /// <returns></returns>
        public override async Task<Reply> QueryEntrustInfo()
        {
            var reply = new Reply<FutuQryEntrustResponse>();

            foreach (var item in _secuInfo.TradeData.AmAssetInfos)
            {
                var request = new FutuQryEntrustRequest(User);
                request.AccountCode = item.AccountCode;
                request.AssetNo = item.AssetNo;
                var reply2 = await User.Api.QueryEntrust(request);
                if (!reply2.HasError)
                {
                    reply.Result.AddRange(reply2.Result);
                }
                else
                {
                    UcfContext.LogError($"查询委托信息失败！\r\nReply ErrorInfo：{reply2.ErrorInfo}");
                }
            }
            

            if (reply.Result.Count > 0)
            {
                // EntrustLocker is taken before DealLocker, the same order QueryDealInfo uses, so
                // the two methods cannot each hold one lock while waiting for the other.
                lock (EntrustLocker)
                {
                    // Newest first, ordered by the EntrustTime string; HandleEntrustReturn inserts
                    // new entrusts at index 0 to keep that order.
                    EntrustInfos = new ObservableCollection<FutuQryEntrustResponse>(reply.Result.OrderByDescending(e => e.EntrustTime));

                    lock (DealLocker)
                    {
                        //计算每一笔委托的成交均价
                        foreach (var entrust in EntrustInfos)
                        {
                            // CalcDealAvgPrice reads DealInfos, which is why DealLocker is held
                            // here.
                            CalcDealAvgPrice(entrust);
                        }
                    }
                }
            }

            return reply;
        }

        /// <summary>
        /// 查询成交信息
        /// </summary>
        /// <returns></returns>
        public override async Task<Reply> QueryDealInfo()
        {
            var reply = new Reply<FutuQryDealResponse>();

            foreach (var item in _secuInfo.TradeData.AmAssetInfos)
            {
                var request = new FutuQryDealRequest(User);
                request.AccountCode = item.AccountCode;
                request.AssetNo = item.AssetNo;
                var reply2 = await User.Api.QueryDeal(request);
                if (!reply2.HasError)
                {
                    reply.Result.AddRange(reply2.Result);
                }
                else
                {
                    UcfContext.LogError($"查询成交信息失败！\r\nReply ErrorInfo：{reply2.ErrorInfo}");
                }
            }
            

            if (reply.Result.Count > 0)
            {
                lock (EntrustLocker)
                lock (DealLocker)
                {
                    // After the deal list is replaced, every entrust's average is recomputed,
                    // because deals may load after the entrust query has already run.
                    DealInfos = new ObservableCollection<FutuQryDealResponse>(reply.Result);

                    //计算每一笔委托的成交均价
                    foreach (var entrust in EntrustInfos)
                    {
                        CalcDealAvgPrice(entrust);
                    }
                   
                }
            
            }
        
            return reply;
        }

        /// <summary>
        /// 订阅消息
        /// </summary>
        protected override void Subscribe()
        {
            try
            {
                //订阅消息
                var user = User;
                // One pooled subscriber serves both topics. The handler is attached before any
                // topic is subscribed, and each topic has its own try block, so one failed topic
                // does not stop the other.
                var sub = MC2SubscriberPool.Instance.GetMC2Subscriber(user);
                sub.OnPublished += OnPublished;

                //订阅委托主题
                SubscribeEntrustTopic(sub);

                //订阅成交主题
                SubscribeDealTopic(sub);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"订阅系统消息失败！\r\n{ex.Message}");
            }
        }

        /// <summary>
        /// 订阅委托主题
        /// </summary>
        /// <param name="sub"></param>
        private void SubscribeEntrustTopic(IMC2Subscriber sub)
        {
            // The topic name comes from settings and is read again in OnPublished to route
            // messages; the fund-account filter limits delivery to this user's messages.
            var topicName = SettingService.Read<string>("FutuEntrustTopicName");
            try
            {
                var argSub = new MC2SubscribeParameter();
                argSub.TopicName = topicName;
                argSub.SetFilter("资金账户", User.FundAccount);
                sub.Subscribe(argSub, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"订阅系统消息失败！\r\n{ex.Message}");
            }
        }

        /// <summary>
        /// 订阅成交主题
        /// </summary>
        /// <param name="sub"></param>
        private void SubscribeDealTopic(IMC2Subscriber sub)
        {
            var topicName = SettingService.Read<string>("FutuDealTopicName");
            try
            {
                var argSub = new MC2SubscribeParameter();
                argSub.TopicName = topicName;
                argSub.SetFilter("资金账户", User.FundAccount);
                sub.Subscribe(argSub, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"订阅系统消息失败！\r\n{ex.Message}");
            }
        }

        #endregion

        #region 事件处理

        /// <summary>
        /// 订阅消息回调
        /// </summary>
        /// <param name="funcNo">功能号</param>
        /// <param name="buf">消息内容</param>
        /// <param name="arg">消息参数</param>
        private void OnPublished(int funcNo, byte[] buf, SubscribeRecvData arg)
        {
            // Messages whose topic matches neither configured name are ignored.
            var topicName = arg.TopicName;
            //委托消息
            if (topicName == SettingService.Read<string>("FutuEntrustTopicName"))
            {
                HandleEntrustMessage(buf);
            }
            //成交消息
            else if (topicName == SettingService.Read<string>("FutuDealTopicName"))
            {
                HandleDealMessage(buf);
            }
        }

        /// <summary>
        /// 处理委托消息
        /// </summary>
        /// <param name="buf"></param>
        private void HandleEntrustMessage(byte[] buf)
        {
            // Buffers that the API cannot parse come back null and are dropped without logging.
            var res = User.Api.OnEntrustReturn(buf);
            if (res != null)
            {
                UcfContext.LogInfo(JsonConvert.SerializeObject(res), "委托回报");
                
                // The return is queued for later processing, while the UI event is published at
                // once with the raw return.
                entrustReturns.Add(res);
                 
                
               EventAggregator.GetEvent<PubSubEvent<EntrustReturnMessage>>().Publish(new EntrustReturnMessage { EntrustReturn = res, EntrustReturnType = NotificationType.Futu });
            }
        }

        protected override void HandleEntrustReturn(FutuQryEntrustResponse ret)
        {
            //查找本地委托信息
            FutuQryEntrustResponse entrust = null;
            // A known entrust is merged in place while the lock is held; an unknown one is
            // inserted at the top through the UI thread, because the collection is an
            // ObservableCollection.
            lock (EntrustLocker)
            {
                entrust = EntrustInfos.FirstOrDefault(e => e.EntrustNo == ret.EntrustNo);
                if (entrust == null)
                {
                    Execute.OnUIThread(() => EntrustInfos.Insert(0, ret));
                }
                else
                {
                    //更新本地委托信息
                    UpdateEntrust(entrust, ret);
                }
            }

            if (entrust == null)
            {
                // For a new entrust the pushed object itself becomes the tracked instance in the
                // dictionary and the event.
                entrust = ret;
            }

            //替换
            EntrustDictionary.AddOrUpdate(entrust.EntrustNo, entrust, (key, oldValue) =>
            {
                // An existing entry keeps its RequestId, so the link between the request and the
                // entrust number survives the replacement.
                entrust.RequestId = oldValue.RequestId;
                return entrust;
            });

            EventAggregator.GetEvent<PubSubEvent<FutuEntrustUpdateMessage>>().Publish(new FutuEntrustUpdateMessage { EntrustInfo = entrust, AssetProp = User.AssetProp });
            // Flags that local entrust data changed since the flag was last cleared.
            NeedUpdate = true;
        }

        /// <summary>
        /// 处理成交消息
        /// </summary>
        /// <param name="buf"></param>
        private void HandleDealMessage(byte[] buf)
        {
            var res = User.Api.OnDealReturn(buf);
            if (res != null)
            {
                UcfContext.LogInfo(JsonConvert.SerializeObject(res), "成交回报");

                dealReturns.Add(res);
   

                EventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Publish(new NotifyMessage { Message = res, NotificationType = NotificationType.Futu, AssetProp = User.AssetProp });
            }
        }

        #endregion

        #region 辅助函数

        /// <summary>
        /// 更新委托信息
        /// </summary>
        /// <param name="oldEntrust"></param>
        /// <param name="newEntrust"></param>
        private void UpdateEntrust(FutuQryEntrustResponse oldEntrust, FutuQryEntrustResponse newEntrust)
        {
            // Statuses 5, 6, 8 and 9 freeze the entrust, so later returns cannot change it.
            if (oldEntrust.EntrustStatus == '5' || oldEntrust.EntrustStatus == '6' || oldEntrust.EntrustStatus == '8' || oldEntrust.EntrustStatus == '9')
            {
                return;
            }

            //委托状态
            if (((newEntrust.EntrustStatus > oldEntrust.EntrustStatus) || (oldEntrust.EntrustStatus == '7' && newEntrust.EntrustStatus == '4') ||
                    (oldEntrust.EntrustStatus == '7' && newEntrust.EntrustStatus == '5')))
            {
                // Status codes are chars compared by value, so status only moves forward, e.g. '2'
                // to '4' is taken but '4' to '2' is not; the exceptions are 7 moving to 4 or 5.
                oldEntrust.EntrustStatus = newEntrust.EntrustStatus;
            }

            //成交量（成交量以最新的为准，因为成交回报将会更新本地持有委托的成交量，但是不会持久更新到委托中）
            if (newEntrust.BusinessAmount > oldEntrust.BusinessAmount)
            {
                // Filled amount only grows, so an older or out-of-order return cannot lower it.
                oldEntrust.BusinessAmount = newEntrust.BusinessAmount;
            }

            if (oldEntrust.EntrustStatus == '5' || oldEntrust.EntrustStatus == '6')
            {
                // Once the status is 5 or 6, the unfilled remainder counts as withdrawn, e.g. 10
                // entrusted with 3 filled gives WithdrawAmount 7.
                oldEntrust.WithdrawAmount = oldEntrust.EntrustAmount - oldEntrust.BusinessAmount;
            }
            else
            {
                //委托时间
                if (!string.IsNullOrEmpty(newEntrust.EntrustTime))
                {
                    // An empty time in the return keeps the existing time; the price is always
                    // overwritten.
                    oldEntrust.EntrustTime = newEntrust.EntrustTime;
                }

                //委托价格
                oldEntrust.EntrustPrice = newEntrust.EntrustPrice;
            }
        }

        /// <summary>
        /// 计算均价
        /// </summary>
        /// <param name="entrust"></param>
        private void CalcDealAvgPrice(FutuQryEntrustResponse entrust)
        {
            try
            {
                // A deferred query over DealInfos, run again by Count and by each Sum.
                var deals = DealInfos.Where(d => d.EntrustNo == entrust.EntrustNo);
                if (deals.Count() > 0)
                {
                    var code = FutuTradeData.ContractCodes.FirstOrDefault(c => c.ContractCode == entrust.ContractCode);
                    if (code != null)
                    {
                        var total = deals.Sum(d => d.BusinessAmount);
                        entrust.BusinessBalance = deals.Sum(d => d.BusinessAmount * d.BusinessPrice * code.Multiplier);
                        // Balance is amount × price × multiplier summed over the deals, and the
                        // average divides it back. Example: deals 2 @ 100 and 3 @ 110 with
                        // multiplier 10 give balance 5300 and price 5300 / 5 / 10 = 106.
                        entrust.BusinessPrice = entrust.BusinessBalance / total / code.Multiplier;
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so one bad entrust does not stop the loops that
                // call this for every entrust.
                UcfContext.LogException(ex);
            }
        }

        #endregion

        #region 刷新数据

        /// <summary>
        /// 启动资金刷新
        /// </summary>
        private void StartRefreshBalance()
        {
            // Fire-and-forget: the task is not awaited, so any exception it throws is not seen by
            // InitData.
            Task.Run(async () => await QueryBalanceInfo());
        }

        /// <summary>
        /// 启动持仓刷新
        /// </summary>
        private void StartRefreshHold()
        {
            // Runs one holding query in the background; it returns without awaiting it.
            Task.Run(async () => await QueryHoldInfo());
        }

        /// <summary>
        /// 启动委托刷新
        /// </summary>
        private void StartRefreshEntrust()
        {
            // Runs one entrust query in the background; its result may land before or after the
            // deal query.
            Task.Run(async () => await QueryEntrustInfo());
        }

        /// <summary>
        /// 启动成交刷新
        /// </summary>
        private void StartRefreshDeal()
        {
            // Runs one deal query in the background, which also recomputes the averages of
            // entrusts already loaded.
            Task.Run(async () => await QueryDealInfo());
        }
        #endregion
    }
}
