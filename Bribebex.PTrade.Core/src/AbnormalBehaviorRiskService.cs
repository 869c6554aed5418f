/*
 * Keeps per-stock state for checking new orders against abnormal-behaviour risk rules.
 * InitSettingInfos loads the user's risk settings and monitored stocks, and turns the feature on
 * only if at least one setting exists; it then starts the entrust-update subscription and the
 * snapshot consumer. SubscribeQuote creates each stock's AbnormalBehaviorInfo and its empty
 * entrust and deal maps, and queued snapshots are fed to that info. Entrust updates are applied
 * only for entrust numbers registered through AddRiskEntrustNo, and earlier updates are parked
 * until registration. InitSettingInfos must run first, and a stock must be subscribed before it is
 * checked or updated.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;


namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 异常行为风控服务类
    /// </summary>
    public static class AbnormalBehaviorRiskService
    { 
        /// <summary>
        /// 异常行为报警风讯提示开关集合
        /// </summary>
        public static Dictionary<string, RiskSettingQryResponse> AbnormalBehaviorRiskSettingDictionary;
        /// <summary>
        /// 异常行为风控监控证券集合
        /// </summary>
        public static Dictionary<string, RiskMonitorStockQryResponse> AbnormalBehaviorRiskMonitorStockDictionary;
  

        /// <summary>
        /// Cast from the IoC-registered IGlobal in the static constructor. HandleEntrustUpdate
        /// reads deal records from its SecuUser.TradeData.
        /// </summary>
        static Global global;

        /// <summary>
        /// 异常行为委托合同号集合
        /// 避免委托单数量量大时候，每次收到OnOrderChange事件都去检查是否时自己客户端下单产生的风控触发的逻辑
        /// </summary>
        private static HashSet<string> riskEntrustNos;

        /// <summary>
        /// 检测到风控委托后，第一次OnOrderChange事件从服务器推送是有数据返回，而成交MultiAnalyzeRiskTriggerMessage已经到达，先缓存OnOrderChange返回的数据。
        /// 保存异常行为风控委托合同号集合对应的OnOrderChange返回的委托信息，只缓存最新委托状态后，后续OnOrderChange都不缓存
        /// </summary>
        private static Dictionary<string, EntrustQryResponse> entrustUpdateReturns;

        /// <summary>
        /// 个股代码订阅集合
        /// </summary>
        private static HashSet<string> subscribeCodeHashSet;

        /// <summary>
        /// 个股代码对应的异常行为风控指标信息
        /// </summary>
        private static ConcurrentDictionary<string, AbnormalBehaviorInfo> stockCodeRiskIndexDictionary;

        /// <summary>
        /// 个股代码对应的当日委托合同号对应的委托信息Key-Value值
        /// </summary>
        private static Dictionary<string, Dictionary<string, EntrustQryResponse>> stockCodeEntrustInfosDictionary;

        /// <summary>
        /// 个股代码对应的当日成交合同号对应的成交信息Key-Value值
        /// </summary>
        private static Dictionary<string, Dictionary<string, DealQryResponse>> stockCodeDealInfosDictionary;

        /// <summary>
        /// Drained by the background task that HandleQuoteSnapshotCocurrent starts. Each snapshot's
        /// ProdCode must already be subscribed through SubscribeQuote, because the consumer indexes
        /// stockCodeRiskIndexDictionary directly.
        /// </summary>
        public static BlockingCollection<QuoteSnapshot> QuoteSnapshotReturns;
        /// <summary>
        /// 委托信息变化的异步锁定化
        /// </summary>
        private static readonly object entrustInfosLocker = new object();

        /// <summary>
        /// 事件发布和订阅
        /// </summary>
        private static IEventAggregator eventAggregator;

        /// <summary>
        /// 基于IUV框架的行情服务
        /// </summary>
        private static AbnormalBehaviorQuoteHandle abnormalBehaviorQuoteHandle;

        /// <summary>
        /// 风控启用标志
        /// </summary>
        public static bool IsEnableAbnormalBehavior;

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static AbnormalBehaviorRiskService()
        {
            // The cast requires the registered IGlobal to be the concrete Global type; otherwise
            // the type initializer fails on first use of this class.
            global = (Global)IoC.Get<TradeApi.IGlobal>();
            AbnormalBehaviorRiskSettingDictionary = new Dictionary<string, RiskSettingQryResponse>();
            AbnormalBehaviorRiskMonitorStockDictionary = new Dictionary<string, RiskMonitorStockQryResponse>();
            riskEntrustNos = new HashSet<string>();
            entrustUpdateReturns = new Dictionary<string, EntrustQryResponse>();
            subscribeCodeHashSet = new HashSet<string>();
            stockCodeRiskIndexDictionary = new ConcurrentDictionary<string, AbnormalBehaviorInfo>();
            QuoteSnapshotReturns = new BlockingCollection<QuoteSnapshot>();
            stockCodeEntrustInfosDictionary = new Dictionary<string, Dictionary<string, EntrustQryResponse>>();
            stockCodeDealInfosDictionary = new Dictionary<string, Dictionary<string, DealQryResponse>>();
            eventAggregator = IoC.Get<IEventAggregator>();

            abnormalBehaviorQuoteHandle = new AbnormalBehaviorQuoteHandle();
        }

        /// <summary>
        ///  初始化报警风讯的设置信息
        /// </summary>
        /// <returns></returns>
        public static async Task InitSettingInfos(Bribebex.PBOXFAST.Infrastructure.SecuUser secuUser)
        {
            // The flag and the settings are reset on every call. If the settings query returns an
            // error, the feature stays off and the monitored-stock dictionary keeps its previous
            // contents.
            IsEnableAbnormalBehavior = false;
            AbnormalBehaviorRiskSettingDictionary = new Dictionary<string, RiskSettingQryResponse>();
            RiskSettingQryRequest qryRequest = new RiskSettingQryRequest(secuUser);
            LogHelper.LogInfo(string.Format("异常风控日志，执行QueryRiskSetting查询"));
            Reply<RiskSettingQryResponse> reply = await secuUser.Api.QueryRiskSetting(qryRequest);
            if (!reply.HasError)
            {
                // Zero setting rows keep the feature disabled, so every public entry point below
                // returns early.
                if (reply.Result.Count > 0)
                {
                    IsEnableAbnormalBehavior = true;
                }
                LogHelper.LogInfo(string.Format("异常风控日志，QueryRiskSetting查询返回的数据条数：{0}，风控启用标志IsEnableAbnormalBehavior：{1}", reply.Result.Count, IsEnableAbnormalBehavior));
                foreach (var riskSetting in reply.Result)
                {
                    // Keyed by RiskIndexDetailId; when ids repeat, the first row wins.
                    if (!AbnormalBehaviorRiskSettingDictionary.ContainsKey(riskSetting.RiskIndexDetailId))
                    {
                        AbnormalBehaviorRiskSettingDictionary.Add(riskSetting.RiskIndexDetailId, riskSetting);
                    }
                }
                LogHelper.LogInfo(string.Format("异常风控日志，AbnormalBehaviorRiskSettingDictionary字典项添加完成，总数：{0}",AbnormalBehaviorRiskSettingDictionary.Count));

                // Rebuilt only after a successful settings query. A failed stock query leaves it
                // empty, and a repeated StockCode keeps its first row.
                AbnormalBehaviorRiskMonitorStockDictionary = new Dictionary<string, RiskMonitorStockQryResponse>();
                RiskMonitorStockQryRequest qryStockRequest = new RiskMonitorStockQryRequest(secuUser);
                Reply<RiskMonitorStockQryResponse> replyStock = await secuUser.Api.QueryRiskMonitorStock(qryStockRequest);
                if (!replyStock.HasError)
                {
                   if(replyStock.Result.Count > 0)
                    {
                        foreach (var stockInfo in replyStock.Result)
                        {
                            if (!AbnormalBehaviorRiskMonitorStockDictionary.ContainsKey(stockInfo.StockCode))
                            {
                                AbnormalBehaviorRiskMonitorStockDictionary.Add(stockInfo.StockCode, stockInfo);
                            }
                        }
                    }
                }
                
                LogHelper.LogInfo(string.Format("异常风控日志，AbnormalBehaviorRiskMonitorStockDictionary字典项添加完成，总数：{0}", AbnormalBehaviorRiskMonitorStockDictionary.Count));
            }
            // Both methods check IsEnableAbnormalBehavior themselves, so the subscription and the
            // consumer task start only when settings were found.
            MsgHandle();
            HandleQuoteSnapshotCocurrent();
        }

        /// <summary>
        /// 委托异常报警风讯行情行为的订阅
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        public static void SubscribeQuote(string stockCode,string exchangeType,int groudId)
        {
            if (!IsEnableAbnormalBehavior)
                return;
            LogHelper.LogInfo(string.Format("异常风控日志，执行AbnormalBehaviorRiskService-SubscribeQuote方法，代码：{0}，市场：{1}，IsEnableAbnormalBehavior：{2}，groudId：{3}", stockCode, exchangeType, IsEnableAbnormalBehavior, groudId));
            // HashSet.Add returns false for a code already present, so each stock is set up once.
            // Later calls with another exchangeType for the same code change nothing, and groudId
            // is only logged.
            if (subscribeCodeHashSet.Add(stockCode))
            {
                AbnormalBehaviorInfo riskInfo = new AbnormalBehaviorInfo();
                riskInfo.StockCode = stockCode;
                riskInfo.ExchangeType = exchangeType;
                stockCodeRiskIndexDictionary.TryAdd(stockCode, riskInfo);
                // Relays each risk trigger raised by the per-stock info onto the event aggregator
                // as an AbnormalBehaviorRiskTriggerMessage.
                riskInfo.OnAbnormalBehaviorRisk += (obj) =>
                {
                    eventAggregator.GetEvent<PubSubEvent<AbnormalBehaviorRiskTriggerMessage>>().Publish(obj);
                };

                // Taken because HandleEntrustUpdate reads these maps under the same lock from
                // event callbacks. Dictionary.Add cannot see a duplicate here, because the
                // hash-set check above already guards it.
                lock (entrustInfosLocker)
                {
                    stockCodeEntrustInfosDictionary.Add(stockCode, new Dictionary<string, EntrustQryResponse>());
                    stockCodeDealInfosDictionary.Add(stockCode, new Dictionary<string, DealQryResponse>());
                }

                // The quote subscription uses a market code, so the exchange type is converted
                // first.
                QuoteCode quoteCode = new QuoteCode() { ProdCode = stockCode, MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType) };
                abnormalBehaviorQuoteHandle.Subscribe(quoteCode);
            }
        }

        /// <summary>
        /// 异常行为风控委托合同号添加
        /// </summary>
        /// <param name="entrustNo"></param>
        public static void AddRiskEntrustNo(string entrustNo)
        {
            // Registers a risk entrust number. Any update that arrived before registration is
            // replayed and then dropped from the cache, so the latest state is kept whichever
            // comes first, the server push or the registration.
            if (!IsEnableAbnormalBehavior)
                return;
            lock (entrustInfosLocker)
            {
                //添加异常行为风控委托合同号
                riskEntrustNos.Add(entrustNo);
                //OnOrderChange事件先返回的数据判断是否存在，存在则进行委托异常行为风控委托信息的更新逻辑
                if (entrustUpdateReturns.ContainsKey(entrustNo))
                {
                    HandleEntrustUpdate(entrustUpdateReturns[entrustNo]);
                    entrustUpdateReturns.Remove(entrustNo);
                }
            }
        }

        /// <summary>
        /// 异常行为风控委托判断
        /// </summary>
        /// <param name="stockCode">委托证券代码</param>
        /// <param name="entrustPrice">委托价格</param>
        /// <param name="entrustAmount">委托数量</param>
        /// <param name="entrustBS">委托买卖方向：'1'-买入；'2'-卖出</param>
        public static AbnormalBehaviorRiskResult CheckEntrustRisk(string stockCode, double entrustPrice, int entrustAmount, char entrustBS)
        {
            // When disabled, the method returns a neutral result: not triggered, empty collections
            // and EnableAmount 0.
            if (!IsEnableAbnormalBehavior)
                return new AbnormalBehaviorRiskResult() { IsTriggered = false, TriggerParamDict = new Dictionary<string, string>(), EnableAmount = 0, TriggerEntrustInfos = new List<EntrustQryResponse>() };
            LogHelper.LogInfo(string.Format("异常风控日志，执行AbnormalBehaviorRiskService-CheckEntrustRisk方法，代码：{0}，价格：{1}，委托数量：{2}，买卖方向：{3}，IsEnableAbnormalBehavior：{4}", stockCode, entrustPrice, entrustAmount, entrustBS, IsEnableAbnormalBehavior));
            // Throws KeyNotFoundException if the stock was never passed to SubscribeQuote.
            return stockCodeRiskIndexDictionary[stockCode].CheckEntrustRisk(entrustPrice, entrustAmount, entrustBS);
        }

        /// <summary>
        /// 异常行为风控消息处理
        /// </summary>
        private static void MsgHandle()
        {
            if (!IsEnableAbnormalBehavior)
                return;
            // Updates for registered numbers are applied at once. Other numbers are cached, and a
            // later message overwrites an earlier one, so only the newest state per number is
            // held. A cache entry is removed only when AddRiskEntrustNo later registers that
            // number.
            eventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Subscribe((msg) =>
            {
                lock (entrustInfosLocker)
                {
                    if (riskEntrustNos.Contains(msg.EntrustInfo.EntrustNo))
                    {
                        //判断处理的是否为异常风控委托，判断是则处理委托信息的更新逻辑
                        HandleEntrustUpdate(msg.EntrustInfo);
                    }
                    else
                    {
                        if (!entrustUpdateReturns.ContainsKey(msg.EntrustInfo.EntrustNo))
                        {
                            entrustUpdateReturns.Add(msg.EntrustInfo.EntrustNo, msg.EntrustInfo);
                        }
                        else
                        {
                            entrustUpdateReturns[msg.EntrustInfo.EntrustNo] = msg.EntrustInfo;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 行情快照的并发缓冲
        /// </summary>
        private static void HandleQuoteSnapshotCocurrent()
        {
            if (!IsEnableAbnormalBehavior)
                return;
            // A single task drains the queue. GetConsumingEnumerable blocks while the queue is
            // empty, so snapshots are applied one at a time in arrival order.
            Task.Factory.StartNew(() =>
            {
                foreach (var snapshot in QuoteSnapshotReturns.GetConsumingEnumerable())
                {
                    stockCodeRiskIndexDictionary[snapshot.ProdCode].UpdateSnapshot(snapshot);
                }
            });
        }

        /// <summary>
        /// 委托信息进行异常行为更新
        /// </summary>
        /// <param name="entrustInfo"></param>
        private static void HandleEntrustUpdate(EntrustQryResponse entrustInfo)
        {
            // Both callers hold entrustInfosLocker. The stock must already be subscribed, or this
            // lookup throws.
            var entrustInfosDictionary = stockCodeEntrustInfosDictionary[entrustInfo.StockCode];
            // The entrust is upserted by entrust number, so repeated pushes for one order replace
            // its earlier status instead of adding another entry.
            if (entrustInfosDictionary.ContainsKey(entrustInfo.EntrustNo))
            {
                //更新委托信息
                entrustInfosDictionary[entrustInfo.EntrustNo] = entrustInfo;
            }
            else
            {
                //添加委托信息
                entrustInfosDictionary.Add(entrustInfo.EntrustNo, entrustInfo);
            }
            
            // A new list copy of every entrust for the stock is passed on, not the live dictionary
            // values.
            stockCodeRiskIndexDictionary[entrustInfo.StockCode].UpdateEntrustInfos(new List<EntrustQryResponse>(entrustInfosDictionary.Values));
            //是否有成交信息更新
            if (entrustInfo.EntrustStatus == '8')
            {
                // Deals for this entrust number are pulled from trade data and upserted by
                // BusinessId. The stock's full deal list is then passed on as a copy.
                Dictionary<string, DealQryResponse> stockCodeDealInfoDictionary = stockCodeDealInfosDictionary[entrustInfo.StockCode];
                foreach (var dealInfo in global.SecuUser.TradeData.GetDealInfos(i => i.EntrustNo == entrustInfo.EntrustNo).ToList())
                {
                    if (stockCodeDealInfoDictionary.ContainsKey(dealInfo.BusinessId))
                        stockCodeDealInfoDictionary[dealInfo.BusinessId] = dealInfo;
                    else
                        stockCodeDealInfoDictionary.Add(dealInfo.BusinessId, dealInfo);
                }
                stockCodeRiskIndexDictionary[entrustInfo.StockCode].UpdateDealInfos(new List<DealQryResponse>(stockCodeDealInfoDictionary.Values));
            }
        }
    }
}
