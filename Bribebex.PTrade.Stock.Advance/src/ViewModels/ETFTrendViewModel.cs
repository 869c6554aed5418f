/*
 * Declares the state and bindable properties of an ETF view model that a MEF container exports as
 * an IPlugin under the contract name "ETFTrendViewModel", with a fresh instance for each import
 * because of the NonShared policy. Every property reads and writes through the base class's
 * GetValue and SetValue, keyed by a lambda that names the property. Some setters hand SetValue a
 * callback: trade settings write their value as a string into the registry under the property's
 * own name, and the check-all and unfinished toggles call handler methods. Private fields hold
 * lock objects, lookup dictionaries, counters and DispatcherTimer instances.
 */
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [System.ComponentModel.Composition.Export("ETFTrendViewModel", typeof(IPlugin))]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        #region 变量
        /// <summary>
        /// Three distinct lock objects, so separate sections can be locked independently; readonly
        /// keeps each monitor target from being swapped by reassignment while another thread holds
        /// it.
        /// </summary>
        readonly object keySyncAdd = new object();
        readonly object keySync = new object();
        readonly object keySync1 = new object();
        ETFMonitorInfo monitorInfo;
        /// <summary>
        /// These two start null, unlike the inline-initialised dictionaries below, so code must
        /// assign them before use.
        /// </summary>
        Dictionary<int, ETFTrendInfo> ETFTrendViewModels;
        List<QuoteSnapshot> FastQuotes;
        Dictionary<int, ETFBatchEntrustInfo> ETFBatchEntrustInfoDict = new Dictionary<int, ETFBatchEntrustInfo>();
        /// <summary>
        /// ConcurrentDictionary permits reads and writes from several threads without taking one of
        /// the lock objects above.
        /// </summary>
        ConcurrentDictionary<string, int> ETFTradeNoDict = new ConcurrentDictionary<string, int>();
        StringBuilder logBuilder;
        /// <summary>
        /// Starts at 0 as an int field default.
        /// </summary>
        int localOrderID;
        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher of the thread that created it, which
        /// here is the constructing thread, and it stays stopped until Start is called.
        /// </summary>
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        TradeApi.ETFCodeQryResponse cashBalance;
        /// <summary>
        /// Unlike the other timers, this one is not created at declaration and stays null until
        /// assigned.
        /// </summary>
        DispatcherTimer queryCashBalanceTimer;
        private int _ETFPriceRatio;
        private int _ETFCloseRatio;
        private bool _showToolItems;
        private int _Win1;
        /// <summary>
        /// A public field rather than a SetValue-backed property, so changing it raises no
        /// property-change notification to bindings.
        /// </summary>
        public bool isAutoWithdrawing = false;
        DispatcherTimer autoTradeTimer = new DispatcherTimer();
        private int retryCount;
        ETFArbitageService service;
        /// <summary>
        /// Both maps are plain Dictionary instances keyed by string, each holding
        /// ETFCodeQryResponse values.
        /// </summary>
        Dictionary<string, TradeApi.ETFCodeQryResponse> cache = new Dictionary<string, TradeApi.ETFCodeQryResponse>();
        Dictionary<string, TradeApi.ETFCodeQryResponse> etfCodeInfoDict = new Dictionary<string, TradeApi.ETFCodeQryResponse>();
        int entrustInterval;
        int autoWithdrawTickCount;
        int tradeNoTickCount;
        bool isWithdrawTurn;
        TradeApi.ETFCodeQryResponse currentETFCodeInfo;
        DispatcherTimer etfTradeNoTimer = new DispatcherTimer();
        #endregion

        #region 属性
        /// <summary>
        /// The lambda passed to GetValue and SetValue identifies the property, so renaming it keeps
        /// the storage key in step with the name.
        /// </summary>
        public ObservableCollection<ETFMonitorInfo> MonitorInfos { get => GetValue(() => MonitorInfos); set => SetValue(() => MonitorInfos, value); }
        public ObservableCollection<ETFProcessInfo> ProcessInfos { get => GetValue(() => ProcessInfos); set => SetValue(() => ProcessInfos, value); }
        public ETFProcessInfo ProcessInfo { get => GetValue(() => ProcessInfo); set => SetValue(() => ProcessInfo, value); }
        /// <summary>
        /// Setting this runs OnCheckUnFinished through the callback given to SetValue.
        /// </summary>
        public bool IsTradeUnFinished { get => GetValue(() => IsTradeUnFinished); set => SetValue(() => IsTradeUnFinished, value, () => { OnCheckUnFinished(); }); }

        public bool IsProcessCheckedAll { get => GetValue(() => IsProcessCheckedAll); set => SetValue(() => IsProcessCheckedAll, value, () => { OnProcessCheckedAll(); }); }

        public string TipContent { get => GetValue(() => TipContent); set => SetValue(() => TipContent, value); }

        public int ToolMenuId { get => GetValue(() => ToolMenuId); set => SetValue(() => ToolMenuId, value); }

        public ObservableCollection<ETFTradeNoInfo> TradeNoInfos { get => GetValue(() => TradeNoInfos); set => SetValue(() => TradeNoInfos, value); }

        public ETFTradeNoInfo TradeNoInfo { get => GetValue(() => TradeNoInfo); set => SetValue(() => TradeNoInfo, value); }

        public ObservableCollection<TradeApi.ETFCodeQryResponse> ETFCodeInfos { get => GetValue(() => ETFCodeInfos); set => SetValue(() => ETFCodeInfos, value); }

        public string ETFCode { get => GetValue(() => ETFCode); set => SetValue(() => ETFCode, value); }

        public QuoteCode ETFQuoteCode { get => GetValue(() => ETFQuoteCode); set => SetValue(() => ETFQuoteCode, value); }
        /// <summary>
        /// The callback stores the value's string form under "BasketUnit" in the registry, so 3 is
        /// saved as "3" and parsing it back restores the int.
        /// </summary>
        public int BasketUnit { get => GetValue(() => BasketUnit); set => SetValue(() => BasketUnit, value, () => { AppRegHelper.SetRegistryValue(nameof(BasketUnit), value.ToString()); }); }

        public string StockPriceType { get => GetValue(() => StockPriceType); set => SetValue(() => StockPriceType, value, () => { AppRegHelper.SetRegistryValue(nameof(StockPriceType), value.ToString()); }); }
        public string StocksOffsetType { get => GetValue(() => StocksOffsetType); set => SetValue(() => StocksOffsetType, value, () => { AppRegHelper.SetRegistryValue(nameof(StocksOffsetType), value.ToString()); }); }
        /// <summary>
        /// double.ToString uses the current culture, so 0.5 may be written as "0,5" where the comma
        /// is the decimal separator, and reading it back needs the same culture.
        /// </summary>
        public double StocksOffsetAmount { get => GetValue(() => StocksOffsetAmount); set => SetValue(() => StocksOffsetAmount, value, () => { AppRegHelper.SetRegistryValue(nameof(StocksOffsetAmount), value.ToString()); }); }

        public string ETFPriceType { get => GetValue(() => ETFPriceType); set => SetValue(() => ETFPriceType, value, () => { AppRegHelper.SetRegistryValue(nameof(ETFPriceType), value.ToString()); }); }
        public int TradeRatio { get => GetValue(() => TradeRatio); set => SetValue(() => TradeRatio, value, () => { AppRegHelper.SetRegistryValue(nameof(TradeRatio), value.ToString()); }); }

        /// <summary>
        /// bool.ToString writes "True" or "False", which bool.Parse accepts when the value is read
        /// back.
        /// </summary>
        public bool IsPosition { get => GetValue(() => IsPosition); set => SetValue(() => IsPosition, value, () => { AppRegHelper.SetRegistryValue(nameof(IsPosition), value.ToString()); }); }

        /// <summary>
        /// These four flags pass no callback, so unlike the settings above they are not written to
        /// the registry.
        /// </summary>
        public bool ExceptBuyUpCode { get => GetValue(() => ExceptBuyUpCode); set => SetValue(() => ExceptBuyUpCode, value); }
        public bool ExceptSellUpCode { get => GetValue(() => ExceptSellUpCode); set => SetValue(() => ExceptSellUpCode, value); }
        public bool ExceptBuyDownCode { get => GetValue(() => ExceptBuyDownCode); set => SetValue(() => ExceptBuyDownCode, value); }
        public bool ExceptSellDownCode { get => GetValue(() => ExceptSellDownCode); set => SetValue(() => ExceptSellDownCode, value); }

        public bool IsTradeControlEnabled { get => GetValue(() => IsTradeControlEnabled); set => SetValue(() => IsTradeControlEnabled, value); }
        public string ProcessStatus { get => GetValue(() => ProcessStatus); set => SetValue(() => ProcessStatus, value); }


        public string AutoPurchaseButtonContent { get => GetValue(() => AutoPurchaseButtonContent); set => SetValue(() => AutoPurchaseButtonContent, value); }
        public string AutoRedeemButtonContent { get => GetValue(() => AutoRedeemButtonContent); set => SetValue(() => AutoRedeemButtonContent, value); }
        public string BuyBasketAndPurchaseButtonContent { get => GetValue(() => BuyBasketAndPurchaseButtonContent); set => SetValue(() => BuyBasketAndPurchaseButtonContent, value); }
        public string BuyETFAndRedeemButtonContent { get => GetValue(() => BuyETFAndRedeemButtonContent); set => SetValue(() => BuyETFAndRedeemButtonContent, value); }
        public bool IsShowSingleEntrust { get => GetValue(() => IsShowSingleEntrust); set => SetValue(() => IsShowSingleEntrust, value); }
        public ObservableCollection<ETFComponentInfo> ComponentInfos { get => GetValue(() => ComponentInfos); set => SetValue(() => ComponentInfos, value); }

        public ETFComponentInfo ComponentInfo { get => GetValue(() => ComponentInfo); set => SetValue(() => ComponentInfo, value); }

        /// <summary>
        /// Setting this runs OnComponentUnFinished, the component-list counterpart of
        /// IsTradeUnFinished.
        /// </summary>
        public bool ComponentUnFinished { get => GetValue(() => ComponentUnFinished); set => SetValue(() => ComponentUnFinished, value, () => { OnComponentUnFinished(); }); }

        /// <summary>
        /// Setting this runs OnComponentCheckedAll, which parallels IsProcessCheckedAll for the
        /// component list.
        /// </summary>
        public bool IsComponentCheckedAll { get => GetValue(() => IsComponentCheckedAll); set => SetValue(() => IsComponentCheckedAll, value, () => { OnComponentCheckedAll(); }); }

        /// <summary>
        /// The values from here on are plain bound values with no callback, so assigning them only
        /// stores the value through SetValue.
        /// </summary>
        public double EstimateBalance { get => GetValue(() => EstimateBalance); set => SetValue(() => EstimateBalance, value); }
        public int ETFUnit { get => GetValue(() => ETFUnit); set => SetValue(() => ETFUnit, value); }
        public int ETFDealAmount { get => GetValue(() => ETFDealAmount); set => SetValue(() => ETFDealAmount, value); }
        public int ETFWaitAmount { get => GetValue(() => ETFWaitAmount); set => SetValue(() => ETFWaitAmount, value); }
        public double ETFPrice { get => GetValue(() => ETFPrice); set => SetValue(() => ETFPrice, value); }
        public double IOPV { get => GetValue(() => IOPV); set => SetValue(() => IOPV, value); }
        public int ETFEnableAmount { get => GetValue(() => ETFEnableAmount); set => SetValue(() => ETFEnableAmount, value); }
        #endregion
    }
}
