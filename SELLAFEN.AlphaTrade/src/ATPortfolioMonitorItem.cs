/*
 * Tracks one portfolio while it trades: its stock positions, its index-futures hedging positions,
 * their market values, and an exposure measured in futures contracts. It also draws two spread
 * curves, one daily and one intraday. Subscribe must run first. It fills PortfolioAmount and
 * lastSnapshots and attaches QuoteAdapter_OnPublished. During trade time that handler runs under
 * _locker, refreshing index price, child monitor prices, market values, hedging values and
 * exposure in that order, then updating the curves. CreateDeviationCurveChart and
 * TimeSharingWireChart set the reference prices that tick updates build on. Setting merges
 * per-stock execution settings and brokerage fills into the buy and sell monitors.
 */
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using ModulusFE;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using SELLAFEN;
using QUABERIX.Common.Models;

namespace SELLAFEN.AlphaTrade
{
    /// <summary>
    /// Most state lives in the Region base through GetValue/SetValue keyed by a property expression
    /// rather than in fields. The buy, sell and transfer monitors and the hedging monitor are
    /// children that point back here through ParentMonitor.
    /// </summary>
    public class ATPortfolioMonitorItem : Region
    {
        /// <summary>
        /// Serialises tick processing in QuoteAdapter_OnPublished against fill updates in
        /// UpdatePosition and appends to InitTimeSharingWireData in TimeSharingWireChart.
        /// </summary>
        private readonly object _locker = new object();
        /// <summary>
        /// Guards only the per-tick hedging revaluation. That code runs inside _locker when called
        /// from the tick handler, so the lock order there is _locker, then _locker2.
        /// </summary>
        private readonly object _locker2 = new object();

        /// <summary>
        /// Collections are created empty so later loops can enumerate them without null checks. The
        /// buy, sell and transfer monitors are not created here; InitComponents or the Create*
        /// methods do that.
        /// </summary>
        public ATPortfolioMonitorItem()
        {
            this.LastTradeStatus = ATPortfolioTradeStatus.Default;
            this.TradeStatus = ATPortfolioTradeStatus.Default;
            this.IsShowPosition = false;
            this.TradeMode = ATPortfolioTradeMode.Auto;
            this.IsTrading = false;
            this.Progress = 0;
            this.ManualRatio = 0.01;
            this.ExposureType = ExposureType.CustomExposure;
            // These two properties hold visibility names as strings rather than booleans. The
            // defaults show the exposure input and hide the ratio input, to match the custom
            // exposure type.
            this.IsShowRatio = "Hidden";
            this.IsShowExposure = "Visible";
            this.StandardExposure = 0;
            this.PortfolioPositions = new ObservableCollection<ATPortfolioPosition>();
            this.HedgingPositions = new ObservableCollection<ATPortfolioHedgingPosition>();
            this.HedgingMonitorItem = new ATHedgingMonitorItem();
            this.Settings = new ObservableCollection<ATPortfolioDetailExecutionSetting>();
        }

        /// <summary>
        /// Each read of the property returns a new RelayCommand. JsonIgnore keeps the command out
        /// of serialised output.
        /// </summary>
        [JsonIgnore]
        public ICommand StandardExposureChangedCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // standardExposureTemp holds the last value the user accepted. If the edited
                    // value equals it, the command does nothing.
                    if (this.standardExposureTemp != this.StandardExposure)
                    {
                        MessageBoxResult show = ((AlphaTrade)this.Container).MessageBox.Show("不期货目标标准化将会影响总敞口，确定修改吗？", "警告", MessageBoxButton.YesNo);
                        // Answering No at the first prompt restores the accepted value through the
                        // setter.
                        if (show == MessageBoxResult.Yes)
                        {
                            // The ±10 limit applies only to the standard exposure type. A custom
                            // exposure value is accepted as typed, subject only to the setter's
                            // ±100 reset.
                            if (this.ExposureType == ExposureType.StandardExposure && (this.StandardExposure > 10 || this.StandardExposure < -10))
                            {
                                MessageBoxResult show2 = ((AlphaTrade)this.Container).MessageBox.Show("标准化敞口不能大于10倍，当前输入的数值超过上限，是否系统处置为10倍？", "警告", MessageBoxButton.YesNo);
                                if (show2 == MessageBoxResult.Yes)
                                {
                                    // Accepting the second prompt clamps the value, for example 12
                                    // becomes 10 and -15 becomes -10. This branch does not write
                                    // standardExposureTemp.
                                    if (this.StandardExposure > 10)
                                    {
                                        this.StandardExposure = 10;
                                    }
                                    else if (this.StandardExposure < -10)
                                    {
                                        this.StandardExposure = -10;
                                    }
                                }
                                else
                                {
                                    // Declining the clamp keeps the out-of-range value and records
                                    // it as accepted.
                                    this.standardExposureTemp = this.StandardExposure;

                                }
                            }
                            else
                            {
                                this.standardExposureTemp = this.StandardExposure;
                            }
                        }
                        else
                        {
                            this.StandardExposure = this.standardExposureTemp;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Other code looks up the matching portfolio in PortfolioManager by this Id. The Id's
        /// string form also keys the chart series and the save folder.
        /// </summary>
        public Guid Id
        {
            get { return this.GetValue(() => this.Id); }
            set { this.SetValue(() => this.Id, value); }
        }

        public string Name
        {
            get { return this.GetValue(() => this.Name); }
            set { this.SetValue(() => this.Name, value); }
        }

        /// <summary>
        /// The value is stored only when it differs. TimeSharingWireChart checks whether this date
        /// is today to choose its reference prices.
        /// </summary>
        public DateTime BaseDate
        {
            get
            {
                return this.GetValue(() => this.BaseDate);
            }
            set
            {
                if (this.BaseDate != value)
                {
                    this.SetValue(() => this.BaseDate, value);
                }
            }
        }

        /// <summary>
        /// Supplies the benchmark code and market, the contract Multiplier used as a divisor in
        /// both exposure formulas, and the ContractType that InitFutureHold filters on.
        /// </summary>
        public Index Index
        {
            get { return this.GetValue(() => this.Index); }
            set { this.SetValue(() => this.Index, value); }
        }

        /// <summary>
        /// Used as the price divisor in CalculateBaseExposure. TimeSharingWireChart also falls back
        /// to it as the index reference price.
        /// </summary>
        public double IndexBasePrice
        {
            get { return this.GetValue(() => this.IndexBasePrice); }
            set { this.SetValue(() => this.IndexBasePrice, value); }
        }

        public double IndexPrice
        {
            get { return this.GetValue(() => this.IndexPrice); }
            set { this.SetValue(() => this.IndexPrice, value); }
        }

        public WeightType WeightType
        {
            get { return this.GetValue(() => this.WeightType); }
            set { this.SetValue(() => this.WeightType, value); }
        }

        public int Amount
        {
            get { return this.GetValue(() => this.Amount); }
            set { this.SetValue(() => this.Amount, value); }
        }

        /// <summary>
        /// Set to the sum of HoldAmount × BasePrice by CalculateBaseValues. UpdatePosition then
        /// adjusts it by each fill and never lets it go below zero.
        /// </summary>
        public double BaseMarketValue
        {
            get { return this.GetValue(() => this.BaseMarketValue); }
            set { this.SetValue(() => this.BaseMarketValue, value); }
        }

        public double Progress
        {
            get { return this.GetValue(() => this.Progress); }
            set { this.SetValue(() => this.Progress, value); }
        }

        /// <summary>
        /// Rebuilt by UpdatePrice as the sum of each position's HoldAmount × last price.
        /// UpdatePosition adjusts it by each fill, also with a floor of zero.
        /// </summary>
        public double MarketValue
        {
            get { return this.GetValue(() => this.MarketValue); }
            set { this.SetValue(() => this.MarketValue, value); }
        }

        /// <summary>
        /// Signed total of futures lots across HedgingPositions, so a negative value means a net
        /// short hedge. It is added directly to both exposure figures.
        /// </summary>
        public int HedgingAmount
        {
            get { return this.GetValue(() => this.HedgingAmount); }
            set
            {
                this.SetValue(() => this.HedgingAmount, value);
            }
        }

        /// <summary>
        /// Always stored as an absolute value. The per-tick path recovers its sign from
        /// HedgingAmount.
        /// </summary>
        public double HedgingMarketValue
        {
            get { return this.GetValue(() => this.HedgingMarketValue); }
            set
            {
                this.SetValue(() => this.HedgingMarketValue, value);
            }
        }

        public ATPortfolioTradeStatus TradeStatus
        {
            get { return this.GetValue(() => this.TradeStatus); }
            set
            {
                // The value is stored first, so the comparison below reads the new status.
                this.SetValue(() => this.TradeStatus, value);

                // Without a container, or when no portfolio with this Id exists, only this item's
                // status changes.
                if (((object)this.Container).IsNotNull())
                {
                    // 修改组合、买入、卖出监控页的交易状态
                    var portfolio = ((AlphaTrade)this.Container).PortfolioManager.Portfolios.FirstOrDefault(p => p.Id == this.Id);
                    if (portfolio.IsNotNull())
                    {
                        // Any status other than Default counts as trading for the portfolio
                        // record.
                        portfolio.IsTrading = this.TradeStatus == ATPortfolioTradeStatus.Default ? false : true;
                    }
                }
            }
        }

        /// <summary>
        /// A percentage written by CalculateBaseExposure. It is left unchanged when BaseMarketValue
        /// is zero.
        /// </summary>
        public double BaseExposureRatio
        {
            get
            {
                return this.GetValue(() => this.BaseExposureRatio);
            }
            set
            {
                this.SetValue(() => this.BaseExposureRatio, value);
            }
        }

        public ATPortfolioTradeMode TradeMode
        {
            get { return this.GetValue(() => this.TradeMode); }
            set { this.SetValue(() => this.TradeMode, value); }
        }

        /// <summary>
        /// 是否持仓表格
        /// </summary>
        public bool IsShowPosition
        {
            get { return this.GetValue(() => this.IsShowPosition); }
            set { this.SetValue(() => this.IsShowPosition, value); }
        }

        /// <summary>
        /// 是否交易
        /// </summary>
        [JsonIgnore]
        public bool IsTrading
        {
            get { return this.GetValue(() => this.IsTrading); }
            set { this.SetValue(() => this.IsTrading, value); }
        }

        public string IsShowRatio
        {
            get { return this.GetValue(() => this.IsShowRatio); }
            set { this.SetValue(() => this.IsShowRatio, value); }
        }

        public string IsShowExposure
        {
            get { return this.GetValue(() => this.IsShowExposure); }
            set { this.SetValue(() => this.IsShowExposure, value); }
        }

        /// <summary>
        /// TabItem激活状态切换
        /// </summary>
        public ATPortfolioTradeStatus TabItemStatus
        {
            get { return this.GetValue(() => this.TabItemStatus); }
            set { this.SetValue(() => this.TabItemStatus, value); }
        }

        /// <summary>
        /// 监控交易上一次状态
        /// </summary>
        public ATPortfolioTradeStatus LastTradeStatus { get; set; }

        /// <summary>
        /// 监控交易是否状态改变状态
        /// </summary>
        public bool IsTradeChangeStatus
        {
            get { return this.GetValue(() => this.IsTradeChangeStatus); }
            set { this.SetValue(() => this.IsTradeChangeStatus, value); }
        }

        /// <summary>
        /// Equal values are ignored. A change runs HedgingMonitorItem.HedgingOrder synchronously on
        /// the UI dispatcher. Because Dispatcher.Invoke blocks, a caller on a worker thread waits
        /// for it to finish. CalculateBaseExposure writes this property, so every base
        /// recalculation that changes the value ends up here.
        /// </summary>
        public double BaseExposure
        {
            get { return this.GetValue(() => this.BaseExposure); }
            set
            {
                if (this.BaseExposure != value)
                {
                    this.SetValue(() => this.BaseExposure, value);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.UpdateHedgingPortfolioInfo();
                    });
                }
            }
        }

        /// <summary>
        /// Measured in futures contracts: the stock value converted to contracts plus the signed
        /// futures lots. BuyCommand and SellCommand step it by one, and the next
        /// CalculateExposureValie overwrites it.
        /// </summary>
        public double Exposure
        {
            get { return this.GetValue(() => this.Exposure); }
            set
            {
                this.SetValue(() => this.Exposure, value);
            }
        }

        public ExposureType ExposureType
        {
            get { return this.GetValue(() => this.ExposureType); }
            set
            {
                this.SetValue(() => this.ExposureType, value);
            }
        }

        /// <summary>
        /// Changing the target type resets TargetValue to 0. Assigning the same type leaves
        /// TargetValue alone.
        /// </summary>
        public TargetType TargetType
        {
            get { return this.GetValue(() => this.TargetType); }
            set
            {
                if (this.TargetType != value)
                {
                    this.SetValue(() => this.TargetType, value);
                    this.TargetValue = 0;
                }
            }
        }

        public double TargetValue
        {
            get { return this.GetValue(() => this.TargetValue); }
            set { this.SetValue(() => this.TargetValue, value); }
        }

        public double ManualRatio
        {
            set
            {
                // Any value above 1 is stored as 0, for example 1.5 becomes 0. Values of 1 or
                // below, including negatives, are stored as given.
                if (value > 1)
                {
                    value = 0;
                }
                this.SetValue(() => this.ManualRatio, value);
            }
            get
            {
                return this.GetValue(() => this.ManualRatio);
            }

        }

        public double StandardExposure
        {
            get { return this.GetValue(() => this.StandardExposure); }
            set
            {
                this.SetValue(() => this.StandardExposure, value);
                // The two checks test the same range, once for each of the two exposure types. For
                // either type, a value at or beyond ±100 is replaced by 0. The replacement
                // re-enters this setter, which then stores 0 and stops because 0 passes the check.
                // Other exposure types keep any value.
                if (this.ExposureType == ExposureType.StandardExposure && (this.StandardExposure >= 100 || this.StandardExposure <= -100) ||
                    this.ExposureType == ExposureType.CustomExposure && (this.StandardExposure >= 100 || this.StandardExposure <= -100))
                {
                    this.StandardExposure = 0;
                }
            }
        }


        /// <summary>
        /// Filled by CreateBuyingMonitorData or InitComponents. Its ParentMonitor points back to
        /// this item.
        /// </summary>
        public ATBuyingMonitor BuyingMonitor
        {
            get { return this.GetValue(() => BuyingMonitor); }
            set { this.SetValue(() => BuyingMonitor, value); }
        }
        public ATSellingMonitor SellingMonitor
        {
            get { return this.GetValue(() => SellingMonitor); }
            set { this.SetValue(() => SellingMonitor, value); }
        }
        /// <summary>
        /// Holds the sell side of a transfer from this portfolio. The tick handler needs it: it
        /// reads SellMonitorItems and TargetMonitorItems from it on every tick.
        /// </summary>
        public ATTransferringMonitor TransferringMonitor
        {
            get { return this.GetValue(() => TransferringMonitor); }
            set { this.SetValue(() => TransferringMonitor, value); }
        }
        public ObservableCollection<ATPortfolioPosition> PortfolioPositions
        {
            get { return this.GetValue(() => PortfolioPositions); }
            set { this.SetValue(() => PortfolioPositions, value); }
        }
        public ObservableCollection<ATPortfolioHedgingPosition> HedgingPositions
        {
            get { return this.GetValue(() => HedgingPositions); }
            set { this.SetValue(() => HedgingPositions, value); }
        }
        public ATHedgingMonitorItem HedgingMonitorItem
        {
            get { return this.GetValue(() => HedgingMonitorItem); }
            set { this.SetValue(() => HedgingMonitorItem, value); }
        }

        /// <summary>
        /// Keys take the form "StockCode.prefix", where prefix is the MarketCode text before its
        /// first '.'; for example "X.Y" gives "X". Values are the detail Amount. It stays null
        /// until Subscribe, which makes TimeSharingWireChart return early.
        /// </summary>
        public Dictionary<string, int> PortfolioAmount { get; set; }
        /// <summary>
        /// Holds per-stock execution settings that Setting reads back. When a saved entry has
        /// IsModifyParam set, its own settings take precedence over the portfolio-wide ones.
        /// </summary>
        public ObservableCollection<ATPortfolioDetailExecutionSetting> Settings
        {
            get { return this.GetValue(() => Settings); }
            set { this.SetValue(() => Settings, value); }
        }


        /// <summary>
        /// Points of the daily deviation curve. The index tick branch appends to it, and
        /// SaveSpreadsInfo and LoadSpreadsInfo write and read it as JSON.
        /// </summary>
        private List<SpreadsInfo> InitDeviationCurveData
        {
            get { return this.GetValue(() => InitDeviationCurveData); }
            set { this.SetValue(() => InitDeviationCurveData, value); }
        }

        /// <summary>
        /// Same key format as PortfolioAmount. Each entry holds the last snapshot per code and is
        /// the baseline for the incremental update of lastIndexPrice.
        /// </summary>
        private Dictionary<string, QuoteSnapshot> lastSnapshots { get; set; }
        /// <summary>
        /// Today's minute bars per stock. Only stocks that returned at least one bar are included.
        /// </summary>
        private Dictionary<string, IList<KLineInfo>> intradayKlines { get; set; }

        /// <summary>
        /// Holds the running weighted portfolio sum (Amount × price over the stocks).
        /// TimeSharingWireChart seeds it from the last minute bar, and each stock tick moves it by
        /// the price change.
        /// </summary>
        private double lastIndexPrice { get; set; }
        /// <summary>
        /// Index reference price for the intraday curve, taken from a daily close or
        /// IndexBasePrice.
        /// </summary>
        private double lastExposureValue { get; set; }
        /// <summary>
        /// Weighted portfolio sum on the first daily bar. It is the reference for the portfolio
        /// side of the deviation curve.
        /// </summary>
        private double exposurePortfolioPrice { get; set; }
        /// <summary>
        /// Weighted portfolio sum at the reference prices for the intraday curve. Zero means the
        /// curve has no baseline, and index ticks then add no points.
        /// </summary>
        private double lastPortfolioPrice { get; set; }
        /// <summary>
        /// Close of the first bar returned by the 60-day index query. It is the reference for the
        /// index side of the deviation curve.
        /// </summary>
        private double lastBenchmarkIndexPrice { get; set; }
        private double standardExposureTemp;
        [JsonIgnore]
        public List<SpreadsInfo> InitTimeSharingWireData
        {
            get { return this.GetValue(() => InitTimeSharingWireData); }
            set { this.SetValue(() => InitTimeSharingWireData, value); }
        }

        #region 接收行情推送

        /// <summary>
        /// Called by the quote adapter for every published snapshot, including those for other
        /// subscribers' codes, so the body filters by code. Outside trade time it does nothing. A
        /// missing TransferringMonitor or Index makes the lookups throw, and the outer catch logs
        /// that.
        /// </summary>
        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            try
            {
                if (Utility.IsTradeTime() == true)
                {
                    lock (_locker)
                    {

                        // The first stage runs only for the benchmark index or a stock in the
                        // transfer sell list. A tick for any other stock skips it.
                        ATTradeMonitorItem tradeMonitorItem = this.TransferringMonitor.SellMonitorItems.Where(t => t.StockCode == snapshot.ProdCode && t.MarketCode == snapshot.MarketCode).FirstOrDefault();
                        bool isIndex = this.Index.IndexCode == snapshot.ProdCode && this.Index.MarketCode == snapshot.MarketCode;

                        if (tradeMonitorItem != null || isIndex)
                        {
                            // The order matters. The index price is set before exposure divides by
                            // it, and market values and hedging totals are refreshed before the
                            // exposure calculation adds them up. UpdatePrice and
                            // UpdateIndexPositionPrice(snapshot) read cached prices, so other
                            // codes may also move.
                            this.UpdateIndexPrice(snapshot);
                            this.UpdateSnapShot(snapshot);
                            this.UpdatePrice(snapshot);
                            this.UpdateIndexPositionPrice(snapshot);
                            this.CalculateExposureValie();
                            UpdateSnapShotAndCalculateValue(snapshot);


                        }

                        // With no target list, there is no transfer-buy side to update.
                        if (this.TransferringMonitor.TargetMonitorItems == null)
                            return;



                        // isSubscribe works as a one-shot flag. The first tick after it is set
                        // subscribes the target portfolio's buy items, and clearing it stops the
                        // subscription from repeating.
                        if (this.TransferringMonitor.isSubscribe && this.TransferringMonitor.TargetPortfolio != null)
                        {
                            this.TransferSubscribe(TransferringMonitor.TargetPortfolio.BuyingMonitor.MonitorItems);
                            this.TransferringMonitor.isSubscribe = false;

                        }
                        try
                        {

                            // The second stage forwards ticks for target-list stocks or the index
                            // to the transferring monitor. The inner catch lets a failure here be
                            // logged without losing the first stage's results.
                            var transferMonitorItem = this.TransferringMonitor.TargetMonitorItems.Where(t => t.StockCode == snapshot.ProdCode && t.MarketCode == snapshot.MarketCode).FirstOrDefault();
                            if (transferMonitorItem != null || isIndex)
                            {

                                this.TransferringMonitor.PortfolioMatchingSpreadChart(snapshot);
                                this.TransferringMonitor.UpdateBuyMarketValue(snapshot);
                                this.TransferringMonitor.UpdateBuyHedgingMarketValue(snapshot);

                            }

                        }
                        catch (Exception ex)
                        {
                            SELLAFENUserContext.Logger.LogError("QuoteAdapter_OnPublished异常：" + ex.ToString());
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError("QuoteAdapter_OnPublished异常：" + ex.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Runs on the UI thread through the BaseExposure setter. It passes null to HedgingOrder.
        /// </summary>
        private void UpdateHedgingPortfolioInfo()
        {
            HedgingMonitorItem.HedgingOrder(null);

        }

        /// <summary>
        /// 设置IOC
        /// </summary>
        /// <param name="container"></param>
        public override void SetContainer(IContainer container)
        {
            // Passes the container to each child that already exists. The children cast it to
            // reach the application, and null children are skipped. Children created later get the
            // container inside the Create* methods.
            base.SetContainer(container);
            this.BuyingMonitor?.SetContainer(container);
            this.SellingMonitor?.SetContainer(container);
            this.TransferringMonitor?.SetContainer(container);
            this.HedgingMonitorItem?.SetContainer(container);
        }

        /// <summary>
        /// 初始化买卖监控
        /// </summary>
        void InitComponents()
        {
            // Creates missing buy and sell monitors but never a transfer monitor. ParentMonitor is
            // reset on every call, so monitors assigned through the property setters also point
            // back here.
            if (BuyingMonitor == null)
            {
                BuyingMonitor = new ATBuyingMonitor();
            }
            BuyingMonitor.ParentMonitor = this;

            if (SellingMonitor == null)
            {
                SellingMonitor = new ATSellingMonitor();
            }
            SellingMonitor.ParentMonitor = this;

            if (TransferringMonitor != null)
            {
                TransferringMonitor.ParentMonitor = this;
            }
        }

        /// <summary>
        /// 更新指数价格
        /// </summary>
        /// <param name="snapshot"></param>
        void UpdateIndexPrice(QuoteSnapshot snapshot = null)
        {
            // Without a snapshot, the cached last price is used. A zero result means no quote yet,
            // and the old IndexPrice is kept so exposure is not divided by zero.
            if (snapshot == null)
            {
                var lastprice = QuoteHelper.GetLastPrice(this.Index.IndexCode, this.Index.MarketCode);
                if (lastprice != 0)
                {
                    this.IndexPrice = lastprice;
                }

            }
            else
            {
                // With a snapshot, only a tick for the benchmark itself changes IndexPrice.
                if (snapshot.ProdCode == this.Index.IndexCode && snapshot.MarketCode == this.Index.MarketCode)
                {
                    this.IndexPrice = (double)snapshot.LastPrice;
                }
            }
        }


        /// <summary>
        /// 计算市值
        /// </summary>
        void UpdatePrice(QuoteSnapshot snapshot = null)
        {
            // MarketValue is rebuilt from scratch using QuoteHelper's cached price for every
            // position, whatever tick triggered the call. Example: 1000 shares at 12.5 plus 500 at
            // 8 give 12500 + 4000 = 16500. A position with no price yet is skipped and left out of
            // the total.
            double marketValue = 0;

            foreach (var position in this.PortfolioPositions)
            {
                double lastPrice = QuoteHelper.GetLastPrice(position.StockCode, position.MarketCode);
                if (lastPrice == 0) continue;
                position.LastPrice = lastPrice;
                position.MarketValue = position.HoldAmount * position.LastPrice;
                position.HoldAmount = position.HoldAmount;

                marketValue += position.MarketValue;

            }
            this.MarketValue = marketValue;

        }
        void UpdateIndexPositionPrice(QuoteSnapshot snapshot = null)
        {
            // Full rebuild from cached prices. It serves Update, position reloads and futures
            // fills.
            if (snapshot == null)
            {
                int hedgingAmount = 0;
                double hedgingMarketValue = 0;

                foreach (var p in this.HedgingPositions)
                {
                    var lastPrice = QuoteHelper.GetLastPrice(p.ContractCode, p.MarketCode);
                    if (lastPrice == 0) continue;
                    // A futures position's value is lots × contract multiplier × price. As in
                    // the per-tick path, stored values are kept non-negative.
                    var marketValue = p.HoldAmount * Index.Multiplier * lastPrice;
                    // Example: -2 lots × multiplier 300 × 4000 = -2,400,000. The position stores
                    // 2,400,000, and the signed value still goes into the running total.
                    p.MarketValue = Math.Abs(marketValue);

                    hedgingAmount += p.HoldAmount;
                    hedgingMarketValue += marketValue;
                }

                // Example: lots of -2 and +1 give HedgingAmount -1. The signed values sum first
                // and only the total is made absolute.
                this.HedgingAmount = hedgingAmount;
                this.HedgingMarketValue = Math.Abs(hedgingMarketValue);

            }
            else
            {
                // Incremental path for one contract's tick. The signed total is rebuilt from the
                // absolute value using the sign of HedgingAmount, this contract's old contribution
                // is removed, and the new signed value is added.
                lock (_locker2)
                {
                    var p = this.HedgingPositions.FirstOrDefault(h => h.ContractCode == snapshot.ProdCode && h.MarketCode == snapshot.MarketCode);
                    if (p != null)
                    {
                        var hedgingAmount = 0;
                        var marketValue = p.HoldAmount * Index.Multiplier * (double)snapshot.LastPrice;
                        // Example: HedgingAmount -3 and HedgingMarketValue 3,600,000 give
                        // -3,600,000. A contract holding -2 with old value 2,400,000 adds it back,
                        // giving -1,200,000. At a new price of 4100 its value is -2,460,000, so
                        // the stored total becomes 3,660,000.
                        double totalHedgingMarketValue = HedgingAmount < 0 ? -HedgingMarketValue : HedgingMarketValue;

                        if (p.HoldAmount >= 0)
                        {
                            totalHedgingMarketValue -= p.MarketValue;
                        }
                        else
                        {
                            totalHedgingMarketValue += p.MarketValue;
                        }

                        p.MarketValue = Math.Abs(marketValue);

                        // Lots are summed again over all contracts rather than adjusted, so
                        // HedgingAmount stays exact.
                        foreach (var m in this.HedgingPositions)
                        {
                            hedgingAmount += m.HoldAmount;
                        }
                        this.HedgingAmount = hedgingAmount;
                        this.HedgingMarketValue = Math.Abs(totalHedgingMarketValue + marketValue);
                    }
                }
            }
        }

        public void UpdateTradeMonitorHoldAmount(ATPortfolioPosition position = null)
        {
            // With null, every position is pushed to the buy, sell and transfer-sell tables.
            // UpdateBuyHoldAmount runs once per position when a target list exists. All three
            // monitors must exist, or the calls throw.
            if (position == null)
            {
                foreach (var p in this.PortfolioPositions)
                {
                    BuyingMonitor.UpdateHoldAmount(p);
                    SellingMonitor.UpdateHoldAmount(p);
                    TransferringMonitor.UpdateSellHoldAmount(p);
                    if (TransferringMonitor.TargetMonitorItems != null)
                        TransferringMonitor.UpdateBuyHoldAmount();
                }
            }
            else
            {
                BuyingMonitor.UpdateHoldAmount(position);
                SellingMonitor.UpdateHoldAmount(position);
                TransferringMonitor.UpdateSellHoldAmount(position);
                if (TransferringMonitor.TargetMonitorItems != null)
                    TransferringMonitor.UpdateBuyHoldAmount();
            }
        }

        void CalculateBaseValues()
        {
            // This is the portfolio's value at its base prices. It is the numerator of
            // CalculateBaseExposure.
            BaseMarketValue = this.PortfolioPositions.Sum(p => p.HoldAmount * p.BasePrice);
        }

        /// <summary>
        /// 计算敞口买入额
        /// </summary>
        void CalculateExposureValie()
        {
            // Exposure = MarketValue / (IndexPrice × Multiplier) + HedgingAmount. Example:
            // 2,400,000 / (4000 × 300) = 2 contracts; with HedgingAmount -2 the exposure is 0. If
            // either divisor is zero, the old value is kept.
            if (this.IndexPrice != 0 && this.Index.Multiplier != 0)
            {
                this.Exposure = (this.MarketValue / this.IndexPrice / this.Index.Multiplier) + this.HedgingAmount;
            }
        }

        /// <summary>
        /// 计算基础敞口/ 敞口
        /// </summary>
        void CalculateBaseExposure()
        {
            if (this.IndexBasePrice != 0 && this.Index.Multiplier != 0)
            {
                // Same formula at base values. Assigning BaseExposure can start a hedging order
                // through its setter.
                this.BaseExposure = (this.BaseMarketValue / this.IndexBasePrice / this.Index.Multiplier) + this.HedgingAmount;
                // With no base value, the stock-contract count is zero. Returning here keeps the
                // ratio from dividing by it.
                if (BaseMarketValue == 0)
                    return;
                // Ratio = (1 + lots / stock contracts) × 100. Example: a base value of 2,400,000
                // at 4000 × 300 is 2 contracts; one short lot gives (1 - 0.5) × 100 = 50. The int
                // lots are divided by a double, so the result is fractional.
                this.BaseExposureRatio = (1 + (this.HedgingAmount / (this.BaseMarketValue / this.IndexBasePrice / this.Index.Multiplier))) * 100;
            }
        }
        /// <summary>
        /// 创建买入表格
        /// </summary>
        void CreateBuyingMonitorData(ATPortfolio portfolio)
        {
            // Each call replaces the buy monitor with a new one. Container and parent are set
            // before CreateMonitorData fills the rows, and DetailTotalNumber records how many rows
            // it produced.
            this.BuyingMonitor = new ATBuyingMonitor();
            this.BuyingMonitor.SetContainer(this.Container);
            this.BuyingMonitor.ParentMonitor = this;
            foreach (ATTradeMonitorItem item in this.BuyingMonitor.MonitorItems)
            {
                item.LastPrice = QuoteHelper.GetLastPrice(item.StockCode, item.MarketCode);
            }
            this.BuyingMonitor.CreateMonitorData(portfolio, EntrustBS.Buy);
            this.BuyingMonitor.DetailTotalNumber = this.BuyingMonitor.MonitorItems.Count;

        }
        /// <summary>
        /// 创建卖出表格
        /// </summary>
        void CreateSellingMonitorData(ATPortfolio portfolio)
        {
            // Replaces the sell monitor in the same way as the buy monitor, with rows built for
            // the sell side.
            this.SellingMonitor = new ATSellingMonitor();
            this.SellingMonitor.SetContainer(this.Container);
            this.SellingMonitor.ParentMonitor = this;
            foreach (ATTradeMonitorItem item in this.BuyingMonitor.MonitorItems)
            {
                item.LastPrice = QuoteHelper.GetLastPrice(item.StockCode, item.MarketCode);
            }

            this.SellingMonitor.CreateMonitorData(portfolio, EntrustBS.Sell);
            this.SellingMonitor.DetailTotalNumber = this.SellingMonitor.MonitorItems.Count;
        }

        /// <summary>
        /// 创建转移表格
        /// </summary>
        /// <param name="portfolio"></param>
        public void CreateTransferringTradeMonitor(ATPortfolio portfolio)
        {
            // Builds the transfer monitor's sell side from this portfolio.
            // TransferDetailTotalNumber counts portfolio details, not created rows.
            this.TransferringMonitor = new ATTransferringMonitor();
            this.TransferringMonitor.SetContainer(this.Container);
            this.TransferringMonitor.ParentMonitor = this;
            this.TransferringMonitor.CreateMonitorData(portfolio, EntrustBS.Sell);
            this.TransferringMonitor.TransferDetailTotalNumber = portfolio.Details.Count();
            this.TransferringMonitor.SellPortfolio = portfolio;
            ObservableCollection<ATTradeMonitorItem> tradeMonitorItems = new ObservableCollection<ATTradeMonitorItem>();
            // SellMonitorItems holds the objects returned by Clone, not the MonitorItems entries.
            // The tick handler matches incoming codes against this list.
            foreach (var item in this.TransferringMonitor.MonitorItems)
            {
                var cloneitem = (ATTradeMonitorItem)item.Clone();
                tradeMonitorItems.Add(cloneitem);
            }
            this.TransferringMonitor.SellMonitorItems = tradeMonitorItems;

        }
        /// <summary>
        /// 刷新取到的最新行情数据
        /// </summary>
        /// <param name="snapshot"></param>
        void UpdateSnapShot(QuoteSnapshot snapshot = null)
        {
            // Null-conditional calls skip monitors that do not exist yet. A null snapshot is
            // passed through unchanged to each monitor.
            this.BuyingMonitor?.UpdatePrice(snapshot);
            this.SellingMonitor?.UpdatePrice(snapshot);
            if (this.TransferringMonitor != null)
                this.TransferringMonitor.UpdatePrice(snapshot);
        }


        private void CreateDeviationChart(List<SpreadsInfo> eachDayPortfolioValues)
        {
            try
            {
                // The points are copied before queuing, so later appends by the tick path do not
                // alter the list being drawn.
                var curveData = eachDayPortfolioValues.ToList();
                // BeginInvoke queues the drawing and returns at once. Errors inside the lambda are
                // raised later on the dispatcher thread, not in this try.
                Application.Current.Dispatcher.BeginInvoke(new Action(
           () =>
           {
               var chart = ((AlphaTrade)this.Container).DeviationCurveChart;
               chart.ClearChart();
               chart.SetSymbol(this.Id.ToString());
               // Panel, series and points are all keyed by this item's Id string. Precision 4
               // matches the other curve setups in this class.
               ModulusFE.ChartPanel panel = chart.CreateChartPanel(this.Id.ToString(), ModulusFE.ChartPanel.PositionType.Regular);
               chart.CreateSeries(
                   panel,
                   new List<SpreadSeries>
                   {
                        new SpreadSeries { LineColor = Colors.Red, Name = "组合价格指数/基准指数价格指数" }
                   }, this.Id.ToString());
               panel.YAxisScalePrecision = 4;
               panel.YAxisColorsBaseOnValue = null;
               panel.YAxisColorsBaseOnSeries = null;
               panel.YAxisUseUpDownColors = false;
               chart.Chart.ScaleAlignment = ModulusFE.ScaleAlignmentTypeEnum.Average;
               chart.Chart.CalendarVersion = ModulusFE.CalendarVersionType.Hk;

               chart.AddPoint(curveData, this.Id.ToString());



           }));
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogInfo(ex.Message);
            }
        }

        /// <summary>
        /// 订阅组合行情
        /// </summary>
        public void Subscribe(ATPortfolio portfolio)
        {
            // Resets the amount map and both curve lists, so any points already drawn lose their
            // backing data.
            portfolio.IsMonitoring = true;
            this.PortfolioAmount = new Dictionary<string, int>();
            this.InitTimeSharingWireData = new List<SpreadsInfo>();
            this.InitDeviationCurveData = new List<SpreadsInfo>();

            var codes = new List<QuoteCode>();
            codes.Add(new QuoteCode(portfolio.Index.IndexCode, portfolio.Index.MarketCode));
            foreach (var item in portfolio.Details)
            {
                codes.Add(new QuoteCode(item.StockCode, item.MarketCode));
                // Dictionary.Add throws when two details share a stock code and market prefix. The
                // index is subscribed but gets no amount entry.
                this.PortfolioAmount.Add(item.StockCode + "." + item.MarketCode.Split('.')[0], item.Amount);
            }

            // Snapshot keys use the same "code.prefix" form as PortfolioAmount. The stock branch
            // of the tick path depends on that to compute price changes.
            this.lastSnapshots = QuaberixContext.QuoteAdapter.GetSnapshot(codes, null, null).ToDictionary(k => k.ProdCode + "." + k.MarketCode.Split('.')[0]);
            // Removing the handler before adding it keeps a single registration when Subscribe
            // runs again for the same item.
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
            QuaberixContext.QuoteAdapter.Subscribe(codes, this, SubscribeType.Subscribe);
        }

        /// <summary>
        /// Adds quote subscriptions for the transfer target's stocks. It relies on the handler that
        /// Subscribe attached.
        /// </summary>
        public void TransferSubscribe(ObservableCollection<ATTradeMonitorItem> details)
        {
            var codes = new List<QuoteCode>();
            foreach (var item in details)
            {
                codes.Add(new QuoteCode(item.StockCode, item.MarketCode));
            }
            QuaberixContext.QuoteAdapter.Subscribe(codes, this, SubscribeType.Subscribe);
        }

        /// <summary>
        /// 取消订阅组合行情
        /// </summary>
        public void Unsubscribe(ATPortfolio portfolio)
        {
            // Unsubscribes the detail codes and then detaches the handler. After that no tick
            // reaches this item, whichever codes are still subscribed.
            var codes = new List<QuoteCode>();
            foreach (var item in portfolio.Details)
            {
                QuoteCode code = new QuoteCode();
                code.ProdCode = item.StockCode;
                code.MarketCode = item.MarketCode;
                codes.Add(code);
            }
            QuaberixContext.QuoteAdapter.Subscribe(codes, this, SubscribeType.Unsubscribe);
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            portfolio.IsMonitoring = false;
        }

        public void Update()
        {
            // The same order as the tick path, driven by cached prices. InitComponents first makes
            // sure the buy and sell monitors exist.
            this.InitComponents();
            this.UpdateIndexPrice(null);
            this.UpdateSnapShot(null);
            this.UpdatePrice(null);
            this.UpdateIndexPositionPrice(null);
            this.CalculateExposureValie();
        }

        public void UpdateAfterUpdatePosition()
        {
            // Used after positions are reloaded. Hold amounts go to the monitors first. Base
            // values are computed before base exposure, and hedging totals before both exposure
            // figures, because both add HedgingAmount.
            this.UpdateTradeMonitorHoldAmount(null);
            this.UpdatePrice(null);
            this.CalculateBaseValues();
            this.UpdateIndexPositionPrice(null);
            this.CalculateExposureValie();
            this.CalculateBaseExposure();
        }

        /// <summary>
        /// 创建交易监控数据
        /// </summary>
        public void CreateTradeMonitor(ATPortfolio portfolio)
        {
            // Replaces all three trade monitors with new ones built from the given portfolio.
            this.CreateBuyingMonitorData(portfolio);
            this.CreateSellingMonitorData(portfolio);
            this.CreateTransferringTradeMonitor(portfolio);
        }

        /// <summary>
        /// 修改持仓
        /// </summary>
        public void UpdatePosition(ATTradeMonitorItem item, int amount, double balance)
        {
            // First throws if the portfolio or the detail for this stock is missing, and no catch
            // here handles it.
            var monitorPortfolio = ((AlphaTrade)this.Container).PortfolioManager.Portfolios.First(p => p.Id == this.Id);
            var detail = monitorPortfolio.Details.First(p => p.StockCode == item.StockCode);
            ATPortfolioPosition position = null;


            // The lookup runs on the UI dispatcher, the thread that adds to PortfolioPositions.
            Application.Current.Dispatcher.Invoke(() =>
            {
                position = this.PortfolioPositions.FirstOrDefault(p => p.StockCode == item.StockCode && p.MarketCode == item.MarketCode);
            });

            // A missing position is created with the detail's base price and the cached last
            // price.
            lock (_locker)
            {
                if (position == null)
                {
                    position = new ATPortfolioPosition();
                    position.StockCode = item.StockCode;
                    position.StockName = item.StockName;
                    position.MarketCode = item.MarketCode;
                    position.BasePrice = detail.BasePrice;
                    position.LastPrice = QuoteHelper.GetLastPrice(position.StockCode, position.MarketCode);
                    if (position.LastPrice != 0)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            this.PortfolioPositions.Add(position);
                        });
                    }

                }
            }



            lock (_locker)
            {
                double amountMarketValue = 0;
                double basemonetary = 0;


                // For a buy, the average price is the cumulative balance divided by the cumulative
                // amount. Example: 100 shares for 1000 then 200 for 2200 give 3200 / 300 ≈ 10.67.
                // Market and base deltas use the row's last price and the detail's base price.
                if (item.EntrustBS == EntrustBS.Buy)
                {
                    position.HoldAmount += amount;
                    position.BuyAmount += amount;
                    position.BuyBalance += balance;
                    position.BuyPrice = position.BuyBalance / position.BuyAmount;
                    amountMarketValue = amount * item.LastPrice;
                    basemonetary = amount * detail.BasePrice;
                }
                else
                {
                    // For a sell, EnableAmount drops as well as HoldAmount, and the deltas are
                    // negated, so sold value leaves the totals.
                    position.HoldAmount -= amount;
                    position.SellAmount += amount;
                    position.SellBalance += balance;
                    position.SellPrice = position.SellBalance / position.SellAmount;
                    position.EnableAmount -= amount;

                    amountMarketValue = -(amount) * item.LastPrice;
                    basemonetary = -(amount) * detail.BasePrice;
                }
                double test = position.MarketValue + amountMarketValue;
                SELLAFENUserContext.Logger.LogDebug($"市值：{detail?.BasePrice}， 买入市值{test} , {item.StockCode}");
                // Values never go below zero. Example: a position worth 5000 with a sell delta of
                // -6000 becomes 0 rather than -1000. The same floor applies to BaseMarketValue and
                // MarketValue below.
                if (test < 0)
                {
                    position.MarketValue = 0;
                }
                else
                {
                    position.MarketValue += amountMarketValue;
                }

                double baseMarketValue = BaseMarketValue + basemonetary;

                if (baseMarketValue < 0)
                {
                    BaseMarketValue = 0;
                }
                else
                {
                    BaseMarketValue += basemonetary;
                }

                double afterTrade = (MarketValue + amountMarketValue);
                if (afterTrade < 0)
                {
                    MarketValue = 0;
                }
                else
                {
                    MarketValue += amountMarketValue;
                }


            }
            // Runs after the lock is released. Monitors get the new hold amount, then base
            // exposure is computed (which may start a hedging order) and then exposure.
            UpdateTradeMonitorHoldAmount(position);
            CalculateBaseExposure();
            CalculateExposureValie();

        }

        /// <summary>
        /// 生成偏离度曲线图
        /// </summary>
        public void CreateDeviationCurveChart(ATPortfolio portfolio)
        {
            //日期时间点内拼装数据数据用以图标显示;  
            this.InitDeviationCurveData = new List<SpreadsInfo>();

            // Fetches 60 unadjusted daily index bars. First throws when none come back.
            var lines = QuaberixContext.QuoteAdapter.GetKLineByOffset(portfolio.Index.IndexCode, portfolio.Index.MarketCode, KLinePeriod.Day, 0, -1, 60,
                SearchDirection.Backward, RightRecoveryMode.None);
            this.lastBenchmarkIndexPrice = (double)lines.First().ClosePrice;

            var klineValue = new Dictionary<string, ATGetKlineValue>();

            var portfolioAmount = new Dictionary<string, int>();


            // Each stock gets a 60-slot price array matching the 60 bars requested. Its key uses
            // the same "code.prefix" form, and Add throws on duplicates.
            foreach (var p in portfolio.Details)
            {
                var stockCode = p.StockCode + "." + p.MarketCode.Split('.')[0];
                var item = new ATGetKlineValue();
                item.KLinesCount = new double[60];
                item.StockCode = stockCode;
                item.StockValue = 0;
                klineValue.Add(stockCode, item);
                portfolioAmount.Add(stockCode, p.Amount);

                // The parallel fetch runs over every entry added so far. Each task writes only its
                // own entry's KLines, and by the end each entry holds 60 forward-adjusted daily
                // bars.
                Parallel.ForEach(klineValue.Values, stock =>
                {
                    string[] codes = stock.StockCode.Split('.');
                    var data = QuaberixContext.QuoteAdapter.GetKLineByOffset(codes[0], codes[1], KLinePeriod.Day, 0, -1, 60,
                    SearchDirection.Backward, RightRecoveryMode.Forward);
                    klineValue[stock.StockCode].KLines = data;
                });
            }

            // Counts index bars processed so far. It also indexes each stock's price array.
            int runCount = 0;

            foreach (var date in lines)
            {
                double indexdata = 0;



                foreach (var a in klineValue)
                {
                    if (runCount == 0)
                    {

                        // On the first bar, a stock whose last bar is older than the index's first
                        // bar uses its last close. Otherwise it uses its first close.
                        if (lines.First().DateTime > a.Value.KLines.Last().DateTime)
                        {
                            klineValue[a.Key].KLinesCount[runCount] = (double)a.Value.KLines.Last().ClosePrice;
                        }
                        else
                        {
                            klineValue[a.Key].KLinesCount[runCount] = (double)klineValue[a.Key].KLines.First().ClosePrice;
                        }

                        continue;
                    }

                    // On later bars the stock's close for the same date is used. With no bar that
                    // day, the previous price is carried forward; for example, a suspended day
                    // reuses the prior close.
                    var capelValue = klineValue[a.Key].KLines.Where(k => k.DateTime == date.DateTime).FirstOrDefault();

                    if (capelValue == null)
                    {
                        klineValue[a.Key].KLinesCount[runCount] = klineValue[a.Key].KLinesCount[runCount - 1];

                    }
                    else
                    {
                        klineValue[a.Key].KLinesCount[runCount] = (double)capelValue.ClosePrice;
                    }
                }

                // The portfolio value is each stock's price times its detail Amount, summed.
                foreach (var item in klineValue)
                {
                    indexdata += klineValue[item.Key].KLinesCount[runCount] * portfolioAmount[item.Key];
                }

                if (runCount == 0)
                {
                    this.exposurePortfolioPrice = indexdata;
                }

                // A zero reference stops the method before anything is drawn.
                if (this.exposurePortfolioPrice == 0) return;

                // Point value = (log10(portfolio ratio) - log10(index ratio)) × 100. Example: a
                // portfolio up 10% and an index up 5% give (0.04139 - 0.02119) × 100 ≈ 2.02. On
                // the first bar both ratios are 1, so the first point is 0.
                double dateValue = Math.Log10((indexdata / this.exposurePortfolioPrice)) - Math.Log10((double)date.ClosePrice / this.lastBenchmarkIndexPrice);

                SpreadsInfo info = new SpreadsInfo() { Name = "组合价格指数/基准指数价格指数", Value = (dateValue) * 100, DateTime = date.DateTime };
                this.InitDeviationCurveData.Add(info);
                runCount++;
            }
            CreateDeviationChart(this.InitDeviationCurveData);
        }

        public void TimeSharingWireChart(ATPortfolio portfolio)
        {
            // Without Subscribe there are no amounts to weight with, so nothing is built.
            if (this.PortfolioAmount == null)
            {
                return;
            }

            DateTime nowTime = DateTime.Now;
            long nowTimeLong = DateTimeHelper.DateTimeToLongDate(nowTime);
            long baseDateLong = DateTimeHelper.DateTimeToLongDate(BaseDate);

            this.lastExposureValue = 0;

            IList<QUABERIX.Common.Models.KLineInfo> list;

            var stockPrices = new Dictionary<string, double>();
            //日期时间点内拼装数据数据用以图标显示;  
            InitTimeSharingWireData = new List<SpreadsInfo>();
            // Clears the chart and redraws it with the new empty list before any data is fetched.
            this.CreateTimeSharingWireChart(InitTimeSharingWireData);

            int count = 0;


            // When the base date is today, the reference prices are daily closes found at or
            // before the base date.
            if (BaseDate.Date == DateTime.Now.Date)
            {
                // When no earlier bar exists, the index uses IndexBasePrice and a stock uses its
                // detail BasePrice.
                var indexBar = QuaberixContext.QuoteAdapter.GetKLineByOffset(portfolio.Index.IndexCode, portfolio.Index.MarketCode, KLinePeriod.Day, (int)baseDateLong, -1, 1, SearchDirection.Backward, RightRecoveryMode.None).FirstOrDefault();
                this.lastExposureValue = indexBar != null ? (double)indexBar.ClosePrice : IndexBasePrice;
                foreach (var item in portfolio.Details)//组合内个股初始参考价（用昨日收盘）;
                {
                    var stockBar = QuaberixContext.QuoteAdapter.GetKLineByOffset(item.StockCode, item.MarketCode, KLinePeriod.Day, (int)baseDateLong, -1, 1, SearchDirection.Backward, RightRecoveryMode.Forward).FirstOrDefault();
                    // A missing bar or a zero close falls back to the detail's BasePrice.
                    double closePrice = stockBar != null ? (double)stockBar.ClosePrice : 0;

                    if (closePrice == 0)
                    {
                        closePrice = item.BasePrice;
                    }

                    // This map is keyed by stock code alone, without market. Two details with the
                    // same code make Add throw, and the outer catch logs it.
                    stockPrices.Add(item.StockCode, closePrice);
                }
            }
            else
            {
                // For any other base date, the stored base prices are the references.
                this.lastExposureValue = IndexBasePrice;
                foreach (var item in portfolio.Details)
                {
                    double closePrice = item.BasePrice;
                    stockPrices.Add(item.StockCode, closePrice);
                }
            }

            count = 0;
            this.lastIndexPrice = 0;
            this.lastPortfolioPrice = 0;
            this.intradayKlines = new Dictionary<string, IList<KLineInfo>>();


            try
            {
                // Fetches today's minute bars for the index only. Point i below pairs the index's
                // bar i with the stocks' bar i.
                list = QuaberixContext.QuoteAdapter.GetKLineByRange(portfolio.Index.IndexCode, portfolio.Index.MarketCode, nowTimeLong, nowTimeLong, KLinePeriod.Minute, RightRecoveryMode.Forward);

                foreach (var item in portfolio.Details)
                {
                    var market = item.MarketCode.Split('.')[0];
                    var stockCode = item.StockCode + "." + market;
                    try
                    {
                        var stockKLines = QuaberixContext.QuoteAdapter.GetKLineByRange(item.StockCode, market, nowTimeLong, nowTimeLong, KLinePeriod.Minute, RightRecoveryMode.Forward);
                        count = stockKLines.Count();
                        // Stocks with no minute bars today are skipped and also left out of
                        // lastPortfolioPrice, so the numerator and the reference cover the same
                        // stocks. Any per-stock error drops that stock silently.
                        if (stockKLines.Count == 0)
                        {
                            continue;
                        }

                        this.intradayKlines.Add(stockCode, stockKLines);

                        this.lastPortfolioPrice += item.Amount * stockPrices[item.StockCode];
                    }
                    catch { }
                }

                // Finds the shortest bar count across stocks, starting from a sentinel of 10000.
                // Example: 120, 118 and 121 bars give 118, so the curve stops where every stock
                // has data.
                count = 10000;
                foreach (var intradayKline in this.intradayKlines)
                {
                    count = intradayKline.Value.Count > count ? count : intradayKline.Value.Count;
                }

                // The sentinel still being there means no stock had bars. lastIndexPrice is then
                // zeroed and nothing is drawn.
                if (count == 10000)
                {
                    this.lastIndexPrice = 0;
                    return;
                }
                double[] values = new double[count];
                foreach (var intradayKline in this.intradayKlines)
                {
                    for (int j = 0; j < count; j++)
                    {
                        // Bars are aligned by position, not by timestamp. values[j] is the
                        // weighted portfolio sum at minute j.
                        values[j] += (double)intradayKline.Value.ElementAt(j).ClosePrice * this.PortfolioAmount[intradayKline.Key];
                    }
                }
                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        // Same log-difference as the daily curve, measured against the intraday
                        // references. A point whose index bar is missing throws and is skipped
                        // alone.
                        double dateValue = Math.Log10((double)(values[i] / this.lastPortfolioPrice)) - Math.Log10((double)list.ElementAt(i).ClosePrice / this.lastExposureValue);

                        SpreadsInfo info = new SpreadsInfo() { Name = "指数加仓曲线", Value = (dateValue) * 100, DateTime = this.intradayKlines.Values.FirstOrDefault()[i].DateTime };
                        // Appends under _locker because the tick path appends to the same list.
                        lock (_locker) this.InitTimeSharingWireData.Add(info);

                    }
                    catch
                    {

                    }
                }
                List<SpreadsInfo> wireData;
                lock (_locker)
                {
                    // The copy is taken under the lock, so the queued drawing works on a stable
                    // list.
                    wireData = this.InitTimeSharingWireData.ToList();
                }
                ((AlphaTrade)this.Container).TimeSharingWireChart.Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    ((AlphaTrade)this.Container).TimeSharingWireChart.AddPointList(new List<List<SpreadsInfo>> { wireData }, this.Id.ToString());
                }));


                // The last minute's sum is the starting point that stock ticks then adjust by each
                // price change.
                this.lastIndexPrice = (double)values.Last();


            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError("TimeSharingWireChart异常：" + ex.ToString());
                // Zeroing the reference disables intraday points from index ticks until this
                // method succeeds.
                this.lastPortfolioPrice = 0;
            }
        }

        public void ClearTimeSharingWireChart(ATPortfolioMonitorItem MonitorItem)
        {
            // Resets the intraday chart to an empty red series named for the given item. Errors
            // are logged inside the queued work.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    ((AlphaTrade)this.Container).TimeSharingWireChart.ClearChart();
                    ((AlphaTrade)this.Container).TimeSharingWireChart.SetSymbol(new List<SpreadSeries> { new SpreadSeries { LineColor = Colors.Red, Name = "指数加仓曲线" } }, MonitorItem.Id.ToString());
                    ((AlphaTrade)this.Container).TimeSharingWireChart.YAxisScalePrecision = 4;
                }
                catch (Exception ex)
                {
                    SELLAFENUserContext.Logger.LogError("ClearTimeSharingWireChart异常：" + ex.ToString());
                }
            }));
        }

        public void ClearDeviationCurveChart(ATPortfolioMonitorItem MonitorItem)
        {
            // Rebuilds the deviation chart with the same panel settings as CreateDeviationChart
            // but adds no points.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var chart = ((AlphaTrade)this.Container).DeviationCurveChart;
                chart.ClearChart();
                chart.SetSymbol(this.Id.ToString());
                var chartPanel = chart.CreateChartPanel(MonitorItem.Id.ToString(), ModulusFE.ChartPanel.PositionType.Regular);
                chart.CreateSeries(
                        chartPanel,
                        new List<SpreadSeries>
                        {
                        new SpreadSeries { LineColor = Colors.Red, Name = "组合价格指数/基准指数价格指数" }
                        }, MonitorItem.Id.ToString());
                chartPanel.YAxisScalePrecision = 4;
                chartPanel.YAxisColorsBaseOnValue = null;
                chartPanel.YAxisColorsBaseOnSeries = null;
                chartPanel.YAxisUseUpDownColors = false;
                chart.Chart.ScaleAlignment = ModulusFE.ScaleAlignmentTypeEnum.Average;
                chart.Chart.CalendarVersion = ModulusFE.CalendarVersionType.Hk;
            }));
        }

        #region 策略查询
        /// <summary>
        /// 设置界面需要显示所有观察组合合约的成交信息
        /// </summary> 
        public void Setting()
        {
            // Both First and the later casts assume a container of the application type holding
            // this portfolio. Failures before the loop are not caught here.
            Account mainAccount = ((AlphaTrade)this.Container).GetAccount(OptionGroupAccountType.StockDirAccount);

            ATPortfolio monitorPortfolio = ((AlphaTrade)this.Container).PortfolioManager.Portfolios.First(p => p.Id == this.Id);
            var acount = ((AlphaTrade)this.Container);


            // Futures positions are seeded only once, while the list is still empty.
            if (HedgingPositions.Count == 0)
            {
                InitFutureHold();
            }

            foreach (var item in monitorPortfolio.Details)
            {
                // Each detail has its own try, so one stock's failure is logged with its code and
                // the loop continues.
                try
                {
                    var s = this.Settings.Where(t => t.StockCode == item.StockCode && t.MarketCode == item.MarketCode).FirstOrDefault();
                    // This item's own entry in the monitor region. If it is missing, the null
                    // check further down throws and the catch logs it.
                    var monitorItem = ((AlphaTrade)this.Container).PortfolioMonitorRegion.MonitorItems.Where(a => a.Id == this.Id).FirstOrDefault();
                    // While the counts differ, a blank position is added for each detail that has
                    // no position yet.
                    if (this.PortfolioPositions.Count != monitorPortfolio.Details.Count && !this.PortfolioPositions.Any(p => p.StockCode == item.StockCode && p.MarketCode == item.MarketCode))
                    {
                        ATPortfolioPosition position = new ATPortfolioPosition();
                        // A newly added position starts with the broker's available amount, when
                        // the hold query returns one.
                        var stockhold = SELLAFENContext.EntrustData.GetStockHoldInfos(mainAccount, new HashSet<string>() { item.StockCode });
                        if (stockhold != null && stockhold.Count >= 1)
                        {
                            position.EnableAmount = stockhold.First().EnableAmount;
                        }
                        position.StockCode = item.StockCode;
                        position.StockName = item.StockName;
                        position.MarketCode = item.MarketCode;
                        position.BuyAmount = 0;
                        position.BuyBalance = 0;
                        position.BuyPrice = 0;
                        position.SellAmount = 0;
                        position.SellBalance = 0;
                        position.SellPrice = 0;
                        position.MarketValue = 0;
                        PortfolioPositions.Add(position);
                    }

                    // A fresh settings object is built on every call. Its parts are clones, so
                    // edits to it do not touch the portfolio-wide settings.
                    var monitorSetItem = new ATPortfolioDetailExecutionSetting();
                    monitorSetItem.StockCode = item.StockCode;
                    monitorSetItem.MarketCode = item.MarketCode;

                    //监控页的保存参数的跳过
                    if (s != null)
                    {
                        // A saved entry with IsModifyParam set supplies its own settings.
                        // Otherwise the portfolio-wide ones are used.
                        monitorSetItem.TriggerSetting = (ATPortfolioTriggerSetting)(!s.IsModifyParam ? monitorPortfolio.TriggerSetting.Clone() : s.TriggerSetting.Clone());

                        monitorSetItem.PriceSetting = (ATPortfolioPriceSetting)(!s.IsModifyParam ? monitorPortfolio.PriceSetting.Clone() : s.PriceSetting.Clone());

                        monitorSetItem.AmountSetting = (ATPortfolioAmountSetting)(!s.IsModifyParam ? monitorPortfolio.AmountSetting.Clone() : s.AmountSetting.Clone());

                        monitorSetItem.AlgorithmSetting = (ATPortfolioAlgorithmSetting)(!s.IsModifyParam ? monitorPortfolio.AlgorithmSetting.Clone() : s.AlgorithmSetting.Clone());

                        monitorSetItem.OtherSetting = (ATPortfolioOtherSetting)(!s.IsModifyParam ? monitorPortfolio.OtherSetting.Clone() : s.OtherSetting.Clone());

                        monitorSetItem.IsModifyParam = s.IsModifyParam;



                        monitorSetItem.SetContainer(acount);



                        // Only this branch adds the new object to Settings. In the else branch it
                        // only feeds the detail and the monitor rows below.
                        this.Settings.Add(monitorSetItem);
                    }
                    else
                    {
                        monitorSetItem.StockCode = item.StockCode;
                        monitorSetItem.MarketCode = item.MarketCode;
                        monitorSetItem.TriggerSetting = (ATPortfolioTriggerSetting)monitorPortfolio.TriggerSetting.Clone();
                        monitorSetItem.PriceSetting = (ATPortfolioPriceSetting)monitorPortfolio.PriceSetting.Clone();
                        monitorSetItem.AmountSetting = (ATPortfolioAmountSetting)monitorPortfolio.AmountSetting.Clone();
                        monitorSetItem.AlgorithmSetting = (ATPortfolioAlgorithmSetting)monitorPortfolio.AlgorithmSetting.Clone();
                        monitorSetItem.OtherSetting = (ATPortfolioOtherSetting)monitorPortfolio.OtherSetting.Clone();
                        monitorSetItem.SetContainer(acount);
                    }

                    // The detail and, further down, the buy and sell rows get the same setting
                    // objects, so a later edit through any of them is seen by all.
                    item.TriggerSetting = monitorSetItem.TriggerSetting;
                    item.PriceSetting = monitorSetItem.PriceSetting;
                    item.AmountSetting = monitorSetItem.AmountSetting;
                    item.AlgorithmSetting = monitorSetItem.AlgorithmSetting;
                    item.OtherSetting = monitorSetItem.OtherSetting;
                    item.IsModifyParam = monitorSetItem.IsModifyParam;

                    if (monitorItem.BuyingMonitor != null && monitorItem.SellingMonitor != null)
                    {
                        ATTradeMonitorItem buystockentrust = monitorItem.BuyingMonitor.MonitorItems.Where(t => t.StockCode == item.StockCode).FirstOrDefault();
                        if (buystockentrust != null)
                        {
                            buystockentrust.TriggerSetting = monitorSetItem.TriggerSetting;
                            buystockentrust.PriceSetting = monitorSetItem.PriceSetting;
                            buystockentrust.AmountSetting = monitorSetItem.AmountSetting;
                            buystockentrust.AlgorithmSetting = monitorSetItem.AlgorithmSetting;
                            buystockentrust.OtherSetting = monitorSetItem.OtherSetting;
                            // Each tracked buy order for this stock is checked against the latest
                            // broker response. An order counts only when the order numbers match.
                            var buyEntrust = monitorItem.BuyingMonitor.Entrusts.Where(m => m.Value.StockCode == item.StockCode);
                            foreach (var TradeEntrust in buyEntrust)
                            {
                                var entrust = SELLAFENContext.EntrustData.GetResponse(TradeEntrust.Value.GetEntrustKey(), mainAccount, false);
                                if (entrust != null)
                                {
                                    StockEntrustQueryResponse entrustresp = (StockEntrustQueryResponse)entrust;
                                    if (entrustresp.EntrustNo == TradeEntrust.Value.EntrustNo)
                                    {
                                        var position = monitorItem.PortfolioPositions.First(m => m.StockCode == buystockentrust.StockCode);
                                        // A fully filled order adds its filled amount to holdings
                                        // and removes it from the outstanding amounts. Marking the
                                        // local record DealAll stops a second pass from adding it
                                        // again.
                                        if (entrustresp.EntrustStatus == EntrustStatus.DealAll && TradeEntrust.Value.EntrustStatus != EntrustStatus.DealAll)
                                        {
                                            position.HoldAmount += entrustresp.BusinessAmount;
                                            position.BuyAmount += entrustresp.BusinessAmount;

                                            buystockentrust.HoldAmount += entrustresp.BusinessAmount;
                                            buystockentrust.BusinessAmount += entrustresp.BusinessAmount;
                                            buystockentrust.OrderAmount -= entrustresp.BusinessAmount;
                                            buystockentrust.RemainAmount -= entrustresp.BusinessAmount;
                                            TradeEntrust.Value.EntrustStatus = EntrustStatus.DealAll;
                                        }
                                        else if (entrustresp.EntrustStatus == EntrustStatus.PartDealedAndCanceled && TradeEntrust.Value.EntrustStatus == EntrustStatus.Declared)
                                        {
                                            position.HoldAmount += entrustresp.BusinessAmount;
                                            position.BuyAmount += entrustresp.BusinessAmount;

                                            buystockentrust.HoldAmount += entrustresp.BusinessAmount;
                                            buystockentrust.BusinessAmount += entrustresp.BusinessAmount;
                                            buystockentrust.OrderAmount += (entrustresp.EntrustAmount - entrustresp.BusinessAmount);
                                            buystockentrust.RemainAmount += (entrustresp.EntrustAmount - entrustresp.BusinessAmount);
                                            TradeEntrust.Value.EntrustStatus = EntrustStatus.PartDealedAndCanceled;
                                        }
                                        else if (entrustresp.EntrustStatus == EntrustStatus.PartDealedAndCanceled && TradeEntrust.Value.EntrustStatus != EntrustStatus.PartDealedAndCanceled)
                                        {
                                            buystockentrust.OrderAmount += entrustresp.EntrustAmount;
                                            buystockentrust.RemainAmount += entrustresp.EntrustAmount;
                                            TradeEntrust.Value.EntrustStatus = EntrustStatus.PartDealedAndCanceled;
                                        }
                                    }
                                }
                            }
                        }

                        // The sell side mirrors the buy side, except that filled amounts reduce
                        // HoldAmount and add to SellAmount.
                        ATTradeMonitorItem sellstockentrust = monitorItem.SellingMonitor.MonitorItems.Where(t => t.StockCode == item.StockCode).FirstOrDefault();
                        if (sellstockentrust != null)
                        {
                            sellstockentrust.TriggerSetting = monitorSetItem.TriggerSetting;
                            sellstockentrust.PriceSetting = monitorSetItem.PriceSetting;
                            sellstockentrust.AmountSetting = monitorSetItem.AmountSetting;
                            sellstockentrust.AlgorithmSetting = monitorSetItem.AlgorithmSetting;
                            sellstockentrust.OtherSetting = monitorSetItem.OtherSetting;
                            var sellEntrust = monitorItem.SellingMonitor.Entrusts.Where(m => m.Value.StockCode == item.StockCode);
                            foreach (var TradeEntrust in sellEntrust)
                            {
                                var entrust = SELLAFENContext.EntrustData.GetResponse(TradeEntrust.Value.GetEntrustKey(), mainAccount, false);
                                if (entrust != null)
                                {
                                    StockEntrustQueryResponse entrustresp = (StockEntrustQueryResponse)entrust;
                                    if (entrustresp.EntrustNo == TradeEntrust.Value.EntrustNo)
                                    {
                                        // First throws if the position is missing, and the
                                        // per-detail catch logs it.
                                        var position = monitorItem.PortfolioPositions.First(m => m.StockCode == sellstockentrust.StockCode);
                                        if (entrustresp.EntrustStatus == EntrustStatus.DealAll && TradeEntrust.Value.EntrustStatus != EntrustStatus.DealAll)
                                        {
                                            position.HoldAmount -= entrustresp.BusinessAmount;
                                            position.SellAmount += entrustresp.BusinessAmount;

                                            sellstockentrust.HoldAmount -= entrustresp.BusinessAmount;
                                            sellstockentrust.BusinessAmount += entrustresp.BusinessAmount;
                                            sellstockentrust.OrderAmount -= entrustresp.BusinessAmount;
                                            sellstockentrust.RemainAmount -= entrustresp.BusinessAmount;
                                            TradeEntrust.Value.EntrustStatus = EntrustStatus.DealAll;
                                        }
                                        else if (entrustresp.EntrustStatus == EntrustStatus.PartDealedAndCanceled && TradeEntrust.Value.EntrustStatus == EntrustStatus.Declared)
                                        {
                                            position.HoldAmount -= entrustresp.BusinessAmount;
                                            position.SellAmount += entrustresp.BusinessAmount;

                                            sellstockentrust.HoldAmount -= entrustresp.BusinessAmount;
                                            sellstockentrust.BusinessAmount += entrustresp.BusinessAmount;
                                            sellstockentrust.OrderAmount += (entrustresp.EntrustAmount - entrustresp.BusinessAmount);
                                            sellstockentrust.RemainAmount += (entrustresp.EntrustAmount - entrustresp.BusinessAmount);
                                            TradeEntrust.Value.EntrustStatus = EntrustStatus.PartDealedAndCanceled;
                                        }
                                        else if (entrustresp.EntrustStatus == EntrustStatus.PartDealedAndCanceled && TradeEntrust.Value.EntrustStatus != EntrustStatus.PartDealedAndCanceled)
                                        {
                                            sellstockentrust.OrderAmount += entrustresp.EntrustAmount;
                                            sellstockentrust.RemainAmount += entrustresp.EntrustAmount;
                                            TradeEntrust.Value.EntrustStatus = EntrustStatus.PartDealedAndCanceled;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    SELLAFENUserContext.Logger.LogError("Setting异常：" + item.StockCode + " " + ex.ToString());
                }
            }
        }
        #endregion

        /// <summary>
        /// UI更新修改首页对应订阅订单的数据
        /// </summary>
        /// <param name="snapshot">实时行情</param>
        public void UpdateSnapShotAndCalculateValue(QuoteSnapshot snapshot)
        {
            // Builds the same "code.prefix" key used by PortfolioAmount and lastSnapshots.
            string market = snapshot.MarketCode.Split('.')[0];
            string key = snapshot.ProdCode + "." + market;

            // Ticks outside trade time or for a paused instrument change nothing.
            if (Utility.IsTradeTime() != true || snapshot.TradeStatus == QUABERIX.Common.Models.TradeStatus.Pause) return;


            if (snapshot.ProdCode == this.Index.IndexCode && snapshot.MarketCode == this.Index.MarketCode)
            {
                // Without a baseline from TimeSharingWireChart there is no reference sum. In that
                // case the index tick does not even update IndexPrice here.
                if (this.lastPortfolioPrice == 0)
                {
                    return;
                }
                this.IndexPrice = (double)snapshot.LastPrice;


                try
                {
                    // Intraday point = (log10(sum / reference sum) - log10(index / index
                    // reference)) × 100. Example: 1,020,000 / 1,000,000 against 4040 / 4000 gives
                    // (0.0086002 - 0.0043214) × 100 ≈ 0.43.
                    var spreadsPriceValue = Math.Log10(this.lastIndexPrice / this.lastPortfolioPrice) - Math.Log10((double)(this.IndexPrice / this.lastExposureValue));
                    var info = new SpreadsInfo() { Name = "指数加仓曲线", Value = (spreadsPriceValue) * 100, DateTime = snapshot.DataTime };
                    // Appended without a lock of its own. The tick handler calls this method while
                    // holding _locker, the lock TimeSharingWireChart also takes.
                    this.InitTimeSharingWireData.Add(info);
                    ((AlphaTrade)this.Container).TimeSharingWireChart.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ((AlphaTrade)this.Container).TimeSharingWireChart.AddPoint(info, this.Id.ToString());
                    }));
                }
                catch (Exception ex)
                {
                    SELLAFENUserContext.Logger.LogError("图形推送UpdateSnapShotAndCalculateValue异常：" + ex.ToString());
                }

                // The deviation curve uses the same running sum against the daily references, so
                // each index tick extends both curves.
                var dateValue1 = Math.Log10(this.lastIndexPrice / this.exposurePortfolioPrice) - Math.Log10((double)(this.IndexPrice / this.lastBenchmarkIndexPrice));

                SpreadsInfo deviationInfo = new SpreadsInfo() { Name = "组合价格指数/基准指数价格指数", Value = (dateValue1) * 100, DateTime = snapshot.DataTime };
                this.InitDeviationCurveData.Add(deviationInfo);
                // The whole list is copied and handed to the chart on every index tick.
                var curveData = this.InitDeviationCurveData.ToList();
                ((AlphaTrade)this.Container).DeviationCurveChart.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        ((AlphaTrade)this.Container).DeviationCurveChart.AddPoint(curveData, this.Id.ToString());
                    }
                    catch (Exception ex)
                    {
                        SELLAFENUserContext.Logger.LogError("图形推送UpdateSnapShotAndCalculateValue异常：" + ex.ToString());
                    }
                }));
            }
            else
            {

                try
                {
                    // Moves the running sum by Amount × price change. Example: 1000 shares going
                    // from 10.00 to 10.05 add 50. A key missing from either map throws and is
                    // ignored, so such ticks leave the sum alone.
                    this.lastIndexPrice += this.PortfolioAmount[key] * (double)(snapshot.LastPrice - this.lastSnapshots[key].LastPrice);
                    // Keeps a copy of the snapshot as the next baseline, so each price change is
                    // counted only once.
                    this.lastSnapshots[key] = QuoteSnapshot.Clone(snapshot);
                }
                catch { }
            }

        }

        /// <summary>
        /// 初始化期指
        /// </summary>
        public void InitFutureHold()
        {
            // Picks contracts from the application's contract list whose type matches the index's
            // ContractType.
            var contractName = this.Index.ContractType;

            var contractCodes = ((AlphaTrade)this.Container).ContractCodes;

            List<FullCode> codesList = new List<FullCode>();

            foreach (var item in contractCodes)
            {
                if (item.ContractType == contractName)
                {
                    FullCode code = new FullCode();
                    code.ProdCode = item.ContractCode;
                    code.Market = "CFFEX.Equity";
                    codesList.Add(code);
                }

            }

            //排分先后和生成市场;
            codesList = codesList.OrderBy(q => q.ProdCode).Select(q => new FullCode() { ProdCode = q.ProdCode, Market = "CFFEX.Equity" }).ToList();

            foreach (var item in codesList)
            {
                ATPortfolioHedgingPosition position = new ATPortfolioHedgingPosition();
                position.ContractCode = item.ProdCode;
                position.MarketCode = item.Market;
                // New positions are added with no lots set.
                HedgingPositions.Add(position);
            }
        }

        /// <summary>
        /// 保存偏离度曲线数据
        /// </summary>
        public void SaveSpreadsInfo()
        {
            // The folder is derived from the stock and option account IDs, followed by
            // ATPortfolioTest and this item's Id.
            var mainAccount = ((QCControl)this.Container).GetAccount(OptionGroupAccountType.StockDirAccount);
            var optionAccount = ((QCControl)this.Container).GetAccount(OptionGroupAccountType.OptionDirAccount);
            string root = ((QCControl)this.Container).GetRootPath(mainAccount.AccountID + optionAccount.AccountID); //获取历史持仓文件夹地址;  

            root = Path.Combine(root, "ATPortfolioTest");
            root = Path.Combine(root, Id.ToString());
            string file = Path.Combine(root, "InitDeviationCurveDataTest");
            JsonHelper.Save(InitDeviationCurveData, file);
        }

        public void UpdatePosition(FutureEntrustQueryResponse before, FutureEntrustQueryResponse after)
        {
            try
            {
                // Recomputes every futures contract from cached prices, then base exposure and
                // exposure, in the order UpdateAfterUpdatePosition uses.
                UpdateIndexPositionPrice();
                CalculateBaseExposure();
                CalculateExposureValie();
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError("UpdatePosition异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 导入偏离度曲线数据
        /// </summary>
        public void LoadSpreadsInfo(string path)
        {
            var spreadsList = JsonHelper.Read<List<SpreadsInfo>>(path);
            // A null read keeps the current curve data.
            if (spreadsList != null)
            {
                this.InitDeviationCurveData = spreadsList;
            }
        }

        #region 手动交易
        [JsonIgnore]
        public ICommand BuyCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Moves exposure one contract up, until the next exposure calculation
                    // overwrites it.
                    this.Exposure += 1;
                });
            }
        }

        [JsonIgnore]
        public ICommand SellCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Moves exposure one contract down, until the next exposure calculation
                    // overwrites it.
                    this.Exposure -= 1;
                });
            }
        }

        /// <summary>
        /// tab页点击切换页面
        /// </summary>
        [JsonIgnore]
        public ICommand TabControlSelectionCommand
        {
            get
            {
                return new RelayCommand<object>((param) =>
                {
                    // Locks this object so tab switches run one at a time.
                    lock (this)
                    {
                        try
                        {
                            // The previous tab status is captured before the change and passed
                            // with the new one to the chosen monitor.
                            var s = TabItemStatus;
                            if ((string)param == "BuyMonitor")
                            {
                                TabItemStatus = ATPortfolioTradeStatus.Buying;

                                this.BuyingMonitor.TabItemSwitch(s, ATPortfolioTradeStatus.Buying);
                            }
                            else if ((string)param == "TransferringMonitor")
                            {
                                TabItemStatus = ATPortfolioTradeStatus.Transferring;

                                this.TransferringMonitor.TabItemSwitch(s, ATPortfolioTradeStatus.Transferring);
                            }
                            else if ((string)param == "SellMonitor")
                            {
                                TabItemStatus = ATPortfolioTradeStatus.Selling;

                                this.SellingMonitor.TabItemSwitch(s, ATPortfolioTradeStatus.Selling);
                            }
                            else
                            {
                                TabItemStatus = ATPortfolioTradeStatus.Default;
                            }
                        }
                        catch { }
                    }

                });
            }
        }
        #endregion

        #region 曲线图偏离度


        private void CreateTimeSharingWireChart(List<SpreadsInfo> eachDayPortfolioValues)
        {
            try
            {
                var wireData = eachDayPortfolioValues.ToList();
                // Unlike the other chart updates here, Invoke waits, so the chart is reset before
                // TimeSharingWireChart fetches data.
                Application.Current.Dispatcher.Invoke(new Action(
                       () =>
                       {
                           ((AlphaTrade)this.Container).TimeSharingWireChart.ClearChart();
                           ((AlphaTrade)this.Container).TimeSharingWireChart.SetSymbol(new List<SpreadSeries> { new SpreadSeries { LineColor = Colors.Red, Name = "指数加仓曲线" } }, Id.ToString());
                           ((AlphaTrade)this.Container).TimeSharingWireChart.YAxisScalePrecision = 4;
                           ((AlphaTrade)this.Container).TimeSharingWireChart.AddPoint(wireData, this.Id.ToString());
                       }));
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError("图形推送UpdateSnapShotAndCalculateValue异常：" + ex.ToString());
            }
        }

        #endregion
    }
}
