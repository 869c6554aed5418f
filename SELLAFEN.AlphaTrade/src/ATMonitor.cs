/*
 * Holds the per-stock state for an algorithmic trade monitor, one ATTradeMonitorItem per row, plus
 * AtOrderInfo, which groups an item with a price and a list of amounts. Most displayed values are
 * stored through the view-model base class's GetValue/SetValue. Runtime state and the portfolio
 * setting objects are marked JsonIgnore, so Newtonsoft serialization keeps only the identity, the
 * linked TradeMonitor and the GetValue-backed values. Two setters apply rules: EnableTrade drives
 * the linked monitor's TradeStatus, and a LastPrice of zero is replaced by a quote lookup. Clone
 * copies selected values into a new item and shares the setting objects by reference.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DevExpress.Xpf.Grid;
using SELLAFEN.AlgoTrade;
using SELLAFEN.DataCenter;
using TORREBEX;
using TORREBEX.Log;
using Newtonsoft.Json;

namespace SELLAFEN.AlphaTrade
{
    /// <summary>
    /// Serializable is paired with JsonIgnore on the members below, so those members are left out
    /// of Newtonsoft JSON output while the other public properties are written.
    /// </summary>
    [Serializable]
    public class ATTradeMonitorItem : TORREBEX.WPF.Core.ViewModelBase, ICloneable
    {
        /// <summary>
        /// Nullable, so it can be true, false or left unset; Clone copies all three states as they
        /// are.
        /// </summary>
        [JsonIgnore]
        public bool? IsTriggered { get; set; }
        [JsonIgnore]
        public DateTime TriggerTime { get; set; }
        [JsonIgnore]
        public int TotalBusinessAmount { get; set; }
        [JsonIgnore]
        public ATPortfolioTriggerSetting TriggerSetting { get; set; }
        [JsonIgnore]
        public ATPortfolioPriceSetting PriceSetting { get; set; }
        [JsonIgnore]
        public ATPortfolioAmountSetting AmountSetting { get; set; }
        [JsonIgnore]
        public ATPortfolioAlgorithmSetting AlgorithmSetting { get; set; }                
        [JsonIgnore]
        public ATPortfolioOtherSetting OtherSetting { get; set; }
        [JsonIgnore]
        public bool IsContinueTrade { get; set; }        
        [JsonIgnore]
        public int StepAmount { get; set; }        

        /// <summary>
        /// IsContinueTrade starts true and StockNeedStop starts false, so a new item, including one
        /// made by Clone, starts with these values.
        /// </summary>
        public ATTradeMonitorItem()
        {
            IsContinueTrade = true;
            StockNeedStop = false;
        }
        
        [JsonIgnore]
        public DateTime? NextTradeTime { get; set; }

        /// <summary>
        /// This is the only link from the item to the running strategy, and EnableTrade changes its
        /// TradeStatus; when it is null, EnableTrade just stores the flag.
        /// </summary>
        public AlgoPortfolioMonitorItem TradeMonitor { get; set; }

        /// <summary>
        /// ID and IsSetChanged are plain auto-properties and are not copied by Clone.
        /// </summary>
        public string ID { get; set; }
        public bool IsSetChanged { get; set; }

        public EntrustBS EntrustBS
        {
            get { return GetValue(() => this.EntrustBS); }
            set { SetValue(() => this.EntrustBS, value); }
        }
        public bool EnableTrade
        {
            get { return GetValue(() => EnableTrade); }
            set
            {
                // A suspended stock always stores false, whatever the caller passes, and the
                // monitor's status is left unchanged. StockStatus has to be set before EnableTrade
                // for this check to see the suspension.
                if (this.StockStatus == StockStatus.Suspended)
                {
                    value = false;
                }
                else if (TradeMonitor != null)
                {
                    // Turning off a monitor that is Running sets it to Cancelled. Turning off a
                    // monitor in any other status leaves that status as it is. Turning on sets
                    // Running whatever the previous status was.
                    if (!value && TradeMonitor.TradeStatus == AlgoTradeStatus.Running)
                    {
                        // 策略停止
                        TradeMonitor.TradeStatus = AlgoTradeStatus.Cancelled;
                    }
                    else if (value)
                    {
                        // 策略启动
                        TradeMonitor.TradeStatus = AlgoTradeStatus.Running;
                    }
                }
                SetValue(() => EnableTrade, value);
            }
        }
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        public string MarketCode
        {
            get { return GetValue(() => MarketCode); }
            set { SetValue(() => MarketCode, value); }
        }

        public double LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set
            {
                // A zero price is treated as missing and replaced by the quote helper's last price
                // for StockCode and MarketCode. This means StockCode and MarketCode have to be set
                // first. For example, setting 0 on an item whose code and market are already set
                // stores the quoted price, while setting 12.5 stores 12.5 as it is.
                if (value == 0)
                {
                    value = QuoteHelper.GetLastPrice(StockCode, MarketCode);
                }
                SetValue(() => LastPrice, value);
            }
        }
        /// <summary>
        /// 实时涨跌幅
        /// </summary>
        public double PriceChangeRatio
        {
            get { return GetValue(() => PriceChangeRatio); }
            set { SetValue(() => PriceChangeRatio, value); }
        }
        /// <summary>
        /// 进度
        /// </summary>
        public double Progress
        {
            get { return GetValue(() => Progress); }
            set { SetValue(() => Progress, value); }
        }
        public int HoldAmount
        {
            get { return GetValue(() => HoldAmount); }
            set { SetValue(() => HoldAmount, value); }
        }
        public int OverlapAmount
        {
            get { return GetValue(() => OverlapAmount); }
            set { SetValue(() => OverlapAmount, value); }
        }
        public int PlanAmount
        {
            get { return GetValue(() => PlanAmount); }
            set { SetValue(() => PlanAmount, value); }
        }

        public int RemainAmount
        {
            get { return GetValue(() => RemainAmount); }
            set { SetValue(() => RemainAmount, value); }
        }
        public int OrderAmount
        {
            get { return GetValue(() => OrderAmount); }
            set { SetValue(() => OrderAmount, value); }
        }

        public ATPortfolioTradeMode TradeMode
        {
            get { return GetValue(() => TradeMode); }
            set { SetValue(() => TradeMode, value); }
        }

        public int ReplenishAmount
        {
            get { return GetValue(() => ReplenishAmount); }
            set { SetValue(() => ReplenishAmount, value); }
        }
        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }
        public int TempBusinessAmount
        {
            get { return GetValue(() => TempBusinessAmount); }
            set { SetValue(() => TempBusinessAmount, value); }
        }
        /// <summary>
        /// 持仓市值
        /// </summary>
        public double PortfolioHolding
        {
            get { return GetValue(() => PortfolioHolding); }
            set { SetValue(() => PortfolioHolding, value); }
        }
        /// <summary>
        /// 实时盈亏
        /// </summary>
        public double BusinessBalance
        {
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }
        /// <summary>
        /// 实时均价
        /// </summary>
        public double BusinessPrice
        {
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }
        /// <summary>
        /// 股票状态
        /// </summary>
        public StockStatus StockStatus
        {
            get { return GetValue(() => StockStatus); }
            set { SetValue(() => StockStatus, value); }
        }
        /// <summary>
        /// 回合类别
        /// </summary>
        public RoundType RoundType
        {
            get { return GetValue(() => RoundType); }
            set { SetValue(() => RoundType, value); }
        }
        public TransferStockStatus StockTradeStatus
        {
            get { return GetValue(() => StockTradeStatus); }
            set { SetValue(() => StockTradeStatus, value); }
        }
        /// <summary>
        /// The constructor sets this to false through SetValue, so the stored value starts false
        /// before any caller assigns it.
        /// </summary>
        public bool StockNeedStop
        {
            get { return GetValue(() => StockNeedStop); }
            set { SetValue(() => StockNeedStop, value); }
        }
        public List<int> EntrustMonitorList
        {
            get { return GetValue(() => EntrustMonitorList); }
            set { SetValue(() => EntrustMonitorList, value); }
        }
        /// <summary>
        /// This is a shallow copy: the setting objects are shared with the source, so changing a
        /// field inside one of them shows in both items. TradeMonitor, ID, IsSetChanged,
        /// TempBusinessAmount, StockTradeStatus, EntrustMonitorList, TriggerTime,
        /// TotalBusinessAmount, IsContinueTrade and StepAmount are not copied and keep the new
        /// item's defaults.
        /// </summary>
        public object Clone()
        {
            ATTradeMonitorItem item = new ATTradeMonitorItem();

            item.EntrustBS = this.EntrustBS;
            // At this point the new item's TradeMonitor is null and its StockStatus is still the
            // enum default. So the EnableTrade setter changes no monitor, and its suspension check
            // runs against the default StockStatus, not the source's.
            item.EnableTrade = this.EnableTrade;
            item.StockCode = this.StockCode;
            item.StockName = this.StockName;
            item.MarketCode = this.MarketCode;
            // This goes through the LastPrice setter, so a source price of zero triggers a new
            // quote lookup using the StockCode and MarketCode copied just above.
            item.LastPrice = this.LastPrice;
            item.PriceChangeRatio = this.PriceChangeRatio;
            item.Progress = this.Progress;
            item.HoldAmount = this.HoldAmount;
            item.OverlapAmount = this.OverlapAmount;
            item.PlanAmount = this.PlanAmount;
            item.RemainAmount = this.RemainAmount;
            item.OrderAmount = this.OrderAmount;
            item.ReplenishAmount = this.ReplenishAmount;
            item.BusinessAmount = this.BusinessAmount;
            item.PortfolioHolding = this.PortfolioHolding;
            item.BusinessBalance = this.BusinessBalance;
            item.BusinessPrice = this.BusinessPrice;
            item.StockStatus = this.StockStatus;
            item.RoundType = this.RoundType;
            item.IsTriggered = IsTriggered;
            item.PriceSetting = PriceSetting;
            item.OtherSetting = OtherSetting;
            item.AlgorithmSetting = AlgorithmSetting;
            item.AmountSetting = AmountSetting;
            item.TriggerSetting = TriggerSetting;
            item.NextTradeTime = NextTradeTime;
            item.StockNeedStop = StockNeedStop;
            return item;
        }

    }

    /// <summary>
    /// Pairs a monitor item with one price and a list of integer amounts; nothing in this class
    /// checks or fills these values.
    /// </summary>
    public class AtOrderInfo
    {
        public ATTradeMonitorItem Target { get; set; }
        public double Price { get; set; }
        public List<int> Amounts { get; set; }

        public AtOrderInfo()
        {
        }
    }
}
