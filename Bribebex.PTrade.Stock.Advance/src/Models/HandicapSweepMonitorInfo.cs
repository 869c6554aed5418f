/*
 * Runs one timed sweep order task against a single instrument and tracks its orders and fills
 * until a target quantity is reached. StartMonitor creates a System.Timers.Timer whose ticks,
 * under operateLocker, call HandleSweepProcess. Each tick first cancels any still-cancelable
 * orders, then checks that earlier orders are fully reflected, reads a quote snapshot, sizes a new
 * order and places it through the async SweepProcess. Entrust and deal reports may arrive before
 * their entrust number is registered, so they are cached under dealLocker and replayed once
 * SweepProcess records the number. BusinessAmount grows with each handled fill, and monitoring
 * ends as Completed once fewer than 100 units remain to the target.
 */
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.ViewModels;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Timers;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 扫盘监控信息
    /// </summary>
    public class HandicapSweepMonitorInfo : BindableBase
    {
        /// <summary>
        /// Guards monitor status, timer, parameters and BusinessAmount; start, stop, parameter
        /// updates, timer ticks and fill accounting all take it.
        /// </summary>
        private readonly object operateLocker = new object();
        /// <summary>
        /// Guards EntrustNoDictionary, EntrustInfos and both caches, which report handlers and
        /// SweepProcess touch from different threads.
        /// </summary>
        private readonly object dealLocker = new object();

        /// <summary>
        /// Entrust reports whose number is not yet in EntrustNoDictionary; it holds at most one
        /// entry per entrust number, since a newer report replaces the older one.
        /// </summary>
        private List<IEntrustQryResponse> cacheEntrustInfos = new List<IEntrustQryResponse>();
        /// <summary>
        /// Deal reports for unregistered entrust numbers, kept until SweepProcess registers the
        /// number and replays them.
        /// </summary>
        private List<DealReturn> cacheDealReturns = new List<DealReturn>();

        // 是否正在交易中
        private bool isTrading = false;

        // 盯盘序号
        private int toolMenuId;

        #region Property

        /// <summary>
        /// Created on the first StartMonitor and reused afterwards; ticks stop it while they work
        /// so runs never overlap.
        /// </summary>
        private Timer Timer { get; set; }

        /// <summary>
        /// 共享的交易者对象
        /// </summary>
        private SecuUser SecuUser => ((Global)IoC.Get<IGlobal>()).SecuUser;

        /// <summary>
        /// 共享的担保交易者对象
        /// </summary>
        private CreUser CreUser => (CreUser)((Global)IoC.Get<IGlobal>()).CreUser;

        /// <summary>
        /// 委托历史记录
        /// </summary>
        public ObservableCollection<HandicapSweepEntrustInfo> EntrustInfos
        {
            get { return GetValue<ObservableCollection<HandicapSweepEntrustInfo>>(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        /// <summary>
        /// 触发编号分组后的数据
        /// </summary>
        public ObservableCollection<HandicapSweepEntrustInfo> TriggerNoGroupInfos
        {
            get { return GetValue<ObservableCollection<HandicapSweepEntrustInfo>>(() => TriggerNoGroupInfos); }
            set { SetValue(() => TriggerNoGroupInfos, value); }
        }

        /// <summary>
        /// 股票代码分组后的数据
        /// </summary>
        public ObservableCollection<HandicapSweepEntrustInfo> StockCodeGroupInfos
        {
            get { return GetValue<ObservableCollection<HandicapSweepEntrustInfo>>(() => StockCodeGroupInfos); }
            set { SetValue(() => StockCodeGroupInfos, value); }
        }
        
        /// <summary>
        /// 委托编号字典
        /// </summary>
        public Dictionary<string, int> EntrustNoDictionary
        {
            get { return GetValue<Dictionary<string, int>>(() => EntrustNoDictionary); }
            set { SetValue(() => EntrustNoDictionary, value); }
        }

        /// <summary>
        /// 是否已选中该条
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue<bool>(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 扫盘参数
        /// </summary>
        public HandicapSweepParameter Parameter
        {
            get { return GetValue<HandicapSweepParameter>(() => Parameter); }
            set { SetValue(() => Parameter, value); }
        }

        /// <summary>
        /// 监控状态
        /// </summary>
        public HandicapSweepMonitorStatus MonitorStatus
        {
            get { return GetValue<HandicapSweepMonitorStatus>(() => MonitorStatus); }
            set { SetValue(() => MonitorStatus, value); }
        }

        /// <summary>
        /// 成交的总量
        /// </summary>
        public int BusinessAmount
        {
            get { return GetValue<int>(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }
        #endregion

        #region Getter

        /// <summary>
        /// 是否正在监控中
        /// </summary>
        public bool IsMonitoring
        {
            get { return this.MonitorStatus == HandicapSweepMonitorStatus.Monitoring; }
        }

        /// <summary>
        /// 是否已完成
        /// </summary>
        public bool IsCompleted
        {
            get { return this.MonitorStatus == HandicapSweepMonitorStatus.Completed; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="paraTemplateInfo"></param>
        /// <param name="toolMenuId"></param>
        public HandicapSweepMonitorInfo(HandicapSweepParameter paraTemplateInfo, int toolMenuId)
        {
            this.toolMenuId = toolMenuId;
            // New monitors start out selected.
            this.IsChecked = true;
            this.Parameter = paraTemplateInfo;

            // Each collection starts empty so that report handlers and UpdateGroupItems never see
            // null.
            this.EntrustInfos = new ObservableCollection<HandicapSweepEntrustInfo>();
            this.TriggerNoGroupInfos = new ObservableCollection<HandicapSweepEntrustInfo>();
            this.StockCodeGroupInfos = new ObservableCollection<HandicapSweepEntrustInfo>();
            // Maps each entrust number placed by this monitor to the trigger number of the batch
            // that placed it.
            this.EntrustNoDictionary = new Dictionary<string, int>();
        }

        #endregion

        #region Method

        #region 启动/暂停/停止监控

        /// <summary>
        /// 启动监控
        /// </summary>
        public void StartMonitor()
        {
            lock (operateLocker)
            {
                // Starting is a no-op when already running or finished. With TargetAmount 1000 and
                // BusinessAmount 950, the remainder of 50 is below 100, so the status becomes
                // Completed and no timer starts.
                if (this.IsCompleted || this.IsMonitoring) return;

                // 判断是否已完成扫盘
                if (this.Parameter.TargetAmount - this.BusinessAmount < 100)
                {
                    this.MonitorStatus = HandicapSweepMonitorStatus.Completed;
                    return;
                }

                if (this.Timer == null)
                {
                    // 初始化扫盘定时器
                    var interval = this.Parameter.SweepTimeInterval * 1000;
                    // The Timer interval is in milliseconds, so a SweepTimeInterval of 3 seconds
                    // gives 3000.
                    this.Timer = new Timer(interval);
                    this.Timer.Elapsed += OnTimerElapsed;
                }

                // 启动定时器（开始监控）
                this.Timer.Start();
                // The status is set only after the timer starts; ticks check IsMonitoring and
                // return early otherwise.
                this.MonitorStatus = HandicapSweepMonitorStatus.Monitoring;
            }
        }

        /// <summary>
        /// 停止监控
        /// </summary>
        public void StopMonitor()
        {
            lock (operateLocker)
            {
                // Stopping a Completed monitor is ignored, so a finished sweep is never reset to
                // NoMonitoring.
                if (this.IsCompleted || !this.IsMonitoring) return;

                // 停止定时器（结束监控）
                this.Timer?.Stop();
                this.MonitorStatus = HandicapSweepMonitorStatus.NoMonitoring;
            }
        }

        #endregion

        /// <summary>
        /// 更新模板参数
        /// </summary>
        /// <param name="parameter"></param>
        public void UpdateParameter(HandicapSweepParameter parameter)
        {
            lock (operateLocker)
            {
                // The shared Parameter instance is updated in place rather than replaced, so
                // existing references see the new values.
                this.Parameter.Update(parameter);
                if (this.Timer != null)
                {
                    // A changed sweep interval takes effect on the running timer without
                    // restarting it.
                    this.Timer.Interval = this.Parameter.SweepTimeInterval * 1000;
                }
            }
        }

        /// <summary>
        /// 处理成交回报
        /// </summary>
        /// <param name="dealReturn"></param>
        public void HandleDealReturn(DealReturn dealReturn)
        {
            var isContainsEntrustNo = false;
            lock (this.dealLocker)
            {
                // An unknown entrust number may belong to an order whose batch reply has not yet
                // been processed, so the deal is parked in cacheDealReturns for SweepProcess to
                // replay.
                isContainsEntrustNo = this.EntrustNoDictionary.ContainsKey(dealReturn.EntrustNo);
                if (!isContainsEntrustNo)
                {
                    this.cacheDealReturns.Add(dealReturn);
                }
            }
            if (isContainsEntrustNo)
            {
                // Processing happens after dealLocker is released, so dealLocker is not held while
                // HandleDealReturnProcess takes operateLocker.
                this.HandleDealReturnProcess(dealReturn);
            }
        }

        /// <summary>
        /// 处理委托回报
        /// </summary>
        /// <param name="entrustInfo"></param>
        public void HandleEntrustUpdate(IEntrustQryResponse entrustInfo)
        {
            lock (this.dealLocker)
            {
                string entrustNo = entrustInfo.EntrustNo;
                // 若是当前监控中的委托
                if (this.EntrustNoDictionary.ContainsKey(entrustNo))
                {
                    // The trigger number recorded at order time tags new rows so UpdateGroupItems
                    // can group them by batch.
                    int triggerNo = this.EntrustNoDictionary[entrustNo];

                    // 更新信息
                    var info = this.EntrustInfos.FirstOrDefault(e => e.EntrustNo == entrustNo);
                    if (info != null)
                    {
                        info.Update(entrustInfo);
                    }
                    else
                    {
                        info = new HandicapSweepEntrustInfo(entrustInfo, triggerNo);
                        // New rows go to index 0 so the newest entrusts appear first.
                        this.EntrustInfos.Insert(0, info);
                    }
                    // Both grouped views are rebuilt after every change to a tracked entrust.
                    this.UpdateGroupItems();
                }
                else
                {
                    // After completion, reports for untracked entrusts are no longer cached, since
                    // no further orders will be registered to claim them.
                    if (!this.IsCompleted)
                    {
                        var existInfo = this.cacheEntrustInfos.FirstOrDefault(s => s.EntrustNo == entrustInfo.EntrustNo);
                        if (existInfo != null)
                        {
                            // Any older cached report for the same number is dropped first, so
                            // only the latest state is replayed.
                            this.cacheEntrustInfos.Remove(existInfo);
                        }
                        this.cacheEntrustInfos.Add(entrustInfo);
                    }
                }
            }
        }

        #endregion

        #region Event

        // 定时器超时事件
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            lock (this.operateLocker)
            {
                // Ticks are ignored unless the status is Monitoring, because a stop or completion
                // can race with a timer event that has already fired.
                if (this.IsCompleted || !this.IsMonitoring) return;

                // 停止定时器
                this.Timer.Stop();
                try
                {
                    // HandleSweepProcess can return before its order is placed, because
                    // SweepProcess is async void; isTrading makes the next tick skip while that
                    // batch is still running.
                    this.HandleSweepProcess();
                }
                catch (Exception ex)
                {
                    // Failures are logged and swallowed so that the finally block can restart the
                    // timer and the next tick can retry.
                    UcfContext.LogException(ex, "OnSweepTimerElapsed");
                }
                finally
                {
                    // 完成扫盘后开启定时器（继续监控）
                    if (!this.IsCompleted) this.Timer.Start();
                }
            }
        }

        #endregion

        #region Private

        // 处理成交回报
        private void HandleDealReturnProcess(DealReturn dealReturn)
        {
            lock (this.operateLocker)
            {
                // Fills accumulate here. For example, with TargetAmount 1000, a first fill of 600
                // leaves 400 to go, and a second fill of 350 leaves 50, which is below 100 and
                // completes the sweep.
                this.BusinessAmount += dealReturn.BusinessAmount;

                // 判断是否已完成扫盘
                if (this.Parameter.TargetAmount - this.BusinessAmount < 100)
                {
                    this.MonitorStatus = HandicapSweepMonitorStatus.Completed;
                    // Timer may still be null if fills arrive before StartMonitor ever ran.
                    this.Timer?.Stop();
                }
            }

            // 已完成时・・・
            if (this.IsCompleted)
            {
                lock (this.dealLocker)
                {
                    // Once complete, cached reports can never be claimed, so they are released.
                    this.cacheEntrustInfos.Clear();
                    this.cacheDealReturns.Clear();
                }
            }
        }

        /// <summary>
        /// 反序列化时，初始化
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OperateStatusOnDeserialized(StreamingContext context)
        {
            // 设置委托状态
            this.MonitorStatus = HandicapSweepMonitorStatus.NoMonitoring;
        }

        /// <summary>
        /// 处理扫盘
        /// </summary>
        private void HandleSweepProcess()
        {
            // 如果正在交易中的话，返回
            if (this.isTrading)
            {
                // A batch from an earlier tick is still awaiting its reply, so this tick places
                // nothing.
                UcfContext.LogInfo(String.Format(Messages.StockHandicapSweepMonitorInfo001, this.Parameter.QuoteCode.ProdCode), "OnSweepTimerElapsed");
                return;
            }

            // Only entrusts whose numbers this monitor registered are read from the account
            // selected by EntrustType.
            var entrustResponses = this.GetOrderEntrustRequests();

            var entrustInfoList = entrustResponses.Where(i => i.CanCancel).ToList();

            if (entrustInfoList.Count > 0)
            {
                // 若还有可撤单委托，则发起撤单（重复撤单返回成功）
                this.WithdrawEntrustsAsync(entrustInfoList);

                return;
            }

            // 若已有的所有委托，均不可撤单，且委托编号数量少于该监控记录的委托编号数量（说明还未委托完成），则不进行后续操作
            if (entrustResponses.Count < this.EntrustNoDictionary.Count)
            {
                UcfContext.LogInfo(String.Format(Messages.StockHandicapSweepMonitorInfo002, this.Parameter.QuoteCode.ProdCode), "OnSweepTimerElapsed");
                return;
            }

            // 若已有的所有委托量不等于该监控记录的成交的总量（说明还未委托完成），则不进行后续操作
            if (entrustResponses.Sum(i => i.BusinessAmount) != this.BusinessAmount)
            {
                UcfContext.LogInfo(String.Format(Messages.StockHandicapSweepMonitorInfo003, this.Parameter.QuoteCode.ProdCode), "OnSweepTimerElapsed");
                return;
            }
            var stockCode = this.Parameter.QuoteCode.ProdCode;
            var marketCode = this.Parameter.QuoteCode.MarketCode;
            var exChangeType = this.Parameter.ExchangeType;

            var quote = QuoteHelper.GetSnapshot(stockCode, marketCode);
            // Without a snapshot there is no price or depth to size against, so the tick ends.
            if (quote == null)
            {
                UcfContext.LogInfo(string.Format(Messages.StockHandicapSweepMonitorInfo010, stockCode), "OnSweepTimerElapsed");
                return;
            }

            // SH quotes use a minimum order of 200 and a step of 1; all other markets use 100 for
            // both.
            var minAmount = quote.MarketCode == MarketCode.SH.ToMarketCode() ? 200 : 100;
            var minStep = quote.MarketCode == MarketCode.SH.ToMarketCode() ? 1 : 100;

            // The quantity available at the chosen handicap level is scaled by SharesPerHand and
            // then by SweepRate. For example, 30 hands × 100 shares gives 3000, and a SweepRate of
            // 0.5 gives 1500.
            var handicapSweepAmount = QuoteHelper.GetHandicapAmount(quote, this.Parameter.SweepHandicap, true);

            var handicapSweepTotalAmount = handicapSweepAmount * quote.SharesPerHand;
            var entrustAmount = (int) (handicapSweepTotalAmount * this.Parameter.SweepRate);

            var stepAmount = this.Parameter.TargetAmount - this.BusinessAmount;
            // The order never exceeds the remaining target. If 1500 was computed but only 1200
            // remains, 1200 is used before being rounded down to the market step.
            entrustAmount = Utility.Round(Math.Min(entrustAmount, stepAmount), minStep, RoundType.Down);
            // Sizes below the market minimum are not placed; the log records the instrument and
            // the available quantity.
            if (entrustAmount < minAmount)
            {
                UcfContext.LogInfo(String.Format(Messages.StockHandicapSweepMonitorInfo004, stockCode, handicapSweepTotalAmount), "OnSweepTimerElapsed");
                return;
            }
            // The price is taken from the same handicap level used for sizing.
            var entrustPrice = QuoteHelper.GetHandicapPrice(quote, this.Parameter.SweepHandicap);

            // 若为限价委托
            if ((this.Parameter.EntrustBS == '1' && DoubleHelper.DoubleGreaterThan(entrustPrice, this.Parameter.LimitPrice)) ||
                (this.Parameter.EntrustBS == '2' && DoubleHelper.DoubleLessThan(entrustPrice, this.Parameter.LimitPrice)))
            {
                entrustPrice = this.Parameter.LimitPrice;
            }

            // 定义批量下单的委托列表
            var splitAmountList = new List<int>();

            // 判断是否可拆单
            if (TradeHelper.GetTerminalConfig(1002) && this.Parameter.SplitType != SplitTypeEnum.NoSplit)
            {
                var entrustRange = quote.MarketCode == MarketCode.SH.ToMarketCode() ? EntrustRange.SH : EntrustRange.SZ;
                // 根据拆分设置分批委托
                var nodeType = this.SecuUser.NodeType;
                // Credit entrust types read the node type from CreUser rather than SecuUser,
                // because the split rules depend on which account places the order.
                if (this.Parameter.EntrustType != '0')
                {
                    nodeType = this.CreUser.NodeType;
                }
                // The split list divides entrustAmount into several order quantities, each placed
                // as its own request in one batch.
                splitAmountList = TradeHelper.GetSplitAmountList(this.Parameter.SplitType, SplitModeEnum.SecuSplit, entrustRange, exChangeType, CConstant.SYMBOL_PRICE_LIMIT, entrustAmount, false, nodeType);
            }
            else
            {
                // Without splitting, the batch holds a single order for the full amount.
                splitAmountList.Add(entrustAmount);
            }

            this.SweepProcess(stockCode, exChangeType, entrustPrice, splitAmountList, this.Parameter.EntrustBS, this.Parameter.EntrustType);
        }

        /// <summary>
        /// 执行扫盘
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <param name="entrustPrice"></param>
        /// <param name="splitAmountList"></param>
        /// <param name="entrustBS"></param>
        /// <param name="entrustType"></param>
        private async void SweepProcess(string stockCode, string exchangeType, double entrustPrice, List<int> splitAmountList, char entrustBS, char entrustType)
        {
            // isTrading is reset when BatchEntrust throws or returns no response body, so later
            // ticks can place orders again.
            this.isTrading = true;

            // 批量指令常规股票下单
            Reply<BatchEntrustResponse> batchEntrustReply;
            try
            {
                // BatchEntrust picks the account from Parameter.EntrustType, not from the
                // entrustType argument, which is used only as the credit order's EntrustType
                // field.
                batchEntrustReply = await this.BatchEntrust(stockCode, exchangeType, entrustPrice, splitAmountList, entrustBS, entrustType);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex, "SweepProcess");
                this.isTrading = false;
                return;
            }
            // A reply without a response list leaves nothing to register, so trading is released
            // at once.
            if (batchEntrustReply?.Response?.Responses == null)
            {
                this.isTrading = false;
                return;
            }

            // 触发编号
            var triggerNo = ViewModels.HandicapSweepViewModel.GetTriggerNo();

            foreach (var item in batchEntrustReply.Response.Responses)
            {
                var entrustNo = item.EntrustNo;
                // 若委托编号存在
                if (String.IsNullOrEmpty(entrustNo)) continue;

                // 1.写入该监控下当前委托
                List<DealReturn> dealReturns = new List<DealReturn>();
                lock (dealLocker)
                {
                    // 写入委托编号记录
                    this.EntrustNoDictionary.Add(entrustNo, triggerNo);

                    Boolean isUpdateEntrust = false;
                    // 若有存在的委托回报
                    var existEntrustInfo = this.cacheEntrustInfos.FirstOrDefault(s => s.EntrustNo == entrustNo);
                    if (existEntrustInfo != null)
                    {
                        isUpdateEntrust = true;
                        // An entrust report that arrived before this reply is promoted from the
                        // cache into EntrustInfos with this batch's trigger number.
                        var entrustInfo = new HandicapSweepEntrustInfo(existEntrustInfo, triggerNo);
                        this.EntrustInfos.Insert(0, entrustInfo);
                        this.cacheEntrustInfos.Remove(existEntrustInfo);
                    }

                    if (isUpdateEntrust)
                    {
                        this.UpdateGroupItems();
                    }

                    // 2.存在下单后才成交回报的─>逐条处理
                    dealReturns = this.cacheDealReturns.Where(d => d.EntrustNo == entrustNo).ToList();

                    // 移除信息，以防止内存占用
                    this.cacheDealReturns.RemoveAll(d => d.EntrustNo == entrustNo);
                }

                // 逐条处理成交回报
                if (dealReturns.Count > 0)
                {
                    foreach (var cachedDeal in dealReturns)
                    {
                        // Each replayed fill adds to BusinessAmount and may complete the sweep,
                        // just as a live deal report would.
                        this.HandleDealReturnProcess(cachedDeal);
                    }
                }
            }

            // Trading is released only after every entrust in the batch is registered and its
            // cached fills are replayed.
            this.isTrading = false;
        }
        
        // 根据交易模式获取当前监控的委托
        private List<IEntrustQryResponse> GetOrderEntrustRequests()
        {
            if (this.Parameter.EntrustType == '0')
            {
                // The filter keeps only entrusts registered in EntrustNoDictionary; copying them
                // into a new list gives the caller its own list.
                return new List<IEntrustQryResponse>(this.SecuUser.TradeData.GetEntrustInfos(e => this.EntrustNoDictionary.ContainsKey(e.EntrustNo)));
            }
            return new List<IEntrustQryResponse>(this.CreUser.TradeData.GetEntrustInfos(e => this.EntrustNoDictionary.ContainsKey(e.EntrustNo)));
        }

        /// <summary>
        /// 批量撤单
        /// </summary>
        /// <param name="entrustInfos"></param>
        private async void WithdrawEntrustsAsync(List<IEntrustQryResponse> entrustInfos)
        {
            // EntrustType '0' cancels through SecuUser withdraw requests; any other value cancels
            // through CreUser margin withdraw requests.
            if (this.Parameter.EntrustType == '0')
            {
                // Each cancel carries the entrust's own EntrustProp and ExchangeType, plus the
                // same source tag and station data used when placing orders.
                List<WithdrawRequest> requests = entrustInfos.Select(e => new WithdrawRequest(SecuUser)
                {
                    OpEntrustWay = TradeHelper.GetMenuEntrustWay(toolMenuId, SecuUser),
                    EntrustNo = e.EntrustNo,
                    EntrustProp = e.EntrustProp,
                    ExchangeType = e.ExchangeType,
                    PtEntrustSrc = Int32.Parse(Constant.TOOL_HANDICP_SWEEP),
                    OpStation = TradeHelper.GetOpStationWithEntrustExtra(toolMenuId, SecuUser)
                }).ToList();
                await this.SecuUser.BatchWithdraw(requests);
            }
            else
            {
                List<MarginWithdrawRequest> requests = entrustInfos.Select(e => new MarginWithdrawRequest(this.CreUser)
                {
                    OpEntrustWay = TradeHelper.GetMenuEntrustWay(toolMenuId, CreUser),
                    EntrustNo = e.EntrustNo,
                    EntrustProp = e.EntrustProp,
                    ExchangeType = e.ExchangeType,
                    PtEntrustSrc = Int32.Parse(Constant.TOOL_HANDICP_SWEEP),
                    OpStation = TradeHelper.GetOpStationWithEntrustExtra(toolMenuId, CreUser)
                }).ToList();
                await this.CreUser.BatchWithdraw(requests);
            }
        }

        /// <summary>
        /// 批量下单
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <param name="entrustPrice"></param>
        /// <param name="splitAmountList"></param>
        /// <param name="entrustBS"></param>
        /// <param name="entrustType"></param>
        private async Task<Reply<BatchEntrustResponse>> BatchEntrust(string stockCode, string exchangeType, double entrustPrice, List<int> splitAmountList, char entrustBS, char entrustType)
        {
            if (this.Parameter.EntrustType == '0')
            {
                // One EntrustRequest is built per split quantity, all sharing the same code, price
                // and direction.
                var requests = splitAmountList.Select(i => new EntrustRequest(SecuUser)
                {
                    OpEntrustWay = TradeHelper.GetMenuEntrustWay(toolMenuId, SecuUser), StockCode = stockCode, ExchangeType = exchangeType, EntrustPrice = entrustPrice, EntrustAmount = i, EntrustBs = entrustBS, PtEntrustSrc = Int32.Parse(Constant.TOOL_HANDICP_SWEEP), OpStation = TradeHelper.GetOpStationWithEntrustExtra(toolMenuId, SecuUser)
                }).ToList();
                return await SecuUser.BatchEntrust(requests);
            }
            else
            {
                // Credit orders also carry EntrustType, a limit-price EntrustProp and a
                // RegisteSureFlag read from settings, mapped to '1' or '0'.
                var requests = splitAmountList.Select(i => new MarginEntrustRequest(CreUser)
                {
                    OpEntrustWay = TradeHelper.GetMenuEntrustWay(toolMenuId, CreUser), StockCode = stockCode, ExchangeType = exchangeType, EntrustPrice = entrustPrice, EntrustAmount = i, EntrustBs = entrustBS, EntrustType = entrustType, EntrustProp = CConstant.SYMBOL_PRICE_LIMIT, RegisteSureFlag = SettingService.Read<Boolean>("UCFMarginTrading_RegisteSureFlag") ? '1' : '0', PtEntrustSrc = Int32.Parse(Constant.TOOL_HANDICP_SWEEP), OpStation = TradeHelper.GetOpStationWithEntrustExtra(toolMenuId, CreUser)
                }).ToList();
                return await CreUser.BatchEntrust(requests);
            }
        }

        /// <summary>
        /// 刷分组后的信息
        /// </summary>
        private void UpdateGroupItems()
        {
            // Whole new collections are assigned instead of being mutated, so the property setters
            // raise change notifications. For example, two rows with trigger 5 and entrust amounts
            // 300 and 200 become one row of 500.
            this.TriggerNoGroupInfos = new ObservableCollection<HandicapSweepEntrustInfo>(
                this.EntrustInfos.GroupBy(e => new
                {
                    e.TriggerNo, e.StockCode, e.StockName
                }).Select(g => new HandicapSweepEntrustInfo
                {
                    TriggerNo = g.Key.TriggerNo,
                    StockCode = g.Key.StockCode,
                    StockName = g.Key.StockName,
                    EntrustAmount = g.Sum(e => e.EntrustAmount),
                    BusinessAmount = g.Sum(e => e.BusinessAmount),
                    WithdrawAmount = g.Sum(e => e.WithdrawAmount)
                })
            );
            // This view ignores trigger numbers and totals every entrust of the same stock into
            // one row.
            this.StockCodeGroupInfos = new ObservableCollection<HandicapSweepEntrustInfo>(
                this.EntrustInfos.GroupBy(e => new {e.StockCode, e.StockName}).Select(g => new HandicapSweepEntrustInfo
                {
                    StockCode = g.Key.StockCode,
                    StockName = g.Key.StockName,
                    EntrustAmount = g.Sum(e => e.EntrustAmount),
                    BusinessAmount = g.Sum(e => e.BusinessAmount),
                    WithdrawAmount = g.Sum(e => e.WithdrawAmount)
                })
            );
        }

        #endregion
    }
}
