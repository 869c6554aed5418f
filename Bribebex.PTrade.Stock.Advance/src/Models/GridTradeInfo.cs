/*
 * Runs one grid-trading strategy on a single instrument. HandleQuoteSnapshot refreshes display
 * values and profit from each snapshot. While Start has made the strategy Running and the date and
 * time window allows, it places or withdraws orders around CurrentGrid, the boundary between sell
 * grids (1-based indexes up to it) and buy grids (above it). Orders and withdraw requests leave
 * only through the OnEntrust event, and UpdateTradeProgress folds reported fills into grid and
 * total counters and may move the boundary. TriggerOrder keeps OrderGridCount resting orders per
 * side, while TriggerOrderOptimized sends one book-priced order per side after a rebound or
 * pullback tracked by CalcPriceWave.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using Bribebex.PTrade.Algorithm;
using Bribebex.PTrade.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using System.Linq.Expressions;
using QUABERIX.Adapter.Quote;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 网格量化
    /// </summary>
    public class GridTradeInfo : BindableBase, IGridTradeInfo
    {
        /// <summary>
        /// Guards the updates in CalcPriceWave, MoveUpVirtual and MoveDownVirtual, so a wave update
        /// on the snapshot path and a reset after a fill on the report path do not interleave.
        /// </summary>
        private readonly object lockObj = new object();
        /// <summary>
        /// Highest last price since the wave trackers were last reset; zero means unset, so the
        /// next CalcPriceWave call adopts the current price. FallWaveInRise is the fractional drop
        /// from it, e.g. a high of 10.00 and a price of 9.80 give 0.02.
        /// </summary>
        private decimal MaxPriceInRise;
        /// <summary>
        /// Lowest last price since reset, with zero meaning unset; RiseWaveInFall is the fractional
        /// rebound from it, e.g. a low of 9.50 and a price of 9.69 give 0.02. OnOrderLeft compares
        /// these ratios with BuyTurn and SellTurn.
        /// </summary>
        private decimal MinPriceInFall;
        private decimal FallWaveInRise;
        private decimal RiseWaveInFall;
        /// <summary>
        /// Snapshot last price at the moment OnOrderLeft sent an order; when that order fills,
        /// MoveUpVirtual or MoveDownVirtual restarts the matching low or high from this price.
        /// </summary>
        private decimal PriceWhenOrderLeft;
        /// <summary>
        /// Handle of the delayed first-order call that Start schedules for BeginTime; Stop and the
        /// ex-rights sleep cancel it.
        /// </summary>
        private TimerTask schedule;
        private IGridTrade gridTrade;
        private int tradeErrorNumbers;
        /// <summary>
        /// Latest snapshot with a positive last price; order pricing, price clamping and profit
        /// read it, and the profit and clamping code skip their work while it is null.
        /// </summary>
        private QuoteSnapshot snapshot;
        private GridTradeParameter parameter;

        /// <summary>
        /// Single outlet for everything the strategy sends: new orders (EntrustType '0') and
        /// withdraw requests (EntrustType '2') both travel as GridTradeOrderEventArgs. It is raised
        /// on the calling thread, and with no subscriber nothing is sent although the counters
        /// still change.
        /// </summary>
        internal event EntrustCallback OnEntrust;

        /// <summary>
        /// A new GridTradeInfo created from the screen gets a fresh id; a saved one keeps its own.
        /// </summary>
        public GridTradeInfo() : this(Guid.NewGuid().ToString("N"))
        {
        }

        /// <summary>
        /// Json.NET builds saved strategies through this constructor, matching the tradeId argument
        /// to the saved TradeId by name, since the property's setter is private.
        /// </summary>
        [JsonConstructor]
        public GridTradeInfo(string tradeId)
        {
            this.TradeId = tradeId;
        }

        #region 属性

        /// <summary>
        /// Members marked JsonIgnore, like this one, hold runtime links or live totals and are left
        /// out when the strategy is saved; CurrentGrid, PrevGrid, the history figures, TradeGrids
        /// and Parameter are written.
        /// </summary>
        [JsonIgnore]
        public IGridTrade GridTrade { get => this.gridTrade; set => this.gridTrade = value; }

        /// <summary>
        /// 交易出错次数
        /// </summary>
        [JsonIgnore]
        public int EntrustErrorNums { get => this.tradeErrorNumbers; set => this.tradeErrorNumbers = value; }

        /// <summary>
        /// 实时行情快照
        /// </summary>
        [JsonIgnore]
        protected QuoteSnapshot Snapshot { get => this.snapshot; set => this.snapshot = value; }

        /// <summary>
        /// 交易ID
        /// </summary>
        public string TradeId { get; private set; }

        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount { get; set; }

        /// <summary>
        /// 是否从未启动过
        /// </summary>
        public bool NeverStarted { get; set; }

        /// <summary>
        /// 上一次交易网格（方便触发订单模式）
        /// </summary>
        public int PrevGrid { get; set; }

        /// <summary>
        /// 是否已选中
        /// </summary>
        [JsonIgnore]
        public bool IsChecked { get => this.GetValue<bool>(() => this.IsChecked); set => this.SetValue<bool>(() => this.IsChecked, value); }

        /// <summary>
        /// 当前交易网格
        /// </summary>
        public int CurrentGrid { get => this.GetValue<int>(() => this.CurrentGrid); set => this.SetValue<int>(() => this.CurrentGrid, value); }

        /// <summary>
        /// 市场代码
        /// </summary>
        public string MarketCode { get => this.GetValue<string>(() => this.MarketCode); set => this.SetValue<string>(() => this.MarketCode, value); }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get => this.GetValue<string>(() => this.ExchangeType); set => this.SetValue<string>(() => this.ExchangeType, value); }

        /// <summary>
        /// 交易代码
        /// </summary>
        public string TradeCode { get => this.GetValue<string>(() => this.TradeCode); set => this.SetValue<string>(() => this.TradeCode, value); }

        /// <summary>
        /// 交易名称
        /// </summary>
        public string TradeName { get => this.GetValue<string>(() => this.TradeName); set => this.SetValue<string>(() => this.TradeName, value); }

        /// <summary>
        /// 交易类型
        /// </summary>
        public GridTradeClass TradeClass { get => this.GetValue<GridTradeClass>(() => this.TradeClass); set => this.SetValue<GridTradeClass>(() => this.TradeClass, value); }

        /// <summary>
        /// 交易状态
        /// </summary>
        public GridTradeStatus TradeStatus { get => this.GetValue<GridTradeStatus>(() => this.TradeStatus); set => this.SetValue<GridTradeStatus>(() => this.TradeStatus, value); }

        /// <summary>
        /// 持仓数量
        /// </summary>
        [JsonIgnore]
        public int LongHoldAmount { get => this.GetValue<int>(() => this.LongHoldAmount); set => this.SetValue<int>(() => this.LongHoldAmount, value); }

        /// <summary>
        /// 持仓数量
        /// </summary>
        [JsonIgnore]
        public int ShortHoldAmount { get => this.GetValue<int>(() => this.ShortHoldAmount); set => this.SetValue<int>(() => this.ShortHoldAmount, value); }

        /// <summary>
        /// 可平多仓
        /// </summary>
        [JsonIgnore]
        public int LongEnableAmount { get => this.GetValue<int>(() => this.LongEnableAmount); set => this.SetValue<int>(() => this.LongEnableAmount, value); }

        /// <summary>
        /// 可平空仓
        /// </summary>
        [JsonIgnore]
        public int ShortEnableAmount { get => this.GetValue<int>(() => this.ShortEnableAmount); set => this.SetValue<int>(() => this.ShortEnableAmount, value); }

        /// <summary>
        /// 持仓市值
        /// </summary>
        [JsonIgnore]
        public double HoldBalance { get => this.GetValue<double>(() => this.HoldBalance); set => this.SetValue<double>(() => this.HoldBalance, value); }

        /// <summary>
        /// 最新价
        /// </summary>
        public double LastPrice { get => this.GetValue<double>(() => this.LastPrice); set => this.SetValue<double>(() => this.LastPrice, value); }

        /// <summary>
        /// 涨跌
        /// </summary>
        public double ChangePrice { get => this.GetValue<double>(() => this.ChangePrice); set => this.SetValue<double>(() => this.ChangePrice, value); }

        /// <summary>
        /// 涨跌幅
        /// </summary>
        public double ChangePercent { get => this.GetValue<double>(() => this.ChangePercent); set => this.SetValue<double>(() => this.ChangePercent, value); }

        /// <summary>
        /// 买入委托数
        /// </summary>
        [JsonIgnore]
        public int BuyOrderAmount { get => this.GetValue<int>(() => this.BuyOrderAmount); set => this.SetValue<int>(() => this.BuyOrderAmount, value); }

        /// <summary>
        /// 卖出委托数
        /// </summary>
        [JsonIgnore]
        public int SellOrderAmount { get => this.GetValue<int>(() => this.SellOrderAmount); set => this.SetValue<int>(() => this.SellOrderAmount, value); }

        /// <summary>
        /// 买入成交数
        /// </summary>
        [JsonIgnore]
        public int BuyBusinessAmount { get => this.GetValue<int>(() => this.BuyBusinessAmount); set => this.SetValue<int>(() => this.BuyBusinessAmount, value); }

        /// <summary>
        /// 卖出成交数
        /// </summary>
        [JsonIgnore]
        public int SellBusinessAmount { get => this.GetValue<int>(() => this.SellBusinessAmount); set => this.SetValue<int>(() => this.SellBusinessAmount, value); }

        /// <summary>
        /// 买入成交额
        /// </summary>
        [JsonIgnore]
        public double BuyBusinessBalance { get => this.GetValue<double>(() => this.BuyBusinessBalance); set => this.SetValue<double>(() => this.BuyBusinessBalance, value); }

        /// <summary>
        /// 卖出成交额
        /// </summary>
        [JsonIgnore]
        public double SellBusinessBalance { get => this.GetValue<double>(() => this.SellBusinessBalance); set => this.SetValue<double>(() => this.SellBusinessBalance, value); }

        /// <summary>
        /// 盈亏
        /// </summary>
        [JsonIgnore]
        public double Profit { get => this.GetValue<double>(() => this.Profit); set => this.SetValue<double>(() => this.Profit, value); }

        /// <summary>
        /// 浮动收益
        /// </summary>
        [JsonIgnore]
        public double UnrealizedProfit { get => this.GetValue<double>(() => this.UnrealizedProfit); set => this.SetValue<double>(() => this.UnrealizedProfit, value); }

        /// <summary>
        /// 当前持仓
        /// </summary>
        public int HisHoldAmount { get => this.GetValue<int>(() => this.HisHoldAmount); set => this.SetValue<int>(() => this.HisHoldAmount, value); }

        /// <summary>
        /// 当前市值
        /// </summary>
        public double HisHoldBalance { get => this.GetValue<double>(() => this.HisHoldBalance); set => this.SetValue<double>(() => this.HisHoldBalance, value); }

        /// <summary>
        /// 历史收益
        /// </summary>
        public double HisProfit { get => this.GetValue<double>(() => this.HisProfit); set => this.SetValue<double>(() => this.HisProfit, value); }

        /// <summary>
        /// 网格列表
        /// </summary>
        public List<GridTradeGrid> TradeGrids { get => this.GetValue<List<GridTradeGrid>>(() => this.TradeGrids); set => this.SetValue<List<GridTradeGrid>>(() => this.TradeGrids, value); }

        /// <summary>
        /// 策略参数
        /// </summary>
        public GridTradeParameter Parameter { get => this.parameter; set => this.parameter = value; }

        #endregion

        #region 交易处理

        /// <summary>
        /// 策略处理（订阅实时行情）
        /// </summary>
        /// <param name="snapshot">行情快照</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandleQuoteSnapshot(QuoteSnapshot snapshot)
        {
            // 最新价
            double lastPrice = (double)snapshot.LastPrice;
            // A non-positive last price marks the snapshot as unusable: it is logged and dropped
            // without replacing Snapshot, so pricing keeps using the previous good one.
            if (lastPrice <= 0)
            {
                this.WriteLog($"{snapshot.TimeStamp} {snapshot.ProdCode} error snapshot {snapshot.LastPrice}", HSLogLevel.Debug);
                return;
            }
            // Display values and profit are refreshed on every usable snapshot, including while
            // stopped or sleeping; only the trading steps further down depend on the status.
            this.Snapshot = snapshot;
            this.LastPrice = lastPrice;
            this.ChangePrice = (double)snapshot.Change;
            this.ChangePercent = (double)snapshot.ChangePct;
            // HoldBalance feeds the value caps in CheckGrid; e.g. 2,000 held at 10.5 with
            // Multiplier 1 gives 21,000.
            this.HoldBalance = lastPrice * this.LongHoldAmount * this.Parameter.Multiplier;
            CalcProfit();
            // Grid indexes passed to CalcSubProfit are 1-based, hence i + 1.
            for (int i = 0; i < this.TradeGrids.Count; i++)
            {
                CalcSubProfit(i + 1);
            }
            // Trading decisions need a normally trading instrument; in any other snapshot state
            // the values above are still updated but nothing is placed or withdrawn.
            if (snapshot.TradeStatus != QUABERIX.Common.Models.TradeStatus.Normal)
            {
                return;
            }

            // Only a running strategy with SleepWhenDR is put to sleep: its pending delayed start
            // is cancelled and every buy and sell order is withdrawn (false means both sides).
            // Stop does nothing to a Sleeping strategy, since it acts only when Running.
            if (this.TradeStatus == GridTradeStatus.Running && this.Parameter.SleepWhenDR && QuoteHelper.IsDR(snapshot.Name))
            {
                this.WriteLog($"睡眠原因：除权除息", HSLogLevel.Warning);
                this.TradeStatus = GridTradeStatus.Sleeping;

                Schedule.Cancel(this.schedule);
                WithdrawAll(false);
                return;
            }

            if (this.TradeStatus != GridTradeStatus.Running)
            {
                return;
            }

            // Dates and times are compared as integers built from the formatted clock, so
            // BeginDate and EndDate must be eight-digit values in the order EightDigitDateFormat
            // produces, and BeginTime and EndTime must follow StringConstants.TimeFormat.
            int nowDate = int.Parse(DateTime.Now.ToString(FormatHelper.EightDigitDateFormat));
            // No new orders are placed or moved past EndDate.
            if (nowDate > this.Parameter.EndDate)
            {
                this.WriteLog("当前交易日期大于结束日期 -> 停止交易!", HSLogLevel.Debug);
                return;
            }

            // Outside the daily window the snapshot is still recorded above but neither mode acts;
            // both bounds are inclusive.
            int nowTime = int.Parse(DateTime.Now.ToString(StringConstants.TimeFormat));
            if (nowTime < this.Parameter.BeginTime)
            {
                return;
            }
            if (nowTime > this.Parameter.EndTime)
            {
                return;
            }

            // TriggerOrder reacts to the best bid or offer crossing a grid next to the boundary;
            // TriggerOrderOptimized first updates the high and low wave figures so OnOrderLeft can
            // wait for a rebound or pullback. Any other mode only refreshes display values.
            if (this.Parameter.OrderMode == OrderMode.TriggerOrder)
            {
                // 触发订单模式，触发下单
                RiseExceedCurrent();
            }
            else if (this.Parameter.OrderMode == OrderMode.TriggerOrderOptimized)
            {
                // 触发订单模式（优化）
                CalcPriceWave();
                OnOrderLeft();
            }
        }

        /// <summary>
        /// 策略开始运行
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        {
            // A running strategy is left as it is: no state is reset and no orders are sent.
            if (this.TradeStatus == GridTradeStatus.Running)
            {
                return;
            }

            // Start is refused outside BeginDate..EndDate (both inclusive), and the status stays
            // as it was.
            int today = int.Parse(DateTime.Now.ToString(FormatHelper.EightDigitDateFormat));
            if (today < this.Parameter.BeginDate || today > this.Parameter.EndDate)
            {
                this.WriteLog("当前交易日期不在交易期间 -> 交易失败!", HSLogLevel.Warning);
                return;
            }

            if (this.Parameter.SleepWhenDR)
            {
                // The callback can switch the status to Sleeping, in which case the start stops
                // here.
                bool drSleep = false;
                // drSleep reads the name the callback received, so it can only stop the start if
                // the callback has run by the time GetSnapshot returns.
                QuoteHelper.GetSnapshot(this.TradeCode, this.MarketCode, a => { eh_Snapshot(a); drSleep = QuoteHelper.IsDR(a.Name); });
                if (drSleep)
                {
                    return;
                }
            }

            // With ATLastPrice the boundary is re-derived from the market price on the first
            // start, and on every start when ContinousTrade is off; otherwise the saved
            // CurrentGrid is kept.
            if (this.Parameter.StartMode == StartMode.ATLastPrice)
            {
                if (this.NeverStarted || this.Parameter.ContinousTrade == false)
                {
                    // 只有是持续交易模式 或者 第一次启动策略时
                    if (this.LastPrice <= 0)
                    {
                        // 获取最新价格
                        QuoteHelper.GetSnapshot(this.TradeCode, this.MarketCode, eh_TxSnapshot);
                    }

                    // Uses the price from the last snapshot or from the fetch above; a still
                    // non-positive price aborts the start before the status changes.
                    if (DoubleHelper.DoubleLessThanEquals(LastPrice, 0d))
                    {
                        this.WriteLog("最新价格异常 -> 交易失败", HSLogLevel.Error);
                        return;
                    }

                    // 设置当前交易网格
                    CurrentGrid = CalcCurGrid(LastPrice, CurrentGrid);
                }
            }

            // From here the start counts as done: NeverStarted is cleared so later starts with
            // ContinousTrade keep the saved grid, and the error counter restarts at zero.
            this.NeverStarted = false;
            this.EntrustErrorNums = 0;
            this.TradeStatus = GridTradeStatus.Running;
            this.WriteLog("开启算法交易 -> 交易成功");
            // TriggerOrder sends its initial window at once inside the time window, schedules it
            // for BeginTime when early, and sends nothing when late; in the late case the status
            // is still Running, so later snapshots inside the window still drive
            // RiseExceedCurrent.
            if (this.Parameter.OrderMode == OrderMode.TriggerOrder)
            {
                int now = int.Parse(DateTime.Now.ToString(StringConstants.TimeFormat));
                if (now < this.Parameter.BeginTime)
                {
                    this.WriteLog("当前交易时间不在交易时间段 -> 延迟下单!", HSLogLevel.Warning);
                    // The handle is kept so Stop or an ex-rights sleep can cancel the pending
                    // call.
                    this.schedule = Schedule.Run(AddInitOrder, this.Parameter.BeginTime);
                }
                else if (now > this.Parameter.EndTime)
                {
                    this.WriteLog("当前交易时间不在交易时间段 -> 不能下单!", HSLogLevel.Warning);
                    return;
                }
                else
                {
                    OnEntrustBSCyclic();
                }
            }
            else if (this.Parameter.OrderMode == OrderMode.TriggerOrderOptimized)
            {
                // 价格波动清零
                this.MaxPriceInRise = 0;
                // Zero marks each tracker as unset, so the first CalcPriceWave after the start
                // adopts the current price as both high and low, and both wave ratios start at
                // zero.
                this.MinPriceInFall = 0;
                this.RiseWaveInFall = 0;
                this.FallWaveInRise = 0;
            }
        }

        /// <summary>
        /// 策略停止运行
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop(bool isInit = false)
        {
            // Only a Running strategy is stopped; a Sleeping or already Stopped one is left
            // untouched, including its orders.
            if (this.TradeStatus == GridTradeStatus.Running)
            {
                // isInit marks a stop during initialisation, which changes the status without
                // sending withdraw requests; otherwise AutoWithdraw withdraws every grid, or only
                // the buy side when OnlyAutoWithdrawBuy is set.
                if (this.Parameter.AutoWithdraw && isInit == false)
                {
                    WithdrawAll(this.Parameter.OnlyAutoWithdrawBuy);
                }

                if (this.schedule != null)
                {
                    Schedule.Cancel(this.schedule);
                }

                this.TradeStatus = GridTradeStatus.Stopped;
                this.WriteLog("停止算法交易 -> 交易成功");
            }
        }

        /// <summary>
        /// 催撤委托
        /// </summary>
        /// <param name="index"></param>
        /// <param name="entrust"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WithdrawWhenReply(int index, GridTradeEntrust entrust)
        {
            // Sends a withdraw request for this one entrust through OnEntrust; unlike WithdrawOne
            // it does not set the grid's WithdrawFlag, so a later status '8' report on this grid
            // can still move the boundary.
            RaiseEvent(index, entrust);
            this.WriteLog($"催撤：{OmitEntrustNo(entrust.EntrustNo)}", index);
        }

        /// <summary>
        /// 报错时回滚下单数
        /// </summary>
        /// <param name="index"></param>
        /// <param name="bs"></param>
        /// <param name="amount"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateOrderAmountWhenFailed(int index, char bs, int amount)
        {
            // Undoes what AddInitialOrder booked before sending, on the grid and in the total, so
            // the resting quantity no longer counts against CheckGrid limits or blocks
            // CalcPendingEntrust on that grid. index is 1-based.
            GridTradeGrid grid = this.TradeGrids[index - 1];
            if (bs == EntrustBs.Buy)
            {
                grid.BuyOrderAmount -= amount;
                BuyOrderAmount -= amount;
            }
            else
            {
                grid.SellOrderAmount -= amount;
                SellOrderAmount -= amount;
            }
        }

        /// <summary>
        /// Folds one entrust report into the counters; oldEntrust is the stored state and
        /// newEntrust the fresh report, and either may be null. It returns false and changes
        /// nothing when the stored state already has status '5', '6', '8' or '9', or when the new
        /// report shows less filled quantity than stored, so a repeated report is not counted
        /// twice. Otherwise it updates grid and total counters, recomputes profit and may move
        /// CurrentGrid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateTradeProgress(int index, GridTradeEntrust oldEntrust, GridTradeEntrust newEntrust)
        {
            if (newEntrust != null)
            {
                if (oldEntrust != null)
                {
                    this.WriteLog(
                        $"ONo={OmitEntrustNo(oldEntrust.EntrustNo)} " +
                        $"OBS={oldEntrust.EntrustBS} OSt={oldEntrust.EntrustStatus}" +
                        $"OOda={oldEntrust.OrderAmount} OBna={oldEntrust.BusinessAmount} OBalance={oldEntrust.BusinessBalance} ", index, HSLogLevel.Debug);

                }
                this.WriteLog(
                    $"NNo={OmitEntrustNo(newEntrust.EntrustNo)} " +
                    $"NBS={newEntrust.EntrustBS} NSt={newEntrust.EntrustStatus}" +
                    $"NOda={newEntrust.OrderAmount} NBna={newEntrust.BusinessAmount} NBalance={newEntrust.BusinessBalance} ", index, HSLogLevel.Debug);
            }

            if (oldEntrust != null && newEntrust != null)
            {
                if (oldEntrust.EntrustStatus == '5' || oldEntrust.EntrustStatus == '6' || oldEntrust.EntrustStatus == '8' || oldEntrust.EntrustStatus == '9' || oldEntrust.BusinessAmount > newEntrust.BusinessAmount)
                {
                    return false;
                }
            }

            char bs;
            int orderAmount;
            int businessAmount;
            double busineSballance;
            if (newEntrust == null)
            {
                // 委托被撤单
                bs = oldEntrust.EntrustBS;
                // The only caller with no new report is GridTradePlusDataService's reload, which
                // restores a saved entrust into totals that start at zero, so its full amounts are
                // added.
                orderAmount = oldEntrust.OrderAmount;
                businessAmount = oldEntrust.BusinessAmount;
                busineSballance = oldEntrust.BusinessBalance;
            }
            else if (oldEntrust == null)
            {
                // 首次同步委托，初始化委托数据
                bs = newEntrust.EntrustBS;
                // First sight of an entrust: its filled quantity is taken off the order total,
                // which AddInitialOrder raised by the full order size, and added to the filled
                // totals. E.g. an order of 500 first reported with 300 filled gives order −300,
                // filled +300, plus the reported filled value.
                orderAmount = -newEntrust.BusinessAmount;
                businessAmount = newEntrust.BusinessAmount;
                busineSballance = newEntrust.BusinessBalance;
            }
            else
            {
                // 更新委托
                bs = newEntrust.EntrustBS;
                // Later reports add only the change against the stored report, e.g. filled 300
                // then 500 adds 200 and the difference in filled value.
                orderAmount = newEntrust.OrderAmount - oldEntrust.OrderAmount;
                businessAmount = newEntrust.BusinessAmount - oldEntrust.BusinessAmount;
                busineSballance = newEntrust.BusinessBalance - oldEntrust.BusinessBalance;
            }

            // The grid counters and the grid's profit are updated before the totals, from the same
            // deltas.
            CalcSubOrderAmount(index, bs, orderAmount, businessAmount, busineSballance);
            CalcSubProfit(index);

            CalcBS(bs, orderAmount, businessAmount, busineSballance);
            CalcProfit();

            // A running TriggerOrder strategy moves the boundary on a status '8' report, calling
            // MoveUp for a buy and MoveDown for a sell. The move is skipped when the grid's
            // WithdrawFlag is set; WithdrawOne sets that flag and AddInitialOrder clears it.
            if (this.TradeStatus == GridTradeStatus.Running && this.Parameter.OrderMode == OrderMode.TriggerOrder)
            {
                if (newEntrust != null && newEntrust.EntrustStatus == '8')
                {
                    bool moveGrid = true;
                    if (oldEntrust != null && oldEntrust.EntrustStatus == '8')
                    {
                        // 再次收到成交回报 -> 重复操作
                        moveGrid = false;
                        WriteLog("触发订单模式忽略多次部撤回报", index, HSLogLevel.Debug);
                    }
                    else if (this.TradeGrids[index - 1].WithdrawFlag == true)
                    {
                        // 已经催撤委托 -> 重复操作
                        moveGrid = false;
                        WriteLog("触发订单模式忽略催撤部撤回报", index, HSLogLevel.Debug);
                    }

                    if (moveGrid)
                    {
                        if (newEntrust.EntrustBS == EntrustBs.Buy)
                        {
                            MoveUp(index);
                        }
                        else
                        {
                            MoveDown(index);
                        }
                    }
                }
            }
            else if (this.TradeStatus == GridTradeStatus.Running && this.Parameter.OrderMode == OrderMode.TriggerOrderOptimized)
            {
                // In TriggerOrderOptimized only fills next to the boundary move it: a sell on grid
                // CurrentGrid moves down, and a buy on CurrentGrid + 1 moves up, matching the two
                // grids OnOrderLeft trades. Reports for other grids only update counters.
                if (newEntrust != null && newEntrust.EntrustStatus == '8')
                {
                    if (this.TradeGrids[index - 1].WithdrawFlag == true)
                    {
                        // 主动催撤委托单 -> 忽略
                        WriteLog("触发订单模式忽略催撤部撤回报", index, HSLogLevel.Debug);
                    }
                    else
                    {
                        if (index == this.CurrentGrid && newEntrust.EntrustBS == EntrustBs.Sell)
                        {
                            // 当前网格卖单成交 -> 下移
                            MoveDownVirtual(index);
                        }
                        else if (index == this.CurrentGrid + 1 && newEntrust.EntrustBS == EntrustBs.Buy)
                        {
                            // 当前网格上方格子买单成交 -> 上移
                            MoveUpVirtual(index);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 计算当前交易网格
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitCurrentGrid()
        {
            // Sets CurrentGrid to the 0-based position of the first grid whose UpPrice equals
            // InitPrice, or to the grid count when none does. E.g. UpPrices 10, 9.5 and 9 with
            // InitPrice 9.5 give 1, and InitPrice 9.7 gives 3. Read as 1-based indexes, grid 1 is
            // then a sell grid and grid 2 the first buy grid.
            int curGrid = 0;
            foreach (var x in this.TradeGrids)
            {
                if (DoubleHelper.DoubleEquals(this.Parameter.InitPrice, x.UpPrice))
                {
                    this.CurrentGrid = curGrid;
                    return;
                }
                curGrid++;
            }
            this.CurrentGrid = curGrid;
        }

        /// <summary>
        /// 重建策略
        /// </summary>
        /// <param name="clearFlag"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Rebuild(bool clearFlag)
        {
            // -1 leaves the position unset; CalcCurGrid clamps it to 0 on the next ATLastPrice
            // start, and until then GetBasePrice reports the first grid's UpPrice.
            this.CurrentGrid = -1;
            this.PrevGrid = -1;

            // Only the strategy totals are cleared here; the per-grid counters in TradeGrids are
            // not touched by this method.
            this.BuyOrderAmount = 0;
            this.BuyBusinessAmount = 0;
            this.BuyBusinessBalance = 0;

            this.SellOrderAmount = 0;
            this.SellBusinessAmount = 0;
            this.SellBusinessBalance = 0;

            this.Profit = 0;
            this.UnrealizedProfit = 0;

            // clearFlag also wipes the history figures. It deletes a file named from FundAccount,
            // an account-type character ('7' when IsCredit, else '0') and TradeId, resolved
            // against the process working directory.
            if (clearFlag)
            {
                this.HisHoldAmount = 0;
                this.HisHoldBalance = 0;
                this.HisProfit = 0;

                char exAccountType = this.Parameter.IsCredit ? '7' : '0';
                string exAccountFile = $"{this.FundAccount}_{exAccountType}_{this.TradeId}";
                if (File.Exists(exAccountFile))
                {
                    File.Delete(exAccountFile);
                }
            }
            else
            {
                // When history is kept, profit is recomputed from it alone: with all totals at
                // zero, Profit stays 0 and UnrealizedProfit becomes HisHoldAmount × Multiplier ×
                // (last − previous close), once a snapshot exists.
                CalcProfit();
            }
        }

        /// <summary>
        /// Refreshes TradeName from the code and exchange; an empty lookup leaves the current name
        /// in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTradeName()
        {
            string stockName = MarketExchangeTypeHelper.GetStockName(this.TradeCode, this.ExchangeType);
            if (string.IsNullOrEmpty(stockName) == false)
            {
                this.TradeName = stockName;
            }
        }

        /// <summary>
        /// Returns the price at the boundary. In range, that is the UpPrice of the 0-based grid at
        /// CurrentGrid; at or past the end it is the last grid's DownPrice, and below zero the
        /// first grid's UpPrice. E.g. with UpPrices 10, 9.5, 9 and DownPrices 9.5, 9, 8.5,
        /// CurrentGrid 1 gives 9.5, 3 gives 8.5 and −1 gives 10. It needs at least one grid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetBasePrice()
        {
            if (this.CurrentGrid >= this.TradeGrids.Count)
            {
                return this.TradeGrids.Last().DownPrice;
            }
            else if (this.CurrentGrid < 0)
            {
                return this.TradeGrids.First().UpPrice;
            }
            else
            {
                return this.TradeGrids[CurrentGrid].UpPrice;
            }
        }

        /// <summary>
        /// 根据价格计算当前交易网格
        /// </summary>
        /// <param name="price"></param>
        /// <param name="curGrid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int CalcCurGrid(double price, int curGrid)
        {
            // Returns the boundary position for a price, starting from curGrid clamped into
            // 0..Count − 1, and expects DownPrice and UpPrice to fall as the position rises. If
            // the price is below the DownPrice at curGrid, it walks up to the first position whose
            // DownPrice is at or below the price, or to Count. Otherwise it checks one position
            // lower and, if the price is above that UpPrice, walks down.
            if (curGrid < 0)
            {
                curGrid = 0;
            }
            else if (curGrid >= this.TradeGrids.Count)
            {
                curGrid = this.TradeGrids.Count - 1;
            }

            GridTradeGrid grid = this.TradeGrids[curGrid];
            if (DoubleHelper.DoubleLessThan(price, grid.DownPrice))
            {
                // 降格
                while (curGrid < this.TradeGrids.Count)
                {
                    if (DoubleHelper.DoubleGreaterThanEquals(price, this.TradeGrids[curGrid].DownPrice))
                    {
                        break;
                    }
                    curGrid++;
                }
                return curGrid;
            }

            // The band with no move runs from the DownPrice at curGrid to the UpPrice at curGrid −
            // 1. E.g. with 0-based grids 10–9.5, 9.5–9 and 9–8.5 and curGrid 1: price 9.7 or 9.2
            // stays 1, 8.7 gives 2, 8.2 gives 3 (past the last grid) and 10.3 gives 0.
            curGrid--;
            if (curGrid < 0)
            {
                curGrid = 0;
            }

            grid = this.TradeGrids[curGrid];
            if (DoubleHelper.DoubleGreaterThan(price, grid.UpPrice))
            {
                // 升格
                while (curGrid >= 0)
                {
                    if (DoubleHelper.DoubleLessThanEquals(price, this.TradeGrids[curGrid].UpPrice))
                    {
                        break;
                    }
                    curGrid--;
                }
                // curGrid ends on the grid whose UpPrice holds the price (or −1 above the first
                // grid), and the boundary lies one position further on.
                return curGrid + 1;
            }
            return curGrid + 1;
        }

        #endregion

        #region 交易下单

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string OmitEntrustNo(string a)
        {
            // Keeps only the text before the first '&' for logging, e.g. "123&x" becomes "123";
            // null stays null.
            return a == null ? null : a.Split('&')[0];
        }

        /// <summary>
        /// 交易处理（触发订单模式）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEntrustBSCyclic()
        {
            // 启动网格时 -> 发送初始委托单
            if (this.Parameter.StartMode == StartMode.ATLastPrice && !this.Parameter.ContinousTrade)
            {
                // For ATLastPrice starts without ContinousTrade, the boundary is re-derived from
                // LastPrice, which may have moved while AddInitOrder waited for BeginTime. The old
                // window's orders now on the wrong side are withdrawn, one sell and one buy for
                // each position moved.
                this.PrevGrid = this.CurrentGrid;
                this.CurrentGrid = CalcCurGrid(this.LastPrice, this.CurrentGrid);
                if (this.CurrentGrid > this.PrevGrid)
                {
                    this.WriteLog($"动态启动重算网格{this.PrevGrid}->{this.CurrentGrid}，操作底仓");
                    int diff = this.CurrentGrid - this.PrevGrid;
                    for (int i = 0; i < diff; i++)
                    {
                        // E.g. OrderGridCount 2, PrevGrid 3 and CurrentGrid 5 (diff 2) withdraw
                        // sells 2 and 3 and buys 4 and 5; the new window below is sells 5 and 4
                        // and buys 6 and 7.
                        WithdrawOne(this.PrevGrid + 1 - this.Parameter.OrderGridCount + i, EntrustBs.Sell);
                        WithdrawOne(this.PrevGrid + 1 + i, EntrustBs.Buy);
                    }
                }
                else if (this.CurrentGrid < this.PrevGrid)
                {
                    this.WriteLog($"动态启动重算网格{this.PrevGrid}->{this.CurrentGrid}，操作底仓");
                    int diff = this.PrevGrid - this.CurrentGrid;
                    for (int i = 0; i < diff; i++)
                    {
                        // The mirror case, e.g. OrderGridCount 2, PrevGrid 5 and CurrentGrid 3,
                        // withdraws buys 7 and 6 and sells 5 and 4; the new window is sells 3 and
                        // 2 and buys 4 and 5.
                        WithdrawOne(this.PrevGrid + this.Parameter.OrderGridCount - i, EntrustBs.Buy);
                        WithdrawOne(this.PrevGrid - i, EntrustBs.Sell);
                    }
                }
            }

            // 校验网格
            List<GridTradeOrder> checkOrders = new List<GridTradeOrder>();
            // Builds the resting window of OrderGridCount orders per side: sells on CurrentGrid,
            // CurrentGrid − 1, … and buys on CurrentGrid + 1, CurrentGrid + 2, ….
            // CalcPendingEntrust leaves out grids out of range, grids with no plan, grids already
            // holding an order on that side, volumes CheckGrid refuses and prices clamped past the
            // grid price.
            for (int i = 0; i < this.Parameter.OrderGridCount; i++)
            {
                GridTradeOrder upOrder = CalcPendingEntrust(this.CurrentGrid - i, EntrustBs.Sell);
                if (upOrder != null)
                {
                    checkOrders.Add(upOrder);
                }
                GridTradeOrder downOrder = CalcPendingEntrust(this.CurrentGrid + 1 + i, EntrustBs.Buy);
                if (downOrder != null)
                {
                    checkOrders.Add(downOrder);
                }
            }

            // 网格冲天 -> 忽略下单
            if (RecheckOrders(checkOrders))
            {
                // 下单
                foreach (var x in checkOrders)
                {
                    // The window is sent whole or not at all; each send books the amount on the
                    // grid and in the totals before OnEntrust fires.
                    AddInitialOrder(x);
                }
            }
        }

        /// <summary>
        /// 二次校验下单
        /// </summary>
        /// <param name="oders"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool RecheckOrders(List<GridTradeOrder> oders)
        {

            // Collects the highest buy price and the lowest sell price in the batch; if the best
            // buy reaches the best sell, the whole batch is refused. E.g. buys 9.00 and 8.50 with
            // sells 9.50 and 10.00 pass, while a buy and a sell both at 9.20 fail. An empty batch
            // or a batch with orders on only one side passes.
            double? buyPrice = null; // 买入价
            double? sellPrice = null; // 卖出价
            foreach (var order in oders)
            {
                if (order.EntrustBS == EntrustBs.Buy)
                {
                    buyPrice = DoubleHelper.DoubleGreaterThanEquals(buyPrice, order.EntrustPrice) ? buyPrice : order.EntrustPrice;
                }
                else
                {
                    sellPrice = DoubleHelper.DoubleLessThanEquals(sellPrice, order.EntrustPrice) ? sellPrice : order.EntrustPrice;
                }
            }

            // 网格冲天
            if (buyPrice != null && sellPrice != null && DoubleHelper.DoubleGreaterThanEquals(buyPrice.Value, sellPrice.Value))
            {
                this.WriteLog($"买价{buyPrice} >= 卖价{sellPrice} -> 重新计算委托价");
                return false;
            }

            return true;

        }

        /// <summary>
        /// 交易处理（触发订单模式）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RiseExceedCurrent()
        {
            // Picks the two grids next to the boundary: the 0-based grid at CurrentGrid (first buy
            // grid) and the one before it (last sell grid). At either end only one of them exists.
            GridTradeGrid upGrid = null;
            GridTradeGrid downGrid = null;
            if (this.CurrentGrid <= 0)
            {
                upGrid = this.TradeGrids[0];
            }
            else if (this.CurrentGrid >= this.TradeGrids.Count)
            {
                downGrid = this.TradeGrids.Last();
            }
            else
            {
                upGrid = this.TradeGrids[this.CurrentGrid];
                downGrid = this.TradeGrids[this.CurrentGrid - 1];
            }

            double price = 0.0;
            bool flag = false;
            // A buy trigger is bid 1 at or below the first buy grid's DownPrice, and a sell
            // trigger is offer 1 at or above the last sell grid's UpPrice. If both fire, the offer
            // price wins because it is assigned last.
            if (upGrid != null)
            {
                // 上行挡位价格
                double upPrice = QuoteHelper.GetHandicapPrice(this.Snapshot, Handicap.BidPrice1);
                if (DoubleHelper.DoubleLessThanEquals(upPrice, upGrid.DownPrice))
                {
                    flag = true;
                    price = upPrice;
                }
            }

            if (downGrid != null)
            {
                // 下行挡位价格
                double downPrice = QuoteHelper.GetHandicapPrice(this.Snapshot, Handicap.OfferPrice1);
                if (DoubleHelper.DoubleGreaterThanEquals(downPrice, downGrid.UpPrice))
                {
                    flag = true;
                    price = downPrice;
                }
            }
            if (flag == false)
            {
                return;
            }

            // The withdraws at the end use the PrevGrid value captured here, before
            // OnCurrentGridChanged replaces it with crtGrid.
            int prevGrid = this.PrevGrid;
            int crtGrid = this.CurrentGrid;
            // Recomputes the boundary from the trigger price; if it stays the same, nothing is
            // sent or withdrawn.
            int newGrid = CalcCurGrid(price, crtGrid);
            if (newGrid == crtGrid)
            {
                return;
            }

            GridTradeOrder order = null;
            if (newGrid > crtGrid)
            {
                // A move to a larger position buys and a move to a smaller one sells. A false flag
                // means the slippage limit refused the price, and then the boundary does not move;
                // a null order with flag true still moves it.
                order = CalcUpOrder(crtGrid, newGrid, out flag);
            }
            else if (newGrid < crtGrid)
            {
                order = CalcDownOrder(crtGrid, newGrid, out flag);
            }

            if (flag == false)
            {
                return;
            }

            OnCurrentGridChanged(crtGrid, newGrid, price);

            if (order != null)
            {
                AddInitialOrder(order);
            }
            // Withdraws the sell on grid PrevGrid and the buy on PrevGrid + 1, using the captured
            // value; WithdrawOne ignores indexes outside 1..Count.
            WithdrawOne(prevGrid, EntrustBs.Sell);
            WithdrawOne(prevGrid + 1, EntrustBs.Buy);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCurrentGridChanged(int prevGrid, int curGrid, double lastPrice)
        {
            // Logs the move with ↑ when the position number rises, otherwise ↓, and records both
            // ends.
            string msg = curGrid > prevGrid ? "↑" : "↓";
            this.WriteLog($"雾筏网格{prevGrid}->{curGrid}|{msg}|{lastPrice}");
            this.CurrentGrid = curGrid;
            this.PrevGrid = prevGrid;
        }

        /// <summary>
        /// 交易处理（触发订单模式：向上价格回移）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MoveUp(int index)
        {
            // Runs after a buy on grid index fills in TriggerOrder mode. The boundary moves one
            // position, the farthest sell (index − OrderGridCount) is withdrawn, and a buy
            // OrderGridCount further out plus a sell on the filled grid are placed. E.g. with
            // OrderGridCount 2, CurrentGrid 3, sells 2–3 and buys 4–5, buy 4 fills: CurrentGrid
            // becomes 4, sell 2 is withdrawn, and buy 6 and sell 4 are added.
            WriteLog($"做多回移，当前网格{this.CurrentGrid}", index);
            this.CurrentGrid += 1;
            WithdrawOne(index - this.Parameter.OrderGridCount, EntrustBs.Sell);

            // Outside the daily window the boundary still moves and the withdraw is still sent,
            // but no new orders are placed.
            int nowTime = int.Parse(DateTime.Now.ToString(StringConstants.TimeFormat));
            if (nowTime < this.Parameter.BeginTime || nowTime > this.Parameter.EndTime)
            {
                WriteLog("当前交易时间不在交易时间段 -> 不能下单!", index, HSLogLevel.Warning);
                return;
            }

            // 校验网格
            List<GridTradeOrder> checkOrders = new List<GridTradeOrder>();
            // Both replacement orders go through RecheckOrders together, so one crossing price
            // blocks both.
            GridTradeOrder upOrder = CalcPendingEntrust(index + this.Parameter.OrderGridCount, EntrustBs.Buy);
            if (upOrder != null)
            {
                checkOrders.Add(upOrder);
            }
            GridTradeOrder downOrder = CalcPendingEntrust(index, EntrustBs.Sell);
            if (downOrder != null)
            {
                checkOrders.Add(downOrder);
            }

            if (RecheckOrders(checkOrders))
            {
                foreach (var order in checkOrders)
                {
                    AddInitialOrder(order);
                }
            }
        }

        /// <summary>
        /// 交易处理（触发订单模式：向下价格回移）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MoveDown(int index)
        {
            // Mirror of MoveUp after a sell on grid index fills: the boundary moves back one, the
            // farthest buy (index + OrderGridCount) is withdrawn, and a sell OrderGridCount
            // further up plus a buy on the filled grid are placed. E.g. with OrderGridCount 2,
            // CurrentGrid 3, sells 2–3 and buys 4–5, sell 3 fills: CurrentGrid becomes 2, buy 5 is
            // withdrawn, and sell 1 and buy 3 are added.
            WriteLog($"做空回移，当前网格{this.CurrentGrid}", index);
            this.CurrentGrid -= 1;
            WithdrawOne(index + this.Parameter.OrderGridCount, EntrustBs.Buy);

            int nowTime = int.Parse(DateTime.Now.ToString(StringConstants.TimeFormat));
            if (nowTime < this.Parameter.BeginTime || nowTime > this.Parameter.EndTime)
            {
                WriteLog("当前交易时间不在交易时间段 -> 不能下单!", index, HSLogLevel.Warning);
                return;
            }

            // 校验网格
            List<GridTradeOrder> checkOrders = new List<GridTradeOrder>();
            GridTradeOrder upOrder = CalcPendingEntrust(index - this.Parameter.OrderGridCount, EntrustBs.Sell);
            if (upOrder != null)
            {
                checkOrders.Add(upOrder);
            }
            GridTradeOrder downOrder = CalcPendingEntrust(index, EntrustBs.Buy);
            if (downOrder != null)
            {
                checkOrders.Add(downOrder);
            }

            if (RecheckOrders(checkOrders))
            {
                foreach (var order in checkOrders)
                {
                    AddInitialOrder(order);
                }
            }
        }

        /// <summary>
        /// 交易处理（触发订单模式：当前网格多单成交，虚拟空单）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MoveUpVirtual(int index)
        {
            // After an optimized-mode buy fills, the low restarts at the price recorded when that
            // order was sent and the rebound clears, so the next buy waits for a fresh rebound.
            // The boundary then moves one position; no order is sent here, as OnOrderLeft places
            // the next one from later snapshots.
            lock (lockObj)
            {
                this.MinPriceInFall = this.PriceWhenOrderLeft;
                this.RiseWaveInFall = 0;
            }
            WriteLog("做多标志位，多单成交，上移网格，虚拟空单成交", index);
            this.CurrentGrid += 1;
        }

        /// <summary>
        /// 交易处理（触发订单模式：当前网格空单成交，虚拟多单）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MoveDownVirtual(int index)
        {
            // Mirror for a filled sell: the high restarts at the price recorded when the sell was
            // sent, the pullback clears, and then the boundary moves back one position.
            lock (lockObj)
            {
                this.MaxPriceInRise = this.PriceWhenOrderLeft;
                this.FallWaveInRise = 0;
            }
            WriteLog("做空标志位，空单成交，下移网格，虚拟多单成交", index);
            this.CurrentGrid -= 1;
        }

        /// <summary>
        /// 多空交叉做T
        /// </summary>
        /// <param name="prevTrade"></param>
        /// <param name="nextTrade"></param>
        private GridTradeOrder CalcUpOrder(int prevTrade, int nextTrade, out bool flag)
        {
            // Builds the buy for a boundary move from prevTrade to a larger nextTrade. flag false
            // tells the caller the slippage limit refused the price and the move must not happen;
            // a null return with flag true means there was nothing to buy.
            flag = true;
            // The first buy grid is prevTrade + 1 (1-based); outside 1..Count there is nothing to
            // buy.
            int index = prevTrade + 1;
            if (index < 1 || index > this.TradeGrids.Count)
            {
                return null;
            }

            var index2Grid = this.TradeGrids[index - 1];
            double entrustPrice = index2Grid.DownPrice;

            // 触发订单模式 -> 跳到卖盘价
            if (this.Parameter.OrderMode == OrderMode.TriggerOrder)
            {
                // In TriggerOrder mode the price comes from the configured book level plus
                // BuyHandicapOffset ticks, rounded to 4 decimals. E.g. a level price of 9.02 with
                // offset 2 and PriceStep 0.01 gives 9.04; with SlippageLimit 3 and DownPrice 9.00
                // the cap is 9.03, so the order is refused.
                entrustPrice = QuoteHelper.GetHandicapPrice(this.Snapshot, this.Parameter.BuyHandicap);
                entrustPrice = Math.Round(entrustPrice + this.Parameter.BuyHandicapOffset * this.Parameter.PriceStep, 4);

                // 滑点限价
                if (this.Parameter.SlippageLimit != null)
                {
                    double maxPrice = Math.Round(index2Grid.DownPrice + this.Parameter.SlippageLimit.Value * this.Parameter.PriceStep, 4);
                    if (DoubleHelper.DoubleGreaterThan(entrustPrice, maxPrice))
                    {
                        this.WriteLog($"买入委托价格{entrustPrice} > 滑点限价{maxPrice} -> 不下单!, 最新价={this.LastPrice}", index, HSLogLevel.Warning);
                        flag = false;
                        return null;
                    }
                }
            }

            // Walks the grids passed over, from index up to nextTrade. Grids with a resting buy
            // are skipped, every other grid adds its checked volume, and the first grid CheckGrid
            // refuses ends the walk; without ContinousTrade only one grid's volume is taken. E.g.
            // crossing grids 4–6 with 100 each under ContinousTrade gives one order of 300 booked
            // on grid 4.
            int cnt = index;
            int amount = 0;
            string reason;
            while (cnt <= nextTrade && cnt <= this.TradeGrids.Count)
            {
                var grid = this.TradeGrids[cnt - 1];
                if (grid.BuyOrderAmount > 0)
                {
                    this.WriteLog($"接上下一个网格数{grid.BuyOrderAmount}", cnt, HSLogLevel.Debug);
                    ++cnt;
                }
                else
                {
                    int r = CheckGrid(grid, EntrustBs.Buy, out reason);
                    if (r <= 0)
                    {
                        this.WriteLog(reason, cnt, HSLogLevel.Warning);
                        break;
                    }
                    else
                    {
                        amount += r;
                        cnt++;
                        if (this.Parameter.ContinousTrade == false)
                        {
                            break;
                        }
                    }
                }
            }

            if (amount <= 0)
            {
                return null;
            }

            var order = new GridTradeOrder();
            order.GridIndex = index;
            order.EntrustType = '0';
            order.ExchangeType = this.ExchangeType;
            order.StockCode = this.TradeCode;
            order.EntrustBS = EntrustBs.Buy;
            order.EntrustAmount = amount;
            order.EntrustPrice = entrustPrice;
            // Clamping can still move the price to the cage or the daily limit after the slippage
            // check.
            this.CheckOrderPriceLimit(order);
            return order;
        }

        /// <summary>
        /// 多空交叉做T
        /// </summary>
        /// <param name="prevTrade"></param>
        /// <param name="nextTrade"></param>
        private GridTradeOrder CalcDownOrder(int prevTrade, int nextTrade, out bool flag)
        {
            // Mirror of CalcUpOrder for a move to a smaller position. It sells from grid prevTrade
            // at its UpPrice, or in TriggerOrder mode at the configured book level minus
            // SellHandicapOffset ticks, refused below UpPrice − SlippageLimit ticks.
            flag = true;
            int index = prevTrade;
            if (index < 1 || index > this.TradeGrids.Count)
            {
                return null;
            }

            var index2Grid = this.TradeGrids[index - 1];
            double entrustPrice = index2Grid.UpPrice;

            if (this.Parameter.OrderMode == OrderMode.TriggerOrder)
            {
                // 单网格 -> 跳到买盘价
                entrustPrice = QuoteHelper.GetHandicapPrice(this.Snapshot, this.Parameter.SellHandicap);

                entrustPrice = Math.Round(entrustPrice - this.Parameter.SellHandicapOffset * this.Parameter.PriceStep, 4);

                // 滑点限价
                if (this.Parameter.SlippageLimit != null)
                {
                    double minPrice = Math.Round(index2Grid.UpPrice - this.Parameter.SlippageLimit.Value * this.Parameter.PriceStep, 4);
                    if (DoubleHelper.DoubleLessThan(entrustPrice, minPrice))
                    {
                        this.WriteLog($"卖出委托价格{entrustPrice} < 滑点限价{minPrice} -> 不下单!, 最新价={this.LastPrice}", index, HSLogLevel.Warning);
                        flag = false;
                        return null;
                    }
                }
            }

            int cnt = index;
            int amount = 0;
            string reason;
            // The walk goes down while cnt is above nextTrade; e.g. prevTrade 5 and nextTrade 2
            // with 100 per grid give one sell of 300 from grids 5, 4 and 3 booked on grid 5 under
            // ContinousTrade, or 100 without it.
            while (cnt > nextTrade && cnt >= 1)
            {
                var grid = this.TradeGrids[cnt - 1];
                if (grid.SellOrderAmount > 0)
                {
                    WriteLog($"接上下一个网格数{grid.SellOrderAmount}", cnt, HSLogLevel.Debug);
                    --cnt;
                }
                else
                {
                    int r = CheckGrid(grid, EntrustBs.Sell, out reason);
                    if (r <= 0)
                    {
                        this.WriteLog(reason, cnt, HSLogLevel.Warning);
                        break;
                    }
                    else
                    {
                        amount += r;
                        cnt--;
                        if (this.Parameter.ContinousTrade == false)
                        {
                            break;
                        }
                    }
                }
            }

            if (amount <= 0)
            {
                return null;
            }

            var order = new GridTradeOrder();
            order.GridIndex = index;
            order.EntrustType = '0';
            order.ExchangeType = this.ExchangeType;
            order.StockCode = this.TradeCode;
            order.EntrustBS = EntrustBs.Sell;
            order.EntrustAmount = amount;
            order.EntrustPrice = entrustPrice;
            this.CheckOrderPriceLimit(order);
            return order;
        }

        /// <summary>
        /// 交易处理（触发订单模式：计算下单）
        /// </summary>
        /// <param name="index"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private GridTradeOrder CalcPendingEntrust(int index, char flag)
        {
            // Builds a resting order at the grid's own price, a buy at DownPrice or a sell at
            // UpPrice. index is 1-based; the result is null for out-of-range or zero-plan grids,
            // for grids that already hold an order on this side, and for volumes CheckGrid
            // refuses.
            if (index < 1 || index > this.TradeGrids.Count)
            {
                this.WriteLog($"格子超出范围 -> 不下单!, 范围=[1-{this.TradeGrids.Count}]", index, HSLogLevel.Debug);
                return null;
            }

            GridTradeGrid grid = this.TradeGrids[index - 1];
            if (grid.PlanAmount <= 0)
            {
                this.WriteLog($"计划交易量{grid.PlanAmount} -> 不下单!", index, HSLogLevel.Debug);
                return null;
            }

            if (flag == EntrustBs.Buy && grid.BuyOrderAmount > 0)
            {
                WriteLog($"接上下一个网格数{grid.BuyOrderAmount}", index, HSLogLevel.Debug);
                return null;
            }
            else if (flag == EntrustBs.Sell && grid.SellOrderAmount > 0)
            {
                WriteLog($"接上下一个网格数{grid.SellOrderAmount}", index, HSLogLevel.Debug);
                return null;
            }

            // 试算交易量是否满足手数
            string msg;
            int volume = CheckGrid(grid, flag, out msg);
            if (volume <= 0)
            {
                this.WriteLog(msg, index);
                return null;
            }

            // 创建订单
            GridTradeOrder order = new GridTradeOrder();
            order.GridIndex = index;
            order.EntrustType = '0';
            order.ExchangeType = this.ExchangeType;
            order.StockCode = this.TradeCode;
            order.EntrustBS = flag;
            order.EntrustAmount = volume;
            order.EntrustPrice = flag == EntrustBs.Buy ? grid.DownPrice : grid.UpPrice;
            // After clamping, a buy raised above DownPrice or a sell lowered below UpPrice is
            // dropped rather than sent at a worse price; e.g. a buy at 9.00 under a cage floor of
            // 9.80 is raised to 9.80 and then skipped.
            this.CheckOrderPriceLimit(order);

            // 载入时网格错误：检查是否已经穿越挡位
            if (flag == EntrustBs.Buy && DoubleHelper.DoubleGreaterThan(order.EntrustPrice, grid.DownPrice))
            {
                this.WriteLog($"滑点跳过 ->委托价格{order.EntrustPrice} > 交易价格{grid.DownPrice}", index, HSLogLevel.Debug);
                return null;
            }
            else if (flag == EntrustBs.Sell && DoubleHelper.DoubleLessThan(order.EntrustPrice, grid.UpPrice))
            {
                this.WriteLog($"滑点跳过 ->委托价格{order.EntrustPrice} < 交易价格{grid.UpPrice}", index, HSLogLevel.Debug);
                return null;
            }

            return order;
        }

        /// <summary>
        /// 交易处理（触发订单模式：虚拟下单）
        /// </summary>
        /// <param name="index"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private GridTradeOrder CalcMarketableLimitEntrust(int index, char flag)
        {
            // Builds one book-priced order for OnOrderLeft. Like CalcPendingEntrust it checks
            // range, plan and CheckGrid, but it does not look for a resting order on the grid, and
            // it prices from the configured book level with offset ticks. It refuses the order
            // when the price lies more than SlippageLimit ticks past the grid price.
            if (index < 1 || index > this.TradeGrids.Count)
            {
                WriteLog($"格子超出范围 -> 不下单!, 范围=[1-{this.TradeGrids.Count}]", index, HSLogLevel.Debug);
                return null;
            }

            var grid = this.TradeGrids[index - 1];
            if (grid.PlanAmount <= 0)
            {
                WriteLog($"计划交易量{grid.PlanAmount} -> 不下单!", index, HSLogLevel.Debug);
                return null;
            }

            string msg;
            int volume = CheckGrid(grid, flag, out msg);
            if (volume <= 0)
            {
                WriteLog(msg, index);
                return null;
            }

            double price = 0.0;
            if (flag == EntrustBs.Buy)
            {
                // 交易价格 -> 买盘价格
                price = QuoteHelper.GetHandicapPrice(this.Snapshot, this.Parameter.BuyHandicap);
                price = Math.Round(price + this.Parameter.BuyHandicapOffset * this.Parameter.PriceStep, 4);

                // 滑点限价
                if (this.Parameter.SlippageLimit != null)
                {
                    // E.g. a buy level price of 9.10 with BuyHandicapOffset 1 and PriceStep 0.01
                    // gives 9.11; DownPrice 9.10 with SlippageLimit 2 allows up to 9.12, so the
                    // order passes.
                    double maxPrice = Math.Round(grid.DownPrice + this.Parameter.SlippageLimit.Value * this.Parameter.PriceStep, 4);
                    if (DoubleHelper.DoubleGreaterThan(price, maxPrice))
                    {
                        this.WriteLog($"买入委托价格{price} > 滑点限价{maxPrice} -> 不下单!, 最新价={this.LastPrice}", index, HSLogLevel.Warning);
                        return null;
                    }
                }
            }
            else
            {
                // 交易价格 -> 卖盘价格
                price = QuoteHelper.GetHandicapPrice(this.Snapshot, this.Parameter.SellHandicap);
                price = Math.Round(price - this.Parameter.SellHandicapOffset * this.Parameter.PriceStep, 4);

                // 滑点限价
                if (this.Parameter.SlippageLimit != null)
                {
                    double minPrice = Math.Round(grid.UpPrice - this.Parameter.SlippageLimit.Value * this.Parameter.PriceStep, 4);
                    if (DoubleHelper.DoubleLessThan(price, minPrice))
                    {
                        this.WriteLog($"卖出委托价格{price} < 滑点限价{minPrice} -> 不下单!, 最新价={this.LastPrice}", index, HSLogLevel.Warning);
                        return null;
                    }
                }
            }

            // 创建订单
            GridTradeOrder order = new GridTradeOrder();
            order.GridIndex = index;
            order.EntrustType = '0';
            order.ExchangeType = this.ExchangeType;
            order.StockCode = this.TradeCode;
            order.EntrustBS = flag;
            order.EntrustAmount = volume;
            order.EntrustPrice = price;
            this.CheckOrderPriceLimit(order);
            return order;
        }

        #endregion

        #region 催撤委托

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddInitialOrder(GridTradeOrder order)
        {
            // Books the order before sending it. Clearing WithdrawFlag lets later fills on this
            // grid move the boundary again, and adding the amount to the grid and total counters
            // makes CheckGrid and CalcPendingEntrust see it at once. UpdateOrderAmountWhenFailed
            // takes the amount back if the send fails, and the success log is written whether or
            // not OnEntrust has a handler.
            GridTradeGrid grid = this.TradeGrids[order.GridIndex - 1];

            // 首次调用
            grid.WithdrawFlag = false;

            // 更新 - 网格总委托量
            if (order.EntrustBS == EntrustBs.Buy)
            {
                grid.BuyOrderAmount += order.EntrustAmount;
                this.BuyOrderAmount += order.EntrustAmount;
            }
            else
            {
                grid.SellOrderAmount += order.EntrustAmount;
                this.SellOrderAmount += order.EntrustAmount;
            }

            // 下单
            this.OnEntrust?.Invoke(this, new GridTradeOrderEventArgs(order));

            string msg = order.EntrustBS == EntrustBs.Buy ? "买单" : "卖单";
            WriteLog($"{msg}下单{order.EntrustAmount}@{order.EntrustPrice}成功", order.GridIndex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseEvent(int index, GridTradeEntrust oldEntrust)
        {
            // A withdraw request travels through the same OnEntrust event as a new order, marked
            // by EntrustType '2' and carrying the entrust number to withdraw.
            GridTradeOrder order = new GridTradeOrder();
            order.GridIndex = index;
            order.EntrustType = '2';
            order.ExchangeType = oldEntrust.ExchangeType;
            order.EntrustNo = oldEntrust.EntrustNo;
            this.OnEntrust?.Invoke(this, new GridTradeOrderEventArgs(order));
        }

        /// <summary>
        /// 催撤单个网格委托
        /// </summary>
        /// <param name="index"></param>
        /// <param name="bs"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WithdrawOne(int index, char bs)
        {
            // Indexes outside 1..Count are ignored, so callers can pass window edges without
            // checking. The flag is set before any lookup, so fills reported for this grid
            // afterwards do not move the boundary in either mode until AddInitialOrder sends a new
            // order there.
            if (index < 1 || index > this.TradeGrids.Count)
            {
                return;
            }

            this.TradeGrids[index - 1].WithdrawFlag = true;

            GridId gridId = new GridId() { TradeId = this.TradeId, GridIndex = index };
            // Each known entrust of this grid and side gets a withdraw request; only when there
            // are none is the grid's outstanding request from GetSecuRequest handed to
            // AddRequestForWithdraw. One call therefore acts on the entrusts or on that request,
            // never on both.
            var entrusts = this.GridTrade.DataService.GetSecuOrder(gridId, bs);
            if (entrusts != null && entrusts.Count > 0)
            {
                foreach (var e in entrusts)
                {
                    RaiseEvent(index, e);
                    this.WriteLog($"催撤：{OmitEntrustNo(e.EntrustNo)}", index);
                }
                return;
            }

            var lp = this.GridTrade.DataService.GetSecuRequest(gridId, bs);
            if (lp != null)
            {
                this.GridTrade.DataService.AddRequestForWithdraw(lp.Value);
                this.WriteLog($"催撤（预）：{lp.Value}", index);
            }
        }

        /// <summary>
        /// 批量催撤网格交易委托
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WithdrawAll(bool onlyBuy)
        {
            // Walks every grid from 1 to Count; with onlyBuy the sell side is left resting.
            for (int i = 1; i <= this.TradeGrids.Count; i++)
            {
                if (onlyBuy == false)
                {
                    WithdrawOne(i, EntrustBs.Sell);
                }
                WithdrawOne(i, EntrustBs.Buy);
            }
        }

        #endregion

        #region 交易波动性 - 触发订单模式（优化）

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalcPriceWave()
        {
            lock (lockObj)
            {
                // Tracks the high and low since the last reset and how far the price has come back
                // from each, as fractions. E.g. a high of 10.00 then 9.80 gives FallWaveInRise
                // 0.02, and a low of 9.50 then 9.69 gives RiseWaveInFall 0.02. A new high clears
                // the pullback and a new low clears the rebound.
                decimal price = this.Snapshot.LastPrice;
                if (this.MaxPriceInRise <= decimal.Zero)
                {
                    this.MaxPriceInRise = price;
                }
                else if (price > this.MaxPriceInRise)
                {
                    this.MaxPriceInRise = price;
                    this.FallWaveInRise = 0;
                }
                else
                {
                    this.FallWaveInRise = (this.MaxPriceInRise - price) / this.MaxPriceInRise;
                }

                if (this.MinPriceInFall <= decimal.Zero)
                {
                    this.MinPriceInFall = price;
                }
                else if (price < this.MinPriceInFall)
                {
                    this.MinPriceInFall = price;
                    this.RiseWaveInFall = 0;
                }
                else
                {
                    this.RiseWaveInFall = (price - this.MinPriceInFall) / this.MinPriceInFall;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnOrderLeft()
        {
            // Same boundary grids as RiseExceedCurrent; each side acts only when its grid has no
            // resting order of that side, so at most one triggered order works per side.
            GridTradeGrid upGrid = null;
            GridTradeGrid downGrid = null;
            if (this.CurrentGrid <= 0)
            {
                upGrid = this.TradeGrids[0];
            }
            else if (this.CurrentGrid >= this.TradeGrids.Count)
            {
                downGrid = this.TradeGrids.Last();
            }
            else
            {
                upGrid = this.TradeGrids[this.CurrentGrid];
                downGrid = this.TradeGrids[this.CurrentGrid - 1];
            }

            if (upGrid != null && upGrid.BuyOrderAmount == 0)
            {
                double buyPrice = QuoteHelper.GetHandicapPrice(this.Snapshot, Handicap.BidPrice1);
                // Bid 1 at or below the buy grid's DownPrice arms the buy, but with BuyTurn above
                // zero it waits until the rebound from the low reaches BuyTurn. E.g. with BuyTurn
                // 0.01 and a low of 9.00, a price of 9.05 gives about 0.0056 and waits, while 9.10
                // gives about 0.011 and trades. It then withdraws the sell on the boundary grid,
                // sends a buy on the next grid and returns without checking the sell side.
                if (DoubleHelper.DoubleLessThanEquals(buyPrice, upGrid.DownPrice))
                {
                    if (this.Parameter.BuyTurn > decimal.Zero && this.Parameter.BuyTurn > this.RiseWaveInFall)
                    {
                        this.WriteLog(
                           $"买一档={buyPrice} 最新价={this.LastPrice}  做多标志位={this.MinPriceInFall} 反弹值={this.RiseWaveInFall} 反弹限值={this.Parameter.BuyTurn}",
                            this.CurrentGrid + 1, HSLogLevel.Debug);
                        return;
                    }
                    this.WriteLog($"触发挂单买一档={buyPrice} 最新价={this.LastPrice}"
                        , this.CurrentGrid + 1);
                    this.WithdrawOne(this.CurrentGrid, EntrustBs.Sell);
                    GridTradeOrder order = this.CalcMarketableLimitEntrust(this.CurrentGrid + 1, EntrustBs.Buy);
                    if (order != null)
                    {
                        // 报单成功
                        this.AddInitialOrder(order);
                        // MoveUpVirtual restarts the low from this price once the buy fills.
                        this.PriceWhenOrderLeft = this.Snapshot.LastPrice;
                    }
                    return;
                }
                else if (DoubleHelper.DoubleLessThanEquals(this.LastPrice, upGrid.DownPrice))
                {
                    // When the last price has reached the grid but bid 1 has not, nothing is sent;
                    // the case is only logged.
                    this.WriteLog($"买一档={buyPrice} 跌停回打最新价={this.LastPrice}", this.CurrentGrid + 1, HSLogLevel.Debug);
                }
            }

            if (downGrid != null && downGrid.SellOrderAmount == 0)
            {
                double sellPrice = QuoteHelper.GetHandicapPrice(this.Snapshot, Handicap.OfferPrice1);
                // The sell side mirrors the buy side. Offer 1 at or above the sell grid's UpPrice
                // arms it, and SellTurn makes it wait for a pullback from the high of at least
                // that fraction. When it fires, it withdraws the buy on CurrentGrid + 1 and sends
                // a book-priced sell on grid CurrentGrid.
                if (DoubleHelper.DoubleGreaterThanEquals(sellPrice, downGrid.UpPrice))
                {
                    if (this.Parameter.SellTurn > decimal.Zero && this.Parameter.SellTurn > this.FallWaveInRise)
                    {
                        this.WriteLog(
                           $"买一档={sellPrice} 最新价={this.LastPrice}  做空标志位={this.MaxPriceInRise} 冲高值={this.FallWaveInRise} 冲高限值={this.Parameter.SellTurn}",
                            this.CurrentGrid + 1, HSLogLevel.Debug);
                        return;
                    }
                    this.WriteLog($"触发挂单买一档={sellPrice} 最新价={this.LastPrice}", this.CurrentGrid);
                    this.WithdrawOne(CurrentGrid + 1, EntrustBs.Buy);
                    GridTradeOrder order = this.CalcMarketableLimitEntrust(this.CurrentGrid, EntrustBs.Sell);
                    if (order != null)
                    {
                        // 报单成功
                        this.AddInitialOrder(order);
                        this.PriceWhenOrderLeft = this.Snapshot.LastPrice;

                    }
                    return;
                }
                else if (DoubleHelper.DoubleGreaterThanEquals(this.LastPrice, downGrid.UpPrice))
                {
                    this.WriteLog($"买一档={sellPrice} 涨停打最新价={this.LastPrice}", this.CurrentGrid, HSLogLevel.Debug);
                }
            }
        }

        #endregion

        #region 输出日志

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckOrderPriceLimit(GridTradeOrder order)
        {
            // Without a snapshot the price stays as computed.
            if (this.Snapshot == null)
            {
                return;
            }

            // For stock classes in normal trading, a PriceCage above zero keeps the price within
            // that fraction of the last price, rounding the upper bound by Ceiling and the lower
            // by Down with PriceStep. E.g. a last price of 10.00 with PriceCage 0.02 and PriceStep
            // 0.01 gives bounds of 10.20 and 9.80, so a buy at 9.50 becomes 9.80.
            if (this.TradeClass == GridTradeClass.Stock || this.TradeClass == GridTradeClass.StockSTB)
            {
                // 股票 -> 限制下单最大的偏差
                if (this.Snapshot.TradeStatus == QUABERIX.Common.Models.TradeStatus.Normal)
                {
                    if (this.Parameter.PriceCage != null && DoubleHelper.DoubleGreaterThan(this.Parameter.PriceCage, 0))
                    {
                        double maxPrice = Utility.Round((double)this.Snapshot.LastPrice * (1 + this.Parameter.PriceCage.Value), this.Parameter.PriceStep, RoundType.Ceiling);
                        double minPrice = Utility.Round((double)this.Snapshot.LastPrice * (1 - this.Parameter.PriceCage.Value), this.Parameter.PriceStep, RoundType.Down);
                        if (DoubleHelper.DoubleGreaterThan(order.EntrustPrice, maxPrice))
                        {
                            order.EntrustPrice = maxPrice;
                        }
                        else if (DoubleHelper.DoubleLessThan(order.EntrustPrice, minPrice))
                        {
                            order.EntrustPrice = minPrice;
                        }
                    }
                }
            }

            // 交易价格 -> 涨跌停价
            if (this.Snapshot.UpPrice > decimal.Zero && DoubleHelper.DoubleGreaterThan(order.EntrustPrice, (double)this.Snapshot.UpPrice))
            {
                // The daily-limit clamp runs after the cage for every trade class; a zero UpPrice
                // or DownPrice in the snapshot disables that side.
                order.EntrustPrice = (double)this.Snapshot.UpPrice;
            }
            else if (this.Snapshot.DownPrice > decimal.Zero && DoubleHelper.DoubleLessThan(order.EntrustPrice, (double)this.Snapshot.DownPrice))
            {
                order.EntrustPrice = (double)this.Snapshot.DownPrice;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteLog(string msg, HSLogLevel level = HSLogLevel.Normal)
        {
            // Prefixes the message with code and name and tags it with the first six characters of
            // TradeId, so TradeId needs at least six characters; a generated id has 32.
            this.GridTrade.LogPlugin.AddLog(string.Format("[{0}-{1}]{2}", this.TradeCode, this.TradeName, msg), level, this.TradeId.Substring(0, 6));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteLog(string msg, int index, HSLogLevel level = HSLogLevel.Normal)
        {
            // Same format with the 1-based grid index placed before the message.
            this.GridTrade.LogPlugin.AddLog(string.Format("[{0}-{1}]{2}|{3}", this.TradeCode, this.TradeName, index, msg), level, this.TradeId.Substring(0, 6));
        }

        #endregion

        #region 交易处理（初次）

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void eh_Snapshot(QuoteSnapshot a)
        {
            // Used by Start's ex-rights check: an ex-rights name sends the strategy to Sleeping,
            // and Start then returns before setting Running.
            if (QuoteHelper.IsDR(a.Name))
            {
                this.WriteLog($"启动睡眠：除权除息", HSLogLevel.Warning);
                this.TradeStatus = GridTradeStatus.Sleeping;
                return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void eh_TxSnapshot(QuoteSnapshot a)
        {
            // Supplies Start's fallback price: a non-positive last price is replaced by the
            // previous close with zero change, so a start before the first trade can still place
            // the boundary. Snapshot is not set here.
            this.WriteLog($"获取行情数据异常 {a.TimeStamp} {a.ProdCode} {a.LastPrice}", HSLogLevel.Debug);
            if (a.LastPrice <= decimal.Zero)
            {
                this.LastPrice = (double)a.PreClose;
                this.ChangePrice = 0;
                this.ChangePercent = 0;
            }
            else
            {
                this.LastPrice = (double)a.LastPrice;
                this.ChangePrice = (double)a.Change;
                this.ChangePercent = (double)a.ChangePct;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddInitOrder()
        {
            // Timer callback scheduled by Start for BeginTime; it sends the TriggerOrder window
            // from whatever LastPrice holds by then.
            this.WriteLog("当前交易时间在交易时间段 -> 启动延迟下单!");
            OnEntrustBSCyclic();
        }

        private void CalcProfit()
        {
            // Needs a snapshot with a non-zero last price; until one arrives, the profit figures
            // keep their values.
            if (this.Snapshot == null || this.Snapshot.LastPrice == decimal.Zero)
            {
                return;
            }

            // Profit is the cash result of the fills, and UnrealizedProfit adds the change in
            // position value against the previous close. E.g. with HisHoldAmount 1,000, Multiplier
            // 1 and a previous close of 10, buying 200 for 1,960 and selling 100 for 1,010 at a
            // last price of 10.1 give hisgs 10,000 and nowgs 11,110. Profit is then −950 and
            // UnrealizedProfit 160.
            double hisgs = this.HisHoldAmount * this.Parameter.Multiplier * (double)this.Snapshot.PreClose;
            double nowgs = (this.HisHoldAmount + this.BuyBusinessAmount - this.SellBusinessAmount) * this.Parameter.Multiplier * (double)this.Snapshot.LastPrice;
            this.Profit = this.SellBusinessBalance - this.BuyBusinessBalance;
            this.UnrealizedProfit = this.SellBusinessBalance - this.BuyBusinessBalance + nowgs - hisgs;
        }

        private void CalcSubOrderAmount(int index, char bs, int orderAmount, int businessAmount, double businessBalance)
        {
            // Adds report deltas to one grid's counters; index is 1-based, and deltas can be
            // negative, as on the first report of an entrust.
            GridTradeGrid s = this.TradeGrids[index - 1];
            if (bs == EntrustBs.Buy)
            {
                s.BuyOrderAmount += orderAmount;
                s.BuyBusinessAmount += businessAmount;
                s.BuyBusinessBalance += businessBalance;
            }
            else
            {
                s.SellOrderAmount += orderAmount;
                s.SellBusinessAmount += businessAmount;
                s.SellBusinessBalance += businessBalance;
            }
        }

        private void CalcSubProfit(int index)
        {
            GridTradeGrid s = this.TradeGrids[index - 1];
            CalcSubProfit(s);
        }

        private void CalcSubProfit(GridTradeGrid s)
        {
            if (this.Snapshot == null || this.Snapshot.LastPrice == decimal.Zero)
            {
                return;
            }

            // Same valuation as CalcProfit, but per grid from the grid's own history and fills;
            // the grid keeps a single Profit figure that already includes the change in position
            // value.
            double hisgs = s.HisHoldAmount * this.Parameter.Multiplier * (double)this.Snapshot.PreClose;
            double nowgs = (s.HisHoldAmount + s.BuyBusinessAmount - s.SellBusinessAmount) * this.Parameter.Multiplier * (double)this.Snapshot.LastPrice;
            s.Profit = s.SellBusinessBalance - s.BuyBusinessBalance + nowgs - hisgs;
        }

        private void CalcBS(char bs, int orderAmount, int businessAmount, double businessBalance)
        {
            // Adds the same deltas as CalcSubOrderAmount to the strategy totals.
            if (bs == '1')
            {
                this.BuyOrderAmount += orderAmount;
                this.BuyBusinessAmount += businessAmount;
                this.BuyBusinessBalance += businessBalance;
            }
            else
            {
                this.SellOrderAmount += orderAmount;
                this.SellBusinessAmount += businessAmount;
                this.SellBusinessBalance += businessBalance;
            }
        }

        private int CheckGrid(GridTradeGrid grid, char bs, out string msg)
        {
            msg = string.Empty;
            // Returns the volume for this grid, or 0 with a reason in msg. The plan is rounded
            // with AmountStep by Ceiling and must reach MinAmount. Buys must keep holdings,
            // resting buys and the new volume within MaxHoldAmount, and their value within
            // MaxHoldBalance × 10000. Sells must leave at least MinHoldAmount after resting sells,
            // and a value of at least MinHoldBalance × 10000 when MinHoldBalance is above zero.
            int volume = Utility.Round(grid.PlanAmount, this.Parameter.AmountStep, RoundType.Ceiling);
            if (volume < this.Parameter.MinAmount)
            {
                msg = $"签到失败{volume} < 最小数{this.Parameter.MinAmount}";
                return 0;
            }

            if (bs == EntrustBs.Buy)
            {
                if (this.LongHoldAmount + volume + this.BuyOrderAmount > this.Parameter.MaxHoldAmount)
                {
                    msg = $"持仓计数不足 大于 {this.Parameter.MaxHoldAmount} >= {this.LongHoldAmount} + {this.BuyOrderAmount} + {volume}";
                    return 0;
                }

                // Resting and new quantities are valued at LastPrice × Multiplier. E.g.
                // MaxHoldBalance 50 allows 500,000; with HoldBalance 400,000, 500 resting and
                // 1,000 new at 10 and Multiplier 1 add 15,000, so a total of 415,000 passes.
                double alreadyGz = this.BuyOrderAmount * this.LastPrice * this.Parameter.Multiplier;
                double buyGz = volume * this.LastPrice * this.Parameter.Multiplier;

                // 持仓市值上限
                if (DoubleHelper.DoubleGreaterThan(this.HoldBalance + buyGz + alreadyGz, this.Parameter.MaxHoldBalance * 10000))
                {
                    msg = $"超过持仓市值{this.Parameter.MaxHoldBalance} ->！ 市值 >= {this.HoldBalance} + {this.BuyOrderAmount} + {volume}, 最新价={this.LastPrice}";
                    return 0;
                }
            }
            else if (bs == EntrustBs.Sell)
            {
                // E.g. LongHoldAmount 1,000 with 300 resting sells and 500 new leaves 200, so the
                // sell is refused when MinHoldAmount is 300.
                if (this.LongHoldAmount - volume - this.SellOrderAmount < this.Parameter.MinHoldAmount)
                {
                    msg = $"持仓计数不足 -> 小于{this.Parameter.MinHoldAmount}! 持仓数 >= {this.LongHoldAmount} - {this.SellOrderAmount} - {volume}";
                    return 0;
                }

                double alreadyGz = this.SellOrderAmount * this.LastPrice * this.Parameter.Multiplier;
                double sellGz = volume * this.LastPrice * this.Parameter.Multiplier;
                if (DoubleHelper.DoubleGreaterThan(this.Parameter.MinHoldBalance, 0) && DoubleHelper.DoubleLessThan(this.HoldBalance - sellGz - alreadyGz, this.Parameter.MinHoldBalance * 10000))
                {
                    msg = $"小于市值{this.Parameter.MinHoldBalance} ->！ 市值 >= {this.HoldBalance} - {this.SellOrderAmount} - {volume}, 最新价={this.LastPrice}";
                    return 0;
                }
            }
            return volume;
        }

        #endregion
    }
}
