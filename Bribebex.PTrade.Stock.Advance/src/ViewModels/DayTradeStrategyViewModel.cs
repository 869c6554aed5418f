/*
 * Backs the intraday trading strategy tool: it holds the chosen strategy, its scheme codes, scheme
 * details, floating and historical income rows and the date ranges for income queries, all as
 * properties stored through GetValue/SetValue. The constructor creates empty collections and sets
 * both idle flags, and OnOpened fills the default date ranges and starts the automatic income
 * refresh in the background. Each action command needs a chosen StrategyInfo, copies the checked
 * rows under _lock, sorts or filters them by status into request objects, and passes the requests
 * with a confirmation or rejection text to a dialog view model shown through
 * WindowManager.ShowDialog. The last group of commands forwards DevExpress grid events (items
 * source change, master row expand and collapse) to handler methods. Every command getter builds a
 * new command object on each read.
 */
using DevExpress.Xpf.Charts;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 日内交易策略 
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("DayTradeStrategyViewModel",typeof(IScreen))]
    public partial class DayTradeStrategyViewModel : ToolPlugin
    {
        /// <summary>
        /// 同步锁
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// 方案代码资产占用
        /// </summary>
        private Dictionary<string, int> schemeCodeFundRequiredDic = new Dictionary<string, int>();

        /// <summary>
        /// 所有的策略方案子策略
        /// </summary>
        private List<StrategySchemeDetailQryResponse> allSchemeDetailQryResponses = new List<StrategySchemeDetailQryResponse>();

        /// <summary>
        /// 批量撤单数据
        /// </summary>
        protected Dictionary<int, BatchRequestModel<WithdrawResponse>> BatchWithdrawModels = new Dictionary<int, BatchRequestModel<WithdrawResponse>>();

        /// <summary>
        /// 日内交易策略运行的编号
        /// </summary>
        private List<int> strategySchemeNos = new List<int>();

        /// <summary>
        /// 所有盈亏详情
        /// </summary>
        private List<DayTradeStrategyFloatIncomeQryResponse> allDayTradeStrategyFloatIncomeQryResponses=new List<DayTradeStrategyFloatIncomeQryResponse>();

        /// <summary>
        /// 是否完成初始化
        /// </summary>
        public bool IsInited
        {
            // Like every bound property here, the value lives in the base class store reached
            // through GetValue/SetValue, keyed by this property's expression, so this class has no
            // backing field for it.
            get { return GetValue<bool>(() => IsInited); }
            set { SetValue(() => IsInited, value); }
        }

        /// <summary>
        /// 是否全部选中
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue<bool>(() => IsSelectedAll); }
            // The callback given to SetValue copies the new value into IsChecked on every row of
            // SchemeCodeInfos, so one header check box checks or unchecks all scheme codes; with
            // an empty collection it does nothing.
            set { SetValue(() => IsSelectedAll, value, () =>
            {
                foreach (var item in SchemeCodeInfos)
                {
                    item.IsChecked = value;
                }
            }); }
        }

        /// <summary>
        /// 方案代码信息集合
        /// </summary>
        public ObservableCollection<DayTradeStrategySchemeCodeInfo> SchemeCodeInfos
        {
            get { return GetValue<ObservableCollection<DayTradeStrategySchemeCodeInfo>>(() => SchemeCodeInfos); }
            set { SetValue(() => SchemeCodeInfos, value); }
        }

        /// <summary>
        /// 是否全部选中
        /// </summary>
        public bool IsDetailSelectedAll
        {
            get { return GetValue<bool>(() => IsDetailSelectedAll); }
            set
            {
                // Same pattern as IsSelectedAll, but over SchemeDetailInfos; the IsChecked flags
                // it sets are what the withdraw, forced withdraw, start, pause and income query
                // commands later filter on.
                SetValue(() => IsDetailSelectedAll, value, () =>
                {
                    foreach (var item in SchemeDetailInfos)
                    {
                        item.IsChecked = value;
                    }
                });
            }
        }

        /// <summary>
        /// 方案明细信息集合
        /// </summary>
        public ObservableCollection<StrategySchemeDetailQryResponse> SchemeDetailInfos
        {
            get { return GetValue<ObservableCollection<StrategySchemeDetailQryResponse>>(() => SchemeDetailInfos); }
            set { SetValue(() => SchemeDetailInfos, value); }
        }

        /// <summary>
        /// 选中的方案明细
        /// </summary>
        public StrategySchemeDetailQryResponse SelectedSchemeDetailInfo
        {
            get { return GetValue<StrategySchemeDetailQryResponse>(() => SelectedSchemeDetailInfo); }
            set { SetValue(() => SelectedSchemeDetailInfo, value); }
        }

        /// <summary>
        /// 选中的方案明细
        /// </summary>
        public StrategySchemeDetailQryResponse OldSelectedSchemeDetailInfo
        {
            get { return GetValue<StrategySchemeDetailQryResponse>(() => OldSelectedSchemeDetailInfo); }
            set { SetValue(() => OldSelectedSchemeDetailInfo, value); }
        }

        /// <summary>
        /// 方案明细盈亏信息集合
        /// </summary>
        public ObservableCollection<DayTradeStrategyFloatIncomeQryResponse> IncomeInfos
        {
            get { return GetValue<ObservableCollection<DayTradeStrategyFloatIncomeQryResponse>>(() => IncomeInfos); }
            set { SetValue(() => IncomeInfos, value); }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartDate
        {
            get { return GetValue<string>(() => StartDate); }
            set {
                // The text is stored first and then read back through the getter for parsing, so
                // startDate follows the last value assigned; TryParse writes 0 when it fails, so
                // an empty or non-numeric entry leaves 0, while an eight-digit yyyyMMdd string
                // becomes the same eight digits as an integer.
                SetValue(() => StartDate, value);
                int.TryParse(StartDate, out startDate);
            }
        }
        /// <summary>
        /// Integer copy of StartDate; it stays 0 until a whole-number text is assigned.
        /// </summary>
        private int startDate = 0;

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate
        {
            get { return GetValue<string>(() => EndDate); }
            set
            {
                SetValue(() => EndDate, value);
                // Same store-then-parse rule as StartDate; endDate becomes 0 when the text is not
                // a whole number.
                int.TryParse(EndDate, out endDate);
            }
        }
        private int endDate = 0;

        /// <summary>
        /// 是否已完成查询盈亏
        /// </summary>
        public bool IsIncomeIdle
        {
            // Set false by QueryIncomeInfosCommand before it awaits GetIncomeInfos and true again
            // after the await completes; the constructor starts it at true.
            get { return GetValue<bool>(() => IsIncomeIdle); }
            set { SetValue(() => IsIncomeIdle, value); }
        }

        /// <summary>
        /// 是否已完成查询历史盈亏
        /// </summary>
        public bool IsHisIncomeIdle
        {
            // History counterpart of IsIncomeIdle, also started at true in the constructor.
            get { return GetValue<bool>(() => IsHisIncomeIdle); }
            set { SetValue(() => IsHisIncomeIdle, value); }
        }

        /// <summary>
        /// 历史方案明细盈亏信息集合
        /// </summary>
        public ObservableCollection<DayTradeStrategyIncomeInfo> HisSchemeDetailInfos
        {
            get { return GetValue<ObservableCollection<DayTradeStrategyIncomeInfo>>(() => HisSchemeDetailInfos); }
            set { SetValue(() => HisSchemeDetailInfos, value); }
        }

        /// <summary>
        /// 历史方案开始日期
        /// </summary>
        public string  HisDetailStartDate
        {
            get { return GetValue<string>(() => HisDetailStartDate); }
            set
            {
                SetValue(() => HisDetailStartDate, value);
                // Parsed the same way as StartDate: hisDetailStartDate becomes 0 if the text is
                // not a whole number.
                int.TryParse(HisDetailStartDate, out hisDetailStartDate);
            }
        }
        private int hisDetailStartDate = 0;

        /// <summary>
        /// 历史方案结束日期
        /// </summary>
        public string HisDetailEndDate
        {
            get { return GetValue<string>(() => HisDetailEndDate); }
            set
            {
                SetValue(() => HisDetailEndDate, value);
                // Parsed like HisDetailStartDate; a text that cannot be parsed gives 0.
                int.TryParse(HisDetailEndDate, out hisDetailEndDate);
            }
        }
        private int hisDetailEndDate = 0;

        /// <summary>
        /// 策略信息列表
        /// </summary>
        public ObservableCollection<StrategyInfoQryResponse> StrategyInfos
        {
            get { return GetValue<ObservableCollection<StrategyInfoQryResponse>>(() => StrategyInfos); }
            set { SetValue(() => StrategyInfos, value); }
        }

        /// <summary>
        /// 策略信息
        /// </summary>
        public StrategyInfoQryResponse StrategyInfo
        {
            get { return GetValue<StrategyInfoQryResponse>(() => StrategyInfo); }
            // Choosing another strategy clears SchemeCodeInfos and then sets IsSelectedAll to
            // false; because the collection is emptied first, the IsSelectedAll callback walks no
            // rows. This keeps codes of the previous strategy from staying checked for an entrust
            // under the new one.
            set { SetValue(() => StrategyInfo, value, () => { SchemeCodeInfos.Clear(); IsSelectedAll = false; }); }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public DayTradeStrategyViewModel()
        {
            // The collections are created first because the select-all callbacks and the commands
            // iterate them, and iterating a null collection would throw.
            SchemeCodeInfos = new ObservableCollection<DayTradeStrategySchemeCodeInfo>();
            SchemeDetailInfos = new ObservableCollection<StrategySchemeDetailQryResponse>();
            IncomeInfos=new ObservableCollection<DayTradeStrategyFloatIncomeQryResponse>();
            HisSchemeDetailInfos = new ObservableCollection<DayTradeStrategyIncomeInfo>();
            // Both idle flags start true, meaning no income query is running yet.
            IsIncomeIdle = true;
            IsHisIncomeIdle = true;
            // int.Parse throws FormatException if the constant's text is not a whole number, so
            // construction fails in that case.
            this.TradeMenuId = int.Parse(Constant.TOOL_DAY_TRADE_STRATEGY);
            // Called last, once every collection and flag above is set.
            this.CallFirstDayTradeStrategyDevInfo();
        }

        #region ToolPlugin
        /// <summary>
        /// 打开工具需要执行的操作
        /// </summary>
        public override void OnOpened()
        {
            DateTime date = DateTime.Now;
            // StartDate is 91 days before now.
            date = date.AddDays(-91);
            StartDate = date.ToString("yyyyMMdd");
            date = DateTime.Now;
            // EndDate is one day before now, so the default range ends yesterday and leaves today
            // out; both go through the setters, which also fill startDate and endDate.
            date = date.AddDays(-1);
            EndDate = date.ToString("yyyyMMdd");
            // The history range comes from SettingService instead of the current time, in the same
            // yyyyMMdd format.
            date = SettingService.GetStartDate();
            HisDetailStartDate = date.ToString("yyyyMMdd");
            date = SettingService.GetEndDate();
            HisDetailEndDate = date.ToString("yyyyMMdd");
            // Task.Run starts the automatic refresh on a thread pool thread without awaiting it,
            // so OnOpened returns at once and the task is not observed here.
            Task.Run(async () => await AutoRefreshIncomeInfos());
        }

        /// <summary>
        /// 关闭工具需要执行的操作
        /// </summary>
        public override void OnClosed()
        {
            base.OnClosed();
        }
        #endregion

        #region Command
        /// <summary>
        /// 风控设置命令
        /// </summary>
        public ICommand RiskSetCommand
        {
            get
            {
                // Each read of the property returns a new command, and each execution creates a
                // fresh risk setting view model for the dialog.
                return new DelegateCommand(() =>
                {
                    DayTradeStrategyRiskSetViewModel viewModel = new DayTradeStrategyRiskSetViewModel();
                    WindowManager.ShowDialog(viewModel);
                });
            }
        }

        /// <summary>
        /// 刷新方案代码命令
        /// </summary>
        public ICommand RefreshCodeInfosCommand
        {
            get { return new AsyncCommand(async () =>
            {
                // Scheme codes load only when a strategy is chosen; otherwise an error tip asks
                // the user to pick one.
                if (StrategyInfo != null)
                {
                    await LoadSchemeCodeInfos();
                }
                else
                {
                    MessageBox.Error("请选方案",Constant.TIPS);
                }
            }); }
        }

        /// <summary>
        /// 委托命令
        /// </summary>
        public ICommand EntrustCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    if (StrategyInfo==null)
                    {
                        MessageBox.Error("请选方案", Constant.TIPS);
                        return;
                    }
                    List<string> selectedDayTradeStrategySchemeCodeResponses = new List<string>();
                    string text = string.Empty;
                    // The checked codes are read under _lock from a copy of SchemeCodeInfos sorted
                    // by SchemeCode, so the dialog gets them in sorted order; for example checked
                    // rows B and A give the list A, B.
                    lock (_lock)
                    {
                        var orderByDayTradeStrategySchemeCodeInfos = this.SchemeCodeInfos.OrderBy(e => e.SchemeCode)
                            .ToList();
                        for (int i = 0; i < orderByDayTradeStrategySchemeCodeInfos.Count; i++)
                        {
                            DayTradeStrategySchemeCodeInfo info = orderByDayTradeStrategySchemeCodeInfos[i];
                            if (info.IsChecked)
                            {
                                selectedDayTradeStrategySchemeCodeResponses.Add(info.SchemeCode);
                            }
                        }
                    }
                    // An empty selection stops here with an error tip and no dialog.
                    if (selectedDayTradeStrategySchemeCodeResponses.Count <= 0)
                    {
                        MessageBox.Error("请选择方案代码",Constant.TIPS);
                        return;
                    }
                    // The confirmation text is set when the header box is on or more than one code
                    // is checked; with exactly one checked code and IsSelectedAll false, text
                    // stays empty. Three checked codes therefore produce the confirmation text
                    // even when IsSelectedAll is false.
                    if (IsSelectedAll || selectedDayTradeStrategySchemeCodeResponses.Count>1)
                    {
                        text = "已勾选了所有方案代码，确认创建日内交易策略委托？";
                    }
                    // The dialog receives the sorted codes, the confirmation text, the tool menu
                    // id and the chosen strategy number.
                    DayTradeStrategyEntrustViewModel viewModel = new DayTradeStrategyEntrustViewModel(selectedDayTradeStrategySchemeCodeResponses, text, base.ToolMenuId, StrategyInfo.StrategyNo);
                    WindowManager.ShowDialog(viewModel);
                });
            }
        }

        /// <summary>
        /// 撤单命令
        /// </summary>
        public ICommand WithdrawCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Without a chosen strategy this command returns silently, unlike the refresh
                    // commands, which show a tip.
                    if (StrategyInfo==null)
                    {
                        return;
                    }
                    List<StrategySchemeDetailQryResponse> selectedStrategySchemeDetailResponses = new List<StrategySchemeDetailQryResponse>();
                    // Only a copy of the checked details is taken under the lock; the status
                    // checks and request building below work on that copy.
                    lock (_lock)
                    {
                        selectedStrategySchemeDetailResponses =
                            SchemeDetailInfos.Where(x => x.IsChecked).ToList();
                    }
                    if (selectedStrategySchemeDetailResponses.Count <= 0)
                    {
                        MessageBox.Error("请选择方案明细", Constant.TIPS);
                        return;
                    }
                    StringBuilder errorMsg = new StringBuilder();
                    // Appending an empty string leaves the builder empty, so errorMsg still counts
                    // as empty until a rejected detail adds a line.
                    errorMsg.Append(string.Empty);
                    string text;
                    List<StrategySchemeDetailWithdrawRequest> strategySchemeDetailWithdrawResponses = new List<StrategySchemeDetailWithdrawRequest>();
                    foreach (var info in selectedStrategySchemeDetailResponses)
                    {
                        // A detail qualifies only if the text form of its status is found inside
                        // the string "1,2" (running or paused, per the message below); any other
                        // detail adds a line to errorMsg and is skipped.
                        if (!"1,2".Contains(info.SchemeDetailStatus.ToString()))
                        {
                            errorMsg.AppendLine(string.Format("方案明细编号：{0},状态不是运行中和暂停中", info.SchemeDetailNo));
                            continue;
                        }
                        // OfFlag ' ' marks the normal withdraw; ForcedWithdrawCommand builds the
                        // same request type with '!'.
                        StrategySchemeDetailWithdrawRequest strategySchemeDetailWithdrawResponse =
                            new StrategySchemeDetailWithdrawRequest(base.SecuUser)
                            {
                                SchemeDetailNo = info.SchemeDetailNo,
                                OfFlag = ' '
                            };
                        strategySchemeDetailWithdrawResponses.Add(strategySchemeDetailWithdrawResponse);
                    }
                    // Three outcomes: no rejected details gives the plain confirm text; some
                    // rejected but at least one request gives the batch text and passes the
                    // rejections on; all rejected shows only the error list and stops. For
                    // example, two checked details, one paused and one in another status, yield
                    // one request and one error line.
                    if (string.IsNullOrEmpty(errorMsg.ToString()))
                    {
                        text = "确认发起撤单？";
                    }
                    else
                    {
                        if (strategySchemeDetailWithdrawResponses.Count == 0)
                        {
                            MessageBox.Error(errorMsg.ToString(),Constant.TIPS);
                            return;
                        }
                        text = "已勾选方案明细一键撤单，是否发起？";
                    }
                    // The rejection text, confirmation text and requests go to the withdraw dialog
                    // together with the menu id and strategy number.
                    DayTradeStrategyWithdrawViewModel viewModel = new DayTradeStrategyWithdrawViewModel(errorMsg.ToString(), text, strategySchemeDetailWithdrawResponses, base.ToolMenuId, StrategyInfo.StrategyNo);
                    WindowManager.ShowDialog(viewModel);
                });
            }
        }

        /// <summary>
        /// 强制撤单命令
        /// </summary>
        public ICommand ForcedWithdrawCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (StrategyInfo==null)
                    {
                        return;
                    }
                    List<StrategySchemeDetailQryResponse> selectedStrategySchemeDetailResponses = new List<StrategySchemeDetailQryResponse>();
                    lock (_lock)
                    {
                        selectedStrategySchemeDetailResponses = SchemeDetailInfos.Where(x => x.IsChecked).ToList();
                    }
                    if (selectedStrategySchemeDetailResponses.Count <= 0)
                    {
                        MessageBox.Error("请选择方案明细", Constant.TIPS);
                        return;
                    }
                    StringBuilder errorMsg = new StringBuilder();
                    string text;
                    List<StrategySchemeDetailWithdrawRequest> strategySchemeDetailWithdrawResponses = new List<StrategySchemeDetailWithdrawRequest>();
                    foreach (var info in selectedStrategySchemeDetailResponses)
                    {
                        // Forced withdraw accepts only details whose status equals
                        // DayTradeStrategyDetailStatus.Running, a narrower rule than the normal
                        // withdraw.
                        if (!info.SchemeDetailStatus.Equals(DayTradeStrategyDetailStatus.Running))
                        {
                            errorMsg.AppendLine(string.Format("方案明细编号：{0},状态不是运行中", info.SchemeDetailNo));
                            continue;
                        }
                        // OfFlag '!' is what separates this request from a normal withdraw; both
                        // go to the same dialog type.
                        StrategySchemeDetailWithdrawRequest strategySchemeDetailWithdrawResponse = new StrategySchemeDetailWithdrawRequest(base.SecuUser)
                        {
                            SchemeDetailNo = info.SchemeDetailNo,
                            OfFlag = '!'
                        };
                        strategySchemeDetailWithdrawResponses.Add(strategySchemeDetailWithdrawResponse);
                    }
                    // Same three-way outcome as WithdrawCommand, with the forced wording.
                    if (string.IsNullOrEmpty(errorMsg.ToString()))
                    {
                        text = "确认发起强制撤单？";
                    }
                    else
                    {
                        if (strategySchemeDetailWithdrawResponses.Count == 0)
                        {
                            MessageBox.Error(errorMsg.ToString(), Constant.TIPS);
                            return;
                        }
                        text = "已勾选方案明细一键强制撤单，是否发起？";
                    }
                    DayTradeStrategyWithdrawViewModel viewModel = new DayTradeStrategyWithdrawViewModel(errorMsg.ToString(), text, strategySchemeDetailWithdrawResponses, base.ToolMenuId, StrategyInfo.StrategyNo);
                    WindowManager.ShowDialog(viewModel);
                });
            }
        }

        /// <summary>
        /// 刷新方案明细命令
        /// </summary>
        public ICommand RefreshDetailInfosCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    if (StrategyInfo!=null)
                    {
                        await ShowSchemeDetailInfos();
                    }
                    else
                    {
                        MessageBox.Error("请选方案", Constant.TIPS);
                    }
                });
            }
        }

        /// <summary>
        /// 选中方案，查询所选方案的所有明细历史盈亏记录
        /// </summary>
        public ICommand IncomeCommand
        {
            get
            {
                return new DelegateCommand<StrategySchemeDetailQryResponse>((resp) =>
                {
                    SchemeIncome(resp);
                });
            }
        }

        /// <summary>
        /// 查询盈亏命令
        /// </summary>
        public ICommand QueryIncomeInfosCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    if (StrategyInfo==null)
                    {
                        return;
                    }
                    List<StrategySchemeDetailQryResponse> selectedStrategySchemeDetailResponses = new List<StrategySchemeDetailQryResponse>();
                    lock (_lock)
                    {
                        selectedStrategySchemeDetailResponses =
                            SchemeDetailInfos.Where(x => x.IsChecked).ToList();
                    }
                    if (selectedStrategySchemeDetailResponses.Count <= 0)
                    {
                        MessageBox.Error("请选择方案明细", Constant.TIPS);
                        return;
                    }
                    // The idle flag goes false before the await and back to true after it,
                    // bracketing the query; only the SchemeDetailNo values of the checked details
                    // are sent.
                    IsIncomeIdle = false;
                    await GetIncomeInfos(selectedStrategySchemeDetailResponses.Select(s => s.SchemeDetailNo).ToList());
                    IsIncomeIdle = true;
                });
            }
        }

        /// <summary>
        /// 开始命令
        /// </summary>
        public ICommand StartCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    if (StrategyInfo==null)
                    {
                        return;
                    }
                    List<StrategySchemeDetailQryResponse> selectedStrategySchemeDetailResponses = new List<StrategySchemeDetailQryResponse>();
                    lock (_lock)
                    {
                        selectedStrategySchemeDetailResponses =
                            SchemeDetailInfos.Where(x => x.IsChecked).ToList();
                    }
                    if (selectedStrategySchemeDetailResponses.Count <= 0)
                    {
                        MessageBox.Error("请选择方案明细", Constant.TIPS);
                        return;
                    }
                    StringBuilder errorMsg = new StringBuilder();

                    List<StrategySchemeDetailBuildRequest> strategySchemeStartResponses = new List<StrategySchemeDetailBuildRequest>();
                    foreach (var info in selectedStrategySchemeDetailResponses)
                    {
                        // Start accepts details whose status text is found inside "0,2" (created
                        // or paused, per the error text); the rest are listed in errorMsg and
                        // skipped.
                        if (!"0,2".Contains(info.SchemeDetailStatus.ToString()))
                        {
                            errorMsg.AppendLine(string.Format("方案明细编号：{0},状态不是已创建和已暂停", info.SchemeDetailNo));
                            continue;
                        }
                        StrategySchemeDetailBuildRequest strategySchemeStartResponse =
                            new StrategySchemeDetailBuildRequest(base.SecuUser)
                            {
                                SchemeDetailNo = info.SchemeDetailNo,
                            };
                        strategySchemeStartResponses.Add(strategySchemeStartResponse);
                    }
                    // No separate confirmation text is built here: when at least one request
                    // exists, the dialog's text is just the rejection list, which is empty if
                    // every checked detail qualified.
                    if (strategySchemeStartResponses.Count == 0)
                    {
                        MessageBox.Error(errorMsg.ToString(),Constant.TIPS);
                        return;
                    }
                    string text = errorMsg.ToString();
                    DayTradeStrategyStartViewModel viewModel = new DayTradeStrategyStartViewModel(text, strategySchemeStartResponses, base.ToolMenuId, StrategyInfo.StrategyNo);
                    WindowManager.ShowDialog(viewModel);
                });
            }
        }

        /// <summary>
        /// 暂停命令
        /// </summary>
        public ICommand PauseCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    if (StrategyInfo==null)
                    {
                        return;
                    }
                    List<StrategySchemeDetailQryResponse> selectedStrategySchemeDetailResponses = new List<StrategySchemeDetailQryResponse>();
                    lock (_lock)
                    {
                        selectedStrategySchemeDetailResponses =
                            SchemeDetailInfos.Where(x => x.IsChecked).ToList();
                    }
                    if (selectedStrategySchemeDetailResponses.Count <= 0)
                    {
                        MessageBox.Error("请选择方案明细", Constant.TIPS);
                        return;
                    }
                    StringBuilder errorMsg = new StringBuilder();

                    List<StrategySchemeDetailPauseRequest> strategySchemePauseResponses = new List<StrategySchemeDetailPauseRequest>();
                    foreach (var info in selectedStrategySchemeDetailResponses)
                    {
                        // Pause accepts only details whose status equals Running; every other
                        // detail adds an error line.
                        if (!info.SchemeDetailStatus.Equals(DayTradeStrategyDetailStatus.Running))
                        {
                            errorMsg.AppendLine(string.Format("方案明细编号：{0},状态不是运行中", info.SchemeDetailNo));
                            continue;
                        }
                        StrategySchemeDetailPauseRequest strategySchemePauseResponse =
                            new StrategySchemeDetailPauseRequest(base.SecuUser)
                            {
                                SchemeDetailNo = info.SchemeDetailNo,
                            };
                        strategySchemePauseResponses.Add(strategySchemePauseResponse);
                    }
                    // When every checked detail was rejected, only the error list is shown and no
                    // dialog opens.
                    if (strategySchemePauseResponses.Count == 0)
                    {
                        MessageBox.Error(errorMsg.ToString(), Constant.TIPS);
                        return;
                    }
                    string text = errorMsg.ToString();
                    // Same shape as the start dialog: the rejection text, possibly empty, is
                    // passed with the requests, preceded by the literal true.
                    DayTradeStrategyPauseViewModel viewModel = new DayTradeStrategyPauseViewModel(true, text, strategySchemePauseResponses, base.ToolMenuId, StrategyInfo.StrategyNo);
                    WindowManager.ShowDialog(viewModel);
                });
            }
        }

        /// <summary>
        /// 查询历史盈亏详情命令
        /// </summary>
        public ICommand QueryHisDetailCommand
        {
            // LoadHisIncomeInfos is wrapped directly as the command body, so this command makes no
            // StrategyInfo check of its own.
            get { return new AsyncCommand(LoadHisIncomeInfos); }
        }

        /// <summary>
        /// 显示历史盈亏详情命令
        /// </summary>
        public ICommand ShowHisDetailCommand
        {
            // The clicked income row arrives as the command parameter and is handed to
            // HistoryIncome.
            get { return new DelegateCommand<DayTradeStrategyFloatIncomeQryResponse>(HistoryIncome); }
        }

        /// <summary>
        /// 明细信息变化命令
        /// </summary>
        public ICommand ItemsSourceChangedCommand
        {
            // These grid commands pass the DevExpress event args (ItemsSourceChangedEventArgs
            // here, RowEventArgs for expand and collapse) straight to their handler methods.
            get { return new DelegateCommand<ItemsSourceChangedEventArgs>(View_ItemsSourceChanged); }
        }

        /// <summary>
        /// 主表行展开命令
        /// </summary>
        public ICommand MasterRowExpandedCommand
        {
            get { return new DelegateCommand<RowEventArgs>(DetailView_Expanded); }
        }

        /// <summary>
        /// 主表行收起命令
        /// </summary>
        public ICommand MasterRowCollapsedCommand
        {
            get { return new DelegateCommand<RowEventArgs>(DetailView_Collapsed); }
        }

        /// <summary>
        /// 导出历史盈亏命令
        /// </summary>
        public ICommand ExportHisDetailCommand
        {
            // Export takes no parameter; the handler works from the view model's own state.
            get { return new DelegateCommand(ExportHisDetail); }
        }
        #endregion
    }
}
