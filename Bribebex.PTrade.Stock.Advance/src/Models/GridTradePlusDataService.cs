/*
 * Tracks the orders placed for grid trading plans and ties each broker order back to the plan and
 * grid that placed it. A new order starts as a pending request keyed by its request id. Its first
 * reply turns it into an order record stored under its grid and indexed by account, asset type and
 * order number. Later replies update that record through a single background queue. Order numbers
 * are saved per account to a date-stamped JSON file. When the trading day has rolled over,
 * reloading either computes the previous day's profit from delivery records and daily K-lines, or
 * resets the plans' daily and history counters.
 */
using CsvHelper;
using CsvHelper.Configuration;
using TORREBEX.Communication;
using TORREBEX.Log;
using TORREBEX.Plus;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using Newtonsoft.Json;
using Bribebex.PTrade.Algorithm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.ViewModels;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class GridTradePlusDataService : BindableBase
    {
        /// <summary>
        /// Shared aggregator used both to subscribe to order updates and to publish warning
        /// messages.
        /// </summary>
        private static readonly IEventAggregator EventAggregator = IoC.Get<IEventAggregator>();

        protected ILogPlugin LogPlugin { get; set; }

        /// <summary>
        /// Guards GridEntrusts and CurrentTradeId; Requests and Entrusts are concurrent maps and
        /// are used outside this lock.
        /// </summary>
        private ReaderWriterLockSlim _rwLock;

        /// <summary>
        /// Every order update, whether from events or from UpdateEntrustManual, is queued here and
        /// handled in arrival order by the one HandleEntrust loop.
        /// </summary>
        private BlockingCollection<IEntrustQryResponse> _entrustQryResponseCollection;

        /// <summary>
        /// Failure limit per plan; OnErrorResponse stops a plan once its failure count goes above
        /// this value.
        /// </summary>
        private readonly int _checkEntrustErrorNums;

        /// <summary>
        /// Starts as the global user's trading day and is overwritten by each handled order reply;
        /// SaveData stamps the JSON file with it.
        /// </summary>
        private static int InitDate;
        /// <summary>
        /// When true, a day rollover in Reload computes and writes the previous day's profit
        /// instead of zeroing the history.
        /// </summary>
        private static bool EnableHisProfit;

        /// <summary>
        /// 获取账户下的交易计划id
        /// </summary>
        public Func<string, char, List<string>> GetUserTrades;

        /// <summary>
        /// 根据id获取交易计划
        /// </summary>
        public Func<string, GridTradeInfo> GetTradeInfo;

        /// <summary>
        /// 当前显示的网格交易计划id
        /// </summary>
        protected string CurrentTradeId { get; set; }

        /// <summary>
        /// 交易计划预警弹窗
        /// </summary>
        private GridTradePlusWarnPopViewModel _gridTradeWarnPop;

        /// <summary>
        /// Creates every collection before the consumer loop starts, so that no queued update can
        /// find a null map.
        /// </summary>
        public GridTradePlusDataService()
        {
            _rwLock = new ReaderWriterLockSlim();
            _entrustQryResponseCollection = new BlockingCollection<IEntrustQryResponse>();
            _gridTradeWarnPop = new GridTradePlusWarnPopViewModel();

            Users = new ConcurrentDictionary<Tuple<string, char>, IUser>();
            Requests = new ConcurrentDictionary<int, GridTradeRequest>();
            NeedWithdrawRequest = new HashSet<int>();
            GridEntrusts = new Dictionary<GridId, Dictionary<string, GridTradeEntrust>>();
            Entrusts = new ConcurrentDictionary<Tuple<string, char, string>, GridId>();
            ShownEntrustInfos = new System.Collections.ObjectModel.ObservableCollection<GridTradeEntrust>();

            // The configured value is capped at 20: a setting of 30 gives 20, and the default of
            // 10 stays 10.
            _checkEntrustErrorNums = ConfigHelper.Read<int>("GridTradePlus", "CheckEntrustErrorNums", 10, false);
            _checkEntrustErrorNums = Math.Min(_checkEntrustErrorNums, 20);

            // Long-running consumer of the update queue; it blocks while the queue is empty.
            Task.Run(new Action(HandleEntrust));
            // Runs last because the subscription filters read Users and the handlers write to the
            // queue.
            Subscribe();
        }

        static GridTradePlusDataService()
        {
            // The static state comes from the global securities account; the cast below assumes
            // that account is a SecuUser.
            var user = IoC.Get<IGlobal>().SecuUser;
            InitDate = user.InitDate;
            var entrustInResult = SettingService.Read<string>("OrdersPanelInResult");
            // The setting is a comma-separated list, and history profit is on only when it
            // contains this account's NodeType as text. An empty or missing setting leaves it off.
            EnableHisProfit = !String.IsNullOrEmpty(entrustInResult) && entrustInResult.Split(',').Contains(((SecuUser)user).NodeType.ToString());
        }

        /// <summary>
        /// 显示的委托信息
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<GridTradeEntrust> ShownEntrustInfos
        {
            get { return GetValue<System.Collections.ObjectModel.ObservableCollection<GridTradeEntrust>>(() => ShownEntrustInfos); }
            set { SetValue(() => ShownEntrustInfos, value); }
        }

        /// <summary>
        /// key:fundAccount-assetProp,value:user
        /// </summary>
        public ConcurrentDictionary<Tuple<string, char>, IUser> Users { get; set; }

        /// <summary>
        /// 已成交委托
        /// key:fundAccount-assetProp-entrustNo,value:gridId
        /// </summary>
        protected ConcurrentDictionary<Tuple<string, char, string>, GridId> Entrusts { get; set; }

        /// <summary>
        /// 已成交委托
        /// key:tradeId-gridIndex,value:entrustNo,value:TradeRecord
        /// </summary>
        protected Dictionary<GridId, Dictionary<string, GridTradeEntrust>> GridEntrusts { get; set; }

        /// <summary>
        /// 交易请求
        /// key:workId,value:GridTradeRequest
        /// </summary>
        protected ConcurrentDictionary<int, GridTradeRequest> Requests { get; set; }

        /// <summary>
        /// 需要撤单的workId
        /// </summary>
        protected HashSet<int> NeedWithdrawRequest { get; set; }

        /// <summary>
        /// 设置日志插件
        /// </summary>
        /// <param name="logPlugin"></param>
        public void SetLog(ILogPlugin logPlugin)
        {
            LogPlugin = logPlugin;
        }

        /// <summary>
        /// 账户是否已注册
        /// </summary>
        /// <param name="fundAccount"></param>
        /// <param name="assetProp"></param>
        /// <returns></returns>
        public bool IsRegisted(string fundAccount, char assetProp)
        {
            return Users.ContainsKey(new Tuple<string, char>(fundAccount, assetProp));
        }

        /// <summary>
        /// 获取交易计划的委托信息
        /// </summary>
        /// <param name="tradeId"></param>
        /// <returns></returns>
        public List<GridTradeEntrust> GetSecuOrder(string tradeId)
        {
            _rwLock.EnterReadLock();
            try
            {
                // Collects the still-active orders of every grid in the plan; inactive orders are
                // filtered out by their status.
                return GridEntrusts.Where(g => g.Key.TradeId == tradeId)
                    .Select(g => g.Value)
                    .SelectMany(i => i.Values)
                    .Where(e => EntrustStatuses.HandingPhaseStatuses.Contains(e.EntrustStatus))
                    .ToList();
            }
            finally
            {
                _rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// 指定网格合约指定方向的委托
        /// </summary>
        /// <param name="gridId"></param>
        /// <param name="bs"></param>
        /// <returns></returns>
        public List<GridTradeEntrust> GetSecuOrder(GridId gridId, char bs)
        {
            _rwLock.EnterReadLock();
            try
            {
                // Returns null when the grid has no orders at all, and an empty list when it has
                // orders but none is active in that direction.
                if (GridEntrusts.TryGetValue(gridId, out Dictionary<string, GridTradeEntrust> orders))
                {
                    return orders.Values.Where(e => e.EntrustBS == bs && EntrustStatuses.HandingPhaseStatuses.Contains(e.EntrustStatus)).ToList();
                }
                return null;
            }
            finally
            {
                _rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// 指定网格合约对应的委托id
        /// </summary>
        /// <param name="gridId"></param>
        /// <param name="bs"></param>
        /// <returns></returns>
        public int? GetSecuRequest(GridId gridId, char bs)
        {
            // When nothing matches, FirstOrDefault gives a pair with a null Value, and the method
            // returns null.
            var gridRequest = Requests.FirstOrDefault(r => r.Value.GridId.Equals(gridId) && r.Value.Order.EntrustBS == bs);
            if (gridRequest.Value != null)
            {
                return gridRequest.Key;
            }
            return null;
        }

        /// <summary>
        /// 更新当前显示的交易计划
        /// </summary>
        /// <param name="tradeId"></param>
        public void UpdateCurrentTrade(string tradeId)
        {
            // The trade id is set under the write lock before the snapshot below is taken, so
            // handlers that compare against CurrentTradeId see the new plan.
            _rwLock.EnterWriteLock();
            CurrentTradeId = tradeId;
            _rwLock.ExitWriteLock();

            var tmpEntrusts = new List<GridTradeEntrust>();
            // Copies the plan's orders under the read lock so that the sort and the new collection
            // are built without holding it.
            _rwLock.EnterReadLock();
            foreach (var gridId in GridEntrusts.Keys)
            {
                if (gridId.TradeId == tradeId)
                {
                    tmpEntrusts.AddRange(GridEntrusts[gridId].Values);
                }
            }
            _rwLock.ExitReadLock();

            // A new collection is assigned through the property setter rather than mutating the
            // old one. Orders are sorted by order number in descending order through IntComparer.
            ShownEntrustInfos = new System.Collections.ObjectModel.ObservableCollection<GridTradeEntrust>(
                tmpEntrusts.OrderByDescending(e => e.EntrustNo, new IntComparer()));
        }

        /// <summary>
        /// 注册交易账户
        /// </summary>
        /// <param name="user"></param>
        /// <param name="tradeInfos"></param>
        /// <returns></returns>
        public async Task<bool> RegisterUser(IUser user, IEnumerable<GridTradeInfo> tradeInfos)
        {
            // An account is identified by fund account plus asset type, so the same fund account
            // can be registered once per asset type.
            var key = new Tuple<string, char>(user.FundAccount, user.AssetProp);
            if (Users.ContainsKey(key))
            {
                return false;
            }
            // With no plans, the account is registered without loading positions or saved orders.
            if (tradeInfos == null || tradeInfos.Count() <= 0)
            {
                Users.TryAdd(key, user);
                return true;
            }
            // Positions are queried before Reload, and only SecuUser and CreUser accounts are
            // supported; any other account type is rejected.
            if (user is SecuUser secuUser)
            {
                await secuUser.TradeData.QueryPositionInfo();
            }
            else if (user is CreUser creUser)
            {
                await creUser.TradeData.QueryPositionInfo();
            }
            else
            {
                LogPlugin.AddLog($"无效账户", HSLogLevel.Error);
                return false;
            }
            // The account is added only after a successful Reload, so a failed load leaves it
            // unregistered and a later call can retry.
            var succ = await Reload(user, tradeInfos);
            if (!succ)
            {
                return false;
            }
            Users.TryAdd(key, user);
            return true;
        }

        /// <summary>
        /// 添加请求
        /// </summary>
        /// <param name="tradeId"></param>
        /// <param name="gridIndex"></param>
        /// <param name="requestId"></param>
        /// <param name="order"></param>
        public void AddRequest(string tradeId, int gridIndex, int requestId, GridTradeOrder order)
        {
            // GridId pairs the plan id with the grid index; HandleEntrustQryResponse uses it to
            // find the grid when the reply carries this request id.
            var id = new GridId
            {
                TradeId = tradeId,
                GridIndex = gridIndex
            };
            var request = new GridTradeRequest
            {
                GridId = id,
                Order = order,
            };
            // Must run before the order's reply is handled, otherwise the reply matches no request
            // and is dropped. TryAdd keeps the first entry when a request id is repeated.
            Requests.TryAdd(requestId, request);
        }

        /// <summary>
        /// 添加撤单请求
        /// </summary>
        /// <param name="requestId"></param>
        public void AddRequestForWithdraw(int requestId)
        {
            // The set is a plain HashSet shared with the consumer thread, so every access locks on
            // the set itself.
            lock (NeedWithdrawRequest)
            {
                NeedWithdrawRequest.Add(requestId);
            }
        }

        /// <summary>
        /// 保存委托记录
        /// </summary>
        public void SaveData()
        {
            // Writes one file per registered account and asset type.
            foreach (var user in Users.Values)
            {
                SaveData(user.FundAccount, user.AssetProp);
            }
        }

        /// <summary>
        /// 保存委托记录（id-委托编号）列表
        /// </summary>
        /// <param name="fundAccount"></param>
        /// <param name="assetProp"></param>
        /// <param name="clear">是否清空</param>
        public void SaveData(string fundAccount, char assetProp, bool clear = false)
        {
            // Shape of the saved data: GridId to the list of order numbers of that grid. With
            // clear set, this stays empty and is written as is.
            var orders = new Dictionary<GridId, List<string>>();
            if (!clear)
            {
                // GetUserTrades must be assigned before saving. When it returns no plans, the
                // method returns early and the existing file is left unchanged.
                var tradeIds = this.GetUserTrades.Invoke(fundAccount, assetProp);
                if (tradeIds == null || tradeIds.Count <= 0)
                {
                    return;
                }

                _rwLock.EnterReadLock();
                try
                {
                    foreach (var tradeId in tradeIds)
                    {
                        foreach (var gridId in GridEntrusts.Keys)
                        {
                            if (gridId.TradeId == tradeId)
                            {
                                var ordersOfGrid = GridEntrusts[gridId].Values.Select(e => e.EntrustNo).ToList();
                                orders.Add(gridId, ordersOfGrid);
                            }
                        }
                    }
                }
                finally
                {
                    _rwLock.ExitReadLock();
                }
            }
            try
            {
                // For fund account 123 and asset type '7' the path is
                // logs/fund/123/gridtradeplus/7OrderData.json. Reload compares the date stamped
                // here with the account's trading day.
                DataHelper.SaveUserToolJsonData(
                    $"logs/fund/{fundAccount}/gridtradeplus/{assetProp}OrderData.json"
                    , orders, TypeNameHandling.None, InitDate);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        public void ClearCache()
        {
            // Pending requests, grid orders, the order index and the displayed list are all
            // emptied; the withdraw set is left as it is.
            Requests?.Clear();
            _rwLock.EnterWriteLock();
            GridEntrusts?.Clear();
            _rwLock.ExitWriteLock();
            Entrusts?.Clear();
            ShownEntrustInfos?.Clear();
        }

        /// <summary>
        /// 重新加载交易计划
        /// </summary>
        /// <param name="user"></param>
        /// <param name="tradeInfos"></param>
        /// <returns></returns>
        public async Task<bool> Reload(IUser user, IEnumerable<GridTradeInfo> tradeInfos)
        {
            // Same per-account path that SaveData writes; orderDate receives the date stamped into
            // the file.
            var path =
                $"logs/fund/{user.FundAccount}/gridtradeplus/{user.AssetProp}OrderData.json";
            var orderDate = 0;
            var orders = DataHelper.LoadUserToolJsonData<Dictionary<GridId, List<string>>>(
                path, out orderDate, TypeNameHandling.None);
            // Equal dates mean the saved orders belong to the current trading day, so they are
            // rebuilt from the broker's order list.
            if (user.InitDate == orderDate)
            {
                if (orders != null && orders.Count > 0)
                {
                    LogPlugin.AddLog("加载历史委托信息:", HSLogLevel.Debug);
                    if (user is SecuUser secuUser)
                    {
                        // The order query fills the account's order dictionary that the loop below
                        // reads; if it fails, the whole reload fails.
                        var ret = await secuUser.TradeData.QueryEntrustInfo();
                        if (ret.HasError)
                        {
                            LogPlugin.AddLog($"查询委托记录错误：{ret.ErrorInfo}", HSLogLevel.Error);
                            return false;
                        }
                    }
                    else if (user is CreUser creUser)
                    {
                        var ret = await creUser.TradeData.QueryEntrustInfo();
                        if (ret.HasError)
                        {
                            LogPlugin.AddLog($"查询委托记录错误：{ret.ErrorInfo}", HSLogLevel.Error);
                            return false;
                        }
                    }
                    else
                    {
                        LogPlugin.AddLog($"无效账户", HSLogLevel.Error);
                        return false;
                    }
                    LogPlugin.AddLog("加载历史委托信息成功", HSLogLevel.Debug);
                    foreach (var trade in orders)
                    {
                        // Saved grids whose plan is not in tradeInfos are skipped.
                        var tradeInfo = tradeInfos.FirstOrDefault(i => i.TradeId == trade.Key.TradeId);
                        if (tradeInfo != null)
                        {
                            var tmpEntrusts = new Dictionary<string, GridTradeEntrust>();
                            foreach (var entrustNo in trade.Value)
                            {
                                IEntrustQryResponse response = null;
                                if (user is SecuUser secuAccount)
                                    response = secuAccount.TradeData.EntrustDictionary.TryGetValue(entrustNo, out EntrustQryResponse secuEntrust) ? secuEntrust : null;
                                else if (user is CreUser creAccount)
                                    response = creAccount.TradeData.EntrustDictionary.TryGetValue(entrustNo, out MarginEntrustQryResponse creEntrust) ? creEntrust : null;

                                // A saved order number missing from the broker's list is logged
                                // and skipped, and the remaining orders of the grid are still
                                // loaded.
                                if (response == null)
                                {
                                    LogPlugin.AddLog($"加载历史委托信息错误：{user.FundAccount}:{GetShowEntrustNo(entrustNo)} 未找到有效委托记录", HSLogLevel.Warn);
                                    continue;
                                }
                                var entrustRecord = GridTradeEntrust.CopyFrom(response);
                                // Replays the order into the plan's progress as a new order, with
                                // no previous state, so the plan's counters match the day's orders
                                // again.
                                tradeInfo.UpdateTradeProgress(trade.Key.GridIndex, entrustRecord, null);
                                tmpEntrusts.Add(entrustNo, entrustRecord);
                                var entrustId = new Tuple<string, char, string>(user.FundAccount, user.AssetProp, entrustNo);
                                Entrusts.TryAdd(entrustId, trade.Key);
                            }
                            _rwLock.EnterWriteLock();
                            try
                            {
                                // Dictionary.Add throws if this grid is already present, so the
                                // caches must not already hold the plan's grids when Reload runs.
                                GridEntrusts.Add(trade.Key, tmpEntrusts);
                            }
                            finally
                            {
                                _rwLock.ExitWriteLock();
                            }
                        }
                    }
                }
            }
            else if (user.InitDate > orderDate)
            {
                // 历史收益计算
                if (EnableHisProfit)
                {
                    List<DeliveryOrderQryResponse> responses = null;
                    if (orders != null && orders.Count > 0)
                    {
                        // The old file is copied under its own date, for example OrderDataHis plus
                        // orderDate, before the clear at the end overwrites it.
                        var filePath = $"logs/fund/{user.FundAccount}/gridtradeplus/{user.AssetProp}OrderDataHis{orderDate}.json";
                        File.Copy(path, filePath, true);
                        LogPlugin.AddLog("加载历史交割单", HSLogLevel.Debug);
                        // Delivery records cover only the saved file's day; a query error fails
                        // the whole reload.
                        var ret = await QueryDeliveryOrder(user, orderDate);
                        if (ret.HasError)
                        {
                            LogPlugin.AddLog($"查询交割单错误：{ret.ErrorInfo}", HSLogLevel.Error);
                            return false;
                        }
                        responses = ret.Result;
                    }
                    LogPlugin.AddLog("计算历史收益", HSLogLevel.Debug);
                    foreach (var tradeInfo in tradeInfos)
                    {
                        // One summary row per plan, starting from the plan's carried-over hold,
                        // hold value and cumulative profit.
                        var record = new GridTradeRecord();
                        record.TradeId = tradeInfo.TradeId;
                        record.ExchangeType = tradeInfo.ExchangeType;
                        record.MarketCode = tradeInfo.MarketCode;
                        record.TradeCode = tradeInfo.TradeCode;
                        record.InitDate = orderDate;
                        record.BeginHoldAmount = tradeInfo.HisHoldAmount;
                        record.BeginHoldBalance = tradeInfo.HisHoldBalance;
                        record.HisProfit = tradeInfo.HisProfit;
                        if (orders != null && orders.Count > 0)
                        {
                            // 前一天交割后成交的委托需要计算
                            var entrustDatas = responses.Where(r => r.ExchangeType == tradeInfo.ExchangeType && r.StockCode == tradeInfo.TradeCode);
                            var gridEntrust = orders.Where(i => i.Key.TradeId == tradeInfo.TradeId);
                            foreach (var kv in gridEntrust)
                            {
                                // Grid indexes are one-based: GridIndex 1 reads TradeGrids[0].
                                var grid = tradeInfo.TradeGrids[kv.Key.GridIndex - 1];
                                foreach (var entrust in entrustDatas)
                                {
                                    // A delivery row counts only when its business type is '0' and
                                    // its order number is one of this grid's saved orders.
                                    if (entrust.BusinessType == '0' && kv.Value.Contains(entrust.EntrustNo))
                                    {
                                        // 网格交易数据
                                        UpdateHoldByDelivery(grid, entrust);
                                        // 交易计划总仓统计
                                        UpdateHoldByDelivery(record, entrust);
                                    }
                                }
                                // 清除交割日委托
                                grid.BuyOrderAmount = 0;
                                grid.BuyBusinessAmount = 0;
                                grid.BuyBusinessBalance = 0;
                                grid.SellOrderAmount = 0;
                                grid.SellBusinessAmount = 0;
                                grid.SellBusinessBalance = 0;
                            }
                        }
                        // 交易计划总仓统计
                        record.EndHoldAmount = record.BeginHoldAmount + record.BuyBusinessAmount - record.SellBusinessAmount;
                        // record is passed by ref and comes back as the last day's row, so the
                        // values copied below come from the most recent K-line day.
                        if (!UpdateHisProfit(ref record, user, tradeInfo.Parameter.Multiplier))
                            LogPlugin.AddLog($"查询交易计划详情{record.TradeCode}错误：K线数据为空", HSLogLevel.Error);
                        else
                        {
                            // 更新底仓
                            tradeInfo.BuyOrderAmount = 0;
                            tradeInfo.BuyBusinessAmount = 0;
                            tradeInfo.BuyBusinessBalance = 0;
                            tradeInfo.SellOrderAmount = 0;
                            tradeInfo.SellBusinessAmount = 0;
                            tradeInfo.SellBusinessBalance = 0;
                            tradeInfo.HisHoldAmount = record.EndHoldAmount;
                            tradeInfo.HisHoldBalance = record.EndHoldBalance;
                            tradeInfo.HisProfit = record.HisProfit;

                            tradeInfo.UpdateTradeName();
                        }
                    }
                }
                else
                {
                    // Without history profit, the old file is still backed up, but every grid and
                    // plan counter, including hold and profit history, goes back to zero.
                    if (orders != null && orders.Count > 0)
                    {
                        // 备份文件
                        var filePath = $"logs/fund/{user.FundAccount}/gridtradeplus/{user.AssetProp}OrderDataHis{orderDate}.json";
                        File.Copy(path, filePath, true);
                    }
                    // 清除历史收益
                    foreach (var tradeInfo in tradeInfos)
                    {
                        foreach (var grid in tradeInfo.TradeGrids)
                        {
                            grid.BuyOrderAmount = 0;
                            grid.BuyBusinessAmount = 0;
                            grid.BuyBusinessBalance = 0;
                            grid.SellOrderAmount = 0;
                            grid.SellBusinessAmount = 0;
                            grid.SellBusinessBalance = 0;
                            grid.HisHoldAmount = 0;
                        }
                        tradeInfo.BuyOrderAmount = 0;
                        tradeInfo.BuyBusinessAmount = 0;
                        tradeInfo.BuyBusinessBalance = 0;
                        tradeInfo.SellOrderAmount = 0;
                        tradeInfo.SellBusinessAmount = 0;
                        tradeInfo.SellBusinessBalance = 0;
                        tradeInfo.HisHoldAmount = 0;
                        tradeInfo.HisHoldBalance = 0;
                        tradeInfo.HisProfit = 0;
                        tradeInfo.UpdateTradeName();
                    }
                }
                // 清空委托单，准备新的交易
                SaveData(user.FundAccount, user.AssetProp, true);
            }

            // Also reached when the file's date is newer than the account's trading day; nothing
            // is loaded or reset in that case.
            return true;
        }

        /// <summary>
        /// 重新监控时清除所有委托
        /// </summary>
        /// <param name="tradeId"></param>
        public void RemoveWhenRebuild(string tradeId)
        {
            try
            {
                // Each query is copied with ToList before removing, so no map is changed while it
                // is being enumerated.
                foreach (var request in Requests.Where(i => i.Value.GridId.TradeId == tradeId).ToList())
                {
                    Requests.TryRemove(request.Key, out GridTradeRequest _);
                }
                _rwLock.EnterWriteLock();
                foreach (var gridId in GridEntrusts.Where(i => i.Key.TradeId == tradeId).ToList())
                {
                    GridEntrusts.Remove(gridId.Key);
                }
                _rwLock.ExitWriteLock();
                // Index entries are matched by their GridId's plan id, which drops every order
                // number of the plan.
                foreach (var entrust in Entrusts.Where(i => i.Value.TradeId == tradeId).ToList())
                {
                    Entrusts.TryRemove(entrust.Key, out GridId _);
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged; the removals done before it stay in effect.
                UcfContext.LogError(ex.ToFullString());
            }
            // Rebuilds the displayed list so it no longer shows the removed orders.
            if (tradeId == CurrentTradeId)
            {
                UpdateCurrentTrade(tradeId);
            }
        }

        public void UpdateEntrustManual(IEntrustQryResponse entrustQryResponse)
        {
            // Goes through the same queue as event updates, so a manual update is handled in order
            // with them on the consumer thread.
            _entrustQryResponseCollection.Add(entrustQryResponse);
        }

        /// <summary>
        /// 显示用委托编号
        /// </summary>
        /// <param name="entrustNo"></param>
        /// <returns></returns>
        private string GetShowEntrustNo(string entrustNo)
        {
            // Keeps the text before the first '&': "12345&x" gives "12345", a number without '&'
            // is returned whole, and null stays null.
            return entrustNo?.Split('&')[0];
        }

        private void TriggerTradeWarnPopEvent(GridTradePlusWarnInfo warnInfo)
        {
            var msg = new GridTradePlusWarnMessage() { Info = warnInfo, FundAccount = warnInfo.FundAccount };
            // Publishes the warning with the fund account attached, so subscribers can tell which
            // account it belongs to.
            EventAggregator.GetEvent<PubSubEvent<GridTradePlusWarnMessage>>().Publish(msg);
        }

        /// <summary>
        /// 订阅委托查询事件回调
        /// </summary>
        private void Subscribe()
        {
            // Error replies arrive for all requests; OnErrorResponse ignores request ids this
            // service did not register.
            UfxCallback.OnErrorResponse += OnErrorResponse;
            // 普通账户委托回调
            EventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Subscribe(OnSecuEntrustUpdate, msg => Users.ContainsKey(new Tuple<string, char>(msg.FundAccount, msg.AssetProp)));
            // 信用账户委托回调
            EventAggregator.GetEvent<PubSubEvent<MarginEntrustUpdateMessage>>().Subscribe(OnMarginEntrustUpdate, msg => Users.ContainsKey(new Tuple<string, char>(msg.FundAccount, msg.AssetProp)));
        }

        /// <summary>
        /// 处理委托回报
        /// </summary>
        /// <param name="response"></param>
        private void HandleEntrustQryResponse(IEntrustQryResponse response)
        {
            // Each reply moves the shared trading day forward; SaveData then stamps files with it.
            InitDate = response.InitDate;
            var entrustId = new Tuple<string, char, string>(response.FundAccount, response.AssetProp, response.EntrustNo);
            // First path: a reply whose request id is still pending is the first reply for a new
            // order and turns the request into an order record.
            if (Requests.ContainsKey(response.RequestId))
            {
                // The request may be removed by OnErrorResponse between the check and this read,
                // so a failed read ends handling.
                if (!Requests.TryGetValue(response.RequestId, out GridTradeRequest request))
                {
                    return;
                }
                var entrust = GridTradeEntrust.CopyFrom(response);
                var tradeInfo = GetTradeInfo.Invoke(request.GridId.TradeId);
                if (tradeInfo != null)
                {
                    // A withdraw asked for before the reply arrived is sent now, before progress
                    // is updated with the new order.
                    bool needWithdraw;
                    lock (NeedWithdrawRequest)
                    {
                        needWithdraw = NeedWithdrawRequest.Contains(response.RequestId);
                    }
                    if (needWithdraw)
                    {
                        tradeInfo.WithdrawWhenReply(request.GridId.GridIndex, entrust);
                    }
                    tradeInfo.UpdateTradeProgress(request.GridId.GridIndex, null, entrust);
                }
                _rwLock.EnterWriteLock();
                try
                {
                    if (!GridEntrusts.ContainsKey(request.GridId))
                    {
                        GridEntrusts.Add(request.GridId, new Dictionary<string, GridTradeEntrust>());
                    }
                    // Dictionary.Add throws if the grid already holds this order number;
                    // HandleEntrust logs that and moves on to the next update.
                    GridEntrusts[request.GridId].Add(response.EntrustNo, entrust);
                }
                finally
                {
                    _rwLock.ExitWriteLock();
                }
                // Removing the request means a repeated reply for it falls through to the
                // order-index path instead.
                Requests.TryRemove(response.RequestId, out GridTradeRequest _);
                Entrusts.TryAdd(entrustId, request.GridId);
                _rwLock.EnterReadLock();
                // Inserted at index 0 to keep the newest first, matching the descending order
                // built by UpdateCurrentTrade.
                if (request.GridId.TradeId == CurrentTradeId)
                {
                    ShownEntrustInfos.Insert(0, entrust);
                }
                _rwLock.ExitReadLock();
                if (tradeInfo != null)
                {
                    // Saves right away so a restart can rebuild this order; the asset type is '7'
                    // for a credit plan and '0' otherwise.
                    SaveData(tradeInfo.FundAccount, tradeInfo.Parameter.IsCredit ? '7' : '0');
                }
                return;
            }
            // Second path: an update for a known order. Replies that match neither a request nor a
            // known order are ignored.
            if (Entrusts.ContainsKey(entrustId))
            {
                var gridId = Entrusts[entrustId];
                GridTradeEntrust entrust;
                _rwLock.EnterReadLock();
                try
                {
                    entrust = GridEntrusts[gridId][response.EntrustNo];
                }
                finally
                {
                    _rwLock.ExitReadLock();
                }
                var tradeInfo = GetTradeInfo.Invoke(gridId.TradeId);
                // The stored record is passed as the old state and a copy of the reply as the new
                // one. The stored record is updated only when UpdateTradeProgress returns true.
                if (tradeInfo != null && tradeInfo.UpdateTradeProgress(gridId.GridIndex, entrust, GridTradeEntrust.CopyFrom(response)))
                {
                    entrust.UpdateBy(response);
                }
            }
        }

        private void HandleEntrust()
        {
            // Runs on the task started in the constructor; each update's exception is logged so
            // one bad update does not stop the loop.
            foreach (var entrustQryResponse in _entrustQryResponseCollection.GetConsumingEnumerable())
            {
                try
                {
                    HandleEntrustQryResponse(entrustQryResponse);
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToFullString());
                }
            }
        }

        /// <summary>
        /// 委托错误信息
        /// </summary>
        /// <param name="isRetCode"></param>
        /// <param name="errorInfo"></param>
        /// <param name="requestId"></param>
        private void OnErrorResponse(int isRetCode, string errorInfo, int errorId, int requestId)
        {
            // Only requests this service registered are handled; removal also makes sure a later
            // reply for the same id matches no request.
            if (!Requests.TryRemove(requestId, out GridTradeRequest tradeRequest)) return;

            var tradeInfo = this.GetTradeInfo?.Invoke(tradeRequest.GridId.TradeId);

            if (tradeInfo != null)
            {
                // The first six characters of the plan id are passed to the log as an extra tag.
                LogPlugin.AddLog($"委托失败:{tradeInfo.TradeCode}({tradeInfo.TradeName})({tradeRequest.GridId.GridIndex})({errorInfo})", HSLogLevel.Info, tradeInfo.TradeId.Substring(0, 6));
                Notification.Warn($"委托失败:{tradeInfo.TradeCode}({tradeInfo.TradeName})({tradeRequest.GridId.GridIndex})({errorInfo})");
                // Returns the failed order's quantity to the grid, by direction, so it can be
                // ordered again.
                tradeInfo.UpdateOrderAmountWhenFailed(tradeRequest.GridId.GridIndex, tradeRequest.Order.EntrustBS, tradeRequest.Order.EntrustAmount);
                tradeInfo.EntrustErrorNums++;
                // The check is strictly greater: with a limit of 10, the plan stops on its 11th
                // failure.
                if (tradeInfo.EntrustErrorNums > _checkEntrustErrorNums)
                {
                    tradeInfo.Stop(false);
                    var error = $"停止交易:{tradeInfo.TradeCode}({tradeInfo.TradeName})({tradeRequest.GridId.GridIndex})到达委托失败上限{_checkEntrustErrorNums}";
                    LogPlugin.AddLog(error, HSLogLevel.Info, tradeInfo.TradeId.Substring(0, 6));
                    // 触发预警
                    GridTradePlusWarnInfo info = new GridTradePlusWarnInfo { FundAccount = tradeInfo.FundAccount, EntrustTime = int.Parse(DateTime.Now.ToString("yyyyMMdd")), ErrorInfo = error };
                    TriggerTradeWarnPopEvent(info);
                }
            }
        }

        private void OnSecuEntrustUpdate(SecuEntrustUpdateMessage secuEntrustMsg)
        {
            // The message's order info is passed through ResponseHelper.Clone, and the result is
            // queued for the consumer thread.
            _entrustQryResponseCollection.Add(ResponseHelper.Clone(secuEntrustMsg.EntrustInfo));
        }

        private void OnMarginEntrustUpdate(MarginEntrustUpdateMessage marginEntrustMsg)
        {
            _entrustQryResponseCollection.Add(ResponseHelper.Clone(marginEntrustMsg.EntrustInfo));
        }

        /// <summary>
        /// Queries delivery records for a single day, with start and end both set to date. Accounts
        /// other than SecuUser and CreUser get an error reply without a call.
        /// </summary>
        private async Task<Reply<DeliveryOrderQryResponse>> QueryDeliveryOrder(IUser user, int date)
        {
            var ret = new Reply<DeliveryOrderQryResponse>();
            var request = new DeliveryOrderQryRequest(user)
            {
                StartDate = date,
                EndDate = date,
                DeliverType = '1',
            };
            if (user is SecuUser secuUser)
            {
                ret = await secuUser.Api.QueryDeliveryOrder(request);
            }
            else if (user is CreUser creUser)
            {
                ret = await creUser.Api.QueryDeliveryOrder(request);
            }
            else
            {
                ret.SetError("无效账户");
            }
            return ret;
        }

        private void UpdateHoldByDelivery(GridTradeGrid grid, DeliveryOrderQryResponse response)
        {
            // OccurAmount is added as given, so its sign decides whether the grid's hold grows or
            // shrinks.
            grid.HisHoldAmount += response.OccurAmount;
        }

        private void UpdateHoldByDelivery(GridTradeRecord record, DeliveryOrderQryResponse response)
        {
            // EntrustBS '1' counts as a buy and every other value as a sell. Amounts are stored as
            // absolute values while balances keep their sign.
            if (response.EntrustBS == '1')
            {
                record.BuyBusinessAmount += Math.Abs(response.OccurAmount);
                record.BuyBusinessBalance += response.BusinessBalance;
                // Fare grows by the gap between traded value and cash moved. For a buy of value
                // 1000 with OccurBalance -1005, Fare -= -5 adds 5.
                record.Fare -= response.BusinessBalance + response.OccurBalance;
            }
            else
            {
                record.SellBusinessAmount += Math.Abs(response.OccurAmount);
                record.SellBusinessBalance += response.BusinessBalance;
                // For a sell of value 2000 with OccurBalance 1994, Fare grows by 6.
                record.Fare += response.BusinessBalance - response.OccurBalance;
            }
        }

        /// <summary>
        /// 计算历史收益
        /// </summary>
        /// <param name="record"></param>
        /// <param name="user"></param>
        /// <param name="multiper"></param>
        /// <returns></returns>
        private bool UpdateHisProfit(ref GridTradeRecord record, IUser user, int multiper)
        {
            var profitRecords = new List<GridTradeRecord>();
            // Both range bounds are yyyyMMdd values times 10000. The range runs from the settled
            // day to the day before the account's current trading day.
            var date = record.InitDate * 10000L;
            DateTime.TryParseExact(user.InitDate.ToString(), "yyyyMMdd", null, DateTimeStyles.None, out DateTime tmpDate);
            var beginDate = int.Parse(tmpDate.AddDays(-1D).ToString("yyyyMMdd")) * 10000L;
            var klineData = QuoteHelper.GetKlineByRange(record.TradeCode, record.MarketCode, date, beginDate, KLinePeriod.Day, RightRecoveryMode.Backward);
            if (klineData == null)
            {
                LogPlugin.AddLog($"查询K线数据失败,对应代码：{record.TradeCode}", HSLogLevel.Warn);
                return false;
            }
            var klineFirst = klineData.FirstOrDefault();
            // An empty kline list means there was no trading day in the range. This returns false,
            // so the caller keeps the plan's history and counters and no CSV row is written.
            if (klineFirst == null) return false; // 无交易日
            // The first bar must be the settled day itself; otherwise nothing is computed and the
            // caller keeps the old history.
            if (klineFirst.Date != record.InitDate)
            {
                // 无交易日合约
                LogPlugin.AddLog($"合约{record.TradeCode},查询K线数据失败,开始时间：{date}, 结束时间：{beginDate}, 返回交易日期为：{klineFirst.Date}, today:{InitDate}", HSLogLevel.Warn);
                return false;
            }
            // For example, an end hold of 700 with multiplier 1 and a close of 10.5 is worth 7350.
            record.EndHoldBalance = (double)record.EndHoldAmount * multiper * (double)klineFirst.ClosePrice;
            // Profit is sells minus buys plus the change in hold value minus fees: 5000 - 2000 +
            // 7350 - 10000 - 6 = 344.
            record.Profit = (record.SellBusinessBalance - record.BuyBusinessBalance + record.EndHoldBalance - record.BeginHoldBalance - record.Fare);
            record.HisProfit += record.Profit;
            profitRecords.Add(record);
            // Each later bar is a day with no trades for the plan, so profit comes only from the
            // unchanged hold being revalued at that day's close.
            for (int i = 1; i < klineData.Count; i++)
            {
                // 无交易记录,根据网格盈利
                klineFirst = klineData[i];
                var profitRecord = new GridTradeRecord();
                profitRecord.TradeId = record.TradeId;
                profitRecord.ExchangeType = record.ExchangeType;
                profitRecord.MarketCode = record.MarketCode;
                profitRecord.TradeCode = record.TradeCode;
                profitRecord.InitDate = klineFirst.Date;
                profitRecord.BeginHoldAmount = record.EndHoldAmount;
                profitRecord.EndHoldAmount = profitRecord.BeginHoldAmount;
                profitRecord.BeginHoldBalance = record.EndHoldBalance;
                profitRecord.EndHoldBalance = (double)profitRecord.EndHoldAmount * multiper * (double)klineFirst.ClosePrice;
                profitRecord.Profit = profitRecord.EndHoldBalance - profitRecord.BeginHoldBalance;
                profitRecord.HisProfit = record.HisProfit + profitRecord.Profit;
                profitRecords.Add(profitRecord);
                // The ref parameter now points at this day's row, so the next day starts from it
                // and the caller ends with the last day's values.
                record = profitRecord;
            }

            var csvConfig = new CsvConfiguration(CultureInfo.InvariantCulture);
            // One CSV per plan, appended across days.
            var path = $"logs/fund/{user.FundAccount}/gridtradeplus/{user.AssetProp}{record.TradeId}.csv";
            if (File.Exists(path))
            {
                // The header row is written only when the file is created, so appended rows follow
                // the existing header.
                csvConfig.HasHeaderRecord = false;
            }
            using (var stream = File.Open(path, FileMode.Append))
            using (var writer = new StreamWriter(stream))
            using (var csv = new CsvWriter(writer, csvConfig))
            {
                csv.WriteRecords(profitRecords);
            }

            return true;
        }
    }
}
