/*
 * Tracks one fund account's intraday trading by querying capital, positions, entrusts and deals
 * through abstract broker calls that a subclass supplies, and turning them into per-stock income
 * rows, a summary and bound lists. Orders pass through Entrust, which checks the day's quota,
 * freezes the amount in FrozenDict, sends a single or split order, then records the returned
 * entrust numbers in EntrustNoList and on disk. Update messages and config changes run
 * RefreshEntrustInfos and RefreshDealInfos, which release matched freezes, allocate fees and feed
 * DayTradeIncomeInfo objects cached per stock and exchange. A background loop applies quote
 * snapshots to those same objects. Locker guards the entrust list, freezes and positions,
 * IncomeInfosLocker guards the deal cache and income rows, and where both are held Locker is taken
 * first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Core;
using QUABERIX.Common.Models;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Subclasses supply FundAccount, NodeType and the broker calls in the interface region; this
    /// base keeps every cache and does the bookkeeping around those calls.
    /// </summary>
    public abstract class DayTradeService : BindableBase
    {
        #region 配置项
        /// <summary>
        /// Passed to TradeHelper.GetSplitAmountList when Entrust splits an order.
        /// </summary>
        public virtual NodeType NodeType { get; }

        /// <summary>
        /// Filters incoming update messages and names the folders where entrust numbers are saved;
        /// InitEntrustNoList reads it during base construction, so an override runs before the
        /// derived constructor body has run.
        /// </summary>
        protected virtual string FundAccount { get; }

        /// <summary>
        /// {0} is replaced by FundAccount; SaveEntrustNo writes one item per recorded entrust
        /// number under a key holding the current date as yyyyMMdd.
        /// </summary>
        public const string DAYTRADE_ENTRUST_DATA_ALL_PATH = @"Data\{0}\DayTradeEntrustDataAll.xml";

        /// <summary>
        /// When an override returns false, CheckEntrust skips the position refresh and the quota
        /// and ratio checks and only freezes the amount.
        /// </summary>
        protected virtual bool CheckHodiernalQuota { get { return true; } }

        /// <summary>
        /// Read from settings on each access, so a changed setting applies to the next Entrust
        /// call.
        /// </summary>
        protected bool LimitAutoSplit { get { return SettingService.Read<bool>("SystemSetting/DayTradeLimitAutoSplit"); } }

        /// <summary>
        /// Quota distribution forces this on whatever the setting says.
        /// </summary>
        protected bool OnlyQueryDayTrade { get { return QuotaDistributionService.EnableQuotaDistribution || SettingService.Read<bool>("SystemSetting/DayTradeOnlyQueryDayTrade"); } }

        protected bool DisableNewBuyStock { get { return SettingService.Read<bool>("SystemSetting/DayTradeDisableNewBuyStock"); } }

        protected Predicate<PositionQryResponse> PositionFilter
        {
            get
            {
                return e =>
                {
                    // Both tests are substring matches on the literal sets, so a single listed
                    // stock type on exchange 1 or 2 passes, and so does an empty value.
                    var r = "0cegTYpq".Contains(e.StockType) && "12".Contains(e.ExchangeType);
                    // With the setting on, a position is kept only if its type is T or Y or it
                    // still holds shares; for example a type 0 position with HoldAmount 0 is
                    // dropped.
                    if (DisableNewBuyStock)
                        r = r && ("TY".Contains(e.StockType) || e.HoldAmount > 0);
                    return r;
                };
            }
        }

        protected Predicate<IEntrustQryResponse> EntrustFilter
        {
            get
            {
                return e =>
                {
                    // Same shape as DealFilter, except that entrusts are tested on EntrustType
                    // where deals use RealType.
                    var r = "069".Contains(e.EntrustType) && e.EntrustProp == "0" && "12".Contains(e.ExchangeType);
                    // Limiting to EntrustNoList confines the view to orders placed through Entrust
                    // or taken in by SupplementEntrust.
                    if (OnlyQueryDayTrade)
                        r = r && EntrustNoList.Contains(e.EntrustNo);
                    return r;
                };
            }
        }

        protected Predicate<IDealQryResponse> DealFilter
        {
            get
            {
                return e =>
                {
                    var r = "069".Contains(e.RealType) && e.EntrustProp == "0" && "12".Contains(e.ExchangeType);
                    if (OnlyQueryDayTrade)
                        r = r && EntrustNoList.Contains(e.EntrustNo);
                    return r;
                };

            }
        }
        #endregion

        #region 接口实现
        /// <summary>
        /// QueryCapitalInfo and QueryPositionInfos await their Reply call and then read the
        /// matching Get method to rebuild the bound data; RefreshEntrustInfos, RefreshDealInfos and
        /// HandleEntrusted read the Get methods directly.
        /// </summary>
        protected abstract Task<Reply<InputConfirmResponse>> CheckStockCodeReply(string stockCode, string exchangeType);

        protected abstract Task<Reply<EnableBuyQryResponse>> EnableBuyQueryReply(string stockCode, string exchangeType, double entrustPrice);

        protected abstract Task<int?> GetSellEnableAmountReply(InputConfirmResponse inputConfirmResponse, double entrustPrice);

        protected abstract Task<Reply> QueryCapitalInfoReply();

        protected abstract Task<Reply> QueryPositionInfosReply();

        protected abstract Task<Reply> QueryDealInfosReply();

        protected abstract Task<Reply> QueryEntrustInfosReply();

        /// <summary>
        /// Entrust looks for Reply&lt;EntrustResponse&gt; to pick up the entrust number; if an
        /// implementation returns a plain Reply, no number is saved and the freeze stays without
        /// one.
        /// </summary>
        protected abstract Task<Reply> EntrustReply(string stockCode, string exchangeType, double entrustPrice, int entrustAmount, char entrustBS);

        /// <summary>
        /// Entrust reads SuccessNum, FailNum and each response's EntrustNo and EntrustAmount,
        /// treating a response with an empty EntrustNo as failed.
        /// </summary>
        protected abstract Task<Reply<BatchEntrustResponse>> BatchEntrustReply(string stockCode, string exchangeType, double entrustPrice, List<int> entrustAmountList, char entrustBS);

        protected abstract Task<Reply<BatchWithdrawResponse>> BatchWithdrawReply(List<IEntrustQryResponse> entrustInfos);

        protected abstract CapitalQryResponse GetCapitalInfo();

        protected abstract List<PositionQryResponse> GetPositionInfos();

        protected abstract List<IDealQryResponse> GetDealInfos();

        protected abstract List<IEntrustQryResponse> GetEntrustInfos();

        protected abstract List<IEntrustQryResponse> GetAllEntrustInfos();
        #endregion

        #region 数据模型
        /// <summary>
        /// Replaced from GetCapitalInfo by RefreshCaptionInfo, which QueryCapitalInfo,
        /// HandleEntrusted and timing messages reach.
        /// </summary>
        public CapitalQryResponse CapitalInfo
        {
            get { return GetValue(() => CapitalInfo); }
            set { SetValue(() => CapitalInfo, value); }
        }

        /// <summary>
        /// Rebuilt under Locker from positions or quota infos; its stocks drive
        /// RefreshHodiernalQuota.
        /// </summary>
        public ObservableCollection<DayTradeStockInfo> PositionStockInfos
        {
            get { return GetValue(() => PositionStockInfos); }
            set { SetValue(() => PositionStockInfos, value); }
        }

        /// <summary>
        /// Rows are added by GetIncomeInfo with add set; the same objects live in IncomeInfosDict,
        /// so snapshot, deal and entrust updates reach the displayed rows directly.
        /// </summary>
        public ObservableCollection<DayTradeIncomeInfo> IncomeInfos
        {
            get { return GetValue(() => IncomeInfos); }
            set { SetValue(() => IncomeInfos, value); }
        }

        /// <summary>
        /// Totals over IncomeInfos, recomputed by RefreshIncomeSummaryInfo.
        /// </summary>
        public DayTradeIncomeSummaryInfo IncomeSummaryInfo
        {
            get { return GetValue(() => IncomeSummaryInfo); }
            set { SetValue(() => IncomeSummaryInfo, value); }
        }

        /// <summary>
        /// RefreshDealInfos assigns a new sorted collection here rather than adding to the existing
        /// one.
        /// </summary>
        public ObservableCollection<IDealQryResponse> DealInfos
        {
            get { return GetValue(() => DealInfos); }
            set { SetValue(() => DealInfos, value); }
        }

        /// <summary>
        /// Replaced wholesale with the result of GetEntrustInfos by RefreshEntrustInfos.
        /// </summary>
        public ObservableCollection<IEntrustQryResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }
        #endregion

        #region 数据缓存
        /// <summary>
        /// Guards EntrustNoList, FrozenDict and PositionStockInfos; CheckEntrust holds it across
        /// the checks and the freeze so they happen as one step.
        /// </summary>
        private readonly object Locker = new object();
        /// <summary>
        /// Guards DealInfosDict, IncomeInfos and the summary; GetIncomeInfo takes it as well, and
        /// C# locks are re-entrant, so calls nested under it re-enter it.
        /// </summary>
        private readonly object IncomeInfosLocker = new object();
        /// <summary>
        /// Serialises the background file writes started by SaveEntrustNo.
        /// </summary>
        private readonly object SaveLocker = new object();
        /// <summary>
        /// The entrust and deal refreshes run only through these two helpers, never by calling the
        /// Refresh methods directly.
        /// </summary>
        private LockActionHelper EntrustInfosRefreshAction { get; set; }
        private LockActionHelper DealInfosRefreshAction { get; set; }
        // 本地委托
        private List<string> EntrustNoList = new List<string>();
        // 成交缓存(成交回报需要匹配委托，所以存为Dict)
        private Dictionary<string, IDealQryResponse> DealInfosDict = new Dictionary<string, IDealQryResponse>();
        // 委托冻结缓存
        private Dictionary<int, DayTradeEntrustingFrozenInfo> FrozenDict = new Dictionary<int, DayTradeEntrustingFrozenInfo>();
        // 委托/成交缓存
        private ConcurrentDictionary<string, DayTradeIncomeInfo> IncomeInfosDict = new ConcurrentDictionary<string, DayTradeIncomeInfo>();
        // 快照队列
        private BlockingCollection<QuoteSnapshot> QuoteSnapshotReturns = new BlockingCollection<QuoteSnapshot>();
        // 订阅快照的Keys
        private List<QuoteCode> SortKeys = new List<QuoteCode>();
        #endregion

        /// <summary>
        /// Collections exist before InitEntrustNoList and the helpers use them, and the snapshot
        /// consumer starts before the OnPublished handler is attached, so snapshots queue from the
        /// start and are drained in arrival order.
        /// </summary>
        public DayTradeService()
        {
            PositionStockInfos = new ObservableCollection<DayTradeStockInfo>();
            DealInfos = new ObservableCollection<IDealQryResponse>();
            EntrustInfos = new ObservableCollection<IEntrustQryResponse>();
            IncomeInfos = new ObservableCollection<DayTradeIncomeInfo>();
            IncomeSummaryInfo = new DayTradeIncomeSummaryInfo();
            InitEntrustNoList();
            EntrustInfosRefreshAction = new LockActionHelper(RefreshEntrustInfos);
            DealInfosRefreshAction = new LockActionHelper(RefreshDealInfos);
            HandleQuoteSnapshotCocurrent();
            // 接收快照数据
            QuaberixContext.QuoteAdapter.OnPublished += (s, e) => QuoteSnapshotReturns.Add(e);
        }

        #region 事件
        // 日切 清除委托过滤
        public void HandleInitDate()
        {
            try
            {
                lock (Locker)
                {
                    // The clear is in memory only; the JSON and XML files are rewritten from the
                    // list on the next SaveEntrustNo.
                    EntrustNoList.Clear();
                    FrozenDict.Clear();
                }
                // Called after the lock is released because the query tasks take Locker again on
                // other threads while this thread waits for them.
                Refresh();
            }
            catch (Exception ex)
            {
                ex.LogException("日内日切");
            }
        }

        public void Refresh()
        {
            try
            {
                // Runs the four queries in parallel and blocks the caller until all finish;
                // WaitAll still waits for every task and then raises any failure as an
                // AggregateException, which is logged.
                Task.WaitAll(Task.Run(async () =>
                {
                    await QueryCapitalInfo();
                }), Task.Run(async () =>
                {
                    await QueryDealInfos();
                }), Task.Run(async () =>
                {
                    await QueryEntrustInfos();
                }), Task.Run(async () =>
                {
                    // In quota mode the position list comes from the quota service instead of a
                    // broker query.
                    if (QuotaDistributionService.EnableQuotaDistribution)
                    {
                        RefreshQuotaInfos();
                    }
                    else
                    {
                        await QueryPositionInfos();
                    }
                }));
            }
            catch (Exception ex)
            {
                ex.LogException("日内刷新");
            }
        }

        public virtual void HandleConfigChanged(string configName)
        {
            // A fare setting affects only the deal side, so only deals are refreshed.
            if (configName == "SystemSetting/TradeFareRate")
            {
                DealInfosRefreshAction.Do();
            }
            else if (configName == "SystemSetting/DayTradeOnlyQueryDayTrade")
            {
                // Both this setting and the T0 stock list trigger a refresh of deals and entrusts.
                DealInfosRefreshAction.Do();
                EntrustInfosRefreshAction.Do();
            }
            else if (configName == "SystemSetting/DayTradeDisableNewBuyStock")
            {
                // Rebuilds the position list and the quotas derived from it.
                RefreshPositionInfos();
            }
            else if (configName == "SystemSetting/DayTradeT0Stocks")
            {
                DealInfosRefreshAction.Do();
                EntrustInfosRefreshAction.Do();
            }
        }

        public void HandleDealInfoUpdateMessage(DealInfoUpdateMessage msg)
        {
            // Messages for other fund accounts are ignored.
            if (msg.FundAccount != FundAccount)
            {
                return;
            }
            // A new deal can also change an entrust's status, so both refreshes run.
            DealInfosRefreshAction.Do();
            EntrustInfosRefreshAction.Do();
        }

        public void HandleEntrustInfoUpdateMessage(EntrustInfoUpdateMessage msg)
        {
            if (msg.FundAccount != FundAccount)
            {
                return;
            }
            EntrustInfosRefreshAction.Do();
        }

        public void HandleTimingUpdateMessage(TimingUpdateMessage msg)
        {
            if (msg.FundAccount == FundAccount)
            {
                // Capital is re-read from GetCapitalInfo without a new query.
                RefreshCaptionInfo();
                // Positions are reloaded only while the list is empty, and never in quota mode,
                // where RefreshQuotaInfos fills it.
                if (!QuotaDistributionService.EnableQuotaDistribution && PositionStockInfos.Count == 0)
                {
                    RefreshPositionInfos();
                }
            }
        }
        #endregion

        #region 查询
        /// <summary>
        /// 获取股票持仓收益信息
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <returns></returns>
        public DayTradeIncomeInfo GetStockIncomeInfo(string stockCode, string exchangeType)
        {
            // Passes add as false, so a lookup does not show a row or subscribe to quotes, though
            // it does create a cached entry for an unknown stock.
            return GetIncomeInfo(stockCode, exchangeType, false);
        }

        /// <summary>
        /// 获取股票委托信息
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <returns></returns>
        public List<IEntrustQryResponse> GetStockEntrustInfos(string stockCode, string exchangeType)
        {
            // Entries with an empty exchange type match any exchange.
            return EntrustInfos.Where(i => i.StockCode == stockCode && (i.ExchangeType == exchangeType || string.IsNullOrEmpty(i.ExchangeType))).ToList();
        }

        /// <summary>
        /// 获取股票成交信息
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <returns></returns>
        public List<IDealQryResponse> GetStockDealInfos(string stockCode, string exchangeType)
        {
            // Read under IncomeInfosLocker because RefreshDealInfos clears and adds to
            // DealInfosDict under that lock.
            lock (IncomeInfosLocker)
            {
                return DealInfosDict.Values.Where(i => i.StockCode == stockCode && i.ExchangeType == exchangeType).ToList();
            }
        }

        public List<IEntrustQryResponse> GetOmissiveEntrustInfos()
        {
            var quotaInfos = QuotaDistributionService.GetTraderQuotaInfos();
            // With no quota infos there is no stock to match, so an empty list is returned.
            if (quotaInfos == null || quotaInfos.Count == 0)
                return new List<IEntrustQryResponse>();
            // Keeps entrusts on stocks that have a quota but whose numbers are not yet in
            // EntrustNoList; SupplementEntrust is how such numbers get taken in.
            return GetAllEntrustInfos()
                .FindAll(s => quotaInfos.FirstOrDefault(i => i.StockCode == s.StockCode && i.ExchangeType == s.ExchangeType) != null)
                .FindAll(s => !EntrustNoList.Contains(s.EntrustNo));
        }

        public void SupplementEntrust(List<string> entrustNoList)
        {
            // Recording the numbers first lets the OnlyQueryDayTrade filters admit them in the
            // refreshes that follow.
            SaveEntrustNo(entrustNoList);
            EntrustInfosRefreshAction.Do();
            DealInfosRefreshAction.Do();
        }

        public void RefreshQuotaInfos()
        {
            lock (Locker)
            {
                PositionStockInfos.Clear();
                foreach (var item in QuotaDistributionService.GetTraderQuotaInfos())
                {
                    PositionStockInfos.Add(DayTradeStockInfo.CreateDayTradeStockInfo(item));
                }
            }
            // add is true here, so every quota stock gets an income row and a snapshot
            // subscription even before it has any deal.
            RefreshHodiernalQuota(PositionStockInfos.ToList(), true);
        }
        #endregion

        #region 导出
        public void ExportIncomeInfos()
        {
            // Runs off the caller's thread; both refreshes are requested before IncomeInfos is
            // copied for export.
            Task.Run(() =>
            {
                DealInfosRefreshAction.Do();
                EntrustInfosRefreshAction.Do();
                var businessDate = DateTime.Now.ToString("yyyyMMdd");
                QuotaDistributionService.ExportIncomeInfos(IncomeInfos.ToList(), businessDate, true);
            });
        }
        #endregion

        #region 校验
        public async Task<Reply<InputConfirmResponse>> CheckStockCode(string stockCode, string exchangeType)
        {
            var reply = await CheckStockCodeReply(stockCode, exchangeType);
            if (!reply.HasError)
            {
                var stockType = reply.Response.StockType;
                // Same accepted set as PositionFilter; the broker reply is kept but marked with an
                // error, so callers get the data and the refusal together.
                if (!"0cegTYpq".Contains(stockType))
                {
                    reply.SetError("不支持此代码！");
                }
            }
            return reply;
        }
        #endregion

        #region 交易
        public async Task<Reply<EnableBuyQryResponse>> EnableBuyQuery(string stockCode, string exchangeType, double entrustPrice)
        {
            return await EnableBuyQueryReply(stockCode, exchangeType, entrustPrice);
        }

        public async Task<int?> GetSellEnableAmount(InputConfirmResponse inputConfirmResponse, double entrustPrice)
        {
            return await GetSellEnableAmountReply(inputConfirmResponse, entrustPrice);
        }

        /// <summary>
        /// 刷新资金
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryCapitalInfo()
        {
            // Capital is re-read after the query whether or not the reply has an error.
            var reply = await QueryCapitalInfoReply();
            RefreshCaptionInfo();
            return reply;
        }

        /// <summary>
        /// 刷新持仓
        /// </summary>
        public async Task<Reply> QueryPositionInfos()
        {
            // Positions and quotas are rebuilt after the query whether or not the reply has an
            // error.
            var reply = await QueryPositionInfosReply();
            RefreshPositionInfos();
            return reply;
        }

        /// <summary>
        /// 刷新成交
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryDealInfos()
        {
            // Does not rebuild DealInfos; that happens in RefreshDealInfos through
            // DealInfosRefreshAction.
            return await QueryDealInfosReply();
        }

        /// <summary>
        /// 刷新委托
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryEntrustInfos()
        {
            // Does not rebuild EntrustInfos; that happens in RefreshEntrustInfos through
            // EntrustInfosRefreshAction.
            return await QueryEntrustInfosReply();
        }

        /// <summary>
        /// 委托
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <param name="entrustPrice"></param>
        /// <param name="entrustAmount"></param>
        /// <param name="entrustBS"></param>
        /// <param name="stockType"></param>
        /// <returns></returns>
        public async Task<Reply> Entrust(string stockCode, string exchangeType, double entrustPrice, int entrustAmount, char entrustBS, string stockType)
        {
            // key identifies the freeze made by CheckEntrust; on an error reply the whole amount
            // is released, and on success the freeze is tied to the first entrust number.
            int key;
            try
            {
                // 委托校验
                key = CheckEntrust(stockCode, exchangeType, entrustPrice, entrustAmount, entrustBS, stockType);
            }
            catch (Exception ex)
            {
                // A check that throws does so before any freeze is made, so nothing is released
                // here; the message becomes a -1 error reply.
                UcfContext.LogDebug(string.Format("委托校验报错：{0}", ex.Message), null);
                return new Reply(-1, ex.Message);
            }

            Reply reply = null;

            // 批量拆分下单
            if (LimitAutoSplit)
            {
                // One amount per child order; with one or zero entries the single-order path below
                // is taken.
                var splitAmountList = TradeHelper.GetSplitAmountList(SplitTypeEnum.NoSplit, SplitModeEnum.SecuSplit, stockType, exchangeType, "0", entrustAmount, true, NodeType);
                if (splitAmountList.Count > 1)
                {
                    var splitTopLimit = SettingService.Read<int>("SystemSetting/SplitTopLimit");
                    // Example: with SplitTopLimit 5, an order split into 7 amounts gets an error
                    // reply without being sent, and the error branch below releases its freeze.
                    if (splitAmountList.Count > splitTopLimit)
                    {
                        reply = new Reply();
                        reply.SetError("拆单笔数大于拆单笔数上限，请重新设置拆单策略！");
                    }
                    else
                    {
                        reply = await BatchEntrustReply(stockCode, exchangeType, entrustPrice, splitAmountList, entrustBS);
                    }
                }
            }

            // Reached when auto-split is off, the amount needed no splitting, or only one piece
            // resulted.
            if (reply == null)
            {
                reply = await EntrustReply(stockCode, exchangeType, entrustPrice, entrustAmount, entrustBS);
            }

            if (reply.HasError)
            {
                // No entrust number is set yet, so UnfrozenEntrusting removes the freeze entirely.
                UnfrozenEntrusting(key, entrustAmount);
                return reply;
            }

            var entrustNoList = new List<string>();
            if (reply is Reply<BatchEntrustResponse> batchEntrustReply)
            {
                if (batchEntrustReply.Response.SuccessNum > 0)
                {
                    // Only the first number is tied to the freeze; RefreshEntrustInfos drops the
                    // freeze once that number appears in the queried entrusts.
                    entrustNoList = batchEntrustReply.Response.Responses.Where(s => !string.IsNullOrEmpty(s.EntrustNo)).Select(s => s.EntrustNo).ToList();
                    // 保存订单编号
                    SaveEntrustNo(entrustNoList);
                    // 记录冻结对应的订单编号
                    SetFrozenEntrustingNo(key, entrustNoList[0]);
                }
                // Example: 1000 split into 400, 300 and 300 with one 300 failing leaves the freeze
                // at 700 under the first number and releases 300 on the income row; when nothing
                // succeeded the freeze has no number, so it is removed and the row is released by
                // the failed total.
                if (batchEntrustReply.Response.FailNum > 0)
                {
                    var entrustAmountFail = batchEntrustReply.Response.Responses.Where(s => string.IsNullOrEmpty(s.EntrustNo)).Sum(s => s.EntrustAmount);
                    // 解冻
                    UnfrozenEntrusting(key, entrustAmountFail);
                }
            }
            else if (reply is Reply<EntrustResponse> entrustReply)
            {
                var entrustNo = entrustReply.Response.EntrustNo;
                entrustNoList.Add(entrustNo);
                // 保存订单编号
                SaveEntrustNo(entrustNoList);
                // 记录冻结对应的订单编号
                SetFrozenEntrustingNo(key, entrustNo);
            }
            // 发送消息
            HandleEntrusted(entrustNoList);
            return reply;
        }

        /// <summary>
        /// 批量撤单
        /// </summary>
        /// <param name="entrustInfos"></param>
        /// <returns></returns>
        public async Task<Reply<BatchWithdrawResponse>> BatchWithdraw(List<IEntrustQryResponse> entrustInfos)
        {
            return await BatchWithdrawReply(entrustInfos);
        }

        #endregion

        #region 快照
        private void HandleQuoteSnapshotCocurrent()
        {
            // The loop blocks in GetConsumingEnumerable until snapshots arrive and handles them
            // one at a time on this single task.
            Task.Factory.StartNew(() =>
            {
                foreach (var quoteSnapshot in QuoteSnapshotReturns.GetConsumingEnumerable())
                {
                    var stockCode = quoteSnapshot.ProdCode;
                    var exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(quoteSnapshot.MarketCode);
                    // add is false, so a snapshot never adds a row; it updates a shown row only if
                    // that stock was added earlier.
                    GetIncomeInfo(stockCode, exchangeType, false).HandleSnapshot(quoteSnapshot);
                    // Recomputed per snapshot so the totals follow market prices.
                    RefreshIncomeSummaryInfo();
                }
            });
        }
        #endregion

        #region 刷新数据
        private void RefreshCaptionInfo()
        {
            CapitalInfo = GetCapitalInfo();
        }

        private void RefreshPositionInfos()
        {
            // The list is rebuilt under Locker; quotas are then applied from a copy taken after
            // the lock is released.
            lock (Locker)
            {
                PositionStockInfos.Clear();
                foreach (var item in GetPositionInfos())
                {
                    PositionStockInfos.Add(DayTradeStockInfo.CreateDayTradeStockInfo(item));
                }
            }
            // add stays false, so in position mode a row appears only once the stock has a deal,
            // not merely because it is held.
            RefreshHodiernalQuota(PositionStockInfos.ToList());
        }

        private void RefreshDealInfos()
        {
            var items = GetDealInfos();
            // 日切或者数据回清
            if (DealInfosDict.Count > items.Count)
            {
                // Fewer deals than cached is taken as a reset of the source; everything built from
                // earlier deals is cleared before the new list is applied.
                DealInfos.Clear();
                lock (IncomeInfosLocker)
                {
                    DealInfosDict.Clear();
                    // 清理缓存
                    foreach (var pair in IncomeInfosDict)
                    {
                        // Resets every cached income object, including ones that are not shown.
                        pair.Value.ClearData();
                    }
                    if (QuotaDistributionService.EnableQuotaDistribution)
                    {
                        // In quota mode, rows that still have a quota stay visible with cleared
                        // data; the rest are removed.
                        IncomeInfos.Remove(i => i.HodiernalQuota == 0);
                    }
                    else
                    {
                        IncomeInfos.Clear();
                    }
                    RefreshIncomeSummaryInfo();
                }
            }

            // Only deals whose BusinessId is not cached are processed, so cached deals keep the
            // fare they were given on arrival.
            var insertItems = items.Where(i => !DealInfosDict.ContainsKey(i.BusinessId)).ToList();

            // Nothing new, so the display and the deal notification are left as they are.
            if (insertItems.Count == 0)
                return;

            // 根据委托编号和买卖方向进行，分组计算费
            var comparer = new IntComparer();
            // A group is one entrust number on one stock, exchange and direction, ordered with
            // IntComparer, so a fee is computed per order across all its fills.
            var entrustNoGroups = insertItems.OrderBy(s => s.EntrustNo, comparer).ThenBy(s => s.BusinessId, comparer).GroupBy(i => new { i.StockCode, i.ExchangeType, i.EntrustBS, i.EntrustNo });
            lock (IncomeInfosLocker)
            {
                foreach (var group in entrustNoGroups)
                {
                    var businessBalance = group.Sum(g => g.BusinessBalance);
                    var totalBusinessBalance = businessBalance;
                    var totalBusinessFare = 0d;

                    // Earlier fills under the same entrust number already carry part of the fee,
                    // so their balance and fare are folded in and the fee is taken on the
                    // cumulative balance.
                    var dealInfoGroupInfos = DealInfosDict.Values.Where(i => i.EntrustNo == group.Key.EntrustNo).ToList();
                    if (dealInfoGroupInfos.Count > 0)
                    {
                        totalBusinessBalance += dealInfoGroupInfos.Sum(i => i.BusinessBalance);
                        totalBusinessFare = dealInfoGroupInfos.Sum(i => i.BusinessFare);
                    }
                    // 总费
                    var totalBusinessFareByCalculation = DayTradeHelper.CalculBusinessFare(group.Key.StockCode, group.Key.ExchangeType, group.Key.EntrustBS, totalBusinessBalance);
                    // 当前费
                    var businessFare = Math.Max(totalBusinessFareByCalculation - totalBusinessFare, 0);
                    // 分配费
                    foreach (var item in group)
                    {
                        // Shared in proportion to balance: 4.5 × 6000 / 10000 = 2.7 for the first
                        // fill and 1.8 for the 4000 fill.
                        item.BusinessFare = businessFare * item.BusinessBalance / businessBalance;
                        // 加入缓存
                        DealInfosDict.Add(item.BusinessId, item);
                    }
                    // 更新个股成交信息
                    GetIncomeInfo(group.Key.StockCode, group.Key.ExchangeType, true).HandleDealInfos(group.ToList());
                }
                RefreshIncomeSummaryInfo();
            }
            // 排序显示成交信息
            DealInfos = new ObservableCollection<IDealQryResponse>(DealInfosDict.Values.OrderByDescending(i => i.EntrustNo, comparer).ThenByDescending(i => i.BusinessId, comparer));
            // 成交通知
            DayTradeHelper.DealInfosRefresh?.Invoke();
        }

        private void RefreshEntrustInfos()
        {
            var items = GetEntrustInfos();
            lock (Locker)
            {
                // A freeze is dropped once its entrust number shows up in the queried entrusts;
                // freezes still waiting for a number stay.
                foreach (var pair in FrozenDict.ToList().Where(i => !string.IsNullOrEmpty(i.Value.EntrustNo)))
                {
                    var entrustNo = pair.Value.EntrustNo;
                    if (!string.IsNullOrEmpty(entrustNo) && items.FirstOrDefault(e => e.EntrustNo == entrustNo) != null)
                    {
                        FrozenDict.Remove(pair.Key);
                    }
                }

                // 冻结
                var entrustNoGroups = items.GroupBy(e => new { e.StockCode, e.ExchangeType });
                // Only stocks that have entrusts in this query get their frozen totals passed on.
                foreach (var group in entrustNoGroups)
                {
                    var frozenInfos = FrozenDict.Where(i => i.Value.StockCode == group.Key.StockCode && i.Value.ExchangeType == group.Key.ExchangeType);
                    // '1' sums go to the buy side and '2' sums to the sell side, matching
                    // CheckEntrust's use of '1' for HodiernalEnableBuyAmount.
                    var frozenBuyAmount = frozenInfos.Where(i => i.Value.EntrustBS == '1').Sum(i => i.Value.EntrustAmount);
                    var frozenSellAmount = frozenInfos.Where(i => i.Value.EntrustBS == '2').Sum(i => i.Value.EntrustAmount);
                    GetIncomeInfo(group.Key.StockCode, group.Key.ExchangeType).HandleEntrustInfos(group.ToList(), frozenBuyAmount, frozenSellAmount);
                }
            }
            // 刷新委托列表
            EntrustInfos = new ObservableCollection<IEntrustQryResponse>(items);
            // 委托回报
            DayTradeHelper.EntrustInfosRefresh?.Invoke();
        }
        #endregion

        #region 记录委托编号
        private void InitEntrustNoList()
        {
            // The path depends on FundAccount, which is read here during base construction.
            var entrustNoList = DataHelper.LoadUserJsonData<List<string>>($@"Data\{FundAccount}\{"EntrustData"}\{"DayTrade"}.json");
            if (entrustNoList != null)
            {
                // When nothing is loaded the field keeps its empty initial list.
                EntrustNoList = entrustNoList; 
            }
            // 仅限额版，加载下单机缓存的文件
            if (QuotaDistributionService.EnableQuotaDistribution && QuotaDistributionService.EnableFtp)
            {
                // Local numbers missing from the quota service's copy are merged back; for example
                // local a, b, c against loaded b gives b, a, c, and SaveEntrustNo writes it to
                // both stores.
                var originEntrustNoList = EntrustNoList;
                // 加载上次缓存
                EntrustNoList = QuotaDistributionService.LoadEntrustNoList();
                // 过滤出新增的订单编号
                var addedEntrustNoList = originEntrustNoList.Where(i => !EntrustNoList.Contains(i)).ToList();
                if (addedEntrustNoList.Count > 0)
                {
                    SaveEntrustNo(addedEntrustNoList);
                }
            }
        }

        private void SaveEntrustNo(List<string> entrustNoList)
        {
            lock (Locker)
            {
                // The in-memory list changes at once, so the filters see new numbers immediately,
                // while the files are written later.
                EntrustNoList.AddRange(entrustNoList);
            }
            Task.Run(() =>
            {
                // Saves run one at a time, each writing the list as it is then, so an earlier save
                // never overwrites a later one.
                lock (SaveLocker)
                {
                    List<string> snapshot;
                    lock (Locker)
                    {
                        // A copy taken under Locker so that the writes do not race with later
                        // AddRange calls.
                        snapshot = EntrustNoList.ToList();
                    }
                    DataHelper.SaveUserJsonData($@"Data\{FundAccount}\{"EntrustData"}\{"DayTrade"}.json", snapshot);
                    if (QuotaDistributionService.EnableQuotaDistribution && QuotaDistributionService.EnableFtp)
                    {
                        QuotaDistributionService.SaveEntrustNoList(snapshot);
                    }

                    // 详细委托列表
                    string path = string.Format(DAYTRADE_ENTRUST_DATA_ALL_PATH, FundAccount);
                    Config config = Config.Open(path);
                    // The item keyed by today's date is cleared and refilled with the whole list,
                    // so each save replaces that day's entries rather than appending.
                    ConfigItem item = config[DateTime.Now.ToString("yyyyMMdd")];
                    item.Items.Clear();
                    foreach (var entrustNo in snapshot)
                    {
                        item.Items.Add(new ConfigItem { Key = entrustNo });
                    }
                    // Only failures of config.Save are caught and logged here.
                    try
                    {
                        config.Save(path);
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }
                }
            });
        }
        #endregion

        #region 委托
        private int CheckEntrust(string stockCode, string exchangeType, double entrustPrice, int entrustAmount, char entrustBS, string stockType)
        {
            lock (Locker)
            {
                // Even without checks the amount is still frozen, so Entrust's release and tie-up
                // steps work the same way.
                if (!CheckHodiernalQuota)
                    return FrozenEntrusting(stockCode, exchangeType, entrustBS, entrustAmount);

                // Fetched before the refresh, but it is the same cached object the refresh
                // updates, so the checks below see the reloaded quota.
                var stockInfo = GetIncomeInfo(stockCode, exchangeType);

                // Positions or quotas are reloaded synchronously so the limits reflect the latest
                // data; Locker is simply re-entered.
                if (QuotaDistributionService.EnableQuotaDistribution)
                    RefreshQuotaInfos();
                else
                    RefreshPositionInfos();

                // Without quota distribution, stock type Y and stocks on the T0 list skip the day
                // limit; with it, every order is checked.
                if (QuotaDistributionService.EnableQuotaDistribution || (stockType != "Y" && !DayTradeT0StocksService.IsDayTradeT0Stock(stockCode, exchangeType)))
                {
                    var hodiernalQuota = entrustBS == '1' ? stockInfo.HodiernalEnableBuyAmount : stockInfo.HodiernalEnableSellAmount;
                    // Example: selling 500 with HodiernalEnableSellAmount 300 throws, and Entrust
                    // turns the message into an error reply.
                    if (hodiernalQuota < entrustAmount)
                        throw new Exception($"委托失败：委托数量超过当日可委托数量！\r\n委托数量：{entrustAmount}，当日可委托数量：{hodiernalQuota}");
                }

                if (QuotaDistributionService.EnableQuotaDistribution && entrustBS == '1')
                {
                    // Example: PositionAmount 2000, FrozenBuyAmount 500 and a buy of 1000 give
                    // 3500; with BuyOpenRate 0.5 and HodiernalQuota 6000 the limit is 3000, so the
                    // order is refused.
                    var positionAmount = stockInfo.PositionAmount + stockInfo.FrozenBuyAmount + entrustAmount;
                    // The cast truncates, so 0.5 × 6001 gives 3000.
                    var limitAmount = (int)(stockInfo.BuyOpenRate * stockInfo.HodiernalQuota);
                    if (positionAmount > limitAmount)
                        throw new Exception($"委托失败：买开仓数量超过限制比例！\r\n开仓数量：{positionAmount}，限制数量：{limitAmount}");
                }

                UcfContext.LogDebug($"委托校验，代码：{stockCode}，方向：{entrustBS}，数量：{entrustAmount}，" + $"当日可买：{stockInfo.HodiernalEnableBuyAmount}，当日可卖：{stockInfo.HodiernalEnableSellAmount}", null);
                return FrozenEntrusting(stockCode, exchangeType, entrustBS, entrustAmount);
            }
        }

        /// <summary>
        /// 冻结委托数量
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <param name="entrustBS"></param>
        /// <param name="entrustAmount"></param>
        private int FrozenEntrusting(string stockCode, string exchangeType, char entrustBS, int entrustAmount)
        {
            // Callers hold Locker; the entry starts with no entrust number.
            var entrustingFrozenInfo = new DayTradeEntrustingFrozenInfo
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustBS = entrustBS,
                EntrustAmount = entrustAmount
            };
            var key = DayTradeHelper.NewForzenKey();
            // Dictionary.Add throws on a duplicate key, so each key from NewForzenKey must be new.
            FrozenDict.Add(key, entrustingFrozenInfo);
            // The amount is recorded both in FrozenDict and on the income row; UnfrozenEntrusting
            // reverses both.
            GetIncomeInfo(stockCode, exchangeType).FrozenEntrusting(entrustBS, entrustAmount);
            return key;
        }

        private void SetFrozenEntrustingNo(int key, string entrustNo)
        {
            lock (Locker)
            {
                // The freeze may be gone, for example after HandleInitDate cleared FrozenDict, so
                // a missing key is ignored.
                if (FrozenDict.ContainsKey(key))
                {
                    FrozenDict[key].EntrustNo = entrustNo;
                }
            }
        }

        /// <summary>
        /// 解冻
        /// </summary>
        /// <param name="key"></param>
        /// <param name="amount"></param>
        private void UnfrozenEntrusting(int key, int amount)
        {
            lock (Locker)
            {
                // A missing key releases nothing on the income row either.
                if (FrozenDict.ContainsKey(key))
                {
                    var info = FrozenDict[key];

                    // 存在单号减少冻结数量，否则移除冻结
                    if (!string.IsNullOrEmpty(info.EntrustNo))
                    {
                        // With a number the order is at least partly live, so the entry stays and
                        // shrinks instead of being removed.
                        info.EntrustAmount -= amount;
                    }
                    else
                    {
                        FrozenDict.Remove(key);
                    }
                    GetIncomeInfo(info.StockCode, info.ExchangeType).UnfrozenEntrusting(info.EntrustBS, amount);
                }
            }
        }

        private void HandleEntrusted(List<string> entrustNoList)
        {
            if (entrustNoList.Count > 0)
                Task.Run(async () =>
                {
                    // Runs in the background: it finds the just-placed numbers in the full entrust
                    // list, refreshes entrusts if any status is other than '0', deals if any
                    // status is 7 or 8, then requeries capital.
                    var infos = GetAllEntrustInfos().Where(i => entrustNoList.Contains(i.EntrustNo));
                    if (infos.Count(i => i.EntrustStatus != '0') > 0)
                    {
                        EntrustInfosRefreshAction.Do();
                    }
                    if (infos.Count(i => "78".Contains(i.EntrustStatus)) > 0)
                    {
                        DealInfosRefreshAction.Do();
                    }
                    await QueryCapitalInfo();
                });
        }
        #endregion

        #region 更新数据
        private DayTradeIncomeInfo GetIncomeInfo(string stockCode, string exchangeType, bool add = false)
        {
            lock (IncomeInfosLocker)
            {
                DayTradeIncomeInfo incomeInfo = null;
                // The key is the plain concatenation, for example 600000 with exchange 1 gives
                // "6000001".
                var key = $@"{stockCode}{exchangeType}";
                if (IncomeInfosDict.ContainsKey(key))
                {
                    incomeInfo = IncomeInfosDict[key];
                }
                else
                {
                    incomeInfo = DayTradeIncomeInfo.CreateIncomeInfo(stockCode, exchangeType);
                    // The surrounding lock makes the check and the add one step, so each key gets
                    // a single object.
                    IncomeInfosDict.TryAdd(key, incomeInfo);
                }

                // The Contains check stops a stock that is already shown from getting a second row
                // or a second subscription.
                if (add && !IncomeInfos.Contains(incomeInfo))
                {
                    IncomeInfos.Add(incomeInfo);
                    // 订阅快照
                    SubscribeStockCode(stockCode, exchangeType);
                }
                return incomeInfo;
            }
        }

        private void RefreshHodiernalQuota(List<DayTradeStockInfo> stockInfos, bool add = false)
        {
            lock (IncomeInfosLocker)
            {
                // Rows whose stock is missing from the new list are removed from view when they
                // have no buy, sell or frozen amount, and are reset to quota 0 with open rate 1
                // either way.
                foreach (var incomeInfo in IncomeInfos.Where(i => stockInfos.Count(r => r.StockCode == i.StockCode && r.ExchangeType == i.ExchangeType) == 0).ToList())
                {
                    if (incomeInfo.BuyAmount + incomeInfo.SellAmount + incomeInfo.FrozenBuyAmount + incomeInfo.FrozenSellAmount == 0)
                    {
                        IncomeInfos.Remove(incomeInfo);
                    }
                    incomeInfo.UpdateHodiernalQuota(0, 1);
                }
                foreach (var item in stockInfos)
                {
                    // Quota and open rate come from the position or quota entry; add decides
                    // whether a new row is shown.
                    GetIncomeInfo(item.StockCode, item.ExchangeType, add).UpdateHodiernalQuota(item.HodiernalQuota, item.BuyOpenRate);
                }
                RefreshIncomeSummaryInfo();
            }
            // The deal notification fires after the lock is released.
            DayTradeHelper.DealInfosRefresh?.Invoke();
        }

        private void RefreshIncomeSummaryInfo()
        {
            lock (IncomeInfosLocker)
            {
                IncomeSummaryInfo.BusinessBalance = IncomeInfos.Sum(i => i.BusinessBalance);
                IncomeSummaryInfo.BusinessFare = IncomeInfos.Sum(i => i.BusinessFare);
                IncomeSummaryInfo.HodiernalIncome = IncomeInfos.Sum(i => i.HodiernalIncome);
                // Both ratios guard against a zero denominator; for example 3 successes out of 4
                // details give a success rate of 0.75.
                IncomeSummaryInfo.HodiernalIncomeRate = IncomeSummaryInfo.BusinessBalance == 0 ? 0 : IncomeSummaryInfo.HodiernalIncome / IncomeSummaryInfo.BusinessBalance;
                IncomeSummaryInfo.Income = IncomeInfos.Sum(i => i.Income);
                IncomeSummaryInfo.MarkeValue = IncomeInfos.Sum(i => i.MarketValue);
                IncomeSummaryInfo.DetailCount = IncomeInfos.Sum(i => i.DetailCount);
                IncomeSummaryInfo.SuccessCount = IncomeInfos.Sum(i => i.SuccessCount);
                IncomeSummaryInfo.SuccessRate = IncomeSummaryInfo.DetailCount == 0 ? 0 : (double)IncomeSummaryInfo.SuccessCount / IncomeSummaryInfo.DetailCount;
            }
        }
        #endregion

        #region 订阅快照
        private void SubscribeStockCode(string stockCode, string exchangeType)
        {
            var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType);
            var key = new QuoteCode
            {
                ProdCode = stockCode,
                MarketCode = marketCode
            };
            // Subscribes with this service as owner; SortKeys gains one key per call.
            QuoteHelper.SubscribeSnapshot(key, this, SubscribeType.Quote);
            SortKeys.Add(key);
        }
        #endregion
    }
}
