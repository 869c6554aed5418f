/*
 * Holds the per-stock state for limit-up grab monitoring: quote figures, order settings, and a
 * monitoring status. The constructor reads the user's node type and sets the code, name, markets,
 * status and the fixed lot, tick and minimum-amount steps. It then applies the first quote
 * snapshot and finally the template parameters. After any quote update or parameter change,
 * CalculateHandicapAndEntrustPrice re-reads the handicap price and signals the computed
 * EntrustPrice and EntrustAmount, which have no stored value. The status changes through guarded
 * methods for start, stop and complete, while UpdateStatus sets any value without checks.
 */
using System.Linq.Expressions;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using QUABERIX.Common.Models;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 抢板监控显示信息
    /// </summary>
    public class GrabLimitUpMonitorInfo : BindableBase
    {
        /// <summary>
        /// Lot step used to round the order amount, set once in InitializeInfo from
        /// TradeHelper.GetAmountStep. It must be nonzero because EntrustAmount divides an int by
        /// it.
        /// </summary>
        private int tickStep;
        /// <summary>
        /// Price tick, set once in InitializeInfo. EntrustPrice multiplies it by HandicapOffset to
        /// move the order price away from the handicap price.
        /// </summary>
        private double priceStep;
        /// <summary>
        /// Smallest order amount EntrustAmount will report: 200 for ETFs and 100 for other stock
        /// types. Smaller amounts give 0.
        /// </summary>
        private int amountLimit;
        /// <summary>
        /// Read once in the constructor from the global user and passed to both step lookups in
        /// InitializeInfo, so it must be set before InitializeInfo runs.
        /// </summary>
        private Bribebex.PBOXFAST.Infrastructure.NodeType nodeType;
        /// <summary>
        /// Latest quote, read by CalculateHandicapAndEntrustPrice to find the handicap price.
        /// </summary>
        private QuoteSnapshot snapshot;
        /// <summary>
        /// Set to true by UpdateParameterInfo and to false by SetCustomParameter, so it tells which
        /// of the two set the current order settings.
        /// </summary>
        private bool useTemplate;
        /// <summary>
        /// Cleared by StopCustomMonitor when monitoring stops. The code here never sets it to true.
        /// </summary>
        private bool customSnapshotInitialed;

        #region 动态属性

        /// <summary>
        /// 盘口
        /// </summary>
        public QuoteSnapshot Snapshot
        {
            // The properties in this region use plain fields and call neither SetValue nor
            // OnPropertyChanged, unlike those in the next region.
            get
            {
                return snapshot;
            }
            set
            {
                // Assigning a snapshot here does not recompute prices. UpdateMarketInfo assigns it
                // and then recalculates.
                snapshot = value;
            }
        }

        /// <summary>
        /// 是否用到模板信息
        /// </summary>
        public bool UseTemplate
        {
            get
            {
                return useTemplate;
            }
            set
            {
                useTemplate = value;
            }
        }

        /// <summary>
        /// 是否已初始载入盘口
        /// </summary>
        public bool CustomSnapshotInitialed
        {
            get
            {
                return customSnapshotInitialed;
            }
            set
            {
                customSnapshotInitialed = value;
            }
        }
        #endregion

        #region 静态属性

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get
            {
                // Every property in this region reads and writes through BindableBase's GetValue
                // and SetValue, with the lambda naming the property.
                return this.GetValue(() => this.IsChecked);
            }
            set
            {
                this.SetValue(() => this.IsChecked, value);
            }
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get
            {
                return this.GetValue(() => this.StockCode);
            }
            set
            {
                this.SetValue(() => this.StockCode, value);
            }
        }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get
            {
                return this.GetValue(() => this.StockName);
            }
            set
            {
                this.SetValue(() => this.StockName, value);
            }
        }

        /// <summary>
        /// 监控状态
        /// </summary>
        public GrabLimitUpMonitorStatus MonitorStatus
        {
            get
            {
                return this.GetValue(() => this.MonitorStatus);
            }
            set
            {
                this.SetValue(() => this.MonitorStatus, value);
            }
        }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType
        {
            get
            {
                return this.GetValue(() => this.ExchangeType);
            }
            set
            {
                this.SetValue(() => this.ExchangeType, value);
            }
        }

        /// <summary>
        /// 市场代码
        /// </summary>
        public string MarketCode
        {
            get
            {
                return this.GetValue(() => this.MarketCode);
            }
            set
            {
                this.SetValue(() => this.MarketCode, value);
            }
        }

        /// <summary>
        /// 最新价
        /// </summary>
        public double LastPrice
        {
            get
            {
                return this.GetValue(() => this.LastPrice);
            }
            set
            {
                this.SetValue(() => this.LastPrice, value);
            }
        }

        /// <summary>
        /// 涨停价
        /// </summary>
        public double UpPrice
        {
            get
            {
                return this.GetValue(() => this.UpPrice);
            }
            set
            {
                this.SetValue(() => this.UpPrice, value);
            }
        }

        /// <summary>
        /// 跌停价
        /// </summary>
        public double DownPrice
        {
            get
            {
                return this.GetValue(() => this.DownPrice);
            }
            set
            {
                this.SetValue(() => this.DownPrice, value);
            }
        }

        /// <summary>
        /// 涨跌幅
        /// </summary>
        public double UpDownPercent
        {
            get
            {
                return this.GetValue(() => this.UpDownPercent);
            }
            set
            {
                this.SetValue(() => this.UpDownPercent, value);
            }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount
        {
            get
            {
                // Returns 0 if either the price or the balance is zero. This also keeps the
                // division below from running with a zero price.
                if (DoubleHelper.DoubleEquals(this.EntrustPrice, 0) || DoubleHelper.DoubleEquals(this.EntrustBalance, 0))
                {
                    return 0;
                }

                // The double quotient is cast to int, which truncates it, then rounded down to a
                // whole lot by int division. Example: balance 10000 at price 12.34 gives 810.37,
                // then 810, then 810/100*100 = 800 when tickStep is 100.
                int amount = (int)((this.EntrustBalance / this.EntrustPrice) ) / this.tickStep * this.tickStep;
                // Amounts under amountLimit become 0. Example: balance 1000 at 12.34 gives 81,
                // which rounds to 0 and returns 0. For an ETF, an amount of 100 is below 200 and
                // also returns 0.
                return amount >= this.amountLimit ? amount : 0;
            }
        }

        /// <summary>
        /// 盘口价格
        /// </summary>
        public double HandicapPrice
        {
            get
            {
                return this.GetValue(() => this.HandicapPrice);
            }
            set
            {
                this.SetValue(() => this.HandicapPrice, value);
            }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice
        {
            get
            {
                // A zero handicap price gives a zero order price, and that in turn makes
                // EntrustAmount 0.
                if (DoubleHelper.DoubleEquals(this.HandicapPrice, 0))
                {
                    return 0;
                }

                // The offset is a count of ticks and may be negative. Example: handicap 10.00 with
                // priceStep 0.01 and offset 3 gives 10.03, and offset -2 gives 9.98.
                double price = this.HandicapPrice + this.priceStep * this.HandicapOffset;
                // The upper clamp applies only when UpPrice is nonzero. Example: 10.03 against an
                // UpPrice of 10.02 becomes 10.02.
                if (this.UpPrice != 0 && DoubleHelper.DoubleGreaterThan(price, this.UpPrice))
                {
                    price = this.UpPrice;
                }
                else if (DoubleHelper.DoubleLessThan(price, this.DownPrice))
                {
                    // This is reached only when the price was not clamped to UpPrice. With a
                    // DownPrice of 0, a positive price never falls below it, so no clamp happens.
                    price = this.DownPrice;
                }

                return price;
            }
        }

        /// <summary>
        /// 委托金额
        /// </summary>
        public double EntrustBalance
        {
            get
            {
                return this.GetValue(() => this.EntrustBalance);
            }
            set
            {
                this.SetValue(() => this.EntrustBalance, value);
            }
        }

        /// <summary>
        /// 委托盘口
        /// </summary>
        public Handicap EntrustHandicap
        {
            get
            {
                return this.GetValue(() => this.EntrustHandicap);
            }
            set
            {
                this.SetValue(() => this.EntrustHandicap, value);
            }
        }

        /// <summary>
        /// 盘口偏移
        /// </summary>
        public int HandicapOffset
        {
            get
            {
                return this.GetValue(() => this.HandicapOffset);
            }
            set
            {
                this.SetValue(() => this.HandicapOffset, value);
            }
        }

        /// <summary>
        /// 拆分类型
        /// </summary>
        public SplitTypeEnum SplitType
        {
            get
            {
                return this.GetValue(() => this.SplitType);
            }
            set
            {
                this.SetValue(() => this.SplitType, value);
            }
        }

        /// <summary>
        /// 是否自动委托
        /// </summary>
        public bool IsAutoEntrust
        {
            get
            {
                return this.GetValue(() => this.IsAutoEntrust);
            }
            set
            {
                this.SetValue(() => this.IsAutoEntrust, value);
            }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public int BeginTime
        {
            get
            {
                return this.GetValue(() => this.BeginTime);
            }
            set
            {
                this.SetValue(() => this.BeginTime, value);
            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public int EndTime
        {
            get
            {
                return this.GetValue(() => this.EndTime);
            }
            set
            {
                this.SetValue(() => this.EndTime, value);
            }
        }

        /// <summary>
        /// 自动委托触发方式
        /// </summary>
        public GrabLimitUpAutoEntrustTriggerType AutoEntrustTriggerType
        {
            get
            {
                return this.GetValue(() => this.AutoEntrustTriggerType);
            }
            set
            {
                this.SetValue(() => this.AutoEntrustTriggerType, value);
            }
        }

        /// <summary>
        /// 买一金额
        /// </summary>
        public double BidOneBalance
        {
            get
            {
                return this.GetValue(() => this.BidOneBalance);
            }
            set
            {
                this.SetValue(() => this.BidOneBalance, value);
            }
        }

        /// <summary>
        /// 买一量
        /// </summary>
        public int BidOneAmount
        {
            get
            {
                return this.GetValue(() => this.BidOneAmount);
            }
            set
            {
                this.SetValue(() => this.BidOneAmount, value);
            }
        }

        /// <summary>
        /// 自动撤单等待时间
        /// </summary>
        public int AutoWithdrawWaitTime
        {
            get
            {
                return this.GetValue(() => this.AutoWithdrawWaitTime);
            }
            set
            {
                this.SetValue(() => this.AutoWithdrawWaitTime, value);
            }
        }

        /// <summary>
        /// 平仓数值类型
        /// </summary>
        public ClosureValueType ClosureValueType
        {
            get
            {
                return this.GetValue(() => this.ClosureValueType);
            }
            set
            {
                this.SetValue(() => this.ClosureValueType, value);
            }
        }

        /// <summary>
        /// 平仓数量
        /// </summary>
        public int ClosureAmount
        {
            get
            {
                return this.GetValue(() => this.ClosureAmount);
            }
            set
            {
                this.SetValue(() => this.ClosureAmount, value);
            }
        }

        /// <summary>
        /// 平仓金额
        /// </summary>
        public double ClosureBalance
        {
            get
            {
                return this.GetValue(() => this.ClosureBalance);
            }
            set
            {
                this.SetValue(() => this.ClosureBalance, value);
            }
        }

        /// <summary>
        /// 融资买入类型
        /// </summary>
        public char CrdtBuyEntrustType
        {
            get
            {
                return this.GetValue(() => this.CrdtBuyEntrustType);
            }
            set
            {
                this.SetValue(() => this.CrdtBuyEntrustType, value);
            }
        }

        /// <summary>
        /// 融券卖出类型
        /// </summary>
        public char CrdtSellEntrustType
        {
            get
            {
                return this.GetValue(() => this.CrdtSellEntrustType);
            }
            set
            {
                this.SetValue(() => this.CrdtSellEntrustType, value);
            }
        }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public GrabLimitUpMonitorInfo(GrabLimitUpParameter parameter, QuoteSnapshot snapshot)
        {
            // Must run before InitializeInfo because the step lookups read nodeType. The global
            // instance is cast through object to the concrete Global type.
            this.nodeType = ((Global)(object)IoC.Get<IGlobal>()).SecuUser.NodeType;
            // The order matters. InitializeInfo sets the steps that the price and amount getters
            // use. UpdateMarketInfo stores the snapshot, and UpdateParameterInfo runs last, so the
            // final recalculation uses both the quote and the template's handicap. UseTemplate
            // ends true.
            this.InitializeInfo(snapshot);
            this.UpdateMarketInfo(snapshot);
            this.UpdateParameterInfo(parameter);
        }

        /// <summary>
        /// 信息初始化
        /// </summary>
        private void InitializeInfo(QuoteSnapshot quote)
        {
            // Both the exchange type and the stock type below come from the quote's market code,
            // not from separate inputs.
            string exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(quote.MarketCode);
            string stockName = quote.Name;
            this.StockCode = quote.ProdCode;
            this.StockName = stockName;
            this.ExchangeType = exchangeType;
            this.MarketCode = quote.MarketCode;
            // Every new item starts in NoMonitoring, the only state StartMonitor moves on from.
            this.MonitorStatus = GrabLimitUpMonitorStatus.NoMonitoring;

            string stockType = MarketExchangeTypeHelper.MarketCodeToStockType(this.MarketCode);
            // ExchangeType was just assigned from the local exchangeType, so this lookup and the
            // price-step lookup get the same exchange value.
            this.tickStep = TradeHelper.GetAmountStep(stockType, ExchangeType, this.nodeType);
            this.priceStep = TradeHelper.GetPriceStep(stockType, exchangeType, this.nodeType);
            // Sets the minimum order amount used in EntrustAmount: 200 for ETFs and 100 otherwise.
            this.amountLimit = stockType == MarketExchangeTypeHelper.StockTypeETF ? 200 : 100;
        }

        /// <summary>
        /// 计算盘口价格及委托价格
        /// </summary>
        private void CalculateHandicapAndEntrustPrice()
        {
            // Depends on both Snapshot and EntrustHandicap, so it runs after either one changes.
            // EntrustPrice and EntrustAmount are computed getters, so their change notices are
            // raised by name here for bindings to read them again.
            this.HandicapPrice = QuoteHelper.GetHandicapPrice(this.Snapshot, this.EntrustHandicap);
            this.OnPropertyChanged("EntrustPrice");
            this.OnPropertyChanged("EntrustAmount");
        }

        /// <summary>
        /// 更新模板参数
        /// </summary>
        public void UpdateParameterInfo(GrabLimitUpParameter parameter)
        {
            // Marks the order settings as coming from the template. SetCustomParameter sets the
            // same fields with UseTemplate false.
            this.UseTemplate = true;
            this.EntrustBalance = parameter.EntrustBalance;
            this.EntrustHandicap = parameter.EntrustHandicap;
            this.HandicapOffset = parameter.HandicapOffset;
            this.SplitType = parameter.SplitType;
            this.IsAutoEntrust = parameter.IsAutoEntrust;
            this.BeginTime = parameter.BeginTime;
            this.EndTime = parameter.EndTime;
            this.AutoEntrustTriggerType = parameter.AutoEntrustTriggerType;
            this.BidOneBalance = parameter.BidOneBalance;
            this.BidOneAmount = parameter.BidOneAmount;
            this.AutoWithdrawWaitTime = parameter.AutoWithdrawWaitTime;
            this.ClosureValueType = parameter.ClosureValueType;
            this.ClosureAmount = parameter.ClosureAmount;
            this.ClosureBalance = parameter.ClosureBalance;
            this.CrdtBuyEntrustType = parameter.CrdtBuyEntrustType;
            this.CrdtSellEntrustType = parameter.CrdtSellEntrustType;

            // Recalculates because the template may have changed EntrustHandicap, HandicapOffset
            // or EntrustBalance, and all of these feed the order price and amount.
            this.CalculateHandicapAndEntrustPrice();
        }

        /// <summary>
        /// 更新行情信息
        /// </summary>
        public void UpdateMarketInfo(QuoteSnapshot snapshot)
        {
            // Stored first because CalculateHandicapAndEntrustPrice reads Snapshot. UpPrice and
            // DownPrice are also set before it, because EntrustPrice clamps to them.
            this.Snapshot = snapshot;
            this.LastPrice = (double)snapshot.LastPrice;
            this.UpPrice = (double)snapshot.UpPrice;
            this.DownPrice = (double)snapshot.DownPrice;
            // ChangePct is divided by 100, so a value of 9.98 is stored as 0.0998.
            this.UpDownPercent = (double)snapshot.ChangePct / 100;

            this.CalculateHandicapAndEntrustPrice();
        }

        /// <summary>
        /// 设置自定义参数
        /// </summary>
        public void SetCustomParameter(double entrustBalance, Handicap entrustHandicap, int handicapOffset, SplitTypeEnum splitType, bool isAutoEntrust, int beginTime, int endTime, GrabLimitUpAutoEntrustTriggerType autoEntrustTriggerType, double bidOneBalance, int bidOneAmount, int autoWithdrawWaitTime, ClosureValueType closureValueType, int closureAmount, double closureBalance, char crdtBuyEntrustType, char crdtSellEntrustType)
        {
            // Marks the order settings as user-entered rather than from the template. This is the
            // counterpart of UpdateParameterInfo.
            this.UseTemplate = false;
            this.EntrustBalance = entrustBalance;
            this.EntrustHandicap = entrustHandicap;
            this.HandicapOffset = handicapOffset;
            this.SplitType = splitType;
            this.IsAutoEntrust = isAutoEntrust;
            this.BeginTime = beginTime;
            this.EndTime = endTime;
            this.AutoEntrustTriggerType = autoEntrustTriggerType;
            this.BidOneBalance = bidOneBalance;
            this.BidOneAmount = bidOneAmount;
            this.AutoWithdrawWaitTime = autoWithdrawWaitTime;
            this.ClosureValueType = closureValueType;
            this.ClosureAmount = closureAmount;
            this.ClosureBalance = closureBalance;
            this.CrdtBuyEntrustType = crdtBuyEntrustType;
            this.CrdtSellEntrustType = crdtSellEntrustType;

            // Recalculates so the new handicap, offset and balance show at once in the order price
            // and amount.
            this.CalculateHandicapAndEntrustPrice();
        }

        /// <summary>
        /// 开始监控
        /// </summary>
        public void StartMonitor()
        {
            // Moves only from NoMonitoring to Monitoring. Called in any other state, including
            // Triggered or Cancelled, it does nothing.
            if (this.MonitorStatus != GrabLimitUpMonitorStatus.Cancelled && this.MonitorStatus == GrabLimitUpMonitorStatus.NoMonitoring)
            {
                this.MonitorStatus = GrabLimitUpMonitorStatus.Monitoring;
            }
        }

        /// <summary>
        /// 停止监控
        /// </summary>
        public void StopCustomMonitor()
        {
            // Only a Monitoring item returns to NoMonitoring. CustomSnapshotInitialed is cleared
            // so it reads false again if monitoring restarts.
            if (this.MonitorStatus != GrabLimitUpMonitorStatus.Cancelled && this.MonitorStatus == GrabLimitUpMonitorStatus.Monitoring)
            {
                this.CustomSnapshotInitialed = false;
                this.MonitorStatus = GrabLimitUpMonitorStatus.NoMonitoring;
            }
        }

        /// <summary>
        /// 监控完成
        /// </summary>
        public void CompleteMonitor()
        {
            // Any state except Cancelled and Triggered becomes Triggered, including NoMonitoring.
            // A second call has no effect.
            if (this.MonitorStatus != GrabLimitUpMonitorStatus.Cancelled && this.MonitorStatus != GrabLimitUpMonitorStatus.Triggered)
            {
                this.MonitorStatus = GrabLimitUpMonitorStatus.Triggered;
            }
        }
        /// <summary>
        /// 强制更改状态
        /// </summary>
        /// <param name="status"></param>
        public void UpdateStatus(GrabLimitUpMonitorStatus status)
        {
            // Has no guard, unlike the methods above. In this class it is the only way to reach
            // Cancelled or to leave Triggered or Cancelled.
            this.MonitorStatus = status;
        }
    }
}
