/*
 * Keeps one shared instance that reads the algorithm module's settings from the system
 * configuration, subscribes every securities account to a fixed set of push topics, and queues
 * each pushed message for background handling. The constructor's order matters: InitUsers
 * subscribes the current accounts through AddUser, InitAlgoConfigInfo loads settings, Init starts
 * ConsumePushMessages on a pool thread, and the account-change and post-init events are hooked
 * last. MPM_OnPublished is the only producer shown for BlockingCollection, and it stores each
 * message as a subscription id, raw bytes and topic name. GetApi and RefreshStrategyInfo are entry
 * points for callers that hold an account or need the strategy list reloaded.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Algorithm;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using System.Collections.Generic;
using Bribebex.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using TORREBEX.WPF.Core;
using TORREBEX.Communication;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// 算法数据中心
    /// </summary>
    public partial class AlgoDataCenter : BindableBase
    {
        /// <summary>
        /// DataCenter 单例对象
        /// </summary>
        private static AlgoDataCenter Service { get; set; }

        /// <summary>
        /// Account 数据服务
        /// </summary>
        public static AlgoDataCenter Instance
        {
            // The first read builds the instance, which runs the whole constructor: accounts are
            // subscribed and the consumer task is started as a side effect of simply touching
            // Instance.
            get
            {
                if (Service == null)
                {
                    Service = new AlgoDataCenter();
                    // This is assigned only after the constructor returns, so any code run during
                    // construction sees ToolMenuId as 0.
                    Service.ToolMenuId = 503034;
                }
                return Service;
            }
        }

        /// <summary>
        /// 算法策略信息
        /// </summary>
        public ConcurrentDictionary<int, AlgoStrategyInfo> algoStrategyDictionary { get; set; }


        /// <summary>
        /// 证券交易所类型
        /// </summary>
        public string ExchangeType
        {
            // The value is kept by the base class's GetValue/SetValue, keyed by the property
            // expression, rather than in a field of this class.
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        private int toolmenuId;
        /// <summary>
        /// 菜单ID
        /// </summary>
        public int ToolMenuId
        {
            get { return toolmenuId; }
            set { toolmenuId = value; }
        }

        /// <summary>
        /// Starting with an empty object keeps AlgoConfigInfo non-null if InitAlgoConfigInfo throws
        /// before it replaces it, for example when the Global cast or the first GetItem fails.
        /// </summary>
        private AlgoConfigInfo algoConfigInfo = new AlgoConfigInfo();
        /// <summary>
        /// 算法模块配置信息
        /// </summary>
        public AlgoConfigInfo AlgoConfigInfo
        {
            get { return algoConfigInfo; }
            set { algoConfigInfo = value; }
        }

        /// <summary>
        /// InitAlgoConfigInfo replaces this list wholesale and hands the same list object to
        /// AlgoConfigInfo.DayTradeStrategyList, so both refer to one list.
        /// </summary>
        List<int> daytradeStrategyList = new List<int>();

        /// <summary>
        /// Holds the accounts already passed to AddUser; InitUsers compares new account lists
        /// against it to avoid subscribing an account twice across calls.
        /// </summary>
        private List<IUser> UserList;

        /// <summary>
        /// 存储方案模块信息
        /// </summary>
        private ConcurrentDictionary<Tuple<string, char>, QueryStrategyInfoResponse> API_AlogStrategyInfo = new ConcurrentDictionary<Tuple<string, char>, QueryStrategyInfoResponse>();

        /// <summary>
        /// 存储方案可终止策略Id List
        /// </summary>
        private ConcurrentDictionary<Tuple<string, char>, List<int>> API_Stop_AlogStrategyId = new ConcurrentDictionary<Tuple<string, char>, List<int>>();

        /// <summary>
        /// 存储查询方案信息
        /// </summary>
        private ConcurrentDictionary<Tuple<string, char>, ConcurrentDictionary<long, QuerySchemeInfoResponse>> API_Scheme = new ConcurrentDictionary<Tuple<string, char>, ConcurrentDictionary<long, QuerySchemeInfoResponse>>();

        /// <summary>
        /// 存储查询方案标的信息
        /// </summary>
        private ConcurrentDictionary<Tuple<string, char>, ConcurrentDictionary<long, ConcurrentDictionary<string, QuerySchemeInsInfoResponse>>> API_SchemeInstruction = new ConcurrentDictionary<Tuple<string, char>, ConcurrentDictionary<long, ConcurrentDictionary<string, QuerySchemeInsInfoResponse>>>();

        /// <summary>
        /// 存储查询方案策略单委托报塞信息
        /// </summary>
        private ConcurrentDictionary<Tuple<string, char>, ConcurrentDictionary<long, ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoEntrustResponse>>>> API_AlgoStrategyEntrust = new ConcurrentDictionary<Tuple<string, char>, ConcurrentDictionary<long, ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoEntrustResponse>>>>();

        /// <summary>
        /// 存储查询方案策略单成交报塞信息
        /// </summary>
        private ConcurrentDictionary<Tuple<string, char>, ConcurrentDictionary<long, ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoDealResponse>>>> API_AlgoStrategyDeal = new ConcurrentDictionary<Tuple<string, char>, ConcurrentDictionary<long, ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoDealResponse>>>>();
        
        /// <summary>
        /// 报塞入队
        /// </summary>
        private BlockingCollection<Tuple<int, byte[], string>> BlockingCollection = new BlockingCollection<Tuple<int, byte[], string>>();

        private readonly object syncObj1 = new object(), syncObj2 = new object(), syncObj3 = new object(), syncObj4 = new object();

        private bool isRunning;

        /// <summary>
        /// Because BlockingCollection is created by a field initialiser before this body runs,
        /// messages pushed while InitUsers is still subscribing are held in the queue until the
        /// consumer started by Init reads them.
        /// </summary>
        public AlgoDataCenter()
        {
            daytradeStrategyList = new List<int>();
            // UserList must exist before InitUsers, which calls Contains on it.
            UserList = new List<IUser>();
            InitUsers();

            InitAlgoConfigInfo();
            Init();
            // Both the account-change and auto-login events are routed to the same handler.
            MultiAccountService.Instance.OnMultiAccountChange += Instance_OnMultiAccountChange;
            MultiAccountService.Instance.OnAutoLogined += Instance_OnMultiAccountChange;

            // Subscribed last, so a PostInitMessage published during construction is not received
            // by this instance.
            InitPostEvent();
        }
        /// <summary>
        /// 初始化账号
        /// </summary>
        private void InitUsers()
        {
            // Copies the service's current accounts into a new list, so later changes to
            // MultiSecuUsers do not alter the list stored below.
            var userList = new List<IUser>();
            userList.AddRange(MultiAccountService.Instance.MultiSecuUsers);

            //添加用户
            foreach (var user in userList)
            {
                // On the first call UserList is empty, so every account is subscribed; on later
                // calls only accounts absent from the previous list reach AddUser.
                if (!UserList.Contains(user))
                {
                    AddUser(user);
                }
            }

            // The old list is replaced outright; accounts that have vanished are dropped from it
            // without any unsubscribe here.
            UserList = userList;
        }

        /// <summary>
        /// 初始化算法模块配置定义数据
        /// </summary>
        public void InitAlgoConfigInfo()
        {
            // One try covers the whole load; on failure only the message is logged and
            // AlgoConfigInfo keeps whatever had been filled so far.
            try
            {
                // The cast to the concrete Global throws if the registered IGlobal is another
                // type, which the catch below absorbs.
                Global global = (Global)IoC.Get<IGlobal>();

                // Each child item of this group describes one strategy, with its key used as the
                // strategy id.
                ConfigItem TradeRuleConfig = global.SystemConfig.GetItem("0830AdCustAttr");

                AlgoConfigInfo = new AlgoConfigInfo();

                foreach (ConfigItem config in TradeRuleConfig.Items)
                {
                    StrategyInfo StrategyInfo = new StrategyInfo();

                    StrategyInfo.AlogType = ObjectHelper.CastTo<string>(config.GetAttribute("01"), null);
                    // CastTo falls back to the given default, so a key that is not an integer
                    // becomes strategy id 0.
                    StrategyInfo.StrategyId = ObjectHelper.CastTo<int>(config.Key, 0);
                    StrategyInfo.IsSingleton = ObjectHelper.CastTo<bool>(config.GetAttribute("02"), false);
                    StrategyInfo.IsAutoDrop = ObjectHelper.CastTo<bool>(config.GetAttribute("03"), false);

                    // The first entry for an id wins; with keys "5", "5" and "x" the dictionary
                    // ends with ids 5 and 0 only.
                    if (!AlgoConfigInfo.DayTradeStrategyDic.ContainsKey(StrategyInfo.StrategyId))
                    {
                        AlgoConfigInfo.DayTradeStrategyDic.Add(StrategyInfo.StrategyId, StrategyInfo);
                    }
                }

                // Taken from the logged-in account rather than from a configuration item.
                AlgoConfigInfo.EnableExchangeType = global.SecuUser.IsTwoHub;
                // Booleans and integers below fall back to false or 0 when the item value cannot
                // be converted; EnableStockType and AlgoIntegrationURL are copied as raw strings.
                AlgoConfigInfo.EnableRecoverAndPause = ObjectHelper.CastTo<bool>(global.SystemConfig.GetItem("2869051").Value, false);
                AlgoConfigInfo.EnableStockType = global.SystemConfig.GetItem("2883727").Value;

                AlgoConfigInfo.IsAlgoIntegration = ObjectHelper.CastTo<bool>(global.SystemConfig.GetItem("2870405").Value, false);
                AlgoConfigInfo.AlgoIntegrationURL = global.SystemConfig.GetItem("2870406").Value;
                AlgoConfigInfo.AdviceStockEntrustAmount = ObjectHelper.CastTo<int>(global.SystemConfig.GetItem("2881678").Value, 0);
                AlgoConfigInfo.IsExcludeST = ObjectHelper.CastTo<bool>(global.SystemConfig.GetItem("2881679").Value, false);
                AlgoConfigInfo.WhiteListMode = ObjectHelper.CastTo<int>(global.SystemConfig.GetItem("2881797").Value, 0);

                // Unlike the dictionary above, this list keeps every key in order, duplicates
                // included, so the keys "5", "5" and "x" give 5, 5, 0.
                daytradeStrategyList = TradeRuleConfig.Items.Select(item => ObjectHelper.CastTo<int>(item.Key, 0)).ToList();
                AlgoConfigInfo.DayTradeStrategyList = daytradeStrategyList;
                AlgoConfigInfo.AuthBalancePercent = ObjectHelper.CastTo<double>(global.SystemConfig.GetItem("3129164").Value, 0);
            }
            catch (Exception ex)
            {
                // Only the message is logged and construction continues with partial settings.
                LogHelper.LogError(ex.Message);
            }

        }

        /// <summary>
        /// 通知处理
        /// </summary>
        private void InitPostEvent()
        {
          
            // Every PostInitMessage builds a fresh AlgoPortal from its UserParams and calls
            // InitView on it; no portal is reused between messages.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<PostInitMessage>>().Subscribe(s =>
            {
                new AlgoPortal(s.UserParams).InitView();
            });
        }

        /// <summary>
        /// 用户信息变化
        /// </summary>
        private void Instance_OnMultiAccountChange()
        {
        }

        /// <summary>
        /// 添加账号
        /// </summary>
        /// <param name="user"></param>
        private void AddUser(IUser user)
        {
            // The outer try catches failures in obtaining the subscriber or attaching the handler,
            // reported as a connection failure; failures of single topics are caught inside.
            try
            {
                // 订阅报塞
                var mPM = MC2SubscriberPool.Instance.GetMC2Subscriber((User)user);

                // The handler is attached before any Subscribe call, so messages on the first
                // topic cannot arrive before it is in place.
                mPM.OnPublished += MPM_OnPublished;

                #region 策略模块

                // 订阅「策略数据(待审)」报塞
                string topicAlgoProject = SettingService.Read<string>(CommTopic.ALGO_PROJECT_MODIFY_NEW);
                // Each topic has its own try, so one failed subscription is logged and named in a
                // notification while the remaining topics are still attempted.
                try
                {
                    var p4 = new MC2SubscribeParameter();
                    p4.TopicName = topicAlgoProject;
                    // Every subscription in this method uses the same two filters, the account's
                    // FundAccount and its AssetProp as text, and the same 10000 argument.
                    p4.SetFilter("dim_cust_code", user.FundAccount);
                    p4.SetFilter("asset_prop", user.AssetProp.ToString());
                    mPM.Subscribe(p4, 10000);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    Notification.Error($"订阅[{topicAlgoProject}]失败：{ex.Message}");
                }


                // 订阅「策略数据」报塞
                string topicAlgoStrategy = SettingService.Read<string>(CommTopic.ALGO_STRATEGY_MODIFY_NEW);
                try
                {
                    var p5 = new MC2SubscribeParameter();
                    p5.TopicName = topicAlgoStrategy;
                    p5.SetFilter("dim_cust_code", user.FundAccount);
                    p5.SetFilter("asset_prop", user.AssetProp.ToString());
                    mPM.Subscribe(p5, 10000);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    Notification.Error($"订阅[{topicAlgoStrategy}]失败：{ex.Message}");
                }


                // 订阅「执行计划数据(待审)」报塞
                string topicAlgoDetail = SettingService.Read<string>(CommTopic.ALGO_DETAIL_MODIFY_NEW);
                try
                {
                    var p6 = new MC2SubscribeParameter();
                    p6.TopicName = topicAlgoDetail;
                    p6.SetFilter("dim_cust_code", user.FundAccount);
                    p6.SetFilter("asset_prop", user.AssetProp.ToString());
                    mPM.Subscribe(p6, 10000);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    Notification.Error($"订阅[{topicAlgoDetail}]失败：{ex.Message}");
                }


                // 订阅「执行计划数据」报塞
                string topicAlgoIns = SettingService.Read<string>(CommTopic.ALGO_INS_MODIFY_NEW);
                try
                {
                    var p7 = new MC2SubscribeParameter();
                    p7.TopicName = topicAlgoIns;
                    p7.SetFilter("dim_cust_code", user.FundAccount);
                    p7.SetFilter("asset_prop", user.AssetProp.ToString());
                    mPM.Subscribe(p7, 10000);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    Notification.Error($"订阅[{topicAlgoIns}]失败：{ex.Message}");
                }


                // 订阅「策略委托数据(待审)」报塞
                string topicAlgoEntrust = SettingService.Read<string>(CommTopic.ALGO_ENTRUST_MODIFY_NEW);
                try
                {
                    var p8 = new MC2SubscribeParameter();
                    p8.TopicName = topicAlgoEntrust;
                    p8.SetFilter("dim_cust_code", user.FundAccount);
                    p8.SetFilter("asset_prop", user.AssetProp.ToString());
                    mPM.Subscribe(p8, 10000);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    Notification.Error($"订阅[{topicAlgoEntrust}]失败：{ex.Message}");
                }


                // 订阅「策略委托数据」报塞
                string topicAlgoEntrustCommond = SettingService.Read<string>(CommTopic.ALGO_ENTRUST_COMMOND_MODIFY_NEW);
                try
                {
                    var p9 = new MC2SubscribeParameter();
                    p9.TopicName = topicAlgoEntrustCommond;
                    p9.SetFilter("dim_cust_code", user.FundAccount);
                    p9.SetFilter("asset_prop", user.AssetProp.ToString());
                    mPM.Subscribe(p9, 10000);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    Notification.Error($"订阅[{topicAlgoEntrustCommond}]失败：{ex.Message}");
                }


                // 订阅「策略成交数据(待审)」报塞
                string topicAlgoDeal = SettingService.Read<string>(CommTopic.ALGO_DEAL_MODIFY_NEW);
                try
                {
                    var p10 = new MC2SubscribeParameter();
                    p10.TopicName = topicAlgoDeal;
                    p10.SetFilter("dim_cust_code", user.FundAccount);
                    p10.SetFilter("asset_prop", user.AssetProp.ToString());
                    mPM.Subscribe(p10, 10000);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    Notification.Error($"订阅[{topicAlgoDeal}]失败：{ex.Message}");
                }


                // 订阅「策略成交数据」报塞
                string topicAlgoDealCommond = SettingService.Read<string>(CommTopic.ALGO_DEAL_COMMOND_MODIFY_NEW);
                try
                {
                    var p11 = new MC2SubscribeParameter();
                    p11.TopicName = topicAlgoDealCommond;
                    p11.SetFilter("dim_cust_code", user.FundAccount);
                    p11.SetFilter("asset_prop", user.AssetProp.ToString());
                    mPM.Subscribe(p11, 10000);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    Notification.Error($"订阅[{topicAlgoDealCommond}]失败：{ex.Message}");
                }


                // 订阅算法报塞
                string topicAlgoExtra1 = SettingService.Read<string>(CommTopic.ALGO_EXTRA1_MODIFY_NEW);
                // This block and the next share a label but read different setting keys, EXTRA1
                // and EXTRA2, so they subscribe to two separate topics.
                try
                {
                    var p12 = new MC2SubscribeParameter();
                    p12.TopicName = topicAlgoExtra1;
                    p12.SetFilter("dim_cust_code", user.FundAccount);
                    p12.SetFilter("asset_prop", user.AssetProp.ToString());
                    mPM.Subscribe(p12, 10000);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    Notification.Error($"订阅[{topicAlgoExtra1}]失败：{ex.Message}");
                }


                // 订阅算法报塞
                string topicAlgoExtra2 = SettingService.Read<string>(CommTopic.ALGO_EXTRA2_MODIFY_NEW);
                try
                {
                    var p13 = new MC2SubscribeParameter();
                    p13.TopicName = topicAlgoExtra2;
                    p13.SetFilter("dim_cust_code", user.FundAccount);
                    p13.SetFilter("asset_prop", user.AssetProp.ToString());
                    mPM.Subscribe(p13, 10000);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    Notification.Error($"订阅[{topicAlgoExtra2}]失败：{ex.Message}");
                }
                #endregion 策略模块

            }
            catch (Exception ex)
            {
                // Reached when the subscriber lookup or handler attachment fails; in that case
                // none of the topics for this account are subscribed.
                UcfContext.LogException(ex);
                Notification.Error($"连接失败：{ex.Message}");
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Task.Run returns at once, so the constructor does not wait for ConsumePushMessages,
            // which runs on a pool thread.
            Task.Run(() => { ConsumePushMessages(); });
        }

        /// <summary>
        /// Runs on whatever thread the subscriber raises OnPublished; it only enqueues, so message
        /// handling happens on the consumer's thread instead.
        /// </summary>
        private void MPM_OnPublished(int subId, byte[] message, SubscribeRecvData subscribeData)
        {
            // Only the topic name is kept from subscribeData, so any other receive details are
            // gone once the message is queued; the collection has no bound, so Add does not wait
            // for the consumer.
            BlockingCollection.Add(Tuple.Create(subId, message, subscribeData.TopicName));
            // Logs one line per pushed message, naming its topic.
            LogHelper.LogInfo(subscribeData.TopicName);
        }

        /// <summary>
        /// 获取Tradeipi
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public PTradeApi GetApi(IUser user)
        {
            // An AssetProp of '7' is read as a CreUser; any other value is treated as a SecuUser,
            // and the cast throws InvalidCastException if the object is not of that type.
            return (PTradeApi)(user.AssetProp == '7' ? ((CreUser)user).Api : ((SecuUser)user).Api);
        }

        /// <summary>
        /// 刷新算法策略信息管理
        /// </summary>
        public async void RefreshStrategyInfo()
        {
            #region 00.载入并更新算法策略信息管理

            // ConfigureAwait(false) lets the end of this method resume on a pool thread rather
            // than the UI thread.
            await AlgoStrategyManage.Instance.LoadRefreshAlgoStrategyInfo().ConfigureAwait(false);

            #endregion
        }
    }
}
