/*
 * Caches one swap trading account's orders, fills, positions, funds, contracts and code data, and
 * keeps them current. Initial data comes from query services and the account API. Later changes
 * arrive as pushed order and fill returns on an MC2 subscription. Returns that pass a duplicate
 * filter go into two blocking collections, each drained by one background loop that merges them
 * into EntrustDictionary or DealDictionary and publishes update messages. On GJ and GF nodes,
 * orders not yet in a final status are tracked and re-queried every few RobinCheck calls, which
 * feeds status changes and missed fills into the same queues. InitData must run after construction
 * to start the queues, subscriptions and timer, and an InitDataMessage empties the caches and
 * duplicate sets.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Overrides InitData, InitTradeData, Update and RobinCheck from TradeData, and builds
    /// everything else it uses in its constructor.
    /// </summary>
    public class SwapTradeData : TradeData
    {
        /// <summary>
        /// 委托字典,根据OrderId查询
        /// </summary>
        public ConcurrentDictionary<string, SwapEntrustQryResponse> EntrustDictionary { get; private set; }

        /// <summary>
        /// 成交字典,根据OrderId+BusinessId+SecurityCode查询
        /// </summary>
        public ConcurrentDictionary<DealDictionaryKey, SwapDealQryResponse> DealDictionary { get; private set; }

        /// <summary>
        /// Keys of fill returns already accepted. It is a plain HashSet, so every read and write
        /// locks on the set itself.
        /// </summary>
        protected HashSet<DealDictionaryKey> DealReturnHashSet = new HashSet<DealDictionaryKey>();

        /// <summary>
        /// Keys of order returns already accepted. The key includes status and filled amount, so
        /// one order passes again each time it progresses. It is locked the same way as
        /// DealReturnHashSet.
        /// </summary>
        protected HashSet<SwapEntrustDictionaryKey> EntrustReturnHashSet = new HashSet<SwapEntrustDictionaryKey>();

        /// <summary>
        /// 未轮询查询到最终状态的委托字典
        /// Key是系统委托合同号OrderId
        /// </summary>
        private ConcurrentDictionary<string, SwapEntrustQryResponse> completedEntrustDictionary;

        /// <summary>
        /// 证券交易场内/场外属性字典
        /// </summary>
        public ConcurrentDictionary<string, Tuple<string, string>> ExchangeTypeDictionary { get; private set; }

        /// <summary>
        /// 存储根结点允许开单的合约信息
        /// </summary>
        public List<SwapContractRelaInfoResponse> SwapContractRelas = new List<SwapContractRelaInfoResponse>();

        protected SwapUser User { get; private set; }

        /// <summary>
        /// Read from the SwapRobinCheckInterval setting in the constructor. RobinCheck only does
        /// work on every RobinCheckInterval-th call, and a value of zero makes its modulo throw.
        /// </summary>
        public int RobinCheckInterval { get; set; }

        /// <summary>
        /// Each query service is built for the same user in the constructor and returns a Reply
        /// whose runtime type is checked before its Result is read.
        /// </summary>
        protected IQueryService EntrustService { get; private set; }

        protected IQueryService DealService { get; private set; }

        protected IQueryService PositionService { get; private set; }

        protected IQueryService ContractService { get; private set; }

        protected IQueryService FundService { get; private set; }

        /// <summary>
        /// Pushed order returns and order states found by polling wait here until
        /// StartEntrustQueue's single consumer merges them in arrival order.
        /// </summary>
        private readonly BlockingCollection<SwapEntrustQryResponse> entrustBlockCollection = new BlockingCollection<SwapEntrustQryResponse>();

        /// <summary>
        /// Pushed fills and fills found by polling wait here for StartDealQueue's single consumer.
        /// </summary>
        private readonly BlockingCollection<SwapDealQryResponse> dealBlockCollection = new BlockingCollection<SwapDealQryResponse>();

        /// <summary>
        /// Set while a poll round runs, so a RobinCheck call that arrives mid-round returns instead
        /// of starting a second, overlapping round.
        /// </summary>
        private bool Checked = false;

        /// <summary>
        /// True only for GJ and GF nodes and set in InitData. It controls both the tracking of
        /// unfinished orders in QueryEntrustInfo and all polling in RobinCheck.
        /// </summary>
        private bool NeedCheck = false;

        /// <summary>
        /// Counts RobinCheck calls made while NeedCheck is true. Only every RobinCheckInterval-th
        /// count leads to a poll round.
        /// </summary>
        private int PollCount = 0;

        #region 页面绑定属性
        /// <summary>
        /// The query methods replace the bound collections with new instances rather than editing
        /// them in place, so bindings see a fresh collection after each query.
        /// </summary>
        public ObservableCollection<SwapPositionQryResponse> PositionInfos
        {
            get => GetValue(() => PositionInfos);
            set => SetValue(() => PositionInfos, value);
        }

        public ObservableCollection<SwapContractQryResponse> ContractInfos
        {
            get => GetValue(() => ContractInfos);
            set => SetValue(() => ContractInfos, value);
        }

        public ObservableCollection<SwapFundQryResponse> FundInfos
        {
            get => GetValue(() => FundInfos);
            set => SetValue(() => FundInfos, value);
        }

        public SwapContractQryResponse ContractInfo
        {
            get => GetValue(() => ContractInfo);
            set => SetValue(() => ContractInfo, value);
        }

        public ObservableCollection<SwapCodeQryResponse> CodeInfos
        {
            get => GetValue(() => CodeInfos);
            set => SetValue(() => CodeInfos, value);
        }

        /// <summary>
        /// Filled by QueryUltraContractId for GF nodes and read by QueryContractInfo to build each
        /// contract's UltraContractIdList. Nothing in this class removes items from it.
        /// </summary>
        public ConcurrentBag<SwapUltraContractIdQryResponse> UltraContractIdInfos
        {
            get => GetValue(() => UltraContractIdInfos);
            set => SetValue(() => UltraContractIdInfos, value);
        }
        #endregion 为了页面绑定

        /// <summary>
        /// Every cache and collection is created before the reply callback and the InitDataMessage
        /// handler are attached, because either handler touches them as soon as it fires.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SwapTradeData(SwapUser user)
        {
            this.User = user;
            EntrustDictionary = new ConcurrentDictionary<string, SwapEntrustQryResponse>();
            DealDictionary = new ConcurrentDictionary<DealDictionaryKey, SwapDealQryResponse>();
            completedEntrustDictionary = new ConcurrentDictionary<string, SwapEntrustQryResponse>();
            ExchangeTypeDictionary = new ConcurrentDictionary<string, Tuple<string, string>>();
            CodeInfos = new ObservableCollection<SwapCodeQryResponse>();
            // Replaces the collections made by the field initializers. This happens before
            // StartReturnQueues starts any consumer on them.
            entrustBlockCollection = new BlockingCollection<SwapEntrustQryResponse>();
            dealBlockCollection = new BlockingCollection<SwapDealQryResponse>();
            UltraContractIdInfos = new ConcurrentBag<SwapUltraContractIdQryResponse>();

            EntrustService = new SwapEntrustQueryService(user);
            DealService = new SwapDealQueryService(user);
            PositionService = new SwapPositionQueryService(user);
            ContractService = new SwapContractQueryService(user);
            FundService = new SwapFundQueryService(user);
            // Replies for every account reach this handler, and any whose FundAccount differs from
            // this user's is dropped there.
            UfxCallback.OnEntrustReply += UfxCallback_OnEntrustReply;

            #region 为了页面绑定
            PositionInfos = new ObservableCollection<SwapPositionQryResponse>();
            ContractInfos = new ObservableCollection<SwapContractQryResponse>();
            FundInfos = new ObservableCollection<SwapFundQryResponse>();
            ContractInfo = new SwapContractQryResponse();
            #endregion 为了页面绑定

            RobinCheckInterval = SettingService.Read<int>("SwapRobinCheckInterval");
            // From here on, each InitDataMessage clears the order and fill caches and both
            // duplicate sets.
            AddInitHanlder();
        }

        /// <summary>
        /// NeedCheck is set first because QueryEntrustInfo and RobinCheck read it. InitTradeData is
        /// async void and is not awaited, so queues, subscriptions and the timer start while
        /// contract data is still loading. The consumers start before Subscribe, although pushed
        /// returns would be buffered in the collections either way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitData()
        {
            if (User.SwapNodeType == SwapNodeType.GJ || User.SwapNodeType == SwapNodeType.GF) 
            {
                NeedCheck = true;
            }

            InitTradeData();

            StartReturnQueues();

            Subscribe();

            StartRefreshTimer();
        }

        /// <summary>
        /// 异步查询合约及合约关系信息，并初始化字段属性
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async override void InitTradeData()
        {
            // Contract data loads first, then contract relations, each on a pool thread.
            // TradeDataInitialized turns true only after both finish. Reply errors are logged
            // inside each step, not thrown.
            await Task.Run(() => QueryContractData());
            await Task.Run(() => QueryContractRelationData());
            TradeDataInitialized = true;
        }

        /// <summary>
        /// For GF nodes the ultra contract ids must load first, because QueryContractInfo copies
        /// them onto each contract. If that query fails, it is only logged, and each contract then
        /// gets just the blank leading entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task QueryContractData()
        {
            if (User.SwapNodeType == SwapNodeType.GF)
            {
                await QueryUltraContractId();
            }
            var reply = await QueryContractInfo();
            if (reply.HasError)
            {
                UcfContext.LogError(string.Format("查询合约信息失败:{0}", reply.ErrorInfo));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task QueryContractRelationData()
        {
            var reply = await InitContractIdRelation();
            if (reply.HasError)
            {
                UcfContext.LogError(string.Format("查询合约关系信息失败:{0}", reply.ErrorInfo));
            }
        }

        /// <summary>
        /// On failure this only logs and leaves UltraContractIdInfos as it was. The Reply is
        /// returned to the caller in both cases.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> QueryUltraContractId()
        {
            var request = new SwapUltraContractIdQryRequest(User);
            var reply = await User.Api.QuerySwapUltraContractId(request);
            if (reply.HasError)
            {
                LogHelper.LogInfo(string.Format("当前账号 ---权限上次查询失败---, errormsg:{0}", reply.ErrorInfo), null);
            }
            else
            {
                foreach(var item in reply.Result)
                {
                    UltraContractIdInfos.Add(item);
                }
            }
            return reply;
        }

        /// <summary>
        /// Only ZX nodes override the request count, using the EXCHANGEREGION_QUERY_REQUEST_NUM
        /// system parameter. When that parameter is absent, the request's own default stays, and a
        /// non-numeric value makes int.Parse throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> QueryCodeInfo(SwapUser user)
        {
            SwapCodeQryRequest request = new SwapCodeQryRequest(user);
            var queryRequestNumStr = this.global.SystemConfig.GetItem("SysParam").GetAttribute("EXCHANGEREGION_QUERY_REQUEST_NUM");
            var queryRequestNum = request.QueryRequestNum;
            if (user.SwapNodeType == SwapNodeType.ZX) 
            {
                queryRequestNum = queryRequestNumStr == null ? request.QueryRequestNum : int.Parse(queryRequestNumStr);
                request.QueryRequestNum = queryRequestNum;
            }

            Reply<SwapCodeQryResponse> reply = await user.Api.SwapCodeQry(request);
            if (reply.HasError)
            {
                LogHelper.LogInfo(string.Format("当前账号 ---查询标的上次查询失败---, errormsg:{0}", reply.ErrorInfo), null);
            }
            else
            {
                // On success CodeInfos is replaced with the full result, whatever state the
                // exchange lookup is in.
                CodeInfos = new ObservableCollection<SwapCodeQryResponse>(reply.Result);
                // The exchange lookup and the display names are filled only while
                // ExchangeTypeDictionary is empty, which means on the first successful query.
                // Later queries replace CodeInfos without setting ExchangeTypeName on the new
                // items.
                if (ExchangeTypeDictionary.Count == 0)
                {
                    // Display names come from the child items of the ExchangeType config entry
                    // whose Value is "1". exchDict.Add throws if that entry lists the same key
                    // twice.
                    var exch = this.global.SystemConfig["ExchangeType"].Items.Find(x => x.Value == "1");
                    var exchDict = new Dictionary<string, string>();
                    foreach (var item in exch.Items)
                    {
                        exchDict.Add(item.Key, item.Name);
                    }
                    foreach (var item in reply.Result)
                    {
                        // Only codes with exchange type T or SZA are recorded, mapping
                        // SecurityCode to (ExchangeRegion, ExchangeType). TryAdd keeps the first
                        // pair when a code appears twice.
                        if (item.ExchangeType == "T" || item.ExchangeType == "SZA")
                        {
                            ExchangeTypeDictionary.TryAdd(item.SecurityCode, Tuple.Create(item.ExchangeRegion, item.ExchangeType));
                        }
                        var exists = exchDict.TryGetValue(item.ExchangeType, out var et);
                        // An exchange type that the config does not name keeps its raw code as its
                        // display name.
                        item.ExchangeTypeName = exists ? et : item.ExchangeType;
                    }
                }
            }
            
            return reply;
        }

        /// <summary>
        /// 查询委托信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> QueryEntrustInfo()
        {
            Reply reply = await EntrustService.Query(true);
            // An error or an unexpected reply type leaves the cache unchanged, and the reply is
            // still returned to the caller.
            if (!reply.HasError && reply is Reply<SwapEntrustQryResponse>)
            {
                List<SwapEntrustQryResponse> result = ((Reply<SwapEntrustQryResponse>)reply).Result;
                // An empty result clears the cache. A non-empty one only adds or overwrites
                // entries, so orders missing from it stay cached.
                if (result.Count == 0)
                {
                    EntrustDictionary.Clear();
                }
                foreach(var entrust in result)
                {
                    // Existing entries are updated field by field rather than replaced, so
                    // references already held elsewhere, such as published EntrustInfo objects,
                    // see the new values.
                    EntrustDictionary.AddOrUpdate(entrust.OrderId, entrust,
                        (key, value) => {
                            value.EntrustTime = entrust.EntrustTime;
                            value.OrderStatus = entrust.OrderStatus;
                            value.BusinessAmount = entrust.BusinessAmount;
                            value.BusinessPrice = entrust.BusinessPrice;
                            value.EntrustPrice = entrust.EntrustPrice;
                            value.EntrustProp = entrust.EntrustProp;
                            value.SecurityCode = entrust.SecurityCode;
                            value.ExchangeType = entrust.ExchangeType;
                            value.BusinessBalance = entrust.BusinessBalance;
                            value.CancelFlag = entrust.CancelFlag;
                            value.OrderType = entrust.OrderType;
                            value.OrderSide = entrust.OrderSide;
                            value.EntrustDate = entrust.EntrustDate;
                            value.EntrustAmount = entrust.EntrustAmount;
                            value.WithdrawAmount = entrust.WithdrawAmount;
                            value.QuoteNo = entrust.QuoteNo;
                            value.ContractId = entrust.ContractId;
                            value.OrderId = entrust.OrderId;
                            value.AssetType = entrust.AssetType;
                            value.CancelInfo = entrust.CancelInfo;
                            value.AlgoParam = entrust.AlgoParam;
                            value.TouchMode = entrust.TouchMode;
                            value.Remark = entrust.Remark;
                            value.ClientId = entrust.ClientId;
                            value.MoneyType = entrust.MoneyType;
                            value.EntrustReference = entrust.EntrustReference;
                            value.SecurityName = entrust.SecurityName;
                            value.ProductName = entrust.ProductName;
                            value.ClientName = entrust.ClientName;
                            value.AlgoParamText = entrust.AlgoParamText;
                            value.EntrustAmountDouble = entrust.EntrustAmountDouble;
                            value.WithdrawAmountDouble = entrust.WithdrawAmountDouble;
                            value.BusinessAmountDouble = entrust.BusinessAmountDouble;
                            return value;
                        });

                    // With polling on, every order not in status 5, 6, 8 or 9 is tracked for
                    // RobinCheck to re-query. TryAdd leaves an order that is already tracked as it
                    // is.
                    if (NeedCheck)
                    {
                        if (!(entrust.OrderStatus == '5' ||
                                entrust.OrderStatus == '6' ||
                                entrust.OrderStatus == '8' ||
                                entrust.OrderStatus == '9'))
                        {
                            completedEntrustDictionary.TryAdd(entrust.OrderId, entrust);
                        }
                    }
                }
            }
            return reply;
        }

        /// <summary>
        /// 查询成交信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> QueryDealInfo()
        {
            Reply reply = await DealService.Query(true);
            if (!reply.HasError && reply is Reply<SwapDealQryResponse>)
            {
                List<SwapDealQryResponse> result = ((Reply<SwapDealQryResponse>)reply).Result;
                // Unlike orders, which are merged, fills are rebuilt from scratch on every
                // successful query.
                DealDictionary.Clear();
                foreach(var deal in result)
                {
                    if (deal.InitDate == 0)
                    {
                        // A fill with InitDate 0 gets the user's InitDate. If that is also 0, it
                        // gets today's date as a yyyyMMdd integer.
                        deal.InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")) : User.InitDate;
                    }

                    // Fills are keyed by OrderId, BusinessId and SecurityCode, and a later fill
                    // with the same key is dropped.
                    DealDictionary.TryAdd(new DealDictionaryKey(deal.OrderId, deal.BusinessId, deal.SecurityCode), deal);
                }
            }
            return reply;
        }

        /// <summary>
        /// 查询仓位信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> QueryPositionInfo()
        {
            Reply reply = await PositionService.Query(true);
            if (!reply.HasError && reply is Reply<SwapPositionQryResponse>)
            {
                List<SwapPositionQryResponse> result = ((Reply<SwapPositionQryResponse>)reply).Result;
                // On success the position list becomes the result. On any failure it becomes
                // empty, so a failed refresh shows no rows rather than stale ones.
                PositionInfos = new ObservableCollection<SwapPositionQryResponse>(result);
            }
            else
            {
                PositionInfos = new ObservableCollection<SwapPositionQryResponse>();
            }
            
            return reply;
        }

        /// <summary>
        /// 查询合约信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> QueryContractInfo()
        {
            Reply reply = await ContractService.Query(true);
            if (!reply.HasError && reply is Reply<SwapContractQryResponse>)
            {
                // Contracts are sorted by ContractId. ContractInfo becomes the first one, or null
                // when the result is empty.
                List<SwapContractQryResponse> result = ((Reply<SwapContractQryResponse>)reply).Result.OrderBy(e => e.ContractId).ToList();
                ContractInfos = new ObservableCollection<SwapContractQryResponse>(result);
                ContractInfo = ContractInfos.FirstOrDefault();
                if (User.SwapNodeType == SwapNodeType.GF)
                {
                    foreach(var item in result)
                    {
                        // On GF nodes each contract's UltraContractIdList starts with a blank
                        // entry, followed by the ultra ids that have the same ContractId.
                        // UltraContractId is set to that blank first entry. ContractInfo is the
                        // first item of this same list, so it gets these values too.
                        item.UltraContractIdList = new List<string> { "" };
                        item.UltraContractIdList.AddRange(UltraContractIdInfos.Where(e => e.ContractId == item.ContractId).Select(e => e.UltraContractId));
                        item.UltraContractId = item.UltraContractIdList.FirstOrDefault();
                    }
                }
            }
            else
            {
                // On error ContractInfos becomes empty, but ContractInfo keeps whatever it held
                // before.
                ContractInfos = new ObservableCollection<SwapContractQryResponse>();
            }
            
            return reply;
        }

        /// <summary>
        /// 查询资金信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> QueryFundInfo()
        {
            Reply reply = await FundService.Query(true);
            if (!reply.HasError && reply is Reply<SwapFundQryResponse>)
            {
                List<SwapFundQryResponse> result = ((Reply<SwapFundQryResponse>)reply).Result;
                FundInfos = new ObservableCollection<SwapFundQryResponse>(result);
            }
            else
            {
                FundInfos = new ObservableCollection<SwapFundQryResponse>();
            }
            
            return reply;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> InitContractIdRelation()
        {
            var request = new SwapContractRelaInfoRequest(User);
            // The cast throws InvalidCastException if User.Api is not a SwapApi.
            var reply = await ((SwapApi)User.Api).QuerySwapContractRelaInfo(request);
            if (reply.HasError)
            {
                LogHelper.LogInfo(reply.ErrorInfo, "InitInfo");
            }
            else
            {
                // Relations are stored only while the list is empty, so the first successful call
                // fixes them and later replies are ignored.
                if (SwapContractRelas.Count == 0)
                {
                    SwapContractRelas.AddRange(reply.Result);
                }
            }
            return reply;
        }

        /// <summary>
        /// 筛选后的委托列表
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<SwapEntrustQryResponse> GetEntrustInfos(SwapContractQryResponse contractInfo = null)
        {
            // Each call returns a new list built from the dictionary's current values. With no
            // contract it returns every order; with one it returns only that contract's orders. In
            // both cases orders are sorted by OrderId in descending order using IntComparer.
            if (contractInfo == null)
            {
                return EntrustDictionary.Values.OrderByDescending(e => e.OrderId, new IntComparer()).ToList();
            }
            return EntrustDictionary.Values.Where(e => e.ContractId == contractInfo.ContractId).OrderByDescending(e => e.OrderId, new IntComparer()).ToList();
        }

        /// <summary>
        /// 筛选后的成交列表
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<SwapDealQryResponse> GetDealInfos(SwapContractQryResponse contractInfo = null)
        {
            if (contractInfo == null)
            {
                // Fills use the same order, and BusinessId, also in descending order, breaks ties
                // between fills of one order.
                return DealDictionary.Values.OrderByDescending(e => e.OrderId, new IntComparer()).ThenByDescending(e => e.BusinessId, new IntComparer()).ToList();
            }
            return DealDictionary.Values.Where(e => e.ContractId == contractInfo.ContractId).OrderByDescending(e => e.OrderId, new IntComparer()).ThenByDescending(e => e.BusinessId, new IntComparer()).ToList();
        }

        /// <summary>
        /// 仓位页面绑定的数据
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObservableCollection<SwapPositionQryResponse> GetPositionInfos()
        {
            // Returns an empty collection when PositionInfos is null, so callers never get null.
            return PositionInfos == null ? new ObservableCollection<SwapPositionQryResponse>() : PositionInfos;
        }

        /// <summary>
        /// 筛选后的合约属性
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObservableCollection<SwapContractQryResponse> GetContractInfos(SwapContractQryResponse contractInfo = null)
        {
            if (ContractInfos == null)
            {
                return new ObservableCollection<SwapContractQryResponse>();
            }
            // ToList copies only the references, so setting CrossFlagStr also changes the contract
            // objects in ContractInfos. CrossFlag '0' shows as 逐仓, '1' as 全仓, and any other flag,
            // for example '2', shows as "2".
            var contractInfos = ContractInfos.ToList();
            foreach (var item in contractInfos) 
            {
                item.CrossFlagStr = item.CrossFlag == '0' ? "逐仓" :
                                        item.CrossFlag == '1' ? "全仓" :
                                        item.CrossFlag.ToString();
            }
            if (contractInfo != null)
            {
                // With a contract given, only the entry with its ContractId is kept. The result is
                // still re-sorted by ContractId and wrapped in a new collection.
                contractInfos = contractInfos.Where(i => i.ContractId == contractInfo.ContractId).ToList();
            }

            return new ObservableCollection<SwapContractQryResponse>(
                contractInfos.OrderBy(e => e.ContractId).ToList());
        }

        /// <summary>
        /// 筛选后的合约列表，ZX节点排除父合约
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObservableCollection<SwapContractQryResponse> GetFilterContractInfos()
        {
            // On ZX nodes any contract listed as a ParentContractId in SwapContractRelas is
            // hidden. Other node types get the full sorted list. Until InitContractIdRelation has
            // stored relations, nothing is excluded.
            var parentContractIds = new HashSet<string>(SwapContractRelas.Select(e => e.ParentContractId));
            var list = GetContractInfos();
            List<SwapContractQryResponse> contractInfos = list.ToList();
            if (User.SwapNodeType == SwapNodeType.ZX)
            {
                contractInfos = contractInfos.Where(info => !parentContractIds.Contains(info.ContractId)).ToList();
            }
            return new ObservableCollection<SwapContractQryResponse>(contractInfos);
        }

        /// <summary>
        /// 资金页面绑定的数据
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObservableCollection<SwapFundQryResponse> GetFundInfos()
        {
            return FundInfos == null ? new ObservableCollection<SwapFundQryResponse>() : FundInfos;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Subscribe()
        {
            try
            {
                // One subscriber is taken from the pool for this user. OnMessageHandler is
                // attached before the topics are subscribed, so it is in place for the first
                // pushed message.
                MC2Subscriber subscriber = MC2SubscriberPool.Instance.GetMC2Subscriber(User);
                subscriber.OnPublished += OnMessageHandler;

                // Each topic subscribes inside its own try block, so a failure on the order topic
                // does not stop the fill topic from subscribing.
                SubscribeEntrust(subscriber);
                SubscribeDeal(subscriber);

            }
            catch (Exception e)
            {
                UcfContext.LogException(e);
                Notification.Error($"订阅异常:{e.Message}");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void SubscribeEntrust(IMC2Subscriber subscriber)
        {
            var topicName = SettingService.Read<string>("SwapEntrustReturnTopicName");
            try
            {
                MC2SubscribeParameter mC2SubscribeParameter = new MC2SubscribeParameter();
                mC2SubscribeParameter.TopicName = topicName;
                // The UfxAccountID filter limits pushed order returns to this user's FundAccount.
                mC2SubscribeParameter.SetFilter("UfxAccountID", User.FundAccount);
                subscriber.Subscribe(mC2SubscribeParameter, 10000);
            }
            catch (Exception e)
            {
                UcfContext.LogException(e);
                Notification.Error($"委托回报主题订阅异常:{e.Message}");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void SubscribeDeal(IMC2Subscriber subscriber)
        {
            var topicName = SettingService.Read<string>("SwapDealerReturnTopicName");
            try
            {
                MC2SubscribeParameter mC2SubscribeParameter = new MC2SubscribeParameter();
                mC2SubscribeParameter.TopicName = topicName;
                // Fill returns are filtered by fund account in the same way as order returns.
                mC2SubscribeParameter.SetFilter("UfxAccountID", User.FundAccount);
                subscriber.Subscribe(mC2SubscribeParameter, 10000);
            }
            catch (Exception e)
            {
                UcfContext.LogException(e);
                Notification.Error($"成交回报主题订阅异常:{e.Message}");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnMessageHandler(int subscribeID, byte[] data, SubscribeRecvData appendData)
        {
            string topicName = appendData.TopicName;
            // Both topic names are read from settings again for every message and compared with
            // the incoming topic. Messages on any other topic are ignored.
            if (topicName == SettingService.Read<string>("SwapEntrustReturnTopicName"))
            {
                HandleEntrustReturn(data);
            }
            else if (topicName == SettingService.Read<string>("SwapDealerReturnTopicName"))
            {
                HandleDealReturn(data);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void HandleEntrustReturn(byte[] data)
        {
            // The account API decodes the raw bytes. A null result is ignored.
            var ret = User.Api.OnEntrustReturn(data);
            if (ret != null)
            {
                // Every decoded return is logged as JSON before the duplicate check, so repeats
                // also appear in the log.
                UcfContext.LogInfo(JsonConvert.SerializeObject(ret), "doWithSwapENtrustRet");
                // IsDuplicatedEntrustResult returns true when it sees a key for the first time, so
                // this early return drops only repeats.
                if (!IsDuplicatedEntrustResult(ret))
                {
                    return;
                }
                entrustBlockCollection.Add(ret);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void HandleDealReturn(byte[] data)
        {
            var ret = User.Api.OnDealReturn(data);
            if (ret != null)
            {
                UcfContext.LogInfo(JsonConvert.SerializeObject(ret), "doWithSwapDealRet");
                // Same rule for fills: only a fill whose key is new, or whose RealStatus is '2',
                // reaches the queue.
                if (!IsDuplicatedDealResult(ret))
                {
                    return;
                }
                dealBlockCollection.Add(ret);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async override Task Update()
        {
            // Funds refresh before positions, and each query replaces its own bound collection.
            await QueryFundInfo();

            await QueryPositionInfo();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async override void RobinCheck()
        {
            if (!NeedCheck)
            {
                return;
            }

            // With RobinCheckInterval 3, calls 1 and 2 return at the modulo test, call 3 runs a
            // poll round, and calls 4 and 5 return again.
            PollCount++;
            if ((PollCount % RobinCheckInterval) != 0)
            {
                return;
            }

            // The method is async void, so the caller does not wait for the round. Checked makes
            // overlapping calls return until the round clears it.
            if (Checked)
            {
                return;
            }
            Checked = true;
            await InitComplertedEntrusts();
            Checked = false;
        }

        #region 区分使用者
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddInitHanlder()
        {
            // HandlerInitData runs on a background thread each time an InitDataMessage is
            // published.
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(HandlerInitData, null, ThreadOption.BackgroundThread);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearAll()
        {
            // Once both duplicate sets are cleared, returns that were seen before are accepted
            // again. Positions, funds and contract collections are left untouched.
            EntrustDictionary.Clear();
            DealDictionary.Clear();
            lock (DealReturnHashSet)
            {
                DealReturnHashSet.Clear();
            }
            lock (EntrustReturnHashSet)
            {
                EntrustReturnHashSet.Clear();
            }
            completedEntrustDictionary.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task InitComplertedEntrusts()
        {
            // ConcurrentDictionary allows enumeration while CheckEntrustDeal removes entries
            // during the loop. Orders are re-queried one at a time, and each query is awaited.
            foreach(var item in completedEntrustDictionary)
            {
                var ret = await QuerySingleEntrust(item.Value);
                if (ret == null)
                {
                    // When the single query fails or returns nothing, the fill check is skipped
                    // for that order this round, and the order stays tracked.
                    continue;
                }
                await CheckEntrustDeal(item.Value, ret);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartReturnQueues()
        {
            // Each loop occupies a pool thread until its collection is marked complete, which this
            // class never does.
            Task.Run(() => StartDealQueue());
            Task.Run(() => StartEntrustQueue());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<SwapEntrustQryResponse> QuerySingleEntrust(SwapEntrustQryResponse info)
        {
            // The query is narrowed by ExchangeType, ContractId and OrderId, and only the first
            // returned row is used.
            var request = new SwapEntrustQryRequest(User)
            {
                ExchangeType = info.ExchangeType,
                ContractId = info.ContractId,
                OrderId = info.OrderId
            };

            SwapEntrustQryResponse desc = null;
            var reply = await User.Api.QuerySwapEntrust(request);
            if (!reply.HasError && reply.Result.Count > 0)
            {
                desc = reply.Result.FirstOrDefault();

                ProcessEntrustResult(info, desc);
            }
            return desc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessEntrustResult(SwapEntrustQryResponse info, SwapEntrustQryResponse desc)
        {
            // Only a status change is queued. Writing the new status into the tracked object stops
            // the same change from being queued again next round. The queued row does not pass
            // through the order duplicate filter.
            if (desc.OrderStatus != info.OrderStatus) 
            {
                LogHelper.LogInfo(string.Format("资金账户{0}委托{1}完成状态变化:{2}->{3},重新查询成交..", info.FundAccount, info.OrderId, info.OrderStatus, desc.OrderStatus), "ActiveCheckInfo");
                info.OrderStatus = desc.OrderStatus;
                entrustBlockCollection.Add(desc);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task CheckEntrustDeal(SwapEntrustQryResponse info, SwapEntrustQryResponse desc)
        {
            // Fills for the order are fetched every round, even when its status has not changed.
            // This recovers fills the push channel missed, and DealNotify drops fills already
            // seen.
            var request = new SwapDealQryRequest(User)
            {
                ExchangeType = info.ExchangeType,
                ContractId = info.ContractId,
                OrderId = info.OrderId
            };
            var reply = await User.Api.QuerySwapDeal(request);
            if (!reply.HasError && reply.Result.Count > 0)
            {
                reply.Result.ForEach(DealNotify);
            }
            // Once an order reaches status 5, 6, 8 or 9 it is no longer polled. Any other status
            // keeps it tracked for the next round.
            if (desc.OrderStatus == '5' ||
                    desc.OrderStatus == '6' ||
                    desc.OrderStatus == '8' ||
                    desc.OrderStatus == '9') 
            {
                completedEntrustDictionary.TryRemove(info.OrderId, out var removed);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DealNotify(SwapDealQryResponse ret)
        {
            if (IsDuplicatedDealResult(ret)) 
            {
                LogHelper.LogInfo(string.Format("资金账户{0}轮询补查成交{1}{2}完成/成交状态变化,添加入回报队列..", ret.FundAccount, ret.OrderId, ret.BusinessId), "ActiveCheckInfo");
                dealBlockCollection.Add(ret);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartEntrustQueue()
        {
            // A single consumer merges returns one at a time in queue order. An exception is
            // logged, and the loop moves on to the next message.
            foreach (var msg in entrustBlockCollection.GetConsumingEnumerable())
            {
                try
                {
                    EntrustReturnNotify(msg);
                }
                catch (Exception e)
                {
                    UcfContext.LogInfo(e.Message, "GSO1");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartDealQueue()
        {
            // Fills are processed the same way as orders: one at a time, with failures logged and
            // skipped.
            foreach (var msg in dealBlockCollection.GetConsumingEnumerable())
            {
                try
                {
                    DealReturnNotify(msg);
                }
                catch (Exception e)
                {
                    UcfContext.LogInfo(e.Message, "GSO2");
                }
            }
        }

        /// <summary>
        /// 状态改变或成交量更大则更新并通知
        /// </summary>
        /// <param name="ret"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EntrustReturnNotify(SwapEntrustQryResponse ret)
        {
            var message = new SwapEntrustUpdateMessage();
            // For an order not yet cached, the return itself is inserted, and the status rules
            // below then compare it with itself and leave it as received. For a cached order, only
            // descriptive fields are copied. EntrustTime and EntrustDate are copied only when
            // non-zero, and SecurityName only when not empty. Status and amounts are left to
            // UpdateEntrustStatus.
            SwapEntrustQryResponse entrust = EntrustDictionary.AddOrUpdate(ret.OrderId, ret, (key, oldvalue) => 
            {
                if (ret.EntrustTime != 0)
                {
                    oldvalue.EntrustTime = ret.EntrustTime;
                }
                if (ret.EntrustDate != 0)
                {
                    oldvalue.EntrustDate = ret.EntrustDate;
                }
                oldvalue.OrderType = ret.OrderType;
                oldvalue.EntrustPrice = ret.EntrustPrice;
                oldvalue.AlgoParam = ret.AlgoParam;
                oldvalue.TouchMode = ret.TouchMode;
                oldvalue.Remark = ret.Remark;
                oldvalue.ClientId = ret.ClientId;
                oldvalue.MoneyType = ret.MoneyType;
                oldvalue.EntrustReference = ret.EntrustReference;
                oldvalue.AlgoParamText = ret.AlgoParamText;
                if (ret.SecurityName != "")
                {
                    oldvalue.SecurityName = ret.SecurityName;
                }
                oldvalue.ProductName = ret.ProductName;
                oldvalue.ClientName = ret.ClientName;
                oldvalue.BatchNo = ret.BatchNo;
                return oldvalue; 
            });

            // The status update and the copy into the message happen under EntrustLocker. This way
            // the message fields form one consistent snapshot for any code that also locks
            // EntrustLocker.
            lock (EntrustLocker)
            {
                UpdateEntrustStatus(entrust, ret);
                message.FundAccount = entrust.FundAccount;
                message.OrderStatus = entrust.OrderStatus;
                message.BusinessAmount = entrust.BusinessAmount;
                message.BusinessBalance = entrust.BusinessBalance;
                message.BusinessPrice = entrust.BusinessPrice;
                message.WithdrawAmount = entrust.WithdrawAmount;
            }
            // EntrustInfo is the live cached object, not a copy, so later merges show through it.
            message.EntrustInfo = entrust;
            message.AssetProp = User.AssetProp;
            EventAggregator.GetEvent<PubSubEvent<SwapEntrustUpdateMessage>>().Publish(message);
            NeedUpdate = true;
        }

        /// <summary>
        /// 根据回报更新委托状态及成交/撤单数量
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateEntrustStatus(SwapEntrustQryResponse entrust, SwapEntrustQryResponse ret)
        {
            // Statuses 5, 6, 8 and 9 are final. Once one is reached, later returns change nothing,
            // including amounts and cancel info.
            if (entrust.OrderStatus == '5' || entrust.OrderStatus == '6' || entrust.OrderStatus == '8' || entrust.OrderStatus == '9')
            {
                return;
            }
            // Statuses are compared as chars, so a cached '2' moves to '4', but a cached '4'
            // ignores a '2'. From '7', a lower '4' or '5' is still accepted. A cached 'C' takes
            // any status, and because 'C' sorts after every digit, a returned 'C' also replaces
            // any non-final digit status.
            if (ret.OrderStatus > entrust.OrderStatus ||
                    (entrust.OrderStatus == '7' && ret.OrderStatus == '4') ||
                    (entrust.OrderStatus == '7' && ret.OrderStatus == '5') ||
                    entrust.OrderStatus == 'C')
            {
                entrust.OrderStatus = ret.OrderStatus;
            }
            // SW nodes additionally allow '7' to move back to '3'.
            if (User.SwapNodeType == SwapNodeType.SW && entrust.OrderStatus == '7' && ret.OrderStatus == '3')
            {
                entrust.OrderStatus = ret.OrderStatus;
            }
            // Fill figures only grow. With 200 cached as filled, a return of 100 is ignored, while
            // a return of 500 brings its amount, balance and price.
            if (ret.BusinessAmount > entrust.BusinessAmount)
            {
                entrust.BusinessAmount = ret.BusinessAmount;
                entrust.BusinessBalance = ret.BusinessBalance;
                entrust.BusinessPrice = ret.BusinessPrice;
            }
            // When the status becomes or already is 5 or 6 here, the final amounts are filled in.
            // With EntrustAmount 1000 and a returned WithdrawAmount of 300, BusinessAmount becomes
            // 700. With WithdrawAmount 0 and 700 already filled, WithdrawAmount becomes 1000 - 700
            // = 300.
            if (entrust.OrderStatus == '5' || entrust.OrderStatus == '6')
            {
                if (ret.WithdrawAmount != 0)
                {
                    entrust.WithdrawAmount = ret.WithdrawAmount;
                    entrust.BusinessAmount = ret.EntrustAmount - ret.WithdrawAmount;
                }
                else
                {
                    entrust.WithdrawAmount = entrust.EntrustAmount - entrust.BusinessAmount;
                }
                entrust.BusinessBalance = ret.BusinessBalance;
                entrust.BusinessPrice = ret.BusinessPrice;
                entrust.CancelInfo = ret.CancelInfo;
            }
            if (entrust.OrderStatus == '9')
            {
                entrust.CancelInfo = ret.CancelInfo;
            }
        }

        /// <summary>
        /// 记录成交并通知
        /// </summary>
        /// <param name="deal"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DealReturnNotify(SwapDealQryResponse deal)
        {
            // Only fills with RealType '0' and RealStatus '0' are stored, using the same key as
            // QueryDealInfo. Every fill, stored or not, is published as a Swap NotifyMessage.
            if (deal.RealType == '0' && deal.RealStatus == '0') 
            {
                DealDictionary.TryAdd(new DealDictionaryKey(deal.OrderId, deal.BusinessId, deal.SecurityCode), deal);
            }
            EventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Publish(new NotifyMessage()
            {
                Message = deal,
                NotificationType = NotificationType.Swap,
                AssetProp = User.AssetProp
            });
            NeedUpdate = true;
        }

        #endregion 区分使用者


        #region 过滤重复下注
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDuplicatedDealResult(SwapDealQryResponse deal)
        {
            // Fills with RealStatus '2' always pass and are never recorded, so repeats of them
            // pass too. Any other fill passes only the first time its OrderId, BusinessId and
            // SecurityCode key is seen.
            bool pass = true;
            if (deal.RealStatus == '2') 
            {
                return pass;
            }
            lock (DealReturnHashSet)
            {
                pass = DealReturnHashSet.Add(new DealDictionaryKey(deal.OrderId, deal.BusinessId, deal.SecurityCode));
            }
            return pass;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDuplicatedEntrustResult(SwapEntrustQryResponse entrust)
        {
            // Because status and filled amount are part of the key, an order seen at '2' and again
            // after a partial fill produces two different keys, and both pass. An identical resend
            // matches an existing key and returns false.
            var key = new SwapEntrustDictionaryKey(entrust.OrderId, entrust.OrderStatus, entrust.SecurityCode,
                    entrust.ExchangeType, entrust.BusinessAmount);
            lock (EntrustReturnHashSet)
            {
                return EntrustReturnHashSet.Add(key);
            }
        }
        #endregion 过滤重复下注

        #region 全局变量挂载的组件的回调处理
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UfxCallback_OnEntrustReply(object callback, bool sendSucess)
        {
            // Only EntrustQryResponse callbacks for this user's fund account are handled. Anything
            // else is ignored.
            if (callback is EntrustQryResponse) 
            {
                EntrustQryResponse result = callback as EntrustQryResponse;
                if (result.FundAccount != User.FundAccount)
                {
                    return;
                }

                // The reply message reports status '2' and the current clock time as an
                // eight-digit HHmmssff value. Its FundAccount field carries the ContractId.
                // InitDate is the user's, or today's yyyyMMdd when that is 0.
                var pac = new EntrustReplyMessage()
                {
                    AssetProp = User.AssetProp,
                    EntrustBS = result.OrderSide.ToString(),
                    EntrustProp = result.EntrustProp,
                    EntrustStatus = '2',
                    EntrustNo = result.EntrustNo,
                    QuoteNo = result.QuoteNo,
                    EntrustTime = int.Parse(DateTime.Now.ToString("HHmmssff")),
                    FundAccount = result.ContractId,
                    InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")) : User.InitDate,
                    StockCode = result.StockCode,
                    WithdrawAmount = result.WithdrawAmount,
                    EntrustAmount = result.EntrustAmount,
                    EntrustPrice = result.EntrustPrice,
                    ExchangeType = result.ExchangeType,
                    AccountCode = User.AccountCode,
                    BatchNo = result.BatchNoSwap,
                };
                // The tracking entry reuses the message's EntrustTime. Its OrderStatus is left at
                // the char default, so the first poll that returns any other status counts as a
                // change and is queued.
                var pac2 = new SwapEntrustQryResponse()
                {
                    FundAccount = result.FundAccount,
                    AssetProp = result.AssetProp,
                    ContractId = result.ContractId,
                    EntrustDate = result.EntrustDate,
                    EntrustTime = pac.EntrustTime,
                    OrderId = result.EntrustNo,
                    OrderSide = result.OrderSide,
                    ExchangeType = result.ExchangeType,
                    EntrustAmount = result.EntrustAmount,
                    WithdrawAmount = result.WithdrawAmount,
                    EntrustPrice = result.EntrustPrice,
                    SecurityCode = result.StockCode,
                    QuoteNo = result.QuoteNo,
                    OrderType = result.OrderType,
                    BatchNo = result.BatchNoSwap,
                };
                // The order is tracked whatever the node type, but RobinCheck polls only when
                // NeedCheck is true. TryAdd keeps an entry that already has this OrderId.
                completedEntrustDictionary.TryAdd(pac2.OrderId, pac2);
                EventAggregator.GetEvent<PubSubEvent<EntrustReplyMessage>>().Publish(pac);
            }

        }
        #endregion 全局变量挂载的组件的回调处理
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandlerInitData(InitDataMessage msg)
        {
            // Runs on the background thread that the event subscription uses. The clear itself is
            // not synchronized with the two consumer loops.
            ClearAll();
            LogHelper.LogInfo("接管端倪订阅的委托/成交缓存数据更新!", "BlockAssetTrade");
        }
    }
}
