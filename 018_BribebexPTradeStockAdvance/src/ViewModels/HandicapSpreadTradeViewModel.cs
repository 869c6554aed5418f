using QUABERIX.Adapter.Quote;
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
        /// Guards _groupMonitorInfo where SetParameter pushes a new interval and HandleInitData
        /// restarts every monitor, so those two never interleave.
        /// </summary>
        private readonly object _lockObject;

        #endregion 字段

        #region 属性

        private HandicapSpreadTradeParameter _parameter;

        private BlockingCollection<QuoteSnapshot> _quotationQueue;
        /// <summary>
        /// Monitors keyed by their Id; Dictionary.Add throws on a duplicate Id, so each Id may be
        /// registered only once.
        /// </summary>
        private Dictionary<string, HandicapSpreadTradeMonitorInfo> _groupMonitorInfo;
        private Dictionary<int, HandicapSpreadTradeGroupInfo> _monitorGroupInfos;
        /// <summary>
        /// Orders the user has ticked for withdrawal, at most one per ContractNo; the batch
        /// withdraw commands read from it.
        /// </summary>
        private BlockingCollection<EntrustQryResponse> _withdrawQueue;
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

        public ObservableCollection<HandicapSpreadTradeGroupInfo> MonitorGroups
        {
            get => GetValue(() => MonitorGroups);
            set => SetValue(() => MonitorGroups, value);
        }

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

        public bool OnlyShowCanCancel
        {
            get => GetValue(() => OnlyShowCanCancel);
            set => SetValue(() => OnlyShowCanCancel, value, () =>
            {
                if (DataService != null)
                {
                    if (DataService.WatchInfos.Count > 0)
                    {
                        // Rebuilds the list from the JSON of the first watch info on every toggle,
                        // so the view always reflects the latest snapshot rather than filtering
                        // the previous view.
                        var entrusts = JsonConvert.DeserializeObject<List<EntrustQryResponse>>(((StandardJsonReadWatchInfo)DataService.WatchInfos[0]).Data);
                        if (this.OnlyShowCanCancel)
                        {
                            // WithdrawFlag == 1 marks an order that can still be withdrawn; other
                            // values are hidden in this mode.
                            Entrusts = new ListCollectionView(entrusts.Where(item => item.WithdrawFlag == 1).ToList());
                        }
                        else
                        {
                            Entrusts = new ListCollectionView(entrusts);
                        }
                    }
                }
            });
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

            this.MonitorParameter = new HandicapSpreadTradeMonitorParameter();
            this.CurrentGroup = new HandicapSpreadTradeGroupInfo() { Title = "默认" };
            this.MonitorGroups = new ObservableCollection<HandicapSpreadTradeGroupInfo>() { this.CurrentGroup };

            this.QuotationPanel = IoC.Get<IPlugin>("QuotationPanelViewModel") as IQuotationPanel;
            this.DataService = PluginDataService.Create("StandardJsonDataService");

            // The quotation panel follows the same group through the UpdateGroup override, so it
            // must already be assigned above.
            this.UpdateGroup(156);
            this.TradeMenuId = int.Parse(Bribebex.PBOXFAST.Infrastructure.Constant.TOOL_HANDICP_SPREAD_TRADE);
        }

        #endregion 构造函数

        #region 重载

        public override void OnClosed()
        {
            // Monitors stop first, then quote and timer events are detached, so no late callback
            // reaches a closed monitor or data service; base.OnClosed runs last.
            this.CloseMonitors();
            ((IQuoteBase)QuaberixContext.QuoteAdapter).OnPublished -= this.HandicapSpreadTradeViewModel_OnPublished;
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
                ClearanceHandicap = ConfigHelper.Read<Handicap>(PluginGroupName, "ClearanceHandicap", Handicap.SELLFIVE),
            };

            this._parameter = parameter;

            // Both fields hold the same object, so edits made through _parameter in SetParameter
            // are what SaveParameter writes.
            base.Parameter = parameter;
        }

        protected override void SetParameter()
        {
            var viewModel = new HandicapSpreadTradeConfigViewModel(_parameter);
            if (base.WindowManager.ShowDialog(viewModel) == true)
            {
                _parameter.WithdrawRate = viewModel.WithdrawRate;
                _parameter.LimitUpDownPercent = viewModel.LimitUpDownPercent;
                _parameter.ClearanceHandicap = viewModel.ClearanceHandicap;
                // The interval is pushed only when it changed, which avoids taking the lock and
                // touching every monitor for other edits.
                if (_parameter.TimeInterval != viewModel.TimeInterval)
                {
                    _parameter.TimeInterval = viewModel.TimeInterval;
                    // Same lock as HandleInitData, so a monitor never picks up a new interval
                    // while it is being restarted and reset.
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
                    if (int.Parse(DateTime.Now.ToString("yyyyMMdd")) < _parameter.WithdrawBuyTime)
                    {
                        _timer?.Start();
                    }
                }
            }
        }

        protected override void SaveData(bool isTimeSave = false)
        {
            // Group membership is refreshed before the base save so the stored monitors carry
            // their current groups.
            this.UpdateGroupInfo();
            base.SaveData(false);
        }

        protected override void SaveParameter()
        {
            if (base.Parameter is HandicapSpreadTradeParameter parameter)
            {
                ConfigHelper.Save(PluginGroupName, "IsUsed", parameter.IsUsed);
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
            this.SubscribeMessage<SecuEntrustUpdateMessage>(OnSecuEntrustUpdateMessage);
            ((IQuoteBase)QuaberixContext.QuoteAdapter).OnPublished += this.HandicapSpreadTradeViewModel_OnPublished;
        }

        protected override void HandleInitData()
        {
            // IsReady stays false while monitors are restarted and reset, and returns to true only
            // after every one is done.
            lock (_lockObject)
            {
                this.IsReady = false;
                base.LogPlugin.AddLog("准备开始初始化委托买入卖出监测数据！");
                foreach (var item in this._groupMonitorInfo.Values)
                {
                    // Start comes before reset for each monitor.
                    item.StartMonitor();
                    item.ResetMonitor();
                }
                base.LogPlugin.AddLog("初始化委托买入卖出监测数据完成！");
                this.IsReady = true;
            }
        }

        #endregion 重载

        #region 菜单事件

        public ICommand QuoteCodeSelectedCommand => new DelegateCommand(() =>
        {
            base.EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(new H5QuoteCodeMessage() { QuoteCode = this.QuoteCode, GroupId = this.GroupId });
        });

        public ICommand AddCommand => new DelegateCommand(async () =>
        {
            //实例化
            var message = new EntrustTradeMessage()
            {
                QuoteCode = this.QuoteCode,
                StockName = this.StockName,
                StockCode = this.StockCode,
                Handicap = (int)Handicap.BUYONE,
                EntrustTypeText = "配对交易",
                GroupId = this.GroupId
            };

            //显示界面
            var viewModel = new HandicapSpreadTradeAddViewModel(message, this.TargetQuoteCode);
            var result = await base.WindowManager.ShowDialogAsync(viewModel);
            if (result == true) //AddToQueue
            {
                var handicapSpreadTradeInfo = new HandicapSpreadTradeMonitorInfo(message, this.TargetQuoteCode, viewModel.TargetQuote, this.QuotationPanel, viewModel.TagSignal, viewModel.RiskControl, _parameter.TimeInterval) { GroupId = this.GroupId };
                // Deleting a monitor must remove it from both the lookup and the bound list, or
                // the commands would keep acting on it.
                handicapSpreadTradeInfo.DeleteInfoHandler = (info) =>
                {
                    this._groupMonitorInfo.Remove(info.Id);
                    this.MonitorInfos.Remove(info);
                };
                this.MonitorInfos.Add(handicapSpreadTradeInfo);
                // Saving happens before the dictionary insert; a negative SaveMenuId skips the
                // save.
                if (this.SaveMenuId > -1)
                {
                    this.SaveData(false);
                }
                // Throws if a monitor with the same Id is already registered.
                this._groupMonitorInfo.Add(handicapSpreadTradeInfo.Id, handicapSpreadTradeInfo);
                handicapSpreadTradeInfo.StartMonitor();
            }
            else //Update
            {
                this.UpdateData(false);
            }
        });

        public ICommand DeleteCommand => new DelegateCommand(() =>
        {
            base.EventAggregator.GetEvent<PubSubEvent<UnSubscribeInfoMessage>>().Publish(new UnSubscribeInfoMessage()
            {

            });
        });

        public ICommand StartCommand => new DelegateCommand(() =>
        {
            foreach (var item in this._groupMonitorInfo.Values)
            {
                item.StartMonitor();
            }
        });

        public ICommand StopCommand => new DelegateCommand(() =>
        {
            foreach (var item in this._groupMonitorInfo.Values)
            {
                item.StopMonitor();
            }
        });

        public ICommand ResetCommand => new DelegateCommand(() =>
        {
            foreach (var item in this._groupMonitorInfo.Values)
            {
                item.ResetMonitor();
            }
        });

        public ICommand ModifyCommand => new DelegateCommand<HandicapSpreadTradeMonitorInfo>((monitor) =>
        {
            monitor.ResetEntrust();
        });

        public ICommand BatchModifyCommand => new DelegateCommand(() =>
        {
            foreach (var item in this.MonitorInfos)
            {
                // Runs over every entry in MonitorInfos, not only those of the current group.
                item.OnModifiedCommand.Execute(null);
            }
        });

        public ICommand MonitorWithdrawBuyCommand => new DelegateCommand(() =>
        {
            foreach (var item in this._groupMonitorInfo.Values)
            {
                if (item.StockCode == null || item.StockCode.TrimStart().StartsWith("0") || item.StockCode.TrimStart().StartsWith("3"))
                {
                    return;   //非深圳主板和创业板股票不处理
                }

                item.MonitorWithdrawBuy = !item.MonitorWithdrawBuy;
                if (item.MonitorWithdrawBuy)
                {
                    if (!item.BuyMonitor)
                    {
                        item.BuyMonitor = true;
                    }
                }
            }
        });

        public ICommand MonitorWithdrawSellCommand => new DelegateCommand(() =>
        {
            foreach (var item in this._groupMonitorInfo.Values)
            {
                if (item.StockCode == null || item.StockCode.TrimStart().StartsWith("0") || item.StockCode.TrimStart().StartsWith("3"))
                {
                    return;   //非深圳主板和创业板股票不处理
                }

                item.MonitorWithdrawSell = !item.MonitorWithdrawSell;
                if (item.MonitorWithdrawSell)
                {
                    if (!item.SellMonitor)
                    {
                        item.SellMonitor = true;
                    }
                }
            }
        });

        public ICommand BidOneSellCommand => new DelegateCommand(() =>
        {
            foreach (var item in this._groupMonitorInfo.Values)
            {
                if (item.StockCode == null || item.StockCode.TrimStart().StartsWith("0") || item.StockCode.TrimStart().StartsWith("3"))
                {
                    return;   //非深圳主板和创业板股票不处理
                }

                item.SellAutomatically = !item.SellAutomatically;
            }
        });

        public ICommand ClearanceCommand => new DelegateCommand(() =>
        {
            foreach (var item in this._groupMonitorInfo.Values)
            {
                item.Clearance = !item.Clearance;
            }
        });

        public ICommand WithdrawCheckedCommand => new AsyncCommand<EntrustQryResponse>(async (item) =>
        {
            if (item == null)
            {
                return;
            }

            // 检查集合中是否已存在相同合同号的元素
            bool exists = _withdrawQueue.Any(existingEntrust => existingEntrust.ContractNo == item.ContractNo);

            if (!exists)
            {
                // BlockingCollection is unbounded here, so Add does not block.
                this._withdrawQueue.Add(item);
            }
        });

        public ICommand WithdrawBuyCommand => new AsyncCommand(async () =>
        {
            if (this._groupMonitorInfo.Count < 1)
            {
                return;
            }

            foreach (var item in this._groupMonitorInfo.Values)
            {
                if (item.StockCode == null || item.StockCode.TrimStart().StartsWith("0") || item.StockCode.TrimStart().StartsWith("3"))
                {
                    // Monitors whose code is null or begins with 0 or 3 after leading spaces are
                    // passed over.
                    continue;   // 非深圳主板和创业板股票不处理
                }

                // 使用 Where 和 ToList 来显式地快照 (创建) 一个临时集合
                // 这个临时集合在迭代开始前被创建，其内容是基于当时 _withdrawQueue 的状态。
                // 迭代这个临时集合不会受到 _withdrawQueue 在循环中被修改的影响。
                var entrustsToBatch = this._withdrawQueue
                                        .Where(e => e.EntrustBs != null && e.EntrustBs.Contains("买"))
                                        .ToList();

                // EntrustBatch is called only when at least one buy order is queued.
                if (entrustsToBatch.Any()) // 确保集合不为空
                {
                    // 调用 EntrustBatch 方法进行批量撤单，传递快照后的集合
                    await TradeAccounts.Instance.EntrustBatch(
                        item.Account.CombId,
                        item.Account.CombOrgId,
                        entrustsToBatch,
                        this.GetType().Name + "->WithdrawBuyCommand");
                }
                // Only the first monitor that passes the code filter is used; its account sends
                // the whole batch, and the loop ends whether or not anything was sent.
                break;
            }
        });

        public ICommand WithdrawSellCommand => new AsyncCommand(async () =>
        {
            if (this._groupMonitorInfo.Count < 1)
            {
                return;
            }

            foreach (var item in this._groupMonitorInfo.Values)
            {
                if (item.StockCode == null || item.StockCode.TrimStart().StartsWith("0") || item.StockCode.TrimStart().StartsWith("3"))
                {
                    // Monitors whose code is null or begins with 0 or 3 after leading spaces are
                    // passed over.
                    continue;   // 非深圳主板和创业板股票不处理
                }

                // 使用 Where 和 ToList 来显式地快照 (创建) 一个临时集合
                // 这个临时集合在迭代开始前被创建，其内容是基于当时 _withdrawQueue 的状态。
                // 迭代这个临时集合不会受到 _withdrawQueue 在循环中被修改的影响。
                var entrustsToBatch = this._withdrawQueue
                                        .Where(e => e.EntrustBs != null && e.EntrustBs.Contains("卖"))
                                        .ToList();

                // EntrustBatch is called only when at least one sell order is queued.
                if (entrustsToBatch.Any()) // 确保集合不为空
                {
                    // 调用 EntrustBatch 方法进行批量撤单，传递快照后的集合
                    await TradeAccounts.Instance.EntrustBatch(
                        item.Account.CombId,
                        item.Account.CombOrgId,
                        entrustsToBatch,
                        this.GetType().Name + "->WithdrawSellCommand");
                }
                // Only the first eligible monitor's account is used, and the loop ends after it.
                break;
            }
        });

        public ICommand WithdrawAllCommand => new AsyncCommand(async () =>
        {
            if (this._groupMonitorInfo.Count < 1)
            {
                return;
            }

            foreach (var item in this._groupMonitorInfo.Values)
            {
                if (item.StockCode == null || item.StockCode.TrimStart().StartsWith("0") || item.StockCode.TrimStart().StartsWith("3"))
                {
                    // Monitors whose code is null or begins with 0 or 3 after leading spaces are
                    // passed over.
                    continue;   // 非深圳主板和创业板股票不处理
                }

                // 直接将整个 _withdrawQueue 作为快照传递给 EntrustBatch
                // 因为 _withdrawQueue 代表了所有可以被撤的条目。
                var allEntrusts = _withdrawQueue.ToList(); // 显式地将所有条目复制到临时集合中

                // Sends every queued order, buy and sell alike, in one batch.
                if (allEntrusts.Any()) // 确保集合不为空
                {
                    await TradeAccounts.Instance.EntrustBatch(
                        item.Account.CombId,
                        item.Account.CombOrgId,
                        allEntrusts, // 传递快照
                        this.GetType().Name + "->WithdrawAllCommand");
                }
                // Only the first eligible monitor's account is used, and the loop ends after it.
                break;
            }
        });

        public ICommand RefreshCommand => new AsyncCommand(async () =>
        {
            if (this._groupMonitorInfo.Count < 1)
            {
                return;
            }

            // The order query goes through the account of whichever monitor the dictionary yields
            // first; with no monitors the command returns early above.
            await _groupMonitorInfo.Values.First().Account.DataService.EntrustQry();
        });

        #endregion 菜单事件

        #region 分组

        public ICommand AddGroupCommand => new DelegateCommand(() =>
        {
            int groupId = 0;
            if (MonitorGroups.Count > 0)
            {
                // The next Id is one past the highest, so gaps left by deleted groups are not
                // reused: Ids 0, 1 and 4 give 5.
                groupId = this.MonitorGroups.Max(item => item.Id) + 1;
            }
            var monitorGroupInfo = new HandicapSpreadTradeGroupInfo() { Id = groupId, Title = $"分组[{groupId}]" };
            this.MonitorGroups.Add(monitorGroupInfo);
            this.CurrentGroup = monitorGroupInfo;
        });

        public ICommand DeleteGroupCommand => new DelegateCommand<HandicapSpreadTradeGroupInfo>((groupInfo) =>
        {
            // The last remaining group cannot be deleted, so there is always a group to fall back
            // to.
            if (this.MonitorGroups.Count < 2)
            {
                this.AlertService.Error("主分组不允许删除！");
                return;
            }
            // Copied to a list first, because removing from MonitorInfos while enumerating it
            // directly would throw.
            var monitors = this.MonitorInfos.Where(item => item.GroupId == groupInfo.Id).ToList();
            foreach (var monitor in monitors)
            {
                this.MonitorInfos.Remove(monitor);
            }
            this.MonitorGroups.Remove(groupInfo);
            // After a delete, selection falls back to the first group in the list.
            this.CurrentGroup = this.MonitorGroups[0];
        });

        public ICommand RenameGroupCommand => new DelegateCommand<HandicapSpreadTradeGroupInfo>((groupInfo) =>
        {
            var viewModel = new RenameViewModel(groupInfo.Title) { Title = "重命名" };
            if (base.WindowManager.ShowDialog(viewModel) == true)
            {
                groupInfo.Title = viewModel.Name;
            }
        });

        #endregion 分组

        #region 方法

        /// <summary>
        /// 定时撤撑板买入
        /// </summary>
        private void CancelBuyTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Uses the event's SignalTime, not the current clock, so a delayed callback is judged
            // by when it was raised.
            int hour = e.SignalTime.Hour;
            int minute = e.SignalTime.Minute;
            // Buy withdrawal fires on any tick within 14:56, so it can run more than once if the
            // timer ticks more often than once a minute.
            if (hour == 14 && minute == 56)
            {
                this.WithdrawBuyCommand.Execute(null);  // 定时撤撑板买入
            }
            // From 15:00 on the timer stops itself; SetParameter may start it again.
            if (hour == 15)
            {
                _timer.Stop();
            }
        }

        #endregion 方法
    }
}
