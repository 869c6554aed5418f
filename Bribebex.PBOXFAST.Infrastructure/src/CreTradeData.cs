/*
 * Keeps the margin-account view of one CreUser: capital, enfin capital, credit assets, positions,
 * stock accounts, entrusts and deals. The query services load them, and pushes then keep entrusts
 * and deals current. Entrust and deal pushes arrive as bytes from the pooled MC2 subscriber and
 * are parsed and filtered by node type on the receiving thread. They are then put on two blocking
 * queues, each drained in order by one background task that merges the change into
 * EntrustDictionary or DealDictionary under EntrustLocker. Replies and responses to placed orders
 * come through UfxCallback events and merge into the same entrust dictionary. Each change is
 * announced on EventAggregator, and UpdateEntrustInfo and CopyEntrustInfo keep finished entrusts
 * from moving back to an earlier status.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Config;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 融资融券交易数据类
    /// </summary>
    public class CreTradeData : TradeData
    {

        /// <summary>
        /// 委托返回集合
        /// </summary>
        private readonly BlockingCollection<EntrustReturn> EntrustReturnQueue = new BlockingCollection<EntrustReturn>();

        /// <summary>
        /// 成交返回集合
        /// </summary>
        private readonly BlockingCollection<DealReturn> DealReturnQueue = new BlockingCollection<DealReturn>();

        /// <summary>
        /// 未接收到报单状态返回的委托信息
        /// </summary>
        private readonly ConcurrentBag<EntrustReturn> bagNoManagedEntrustReturn = new ConcurrentBag<EntrustReturn>();

        /// <summary>
        /// 成交明细存储集合,用于去重
        /// </summary>
        private HashSet<DealDictionaryKey> dealReturnDetailSet = new HashSet<DealDictionaryKey>();

        /// <summary>
        /// 委托信息查询字典(key委托合同)
        /// </summary>
        public ConcurrentDictionary<string, MarginEntrustQryResponse> EntrustDictionary { get; private set; }

        /// <summary>
        /// 成交信息查询字典(key成交编号)
        /// </summary>
        public ConcurrentDictionary<DealDictionaryKey, MarginDealQryResponse> DealDictionary { get; private set; }

        #region 保护属性

        /// <summary>
        /// 资金及信用指标
        /// </summary>
        protected IQueryService CapitalService { get; private set; }

        /// <summary>
        /// 证金账户资金及信用指标
        /// </summary>
        protected IQueryService EnFinCapitalService { get; private set; }

        /// <summary>
        /// 持仓信息查询
        /// </summary>
        protected IQueryService PositionService { get; private set; }

        /// <summary>
        /// 委托信息查询
        /// </summary>
        protected IQueryService EntrustService { get; private set; }

        /// <summary>
        /// 成交信息查询
        /// </summary>
        protected IQueryService DealService { get; private set; }

        /// <summary>
        /// 融资融券资产查询服务
        /// </summary>
        protected IQueryService CreditAssetService { get; private set; }

        /// <summary>
        /// 持仓集合(界面数据源)
        /// </summary>
        public ObservableCollection<PositionQryResponse> PositionInfos
        {
            // Each position query, whether it succeeds or fails, assigns a new collection here
            // instead of editing the old one. Any view or caller still holding the previous
            // instance keeps that snapshot unchanged.
            get
            {
                return GetValue<ObservableCollection<PositionQryResponse>>(() => PositionInfos);
            }
            set
            {
                SetValue(() => PositionInfos, value);
            }
        }

        /// <summary>
        /// 资金及指标集合(界面数据源)
        /// </summary>
        public ObservableCollection<CapitalQryResponse> CapitalInfos
        {
            // QueryCapitalInfo replaces this collection on every call. On a failed or mistyped
            // reply it becomes empty, while CapitalInfo keeps its last value.
            get
            {
                return GetValue<ObservableCollection<CapitalQryResponse>>(() => CapitalInfos);
            }
            set
            {
                SetValue(() => CapitalInfos, value);
            }
        }

        /// <summary>
        /// 存储证券股东账号信息
        /// </summary>
        public List<StockAccountQryResponse> StockAccountInfos { get; set; }

        /// <summary>
        /// 资金信息
        /// </summary>
        public CapitalQryResponse CapitalInfo
        {
            // Chosen by QueryCapitalInfo: the first capital row, or for O32 the row matching the
            // user's AccountCode and AssetNo, which is null when none matches.
            // QueryCreditAssetInfo reads its EnableBalance, so it has to be loaded first for that
            // fallback to apply.
            get
            {
                return GetValue<CapitalQryResponse>(() => CapitalInfo);
            }
            set
            {
                SetValue(() => CapitalInfo, value);
            }
        }

        /// <summary>
        /// 证金账户资金信息
        /// </summary>
        public CapitalQryResponse EnFinCapitalInfo
        {
            // Set from the first row of the enfin capital query. A failed query leaves a new,
            // empty CapitalQryResponse rather than null, while an empty successful result leaves
            // null.
            get { return GetValue<CapitalQryResponse>(() => EnFinCapitalInfo); }

            set { SetValue(() => EnFinCapitalInfo, value); }
        }

        /// <summary>
        /// 信用资产信息
        /// </summary>
        public CreditAssetQryResponse CreditAssetInfo
        {
            // For non-O32 nodes this is the single Response object of the credit asset query,
            // whose AssureEnbuyBalance may be filled from CapitalInfo. A failed query keeps the
            // previous object and only creates a placeholder carrying FundAccount when none exists
            // yet.
            get
            {
                return GetValue<CreditAssetQryResponse>(() => CreditAssetInfo);
            }
            set
            {
                SetValue(() => CreditAssetInfo, value);
            }
        }

        /// <summary>
        /// 账户信息
        /// </summary>
        public ObservableCollection<AmAssetQryResponse> AmAssetInfos
        {
            // Accounts read from the local margin file for BELRALOR. The push handlers use them to
            // decide which BELRALOR and O32 returns belong to this user.
            get
            {
                return GetValue<ObservableCollection<AmAssetQryResponse>>(() => AmAssetInfos);
            }
            set
            {
                SetValue(() => AmAssetInfos, value);
            }
        }
        #endregion

        #region 私有属性
        /// <summary>
        /// 证券用户
        /// </summary>
        protected CreUser User { get; private set; }

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="user"></param>
        public CreTradeData(CreUser user)
        {
            // User is set before the query services and push handlers are created, since each of
            // them reads its fund account, node type or dates.
            User = user;
            //初始化集合对象
            EntrustDictionary = new ConcurrentDictionary<string, MarginEntrustQryResponse>();
            // Both dictionaries are created once, here. Later code only clears them and never
            // replaces them, so references handed to other code stay valid after ClearTradeData or
            // a fresh deal query.
            DealDictionary = new ConcurrentDictionary<DealDictionaryKey, MarginDealQryResponse>();
            // Starts empty for every node type; only InitData for BELRALOR replaces it with the
            // accounts from the local file.
            AmAssetInfos = new ObservableCollection<AmAssetQryResponse>();

            //初始化查询服务
            EntrustService = new CredEntrustQueryService(user);
            // Each service gets the same user. The Query methods below cast the replies to the
            // expected generic Reply type and treat a reply of any other type like an error.
            DealService = new CredDealQueryService(user);
            PositionService = new CredPositionQueryService(user);
            CapitalService = new CredCapitalQueryService(user);
            EnFinCapitalService = new CredEnFinCapitalQueryService(user);
            CreditAssetService = new CredAssetQueryService(user);

            //注册消息事件
            SubscribeMessages();
            //注册推送接收事件
            UfxCallback.OnEntrustResponse += RecEntrustResponseData;
            // Responses and replies to placed orders arrive through these events for any account,
            // so both handlers first drop anything whose FundAccount differs from this user's.
            UfxCallback.OnEntrustReply += CreUserEntrustReply;
        }

        /// <summary>
        /// Handles the reply to an order placement and uses only MarginEntrustQryResponse objects
        /// for this fund account. On success the reply is completed with defaults and merged into
        /// EntrustDictionary through UpdateEntrustDictionary. On failure no dictionary entry is
        /// made; NeedUpdate is raised and an EntrustReplyMessage is published instead.
        /// </summary>
        private void CreUserEntrustReply(object obj, bool isSuccess)
        {
            if (obj is MarginEntrustQryResponse)
            {
                MarginEntrustQryResponse entrustReply = obj as MarginEntrustQryResponse;
                if (entrustReply.FundAccount != User.FundAccount)
                    return;

                if (isSuccess)
                {
                    // The stock name is always looked up again from code and exchange, replacing
                    // any name in the reply.
                    entrustReply.StockName = MarketExchangeTypeHelper.GetStockName(entrustReply.StockCode, entrustReply.ExchangeType);
                    // A zero InitDate falls back to the user's trading date. When that is also
                    // zero, today's local date is formatted as yyyyMMdd and parsed as an integer.
                    // Every handler that builds entrust or deal records uses the same fallback.
                    if (entrustReply.InitDate == 0)
                    {
                        entrustReply.InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")) : User.InitDate;
                    }

                    // When the reply carries no cash group property, '1' is used.
                    if (entrustReply.CashGroupProp == (char)0)
                    {
                        entrustReply.CashGroupProp = '1';
                    }

                    // For JZ_UFX and CYLENO the status is forced to '2' whatever the reply
                    // carried; other node types keep the reply's status.
                    if (User.NodeType == NodeType.JZ_UFX || User.NodeType == NodeType.CYLENO)
                    {
                        entrustReply.EntrustStatus = '2';
                    }
                    // IsGetResponse marks the entry as confirmed by a reply, and
                    // UpdateEntrustDictionary sets it on an existing entry too.
                    entrustReply.IsGetResponse = true;
                    UpdateEntrustDictionary(entrustReply);
                }
                else
                {
                    // The published message gets an empty EntrustBS when the reply has no side and
                    // EntrustType '0' when it has none. EntrustTime is stamped with the local time
                    // as an HHmmss integer.
                    NeedUpdate = true;
                    EntrustReplyMessage info = new EntrustReplyMessage
                    {
                        AssetProp = User.AssetProp,
                        EntrustBS = entrustReply.EntrustBS == (char)0 ? "" : entrustReply.EntrustBS.ToString(),
                        EntrustOC = entrustReply.EntrustOC,
                        EntrustProp = entrustReply.EntrustProp,
                        EntrustStatus = '2',
                        EntrustType = entrustReply.EntrustType == (char)0 ? '0' : entrustReply.EntrustType,
                        EntrustNo = entrustReply.EntrustNo,
                        QuoteNo = entrustReply.QuoteNo,
                        EntrustTime = int.Parse(DateTime.Now.ToString("HHmmss")),
                        FundAccount = User.FundAccount,
                        InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")) : User.InitDate,
                        StockCode = entrustReply.StockCode,
                        WithdrawAmount = entrustReply.WithdrawAmount,
                        EntrustAmount = entrustReply.EntrustAmount,
                        EntrustPrice = entrustReply.EntrustPrice,
                        ExchangeType = entrustReply.ExchangeType,
                        AccountCode = entrustReply.AccountCode
                    };
                    // Subscribers to EntrustReplyMessage receive the failed order as a status '2'
                    // record built from the reply and the user's account data.
                    EventAggregator.GetEvent<PubSubEvent<EntrustReplyMessage>>().Publish(info);
                }
            }
        }

        /// <summary>
        /// 委托回报处理函数
        /// </summary>
        /// <param name="response"></param>
        /// <param name="CommType">功能号</param>
        /// <param name="requestId">预埋单返回委托回报时有requestId</param>
        private void RecEntrustResponseData(EntrustResponse response, int CommType, int requestId)
        {
            // Entrust responses for other fund accounts are ignored.
            if (response.FundAccount != User.FundAccount)
                return;

            //362302委托应答无合同号=超时；362300错单；
            if (CommType != 362300 && CommType != 362302 && CommType != 362303)
                return;

            // The looked-up name is written back onto the incoming response as well as onto the
            // new record.
            response.StockName = MarketExchangeTypeHelper.GetStockName(response.StockCode, response.ExchangeType);
            // Builds a fresh record with status '0' and IsGetResponse set. If an entry with the
            // same EntrustNo exists, UpdateEntrustDictionary copies only selected fields into it,
            // so the existing status is kept and this '0' is not applied.
            MarginEntrustQryResponse respEntrust = new MarginEntrustQryResponse
            {
                EntrustNo = response.EntrustNo,
                EntrustTime = response.EntrustTime,
                InitDate = response.InitDate,
                RequestId = requestId,
                EntrustStatus = '0',
                ExchangeType = response.ExchangeType,
                StockCode = response.StockCode,
                StockName = response.StockName,
                EntrustBS = response.EntrustBS,
                EntrustAmount = response.EntrustAmount,
                EntrustPrice = response.EntrustPrice,
                EntrustType = response.EntrustType,
                EntrustProp = response.EntrustProp,
                FundAccount = User.FundAccount,
                QuoteNo = response.QuoteNo,
                CashGroupProp = response.CashGroupProp,
                IsGetResponse = true,
                AccountCode = response.AccountCode,
                CreateTime = response.CreateTime
            };

            // Status becomes '2' for JZ_UFX and CYLENO users and for function number 362302 on any
            // node, but only a newly added entry receives it.
            if (User.NodeType == NodeType.JZ_UFX || User.NodeType == NodeType.CYLENO || CommType == 362302)
            {
                respEntrust.EntrustStatus = '2';
            }

            //默认赋值为当天时间
            if (respEntrust.InitDate == 0)
            {
                respEntrust.InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")) : User.InitDate;
            }

            // Merges into the dictionary and publishes the update, the same path used by
            // successful order replies.
            UpdateEntrustDictionary(respEntrust);
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public override void InitData()
        {
            // The two queue consumers start before the MC2 subscription is attached, so pushes
            // that arrive right away already have a reader.
            InitCreTradeData();
            Subscribe();
            // Only BELRALOR loads the local account file. Every other node type keeps the empty
            // AmAssetInfos made in the constructor, which affects the O32 filters in the push
            // handlers.
            if (User.NodeType == NodeType.BELRALOR)
            {
                //初始化账户，用于区分股东账号
                InitAmAssetInfos();
            }
            // InitTradeData returns at once and runs the queries on the thread pool, so InitData
            // finishes before any data is loaded and TradeDataInitialized turns true only later.
            InitTradeData();
            StartRefreshTimer();
        }

        /// <summary>
        /// Five query groups run in parallel inside one outer task. Capital and credit assets share
        /// one task and run in that order because QueryCreditAssetInfo falls back to
        /// CapitalInfo.EnableBalance; the other queries touch separate state. Reply errors are only
        /// logged.
        /// </summary>
        protected override void InitTradeData()
        {
            Task.Run(() =>
            {
                //查询资金及指标数据、信用资产
                Task credCapTask = Task.Run(async () =>
                {
                    var capitalReply = await QueryCapitalInfo();
                    if (capitalReply.HasError)
                    {
                        LogHelper.LogError($"查询资金及指标失败: {capitalReply.ErrorInfo}", null);
                    }
                    var creditAssetReply = await QueryCreditAssetInfo();
                    if (creditAssetReply.HasError)
                    {
                        UcfContext.LogError($"查询信用资产失败: {creditAssetReply.ErrorInfo}");
                    }
                });

                //查询证金账户资金及指标数据
                Task enfinCapTask = Task.Run(async () =>
                {
                    var reply = await QueryEnFinCapitalInfo();
                    if (reply.HasError)
                    {
                        LogHelper.LogError($"查询证金账户资金失败: {reply.ErrorInfo}", null);
                    }
                });

                //查询持仓数据
                Task posQryTask = Task.Run(async () =>
                {
                    var reply = await QueryPositionInfo();
                    if (reply.HasError)
                    {
                        UcfContext.LogError($"查询持仓失败: {reply.ErrorInfo}");
                    }
                });

                //查询委托数据
                Task entrustQryTask = Task.Run(async () =>
                {
                    var reply = await QueryEntrustInfo();
                    if (reply.HasError)
                    {
                        LogHelper.LogError($"查询委托失败: {reply.ErrorInfo}", null);
                    }
                });

                //查询成交数据
                Task dealQryTask = Task.Run(async () =>
                {
                    var reply = await QueryDealInfo();
                    if (reply.HasError)
                    {
                        LogHelper.LogError($"查询成交失败: {reply.ErrorInfo}", null);
                    }
                });

                //等待线程完成
                Task.WaitAll(credCapTask, enfinCapTask, posQryTask, entrustQryTask, dealQryTask);
                // Set once all five tasks have completed, whether their replies reported errors or
                // not.
                TradeDataInitialized = true;
            });
        }

        /// <summary>
        /// 交易相关数据更新
        /// </summary>
        /// <returns></returns>
        protected async override Task Update()
        {

            //查询资金及指标数据
            await QueryCapitalInfo();

            //查询证金账户资金及指标数据
            await QueryEnFinCapitalInfo();

            //查询持仓数据
            await QueryPositionInfo();

            //查询信用资产
            await QueryCreditAssetInfo();

            //发送信息，用于更新计算数据[Client]和汇总行情数据[Summary]
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Publish(new TimingUpdateMessage { FundAccount = User.FundAccount });
        }

        /// <summary>
        /// 获取股东账号信息
        /// </summary>
        protected async override void RobinCheck()
        {
            //将查询股东账号信息往后拖
            StockAccountCheckInterval = StockAccountCheckInterval + 1;
            // The counter grows on every call, so the stock account query runs at most on every
            // tenth call, for example when the counter goes from 9 to 10 or from 19 to 20. It runs
            // only while no accounts are loaded, so a failed query that left an empty list is
            // retried ten calls later.
            if (StockAccountCheckInterval % 10 == 0)
            {
                if (StockAccountInfos == null || StockAccountInfos.Count == 0)
                {
                    await QueryStockAccount();
                }
            }
        }
        #region Query 查询
        /// <summary>
        /// 查询客户单元信息
        /// </summary>
        public async Task<Reply> QueryStockAccount()
        {
            // Starts as an empty reply, which is what O32 users get back, since no query is sent
            // for them.
            var reply = new Reply<StockAccountQryResponse>();
            if (User.NodeType != NodeType.O32)
            {
                // 查询客户单元信息
                var request = new StockAccountQryRequest(User);
                reply = await User.Api.QueryStockAccount(request);
                if (!reply.HasError)
                {
                    // On success the list is kept here and a separate list with the same items is
                    // given to User.Api, so adding to or removing from one list does not change
                    // the other.
                    StockAccountInfos = reply.Result;
                    User.Api.StockAccountInfos = new List<StockAccountQryResponse>(reply.Result);
                }
                else
                {
                    // On failure both lists become empty rather than null. The GetStockAccount
                    // lookups therefore do not query again on their own, and RobinCheck is what
                    // retries.
                    StockAccountInfos = new List<StockAccountQryResponse>();
                    User.Api.StockAccountInfos = new List<StockAccountQryResponse>();
                    UcfContext.LogError($"查询股东账号失败: {reply.ErrorInfo}");
                }
            }
            else
            {
                StockAccountInfos = new List<StockAccountQryResponse>();
                User.Api.StockAccountInfos = new List<StockAccountQryResponse>();
            }
            return reply;
        }

        /// <summary>
        /// 查询资金及指标
        /// </summary>
        public async Task<Reply> QueryCapitalInfo()
        {
            // A reply of any type other than Reply<CapitalQryResponse> takes the same path as a
            // reply with an error.
            var reply = await CapitalService.Query(true);
            if (!reply.HasError && reply is Reply<CapitalQryResponse>)
            {
                var res = ((Reply<CapitalQryResponse>)reply).Result;
                CapitalInfos = new ObservableCollection<CapitalQryResponse>(res);
                // With an empty result, CapitalInfo keeps the value from the previous query.
                if (res.Count > 0)
                {
                    CapitalInfo = res.FirstOrDefault();
                    if (User.NodeType == NodeType.O32)
                    {
                        // For O32 the first row is replaced by the one matching both AccountCode
                        // and AssetNo, or by null if none matches.
                        CapitalInfo = res.FirstOrDefault(s => s.AccountCode == User.AccountCode && s.AssetNo == User.AssetNo);
                    }
                }
            }
            else
            {
                CapitalInfos = new ObservableCollection<CapitalQryResponse>();
            }
            return reply;
        }

        /// <summary>
        /// 查询证金账户资金及指标
        /// </summary>
        public async Task<Reply> QueryEnFinCapitalInfo()
        {
            var reply = await EnFinCapitalService.Query(true);
            if (!reply.HasError && reply is Reply<CapitalQryResponse>)
            {
                var res = ((Reply<CapitalQryResponse>)reply).Result;
                // Only the first row is kept; any further rows are ignored.
                EnFinCapitalInfo = res.FirstOrDefault();
            }
            else
            {
                EnFinCapitalInfo = new CapitalQryResponse();
            }
            return reply;
        }

        /// <summary>
        /// 查询信用资产
        /// </summary>
        public async Task<Reply> QueryCreditAssetInfo()
        {
            var reply = await CreditAssetService.Query(true);
            if (!reply.HasError && reply is Reply<CreditAssetQryResponse>)
            {
                var creditAssetInfos = (Reply<CreditAssetQryResponse>)reply;
                // O32 reads from the list result filtered by the user's AccountCode and AssetNo,
                // which may give null. Other nodes use the reply's single Response object.
                if (User.NodeType == NodeType.O32)
                {
                    CreditAssetInfo = creditAssetInfos.Result.FirstOrDefault(s => s.AccountCode == User.AccountCode && s.AssetNo == User.AssetNo);
                }
                else
                {
                    // The object stored here is the reply's own Response, so the fallback below
                    // changes that same object.
                    CreditAssetInfo = creditAssetInfos.Response;

                    //未返回担保品可买金额时，取可用金额
                    if (!creditAssetInfos.Response.HasAssureEnbuyBalance && CapitalInfo != null)
                    {
                        // When the counter does not report the collateral buying amount, the
                        // available cash from the last capital query stands in, if one is loaded.
                        CreditAssetInfo.AssureEnbuyBalance = CapitalInfo.EnableBalance;
                    }
                }

            }
            else
            {
                // A failed query keeps the last credit asset info. A placeholder is made only when
                // nothing has been loaded yet, so after a failed query the property is not null.
                if (CreditAssetInfo == null)
                {
                    CreditAssetInfo = new CreditAssetQryResponse { FundAccount = User.FundAccount };
                }

            }
            return reply;
        }

        /// <summary>
        /// 查询持仓
        /// </summary>
        public async Task<Reply> QueryPositionInfo()
        {
            var reply = await PositionService.Query(true);
            if (!reply.HasError && reply is Reply<PositionQryResponse>)
            {
                var res = ((Reply<PositionQryResponse>)reply).Result;
                // Blank or whitespace names are filled from the market lookup before the
                // collection is built.
                foreach (var item in res)
                {
                    if (string.IsNullOrEmpty(item.StockName.Trim()))
                    {
                        item.StockName = MarketExchangeTypeHelper.GetStockName(item.StockCode, item.ExchangeType);
                    }
                }
                PositionInfos = new ObservableCollection<PositionQryResponse>(res);
            }
            else
            {
                PositionInfos = new ObservableCollection<PositionQryResponse>();
            }

            return reply;
        }

        /// <summary>
        /// 查询委托
        /// </summary>
        public async Task<Reply> QueryEntrustInfo()
        {
            var reply = await EntrustService.Query(true);
            if (!reply.HasError && reply is Reply<MarginEntrustQryResponse>)
            {
                var res = ((Reply<MarginEntrustQryResponse>)reply).Result;
                // An empty successful result clears the dictionary. A non-empty one is merged in,
                // and entries missing from that result stay.
                if (res.Count == 0)
                {
                    EntrustDictionary.Clear();
                }
                else
                {
                    //判断是否为新交易日，如果是的话，需要全量再初始化一次
                    if (!global.NeedInitClientAgain)
                    {
                        // Only the first row's date is compared, and only while
                        // NeedInitClientAgain is false, so this method never sets it back once it
                        // is true. Equal dates give false and any other positive date gives true;
                        // a zero date leaves the flag unchanged.
                        var initDate = res.FirstOrDefault().InitDate;

                        //因为接口会将跨日委托同样给返回，因此需加判断
                        if (initDate > 0)
                        {
                            global.NeedInitClientAgain = User.InitDate == initDate ? false : true;
                        }
                    }
                }


                foreach (var entrust in res)
                {
                    if (string.IsNullOrEmpty(entrust.StockName.Trim()))
                    {
                        entrust.StockName = MarketExchangeTypeHelper.GetStockName(entrust.StockCode, entrust.ExchangeType);
                    }

                    // A new EntrustNo adds the queried object itself. An existing entry is kept as
                    // the same instance and updated by CopyEntrustInfo under EntrustLocker, so
                    // code already holding that instance sees the new values.
                    EntrustDictionary.AddOrUpdate(entrust.EntrustNo, entrust, (key, oldValue) =>
                    {
                        lock (EntrustLocker)
                        {
                            CopyEntrustInfo(oldValue, entrust);
                        }
                        return oldValue;
                    });
                }
                // Published after every successful query, even an empty one.
                EventAggregator.GetEvent<PubSubEvent<EntrustInfoUpdateMessage>>().Publish(new EntrustInfoUpdateMessage { FundAccount = User.FundAccount });
            }
            return reply;
        }

        /// <summary>
        /// 查询成交
        /// </summary>
        public async Task<Reply> QueryDealInfo()
        {
            var reply = await DealService.Query(true);
            if (!reply.HasError && reply is Reply<MarginDealQryResponse>)
            {
                var res = ((Reply<MarginDealQryResponse>)reply).Result;
                // Deals are rebuilt from scratch on each query, unlike entrusts.
                // dealReturnDetailSet is not cleared here, so pushes already seen still count as
                // duplicates.
                DealDictionary.Clear();
                foreach (var entrust in res)
                {
                    if (string.IsNullOrEmpty(entrust.StockName.Trim()))
                    {
                        entrust.StockName = MarketExchangeTypeHelper.GetStockName(entrust.StockCode, entrust.ExchangeType);
                    }
                    if (entrust.InitDate == 0)
                    {
                        entrust.InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")) : User.InitDate;
                    }

                    // When two rows share the same EntrustNo, BusinessId and StockCode key, TryAdd
                    // keeps the first one.
                    DealDictionary.TryAdd(new DealDictionaryKey(entrust.EntrustNo, entrust.BusinessId, entrust.StockCode), entrust);
                }


                // UpdateType "fromtqxd" is the same value the deal consumer thread sends after
                // each push.
                EventAggregator.GetEvent<PubSubEvent<DealInfoUpdateMessage>>().Publish(new DealInfoUpdateMessage { UpdateType = "fromtqxd", FundAccount = User.FundAccount });
            }
            return reply;
        }
        #endregion

        /// <summary>
        /// 股东账号获取
        /// </summary>
        /// <param name="exchangeType"></param>
        /// <returns></returns>
        public async Task<string> GetStockAccountInfo(string exchangeType)
        {
            string stockAcct = string.Empty;
            // A query is made only when the list is null. QueryStockAccount assigns a list in each
            // of its branches, so an empty result returns string.Empty without querying again.
            if (StockAccountInfos == null)
            {
                await this.QueryStockAccount();
            }
            if (StockAccountInfos != null && StockAccountInfos.Any(s => s.ExchangeType == exchangeType))
            {
                // When several accounts match the exchange, the first one is used.
                stockAcct = StockAccountInfos.FirstOrDefault(o => o.ExchangeType == exchangeType).StockAccount;
            }
            return stockAcct;
        }

        /// <summary>
        /// 证件号码获取
        /// </summary>
        /// <param name="exchangeType"></param>
        /// <returns></returns>
        public async Task<string> GetStockAccountIdNo(string exchangeType)
        {
            string idNo = string.Empty;
            if (StockAccountInfos == null)
            {
                await this.QueryStockAccount();
            }
            if (StockAccountInfos != null && StockAccountInfos.Any(s => s.ExchangeType == exchangeType))
            {
                // Same lookup as GetStockAccountInfo, returning IdNo instead of the account.
                idNo = StockAccountInfos.FirstOrDefault(o => o.ExchangeType == exchangeType).IdNo;
            }
            return idNo;
        }

        /// <summary>
        /// 席位获取
        /// </summary>
        /// <param name="exchangeType"></param>
        /// <returns></returns>
        public async Task<string> GetStockAccountSeatNo(string exchangeType)
        {
            string seatNo = string.Empty;

            if (StockAccountInfos == null)
            {
                await QueryStockAccount();
            }
            if (StockAccountInfos != null && StockAccountInfos.Any(s => s.ExchangeType == exchangeType))
            {
                // Same lookup again, returning the SeatNo of the first match.
                seatNo = StockAccountInfos.FirstOrDefault(s => s.ExchangeType == exchangeType).SeatNo;
            }
            return seatNo;
        }

        /// <summary>
        /// 条件查询,查询成交列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public List<MarginDealQryResponse> GetDealInfos(Predicate<MarginDealQryResponse> filter)
        {
            // Sorts all entries in descending order by EntrustNo, then by BusinessId, both through
            // IntComparer, and filters after sorting so the result keeps that order. The values
            // enumerated are a point-in-time view of the concurrent dictionary.
            return DealDictionary.Values
                .OrderByDescending(i => i.EntrustNo, new IntComparer())
                .ThenByDescending(i => i.BusinessId, new IntComparer())
                .ToList().FindAll(filter);
        }

        /// <summary>
        /// 条件查询,查询委托列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public List<MarginEntrustQryResponse> GetEntrustInfos(Predicate<MarginEntrustQryResponse> filter)
        {
            // Same as GetDealInfos but ordered by EntrustNo only. The list holds the dictionary's
            // own objects, so changing an item changes the stored entrust.
            return EntrustDictionary.Values
                .OrderByDescending(e => e.EntrustNo, new IntComparer())
                .ToList().FindAll(filter);
        }

        /// <summary>
        /// 条件查询,查询持仓列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ObservableCollection<PositionQryResponse> GetPositionInfos(Predicate<PositionQryResponse> filter)
        {
            // The copy and the filter run under PositionLocker. The returned collection is new, so
            // adding or removing items in it leaves PositionInfos untouched.
            lock (PositionLocker)
            {
                if (PositionInfos == null)
                {
                    return new ObservableCollection<PositionQryResponse>();
                }
                var posList = PositionInfos.ToList();
                var resList = posList.FindAll(filter);
                //要转化成ObservableCollection类型
                return new ObservableCollection<PositionQryResponse>(resList);
            }
        }

        #region 保护方法

        /// <summary>
        /// 订阅委托成交消息
        /// </summary>
        protected void Subscribe()
        {
            // The pooled subscriber is per user, and the handler is attached before the three
            // topics are subscribed. An exception raised directly here, including one from reading
            // a topic setting, skips the remaining subscriptions and is shown as an error
            // notification. Failures inside each subscribe call are caught there and do not stop
            // the others.
            try
            {
                //获取当前账号的委托成交订阅者
                var credSubscriber = MC2SubscriberPool.Instance.GetMC2Subscriber(User);
                credSubscriber.OnPublished += OnMessageHandler;

                SubscribeEntrust(credSubscriber);
                SubscribeDeal(credSubscriber);
                SubscribeLogout(credSubscriber);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"订阅[{User.FundAccount}]委托成交推送错误!{ex.Message}");
            }
        }

        public virtual void UnSubscribe()
        {
            // Detaches OnMessageHandler from the pooled subscriber when one exists.
            var credSubscriber = MC2SubscriberPool.Instance.GetMC2Subscriber(User);
            if (credSubscriber != null)
                credSubscriber.OnPublished -= OnMessageHandler;
        }

        /// <summary>
        /// 订阅委托数据
        /// </summary>
        protected virtual void SubscribeEntrust(IMC2Subscriber subscriber)
        {
            // The topic name is read outside the try block, so a failure there reaches the catch
            // in Subscribe.
            string entrustTopic = SettingService.Read<string>("EntrustPushTopic");
            try
            {
                MC2SubscribeParameter subParam = new MC2SubscribeParameter();
                subParam.TopicName = entrustTopic;
                // CustomizeKey is filtered to the fund account. In cloud unity mode the sysnode_id
                // filter narrows it further to this user's node.
                subParam.SetFilter("CustomizeKey", User.FundAccount);
                //云交易单元模式下加sysnode_id过滤
                if (UfxCallback.IsCloudUnityMode)
                    subParam.SetFilter("sysnode_id", User.SysnodeId.ToString());
                subscriber.Subscribe(subParam, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"订阅委托推送错误!{ex.Message}");
            }
        }

        /// <summary>
        /// 订阅成交数据
        /// </summary>
        protected virtual void SubscribeDeal(IMC2Subscriber subscriber)
        {
            // Same filters as the entrust subscription, applied to the deal topic.
            string dealTopic = SettingService.Read<string>("DealPushTopic");
            try
            {
                MC2SubscribeParameter subParam = new MC2SubscribeParameter();
                subParam.TopicName = dealTopic;
                subParam.SetFilter("CustomizeKey", User.FundAccount);
                if (UfxCallback.IsCloudUnityMode)
                    subParam.SetFilter("sysnode_id", User.SysnodeId.ToString());
                subscriber.Subscribe(subParam, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"订阅成交推送错误!{ex.Message}");
            }
        }

        protected virtual void SubscribeLogout(IMC2Subscriber subscriber)
        {
            // The logout subscription adds an AssetProp filter and has no sysnode_id filter, even
            // in cloud unity mode.
            string logoutTopic = SettingService.Read<string>("LogoutPushTopic");
            try
            {
                MC2SubscribeParameter subParam = new MC2SubscribeParameter();
                subParam.TopicName = logoutTopic;
                subParam.SetFilter("CustomizeKey", User.FundAccount);
                subParam.SetFilter("AssetProp", User.AssetProp.ToString());
                subscriber.Subscribe(subParam, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"订阅退出推送错误!{ex.Message}");
            }
        }

        /// <summary>
        /// 收到订阅消息时调用委托成交更新函数
        /// </summary>
        /// <param name="subscribeID"></param>
        /// <param name="data"></param>
        /// <param name="appendData"></param>
        protected virtual void OnMessageHandler(int subscribeID, byte[] data, SubscribeRecvData appendData)
        {
            // The topic names are read from settings on every message and compared in order.
            // Messages on any other topic are ignored.
            string eventId = appendData.TopicName;
            if (eventId == SettingService.Read<string>("EntrustPushTopic"))
            {
                //委托推送
                HandleEntrustReturn(data);
            }
            else if (eventId == SettingService.Read<string>("DealPushTopic"))
            {
                //成交推送
                HandleDealReturn(data);
            }
            else if (eventId == SettingService.Read<string>("LogoutPushTopic"))
            {
                HandleLogout(data);
            }
        }
        /// <summary>
        /// 处理退出推送
        /// </summary>
        /// <param name="a"></param>
        private void HandleLogout(byte[] a)
        {
            // The unpacker is released on both paths. An empty packet skips the account check and
            // goes straight on to the logout handling.
            IT2UnPacker apacker = UcfContext.T2.GetT2UnPacker(a);

            if (!apacker.IsEmpty)
            {
                string fundAccount = apacker.GetStr("CustomizeKey");
                char assetProp = apacker.GetChar("AssetProp");
                string opStation = apacker.GetStr("op_station");

                //账号匹配才处理
                if (fundAccount != User.FundAccount || assetProp != User.AssetProp || opStation != User.OpStation)
                {
                    UcfContext.T2.ReleaseT2UnPacker(apacker);
                    return;
                }
            }
            UcfContext.T2.ReleaseT2UnPacker(apacker);

            // No logout is published when this object belongs to the global CreUser; for any other
            // credit user a ClientLogoutMessage is sent.
            if (this.User == ((Global)IoC.Get<IGlobal>()).CreUser)
            {
                return;
            }

            var message = new ClientLogoutMessage
            {
                FundAccount = User.FundAccount,
                UserType = UserType.Credit
            };
            EventAggregator.GetEvent<PubSubEvent<ClientLogoutMessage>>().Publish(message);

        }

        /// <summary>
        /// 委托回报处理函数
        /// </summary>
        /// <param name="data"></param>
        protected virtual void HandleEntrustReturn(byte[] data)
        {
            // User.Api parses the bytes, and a null result ends handling. The filters below run on
            // the receiving thread before anything is queued, so dropped returns never reach the
            // dictionaries.
            var ret = User.Api.OnEntrustReturn(data);

            if (ret != null)
            {
                if (User.NodeType == NodeType.BELRALOR)
                {
                    // BELRALOR keeps only returns whose account code appears in the accounts loaded
                    // from the local file. With no file, every return is dropped.
                    var hasMyEntrust = AmAssetInfos.FirstOrDefault(e => e.AccountCode == ret.AccountCode);
                    if (hasMyEntrust == null)
                    {
                        return;
                    }
                }
                // For O32, returns with stock code "invalid" are dropped. When the local accounts
                // contain this user's AccountCode and AssetNo, a return must match both that
                // AccountCode and that account's CombiNo; without such an account no combination
                // check is made.
                if (User.NodeType == NodeType.O32)
                {
                    if (ret.StockCode == "invalid")
                        return;

                    if (AmAssetInfos.Any(e => e.AccountCode == User.AccountCode && e.AssetNo == User.AssetNo))
                    {
                        var combiNo = AmAssetInfos.First(e => e.AccountCode == User.AccountCode && e.AssetNo == User.AssetNo).CombiNo;
                        if (ret.AccountCode != User.AccountCode || ret.CombiNo != combiNo)
                            return;
                    }
                }

                // Each return that passes the account filters is logged as JSON before the
                // node-specific checks.
                UcfContext.LogInfo(JsonConvert.SerializeObject(ret), "接收到委托回报");
                // For HTS, ABOSS and ABOSS5 only returns with AssetProp '7' are kept.
                if ((User.NodeType == NodeType.HTS || User.NodeType == NodeType.ABOSS || User.NodeType == NodeType.ABOSS5) && ret.AssetProp != '7')
                {
                    return;
                }
                // For KCXP a status '5' return is dropped unless business plus withdraw equals the
                // entrust amount. For an entrust of 1000, a return of 300 + 600 is dropped and one
                // of 400 + 600 is kept.
                if (User.NodeType == NodeType.KCXP && ret.EntrustStatus == '5' && ret.BusinessAmount + ret.WithdrawAmount != ret.EntrustAmount)
                {
                    return;
                }
                // Returns with a blank EntrustType go into bagNoManagedEntrustReturn instead of
                // the queue. HandleEntrustReturn(EntrustReturn) therefore does not merge them, but
                // the EntrustReturnMessage below is still published.
                if (ret.EntrustType == ' ')
                {
                    bagNoManagedEntrustReturn.Add(ret);
                }
                else
                {
                    // For these six node types only statuses contained in the string "2- 2", which
                    // are '2', '-' and a space, are queued. Other statuses return before the
                    // message is published.
                    if (User.NodeType == NodeType.CYLENO && !"2- 2".Contains(ret.EntrustStatus))
                    {
                        return;
                    }
                    else if (User.NodeType == NodeType.CALVORIA && !"2- 2".Contains(ret.EntrustStatus))
                    {
                        return;
                    }
                    else if (User.NodeType == NodeType.NORRAVEX && !"2- 2".Contains(ret.EntrustStatus))
                    {
                        return;
                    }
                    else if (User.NodeType == NodeType.BELRALOR && !"2- 2".Contains(ret.EntrustStatus))
                    {
                        return;
                    }
                    else if (User.NodeType == NodeType.ABOSS && !"2- 2".Contains(ret.EntrustStatus))
                    {
                        return;
                    }
                    else if (User.NodeType == NodeType.ABOSS5 && !"2- 2".Contains(ret.EntrustStatus))
                    {
                        return;
                    }
                    // Queued for the single consumer thread, which applies returns in arrival
                    // order.
                    EntrustReturnQueue.Add(ret);
                }

                // Every return that passed the filters is published with type Secu, whether it
                // went to the queue or to the bag.
                EventAggregator.GetEvent<PubSubEvent<EntrustReturnMessage>>().Publish(new EntrustReturnMessage { EntrustReturn = ret, EntrustReturnType = NotificationType.Secu });
            }
        }

        /// <summary>
        /// 成交回报处理函数
        /// </summary>
        /// <param name="data"></param>
        protected virtual void HandleDealReturn(byte[] data)
        {
            // Deal bytes go through the same account, node and asset-property filters as entrust
            // returns before the duplicate check.
            var ret = User.Api.OnDealReturn(data);

            if (ret != null)
            {

                if (User.NodeType == NodeType.BELRALOR)
                {
                    var hasMyDeal = AmAssetInfos.FirstOrDefault(e => e.AccountCode == ret.AccountCode);
                    if (hasMyDeal == null)
                    {
                        return;
                    }
                }
                if (User.NodeType == NodeType.O32)
                {
                    if (ret.StockCode == "invalid")
                        return;

                    if (AmAssetInfos.Any(e => e.AccountCode == User.AccountCode && e.AssetNo == User.AssetNo))
                    {
                        var combiNo = AmAssetInfos.First(e => e.AccountCode == User.AccountCode && e.AssetNo == User.AssetNo).CombiNo;
                        if (ret.AccountCode != User.AccountCode || ret.CombiNo != combiNo)
                            return;
                    }
                }

                UcfContext.LogInfo(JsonConvert.SerializeObject(ret), "接收到成交回报");
                if ((User.NodeType == NodeType.HTS || User.NodeType == NodeType.ABOSS || User.NodeType == NodeType.ABOSS5) && ret.AssetProp != '7')
                {
                    return;
                }
                //重复的成交推送不处理
                if (!IsNewDeal(ret))
                {
                    // IsNewDeal runs after the filters, so a deal dropped by a filter is never
                    // recorded in the duplicate set.
                    return;
                }

                if (User.NodeType == NodeType.CYLENO)
                {
                    // CYLENO pushes do not carry a stock type, so it is derived before the unit step
                    // is looked up.
                    ret.StockType = TradeHelperBase.GetStockType(ret.StockCode, ret.ExchangeType);
                }

                // Looked up for every deal, though it is used here only when BusinessBalance is
                // missing.
                var unitStep = TradeHelperBase.GetAmountUnitStep(ret.StockType, ret.ExchangeType, User.NodeType);
                //兼容成交推送成交金额未返回
                if (Bribebex.Core.DoubleHelper.DoubleEquals(ret.BusinessBalance, 0))
                {
                    // A zero balance is rebuilt as amount times unit step times price; for
                    // example, 200 at 10.5 with a unit step of 1 gives 2100.
                    ret.BusinessBalance = ret.BusinessAmount * unitStep * ret.BusinessPrice;
                }
                //废单时取委托中的废单原因
                if (ret.RealStatus == '2'
                && string.IsNullOrEmpty(ret.CancelInfo))
                {
                    var cancelInfoTmp = "";
                    // For a deal with RealStatus '2' and no cancel text, the entrust's stored
                    // CancelInfo is copied when the entrust is known and its text is not empty.
                    cancelInfoTmp = EntrustDictionary.TryGetValue(ret.EntrustNo, out var entrust) ? entrust.CancelInfo : "";
                    if (!string.IsNullOrEmpty(cancelInfoTmp))
                    {
                        ret.CancelInfo = cancelInfoTmp;
                    }
                }
                // Queued before the messages below are published, so subscribers may see the deal
                // before the consumer thread has merged it.
                DealReturnQueue.Add(ret);

                // DealReturnMessage always carries AssetProp '7', while NotifyMessage uses the
                // user's own AssetProp and AccountCode.
                EventAggregator.GetEvent<PubSubEvent<DealReturnMessage>>().Publish(new DealReturnMessage { DealReturn = ret, AssetProp = '7' });

                var info = new NotifyMessage
                {
                    Message = ret,
                    NotificationType = NotificationType.Secu,
                    AssetProp = User.AssetProp,
                    AccountCode = User.AccountCode
                };
                EventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Publish(info);
            }
        }

        /// <summary>
        /// 处理委托内容
        /// </summary>
        /// <param name="ret"></param>
        protected virtual void HandleEntrustReturn(EntrustReturn ret)
        {
            // Returns with EntrustProp "t" only set NeedUpdate from IsUpdateFundHold and change no
            // entrust.
            if (ret.EntrustProp == "t")
            {
                NeedUpdate = IsUpdateFundHold;
                return;
            }

            if (string.IsNullOrEmpty(ret.StockName.Trim()))
            {
                ret.StockName = MarketExchangeTypeHelper.GetStockName(ret.StockCode, ret.ExchangeType);
            }
            MarginEntrustQryResponse entrust = null;
            var isExit = false;
            // EntrustType '2' returns never create entries. They must refer to an existing entry
            // by a non-zero ReportNo and are dropped otherwise.
            if (ret.EntrustType == '2')
            {
                //预埋单推送时,要根据ReportNo找到对应的预埋单
                if (ret.ReportNo == 0)
                {
                    return;
                }
                entrust = GetEntrustInfoByReportNo(ret.ReportNo);
                if (entrust == null)
                {
                    return;
                }
            }
            else
            {
                // A new entry starts from the return's values, with IsUpdate and IsGetResponse
                // both false.
                entrust = new MarginEntrustQryResponse
                {
                    InitDate = ret.InitDate,
                    ExchangeType = ret.ExchangeType,
                    StockCode = ret.StockCode,
                    StockName = ret.StockName,
                    EntrustNo = ret.EntrustNo,
                    BatchNo = ret.BatchNo,
                    EntrustBS = ret.EntrustBS,
                    EntrustAmount = ret.EntrustAmount,
                    EntrustPrice = ret.EntrustPrice,
                    EntrustStatus = ret.EntrustStatus,
                    EntrustType = ret.EntrustType,
                    EntrustTime = ret.EntrustTime,
                    EntrustProp = ret.EntrustProp,
                    BusinessAmount = ret.BusinessAmount,
                    BusinessBalance = ret.BusinessBalance,
                    BusinessPrice = ret.BusinessPrice,
                    CancelInfo = ret.CancelInfo,
                    OrderId = ret.OrigOrderId,
                    OrigOrderId = ret.OrigOrderId,
                    ReportNo = ret.ReportNo,
                    IsUpdate = false,
                    FundAccount = ret.FundAccount,
                    AssetProp = User.AssetProp,
                    IsGetResponse = false,
                    WithdrawAmount = ret.WithdrawAmount,
                    AccountCode = ret.AccountCode,
                    HashValue = ret.HashValue
                };

                // For an existing EntrustNo only the amount, the type, a positive time, the hash
                // and, for KCXP and CALVORIA, the stock code are copied. The stored instance is
                // returned, and status and business figures are left to UpdateEntrustInfo. The
                // delegate may run more than once under contention, so it only assigns fields.
                entrust = EntrustDictionary.AddOrUpdate(ret.EntrustNo, entrust, (key, oldValue) =>
                {
                    //更新可改变的属性
                    oldValue.EntrustAmount = entrust.EntrustAmount;
                    oldValue.EntrustType = entrust.EntrustType;
                    oldValue.EntrustTime = entrust.EntrustTime > 0 ? entrust.EntrustTime : oldValue.EntrustTime;
                    if (User.NodeType == NodeType.KCXP || User.NodeType == NodeType.CALVORIA)
                    {
                        oldValue.StockCode = entrust.StockCode;
                    }
                    oldValue.HashValue = ret.HashValue;

                    isExit = true;
                    return oldValue;
                });

                //默认赋值为当天时间
                if (entrust.InitDate == 0)
                {
                    // The date fallback is applied to the stored instance, whether it is new or
                    // existing.
                    entrust.InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")) : User.InitDate;
                }
            }

            var updateMessage = new MarginEntrustUpdateMessage
            {
                FundAccount = User.FundAccount,
                AssetProp = User.AssetProp,
                AccountCode = ret.AccountCode,
                EntrustReference = ret.EntrustReference
            };

            // UpdateEntrustInfo and the copy into the message both happen under EntrustLocker. The
            // message therefore carries status and amounts that belong together, even while
            // CopyEntrustInfo or another update is running.
            lock (EntrustLocker)
            {
                //数据已被加到字典中，只需修改其中的数值
                UpdateEntrustInfo(entrust, ret);
                updateMessage.EntrustStatus = entrust.EntrustStatus;
                updateMessage.BusinessAmount = entrust.BusinessAmount;
                updateMessage.BusinessBalance = entrust.BusinessBalance;
                updateMessage.BusinessPrice = entrust.BusinessPrice;
                updateMessage.WithdrawAmount = entrust.WithdrawAmount;
            }

            updateMessage.EntrustInfo = entrust;

            // Subscribers receive the stored entrust itself, so later changes to it are visible
            // through EntrustInfo.
            EventAggregator.GetEvent<PubSubEvent<MarginEntrustUpdateMessage>>().Publish(updateMessage);
            // After each handled return, NeedUpdate follows IsUpdateFundHold.
            NeedUpdate = IsUpdateFundHold;

        }

        /// <summary>
        /// 处理成交内容
        /// </summary>
        /// <param name="ret"></param>
        protected virtual void HandleDealReturn(DealReturn ret)
        {
            if (ret.EntrustProp == "t")
            {
                NeedUpdate = IsUpdateFundHold;
                return;
            }

            // Only a normal fill, with RealType '0' and RealStatus '0', adds a deal row; other
            // deal types only change the entrust.
            if (ret.RealType == '0' && ret.RealStatus == '0')
            {
                InsertDealInfo(ret);
            }

            // KCXP deals never change the entrust record here. Only the deal row above is inserted
            // and NeedUpdate is set.
            if (User.NodeType != NodeType.KCXP)
            {
                if (string.IsNullOrEmpty(ret.StockName.Trim()))
                {
                    ret.StockName = MarketExchangeTypeHelper.GetStockName(ret.StockCode, ret.ExchangeType);
                }
                string entrustNo = string.Empty;
                // A record built from the deal is used only when no entry exists for the key; it
                // takes BusinessTime as its EntrustTime.
                var entrust = new MarginEntrustQryResponse
                {
                    InitDate = ret.InitDate,
                    ExchangeType = ret.ExchangeType,
                    StockCode = ret.StockCode,
                    StockName = ret.StockName,
                    EntrustNo = ret.EntrustNo,
                    BatchNo = ret.BatchNo,
                    EntrustBS = ret.EntrustBS,
                    EntrustAmount = ret.EntrustAmount,
                    EntrustPrice = ret.EntrustPrice,
                    EntrustStatus = ret.EntrustStatus,
                    EntrustType = ret.EntrustType,
                    EntrustTime = ret.BusinessTime,
                    EntrustProp = ret.EntrustProp,
                    OrderId = ret.OrigOrderId,
                    OrigOrderId = ret.OrigOrderId,
                    ReportNo = ret.ReportNo,
                    IsUpdate = false,
                    FundAccount = ret.FundAccount,
                    AssetProp = User.AssetProp,
                    IsGetResponse = false,
                    AccountCode = ret.AccountCode,
                    HashValue = ret.HashValue
                };

                //默认赋值为当天时间
                if (entrust.InitDate == 0)
                {
                    entrust.InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")) : User.InitDate;
                }

                //委托成交取委托编号，撤单成交取撤单编号
                if (ret.RealType == '0')
                {
                    // A fill is matched to its entrust by EntrustNo and a cancellation deal by
                    // WithdrawNo.
                    entrustNo = ret.EntrustNo;
                }
                else if (ret.RealType == '2')
                {
                    entrustNo = ret.WithdrawNo;
                }

                // An existing entry keeps all its values except the hash and, for CALVORIA, the
                // stock code. UpdateEntrustInfo then applies the deal to it.
                entrust = EntrustDictionary.AddOrUpdate(entrustNo, entrust, (key, oldValue) =>
                {
                    if (User.NodeType == NodeType.KCXP || User.NodeType == NodeType.CALVORIA)
                    {
                        oldValue.StockCode = entrust.StockCode;
                    }
                    oldValue.HashValue = ret.HashValue;
                    return oldValue;
                });

                var updateMessage = new MarginEntrustUpdateMessage
                {
                    FundAccount = User.FundAccount,
                    AssetProp = User.AssetProp,
                    AccountCode = ret.AccountCode,
                    EntrustReference = ret.EntrustReference
                };

                lock (EntrustLocker)
                {
                    // The DealReturn overload of UpdateEntrustInfo is used here; it adds to the
                    // stored amounts rather than overwriting them.
                    UpdateEntrustInfo(entrust, ret);
                    updateMessage.EntrustStatus = entrust.EntrustStatus;
                    updateMessage.BusinessAmount = entrust.BusinessAmount;
                    updateMessage.BusinessBalance = entrust.BusinessBalance;
                    updateMessage.BusinessPrice = entrust.BusinessPrice;
                    updateMessage.WithdrawAmount = entrust.WithdrawAmount;
                }

                updateMessage.EntrustInfo = entrust;
                EventAggregator.GetEvent<PubSubEvent<MarginEntrustUpdateMessage>>().Publish(updateMessage);
            }
            NeedUpdate = IsUpdateFundHold;
        }

        /// <summary>
        /// 增量推送时，部分属性需要保持原有数据
        /// </summary>
        /// <param name="entrust"></param>
        /// <param name="ret"></param>
        protected void UpdateEntrustInfo(MarginEntrustQryResponse entrust, EntrustReturn ret)
        {
            // Non-blank cancel text always replaces the stored text, even when the entrust is
            // finished.
            if (!string.IsNullOrEmpty(ret.CancelInfo.Trim()))
            {
                entrust.CancelInfo = ret.CancelInfo;
            }

            // Once the stored status is '5', '6', '8' or '9', a return only refreshes time and
            // price, plus the withdraw and business figures for KCXP. The status itself does not
            // change.
            if (entrust.EntrustStatus == '5'
                || entrust.EntrustStatus == '6'
                || entrust.EntrustStatus == '8'
                || entrust.EntrustStatus == '9')
            {
                entrust.EntrustTime = ret.EntrustTime;
                entrust.EntrustPrice = ret.EntrustPrice;
                if (User.NodeType == NodeType.KCXP)
                {
                    entrust.WithdrawAmount = ret.WithdrawAmount;
                    // KCXP derives the business amount from the withdrawal: 1000 entrusted with
                    // 400 withdrawn gives 600. The price is the return's price if it is non-zero,
                    // otherwise balance divided by that amount and the unit step, such as 6000 /
                    // 600 / 1 = 10. It is zero when the return's BusinessAmount is 0.
                    entrust.BusinessAmount = entrust.EntrustAmount - ret.WithdrawAmount;
                    if (ret.BusinessPrice != 0)
                    {
                        entrust.BusinessPrice = ret.BusinessPrice;
                        return;
                    }
                    var unitStep = TradeHelperBase.GetAmountUnitStep(ret.StockType, ret.ExchangeType, User.NodeType);
                    entrust.BusinessPrice = ret.BusinessAmount == 0 ? 0 : ret.BusinessBalance / entrust.BusinessAmount / unitStep;
                }
                return;
            }

            // For EntrustType '2' the status steps from '2' to '3' or from '7' to '4' unless
            // IsUpdate is set. The flag skips exactly one step and is then cleared.
            if (ret.EntrustType == '2')
            {
                if (!entrust.IsUpdate)
                {
                    if (entrust.EntrustStatus == '2')
                    {
                        entrust.EntrustStatus = '3';
                    }
                    else if (entrust.EntrustStatus == '7')
                    {
                        entrust.EntrustStatus = '4';
                    }
                }
                entrust.IsUpdate = false;
                return;
            }
            // Statuses are compared as characters, so a return whose status is ordinally greater
            // replaces status, amount and price; for example, '7' replaces '2'. A return of '4' or
            // '5' may also replace '7', '+' and '-' always apply, and a stored 'C' is always
            // replaced.
            if ((ret.EntrustStatus > entrust.EntrustStatus)
                    || (entrust.EntrustStatus == '7' && ret.EntrustStatus == '4')
                    || (entrust.EntrustStatus == '7' && ret.EntrustStatus == '5')
                    || (ret.EntrustStatus == '+' || ret.EntrustStatus == '-' || entrust.EntrustStatus == 'C'))
            {
                entrust.EntrustStatus = ret.EntrustStatus;
                entrust.EntrustAmount = ret.EntrustAmount;
                entrust.EntrustPrice = ret.EntrustPrice;
            }
            // Only KCXP and XTP take business figures from entrust returns; for other nodes only
            // deal returns change them.
            if (User.NodeType == NodeType.KCXP || User.NodeType == NodeType.XTP)
            {

                // The business amount only grows, so 500 followed by a late 300 keeps 500. The
                // price comes from the return, or from balance / amount / unit step, such as 5000
                // / 500 / 1 = 10.
                if (ret.BusinessAmount > entrust.BusinessAmount)
                {
                    entrust.BusinessAmount = ret.BusinessAmount;
                    entrust.BusinessBalance = ret.BusinessBalance;

                    //如果没有成交均价，才用成交金额和成交数量计算
                    if (ret.BusinessPrice != 0)
                    {
                        entrust.BusinessPrice = ret.BusinessPrice;
                    }
                    else
                    {
                        var unitStep = TradeHelperBase.GetAmountUnitStep(ret.StockType, ret.ExchangeType, User.NodeType);
                        entrust.BusinessPrice = ret.BusinessBalance / ret.BusinessAmount / unitStep;
                    }
                }

                // For status '5' or '6', a reported withdraw amount sets business to entrust minus
                // withdraw. With none reported, withdraw becomes entrust minus business; for
                // example, 1000 entrusted and 700 filled gives 300.
                if (entrust.EntrustStatus == '5' || entrust.EntrustStatus == '6')
                {
                    if (ret.WithdrawAmount != 0)
                    {
                        entrust.WithdrawAmount = ret.WithdrawAmount;
                        entrust.BusinessAmount = ret.EntrustAmount - ret.WithdrawAmount;
                    }
                    else
                    {
                        //如果撤单数量是0，则以委托数量减成交数量作为撤单数量
                        entrust.WithdrawAmount = entrust.EntrustAmount - entrust.BusinessAmount;
                    }
                    entrust.BusinessBalance = ret.BusinessBalance;
                    return;
                }

                // Otherwise time, price and property follow the latest return.
                entrust.EntrustTime = ret.EntrustTime;
                entrust.EntrustPrice = ret.EntrustPrice;
                entrust.EntrustProp = ret.EntrustProp;
            }
        }

        /// <summary>
        /// 根据成交推送更新委托信息
        /// </summary>
        /// <param name="entrust"></param>
        /// <param name="ret"></param>
        protected void UpdateEntrustInfo(MarginEntrustQryResponse entrust, DealReturn ret)
        {
            // Deal returns add to the stored figures, so each deal must be applied only once;
            // IsNewDeal keeps repeats out before queuing.
            var unitStep = TradeHelperBase.GetAmountUnitStep(ret.StockType, ret.ExchangeType, User.NodeType);
            if (!string.IsNullOrEmpty(ret.CancelInfo.Trim()))
            {
                entrust.CancelInfo = ret.CancelInfo;
            }

            if (ret.RealType == '0' && ret.RealStatus == '0')
            {
                // The average price is recomputed from the previous total and the new fill. For
                // example, 100 at 10 plus 100 at 12 with a unit step of 1 gives (1000 + 1200) /
                // 200 = 11.
                double totalPrice = entrust.BusinessPrice * entrust.BusinessAmount * unitStep;
                if (entrust.EntrustStatus != '5')
                {
                    entrust.BusinessAmount += ret.BusinessAmount;
                    entrust.BusinessBalance += ret.BusinessBalance;
                }

                if (entrust.BusinessAmount > 0)
                {
                    entrust.BusinessPrice = (totalPrice + ret.BusinessPrice * ret.BusinessAmount * unitStep) / (entrust.BusinessAmount * unitStep);
                    // Reaching or passing the entrust amount sets '8' and caps the business amount
                    // at the entrust amount. A partial fill sets '7' unless the entry is in '5'.
                    if (entrust.BusinessAmount >= entrust.EntrustAmount)
                    {
                        entrust.EntrustStatus = '8';
                        entrust.BusinessAmount = entrust.EntrustAmount;
                    }
                    else if (entrust.EntrustStatus != '5')
                    {
                        entrust.EntrustStatus = '7';
                    }
                }
            }
            else if (ret.RealType == '0' && ret.RealStatus == '2')
            {
                // A rejected fill sets status '9'.
                entrust.EntrustStatus = '9';
            }
            else if (ret.RealType == '2' && ret.RealStatus == '0')
            {
                // The absolute value is taken as the withdrawn quantity, so -400 and 400 of 1000
                // both leave 600 done and status '5'; when nothing remains done the status is '6'.
                // The balance uses the average price, or the entrust price when there is no
                // average yet.
                entrust.WithdrawAmount = Math.Abs(ret.BusinessAmount);
                var businessAmount = entrust.EntrustAmount - Math.Abs(ret.BusinessAmount);
                entrust.BusinessAmount = businessAmount;
                if (entrust.BusinessAmount > 0)
                {
                    if (entrust.BusinessPrice > 0)
                    {
                        entrust.BusinessBalance = entrust.BusinessAmount * entrust.BusinessPrice * unitStep;
                    }
                    else
                    {
                        entrust.BusinessBalance = entrust.BusinessAmount * entrust.EntrustPrice * unitStep;
                        entrust.BusinessPrice = entrust.EntrustPrice;
                    }
                    entrust.EntrustStatus = '5';
                }
                else
                {
                    entrust.EntrustStatus = '6';
                }
            }
            else if (ret.RealType == '2' && ret.RealStatus == '2')
            {
                // A rejected cancellation moves '4' back to '7' and '3' back to '2'. It also sets
                // IsUpdate, so the next EntrustType '2' entrust return does not step the status
                // forward again.
                if (entrust.EntrustStatus == '4')
                    entrust.EntrustStatus = '7';
                if (entrust.EntrustStatus == '3')
                    entrust.EntrustStatus = '2';

                entrust.IsUpdate = true;
            }
        }

        /// <summary>
        /// 新增成交列表数据
        /// </summary>
        protected virtual void InsertDealInfo(DealReturn ret)
        {
            // Each normal fill becomes one deal row keyed by EntrustNo, BusinessId and StockCode.
            // The stock name is always looked up and never taken from the push.
            var dealInfo = new MarginDealQryResponse
            {
                InitDate = ret.InitDate,
                EntrustNo = ret.EntrustNo,
                BusinessId = ret.BusinessId,
                StockCode = ret.StockCode,
                EntrustBS = ret.EntrustBS,
                BusinessPrice = ret.BusinessPrice,
                BusinessAmount = ret.BusinessAmount,
                BusinessBalance = ret.BusinessBalance,
                BusinessTime = ret.BusinessTime,
                ExchangeType = ret.ExchangeType,
                RealType = ret.RealType,
                EntrustProp = ret.EntrustProp,
                EntrustType = ret.EntrustType,
                AccountCode = ret.AccountCode,
                HashValue = ret.HashValue
            };

            //若是推送数据中没有交易日期，则赋值为本地日期
            if (dealInfo.InitDate == 0)
            {
                dealInfo.InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")) : User.InitDate;
            }

            dealInfo.StockName = MarketExchangeTypeHelper.GetStockName(dealInfo.StockCode, dealInfo.ExchangeType);

            var dealDictionaryKey = new DealDictionaryKey(dealInfo.EntrustNo, dealInfo.BusinessId, dealInfo.StockCode);
            // If the key already exists the stored row is kept, yet the insert message is still
            // published with the new object.
            DealDictionary.TryAdd(dealDictionaryKey, dealInfo);
            EventAggregator.GetEvent<PubSubEvent<DealInfoInsertMessage>>().Publish(new DealInfoInsertMessage
            {
                FundAccount = User.FundAccount,
                AssetProp = User.AssetProp,
                DealDictionaryKey = dealDictionaryKey,
                Deal = dealInfo
            });
        }

        /// <summary>
        /// 启动委托成交推送处理线程
        /// </summary>
        private void InitCreTradeData()
        {
            //设置委托成交事件消息处理为单线程
            Task.Run(() => DealReturnMessageHandle());
            // Each queue gets one consumer task, so entrust returns and deal returns are each
            // applied in order. The two queues run independently of each other.
            Task.Run(() => EntrustReturnMessageHandle());
        }

        /// <summary>
        /// 注册消息事件
        /// </summary>
        private void SubscribeMessages()
        {
            // InitDataMessage is handled on a background thread and wipes the entrust and deal
            // data held here.
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(OnInitDataMessage, option: ThreadOption.BackgroundThread);
        }

        private void OnInitDataMessage(InitDataMessage message)
        {
            ClearTradeData();
        }

        /// <summary>
        /// 清空委托成交数据
        /// </summary>
        private void ClearTradeData()
        {
            EntrustDictionary.Clear();
            DealDictionary.Clear();
            // The set is also written by the push thread in IsNewDeal, so both take its lock.
            // Clearing it lets earlier deals be accepted again.
            lock (dealReturnDetailSet)
            {
                dealReturnDetailSet.Clear();
            }
        }

        /// <summary>
        /// 从本地文件加载信用账户信息
        /// </summary>
        private void InitAmAssetInfos()
        {
            // The file is looked up by a relative name built from the fund account, and only
            // entries with AssetProp '7' are kept.
            var amAssetInfos = LoadUserJsonData($"Margin_{User.FundAccount}.json");
            if (amAssetInfos != null)
            {
                var creditAssetInfos = amAssetInfos.Where(e => e.AssetProp == '7');
                AmAssetInfos = new ObservableCollection<AmAssetQryResponse>(creditAssetInfos);
                return;
            }
            // A missing or unreadable file gives an empty collection rather than null.
            AmAssetInfos = new ObservableCollection<AmAssetQryResponse>();
        }

        /// <summary>
        /// 读取本地json文件中的账户信息
        /// </summary>
        /// <param name="path"></param>
        /// <param name="dateFlag"></param>
        /// <param name="typeNameHandling"></param>
        /// <returns></returns>
        public static ObservableCollection<AmAssetQryResponse> LoadUserJsonData(string path, bool dateFlag = false, TypeNameHandling typeNameHandling = TypeNameHandling.None)
        {
            // Returns null when the file does not exist or cannot be read or parsed. Read errors
            // are logged together with the path.
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                using (var reader = new StreamReader(path))
                {
                    var serializer = new JsonSerializer();
                    serializer.TypeNameHandling = typeNameHandling;
                    serializer.Formatting = Formatting.Indented;
                    using (JsonReader jsonReader = new JsonTextReader(reader))
                    {
                        // The file is read as a SecuTradeData.JsonDataWrapper, and its Data holds
                        // the account list. TypeNameHandling defaults to None.
                        return serializer.Deserialize<SecuTradeData.JsonDataWrapper<ObservableCollection<AmAssetQryResponse>>>(jsonReader).Data;
                    }
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex, $"读取文件[{path}]失败");
                return null;
            }
        }

        /// <summary>
        /// 成交去重判断，重复成交返回false
        /// </summary>
        /// <param name="ret"></param>
        /// <returns></returns>
        private bool IsNewDeal(DealReturn ret)
        {
            bool isNew = true;
            // Deals with RealStatus '2' skip the set, so repeats of them are never treated as
            // duplicates.
            if (ret.RealStatus == '2')
            {
                return isNew;
            }
            var key = new DealDictionaryKey(ret.EntrustNo, ret.BusinessId, ret.StockCode);
            lock (dealReturnDetailSet)
            {
                // HashSet.Add returns false for a key already present, which marks the push as a
                // duplicate. The lock on the set is shared with ClearTradeData.
                isNew = dealReturnDetailSet.Add(key);
            }
            return isNew;
        }

        /// <summary>
        /// 根据委托应答更新委托字典
        /// </summary>
        /// <param name="entrust"></param>
        private void UpdateEntrustDictionary(MarginEntrustQryResponse entrust)
        {
            var isExit = false;
            // An existing entry takes the response's request id, name, exchange, prices, amounts
            // and account data, but keeps its status and business figures.
            entrust = EntrustDictionary.AddOrUpdate(entrust.EntrustNo, entrust, (key, oldValue) =>
            {
                oldValue.RequestId = entrust.RequestId;
                oldValue.StockName = entrust.StockName;
                oldValue.ExchangeType = entrust.ExchangeType;
                oldValue.QuoteNo = entrust.QuoteNo;
                oldValue.CashGroupProp = entrust.CashGroupProp;
                oldValue.EntrustPrice = entrust.EntrustPrice;
                oldValue.EntrustAmount = entrust.EntrustAmount;
                oldValue.FundAccount = User.FundAccount;
                oldValue.AssetProp = User.AssetProp;
                isExit = true;
                oldValue.IsGetResponse = true;
                oldValue.AccountCode = entrust.AccountCode;
                oldValue.CreateTime = entrust.CreateTime;
                return oldValue;
            });

            // This message is flagged IsByEntrustResponse, unlike the ones built during push
            // handling.
            var updateMessage = new MarginEntrustUpdateMessage
            {
                FundAccount = User.FundAccount,
                AssetProp = User.AssetProp,
                AccountCode = entrust.AccountCode,
                IsByEntrustResponse = true
            };

            // Values are read into the message under EntrustLocker so that they agree with each
            // other.
            lock (EntrustLocker)
            {
                updateMessage.EntrustInfo = entrust;
                updateMessage.EntrustStatus = entrust.EntrustStatus;
                updateMessage.BusinessAmount = entrust.BusinessAmount;
                updateMessage.BusinessBalance = entrust.BusinessBalance;
                updateMessage.BusinessPrice = entrust.BusinessPrice;
                updateMessage.WithdrawAmount = entrust.WithdrawAmount;
            }

            EventAggregator.GetEvent<PubSubEvent<MarginEntrustUpdateMessage>>().Publish(updateMessage);
            // NeedUpdate is raised only when the response added a new EntrustNo.
            if (!isExit)
            {
                NeedUpdate = true;
            }
        }

        /// <summary>
        /// 查询结果更新已有委托
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private void CopyEntrustInfo(MarginEntrustQryResponse oldValue, MarginEntrustQryResponse newValue)
        {
            // Descriptive fields are always overwritten from the query, even for a finished
            // entrust.
            oldValue.EntrustTime = newValue.EntrustTime;
            oldValue.BusinessPrice = newValue.BusinessPrice;
            oldValue.EntrustPrice = newValue.EntrustPrice;
            oldValue.EntrustProp = newValue.EntrustProp;
            oldValue.StockName = newValue.StockName;
            oldValue.InitDate = newValue.InitDate;
            oldValue.ExchangeType = newValue.ExchangeType;
            oldValue.BusinessBalance = newValue.BusinessBalance;
            oldValue.CancelInfo = newValue.CancelInfo;
            oldValue.EntrustType = newValue.EntrustType;
            oldValue.AccountCode = newValue.AccountCode;
            oldValue.CashGroupProp = newValue.CashGroupProp;

            //当委托已结束后，不允许修改回去
            var isLastOver = "5689".Contains(oldValue.EntrustStatus.ToString());
            var isReturnOver = "5689".Contains(newValue.EntrustStatus.ToString());
            // Status and amounts change only if the stored entrust is not finished or the queried
            // one is. Stored '8' with queried '2' keeps '8', and stored '2' with queried '7' takes
            // '7'.
            if (!isLastOver || isReturnOver)
            {
                oldValue.EntrustStatus = newValue.EntrustStatus;
                oldValue.BusinessAmount = newValue.BusinessAmount;
                oldValue.WithdrawAmount = newValue.WithdrawAmount;
                oldValue.EntrustAmount = newValue.EntrustAmount;
            }
        }

        /// <summary>
        /// 成交阻塞队列数据处理:单线程顺序处理
        /// </summary>
        private void DealReturnMessageHandle()
        {
            // Runs on one thread while the queue is open. A deal that throws is logged and
            // skipped, and gets no update message or sound.
            foreach (DealReturn deal in DealReturnQueue.GetConsumingEnumerable())
            {
                try
                {
                    HandleDealReturn(deal);
                }
                catch (Exception ex)
                {
                    UcfContext.LogInfo(ex.Message, "HandleDealReturn");
                    continue;
                }
                // After each handled deal, a DealInfoUpdateMessage for its stock is published and
                // the deal sound plays.
                EventAggregator.GetEvent<PubSubEvent<DealInfoUpdateMessage>>().Publish(new DealInfoUpdateMessage { UpdateType = "fromtqxd", FundAccount = User.FundAccount, StockCode = deal.StockCode, AssetProp = User.AssetProp });
                PlaySound(DealPushSoundFile);
            }
        }

        /// <summary>
        /// 委托阻塞队列数据处理:单线程顺序处理
        /// </summary>
        private void EntrustReturnMessageHandle()
        {
            // Same pattern for entrust returns. A return that throws is logged and skipped without
            // the update message or sound.
            foreach (EntrustReturn entrust in EntrustReturnQueue.GetConsumingEnumerable())
            {
                try
                {
                    HandleEntrustReturn(entrust);
                }
                catch (Exception ex)
                {
                    UcfContext.LogInfo(ex.Message, "HandleEntrustReturn");
                    continue;
                }
                // After each handled return, an EntrustInfoUpdateMessage for its stock is
                // published and the entrust sound plays.
                EventAggregator.GetEvent<PubSubEvent<EntrustInfoUpdateMessage>>().Publish(new EntrustInfoUpdateMessage { FundAccount = User.FundAccount, StockCode = entrust.StockCode, AssetProp = User.AssetProp });
                PlaySound(EntrustPushSoundFile);
            }
        }

        #endregion

        /// <summary>
        /// 根据报单编号找到对应的预埋单，未找到时返回空
        /// </summary>
        /// <param name="reportNo">报单编号</param>
        /// <returns></returns>
        private MarginEntrustQryResponse GetEntrustInfoByReportNo(int reportNo)
        {
            // Scans all entrusts, takes the first with a matching ReportNo, and returns null when
            // none matches.
            var orderInfo = EntrustDictionary.Values.FirstOrDefault(e => e.ReportNo == reportNo);
            if (orderInfo != null)
                return orderInfo;
            return null;
        }
    }
}
