/*
 * Holds the state and commands of a tool plugin that watches stocks in user-defined groups and
 * withdraws buy orders at a set time; MEF exports it as an IScreen under a string name, and
 * NonShared gives each request its own instance. The constructor builds the queues, the monitor
 * dictionaries and a default group, then binds the quotation panel and the data service.
 * InitParameter loads settings from ConfigHelper, SetParameter edits them through a dialog, and
 * SaveParameter writes them back under the same keys. RegisterMessages hooks quote and entrust
 * events, and OnClosed undoes that hook, stops the monitors and the timer, and closes the data
 * service.
 */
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
using System.Timers;
using System.Windows.Data;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("HandicapSpreadTradeViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class HandicapSpreadTradeViewModel : ToolPlugin
    {
        #region 字段

        /// <summary>
        /// Guards _groupMonitorInfo while SetParameter and HandleInitData loop over its monitors.
        /// </summary>
        private readonly object _lockObject;

        #endregion 字段

        #region 属性

        /// <summary>
        /// Same object as base.Parameter, set in InitParameter, so edits made in SetParameter are
        /// what SaveParameter later writes.
        /// </summary>
        private HandicapSpreadTradeParameter _parameter;

        /// <summary>
        /// BlockingCollection with no backing collection given, so it is a FIFO ConcurrentQueue
        /// that one thread can fill and another drain.
        /// </summary>
        private BlockingCollection<QuoteSnapshot> _quotationQueue;
        /// <summary>
        /// Monitors keyed by stock code; DeleteGroupCommand removes entries by monitor.StockCode,
        /// so each code has at most one monitor.
        /// </summary>
        private Dictionary<string, HandicapSpreadTradeMonitorInfo> _groupMonitorInfo;
        private Dictionary<int, HandicapSpreadTradeGroupInfo> _monitorGroupInfos;
        private BlockingCollection<EntrustQryResponse> _withdrawQueue;
        /// <summary>
        /// May stay null; OnClosed and SetParameter check it before use.
        /// </summary>
        private Timer _timer;

        protected override bool FirstNeedParameter => true;

        protected override int LogMaxCount => 1000;

        #endregion 属性

        #region 公共属性

        public QuoteCode QuoteCode
        {
            get => GetValue(() => QuoteCode);
            set => SetValue(() => QuoteCode, value);
        }

        public string StockCode
        {
            get => GetValue(() => StockCode);
            set => SetValue(() => StockCode, value);
        }

        public QuoteCode TargetQuoteCode
        {
            get => GetValue(() => TargetQuoteCode);
            set => SetValue(() => TargetQuoteCode, value);
        }

        public HandicapSpreadTradeMonitorParameter MonitorParameter
        {
            get => GetValue(() => MonitorParameter);
            set => SetValue(() => MonitorParameter, value);
        }

        public IQuotationPanel QuotationPanel
        {
            get => GetValue(() => QuotationPanel);
            set => SetValue(() => QuotationPanel, value);
        }

        /// <summary>
        /// Bound list of groups; it starts with the default group, and DeleteGroupCommand keeps at
        /// least one entry.
        /// </summary>
        public ObservableCollection<HandicapSpreadTradeGroupInfo> MonitorGroups
        {
            get => GetValue(() => MonitorGroups);
            set => SetValue(() => MonitorGroups, value);
        }

        /// <summary>
        /// Selected group; AddGroupCommand moves it to the new group and DeleteGroupCommand moves
        /// it to the first remaining one.
        /// </summary>
        public HandicapSpreadTradeGroupInfo CurrentGroup
        {
            get => GetValue(() => CurrentGroup);
            set => SetValue(() => CurrentGroup, value);
        }

        public PluginDataService DataService
        {
            get => GetValue(() => DataService);
            set => SetValue(() => DataService, value);
        }

        #endregion 公共属性

        #region 构造函数

        public HandicapSpreadTradeViewModel()
        {
            _lockObject = new object();
            _quotationQueue = new BlockingCollection<QuoteSnapshot>();
            _groupMonitorInfo = new Dictionary<string, HandicapSpreadTradeMonitorInfo>();
            _monitorGroupInfos = new Dictionary<int, HandicapSpreadTradeGroupInfo>();
            _withdrawQueue = new BlockingCollection<EntrustQryResponse>();

            // CurrentGroup is set first so the same default group becomes the first element of
            // MonitorGroups.
            this.MonitorParameter = new HandicapSpreadTradeMonitorParameter();
            this.CurrentGroup = new HandicapSpreadTradeGroupInfo() { Title = "默认" };
            this.MonitorGroups = new ObservableCollection<HandicapSpreadTradeGroupInfo>() { this.CurrentGroup };

            // The "as" cast gives null if the plugin is not an IQuotationPanel, which is why
            // UpdateGroup reaches it through "?.".
            this.QuotationPanel = IoC.Get<IPlugin>("QuotationPanelViewModel") as IQuotationPanel;
            this.DataService = PluginDataService.Create("StandardJsonDataService");

            // QuotationPanel must already be set here, because UpdateGroup forwards the id to the
            // panel as well as to the base.
            this.UpdateGroup(156);
            // int.Parse throws FormatException if the constant is not a numeric string.
            this.TradeMenuId = int.Parse(Bribebex.PBOXFAST.Infrastructure.Constant.TOOL_HANDICP_SPREAD_TRADE);
        }

        #endregion 构造函数

        #region 重载

        /// <summary>
        /// Unhooking OnPublished stops the quote adapter from calling SubscribeHandler on a closed
        /// instance; the timer is stopped and detached before the data service closes and the base
        /// cleanup runs.
        /// </summary>
        public override void OnClosed()
        {
            this.StopAllMonitor();
            QuaberixContext.QuoteAdapter.OnPublished -= this.SubscribeHandler;
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Elapsed -= CancelBuyTimerElapsed;
            }
            this.DataService?.Close();
            base.OnClosed();
        }

        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            ((IPlugin)this.QuotationPanel)?.UpdateGroup(groupId);
        }

        /// <summary>
        /// Defaults apply when a key is missing. WithdrawBuyTime is an HHmmss integer, so 145500
        /// means 14:55:00, matching the comparison in SetParameter.
        /// </summary>
        protected override void InitParameter()
        {
            //初始化参数
            var parameter = new HandicapSpreadTradeParameter()
            {
                IsUsed = ConfigHelper.Read<bool>(PluginGroupName, "IsUsed", false),
                TimeInterval = ConfigHelper.Read<int>(PluginGroupName, "TimeInterval", 3),
                WithdrawRate = ConfigHelper.Read<double>(PluginGroupName, "WithdrawRate", 0d),
                WithdrawBuyTime = ConfigHelper.Read<int>(PluginGroupName, "WithdrawBuyTime", 145500),
                LimitUpDownPercent = ConfigHelper.Read<double>(PluginGroupName, "LimitUpDownPercent", 0.1),
                ClearanceHandicap = ConfigHelper.Read<Handicap>(PluginGroupName, "ClearanceHandicap", Handicap.OfferPrice5),
            };

            this._parameter = parameter;

            base.Parameter = parameter;
        }

        /// <summary>
        /// Nothing changes unless the dialog returns true. IsUsed is never copied back from the
        /// dialog.
        /// </summary>
        protected override void SetParameter()
        {
            var viewModel = new HandicapSpreadTradeConfigViewModel(_parameter);
            if (base.WindowManager.ShowDialog(viewModel) == true)
            {
                _parameter.WithdrawRate = viewModel.WithdrawRate;
                _parameter.LimitUpDownPercent = viewModel.LimitUpDownPercent;
                _parameter.ClearanceHandicap = viewModel.ClearanceHandicap;
                // Only a changed interval is pushed to the monitors, under the lock because other
                // code also walks the dictionary.
                if (_parameter.TimeInterval != viewModel.TimeInterval)
                {
                    _parameter.TimeInterval = viewModel.TimeInterval;
                    lock (_lockObject)
                    {
                        foreach (var monitor in this._groupMonitorInfo.Values)
                        {
                            monitor.TimeInterval = _parameter.TimeInterval;
                        }
                    }
                }
                if (_parameter.WithdrawBuyTime != viewModel.WithdrawBuyTime)
                {
                    _parameter.WithdrawBuyTime = viewModel.WithdrawBuyTime;
                    // Compares wall-clock time as an HHmmss number, e.g. 10:30:15 becomes 103015,
                    // which is below 145500, so the timer restarts. If _timer is null, "?." makes
                    // the call do nothing.
                    if (int.Parse(DateTime.Now.ToString("HHmmss")) < _parameter.WithdrawBuyTime)
                    {
                        _timer?.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Reload runs before the base save, and the base always receives false whatever isTimeSave
        /// is.
        /// </summary>
        protected override void SaveData(bool isTimeSave = false)
        {
            this.Reload();
            base.SaveData(false);
        }

        protected override void SaveParameter()
        {
            // The pattern match skips all writes if Parameter is not this type; the six keys
            // mirror those read in InitParameter.
            if (base.Parameter is HandicapSpreadTradeParameter parameter)
            {
                ConfigHelper.Save(PluginGroupName, "IsUsed", value: parameter.IsUsed);
                ConfigHelper.Save(PluginGroupName, "TimeInterval", parameter.TimeInterval);
                ConfigHelper.Save(PluginGroupName, "WithdrawRate", parameter.WithdrawRate);
                ConfigHelper.Save(PluginGroupName, "WithdrawBuyTime", parameter.WithdrawBuyTime);
                ConfigHelper.Save(PluginGroupName, "LimitUpDownPercent", parameter.LimitUpDownPercent);
                ConfigHelper.Save(PluginGroupName, "ClearanceHandicap", parameter.ClearanceHandicap);
            }
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            this.SubscribeMessage<SecuEntrustUpdateMessage>(DataService_EntrustUpdate);
            // OnClosed detaches this handler again; attaching it twice would make it run twice per
            // publish.
            QuaberixContext.QuoteAdapter.OnPublished += this.SubscribeHandler;
        }

        protected override void HandleInitData()
        {
            // IsReady stays false while each monitor is started and then reset, and the lock keeps
            // SetParameter from changing intervals mid-loop.
            lock (_lockObject)
            {
                this.IsReady = false;
                base.LogPlugin.AddLog("准备开始初始化委托买入卖出监测数据！");
                foreach (var item in this._groupMonitorInfo.Values)
                {
                    item.StartMonitor();
                    item.ResetMonitor();
                }
                base.LogPlugin.AddLog("初始化委托买入卖出监测数据完成！");
                this.IsReady = true;
            }
        }

        #endregion 重载

        #region 菜单事件

        /// <summary>
        /// Each get builds a new DelegateCommand; it publishes the current QuoteCode tagged with
        /// this plugin's GroupId.
        /// </summary>
        public ICommand QuoteCodeSelectedCommand => new DelegateCommand(() =>
        {
            base.EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(new H5QuoteCodeMessage() { QuoteCode = this.QuoteCode, GroupId = this.GroupId });
        });

        public ICommand StartCommand => new DelegateCommand(() =>
        {
            // ToList passes a snapshot, so the dictionary can change without breaking the
            // iteration inside StartMonitor.
            StartMonitor(this._groupMonitorInfo.Values.ToList());
        });

        public ICommand StopCommand => new DelegateCommand(() =>
        {
            StopMonitor(this._groupMonitorInfo.Values.ToList());
        });

        public ICommand ResetCommand => new DelegateCommand(() =>
        {
            foreach (var item in this._groupMonitorInfo.Values)
            {
                item.ResetMonitor();
            }
        });

        #endregion 菜单事件

        #region 分组

        /// <summary>
        /// New id is one more than the largest existing id, or 0 if the list is empty; with groups
        /// 0 and 2 the new group gets 3 and the title "分组[3]".
        /// </summary>
        public ICommand AddGroupCommand => new DelegateCommand(() =>
        {
            int groupId = 0;
            if (MonitorGroups.Count > 0)
            {
                groupId = this.MonitorGroups.Max(item => item.Id) + 1;
            }
            var monitorGroupInfo = new HandicapSpreadTradeGroupInfo() { Id = groupId, Title = $"分组[{groupId}]" };
            this.MonitorGroups.Add(monitorGroupInfo);
            this.CurrentGroup = monitorGroupInfo;
        });

        public ICommand DeleteGroupCommand => new DelegateCommand<HandicapSpreadTradeGroupInfo>((groupInfo) =>
        {
            // A single remaining group can never be removed, so MonitorGroups[0] below always
            // exists.
            if (this.MonitorGroups.Count < 2)
            {
                MessageBox.Error("主分组不允许删除！", "提示");
                return;
            }
            // Copied to a list first, because removing items from MonitorInfos while enumerating
            // it directly would throw.
            var monitors = groupInfo.MonitorInfos.ToList();
            foreach (var monitor in monitors)
            {
                groupInfo.MonitorInfos.Remove(monitor);
                this._groupMonitorInfo.Remove(monitor.StockCode);
            }
            this.MonitorGroups.Remove(groupInfo);
            this.CurrentGroup = this.MonitorGroups[0];
        });

        public ICommand RenameGroupCommand => new DelegateCommand<HandicapSpreadTradeGroupInfo>((groupInfo) =>
        {
            // The title changes only when the dialog returns true.
            var viewModel = new HandicapSpreadTradeGroupMgrViewModel(groupInfo.Title, true);
            if (base.WindowManager.ShowDialog(viewModel) == true)
            {
                groupInfo.Title = viewModel.GroupName;
            }
        });

        #endregion 分组

        #region 方法

        /// <summary>
        /// 定时撤撑板买入
        /// </summary>
        private void CancelBuyTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // SignalTime is the time the Elapsed event was raised.
            int hour = e.SignalTime.Hour;
            int minute = e.SignalTime.Minute;
            // Any tick inside the minute 14:56 runs the withdraw command.
            if (hour == 14 && minute == 56)
            {
                this.WithdrawBuyCommand.Execute(null);  // 定时撤撑板买入
            }
            // From 15:00 on the timer stops; SetParameter starts it again only when the new
            // WithdrawBuyTime is still ahead of the current time.
            if (hour == 15)
            {
                _timer.Stop();
            }
        }

        #endregion 方法
    }
}
