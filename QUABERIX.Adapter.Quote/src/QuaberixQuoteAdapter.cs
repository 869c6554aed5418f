using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alnonex.H5.SDK;
using QUABERIX.Adapter.Quote.CacheModels;
using QUABERIX.Common.Models;
using AdapterState = QUABERIX.Common.Models.ServerStatus;

namespace QUABERIX.Adapter.Quote
{
    /// <summary>
    /// 行情适配器：经 H5 会话连接配置的行情服务器，记下各订阅者订阅的代码并告诉服务器，缓存服务器应答与推送来的快照，
    /// 并把快照推送给订阅者；快照、K 线、分时与代码表向服务器查询，未连接时快照取缓存。
    /// </summary>
    public partial class QuaberixQuoteAdapter : IQuoteBase
    {
        private readonly ConcurrentDictionary<object, ConcurrentDictionary<string, SubscribeType>> _subscriptions
            = new ConcurrentDictionary<object, ConcurrentDictionary<string, SubscribeType>>();
        /// <summary>告诉过服务器的代码</summary>
        private readonly ConcurrentDictionary<string, QuoteCode> _codes = new ConcurrentDictionary<string, QuoteCode>();
        private readonly ConcurrentDictionary<object, Func<QuoteSnapshot, Task>> _callbacks
            = new ConcurrentDictionary<object, Func<QuoteSnapshot, Task>>();
        private readonly QuoteDataCache _cache = new QuoteDataCache();
        private static readonly string[] ShanghaiMain = { "XSHG", "600", "601", "603", "605" }, ShenzhenMain = { "XSHE", "000", "001", "003" },
            SmallMedium = { "XSHE", "002" }, ChiNext = { "XSHE", "300", "301" }, Star = { "XSHG", "688", "689" };
        /// <summary>调用方所问的板块（不分大小写）：沪深主板、中小板、创业板、科创板，各为交易所与其代码段</summary>
        private static readonly Dictionary<string, string[]> Boards = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "SH", ShanghaiMain }, { "XSHG.ESA.M", ShanghaiMain }, { "SZ", ShenzhenMain }, { "XSHE.ESA.M", ShenzhenMain },
            { "ZX", SmallMedium }, { "XSHE.ESA.SMSE", SmallMedium }, { "CY", ChiNext }, { "XSHE.ESA.GEM", ChiNext }, { "KC", Star }, { "XSHG.KSH", Star }
        };
        /// <summary>各市场（“交易所@板块”，无板块时为交易所）的市场信息</summary>
        private readonly ConcurrentDictionary<string, MarketInfo> _marketTypes = new ConcurrentDictionary<string, MarketInfo>();
        /// <summary>各代码的注册制标志</summary>
        private readonly ConcurrentDictionary<string, bool> _regFlags = new ConcurrentDictionary<string, bool>();
        /// <summary>调用方以其他名字所问的交易所（不分大小写）：沪深的简称与交易所类别、北交所、期货交易所的简称</summary>
        private static readonly Dictionary<string, string> MarketNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "SH", "XSHG" }, { "SSE", "XSHG" }, { "Market_SH", "XSHG" }, { "1", "XSHG" }, { "SZ", "XSHE" }, { "SZA", "XSHE" }, { "Market_SZ", "XSHE" },
            { "2", "XSHE" }, { "BJ", "BJSE" }, { "BSE", "BJSE" }, { "SF", "CCFX" }, { "CFFE", "CCFX" }, { "CFFEX", "CCFX" }, { "DCE", "XDCE" },
            { "CZCE", "XZCE" }, { "SHFE", "XSGE" }, { "INE", "XINE" }
        };
        private AdapterConfig _config;
        private Adapter _adapter;

        public QuaberixQuoteAdapter()
        {
            ConnectedServers = new List<ServerInfo>();
        }

        public event OnQuotePublishedEventHandler OnPublished;
        public event Action<object, ServerInfo, SessionStatus> OnConnected;
        public event Action<object, ServerInfo, SessionStatus> OnServerStatusChanged;
        public event Action<object, ServerInfo, MarketInfo> OnMarketInitialized;
        public event Action<object, ServerInfo, MarketInfo, SessionStatus> OnSessionStatusChanged;
        public event Action<object, Adapter, SessionStatus> OnQuoteInitialized;
        public event Action<object, IList<string>> OnQuoteDataInitialized;
        public event Action<object, string> OnUserAuthChanged;
        public event Action<object, ServerInfo, L2LoginOutType, string> OnL2LoginOut;

        public AdapterState Status { get; private set; }
        public SessionStatus ServerStatus { get { return CurrentServer == null ? SessionStatus.Disconnected : CurrentServer.Status; } }
        public ServerInfo CurrentServer { get; private set; }
        public List<ServerInfo> ConnectedServers { get; private set; }
        public QuoteDataCache CachedData { get { return _cache; } }

        public void Init(AdapterConfig config)
        {
            _config = config;
            _adapter = config == null ? null : config.GetCurrentAdapter();
            Status = AdapterState.Disconnected;
        }

        /// <summary>
        /// 逐台打开配置的服务器的 H5 会话（唯一的行情协议），每台在 timeoutSeconds 内登录；登录上的一级行情服务器为当前服务器。
        /// 每台的结果经 OnServerStatusChanged 通知，连上的服务器由其处理者记入 ConnectedServers（登录面板即如此）。
        /// </summary>
        public void Connect(int timeoutSeconds)
        {
            if (_adapter == null)
            {
                throw new QuoteAdapterException("行情适配器未初始化");
            }
            CloseSessions();
            Status = AdapterState.Connecting;
            CurrentServer = null;
            ConnectedServers.Clear();
            foreach (var server in _adapter.Servers)
            {
                var info = new ServerInfo
                {
                    Name = server.Name,
                    IP = server.Ip,
                    Port = server.Port,
                    QuoteLevel = server.QuoteLevel,
                    Status = SessionStatus.Connecting,
                    Exchanges = new List<MarketInfo>()
                };
                var connection = Open(server, info, timeoutSeconds);
                server.ServerStatus = info.Status;
                if (connection != null)
                {
                    lock (_connections)
                    {
                        _connections.Add(connection);
                    }
                    if (CurrentServer == null || info.QuoteLevel == QuoteLevel.Level1)
                    {
                        CurrentServer = info;
                    }
                }
                OnServerStatusChanged?.Invoke(this, info, info.Status);
            }
            Status = CurrentServer != null ? AdapterState.Connected : AdapterState.Disconnected;
            TellServer(_codes.Values.ToList(), true);
            if (CurrentServer != null)
            {
                OnConnected?.Invoke(this, CurrentServer, CurrentServer.Status);
            }
            OnQuoteInitialized?.Invoke(this, _adapter, Status == AdapterState.Connected ? SessionStatus.Connected : SessionStatus.Disconnected);
        }

        /// <summary>
        /// 测试服务器：连上时记下耗时与实际地址。
        /// </summary>
        public void ServerTest(ref ServerInfo server, Action<ServerInfo> callback = null)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                using (var client = new System.Net.Sockets.TcpClient())
                {
                    var task = client.ConnectAsync(server.IP, server.Port);
                    server.IsConnected = task.Wait(3000) && client.Connected;
                }
            }
            catch (Exception)
            {
                server.IsConnected = false;
            }
            server.Delay = watch.Elapsed.TotalMilliseconds;
            server.Status = server.IsConnected ? SessionStatus.Connected : SessionStatus.Disconnected;
            if (server.IsConnected)
            {
                server.PeerIP = server.IP;
                server.PeerPort = server.Port;
            }
            callback?.Invoke(server);
        }

        /// <summary>
        /// 各市场（所给的与服务器所列的交易所）的市场信息与代码表：连接时向服务器查询（键盘精灵与代码表由此而来），未连接或出错时保留已有的；
        /// 载入的市场记入当前服务器的 Exchanges。
        /// </summary>
        public void InitData(IList<string> marketCodes, int exchangeType)
        {
            var codes = (marketCodes ?? new List<string>()).Union(CurrentSession == null ? new List<string>() : ServerMarkets()).ToList();
            foreach (var marketCode in codes)
            {
                var market = _cache.GetMarket(marketCode);
                if (market == null)
                {
                    market = new MarketSnap { Market = new MarketInfo { MarketCode = marketCode, Mic = marketCode, Name = marketCode } };
                    _cache.SetMarket(market);
                }
                if (CurrentSession != null)
                {
                    try
                    {
                        QueryMarket(market);
                    }
                    catch (Exception ex) when (ex is H5Exception || ex is QuoteAdapterException)
                    {
                        QuoteAdapterLogger.Logger.LogException(ex, "市场代码表" + marketCode);
                    }
                }
                if (CurrentServer != null && !CurrentServer.Exchanges.Contains(market.Market))
                {
                    CurrentServer.Exchanges.Add(market.Market);
                }
                OnMarketInitialized?.Invoke(this, CurrentServer, market.Market);
            }
            OnQuoteDataInitialized?.Invoke(this, codes);
        }

        public int GetQuoteLevel(string market)
        {
            return ConnectedServers.Any(s => s.QuoteLevel == QuoteLevel.Level2) ? 2 : 1;
        }

        #region 订阅

        public void Subscribe(QuoteCode code, object subscriber, SubscribeType type = SubscribeType.Subscribe)
        {
            Subscribe(new[] { code }, subscriber, type);
        }

        public void Subscribe(string prodCode, string marketCode, object subscriber, SubscribeType type = SubscribeType.Subscribe)
        {
            Subscribe(new[] { new QuoteCode(prodCode, marketCode) }, subscriber, type);
        }

        public void Subscribe(string prodCode, string marketCode, SubscribeType type, SubscribeType category)
        {
            Subscribe(new[] { new QuoteCode(prodCode, marketCode) }, category, type);
        }

        public void Subscribe(IEnumerable<QuoteCode> codes, object subscriber, bool keep, Func<QuoteSnapshot, Task> callback)
        {
            if (callback != null)
            {
                _callbacks[subscriber] = callback;
            }
            Subscribe(codes, subscriber, keep ? SubscribeType.Subscribe : SubscribeType.Once);
        }

        public void Subscribe(IEnumerable<QuoteCode> codes, object subscriber, SubscribeType type = SubscribeType.Subscribe)
        {
            if (subscriber == null) return;
            codes = (codes ?? Enumerable.Empty<QuoteCode>()).Where(c => c != null).ToList();
            var keys = codes.Select(c => Key(c.ProdCode, c.MarketCode)).ToList();
            switch (type)
            {
                case SubscribeType.CanncelAll:
                    CancelSubscribe(subscriber);
                    return;
                case SubscribeType.Unsubscribe:
                    ConcurrentDictionary<string, SubscribeType> own;
                    if (_subscriptions.TryGetValue(subscriber, out own))
                    {
                        SubscribeType removed;
                        keys.ForEach(k => own.TryRemove(k, out removed));
                    }
                    ForgetUnwanted();
                    return;
                default:
                    var set = _subscriptions.GetOrAdd(subscriber, _ => new ConcurrentDictionary<string, SubscribeType>());
                    keys.ForEach(k => set[k] = type);
                    var added = codes.Where(c => _codes.TryAdd(Key(c.ProdCode, c.MarketCode), c)).ToList();
                    TellServer(added, true);
                    // 已有缓存的快照先推一次，订阅者不必等下一笔推送
                    foreach (var code in codes.Where(c => c != null))
                    {
                        var cached = _cache.GetSnapshot(code.ProdCode, code.MarketCode);
                        if (cached != null)
                        {
                            Deliver(subscriber, cached);
                        }
                    }
                    return;
            }
        }

        public Task SubscribeAsync(IEnumerable<Subscription> subscriptions)
        {
            return Task.Run(() => Subscribe(subscriptions.Select(s => new QuoteCode(s.Code, s.ExchangeType)).ToList(), this, SubscribeType.Subscribe));
        }

        public Task SubscribeAsync(Subscription subscription)
        {
            return SubscribeAsync(new[] { subscription });
        }

        public void CancelSubscribe(object subscriber)
        {
            ConcurrentDictionary<string, SubscribeType> removed;
            Func<QuoteSnapshot, Task> callback;
            if (subscriber == null) return;
            _subscriptions.TryRemove(subscriber, out removed);
            _callbacks.TryRemove(subscriber, out callback);
            ForgetUnwanted();
        }

        /// <summary>没有订阅者再要的代码：从服务器退订。</summary>
        private void ForgetUnwanted()
        {
            var wanted = new HashSet<string>(_subscriptions.Values.SelectMany(s => s.Keys));
            var unwanted = new List<QuoteCode>();
            foreach (var key in _codes.Keys.Where(k => !wanted.Contains(k)).ToList())
            {
                QuoteCode code;
                if (_codes.TryRemove(key, out code))
                {
                    unwanted.Add(code);
                }
            }
            TellServer(unwanted, false);
        }

        public void CancelSubscribe(IEnumerable<QuoteCode> codes, object subscriber)
        {
            Subscribe(codes, subscriber, SubscribeType.Unsubscribe);
        }

        public void CancelSubscribe(QuoteCode code, object subscriber)
        {
            CancelSubscribe(new[] { code }, subscriber);
        }

        public void CancelSubscribe(string prodCode, string marketCode, object subscriber)
        {
            CancelSubscribe(new QuoteCode(prodCode, marketCode), subscriber);
        }

        /// <summary>
        /// 期权指标计算后写回：按代码存入缓存，替换同一合约的旧指标。
        /// </summary>
        public void RefreshOptionIndexSnapshot(IQuoteBase adapter, OptionIndexSnapshot snapshot)
        {
            if (snapshot == null) return;
            adapter.CachedData.SetOptionIndexSnapshot(snapshot);
        }

        /// <summary>
        /// 收到一笔快照：写入缓存，有订阅者时推送出去。
        /// </summary>
        public void Publish(QuoteSnapshot snapshot)
        {
            if (snapshot == null) return;
            _cache.SetSnapshot(snapshot);
            var key = Key(snapshot.ProdCode, snapshot.MarketCode);
            bool subscribed = false;
            foreach (var pair in _subscriptions)
            {
                SubscribeType type;
                if (!pair.Value.TryGetValue(key, out type)) continue;
                subscribed = true;
                Func<QuoteSnapshot, Task> callback;
                if (_callbacks.TryGetValue(pair.Key, out callback))
                {
                    callback(snapshot);
                }
                if (type == SubscribeType.Once)
                {
                    pair.Value.TryRemove(key, out type);
                }
            }
            if (subscribed)
            {
                OnPublished?.Invoke(this, snapshot);
            }
        }

        private void Deliver(object subscriber, QuoteSnapshot snapshot)
        {
            Func<QuoteSnapshot, Task> callback;
            if (_callbacks.TryGetValue(subscriber, out callback))
            {
                callback(snapshot);
            }
        }

        #endregion

        #region 查询

        /// <summary>向服务器查询快照（以其他名字所问的市场为其所指的市场，写入缓存）；未连接时照所问取缓存，出错时交给 errorHandler 后取缓存，没有 errorHandler 则抛出。</summary>
        public QuoteSnapshot GetSnapshot(string prodCode, string marketCode, IList<string> fields = null, Action<Exception> errorHandler = null)
        {
            return GetSnapshot(new[] { new QuoteCode(prodCode, marketCode) }, fields, errorHandler).FirstOrDefault();
        }

        public IList<QuoteSnapshot> GetSnapshot(IEnumerable<QuoteCode> codes, IList<string> fields = null, Action<Exception> errorHandler = null)
        {
            var asked = (codes ?? Enumerable.Empty<QuoteCode>()).ToList();
            if (CurrentSession != null && asked.Count > 0)
            {
                try
                {
                    return QuerySnapshots(asked.Select(c => Resolve(c.ProdCode, c.MarketCode)).ToList());
                }
                catch (Exception ex) when (errorHandler != null && (ex is H5Exception || ex is QuoteAdapterException))
                {
                    errorHandler(ex);
                }
            }
            return asked.Select(c => _cache.GetSnapshot(c.ProdCode, c.MarketCode)).Where(s => s != null).ToList();
        }

        public QuoteSnapshot GetSnapshotByCache(string prodCode, string marketCode)
        {
            return _cache.GetSnapshot(prodCode, marketCode);
        }

        public StaticSnapshot GetStaticSnapshot(string prodCode, string marketCode)
        {
            bool regFlag;
            var snapshot = GetSnapshot(prodCode, marketCode, null, ex => { });
            return snapshot == null ? null : new StaticSnapshot { ProdCode = snapshot.ProdCode, MarketCode = snapshot.MarketCode,
                RegFlag = _regFlags.TryGetValue(Key(snapshot.ProdCode, snapshot.MarketCode), out regFlag) && regFlag };
        }

        /// <summary>
        /// 键盘精灵：按代码前缀或名称查代码表，可限定市场（其他名字指其交易所）与证券类别。
        /// </summary>
        public List<QuoteSnapshot> GetKeyboradWizard(string code, int count, IList<string> marketCodes = null, IList<string> securityTypes = null)
        {
            if (string.IsNullOrEmpty(code)) return new List<QuoteSnapshot>();
            var markets = (marketCodes ?? new List<string>()).Select(m => Resolve(null, m).MarketCode).ToList();
            return _cache.GetAllMaketSnaps()
                .Where(m => markets.Count == 0 || markets.Contains(m.Market.MarketCode) || markets.Contains(m.Market.Mic))
                .SelectMany(m => m.ProductGrp)
                .Where(p => securityTypes == null || securityTypes.Count == 0 || securityTypes.Contains(p.SecurityType))
                .Where(p => (p.ProdCode != null && p.ProdCode.StartsWith(code, StringComparison.OrdinalIgnoreCase))
                    || (p.Name != null && p.Name.Contains(code)))
                .OrderBy(p => p.ProdCode != null && p.ProdCode.Equals(code, StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                .Take(count)
                .ToList();
        }

        /// <summary>
        /// 从 date（0 为最新）time（HHmm，不大于 0 为全日）起向前（Backward）或向后取 count 根 K 线（0 为全部），由服务器按日期范围的应答截取。
        /// </summary>
        public IList<KLineInfo> GetKLineByOffset(string prodCode, string marketCode, KLinePeriod period, int date, int time, int count = 0,
            SearchDirection direction = SearchDirection.Backward, RightRecoveryMode mode = RightRecoveryMode.None, IList<string> fields = null)
        {
            uint from = (uint)Math.Max(date, 0);
            long at = time > 0 && date > 0 ? date * 10000L + time : 0;
            var lines = direction == SearchDirection.Forward
                ? Within(QueryKLines(prodCode, marketCode, from, 0, period, mode), at, 0)
                : Within(QueryKLines(prodCode, marketCode, 0, from, period, mode), 0, at);
            if (count <= 0) return lines;
            return direction == SearchDirection.Forward ? lines.Take(count).ToList() : lines.Skip(Math.Max(0, lines.Count - count)).ToList();
        }

        /// <summary>begin 至 end 的 K 线（yyyyMMdd 或 yyyyMMddHHmm，0 为不限）：按日期问服务器，带时刻的一端再按 K 线的日期时刻截取。</summary>
        public IList<KLineInfo> GetKLineByRange(string prodCode, string marketCode, long begin, long end, KLinePeriod period,
            RightRecoveryMode mode = RightRecoveryMode.None, IList<string> fields = null)
        {
            Func<long, long> day = t => t > 99999999 ? t / 10000 : Math.Max(t, 0);
            return Within(QueryKLines(prodCode, marketCode, (uint)day(begin), (uint)day(end), period, mode),
                begin > 99999999 ? begin : 0, end > 99999999 ? end : 0);
        }

        /// <summary>日期时刻（yyyyMMddHHmm）在 from 与 to 之间的 K 线，0 为不限。</summary>
        private static List<KLineInfo> Within(List<KLineInfo> lines, long from, long to)
        {
            return lines.Where(k => k.Date * 10000L + k.Time >= from && (to == 0 || k.Date * 10000L + k.Time <= to)).ToList();
        }

        /// <summary>date（0 为全部）的分时，从第 startIndex 点起、时间不早于 minTime。</summary>
        public IList<TrendInfo> GetTrend(string prodCode, string marketCode, int date = 0, int startIndex = 0, int minTime = 0)
        {
            return QueryTrend(prodCode, marketCode, date).Skip(Math.Max(startIndex, 0)).Where(t => t.Time >= minTime).ToList();
        }

        /// <summary>
        /// date（0 为全部）的逐笔，按时间先后：向后（Forward）从第 startIndex 笔起，向前从倒数第 startIndex 笔往前，取 count 笔（0 为全部）。
        /// </summary>
        public IList<TickInfo> GetTick(string prodCode, string marketCode, int date, int startIndex, SearchDirection direction, int count)
        {
            var ticks = QueryTicks(prodCode, marketCode, date);
            int start = Math.Max(startIndex, 0), take = count > 0 ? count : int.MaxValue;
            if (direction == SearchDirection.Forward) return ticks.Skip(start).Take(take).ToList();
            var before = ticks.Take(Math.Max(ticks.Count - start, 0)).ToList();
            return before.Skip(Math.Max(before.Count - take, 0)).ToList();
        }

        public IList<MarketInfo> GetMarketList(string marketCode)
        {
            return _cache.GetAllMaketSnaps().Select(m => m.Market)
                .Where(m => string.IsNullOrEmpty(marketCode) || m.MarketCode == Resolve(null, marketCode).MarketCode).ToList();
        }

        public IList<QuoteSnapshot> GetProductList(IEnumerable<QuoteCode> markets)
        {
            var result = new List<QuoteSnapshot>();
            foreach (var market in markets ?? Enumerable.Empty<QuoteCode>())
            {
                result.AddRange(GetProductList(market));
            }
            return result;
        }

        /// <summary>代码是否在板块（Boards 的名字）里：在板块的交易所，以其代码段开头</summary>
        public static bool OnBoard(string board, string marketCode, string prodCode)
        {
            return Boards.TryGetValue(board, out var segments) && marketCode == segments[0] && segments.Skip(1).Any(prodCode.StartsWith);
        }

        /// <summary>一个市场的代码表；板块名（Boards）取其交易所代码表里板块代码段的代码，其他名字指其交易所。</summary>
        public IList<QuoteSnapshot> GetProductList(QuoteCode market)
        {
            var snap = market == null ? null : _cache.GetMarket(market.MarketCode);
            string[] board;
            if (snap == null && market != null && market.MarketCode != null && Boards.TryGetValue(market.MarketCode, out board))
            {
                return GetProductList(new QuoteCode(null, board[0])).Where(p => p.ProdCode != null && board.Skip(1).Any(p.ProdCode.StartsWith)).ToList();
            }
            snap = snap ?? (market == null ? null : _cache.GetMarket(Resolve(null, market.MarketCode).MarketCode));
            return snap == null ? new List<QuoteSnapshot>() : snap.ProductGrp.ToList();
        }

        public IList<QuoteSnapshot> GetUnderlyingList(IList<string> marketCodes)
        {
            return (marketCodes ?? new List<string>())
                .SelectMany(m => GetProductList(new QuoteCode(null, m)))
                .Select(p => p.Underlying).Where(u => !string.IsNullOrEmpty(u)).Distinct()
                .Select(u => _cache.GetAllMaketSnaps().SelectMany(m => m.ProductGrp).FirstOrDefault(p => p.ProdCode == u))
                .Where(p => p != null).ToList();
        }

        public IList<UnderlyingCodeGroup> GetUnderlyingCode(IEnumerable<QuoteCode> codes)
        {
            var products = _cache.GetAllMaketSnaps().SelectMany(m => m.ProductGrp).ToList();
            return (codes ?? Enumerable.Empty<QuoteCode>())
                .Select(c => new UnderlyingCodeGroup
                {
                    Underlying = c,
                    Codes = products.Where(p => p.Underlying == c.ProdCode).Cast<QuoteCode>().ToList(),
                    ProdCode = c.ProdCode,
                    // 代码自身的标的：标的代码、标的类别，行情类别取代码的市场
                    UnderlyingCodeArray = products.Where(p => p.ProdCode == c.ProdCode && p.MarketCode == c.MarketCode && !string.IsNullOrEmpty(p.Underlying))
                        .Select(p => new UnderlyingCodeInfo
                        {
                            Underlying = p.Underlying,
                            UnderlyingType = products.Where(u => u.ProdCode == p.Underlying).Select(u => u.PrdType).FirstOrDefault(),
                            HqTypeCode = p.MarketCode
                        }).ToList()
                }).ToList();
        }

        public IList<CodeProperty> GetCodeProperty(IEnumerable<QuoteCode> codes)
        {
            return (codes ?? Enumerable.Empty<QuoteCode>())
                .Select(c => _cache.GetSnapshot(c.ProdCode, c.MarketCode))
                .Where(s => s != null)
                .Select(s => new CodeProperty
                {
                    ProdCode = s.ProdCode,
                    MarketCode = s.MarketCode,
                    MinMove = (double)s.TickSize,
                    PriceScaleUnit = "1",
                    SharesPerHand = s.SharesPerHand,
                    ExpireDate = s.ExpireDate
                }).ToList();
        }

        public IList<OptionContractVariety> GetOptionContractVarietyList()
        {
            return _cache.GetAllMaketSnaps()
                .Where(m => m.ProductGrp.Any(p => !string.IsNullOrEmpty(p.CallPut)))
                .Select(m => new OptionContractVariety { OptionMarketCode = m.Market.Mic, Name = m.Market.Name })
                .ToList();
        }

        public IList<QuoteSnapshot> Sort(string prodCode, string marketCode, string sortFieldName, int start, int count)
        {
            return SortSnapshots(GetProductList(new QuoteCode(prodCode, marketCode)), sortFieldName, SortType.Desc, start, count);
        }

        public IList<QuoteSnapshot> GetSortGroup(IList<QuoteCode> prodGrp, IList<string> typeGrp, string sortFieldName, IList<string> returnFieldNames,
            int start, int count, SortType sortType)
        {
            return GetSortGroup(prodGrp, typeGrp, null, sortFieldName, returnFieldNames, start, count, sortType);
        }

        public IList<QuoteSnapshot> GetSortGroup(IList<QuoteCode> prodGrp, IList<string> typeGrp, string specialMarker, string sortFieldName,
            IList<string> returnFieldNames, int start, int count, SortType sortType)
        {
            IEnumerable<QuoteSnapshot> products = prodGrp != null && prodGrp.Count > 0
                ? GetSnapshot(prodGrp)
                : (typeGrp ?? new List<string>()).SelectMany(m => GetProductList(new QuoteCode(null, m)))
                    .Select(p => _cache.GetSnapshot(p.ProdCode, p.MarketCode) ?? p);
            if (!string.IsNullOrEmpty(specialMarker))
            {
                products = products.Where(p => p.SpecialMarker == specialMarker);
            }
            return SortSnapshots(products, sortFieldName, sortType, start, count);
        }

        public IList<QuoteSnapshot> GetSortGroup(IList<QuoteCode> prodGrp, IList<string> typeGrp, SpecialMarker specialMarker, string sortFieldName,
            IList<string> returnFieldNames, int start, int count, SortType sortType, Action<Exception> errorHandler = null)
        {
            try
            {
                var products = GetSortGroup(prodGrp, typeGrp, null, sortFieldName, returnFieldNames, 0, 0, sortType).AsEnumerable();
                if (specialMarker != SpecialMarker.None)
                {
                    products = products.Where(p => long.TryParse(p.SpecialMarker, out var marker) && (marker & (long)specialMarker) != 0);
                }
                return products.Skip(Math.Max(start, 0)).Take(count > 0 ? count : int.MaxValue).ToList();
            }
            catch (Exception ex)
            {
                if (errorHandler == null) throw;
                errorHandler(ex);
                return new List<QuoteSnapshot>();
            }
        }

        /// <summary>
        /// 按快照的一个数值字段（或其他名字，如 PriceChange 为涨幅）排序后取一段；ByProdCodeName 按代码、名称。
        /// </summary>
        private static IList<QuoteSnapshot> SortSnapshots(IEnumerable<QuoteSnapshot> snapshots, string fieldName, SortType sortType, int start, int count)
        {
            var property = string.IsNullOrEmpty(fieldName) ? null : typeof(QuoteSnapshot).GetProperty(fieldName == "PriceChange" ? nameof(QuoteSnapshot.ChangePct) : fieldName);
            Func<QuoteSnapshot, decimal> value = s => property == null ? 0M : Convert.ToDecimal(property.GetValue(s) ?? 0M);
            var sorted = sortType == SortType.ByProdCodeName ? snapshots.OrderBy(s => s.ProdCode).ThenBy(s => s.Name)
                : sortType == SortType.ASC ? snapshots.OrderBy(value) : snapshots.OrderByDescending(value);
            return sorted.Skip(Math.Max(start, 0)).Take(count > 0 ? count : int.MaxValue).ToList();
        }

        #endregion

        /// <summary>
        /// 调用方所问的代码与市场：已载入的市场或“交易所@板块”照问；MarketNames 里的名字为其交易所，名字后接代码（如 sh000001）为该交易所的该代码；
        /// 其余为已载入的代码表里该代码所在的市场（如交易所类别 0）。
        /// </summary>
        public QuoteCode Resolve(string prodCode, string marketCode)
        {
            string mic;
            if (string.IsNullOrEmpty(marketCode) || marketCode.Contains("@") || _cache.GetMarket(marketCode) != null) return new QuoteCode(prodCode, marketCode);
            if (MarketNames.TryGetValue(marketCode, out mic)) return new QuoteCode(prodCode, mic);
            if (marketCode.Length > 2 && marketCode.Skip(2).All(char.IsDigit) && MarketNames.TryGetValue(marketCode.Substring(0, 2), out mic))
            {
                return new QuoteCode(marketCode.Substring(2), mic);
            }
            var listed = prodCode == null ? null : _cache.GetAllMaketSnaps().SelectMany(m => m.ProductGrp).FirstOrDefault(p => p.ProdCode == prodCode);
            return new QuoteCode(prodCode, listed == null ? marketCode : listed.MarketCode);
        }

        private static string Key(string prodCode, string marketCode)
        {
            return (prodCode ?? string.Empty).ToUpperInvariant() + "." + (marketCode ?? string.Empty).ToUpperInvariant();
        }
    }
}
