using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Alnonex.H5.SDK;
using QUABERIX.Common.Models;

namespace QUABERIX.Adapter.Quote
{
    /// <summary>
    /// 行情适配器与行情服务器之间的 H5 会话（经 Alnonex.H5.SDK）：连接、请求与推送，以及 H5 记录到行情模型的转换。
    /// </summary>
    public partial class QuaberixQuoteAdapter
    {
        private const int RequestTimeout = 10000;

        /// <summary>一台服务器的会话</summary>
        private sealed class H5Connection
        {
            public IH5SdkAdapter Sdk;
            public ISession Session;
            public ServerInfo Info;
        }

        private readonly List<H5Connection> _connections = new List<H5Connection>();

        /// <summary>当前服务器的会话；未连接时为 null</summary>
        private ISession CurrentSession
        {
            get
            {
                lock (_connections)
                {
                    var current = _connections.FirstOrDefault(c => c.Info == CurrentServer);
                    return current == null ? null : current.Session;
                }
            }
        }

        /// <summary>
        /// 打开到一台服务器的会话：主地址在前、备用地址随后，以服务器的应用 key 登录 SDK、以其用户登录（经 OnUserAuthChanged 告知其鉴权号）；
        /// 超时或失败时关闭会话，返回 null。二级行情服务器的会话断开时（本端关闭除外）经 OnL2LoginOut 告知：未授权为服务器登出，其余为异常。
        /// </summary>
        private H5Connection Open(Server server, ServerInfo info, int timeoutSeconds)
        {
            IH5SdkAdapter sdk = null;
            try
            {
                sdk = H5SDK.CreateH5SdkAdapter(server.AppKey, server.AppSecret);
                var options = sdk.CreateSessionOptions();
                var addresses = new[] { new BackupConnect { IP = server.Ip, Port = server.Port } }.Concat(server.BackupConnects).ToList();
                for (int i = 0; i < addresses.Count; i++)
                {
                    options.SetServerIp(addresses[i].IP, i);
                    options.SetServerPort((ushort)addresses[i].Port, i);
                }
                options.UserName = server.User;
                options.Password = server.Password;
                var session = sdk.CreateSession(options);
                session.OnReceivedEvent += Session_OnReceived;
                var start = Task.Run(() => sdk.StartAllSessions(true));
                if (start.Wait(Math.Max(timeoutSeconds, 1) * 1000) && start.Result == 1)
                {
                    info.IsConnected = true;
                    info.Status = SessionStatus.Connected;
                    info.PeerIP = session.PeerIP;
                    info.PeerPort = session.PeerPort;
                    var connection = new H5Connection { Sdk = sdk, Session = session, Info = info };
                    session.OnCloseEvent += (s, e) =>
                    {
                        SessionChanged(connection, SessionStatus.Disconnected);
                        if (info.QuoteLevel == QuoteLevel.Level2 && e != H5SDK.ErrorCode.Successed)
                        {
                            OnL2LoginOut?.Invoke(this, info, e == H5SDK.ErrorCode.Unauthorized ? L2LoginOutType.Server : L2LoginOutType.Exception, e.ToString());
                        }
                    };
                    session.OnStartEvent += s => SessionChanged(connection, SessionStatus.Connected);
                    OnUserAuthChanged?.Invoke(this, info.Name + ":" + options.AuthId);
                    return connection;
                }
            }
            catch (Exception ex) when (ex is H5Exception || ex is ArgumentException || ex is AggregateException)
            {
                QuoteAdapterLogger.Logger.LogException(ex, "行情服务器" + server.Name);
            }
            if (sdk != null)
            {
                sdk.StopAllSessions();
            }
            info.IsConnected = false;
            info.Status = SessionStatus.Disconnected;
            return null;
        }

        /// <summary>
        /// 会话断开或重新登录：更新服务器状态并通知（OnSessionStatusChanged 对该服务器的每个市场各一次）；重新登录后把订阅的代码再告诉服务器。
        /// </summary>
        private void SessionChanged(H5Connection connection, SessionStatus status)
        {
            connection.Info.Status = status;
            connection.Info.IsConnected = status == SessionStatus.Connected;
            connection.Info.Exchanges.ForEach(m => OnSessionStatusChanged?.Invoke(this, connection.Info, m, status));
            OnServerStatusChanged?.Invoke(this, connection.Info, status);
            if (status == SessionStatus.Connected && connection.Info == CurrentServer)
            {
                TellServer(_codes.Values.ToList(), true);
            }
        }

        /// <summary>关闭所有会话</summary>
        private void CloseSessions()
        {
            lock (_connections)
            {
                _connections.ForEach(c => c.Sdk.StopAllSessions());
                _connections.Clear();
            }
        }

        /// <summary>
        /// 向当前服务器发一个请求并等待应答；未连接、会话出错或应答带错误号时抛出异常。
        /// </summary>
        private IHsCommMessage Call(int functionId, Action<IHsCommMessage> build)
        {
            var session = CurrentSession;
            if (session == null)
            {
                throw new QuoteAdapterException("行情服务器未连接");
            }
            var request = session.CreateMessage(H5Fields.BizId, functionId, 0);
            try
            {
                build(request);
                var answer = session.SyncCall(request, RequestTimeout);
                if (answer.ErrorNo != 0)
                {
                    var error = new H5SessionException(functionId, (int)answer.ErrorNo, answer.ErrorInfo);
                    answer.Dispose();
                    throw error;
                }
                return answer;
            }
            finally
            {
                request.Dispose();
            }
        }

        private static void AddCodes(IHsCommMessage request, IEnumerable<QuoteCode> codes)
        {
            var group = request.SetGroup(H5Fields.Codes);
            foreach (var code in codes)
            {
                var record = group.AddRecord();
                record.GetItem(H5Fields.ProdCode).SetString(code.ProdCode);
                record.GetItem(H5Fields.MarketCode).SetString(code.MarketCode);
            }
        }

        private static IEnumerable<IRecord> Records(IRecord owner, IHsCommMessage message, int groupTag)
        {
            var group = owner == null ? message.GetGroup(groupTag) : owner.GetGroup(groupTag);
            for (int i = 0; group != null && i < group.RecordCount; i++)
            {
                yield return group.GetRecord(i);
            }
        }

        /// <summary>快照请求：每个代码一条记录，应答里的快照写入缓存。</summary>
        private List<QuoteSnapshot> QuerySnapshots(IList<QuoteCode> codes)
        {
            using (var answer = Call(H5Fields.FunctionSnapshot, r =>
            {
                r.GetItem(H5Fields.QueryNewest).SetInt8(1);
                AddCodes(r, codes);
            }))
            {
                var snapshots = Records(null, answer, H5Fields.Codes).Select(ToSnapshot).ToList();
                snapshots.ForEach(_cache.SetSnapshot);
                return snapshots;
            }
        }

        /// <summary>
        /// 把订阅（add）或退订的代码告诉服务器（订阅类型 1 订阅，0 退订）；未连接时只记在本地，出错时记日志。
        /// </summary>
        private void TellServer(IList<QuoteCode> codes, bool add)
        {
            if (codes.Count == 0 || CurrentSession == null) return;
            try
            {
                Call(H5Fields.FunctionSubscribe, r =>
                {
                    r.GetItem(H5Fields.QueryNewest).SetInt8(1);
                    r.GetItem(H5Fields.SubscribeType).SetInt8(add ? (byte)1 : (byte)0);
                    AddCodes(r, codes);
                }).Dispose();
            }
            catch (Exception ex) when (ex is H5Exception || ex is QuoteAdapterException)
            {
                QuoteAdapterLogger.Logger.LogException(ex, "行情订阅");
            }
        }

        /// <summary>服务器所列的交易所（1004 的 20052 组，各为 20018）；未连接或出错时为空。</summary>
        private List<string> ServerMarkets()
        {
            try
            {
                using (var answer = Call(H5Fields.FunctionServerInfo, r => { }))
                {
                    return Records(null, answer, H5Fields.Mics).Select(m => m.GetItem(H5Fields.Mic).GetString(0)).ToList();
                }
            }
            catch (Exception ex) when (ex is H5Exception || ex is QuoteAdapterException)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// 交易所的各市场（2002，与 050 读法相同）：应答 30065 组里的交易所记录带市场日期（230），其 20022 组每条是一个市场：名称 20023、
        /// 板块 167、价格精度 71 与交易时段组（开、收为 HHmm）。市场代码为“交易所@板块”，无板块的一条即交易所自身的市场信息。
        /// </summary>
        private void QueryMarketInfo(MarketInfo exchange)
        {
            using (var answer = Call(H5Fields.FunctionMarkets, r => r.SetGroup(H5Fields.MarketList).AddRecord().GetItem(H5Fields.Mic).SetString(exchange.Mic)))
            {
                foreach (var record in Records(null, answer, H5Fields.MarketList))
                {
                    foreach (var type in Records(record, null, H5Fields.MarketTypes))
                    {
                        var block = type.GetItem(H5Fields.MarketCode).GetString(0);
                        var info = string.IsNullOrEmpty(block) ? exchange : new MarketInfo { MarketCode = exchange.Mic + "@" + block, Mic = exchange.Mic };
                        info.Name = type.GetItem(H5Fields.MarketName).GetString(0);
                        info.PricePrecision = (int)type.GetItem(H5Fields.PricePrecision).GetInt32(0);
                        info.InitDate = (int)record.GetItem(H5Fields.MarketDate).GetInt32(0);
                        info.QuoteLevel = CurrentServer.QuoteLevel;
                        info.TradeSections = Records(type, null, H5Fields.TradeSections).Select(t => Section((int)t.GetItem(H5Fields.OpenTime).GetInt32(0),
                            (int)t.GetItem(H5Fields.CloseTime).GetInt32(0))).ToList();
                        _marketTypes[info.MarketCode] = info;
                    }
                }
            }
        }

        private static TradeSection Section(int open, int close)
        {
            return new TradeSection { OpenTime = open, CloseTime = close, OpenMinutes = open / 100 * 60 + open % 100, CloseMinutes = close / 100 * 60 + close % 100 };
        }

        /// <summary>服务器推来的快照（4001 的多品种组）：逐条发布给订阅者。</summary>
        private void Session_OnReceived(ISession sender, IHsCommMessage message)
        {
            if (message.FunctionID != H5Fields.FunctionSubscribe) return;
            foreach (var record in Records(null, message, H5Fields.Codes).ToList())
            {
                Publish(ToSnapshot(record));
            }
        }

        /// <summary>市场的代码表（2003）：应答的 20018 为交易所，组里每条是一个代码，其 167 为板块（与 050 读法相同）：代码的市场为“交易所@板块”，无板块时为交易所。先取交易所的各市场信息。</summary>
        private void QueryMarket(MarketSnap market)
        {
            QueryMarketInfo(market.Market);
            using (var answer = Call(H5Fields.FunctionMarketCodes, r => r.GetItem(H5Fields.MarketCode).SetString(market.Market.MarketCode)))
            {
                var mic = answer.GetItem(H5Fields.Mic).GetString(0);
                if (!string.IsNullOrEmpty(mic))
                {
                    market.Market.Mic = mic;
                }
                market.ProductGrp = Records(null, answer, H5Fields.Codes).Select(ToSnapshot).ToList();
                market.ProductGrp.ForEach(p => Join(p, string.IsNullOrEmpty(p.MarketCode) ? market.Market.Mic : market.Market.Mic + "@" + p.MarketCode));
            }
        }

        /// <summary>
        /// 按日期范围取 K 线（6003）：日线、周线照发周期号，其余周期发以分钟数做成的记号值，分钟线带其起始时刻（HHmmssfff）；未连接时为空。
        /// </summary>
        private List<KLineInfo> QueryKLines(string prodCode, string marketCode, uint begin, uint end, KLinePeriod period, RightRecoveryMode mode)
        {
            if (CurrentSession == null) return new List<KLineInfo>();
            var code = Resolve(prodCode, marketCode);
            uint periodCode = period == KLinePeriod.Day ? H5Fields.PeriodDay
                : period == KLinePeriod.Weekly ? H5Fields.PeriodWeek
                : (uint)H5Fields.Token("KLinePeriod." + (int)period);
            using (var answer = Call(H5Fields.FunctionKLineByRange, r =>
            {
                r.GetItem(H5Fields.ProdCode).SetString(code.ProdCode);
                r.GetItem(H5Fields.MarketCode).SetString(code.MarketCode);
                r.GetItem(H5Fields.RightMode).SetInt32((uint)mode);
                r.GetItem(H5Fields.Period).SetInt32(periodCode);
                r.GetItem(H5Fields.Direction).SetInt8(0);
                r.GetItem(H5Fields.BeginDate).SetInt32(begin);
                r.GetItem(H5Fields.EndDate).SetInt32(end);
            }))
            {
                return Records(null, answer, H5Fields.KLines).Select(k =>
                {
                    int date = (int)k.GetItem(H5Fields.KLineDate).GetInt32(0), time = (int)k.GetItem(H5Fields.TimeStamp).GetInt32(0);
                    return new KLineInfo
                    {
                        Date = date,
                        Time = time / 100000,
                        DateTime = ToDateTime(date, time),
                        OpenPrice = Price(k, H5Fields.OpenPrice),
                        HighPrice = Price(k, H5Fields.HighPrice),
                        LowPrice = Price(k, H5Fields.LowPrice),
                        ClosePrice = Price(k, H5Fields.ClosePrice),
                        PreClosePrice = Price(k, H5Fields.PreClose),
                        UpPrice = Price(k, H5Fields.UpPrice),
                        DownPrice = Price(k, H5Fields.DownPrice),
                        SettlePrice = Price(k, H5Fields.SettlementPrice),
                        Amount = (long)(k.GetItem(H5Fields.TotalAmount).GetDouble(0) / 100),
                        Balance = k.GetItem(H5Fields.TotalBalance).GetDouble(0),
                        TurnoverRatio = Price(k, H5Fields.TurnoverRatio)
                    };
                }).ToList();
            }
        }

        /// <summary>分时（记号功能号）：请求带一个空的分时组，应答里每条是一个分时点。</summary>
        private List<TrendInfo> QueryTrend(string prodCode, string marketCode, int date)
        {
            return QueryHistory(H5Fields.FunctionTrend, H5Fields.Trends, prodCode, marketCode, date, t => new TrendInfo
            {
                DateTime = ToDate((int)t.GetItem(H5Fields.MarketDate).GetInt32(0)),
                Time = (int)t.GetItem(H5Fields.TimeStamp).GetInt32(0),
                Price = Price(t, H5Fields.LastPrice),
                AvgPrice = Price(t, H5Fields.AvgPrice),
                Amount = (decimal)(t.GetItem(H5Fields.TotalAmount).GetDouble(0) / 100),
                Balance = (decimal)t.GetItem(H5Fields.TotalBalance).GetDouble(0),
                Position = (long)t.GetItem(H5Fields.Position).GetInt64(0),
                SharesPerHand = (int)t.GetItem(H5Fields.SharesPerHand).GetInt32(0)
            });
        }

        /// <summary>逐笔（记号功能号）：与分时同样请求，应答里每条是一笔成交，时间为 HHmmssfff，现手按两位小数缩放。</summary>
        private List<TickInfo> QueryTicks(string prodCode, string marketCode, int date)
        {
            return QueryHistory(H5Fields.FunctionTick, H5Fields.Ticks, prodCode, marketCode, date, t =>
            {
                var time = (int)t.GetItem(H5Fields.TimeStamp).GetInt32(0);
                return new TickInfo
                {
                    DateTime = ToDateTime((int)t.GetItem(H5Fields.MarketDate).GetInt32(0), time),
                    Time = time,
                    Price = Price(t, H5Fields.LastPrice),
                    Amount = (long)(t.GetItem(H5Fields.CurrentAmount).GetDouble(0) / 100)
                };
            });
        }

        /// <summary>一个代码某日（0 为全部）的分时或逐笔：请求带一个空的组，应答的组里每条是一个点，按时间先后；未连接时为空。</summary>
        private List<T> QueryHistory<T>(int functionId, int groupTag, string prodCode, string marketCode, int date, Func<IRecord, T> read)
        {
            if (CurrentSession == null) return new List<T>();
            var code = Resolve(prodCode, marketCode);
            using (var answer = Call(functionId, r =>
            {
                r.GetItem(H5Fields.ProdCode).SetString(code.ProdCode);
                r.GetItem(H5Fields.MarketCode).SetString(code.MarketCode);
                r.GetItem(H5Fields.MarketDate).SetInt32((uint)date);
                r.SetGroup(groupTag);
            }))
            {
                return Records(null, answer, groupTag).Select(read).ToList();
            }
        }

        private static decimal Price(IRecord record, int tag)
        {
            return (decimal)record.GetItem(tag).GetDouble(0);
        }

        private static DateTime ToDate(int date)
        {
            DateTime day;
            return DateTime.TryParseExact(date.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day) ? day : DateTime.MinValue;
        }

        /// <summary>yyyyMMdd 的日期加上 HHmmssfff 的时刻</summary>
        private static DateTime ToDateTime(int date, int time)
        {
            return ToDate(date).AddMilliseconds(time / 10000000 * 3600000 + time / 100000 % 100 * 60000 + time % 100000);
        }

        /// <summary>
        /// H5 快照记录到行情快照：价格照收到的值，成交量与盘口数量按两位小数缩放（与 050 读法相同）；特殊标记为服务器所给的标记，
        /// 加上涨幅超过 5%、涨跌幅达 3% 两位（GetSortGroup 按之筛选）；注册制标志记下供 GetStaticSnapshot。
        /// </summary>
        private QuoteSnapshot ToSnapshot(IRecord record)
        {
            var snapshot = new QuoteSnapshot
            {
                ProdCode = record.GetItem(H5Fields.ProdCode).GetString(0),
                MarketCode = record.GetItem(H5Fields.MarketCode).GetString(0),
                Name = record.GetItem(H5Fields.Name).GetString(0),
                LastPrice = Price(record, H5Fields.LastPrice),
                OpenPrice = Price(record, H5Fields.OpenPrice),
                HighPrice = Price(record, H5Fields.HighPrice),
                LowPrice = Price(record, H5Fields.LowPrice),
                PreClose = Price(record, H5Fields.PreClose),
                UpPrice = Price(record, H5Fields.UpPrice),
                DownPrice = Price(record, H5Fields.DownPrice),
                AvgPrice = Price(record, H5Fields.AvgPrice),
                Change = Price(record, H5Fields.Change),
                ChangePct = Price(record, H5Fields.ChangePct) / 100,
                ChangePctMin5 = Price(record, H5Fields.ChangePctMin5) / 100,
                SettlementPrice = Price(record, H5Fields.SettlementPrice),
                PreSettlementPrice = Price(record, H5Fields.PreSettlementPrice),
                IOPV = Price(record, H5Fields.IOPV),
                TotalAmount = Price(record, H5Fields.TotalAmount) / 100,
                TotalBalance = Price(record, H5Fields.TotalBalance),
                SharesPerHand = (int)record.GetItem(H5Fields.SharesPerHand).GetInt32(0),
                TickSize = Price(record, H5Fields.TickSize),
                TimeStamp = record.GetItem(H5Fields.TimeStamp).GetInt32(0),
                MarketDate = (int)record.GetItem(H5Fields.MarketDate).GetInt32(0),
                TradeMinutes = (int)record.GetItem(H5Fields.TradeMinutes).GetInt32(0),
                Position = (long)record.GetItem(H5Fields.Position).GetInt64(0),
                Underlying = record.GetItem(H5Fields.Underlying).GetString(0),
                CallPut = record.GetItem(H5Fields.CallPut).GetString(0),
                ExpireDate = (int)record.GetItem(H5Fields.ExpireDate).GetInt32(0),
                ExercisePrice = Price(record, H5Fields.ExercisePrice),
                ExerciseDate = (int)record.GetItem(H5Fields.ExerciseDate).GetInt32(0),
                WAvgPrice = Price(record, H5Fields.WAvgPrice),
                CirculationShares = Price(record, H5Fields.CirculationShares),
                TotalBid = Price(record, H5Fields.TotalBid),
                TotalOffer = Price(record, H5Fields.TotalOffer),
                TurnoverRatio = Price(record, H5Fields.TurnoverRatio),
                ContractUnit = (int)record.GetItem(H5Fields.ContractUnit).GetInt32(0),
                PledgeMortgageRate = record.GetItem(H5Fields.PledgeMortgageRate).GetDouble(0),
                StockStatus = record.GetItem(H5Fields.StockStatus).GetString(0).FirstOrDefault(),
                SecurityType = record.GetItem(H5Fields.SecurityType).GetString(0)
            };
            snapshot.SpecialMarker = ((long)record.GetItem(H5Fields.SpecialMarker).GetInt64(0) | (snapshot.ChangePct > 5 ? (long)SpecialMarker.PriceUpOver5 : 0)
                | (Math.Abs(snapshot.ChangePct) >= 3 ? (long)SpecialMarker.PriceUpDown3 : 0)).ToString();
            _regFlags[Key(snapshot.ProdCode, snapshot.MarketCode)] = record.GetItem(H5Fields.RegFlag).GetInt32(0) != 0;
            // 交易状态：快照所带的状态名或状态号，没有或不认得时为未开盘
            TradeStatus status;
            Enum.TryParse(record.GetItem(H5Fields.TradeStatus).GetString(0), true, out status);
            snapshot.TradeStatus = status;
            snapshot.DataTime = ToDateTime(snapshot.MarketDate, (int)snapshot.TimeStamp);
            snapshot.BidInfos = Levels(record, H5Fields.Bids);
            snapshot.OfferInfos = Levels(record, H5Fields.Offers);
            return Join(snapshot, snapshot.MarketCode);
        }

        /// <summary>快照所在的市场：市场代码、其交易所（Mic）与市场信息（无其市场时取交易所的），以及其他版本读的最新价与昨收。</summary>
        private QuoteSnapshot Join(QuoteSnapshot snapshot, string marketCode)
        {
            MarketInfo info;
            snapshot.MarketCode = marketCode;
            snapshot.Mic = (marketCode ?? string.Empty).Split('@')[0];
            var exchange = _cache.GetMarket(snapshot.Mic);
            snapshot.MarketInfo = _marketTypes.TryGetValue((marketCode ?? string.Empty).TrimEnd('@'), out info) ? info : exchange == null ? null : exchange.Market;
            snapshot.Last = (double)snapshot.LastPrice;
            ((QuoteCode)snapshot).LastClose = (double)snapshot.PreClose;
            return snapshot;
        }

        private static List<BidOfferInfo> Levels(IRecord record, int groupTag)
        {
            return Records(record, null, groupTag).Select((level, i) => new BidOfferInfo
            {
                No = i,
                Price = Price(level, H5Fields.LevelPrice),
                Amount = (long)level.GetItem(H5Fields.LevelAmount).GetInt64(0) / 100
            }).ToList();
        }
    }
}
