/*
 * Holds the fields and bindable properties of an ETF trend trading view model, which MEF exports
 * as an IPlugin under the contract name NewETFTrendViewModel. Every public property reads and
 * writes through the inherited GetValue and SetValue helpers, keyed by a lambda that names the
 * property, rather than through the private fields declared here. Some setters also hand SetValue
 * a method to tie to that property's change. The private state mixes plain dictionaries, dedicated
 * lock objects, concurrent dictionaries, blocking queues for quote snapshots and entrust status
 * responses, and System.Timers timers, whose Elapsed events are raised on thread-pool threads
 * rather than the UI thread.
 */
using DevExpress.Xpf.Grid;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("NewETFTrendViewModel",typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewETFTrendViewModel : NewETFTrendSingleEntrustModel
    {
        /// <summary>
        /// Public const values are copied into callers as literals at compile time, so a change
        /// here only reaches another assembly after that assembly is rebuilt.
        /// </summary>
        public const int DEFAULT_WITHDRAW_TIME = 3;
        /// <summary>
        /// Begin and end defaults for the withdraw window, held as plain ints; the begin value is
        /// numerically below the end value, so a numeric range between them is not empty.
        /// </summary>
        public const int DEFAULT_WITHDRAW_BEGIN_TIME = 93000;
        public const int DEFAULT_WITHDRAW_END_TIME = 150000;

        #region Fileds

        /// <summary>
        /// Like any unassigned char field, this starts as '\0' until some code sets it.
        /// </summary>
        private char SNAPSHOT_CHAR;

        //当前选择的ETF名称.
        private string CurrentSelectedETFName;

        //是否正在委托中.
        private bool IS_Entrustning;

        //批量委托的组数.
        private int BATCH_ENTRUST_NO; 

        //分钟的表格控件
        private GridControl MinEntrustGrid;
        //是否自动撤单.
        private bool IS_AUTO_WITHDRAW;

        //是否正在处理ETF清单的修改.
        private bool IN_ETF_REVIEW_CHANGING;

        //是否处于自动调整清单档位状态.
        private bool IN_ETF_REVIEW_ADJUST_UNIT;

        //下单交易设置信息.
        private ETFTrendTradeSettingInfo ETF_TradeSettingInfo;
        /// <summary>
        /// A single-char entrust-way code that also starts as '\0' until assigned.
        /// </summary>
        private char menuEntrustWay;
        private string opStationWithEntrustExtra;
        /// <summary>
        /// Starts at 0 until assigned; it is a private field and is separate from the TradeDate
        /// property.
        /// </summary>
        private int initDate;
        /// <summary>
        /// Being readonly, this reference can only be set at its declaration or in a constructor,
        /// so any code that locks on it always sees the same object.
        /// </summary>
        private readonly object _etfOptionDictionary_LOCKER;
        /// <summary>
        /// ETF代码字典.
        /// </summary>
        private Dictionary<ETFTrendCodeKey, ETFTrendETFCodeInfo> ETF_OptionDictionary;
        /// <summary>
        /// Companion readonly lock objects whose names pair them with the selected ETF item, the
        /// component dictionary and the trade type list, with the same single-assignment rule as
        /// the lock above.
        /// </summary>
        private readonly object _etfOptionSelectItem_LOCKER;
        private readonly object _componentDictionary_LOCKER;
        private readonly object _tradeTypeInfos_LOCKER;
        /// <summary>
        /// A plain Dictionary, like the others keyed by ETFTrendCodeKey; Dictionary does not
        /// support concurrent writes, so any use from timer threads needs outside locking.
        /// </summary>
        private Dictionary<ETFTrendCodeKey, ETFTrendCodeSourceInfo> CodeSourceDictionary;
        /// <summary>
        /// 交易序号类型相关信息的对应关系.
        /// </summary>
        private Dictionary<int, ETFTrendTradeInfo> TradeNoInfosDictionary;
        /// <summary>
        /// 交易序列号对应的ETF进程信息集合.
        /// </summary>
        private Dictionary<int, ETFTrendMonitorInfo> TradeNoETFProcessInfosDictionary;
        /// <summary>
        /// Each System.Timers.Timer raises Elapsed on a thread-pool thread. Handlers on these
        /// timers, and on WithdrawTimer below, must marshal changes to bound ObservableCollection
        /// properties back to the UI thread, and the timers should be stopped when the view model
        /// is discarded.
        /// </summary>
        private Timer EntrustSnapshotTimer;
        private Timer EstimateBalanceTimer;
        private Timer MinEntrustProcessInfoSyncTimer;
        private Timer RefreshTimer;
        /// <summary>
        /// 撤单轮询定时器.
        /// </summary>
        private Timer WithdrawTimer;
        /// <summary>
        /// 所有交易序列号的组合键值字典.
        /// </summary>
        private Dictionary<ETFTrendCodeKey, QuoteCode> ALL_TradeNoCodes_Dictionary;
        /// <summary>
        /// 批量委托字典.
        /// </summary>
        private ConcurrentDictionary<int, ETFBatchEntrustInfo> BATCH_EntrustDictionary;
        /// <summary>
        /// 清单代码委托字典对象.
        /// </summary>
        private ConcurrentDictionary<ETFTrendEntrustKey, int> ETF_CodeEntrustDictionary;
        /// <summary>
        /// 行情的队列集合.
        /// </summary>
        private BlockingCollection<QuoteSnapshot> SnapshotCollection;

        /// <summary>
        /// 委托状态的队列集合.
        /// </summary>
        private BlockingCollection<EntrustQryResponse> EntrustStatusCollection;

        /// <summary>
        /// A private flag distinct from the IsSelectedAllProcess property, which keeps its own
        /// value through GetValue/SetValue; setting one does not change the other in these
        /// declarations.
        /// </summary>
        private bool IS_SELECTED_ALLPROCESS;
        /// <summary>
        /// Int counters that start at 0 until assigned.
        /// </summary>
        private int BuyComponentRecordNo;
        private int ETFRecordNo;
        #endregion

        #region Properties

        /// <summary>
        /// The type name is fully qualified even though Bribebex.PTrade.Core is imported, so the
        /// property keeps this exact interface type.
        /// </summary>
        public Bribebex.PTrade.Core.IQuotationPanel QuotationPanel
        {
            get
            {
                // Invoking this lambda would call the getter again, so GetValue can only use it to
                // identify which property's value to return.
                return this.GetValue(() => QuotationPanel);
            }
            set
            {
                this.SetValue(() => QuotationPanel, value);
            }
        }
        public bool IsNewTrade
        {
            get
            {
                return this.GetValue(() => IsNewTrade);
            }
            set
            {
                this.SetValue(() => IsNewTrade, value);
            }
        }

        public string ETFTrendTipInfo
        {
            get
            {
                return this.GetValue(() => ETFTrendTipInfo);
            }
            set
            {
                this.SetValue(() => ETFTrendTipInfo, value);
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<Bribebex.PTrade.Stock.Advance.Models.ETFTrend.ETFTrendProcessInfo> ETFProcessInfos
        {
            get
            {
                return this.GetValue(() => ETFProcessInfos);
            }
            set
            {
                this.SetValue(() => ETFProcessInfos, value);
            }
        }

        public Bribebex.PTrade.Stock.Advance.Models.ETFTrend.ETFTrendProcessInfo ETFProcessInfo
        {
            get
            {
                return this.GetValue(() => ETFProcessInfo);
            }
            set
            {
                this.SetValue(() => ETFProcessInfo, value);
            }
        }

        public bool OnlyShowUnCompleteProcess
        {
            get
            {
                return this.GetValue(() => OnlyShowUnCompleteProcess);
            }
            set
            {
                // Besides the new flag, the setter gives SetValue InitTradeProcessCollection,
                // tying that method to changes of the filter that shows only uncompleted
                // processes.
                this.SetValue(() => OnlyShowUnCompleteProcess, value, new Action(this.InitTradeProcessCollection));
            }
        }

        public bool IsSelectedAllProcess
        {
            get
            {
                return this.GetValue(() => IsSelectedAllProcess);
            }
            set
            {
                // Ties IsSelectAllProcess to changes of this select-all flag; the separate
                // IS_SELECTED_ALLPROCESS field is not touched by this setter.
                this.SetValue(() => IsSelectedAllProcess, value, new Action(this.IsSelectAllProcess));
            }
        }

        public string ProcessTipInfo
        {
            get
            {
                return this.GetValue(() => ProcessTipInfo);
            }
            set
            {
                this.SetValue(() => ProcessTipInfo, value);
            }
        }

        public string ProcessStatus
        {
            get
            {
                return this.GetValue(() => ProcessStatus);
            }
            set
            {
                this.SetValue(() => ProcessStatus, value);
            }
        }

        /// <summary>
        /// This is a bindable counterpart of the ETF_OptionDictionary field, but it is stored
        /// separately through SetValue, so assigning one leaves the other unchanged.
        /// </summary>
        public Dictionary<ETFTrendCodeKey, ETFTrendETFCodeInfo> ETFOptionDictionary
        {
            get
            {
                return this.GetValue(() => ETFOptionDictionary);
            }
            set
            {
                this.SetValue(() => ETFOptionDictionary, value);
            }
        }

        /// <summary>
        /// Two properties of the same ETFTrendETFCodeInfo type, this one and SelectedETFCodeInfo,
        /// each with its own stored value; setting one does not set the other.
        /// </summary>
        public ETFTrendETFCodeInfo ETFOptionSelectItem
        {
            get
            {
                return this.GetValue(() => ETFOptionSelectItem);
            }
            set
            {
                this.SetValue(() => ETFOptionSelectItem, value);
            }
        }

        public ETFTrendETFCodeInfo SelectedETFCodeInfo
        {
            get
            {
                return this.GetValue(() => SelectedETFCodeInfo);
            }
            set
            {
                this.SetValue(() => SelectedETFCodeInfo, value);
            }
        }

        /// <summary>
        /// Replacing the whole collection through this setter goes through SetValue, while adding
        /// to or removing from the existing instance raises CollectionChanged instead. For WPF
        /// bindings, those changes belong on the UI thread.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ETFTradeNoInfo> TradeTypeInfos
        {
            get
            {
                return this.GetValue(() => TradeTypeInfos);
            }
            set
            {
                this.SetValue(() => TradeTypeInfos, value);
            }
        }

        public ETFTradeNoInfo TradeTypeSelected
        {
            get
            {
                return this.GetValue(() => TradeTypeSelected);
            }
            set
            {
                this.SetValue(() => TradeTypeSelected, value);
            }
        }

        public int SelectProcessTradeNo
        {
            get
            {
                return this.GetValue(() => SelectProcessTradeNo);
            }
            set
            {
                this.SetValue(() => SelectProcessTradeNo, value);
            }
        }

        public int ETFComponentEntrustUnit
        {
            get
            {
                return this.GetValue(() => ETFComponentEntrustUnit);
            }
            set
            {
                // Ties RecalculateComponentEntrustAmount to changes of the component entrust unit,
                // so the unit and the per-component amounts are linked through this setter.
                this.SetValue(() => ETFComponentEntrustUnit, value, new Action(this.RecalculateComponentEntrustAmount));
            }
        }

        public int EntrustRatio
        {
            get
            {
                return this.GetValue(() => EntrustRatio);
            }
            set
            {
                // Changing the entrust ratio ties in OnComponentEntrustAmountChange, the same
                // amount-related path as the unit above, but through a different method.
                this.SetValue(() => EntrustRatio, value, new Action(this.OnComponentEntrustAmountChange));
            }
        }

        public bool IsPosition
        {
            get
            {
                return this.GetValue(() => IsPosition);
            }
            set
            {
                // Ties DisposeCanCreateModelChanged to changes of the position flag.
                this.SetValue(() => IsPosition, value, new Action(this.DisposeCanCreateModelChanged));
            }
        }

        public bool IsAutoWithdrawing
        {
            get
            {
                return this.GetValue(() => IsAutoWithdrawing);
            }
            set
            {
                this.SetValue(() => IsAutoWithdrawing, value);
            }
        }

        public Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo> ETFComponentCodesDictionary
        {
            get
            {
                return this.GetValue(() => ETFComponentCodesDictionary);
            }
            set
            {
                this.SetValue(() => ETFComponentCodesDictionary, value);
            }
        }

        public ETFTrendComponentCodeInfo ETFComponentCodeInfo
        {
            get
            {
                return this.GetValue(() => ETFComponentCodeInfo);
            }
            set
            {
                this.SetValue(() => ETFComponentCodeInfo, value);
            }
        }

        public bool IsComponentCheckedAll
        {
            get
            {
                return this.GetValue(() => IsComponentCheckedAll);
            }
            set
            {
                // Ties IsComponentCheckedAllProcess to the select-all checkbox state for component
                // codes.
                this.SetValue(() => IsComponentCheckedAll, value, new Action(this.IsComponentCheckedAllProcess));
            }
        }

        public string BuyComponentPriceType
        {
            get
            {
                return this.GetValue(() => BuyComponentPriceType);
            }
            set
            {
                // Changing the component buy price type ties in GetComponentCodeSnapshot, so a
                // price-type change is linked to fetching component snapshots.
                this.SetValue(() => BuyComponentPriceType, value, new Action(this.GetComponentCodeSnapshot));
            }
        }

        public string SellETFPriceType
        {
            get
            {
                return this.GetValue(() => SellETFPriceType);
            }
            set
            {
                // Changing the ETF sell price type ties in GetAndFillETFCodeLevelTimes; unlike the
                // buy side, this goes to an ETF-level method rather than a component snapshot
                // method.
                this.SetValue(() => SellETFPriceType, value, new Action(this.GetAndFillETFCodeLevelTimes));
            }
        }

        public string BuyPriceOffsetType
        {
            get
            {
                return this.GetValue(() => BuyPriceOffsetType);
            }
            set
            {
                this.SetValue(() => BuyPriceOffsetType, value);
            }
        }

        /// <summary>
        /// A plain double with no callback. It pairs with BuyPriceOffsetType, which decides how
        /// this value is read.
        /// </summary>
        public double BuyPriceOffsetValue
        {
            get
            {
                return this.GetValue(() => BuyPriceOffsetValue);
            }
            set
            {
                this.SetValue(() => BuyPriceOffsetValue, value);
            }
        }

        public bool ExceptBuyUpCode
        {
            get
            {
                return this.GetValue(() => ExceptBuyUpCode);
            }
            set
            {
                this.SetValue(() => ExceptBuyUpCode, value);
            }
        }

        public bool ExceptBuyDownCode
        {
            get
            {
                return this.GetValue(() => ExceptBuyDownCode);
            }
            set
            {
                this.SetValue(() => ExceptBuyDownCode, value);
            }
        }

        public double BuyComponentEstimateBalance
        {
            get
            {
                return this.GetValue(() => BuyComponentEstimateBalance);
            }
            set
            {
                this.SetValue(() => BuyComponentEstimateBalance, value);
            }
        }

        public string AutoPurchaseButtonContent
        {
            get
            {
                return this.GetValue(() => AutoPurchaseButtonContent);
            }
            set
            {
                this.SetValue(() => AutoPurchaseButtonContent, value);
            }
        }

        public string BuyBasketAndPurchaseButtonContent
        {
            get
            {
                return this.GetValue(() => BuyBasketAndPurchaseButtonContent);
            }
            set
            {
                this.SetValue(() => BuyBasketAndPurchaseButtonContent, value);
            }
        }

        /// <summary>
        /// An int trade date with no change callback, stored apart from the private initDate field.
        /// </summary>
        public int TradeDate
        {
            get
            {
                return this.GetValue(() => TradeDate);
            }
            set
            {
                this.SetValue(() => TradeDate, value);
            }
        }

        public int ReportUnit
        {
            get
            {
                return this.GetValue(() => ReportUnit);
            }
            set
            {
                this.SetValue(() => ReportUnit, value);
            }
        }

        /// <summary>
        /// A double with no callback; like the other plain properties here, it only stores and
        /// returns what was last set.
        /// </summary>
        public double ETFIOPV
        {
            get
            {
                return this.GetValue(() => ETFIOPV);
            }
            set
            {
                this.SetValue(() => ETFIOPV, value);
            }
        }

        public double MaxCashRatio
        {
            get
            {
                return this.GetValue(() => MaxCashRatio);
            }
            set
            {
                this.SetValue(() => MaxCashRatio, value);
            }
        }

        /// <summary>
        /// An int amount with no callback; it defaults to whatever GetValue returns before the
        /// first SetValue.
        /// </summary>
        public int ETFEnableAmount
        {
            get
            {
                return this.GetValue(() => ETFEnableAmount);
            }
            set
            {
                this.SetValue(() => ETFEnableAmount, value);
            }
        }
        #endregion
    }
}
