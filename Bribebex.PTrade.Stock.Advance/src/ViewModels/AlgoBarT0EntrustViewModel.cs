/*
 * A view model for creating a day-trade (T+0) algorithm scheme on the current account, or updating
 * one. It builds one row per held stock, showing how much of that stock is still free. When the
 * view opens, it reads configuration and loads the strategies in the configured day-trade list,
 * grouped by provider. It also loads positions and running scheme instructions to fill in the
 * rows. Choosing a provider, then a strategy, loads that strategy's parameter list, and a
 * suggested authorization amount is then computed in the background. OKCommand checks the checked
 * rows and sends either a new scheme order or an update. IsAdd and currentScheme decide whether
 * rows come from the plain position list (addedAlgoStockInfos) or the edited scheme's list
 * (stockInfoDic).
 */
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// MEF creates a new instance for each import, exported under the contract name
    /// "AlgoBarT0EntrustViewModel" as an IScreen.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("AlgoBarT0EntrustViewModel", typeof(IScreen))]
    public class AlgoBarT0EntrustViewModel : Plugin
    {
        /// <summary>
        /// Strategies keyed by provider id, holding only those whose id is in DayTradeStrategyList.
        /// LoadStrategyInfosAsync clears and rebuilds it, and LoadStrategyInfosByProvider reads
        /// from it.
        /// </summary>
        private Dictionary<int, List<AlgoStrategyInfo>> sDic;
        /// <summary>
        /// Parameter lists cached by strategy id. Entries are only ever added here, so later
        /// selections of a strategy reuse the same objects, including values typed earlier.
        /// </summary>
        private Dictionary<int, List<QueryStrategyParameterResponse>> paramDicByStrategyId;
        /// <summary>
        /// The latest scheme list from RefreshSchemeInfosAsync. The singleton check in OKCommand
        /// reads it.
        /// </summary>
        List<QuerySchemeInfoResponse> requestSchemeInfos;

        /// <summary>
        /// 指定算法类型的日内T+0策略编号
        /// </summary>
        private List<int> jinNaIds;

        /// <summary>
        /// Rows built from positions, with no scheme selected. StockInfos shows these in add mode.
        /// </summary>
        private List<AlgoStockInfo> addedAlgoStockInfos;

        /// <summary>
        /// 运行中方案已占用的授权金额
        /// </summary>
        private double usedAuthBalance;

        /// <summary>
        /// The scheme being edited, set by EditScheme. Until then it is an empty instance, and it
        /// is only read when IsAdd is false.
        /// </summary>
        private QuerySchemeInfoResponse currentScheme;

        /// <summary>
        /// Rows for edit mode, keyed by stock code alone. The edited scheme's stocks come first,
        /// then every other position row whose code is not yet present.
        /// </summary>
        private Dictionary<string, AlgoStockInfo> stockInfoDic;

        /// <summary>
        /// The unfiltered copy of the current rows. FilterStockInfos always starts from this, so
        /// StockInfos can be narrowed and widened again.
        /// </summary>
        private List<AlgoStockInfo> origlorneVexInfos;

        /// <summary>
        /// Positions for the current account, filtered by EnableStockType and by
        /// Service.ExchangeType when that is set.
        /// </summary>
        private ObservableCollection<PositionQryResponse> positionInfos;

        /// <summary>
        /// True while a CalculateAuthBalance run is in progress. UpdateAuthBalance then only
        /// records that another run is needed.
        /// </summary>
        private bool isCalculatingAuthBalance;

        /// <summary>
        /// Set when a suggestion run starts and cleared when its result is written. While it is
        /// set, OKCommand refuses to save.
        /// </summary>
        private bool isAuthBalancePending;

        /// <summary>
        /// Records that an amount changed during a run. The continuation then starts a new run
        /// instead of writing the stale result.
        /// </summary>
        private bool isAuthBalanceRecalcRequested;

        /// <summary>
        /// When true, amounts held by running instructions are not subtracted from each row's
        /// SchemeEnableAmount. The balance check in OKCommand also uses the full usable balance.
        /// </summary>
        private bool ignoreSchemeOccupation;

        /// <summary>
        /// Chooses the default for the date parameter in LoadStrategyParametersAsync: today when
        /// true, one year ahead when false.
        /// </summary>
        private bool isAdvanceAlgoNeedAuth;

        #region 属性

        public AlgoBarService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }

        public ObservableCollection<AlgoStrategyProvider> StrategyProviders
        {
            get { return GetValue(() => StrategyProviders); }
            set { SetValue(() => StrategyProviders, value); }
        }

        public AlgoStrategyProvider SelectedStrategyProvider
        {
            get { return GetValue(() => SelectedStrategyProvider); }
            set { SetValue(() => SelectedStrategyProvider, value); }
        }

        public ObservableCollection<AlgoStrategyInfo> StrategyInfos
        {
            get { return GetValue(() => StrategyInfos); }
            set { SetValue(() => StrategyInfos, value); }
        }

        public AlgoStrategyInfo SelectedStrategyInfo
        {
            get { return GetValue(() => SelectedStrategyInfo); }
            set { SetValue(() => SelectedStrategyInfo, value); }
        }

        public ObservableCollection<QueryStrategyParameterResponse> StrategyParameters
        {
            get { return GetValue(() => StrategyParameters); }
            set { SetValue(() => StrategyParameters, value); }
        }

        /// <summary>
        /// 授权金额参数名称
        /// </summary>
        string[] payWayParamNames = new string[] { "paywayParam", "paywayListStr" };

        /// <summary>
        /// A new list is built on every read. Its Value entries '1' and '2' are the two direction
        /// codes that PlaceSchemeOrderAsync uses to derive the opposite leg.
        /// </summary>
        public List<object> EntrustBSList
        {
            get
            {
                return new List<object>()
                                {
                                    new { Value = '1', Text = "买入" },
                                    new { Value = '2', Text = "卖出" },
                                };
            }
        }

        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        public bool IsDayTradeStrategy
        {
            get { return GetValue(() => IsDayTradeStrategy); }
            set { SetValue(() => IsDayTradeStrategy, value); }
        }

        public bool IsDayTradeJinNaStrategy
        {
            get { return GetValue(() => IsDayTradeJinNaStrategy); }
            set { SetValue(() => IsDayTradeJinNaStrategy, value); }
        }

        /// <summary>
        /// 是否全选
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            // The callback copies the new value to every row currently in StockInfos. Rows hidden
            // by the zero filters keep their own IsChecked.
            set { SetValue(() => IsSelectedAll, value, () =>
            {
                foreach (var item in StockInfos)
                {
                    item.IsChecked = IsSelectedAll;
                }
            }); }
        }

        public ObservableCollection<AlgoStockInfo> StockInfos
        {
            get { return GetValue(() => StockInfos); }
            set { SetValue(() => StockInfos, value); }
        }

        /// <summary>
        /// 是否启用授权金额
        /// </summary>
        public bool EnableAuthBalance
        {
            // Set by LoadStrategyParametersAsync. It gates both the suggestion logic in
            // UpdateAuthBalance and the balance checks in OKCommand.
            get { return GetValue(() => EnableAuthBalance); }
            set { SetValue(() => EnableAuthBalance, value); }
        }

        /// <summary>
        /// 批量下单数量
        /// </summary>
        public int BatchEntrustAmount
        {
            // In quantity mode this is a share count. In ratio mode ApplyCommand reads it as a
            // percentage, so 30 means 30 percent.
            get { return GetValue(() => BatchEntrustAmount); }
            set { SetValue(() => BatchEntrustAmount, value); }
        }

        public List<object> AmountTypes
        {
            get
            {
                return new List<object>()
                                {
                                    new { Value = 0, Text ="数量"},
                                    new { Value = 1, Text = "比例"},
                                };
            }
        }

        /// <summary>
        /// 数量类型;0-数量；1-比例
        /// </summary>
        public int AmountType
        {
            // Only 0 and 1, matching AmountTypes, are acted on by ApplyCommand. Any other value
            // leaves the amounts unchanged.
            get { return GetValue(() => AmountType); }
            set { SetValue(() => AmountType, value); }
        }

        /// <summary>
        /// 判断方案状态是添加还是修改
        /// </summary>
        public bool IsAdd
        {
            // Switches the rows, strategy choice and request between a new scheme (true) and
            // editing currentScheme (false). A successful update and CancelCommand both set it
            // back to true.
            get { return GetValue(() => IsAdd); }
            set { SetValue(() => IsAdd, value); }
        }

        /// <summary>
        /// 是否显示信用账户登录
        /// </summary>
        public bool IsShowCreditLogined
        {
            get { return GetValue(() => IsShowCreditLogined); }
            set { SetValue(() => IsShowCreditLogined, value); }
        }

        /// <summary>
        /// 是否非零持仓
        /// </summary>
        public bool IsExceptZeroPosition
        {
            get { return GetValue(() => IsExceptZeroPosition); }
            // Both filter toggles rebuild StockInfos from origlorneVexInfos through
            // FilterStockInfos, so the two filters combine.
            set { SetValue(() => IsExceptZeroPosition, value, () =>
            {
                FilterStockInfos();

            }); }
        }

        /// <summary>
        /// 是否非零策略
        /// </summary>
        public bool IsExceptZeroStrategy
        {
            get { return GetValue(() => IsExceptZeroStrategy); }
            set
            {
                SetValue(() => IsExceptZeroStrategy, value, () =>
                {
                    FilterStockInfos();

                });
            }
        }

        /// <summary>
        /// 选中的验证账户
        /// </summary>
        public int AccountChecked
        {
            get { return GetValue(() => AccountChecked); }
            // Switching account resets to add mode and clears the filters and select-all. It then
            // reloads strategies and rows for the new account. Publishing AlgoDataInitMessage
            // before and after lets other views follow the busy state.
            set { SetValue(() => AccountChecked, value, async () =>
            {
                this.IsIdle = false;
                EventAggregator.GetEvent<PubSubEvent<AlgoDataInitMessage>>().Publish(new AlgoDataInitMessage { IsIdle = IsIdle });

                if (!this.IsAdd)
                    this.IsAdd = true;

                this.IsExceptZeroPosition = false;
                this.IsExceptZeroStrategy = false;
                this.IsSelectedAll = false;

                // Only 0 and 1 switch the service's account side. Any other value reloads data for
                // whatever account is already current.
                if (AccountChecked == 0)
                    AlgoBarServiceHelper.HandleAccountChanged(UserType.Secu);
                else if (AccountChecked == 1)
                    AlgoBarServiceHelper.HandleAccountChanged(UserType.Credit);

                // Strategies are reloaded before positions, so StrategyProviders reflects the new
                // account when the first provider is chosen below.
                await this.LoadStrategyInfosAsync();

                EventAggregator.GetEvent<PubSubEvent<AlgoAccountChangedMessage>>().Publish(new AlgoAccountChangedMessage());

                await this.RefreshSchemeInsAndPositionsAsync();

                // Resetting the day-trade flags to false matters because
                // StrategyInfoChangedCommand only rebuilds the rows when a flag differs from the
                // new strategy's membership. Starting from false makes a day-trade strategy
                // rebuild them from the fresh data.
                this.SelectedStrategyProvider = null;
                this.SelectedStrategyInfo = null;
                this.IsDayTradeStrategy = false;
                this.IsDayTradeJinNaStrategy = false;

                if (this.StrategyProviders.Count > 0)
                    this.SelectedStrategyProvider = this.StrategyProviders[0];
                else
                {
                    // With no provider nothing would refill these lists, so rows and parameters
                    // from the previous account are cleared.
                    this.StockInfos.Clear();
                    this.origlorneVexInfos.Clear();
                    this.StrategyInfos.Clear();
                    this.StrategyParameters.Clear();
                }

                this.IsIdle = true;
                EventAggregator.GetEvent<PubSubEvent<AlgoDataInitMessage>>().Publish(new AlgoDataInitMessage { IsIdle = IsIdle });
            }); }
        }

        /// <summary>
        /// 日内T+0信用账户
        /// </summary>
        public string CreUserFundAccount
        {
            get { return GetValue(() => CreUserFundAccount); }
            set { SetValue(() => CreUserFundAccount, value); }
        }

        /// <summary>
        /// 是否隐藏日内T+0信用账户相关
        /// </summary>
        public bool IsAlgoT0HideCredit
        {
            get { return GetValue(() => IsAlgoT0HideCredit); }
            set { SetValue(() => IsAlgoT0HideCredit, value); }
        }

        /// <summary>
        /// 交易策略tip
        /// 单独标的数量上限
        /// </summary>
        public string TipInfo
        {
            get { return GetValue(() => TipInfo); }
            set { SetValue(() => TipInfo, value); }
        }

        #endregion
        #region 构造

        /// <summary>
        /// The collections are created here so the bound lists and the fields are never null before
        /// OnOpened loads data. EntrustBS starts at '1' and the view starts in add mode.
        /// </summary>
        public AlgoBarT0EntrustViewModel()
        {
            this.sDic = new Dictionary<int, List<AlgoStrategyInfo>>();
            this.paramDicByStrategyId = new Dictionary<int, List<QueryStrategyParameterResponse>>();
            this.jinNaIds = new List<int>();
            this.addedAlgoStockInfos = new List<AlgoStockInfo>();
            this.currentScheme = new QuerySchemeInfoResponse();
            this.stockInfoDic = new Dictionary<string, AlgoStockInfo>();
            this.origlorneVexInfos = new List<AlgoStockInfo>();
            this.positionInfos = new ObservableCollection<PositionQryResponse>();

            this.StrategyProviders = new ObservableCollection<AlgoStrategyProvider>();
            this.StrategyInfos = new ObservableCollection<AlgoStrategyInfo>();
            this.StrategyParameters = new ObservableCollection<QueryStrategyParameterResponse>();
            this.StockInfos = new ObservableCollection<AlgoStockInfo>();

            this.EntrustBS = '1';
            this.IsAdd = true;
        }

        #endregion

        #region 事件

        /// <summary>
        /// The order matters: Service must be set before InitConfig and the loads, because they
        /// read Service.AlgoConfigInfo, CurrUser and CurrApi. Subscribe runs last, so edit requests
        /// are only handled once the initial data is present.
        /// </summary>
        public override async void OnOpened()
        {
            base.OnOpened();
            this.IsIdle = false;

            // CastTo falls back to false when the configured value cannot be converted.
            this.isAdvanceAlgoNeedAuth = ObjectHelper.CastTo<bool>(this.Global.SystemConfig.GetItem("IsAdvanceAlgoNeedAuth").Value, false);

            EventAggregator.GetEvent<PubSubEvent<AlgoDataInitMessage>>().Publish(new AlgoDataInitMessage { IsIdle = IsIdle });
            // ServiceSwitch replaces Service whenever the helper switches instance. OnClosed
            // removes this handler again.
            this.Service = AlgoBarServiceHelper.Instance;
            AlgoBarServiceHelper.ServiceSwitch += OnServiceSwitch;
            // Assigning the account goes through the AccountChecked setter. That callback switches
            // to the securities side and runs its own reload.
            AccountChecked = 0;
            InitConfig();

            await this.LoadStrategyInfosAsync();

            await this.RefreshSchemeInsAndPositionsAsync();

            if (this.StrategyProviders.Count > 0)
                this.SelectedStrategyProvider = this.StrategyProviders[0];

            // When the setting hides credit items, the credit login state is not checked at all.
            IsAlgoT0HideCredit = SettingService.Read<bool>("IsThsAlgoT0HideCredit");
            if (!IsAlgoT0HideCredit)
            {
                var needCheckUserType = UserType.Credit;

                //优先判断是否需要检查信用账户登录
                var result = LoginHelper.CheckUser(needCheckUserType);
                // A non-None result from CheckUser means a credit user is still needed, so the
                // login prompt is shown. Otherwise the credit fund account is displayed.
                if (result != UserType.None)
                {
                    IsShowCreditLogined = true;
                }
                else
                {
                    this.IsShowCreditLogined = false;
                    this.CreUserFundAccount = CreUser.FundAccount;
                }
            }

            this.IsIdle = true;
            EventAggregator.GetEvent<PubSubEvent<AlgoDataInitMessage>>().Publish(new AlgoDataInitMessage { IsIdle = IsIdle });
            Subscribe();
        }

        /// <summary>
        /// Only the Service reference is replaced. Strategies, parameters and rows already loaded
        /// stay as they are until the next reload.
        /// </summary>
        private void OnServiceSwitch()
        {
            this.Service = AlgoBarServiceHelper.Instance;
        }

        /// <summary>
        /// Removes both handlers added in OnOpened and Subscribe, so a closed view no longer reacts
        /// to service switches or edit requests.
        /// </summary>
        public override void OnClosed()
        {
            base.OnClosed();
            AlgoBarServiceHelper.ServiceSwitch -= OnServiceSwitch;
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<AlgoSchemeModifyMessage>>().Unsubscribe(OnSchemeModify);
        }

        #endregion

        #region Command

        #region 修改策略提供商

        /// <summary>
        /// A new DelegateCommand is created on each read. Running it fills StrategyInfos for the
        /// selected provider.
        /// </summary>
        public ICommand StrategyProviderChangedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // A null provider happens while AccountChecked and EditScheme reset the
                    // selection, and it is ignored.
                    if (this.SelectedStrategyProvider == null)
                        return;
                    this.IsIdle = false;
                    LoadStrategyInfosByProvider(this.SelectedStrategyProvider);
                    this.IsIdle = true;

                    // In add mode the first strategy is chosen. In edit mode the scheme's own
                    // strategy is chosen, which gives null when that strategy is not among the
                    // provider's day-trade strategies.
                    if (this.StrategyInfos.Count > 0)
                    {
                        if (this.IsAdd)
                        {
                            this.SelectedStrategyInfo = this.StrategyInfos[0];
                        }
                        else
                        {
                            this.SelectedStrategyInfo = this.StrategyInfos.FirstOrDefault(a => a.StrategyId == this.currentScheme.StrategyId);
                        }
                    }
                });

            }
        }

        #endregion

        #region 修改交易策略

        /// <summary>
        /// 算法切换
        /// </summary>
        /// <returns></returns>
        public ICommand StrategyInfoChangedCommand
        {
            get
            {
                // Switching strategy may rebuild the rows, then loads the parameters and refreshes
                // the authorization suggestion. The suggestion runs after the parameters because
                // it looks up global_auth_balance in StrategyParameters and depends on
                // EnableAuthBalance, both set by LoadStrategyParametersAsync.
                return new DelegateCommand(async () =>
                {
                    if (this.SelectedStrategyInfo != null)
                    {
                        this.IsIdle = false;

                        // The flag is flipped only when membership changes. Moving between two
                        // day-trade strategies therefore keeps the current rows, with their checks
                        // and amounts.
                        if (this.Service.AlgoConfigInfo.DayTradeStrategyList.Contains(this.SelectedStrategyInfo.StrategyId) !=
                            this.IsDayTradeStrategy)
                        {
                            this.IsDayTradeStrategy = !this.IsDayTradeStrategy;
                            if (this.IsDayTradeStrategy)
                            {
                                // Rows come from the position list in add mode, or from the edited
                                // scheme's dictionary otherwise. A copy is saved as the unfiltered
                                // source for FilterStockInfos.
                                if (this.IsAdd)
                                {
                                    this.StockInfos = new ObservableCollection<AlgoStockInfo>(this.addedAlgoStockInfos);
                                    this.origlorneVexInfos = new List<AlgoStockInfo>(this.StockInfos.ToList());
                                }
                                else
                                {
                                    this.StockInfos = new ObservableCollection<AlgoStockInfo>(this.stockInfoDic.Values);
                                    this.origlorneVexInfos = new List<AlgoStockInfo>(this.StockInfos.ToList());
                                }
                            }
                            else
                            {
                                // A strategy outside the day-trade list shows no rows.
                                this.StockInfos.Clear();
                                this.origlorneVexInfos.Clear();
                            }
                        }

                        // The JinNa flag follows membership in jinNaIds. PlaceSchemeOrderAsync
                        // reads it to add the stock-count parameter.
                        if (jinNaIds.Contains(this.SelectedStrategyInfo.StrategyId) !=
                            this.IsDayTradeJinNaStrategy)
                        {
                            this.IsDayTradeJinNaStrategy = !this.IsDayTradeJinNaStrategy;
                        }

                        // Awaited before UpdateAuthBalance so the suggestion uses the parameter
                        // objects of the newly selected strategy.
                        await this.LoadStrategyParametersAsync(this.SelectedStrategyInfo);
                        this.UpdateAuthBalance();
                        this.IsIdle = true;
                    }
                });
            }
        }

        #endregion

        #region 日内T+0-保存

        /// <summary>
        /// Saves the checked rows. The input checks run first and return without changing IsIdle.
        /// Only after they pass does the command mark itself busy and send an add or an update.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    if (this.SelectedStrategyInfo == null)
                        return;

                    // Only checked rows are validated and sent. Unchecked rows are ignored even if
                    // they have amounts.
                    var checkedItems = this.StockInfos.Where(i => i.IsChecked).ToList();
                    if (checkedItems.Count == 0)
                    {
                        MessageBox.Info("请至少勾选一个标的", "提示");
                        return;
                    }

                    // Amounts must be whole lots. For example 1,200 passes, while 0 or 1,250 stops
                    // the save with a message.
                    if (checkedItems.Count(i => i.EntrustAmount == 0) > 0)
                    {
                        MessageBox.Info("存在下单数量为0的标的", "提示");
                        return;
                    }

                    if (checkedItems.Count(i => i.EntrustAmount % 100 != 0) > 0)
                    {
                        MessageBox.Info("下单数量必须为100整数倍", "提示");
                        return;
                    }

                    // A suggestion run is still in progress, so saving waits until
                    // SetAdviceAuthBalance has written its value.
                    if (this.isAuthBalancePending)
                    {
                        MessageBox.Info("策略显示持仓已超标，请检查文件导入？（超标部分为首单）", "提示");
                        return;
                    }

                    // Refreshed before the checks so usedAuthBalance includes schemes started
                    // elsewhere since the last load.
                    await this.RefreshSchemeInfosAsync();

                    var actionType = this.IsAdd ? "新增并启动" : "更新";

                    // The amount comes from the first parameter named in payWayParamNames. CastTo
                    // turns an unparsable value into 0, which the next check rejects.
                    if (this.EnableAuthBalance)
                    {
                        //授权金额
                        var authBalance = ObjectHelper.CastTo<double>(
                            this.StrategyParameters.FirstOrDefault(i => payWayParamNames.Contains(i.ParamName))
                                .Value, 0);

                        if (DoubleHelper.DoubleEquals(authBalance, 0))
                        {
                            MessageBox.Info("授权金额不能为0 ！", "提示");
                            return;
                        }

                        //资金不足提示
                        var enableBalance = this.StrategyParameters.FirstOrDefault(i => i.ParamName.Equals("global_auth_balance"))
                            ?.Value;
                        // When the amount is below global_auth_balance, the user must confirm
                        // before continuing. Any answer other than Yes cancels the save.
                        if (enableBalance != null && DoubleHelper.DoubleLessThan(authBalance, double.Parse(enableBalance)))
                        {
                            if (MessageBox.Confirm("当前可用资金充足，" + actionType + "？", "提示，此操作将会覆盖选中列表原有下单数量") !=
                                MessageBoxResult.Yes)
                                return;
                        }

                        //资金检查
                        var usableBalance = this.StrategyParameters.FirstOrDefault(i => i.ParamName.Equals("usable_balance"));
                        if (usableBalance != null)
                        {
                            // The amount must fit in usable_balance minus what running schemes
                            // already hold. For example, usable 1,000,000 and used 300,000 give
                            // 700,000, so an amount of 800,000 is rejected.
                            var checkBalance = double.Parse(usableBalance.Value) - this.usedAuthBalance;

                            // When scheme occupation is ignored, the full usable balance is the
                            // limit instead. In the example above, 800,000 would then pass against
                            // 1,000,000.
                            if (this.ignoreSchemeOccupation)
                                checkBalance = double.Parse(usableBalance.Value);

                            if (DoubleHelper.DoubleGreaterThan(authBalance, checkBalance))
                            {
                                MessageBox.Info("授权资金不足 ！", "提示");

                                return;
                            }
                        }
                    }

                    if (this.IsDayTradeStrategy)
                    {
                        // For day-trade strategies no row may ask for more than its
                        // SchemeEnableAmount, which is what is left after other running
                        // instructions.
                        if (checkedItems.Count(i => i.EntrustAmount > i.SchemeEnableAmount) > 0)
                        {
                            MessageBox.Info("策略显示持仓已超标 ", "提示");
                            return;
                        }
                    }

                    var strategyId = this.SelectedStrategyInfo.StrategyId;
                    // Only new schemes of a strategy configured as singleton are checked. A scheme
                    // counts as existing when its StrategyId matches and SchemeStopFlag is not
                    // '1'.
                    if (this.IsAdd && this.Service.AlgoConfigInfo.DayTradeStrategyDic.ContainsKey(strategyId))
                    {
                        var c = this.Service.AlgoConfigInfo.DayTradeStrategyDic[this.SelectedStrategyInfo.StrategyId];
                        if (c.IsSingleton)
                        {
                            await this.RefreshSchemeInfosAsync();
                            if (this.requestSchemeInfos != null && this.requestSchemeInfos.Count() > 0 && this.requestSchemeInfos.FirstOrDefault(
                                i => i.StrategyId == strategyId
                                    && i.SchemeStopFlag != '1') != null)
                            {
                                MessageBox.Info("当前策略已存在运行中的方案，请勿重复创建", "提示");
                                return;
                            }
                        }
                    }

                    this.IsIdle = false;

                    #region 请求参数值

                    // Parameter names must be distinct, because Dictionary.Add throws on a
                    // repeated key.
                    var requestParam = new Dictionary<string, string>();

                    foreach (var param in this.StrategyParameters)
                    {
                        requestParam.Add(param.ParamName, param.Value);
                    }

                    #endregion

                    if (this.IsAdd)
                    {
                        var reply = await this.PlaceSchemeOrderAsync(checkedItems, requestParam);
                        if (reply.HasError)
                        {
                            MessageBox.Error(reply.ErrorInfo, "提示");

                            this.IsIdle = true;
                            return;
                        }
                    }
                    else
                    {
                        var reply = await this.UpdateSchemeAsync(checkedItems, requestParam);
                        if (reply.HasError)
                        {
                            MessageBox.Error(reply.ErrorInfo, "提示");

                            this.IsIdle = true;
                            return;
                        }
                        else
                        {
                            // After a successful update the view returns to add mode. The edited
                            // scheme's rows stay on screen until the next refresh.
                            this.IsAdd = true;
                        }
                    }

                    // The local remaining amounts are reduced by what was just submitted, so a
                    // second save before refreshing is checked against what is left. Codes are
                    // matched together with the market.
                    foreach (var item in this.StockInfos)
                    {
                        var reqItem = checkedItems.FirstOrDefault(i => i.StockCode == item.StockCode && i.ExchangeType == item.ExchangeType);
                        if (reqItem != null)
                        {
                            item.SchemeEnableAmount -= reqItem.EntrustAmount;
                        }
                    }


                    this.IsIdle = true;

                });
            }
        }

        #endregion

        #region 日内T+0-取消

        /// <summary>
        /// Leaves edit mode only. Rows and parameters already shown are not reloaded.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    this.IsAdd = true;
                });
            }
        }

        #endregion

        #region 应用到所有勾选的标的列表

        /// <summary>
        /// Copies the batch amount onto every checked row after confirmation. Both modes round down
        /// to a multiple of 100 and never go below 0.
        /// </summary>
        public ICommand ApplyCommand
        {
            get
            {

                return new DelegateCommand(() =>
                {
                    var items = this.StockInfos.Where(i => i.IsChecked).ToList();
                    if (items.Count == 0)
                    {
                        MessageBox.Info("请先勾选列表数据。", "提示");
                        return;
                    }
                    if (MessageBox.Confirm("确定应用当前批量下单数量到选中的标的列表吗", "提示，此操作将会覆盖选中列表原有下单数量") == MessageBoxResult.Yes)
                    {

                        if (AmountType == 0)
                        {
                            foreach (var item in items)
                            {

                                if (item.IsChecked)
                                {
                                    // Integer division rounds to whole lots. For example 1,250
                                    // becomes 1,200, and -150 becomes -100, which is raised to 0.
                                    item.EntrustAmount =
                                        Math.Max((BatchEntrustAmount / 100) * 100, 0);
                                }
                            }
                        }
                        else
                            if (AmountType == 1)
                        {
                            // In ratio mode, day-trade strategies take the percentage of
                            // SchemeEnableAmount. Other strategies take it of EnableAmount.
                            if (this.IsDayTradeStrategy)
                            {
                                foreach (var item in items)
                                {
                                    if (item.IsChecked)
                                    {
                                        // For example, 30 with SchemeEnableAmount 1,550 gives 0.30
                                        // × 1,550 = 465. That is truncated to 465 and then rounded
                                        // down to 400.
                                        item.EntrustAmount =
                                            Math.Max((int) ((BatchEntrustAmount / 100.00) * item.SchemeEnableAmount) / 100 * 100, 0);
                                    }
                                }
                            }
                            else
                            {
                                foreach (var item in items)
                                {
                                    if (item.IsChecked)
                                    {
                                        item.EntrustAmount =
                                            Math.Max((int) ((BatchEntrustAmount / 100.00) * item.EnableAmount) / 100 * 100, 0);
                                    }
                                }
                            }
                        }
                    }
                });
            }
        }


        #endregion

        #region 拉起信用账户登录

        /// <summary>
        /// 拉起信用账户登录
        /// </summary>
        public ICommand CreditLoginCommand
        {
            get
            {
                // Acts only while the login prompt is shown. When CheckCreditLogin succeeds, the
                // prompt is hidden and the credit fund account is displayed.
                return new DelegateCommand(() =>
                {
                    if (IsShowCreditLogined)
                    {
                        if (!CheckCreditLogin())
                        {
                            IsShowCreditLogined = true;
                        }
                        else
                        {
                            this.IsShowCreditLogined = false;
                            this.CreUserFundAccount = CreUser.FundAccount;
                        }
                    }
                });
            }
        }

        #endregion

        #region 刷新方案信息、持仓

        /// <summary>
        /// Reloads positions and instructions and rebuilds the rows the same way a strategy switch
        /// does. It then reloads the scheme list so usedAuthBalance is current.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    this.IsIdle = false;
                    await this.RefreshSchemeInsAndPositionsAsync();

                    // With no strategy selected, the rows stay as they are, and only the cached
                    // lists and the scheme list are refreshed.
                    if (this.SelectedStrategyInfo != null)
                    {
                        if (this.IsDayTradeStrategy)
                        {
                            if (this.IsAdd)
                            {
                                this.StockInfos = new ObservableCollection<AlgoStockInfo>(this.addedAlgoStockInfos);
                                this.origlorneVexInfos = new List<AlgoStockInfo>(this.StockInfos.ToList());
                            }
                            else
                            {
                                this.StockInfos = new ObservableCollection<AlgoStockInfo>(this.stockInfoDic.Values);
                                this.origlorneVexInfos = new List<AlgoStockInfo>(this.StockInfos.ToList());
                            }
                        }
                        else
                        {
                            this.StockInfos.Clear();
                            this.origlorneVexInfos.Clear();
                        }
                    }

                    await this.RefreshSchemeInfosAsync();

                    this.IsIdle = true;
                });
            }
        }

        #endregion

        #endregion

        #region 私有方法

        /// <summary>
        /// Needs Service set. It reads the occupation flag, collects the ids of strategies whose
        /// trimmed AlogType matches the configured type into jinNaIds, and formats the tip with the
        /// advised per-stock amount.
        /// </summary>
        private void InitConfig()
        {
            // CastTo falls back to false, so the default is to subtract running instructions from
            // the remaining amounts.
            this.ignoreSchemeOccupation = ObjectHelper.CastTo<bool>(this.Global.SystemConfig.GetItem("<system-config-key>").Value, false);

            foreach (var item in this.Service.AlgoConfigInfo.DayTradeStrategyDic)
            {
                if (!string.IsNullOrEmpty(item.Value.AlogType) && item.Value.AlogType.Trim().Equals("<alog-type>"))
                {
                    this.jinNaIds.Add(item.Key);
                }
            }

            this.TipInfo = string.Format("<tip-format>", this.Service.AlgoConfigInfo.AdviceStockEntrustAmount);
        }

        /// <summary>
        /// Returns an empty name when there is no snapshot. A quote error is logged and also gives
        /// an empty name.
        /// </summary>
        private string GetStockNameByQuote(string stockCode, string exchangeType)
        {
            var result = "";
            try
            {
                var quoteMarketType = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType);
                var snapshot = QuoteHelper.GetSnapshot(stockCode, quoteMarketType);
                if (snapshot != null)
                {
                    result = snapshot.Name;
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// 处理开启T+0交易策略授权金额逻辑
        /// </summary>
        private void UpdateAuthBalance()
        {
            // Runs when a row's amount changes and after a strategy switch. It does nothing unless
            // authorization is enabled and the strategy has a global_auth_balance parameter.
            if (this.EnableAuthBalance)
            {
                var adviceSchemeAuthBalance =
                    this.StrategyParameters.FirstOrDefault(i => i.ParamName.Equals("global_auth_balance"));
                if (adviceSchemeAuthBalance == null)
                    return;
                // At most one calculation runs at a time. Changes during a run set one flag, so
                // several edits lead to just one extra run.
                if (this.isCalculatingAuthBalance)
                {
                    this.isAuthBalanceRecalcRequested = true;
                    return;
                }

                // Both flags are set before the run starts, so OKCommand is blocked from this
                // moment until the result is written.
                this.isCalculatingAuthBalance = true;
                this.isAuthBalancePending = true;

                this.CalculateAuthBalance(adviceSchemeAuthBalance);
            }
        }

        /// <summary>
        /// 获取缺失的昨收盘价后计算建议授权金额
        /// </summary>
        /// <param name="adviceSchemeAuthBalance"></param>
        private void CalculateAuthBalance(QueryStrategyParameterResponse adviceSchemeAuthBalance)
        {
            // The checked set is captured on the calling thread. Rows checked or unchecked later
            // are picked up only by a rerun.
            var infos = this.StockInfos.Where(i => i.IsChecked).ToList();

            // Fetching quotes runs off the UI thread. The continuation is scheduled on the
            // synchronization context current at this call, which is where the rows and parameters
            // are updated.
            Task.Run(() =>
            {
                var quoteCodes = new List<QuoteCode>();
                foreach (var info in infos)
                {
                    // Only rows without a previous close are queried. Rows that already have one
                    // keep it.
                    if (info.PreClosePrice == 0.0)
                    {
                        var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(info.ExchangeType);
                        quoteCodes.Add(new QuoteCode { ProdCode = info.StockCode, MarketCode = marketCode });
                    }
                }

                if (quoteCodes.Count > 0)
                {
                    // GetSnapshotList calls back before it returns, so the prices are set before
                    // the suggestion is computed.
                    QuoteHelper.GetSnapshotList(quoteCodes, snapshotList =>
                    {
                        foreach (var item in infos)
                        {
                            // Snapshots are matched on both code and market, so the same code on
                            // two exchanges gets the right price.
                            var snapshot = snapshotList.FirstOrDefault(i => i.ProdCode == item.StockCode
                                && MarketExchangeTypeHelper.MarketCodeToExchangeType(i.MarketCode) == item.ExchangeType);
                            if (snapshot != null)
                                item.PreClosePrice = (double)snapshot.PreClose;
                        }
                    });
                }
            }).ContinueWith(t =>
            {
                // A change arrived during this run, so the calculation restarts with a fresh
                // checked set. Both busy flags stay set, so OKCommand stays blocked. The
                // continuation has no options, so it also runs when the quote task faulted.
                if (this.isAuthBalanceRecalcRequested)
                {
                    this.isAuthBalanceRecalcRequested = false;
                    this.CalculateAuthBalance(adviceSchemeAuthBalance);
                    return;
                }

                // The flags are cleared around the write, so a later change starts a new run
                // instead of being queued.
                this.isCalculatingAuthBalance = false;
                this.SetAdviceAuthBalance(infos, adviceSchemeAuthBalance);
                this.isAuthBalancePending = false;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        ///  按持仓市值与可用资金设置建议授权金额
        /// </summary>
        /// <param name="adviceSchemeAuthBalance"></param>
        private void SetAdviceAuthBalance(List<AlgoStockInfo> infos, QueryStrategyParameterResponse adviceSchemeAuthBalance)
        {
            // The suggestion is the previous-close value of the checked amounts, scaled by
            // AuthBalancePercent. For example, 10.00×1,000 plus 5.00×2,000 is 20,000, and a
            // percent of 1.2 gives 24,000.
            var totalStockAmount = infos.Sum(i => i.PreClosePrice * i.EntrustAmount) * this.Service.AlgoConfigInfo.AuthBalancePercent;

            double enableBalance = 0.0;

            // AssetProp '0' reads SecuUser's capital, otherwise CreUser's. With an exchange type
            // set, the matching capital record of the configured money type is used. A missing
            // record counts as 0.
            if (this.Service.CurrUser.AssetProp == '0')
            {
                if (!string.IsNullOrEmpty(this.Service.ExchangeType))
                {
                    var cap = this.SecuUser.TradeData.CapitalInfos.FirstOrDefault(a => a.ExchangeType == this.Service.ExchangeType && a.MoneyType == "<money-type>");

                    enableBalance = cap?.EnableBalance ?? 0.0;
                }
                else
                {
                    enableBalance = this.SecuUser.TradeData.CapitalInfo?.EnableBalance ?? 0.0;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(this.Service.ExchangeType))
                {
                    var cap = this.CreUser.TradeData.CapitalInfos.FirstOrDefault(a => a.ExchangeType == this.Service.ExchangeType && a.MoneyType == "<money-type>");

                    enableBalance = cap?.EnableBalance ?? 0.0;
                }
                else
                {
                    enableBalance = this.CreUser.TradeData.CapitalInfo?.EnableBalance ?? 0.0;
                }

            }

            // The result is capped by available funds. For example, Min(24,000, 15,000) gives
            // 15,000, and missing funds give 0.
            adviceSchemeAuthBalance.Value = Math.Min(totalStockAmount, enableBalance).ToString();

            // The value is also copied into the editable authorization parameter, which is what
            // OKCommand checks and sends.
            var item = this.StrategyParameters.FirstOrDefault(a => payWayParamNames.Contains(a.ParamName));
            if (item != null)
                item.Value = adviceSchemeAuthBalance.Value;
        }

        #region 数据初始化

        /// <summary>
        /// On a query error, the message is shown and the previous usedAuthBalance and scheme list
        /// are kept.
        /// </summary>
        private async Task RefreshSchemeInfosAsync()
        {
            var req = await this.QuerySchemeInfosAsync();
            if (req.HasError)
            {
                MessageBox.Error(req.ErrorInfo, "提示");
                return;
            }

            // Sums SchemeAuthBalance over schemes whose status is not '3', '4' or '5'. OKCommand
            // subtracts this from usable_balance.
            usedAuthBalance = req.Result.Where(i => !(new[] { '3', '4', '5' }).Contains(i.SchemeStatus))
                .Sum(a => a.SchemeAuthBalance);

            requestSchemeInfos = new List<QuerySchemeInfoResponse>(req.Result);
        }

        /// <summary>
        /// Always queries through AlgoBarServiceHelper.Instance. On error the earlier providers and
        /// groups stay.
        /// </summary>
        private async Task LoadStrategyInfosAsync()
        {
            var strategyInfoReply = await AlgoBarServiceHelper.Instance.RefreshStrategyInfos();

            if (strategyInfoReply.HasError)
            {
                MessageBox.Error(strategyInfoReply.ErrorInfo, "提示");
            }
            else
            {
                //处理算法策略
                sDic.Clear();

                // Only strategies in the configured day-trade list are kept, grouped by provider
                // id.
                foreach (var group in strategyInfoReply.Response.StrategyInfos.Where(
                    i => this.Service.AlgoConfigInfo.DayTradeStrategyList.Contains(i.StrategyId)
                    ).GroupBy(i => i.StrategyProviderId))
                {
                    sDic.Add(group.Key, group.ToList());
                }

                // Providers without any kept strategy are dropped, so every listed provider has at
                // least one strategy in sDic.
                var pers = strategyInfoReply.Response.StrategyProviders.Where(
                    a => sDic.Keys.Contains(a.StrategyProviderId));

                this.StrategyProviders = new ObservableCollection<AlgoStrategyProvider>(pers);
            }
        }

        #endregion

        #region 策略信息-方案信息

        /// <summary>
        /// An unknown provider id leaves StrategyInfos empty.
        /// </summary>
        private void LoadStrategyInfosByProvider(AlgoStrategyProvider algoProvider)
        {
            this.StrategyInfos.Clear();
            if (sDic.ContainsKey(algoProvider.StrategyProviderId))
                this.StrategyInfos = new ObservableCollection<AlgoStrategyInfo>(sDic[algoProvider.StrategyProviderId]);
        }

        /// <summary>
        /// 选中某项交易算法，将算法参数进行显示
        /// </summary>
        /// <param name="algoStrategyInfo"></param>
        /// <returns></returns>
        private async Task LoadStrategyParametersAsync(AlgoStrategyInfo algoStrategyInfo)
        {
            // Cached lists are reused without a new query. A fresh list is ordered by
            // DisplayOrder, numbered from 0 through Index, and then cached.
            this.StrategyParameters.Clear();
            if (paramDicByStrategyId.ContainsKey(algoStrategyInfo.StrategyId))
            {
                this.StrategyParameters = new ObservableCollection<QueryStrategyParameterResponse>(paramDicByStrategyId[algoStrategyInfo.StrategyId]);
            }
            else
            {
                var reply = await QueryStrategyParametersAsync(algoStrategyInfo.AlgoSceneCode,
                    algoStrategyInfo.StrategyProviderId,
                    algoStrategyInfo.StrategyId);

                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, "提示");
                }
                else
                {

                    var i = 0;
                    var looklist =
                        reply.Result.OrderBy(a => a.DisplayOrder).ToList();
                    foreach (var item in looklist)
                    {
                        item.Index = i++;
                    }
                    paramDicByStrategyId.Add(algoStrategyInfo.StrategyId, looklist);
                    this.StrategyParameters = new ObservableCollection<QueryStrategyParameterResponse>(looklist);
                }
            }

            // Authorization is enabled only for day-trade strategies that have a payment parameter
            // which is both visible and editable.
            this.EnableAuthBalance = this.IsDayTradeStrategy && this.StrategyParameters.FirstOrDefault(a => payWayParamNames.Contains(a.ParamName) && a.VisibleFlag && a.EditorFlag) != null;

            //授权日期默认值
            var authParam = this.StrategyParameters.FirstOrDefault(i => i.ParamName.Equals("<date-param-name>"));
            // Only a parameter with no default of its own gets a generated yyyyMMdd date, either
            // today or one year from now.
            if (authParam != null && string.IsNullOrEmpty(authParam.DefaultValue))
            {
                authParam.Value = this.isAdvanceAlgoNeedAuth ? DateTime.Now.ToString("yyyyMMdd") : DateTime.Now.AddYears(1).ToString("yyyyMMdd");
            }

            // Puts the current enable balance into usable_balance before the values of an edited
            // scheme are applied.
            await this.RefreshUsableBalanceAsync();

            // In edit mode each parameter's value is taken from the scheme's stored parameter
            // string. A regular expression built around the parameter name finds it, and the
            // surrounding markers are then removed from the match. Parameters with no match keep
            // their current value.
            if (!IsAdd)
            {
                foreach (var parameter in this.StrategyParameters)
                {
                    var key = parameter.ParamName;
                    var match = new System.Text.RegularExpressions.Regex(string.Format("<pattern-prefix>" + key + "<pattern-middle>" + key + "<pattern-suffix>"), System.Text.RegularExpressions.RegexOptions.IgnoreCase).Match(this.currentScheme.AlgostrategyParams);
                    if (match.Success)
                    {
                        parameter.Value = match.Value.Replace("<pattern-prefix>" + key + "<pattern-suffix>", "").Replace("<value-prefix>" + key + "<pattern-suffix>", "");
                    }
                }

                // The stored scheme values may have overwritten usable_balance. When occupation is
                // ignored, it is refreshed again so the live balance applies.
                if (this.ignoreSchemeOccupation)
                {
                    await this.RefreshUsableBalanceAsync();
                }

            }
        }
        #endregion 

        /// <summary>
        ///  策略信息-修改
        /// </summary>
        private async void EditScheme(QuerySchemeInfoResponse schemeInfo)
        {
            // IsAdd and currentScheme are set before the refresh because
            // RefreshSchemeInsAndPositionsAsync reads both to build stockInfoDic for this scheme.
            this.IsAdd = false;
            this.currentScheme = schemeInfo;

            await this.RefreshSchemeInsAndPositionsAsync();

            // The same reset as in AccountChecked, so the day-trade flags start at false before
            // the scheme's provider is selected.
            this.SelectedStrategyProvider = null;
            this.SelectedStrategyInfo = null;
            this.IsDayTradeStrategy = false;
            this.IsDayTradeJinNaStrategy = false;

            this.SelectedStrategyProvider =
                this.StrategyProviders.FirstOrDefault(a => a.StrategyProviderId == schemeInfo.StrategyProviderId);
        }

        #region 刷新资金

        /// <summary>
        /// Does nothing unless the strategy has a usable_balance parameter. The value becomes null
        /// when the capital info is missing.
        /// </summary>
        private async Task RefreshUsableBalanceAsync()
        {
            if (this.StrategyParameters.FirstOrDefault(i => i.ParamName.Equals("usable_balance")) is QueryStrategyParameterResponse strategyParameter)
            {
                // AssetProp '0' queries SecuUser's capital, otherwise CreUser's, the same split
                // used for positions and the suggestion.
                if (this.Service.CurrUser.AssetProp == '0')
                {
                    var reply = await this.SecuUser.TradeData.QueryCapitalInfo();
                    strategyParameter.Value = this.SecuUser.TradeData.CapitalInfo?.EnableBalance.ToString();
                }
                else
                {
                    var reply = await this.CreUser.TradeData.QueryCapitalInfo();
                    strategyParameter.Value = this.CreUser.TradeData.CapitalInfo?.EnableBalance.ToString();
                }
            }
        }

        #endregion

        #region 验证是否登录信用账户
        /// <summary>
        /// 验证是否登录信用账户
        /// </summary>
        /// <returns></returns>
        private bool CheckCreditLogin()
        {
            var needCheckUserType = UserType.Credit;

            //优先判断是否需要检查信用账户登录
            var result = LoginHelper.CheckUser(needCheckUserType);
            // A non-None result publishes NeedUserMessage. IsSuccess is read right after Publish,
            // so the outcome is whatever handlers set on the message during that call.
            if (result != UserType.None)
            {
                var message = new NeedUserMessage();
                message.UserType = result;
                EventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Publish(message);
                return message.IsSuccess;
            }
            else
                return true;
        }

        #endregion

        #region 刷新方案标的信息/持仓

        /// <summary>
        /// Rebuilds addedAlgoStockInfos and, in edit mode, stockInfoDic from current positions and
        /// scheme instructions. StockInfos itself is not replaced here; callers do that.
        /// </summary>
        private async Task RefreshSchemeInsAndPositionsAsync()
        {
            var reply = await this.QuerySchemeInsInfosAsync();
            // On error both lists keep their previous contents, because they are only replaced
            // after this check.
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "提示");
                return;
            }

            // Only sell-direction ('2') instructions of day-trade strategies count as holding
            // stock. They are grouped by code and market.
            var sellInsInfos = reply.Result.Where(i => i.EntrustDirection == '2'.ToString()
                && this.Service.AlgoConfigInfo.DayTradeStrategyList.Contains(i.StrategyId)).ToList();
            var insGroups = sellInsInfos.GroupBy(i => new { i.ReportCode, i.MarketNo }).ToList();

            this.addedAlgoStockInfos = new List<AlgoStockInfo>();
            this.stockInfoDic = new Dictionary<string, AlgoStockInfo>();

            // Positions are loaded after the new lists are created and before rows are built from
            // them.
            await this.RefreshPositionsAsync();

            var isExcludeST = this.Service.AlgoConfigInfo.IsExcludeST;
            foreach (var position in this.positionInfos)
            {
                // When IsExcludeST is set, positions whose name contains the configured marker get
                // no row.
                if (!isExcludeST || !position.StockName.Contains("<st-marker>"))
                {
                    var info = new AlgoStockInfo
                    {
                        StockCode = position.StockCode,
                        ExchangeType = position.ExchangeType,
                        StockName = position.StockName,
                        EntrustBS = '2',
                        EntrustAmount = 0,
                        EnableAmount = position.EnableAmount,
                        SchemeEnableAmount = position.EnableAmount,
                        IsChecked = false
                    };
                    // Each row reports amount changes to UpdateAuthBalance, which drives the
                    // authorization suggestion.
                    info.AmountChanged += UpdateAuthBalance;
                    this.addedAlgoStockInfos.Add(info);
                }
            }

            if (!this.ignoreSchemeOccupation)
            {
                foreach (var group in insGroups)
                {
                    var info = this.addedAlgoStockInfos.FirstOrDefault(i => i.StockCode == group.Key.ReportCode && i.ExchangeType == group.Key.MarketNo);
                    if (info != null)
                    {
                        // Instructions with status '3', '4' or '5' hold nothing, and the others
                        // hold InsAmount minus DealAmount. For example, enable 5,000 with running
                        // instructions 2,000/500 dealt and 1,000/1,000 dealt leaves 3,500, and the
                        // result is never below 0.
                        var runningAmount = group.Sum(i => (new[] { '3', '4', '5' }).Contains(i.AlgoStatus) ? 0.0 : i.InsAmount - i.DealAmount);
                        info.SchemeEnableAmount = Math.Max(0, info.SchemeEnableAmount - (int)runningAmount);
                    }
                }
            }

            // In edit mode the scheme's own instructions are marked checked with their amounts.
            // Stocks not in positions get rows with zero enable amounts.
            if (!this.IsAdd)
            {
                // All directions of the edited scheme are included. Only the first instruction for
                // a code is used, because later ones hit the ContainsKey check.
                foreach (var item in reply.Result.Where(i => this.currentScheme.SchemeCode.Equals(i.SchemeCode)).ToList())
                {
                    if (this.stockInfoDic.ContainsKey(item.ReportCode))
                        continue;

                    var info = this.addedAlgoStockInfos.FirstOrDefault(i => i.StockCode == item.ReportCode && i.ExchangeType == item.MarketNo);
                    if (info != null)
                    {
                        info.IsChecked = true;
                        info.EntrustAmount = (int)item.InsAmount;
                        // The scheme's own amount is added back, since the subtraction above
                        // counted it as occupied. For example, 3,500 plus its 2,000 gives 5,500.
                        if (!this.ignoreSchemeOccupation)
                        {
                            info.SchemeEnableAmount += info.EntrustAmount;
                        }
                        this.stockInfoDic.Add(item.ReportCode, info);
                    }
                    else
                    {
                        // A scheme stock with no position row gets a new row named from the quote
                        // snapshot, with zero enable amounts.
                        var newInfo = new AlgoStockInfo
                        {
                            StockCode = item.ReportCode,
                            ExchangeType = item.MarketNo,
                            StockName = GetStockNameByQuote(item.ReportCode, item.MarketNo),
                            EntrustBS = '2',
                            EntrustAmount = (int)item.InsAmount,
                            EnableAmount = 0,
                            SchemeEnableAmount = 0,
                            IsChecked = true
                        };
                        newInfo.AmountChanged += UpdateAuthBalance;
                        this.stockInfoDic.Add(item.ReportCode, newInfo);
                    }
                }

                // The remaining position rows are appended unchecked, so the edit view can also
                // add stocks that are not yet in the scheme.
                foreach (var info in this.addedAlgoStockInfos)
                {
                    if (!this.stockInfoDic.ContainsKey(info.StockCode))
                    {
                        this.stockInfoDic.Add(info.StockCode, info);
                    }
                }
            }
        }

        /// <summary>
        /// Positions are queried only when trade data has not been initialized. Otherwise the
        /// cached positions are filtered.
        /// </summary>
        private async Task RefreshPositionsAsync()
        {
            if (this.Service.CurrUser.AssetProp == '0')
            {
                if (!this.SecuUser.TradeData.TradeDataInitialized)
                {
                    await this.SecuUser.TradeData.QueryPositionInfo();
                }

                // Keeps stock types listed in EnableStockType. An empty Service.ExchangeType
                // accepts every exchange.
                this.positionInfos = this.SecuUser.TradeData.GetPositionInfos(a => this.Service.AlgoConfigInfo.EnableStockType.Contains(a.StockType)
                    && (string.IsNullOrEmpty(this.Service.ExchangeType) || a.ExchangeType == this.Service.ExchangeType));
            }
            else
            {
                if (!this.CreUser.TradeData.TradeDataInitialized)
                {
                    await this.CreUser.TradeData.QueryPositionInfo();
                }

                this.positionInfos = this.CreUser.TradeData.GetPositionInfos(a => this.Service.AlgoConfigInfo.EnableStockType.Contains(a.StockType)
                    && (string.IsNullOrEmpty(this.Service.ExchangeType) || a.ExchangeType == this.Service.ExchangeType));
            }
        }

        #endregion

        /// <summary>
        /// The rows stay the same objects, so checks and amounts survive when the filters are
        /// turned off again.
        /// </summary>
        private void FilterStockInfos()
        {
            var oldSource = new List<AlgoStockInfo>(this.origlorneVexInfos);

            // The filters start from origlorneVexInfos. A value under 100 counts as zero because it
            // is less than one lot.
            if (this.IsExceptZeroPosition)
                oldSource = oldSource.FindAll(i => i.EnableAmount >= 100);

            if (this.IsExceptZeroStrategy)
                oldSource = oldSource.FindAll(i => i.SchemeEnableAmount >= 100);

            // A new collection replaces StockInfos. The snapshot in origlorneVexInfos stays
            // unchanged.
            this.StockInfos = new ObservableCollection<AlgoStockInfo>(oldSource);
        }

        /// <summary>
        /// 下单
        /// </summary>
        /// <param name="stockInfos"></param>
        /// <returns></returns>
        private async Task<Reply> PlaceSchemeOrderAsync(List<AlgoStockInfo> stockInfos, Dictionary<string, string> strategyParams)
        {
            // Each row becomes one leg in its own direction. For example, a sell of 1,000 gives
            // leg '2' for 1,000, and a day-trade strategy adds leg '1' for 1,000.
            var schemeStocks = new List<AlgoSchemeStock>();

            foreach (var algoStockInfo in stockInfos)
            {
                schemeStocks.Add(new AlgoSchemeStock()
                {
                    ReportCode = algoStockInfo.StockCode,
                    MarketNo = algoStockInfo.ExchangeType,
                    EntrustDirection = algoStockInfo.EntrustBS.ToString(),
                    StockTargetType = '2',
                    InsAmount = algoStockInfo.EntrustAmount,
                    BusinClass = '1'
                });

                if (this.IsDayTradeStrategy)
                {
                    schemeStocks.Add(new AlgoSchemeStock()
                    {
                        ReportCode = algoStockInfo.StockCode,
                        MarketNo = algoStockInfo.ExchangeType,
                        EntrustDirection = (algoStockInfo.EntrustBS == '1' ? '2' : '1').ToString(),
                        StockTargetType = '2',
                        InsAmount = algoStockInfo.EntrustAmount,
                        BusinClass = '1'
                    });
                }
            }

            // The stock-count parameter is added to the caller's dictionary only when absent. It
            // counts rows, not legs.
            if (this.IsDayTradeJinNaStrategy && !strategyParams.ContainsKey("<stock-count-param-name>"))
            {
                strategyParams.Add("<stock-count-param-name>", stockInfos.Count.ToString());
            }

            // The request uses the selected strategy and the current account. OpStation carries
            // the tool menu id and user.
            var requestItem = new SchemeOrderRequest(this.Service.CurrUser)
            {
                ExchangeType = this.Service.ExchangeType,
                StrategyId = this.SelectedStrategyInfo.StrategyId,
                StrategyParams = strategyParams,
                SchemeStocks = schemeStocks
            };
            requestItem.OpStation =
                TradeHelper.GetOpStationWithEntrustExtra(this.Service.ToolMenuId, Service.CurrUser as User);
            var request = requestItem;

            // Assumes CurrApi is a PTradeApi. The reply is returned to OKCommand, which reports
            // errors.
            return await ((PTradeApi)this.Service.CurrApi).SchemeOrder(request);
        }

        /// <summary>
        /// 修改单个方案
        /// </summary>
        /// <param name="stockInfos"></param>
        /// <returns></returns>
        private async Task<Reply> UpdateSchemeAsync(List<AlgoStockInfo> stockInfos, Dictionary<string, string> strategyParams)
        {
            // Builds the same legs as PlaceSchemeOrderAsync but without the stock-count parameter.
            var schemeStocks = new List<AlgoSchemeStock>();

            foreach (var algoStockInfo in stockInfos)
            {
                schemeStocks.Add(new AlgoSchemeStock()
                {
                    ReportCode = algoStockInfo.StockCode,
                    MarketNo = algoStockInfo.ExchangeType,
                    EntrustDirection = algoStockInfo.EntrustBS.ToString(),
                    StockTargetType = '2',
                    InsAmount = algoStockInfo.EntrustAmount,
                    BusinClass = '1'
                });

                if (this.IsDayTradeStrategy)
                {
                    schemeStocks.Add(new AlgoSchemeStock()
                    {
                        ReportCode = algoStockInfo.StockCode,
                        MarketNo = algoStockInfo.ExchangeType,
                        EntrustDirection = (algoStockInfo.EntrustBS == '1' ? '2' : '1').ToString(),
                        StockTargetType = '2',
                        InsAmount = algoStockInfo.EntrustAmount,
                        BusinClass = '1'
                    });
                }
            }
            // The update targets currentScheme through its SchemeCode and OriginNo, so EditScheme
            // must have run first.
            var requestItem = new SchemeUpdateRequest(this.Service.CurrUser)
            {
                ExchangeType = this.Service.ExchangeType,
                SchemeCode = this.currentScheme.SchemeCode,
                StrategyParams = strategyParams,
                SchemeStocks = schemeStocks,
                OriginNo = this.currentScheme.OriginNo
            };
            requestItem.OpStation =
                TradeHelper.GetOpStationWithEntrustExtra(this.Service.ToolMenuId, Service.CurrUser as User);
            var request = requestItem;

            return await ((PTradeApi)this.Service.CurrApi).SchemeUpdate(request);
        }

        #region 数据同步

        #region 订阅
        /// <summary>
        /// Edit requests from the scheme list arrive through AlgoSchemeModifyMessage and are
        /// handled by OnSchemeModify.
        /// </summary>
        private void Subscribe()
        {
            #region 修改日内T+0策略推送到我的日内T+0交易策略列表
            // The handler is removed again in OnClosed, so each open adds only one handler.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<AlgoSchemeModifyMessage>>().Subscribe(
                OnSchemeModify
                );
            #endregion
        }

        /// <summary>
        /// Each message switches the view to edit mode for the carried scheme. EditScheme is async
        /// void, so this returns before the reload finishes.
        /// </summary>
        private void OnSchemeModify(AlgoSchemeModifyMessage a)
        {
            this.EditScheme(a.SchemeInfo);
        }
        #endregion

        #region 查询日内T+0交易方案参数信息
        /// <summary>
        /// 查询日内T+0交易方案参数信息
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<QueryStrategyParameterResponse>> QueryStrategyParametersAsync(string algoSceneCode, int strategyProviderId, int strategyId)
        {
            // Parameters are requested for a scene, provider and strategy on the current account
            // and exchange type.
            var schemeParamsRequest = new QueryStrategyParameterRequest(this.Service.CurrUser)
            {
                OpStation =
                    TradeHelper.GetOpStationWithEntrustExtra(this.Service.ToolMenuId, Service.CurrUser as User),
                ExchangeType = this.Service.ExchangeType,
                AlgoSceneCode = algoSceneCode,
                StrategyProviderId = strategyProviderId,
                StrategyId = strategyId,
            };


            return await this.Service.CurrApi.QueryStrategyParameters(schemeParamsRequest);
        }

        #endregion

        #region 查询日内T+0交易方案信息
        /// <summary>
        /// 查询日内T+0交易方案信息
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<QuerySchemeInsInfoResponse>> QuerySchemeInsInfosAsync()
        {
            // Returns the instructions of all schemes for the current account. The caller filters
            // them by direction, strategy and scheme code.
            var request = new QuerySchemeInsInfoRequest(this.Service.CurrUser)
            {
                OpStation =
                    TradeHelper.GetOpStationWithEntrustExtra(this.Service.ToolMenuId, Service.CurrUser as User),
                ExchangeType = this.Service.ExchangeType,
            };

            var reply = await this.Service.CurrApi.QuerySchemeInsInfos(request);

            return reply;
        }

        #endregion

        #region 查询日内T+0方案列表数据
        /// <summary>
        /// 查询日内T+0方案列表数据
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<QuerySchemeInfoResponse>> QuerySchemeInfosAsync()
        {
            // Returns all schemes for the current account. RefreshSchemeInfosAsync derives
            // usedAuthBalance and the singleton check from this.
            var request = new QuerySchemeInfoRequest(this.Service.CurrUser)
            {
                OpStation =
                    TradeHelper.GetOpStationWithEntrustExtra(this.Service.ToolMenuId, Service.CurrUser as User),
                ExchangeType = this.Service.ExchangeType,
            };

            var reply = await this.Service.CurrApi.QuerySchemeInfos(request);

            return reply;
        }
        #endregion

        #endregion

        #endregion

    }
}
