/*
 * Keeps one option trading account's orders, deals, positions, assets and contract list in memory,
 * and publishes changes through the event aggregator. Initial state comes from async queries run
 * through the user's Api and query services. Live changes arrive in two ways: order replies from
 * UfxCallback events, and MC2 topic pushes that are parsed, filtered or deduplicated and then
 * placed on two blocking queues. Two background consumers drain those queues and merge each push
 * into EntrustDictionary and DealDictionary, deriving traded amount, price, balance and status.
 * InitData must run to start the consumers, subscribe the topics and load the data, and
 * UnSubscribe detaches the event handlers again.
 */
using DevExpress.Xpf.Grid;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;
using TORREBEX.Communication;
using TORREBEX.Log;
using QUABERIX.Core;
using QUABERIX.Common.Config;
using System.Collections.ObjectModel;
using Bribebex.License;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// EntrustLocker, NeedUpdate, IsUpdateFundHold, TradeDataInitialized,
    /// StockAccountCheckInterval, EventAggregator, the refresh timer and the push sound files come
    /// from TradeData. EntrustLocker is taken around the field merges (EntrustCopy, AssignDeal,
    /// AssignEntrust) and around the copies of order fields into outgoing messages.
    /// </summary>
    public class OptionTradeData : TradeData
    {
        /// <summary>
        /// 委托实时推送缓存
        /// </summary>
        private readonly BlockingCollection<OptionQryEntrustResponse> _entrustPushQueue = new BlockingCollection<OptionQryEntrustResponse>();

        /// <summary>
        /// 成交实时推送缓存
        /// </summary>
        private readonly BlockingCollection<OptionQryDealResponse> _dealPushQueue = new BlockingCollection<OptionQryDealResponse>();

        /// <summary>
        /// 实时委托推送Topic
        /// </summary>
        private string OPTION_ENTRUST_PUSH_RECV_TOPIC_NAME = string.Empty;

        /// <summary>
        /// 实时成交推送Topic
        /// </summary>
        private string OPTION_DEAL_PUSH_RECV_TOPIC_NAME = string.Empty;

        #region Private Properties

        #region 交易数据记录，重新登录之后数据会清空
        /// <summary>
        /// 已接收的成交推送标识
        /// </summary>
        private HashSet<DealDictionaryKey> _checkQueue = new HashSet<DealDictionaryKey>();
        #endregion


        #region 数据集合

        /// <summary>
        /// 全部委托数据
        /// </summary>
        private ConcurrentDictionary<string /*委托编号*/, OptionQryEntrustResponse> _entrustDictionary;
        /// <summary>
        /// Keyed by EntrustNo, so each order number has one stored object. Later replies, pushes
        /// and queries update that object in place, so an order handed out in a message keeps
        /// seeing the changes. Orders are removed only when an order query succeeds with no rows,
        /// which clears the whole map.
        /// </summary>
        public ConcurrentDictionary<string, OptionQryEntrustResponse> EntrustDictionary
        {
            get { return _entrustDictionary; }
            private set { _entrustDictionary = value; }
        }

        /// <summary>
        /// 全部成交数据
        /// </summary>
        private ConcurrentDictionary<DealDictionaryKey /*委托号、成交编号和合约代码*/, OptionQryDealResponse> _dealDictionary;
        /// <summary>
        /// Keyed by entrust number, BusinessId and OptionCode together. Entries are added with
        /// TryAdd, so a second deal with the same key keeps the first object. QueryDealInfos clears
        /// and rebuilds the map, while plain deal pushes (RealType and RealStatus both '0') add to
        /// it through SetDealResponse.
        /// </summary>
        public ConcurrentDictionary<DealDictionaryKey, OptionQryDealResponse> DealDictionary
        {
            get { return _dealDictionary; }
            private set { _dealDictionary = value; }
        }

        /// <summary>
        /// 期权交易用户
        /// </summary>
        private OptionUser _user;
        /// <summary>
        /// Supplies the fund account that filters callbacks and pushes, the NodeType that selects
        /// per-node behaviour, InitDate for date defaults, AssetProp for outgoing messages and the
        /// Api used for queries and push parsing.
        /// </summary>
        protected OptionUser User
        {
            get { return _user; }
            private set { _user = value; }
        }

        /// <summary>
        /// 委托数据查询服务类
        /// </summary>
        private IQueryService _entrustService;
        protected IQueryService EntrustService
        {
            get { return _entrustService; }
            private set { _entrustService = value; }
        }

        /// <summary>
        /// 成交数据查询服务类
        /// </summary>
        private IQueryService _dealService;
        protected IQueryService DealService
        {
            get { return _dealService; }
            private set { _dealService = value; }
        }

        /// <summary>
        /// 资产数据查询服务类
        /// </summary>
        private IQueryService _assetService;
        protected IQueryService AssetService
        {
            get { return _assetService; }
            private set { _assetService = value; }
        }

        /// <summary>
        /// 持仓数据查询服务类
        /// </summary>
        private IQueryService _positionService;
        protected IQueryService PositionService
        {
            get { return _positionService; }
            private set { _positionService = value; }
        }

        /// <summary>
        /// Contract details keyed by OptionCode and filled by QueryOptionCodes. Contract units per
        /// lot, names and exercise dates are looked up here. A lookup that misses usually leaves
        /// the derived value as it was; only the order overload of SetOptionCodeToResponse blanks
        /// the names instead.
        /// </summary>
        private Dictionary<string, OptionQryOptionCodeResponse> _allOptionCodeDic;
        public Dictionary<string, OptionQryOptionCodeResponse> AllOptionCodeDic
        {
            get { return _allOptionCodeDic; }
            set { _allOptionCodeDic = value; }
        }

        /// <summary>
        /// Groups contracts by underlying StockCode. QueryOptionCodes adds a given OptionCode to a
        /// stock's list at most once.
        /// </summary>
        private Dictionary<string, List<OptionQryOptionCodeResponse>> _stockCodeToOptionCodeDic;
        public Dictionary<string, List<OptionQryOptionCodeResponse>> AllOptionStockCodeDic
        {
            get { return _stockCodeToOptionCodeDic; }
            set { _stockCodeToOptionCodeDic = value; }
        }
        #endregion

        #region 持仓数据
        /// <summary>
        /// 持仓数据
        /// </summary>
        public ObservableCollection<OptionQryPositionResponse> Positions
        {
            // QueryPositions replaces the whole collection instead of editing it, so a refresh
            // shows up as a property change rather than as item changes.
            get { return GetValue<ObservableCollection<OptionQryPositionResponse>>(() => Positions); }
            set { SetValue(() => Positions, value); }
        }
        #endregion

        #region 资产数据
        /// <summary>
        /// 资产数据
        /// </summary>
        public ObservableCollection<OptionQryAssetResponse> Asset
        {
            // Replaced as a whole by QueryAsset, like Positions, and reset to an empty collection
            // when the query fails.
            get { return GetValue<ObservableCollection<OptionQryAssetResponse>>(() => Asset); }
            set { SetValue(() => Asset, value); }
        }

        /// <summary>
        /// Chosen by QueryAsset. It is the first asset row, or on O32 nodes the row matching the
        /// securities user's default account, and a new empty object when no rows came back.
        /// </summary>
        public OptionQryAssetResponse CurrentAsset
        {
            get { return GetValue<OptionQryAssetResponse>(() => CurrentAsset); }
            set { SetValue(() => CurrentAsset, value); }

        }
        #endregion

        /// <summary>
        /// 资金账户数据
        /// </summary>
        public ObservableCollection<AmAssetQryResponse> AmAssetInfos
        {
            // Not filled anywhere in this class. QueryAsset reads this property from the
            // securities user's TradeData to find the default account.
            get { return GetValue<ObservableCollection<AmAssetQryResponse>>(() => AmAssetInfos); }
            set { SetValue(() => AmAssetInfos, value); }
        }

        private List<StockAccountQryResponse> _stockAccountInfos;
        /// <summary>
        /// Null until QueryOptionStockAccount first runs, then a list that is empty after a failed
        /// query. GetStockAccountIdNo queries again only while it is null, whereas RobinCheck also
        /// retries while it is empty.
        /// </summary>
        public List<StockAccountQryResponse> OptionStockAccountInfos
        {
            get { return _stockAccountInfos; }
            set { _stockAccountInfos = value; }
        }

        private List<AccountQryResponse> _accountInfos;
        /// <summary>
        /// Set by QueryOptionFundAccount, and an empty list after a failed query.
        /// </summary>
        public List<AccountQryResponse> OptionFundAccountInfos
        {
            get { return _accountInfos; }
            set { _accountInfos = value; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public OptionTradeData(OptionUser user)
        {
            // The collections and query services are created before the UfxCallback handlers are
            // attached. A reply handled right after attaching goes through UpdateEntrustResponse,
            // which already needs EntrustDictionary.
            User = user;

            EntrustDictionary = new ConcurrentDictionary<string, OptionQryEntrustResponse>();
            DealDictionary = new ConcurrentDictionary<DealDictionaryKey, OptionQryDealResponse>();

            Asset = new ObservableCollection<OptionQryAssetResponse>();
            Positions = new ObservableCollection<OptionQryPositionResponse>();
            AllOptionCodeDic = new Dictionary<string, OptionQryOptionCodeResponse>();
            AllOptionStockCodeDic = new Dictionary<string, List<OptionQryOptionCodeResponse>>();

            // Each query service is bound to this user. The Query methods call Query(true) on them
            // and use the reply only when it is the matching typed Reply.
            EntrustService = new OptionEntrustQueryService(user);
            DealService = new OptionDealQueryService(user);
            AssetService = new OptionAssetQueryService(user);
            PositionService = new OptionPositionQueryService(user);

            // OnEntrustResponse and OnEntrustReply both compare the fund account first, so events
            // for any other fund account are ignored.
            UfxCallback.OnEntrustResponse += OnEntrustResponse;

            UfxCallback.OnEntrustReply += OnEntrustReply;

            #region Tonglian Compatible
            // The two fields set here hold setting keys, not topic names. SubscribeEntrustPush,
            // SubscribeDealPush and SecuritiesTradeSubscriber_OnPublished pass them to
            // SettingService.Read<string> to get the topic that is actually subscribed and
            // matched. Every node type in this list uses the plain FB1A and FB6A keys.
            if (user.NodeType == NodeType.UST ||
                user.NodeType == NodeType.O32 ||
                user.NodeType == NodeType.HTS ||
                user.NodeType == NodeType.KCXP ||
                user.NodeType == NodeType.CALVORIA ||
                user.NodeType == NodeType.JZ_UFX ||
                user.NodeType == NodeType.NORRAVEX ||
                user.NodeType == NodeType.ABOSS ||
                user.NodeType == NodeType.XTP)
            {
                OPTION_ENTRUST_PUSH_RECV_TOPIC_NAME = Topic.TOPIC_REPORT_OPTION_PUSH_FB1A;
                OPTION_DEAL_PUSH_RECV_TOPIC_NAME = Topic.TOPIC_DEAL_OPTION_PUSH_FB6A;
            }
            else
            {
                // For every other node type, the IS_T2_BROKER setting selects the TOSTRADE
                // variants of both keys. The same setting also makes SubscribeLogout skip the
                // logout topic.
                bool bIsT2Broker = SettingService.Read<bool>(Bribebex.Core.BaseSettings.IS_T2_BROKER);
                OPTION_ENTRUST_PUSH_RECV_TOPIC_NAME = bIsT2Broker ?
                    Topic.TOPIC_REPORT_OPTION_TOSTRADE_PUSH_FB1A : Topic.TOPIC_REPORT_OPTION_PUSH_FB1A;
                OPTION_DEAL_PUSH_RECV_TOPIC_NAME = bIsT2Broker ?
                    Topic.TOPIC_DEAL_OPTION_TOSTRADE_PUSH_FB6A : Topic.TOPIC_DEAL_OPTION_PUSH_FB6A;
            }


            #endregion

        }
        #endregion

        #region Ufx Callback Methods
        /// <summary>
        /// Handles an order reply whose sender is the order itself. A sender that is not an
        /// OptionQryEntrustResponse, or that belongs to another fund account, is ignored. The reply
        /// is normalised (date, contract names, blank CoveredFlag, forced status) and then merged
        /// like a placed-order response.
        /// </summary>
        private void OnEntrustReply(object sender, bool isSuccess)
        {
            if (sender is OptionQryEntrustResponse)
            {
                OptionQryEntrustResponse x = sender as OptionQryEntrustResponse;
                if (x.FundAccount != User.FundAccount)
                {
                    return;
                }
                if (x.InitDate == 0)
                {
                    // A missing InitDate falls back to the user's InitDate. When that is also 0,
                    // it becomes today's date as an eight-digit yyyyMMdd integer. The same
                    // fallback recurs wherever this class fills in a date.
                    x.InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString(@"yyyyMMdd")) : User.InitDate;
                }
                SetOptionCodeToResponse(x);
                // A CoveredFlag of char 0 becomes a space, which matches what OnEntrustResponse
                // does for new orders.
                x.CoveredFlag = x.CoveredFlag == 0 ? ' ' : x.CoveredFlag;

                // JZ_UFX and CYLENO replies are forced to status '2' whatever the reply carried.
                if (User.NodeType == NodeType.JZ_UFX || User.NodeType == NodeType.CYLENO)
                {
                    x.EntrustStatus = '2';
                }
                // IsGetResponse marks that an order reply was seen. UpdateEntrustResponse also
                // sets it on the stored order when one already exists.
                x.IsGetResponse = true;

                UpdateEntrustResponse(x);
            }
        }

        /// <summary>
        /// Turns a placed-order response into a stored order. Only the two function numbers in the
        /// switch are handled; every other number is ignored. The order starts with EntrustType '0'
        /// and status '0', except that the same two node types as in OnEntrustReply force status
        /// '2'.
        /// </summary>
        private void OnEntrustResponse(EntrustResponse x, int nNo, int nRequestId)
        {
            if (x.FundAccount != User.FundAccount)
            {
                return;
            }
            switch (nNo)      //下单报盘
            {
                case 338011:
                case 362400:
                    // FundAccount comes from User rather than from the response, and the
                    // response's StockCode is stored as OptionCode. RequestId ties the order to
                    // the request number passed with the callback.
                    OptionQryEntrustResponse oe = new OptionQryEntrustResponse
                    {
                        InitDate = x.InitDate,
                        BatchNo = x.BatchNo,
                        EntrustNo = x.EntrustNo,
                        ExchangeType = x.ExchangeType,
                        FundAccount = User.FundAccount,
                        OptionCode = x.StockCode,
                        EntrustBS = x.EntrustBS,
                        EntrustOC = x.EntrustOC,
                        CoveredFlag = x.CoveredFlag == 0 ? ' ' : x.CoveredFlag,
                        EntrustAmount = x.EntrustAmount,
                        EntrustPrice = x.EntrustPrice,
                        EntrustStatus = '0',
                        EntrustType = '0',
                        EntrustTime = x.EntrustTime,
                        EntrustProp = x.EntrustProp,
                        RequestId = nRequestId,
                        QuoteNo = x.QuoteNo,
                        AccountCode = x.AccountCode,
                        IsGetResponse = true,
                        CreateTime = x.CreateTime
                    };
                    if (User.NodeType == NodeType.JZ_UFX || User.NodeType == NodeType.CYLENO)
                    {
                        oe.EntrustStatus = '2';
                    }

                    if (oe.InitDate == 0)
                    {
                        oe.InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString(@"yyyyMMdd")) : User.InitDate;
                    }

                    // Contract names are set before the merge, so a new order enters
                    // EntrustDictionary with them. For an order that already exists,
                    // UpdateEntrustResponse copies only the request, quote, amount, price and
                    // creation fields, so the stored status is kept.
                    SetOptionCodeToResponse(oe);
                    UpdateEntrustResponse(oe);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Mc2SubscribeCallback
        /// <summary>
        /// Routes each MC2 push by topic. Each expected topic name is read from settings by key
        /// when the message arrives and compared with the received TopicName. A push on any other
        /// topic is ignored. Parsing and queuing happen here, on the thread that raised
        /// OnPublished; the merge happens later on a consumer task.
        /// </summary>
        void SecuritiesTradeSubscriber_OnPublished(int ErrorNo, byte[] pMessage, SubscribeRecvData pRecvData)
        {
            string pMessageTopic = pRecvData.TopicName;
            if (pMessageTopic == SettingService.Read<string>(OPTION_ENTRUST_PUSH_RECV_TOPIC_NAME))
            {//期权委托主推
                NoticeOptionEntrustPush(pMessage);
            }
            else if (pMessageTopic == SettingService.Read<string>(OPTION_DEAL_PUSH_RECV_TOPIC_NAME))
            {//期权成交主推
                NoticeOptionDealPush(pMessage);
            }
            else if (pMessageTopic == SettingService.Read<string>(Bribebex.Core.BaseSettings.LOGOUT_PUSH_RECV_TOPIC_NAME))
            {//登出主推
                NoticeFundLogout(pMessage);
            }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// The queue consumers are started before the topics are subscribed. SubscribeAccNumModel
        /// blocks this call until the fund account query finishes, except on the node types it
        /// skips. The asset and trade-data loads run in the background and can finish in any order.
        /// The refresh timer is started last.
        /// </summary>
        public override void InitData()
        {
            //1、推送数据缓存池启动
            SubscribeReportPush();

            SubscribeMc2TopicService();

            F10Active();

            SubscribeAccNumModel();

            SubscribeF10Topic();

            //2、初始数据
            InitTradeData();

            StartRefreshTimer();
        }

        protected override void InitTradeData()
        {
            // Runs UpdateTradeData on the thread pool so that InitData does not wait for the three
            // queries.
            Task.Run(UpdateTradeData);
        }

        /// <summary>
        /// 期权异步方法
        /// 1.资产数据
        /// 2.持仓数据
        /// </summary>
        /// <returns></returns>
        protected override async Task Update()
        {
            // Assets are queried before positions. The TimingUpdateMessage is published only after
            // both queries have finished, whether or not their replies carried errors.
            await QueryAsset();

            await QueryPositions();

            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Publish(new TimingUpdateMessage { FundAccount = User.FundAccount });

        }

        /// <summary>
        /// Counts calls in StockAccountCheckInterval and retries the securities account query on
        /// every tenth call (the 10th, the 20th and so on), but only while the list is null or
        /// empty. Once the list holds entries, nothing is queried here.
        /// </summary>
        protected override async void RobinCheck()
        {
            #region 证券账户自动检查

            StockAccountCheckInterval++;
            if (StockAccountCheckInterval % 10 == 0)
            {
                if (OptionStockAccountInfos == null || OptionStockAccountInfos.Count == 0)
                {
                    await QueryOptionStockAccount();
                }
            }
            #endregion
        }
        #endregion

        #region Query Methods

        #region 期权合约
        /// <summary>
        /// 初始化所有期权合约
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryOptionCodes()
        {
            // Example: a successful reply with two contracts of one StockCode gives two
            // AllOptionCodeDic entries and one per-stock list of two. Running it again with the
            // same reply adds nothing, because both maps skip codes already present.
            OptionQryOptionCodeRequest request = new OptionQryOptionCodeRequest(User);
            Reply<OptionQryOptionCodeResponse> reply = await User.Api.QueryOptionCode(request);

            // An empty or failed result clears both contract maps. A successful one adds to the
            // existing maps without clearing them, and a contract already in a per-stock list is
            // not added again.
            if (!reply.HasError && reply.Result.Count > 0)
            {
                foreach (OptionQryOptionCodeResponse x in reply.Result)
                {
                    if (!AllOptionCodeDic.ContainsKey(x.OptionCode))
                    {
                        AllOptionCodeDic.Add(x.OptionCode, x);
                    }
                    //将证券代码对应的期权合约也存储
                    if (!AllOptionStockCodeDic.ContainsKey(x.StockCode))
                    {
                        List<OptionQryOptionCodeResponse> lstTmp = new List<OptionQryOptionCodeResponse>();
                        lstTmp.Add(x);
                        AllOptionStockCodeDic.Add(x.StockCode, lstTmp);
                    }
                    else if (!AllOptionStockCodeDic[x.StockCode].Any(o => o.OptionCode == x.OptionCode))
                    {
                        AllOptionStockCodeDic[x.StockCode].Add(x);
                    }
                }
            }
            else
            {
                AllOptionCodeDic = new Dictionary<string, OptionQryOptionCodeResponse>();
                AllOptionStockCodeDic = new Dictionary<string, List<OptionQryOptionCodeResponse>>();
            }
            return reply;
        }
        #endregion

        /// <summary>
        /// 期权委托信息查询
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryEntrustInfos()
        {
            // Merges queried orders into EntrustDictionary. New order numbers are added as given,
            // and existing ones are updated in place by EntrustCopy. Orders missing from a
            // non-empty result stay in the map. The reply is returned unchanged, errors included,
            // so the caller can log it.
            Reply reply = await EntrustService.Query(true);
            if (!reply.HasError && reply is Reply<OptionQryEntrustResponse>)
            {
                List<OptionQryEntrustResponse> entrusts = (reply as Reply<OptionQryEntrustResponse>).Result;

                if (entrusts.Count == 0)
                {
                    EntrustDictionary.Clear();
                }
                else
                {
                    // While the re-init flag is not yet set, the first order's EntrustDate is
                    // compared with the user's InitDate. A positive date that differs sets
                    // @global.NeedInitClientAgain, and a 0 leaves the flag as it was. Once the
                    // flag is true, this code never clears it.
                    if (!@global.NeedInitClientAgain)
                    {
                        int nInitDate = entrusts.FirstOrDefault().EntrustDate;
                        if (nInitDate > 0)
                        {
                            @global.NeedInitClientAgain = User.InitDate != nInitDate ? true : false;
                        }
                    }
                }
                entrusts.ForEach(entrust =>
                {
                    if (entrust.EntrustProp == "17")
                    {
                        //如果是大宗交易数据不加载
                        return;
                    }
                    if (User.NodeType == NodeType.KCXP || User.NodeType == NodeType.CALVORIA)
                    {
                        // For KCXP and CALVORIA nodes the traded price is recomputed as balance / lots
                        // / contract units. An order with nothing traded gets 0.
                        if (AllOptionCodeDic.TryGetValue(entrust.OptionCode, out var optionQryOptionCodeResponse))
                        {
                            // Example: BusinessBalance 5000, BusinessAmount 5 lots and
                            // AmountPerHand 10000 give 5000 / 5 / 10000 = 0.1. When the contract
                            // is not in AllOptionCodeDic, the queried price is kept.
                            entrust.BusinessPrice = entrust.BusinessAmount == 0
                                ? 0
                                : entrust.BusinessBalance / entrust.BusinessAmount / optionQryOptionCodeResponse.AmountPerHand;
                        }
                    }


                    // The copy inside the update delegate runs under EntrustLocker, so it does not
                    // interleave with AssignDeal or AssignEntrust on the consumer threads. The
                    // existing object is returned, so the queried object is dropped and references
                    // already handed out stay current.
                    EntrustDictionary.AddOrUpdate(entrust.EntrustNo, entrust, (key, value) =>
                    {
                        lock (EntrustLocker)
                        {
                            EntrustCopy(value, entrust);
                        }
                        return value;
                    });
                });
            }
            return reply;
        }

        /// <summary>
        /// 期权成交信息查询
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryDealInfos()
        {
            // Unlike the order query, a successful deal query rebuilds DealDictionary from
            // scratch. On failure the map is left as it was and no DealInfoUpdateMessage is
            // published.
            Reply reply = await DealService.Query(true);
            if (!reply.HasError && reply is Reply<OptionQryDealResponse>)
            {
                List<OptionQryDealResponse> deals = (reply as Reply<OptionQryDealResponse>).Result;

                DealDictionary.Clear();

                for (int i = 0; i < deals.Count; i++)
                {
                    OptionQryDealResponse d = deals[i];
                    if (d.EntrustProp == "17")
                    {
                        //如果是大宗交易数据不加载
                        continue;
                    }
                    if (d.InitDate == 0)
                    {
                        d.InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString(@"yyyyMMdd")) : User.InitDate;
                    }
                    // Recomputes BusinessBalance from price, lots and AmountPerHand, overwriting
                    // the queried balance when the contract is known. For example, price 0.2, 3
                    // lots and 10000 units give 6000.
                    CalculationBusinessBalance(d);
                    // The key is the same one SetDealResponse builds for pushed deals, so a later
                    // push of a deal that was already queried is not added a second time.
                    DealDictionary.TryAdd(new DealDictionaryKey(d.EntrustNo, d.BusinessId, d.OptionCode), d);
                }

                // Published only after a successful query, once every row has been stored.
                EventAggregator.GetEvent<PubSubEvent<DealInfoUpdateMessage>>().Publish(new DealInfoUpdateMessage { FundAccount = User.FundAccount });
            }

            return reply;
        }
        /// <summary>
        /// 期权持仓信息查询
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryPositions()
        {
            // Each position is filled in from its contract. Exercise dates are always copied,
            // while OptionType and AmountPerHand are copied only when the position carries 0.
            // Positions whose contract is unknown keep their own values.
            Reply reply = await PositionService.Query(true);
            if (!reply.HasError && reply is Reply<OptionQryPositionResponse>)
            {
                var positions = (reply as Reply<OptionQryPositionResponse>).Result;
                foreach (OptionQryPositionResponse x in positions)
                {
                    if (AllOptionCodeDic.TryGetValue(x.OptionCode, out OptionQryOptionCodeResponse value))
                    {
                        x.ExeBeginDate = value.ExeBeginDate;
                        x.ExeEndDate = value.ExeEndDate;
                        if (x.OptionType == 0)
                        {
                            x.OptionType = value.OptionType;
                        }

                        if (x.AmountPerHand == 0)
                        {
                            x.AmountPerHand = value.AmountPerHand;
                        }

                    }
                }
                // A failed query sets Positions to an empty collection instead of keeping the
                // previous result.
                Positions = new ObservableCollection<OptionQryPositionResponse>(positions);
            }
            else
            {
                Positions = new ObservableCollection<OptionQryPositionResponse>();
            }

            return reply;
        }
        #region 资产数据
        /// <summary>
        /// 期权资产信息查询
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryAsset()
        {
            // A failed query resets Asset to an empty collection and CurrentAsset to a new empty
            // object, so earlier values are no longer shown.
            Reply reply = await AssetService.Query(true);
            if (!reply.HasError && reply is Reply<OptionQryAssetResponse>)
            {
                var asset = (reply as Reply<OptionQryAssetResponse>).Result;
                Asset = new ObservableCollection<OptionQryAssetResponse>(asset);
                CurrentAsset = new OptionQryAssetResponse();
                if (Asset.Count > 0)
                {
                    CurrentAsset = Asset.FirstOrDefault();
                    // O32 nodes prefer the asset whose account code matches the default account of
                    // the securities user. When no asset matches, the first asset is kept.
                    if (User.NodeType == NodeType.O32)
                    {
                        // The default account comes from the securities user's AmAssetInfos. If no
                        // entry is marked IsDefault, CurrentAsset stays the first row.
                        SecuUser user = (SecuUser)Bribebex.WPF.Core.IoC.Get<IGlobal>().SecuUser;
                        var defaultAsset = user.TradeData.AmAssetInfos.FirstOrDefault(a => a.IsDefault);
                        if (defaultAsset != null)
                        {
                            CurrentAsset = asset.FirstOrDefault(c => c.AccountCode == defaultAsset.AccountCode) ?? CurrentAsset;
                        }
                    }
                }
            }
            else
            {
                Asset = new ObservableCollection<OptionQryAssetResponse>();
                CurrentAsset = new OptionQryAssetResponse();
            }
            return reply;
        }
        #endregion

        /// <summary>
        /// 期权股东代码查询
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryOptionStockAccount()
        {
            // On success, the reply's own list becomes OptionStockAccountInfos while the Api
            // receives a separate copy. On failure both become empty lists, which RobinCheck later
            // retries.
            StockAccountQryRequest request = new StockAccountQryRequest(User);
            Reply<StockAccountQryResponse> reply = await User.Api.QueryStockAccount(request);

            if (!reply.HasError)
            {
                OptionStockAccountInfos = reply.Result;
                User.Api.StockAccountInfos = new List<StockAccountQryResponse>(reply.Result);
            }
            else
            {
                OptionStockAccountInfos = new List<StockAccountQryResponse>();
                User.Api.StockAccountInfos = new List<StockAccountQryResponse>();
            }
            return reply;
        }

        /// <summary>
        /// 获取股东证件号，目前主要用于期权行权，期权平台对于股东证件号使用十分严格
        /// </summary>
        /// <param name="exchangeType">交易市场</param>
        /// <returns></returns>
        public async Task<string> GetStockAccountIdNo(string exchangeType)
        {
            // Queries accounts only while the list is null; an empty list is not queried again
            // here. Returns the IdNo of the first account whose ExchangeType equals the argument,
            // or an empty string when no account matches or the query failed.
            string idno = string.Empty;

            if (OptionStockAccountInfos == null)
            {
                await QueryOptionStockAccount();
            }


            if (OptionStockAccountInfos != null && OptionStockAccountInfos.Any(s => s.ExchangeType == exchangeType))
            {
                idno = OptionStockAccountInfos.FirstOrDefault(o => o.ExchangeType == exchangeType).IdNo;
            }

            return idno;
        }

        /// <summary>
        /// 查询资金账户信息
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryOptionFundAccount()
        {
            AccountQryRequest request = new AccountQryRequest(User);
            Reply<AccountQryResponse> reply = await User.Api.QueryAccount(request);

            if (!reply.HasError)
            {
                OptionFundAccountInfos = reply.Result;
            }
            else
            {
                OptionFundAccountInfos = new List<AccountQryResponse>();
            }
            return reply;
        }
        #endregion

        #region 成交和委托数据

        /// <summary>
        /// 获取期权成交查询信息，主要用于期权平台
        /// </summary>
        /// <returns></returns>
        public List<OptionQryDealResponse> GetOptionDealInfos()
        {
            // Returns a new list sorted descending by BusinessId in the order IntComparer defines.
            // The items are the live stored deals, not copies.
            return DealDictionary.Values.OrderByDescending(i => i.BusinessId, new IntComparer()).ToList();
        }

        /// <summary>
        /// 获取期权委托信息，主要用于期权平台
        /// </summary>
        /// <returns></returns>
        public List<OptionQryEntrustResponse> GetOptionEntrustInfos()
        {
            // Returns a new list sorted descending by EntrustNo in the order IntComparer defines.
            // The items are the live stored orders, so later merges show through them.
            return EntrustDictionary.Values.OrderByDescending(i => i.EntrustNo, new IntComparer()).ToList();
        }

        #endregion

        /// <summary>
        /// 初始化推送数据缓存池
        /// </summary>
        private void SubscribeReportPush()
        {
            // Starts one consumer task per queue. Each task blocks inside GetConsumingEnumerable
            // while its queue is empty, so pushes of one kind are merged one at a time in arrival
            // order. Order pushes and deal pushes run on separate tasks and can interleave, and
            // the merges take EntrustLocker.
            Task.Run(() => DealNoticeProcessor());
            Task.Run(() => EntrustNoticeProcessor());
        }

        private void DealNoticeProcessor()
        {
            // A deal whose update throws is logged and skipped without playing the deal sound, and
            // the loop keeps waiting for the next push.
            foreach (OptionQryDealResponse x in _dealPushQueue.GetConsumingEnumerable())
            {
                try
                {
                    UpdateDealResponse(x);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex, "");
                    continue;
                }
                this.PlaySound(DealPushSoundFile);
            }
        }

        private void EntrustNoticeProcessor()
        {
            // Mirrors DealNoticeProcessor for order pushes. EntrustPushSoundFile is played only
            // after a merge that did not throw.
            foreach (OptionQryEntrustResponse x in _entrustPushQueue.GetConsumingEnumerable())
            {
                try
                {
                    UpdateEntrustPushResponse(x);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex, "");
                    continue;
                }

                this.PlaySound(EntrustPushSoundFile);
            }
        }

        /// <summary>
        /// 订阅mc2推送
        /// </summary>
        private void SubscribeMc2TopicService()
        {
            try
            {
                // The handler is attached before the topics are subscribed. Each subscribe step
                // catches its own errors from building and sending the subscription, so a failed
                // order subscription still lets the deal and logout ones proceed. This outer catch
                // covers getting the subscriber, attaching the handler and the setting reads done
                // outside those inner try blocks.
                MC2Subscriber securitiesTradeSubscriber = MC2SubscriberPool.Instance.GetMC2Subscriber(User);
                securitiesTradeSubscriber.OnPublished += SecuritiesTradeSubscriber_OnPublished;
                SubscribeEntrustPush(securitiesTradeSubscriber);
                SubscribeDealPush(securitiesTradeSubscriber);

                //资金账户退出登录主推
                SubscribeLogout(securitiesTradeSubscriber);

            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex, null);
                Notification.Error(string.Format("用户{0}在订阅期权交易数据主题时发生异常：{1}", User.FundAccount, ex.Message));
            }
        }
        public virtual void UnSubscribe()
        {
            // Detaches the handlers attached in the constructor and in SubscribeMc2TopicService.
            // The subscriber is fetched again from the pool by User.
            MC2Subscriber subscriber = MC2SubscriberPool.Instance.GetMC2Subscriber(User);
            subscriber.OnPublished -= SecuritiesTradeSubscriber_OnPublished;
            UfxCallback.OnEntrustResponse -= OnEntrustResponse;
            UfxCallback.OnEntrustReply -= OnEntrustReply;
        }

        private void SubscribeEntrustPush(IMC2Subscriber subscriber)
        {
            string topicName = SettingService.Read<string>(OPTION_ENTRUST_PUSH_RECV_TOPIC_NAME);

            try
            {
                MC2SubscribeParameter oMC2SubscribeParameter = new MC2SubscribeParameter();
                oMC2SubscribeParameter.TopicName = topicName;
                // The filter limits the order topic to this user's fund account. The deal and
                // logout subscriptions use their own filter keys for the same account.
                oMC2SubscribeParameter.SetFilter(Topic.TOPIC_ENTRUST_KEY_FUND_ACCOUNT, User.FundAccount);
                subscriber.Subscribe(oMC2SubscribeParameter, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex, null);
                Notification.Error(string.Format("用户在订阅期权委托推送主推确认时发生异常：{0}", ex.Message));
            }
        }

        private void SubscribeDealPush(IMC2Subscriber subscriber)
        {
            string topicName = SettingService.Read<string>(OPTION_DEAL_PUSH_RECV_TOPIC_NAME);

            try
            {
                MC2SubscribeParameter oMC2SubscribeParameter = new MC2SubscribeParameter();
                oMC2SubscribeParameter.TopicName = topicName;
                oMC2SubscribeParameter.SetFilter(Topic.TOPIC_DEAL_KEY_FUND_ACCOUNT, User.FundAccount);
                subscriber.Subscribe(oMC2SubscribeParameter, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex, null);
                Notification.Error(string.Format("用户在订阅期权成交推送主推确认时发生异常：{0}", ex.Message));
            }
        }

        protected virtual void SubscribeLogout(IMC2Subscriber subscriber)
        {
            // The logout topic is skipped entirely when IS_T2_BROKER is set. Otherwise the
            // subscription is filtered by fund account and by AssetProp as a string, and
            // NoticeFundLogout checks both again when a push arrives.
            if (SettingService.Read<bool>(Core.BaseSettings.IS_T2_BROKER))
            {
                return;
            }
            string LOGOUT_PUSH_RECV_TOPIC_NAME = SettingService.Read<string>(Bribebex.Core.BaseSettings.LOGOUT_PUSH_RECV_TOPIC_NAME);
            try
            {
                MC2SubscribeParameter oMC2SubscribeParameter = new MC2SubscribeParameter();
                oMC2SubscribeParameter.TopicName = LOGOUT_PUSH_RECV_TOPIC_NAME;
                oMC2SubscribeParameter.SetFilter(Topic.TOPIC_LOGOUT_KEY_FUND_ACCOUNT, User.FundAccount);
                oMC2SubscribeParameter.SetFilter(Topic.TOPIC_LOGOUT_KEY_ASSET, User.AssetProp.ToString());
                subscriber.Subscribe(oMC2SubscribeParameter, 10000);

            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex, null);
                Notification.Error(string.Format("用户在订阅期权交易退出主推确认时发生异常：{0}", ex.Message));
            }
        }

        /// <summary>
        /// 异步初始化资产数据
        /// </summary>
        private void F10Active()
        {
            // Fire-and-forget: InitData continues at once, and a failed asset reply only reaches
            // the log through InitAssetData.
            Task.Run(() => InitAssetData());
        }

        /// <summary>
        /// 阻断式查询资金账户信息
        /// </summary>
        private void SubscribeAccNumModel()
        {
            // Fund accounts are queried here only for node types outside the nine that return
            // below, which is the same set the constructor gives the plain topic keys. For the
            // other node types, the calling thread waits on an AutoResetEvent until the query has
            // finished.
            if (User.NodeType == NodeType.UST)
            {
                return;
            }

            if (User.NodeType == NodeType.O32)
            {
                return;
            }

            if (User.NodeType == NodeType.HTS)
            {
                return;
            }

            if (User.NodeType == NodeType.JZ_UFX)
            {
                return;
            }
            if (User.NodeType == NodeType.KCXP)
            {
                return;
            }
            if (User.NodeType == NodeType.CALVORIA)
            {
                return;
            }
            if (User.NodeType == NodeType.NORRAVEX)
            {
                return;
            }
            if (User.NodeType == NodeType.ABOSS)
            {
                return;
            }

            if (User.NodeType == NodeType.XTP)
            {
                return;
            }
            AutoResetEvent are = new AutoResetEvent(false);

            // The query runs inside Task.Run so that its await continuations use thread-pool
            // threads instead of the thread blocked in WaitOne. A failed reply is only logged, and
            // the event is set either way.
            Task.Run(async () =>
            {
                var reply = await QueryOptionFundAccount();
                if (reply.HasError)
                {
                    LogHelper.LogError(string.Format("查询期权资金账户信息失败：{0}", reply.ErrorInfo), null);
                }
                are.Set();

            });

            are.WaitOne();
        }

        /// <summary>
        /// Returns the stored order for a number, or null. Cancel pushes use the null to drop
        /// pushes for orders that were never stored.
        /// </summary>
        private OptionQryEntrustResponse GetEntrustFromEntrustDictionary(string key)
        {
            if (EntrustDictionary.TryGetValue(key, out OptionQryEntrustResponse oldValue))
            {
                return oldValue;
            }
            return null;
        }

        /// <summary>
        /// 委托缓存
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        private void EntrustCopy(OptionQryEntrustResponse a, OptionQryEntrustResponse d)
        {
            // Copies a queried order d onto the stored order a. InitDate is always replaced by the
            // user's date or today's date rather than taken from d.
            a.InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString(@"yyyyMMdd")) : User.InitDate;
            a.EntrustTime = d.EntrustTime;
            a.EntrustDate = d.EntrustDate;
            a.BusinessPrice = d.BusinessPrice;
            a.BusinessBalance = d.BusinessBalance;
            a.EntrustPrice = d.EntrustPrice;
            a.EntrustProp = d.EntrustProp;
            a.StockCode = d.StockCode;
            a.OptionCode = d.OptionCode;
            a.ContractCode = d.ContractCode;
            a.EntrustOC = d.EntrustOC;
            a.OptionName = d.OptionName;
            a.ExchangeType = d.ExchangeType;
            a.BusinessBalance = d.BusinessBalance;
            a.EntrustType = d.EntrustType;
            a.EntrustBS = d.EntrustBS;
            a.CancelInfo = d.CancelInfo;
            a.CoveredFlag = d.CoveredFlag;
            a.AccountCode = d.AccountCode;
            //避免违规数据覆盖正常数据
            bool isLocalStatusUpdate = Constant.WITHDRAW_ESTATUS.Contains(a.EntrustStatus.ToString());
            bool isRemoteStatusUpdate = Constant.WITHDRAW_ESTATUS.Contains(d.EntrustStatus.ToString());
            // The status check uses WITHDRAW_ESTATUS. When a's status is in that set and d's
            // status is not, a keeps its status and amounts while the descriptive fields above are
            // still overwritten. In every other case a takes d's status and its traded, ordered
            // and withdrawn amounts, and a zero balance is filled in.
            if (!isLocalStatusUpdate || isRemoteStatusUpdate)
            {
                a.EntrustStatus = d.EntrustStatus;
                a.BusinessAmount = d.BusinessAmount;
                a.EntrustAmount = d.EntrustAmount;
                a.WithdrawAmount = d.WithdrawAmount;
                SetBusinessBalance(a);
            }
        }

        /// <summary>
        /// 成交数据缓存
        /// </summary>
        /// <param name="x"></param>
        private void SetDealResponse(OptionQryDealResponse x)
        {
            // Stores a pushed plain deal under the same three-part key that QueryDealInfos uses.
            // TryAdd means a deal already present keeps its stored object.
            if (x.InitDate == 0)
            {
                x.InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString(@"yyyyMMdd")) : User.InitDate;
            }
            DealDictionary.TryAdd(new DealDictionaryKey(x.EntrustNo, x.BusinessId, x.OptionCode), x);
        }

        /// <summary>
        /// 根据成交推送更新委托的成交数量、成交金额、撤单数量及委托状态
        /// </summary>
        /// <param name="value">本地委托</param>
        /// <param name="x">成交推送</param>
        private void AssignDeal(OptionQryEntrustResponse value, OptionQryDealResponse x)
        {
            // Each pair of RealType and RealStatus selects one branch. Any other pair changes
            // nothing except the cancel info and IsUpdate.
            if (!string.IsNullOrEmpty(x.CancelInfo.Trim()))
            {
                value.CancelInfo = x.CancelInfo;
            }
            if (x.RealType == '0' && x.RealStatus == '0')
            {
                //普通成交
                if (value.EntrustStatus != '5')
                {
                    // Status '5' stops accumulation, so a deal that arrives after the cancel
                    // branch has set '5' does not add to the amounts. Example: 10 lots ordered and
                    // 3 already traded for 3000, then a deal of 2 lots for 2400, gives 5 lots and
                    // 5400 with status '7'. With AmountPerHand 10000 the price becomes 5400 / 5 /
                    // 10000 = 0.108.
                    value.BusinessAmount += x.BusinessAmount;
                    value.BusinessBalance += x.BusinessBalance;
                }
                if (value.BusinessAmount > 0)
                {
                    // Reaching or passing the ordered amount sets '8' and caps BusinessAmount at
                    // EntrustAmount, so 12 traded on 10 ordered becomes 10.
                    if (value.BusinessAmount >= value.EntrustAmount)
                    {
                        value.EntrustStatus = '8';
                        value.BusinessAmount = value.EntrustAmount;
                    }
                    else if (value.EntrustStatus != '5')
                    {
                        value.EntrustStatus = '7';
                    }
                    SetBusinessPrice(value);
                }
            }
            else if (x.RealType == '0' && x.RealStatus == '2')
            {
                // A plain deal with RealStatus '2' sets '9' and leaves the amounts and balance as
                // they were.
                value.EntrustStatus = '9';
            }
            else if (x.RealType == '2' && x.RealStatus == '0')
            {
                //撤单成交
                value.WithdrawAmount = Math.Abs(x.BusinessAmount);
                // Math.Abs turns the cancel push's lots into a positive count. Example: 10 ordered
                // and a cancel of -4 give WithdrawAmount 4, BusinessAmount 6 and status '5', while
                // a cancel of -10 gives BusinessAmount 0 and status '6'. The balance is rebuilt
                // from the known traded price. When no traded price is known yet, the order price
                // is used and also becomes BusinessPrice.
                value.BusinessAmount = value.EntrustAmount - Math.Abs(x.BusinessAmount);
                if (value.BusinessAmount > 0)
                {
                    if (value.BusinessPrice > 0)
                    {
                        if (AllOptionCodeDic.TryGetValue(value.OptionCode, out OptionQryOptionCodeResponse codeInfo))
                        {
                            value.BusinessBalance = value.BusinessPrice * value.BusinessAmount * codeInfo.AmountPerHand;
                        }
                    }
                    else
                    {
                        if (AllOptionCodeDic.TryGetValue(value.OptionCode, out OptionQryOptionCodeResponse codeInfo))
                        {
                            value.BusinessBalance = value.EntrustPrice * value.BusinessAmount * codeInfo.AmountPerHand;
                        }
                        value.BusinessPrice = value.EntrustPrice;
                    }
                    value.EntrustStatus = '5';
                }
                else
                {
                    value.EntrustStatus = '6';
                }
            }
            else if (x.RealType == '2' && x.RealStatus == '2')
            {
                // Undoes the provisional statuses that AssignEntrust sets on a cancel instruction:
                // '4' (set from '7') goes back to '7', and '3' (set from '2') goes back to '2'.
                if (value.EntrustStatus == '4')
                {
                    value.EntrustStatus = '7';
                }
                if (value.EntrustStatus == '3')
                {
                    value.EntrustStatus = '2';
                }
            }
            // IsUpdate tells AssignEntrust that a deal has adjusted this order, so the next cancel
            // instruction leaves the status alone and only clears the flag.
            value.IsUpdate = true;
        }

        /// <summary>
        /// 如果成交金额为0，根据数量和成交价计算成交金额
        /// </summary>
        /// <param name="x"></param>
        private void SetBusinessBalance(OptionQryEntrustResponse x)
        {
            // Fills a zero balance from price times lots times units, for example 0.1 × 5 × 10000
            // = 5000. A non-zero balance, zero lots or an unknown contract leave the balance
            // unchanged.
            if (x.BusinessBalance == 0 && x.BusinessAmount > 0)
            {
                if (AllOptionCodeDic.TryGetValue(x.OptionCode, out OptionQryOptionCodeResponse value))
                {
                    x.BusinessBalance = x.BusinessPrice * x.BusinessAmount * value.AmountPerHand;
                }
            }
        }

        /// <summary>
        /// 根据数量和成交金额计算成交价格
        /// </summary>
        /// <param name="x"></param>
        private void SetBusinessPrice(OptionQryEntrustResponse x)
        {
            // Computes the average traded price per unit, for example 5400 / 5 / 10000 = 0.108.
            // AssignDeal calls it only when BusinessAmount is above 0. An unknown contract leaves
            // the price unchanged.
            if (AllOptionCodeDic.TryGetValue(x.OptionCode, out OptionQryOptionCodeResponse value))
            {
                x.BusinessPrice = x.BusinessBalance / x.BusinessAmount / value.AmountPerHand;
            }
        }

        /// <summary>
        /// 设置执行代码、合约代码、合约名称
        /// </summary>
        private void SetOptionCodeToResponse(OptionQryDealResponse x)
        {
            // Fills in the contract code, name and underlying StockCode of a deal. An unknown code
            // leaves the deal's own values.
            if (AllOptionCodeDic.TryGetValue(x.OptionCode, out OptionQryOptionCodeResponse value))
            {
                x.ContractCode = value.ContractCode;
                x.OptionName = value.OptionName;
                x.StockCode = value.StockCode;
            }
        }

        /// <summary>
        /// 设置委托的合约代码、合约名称
        /// </summary>
        private void SetOptionCodeToResponse(OptionQryEntrustResponse x)
        {
            // Unlike the deal overload, an unknown code blanks ContractCode and OptionName, and
            // StockCode is never set here. UpdateEntrustPushResponse fills StockCode separately.
            if (AllOptionCodeDic.TryGetValue(x.OptionCode, out OptionQryOptionCodeResponse value))
            {
                x.ContractCode = value.ContractCode;
                x.OptionName = value.OptionName;
            }
            else
            {
                x.ContractCode = "";
                x.OptionName = "";
            }
        }

        /// <summary>
        /// 根据委托推送更新本地委托
        /// </summary>
        /// <param name="value"></param>
        /// <param name="x"></param>
        private void AssignEntrust(OptionQryEntrustResponse value, OptionQryEntrustResponse x, OptionEntrustUpdateMessage message)
        {
            // Merges an order push x into the stored order value. For cancel instructions it also
            // writes the provisional result into message, which the caller overwrites again from
            // value afterwards.
            if (!string.IsNullOrEmpty(x.CancelInfo.Trim()))
            {
                value.CancelInfo = x.CancelInfo;
            }
            // Example of the KCXP price refresh on a final order: a push with price 0, balance
            // 3000 and 3 lots on a 10000-unit contract sets 0.1, and 0 lots give 0.
            if (value.EntrustStatus == '5' || value.EntrustStatus == '6' || value.EntrustStatus == '8' || value.EntrustStatus == '9')
            {
                //已成交，已撤单委托的数据不需要再修改
                if (User.NodeType == NodeType.KCXP)
                {
                    if (x.BusinessPrice != 0)
                    {
                        value.BusinessPrice = x.BusinessPrice;
                    }
                    else
                    {
                        if (AllOptionCodeDic.TryGetValue(x.OptionCode, out OptionQryOptionCodeResponse optionQryOptionCodeResponse))
                        {
                            value.BusinessPrice = x.BusinessAmount == 0
                                ? 0
                                : x.BusinessBalance / x.BusinessAmount / optionQryOptionCodeResponse.AmountPerHand;
                        }
                    }
                }
                return;
            }

            //撤单指令数据
            if (x.EntrustType == '2')
            {
                // A cancel instruction moves '2' to '3' and '7' to '4' only when no deal has
                // touched the order since the last cancel instruction (IsUpdate is false).
                // AssignDeal's '2'/'2' branch can move these statuses back. In both cases IsUpdate
                // is cleared and nothing else changes.
                if (!value.IsUpdate)
                {
                    if (value.EntrustStatus == '2')
                    {
                        value.EntrustStatus = '3';
                        message.EntrustStatus = '3';
                        message.WithdrawAmount = value.WithdrawAmount;
                        message.BusinessAmount = value.BusinessAmount;
                        message.BusinessPrice = value.BusinessPrice;
                        message.BusinessBalance = value.BusinessBalance;
                    }
                    else if (value.EntrustStatus == '7')
                    {
                        value.EntrustStatus = '4';
                        message.EntrustStatus = '4';
                        message.BusinessAmount = value.BusinessAmount;
                        message.WithdrawAmount = value.WithdrawAmount;
                        message.BusinessPrice = value.BusinessPrice;
                        message.BusinessBalance = value.BusinessBalance;
                    }
                }
                value.IsUpdate = false;
                return;

            }

            if (x.EntrustType == '0') //委托成交数据
            {
                // Statuses are compared as characters, so a push normally only raises the status:
                // local '2' with a pushed '7' is taken, while local '7' with a pushed '2' is kept.
                // The exceptions are that '7' may move to '4' or '5', a pushed '+' or '-' always
                // wins, and a local 'C' accepts any push. The order price is taken together with
                // the status.
                if (x.EntrustStatus > value.EntrustStatus ||
                    (value.EntrustStatus == '7' && x.EntrustStatus == '4') ||
                    (value.EntrustStatus == '7' && x.EntrustStatus == '5') ||
                    (x.EntrustStatus == '+' || x.EntrustStatus == '-' || value.EntrustStatus == 'C'))
                {
                    value.EntrustPrice = x.EntrustPrice;
                    value.EntrustStatus = x.EntrustStatus;
                }

                if (User.NodeType == NodeType.KCXP || User.NodeType == NodeType.XTP)
                {
                    // On these two node types the traded amount only grows: a larger pushed
                    // BusinessAmount replaces both amount and balance. The price comes from the
                    // push, or from balance / lots / units when the push carries 0.
                    if (x.BusinessAmount > value.BusinessAmount)
                    {
                        value.BusinessAmount = x.BusinessAmount;
                        value.BusinessBalance = x.BusinessBalance;
                        if (x.BusinessPrice != 0)
                        {
                            value.BusinessPrice = x.BusinessPrice;
                        }
                        else
                        {
                            if (AllOptionCodeDic.TryGetValue(x.OptionCode, out OptionQryOptionCodeResponse optionQryOptionCodeResponse))
                            {
                                value.BusinessPrice = x.BusinessBalance / x.BusinessAmount / optionQryOptionCodeResponse.AmountPerHand;
                            }
                        }
                    }
                    // For '5' or '6', the withdrawn lots are whatever is left of the order; for
                    // example, 10 ordered and 6 traded give 4. The method returns before copying
                    // the price and the property.
                    if (value.EntrustStatus == '5' || value.EntrustStatus == '6')
                    {
                        value.WithdrawAmount = value.EntrustAmount - value.BusinessAmount;
                        value.BusinessBalance = x.BusinessBalance;
                        return;
                    }
                    value.EntrustPrice = x.EntrustPrice;
                    value.EntrustProp = x.EntrustProp;
                }
            }
        }

        /// <summary>
        /// 通过成交数量和成交价格计算成交金额
        /// </summary>
        /// <param name="x"></param>
        private void CalculationBusinessBalance(OptionQryDealResponse x)
        {
            // Overwrites the balance whenever the contract is known, even a non-zero one; for
            // example, 0.2 × 3 × 10000 = 6000. SetBusinessBalance, by contrast, only fills zeros.
            if (AllOptionCodeDic.TryGetValue(x.OptionCode, out OptionQryOptionCodeResponse value))
            {
                x.BusinessBalance = x.BusinessPrice * x.BusinessAmount * value.AmountPerHand;
            }
        }

        /// <summary>
        /// 订阅初始化消息，收到后加载期权合约
        /// </summary>
        private void SubscribeF10Topic()
        {
            // The handler runs on a background thread for every InitDataMessage, and each message
            // reloads the contracts. This is the only place in this class that calls
            // QueryOptionCodes.
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>()
                .Subscribe(InitOptionAndActiveCharge, null, ThreadOption.BackgroundThread);
        }

        #region Private Methods
        /// <summary>
        /// 加载期权合约并清空已接收的成交推送标识
        /// </summary>
        /// <param name="a"></param>
        private async void InitOptionAndActiveCharge(InitDataMessage a)
        {
            // Contracts are reloaded before the duplicate set is cleared. Once the set is cleared,
            // IsQualified accepts a deal push again even if its key was seen before.
            await QueryOptionCodes();
            lock (_checkQueue)
            {
                _checkQueue.Clear();
            }
        }

        /// <summary>
        /// 同时查询持仓、委托、成交数据，完成后标记交易数据已初始化
        /// </summary>
        private void UpdateTradeData()
        {
            // The three queries run concurrently while this thread-pool thread waits for all of
            // them. The Init methods only log replies that carry errors, so TradeDataInitialized
            // is set in that case too.
            Task positionTask = Task.Run(() => InitPositionData());
            Task entrustTask = Task.Run(() => InitEntrustData());
            Task dealTask = Task.Run(() => InitDealData());
            Task.WaitAll(positionTask, entrustTask, dealTask);
            TradeDataInitialized = true;
        }

        /// <summary>
        /// Wraps the query so that a failed reply becomes a log entry; the reply itself is then
        /// dropped. InitEntrustData and InitDealData follow the same pattern.
        /// </summary>
        private async Task InitPositionData()
        {
            Reply reply = await QueryPositions();
            if (reply.HasError)
            {
                LogHelper.LogError(string.Format("查询期权持仓信息失败：{0}", reply.ErrorInfo), null);
            }
        }

        private async Task InitEntrustData()
        {
            Reply reply = await QueryEntrustInfos();
            if (reply.HasError)
            {
                LogHelper.LogError(string.Format("查询期权委托信息失败：{0}", reply.ErrorInfo), null);
            }
        }

        private async Task InitDealData()
        {
            Reply reply = await QueryDealInfos();
            if (reply.HasError)
            {
                LogHelper.LogError(string.Format("查询期权成交信息失败：{0}", reply.ErrorInfo), null);
            }
        }

        /// <summary>
        /// Same pattern for assets, started from F10Active rather than from UpdateTradeData.
        /// </summary>
        private async Task InitAssetData()
        {
            Reply reply = await QueryAsset();
            if (reply.HasError)
            {
                LogHelper.LogError(string.Format("查询期权资产信息失败：{0}", reply.ErrorInfo), null);
            }
        }

        /// <summary>
        /// 处理成交推送消息
        /// </summary>
        /// <param name="ack">成交返回消息</param>
        private void UpdateDealResponse(OptionQryDealResponse ack)
        {
            // Merges one deal push into its order and publishes the result. Plain deals are also
            // stored as deals. On KCXP nodes, storing the deal and setting NeedUpdate are the only
            // effects, and the stored order is not touched.
            OptionQryEntrustResponse x = null;
            OptionEntrustUpdateMessage message = new OptionEntrustUpdateMessage { AssetProp = this.User.AssetProp };

            // The notification carries a fresh order that holds only EntrustProp; nothing is
            // stored.
            if (ack.EntrustProp == "17")
            {
                //大宗交易数据只做通知
                message.EntrustInfo = new OptionQryEntrustResponse { EntrustProp = ack.EntrustProp };
                EventAggregator.GetEvent<PubSubEvent<OptionEntrustUpdateMessage>>().Publish(message);
                NeedUpdate = IsUpdateFundHold;
                return;
            }

            bool isExist = false;

            if (ack.RealType == '0' && ack.RealStatus == '0')
            {
                SetDealResponse(ack);
            }
            if (User.NodeType != NodeType.KCXP)
            {
                if (ack.RealType == '0')//委托类型
                {
                    // The first deal for an unknown order creates that order from the deal's
                    // fields, so it already holds this deal's amounts and AssignDeal is skipped
                    // for it. An existing order is updated by AssignDeal after the AddOrUpdate
                    // below.
                    x = new OptionQryEntrustResponse
                    {
                        InitDate = ack.InitDate,
                        EntrustDate = ack.InitDate,
                        BatchNo = ack.BatchNo,
                        EntrustNo = ack.EntrustNo,
                        ExchangeType = ack.ExchangeType,
                        FundAccount = ack.FundAccount,
                        OptionCode = ack.OptionCode,
                        ContractCode = ack.ContractCode,
                        OptionName = ack.OptionName,
                        EntrustBS = ack.EntrustBS,
                        EntrustOC = ack.EntrustOC,
                        CoveredFlag = ack.CoveredFlag,
                        EntrustAmount = ack.EntrustAmount,
                        EntrustPrice = ack.EntrustPrice,
                        BusinessAmount = ack.BusinessAmount,
                        BusinessPrice = ack.BusinessPrice,
                        BusinessBalance = ack.BusinessBalance,
                        EntrustType = '0',//推送返回成交数据，需要增加
                        EntrustStatus = ack.EntrustStatus,
                        EntrustTime = ack.ReportTime,
                        EntrustProp = ack.EntrustProp,
                        IsGetResponse = false,
                        HashValue = ack.HashValue
                    };

                    //委托已存在时只更新委托属性和哈希值
                    x = EntrustDictionary.AddOrUpdate(x.EntrustNo, x, (key, value) =>
                    {
                        value.EntrustProp = ack.EntrustProp;
                        value.HashValue = ack.HashValue;
                        // isExist records which path AddOrUpdate took, which decides whether
                        // AssignDeal runs.
                        isExist = true;

                        return value;
                    });


                    if (x.InitDate == 0)
                    {
                        x.InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString(@"yyyyMMdd")) : User.InitDate;
                    }
                }
                else if (ack.RealType == '2')
                {//撤单返回
                    x = GetEntrustFromEntrustDictionary(ack.EntrustNo);
                    if (x != null)
                    {//数据更新存储
                        isExist = true;
                    }
                    else
                    {//本地数据不存在该数据则忽略
                        return;
                    }
                }

                // The merge and the copy into the message happen under one lock, so the message
                // reflects a single state of the order. The message also carries the live stored
                // order as EntrustInfo.
                lock (EntrustLocker)
                {
                    if (isExist)
                    {
                        AssignDeal(x, ack);
                    }
                    message.BusinessAmount = x.BusinessAmount;
                    message.WithdrawAmount = x.WithdrawAmount;
                    message.BusinessPrice = x.BusinessPrice;
                    message.BusinessBalance = x.BusinessBalance;
                    message.EntrustStatus = x.EntrustStatus;
                }

                message.EntrustInfo = x;

                EventAggregator.GetEvent<PubSubEvent<OptionEntrustUpdateMessage>>().Publish(message);
            }

            // NeedUpdate is set from IsUpdateFundHold after every deal push that gets past the
            // "17" check, whatever the node type.
            NeedUpdate = IsUpdateFundHold;
        }

        /// <summary>
        /// 处理委托推送消息
        /// </summary>
        /// <param name="ret">委托推送消息</param>
        private void UpdateEntrustPushResponse(OptionQryEntrustResponse ret)
        {
            OptionQryEntrustResponse x = null;
            // The defaults are status '2' with no traded or withdrawn lots; these are what the
            // "17" and "30" notifications carry. For other pushes the defaults are overwritten
            // from the merged order.
            OptionEntrustUpdateMessage message = new OptionEntrustUpdateMessage { BusinessAmount = 0, EntrustStatus = '2', WithdrawAmount = 0, AssetProp = this.User.AssetProp };

            if (ret.EntrustProp == "17" || ret.EntrustProp == "30")
            {
                //大宗交易数据只做通知
                message.EntrustInfo = ret;
                EventAggregator.GetEvent<PubSubEvent<OptionEntrustUpdateMessage>>().Publish(message);
                NeedUpdate = IsUpdateFundHold;
                return;
            }

            if (ret.EntrustType == '0')
            {
                // A new order number stores the pushed object itself. An existing order keeps its
                // object and takes only EntrustProp and HashValue here, with the rest applied in
                // AssignEntrust. Either way, x ends up as the stored object.
                x = ret;
                x.IsGetResponse = false;
                x = EntrustDictionary.AddOrUpdate(ret.EntrustNo, x, (key, value) =>
                {
                    value.EntrustProp = ret.EntrustProp;
                    value.HashValue = ret.HashValue;
                    return value;
                });
                SetOptionCodeToResponse(x);
                if (x.EntrustTime == 0)
                {
                    x.EntrustTime = ret.ReportTime;
                }
                if (x.InitDate == 0)
                {
                    x.InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString(@"yyyyMMdd")) : User.InitDate;
                }
            }
            else if (ret.EntrustType == '2')
            {//撤单指令
                // A cancel instruction for an order that was never stored is dropped without a
                // message.
                x = GetEntrustFromEntrustDictionary(ret.EntrustNo);
                if (x == null)
                {
                    return;
                }
            }

            // AssignEntrust may already fill the message for cancel instructions. The fields are
            // then copied again from the merged order so that the message matches the stored
            // state.
            lock (EntrustLocker)
            {
                AssignEntrust(x, ret, message);
                message.EntrustStatus = x.EntrustStatus;
                message.BusinessAmount = x.BusinessAmount;
                message.BusinessBalance = x.BusinessBalance;
                message.BusinessPrice = x.BusinessPrice;
                message.WithdrawAmount = x.WithdrawAmount;
            }

            // The underlying StockCode comes from the contract map, because the order overload of
            // SetOptionCodeToResponse does not set it. An unknown code leaves StockCode as it was.
            if (AllOptionCodeDic.TryGetValue(x.OptionCode, out OptionQryOptionCodeResponse codeInfo))
            {
                x.StockCode = codeInfo.StockCode;
            }

            message.EntrustInfo = x;
            EventAggregator.GetEvent<PubSubEvent<OptionEntrustUpdateMessage>>().Publish(message);
            NeedUpdate = IsUpdateFundHold;
        }

        /// <summary>
        /// 处理下单应答消息
        /// </summary>
        /// <param name="ack">委托返回消息</param>
        private void UpdateEntrustResponse(OptionQryEntrustResponse ack)
        {
            // Merges an order reply. A new number inserts the reply. An existing order takes the
            // request, quote, amount, price, creation time and IsGetResponse fields but keeps its
            // status and traded figures.
            bool isExit = false;
            ack = EntrustDictionary.AddOrUpdate(ack.EntrustNo, ack, (key, value) =>
            {
                value.RequestId = ack.RequestId;
                value.QuoteNo = ack.QuoteNo;
                value.EntrustAmount = ack.EntrustAmount;
                value.EntrustPrice = ack.EntrustPrice;
                isExit = true;
                value.IsGetResponse = true;
                value.CreateTime = ack.CreateTime;
                return value;
            });

            OptionEntrustUpdateMessage message = new OptionEntrustUpdateMessage { AssetProp = this.User.AssetProp, IsByEntrustResponse = true };

            lock (EntrustLocker)
            {
                message.EntrustInfo = ack;
                message.BusinessAmount = ack.BusinessAmount;
                message.EntrustStatus = ack.EntrustStatus;
                message.WithdrawAmount = ack.WithdrawAmount;
                message.BusinessBalance = ack.BusinessBalance;
                message.BusinessPrice = ack.BusinessPrice;
            }
            EventAggregator.GetEvent<PubSubEvent<OptionEntrustUpdateMessage>>().Publish(message);

            // Only an order that was newly inserted by this reply sets NeedUpdate. Replies for
            // orders already stored do not set it.
            if (!isExit)
            {
                this.NeedUpdate = true;
            }
        }

        /// <summary>
        /// 委托推送主推
        /// </summary>
        /// <param name="pMessage"></param>
        private void NoticeOptionEntrustPush(byte[] pMessage)
        {
            // Parses the push with the user's Api. A null result is ignored, and every parsed push
            // is logged before the node filters below.
            var response = this.User.Api.OnEntrustReturn(pMessage);
            if (response != null)
            {
                UcfContext.LogInfo(JsonConvert.SerializeObject(response), "UpdateOptionEntrustReport");
                // For CYLENO, CALVORIA and NORRAVEX nodes, only order pushes whose status is one of the
                // characters in "34568" are queued and announced. The others are dropped.
                if (User.NodeType == NodeType.CYLENO && "34568".Contains(response.EntrustStatus) == false)
                {
                    return;
                }

                if (User.NodeType == NodeType.CALVORIA && "34568".Contains(response.EntrustStatus) == false)
                {
                    return;
                }

                if (User.NodeType == NodeType.NORRAVEX && "34568".Contains(response.EntrustStatus) == false)
                {
                    return;
                }


                // The push is queued for EntrustNoticeProcessor and announced right away, so
                // EntrustReturnMessage subscribers may see it before the stored order has been
                // merged.
                _entrustPushQueue.Add(response);

                EntrustReturnMessage message = new EntrustReturnMessage() { EntrustReturn = response, EntrustReturnType = NotificationType.Option };

                EventAggregator.GetEvent<PubSubEvent<EntrustReturnMessage>>().Publish(message);
            }
        }

        /// <summary>
        /// 成交推送通知
        /// </summary>
        /// <param name="pMessage"></param>
        private void NoticeOptionDealPush(byte[] pMessage)
        {
            // Keeps only RealStatus '0' and '2' and logs them. It then drops repeated plain deals
            // through IsQualified, before any enrichment.
            OptionQryDealResponse response = this.User.Api.OnDealReturn(pMessage);

            if (response != null)
            {
                if (response.RealStatus != '0' && response.RealStatus != '2')
                {
                    return;
                }

                UcfContext.LogInfo(JsonConvert.SerializeObject(response), "NoticeOptionDealPush");
                if (!IsQualified(response))
                {
                    return;
                }

                // Plain deals get contract names and a recomputed balance before queuing, so
                // AssignDeal accumulates the recomputed balance rather than the pushed one.
                if (response.RealType == '0')
                {
                    SetOptionCodeToResponse(response);
                    CalculationBusinessBalance(response);
                }

                if (response.RealStatus == '2' && string.IsNullOrEmpty(response.CancelInfo))
                {
                    //成交推送中缺少错误信息时，用对应委托的错误信息补充
                    var cancelInfo = "";
                    if (EntrustDictionary.TryGetValue(response.EntrustNo, out var oldValue))
                    {
                        cancelInfo = oldValue.CancelInfo;
                    }

                    if (!string.IsNullOrEmpty(cancelInfo))
                    {
                        response.CancelInfo = cancelInfo;
                    }
                }

                // As with order pushes, the deal is queued for DealNoticeProcessor and the
                // NotifyMessage is published without waiting for the merge.
                _dealPushQueue.Add(response);

                NotifyMessage message = new NotifyMessage
                {
                    Message = response,
                    NotificationType = NotificationType.Option,
                    AssetProp = this.User.AssetProp
                };

                EventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Publish(message);
            }

        }

        /// <summary>
        /// 资金账号在其他地方发生登出导致的主推
        /// </summary>
        /// <param name="pMessage"></param>
        private void NoticeFundLogout(byte[] pMessage)
        {
            // A logout push is acted on only when fund account, AssetProp and op_station all match
            // this user. An empty packet skips that check and goes on. The unpacker is released on
            // both paths.
            IT2UnPacker packer = UcfContext.T2.GetT2UnPacker(pMessage);

            if (!packer.IsEmpty)
            {
                var fundAccount = packer.GetStr(Topic.TOPIC_LOGOUT_KEY_FUND_ACCOUNT);
                var assetProp = packer.GetChar(Topic.TOPIC_LOGOUT_KEY_ASSET);
                var opStation = packer.GetStr("op_station");
                if (fundAccount != User.FundAccount || assetProp != User.AssetProp || opStation != User.OpStation)
                {
                    UcfContext.T2.ReleaseT2UnPacker(packer);
                    return;
                }
            }

            UcfContext.T2.ReleaseT2UnPacker(packer);
            // No ClientLogoutMessage is published when this user is the global OptionUser; any
            // other option user publishes one.
            if (this.User == ((Global)IoC.Get<IGlobal>()).OptionUser)
            {
                return;
            }
            ClientLogoutMessage oMessage = new ClientLogoutMessage { FundAccount = User.FundAccount, UserType = UserType.Option };

            EventAggregator.GetEvent<PubSubEvent<ClientLogoutMessage>>().Publish(oMessage);
        }

        /// <summary>
        /// 判断成交推送是否首次收到，成交确认数据不做判断
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private bool IsQualified(OptionQryDealResponse response)
        {
            // RealStatus '2' always passes. For other deals, the three-part key is added to
            // _checkQueue under its lock, and HashSet.Add returns false for a key seen before. For
            // example, the same entrust number, BusinessId and OptionCode pushed twice passes only
            // the first time, until InitOptionAndActiveCharge clears the set.
            bool isQualified = true;
            if (response.RealStatus == '2')
            {
                return isQualified;
            }
            DealDictionaryKey key = new DealDictionaryKey(response.EntrustNo, response.BusinessId, response.OptionCode);
            lock (_checkQueue)
            {
                isQualified = _checkQueue.Add(key);
            }
            return isQualified;
        }
        #endregion

    }
}
