/*
 * Monitors one security for a strategy condition and raises a Triggered callback once the
 * condition holds. Start moves a Disabled item to Running, subscribes it to a QuoteCenter shared
 * by all items, and attaches its check to a one-second timer that is also shared; Stop undoes both
 * steps and returns the item to Disabled. Strategies driven by quotes are checked in
 * HandleSnapshot on each incoming snapshot, and TimeAdvancedStrategy ones on each timer tick. On a
 * successful check while Running, the item becomes Completed, detaches from both sources and
 * raises Triggered. GetEntrustPrice and GetEntrustAmount derive an order price and quantity from
 * TriggerAction and the current snapshot.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.Linq.Expressions;
using System.Timers;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PBOXFAST.Strategy;
using Bribebex.PBOXFAST.StrategyMonitor.Models;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.StrategyMonitor.Models
{
    /// <summary>
    /// Status moves from Disabled to Running in Start, from Running back to Disabled in Stop, and
    /// from Running to Completed on trigger. No shown member moves an item out of Completed.
    /// </summary>
    public class MonitorItem : BindableBase, IQuoteSubcriber
    {
        /// <summary>
        /// 时间驱动
        /// </summary>
        private static readonly System.Timers.Timer _timer;
        /// <summary>
        /// One quote source is shared by every instance, and each item subscribes with its own
        /// MarketCode and StockCode.
        /// </summary>
        private static readonly QuoteCenter _quoteCenter;
        /// <summary>
        /// 是否沪港通代码
        /// </summary>
        private bool _isHKCode;
        /// <summary>
        /// 日期
        /// </summary>
        private int _createDate;
        /// <summary>
        /// 市场代码（沪A:SH; 深A: SZ）
        /// </summary>
        private string _marketCode;
        /// <summary>
        /// 证券代码
        /// </summary>
        private string _stockCode;
        /// <summary>
        /// 证券名称
        /// </summary>
        private string _stockName;
        /// <summary>
        /// 证券类型（A股；ETF基金; LOF基金; 上交所债券; 深交所债券; TETF基金）
        /// </summary>
        private string _stockType;
        /// <summary>
        /// 策略类型（买入; 卖出; 批量Y撤单）
        /// </summary>
        private string _strategyType;

        /// <summary>
        /// 最新快照
        /// </summary>
        private QuoteSnapshot _snapshot;

        /// <summary>
        /// 定时检查处理
        /// </summary>
        private ElapsedEventHandler _elapsedHandler;

        /// <summary>
        /// 静态构造
        /// </summary>
        static MonitorItem()
        {
            // Created once for the type: from type initialization on, the timer ticks every 1000
            // ms and repeats because of AutoReset. Items join or leave it by adding or removing
            // their handler rather than owning a timer.
            _timer = new System.Timers.Timer();
            _quoteCenter = new QuoteCenter();
            _timer.Interval = 1000;
            _timer.AutoReset = true;
            _timer.Start();
        }

        public MonitorItem()
        {
            // Stored as an eight-digit yyyyMMdd number taken from the local clock.
            this.CreateDate = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
            // New items start Disabled so that Start, which only acts on Disabled items, can begin
            // monitoring.
            this.MonitorStatus = MonitorStatus.Disabled;
            // The handler is attached to the shared timer only while the item is Running, so the
            // check runs each second only for running items.
            _elapsedHandler = (e, i) =>
            {
                // Only time strategies are checked on the tick, and quote strategies are checked
                // in HandleSnapshot; Verify gets null here because no snapshot is involved.
                if (this.Strategy is TimeAdvancedStrategy)
                {
                    if (this.Strategy.Verify(null, this.Strategy.NodeType))
                    {
                        // Rechecked after Verify so that a tick running after the item has stopped
                        // or completed does nothing.
                        if (this.MonitorStatus == MonitorStatus.Running)
                        {
                            UcfContext.LogInfo(string.Format("证券代码:{0} 策略类型:{1} 动作:{2} 指令触发", this.StockCode, this.StrategyType, this.TriggerAction));
                            // Completed is set before detaching and before Triggered runs, so
                            // Triggered handlers see the item already completed, and any later
                            // check fails the Running test.
                            this.MonitorStatus = MonitorStatus.Completed;
                            _quoteCenter.UnSubscribe(this.MarketCode, this.StockCode, this);
                            _timer.Elapsed -= _elapsedHandler;
                            if (Triggered != null)
                                Triggered(this, EventArgs.Empty);
                        }
                    }
                }
            };
        }

        /// <summary>
        /// 是否沪港通代码
        /// </summary>
        public bool IsHKCode
        {
            // Unlike the GetValue/SetValue properties below, these plain backing-field properties
            // raise no change notification.
            get { return _isHKCode; }
            set { _isHKCode = value; }
        }

        /// <summary>
        /// 日期
        /// </summary>
        public int CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }

        /// <summary>
        /// 市场代码（沪A:SH; 深A: SZ）
        /// </summary>
        public string MarketCode
        {
            get { return _marketCode; }
            set { _marketCode = value; }
        }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return _stockCode; }
            set { _stockCode = value; }
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get { return _stockName; }
            set { _stockName = value; }
        }

        /// <summary>
        /// 证券类型（A股；ETF基金; LOF基金; 上交所债券; 深交所债券; TETF基金）
        /// </summary>
        public string StockType
        {
            get { return _stockType; }
            set { _stockType = value; }
        }

        /// <summary>
        /// 策略类型（买入; 卖出; 批量Y撤单）
        /// </summary>
        public string StrategyType
        {
            get { return _strategyType; }
            set { _strategyType = value; }
        }

        public QuoteSnapshot Snapshot
        {
            get { return this._snapshot; }
            set
            {
                // Assigned only from outside; HandleSnapshot does not store incoming snapshots
                // here. The setter raises change notification by property name.
                this._snapshot = value;
                this.OnPropertyChanged("Snapshot");
            }
        }

        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        public MonitorStatus MonitorStatus
        {
            get { return GetValue(() => MonitorStatus); }
            set { SetValue(() => MonitorStatus, value); }
        }
        
        public IStrategy Strategy
        {
            get { return GetValue(() => Strategy); }
            set { SetValue(() => Strategy, value); }
        }

        public TriggerAction TriggerAction
        {
            get { return GetValue(() => TriggerAction); }
            set { SetValue(() => TriggerAction, value); }
        }

        /// <summary>
        /// 拆单方式
        /// </summary>
        public SplitTypeEnum SplitType
        {
            get { return GetValue(() => SplitType); }
            set { SetValue(() => SplitType, value); }
        }

        #region IQuoteSubcriber Members

        /// <summary>
        /// Returns the order quantity. FixedAmount yields TriggerAction.EntrustAmount unchanged,
        /// FixedBalance converts EntrustBalance into a quantity, and any other amount type yields
        /// 0.
        /// </summary>
        public int GetEntrustAmount()
        {
            if (this.TriggerAction.EntrustAmountType == EntrustAmountType.FixedAmount)
                return this.TriggerAction.EntrustAmount;
            else if (this.TriggerAction.EntrustAmountType == EntrustAmountType.FixedBalance)
            {
                int step = TradeHelperBase.GetAmountUnitStep(this.StockType, this.Strategy.ExchangeType, this.Strategy.NodeType);
                // The price per unit step is the entrust price times the step. For example,
                // EntrustBalance 10000, price 9.8 and step 1 give 10000 / 9.8 = 1020.4, which is
                // truncated to 1020 before Utility.Round with 100 and Floor.
                double price = this.GetEntrustPrice() * step;
                // A zero unit price, such as when GetEntrustPrice finds no matching price type,
                // yields 0 instead of dividing.
                if (price != 0)
                    return Utility.Round((int)(this.TriggerAction.EntrustBalance / price), 100, RoundType.Floor);
                else
                    return 0;
            }
            return 0;
        }

        public double GetEntrustPrice()
        {
            // FixedPrice returns the configured price unchanged, with no snapshot or price step
            // involved.
            if (this.TriggerAction.EntrustPriceType == EntrustPriceType.FixedPrice)
                return this .TriggerAction.EntrustPrice;
            else
            {
                #region 报价类型
                double result = 0;
                // The tick size comes from the strategy's stock, exchange and node type, and is
                // passed to GetHandicapPrice together with EntrustPriceOffset.
                double priceStep = TradeHelper.GetPriceStep(this.Strategy.StockType, this.Strategy.ExchangeType, this.Strategy.NodeType);
                // MonitorType.EntrustBS '1' means buy; any other character is treated as sell.
                EntrustBS entrustBS = this.TriggerAction.MonitorType.EntrustBS == '1' ? EntrustBS.Buy : EntrustBS.Sell;
                // Reads the last value assigned to Snapshot, which is null if none was ever
                // assigned.
                QuoteSnapshot snapshot = this.Snapshot;
                // Each price type selects one quote level, with the Ask types mapping to the Offer
                // levels; a type not listed leaves result at 0.
                switch (this.TriggerAction.EntrustPriceType)
                {
                    case EntrustPriceType.BuySellPrice1:
                        result = QuoteHelper.GetHandicapPrice(snapshot, Handicap.Price1, entrustBS, OffsetType.None, this.TriggerAction.EntrustPriceOffset, priceStep);
                        break;
                    case EntrustPriceType.UpPrice:
                        result = QuoteHelper.GetHandicapPrice(snapshot, Handicap.UpPrice, entrustBS, OffsetType.None, this.TriggerAction.EntrustPriceOffset, priceStep);
                        break;
                    case EntrustPriceType.DownPrice:
                        result = QuoteHelper.GetHandicapPrice(snapshot, Handicap.DownPrice, entrustBS, OffsetType.None, this.TriggerAction.EntrustPriceOffset, priceStep);
                        break;
                    case EntrustPriceType.BidPrice1:
                        result = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice1, entrustBS, OffsetType.None, this.TriggerAction.EntrustPriceOffset, priceStep);
                        break;
                    case EntrustPriceType.BidPrice2:
                        result = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice2, entrustBS, OffsetType.None, this.TriggerAction.EntrustPriceOffset, priceStep);
                        break;
                    case EntrustPriceType.BidPrice3:
                        result = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice3, entrustBS, OffsetType.None, this.TriggerAction.EntrustPriceOffset, priceStep);
                        break;
                    case EntrustPriceType.BidPrice4:
                        result = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice4, entrustBS, OffsetType.None, this.TriggerAction.EntrustPriceOffset, priceStep);
                        break;
                    case EntrustPriceType.BidPrice5:
                        result = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice5, entrustBS, OffsetType.None, this.TriggerAction.EntrustPriceOffset, priceStep);
                        break;
                    case EntrustPriceType.AskPrice1:
                        result = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice1, entrustBS, OffsetType.None, this.TriggerAction.EntrustPriceOffset, priceStep);
                        break;
                    case EntrustPriceType.AskPrice2:
                        result = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice2, entrustBS, OffsetType.None, this.TriggerAction.EntrustPriceOffset, priceStep);
                        break;
                    case EntrustPriceType.AskPrice3:
                        result = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice3, entrustBS, OffsetType.None, this.TriggerAction.EntrustPriceOffset, priceStep);
                        break;
                    case EntrustPriceType.AskPrice4:
                        result = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice4, entrustBS, OffsetType.None, this.TriggerAction.EntrustPriceOffset, priceStep);
                        break;
                    case EntrustPriceType.AskPrice5:
                        result = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice5, entrustBS, OffsetType.None, this.TriggerAction.EntrustPriceOffset, priceStep);
                        break;
                }
                return result;
                #endregion
            }
        }

        public void Start()
        {
            // Only a Disabled item starts, so a Running item is not subscribed or attached twice
            // and a Completed one stays completed.
            if (this.MonitorStatus == MonitorStatus.Disabled)
            {
                this.MonitorStatus = MonitorStatus.Running;
                _quoteCenter.Subscribe(this.MarketCode, this.StockCode, this);
                // The handler is attached for every strategy, but it does nothing for non-time
                // strategies.
                _timer.Elapsed += _elapsedHandler;
                UcfContext.LogInfo(string.Format("证券代码:{0} 策略类型:{1} 动作:{2} 开始监控", this.StockCode, this.StrategyType, this.TriggerAction));
            }
        }


        public void Stop()
        {
            // Only Running items are stopped; stopping a Completed item does nothing, because the
            // trigger already detached it.
            if (this.MonitorStatus == MonitorStatus.Running)
            {
                _quoteCenter.UnSubscribe(this.MarketCode, this.StockCode, this);
                _timer.Elapsed -= _elapsedHandler;
                // Returning to Disabled lets Start be called again.
                this.MonitorStatus = MonitorStatus.Disabled;
                UcfContext.LogInfo(string.Format("证券代码:{0} 策略类型:{1} 动作:{2} 停止监控", this.StockCode, this.StrategyType, this.TriggerAction));
            }
        }

        /// <summary>
        /// Quote callback that checks the condition on each snapshot for this item's security.
        /// </summary>
        public void HandleSnapshot(QuoteSnapshot snapshot)
        {
            //定时策略不接收行情    
            if (this.Strategy is TimeAdvancedStrategy)
                return;

            // Snapshots for other securities are ignored.
            if (snapshot.MarketCode == this.MarketCode && snapshot.ProdCode == this.StockCode)
            {

                // Snapshots taken during call auction are skipped and never reach Verify.
                if (QuoteHelper.IsCallAuction(snapshot))
                    return;

                if (this.Strategy.Verify(snapshot, this.Strategy.NodeType))
                {
                    // Same completion steps as the timer handler: mark the item Completed,
                    // unsubscribe, detach from the timer, then raise Triggered.
                    if (this.MonitorStatus == MonitorStatus.Running)
                    {
                        UcfContext.LogInfo(string.Format("证券代码:{0} 策略类型:{1} 动作:{2} 指令触发", this.StockCode, this.StrategyType, this.TriggerAction));
                        this.MonitorStatus = MonitorStatus.Completed;
                        _quoteCenter.UnSubscribe(this.MarketCode, this.StockCode, this);
                        _timer.Elapsed -= _elapsedHandler;
                        if (Triggered != null)
                            Triggered(this, EventArgs.Empty);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// A settable delegate property rather than an event, so assigning it replaces any handler
        /// set earlier; JsonIgnore keeps it out of serialization.
        /// </summary>
        [JsonIgnore]
        public EventHandler Triggered { get; set; }
    }
}
