/*
 * Tracks the orders that grid strategies place for registered fund accounts, matches each exchange
 * update back to the strategy that placed it, and saves per-account entrust lists so state can be
 * rebuilt on the next start. An outgoing order is registered by request id through AddRequest. The
 * first update carrying that id, or an error callback, removes it from the pending set, and later
 * updates are matched by entrust number through Entrusts and GridEntrusts. Updates come from an
 * event subscription, are queued, and are handled one at a time by a background task. RegisterUser
 * calls Reload, which either restores the same day's entrust lists from the saved JSON file or, on
 * a later day, folds the saved day's delivery and history records into each strategy and appends
 * CSV records. The owner must assign GetTradeInfo and GetUserTrades before any update or save
 * happens.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CsvHelper;
using CsvHelper.Configuration;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class GridStrategyDataService : BindableBase
    {
        /// <summary>
        /// Static, so every instance shares the aggregator resolved once in the static constructor.
        /// </summary>
        private static readonly IEventAggregator m_eventAggregator;

        /// <summary>
        /// Static and shared by all instances. It is seeded from the global user, overwritten by
        /// every handled update, and used as the date stamp of the saved JSON file.
        /// </summary>
        private static int InitDate;

        /// <summary>
        /// Taken as writer when GridEntrusts gains an entry or CurrentTradeId changes, and as
        /// reader when either is scanned or compared.
        /// </summary>
        private ReaderWriterLockSlim m_Locker = new ReaderWriterLockSlim();

        /// <summary>
        /// Hands updates from the event subscription to the single consumer task, so updates are
        /// handled one after another in arrival order.
        /// </summary>
        private BlockingCollection<EntrustQryResponse> m_Entrusts = new BlockingCollection<EntrustQryResponse>();

        private string m_CurrentTradeId;

        public ILogPlugin LogPlugin { get; set; }

        /// <summary>
        /// Keyed by fund account. The subscription filter uses this to decide whether an account's
        /// entrust updates are queued at all.
        /// </summary>
        public ConcurrentDictionary<string, IUser> Users { get; set; }

        /// <summary>
        /// Pending orders keyed by request id. An entry lives from AddRequest until the first
        /// matching update or error response removes it.
        /// </summary>
        protected ConcurrentDictionary<int, GridTradeOrder> Requests { get; set; }

        /// <summary>
        /// Maps an entrust number to the trade id that owns it. Later updates are routed through
        /// this map once the request id is gone.
        /// </summary>
        protected ConcurrentDictionary<string, string> Entrusts { get; set; }

        /// <summary>
        /// Trade id to (entrust number to entrust). This is a plain Dictionary, so the add and scan
        /// paths go through m_Locker.
        /// </summary>
        protected Dictionary<string, Dictionary<string, GridTradeEntrust>> GridEntrusts { get; set; }

        /// <summary>
        /// Entrusts of the selected trade, newest first. UpdateCurrentTrade replaces the whole
        /// collection, and HandleEntrustUpdate prepends new entrusts of that trade.
        /// </summary>
        public ObservableCollection<GridTradeEntrust> ShownEntrustInfos
        {
            get
            {
                return GetValue(() => ShownEntrustInfos);
            }
            set
            {
                SetValue(() => ShownEntrustInfos, value);
            }
        }

        /// <summary>
        /// Selects which trade ShownEntrustInfos mirrors. It is written under the write lock and
        /// compared under the read lock.
        /// </summary>
        protected string CurrentTradeId
        {
            get
            {
                return m_CurrentTradeId;
            }
            set
            {
                m_CurrentTradeId = value;
            }
        }

        /// <summary>
        /// Returns the trade ids of a user. SaveUserData stops without writing when the result is
        /// null or empty.
        /// </summary>
        public Func<IUser, List<string>> GetUserTrades;

        /// <summary>
        /// Maps a trade id to its strategy. HandleEntrustUpdate calls it without a null check on
        /// the delegate, so it must be set before updates flow; a null result means the update is
        /// only stored.
        /// </summary>
        public Func<string, GridStrategyInfo> GetTradeInfo;

        /// <summary>
        /// Seeding InitDate here means a save made before any update still carries the global
        /// user's date.
        /// </summary>
        static GridStrategyDataService()
        {
            m_eventAggregator = IoC.Get<IEventAggregator>(null);
            InitDate = IoC.Get<IGlobal>(null).SecuUser.InitDate;
        }

        public GridStrategyDataService()
        {
            m_Locker = new ReaderWriterLockSlim();
            m_Entrusts = new BlockingCollection<EntrustQryResponse>();
            Users = new ConcurrentDictionary<string, IUser>();
            Requests = new ConcurrentDictionary<int, GridTradeOrder>();
            Entrusts = new ConcurrentDictionary<string, string>();
            GridEntrusts = new Dictionary<string, Dictionary<string, GridTradeEntrust>>();
            // The consumer loop blocks until an item arrives. An exception from one update is
            // logged and the loop goes on, so one bad update does not stop later ones.
            Task.Run(delegate
            {
                foreach (var item in m_Entrusts.GetConsumingEnumerable())
                {
                    try
                    {
                        HandleEntrustUpdate(item);
                    }
                    catch (Exception ex)
                    {
                        UcfContext.LogError(ExceptionHelper.ToFullString(ex), null);
                    }
                }
            });
            // Error responses for request ids not in Requests belong to other code and are
            // ignored. Removing the entry means a later update with the same request id is no
            // longer treated as a new order.
            UfxCallback.OnErrorResponse += delegate(int _, string message, int nOrder, int requestId)
            {
                if (!Requests.TryRemove(requestId, out var removeResult))
                {
                    return;
                }
                var tradeInfo = GetTradeInfo?.Invoke(removeResult.TradeId);
                if (tradeInfo != null)
                {
                    // EntrustBS '1' picks the buy label and any other value picks the sell label,
                    // the same split BuildRecordWhenSell uses.
                    var text = ((removeResult.EntrustBS == '1') ? "买入" : "卖出");
                    LogPlugin.AddLog($"算法{tradeInfo.TradeCode}委托{text}失败: {message}", HSLogLevel.Fatal);
                    tradeInfo.UpdateEntrustWhenFailed(removeResult);
                }
            };
            // The filter lets through only messages whose FundAccount is in Users, so updates for
            // unregistered accounts are dropped before queueing. Handling is deferred to the
            // consumer task.
            m_eventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Subscribe(delegate(SecuEntrustUpdateMessage message)
            {
                m_Entrusts.Add(ResponseHelper.Clone(message.EntrustInfo));
            }, (SecuEntrustUpdateMessage message) => Users.ContainsKey(message.FundAccount));
        }

        /// <summary>
        /// Returns the text before the first '&amp;', for example "123&amp;X" gives "123", and
        /// keeps null as null. It is used only in log messages.
        /// </summary>
        private string ReEntrusNo(string a)
        {
            return a?.Split('&')[0];
        }

        /// <summary>
        /// Takes one of two paths. An update whose request id is pending creates and records a new
        /// entrust. Any other update is matched by entrust number, changed in place, and passed to
        /// the strategy as an old/new pair. Updates for unknown entrust numbers are dropped.
        /// </summary>
        private void HandleEntrustUpdate(EntrustQryResponse response)
        {
            // Each update moves the shared save date to the date carried by the latest update.
            InitDate = response.InitDate;
            // If TryRemove fails after ContainsKey succeeded, the error callback took the request
            // in between, so the update is dropped.
            if (Requests.ContainsKey(response.RequestId))
            {
                if (!Requests.TryRemove(response.RequestId, out var removeResult))
                {
                    return;
                }
                var gridTradeEntrust = GridTradeEntrust.CopyFrom(response);
                m_Locker.EnterWriteLock();
                try
                {
                    if (!GridEntrusts.ContainsKey(removeResult.TradeId))
                    {
                        GridEntrusts.Add(removeResult.TradeId, new Dictionary<string, GridTradeEntrust>());
                    }
                    // A second entrust with the same number under the same trade makes Add throw.
                    // The consumer loop logs it, and the rest of this update's steps are skipped.
                    GridEntrusts[removeResult.TradeId].Add(response.EntrustNo, gridTradeEntrust);
                }
                finally
                {
                    m_Locker.ExitWriteLock();
                }
                // Later updates for this entrust no longer find a pending request id, so they are
                // routed through this mapping.
                Entrusts.TryAdd(response.EntrustNo, removeResult.TradeId);
                var tradeInfo = GetTradeInfo(removeResult.TradeId);
                // A new entrust is reported with null as the old value.
                tradeInfo?.HandleEntrustUpdate(null, gridTradeEntrust);
                m_Locker.EnterReadLock();
                try
                {
                    // Inserting at index 0 keeps the newest-first order that UpdateCurrentTrade
                    // builds.
                    if (removeResult.TradeId == CurrentTradeId)
                    {
                        ShownEntrustInfos.Insert(0, gridTradeEntrust);
                    }
                }
                finally
                {
                    m_Locker.ExitReadLock();
                }
            }
            else
            {
                if (!Entrusts.ContainsKey(response.EntrustNo))
                {
                    return;
                }
                var tradeId = Entrusts[response.EntrustNo];
                // Relies on every number in Entrusts also having an entry in GridEntrusts. Both
                // the new-order path and Reload fill the two maps together.
                var gridTradeEntrust = GridEntrusts[tradeId][response.EntrustNo];
                // The snapshot is taken before UpdateBy so the strategy sees the state before and
                // after. The new side is a fresh copy of the response, not the stored object.
                var oldEntrust = gridTradeEntrust.Clone();
                gridTradeEntrust.UpdateBy(response);
                var tradeInfo = GetTradeInfo(tradeId);
                tradeInfo?.HandleEntrustUpdate(oldEntrust, GridTradeEntrust.CopyFrom(response));
            }
        }

        /// <summary>
        /// Writes {FundAccount}_AlgoHis.json, mapping each trade id to its entrust numbers split by
        /// progress. For example, a trade "T1" with entrust 101 in Build and 102 in Trade saves
        /// BuildEntrusts [101] and TradeEntrusts [102]. Entrusts in any other progress are not
        /// saved. With forceSave the collection is skipped and an empty dictionary is written.
        /// </summary>
        private void SaveUserData(IUser user, bool forceSave = false)
        {
            var savedEntrusts = new Dictionary<string, GridStrategyEntrusts>();
            if (!forceSave)
            {
                var userTrades = GetUserTrades(user);
                if (userTrades == null || userTrades.Count <= 0)
                {
                    return;
                }
                m_Locker.EnterReadLock();
                try
                {
                    // Only trades that have an entry in GridEntrusts appear in the file; a user
                    // trade with no entrusts is left out.
                    foreach (var trade in userTrades)
                    {
                        foreach (var tradeId in GridEntrusts.Keys)
                        {
                            if (tradeId == trade)
                            {
                                var gridStrategyEntrusts = new GridStrategyEntrusts();
                                gridStrategyEntrusts.BuildEntrusts = GridEntrusts[tradeId].Values.Where(delegate(GridTradeEntrust e)
                                {
                                    var tradeProgress = e.TradeProgress;
                                    return tradeProgress == GridTradeProgress.Build;
                                }).Select(delegate(GridTradeEntrust e)
                                {
                                    return e.EntrustNo;
                                })
                                    .ToList();
                                gridStrategyEntrusts.TradeEntrusts = GridEntrusts[tradeId].Values.Where(delegate(GridTradeEntrust e)
                                {
                                    var tradeProgress = e.TradeProgress;
                                    return tradeProgress == GridTradeProgress.Trade;
                                }).Select(delegate(GridTradeEntrust e)
                                {
                                    return e.EntrustNo;
                                })
                                    .ToList();
                                savedEntrusts.Add(tradeId, gridStrategyEntrusts);
                            }
                        }
                    }
                }
                finally
                {
                    m_Locker.ExitReadLock();
                }
            }
            DataHelper.SaveUserToolJsonData($"{user.FundAccount}_AlgoHis.json", savedEntrusts, TypeNameHandling.None, InitDate);
        }

        /// <summary>
        /// Start and end are both the given date, so this queries the delivery records of that
        /// single day with DeliverType '1'.
        /// </summary>
        private async Task<Reply<DeliveryOrderQryResponse>> GetLastDayDeliveryOrder(SecuUser user, int date)
        {
            var request = new DeliveryOrderQryRequest(user)
            {
                StartDate = date,
                EndDate = date,
                DeliverType = '1'
            };
            return await user.Api.QueryDeliveryOrder(request);
        }

        /// <summary>
        /// Queries the history entrusts of the single given day.
        /// </summary>
        private async Task<Reply<HisEntrustQryResponse>> GetLastDayHisEntrust(SecuUser user, int date)
        {
            var request = new HisEntrustQryRequest(user)
            {
                StartDate = date,
                EndDate = date
            };
            return await user.Api.QueryHisEntrust(request);
        }

        /// <summary>
        /// Folds one delivery record into the record. '1' is counted as a buy and anything else as
        /// a sell, and Math.Abs keeps amounts positive whatever the sign of OccurAmount. Example: a
        /// buy with BusinessBalance 10000 and OccurBalance -10005 adds 5 to Fare; a sell with
        /// BusinessBalance 12000 and OccurBalance 11994 also adds 6.
        /// </summary>
        private void BuildRecordWhenSell(GridTradeRecord record, DeliveryOrderQryResponse response)
        {
            if (response.EntrustBS == '1')
            {
                record.BuyBusinessAmount += Math.Abs(response.OccurAmount);
                record.BuyBusinessBalance += response.BusinessBalance;
                record.Fare -= response.BusinessBalance + response.OccurBalance;
                return;
            }
            record.SellBusinessAmount += Math.Abs(response.OccurAmount);
            record.SellBusinessBalance += response.BusinessBalance;
            record.Fare += response.BusinessBalance - response.OccurBalance;
        }

        /// <summary>
        /// Closes the record for the saved day at that day's close price. It then adds one
        /// hold-only record for each later daily bar up to the day before the user's InitDate and
        /// appends all of them to a CSV file. Because record is passed by ref, the caller ends up
        /// holding the last record. It returns false when the bars cannot be fetched or the first
        /// bar's date differs from the record's date.
        /// </summary>
        private bool BuildRecordWhenStart(ref GridTradeRecord record, IUser user, int multiplier)
        {
            var records = new List<GridTradeRecord>();
            // Both range bounds are dates multiplied by 10000, that is, with four zero digits
            // appended. The end bound is the day before the user's InitDate.
            var fromDate = record.InitDate * 10000L;
            DateTime.TryParseExact(user.InitDate.ToString(), "yyyyMMdd", null, DateTimeStyles.None, out var parsedDate);
            var toDate = int.Parse(parsedDate.AddDays(-1.0).ToString("yyyyMMdd")) * 10000L;
            var klineByRange = QuoteHelper.GetKlineByRange(record.TradeCode, record.MarketCode, fromDate, toDate, KLinePeriod.day, RightRecoveryMode.none);
            if (klineByRange == null)
            {
                LogPlugin.AddLog("获取K线数据失败, 计算是否结束持仓失败，会导致算法无法启动", HSLogLevel.Warn);
                return false;
            }
            // An empty range returns true without writing anything, and the record's
            // EndHoldBalance and Profit stay unset.
            var kline = klineByRange.FirstOrDefault();
            if (kline == null)
            {
                return true;
            }
            if (kline.Date != record.InitDate)
            {
                LogPlugin.AddLog($"算法开始时间{fromDate}-结束日期{toDate}中的首条K线数据中的日期{kline.Date}不等于算法交易日期, 计算是否结束持仓失败，会导致算法无法启动", HSLogLevel.Warn);
                return false;
            }
            // Example: 1000 shares × multiplier 1 × close 10.5 = 10500. Profit = sell 0 − buy 5000
            // + 10500 − begin 5000 − fare 5 = 495, which is added to HisProfit.
            record.EndHoldBalance = (double)record.EndHoldAmount * multiplier * (double)kline.ClosePrice;
            record.Profit = record.SellBusinessBalance - record.BuyBusinessBalance + record.EndHoldBalance - record.BeginHoldBalance - record.Fare;
            record.HisProfit += record.Profit;
            records.Add(record);
            // Days after the saved day have no trades, so the holding is carried over. Profit is
            // only the change in market value, and HisProfit accumulates from one record to the
            // next.
            for (var i = 1; i < klineByRange.Count; i++)
            {
                kline = klineByRange[i];
                var gridTradeRecord = new GridTradeRecord
                {
                    TradeId = record.TradeId,
                    ExchangeType = record.ExchangeType,
                    MarketCode = record.MarketCode,
                    TradeCode = record.TradeCode,
                    InitDate = kline.Date,
                    BeginHoldAmount = record.EndHoldAmount,
                    EndHoldAmount = record.EndHoldAmount
                };
                gridTradeRecord.BeginHoldBalance = record.EndHoldBalance;
                gridTradeRecord.EndHoldBalance = (double)gridTradeRecord.EndHoldAmount * multiplier * (double)kline.ClosePrice;
                gridTradeRecord.Profit = gridTradeRecord.EndHoldBalance - gridTradeRecord.BeginHoldBalance;
                gridTradeRecord.HisProfit = record.HisProfit + gridTradeRecord.Profit;
                records.Add(gridTradeRecord);
                record = gridTradeRecord;
            }
            // The header is written only when the file does not exist yet. Append mode keeps
            // earlier rows. The file name is relative to the working directory.
            var csvConfig = new CsvConfiguration(CultureInfo.InvariantCulture);
            var fileName = $"Record_{user.FundAccount}_{record.TradeId}.csv";
            if (File.Exists(fileName))
            {
                csvConfig.HasHeaderRecord = false;
            }
            using (var stream = File.Open(fileName, FileMode.Append))
            {
                using var writer = new StreamWriter(stream);
                using var csvWriter = new CsvWriter(writer, csvConfig);
                csvWriter.WriteRecords(records);
            }
            return true;
        }

        /// <summary>
        /// Returns a list snapshot of the trade's entrusts that pass the status filter, or null
        /// when the trade id has no entry.
        /// </summary>
        public IEnumerable<GridTradeEntrust> GetOrders(string tradeId)
        {
            if (GridEntrusts.TryGetValue(tradeId, out var value))
            {
                return value.Values.Where((GridTradeEntrust e) => "".Contains(e.EntrustStatus)).ToList();
            }
            return null;
        }

        /// <summary>
        /// Switches the selection under the write lock, then rebuilds the shown list from that
        /// trade's entrusts. The list is ordered by entrust number, descending, through
        /// IntComparer.
        /// </summary>
        public void UpdateCurrentTrade(string tradeId)
        {
            m_Locker.EnterWriteLock();
            CurrentTradeId = tradeId;
            m_Locker.ExitWriteLock();
            var list = new List<GridTradeEntrust>();
            m_Locker.EnterReadLock();
            foreach (var key in GridEntrusts.Keys)
            {
                if (key == tradeId)
                {
                    list.AddRange(GridEntrusts[key].Values);
                }
            }
            m_Locker.ExitReadLock();
            ShownEntrustInfos = new ObservableCollection<GridTradeEntrust>(list.OrderByDescending(e => e.EntrustNo, new IntComparer()));
        }

        /// <summary>
        /// A fund account that is already registered returns false. A user with no strategies is
        /// registered without loading anything. Otherwise positions are refreshed and the user is
        /// added only if Reload succeeds, so a failed reload leaves the account's updates filtered
        /// out.
        /// </summary>
        public async Task<bool> RegisterUser(SecuUser user, IEnumerable<GridStrategyInfo> tradeInfos)
        {
            if (Users.ContainsKey(user.FundAccount))
            {
                return false;
            }
            if (tradeInfos == null || tradeInfos.Count() <= 0)
            {
                Users.TryAdd(user.FundAccount, user);
                return true;
            }
            LogPlugin.AddLog("刷新持仓信息");
            await user.TradeData.QueryPositionInfo();
            if (!(await Reload(user, tradeInfos)))
            {
                return false;
            }
            Users.TryAdd(user.FundAccount, user);
            return true;
        }

        /// <summary>
        /// Compares the user's InitDate with the date stamped in the saved file. The same day
        /// rebuilds the entrust maps. A later day settles the saved day into the strategies. An
        /// earlier day leaves everything untouched. Query or record failures return false.
        /// </summary>
        public async Task<bool> Reload(SecuUser user, IEnumerable<GridStrategyInfo> tradeInfos)
        {
            var fileName = $"{user.FundAccount}_AlgoHis.json";
            var fileDate = 0;
            var trades = DataHelper.LoadUserToolJsonData<Dictionary<string, GridStrategyEntrusts>>(fileName, out fileDate, TypeNameHandling.None);
            if (user.InitDate == fileDate)
            {
                if (trades != null && trades.Count() > 0)
                {
                    LogPlugin.AddLog("恢复当日交易任务");
                    // Today's entrust query fills EntrustDictionary, which the saved entrust
                    // numbers are looked up in below.
                    var entrustReply = await user.TradeData.QueryEntrustInfo();
                    if (entrustReply.HasError)
                    {
                        LogPlugin.AddLog("重算算法数据异常 - " + entrustReply.ErrorInfo, HSLogLevel.Error);
                        return false;
                    }
                    LogPlugin.AddLog("重算算法数据成功");
                    foreach (var trade in trades)
                    {
                        var curTrade = trade;
                        // Saved trades with no matching strategy are skipped.
                        var curInfo = tradeInfos.FirstOrDefault((GridStrategyInfo i) => i.TradeId == curTrade.Key);
                        if (curInfo == null)
                        {
                            continue;
                        }
                        var entrusts = new Dictionary<string, GridTradeEntrust>();
                        // A saved number missing from today's entrusts is logged and skipped. A
                        // found one is copied, forced to the list's progress, handed to
                        // ResumeTradeProgress, and entered in both maps.
                        foreach (var entrustNo in curTrade.Value.BuildEntrusts)
                        {
                            user.TradeData.EntrustDictionary.TryGetValue(entrustNo, out var entrust);
                            if (entrust == null)
                            {
                                LogPlugin.AddLog($"恢复算法交易 - 用户{user.FundAccount}: 买入委托匹配失败{ReEntrusNo(entrustNo)}", HSLogLevel.Warn);
                                continue;
                            }
                            var buildEntrust = GridTradeEntrust.CopyFrom(entrust);
                            buildEntrust.TradeProgress = GridTradeProgress.Build;
                            curInfo.ResumeTradeProgress(buildEntrust);
                            entrusts.Add(entrustNo, buildEntrust);
                            Entrusts.TryAdd(entrustNo, curTrade.Key);
                        }
                        foreach (var entrustNo in curTrade.Value.TradeEntrusts)
                        {
                            user.TradeData.EntrustDictionary.TryGetValue(entrustNo, out var entrust);
                            if (entrust == null)
                            {
                                LogPlugin.AddLog($"恢复算法交易 - 用户{user.FundAccount}: 买入委托匹配失败{ReEntrusNo(entrustNo)}", HSLogLevel.Warn);
                                continue;
                            }
                            var tradeEntrust = GridTradeEntrust.CopyFrom(entrust);
                            tradeEntrust.TradeProgress = GridTradeProgress.Trade;
                            curInfo.ResumeTradeProgress(tradeEntrust);
                            entrusts.Add(entrustNo, tradeEntrust);
                            Entrusts.TryAdd(entrustNo, curTrade.Key);
                        }
                        // Add throws if this trade id already has an entry in GridEntrusts.
                        GridEntrusts.Add(curTrade.Key, entrusts);
                    }
                }
            }
            else if (user.InitDate >= fileDate)
            {
                // Runs when the file is from an earlier day, or when neither side has a date and
                // they compare as greater-or-equal but not equal.
                List<DeliveryOrderQryResponse> deliveryOrders = null;
                List<HisEntrustQryResponse> hisEntrusts = null;
                if (trades != null && trades.Count() > 0)
                {
                    var backupFileName = $"{user.FundAccount}_AlgoHis_{fileDate}.json";
                    // Keeps a dated copy of the file, because SaveUserData overwrites it at the
                    // end of this branch.
                    File.Copy(fileName, backupFileName, overwrite: true);
                    LogPlugin.AddLog("查询交割流水");
                    // Both queries cover only the file's date, the last day the lists were saved
                    // for.
                    var deliveryReply = await GetLastDayDeliveryOrder(user, fileDate);
                    if (deliveryReply.HasError)
                    {
                        LogPlugin.AddLog("查询上交易日交割流水失败 - " + deliveryReply.ErrorInfo, HSLogLevel.Error);
                        return false;
                    }
                    deliveryOrders = deliveryReply.Result;
                    LogPlugin.AddLog("查询交割流水完成");
                    var hisEntrustReply = await GetLastDayHisEntrust(user, fileDate);
                    if (hisEntrustReply.HasError)
                    {
                        LogPlugin.AddLog("查询上交易日历史流水失败 - " + hisEntrustReply.ErrorInfo, HSLogLevel.Error);
                        return false;
                    }
                    hisEntrusts = hisEntrustReply.Result;
                }
                LogPlugin.AddLog("补充历史交易数据");
                // A delivery counts for a strategy only when it has the same exchange type and
                // stock code, BusinessType '0', and an entrust number in that trade's saved list.
                // Build strategies add such deliveries to their build totals; Trade strategies
                // turn them into a record.
                foreach (var tradeInfo in tradeInfos)
                {
                    if (tradeInfo.TradeProgress == GridTradeProgress.Build)
                    {
                        if (trades != null && trades.ContainsKey(tradeInfo.TradeId))
                        {
                            var buildEntrusts = trades[tradeInfo.TradeId].BuildEntrusts;
                            foreach (var deliveryOrder in deliveryOrders)
                            {
                                if (!(deliveryOrder.ExchangeType != tradeInfo.ExchangeType) && !(deliveryOrder.StockCode != tradeInfo.TradeCode) && deliveryOrder.BusinessType == '0' && buildEntrusts.Contains(deliveryOrder.EntrustNo))
                                {
                                    tradeInfo.HisBuildAmount += deliveryOrder.OccurAmount;
                                    tradeInfo.HisBuildBalance += deliveryOrder.BusinessBalance;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (tradeInfo.TradeProgress != GridTradeProgress.Trade)
                        {
                            continue;
                        }
                        // The record starts from the strategy's carried holding, balance and
                        // profit, dated with the file's date.
                        var record = new GridTradeRecord
                        {
                            TradeId = tradeInfo.TradeId,
                            ExchangeType = tradeInfo.ExchangeType,
                            MarketCode = tradeInfo.MarketCode,
                            TradeCode = tradeInfo.TradeCode,
                            InitDate = fileDate,
                            BeginHoldAmount = tradeInfo.HisHoldAmount,
                            BeginHoldBalance = tradeInfo.HisHoldBalance,
                            HisProfit = tradeInfo.HisProfit
                        };
                        if (trades != null && trades.ContainsKey(tradeInfo.TradeId))
                        {
                            var tradeEntrusts = trades[tradeInfo.TradeId].TradeEntrusts;
                            foreach (var deliveryOrder2 in deliveryOrders)
                            {
                                if (!(deliveryOrder2.ExchangeType != tradeInfo.ExchangeType) && !(deliveryOrder2.StockCode != tradeInfo.TradeCode) && deliveryOrder2.BusinessType == '0' && tradeEntrusts.Contains(deliveryOrder2.EntrustNo))
                                {
                                    // This running HisHoldAmount is replaced later by the record's
                                    // EndHoldAmount.
                                    tradeInfo.HisHoldAmount += deliveryOrder2.OccurAmount;
                                    BuildRecordWhenSell(record, deliveryOrder2);
                                }
                            }
                        }
                        // Example: begin 1000 + bought 500 − sold 200 = 1300.
                        record.EndHoldAmount = record.BeginHoldAmount + record.BuyBusinessAmount - record.SellBusinessAmount;
                        // A failure aborts the whole Reload with false, before the saved file is
                        // rewritten.
                        if (!BuildRecordWhenStart(ref record, user, tradeInfo.Parameter.Multiplier))
                        {
                            LogPlugin.AddLog("补充历史网格交易记录失败", HSLogLevel.Error);
                            return false;
                        }
                        // The strategy carries forward the values of the last record, which may be
                        // a later hold-only day.
                        tradeInfo.HisHoldAmount = record.EndHoldAmount;
                        tradeInfo.HisHoldBalance = record.EndHoldBalance;
                        tradeInfo.HisProfit = record.HisProfit;
                    }
                    // Pending-order reconciliation runs only when history was fetched and the
                    // strategy has a buy or sell entrust number.
                    if (hisEntrusts == null || (tradeInfo.BuyEntrustNo == null && tradeInfo.SellEntrustNo == null))
                    {
                        continue;
                    }
                    foreach (var entrust in hisEntrusts)
                    {
                        if (entrust.EntrustNo == tradeInfo.BuyEntrustNo)
                        {
                            // Status '8' passes the average price, for example 10500 / 1000 =
                            // 10.5, together with the side. The break stops scanning the history
                            // entrusts for this strategy.
                            if (entrust.EntrustStatus == '8')
                            {
                                tradeInfo.HandleWhenOrderFinished((double)entrust.BusinessBalance / entrust.BusinessAmount, entrust.EntrustBS);
                                break;
                            }
                            // For these statuses the unfilled remainder, for example 1000 − 350 =
                            // 650, goes through Utility.Round with AmountStep and RoundType.Down,
                            // and the order price is kept for re-entry.
                            if (entrust.EntrustStatus == '0' || entrust.EntrustStatus == '1' || entrust.EntrustStatus == '2' || entrust.EntrustStatus == '3' || entrust.EntrustStatus == '4' || entrust.EntrustStatus == '7')
                            {
                                tradeInfo.ReBuyAmount = Bribebex.PTrade.Core.Utility.Round(entrust.EntrustAmount - entrust.BusinessAmount, tradeInfo.Parameter.AmountStep, RoundType.Down);
                                tradeInfo.ReBuyPrice = entrust.EntrustPrice;
                            }
                        }
                        else
                        {
                            if (entrust.EntrustNo != tradeInfo.SellEntrustNo)
                            {
                                continue;
                            }
                            if (entrust.EntrustStatus == '8')
                            {
                                tradeInfo.HandleWhenOrderFinished((double)entrust.BusinessBalance / entrust.BusinessAmount, entrust.EntrustBS);
                                break;
                            }
                            if (entrust.EntrustStatus == '0' || entrust.EntrustStatus == '1' || entrust.EntrustStatus == '2' || entrust.EntrustStatus == '3' || entrust.EntrustStatus == '4' || entrust.EntrustStatus == '7')
                            {
                                tradeInfo.ReSellAmount = Bribebex.PTrade.Core.Utility.Round(entrust.EntrustAmount - entrust.BusinessAmount, tradeInfo.Parameter.AmountStep, RoundType.Down);
                                tradeInfo.ReSellPrice = entrust.EntrustPrice;
                            }
                        }
                    }
                }
                // forceSave skips the collection, so the file is rewritten with an empty
                // dictionary stamped with the shared InitDate. The settled day's lists remain only
                // in the backup copy.
                SaveUserData(user, forceSave: true);
            }
            return true;
        }

        /// <summary>
        /// Must be called with the outgoing order's request id before that order's first update is
        /// handled; otherwise the update matches nothing and is dropped. For a duplicate request id
        /// the first order is kept.
        /// </summary>
        public void AddRequest(int requestId, GridTradeOrder order)
        {
            Requests.TryAdd(requestId, order);
        }

        /// <summary>
        /// Performs a non-forced save for every registered user, so a user whose trade list is
        /// empty keeps its previous file.
        /// </summary>
        public void SaveData()
        {
            foreach (var value in Users.Values)
            {
                SaveUserData(value);
            }
        }

        /// <summary>
        /// Users and the update queue are left untouched, so registered accounts still queue
        /// updates. Updates for entrusts known before the clear are dropped, because both maps are
        /// empty.
        /// </summary>
        public void ClearCache()
        {
            Requests?.Clear();
            GridEntrusts?.Clear();
            Entrusts?.Clear();
            ShownEntrustInfos?.Clear();
        }
    }
}
