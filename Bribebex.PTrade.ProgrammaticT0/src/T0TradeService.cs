/*
 * Keeps the client-side state of programmatic T0 schemes for the user logged in when the service
 * is built: the scheme list, the selected scheme's entrusts and deals, per-detail income curves,
 * and holding amounts per security code. The constructor subscribes to seven pushed topics, each
 * filtered by that user's fund account, and to the post-init event. Incoming messages are routed
 * by topic name to handlers that either patch objects already in StrategySchemeInfos or trigger a
 * full reload through QueryStrategyScheme. A reload rebuilds the scheme list, keeps each scheme's
 * income curve across reloads by scheme number, recomputes holding amounts and subscribes quotes
 * for new security codes, so that HandleSnapshot keeps the last prices that income updates read.
 * Selecting a scheme reloads its entrust and deal dictionaries, and later pushes update those
 * dictionaries in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.ProgrammaticT0.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.ProgrammaticT0
{
    /// <summary>
    /// T0交易服务
    /// </summary>
    public class T0TradeService : BindableBase, IQuoteSubcriber
    {
        //模块加载时获取
        private readonly IEventAggregator eventAggregator = null;

        #region 内部成员

        /// <summary>
        /// Taken around the add in the deal push handler; QueryStrategySchemeDeal assigns a new
        /// dictionary to the field instead of locking.
        /// </summary>
        private readonly object LockForDealDictionary = new object();
        /// <summary>
        /// Taken around the replacements and adds in strategySchemeEntrustDictionary that both the
        /// entrust and the deal push handlers make.
        /// </summary>
        private readonly object LockForEntrustDictionary = new object();

        //行情中心
        private static readonly QuoteCenter quoteCenter = new QuoteCenter();

        //方案详情列表（原始）
        private List<StrategySchemeDetailQryResponse> strategySchemeDetailInfos = new List<StrategySchemeDetailQryResponse>();

        /// <summary>
        ///用户 
        /// </summary>
        private SecuUser SecuUser = ((Global)IoC.Get<IGlobal>()).SecuUser;

        //方案委托字典串
        private Dictionary<string, StrategySchemeEntrustQryResponse> strategySchemeEntrustDictionary =
            new Dictionary<string, StrategySchemeEntrustQryResponse>();

        //方案成交串
        private Dictionary<DealDictionaryKey, StrategySchemeDealQryResponse> strategySchemeDealDictionary =
            new Dictionary<DealDictionaryKey, StrategySchemeDealQryResponse>();

        //行情快照串
        private Dictionary<string, QuoteSnapshot> quoteSnapshots = new Dictionary<string, QuoteSnapshot>();

        //收益统计串
        private Dictionary<string, ObservableCollection<StrategySchemeTotalIncomeInfo>> totalIncomeDatas =
            new Dictionary<string, ObservableCollection<StrategySchemeTotalIncomeInfo>>();

        //方案持仓串
        private Dictionary<string, int> strategySchemeAmounDictionary = new Dictionary<string, int>();

        //方案查询锁（一次一个重载）
        private readonly SemaphoreSlim schemeQuery = new SemaphoreSlim(1, 1);

        #endregion

        #region 属性

        /// <summary>
        /// 全局T0程序化交易服务
        /// </summary>
        public static T0TradeService Instance => Singleton<T0TradeService>.Instance;

        /// <summary>
        /// 方案列表
        /// </summary>
        public ObservableCollection<StrategySchemeInfo> StrategySchemeInfos
        {
            // Replaced as a whole only by QueryStrategyScheme. The push handlers find a scheme
            // here by the pair SchemeNo and StrategyNo and change the found object in place, so a
            // push arriving before the first reload finds nothing and is dropped.
            get => GetValue(() => StrategySchemeInfos);
            set => SetValue(() => StrategySchemeInfos, value);
        }

        /// <summary>
        /// 选中方案
        /// </summary>
        public StrategySchemeInfo StrategySchemeInfo
        {
            get => GetValue(() => StrategySchemeInfo);
            // SetValue is given QueryStrategySchemeSwitch, which reloads the entrust and deal
            // lists of the new selection. The entrust and deal push handlers compare against this
            // scheme's number, and DrawTotalIncomePoint reads it, so both depend on what is
            // selected here.
            set => SetValue(() => StrategySchemeInfo, value, QueryStrategySchemeSwitch);
        }

        /// <summary>
        /// 上一次选中方案
        /// </summary>
        public StrategySchemeInfo OldSelectStrategySchemeInfo
        {
            get => GetValue(() => OldSelectStrategySchemeInfo);
            // Set only by QueryStrategyScheme, to the reloaded object matching the selected
            // scheme's number pair, or to the first scheme when nothing is selected. It becomes
            // null when the selected scheme is missing from the reloaded list.
            set => SetValue(() => OldSelectStrategySchemeInfo, value);
        }

        /// <summary>
        /// 委托列表
        /// </summary>
        public ObservableCollection<StrategySchemeEntrustQryResponse> EntrustInfos
        {
            // Always a new collection built from strategySchemeEntrustDictionary values after a
            // change; nothing edits it item by item.
            get => GetValue(() => EntrustInfos);
            set => SetValue(() => EntrustInfos, value);
        }

        /// <summary>
        /// 成交列表
        /// </summary>
        public ObservableCollection<StrategySchemeDealQryResponse> DealInfos
        {
            // Rebuilt from strategySchemeDealDictionary values in the same way, rather than edited
            // item by item.
            get => GetValue(() => DealInfos);
            set => SetValue(() => DealInfos, value);
        }

        /// <summary>
        /// 方案历史信息
        /// </summary>
        public ObservableCollection<DayTradeStrategyHisFloatIncomeQryResponse> HisStrategySchemeInfos
        {
            // Filled by QueryHisStrategyScheme; it becomes an empty collection when that query
            // fails.
            get => GetValue(() => HisStrategySchemeInfos);
            set => SetValue(() => HisStrategySchemeInfos, value);
        }

        /// <summary>
        /// 方案详情历史信息
        /// </summary>
        public ObservableCollection<DayTradeStrategyFloatIncomeQryResponse> HisStrategySchemeDetailInfos
        {
            // Filled by QueryHisStrategySchemeDetail, which keeps only rows dated on or after the
            // start date.
            get => GetValue(() => HisStrategySchemeDetailInfos);
            set => SetValue(() => HisStrategySchemeDetailInfos, value);
        }

        /// <summary>
        /// 历史查询收益曲线数据
        /// </summary>
        public ObservableCollection<StrategySchemeTotalIncomeInfo> HisIncomeData
        {
            // This class only creates and clears this collection: it is cleared on post-init and
            // on each scheme switch.
            get => GetValue(() => HisIncomeData);
            set => SetValue(() => HisIncomeData, value);
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// The history collection and the scheme list must exist before the subscriptions are set
        /// up, since the PostInitMessage handler clears the one and the push handlers search the other.
        /// </summary>
        public T0TradeService()
        {
            HisIncomeData = new ObservableCollection<StrategySchemeTotalIncomeInfo>();
            StrategySchemeInfos = new ObservableCollection<StrategySchemeInfo>();

            // Resolved here, before initEventAgrate subscribes through it. SecuUser is a field
            // initializer and is therefore already set when the subscriptions below read its fund
            // account.
            eventAggregator = IoC.Get<IEventAggregator>();

            // The pre-init handler is empty. Only the post-init handler does work.
            initEventAgrate();

            // Subscribes the topics last, once HisIncomeData and StrategySchemeInfos exist for the
            // handlers to use.
            initSchemeMessageSubcribe();
        }

        #endregion

        #region 事件订阅

        /// <summary>
        /// 初始化事件订阅
        /// </summary>
        private void initEventAgrate()
        {
            //系统初始化前事件
            eventAggregator.GetEvent<PubSubEvent<PreInitMessage>>().Subscribe(msg =>
            {

            });
            //系统初始化后事件
            eventAggregator.GetEvent<PubSubEvent<PostInitMessage>>().Subscribe(async msg =>
            {
                //切换方案
                Execute.OnUIThread(() => HisIncomeData.Clear());
                // Clearing the income curves makes the next reload start a fresh curve for every
                // scheme instead of reusing the old ones. Clearing the snapshots makes every
                // security code get a new snapshot and quote subscription. Only the bound
                // HisIncomeData is cleared on the UI thread; these two dictionaries are cleared on
                // the event's thread.
                totalIncomeDatas.Clear();
                quoteSnapshots.Clear();

                // Reload after the clears, so the reload rebuilds curves and snapshots from empty.
                await QueryStrategyScheme();
            });
        }

        /// <summary>
        /// 初始化订阅程序化交易消息
        /// </summary>
        private void initSchemeMessageSubcribe()
        {
            // The outer try covers getting the pooled subscriber and attaching C_OnPublished. Each
            // subscribe helper catches its own exceptions, so a failed topic is logged and
            // notified without stopping the remaining ones.
            try
            {
                // One pooled subscriber is used for this user. All seven topics are subscribed on
                // it and all publications come back through C_OnPublished.
                MC2Subscriber c = MC2SubscriberPool.Instance.GetMC2Subscriber(SecuUser);
                c.OnPublished += C_OnPublished;
                //订阅方案委托查询
                subscribeSchemeEntrust(c);
                //订阅方案成交查询
                subscribeSchemeDeal(c);
                //订阅方案状态推送
                subscribeSchemeStatus(c);
                //订阅方案详情查询
                subscribeSchemeDetail(c);
                //订阅方案持仓查询
                subscribeSchemeHold(c);
                //订阅方案资金账户查询
                subscribeSchemeFund(c);
                //订阅交易日收益推送
                subscribeTradeDayIncome(c);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"初始化订阅程序化交易消息异常[{ex.Message}]");
            }
        }

        /// <summary>
        /// 订阅方案委托查询
        /// </summary>
        /// <param name="c"></param>
        private void subscribeSchemeEntrust(IMC2Subscriber c)
        {
            // Topic names come from settings. C_OnPublished reads the same keys again to route
            // messages, so routing only works while the setting value here matches the name on
            // incoming messages.
            string entrustTopicName = SettingService.Read<string>(QUABERIXConstants.SCHEMEENTRUSTSETTINGFILENAME);

            try
            {
                MC2SubscribeParameter sc = new MC2SubscribeParameter();
                sc.TopicName = entrustTopicName;
                // The subscription filters on the fund-id field with the user's fund account. The
                // unpacker-based handlers still compare the unpacked fund id themselves before
                // applying anything.
                sc.SetFilter(QUABERIXConstants.FUNDID, SecuUser.FundAccount);
                c.Subscribe(sc, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"初始化订阅方案委托消息异常[{ex.Message}]");
            }
        }

        /// <summary>
        /// 订阅方案成交查询
        /// </summary>
        /// <param name="c"></param>
        private void subscribeSchemeDeal(IMC2Subscriber c)
        {
            // 成交
            string TopicName = SettingService.Read<string>(QUABERIXConstants.SCHEMEDEALSETTINGFILENAME);

            // Same pattern as the entrust subscription; only the setting key and the error text
            // differ.
            try
            {
                MC2SubscribeParameter sc = new MC2SubscribeParameter();
                sc.TopicName = TopicName;
                sc.SetFilter(QUABERIXConstants.FUNDID, SecuUser.FundAccount);
                c.Subscribe(sc, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"初始化订阅方案成交消息异常[{ex.Message}]");
            }
        }

        /// <summary>
        /// 订阅方案状态推送
        /// </summary>
        /// <param name="c"></param>
        private void subscribeSchemeStatus(IMC2Subscriber c)
        {
            string TopicName = SettingService.Read<string>(QUABERIXConstants.SCHEMESTATUSSETTINGFILENAME);

            // The status topic feeds HandleStrategySchemeStatusReturn, which updates a scheme's
            // status and then re-queries its details.
            try
            {
                MC2SubscribeParameter sc = new MC2SubscribeParameter();
                sc.TopicName = TopicName;
                sc.SetFilter(QUABERIXConstants.FUNDID, SecuUser.FundAccount);
                c.Subscribe(sc, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"初始化订阅方案状态消息异常[{ex.Message}]");
            }
        }

        /// <summary>
        /// 订阅方案详情查询
        /// </summary>
        /// <param name="c"></param>
        private void subscribeSchemeDetail(IMC2Subscriber c)
        {
            // JG-->DD
            string TopicName = SettingService.Read<string>(QUABERIXConstants.SCHEMEDETAILSETTINGFILENAME);

            // The detail topic feeds HandleStrategySchemeDetailReturn, which updates detail
            // statuses and holding amounts.
            try
            {
                MC2SubscribeParameter sc = new MC2SubscribeParameter();
                sc.TopicName = TopicName;
                sc.SetFilter(QUABERIXConstants.FUNDID, SecuUser.FundAccount);
                c.Subscribe(sc, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"初始化订阅方案详情消息异常[{ex.Message}]");
            }
        }

        /// <summary>
        /// 订阅方案持仓查询
        /// </summary>
        /// <param name="c"></param>
        private void subscribeSchemeHold(IMC2Subscriber c)
        {
            // CC-->ZY
            string TopicName = SettingService.Read<string>(QUABERIXConstants.SCHEMEHOLDSETTINGFILENAME);

            // The hold topic carries scheme-level balances and income that
            // HandleStrategySchemeHoldReturn copies onto the matching scheme.
            try
            {
                MC2SubscribeParameter sc = new MC2SubscribeParameter();
                sc.TopicName = TopicName;
                sc.SetFilter(QUABERIXConstants.FUNDID, SecuUser.FundAccount);
                c.Subscribe(sc, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"初始化订阅方案持仓消息异常[{ex.Message}]");
            }
        }

        /// <summary>
        /// 订阅方案资金账户查询
        /// </summary>
        /// <param name="c"></param>
        private void subscribeSchemeFund(IMC2Subscriber c)
        {
            // ZJ-->FD
            string TopicName = SettingService.Read<string>(QUABERIXConstants.SCHEMEFUNDSETTINGFILENAME);

            // The fund topic carries per-detail amounts and balances. Its handler also appends to
            // the scheme's income curve.
            try
            {
                MC2SubscribeParameter sc = new MC2SubscribeParameter();
                sc.TopicName = TopicName;
                sc.SetFilter(QUABERIXConstants.FUNDID, SecuUser.FundAccount);
                c.Subscribe(sc, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"初始化订阅方案资金账户消息异常[{ex.Message}]");
            }
        }

        /// <summary>
        /// 订阅交易日收益推送
        /// </summary>
        /// <param name="c"></param>
        private void subscribeTradeDayIncome(IMC2Subscriber c)
        {
            // FJ-->ZH
            string TopicName = SettingService.Read<string>(QUABERIXConstants.SCHEMETRADEDAYINCOMESETTINGFILENAME);

            // The trade-day income topic carries no figures that are used here. Its handler only
            // triggers a full reload.
            try
            {
                MC2SubscribeParameter sc = new MC2SubscribeParameter();
                sc.TopicName = TopicName;
                sc.SetFilter(QUABERIXConstants.FUNDID, SecuUser.FundAccount);
                c.Subscribe(sc, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"初始化订阅交易日收益推送消息异常[{ex.Message}]");
            }
        }

        /// <summary>
        /// 处理MC2发布
        /// </summary>
        /// <param name="clientHandle"></param>
        /// <param name="data"></param>
        /// <param name="sRecv"></param>
        private void C_OnPublished(int clientHandle, byte[] data, SubscribeRecvData sRecv)
        {
            // Routes by comparing the topic name with each setting value in a fixed order,
            // rereading the settings on every message. The first match wins and an unmatched topic
            // is ignored. If two keys held the same name, only the earlier handler would run.
            string TopicName = sRecv.TopicName;

            //==>官方柜台方案委托推送信息
            if (TopicName == SettingService.Read<string>(QUABERIXConstants.SCHEMEENTRUSTSETTINGFILENAME))
            {
                // Entrust and deal payloads are parsed by the user's Api into typed objects. The
                // other five topics are read field by field with an unpacker in their handlers.
                HandleStrategySchemeEntrustReturn(data);
            }
            //==>官方柜台方案成交推送信息
            else if (TopicName == SettingService.Read<string>(QUABERIXConstants.SCHEMEDEALSETTINGFILENAME))
            {
                HandleStrategySchemeDealReturn(data);
            }
            //==>方案状态推送信息
            else if (TopicName == SettingService.Read<string>(QUABERIXConstants.SCHEMESTATUSSETTINGFILENAME))
            {
                // The status and trade-day income handlers are async void, so C_OnPublished
                // returns before their awaited queries finish.
                HandleStrategySchemeStatusReturn(data);
            }
            //==>方案详情状态推送信息
            else if (TopicName == SettingService.Read<string>(QUABERIXConstants.SCHEMEDETAILSETTINGFILENAME))
            {
                HandleStrategySchemeDetailReturn(data);
            }
            //==>方案持仓推送（分笔）
            else if (TopicName == SettingService.Read<string>(QUABERIXConstants.SCHEMEHOLDSETTINGFILENAME))
            {
                HandleStrategySchemeHoldReturn(data);
            }
            //==>方案资金账户推送
            else if (TopicName == SettingService.Read<string>(QUABERIXConstants.SCHEMEFUNDSETTINGFILENAME))
            {
                HandleStrategySchemeFundReturn(data);
            }
            //==>交易日收益推送
            else if (TopicName == SettingService.Read<string>(QUABERIXConstants.SCHEMETRADEDAYINCOMESETTINGFILENAME))
            {
                HandleStrategyTradeDayIncomeReturn(data);
            }
        }
        #endregion

        #region MC2发布消息处理

        /// <summary>
        /// 方案委托推送
        /// </summary>
        /// <param name="c"></param>
        private void HandleStrategySchemeEntrustReturn(byte[] c)
        {
            // A null result from the parser means the payload is ignored.
            SchemeEntrustReturn ret = SecuUser.Api.OnSchemeEntrustReturn(c);
            if (ret != null)
            {
                LogHelper.LogInfo(JsonConvert.SerializeObject(ret), "方案委托订阅");

                // Pushes for schemes other than the selected one (or while none is) are dropped.
                if (StrategySchemeInfo?.SchemeNo == ret.SchemeNo)
                {
                    // For an entrust already held, a stored status of 5, 6, 8 or 9 takes only
                    // EntrustTime from the push. Any other stored status has the record refreshed
                    // by change from the account's own entrust data, so in this branch the push
                    // supplies only the key.
                    if (strategySchemeEntrustDictionary.ContainsKey(ret.EntrustNo))
                    {
                        lock (LockForEntrustDictionary)
                        {
                            if (strategySchemeEntrustDictionary[ret.EntrustNo].EntrustStatus == '5'
                            || strategySchemeEntrustDictionary[ret.EntrustNo].EntrustStatus == '6'
                            || strategySchemeEntrustDictionary[ret.EntrustNo].EntrustStatus == '8'
                            || strategySchemeEntrustDictionary[ret.EntrustNo].EntrustStatus == '9'
                         )
                            {
                                //委托状态为5、6、8、9时，只更新委托时间，其他属性不改变
                                strategySchemeEntrustDictionary[ret.EntrustNo].EntrustTime = ret.EntrustTime;
                            }
                            else
                            {
                                strategySchemeEntrustDictionary[ret.EntrustNo] = change(strategySchemeEntrustDictionary[ret.EntrustNo]);
                            }
                        }

                    }
                    else
                    {
                        // An entrust not yet held is built entirely from the push fields, keyed by
                        // its entrust number.
                        StrategySchemeEntrustQryResponse pResponse = new StrategySchemeEntrustQryResponse
                        {
                            InitDate = ret.InitDate,
                            SchemeNo = ret.SchemeNo,
                            SchemeDetailNo = ret.SchemeDetailNo,
                            StrategyNo = ret.StrategyNo,
                            EntrustNo = ret.EntrustNo,
                            EntrustTime = ret.EntrustTime,
                            EntrustStatus = ret.EntrustStatus,
                            StockCode = ret.StockCode,
                            StockName = ret.StockName,
                            EntrustBS = ret.EntrustBS,
                            EntrustPrice = ret.EntrustPrice,
                            EntrustAmount = ret.EntrustAmount,
                            BusinessAmount = ret.BusinessAmount,
                            BusinessPrice = ret.BusinessPrice,
                            BusinessBalance = ret.BusinessBalance,
                            ExchangeType = ret.ExchangeType,
                            EntrustProp = ret.EntrustProp,
                            CancelInfo = ret.CancelInfo
                        };
                        // Trim makes a whitespace-only name count as blank. A blank name is then
                        // looked up from the code and exchange type.
                        if (string.IsNullOrEmpty(pResponse.StockName.Trim()))
                        {
                            pResponse.StockName =
                                MarketExchangeTypeHelper.GetStockName(pResponse.StockCode, pResponse.ExchangeType);
                        }
                        lock (LockForEntrustDictionary)
                            strategySchemeEntrustDictionary.Add(pResponse.EntrustNo, pResponse);
                    }

                    // Rebuilt after both the update branch and the add branch, so the bound list
                    // always mirrors the dictionary.
                    EntrustInfos = new ObservableCollection<StrategySchemeEntrustQryResponse>(strategySchemeEntrustDictionary.Values);
                }
            }
        }

        /// <summary>
        /// 方案成交推送
        /// </summary>
        /// <param name="c"></param>
        private void HandleStrategySchemeDealReturn(byte[] c)
        {
            // Deal pushes update two things: the deal list, but only for a completed fill, and the
            // matching entrust, for both fills and withdrawals.
            SchemeDealReturn ret = SecuUser.Api.OnSchemeDealReturn(c);
            if (ret != null)
            {
                LogHelper.LogInfo(JsonConvert.SerializeObject(ret), "方案成交订阅");
                if (StrategySchemeInfo?.SchemeNo == ret.SchemeNo)
                {
                    //处理成交推送
                    if (ret.RealType == '0' && ret.RealStatus == '0')
                    {
                        // A row is added only when both RealType and RealStatus are '0'. The key
                        // combines entrust number, business id and stock code, so a repeated push
                        // of the same fill is ignored instead of adding a second row.
                        DealDictionaryKey pKey = new DealDictionaryKey(ret.EntrustNo, ret.BusinessId, ret.StockCode);

                        if (!strategySchemeDealDictionary.ContainsKey(pKey))
                        {
                            StrategySchemeDealQryResponse pResponse = new StrategySchemeDealQryResponse
                            {
                                InitDate = ret.InitDate,
                                SchemeNo = ret.SchemeNo,
                                SchemeDetailNo = ret.SchemeDetailNo,
                                StrategyNo = ret.StrategyNo,
                                EntrustNo = ret.EntrustNo,
                                BusinessId = ret.BusinessId,
                                StockCode = ret.StockCode,
                                StockName = ret.StockName,
                                EntrustProp = ret.EntrustProp,
                                EntrustBS = ret.EntrustBS,
                                BusinessAmount = ret.BusinessAmount,
                                BusinessPrice = ret.BusinessPrice,
                                BusinessBalance = ret.BusinessBalance,
                                BusinessTime = ret.BusinessTime,
                                ExchangeType = ret.ExchangeType
                            };
                            if (string.IsNullOrEmpty(pResponse.StockName.Trim()))
                            {
                                pResponse.StockName =
                                    MarketExchangeTypeHelper.GetStockName(pResponse.StockCode, pResponse.ExchangeType);
                            }
                            lock (LockForDealDictionary)
                                strategySchemeDealDictionary.Add(pKey, pResponse);

                            // DealInfos is rebuilt only when a new deal was added.
                            DealInfos = new ObservableCollection<StrategySchemeDealQryResponse>(strategySchemeDealDictionary.Values);
                        }
                    }

                    //处理委托推送
                    string pKeyEntrust = string.Empty;

                    //成交
                    if (ret.RealType == '0')
                        pKeyEntrust = ret.EntrustNo;
                    //撤单
                    else if (ret.RealType == '2')
                        pKeyEntrust = ret.WithdrawNo;

                    // The entrust key is EntrustNo for a deal (type '0') and WithdrawNo for a
                    // withdrawal (type '2'). A key that is found is refreshed from the account
                    // entrust data by change; otherwise a new entrust is built from this push and
                    // stored under its EntrustNo.
                    if (strategySchemeEntrustDictionary.ContainsKey(pKeyEntrust))
                    {
                        lock (LockForEntrustDictionary)
                        {
                            strategySchemeEntrustDictionary[pKeyEntrust] = change(strategySchemeEntrustDictionary[pKeyEntrust]);
                        }
                    }
                    else
                    {
                        // Unlike the entrust push, this record carries no EntrustTime. It gets one
                        // only when change later finds the entrust in the account data.
                        StrategySchemeEntrustQryResponse pResponse = new StrategySchemeEntrustQryResponse
                        {
                            InitDate = ret.InitDate,
                            SchemeNo = ret.SchemeNo,
                            SchemeDetailNo = ret.SchemeDetailNo,
                            StrategyNo = ret.StrategyNo,
                            EntrustNo = ret.EntrustNo,
                            EntrustStatus = ret.EntrustStatus,
                            StockCode = ret.StockCode,
                            StockName = ret.StockName,
                            EntrustBS = ret.EntrustBS,
                            EntrustPrice = ret.EntrustPrice,
                            EntrustAmount = ret.EntrustAmount,
                            BusinessAmount = ret.BusinessAmount,
                            BusinessPrice = ret.BusinessPrice,
                            BusinessBalance = ret.BusinessBalance,
                            ExchangeType = ret.ExchangeType,
                            EntrustProp = ret.EntrustProp,
                            CancelInfo = ret.CancelInfo
                        };
                        if (string.IsNullOrEmpty(pResponse.StockName.Trim()))
                        {
                            pResponse.StockName = MarketExchangeTypeHelper.GetStockName(pResponse.StockCode, pResponse.ExchangeType);
                        }

                        lock (LockForEntrustDictionary)
                            strategySchemeEntrustDictionary.Add(pResponse.EntrustNo, pResponse);
                    }
                    // Rebuilt on every deal push for the selected scheme, even when only the
                    // entrust side changed.
                    EntrustInfos = new ObservableCollection<StrategySchemeEntrustQryResponse>(strategySchemeEntrustDictionary.Values);
                }
            }

        }

        /// <summary>
        /// 方案状态推送
        /// </summary>
        /// <param name="c"></param>
        private async void HandleStrategySchemeStatusReturn(byte[] c)
        {
            // The unpacker is released before its data is used; every value needed is copied out
            // first. An empty packet leaves pKey empty, so the account check below rejects it.
            IT2UnPacker pUnPack = UcfContext.T2.GetT2UnPacker(c);
            string pKey = string.Empty;
            StrategySchemeInfo pResponse = null;

            if (!pUnPack.IsEmpty)
            {
                pKey = pUnPack.GetStr(QUABERIXConstants.FUNDID);
                pResponse = new StrategySchemeInfo
                {
                    SchemeNo = pUnPack.GetStr(QUABERIXConstants.SCHEMENO),
                    StrategyNo = pUnPack.GetInt(QUABERIXConstants.STRATEGYNO),
                    SchemeStatus = pUnPack.GetChar(QUABERIXConstants.SCHEMESTATUS),
                };
            }
            UcfContext.T2.ReleaseT2UnPacker(pUnPack);

            // Applied only when the fund id matches this user, the packet was not empty and the
            // strategy number is above 500.
            if (pKey == SecuUser.FundAccount && pResponse != null && pResponse.StrategyNo > 500)
            {
                LogHelper.LogInfo(JsonConvert.SerializeObject(pResponse), "方案状态订阅");
                var schemeInfo = StrategySchemeInfos.FirstOrDefault(x => x.SchemeNo == pResponse.SchemeNo && x.StrategyNo == pResponse.StrategyNo);

                // A status for a scheme not in the current list is dropped rather than added.
                if (schemeInfo == null) return;

                // The status is set on the existing object, and the handler then awaits a fresh
                // detail query that replaces the detail collection. StrategySchemeDetailIncomeDic
                // and the flat strategySchemeDetailInfos list are left as they were.
                schemeInfo.SchemeStatus = pResponse.SchemeStatus;

                //刷新方案详情
                schemeInfo.StrategySchemeDetailInfos = new ObservableCollection<StrategySchemeDetailQryResponse>(
                    await QueryStrategySchemeDetail(pResponse.SchemeNo, pResponse.StrategyNo));
            }
        }

        /// <summary>
        /// 方案详情推送
        /// </summary>
        /// <param name="c"></param>
        private void HandleStrategySchemeDetailReturn(byte[] c)
        {
            // Detail pushes carry only identity fields and SchemeDetailStatus. Everything else on
            // the detail rows is kept.
            IT2UnPacker pUnPack = UcfContext.T2.GetT2UnPacker(c);
            string pKey = string.Empty;
            StrategySchemeDetailQryResponse pResponse = null;

            if (!pUnPack.IsEmpty)
            {
                pKey = pUnPack.GetStr(QUABERIXConstants.FUNDID);
                pResponse = new StrategySchemeDetailQryResponse
                {
                    InitDate = pUnPack.GetInt(QUABERIXConstants.INITDATE),
                    SchemeNo = pUnPack.GetStr(QUABERIXConstants.SCHEMENO),
                    StrategyNo = pUnPack.GetInt(QUABERIXConstants.STRATEGYNO),
                    SchemeDetailNo = pUnPack.GetStr(QUABERIXConstants.SCHEMEDETAILNO),
                    SchemeDetailStatus = pUnPack.GetChar(QUABERIXConstants.SCHEMEDETAILSTATUS),
                };
            }
            UcfContext.T2.ReleaseT2UnPacker(pUnPack);

            if (pKey == SecuUser.FundAccount && pResponse != null && pResponse.StrategyNo > 500)
            {
                LogHelper.LogInfo(JsonConvert.SerializeObject(pResponse), "方案详情订阅");
                // The scheme is found by number pair, then the detail is found by SchemeDetailNo
                // within that scheme's collection.
                var schemeInfo = StrategySchemeInfos.FirstOrDefault(x => x.SchemeNo == pResponse.SchemeNo && x.StrategyNo == pResponse.StrategyNo);
                if (schemeInfo == null) return;

                var detailInfo =
                    schemeInfo.StrategySchemeDetailInfos.FirstOrDefault(x => x.SchemeDetailNo == pResponse.SchemeDetailNo);
                if (detailInfo != null)
                {
                    // The status is written twice: once on the scheme's own detail object, and
                    // once on the flat list built by the last reload. That second entry is matched
                    // by InitDate as well as SchemeDetailNo.
                    detailInfo.SchemeDetailStatus = pResponse.SchemeDetailStatus;

                    var detailInfoTemp =
                        strategySchemeDetailInfos.FirstOrDefault(
                            x => x.InitDate == pResponse.InitDate && x.SchemeDetailNo == pResponse.SchemeDetailNo);
                    if (detailInfoTemp != null)
                    {
                        detailInfoTemp.SchemeDetailStatus = pResponse.SchemeDetailStatus;

                        //计算各方案持仓量
                        var detailInfos = strategySchemeDetailInfos.Where(i => i.SchemeCode.Equals(detailInfoTemp.SchemeCode)).ToList();
                        // Recomputes the holding for this security across every scheme's details.
                        // For example, details for one code with status '1', ReportAmount 1000 and
                        // SellAmount 400, plus one with another status, give 600 + 0 = 600.
                        strategySchemeAmounDictionary[detailInfoTemp.SchemeCode] = detailInfos.Sum(i => calculateAmount(i));
                    }
                }
            }
        }

        /// <summary>
        /// 方案持仓推送
        /// </summary>
        /// <param name="c"></param>
        private void HandleStrategySchemeHoldReturn(byte[] c)
        {
            // Hold pushes carry scheme-level figures; no detail rows are touched.
            IT2UnPacker pUnPack = UcfContext.T2.GetT2UnPacker(c);
            string pKey = string.Empty;
            StrategySchemeInfo pResponse = null;

            if (!pUnPack.IsEmpty)
            {
                pKey = pUnPack.GetStr(QUABERIXConstants.FUNDID);
                pResponse = new StrategySchemeInfo
                {
                    SchemeNo = pUnPack.GetStr(QUABERIXConstants.SCHEMENO),
                    StrategyNo = pUnPack.GetInt(QUABERIXConstants.STRATEGYNO),

                    TodayFare = pUnPack.GetDouble(QUABERIXConstants.JINRIFY),
                    TodayIncome = pUnPack.GetDouble(QUABERIXConstants.JINRISY),
                    BuyBalance = pUnPack.GetDouble(QUABERIXConstants.MAIRUZJE),
                    SellBalance = pUnPack.GetDouble(QUABERIXConstants.MAICHUZJE),
                    TotalBuyBalance = pUnPack.GetDouble(QUABERIXConstants.LEIJIMAIRU),
                    TotalSellBalance = pUnPack.GetDouble(QUABERIXConstants.LEIJIMAICHU),
                    TotalIncomeBalance = pUnPack.GetDouble(QUABERIXConstants.LEIJISHOUYI),
                };
            }
            UcfContext.T2.ReleaseT2UnPacker(pUnPack);

            if (pKey == SecuUser.FundAccount && pResponse != null && pResponse.StrategyNo > 500)
            {
                LogHelper.LogInfo(JsonConvert.SerializeObject(pResponse), "方案持仓订阅");
                var schemeInfo = StrategySchemeInfos.FirstOrDefault(x => x.SchemeNo == pResponse.SchemeNo && x.StrategyNo == pResponse.StrategyNo);

                if (schemeInfo == null) return;

                // Copied field by field onto the listed object, so bindings on that object see the
                // new values without the list being replaced.
                schemeInfo.BuyBalance = pResponse.BuyBalance;
                schemeInfo.SellBalance = pResponse.SellBalance;
                schemeInfo.TotalBuyBalance = pResponse.TotalBuyBalance;
                schemeInfo.TodayFare = pResponse.TodayFare;
                schemeInfo.TodayIncome = pResponse.TodayIncome;
                schemeInfo.TotalSellBalance = pResponse.TotalSellBalance;
                schemeInfo.TotalIncomeBalance = pResponse.TotalIncomeBalance;

                // Derived here rather than read from the push: buy 50000 and sell 20000 give
                // 30000.
                schemeInfo.NetBuyBalance = pResponse.BuyBalance - pResponse.SellBalance;
            }
        }

        /// <summary>
        /// 方案资金账户推送
        /// </summary>
        /// <param name="c"></param>
        private void HandleStrategySchemeFundReturn(byte[] c)
        {
            StrategySchemeDetailQryResponse pResponse = null;
            IT2UnPacker pUnPack = UcfContext.T2.GetT2UnPacker(c);
            string pKey = string.Empty;

            if (!pUnPack.IsEmpty)
            {
                pKey = pUnPack.GetStr(QUABERIXConstants.FUNDID);
                pResponse = new StrategySchemeDetailQryResponse
                {
                    InitDate = pUnPack.GetInt(QUABERIXConstants.INITDATE),
                    SchemeNo = pUnPack.GetStr(QUABERIXConstants.SCHEMENO),
                    StrategyNo = pUnPack.GetInt(QUABERIXConstants.STRATEGYNO),
                    SchemeDetailNo = pUnPack.GetStr(QUABERIXConstants.SCHEMEDETAILNO),

                    SellAmount = pUnPack.GetInt(QUABERIXConstants.CHIPANSL),
                    BuyAmount = pUnPack.GetInt(QUABERIXConstants.CHIPANRU),
                    SellBalance = pUnPack.GetDouble(QUABERIXConstants.MAICHUZJE),
                    BuyBalance = pUnPack.GetDouble(QUABERIXConstants.MAIRUZJE),
                    TodayIncome = pUnPack.GetDouble(QUABERIXConstants.JINRISY),
                    TodayFare = pUnPack.GetDouble(QUABERIXConstants.JINRIFY),
                };
                // Average prices are computed only for positive amounts, which avoids dividing by
                // zero. For example, BuyBalance 10500 over BuyAmount 1000 gives BuyPrice 10.5;
                // with an amount of 0 the price keeps its default.
                if (pResponse.BuyAmount > 0)
                {
                    pResponse.BuyPrice = pResponse.BuyBalance / pResponse.BuyAmount;
                }

                if (pResponse.SellAmount > 0)
                {
                    pResponse.SellPrice = pResponse.SellBalance / pResponse.SellAmount;
                }
            }
            UcfContext.T2.ReleaseT2UnPacker(pUnPack);

            if (pKey == SecuUser.FundAccount && pResponse != null && pResponse.StrategyNo > 500)
            {
                LogHelper.LogInfo(JsonConvert.SerializeObject(pResponse), "方案资金账户订阅");
                var schemeInfo = StrategySchemeInfos.FirstOrDefault(x => x.SchemeNo == pResponse.SchemeNo && x.StrategyNo == pResponse.StrategyNo);
                if (schemeInfo == null) return;

                var schemeDetail =
                    schemeInfo.StrategySchemeDetailInfos.FirstOrDefault(x => x.SchemeDetailNo == pResponse.SchemeDetailNo);
                // A push for a detail not shown under the scheme stops here, before the flat list,
                // the holdings or the income curve are touched.
                if (schemeDetail == null) return;

                // Updates the detail object shown under the scheme with the pushed amounts,
                // balances, prices, fare and income.
                schemeDetail.SellAmount = pResponse.SellAmount;
                schemeDetail.BuyAmount = pResponse.BuyAmount;
                schemeDetail.SellBalance = pResponse.SellBalance;
                schemeDetail.BuyBalance = pResponse.BuyBalance;
                schemeDetail.SellPrice = pResponse.SellPrice;
                schemeDetail.BuyPrice = pResponse.BuyPrice;
                schemeDetail.TodayFare = pResponse.TodayFare;
                schemeDetail.TodayIncome = pResponse.TodayIncome;

                var detailInfoTemp =
                        strategySchemeDetailInfos.FirstOrDefault(
                            x => x.InitDate == pResponse.InitDate && x.SchemeDetailNo == pResponse.SchemeDetailNo);
                if (detailInfoTemp != null)
                {
                    // Only SellAmount is copied to the flat list entry. Together with ReportAmount
                    // and status, it is what calculateAmount uses for the holding.
                    detailInfoTemp.SellAmount = pResponse.SellAmount;

                    //计算各方案持仓量
                    var detailInfos = strategySchemeDetailInfos.Where(i => i.SchemeCode.Equals(detailInfoTemp.SchemeCode)).ToList();
                    strategySchemeAmounDictionary[detailInfoTemp.SchemeCode] = detailInfos.Sum(i => calculateAmount(i));
                }

                // The income entry for this security is pointed at the updated detail and revalued
                // at the latest snapshot price, which HandleSnapshot keeps current. The decimal
                // price is cast to double for UpdateIncome.
                schemeInfo.StrategySchemeDetailIncomeDic[schemeDetail.SchemeCode] = schemeDetail;
                schemeInfo.StrategySchemeDetailIncomeDic[schemeDetail.SchemeCode]
                    .UpdateIncome((double)quoteSnapshots[schemeDetail.SchemeCode].LastPrice);

                // Sums StrategySchemeIncome over all of the scheme's income entries, stamped to
                // the second.
                var totalIncome = getTotalIncome(schemeInfo);

                // On the UI thread, a point with the same second as the last one replaces it, so
                // the curve holds at most one point per second. For example, two pushes at
                // 10:30:15 leave a single point from the second push.
                Execute.OnUIThread(() =>
                {
                    if (schemeInfo.TotalIncomeData.Last().CurrTime == totalIncome.CurrTime)
                    {
                        schemeInfo.TotalIncomeData.RemoveAt(schemeInfo.TotalIncomeData.Count - 1);
                        schemeInfo.TotalIncomeData.Add(totalIncome);
                    }
                    else
                        schemeInfo.TotalIncomeData.Add(totalIncome);
                });
            }
        }

        /// <summary>
        /// 方案交易日收益推送
        /// </summary>
        /// <param name="c"></param>
        private async void HandleStrategyTradeDayIncomeReturn(byte[] c)
        {
            // The trade-day income push only triggers a full reload. The unpacked InitDate and
            // SchemeNo are logged but are not otherwise used.
            IT2UnPacker pUnPack = UcfContext.T2.GetT2UnPacker(c);
            string pKey = string.Empty;
            StrategySchemeInfo pResponse = null;

            if (!pUnPack.IsEmpty)
            {
                pKey = pUnPack.GetStr(QUABERIXConstants.FUNDID);
                pResponse = new StrategySchemeInfo
                {
                    InitDate = pUnPack.GetInt(QUABERIXConstants.INITDATE),
                    SchemeNo = pUnPack.GetStr(QUABERIXConstants.SCHEMENO),
                    StrategyNo = pUnPack.GetInt(QUABERIXConstants.STRATEGYNO),
                };
            }

            if (pKey == SecuUser.FundAccount && pResponse != null && pResponse.StrategyNo > 500)
            {
                LogHelper.LogInfo(JsonConvert.SerializeObject(pResponse), "方案交易日收益推送订阅");
                // The reload waits on schemeQuery, so a push arriving during another reload runs
                // after it finishes.
                await QueryStrategyScheme();
            }
        }
        #endregion

        #region 查询

        /// <summary>
        /// 切换方案刷新
        /// </summary>
        private void QueryStrategySchemeSwitch()
        {
            // Nothing happens when the selection is cleared to null.
            if (StrategySchemeInfo != null)
            {
                //切换方案委托
                QueryStrategySchemeEntrust(StrategySchemeInfo.SchemeNo, StrategySchemeInfo.StrategyNo);

                //切换方案成交
                QueryStrategySchemeDeal(StrategySchemeInfo.SchemeNo, StrategySchemeInfo.StrategyNo);

                // The two queries are async void: each returns at its first await. This clear
                // therefore runs before they finish, and they can complete in either order.
                HisIncomeData.Clear();
            }
        }

        /// <summary>
        /// 查询方案
        /// </summary>
        /// <returns></returns>
        public async Task QueryStrategyScheme()
        {
            // pList stays empty if the scheme query fails, and in that case StrategySchemeInfos
            // below is still replaced with an empty list.
            List<StrategySchemeInfo> pList = new List<StrategySchemeInfo>();
            // A push (the trade-day income) reloads while a screen may be reloading: one at a time,
            // or both find a scheme missing from the income curves and the second to add it throws.
            await schemeQuery.WaitAsync();
            try
            {
                StrategySchemeInfoQryRequest pRequest = new StrategySchemeInfoQryRequest(SecuUser);

                Reply<StrategySchemeInfoQryResponse> pReplay = await queryStrategySchemeInfo(pRequest);

                if (!pReplay.HasError)
                {
                    List<StrategySchemeDetailQryResponse> details = new List<StrategySchemeDetailQryResponse>();

                    // Details are queried one scheme at a time, with each query awaited. All
                    // details are also gathered into one list for the holding calculation.
                    foreach (var item in pReplay.Result)
                    {
                        StrategySchemeInfo pResponse = new StrategySchemeInfo
                        {
                            InitDate = item.InitDate,
                            SchemeNo = item.SchemeNo,
                            SchemeStatus = item.SchemeStatus,
                            StrategyNo = item.StrategyNo,
                            StrategyName = item.StrategyName,
                            ValidDate = item.ValidDate,
                            TotalQuota = item.TotalQuota,
                            TodayFare = item.TodayFare,
                            TodayIncome = item.TodayIncome,
                            TotalBuyBalance = item.TotalBuyBalance,
                            TotalSellBalance = item.TotalSellBalance,
                            BuyBalance = item.BuyBalance,
                            SellBalance = item.SellBalance,
                            NetBuyBalance = item.NetBuyBalance,
                            TotalIncomeBalance = item.TotalIncomeBalance,
                            SchemeName = item.SchemeName,
                        };

                        // Detail rows with status 'h' are already dropped here. A failed detail
                        // query shows an error and yields an empty list for that scheme.
                        List<StrategySchemeDetailQryResponse> tempDetails = await QueryStrategySchemeDetail(item.SchemeNo, item.StrategyNo);

                        details.AddRange(tempDetails);

                        // The income dictionary is keyed by security code, so each detail in one
                        // scheme must have a distinct SchemeCode; Dictionary.Add rejects a
                        // duplicate key.
                        pResponse.StrategySchemeDetailInfos = new ObservableCollection<StrategySchemeDetailQryResponse>(tempDetails);

                        //初始化默认收益统计数据
                        tempDetails.ForEach(x => pResponse.StrategySchemeDetailIncomeDic.Add(x.SchemeCode, x));
                        // A scheme without a stored curve starts one whose first point is the sum
                        // of TodayIncome minus TodayFare over its details. For example, (120 − 5)
                        // + (80 − 3) gives 192. The curve is then stored under the scheme number.
                        if (totalIncomeDatas.Count == 0 || !totalIncomeDatas.ContainsKey(pResponse.SchemeNo))
                        {
                            var incomePoint = new StrategySchemeTotalIncomeInfo
                            {
                                CurrTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                                TotalIncome = pResponse.StrategySchemeDetailInfos.Sum(x => x.TodayIncome - x.TodayFare)
                            };
                            pResponse.TotalIncomeData.Add(incomePoint);
                            totalIncomeDatas.Add(pResponse.SchemeNo, pResponse.TotalIncomeData);
                        }
                        else
                        {
                            // A scheme already seen shares its stored collection, so points added
                            // before the reload stay on the curve of the new object.
                            pResponse.TotalIncomeData = totalIncomeDatas[pResponse.SchemeNo];
                        }

                        pList.Add(pResponse);
                    }

                    // The flat list and holdings are replaced only after a successful query.
                    // Holdings are summed per security code across all schemes with
                    // calculateAmount.
                    strategySchemeDetailInfos = details;
                    strategySchemeAmounDictionary.Clear();

                    //计算各方案持仓量
                    var detailGroup = details.GroupBy(i => i.SchemeCode);
                    foreach (var item in detailGroup)
                    {
                        var amount = item.Sum(i => calculateAmount(i));
                        strategySchemeAmounDictionary.Add(item.Key, amount);
                    }
                }
                else
                {
                    // On failure the flat list and holdings keep their previous values, while the
                    // scheme list becomes empty below.
                    MessageBox.Error(pReplay.ErrorInfo, "查询方案");
                }

                //切换方案记录
                if (StrategySchemeInfo != null)
                {
                    // Re-points the previous-selection property at the reloaded copy of the
                    // selected scheme, since the old objects are discarded.
                    OldSelectStrategySchemeInfo = pList.FirstOrDefault(
                        x => x.SchemeNo == StrategySchemeInfo.SchemeNo && x.StrategyNo == StrategySchemeInfo.StrategyNo);
                }
                else if (pList.Count > 0)
                {
                    OldSelectStrategySchemeInfo = pList[0];
                }

                // Publishing the new list here is what makes the objects visible to the push
                // handlers.
                StrategySchemeInfos = new ObservableCollection<StrategySchemeInfo>(pList);

                //行情订阅
                foreach (var item in from item in pList
                                     from i in item.StrategySchemeDetailInfos
                                     where !quoteSnapshots.ContainsKey(i.SchemeCode)
                                     select i)
                {
                    // The query is lazy, so the ContainsKey test runs after earlier additions in
                    // this loop. A code that appears in several schemes is therefore snapshotted
                    // and subscribed once. A code whose snapshot is null is skipped and tried
                    // again on the next reload.
                    var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType);
                    var snapshot = QuoteHelper.GetSnapshot(item.SchemeCode, marketCode);
                    if (snapshot != null)
                    {
                        quoteSnapshots.Add(item.SchemeCode, snapshot);
                        quoteCenter.Subscribe(snapshot.MarketCode, snapshot.ProdCode, this);
                    }
                }
            }
            finally
            {
                // Released in finally so an exception during a reload cannot block every later
                // reload.
                schemeQuery.Release();
            }
        }

        /// <summary>
        /// 查询方案详情
        /// </summary>
        /// <param name="schemeNo"></param>
        /// <param name="strategyNo"></param>
        /// <returns></returns>
        public async Task<List<StrategySchemeDetailQryResponse>> QueryStrategySchemeDetail(string schemeNo, int strategyNo)
        {
            // Returns an empty list on error. The status push handler and QueryStrategyScheme both
            // rely on always getting a list back.
            List<StrategySchemeDetailQryResponse> pList = new List<StrategySchemeDetailQryResponse>();
            {
                StrategySchemeDetailQryRequest pRequest = new StrategySchemeDetailQryRequest(SecuUser)
                {
                    SchemeNo = schemeNo,
                    StrategyNo = strategyNo
                };


                Reply<StrategySchemeDetailQryResponse> pReplay = await queryStrategySchemeDetail(pRequest);

                if (!pReplay.HasError)
                {
                    foreach (var item in pReplay.Result)
                    {
                        // Rows with detail status 'h' are excluded from every list built from this
                        // query, including the holdings.
                        if (item.SchemeDetailStatus == 'h')
							continue;

                        pList.Add(item);
                    }
                }
				else
				{
					// Errors are reported under the same caption as the scheme query.
					MessageBox.Error(pReplay.ErrorInfo, "查询方案");
				}
            }
            return pList;
        }

        /// <summary>
        /// 查询方案委托
        /// </summary>
        /// <param name="schemeNo"></param>
        /// <param name="strategyNo"></param>
        public async void QueryStrategySchemeEntrust(string schemeNo, int strategyNo)
        {
            // The field gets a new dictionary before the await. Pushes that arrive during the
            // query are added to this dictionary, and the reply rows skip any entrust number that
            // is already present.
            strategySchemeEntrustDictionary = new Dictionary<string, StrategySchemeEntrustQryResponse>();

            StrategySchemeEntrustQryRequest pRequest = new StrategySchemeEntrustQryRequest(SecuUser)
            {
                SchemeNo = schemeNo,
                StrategyNo = strategyNo
            };

            Reply<StrategySchemeEntrustQryResponse> pReplay = await strategySchemeEntrustQry(pRequest);

            if (!pReplay.HasError)
            {
                //订阅前获取当日委托
                StrategySchemeEntrustQryResponse pResponse;

                foreach (var item in pReplay.Result)
                {
                    // Only identity fields are taken from the reply. change fills status, prices
                    // and amounts from the account's entrust data.
                    pResponse = new StrategySchemeEntrustQryResponse()
                    {
                        InitDate = item.InitDate,
                        SchemeNo = item.SchemeNo,
                        SchemeDetailNo = item.SchemeDetailNo,
                        StrategyNo = item.StrategyNo,
                        EntrustNo = item.EntrustNo,
                        StockCode = item.StockCode
                    };

                    // The account's entrusts are queried at most while their dictionary is still
                    // empty. Without them, change would leave each record holding only the
                    // identity fields.
                    if (SecuUser.TradeData.EntrustDictionary.Count == 0)
                        await SecuUser.TradeData.QueryEntrustInfo();

                    if (!strategySchemeEntrustDictionary.ContainsKey(pResponse.EntrustNo))
                    {
                        // A repeated entrust number in the reply keeps its first occurrence.
                        strategySchemeEntrustDictionary.Add(pResponse.EntrustNo, change(pResponse));
                    }
                }
            }
            else
            {
                MessageBox.Error(pReplay.ErrorInfo, "查询方案");
            }
            // Published even when the query failed, showing whatever the new dictionary holds by
            // then.
            EntrustInfos = new ObservableCollection<StrategySchemeEntrustQryResponse>(strategySchemeEntrustDictionary.Values);
        }

        /// <summary>
        /// 查询方案成交
        /// </summary>
        public async void QueryStrategySchemeDeal(string schemeNo, int strategyNo)
        {
            // Mirrors the entrust query, keyed by the same three-part key that the deal push
            // handler uses.
            strategySchemeDealDictionary = new Dictionary<DealDictionaryKey, StrategySchemeDealQryResponse>();

            StrategySchemeDealQryRequest pRequest = new StrategySchemeDealQryRequest(SecuUser)
            {
                SchemeNo = schemeNo,
                StrategyNo = strategyNo
            };

            Reply<StrategySchemeDealQryResponse> pReplay = await strategySchemeDealQry(pRequest);

            if (!pReplay.HasError)
            {
                //订阅前获取当日成交
                StrategySchemeDealQryResponse pResponse;
                foreach (var item in pReplay.Result)
                {
                    pResponse = new StrategySchemeDealQryResponse()
                    {
                        InitDate = item.InitDate,
                        SchemeNo = item.SchemeNo,
                        SchemeDetailNo = item.SchemeDetailNo,
                        StrategyNo = item.StrategyNo,
                        EntrustNo = item.EntrustNo,
                        BusinessId = item.BusinessId,
                        StockCode = item.StockCode
                    };

                    // As with entrusts, the account's deals are loaded on demand so that
                    // changeDeal has data to copy from.
                    if (SecuUser.TradeData.DealDictionary.Count == 0)
                        await SecuUser.TradeData.QueryDealInfo();

                    DealDictionaryKey pKey = new DealDictionaryKey(pResponse.EntrustNo, pResponse.BusinessId, pResponse.StockCode);

                    if (!strategySchemeDealDictionary.ContainsKey(pKey))
                    {
                        // A repeated key in the reply keeps its first occurrence.
                        strategySchemeDealDictionary.Add(pKey, changeDeal(pResponse));
                    }
                }
            }
            else
            {
                MessageBox.Error(pReplay.ErrorInfo, "查询方案");

            }
            // Like the entrust query, this is published even when the query failed.
            DealInfos = new ObservableCollection<StrategySchemeDealQryResponse>(strategySchemeDealDictionary.Values);
        }

        /// <summary>
        /// 方案历史盈利信息查询
        /// </summary>
        /// <returns></returns>
        public async Task QueryHisStrategyScheme(int startDate, int endDate, string schemeNo)
        {
            List<DayTradeStrategyHisFloatIncomeQryResponse> pList = new List<DayTradeStrategyHisFloatIncomeQryResponse>();
            {
                DayTradeStrategyHisFloatIncomeQryRequest pRequest = new DayTradeStrategyHisFloatIncomeQryRequest(SecuUser)
                {
                    BeginDate = startDate,
                    EndDate = endDate,
                    SchemeNo = schemeNo
                };

                Reply<DayTradeStrategyHisFloatIncomeQryResponse> pReplay =
                    await queryDayTradeStrategyHisFloatIncome(pRequest);

                if (!pReplay.HasError)
                {
                    // The reply is kept unfiltered. Its dates are bounded only by the request.
                    pList = new List<DayTradeStrategyHisFloatIncomeQryResponse>(pReplay.Result);
                }
                else
                {
                    MessageBox.Error(pReplay.ErrorInfo, "查询方案");
                }

                // Assigned after either branch, so a failed query shows an empty history.
                HisStrategySchemeInfos = new ObservableCollection<DayTradeStrategyHisFloatIncomeQryResponse>(pList);
            }
        }

        /// <summary>
        /// 方案历史盈利详情查询
        /// </summary>
        /// <returns></returns>
        public async void QueryHisStrategySchemeDetail(int startDate, int endDate, string schemeNo, string schemeCode)
        {
            // This is async void, unlike QueryHisStrategyScheme, so callers cannot await it or
            // observe when HisStrategySchemeDetailInfos is set.
            List<DayTradeStrategyFloatIncomeQryResponse> pList = new List<DayTradeStrategyFloatIncomeQryResponse>();
            {
                DayTradeStrategyFloatIncomeQryRequest pRequest = new DayTradeStrategyFloatIncomeQryRequest(SecuUser)
                {
                    BeginDate = startDate,
                    EndDate = endDate,
                    SchemeNo = schemeNo,
                    SchemeCode = schemeCode
                };

                Reply<DayTradeStrategyFloatIncomeQryResponse> pReplay =
                    await queryDayTradeStrategyFloatIncome(pRequest);

                if (!pReplay.HasError)
                {
                    // Rows before startDate are dropped locally. The end date is applied only
                    // through the request.
                    pList = new List<DayTradeStrategyFloatIncomeQryResponse>(pReplay.Result.Where(r => r.InitDate >= startDate));
                }
                else
                {
                    MessageBox.Error(pReplay.ErrorInfo, "查询方案");
                }

                HisStrategySchemeDetailInfos = new ObservableCollection<DayTradeStrategyFloatIncomeQryResponse>(pList);
            }
        }
        #endregion

        //更新行情快照
        public void HandleSnapshot(QuoteSnapshot snapshot)
        {
            // Only codes already tracked are updated, so snapshots for other products are ignored.
            // Entries are stored under SchemeCode, so an update lands only when ProdCode equals
            // that code.
            if (quoteSnapshots.ContainsKey(snapshot.ProdCode))
            {
                quoteSnapshots[snapshot.ProdCode] = snapshot;
            }
        }

        //获取方案持仓量
        public int GetSchemeAmount(string stockCode)
        {
            // Returns 0 for a code with no scheme detail. For example, a code whose only detail
            // has status '1', ReportAmount 500 and SellAmount 200 returns 300.
            if (strategySchemeAmounDictionary.ContainsKey(stockCode))
            {
                return strategySchemeAmounDictionary[stockCode];
            }
            else
                return 0;
        }

        //统一计算方案收益率
        public void DrawTotalIncomePoint()
        {
            // Starts one Task.Run per scheme and returns without waiting for them. Each task
            // revalues the scheme's details at their last prices and appends one point to its
            // income curve.
            ObservableCollection<StrategySchemeInfo> schemes =
                new ObservableCollection<StrategySchemeInfo>();

            foreach (StrategySchemeInfo item in StrategySchemeInfos)
            {
                Task.Run(() =>
                {
                    StrategySchemeInfo schemeInfo = item;
                    foreach (var i in schemeInfo.StrategySchemeDetailInfos)
                    {
                        if (quoteSnapshots.ContainsKey(i.SchemeCode))
                        {
                            // Details without a snapshot keep their previous income. The income
                            // dictionary is expected to hold every listed detail's code.
                            schemeInfo.StrategySchemeDetailIncomeDic[i.SchemeCode]
                                .UpdateIncome((double)quoteSnapshots[i.SchemeCode].LastPrice);
                        }
                    }
                    
                    var totalIncome = getTotalIncome(schemeInfo);

					// Reads the selected scheme's number, so this expects a selection. Only the
					// selected scheme's curve is appended on the UI thread; the others are
					// appended from the worker thread.
					if (item.SchemeNo.Equals(StrategySchemeInfo.SchemeNo))
					{
						Execute.OnUIThread(() =>
						{
							item.TotalIncomeData.Add(totalIncome);
						});
					}
					else
					{
						item.TotalIncomeData.Add(totalIncome);
					}
                });
            }
        }

        /// <summary>
        /// Updates the given object and returns it. It tries an exact entrust-number key first,
        /// then any key whose part before '&amp;' equals the number, so a key such as 12345&amp;x
        /// matches 12345. With no match, FirstOrDefault yields a pair with a null Value and the
        /// record is returned unchanged.
        /// </summary>
        private StrategySchemeEntrustQryResponse change(StrategySchemeEntrustQryResponse strategySchemeEntrustInfo)
        {
            //代码
            if (SecuUser.TradeData.EntrustDictionary.TryGetValue(strategySchemeEntrustInfo.EntrustNo, out var entrust))
            {
                
            }
            else
            {
                entrust = SecuUser.TradeData.EntrustDictionary.Where(e => e.Key.Split('&')[0] == strategySchemeEntrustInfo.EntrustNo).FirstOrDefault().Value;
            }
            if (entrust != null)
            {
                // Every display field is overwritten from the account entrust, including
                // StockName, even if the account value is blank.
                strategySchemeEntrustInfo.EntrustTime = entrust.EntrustTime;
                strategySchemeEntrustInfo.EntrustStatus = entrust.EntrustStatus;

                strategySchemeEntrustInfo.StockName = entrust.StockName;
                strategySchemeEntrustInfo.EntrustBS = entrust.EntrustBS;
                strategySchemeEntrustInfo.EntrustPrice = entrust.EntrustPrice;
                strategySchemeEntrustInfo.EntrustAmount = entrust.EntrustAmount;
                strategySchemeEntrustInfo.BusinessAmount = entrust.BusinessAmount;
                strategySchemeEntrustInfo.BusinessPrice = entrust.BusinessPrice;
                strategySchemeEntrustInfo.BusinessBalance = entrust.BusinessBalance;
                strategySchemeEntrustInfo.ExchangeType = entrust.ExchangeType;
                strategySchemeEntrustInfo.EntrustProp = entrust.EntrustProp;
                strategySchemeEntrustInfo.CancelInfo = entrust.CancelInfo;

            }
            return strategySchemeEntrustInfo;
        }
        /// <summary>
        /// Works the same way for deals: an exact three-part key first, then a match where only the
        /// entrust-number part is compared before '&amp;'. The record is left unchanged when
        /// neither matches.
        /// </summary>
        private StrategySchemeDealQryResponse changeDeal(StrategySchemeDealQryResponse keptResponse)
        {
            DealDictionaryKey key = new DealDictionaryKey(keptResponse.EntrustNo, keptResponse.BusinessId, keptResponse.StockCode);
            if (SecuUser.TradeData.DealDictionary.TryGetValue(key, out var dealQryResponse))
            {

            }
            else
            {
                dealQryResponse = SecuUser.TradeData.DealDictionary.Where(d => d.Key.EntrustNo.Split('&')[0] == key.EntrustNo && d.Key.BusinessId == key.BusinessId && d.Key.StockCode == key.StockCode).FirstOrDefault().Value;
            }
            if (dealQryResponse != null)
            {
                keptResponse.StockName = dealQryResponse.StockName;
                keptResponse.EntrustProp = dealQryResponse.EntrustProp;
                keptResponse.EntrustBS = dealQryResponse.EntrustBS;
                keptResponse.BusinessAmount = dealQryResponse.BusinessAmount;
                keptResponse.BusinessPrice = dealQryResponse.BusinessPrice;
                keptResponse.BusinessBalance = dealQryResponse.BusinessBalance;
                keptResponse.BusinessTime = dealQryResponse.BusinessTime;
                keptResponse.ExchangeType = dealQryResponse.ExchangeType;
            }
            return keptResponse;
        }

        //计算方案收益率
        private StrategySchemeTotalIncomeInfo getTotalIncome(StrategySchemeInfo schemeInfo)
        {
            // One point sums StrategySchemeIncome over all income entries. The timestamp is to the
            // second, which is the resolution the fund push handler uses to replace a point.
            var x = schemeInfo.StrategySchemeDetailIncomeDic.Values;
            //收益曲线数据
            return new StrategySchemeTotalIncomeInfo
            {
                CurrTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                TotalIncome = x.Sum(d => d.StrategySchemeIncome)
            };
        }

        //计算方案持仓量
        private int calculateAmount(StrategySchemeDetailQryResponse i)
        {
            // A detail counts only with status '1' or '2', holding ReportAmount minus SellAmount.
            // For example, status '2' with 800 reported and 300 sold gives 500; any other status
            // gives 0.
            return (new[] {'1', '2'}.Contains(i.SchemeDetailStatus)) ? (i.ReportAmount - i.SellAmount) : 0;
        }

        #region 查询助手

        /// <summary>
        /// These helpers forward each request unchanged to the user's Api and return its task, so
        /// every query runs against the user captured at construction.
        /// </summary>
        private Task<Reply<StrategySchemeInfoQryResponse>> queryStrategySchemeInfo(StrategySchemeInfoQryRequest request)
        {
            return SecuUser.Api.QueryStrategySchemeInfo(request);
        }

        private Task<Reply<StrategySchemeDetailQryResponse>> queryStrategySchemeDetail(StrategySchemeDetailQryRequest request)
        {
            return SecuUser.Api.QueryStrategySchemeDetail(request);
        }

        private Task<Reply<StrategySchemeEntrustQryResponse>> strategySchemeEntrustQry(StrategySchemeEntrustQryRequest request)
        {
            return SecuUser.Api.QueryStrategySchemeEntrust(request);
        }

        private Task<Reply<StrategySchemeDealQryResponse>> strategySchemeDealQry(StrategySchemeDealQryRequest request)
        {
            return SecuUser.Api.QueryStrategySchemeDeal(request);
        }

        private Task<Reply<DayTradeStrategyFloatIncomeQryResponse>> queryDayTradeStrategyFloatIncome(DayTradeStrategyFloatIncomeQryRequest request)
        {
            return SecuUser.Api.QueryDayTradeStrategyFloatIncome(request);
        }

        private Task<Reply<DayTradeStrategyHisFloatIncomeQryResponse>> queryDayTradeStrategyHisFloatIncome(DayTradeStrategyHisFloatIncomeQryRequest request)
        {
            return SecuUser.Api.QueryDayTradeStrategyHisFloatIncome(request);
        }
        #endregion
    }
}
