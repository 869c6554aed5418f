/*
 * Keeps, per plugin key, the orders and fills that belong to that plugin for each registered
 * trading account, and shows them as bindable collections. Accounts are keyed by fund account and
 * asset property. Each account's order numbers carry a flag saying whether the row is shown, and
 * these sets are loaded from and saved to JSON files per account and key. Order rows reach the
 * collections through a queue that a background task drains while applying Filter. Update messages
 * pass through a second queue and task that decide whether to show, adopt or hide a row, while
 * fills are added directly under their own lock.
 */
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Instances come from Create, which caches one per key, so the two background tasks and the
    /// event subscriptions are set up once per key.
    /// </summary>
    public class PluginDataService : BindableBase
    {
        private static IEventAggregator eventAggregator;
        /// <summary>
        /// Instances by plugin key; Create returns the cached one for a key it has already seen.
        /// </summary>
        private static Dictionary<string, PluginDataService> services;
        /// <summary>
        /// Plugin key. It is the cache key in services and the file name of the saved order and
        /// fill sets.
        /// </summary>
        private string key;
        /// <summary>
        /// Per account (fund account, asset property), the order numbers this plugin tracks. True
        /// means the row was queued for display. False means it is tracked but not shown, because
        /// the filter dropped it or its row was not found. Any tracked number, whatever its flag,
        /// makes its fills count as plugin fills.
        /// </summary>
        private Dictionary<Tuple<string,char>, ConcurrentDictionary<string, bool>> entrusts;
        /// <summary>
        /// Per account, the fill keys already shown, used to skip a fill that arrives twice.
        /// </summary>
        private Dictionary<Tuple<string, char>, ConcurrentDictionary<DealDictionaryKey, bool>> deals;
        /// <summary>
        /// Request ids recorded by AddRequest. An update whose order number is not yet tracked is
        /// adopted when its RequestId is here, and the id is then removed.
        /// </summary>
        private ConcurrentDictionary<int, Tuple<string, char>> requestIds;
        /// <summary>
        /// Rows waiting to be added to the order collections by the second background task.
        /// </summary>
        private BlockingCollection<IEntrustQryResponse> entrustBlockingCollection;
        /// <summary>
        /// Update messages handled one at a time by the first background task, so the two Update
        /// methods of one instance do not run at the same time as each other.
        /// </summary>
        private BlockingCollection<MessageBase> messageBlockingCollection;
        /// <summary>
        /// Guards the three order collections: the row consumer, clears, removals and the Get
        /// methods take it.
        /// </summary>
        private object entrustLock;
        /// <summary>
        /// Taken when fills are added and when InitDataMessage clears the fill collections and
        /// sets.
        /// </summary>
        private object dealLock;
        /// <summary>
        /// Applied to each order row before it is queued and again before it is shown; null accepts
        /// every row. Rows already shown are rechecked only when an update for them arrives or a
        /// refresh runs.
        /// </summary>
        public Predicate<object> Filter { get; set; } = o => true;
        /// <summary>
        /// Registered accounts. RegisterUser adds an account last, so AddEntrust, AddRequest and
        /// IsPluginEntrust ignore it until its sets are loaded.
        /// </summary>
        public ConcurrentDictionary<Tuple<string, char>, IUser> Users { get; private set; }
        /// <summary>
        /// Every shown order row. A row of either concrete order type is also in SecuEntrustInfos
        /// or MarginEntrustInfos.
        /// </summary>
        public ObservableCollection<IEntrustQryResponse> EntrustInfos
        {
            get
            {
                return GetValue<ObservableCollection<IEntrustQryResponse>>(() => EntrustInfos);
            }
            set
            {
                SetValue(() => EntrustInfos, value);
            }
        }
        /// <summary>
        /// Every shown fill. A fill of either concrete type is also in SecuDealInfos or
        /// MarginDealInfos.
        /// </summary>
        public ObservableCollection<IDealQryResponse> DealInfos
        {
            get
            {
                return GetValue<ObservableCollection<IDealQryResponse>>(() => DealInfos);
            }
            set
            {
                SetValue(() => DealInfos, value);
            }
        }
        public ObservableCollection<EntrustQryResponse> SecuEntrustInfos
        {
            get
            {
                return GetValue<ObservableCollection<EntrustQryResponse>>(() => SecuEntrustInfos);
            }
            set
            {
                SetValue(() => SecuEntrustInfos, value);
            }
        }
        public ObservableCollection<DealQryResponse> SecuDealInfos
        {
            get
            {
                return GetValue<ObservableCollection<DealQryResponse>>(() => SecuDealInfos);
            }
            set
            {
                SetValue(() => SecuDealInfos, value);
            }
        }
        public ObservableCollection<MarginEntrustQryResponse> MarginEntrustInfos
        {
            get
            {
                return GetValue<ObservableCollection<MarginEntrustQryResponse>>(() => MarginEntrustInfos);
            }
            set
            {
                SetValue(() => MarginEntrustInfos, value);
            }
        }
        public ObservableCollection<MarginDealQryResponse> MarginDealInfos
        {
            get
            {
                return GetValue<ObservableCollection<MarginDealQryResponse>>(() => MarginDealInfos);
            }
            set
            {
                SetValue(() => MarginDealInfos, value);
            }
        }

        /// <summary>
        /// Resolves the event aggregator once from the IoC container; every instance shares it.
        /// </summary>
        static PluginDataService()
        {
            eventAggregator = IoC.Get<IEventAggregator>();
            services = new Dictionary<string, PluginDataService>();
        }

        /// <summary>
        /// Builds empty state, starts both queue consumers, then subscribes to init, update and
        /// fill events and to T2 registration.
        /// </summary>
        private PluginDataService(string key)
        {
            this.key = key;
            entrustLock = new object();
            dealLock = new object();
            entrustBlockingCollection = new BlockingCollection<IEntrustQryResponse>();
            messageBlockingCollection = new BlockingCollection<MessageBase>();
            entrusts = new Dictionary<Tuple<string,char>, ConcurrentDictionary<string, bool>>();
            deals = new Dictionary<Tuple<string,char>, ConcurrentDictionary<DealDictionaryKey, bool>>();
            requestIds = new ConcurrentDictionary<int, Tuple<string, char>>();
            Users = new ConcurrentDictionary<Tuple<string, char>, IUser>();
            EntrustInfos = new ObservableCollection<IEntrustQryResponse>();
            DealInfos = new ObservableCollection<IDealQryResponse>();
            SecuEntrustInfos = new ObservableCollection<EntrustQryResponse>();
            SecuDealInfos = new ObservableCollection<DealQryResponse>();
            MarginEntrustInfos = new ObservableCollection<MarginEntrustQryResponse>();
            MarginDealInfos = new ObservableCollection<MarginDealQryResponse>();
            // Drains update messages in arrival order. An exception from one message is logged and
            // the loop moves on to the next.
            Task.Run(() =>
            {
                foreach (var message in messageBlockingCollection.GetConsumingEnumerable())
                {
                    try
                    {
                        if (message is SecuEntrustUpdateMessage secuEntrustUpdateMsg)
                        {
                            UpdateSecuEntrustInfo(secuEntrustUpdateMsg);
                        }
                        if (message is MarginEntrustUpdateMessage marginEntrustUpdateMsg)
                        {
                            UpdateCrdtEntrustInfo(marginEntrustUpdateMsg);
                        }
                    }
                    catch (Exception e)
                    {
                        UcfContext.LogException(e);
                    }
                }
            });
            // Moves queued rows into the collections under entrustLock, so a reader sees a row in
            // both its typed collection and EntrustInfos or in neither.
            Task.Run(() =>
            {
                foreach (var item in entrustBlockingCollection.GetConsumingEnumerable())
                {
                    try
                    {
                        lock (entrustLock)
                        {
                            // Filter is checked again here. A row it now rejects is dropped, and
                            // its flag in entrusts is left as it was.
                            if (Filter != null && !Filter(item))
                            {
                                continue;
                            }
                            // The concrete type picks the typed collection, and every row that
                            // passes also goes into EntrustInfos.
                            if (item is EntrustQryResponse secuEntrustQryRspData)
                            {
                                this.SecuEntrustInfos.Add(secuEntrustQryRspData);
                            }
                            else if (item is MarginEntrustQryResponse marginEntrustQryRspData)
                            {
                                this.MarginEntrustInfos.Add(marginEntrustQryRspData);
                            }
                            this.EntrustInfos.Add(item);
                        }
                    }
                    catch (Exception e)
                    {
                        UcfContext.LogException(e);
                    }
                }
            });
            // Empties every shown collection and every account's tracked order and fill sets but
            // keeps the accounts registered. The next Close therefore saves empty sets unless new
            // orders are added first.
            eventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(msg =>
            {
                lock (entrustLock)
                {
                    SecuEntrustInfos.Clear();
                    MarginEntrustInfos.Clear();
                    EntrustInfos.Clear();
                    foreach (var item in entrusts)
                    {
                        item.Value.Clear();
                    }
                }
                lock (dealLock)
                {
                    SecuDealInfos.Clear();
                    MarginDealInfos.Clear();
                    DealInfos.Clear();
                    foreach (var item in deals)
                    {
                        item.Value.Clear();
                    }
                }
            });
            // Only updates that carry an order number for an account already in entrusts are
            // queued. An account still inside RegisterUser has its updates dropped.
            eventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Subscribe(msg =>
            {
                messageBlockingCollection.Add(msg);
            }, msg => msg.EntrustInfo.EntrustNo != null && entrusts.ContainsKey(new Tuple<string, char>(msg.FundAccount, msg.AssetProp)));
            eventAggregator.GetEvent<PubSubEvent<MarginEntrustUpdateMessage>>().Subscribe(msg =>
            {
                messageBlockingCollection.Add(msg);
            }, msg => msg.EntrustInfo.EntrustNo != null && entrusts.ContainsKey(new Tuple<string, char>(msg.FundAccount, msg.AssetProp)));
            // Fills are handled on the publishing thread, not queued. RegisterUser fills entrusts
            // before deals, so entrusts[userKey] exists once the deals check passes. A fill counts
            // only if its order number is tracked, and the key check under dealLock makes a
            // repeated fill do nothing.
            eventAggregator.GetEvent<PubSubEvent<DealInfoInsertMessage>>().Subscribe(msg =>
            {
                var userKey = new Tuple<string, char>(msg.FundAccount, msg.AssetProp);
                var entrust = entrusts[userKey];
                if (!entrust.ContainsKey(msg.DealDictionaryKey.EntrustNo))
                {
                    return;
                }
                var deal = deals[userKey];
                lock (dealLock)
                {
                    if (!deal.ContainsKey(msg.DealDictionaryKey))
                    {
                        deal.TryAdd(msg.DealDictionaryKey, true);
                        if (msg.Deal is DealQryResponse secuDealItem)
                        {
                            SecuDealInfos.Add(secuDealItem);
                        }
                        else if (msg.Deal is MarginDealQryResponse marginDealItem)
                        {
                            MarginDealInfos.Add(marginDealItem);
                        }
                        DealInfos.Add(msg.Deal);
                    }
                }
            }, msg => deals.ContainsKey(new Tuple<string, char>(msg.FundAccount, msg.AssetProp)));
            // OnRegister clears pending request ids; Close removes this handler.
            UcfContext.T2.OnRegister += OnRegisterHandle;
        }

        /// <summary>
        /// Returns the cached instance for key, or builds and caches a new one. Calling it twice
        /// with the same key gives the same object and starts the background tasks only once.
        /// </summary>
        public static PluginDataService Create(string key)
        {
            if (services.ContainsKey(key))
            {
                return services[key];
            }
            var service = new PluginDataService(key);
            services.Add(key, service);
            return service;
        }

        /// <summary>
        /// Loads the account's saved order set and refreshes it against the broker, then does the
        /// same for its fill set. A call for an account already in Users does nothing.
        /// </summary>
        public async Task RegisterUser(IUser user)
        {
            var userKey = new Tuple<string, char>(user.FundAccount, user.AssetProp);
            if (Users.ContainsKey(userKey))
            {
                return;
            }
            // userKey formats through Tuple.ToString as (FundAccount, AssetProp), which gives one
            // folder per account. Close writes to the same paths.
            var path = $@"Data\EntrustAndDealData\{userKey}\EntrustData\{key}.json";
            var data = DataHelper.LoadUserJsonData<ConcurrentDictionary<string, bool>>(path);
            if(data == null)
            {
                data = new ConcurrentDictionary<string, bool>();
            }
            // A missing or empty file skips the broker query, and the account starts with no
            // tracked orders.
            if (data.Count > 0)
            {
                await FetchEntrustInfos(user, data);
            }
            var keyTuple1 = new Tuple<string, char>(user.FundAccount, user.AssetProp);
            // The order set must be in entrusts before the fill fetch, which reads
            // entrusts[userKey] to decide which fills belong to the plugin.
            if (!entrusts.Keys.Contains(keyTuple1))
            {
                entrusts.Add(keyTuple1, data);
            }
            path = $@"Data\EntrustAndDealData\{userKey}\DealData\{key}.json";
            var dealData = DataHelper.LoadUserJsonData<ConcurrentDictionary<DealDictionaryKey, bool>>(path);
            if(dealData == null)
            {
                dealData = new ConcurrentDictionary<DealDictionaryKey, bool>();
            }
            // FetchDealInfos replaces the saved fill keys with the current broker fills whose
            // order is tracked.
            if(dealData.Count > 0)
            {
                await FetchDealInfos(user, dealData);
            }
            var keyTuple2 = new Tuple<string, char>(user.FundAccount, user.AssetProp);
            if (!deals.Keys.Contains(keyTuple2))
            {
                deals.Add(keyTuple2, dealData);
            }
            // Added last; the other public methods treat the account as registered only from this
            // point on.
            Users.TryAdd(userKey, user);
        }

        /// <summary>
        /// Only records the account; no order or fill set is loaded or created for it.
        /// </summary>
        public async Task RegisterUser(OptionUser user)
        {
            await Task.Delay(1);
            Users.TryAdd(new Tuple<string, char>(user.FundAccount, user.AssetProp), user);
        }

        /// <summary>
        /// Empties the order collections, then re-queries each account and requeues its tracked
        /// rows, resetting every flag as FetchEntrustInfos does.
        /// </summary>
        public async Task RefreshSecuEntrustInfos()
        {
            lock (entrustLock)
            {
                SecuEntrustInfos.Clear();
                MarginEntrustInfos.Clear();
                EntrustInfos.Clear();
            }
            foreach (var user in Users.Values)
            {
                await FetchEntrustInfos(user, entrusts[new Tuple<string,char>(user.FundAccount, user.AssetProp)]);
            }
        }

        /// <summary>
        /// Empties the fill collections and rebuilds them from a fresh broker query per account.
        /// </summary>
        public async Task RefreshSecuDealInfos()
        {
            SecuDealInfos.Clear();
            MarginDealInfos.Clear();
            DealInfos.Clear();
            // Only securities and margin accounts have fill sets.
            foreach (var user in Users.Values.Where(u => u is SecuUser || u is CreUser))
            {
                await FetchDealInfos(user, deals[new Tuple<string, char>(user.FundAccount, user.AssetProp)]);
            }
        }

        /// <summary>
        /// Starts tracking one order number for a registered account; a number already tracked is
        /// ignored. A number whose row is not yet in the trade data is stored as false, and the
        /// first later update for it that passes the filter shows it.
        /// </summary>
        public void AddEntrust(IUser user, string entrustNo)
        {
            if (!Users.ContainsKey(new Tuple<string, char>(user.FundAccount, user.AssetProp)))
            {
                return;
            }
            var userKey = new Tuple<string, char>(user.FundAccount, user.AssetProp);
            if (entrusts[userKey].ContainsKey(entrustNo))
            {
                return;
            }
            // This row is queued only when it passes the filter. The consumer still applies the
            // filter before showing it.
            if (TryGetEntrustInfo(user, entrustNo, out IEntrustQryResponse entrust) && (Filter == null || Filter(entrust)))
            {
                entrusts[userKey].TryAdd(entrustNo, true);
                entrustBlockingCollection.Add(entrust);
            }
            else
            {
                entrusts[userKey].TryAdd(entrustNo, false);
            }
        }

        /// <summary>
        /// Records a request so that its order is adopted on the first update carrying this
        /// RequestId, before the order number is known. Unregistered accounts are ignored, and
        /// TryAdd keeps the first entry for an id already recorded.
        /// </summary>
        public void AddRequest(IUser user, int requestId)
        {
            var userKey = new Tuple<string, char>(user.FundAccount, user.AssetProp);
            if (!Users.ContainsKey(userKey))
            {
                return;
            }
            requestIds.TryAdd(requestId, userKey);
        }

        /// <summary>
        /// True for any tracked number, shown or not; false for an unregistered account.
        /// </summary>
        public bool IsPluginEntrust(string fundAccount, char assetProp, string entrustNo)
        {
            var userKey = new Tuple<string, char>(fundAccount, assetProp);
            if (!Users.ContainsKey(userKey))
            {
                return false;
            }
            return entrusts[userKey].ContainsKey(entrustNo);
        }

        /// <summary>
        /// Returns a filtered copy taken under entrustLock, so callers can use it without the lock.
        /// filter must not be null, because List.FindAll throws ArgumentNullException for null.
        /// </summary>
        public List<IEntrustQryResponse> GetEntrustInfos(Predicate<IEntrustQryResponse> filter)
        {
            var result = new List<IEntrustQryResponse>();
            lock(entrustLock)
            {
                result = EntrustInfos.ToList().FindAll(filter);
            }
            return result;
        }

        public List<EntrustQryResponse> GetSecuEntrustInfos(Predicate<EntrustQryResponse> filter)
        {
            var result = new List<EntrustQryResponse>();
            lock (entrustLock)
            {
                result = SecuEntrustInfos.ToList().FindAll(filter);
            }
            return result;
        }

        public List<MarginEntrustQryResponse> GetMarginEntrustInfos(Predicate<MarginEntrustQryResponse> filter)
        {
            var result = new List<MarginEntrustQryResponse>();
            lock (entrustLock)
            {
                result = MarginEntrustInfos.ToList().FindAll(filter);
            }
            return result;
        }

        /// <summary>
        /// Saves each account's order and fill sets, with their flags, to the paths RegisterUser
        /// reads, then removes the OnRegister handler.
        /// </summary>
        public void Close()
        {
            foreach (var item in entrusts)
            {
                DataHelper.SaveUserJsonData($@"Data\EntrustAndDealData\{item.Key}\EntrustData\{key}.json", item.Value);
            }
            foreach(var item in deals)
            {
                DataHelper.SaveUserJsonData($@"Data\EntrustAndDealData\{item.Key}\DealData\{key}.json", item.Value);
            }
            UcfContext.T2.OnRegister -= OnRegisterHandle;
        }

        /// <summary>
        /// Handles securities updates in three steps. A tracked, hidden row that now passes the
        /// filter is marked shown and queued. An untracked order whose RequestId was recorded is
        /// adopted and queued, and the id is used up. A shown row that now fails the filter is
        /// marked hidden and removed. A shown row that still passes is left alone, so it is not
        /// added twice.
        /// </summary>
        private void UpdateSecuEntrustInfo(SecuEntrustUpdateMessage msg)
        {
            var entrust = entrusts[new Tuple<string, char>(msg.FundAccount, msg.AssetProp)];
            if (entrust.ContainsKey(msg.EntrustInfo.EntrustNo))
            {
                if (Filter == null || Filter(msg.EntrustInfo))
                {
                    var entrustDataItemPluginUpdated = entrust[msg.EntrustInfo.EntrustNo];
                    if (!entrustDataItemPluginUpdated)
                    {
                        entrust[msg.EntrustInfo.EntrustNo] = true;
                        entrustBlockingCollection.Add(msg.EntrustInfo);
                        return;
                    }
                }
            }
            // Example: AddRequest(user, 7), then an update with RequestId 7 and a new order
            // number. That number is added as true and 7 is removed. If the filter rejects the
            // row, nothing is tracked and 7 stays for a later update.
            if (!entrust.ContainsKey(msg.EntrustInfo.EntrustNo) && requestIds.ContainsKey(msg.EntrustInfo.RequestId))
            {
                if (Filter == null || Filter(msg.EntrustInfo))
                {
                    entrust.TryAdd(msg.EntrustInfo.EntrustNo, true);
                    entrustBlockingCollection.Add(msg.EntrustInfo);
                    requestIds.TryRemove(msg.EntrustInfo.RequestId, out _);
                    return;
                }
            }
            // Removal takes entrustLock because the row consumer adds to the same collections.
            if (entrust.ContainsKey(msg.EntrustInfo.EntrustNo))
            {
                if (Filter != null && !Filter(msg.EntrustInfo))
                {
                    var entrustDataItemPluginUpdated = entrust[msg.EntrustInfo.EntrustNo];
                    if (entrustDataItemPluginUpdated)
                    {
                        entrust[msg.EntrustInfo.EntrustNo] = false;
                        lock (entrustLock)
                        {
                            SecuEntrustInfos.Remove(msg.EntrustInfo);
                            EntrustInfos.Remove(msg.EntrustInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same three steps as UpdateSecuEntrustInfo, for margin updates; removals act on
        /// MarginEntrustInfos instead of SecuEntrustInfos.
        /// </summary>
        private void UpdateCrdtEntrustInfo(MarginEntrustUpdateMessage msg)
        {
            var entrust = entrusts[new Tuple<string, char>(msg.FundAccount, msg.AssetProp)];
            if (entrust.ContainsKey(msg.EntrustInfo.EntrustNo))
            {
                if (Filter == null || Filter(msg.EntrustInfo))
                {
                    var entrustDataItemPluginUpdated = entrust[msg.EntrustInfo.EntrustNo];
                    if (!entrustDataItemPluginUpdated)
                    {
                        entrust[msg.EntrustInfo.EntrustNo] = true;
                        entrustBlockingCollection.Add(msg.EntrustInfo);
                        return;
                    }
                }
            }
            if (!entrust.ContainsKey(msg.EntrustInfo.EntrustNo) && requestIds.ContainsKey(msg.EntrustInfo.RequestId))
            {
                if (Filter == null || Filter(msg.EntrustInfo))
                {
                    entrust.TryAdd(msg.EntrustInfo.EntrustNo, true);
                    entrustBlockingCollection.Add(msg.EntrustInfo);
                    requestIds.TryRemove(msg.EntrustInfo.RequestId, out _);
                    return;
                }
            }
            if (entrust.ContainsKey(msg.EntrustInfo.EntrustNo))
            {
                if (Filter != null && !Filter(msg.EntrustInfo))
                {
                    var entrustDataItemPluginUpdated = entrust[msg.EntrustInfo.EntrustNo];
                    if (entrustDataItemPluginUpdated)
                    {
                        entrust[msg.EntrustInfo.EntrustNo] = false;
                        lock (entrustLock)
                        {
                            MarginEntrustInfos.Remove(msg.EntrustInfo);
                            EntrustInfos.Remove(msg.EntrustInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the broker query first, so the trade data holds current rows. Every saved order is
        /// then marked true only when its row is queued. One the filter drops or that was not found
        /// is marked false, so a later update can show it.
        /// </summary>
        private async Task FetchEntrustInfos(IUser user, IDictionary<string, bool> dict)
        {
            await QueryEntrustInfo(user);
            lock (entrustLock)
            {
                // Only existing keys are overwritten, so the set keeps its size. Example: saved
                // {A: true, B: false}. A is missing from the new query, so it becomes false. B is
                // now found and passes the filter, so it is queued and becomes true.
                for (int i = 0; i < dict.Count; i++)
                {
                    var key = dict.Keys.ElementAt(i);
                    var queued = false;
                    if (TryGetEntrustInfo(user, key, out IEntrustQryResponse entrust))
                    {
                        if (Filter == null || Filter(entrust))
                        {
                            entrustBlockingCollection.Add(entrust);
                            queued = true;
                        }
                    }
                    dict[key] = queued;
                }
            }
        }

        /// <summary>
        /// Only securities and margin accounts are queried; for any other account type the loaded
        /// set is left as it was.
        /// </summary>
        private async Task FetchDealInfos(IUser user, ConcurrentDictionary<DealDictionaryKey, bool> dict)
        {
            if(user is SecuUser secuUser)
            {
                await FetchSecuDealInfos(secuUser, dict);
            }
            else if(user is CreUser crdtUser)
            {
                await FetchMarginDealInfos(crdtUser, dict);
            }
        }

        /// <summary>
        /// Clears the saved keys and rebuilds them from the fresh query, taking main and HK fills
        /// whose order number is tracked. Fills go straight into the collections and are not
        /// checked against Filter.
        /// </summary>
        private async Task FetchSecuDealInfos(SecuUser user, ConcurrentDictionary<DealDictionaryKey, bool> dict)
        {
            await user.TradeData.QueryDealInfo();
            lock (dealLock)
            {
                dict.Clear();
                var entrust = entrusts[new Tuple<string,char>(user.FundAccount, user.AssetProp)];
                foreach(var deal in user.TradeData.DealDictionary)
                {
                    if (entrust.ContainsKey(deal.Key.EntrustNo))
                    {
                        dict.TryAdd(deal.Key, true);
                        SecuDealInfos.Add(deal.Value);
                        DealInfos.Add(deal.Value);
                    }
                }
                foreach (var deal in user.TradeData.HKDealDictionary)
                {
                    if (entrust.ContainsKey(deal.Key.EntrustNo))
                    {
                        dict.TryAdd(deal.Key, true);
                        SecuDealInfos.Add(deal.Value);
                        DealInfos.Add(deal.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Same as FetchSecuDealInfos for margin accounts, which have a single fill dictionary.
        /// </summary>
        private async Task FetchMarginDealInfos(CreUser user, ConcurrentDictionary<DealDictionaryKey, bool> dict)
        {
            await user.TradeData.QueryDealInfo();
            lock (dealLock)
            {
                dict.Clear();
                var entrust = entrusts[new Tuple<string, char>(user.FundAccount, user.AssetProp)];
                foreach (var deal in user.TradeData.DealDictionary)
                {
                    if (entrust.ContainsKey(deal.Key.EntrustNo))
                    {
                        dict.TryAdd(deal.Key, true);
                        MarginDealInfos.Add(deal.Value);
                        DealInfos.Add(deal.Value);
                    }
                }
            }
        }
        
        /// <summary>
        /// Runs the broker order query for securities or margin accounts and skips any other type.
        /// </summary>
        private async Task QueryEntrustInfo(IUser user)
        {
            if (user is SecuUser secuUser)
            {
                await secuUser.TradeData.QueryEntrustInfo();
            }
            else if (user is CreUser crdtUser)
            {
                await crdtUser.TradeData.QueryEntrustInfo();
            }
        }

        /// <summary>
        /// Looks the number up in the account's current trade data. Securities check the main
        /// dictionary and then the HK one; margin checks its single dictionary. In every other case
        /// it returns false with a null row.
        /// </summary>
        private bool TryGetEntrustInfo(IUser user, string entrustNo, out IEntrustQryResponse entrust)
        {
            entrust = null;
            if (user is SecuUser secuUser)
            {
                if (secuUser.TradeData.EntrustDictionary.TryGetValue(entrustNo, out EntrustQryResponse secuEntrustQryRspData))
                {
                    entrust = secuEntrustQryRspData;
                    return true;
                }
                if (secuUser.TradeData.HKEntrustDictionary.TryGetValue(entrustNo, out EntrustQryResponse hkEntrustQryRspData))
                {
                    entrust = hkEntrustQryRspData;
                    return true;
                }

            }
            else if (user is CreUser credUser)
            {
                if(credUser.TradeData.EntrustDictionary.TryGetValue(entrustNo, out MarginEntrustQryResponse crdtEntrustQryRspData))
                {
                    entrust = crdtEntrustQryRspData;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Drops all pending request ids whenever UcfContext.T2 raises OnRegister, so ids recorded
        /// earlier cannot adopt later orders.
        /// </summary>
        private void OnRegisterHandle(object sender, EventArgs e)
        {
            requestIds.Clear();
        }
    }
}
