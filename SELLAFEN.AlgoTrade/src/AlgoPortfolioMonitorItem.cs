/*
 * Holds the displayed state of one algorithmic order in a monitor view, with most properties
 * stored through the base view model's GetValue/SetValue so bindings are notified of changes.
 * Market snapshots arrive through UpdateSnapshot, which forwards them to the comparison object
 * built by SetCompareObject, adds running time between snapshots and recomputes MPE against
 * AvgBusinessPrice. Assigning TradeStatus publishes a StatusCount derived from the old and new
 * status, then may mark child entrust records as 已完成. SetCompareObject must run after StockCode
 * and StockMarket are set and before the first snapshot, because UpdateSnapshot calls into
 * CompareObject directly.
 */
using SELLAFEN.AlgoTrade;
using SELLAFEN.DataCenter;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;

namespace SELLAFEN.AlgoTrade
{
    public class AlgoPortfolioMonitorItem:TORREBEX.WPF.Core.ViewModelBase
    {
        public AlgoPortfolioMonitorItem()
        {
            // Goes through the EntrusDetail setter, which invokes on the application dispatcher,
            // so constructing an item needs Application.Current to exist.
            this.EntrusDetail = new ObservableCollection<AlgoEntrustInfo>();
            this.OrderManger = new ResponseManger();
        }
       public ResponseManger OrderManger
        {
            get { return this.GetValue(() => OrderManger); }
            set { this.SetValue(() => OrderManger, value); }
        }
        /// <summary>
        /// Plain backing field: CreateTime changes raise no property notification, unlike the
        /// GetValue/SetValue properties.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private  DateTime _createTime;
       public DateTime CreateTime
       {
           get { return this._createTime; }
           set { this._createTime = value; }
       }
        public String ID
        {
            get { return this.GetValue(() => ID); }
            set { this.SetValue(() => ID, value); }
        }

        public Boolean IsChecked
        {
            get { return this.GetValue(() => IsChecked); }
            set { this.SetValue(() => IsChecked, value); }
        }

        public String StockName
        {
            get { return this.GetValue(() => StockName); }
            set { this.SetValue(() => StockName, value); }
        }

        public String StockCode
        {
            get { return this.GetValue(() => StockCode); }
            set { this.SetValue(() => StockCode, value); }
        }

        public String StockMarket
        {
            get { return this.GetValue(() => StockMarket); }
            set { this.SetValue(() => StockMarket, value); }
        }

       
        public EntrustBS EntrustBS
        {
            get { return this.GetValue(() => this.EntrustBS); }
            set { this.SetValue(() => this.EntrustBS, value); }
        }

        public AlgorithmicType AlgorithmicType
        {
            get { return this.GetValue(() => this.AlgorithmicType); }
            set { this.SetValue(() => this.AlgorithmicType, value); }
        }

        public AlgoTradeStatus TradeStatus
        {
            get { return this.GetValue(() => this.TradeStatus); }
            set {

                // Must run before SetValue, because ChangeMonitorStatusCount compares the
                // still-current TradeStatus with the incoming value. ChangeOrderStatus runs
                // afterwards because it reads the new status.
                this.ChangeMonitorStatusCount(value);
                this.SetValue(() => this.TradeStatus, value);
                this.ChangeOrderStatus();
            }
        }

        public Int32 TargetAmount
        {
            get { return this.GetValue(() => this.TargetAmount); }
            set { this.SetValue(() => this.TargetAmount, value); }
        }
        /// <summary>
        /// 完成百分比
        /// </summary>
        public Double FinishedPercent
        {
            get { return this.GetValue(() => this.FinishedPercent); }
            set { this.SetValue(() => this.FinishedPercent, value); }
        }
        /// <summary>
        /// 最新股价
        /// </summary>
        public Double LastPrice
        {
            get { return this.GetValue(() => LastPrice); }
            set { this.SetValue(() => LastPrice, value); }
        }

        /// <summary>
        /// 平均市场成本
        /// </summary>
        public Double AvgMarketBusinessPrice
        {
            get { return this.GetValue(() => AvgMarketBusinessPrice); }
            set { this.SetValue(() => AvgMarketBusinessPrice, value); }
        }

        public Double AvgBusinessPrice
        {
            get { return this.GetValue(() => AvgBusinessPrice); }
            set { this.SetValue(() => AvgBusinessPrice, value); }
        }

        public Double InterestPrice
        {
            get { return this.GetValue(() => InterestPrice); }
            set { this.SetValue(() => InterestPrice, value); }
        }
        /// <summary>
        /// 市场价格偏离
        /// </summary>
        public Double MPE
        {
            get { return this.GetValue(() => MPE); }
            set { this.SetValue(() => MPE, value); }
        }

        public DateTime StarteTime
        {
            get { return this.GetValue(() => StarteTime); }
            set { this.SetValue(() => StarteTime, value); }
        }
        /// <summary>
        /// Running time accumulated from gaps between snapshot times; RuntimeTime exposes it as
        /// whole minutes.
        /// </summary>
        TimeSpan _RunTimeSpane;
        public Int32 RuntimeTime
        {
            get { return this.GetValue(() => RuntimeTime); }
            set { this.SetValue(() => RuntimeTime, value); }
        }

        public DateTime EndTime
        {
            get { return this.GetValue(() => EndTime); }
            set { this.SetValue(() => EndTime, value); }
        }
        /// <summary>
        /// 委托信息
        /// </summary>
        public ObservableCollection<AlgoEntrustInfo> EntrusDetail
        {
            get { return this.GetValue(() => EntrusDetail); }
            set
            {
                // Invoke runs synchronously on the UI thread, so the collection is replaced there
                // even when the setter is called from another thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.SetValue(() => EntrusDetail, value);
                });
               
            }
        }
        /// <summary>
        /// Plain field, so OrderProerty changes raise no property notification.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OrderCoder _orderProerty;
        public OrderCoder OrderProerty
        {
            get { return this._orderProerty; }
            set { this._orderProerty = value;}
        }


        public AlgoComparePrcieClcBase CompareObject
        {
            get { return this.GetValue(() => CompareObject); }
            set { this.SetValue(() => CompareObject, value); }
        }

        public void UpdateSnapshot(QuoteSnapshot shot)
        {
            // Finished or cancelled orders ignore further quotes, so LastPrice, MPE and
            // RuntimeTime keep their last values.
            if (this.TradeStatus == AlgoTradeStatus.已完成 || this.TradeStatus == AlgoTradeStatus.已撤单)
                return;

            this.CompareObject.UpdateSnapShot(shot);
            // Time accrues only while 执行中 or 暂停 and while Utility.IsTradeTime reports true; a null
            // result counts as outside trading time.
            if(this.TradeStatus==AlgoTradeStatus.执行中 || this.TradeStatus==AlgoTradeStatus.暂停)
            {
                Boolean? isTradeTime = Utility.IsTradeTime();
                    if (isTradeTime.HasValue && isTradeTime.Value==true)
                    {
                        if(this.LastSnapShot!=null)
                        {
                            // Only a forward move in snapshot time adds time; repeated or older
                            // snapshots add nothing, and the first snapshot only sets the
                            // baseline.
                            if(shot.DataTime>this.LastSnapShot.DataTime)
                            {
                                Int32 seconds= Utility.GetSeconds(this.LastSnapShot.DataTime, shot.DataTime);
                                _RunTimeSpane = _RunTimeSpane.Add(TimeSpan.FromSeconds(seconds));
                                // Example: 90 seconds accumulated gives TotalMinutes 1.5, which
                                // the cast truncates to 1.
                                this.RuntimeTime = (Int32)this._RunTimeSpane.TotalMinutes;
                            }
                        }
                    }
            }
            // Skipped when AvgBusinessPrice is 0 or the comparison price is missing or NaN; MPE
            // then keeps its previous value.
            if (this.AvgBusinessPrice != 0 && this.CompareObject.ComparePrice.HasValue && !double.IsNaN(this.CompareObject.ComparePrice.Value))
            {
                if(this.EntrustBS==EntrustBS.担保买入)
                {
                    // MPE is in basis points of the comparison price. Example: comparison 10.00
                    // and average 9.98 give (0.02 / 10.00) × 10000 = 20, so buying below the
                    // benchmark is positive.
                    this.MPE = (this.CompareObject.ComparePrice.Value - this.AvgBusinessPrice) / this.CompareObject.ComparePrice.Value*10000;
                }
                else
                {
                    // Sign flipped for every other direction: the same 10.00 and 9.98 give -20, so
                    // filling above the benchmark is positive.
                    this.MPE = (this.CompareObject.ComparePrice.Value - this.AvgBusinessPrice) / this.CompareObject.ComparePrice.Value * -10000;
                }
            }
            this.LastSnapShot = null;
            // A cloned copy becomes the baseline for the next call's time gap.
            this.LastSnapShot = QuoteSnapshot.Clone(shot);
            this.LastPrice = (double)shot.LastPrice;
        }

        /// <summary>
        /// Excluded from Json.NET serialization of the item.
        /// </summary>
        [JsonIgnore]
        public QuoteSnapshot LastSnapShot
        {
            get { return this.GetValue(() => LastSnapShot); }
            set { this.SetValue(() => LastSnapShot, value); }
        }

        /// <summary>
        /// Auto-properties: StepAmount, RemainAmount, RequestId and LastEntrustTime raise no
        /// property notification.
        /// </summary>
        public Int32 StepAmount
        {
            get;set;
        }

        public Int32 RemainAmount
        {
            get;set;
        }

        public Int32 RequestId
        {
            get;set;
        }

        public DateTime LastEntrustTime
        {
            get;set;
        }

        public void SetCompareObject(CompRefType refType,AlgorithmicType algorithmicType)
        {
            // Every branch copies the item's current StockCode and StockMarket, so later changes
            // to those properties do not reach the comparison object.
            switch(algorithmicType)
            {
                case AlgorithmicType.TWAP:
                case AlgorithmicType.TWAP_DWB:
                    this.CompareObject = new TwapComparePrice();
                    this.CompareObject.RefType =  refType;
                    this.CompareObject.StockCode = this.StockCode;
                    this.CompareObject.Market = this.StockMarket;
                    break;
                case AlgorithmicType.VWAP:
                case AlgorithmicType.VWAP_DWB:
                    this.CompareObject = new VwapComparePrice();
                    this.CompareObject.StockCode =  this.StockCode;
                    this.CompareObject.RefType =  refType;
                    this.CompareObject.Market = this.StockMarket;
                    ((VwapComparePrice)this.CompareObject).Init();
                    break;
                // Any other algorithmic type uses the base comparison class.
                default:
                    this.CompareObject = new AlgoComparePrcieClcBase();
                    this.CompareObject.StockCode = this.StockCode;
                    this.CompareObject.Market = this.StockMarket;
                    this.CompareObject.RefType = refType;
                    break;

            }
        }

        /// <summary>
        /// 算法状态改变时通知算法监控个数
        /// </summary>
        private void ChangeMonitorStatusCount(AlgoTradeStatus a)
        {
            var _sc = new StatusCount();
            // Traced cases: 暂停 to 执行中 gives 1, any change to 暂停 gives 1, 执行中 to 等待 gives 0, 等待 to
            // 执行中 gives 0, and every other pair gives -1; for example, 执行中 to 已完成 gives -1.
            _sc.Count = (this.TradeStatus == AlgoTradeStatus.暂停 && a == AlgoTradeStatus.执行中) ? 1 : a == AlgoTradeStatus.暂停 ? 1 : (this.TradeStatus == AlgoTradeStatus.执行中 && a == AlgoTradeStatus.等待) ? 0 : (this.TradeStatus == AlgoTradeStatus.等待 && a == AlgoTradeStatus.执行中) ? 0 : -1;
            // Status is 已撤单 only on an actual change into 已撤单; every other assignment reports 执行中,
            // and only cancellations carry ID and StockCode.
            _sc.Status = (a == AlgoTradeStatus.已撤单 && TradeStatus != a) ? a : AlgoTradeStatus.执行中;
            if (_sc.Status == AlgoTradeStatus.已撤单)
            {
                _sc.ID = this.ID; 
                _sc.StockCode = this.StockCode;
            }
            TORREBEX.WPF.Core.UcfContext.EventAggregator.Publish<StatusCount>(_sc);
        }

        /// <summary>
        /// 算法状态改变时通知所有子订单状态改变
        /// </summary>
        private void ChangeOrderStatus()
        {
            switch(this.TradeStatus)
            {
                case AlgoTradeStatus.已撤单:
                    if (this.EntrusDetail == null)
                        return;
                    
                    break;
                // On 已完成, child records still 等待 or 执行中 are set to 已完成, and records in any other
                // status keep their own.
                case AlgoTradeStatus.已完成:
                    if (this.EntrusDetail == null)
                        return;
                    foreach (var income in this.EntrusDetail)
                    {
                        if (income.Status == AlgoTradeStatus.等待 || income.Status == AlgoTradeStatus.执行中)
                        {
                            income.Status = AlgoTradeStatus.已完成;
                        }
                    }
                    break;
            }
           
        }
    }
}
