/*
 * Sets up a tool plugin for time-based momentum stock trading. The constructor reads the time
 * window, a limit and a deal flag from settings, parses three fixed times, and creates three 100
 * ms timers. It also builds the concurrent maps and queue that track entrusts and withdrawals,
 * loads saved parameters, trade data and the blacklist, and starts the withdraw dispatcher on a
 * background task. OnOpened finds the query plugins among the application's plugin services,
 * subscribes to quotes and then loads data asynchronously. OnClosed saves trade data, blacklist
 * and parameters, closes the data service and detaches every event subscription it made. The bound
 * properties keep their values through GetValue/SetValue, and two of them run handlers when they
 * change.
 */
using DevExpress.Mvvm;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using Bribebex.PTrade.Algorithm;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Views;
using Bribebex.TradeApi;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using Timer = System.Timers.Timer;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("TimeMomentumTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TimeMomentumTradeViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        #region Private
        /// <summary>
        /// Entrust records keyed by a string, created empty in the constructor.
        /// </summary>
        private ConcurrentDictionary<string, TimeMomentumEntrustInfo>
            mPendingRequestStockEntrusts;

        /// <summary>
        /// Entrust records keyed by an integer, kept apart from the string-keyed maps so the same
        /// record can be reached by either key.
        /// </summary>
        private ConcurrentDictionary<int, TimeMomentumEntrustInfo>
           mUserEntrustResultIds;

        private ConcurrentDictionary<string, TimeMomentumEntrustInfo>
           mTaskRunEntrustDatas;

        /// <summary>
        /// Pending withdraw records keyed by an integer.
        /// </summary>
        private ConcurrentDictionary<int, TimeMomentWithdrawInfo>
          mPendingRequestStockWithdrawns;

        /// <summary>
        /// Withdraw queue assigned before Task.Run launches DispatcherProcessWithdraw, so the field
        /// is already set when that task starts.
        /// </summary>
        private BlockingCollection<TimeMomentWithdrawInfo> mTaskWithdrawnCollections;

        /// <summary>
        /// Plain Dictionary, unlike the concurrent maps above, so any access from timer or task
        /// threads is not synchronized by the collection itself.
        /// </summary>
        private Dictionary<string, TimeMomentBlackInfo> mSerialBlacklist;

        private InputConfirmResponse mInputConfirmResponse;

        /// <summary>
        /// Holds '1' or '0', mapped from a boolean setting in the constructor.
        /// </summary>
        char mSameEntrustDealFlag = '0';

        private int mEntrustSerialId = 0;

        /// <summary>
        /// Start and end come from settings; the three fixed times are parsed from strings returned
        /// by DependencyController.Action1.
        /// </summary>
        private DateTime mStartTime;

        private DateTime mFirstFixedTime;

        private DateTime mSecondFixedTime;

        private DateTime mEndTime;

        private DateTime mThirdFixedTime;

        private long mConfigLimit;

        /// <summary>
        /// None of the three timers is started in the constructor; their Elapsed handlers run on
        /// thread-pool threads because no SynchronizingObject is set.
        /// </summary>
        private Timer mScanTimer;

        private Timer mWithdrawTimer;

        private Timer mErrorTimer;

        private bool mIsErrorReading;

        private bool mIsWithdrawReading;

        /// <summary>
        /// Both user lists start empty; InitUsers runs in the constructor only when multi-account
        /// auto-login has already happened.
        /// </summary>
        private List<SecuUser> mSecuUsers;

        private List<CreUser> mCreUsers;
        #endregion

        #region 视图模型字段
        //成交提示语音消息文件名
        protected string EntrustSuccessSoundFile
        {
            // Looks up the setting key each time the property is read, so the result follows the
            // current stored setting rather than a cached value.
            get
            {
                string text = DependencyController.Action1(13232);
                text = SettingService.Read<string>(text);
                return text;
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// The order matters: collections and settings are assigned before the load calls, the
        /// query plugins are updated after InitQueryPlugins, and the withdraw dispatcher is started
        /// last.
        /// </summary>
        public TimeMomentumTradeViewModel()
        {
            this.mScanTimer = new Timer();
            mWithdrawTimer = new Timer();
            mErrorTimer = new Timer();

            SelectKey = new QuoteCode(AppContext.Current.StockTestId, App.defaulfDest);

            // Convert.ToDateTime returns DateTime.MinValue for a null string and throws
            // FormatException for text that is not a date, so a bad setting stops construction.
            mStartTime = Convert.ToDateTime(SettingService.Read<string>(DependencyController.Action1(13412)));
            mEndTime = Convert.ToDateTime(SettingService.Read<string>(DependencyController.Action1(13518)));
            mConfigLimit = SettingService.Read<long>(DependencyController.Action1(13634));
            // Example: a stored true gives '1'; false gives '0'.
            mSameEntrustDealFlag = (SettingService.Read<bool>(DependencyController.Action1(13736)) ? '1' : '0');

            mFirstFixedTime = Convert.ToDateTime(DependencyController.Action1(13930));
            mSecondFixedTime = Convert.ToDateTime(DependencyController.Action1(13956));
            mThirdFixedTime = Convert.ToDateTime(DependencyController.Action1(14046));

            // Each timer gets a 100 ms interval and its Elapsed handler here.
            mScanTimer.Interval = 100;
            mScanTimer.Elapsed += TimeMomentumTradeViewModel_MonitorPriceInterval;
            mWithdrawTimer.Interval = 100;
            mWithdrawTimer.Elapsed += LastWithdrawMonitor;
            mErrorTimer.Interval = 100;
            mErrorTimer.Elapsed += EmulateProcessingTime;

            // Bound collections are created before LoadParamData, LoadTradeData and
            // LoadBlacklistData run below.
            TimeMomentumFactors = new List<TimeMomentumFactorInfo>();

            TimeMomentumEntrustInfos = new ObservableCollection<TimeMomentumEntrustInfo>();
            EntrustQryResponses = new ObservableCollection<SwerveTradeMessage>();

            mUserEntrustResultIds = new ConcurrentDictionary<int, TimeMomentumEntrustInfo>();
            mPendingRequestStockEntrusts = new ConcurrentDictionary<string, TimeMomentumEntrustInfo>();
            mTaskRunEntrustDatas = new ConcurrentDictionary<string, TimeMomentumEntrustInfo>();

            mPendingRequestStockWithdrawns = new ConcurrentDictionary<int, TimeMomentWithdrawInfo>();
            mTaskWithdrawnCollections = new BlockingCollection<TimeMomentWithdrawInfo>();

            mSerialBlacklist = new Dictionary<string, TimeMomentBlackInfo>();

            mSecuUsers = new List<SecuUser>();
            mCreUsers = new List<CreUser>();

            Plugins = new ObservableCollection<IQueryPlugin>();

            // QueryStockEntrust, QueryStockDeal and QueryPosition are dereferenced a few steps
            // later, so they must be non-null by then.
            InitQueryPlugins();
            //---------------初始化方法----------------
            LoadParamData();
            LoadTradeData();

            LoadBlacklistData();

            // DataService and the three query plugins are all given the same parameter string.
            DataService = PluginDataService.Create(DependencyController.Action1(13650));

            QueryStockEntrust.UpdateParam(DependencyController.Action1(13650));
            QueryStockDeal.UpdateParam(DependencyController.Action1(13650));
            QueryPosition.UpdateParam(DependencyController.Action1(13650));

            //--------------多账户后续操作--------------
            MultiAccountService.Instance.OnMultiAccountChange += OnMultiAccountChanged;
            // Both events route to OnMultiAccountChanged; the check below covers the case where
            // auto-login completed before this instance subscribed.
            MultiAccountService.Instance.OnAutoLogined += OnMultiAccountChanged;

            if (MultiAccountService.Instance.IsMulAccountAutoLogined)
            {
                InitUsers();
            }
            // int.Parse throws if the constant is not numeric; the parsed id is copied to
            // QueryPosition so both use the same menu id.
            TradeMenuId = int.Parse(Constant.TOOL_TIME_MOMENTUM_TRADE);
            QueryPosition.TradeMenuId = TradeMenuId;

            // Fire-and-forget: the constructor does not wait for the dispatcher.
            Task.Run(() => DispatcherProcessWithdraw());
        }
        #endregion

        #region 插件入口方法
        /// <summary>
        /// Runs as async void, so callers cannot await it; everything before the await runs on the
        /// caller's thread.
        /// </summary>
        public override async void OnOpened()
        {
            // Matches plugins by their ToString text, so if several plugins match one pattern, the
            // last one seen wins; Plugins only gains entries not already present.
            foreach (var plugin in AppContext.Current.PluginServices)
            {
                if (plugin.ToString().Contains(DependencyController.Action1(13958)))
                {
                    QueryStockEntrust = plugin;
                }
                if (plugin.ToString().Contains(DependencyController.Action1(13984)))
                {
                    QueryStockDeal = plugin;
                }

                if (plugin.ToString().Contains(DependencyController.Action1(14002)))
                {
                    QueryPosition = plugin as TimeMomentPositionViewModel;
                    QueryPosition.TradeMenuId = TradeMenuId;
                }
                if (plugin.ToString().Contains(DependencyController.Action1(14058)))
                {
                    if (!Plugins.Contains(plugin))
                    {
                        Plugins.Add(plugin);
                    }
                }
            }
            // With no matching plugin, Plugin keeps whatever value it had before; a failure in the
            // command below is caught and passed to HandleErrorRet with a message built around
            // PluginViewXamlName.
            if (Plugins.Count > 0)
            {
                Plugin = Plugins[0];
            }
            // Assigns a temporary key with a null destination and then restores the old one, so
            // the stored value changes twice and the property-change path runs even though the
            // final key is the same.
            QuoteCode old = SelectKey;
            SelectKey = new QuoteCode(AppContext.Current.StockTestId, null);
            SelectKey = old;

            try
            {
                Plugin.ExecuteCommand(DependencyController.Action1(14070));
            }
            catch (Exception ex)
            {
                string text = DependencyController.Action1(14098) + PluginViewXamlName + DependencyController.Action1(14122);

                HandleErrorRet(ex, text);
            }
            // Removing the handlers before adding them keeps a repeated OnOpened from attaching
            // each handler twice.
            QuoteError -= this.HandleQuoteError;
            QuoteChanged -= this.HandleQuoteChanged;
            QuoteError += this.HandleQuoteError;
            QuoteChanged += this.HandleQuoteChanged;
            // Subscribes this instance with the given integer lists; the third list is empty.
            QuaberixContext.QuoteAdapter.Subscribe(this, new int[]
            {
                2990,
                2992
            }, new int[]
            {
                43,
                38,
                40,
                30,
                31,
                39,
                34
            }, new int[0]);
            // Data loading starts only after the quote handlers are attached and the subscription
            // is made.
            await this.LoadDataAsync();
        }
        #endregion

        #region Close

        /// <summary>
        /// Saves trade data, blacklist and parameters before the data service is closed and
        /// resources are released.
        /// </summary>
        public override void OnClosed()
        {
            SaveTradeData();

            SaveBlacklistData();

            SaveParamData();

            this.DataService.Close();

            QuaberixContext.QuoteAdapter.CancelSubscribe(this);
            QuoteError -= this.HandleQuoteError;
            QuoteChanged -= this.HandleQuoteChanged;
            // Detaching from the MultiAccountService singleton keeps its events from holding a
            // reference to this closed instance.
            MultiAccountService.Instance.OnMultiAccountChange -= OnMultiAccountChanged;
            MultiAccountService.Instance.OnAutoLogined -= OnMultiAccountChanged;
            ReleaseResources();
            base.OnClosed();
        }

        #endregion

        #region Poco

        /// <summary>
        /// Every bound property stores its value through GetValue/SetValue, which take the property
        /// from the lambda expression and raise change notification.
        /// </summary>
        public QuoteCode SelectKey
        {
            get { return GetValue(() => SelectKey); }
            set { SetValue(() => SelectKey, value); }
        }

        public PluginDataService DataService
        {
            get { return GetValue(() => DataService); }

            set { SetValue(() => DataService, value); }
        }

        public double EntrustPriceInterval
        {
            get { return GetValue(() => EntrustPriceInterval); }
            set { SetValue(() => EntrustPriceInterval, value); }
        }

        public string Text
        {
            get { return GetValue(() => Text); }
            // Passes an empty callback, so a change to Text triggers no extra action.
            set { SetValue(() => Text, value, () => {; }); }
        }

        public QuoteCode SelectedStock
        {
            get { return GetValue(() => SelectedStock); }
            set { SetValue(() => SelectedStock, value); }
        }

        public List<TimeMomentumFactorInfo> TimeMomentumFactors
        {
            get { return GetValue(() => TimeMomentumFactors); }
            set { SetValue(() => TimeMomentumFactors, value); }
        }

        /// <summary>
        /// Each Is... flag is declared next to the values that share its name prefix, such as
        /// LimitChangePctUp and LimitChangePctDown.
        /// </summary>
        public bool IsLimitChangePct
        {
            get { return GetValue(() => IsLimitChangePct); }
            set { SetValue(() => IsLimitChangePct, value); }
        }
        public decimal LimitChangePctUp
        {
            get { return GetValue(() => LimitChangePctUp); }
            set { SetValue(() => LimitChangePctUp, value); }
        }

        public decimal LimitChangePctDown
        {
            get { return GetValue(() => LimitChangePctDown); }
            set { SetValue(() => LimitChangePctDown, value); }
        }

        public bool IsLimitRegionAmplitude
        {
            get { return GetValue(() => IsLimitRegionAmplitude); }
            set { SetValue(() => IsLimitRegionAmplitude, value); }
        }

        public int RegionTime
        {
            get { return GetValue(() => RegionTime); }
            set { SetValue(() => RegionTime, value); }
        }

        public decimal RegionChangePctDown
        {
            get { return GetValue(() => RegionChangePctDown); }
            set { SetValue(() => RegionChangePctDown, value); }
        }
        public bool IsCompareNClosePrice
        {
            get { return GetValue(() => IsCompareNClosePrice); }
            set { SetValue(() => IsCompareNClosePrice, value); }
        }

        public int CompareNClosePriceDays
        {
            get { return GetValue(() => CompareNClosePriceDays); }
            set { SetValue(() => CompareNClosePriceDays, value); }
        }

        public bool IsCompareNHighPrice
        {
            get { return GetValue(() => IsCompareNHighPrice); }
            set { SetValue(() => IsCompareNHighPrice, value); }
        }

        public int CompareNHighPriceDays
        {
            get { return GetValue(() => CompareNHighPriceDays); }
            set { SetValue(() => CompareNHighPriceDays, value); }
        }
        public bool IsCompareTrendPrice
        {
            get { return GetValue(() => IsCompareTrendPrice); }
            set { SetValue(() => IsCompareTrendPrice, value); }
        }

        public bool IsAveragePriceDeviate
        {
            get { return GetValue(() => IsAveragePriceDeviate); }
            set { SetValue(() => IsAveragePriceDeviate, value); }
        }

        public decimal UpAveragePriceDeviate
        {
            get { return GetValue(() => UpAveragePriceDeviate); }
            set { SetValue(() => UpAveragePriceDeviate, value); }
        }

        public decimal DownAveragePriceDeviate
        {
            get { return GetValue(() => DownAveragePriceDeviate); }
            set { SetValue(() => DownAveragePriceDeviate, value); }
        }
        public bool IsLimitLowPrice
        {
            get { return GetValue(() => IsLimitLowPrice); }
            set { SetValue(() => IsLimitLowPrice, value); }
        }

        public decimal LimitLowPricePct
        {
            get { return GetValue(() => LimitLowPricePct); }
            set { SetValue(() => LimitLowPricePct, value); }
        }

        public ObservableCollection<TimeMomentumEntrustInfo> TimeMomentumEntrustInfos
        {
            get { return GetValue(() => TimeMomentumEntrustInfos); }
            set { SetValue(() => TimeMomentumEntrustInfos, value); }
        }

        /// <summary>
        /// When the selection changes, SetValue runs ItemSelectionChanged as its callback.
        /// </summary>
        public TimeMomentumEntrustInfo CurrentEntrustInfo
        {
            get { return GetValue(() => CurrentEntrustInfo); }
            set { SetValue(() => CurrentEntrustInfo, value, () => ItemSelectionChanged()); }
        }

        public ObservableCollection<SwerveTradeMessage> EntrustQryResponses
        {
            get { return GetValue(() => EntrustQryResponses); }
            set { SetValue(() => EntrustQryResponses, value); }
        }

        /// <summary>
        /// Setting this runs SelectAllEntrusts through the SetValue callback.
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value, () => SelectAllEntrusts()); }
        }
        public Handicap PriceProp
        {
            get { return GetValue(() => PriceProp); }
            set { SetValue(() => PriceProp, value); }
        }

        /// <summary>
        /// Integer offset stored next to the Handicap value in PriceProp.
        /// </summary>
        public int PriceOffset
        {
            get { return GetValue(() => PriceOffset); }
            set { SetValue(() => PriceOffset, value); }
        }
        #endregion
    }
}
