/*
 * Drives a dialog that creates a new algorithmic scheme order or modifies an existing one (add
 * mode when no scheme is passed in). Opening it loads configuration, then runs a cascade: strategy
 * providers, then the chosen provider's strategies, then the chosen strategy's parameters. For
 * day-trade strategies it also builds candidate sell rows from positions, reduced by quantities
 * held by running sell schemes, and marks them against the strategy whitelist. Stock baskets
 * loaded from a per-account JSON store, or edited in a child dialog, fill StockInfos. OK validates
 * quantities, balance limits and the singleton rule, then sends either a new-scheme request or an
 * update request. Positions, parameter lists and candidate rows are cached in fields and loaded
 * only once per dialog.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.Core;
using Bribebex.PTrade.Algorithm;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// MEF exports this under the contract name for IScreen. NonShared creation gives every import
    /// its own instance, so the per-dialog caches below are never shared between two open dialogs.
    /// </summary>
    [Export("AlgoSchemeOrderViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlgoSchemeOrderViewModel : Plugin
    {
        #region 字段

        /// <summary>
        /// Read from system configuration in InitAlgoConfig. When true, ConfirmOrder stops
        /// subtracting usedAuthBalance from the limit, InitDayTradeStockInfos skips deducting
        /// locked quantities, and ShowStrategyParameters re-reads the enable balance after
        /// restoring saved values in modify mode.
        /// </summary>
        bool _isJinNAStrategy = false;
        /// <summary>
        /// Maps StrategyProviderId to that provider's strategies, already filtered by GroupId.
        /// RefreshStrategyProviders clears and rebuilds it, and ShowStrategyInfoList reads it.
        /// </summary>
        private readonly Dictionary<int, List<AlgoStrategyInfo>> _providerStrategies = new Dictionary<int, List<AlgoStrategyInfo>>();
        /// <summary>
        /// Caches each strategy's ordered parameter list by StrategyId after its first server
        /// fetch. Selecting the same strategy again shows the same parameter objects, so values the
        /// user edited are kept across strategy switches within one dialog.
        /// </summary>
        private readonly ConcurrentDictionary<int, List<QueryStrategyParameterResponse>> _strategyParams = new ConcurrentDictionary<int, List<QueryStrategyParameterResponse>>();
        /// <summary>
        /// Holds the day-trade strategy ids whose AlogType matches the configured type constant.
        /// InitAlgoConfig appends to it without clearing, and SelectedStrategyInfoChanged uses it
        /// to set IsDayTradeJinNaStrategy.
        /// </summary>
        private List<int> _jinNADayTradeStrategyList = new List<int>();
        /// <summary>
        /// Candidate day-trade rows built from positions by InitDayTradeStockInfos. A count of zero
        /// triggers that build, so it normally happens once per dialog. BasketChanged either shows
        /// these objects directly or clones them.
        /// </summary>
        List<AlgoStockInfo> _emanlorneVexInfo = new List<AlgoStockInfo>();
        /// <summary>
        /// Refreshed by GetAssetSchemeInfos at the start of validation in ConfirmOrder, and used
        /// there for the singleton-strategy check.
        /// </summary>
        private List<QuerySchemeInfoResponse> schemeInfoList;
        /// <summary>
        /// Total SchemeAuthBalance of the account's schemes that are not in an end status. When the
        /// query returns nothing it keeps its previous value, which is zero on first use.
        /// </summary>
        private double usedAuthBalance;

        /// <summary>
        /// The scheme being modified. In add mode it stays an empty default instance, and its
        /// members are read only on modify paths.
        /// </summary>
        private QuerySchemeInfoResponse _schemeInfo = new QuerySchemeInfoResponse();
        /// <summary>
        /// Used in modify mode only, keyed by StockCode. It holds the edited scheme's own rows plus
        /// every remaining candidate, and it becomes the stock list of the "当前" basket.
        /// </summary>
        private Dictionary<string, AlgoStockInfo> _readyDic = new Dictionary<string, AlgoStockInfo>();
        /// <summary>
        /// Maps BasketKey to its stock rows. In modify mode it always starts with the "当前" entry.
        /// Later baskets with a key already present are ignored, so the first one wins.
        /// </summary>
        private Dictionary<string, List<AlgoStockInfo>> _basketStockList = new Dictionary<string, List<AlgoStockInfo>>();
        /// <summary>
        /// A parameter with either name counts as the limit parameter. Lookups use FirstOrDefault,
        /// so whichever comes first in display order is used.
        /// </summary>
        private string[] _limitParamNames = new string[] { "总委托金额上限", "方案权益校验上限" };

        /// <summary>
        /// Positions filtered by enabled stock type and exchange. InitJson replaces this reference
        /// and only reloads it while the collection is empty.
        /// </summary>
        ObservableCollection<PositionQryResponse> _positionInfos = new ObservableCollection<PositionQryResponse>();
        /// <summary>
        /// Whitelist rows for the selected strategy. They are left unchanged when whitelist mode is
        /// 0 or when the query fails, so an earlier strategy's list can remain.
        /// </summary>
        List<QueryStrategyStockCodeResponse> _whiteList;
        /// <summary>
        /// Whitelist mode from configuration. 0 skips the whitelist query, 1 keeps only rows with
        /// Status '1', and 2 asks for confirmation at OK when a selected row has any other status.
        /// </summary>
        private int _mode;
        /// <summary>
        /// When set, names containing "ST" (case-sensitive, so "*ST" matches too) are left out of
        /// day-trade candidates and day-trade manual adds.
        /// </summary>
        private bool _isExcludeST;
        /// <summary>
        /// True while a snapshot pass for the suggested balance is running. Further requests in
        /// that time are only recorded in _needRecheckAuthBalance.
        /// </summary>
        private bool _isQuerySnapshot;
        /// <summary>
        /// True from the start of a suggested-balance calculation until its result is written.
        /// ConfirmOrder refuses to proceed while it is set.
        /// </summary>
        private bool _isCheckingAuthBalance;
        /// <summary>
        /// Records that rows changed during a running snapshot pass, so the continuation reruns the
        /// calculation instead of writing a stale result.
        /// </summary>
        private bool _needRecheckAuthBalance;
        /// <summary>
        /// Configuration flag that chooses how an empty 委托时间 parameter is prefilled in
        /// ShowStrategyParameters.
        /// </summary>
        private bool _isCalculate;

		#endregion

        #region 构造函数

        /// <summary>
        /// A null scheme selects add mode. Otherwise the scheme is kept for modify mode, and the
        /// cascade later uses its provider, strategy, parameters and stock rows as the
        /// preselection.
        /// </summary>
        public AlgoSchemeOrderViewModel(QuerySchemeInfoResponse schemeInfo)
        {
            _emanlorneVexInfo = new List<AlgoStockInfo>();
            StrategyProviders = new ObservableCollection<AlgoStrategyProvider>();
            StrategyInfos = new ObservableCollection<AlgoStrategyInfo>();
            StrategyParameters = new ObservableCollection<QueryStrategyParameterResponse>();
            StockInfos = new ObservableCollection<AlgoStockInfo>();
            BasketInfos = new ObservableCollection<AlgoBasketInfo>();
            // '1' is the buy key listed in EntrustBSList, so new manual rows default to buy.
            EntrustBS = '1';
            if (schemeInfo == null)
            {
                IsAdd = true;
                return;
            }

            IsAdd = false;
            _schemeInfo = schemeInfo;
        }

        /// <summary>
        /// Parameterless form used for add mode. It sets up the same empty collections and buy
        /// default as the other constructor.
        /// </summary>
        public AlgoSchemeOrderViewModel()
        {
            _emanlorneVexInfo = new List<AlgoStockInfo>();
            StrategyProviders = new ObservableCollection<AlgoStrategyProvider>();
            StrategyInfos = new ObservableCollection<AlgoStrategyInfo>();
            StrategyParameters = new ObservableCollection<QueryStrategyParameterResponse>();
            StockInfos = new ObservableCollection<AlgoStockInfo>();
            BasketInfos = new ObservableCollection<AlgoBasketInfo>();
            EntrustBS = '1';
            IsAdd = true;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 数据中心
        /// </summary>
        public AlgoDataCenter Service
        {
            // Assigned in OnOpened. Almost every method reads Service.AlgoConfigInfo or
            // Service.ExchangeType, so none of them can run before OnOpened.
            get { return GetValue<AlgoDataCenter>(() => Service); }
            set { SetValue(() => Service, value); }
        }

        /// <summary>
        /// 弹出窗口的结果
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue<bool?>(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        /// <summary>
        /// 列表 策略来源
        /// </summary>
        public ObservableCollection<AlgoStrategyProvider> StrategyProviders
        {
            get { return GetValue<ObservableCollection<AlgoStrategyProvider>>(() => StrategyProviders); }
            set { SetValue(() => StrategyProviders, value); }
        }

        /// <summary>
        /// 当前选择的策略来源
        /// </summary>
        public AlgoStrategyProvider SelectedStrategyProvider
        {
            get { return GetValue<AlgoStrategyProvider>(() => SelectedStrategyProvider); }
            set { SetValue(() => SelectedStrategyProvider, value); }
        }

        /// <summary>
        /// 列表 可用策略
        /// </summary>
        public ObservableCollection<AlgoStrategyInfo> StrategyInfos
        {
            get { return GetValue<ObservableCollection<AlgoStrategyInfo>>(() => StrategyInfos); }
            set { SetValue(() => StrategyInfos, value); }
        }

        /// <summary>
        /// 当前选择的可用策略
        /// </summary>
        public AlgoStrategyInfo SelectedStrategyInfo
        {
            get { return GetValue<AlgoStrategyInfo>(() => SelectedStrategyInfo); }
            set { SetValue(() => SelectedStrategyInfo, value); }
        }
        /// <summary>
        /// 列表 策略参数
        /// </summary>
        public ObservableCollection<QueryStrategyParameterResponse> StrategyParameters
        {
            get { return GetValue<ObservableCollection<QueryStrategyParameterResponse>>(() => StrategyParameters); }
            set { SetValue(() => StrategyParameters, value); }
        }

        /// <summary>
        /// 代码过滤类型
        /// </summary>
        public string CodeFilterType
        {
            get { return GetValue<string>(() => CodeFilterType); }
            set { SetValue(() => CodeFilterType, value); }
        }

        /// <summary>
        /// 输入的代码
        /// </summary>
        public QuoteCode QuoteCode
        {
            get { return GetValue<QuoteCode>(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }

        /// <summary>
        /// 委托方向列表
        /// </summary>
        public List<object> EntrustBSList
        {
            get
            {
                // A new list on every read. The '1' and '2' keys are the char values stored in
                // EntrustBS and later sent as EntrustDirection.
                return new List<object>()
                {
                    new KeyValuePair<char,string>('1',"买入"),
                    new KeyValuePair<char,string>('2',"卖出")
                };
            }
        }

        /// <summary>
        /// 委托方向
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue<char>(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        /// 是否为日内交易策略
        /// </summary>
        public bool IsDayTradeStrategy
        {
            get { return GetValue<bool>(() => IsDayTradeStrategy); }
            set { SetValue(() => IsDayTradeStrategy, value); }
        }

        /// <summary>
        /// 是否存在白名单
        /// </summary>
        public bool IsExistWhiteList
        {
            get { return GetValue<bool>(() => IsExistWhiteList); }
            set { SetValue(() => IsExistWhiteList, value); }
        }

        /// <summary>
        /// 是否为金娜日内交易策略
        /// </summary>
        public bool IsDayTradeJinNaStrategy
        {
            get { return GetValue<bool>(() => IsDayTradeJinNaStrategy); }
            set { SetValue(() => IsDayTradeJinNaStrategy, value); }
        }

        /// <summary>
        /// 是否全选
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue<bool>(() => IsSelectedAll); }
            // The setter passes IsSelectedAllChanged as a callback, which copies the new value to
            // every row currently in StockInfos.
            set { SetValue(() => IsSelectedAll, value, new Action(IsSelectedAllChanged)); }
        }

        /// <summary>
        /// 用于绑定 代码列表
        /// </summary>
        public ObservableCollection<AlgoStockInfo> StockInfos
        {
            get { return GetValue<ObservableCollection<AlgoStockInfo>>(() => StockInfos); }
            set { SetValue(() => StockInfos, value); }
        }


        /// <summary>
        /// 是否启用权益校验
        /// </summary>
        public bool EnableAuthBalance
        {
            // Computed in ShowStrategyParameters. It gates the balance checks in ConfirmOrder and
            // the suggested-balance calculation.
            get { return GetValue<bool>(() => EnableAuthBalance); }
            set { SetValue(() => EnableAuthBalance, value); }
        }

        /// <summary>
        /// 批量委托数量
        /// </summary>
        public int BatchEntrustAmount
        {
            // The lot size typed by the user, rounded down to a multiple of 100 in
            // UpdateEntrustAmount. For non-day-trade rows with AmountType 1, the same value is
            // used as a percentage instead.
            get { return GetValue<int>(() => BatchEntrustAmount); }
            set { SetValue(() => BatchEntrustAmount, value); }
        }

        /// <summary>
        /// 批量下单金额种类
        /// </summary>
        public List<object> AmountTypes
        {
            get
            {
                // Keys 0 and 1 are the values stored in AmountType. UpdateEntrustAmount reads
                // AmountType only for non-day-trade strategies.
                return new List<object>()
                {
                    new KeyValuePair<int,string>(0,"按自定义委托数量"),
                    new KeyValuePair<int,string>(1,"按持仓比例")
                };
            }
        }
        /// <summary>
        /// 类型
        /// </summary>
        public int AmountType
        {
            get { return GetValue<int>(() => AmountType); }
            set { SetValue(() => AmountType, value); }
        }
        /// <summary>
        /// 是否是新增标识
        /// </summary>
        public bool IsAdd
        {
            get { return GetValue<bool>(() => IsAdd); }
            set { SetValue(() => IsAdd, value); }
        }
        /// <summary>
        /// 已设置的股票篮子
        /// </summary>
        public ObservableCollection<AlgoBasketInfo> BasketInfos
        {
            get { return GetValue<ObservableCollection<AlgoBasketInfo>>(() => BasketInfos); }
            set { SetValue(() => BasketInfos, value); }
        }

        /// <summary>
        /// 已设置的股票篮子，选中的项
        /// </summary>
        public AlgoBasketInfo BasketInfo
        {
            get { return GetValue<AlgoBasketInfo>(() => BasketInfo); }
            set { SetValue(() => BasketInfo, value); }
        }

        /// <summary>
        /// Cleared while BasketChanged rebuilds StockInfos and set again once the new rows are in
        /// place.
        /// </summary>
        public bool StockInfosIsIdle
        {
            get { return GetValue<bool>(() => StockInfosIsIdle); }
            set { SetValue(() => StockInfosIsIdle, value); }
        }

        /// <summary>
        /// Percentage of each row's SchemeEnableAmount used when a day-trade strategy is not in
        /// custom-quantity mode.
        /// </summary>
        public int BatchEntrustPercent
        {
            get { return GetValue<int>(() => BatchEntrustPercent); }
            set { SetValue(() => BatchEntrustPercent, value); }
        }

        /// <summary>
        /// 是否按自定义委托数量
        /// </summary>
        public bool IsCustomAmount
        {
            get { return GetValue<bool>(() => IsCustomAmount); }
            set { SetValue(() => IsCustomAmount, value); }
        }

        /// <summary>
        /// Filled in InitAlgoConfig from the configured AdviceStockEntrustAmount.
        /// </summary>
        public string TipInfo
        {
            get { return GetValue<string>(() => TipInfo); }
            set { SetValue(() => TipInfo, value); }
        }

		/// <summary>
		/// 说明
		/// </summary>
		public string SuggestAuthBalanceDescription
        {
            // Filled in InitAlgoConfig. The percentage uses the "P1" format, so a configured 0.85
            // appears as 85.0%.
            get { return GetValue<string>(() => SuggestAuthBalanceDescription); }
            set { SetValue(() => SuggestAuthBalanceDescription, value); }
        }

		#endregion

		/// <summary>
		/// The order of steps matters here. Service must be set before InitAlgoConfig reads its
		/// configuration, and InitAlgoConfig must fill the strategy id list before
		/// RefreshStrategyProviders starts the selection cascade that reads it.
		/// </summary>
		public override void OnOpened()
        {
            base.OnOpened();
            // IsIdle is cleared for the synchronous part of loading and set back below. Work that
            // the cascade continues after an await can still be running at that point.
            IsIdle = false;
            _isCalculate = Bribebex.Core.ObjectHelper.CastTo<bool>(Global.SystemConfig.GetItem(SystemConfigKeys.IsCalculatePositionRatio).Value, false);
            Service = AlgoDataCenter.Instance;

            // Narrows the code editor to the data center's exchange. Any other exchange value,
            // including an empty one, allows all markets.
            if (Service.ExchangeType == ExchangeType.Sse)
            {
                CodeFilterType = CodeEditFilterType.SH;
            }
            else if (Service.ExchangeType == ExchangeType.Szse)
            {
                CodeFilterType = CodeEditFilterType.SZ;
            }
            else
            {
                CodeFilterType = CodeEditFilterType.All;
            }
            InitAlgoConfig();
            // 获取可用策略提供者并显示
            RefreshStrategyProviders();
            // Starts loading positions in the background so that later awaits of InitJson are
            // likely to find them already cached.
            PreloadPositionInfos();

            IsIdle = true;
            // These are assigned after RefreshStrategyProviders has started the cascade, so only
            // cascade code that runs after an awaited call yields sees the configured mode and ST
            // setting.
            _mode = Service.AlgoConfigInfo.WhiteListMode;
            _isExcludeST = Service.AlgoConfigInfo.IsExcludeST;
            IsExistWhiteList = false;
            StockInfosIsIdle = true;
        }

        #region Command
        /// <summary>
        /// Each command getter builds a new DelegateCommand on every read, and each one wraps one
        /// private handler below.
        /// </summary>
        public ICommand StrategyProviderChangedCommand
        {
            get { return new DelegateCommand(SelectedStrategyProviderChanged); }
        }

        public ICommand StrategyInfoChangedCommand
        {
            get { return new DelegateCommand(SelectedStrategyInfoChanged); }
        }

        public ICommand QuoteCodeSelectedCommand
        {
            get { return new DelegateCommand(QuoteCodeSelected); }
        }

        public ICommand DeleteCommand
        {
            get { return new DelegateCommand(DeleteStockInfo); }
        }

        public ICommand OKCommand
        {
            get { return new DelegateCommand(OK); }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(Cancel); }
        }

        public ICommand RefreshCommand
        {
            get { return new DelegateCommand(Refresh); }
        }

        public ICommand ApplyCommand
        {
            get { return new DelegateCommand(UpdateEntrustAmount); }
        }

        public ICommand BasketSetCommand
        {
            get { return new DelegateCommand(BasketSet); }
        }

        public ICommand BasketSelectionChanged
        {
            get { return new DelegateCommand(BasketChanged); }
        }

		#endregion

		#region PrivateMethod
		#region Event
		/// <summary>
		/// 策略来源选中项改变
		/// </summary>
		private void SelectedStrategyProviderChanged()
        {
            // In add mode the first strategy is selected. In modify mode the edited scheme's
            // strategy is selected, which can be null if it is not in the list, and then
            // SelectedStrategyInfoChanged does nothing.
            if (SelectedStrategyProvider != null)
            {
                IsIdle = false;
                ShowStrategyInfoList(SelectedStrategyProvider);
                IsIdle = true;
                // With no strategies for the provider, SelectedStrategyInfo keeps its previous
                // value and nothing reloads.
                if (StrategyInfos.Count > 0)
                {
                    if (IsAdd)
                    {
                        SelectedStrategyInfo = StrategyInfos[0];
                        SelectedStrategyInfoChanged();
                    }
                    else
                    {
                        SelectedStrategyInfo = StrategyInfos.FirstOrDefault(p1 => p1.StrategyId == _schemeInfo.StrategyId);
                        SelectedStrategyInfoChanged();
                    }
                }
            }
        }

        /// <summary>
        /// 策略选中项改变
        /// </summary>
		private async void SelectedStrategyInfoChanged()
        {
            // Runs as async void from the command and from SelectedStrategyProviderChanged, so
            // callers continue at its first pending await. It updates the day-trade flags, loads
            // parameters, prepares day-trade candidates and whitelist, sets up baskets once, and
            // then fills StockInfos through BasketChanged.
            if (SelectedStrategyInfo != null)
            {
                IsIdle = false;
                // The flags flip only when the membership test disagrees with them, so change
                // notifications fire only on a real change. IsDayTradeStrategy must be settled
                // before ShowStrategyParameters, because EnableAuthBalance is derived from it
                // there.
                if (Service.AlgoConfigInfo.DayTradeStrategyList.Contains(SelectedStrategyInfo.StrategyId) != IsDayTradeStrategy)
                {
                    IsDayTradeStrategy = !IsDayTradeStrategy;
                }
                if (_jinNADayTradeStrategyList.Contains(SelectedStrategyInfo.StrategyId) != IsDayTradeJinNaStrategy)
                {
                    IsDayTradeJinNaStrategy = !IsDayTradeJinNaStrategy;
                }
                await ShowStrategyParameters(SelectedStrategyInfo);
                if (IsDayTradeStrategy)
                {
                    // Candidates are built only once. Switching between day-trade strategies
                    // reuses the same rows and their edited quantities.
                    if (_emanlorneVexInfo.Count == 0)
                    {
                        await InitDayTradeStockInfos();
                    }

                    // The whitelist is fetched before BasketChanged, because BasketChanged marks
                    // and, in mode 1, filters rows by it.
                    await IsOpenCheckStockSuspendFlag();
                }

                // BasketInit is async void and is not awaited. BasketChanged below sees the basket
                // it selects only if BasketInit finished without yielding, for example when
                // positions were already cached or nothing was saved.
                if (_basketStockList.Count == 0)
                {
                    BasketInit();
                }
                BasketChanged();
                IsIdle = true;
            }
        }

		/// <summary>
		/// Adds the code chosen in the code editor as a new checked row with quantity 0. The user
		/// must still set a quantity before OK accepts it.
		/// </summary>
		private void QuoteCodeSelected()
        {
            if (QuoteCode == null)
            {
                return;
            }
            // For day-trade strategies any existing row with the same code counts as a duplicate.
            // Otherwise only a row with the same code and the same direction does, so one code can
            // appear once as buy and once as sell.
            if (StockInfos.Any(i => i.StockCode == QuoteCode.ProdCode && (IsDayTradeStrategy || i.EntrustBS == EntrustBS)))
            {
                MessageBox.Warn("已添加", "提示");
                return;
            }
            string stockName = MarketExchangeTypeHelper.GetStockName(QuoteCode);
            string exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode);
            AlgoStockInfo info = new AlgoStockInfo()
            {
                ExchangeType = exchangeType,
                StockName = stockName,
                StockCode = QuoteCode.ProdCode,
                EntrustBS = EntrustBS,
                EntrustAmount = 0,
                IsChecked = true,
            };
            // EnableAmount comes from the first matching position on the same exchange, and it
            // stays 0 when the code is not held.
            ObservableCollection<PositionQryResponse> positions = SecuUser.TradeData.GetPositionInfos(p => p.StockCode == info.StockCode && p.ExchangeType == info.ExchangeType);
            if (positions.Count > 0)
            {
                info.EnableAmount = positions[0].EnableAmount;
            }
            // The row is dropped without a message only when ST exclusion is on, the strategy is
            // day-trade and the name contains "ST".
            if (!_isExcludeST || !IsDayTradeStrategy || !info.StockName.Contains("ST"))
            {
                StockInfos.Add(info);
            }
        }
        #endregion

        #region Command
        /// <summary>
        /// Confirmation comes before the selection check, so the user is asked even when nothing is
        /// ticked.
        /// </summary>
        private void DeleteStockInfo()
        {
            if (StockInfos.Count == 0)
            {
                return;
            }
            if (MessageBox.Confirm("是否确定要删除选择的批量委托设置？", "提示") == MessageBoxResult.Yes)
            {
                // Materialised first, because removing items from StockInfos while enumerating a
                // live Where over it would invalidate the enumerator.
                var removeList = StockInfos.Where(p => p.IsChecked == true).ToList();

                if (removeList.Count() == 0)
                {
                    MessageBox.Warn("请勾选需要删除的批量委托设置", "提示");
                    return;
                }
                foreach (var item in removeList)
                {
                    StockInfos.Remove(item);
                }
            }
        }

		/// <summary>
		/// IsIdle is cleared for the whole validation and submit sequence, and it is restored after
		/// ConfirmOrder returns on any path.
		/// </summary>
		private async void OK()
        {
            IsIdle = false;
            await ConfirmOrder();
            IsIdle = true;
        }

        /// <summary>
        /// Checks run in order and the first failing check returns with a message. The order is:
        /// selection, non-zero lots of 100, whitelist status, pending balance calculation, balance
        /// limits, day-trade caps, and the singleton strategy. Only a successful server reply sets
        /// DialogResult.
        /// </summary>
        private async Task ConfirmOrder()
        {
            if (SelectedStrategyInfo == null)
            {
                return;
            }
            List<AlgoStockInfo> quoteCodes = StockInfos.Where(p => p.IsChecked == true).ToList();
            if (quoteCodes.Count == 0)
            {
                MessageBox.Info("没有选择标的", "提示");
                return;
            }

            // Any ticked row still at 0, such as a freshly added manual row, blocks the order.
            if (quoteCodes.Count(w => w.EntrustAmount == 0) > 0)
            {
                MessageBox.Info("委托数量不能为空", "提示");
                return;
            }
            // Quantities must be multiples of 100. 300 passes, while 250 leaves remainder 50 and
            // is rejected.
            if (quoteCodes.Count(p => p.EntrustAmount % 100 != 0) > 0)
            {
                MessageBox.Info("志在参与率算法委托数量必须为100的整数倍", "提示");
                return;
            }

            // In whitelist mode 2, rows whose Status is not '1' (including ' ', which means not in
            // the whitelist) need an explicit confirmation.
            if (_mode == 2)
            {
                if (quoteCodes.Count(p => p.Status != '1') > 0)
                {
                    if ((MessageBox.Confirm("该策略参数设置中配置了“以最近下单日的标的TWAP状态判断交易状态”，当前读取到存在停牌或科创板标的，将无法下单，是否确定必须是设置标的？", "提示") != MessageBoxResult.Yes))
                    {
                        return;
                    }
                }
            }

            // The suggested-balance calculation writes into the limit parameters, so submitting
            // while it runs could send values it is about to replace.
            if (_isCheckingAuthBalance)
            {
                MessageBox.Info("方案权益校验中，请稍后再试!", "提示");
                return;
            }

            // Reloads the account's schemes, refreshing usedAuthBalance and the list that the
            // singleton check below uses.
            GetAssetSchemeInfos();
            string hintMessage = IsAdd ? "，确认添加" : "，确认修改";
            if (EnableAuthBalance)
            {
                // EnableAuthBalance is only true when ShowStrategyParameters found a visible,
                // editable limit parameter, so this lookup finds one as long as StrategyParameters
                // has not been replaced since.
                double authBalance = Bribebex.Core.ObjectHelper.CastTo<double>(StrategyParameters.FirstOrDefault(m => _limitParamNames.Contains(m.ParamName)).Value, 0d);
                if (Bribebex.Core.DoubleHelper.DoubleEquals(authBalance, 0d))
                {
                    MessageBox.Info("请填写“方案权益校验上限”!", "提示");
                    return;
                }
                // The lower-bound value goes through double.Parse, so it must hold a number in the
                // current culture's format. A limit below it only needs confirmation and does not
                // block the order.
                var suggestAuth = StrategyParameters.FirstOrDefault(m => m.ParamName.Equals("方案权益校验下限"))?.Value;
                if (suggestAuth != null)
                {
                    if (Bribebex.Core.DoubleHelper.DoubleLessThan(authBalance, double.Parse(suggestAuth)))
                    {
                        if ((MessageBox.Confirm("方案权益校验上限小于建议持仓市值，存在提前终止风险" + hintMessage, "提示") != MessageBoxResult.Yes))
                        {
                            return;
                        }
                    }
                }

                // The available amount is the upper limit minus usedAuthBalance. For example, a
                // limit of 1,000,000 with 300,000 used leaves 700,000, and an authBalance of
                // 800,000 is then rejected. With _isJinNAStrategy set, the full limit is used
                // instead.
                var item = StrategyParameters.FirstOrDefault(m => m.ParamName.Equals("方案权益校验上限"));
                if (item != null)
                {
                    double sumAuth = Bribebex.Core.ObjectHelper.CastTo<double>(item.Value, 0d) - usedAuthBalance;
                    if (_isJinNAStrategy)
                    {
                        sumAuth = Bribebex.Core.ObjectHelper.CastTo<double>(item.Value, 0d);
                    }
                    if (Bribebex.Core.DoubleHelper.DoubleGreaterThan(authBalance, sumAuth))
                    {
                        MessageBox.Info("方案权益校验上限大于持仓市值可用金额，已超标的票暂未平仓完成，请修改后再试或等待稍后再试!", "提示");
                        return;
                    }
                }
            }

            // Each day-trade quantity is capped by SchemeEnableAmount, which
            // InitDayTradeStockInfos reduced by running sell schemes.
            if (IsDayTradeStrategy)
            {
                if (quoteCodes.Count(p => p.EntrustAmount > p.SchemeEnableAmount) > 0)
                {
                    MessageBox.Info("日内交易算法委托数量必须小于或等于可卖数量！可卖数量会根据生效中的算法单进行调整。", "提示");
                    return;
                }
            }

            int strategyId = SelectedStrategyInfo.StrategyId;

            // Applies only to new orders. For a strategy configured as a singleton, any existing
            // scheme of the same strategy whose SchemeStopFlag is not '1' blocks a second one on
            // the account.
            if (IsAdd && Service.AlgoConfigInfo.DayTradeStrategyDic.ContainsKey(strategyId) &&
                Service.AlgoConfigInfo.DayTradeStrategyDic[SelectedStrategyInfo.StrategyId].IsSingleton &&
                schemeInfoList != null && schemeInfoList.Count() > 0 && schemeInfoList.FirstOrDefault(i => i.StrategyId == strategyId && i.SchemeStopFlag != '1') != null
                )
            {
                MessageBox.Info("该策略为单例模式，资产账户下只能使用一次,请修改资产号后下单", "提示");
                return;
            }

            // Parameter names become dictionary keys, and Dictionary.Add throws on a duplicate
            // name. Values are sent as the user edited them.
            Dictionary<string, string> strategyParams = new Dictionary<string, string>();
            foreach (QueryStrategyParameterResponse item in StrategyParameters)
            {
                strategyParams.Add(item.ParamName, item.Value);
            }
            // Add mode creates a new scheme. Modify mode updates _schemeInfo and then tells other
            // views through the event aggregator.
            if (IsAdd)
            {
                Reply response = await SchemeOrder(quoteCodes, strategyParams);

                if (response.HasError)
                {
                    MessageBox.Error(response.ErrorInfo, "错误");
                    return;
                }
            }
            else
            {
                Reply<SchemeOrderResponse> response = await SchemeModify(quoteCodes, strategyParams);
                if (response.HasError)
                {
                    MessageBox.Error(response.ErrorInfo, "错误");
                    return;
                }

                // The message carries the scheme code returned by the server and the edited
                // scheme's original strategy id.
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeModifyMessage>>().Publish(new SchemeModifyMessage(response.Response.SchemeCode, _schemeInfo.StrategyId));
            }
            // Setting this closes the dialog as accepted. Every error path above returns before
            // reaching it.
            DialogResult = true;
        }

        /// <summary>
        /// Closes the dialog as rejected without sending anything.
        /// </summary>
        private void Cancel()
        {
            DialogResult = false;
        }

		private async void Refresh()
        {
            await RefreshStrategyInfo();
        }

        /// <summary>
        /// Asks the data center to reload the user's strategies. The provider list is rebuilt even
        /// after an error, from whatever GetStrategyInfo then returns.
        /// </summary>
        private async Task RefreshStrategyInfo()
        {
            Reply response = await Service.RefreshUserStrategyInfo(SecuUser);

            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, "错误");
            }
            RefreshStrategyProviders();
        }

        /// <summary>
        /// Recomputes the quantity of every ticked row after confirmation. Each result is rounded
        /// down to a multiple of 100 with integer division and never goes below 0.
        /// </summary>
        private void UpdateEntrustAmount()
        {
            List<AlgoStockInfo> quoteCodes = StockInfos.Where(p => p.IsChecked == true).ToList();
            if (quoteCodes.Count == 0)
            {
                MessageBox.Info("未勾选标的", "提示");
                return;
            }
            if (MessageBox.Confirm("确定根据批量设置自动计算已勾选标的的委托数量？", "提示") == MessageBoxResult.Yes)
            {
                foreach (AlgoStockInfo i in quoteCodes)
                {
                    if (IsDayTradeStrategy)
                    {
                        if (IsCustomAmount)
                        {
                            // Custom mode: 1,250 becomes 1,200. A negative entry such as -150
                            // becomes -100, and Math.Max raises it to 0.
                            i.EntrustAmount = Math.Max((BatchEntrustAmount / 100) * 100, 0);
                        }
                        else
                        {
                            // Percentage mode: 30 percent of a SchemeEnableAmount of 2,350 is 705,
                            // which rounds down to 700.
                            i.EntrustAmount = Math.Max((int)(BatchEntrustPercent / 100.0 * i.SchemeEnableAmount) / 100 * 100, 0);
                        }
                    }
                    else
                    {
                        if (AmountType == 0)
                        {
                            i.EntrustAmount = Math.Max((BatchEntrustAmount / 100) * 100, 0);
                        }
                        else
                        {
                            // Here BatchEntrustAmount acts as the percentage of EnableAmount. 50
                            // with 1,000 held gives 500.
                            i.EntrustAmount = Math.Max((int)(BatchEntrustAmount / 100.0 * i.EnableAmount) / 100 * 100, 0);
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Opens the basket editor for this GroupId. On OK it rebuilds the basket map and list,
		/// saves the edited baskets to the per-account store, and selects the first basket.
		/// </summary>
		private void BasketSet()
        {
            AlgoBasketSettingViewModel vm = new AlgoBasketSettingViewModel();
            vm.UpdateGroup(GroupId);
            WindowManager.ShowDialog(vm, null, true, false);
            if (vm.DialogResult == true)
            {
                ObservableCollection<AlgoBasketInfo> basketInfos = new ObservableCollection<AlgoBasketInfo>();
                _basketStockList.Clear();
                if (!IsAdd)
                {
                    _basketStockList.Add("当前", _readyDic.Values.ToList());
                    AlgoBasketInfo basketInfoTemp = new AlgoBasketInfo() { BasketKey = "当前", BasketName = "当前" };
                    basketInfos.Add(basketInfoTemp);
                }

                foreach (KeyValuePair<AlgoBasketInfo, List<AlgoStockInfo>> item in vm.BasketDictionary)
                {
                    string key = item.Key.BasketKey;
                    basketInfos.Add(item.Key);

                    //保存股篮信息
                    List<AlgoStockInfo> stockList = new List<AlgoStockInfo>();
                    // Keyed by StockCode alone, so the position lookup ignores exchange, and
                    // ToDictionary throws if two positions share a code.
                    var posDic = _positionInfos.ToDictionary(t => t.StockCode, t => t);
                    foreach (AlgoStockInfo _stock in item.Value)
                    {
                        int enableAmount = 0;
                        PositionQryResponse posItem;
                        if (posDic.TryGetValue(_stock.StockCode, out posItem))
                        {
                            enableAmount = posItem.EnableAmount;
                        }
                        AlgoStockInfo stock = new AlgoStockInfo()
                        {
                            StockCode = _stock.StockCode,
                            StockName = _stock.StockName,
                            ExchangeType = _stock.ExchangeType,
                            EntrustBS = _stock.BasketEntrustBsInfo.EntrustBS,
                            EntrustAmount = _stock.EntrustAmount,
                            EnableAmount = enableAmount
                        };
                        stockList.Add(stock);
                    }
                    // A basket whose key is already present, including "当前" in modify mode, is not
                    // stored, although its entry was still added to basketInfos.
                    if (!_basketStockList.ContainsKey(key))
                    {
                        _basketStockList.Add(key, stockList);
                    }
                }


                string name = "";
                if (GroupId == 201) name = string.Format("AlgoBasketStockList_Advance_{0}", SecuUser.FundAccount);
                else if (GroupId == 202) name = string.Format("AlgoBasketStockList_Original_{0}", SecuUser.FundAccount);
                // The file name depends on GroupId (201 or 202) and the fund account, the same
                // scheme BasketInit uses to load.
                DataHelper.SaveUserToolJsonData(name, vm.BasketDictionary, TypeNameHandling.None, 0);
                // The displayed basket entries are fresh objects carrying only key and name, so
                // later lookups in _basketStockList match by BasketKey.
                BasketInfos = Ex.GoObservableCollection(basketInfos.Select(e => new AlgoBasketInfo() { BasketKey = e.BasketKey, BasketName = e.BasketName }));
                BasketInfo = BasketInfos.FirstOrDefault();
            }
		}

		/// <summary>
		/// Rebuilds StockInfos for the selected basket. StockInfosIsIdle is cleared meanwhile, and
		/// every path sets it back.
		/// </summary>
		private void BasketChanged()
		{
            StockInfosIsIdle = false;
            if (BasketInfo == null)
            {
                if (IsDayTradeStrategy)
                {
                    // The collection holds the candidate objects themselves, not copies, so
                    // quantities edited here persist in _emanlorneVexInfo.
                    StockInfos = new ObservableCollection<AlgoStockInfo>(_emanlorneVexInfo);
                    FilterStockInfosByWhiteList();
                    SumEntrustAmountCalc();
                }
                else
                {
                    StockInfos.Clear();
                }
                StockInfosIsIdle = true;
                return;
            }

            List<AlgoStockInfo> stocks;
            // An unknown basket key leaves StockInfos as it was.
            if (_basketStockList.TryGetValue(BasketInfo.BasketKey, out stocks))
            {
                if (IsDayTradeStrategy)
                {
                    // The "当前" basket shows the edited scheme's rows from _readyDic unchanged and
                    // skips whitelist filtering.
                    if (!IsAdd && BasketInfo.BasketKey == "当前")
                    {
                        StockInfos = new ObservableCollection<AlgoStockInfo>(stocks);
                    }
                    else
                    {
                        // Basket rows are matched to candidates by code and exchange. A match
                        // becomes a checked clone carrying the basket's quantity, and basket
                        // stocks with no matching position are dropped.
                        var readDict = _emanlorneVexInfo.ToDictionary(t => Tuple.Create(t.StockCode, t.ExchangeType), t => t);
                        Dictionary<string, AlgoStockInfo> stocksDict = new Dictionary<string, AlgoStockInfo>();
                        foreach (var item in stocks)
                        {
                            AlgoStockInfo itemCore;
                            if (readDict.TryGetValue(Tuple.Create(item.StockCode, item.ExchangeType), out itemCore))
                            {
                                var itemClone = itemCore.Clone(itemCore);
                                itemClone.IsChecked = true;
                                itemClone.EntrustAmount = item.EntrustAmount;
                                // stocksDict is keyed by StockCode alone, so a basket holding the
                                // same code twice would make Add throw.
                                stocksDict.Add(itemClone.StockCode, itemClone);
                            }
                        }
                        // Remaining candidates are appended as unchecked clones, so the list still
                        // covers every position with the basket's stocks ticked.
                        foreach (var item in _emanlorneVexInfo)
                        {
                            if (!stocksDict.ContainsKey(item.StockCode))
                            {
                                var itemClone2 = item.Clone(item);
                                stocksDict.Add(itemClone2.StockCode, itemClone2);
                            }
                        }
                        StockInfos = new ObservableCollection<AlgoStockInfo>(stocksDict.Values);
                        // Whitelist marks go on the new rows, and mode 1 removes rows without
                        // Status '1'. The recalculation below then uses whatever is still checked.
                        FilterStockInfosByWhiteList();
                    }
                    SumEntrustAmountCalc();
                }
                else
                {
                    // Non-day-trade baskets show the stored rows directly. Edits change the cached
                    // list, and no whitelist is applied.
                    StockInfos = new ObservableCollection<AlgoStockInfo>(stocks);
                }
            }
            StockInfosIsIdle = true;
        }
        #endregion

        #region NotifyTask

		/// <summary>
		/// Loads the saved baskets for this GroupId and account into _basketStockList, in the same
		/// form BasketSet builds. It then selects the first basket, which is "当前" in modify mode.
		/// </summary>
		private async void BasketInit()
        {
            //策略模板保存的股篮定义
            _basketStockList = new Dictionary<string, List<AlgoStockInfo>>();
            //选择股篮时的信息
            ObservableCollection<AlgoBasketInfo> basketInfos = new ObservableCollection<AlgoBasketInfo>();

            if (!IsAdd)
            {
                //当存在“当前”的时候，单独插入标的
                _basketStockList.Add("当前", _readyDic.Values.ToList());
                AlgoBasketInfo basketInfoTemp = new AlgoBasketInfo() { BasketKey = "当前", BasketName = "当前" };
                basketInfos.Add(basketInfoTemp);
            }

            string name = "";
            if (GroupId == 201) name = string.Format("AlgoBasketStockList_Advance_{0}", SecuUser.FundAccount);
            else if (GroupId == 202) name = string.Format("AlgoBasketStockList_Original_{0}", SecuUser.FundAccount);
            // The loaded dictionary is copied before use, and a null result leaves only "当前"
            // (modify mode) or no baskets at all.
            Dictionary<AlgoBasketInfo, ObservableCollection<AlgoStockInfo>> result = DataHelper.LoadUserToolJsonData<Dictionary<AlgoBasketInfo, ObservableCollection<AlgoStockInfo>>>(name, false, TypeNameHandling.None);
            if (result != null)
            {
                Dictionary<AlgoBasketInfo, ObservableCollection<AlgoStockInfo>> basketStocks = new Dictionary<AlgoBasketInfo, ObservableCollection<AlgoStockInfo>>(result);

                // Positions are needed for each stock's EnableAmount. When they are already
                // cached, this await completes without yielding.
                await InitJson();
                foreach (KeyValuePair<AlgoBasketInfo, ObservableCollection<AlgoStockInfo>> item in basketStocks)
                {
                    string key = item.Key.BasketKey;
                    basketInfos.Add(item.Key);

                    //保存股篮信息
                    List<AlgoStockInfo> stockList = new List<AlgoStockInfo>();
                    var posDic = _positionInfos.ToDictionary(t => t.StockCode, t => t);
                    foreach (AlgoStockInfo _stock in item.Value)
                    {
                        int enableAmount = 0;
                        PositionQryResponse posItem;
                        if (posDic.TryGetValue(_stock.StockCode, out posItem))
                        {
                            enableAmount = posItem.EnableAmount;
                        }
                        AlgoStockInfo stock = new AlgoStockInfo()
                        {
                            StockCode = _stock.StockCode,
                            StockName = _stock.StockName,
                            ExchangeType = _stock.ExchangeType,
                            EntrustBS = _stock.BasketEntrustBsInfo.EntrustBS,
                            EntrustAmount = _stock.EntrustAmount,
                            EnableAmount = enableAmount
                        };
                        stockList.Add(stock);
                    }
                    if (!_basketStockList.ContainsKey(key))
                    {
                        _basketStockList.Add(key, stockList);
                    }
                }
            }

            BasketInfos = Ex.GoObservableCollection(basketInfos.Select(e => new AlgoBasketInfo() { BasketKey = e.BasketKey, BasketName = e.BasketName }));
            BasketInfo = BasketInfos.FirstOrDefault();
        }
        #endregion

        /// <summary>
        /// Called once from OnOpened. AlogType is trimmed before it is compared with the constant,
        /// and entries with an empty type are skipped.
        /// </summary>
        private void InitAlgoConfig()
        {
            _isJinNAStrategy = Bribebex.Core.ObjectHelper.CastTo<bool>(Global.SystemConfig.GetItem(SystemConfigKeys.AlgoJinNAStrategy).Value, false);
            foreach (var item in Service.AlgoConfigInfo.DayTradeStrategyDic)
            {
                if (!string.IsNullOrEmpty(item.Value.AlogType) && item.Value.AlogType.Trim().Equals(Dictionarys.StrategyAlogType_JinNA))
                {
                    _jinNADayTradeStrategyList.Add(item.Key);
                }
            }
            TipInfo = string.Format("(单笔最小点差调仓金额{0}万元，小于该金额的调仓只在系统记录，分批成交时不进行调仓)", Service.AlgoConfigInfo.AdviceStockEntrustAmount);
            // AuthBalancePercent is also the multiplier SetAdviceAuthBalance applies to market
            // value.
            SuggestAuthBalanceDescription = string.Format("(校验方法:方案（客户）账户号在委托时间内无效委托总金额+市值大于方案止盈平仓成交后（客户资产/方案资产）账户号市值*系统配置值{0}时，不允许下单)", Service.AlgoConfigInfo.AuthBalancePercent.ToString("P1"));
        }

		/// <summary>
		/// Fetches the user's strategies and keeps those matching GroupId: 201 keeps day-trade
		/// strategies only, 202 keeps the rest, and any other id keeps none. Only providers that
		/// still have strategies are listed, and one is then selected, which starts the cascade.
		/// </summary>
		private void RefreshStrategyProviders()
        {
            QueryStrategyInfoResponse response = Service.GetStrategyInfo(SecuUser);
            if (response == null)
            {
                return;
            }

            // 按策略来源分组
            _providerStrategies.Clear();
            List<AlgoStrategyInfo> strategyInfoTemp = new List<AlgoStrategyInfo>();
            if (GroupId == 201)
            {
                strategyInfoTemp = response.StrategyInfos.Where(p => Service.AlgoConfigInfo.DayTradeStrategyList.Contains(p.StrategyId)).ToList();
            }
            else if (GroupId == 202)
            {
                strategyInfoTemp = response.StrategyInfos.Where(p => !Service.AlgoConfigInfo.DayTradeStrategyList.Contains(p.StrategyId)).ToList();
            }
            // Groups the kept strategies by provider so that each provider's list is ready when it
            // is selected.
            foreach (IGrouping<int, AlgoStrategyInfo> group in strategyInfoTemp.GroupBy(p => p.StrategyProviderId))
            {
                _providerStrategies.Add(group.Key, group.ToList());
            }

            IEnumerable<AlgoStrategyProvider> strategyProvider = response.StrategyProviders.Where(p => _providerStrategies.Keys.Contains(p.StrategyProviderId));
            StrategyProviders = new ObservableCollection<AlgoStrategyProvider>(strategyProvider);
            if (IsAdd)
            {
                if (StrategyProviders.Count > 0)
                {
                    SelectedStrategyProvider = StrategyProviders[0];
                    SelectedStrategyProviderChanged();
                }
            }
            else
            {
                // In modify mode the edited scheme's provider is selected even when it is missing,
                // which gives null. SelectedStrategyProviderChanged then does nothing.
                SelectedStrategyProvider = StrategyProviders.FirstOrDefault(p => p.StrategyProviderId == _schemeInfo.StrategyProviderId);
                SelectedStrategyProviderChanged();
            }
        }

		/// <summary>
		/// Clears the list and, when the provider has strategies, replaces it with a new collection
		/// over the cached list.
		/// </summary>
		private void ShowStrategyInfoList(AlgoStrategyProvider provider)
        {
            StrategyInfos.Clear();
            if (_providerStrategies.ContainsKey(provider.StrategyProviderId))
            {
                StrategyInfos = new ObservableCollection<AlgoStrategyInfo>(_providerStrategies[provider.StrategyProviderId]);
            }
        }

		/// <summary>
		/// Shows the strategy's parameters from cache, or from the server on first use. It then
		/// derives EnableAuthBalance, fills defaults, loads the enable balance and, in modify mode,
		/// restores the scheme's saved values.
		/// </summary>
		private async Task ShowStrategyParameters(AlgoStrategyInfo strategyInfo)
        {
            StrategyParameters.Clear();


            if (_strategyParams.ContainsKey(strategyInfo.StrategyId))
            {
                StrategyParameters = new ObservableCollection<QueryStrategyParameterResponse>(_strategyParams[strategyInfo.StrategyId]);
            }
            else
            {
                Reply<QueryStrategyParameterResponse> response = await server_QueryStrategyParameters(strategyInfo.AlgoSceneCode, strategyInfo.StrategyProviderId, strategyInfo.StrategyId);

                if (response.HasError)
                {
                    MessageBox.Error(response.ErrorInfo, "错误");
                }
                else
                {
                    // Parameters are sorted by DisplayOrder and numbered from 0. DisplayOrder
                    // values 3, 1 and 2 receive Index 2, 0 and 1.
                    int i = 0;
                    List<QueryStrategyParameterResponse> p = response.Result.OrderBy(x => x.DisplayOrder).ToList();
                    foreach (QueryStrategyParameterResponse item in p)
                    {
                        item.Index = i++;
                    }
                    // TryAdd keeps the first list cached for an id. If another load cached one
                    // meanwhile, this view shows its own list while the cache holds the other.
                    _strategyParams.TryAdd(strategyInfo.StrategyId, p);
                    StrategyParameters = new ObservableCollection<QueryStrategyParameterResponse>(p);
                }


            }

            // Balance checks apply only to day-trade strategies with at least one limit parameter
            // that is both visible and editable.
            EnableAuthBalance = IsDayTradeStrategy && StrategyParameters.FirstOrDefault(d => _limitParamNames.Contains(d.ParamName) && d.VisibleFlag && d.EditorFlag) != null;
            var entrustTimeParam = StrategyParameters.FirstOrDefault(m => m.ParamName.Equals("委托时间"));
            // Only a parameter with no default is prefilled. The value is a time in HHmmss form,
            // so 14:05:09 gives "140509".
            if (entrustTimeParam != null && string.IsNullOrEmpty(entrustTimeParam.DefaultValue))
            {
                if (_isCalculate)
                {
                    entrustTimeParam.Value = DateTime.Now.ToString("HHmmss");
                }
                else
                {
                    entrustTimeParam.Value = DateTime.Now.AddYears(1).ToString("HHmmss");
                }
            }
            // Writes the current enable balance into the upper-limit parameter. In modify mode the
            // loop below then overwrites it with the saved value, except that _isJinNAStrategy
            // refreshes the balance again afterwards.
            await RefreshEnableBalance();
            if (!IsAdd)
            {
                foreach (var item in StrategyParameters)
                {
                    string strategyParamsName = item.ParamName;
                    // Extracts <Name>value</Name> from the saved parameter string. The name goes
                    // into the pattern escaped, and the greedy (.*) spans up to the last closing
                    // tag of that name on the line.
                    var escapedName = System.Text.RegularExpressions.Regex.Escape(strategyParamsName);
                    var strategyParams1 = new System.Text.RegularExpressions.Regex("<" + escapedName + ">(.*)</" + escapedName + ">", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    // A parameter with no tag in the saved string keeps its current value.
                    System.Text.RegularExpressions.Match m1 = strategyParams1.Match(_schemeInfo.AlgostrategyParams);
                    if (m1.Success)
                    {
                        // Removing both tags leaves the inner text, so <委托时间>093000</委托时间> becomes
                        // "093000".
                        item.Value = m1.Value.Replace(@"<" + strategyParamsName + @">", "").Replace(@"</" + strategyParamsName + @">", "");
                    }
                }
                if (_isJinNAStrategy)
                {
                    await RefreshEnableBalance();
                }
            }
        }

        /// <summary>
        /// Applies the select-all state to each row currently shown. Rows added later keep their
        /// own IsChecked.
        /// </summary>
        private void IsSelectedAllChanged()
        {
            foreach (AlgoStockInfo item in StockInfos)
            {
                item.IsChecked = IsSelectedAll;
            }
        }

        /// <summary>
        /// 根据持仓及已有算法单初始化日内交易标的
        /// </summary>
        private async Task InitDayTradeStockInfos()
        {
            // Builds one unchecked sell row per filtered position that survives ST exclusion, with
            // quantity equal to EnableAmount. It deducts quantities locked by running day-trade
            // sell schemes and, in modify mode, fills _readyDic with the edited scheme's rows.
            await InitJson();
            foreach (PositionQryResponse position in _positionInfos)
            {
                if (!_isExcludeST || !position.StockName.Contains("ST"))
                {
                    AlgoStockInfo info = new AlgoStockInfo()
                    {
                        StockCode = position.StockCode,
                        ExchangeType = position.ExchangeType,
                        StockName = position.StockName,
                        EntrustBS = '2',
                        EntrustAmount = position.EnableAmount,
                        EnableAmount = position.EnableAmount,
                        SchemeEnableAmount = position.EnableAmount,
                        IsChecked = false
                    };
                    // Quantity changes on a candidate rerun the suggested-balance calculation.
                    info.AmountChanged += SumEntrustAmountCalc;
                    _emanlorneVexInfo.Add(info);
                }
            }

            List<QuerySchemeInsInfoResponse> schemeInsInfos = Service.GetSchemeDetailList(SecuUser, 0L);
            if (schemeInsInfos != null)
            {
                // Only sell instructions of day-trade strategies count. They are grouped by code
                // and market, so each candidate gets one total.
                var groups = schemeInsInfos.Where(a => a.EntrustDirection == '2'.ToString() && Service.AlgoConfigInfo.DayTradeStrategyList.Contains(a.StrategyId)).ToList()
                    .GroupBy(i => new { i.ReportCode, i.MarketNo }).ToList();
                if (!_isJinNAStrategy)
                {
                    foreach (var group in groups)
                    {
                        AlgoStockInfo stockInfo = _emanlorneVexInfo.FirstOrDefault(i => i.StockCode == group.Key.ReportCode && i.ExchangeType == group.Key.MarketNo);
                        if (stockInfo != null)
                        {
                            // Locked quantity is InsAmount minus DealAmount over instructions not
                            // in an end status. For example, 5,000 held with running sells of
                            // 2,000 (500 dealt) and 1,000 (none dealt) locks 2,500 and leaves
                            // 2,500, never less than 0.
                            double lockedAmount = group.Sum(i => Dictionarys.AlgoSchemeOrderStatus_EndStatuss.Contains(i.AlgoStatus) ? 0d : i.InsAmount - i.DealAmount);
                            stockInfo.SchemeEnableAmount = Math.Max(0, stockInfo.SchemeEnableAmount - (int)lockedAmount);
                            stockInfo.EntrustAmount = stockInfo.SchemeEnableAmount;
                        }
                    }
                }
            }

            // In modify mode each stock of the edited scheme becomes a checked row with its
            // original quantity and price. Only the first detail row per code is used.
            if (!IsAdd)
            {
                if (schemeInsInfos != null)
                {
                    foreach (QuerySchemeInsInfoResponse item in schemeInsInfos.Where(a => _schemeInfo.SchemeCode.Equals(a.SchemeCode)).ToList())
                    {
                        if (!_readyDic.ContainsKey(item.ReportCode))
                        {
                            AlgoStockInfo stockInfo = _emanlorneVexInfo.FirstOrDefault(i => i.StockCode == item.ReportCode && i.ExchangeType == item.MarketNo);
                            if (stockInfo != null)
                            {
                                AlgoStockInfo stockClone = stockInfo.Clone(stockInfo);
                                stockClone.IsChecked = true;
                                stockClone.EntrustAmount = (int)item.InsAmount;
                                stockClone.EntrustPrice = item.InsPrice;
                                if (!_isJinNAStrategy && !Dictionarys.AlgoSchemeOrderStatus_EndStatuss.Contains(item.AlgoStatus))
                                {
                                    // The scheme's own unfinished quantity is added back, because
                                    // it was counted as locked above. Otherwise the user could not
                                    // keep the quantity already ordered.
                                    stockClone.SchemeEnableAmount += (int)(item.InsAmount - item.DealAmount);
                                }
                                _readyDic.Add(item.ReportCode, stockClone);
                            }
                            else
                            {
                                // A stock the account no longer holds still appears, with zero
                                // available quantity and its name read from a quote snapshot.
                                AlgoStockInfo info = new AlgoStockInfo()
                                {
                                    StockCode = item.ReportCode,
                                    ExchangeType = item.MarketNo,
                                    StockName = GetStockName(item.ReportCode, item.MarketNo),
                                    EntrustBS = '2',
                                    EntrustAmount = (int)item.InsAmount,
                                    EntrustPrice = item.InsPrice,
                                    EnableAmount = 0,
                                    SchemeEnableAmount = 0,
                                    IsChecked = true
                                };
                                info.AmountChanged += SumEntrustAmountCalc;
                                _readyDic.Add(item.ReportCode, info);
                            }
                        }
                    }
                }
                // The remaining candidates join _readyDic as they are, unchecked, so the "当前"
                // basket lists every position.
                foreach (AlgoStockInfo stock in _emanlorneVexInfo)
                {
                    if (!_readyDic.ContainsKey(stock.StockCode))
                    {
                        _readyDic.Add(stock.StockCode, stock);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the thread pool and is not awaited, so failures are not seen here.
        /// </summary>
        private void PreloadPositionInfos()
        {
            Task.Run(async () => await InitJson());
        }

		/// <summary>
		/// Loads positions once, querying them first if trade data is not initialised. It keeps
		/// stock types enabled in configuration and, unless the data center's exchange is empty,
		/// only that exchange. An empty result is retried on the next call.
		/// </summary>
		private async Task InitJson()
        {
            if (_positionInfos.Count == 0)
            {
                if (SecuUser.TradeData.TradeDataInitialized == false)
                {
                    await SecuUser.TradeData.QueryPositionInfo();
                }
                _positionInfos = SecuUser.TradeData.GetPositionInfos((PositionQryResponse e) =>
                {
                    return Service.AlgoConfigInfo.EnableStockType.Contains(e.StockType)
                 && (string.IsNullOrEmpty(Service.ExchangeType) || e.ExchangeType == Service.ExchangeType);

                });
            }

        }

        /// <summary>
        /// Fetches the selected strategy's stock whitelist unless whitelist mode is 0. A failure
        /// shows the error and clears IsExistWhiteList but keeps the old list.
        /// </summary>
        private async Task IsOpenCheckStockSuspendFlag()
        {
            if (_mode == 0)
            {
                return;
            }

            var res = await Service.QueryStrategyStockCodes(SecuUser, SelectedStrategyInfo.StrategyProviderId, SelectedStrategyInfo.StrategyId);
            if (res.HasError)
            {
                MessageBox.Error(res.ErrorInfo, "错误");
                IsExistWhiteList = false;
                return;
            }

            _whiteList = new List<QueryStrategyStockCodeResponse>(res.Result);
            IsExistWhiteList = res.Result.Count > 0;
        }

        /// <summary>
        /// Returns the quote snapshot's name, or an empty string when there is no snapshot.
        /// Exceptions are logged and give an empty name.
        /// </summary>
        private string GetStockName(string stockCode, string exchangeType)
        {
            string name = "";
            try
            {
                string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType);
                QuoteSnapshot snap = Bribebex.PTrade.Core.QuoteHelper.GetSnapshot(stockCode, marketCode, null);
                if (snap != null)
                {
                    name = snap.Name;
                }
            }
            catch (Exception e)
            {
                TORREBEX.WPF.Core.UcfContext.LogException(e, null);
            }
            return name;
        }

        /// <summary>
        /// 计算建议方案权益
        /// </summary>
        private void SumEntrustAmountCalc()
        {
            // Runs only when balance checks apply and the strategy has a lower-bound parameter. If
            // a run is already in progress, it only records that another run is needed.
            if (EnableAuthBalance)
            {
                QueryStrategyParameterResponse adviceParam = StrategyParameters.FirstOrDefault(m => m.ParamName.Equals("方案权益校验下限"));
                if (adviceParam == null)
                {
                    return;
                }
                if (_isQuerySnapshot)
                {
                    _needRecheckAuthBalance = true;
                    return;
                }
                _isQuerySnapshot = true;
                _isCheckingAuthBalance = true;
                CalcAdviceAuthBalance(adviceParam);
            }
        }

        /// <summary>
        /// Takes the checked rows at call time, then fetches missing previous closes on the thread
        /// pool. The continuation either reruns with fresh rows, when a change came in meanwhile,
        /// or writes the result and clears the pending flag.
        /// </summary>
        private void CalcAdviceAuthBalance(QueryStrategyParameterResponse adviceSchemeAuthBalance)
        {
            List<AlgoStockInfo> infos = StockInfos.Where(i => i.IsChecked).ToList();
            Task.Run(() =>
            {
                List<QuoteCode> codes = new List<QuoteCode>();
                foreach (AlgoStockInfo info in infos)
                {
                    // A PreClosePrice of 0 marks a row not yet priced. Rows already priced are not
                    // fetched again.
                    if (info.PreClosePrice == 0d)
                    {
                        string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(info.ExchangeType);
                        codes.Add(new QuoteCode() { ProdCode = info.StockCode, MarketCode = marketCode });
                    }
                }
                if (codes.Count > 0)
                {
                    Bribebex.PTrade.Core.QuoteHelper.GetSnapshotList(codes, snapshotList =>
                    {
                        foreach (AlgoStockInfo item in infos)
                        {
                            // Snapshots are matched back by code and by exchange converted from
                            // their market code.
                            QuoteSnapshot snap = snapshotList.FirstOrDefault(i => i.ProdCode == item.StockCode && MarketExchangeTypeHelper.MarketCodeToExchangeType(i.MarketCode) == item.ExchangeType);
                            if (snap != null)
                            {
                                item.PreClosePrice = (double)snap.PreClose;
                            }
                        }
                    }, null);
                }
                _isQuerySnapshot = false;
            }).ContinueWith(t =>
            {
                // _isCheckingAuthBalance stays set through the rerun, so OK remains blocked until
                // a final result is written.
                if (_needRecheckAuthBalance)
                {
                    _needRecheckAuthBalance = false;
                    CalcAdviceAuthBalance(adviceSchemeAuthBalance);
                    return;
                }
                SetAdviceAuthBalance(infos, adviceSchemeAuthBalance);
                _isCheckingAuthBalance = false;
            });
        }

        private void SetAdviceAuthBalance(List<AlgoStockInfo> infos, QueryStrategyParameterResponse adviceSchemeAuthBalance)
        {
            // The suggestion is previous-close value times AuthBalancePercent. For example, 1,000
            // at 10.5 plus 500 at 20 gives 20,500, and times 1.2 that is 24,600. With an enable
            // balance of 18,000 the smaller value, "18000", is written.
            double adviceBalance = infos.Sum(i => i.PreClosePrice * i.EntrustAmount) * Service.AlgoConfigInfo.AuthBalancePercent;
            double enableBalance = 0d;
            // With an exchange set, the RMB capital row of that exchange is used. Otherwise the
            // overall capital record is used, and a missing record counts as 0.
            if (!string.IsNullOrEmpty(Service.ExchangeType))
            {
                enableBalance = SecuUser.TradeData.CapitalInfos.FirstOrDefault(c => c.ExchangeType == Service.ExchangeType && c.MoneyType == Dictionarys.MoneyType_RMB)?.EnableBalance ?? 0d;
            }
            else
            {
                enableBalance = SecuUser.TradeData.CapitalInfo?.EnableBalance ?? 0d;
            }
            adviceSchemeAuthBalance.Value = Math.Min(adviceBalance, enableBalance).ToString();
            // The same suggestion is copied into the first limit parameter, so both bounds match
            // after each recalculation.
            QueryStrategyParameterResponse limitParam = StrategyParameters.FirstOrDefault(m => _limitParamNames.Contains(m.ParamName));
            if (limitParam != null)
            {
                limitParam.Value = adviceSchemeAuthBalance.Value;
            }
        }

        /// <summary>
        /// Sums SchemeAuthBalance only over schemes not in an end status, for the limit check in
        /// ConfirmOrder.
        /// </summary>
        private void GetAssetSchemeInfos()
        {
            schemeInfoList = Service.GetSchemeInfoList(SecuUser.FundAccount, SecuUser.AssetProp);
            if (schemeInfoList != null && schemeInfoList.Count() > 0)
            {
                usedAuthBalance = schemeInfoList.Where(p => !Dictionarys.AlgoSchemeOrderStatus_EndStatuss.Contains(p.SchemeStatus)).Sum(a => a.SchemeAuthBalance);
            }
        }

        /// <summary>
        /// 按白名单调整标的的比例和状态
        /// </summary>
        private void ShowStockInfoFilterByWhiteList()
        {
            // All marks are reset first, so a row that left the whitelist loses its old ratio and
            // status.
            ResetStockWhiteListStatus();
            if (_whiteList == null || _whiteList.Count < 1)
            {
                return;
            }
            foreach (var item in _whiteList)
            {
                ModifyStockRatioFilterByWhiteList(item);
            }
        }

        private void ResetStockWhiteListStatus()
        {
            if (StockInfos == null || StockInfos.Count < 1)
            {
                return;
            }
            foreach (var item in StockInfos)
            {
                if (item != null)
                {
                    item.Ratio = 0;
                    // ' ' marks a row not in the whitelist. Mode 1 removes such rows, and mode 2
                    // asks about them at OK.
                    item.Status = ' ';
                }
            }
        }

        /// <summary>
        /// 选择标的获取白名单回调 调整显示白名单信息
        /// </summary>
        /// <param name="item"></param>
        private void ModifyStockRatioFilterByWhiteList(QueryStrategyStockCodeResponse item)
        {
            // Whitelist entries match rows by code and exchange. Entries with no shown row are
            // ignored.
            AlgoStockInfo stockInfo = StockInfos.FirstOrDefault(p => item.StockCode.Equals(p.StockCode) && item.MarketNo.Equals(p.ExchangeType));
            if (stockInfo != null)
            {
                stockInfo.Ratio = item.Ratio;
                stockInfo.Status = item.Status;
            }
        }

        /// <summary>
        /// 按白名单过滤标的
        /// </summary>
        private void FilterStockInfosByWhiteList()
        {
            ShowStockInfoFilterByWhiteList();

            // In mode 1 only rows with Status '1' remain. Three rows with statuses '1', ' ' and
            // '0' leave one.
            if (_mode == 1)
            {
                List<AlgoStockInfo> modList = StockInfos.Where(p => p.Status == '1').ToList();
                StockInfos = new ObservableCollection<AlgoStockInfo>(modList);
            }
        }

        /// <summary>
        /// Queries capital and writes the enable balance into the upper-limit parameter. It writes
        /// null when no capital record exists, and does nothing when the parameter is missing.
        /// </summary>
        private async Task RefreshEnableBalance()
        {
            QueryStrategyParameterResponse item = StrategyParameters.FirstOrDefault(m => m.ParamName.Equals("方案权益校验上限"));
            if (item == null)
            {
                return;
            }
            await SecuUser.TradeData.QueryCapitalInfo();
            item.Value = SecuUser.TradeData.CapitalInfo?.EnableBalance.ToString();
        }

        #region webapi
		/// <summary>
		/// Builds one scheme stock per row with the row's direction, quantity and price. Day-trade
		/// strategies also get a mirror entry in the opposite direction, so a sell of 1,000 sends a
		/// sell of 1,000 and a buy of 1,000.
		/// </summary>
		private async Task<Reply> SchemeOrder(List<AlgoStockInfo> stockInfos, Dictionary<string, string> strategyParams)
        {
            List<AlgoSchemeStock> stockTargetInfoList = new List<AlgoSchemeStock>();
            foreach (var item in stockInfos)
            {
                stockTargetInfoList.Add(new AlgoSchemeStock()
                {
                    ReportCode = item.StockCode,
                    MarketNo = item.ExchangeType,
                    EntrustDirection = item.EntrustBS.ToString(),
                    StockTargetType = '2',
                    InsAmount = item.EntrustAmount,
                    InsPrice = item.EntrustPrice,
                    BusinClass = '1'
                });

                if (IsDayTradeStrategy)
                {
                    // 日内交易创建 反向股票
                    stockTargetInfoList.Add(new AlgoSchemeStock()
                    {
                        ReportCode = item.StockCode,
                        MarketNo = item.ExchangeType,
                        EntrustDirection = (item.EntrustBS == '1' ? '2' : '1').ToString(),
                        StockTargetType = '2',
                        InsAmount = item.EntrustAmount,
                        InsPrice = item.EntrustPrice,
                        BusinClass = '1'
                    });
                }
            }

            // For this strategy type a stock-count parameter is added unless present. It counts
            // rows, not entries, and it is added to the caller's dictionary.
            if(IsDayTradeJinNaStrategy && !strategyParams.ContainsKey("金娜股票数"))
            {
                strategyParams.Add("金娜股票数", stockInfos.Count.ToString());
            }
            SchemeOrderRequest request = new SchemeOrderRequest(SecuUser)
            {
                ExchangeType = Service.ExchangeType,
                StrategyId = SelectedStrategyInfo.StrategyId,
                StrategyParams = strategyParams,
                SchemeStocks = stockTargetInfoList
            };
            // The operation-station value is built the same way for every request sent from this
            // view.
            request.OpStation = Bribebex.PTrade.Core.TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser);
            // SecuUser.Api is cast to PTradeApi, which provides the scheme calls.
            Reply response = await ((PTradeApi)SecuUser.Api).SchemeOrder(request);
            return response;
        }

		/// <summary>
		/// Builds the same stock entries as SchemeOrder, including the day-trade mirror, without
		/// the stock-count parameter. It targets the edited scheme by SchemeCode and OriginNo.
		/// </summary>
		private async Task<Reply<SchemeOrderResponse>> SchemeModify(List<AlgoStockInfo> stockInfos, Dictionary<string, string> strategyParams)
        {
            List<AlgoSchemeStock> stockTargetInfoList = new List<AlgoSchemeStock>();
            foreach (var item in stockInfos)
            {
                stockTargetInfoList.Add(new AlgoSchemeStock()
                {
                    ReportCode = item.StockCode,
                    MarketNo = item.ExchangeType,
                    EntrustDirection = item.EntrustBS.ToString(),
                    StockTargetType = '2',
                    InsAmount = item.EntrustAmount,
                    InsPrice = item.EntrustPrice,
                    BusinClass = '1'
                });
                if (IsDayTradeStrategy)
                {
                    // 日内交易创建 反向股票
                    stockTargetInfoList.Add(new AlgoSchemeStock()
                    {
                        ReportCode = item.StockCode,
                        MarketNo = item.ExchangeType,
                        EntrustDirection = (item.EntrustBS == '1' ? '2' : '1').ToString(),
                        StockTargetType = '2',
                        InsAmount = item.EntrustAmount,
                        InsPrice = item.EntrustPrice,
                        BusinClass = '1'
                    });
                }
            }

            SchemeUpdateRequest request = new SchemeUpdateRequest(SecuUser)
            {
                ExchangeType = Service.ExchangeType,
                SchemeCode = _schemeInfo.SchemeCode,
                StrategyParams = strategyParams,
                SchemeStocks = stockTargetInfoList,
                OriginNo = _schemeInfo.OriginNo
            };
            request.OpStation = Bribebex.PTrade.Core.TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser);
            Reply<SchemeOrderResponse> response = await ((PTradeApi)SecuUser.Api).SchemeUpdate(request);

            return response;
        }

		/// <summary>
		/// Requests one strategy's parameter definitions by scene code, provider and strategy id,
		/// for the data center's exchange.
		/// </summary>
		private async Task<Reply<QueryStrategyParameterResponse>> server_QueryStrategyParameters(string algoSceneCode, int strategyProviderId, int strategyId)
        {
            QueryStrategyParameterRequest request = new QueryStrategyParameterRequest(SecuUser);
            request.OpStation = Bribebex.PTrade.Core.TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser);
            request.ExchangeType = Service.ExchangeType;
            request.AlgoSceneCode = algoSceneCode;
            request.StrategyProviderId = strategyProviderId;
            request.StrategyId = strategyId;
            Reply<QueryStrategyParameterResponse> response = await ((PTradeApi)SecuUser.Api).QueryStrategyParameters(request);
            return response;
        }
		#endregion
		#endregion
	}
}
