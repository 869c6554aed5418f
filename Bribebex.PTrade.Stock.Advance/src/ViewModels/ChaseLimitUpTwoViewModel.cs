/*
 * View model for a tool plugin that keeps a list of monitored stock rows for display, with a
 * select-all toggle and a filter that shows only rows with cancellable orders. Its settings are
 * built from a config section with defaults in InitParameter, edited through a modal dialog in
 * SetParameter and written back only when that dialog returns true. Quote snapshots, GUI update
 * keys and order responses each have their own blocking queue, and per-code dictionaries hold
 * monitor info and the latest snapshot. On close the processing thread is stopped before the data
 * service is shut down, and SaveData writes monitor data before the base save runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels;

/// <summary>
/// 追高涨停二波行情监控ViewModel
/// </summary>
[Export("ChaseLimitUpTwoViewModel", typeof(IScreen))]
[PartCreationPolicy(CreationPolicy.NonShared)]
public partial class ChaseLimitUpTwoViewModel : ToolPlugin
{
    /// <summary>
    /// 工具是否需要参数设置
    /// </summary>
    protected override bool FirstNeedParameter => true;

    /// <summary>
    /// Guards every read of MonitorInfos' monitor statuses in SetParameter, so the running-task check
    /// does not see the list mid-change; any code that edits the list from a worker thread must
    /// take this same lock.
    /// </summary>
    private readonly object _monitorInfosLock = new();
    
    /// <summary>
    /// Working settings object, assigned together with the base Parameter in InitParameter and then
    /// edited in place by SetParameter.
    /// </summary>
    ChaseLimitUpTwoParameter _parameter;
    // 用于监控行情的code
    private Dictionary<string, ChaseLimitUpTwoMonitorInfo> _monitorInfoDic = new();
    // 行情数据
    private BlockingCollection<QuoteSnapshot> _quoteSnapshotBag = new();
    // 行情数据字典
    private Dictionary<string, QuoteSnapshot> _quoteSnapshotDic = new();
    // 队列更新监控信息列表(更新到界面)
    private BlockingCollection<string> _updateMonitorInfoGUIBag = new();
    // 委托响应信息
    private BlockingCollection<IEntrustQryResponse> _entrustResponseBag = new();
    // 已查询过可撤的委托单ID, 避免重复查询
    private List<string> _checkedCancelEntrustNoList = [];
    
    /// <summary>
    /// Builds the empty row collection, creates the data service for this plugin's constant and
    /// sets the trade menu id; int.Parse throws if that constant is not a plain integer string.
    /// </summary>
    public ChaseLimitUpTwoViewModel()
    {
        MonitorInfos = new ObservableCollection<ChaseLimitUpTwoMonitorInfo>();
        // The service is closed in OnClosed; the null-conditional there covers the case where it
        // is never set.
        DataService = PluginDataService.Create(Constant.PLUGIN_ENTRUST_SERVICE_CHASELIMITUPTWO);
        TradeMenuId = int.Parse(Constant.TOOL_CHASE_LIMIT_UP_TWO);
    }
    
    
    /// <summary>
    /// 数据推送服务接口
    /// </summary>
    public PluginDataService DataService
    {
        get => GetValue(() => DataService);
        set => SetValue(() => DataService, value);
    }
    
    /// <summary>
    /// 支持市场代码
    /// </summary>
    public string SupportedMarket => "sz;sh";
    
    /// <summary>
    /// 股票行情信息
    /// </summary>
    public ObservableCollection<ChaseLimitUpTwoMonitorInfo> MonitorInfos
    {
        get => GetValue(() => MonitorInfos);
        set => SetValue(() => MonitorInfos, value);
    }
    
    /// <summary>
    /// 报价代码
    /// </summary>
    public QuoteCode QuoteCode
    {
        get => GetValue(() => QuoteCode);
        set => SetValue(() => QuoteCode, value);
    }
    
    /// <summary>
    /// 股票代码
    /// </summary>
    public string StockCode
    {
        get => GetValue(() => StockCode);
        set => SetValue(() => StockCode, value);
    }
    
    /// <summary>
    /// 是否选中全部
    /// </summary>
    public bool IsSelectedAll
    {
        get => GetValue(() => IsSelectedAll);
        // Runs only when the value actually changes through SetValue, so each row's IsChecked is
        // then pushed down; an empty or null list is skipped.
        set => SetValue(() => IsSelectedAll, value, () =>
        {
            // The pattern match skips both a null list and an empty one, so toggling with no rows
            // only stores the flag.
            if (MonitorInfos is { Count: > 0 })
            {
                foreach (var item in MonitorInfos)
                {
                    item.IsChecked = value;
                }
            }
        });
    }
    
    /// <summary>
    /// 可撤单股票
    /// </summary>
    public bool OnlyShowCanCancel
    {
        get => GetValue(() => OnlyShowCanCancel);
        // Only runs on a real change; turning the filter on sets each row from
        // OnlyShowCanCancelImpl, turning it off makes every row visible again.
        set => SetValue(() => OnlyShowCanCancel, value, () =>
        {
            if (MonitorInfos is { Count: > 0 })
            {
                foreach (var item in MonitorInfos)
                {
                    if (value)
                    {
                        // Evaluated once per row at toggle time, so with three rows where only one
                        // has a cancellable order, two become Hidden; rows added or changed later
                        // are not refiltered by this setter.
                        var exist = OnlyShowCanCancelImpl(item);
                        item.Visibility = exist ? ControlVisibility.Visible : ControlVisibility.Hidden;
                    }
                    else
                    {
                        item.Visibility = ControlVisibility.Visible;
                    }
                }
            }
        });
    }
    
    /// <summary>
    /// 关闭时停止处理线程并关闭数据服务
    /// </summary>
    public override void OnClosed()
    {
        // The thread is stopped first so no worker is still using the data service when it is
        // closed, and only then is the base close run.
        StopThread();
        DataService?.Close();
        base.OnClosed();
    }

    /// <summary>
    /// 初始化参数
    /// </summary>
    protected override void InitParameter()
    {
        // Each value falls back to the given default when the config has no entry, for example
        // UpDownPercent becomes 6.5 / 100 = 0.065. IsUsed is read here but is not among the fields
        // SetParameter copies from the dialog, so it keeps the value read at startup.
        Parameter = _parameter = new ()
        {
            IsUsed = ConfigHelper.Read<bool>(ChaseLimitConfigSectionName, nameof(_parameter.IsUsed), false),
                
            BalanceType = ConfigHelper.Read<BalanceType>(ChaseLimitConfigSectionName, nameof(_parameter.BalanceType), BalanceType.Balance),
            EntrustBalance = ConfigHelper.Read<double>(ChaseLimitConfigSectionName, nameof(_parameter.EntrustBalance), 0),
            EntrustType = ConfigHelper.Read<char>(ChaseLimitConfigSectionName, nameof(_parameter.EntrustType), '0'),
            AssetRatio = ConfigHelper.Read<double>(ChaseLimitConfigSectionName, nameof(_parameter.AssetRatio), 0),
            EnableBalanceRatio = ConfigHelper.Read<double>(ChaseLimitConfigSectionName, nameof(_parameter.EnableBalanceRatio), 0),
                
            UpDownPercent = ConfigHelper.Read<double>(ChaseLimitConfigSectionName, nameof(_parameter.UpDownPercent), 6.5 / 100),
            LimitUpTime = ConfigHelper.Read<int>(ChaseLimitConfigSectionName, nameof(_parameter.LimitUpTime), 65),
            BusinessBalance = ConfigHelper.Read<double>(ChaseLimitConfigSectionName, nameof(_parameter.BusinessBalance), 0),
            ChangePctMin5 = ConfigHelper.Read<double>(ChaseLimitConfigSectionName, nameof(_parameter.ChangePctMin5), 0),
                
            GearValueType = ConfigHelper.Read<GearValueType>(ChaseLimitConfigSectionName, nameof(_parameter.GearValueType), GearValueType.BidOneAmount),
            GearValue = ConfigHelper.Read<int>(ChaseLimitConfigSectionName, nameof(_parameter.GearValue), 1000),
            GearBalance = ConfigHelper.Read<double>(ChaseLimitConfigSectionName, nameof(_parameter.GearBalance), 0),
            OfferOneAmountTime = ConfigHelper.Read<int>(ChaseLimitConfigSectionName, nameof(_parameter.OfferOneAmountTime), 60),
            BeginTime = ConfigHelper.Read<int>(ChaseLimitConfigSectionName, nameof(_parameter.BeginTime), 94500),
            EndTime = ConfigHelper.Read<int>(ChaseLimitConfigSectionName, nameof(_parameter.EndTime), 141500),
            EnableCallAuction = ConfigHelper.Read<bool>(ChaseLimitConfigSectionName, nameof(_parameter.EnableCallAuction), value: true),
            CancelReachedUpPrice = ConfigHelper.Read<bool>(ChaseLimitConfigSectionName, nameof(_parameter.CancelReachedUpPrice), value: true),
            EnableRestart = ConfigHelper.Read<bool>(ChaseLimitConfigSectionName, nameof(_parameter.EnableRestart), value: true),
            InitializedAutoRestart = ConfigHelper.Read<bool>(ChaseLimitConfigSectionName, nameof(_parameter.InitializedAutoRestart), value: true),
            TotalAmountTime = ConfigHelper.Read<int>(ChaseLimitConfigSectionName, nameof(_parameter.TotalAmountTime), 40),
            TailAmountTime = ConfigHelper.Read<int>(ChaseLimitConfigSectionName, nameof(_parameter.TailAmountTime), 5),
            AmountRate = ConfigHelper.Read<double>(ChaseLimitConfigSectionName, nameof(_parameter.AmountRate), 0.6),
            TickNo = ConfigHelper.Read<int>(ChaseLimitConfigSectionName, nameof(_parameter.TickNo), 10),
            ClosureRate = ConfigHelper.Read<double>(ChaseLimitConfigSectionName, nameof(_parameter.ClosureRate), 0.6),
            ClosureCircleTime = ConfigHelper.Read<int>(ChaseLimitConfigSectionName, nameof(_parameter.ClosureCircleTime), 5),
            ClosureAmount = ConfigHelper.Read<int>(ChaseLimitConfigSectionName, nameof(_parameter.ClosureAmount), 8000),
            ClosureValueType = ConfigHelper.Read<ClosureValueType>(ChaseLimitConfigSectionName, nameof(_parameter.ClosureValueType), ClosureValueType.ClosureAmount),
            ClosureBalance = ConfigHelper.Read<double>(ChaseLimitConfigSectionName, nameof(_parameter.ClosureBalance), 0)
        };
    }

    /// <summary>
    /// 设置参数
    /// </summary>
    protected override void SetParameter()
    {
        // A monitor that is Monitoring or Triggered (the monitor's own running flag) counts as running. This flag is passed to the
        // dialog, which decides what can still be edited while such monitors exist.
        var isStart = false;
        // 有任务在执行中的， 暂不生成新任务，计划任务也不会生成
        lock (_monitorInfosLock)
        {
            // Any single row in a running status is enough to set the flag; an empty list leaves
            // it false.
            isStart = MonitorInfos.Count(x => x.IsMonitoringStatus) > 0;
        }
        
        // Logs the settings as they were before the dialog, so the log shows both the before and
        // after states when saving.
        LogHelper.LogInfo($@"设置参数：{JsonConvert.SerializeObject(_parameter)}");
        // The dialog gets the live settings object plus the running flag; changes reach _parameter
        // only through the copy below.
        var vm = new ChaseLimitUpTwoConfigViewModel(_parameter, isStart);
        var result = WindowManager.ShowDialog(vm);
        // ShowDialog returns a nullable bool, so both false and null fall through to the cancel
        // branch.
        if (result is true)
        {
            // Fields are copied one by one, so a new dialog field that is not added to this list
            // is silently dropped on save.
            _parameter.BalanceType = vm.BalanceType;
            _parameter.EntrustBalance = vm.EntrustBalance;
            _parameter.EntrustType = vm.EntrustType;
            _parameter.AssetRatio = vm.AssetRatio;
            _parameter.EnableBalanceRatio = vm.EnableBalanceRatio;
            
            _parameter.UpDownPercent = vm.UpDownPercent;
            _parameter.LimitUpTime = vm.LimitUpTime;
            _parameter.BusinessBalance = vm.BusinessBalance;
            _parameter.ChangePctMin5 = vm.ChangePctMin5;
                
            _parameter.GearValueType = vm.GearValueType;
            _parameter.GearValue = vm.GearValue;
            _parameter.GearBalance = vm.GearBalance;
            _parameter.OfferOneAmountTime = vm.OfferOneAmountTime;
            _parameter.BeginTime = vm.BeginTime;
            _parameter.EndTime = vm.EndTime;
            _parameter.EnableCallAuction = vm.EnableCallAuction;
            _parameter.CancelReachedUpPrice = vm.CancelReachedUpPrice;
            _parameter.EnableRestart = vm.EnableRestart;
            _parameter.InitializedAutoRestart = vm.InitializedAutoRestart;
            _parameter.TotalAmountTime = vm.TotalAmountTime;
            _parameter.TailAmountTime = vm.TailAmountTime;
            _parameter.AmountRate = vm.AmountRate;
            _parameter.TickNo = vm.TickNo;
            _parameter.ClosureRate = vm.ClosureRate;
            _parameter.ClosureCircleTime = vm.ClosureCircleTime;
            _parameter.ClosureAmount = vm.ClosureAmount;
            _parameter.ClosureBalance = vm.ClosureBalance;
            _parameter.ClosureValueType = vm.ClosureValueType;

            // The settings are written into the config section first, then the user config is
            // saved as a whole, so the new values reach storage in this order.
            SaveParameter();
            Global.SaveUserConfig(true);
            LogHelper.LogInfo(
                $@"保存参数：{JsonConvert.SerializeObject(_parameter)}");
        }
        else
        {
            // On cancel _parameter keeps its previous values, since the dialog only edits its own
            // properties.
            LogHelper.LogInfo($@"取消保存数据");
        }
    }

    /// <summary>
    /// 保存数据
    /// </summary>
    protected override void SaveData(bool isTimeSave = false)
    {
        // Monitor data is saved before the base save; isTimeSave is not forwarded, as the base
        // method is called without an argument.
        saveStockMonitorData();
        base.SaveData();
    }
}
