/*
 * Runs a per-stock limit-up buying monitor inside a trading plugin. Each LimitupEntrustMonitor
 * watches quote snapshots, and once the last price reaches the up price and the bid-one volume
 * passes a threshold, the planned quantity is split into up to four buy orders at the up price.
 * Order status from the trade data is cached in EntrustQryResponses and folded into
 * MonitorEntrustInfos. UpdateWorkState and UpdateMonitorState then map it into each monitor's
 * WorkState and State, which can trigger an automatic withdrawal within a delay measured from the
 * order time once a deal exists. OnOpened must run first: it creates the collections, loads
 * monitors and templates from user config, and hooks order, deal and quote events. OnClosed writes
 * everything back and removes the quote handler.
 */
using QUABERIX.Core;
using System;
using System.Collections.Concurrent;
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
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// MEF exports this screen under the contract name with IScreen as its type. NonShared gives
    /// each import its own instance, so every opened screen has its own monitors, caches and
    /// subscriptions.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ChaseLimitUpViewModel", typeof(IScreen))]
    public class ChaseLimitUpViewModel : Plugin
    {
        /// <summary>
        /// 涨停监控数据集
        /// </summary>
        public ObservableCollection<LimitupEntrustMonitor> Monitors
        {
            // Created empty in OnOpened before LoadConfig runs. LoadMonitors, AddNewMonitor and
            // RemoveMonitor change it, and lookups by StockCode across the class take the first
            // match.
            get { return GetValue(() => Monitors); }
            set { SetValue(() => Monitors, value); }
        }
        /// <summary>
        /// 选中项
        /// </summary>
        public LimitupEntrustMonitor SelectedItem
        {
            // Set by OnSelectedChanged to the first selected row. UpdateSelectedMonitor edits only
            // this one, while delete, start and stop work on SelectedItems.
            get { return GetValue(() => SelectedItem); }
            set { SetValue(() => SelectedItem, value); }
        }
        public IEnumerable<LimitupEntrustMonitor> SelectedItems
        {
            // Holds a lazy projection of the grid's selection with each row cast to
            // LimitupEntrustMonitor, or null when nothing is selected.
            get { return GetValue(() => SelectedItems); }
            set { SetValue(() => SelectedItems, value); }
        }
        /// <summary>
        /// 默认参数模板
        /// </summary>
        public ChaseLimitUpParaTemplateInfo DefaultParaTemplate
        {
            // Template handed to the add and modify dialogs. LoadConfig fills it from the user's
            // saved node or the system default, and SaveConfig writes it back.
            get { return GetValue(() => DefaultParaTemplate); }
            set { SetValue(() => DefaultParaTemplate, value); }
        }
        public ObservableCollection<MonitorEntrustInfo> MonitorEntrustInfos
        {
            // Holds one entry per stock that has placed orders, each with a Details row per order
            // number. Entries come from EntrustMonitor or from saved config, and RemoveMonitor
            // drops them.
            get { return GetValue(() => MonitorEntrustInfos); }
            set { SetValue(() => MonitorEntrustInfos, value); }
        }
        public bool ShowUncompleteOnly
        {
            get { return GetValue(() => ShowUncompleteOnly); }
            set { SetValue(() => ShowUncompleteOnly, value); }
        }
        public ConcurrentDictionary<string, EntrustQryResponse> EntrustQryResponses
        {
            // Caches order query responses keyed by order number. QueryEntrust fills it, and it is
            // read when refreshing details or collecting orders to withdraw. It is touched from
            // Task.Run bodies and from background-thread event handlers.
            get { return GetValue(() => EntrustQryResponses); }
            set { SetValue(() => EntrustQryResponses, value); }
        }
        /// <summary>
        /// 设置参数
        /// </summary>
        public ICommand SetPara
        {
            // Each command property builds a new command on every read; the work itself runs in
            // the private methods below.
            get { return new DelegateCommand(() => this.SetParaTemplate()); }
        }

        /// <summary>
        /// 添加新的监控项
        /// </summary>
        public ICommand AddMonitor
        {
            get
            {
                return new DelegateCommand(() => this.AddNewMonitor());
            }
        }

        /// <summary>
        /// 修改选中项
        /// </summary>
        public ICommand UpdateMonitor
        {
            get
            {
                return new DelegateCommand(() => this.UpdateSelectedMonitor());
            }
        }

        /// <summary>
        /// 删除选中项
        /// </summary>
        public ICommand DeleteMonitor
        {
            get
            {
                return new DelegateCommand(() => this.DeleteSelectedMonitors());
            }
        }

        /// <summary>
        /// 开始监控对应的任务
        /// </summary>
        public ICommand StartMonitor
        {
            get
            {
                return new DelegateCommand(() => this.StartSelectedMonitors());
            }
        }

        /// <summary>
        /// 停止监控对应的任务
        /// </summary>
        public ICommand StopMonitor
        {
            get
            {
                return new DelegateCommand(() => this.StopSelectedMonitors());
            }
        }
        /// <summary>
        /// 选中项改变命令
        /// </summary>
        public ICommand SelectedChangedCommand
        {
            get
            {
                return new DelegateCommand<IEnumerable<object>>(items => this.OnSelectedChanged(items));
            }
        }
        /// <summary>
        /// 刷新命令
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                // AsyncCommand wraps Refresh, which queries every stock with orders on a worker
                // thread.
                return new AsyncCommand(() => this.Refresh());
            }
        }
        /// <summary>
        /// 双击表格行命令
        /// </summary>
        public ICommand RowDoubleClickCommand
        {
            get
            {
                // Double-clicking a row does the same as WithDrawCommand: every cached order of
                // that row's stock is passed to Withdraw, not just the clicked one.
                return new AsyncCommand<IEnumerable<object>>((items) => this.WithdrawSelected(items));
            }
        }


        /// <summary>
        /// 撤销命令
        /// </summary>
        public ICommand WithDrawCommand
        {
            get
            {
                return new AsyncCommand<IEnumerable<object>>((items) => this.WithdrawSelected(items));
            }
        }

        #region 私有方法
        private void SetParaTemplate()
        {
            // Modify mode edits the default template. On confirm the dialog's template is copied
            // into a new ChaseLimitUpParaTemplateInfo rather than kept.
            var vm = new ChaseLimitUpParaTemplateViewModel(DefaultParaTemplate, TemplateEditMode.Modify);
            // ShowDialog's result is cast to bool, and cancelling returns without touching
            // DefaultParaTemplate.
            if (!(bool)WindowManager.ShowDialog(vm)) return;
            this.DefaultParaTemplate = new ChaseLimitUpParaTemplateInfo(vm.ParaTemplate);
        }

        private void AddNewMonitor()
        {
            var vm = new ChaseLimitUpParaTemplateViewModel(DefaultParaTemplate, TemplateEditMode.Add);
            // Stock codes already monitored are handed to the dialog as ExistMonitors.
            vm.ExistMonitors = this.Monitors.Select(i => i.StockCode).ToList();
            var result = (bool)WindowManager.ShowDialog(vm);
            var inputConfirmResponse = vm.InputConfirmResponse;

            // A monitor is added only when the dialog was confirmed and both the confirmation
            // response and the template are present.
            if (!result || inputConfirmResponse == null||vm.ParaTemplate==null) return;
            var monitor = new LimitupEntrustMonitor(inputConfirmResponse, vm.ParaTemplate);
            this.Monitors.Add(monitor);
        }

        private void UpdateSelectedMonitor()
        {
            if (this.SelectedItem == null) return;
            // Update mode opens on the selected monitor's own template and stock code; the result
            // replaces that monitor's template with a copy.
            var vm = new ChaseLimitUpParaTemplateViewModel(SelectedItem.ParaTemplate, TemplateEditMode.Update);
            vm.StockCode = SelectedItem.StockCode;
            if (!(bool)WindowManager.ShowDialog(vm)) return;
            SelectedItem.ParaTemplate = new ChaseLimitUpParaTemplateInfo(vm.ParaTemplate);
        }

        private void DeleteSelectedMonitors()
        {
            if (this.SelectedItems != null && SelectedItems.Count() > 0)
            {
                // Codes are copied into a list first, so the loop does not enumerate SelectedItems
                // while RemoveMonitor changes Monitors.
                var codes = this.SelectedItems.Select(i => i.StockCode).ToList();
                foreach (var code in codes)
                {
                    this.RemoveMonitor(code);
                }
                
            }
            // The selection is cleared whether or not anything was deleted.
            SelectedItem = null;
        }

        private void StartSelectedMonitors()
        {
            if (this.SelectedItems != null && SelectedItems.Count() > 0)
            {
                foreach (var item in SelectedItems)
                {
                    // StartMonitorItem skips monitors outside their time window or not in Stop, so
                    // a mixed selection starts only the eligible rows.
                    this.StartMonitorItem(item);
                }
            }
        }

        private void StopSelectedMonitors()
        {
            if (this.SelectedItems != null && SelectedItems.Count() > 0)
            {
                foreach (var item in SelectedItems)
                {
                    // Completed and Error monitors keep their state here; only their quote
                    // subscription is cancelled.
                    this.StopMonitorItem(item);
                }
            }

        }

        private void OnSelectedChanged(IEnumerable<object> items)
        {
            // An empty or null selection clears both SelectedItem and SelectedItems.
            if (items != null && items.Count() > 0)
            {
                // Select is lazy, so SelectedItems re-reads items on each enumeration. A row that
                // is not a LimitupEntrustMonitor becomes a null entry.
                this.SelectedItems = items.Select(i => i as LimitupEntrustMonitor);
                this.SelectedItem = this.SelectedItems.First();
                return;
            }

            this.SelectedItem = null;
            this.SelectedItems = null;
        }

        private Task WithdrawSelected(IEnumerable<object> items)
        {
            // IsIdle stays false while the worker task runs, so the view can show it as busy.
            return Task.Run(() =>
            {
                this.IsIdle = false;
                if (items != null && items.Count() > 0)
                {
                    // Only the first selected item is used. A summary row (MonitorEntrustInfo) and
                    // a detail row (MonitorEntrustDetailInfo) are both resolved to their stock
                    // code, then that stock is withdrawn and refreshed.
                    var entrustInfo = items.FirstOrDefault() as MonitorEntrustInfo;
                    if (entrustInfo != null)
                    {
                        var infos = this.EntrustQryResponses.Values.Where(i => i.StockCode == entrustInfo.StockCode).ToList();
                        this.Withdraw(infos);
                        this.RefreshEntrustInfo(entrustInfo.StockCode);
                    }

                    var detail = items.FirstOrDefault() as MonitorEntrustDetailInfo;
                    if (detail != null)
                    {
                        var infos = this.EntrustQryResponses.Values.Where(i => i.StockCode == detail.StockCode).ToList();
                        this.Withdraw(infos);
                        this.RefreshEntrustInfo(detail.StockCode);
                    }

                }
                this.IsIdle = true;
            });
        }

        private void LoadConfig()
        {
            var userName = this.SecuUser.ClientId;
            // The user's node is keyed by ClientId plus a fixed suffix, the same key SaveConfig
            // writes.
            var userTemplate = this.Global.UserConfig.GetItem($"{userName}{"-涨停买入模板"}");
            // With no saved node the system default template is used, and no monitors or orders
            // are loaded.
            if (userTemplate == null)
            {
                var defaultTemplate = this.Global.SystemConfig.GetItem($"{"默认参数模板"}");
                this.DefaultParaTemplate = new ChaseLimitUpParaTemplateInfo(defaultTemplate);
                return;
            }
            // The user node itself holds the default template fields, since SaveConfig passes this
            // key to SaveParaTemplate.
            this.DefaultParaTemplate = new ChaseLimitUpParaTemplateInfo(userTemplate);

            // 遍历配置，解析涨停买入模板
            var table = userTemplate[$"{"配置表"}"];
            this.LoadMonitors(table);
            //遍历委托信息，查询委托状态
            this.LoadEntrustInfos();

        }

        private void LoadMonitors(ConfigItem table)
        {

            // A missing table leaves Monitors empty.
            if (table == null) return;
            foreach (var item in table.Items)
            {
                // Each child of the table is one monitor, and its key is the stock code, as
                // SaveConfig writes it.
                var monitor = new LimitupEntrustMonitor(item);
                this.Monitors.Add(monitor);
                if (item[$"{"委托列表"}"] != null)
                {
                    // The saved bid-one amounts from before and after ordering are restored. A
                    // missing value is read as 0.
                    var monitorEntrustInfo = new MonitorEntrustInfo()
                    {
                        StockCode = item.Key,
                        StockName = monitor.StockName,
                        EntrustAmountFront = Convert.ToInt64(item[$"{"封板前一档金额"}"].Value ?? $"{0}"),
                        EntrustAmountBehind = Convert.ToInt64(item[$"{"封板当前一档金额"}"].Value ?? $"{0}"),
                    };
                    // Order numbers are the child keys of the order list, stored by SaveConfig
                    // with empty values. The info is added only when at least one number exists,
                    // so every MonitorEntrustInfo loaded here has Details.
                    var entrustNos = item[$"{"委托列表"}"].Items.Select(i => i.Key);
                    if (entrustNos != null && entrustNos.Count() > 0)
                    {
                        foreach (var entrustNo in entrustNos)
                        {
                            var detail = new MonitorEntrustDetailInfo()
                            {
                                EntrustNo = entrustNo,
                                StockCode = item.Key,
                                StockName = monitor.StockName,
                            };
                            monitorEntrustInfo.Details.Add(detail);
                        }
                        this.MonitorEntrustInfos.Add(monitorEntrustInfo);
                    }

                }
            }

        }
        /// <summary>
        /// 查询已保存的委托信息，并设置对应监控项的状态
        /// </summary>
        private void LoadEntrustInfos()
        {
            foreach (var entrustInfo in MonitorEntrustInfos)
            {
                // Only infos with order numbers are processed; their monitors otherwise keep the
                // state they were loaded with.
                var list = entrustInfo.Details.Select(i => i.EntrustNo).ToList();
                if (list != null && list.Count() > 0)
                {
                    // QueryEntrust is async void and not awaited. The next step copies whatever
                    // responses are already in EntrustQryResponses into the details.
                    list.ForEach(no => QueryEntrust(no));
                    entrustInfo.Details.ForEach(detail => 
                    {
                        if (EntrustQryResponses.ContainsKey(detail.EntrustNo))
                        {
                            entrustInfo.UpdateEntrustQryResponse(EntrustQryResponses[detail.EntrustNo]);
                        }
                    });
                    // Single expects exactly one monitor with this stock code; LoadMonitors
                    // created a monitor for each info it added.
                    var monitor = Monitors.Single(i => i.StockCode == entrustInfo.StockCode);
                   
                    // WorkState is derived first because UpdateMonitorState maps it onto State.
                    UpdateWorkState(monitor);
                    UpdateMonitorState(monitor);

                }
            }
        }

        private void SaveConfig()
        {
            var userName = this.SecuUser.ClientId;
            // The user node is written first, then the default template fields beneath it.
            this.Global.UserConfig.SetItem($"{userName}{"-涨停买入模板"}", $"{"配置表"}");
            this.SaveParaTemplate($"{userName}{"-涨停买入模板"}", this.DefaultParaTemplate);
            var table = this.Global.UserConfig.GetItem($"{userName}{"-涨停买入模板/配置表"}");
            if (table != null)
            {
                // Stored rows are cleared so monitors deleted since loading are not written back;
                // every current monitor is then rewritten.
                table.Items.Clear();
            }
            foreach (var monitor in this.Monitors)
            {

                // Each monitor's values sit under the table keyed by its stock code, matching how
                // LoadMonitors reads item keys.
                var monitorKey = $"{userName}{"-涨停买入模板/配置表/"}{monitor.StockCode}";
                this.Global.UserConfig.SetItem($"{monitorKey}{"/ExchangeType"}", monitor.ExchangeType);
                this.Global.UserConfig.SetItem($"{monitorKey}{"/StockName"}", monitor.StockName);
                this.Global.UserConfig.SetItem($"{monitorKey}{"/PlanAmount"}", monitor.PlanAmount);
                this.SaveParaTemplate($"{monitorKey}{"/ParaTemplate"}", monitor.ParaTemplate);

                // Order data is saved only for stocks with a MonitorEntrustInfo: the two bid-one
                // amounts, plus each order number as an empty-valued key, which LoadMonitors reads
                // back.
                var existInfo = MonitorEntrustInfos.FirstOrDefault(i => i.StockCode == monitor.StockCode);
                if (existInfo != null)
                {
                    this.Global.UserConfig.SetItem($"{monitorKey}{"/封板前一档金额"}", existInfo.EntrustAmountFront);
                    this.Global.UserConfig.SetItem($"{monitorKey}{"/封板当前一档金额"}", existInfo.EntrustAmountBehind);
                    foreach (var detail in existInfo.Details)
                    {
                        this.Global.UserConfig.SetItem($"{monitorKey}{"/委托列表/"}{detail.EntrustNo}", "");
                    }
                }
            }

        }

        private void UpdateWorkState(LimitupEntrustMonitor monitor)
        {
            // Only an info with at least one detail counts; a monitor without one keeps its
            // current WorkState.
            var monitorEntrustInfo = this.MonitorEntrustInfos.FirstOrDefault(i => i.StockCode == monitor.StockCode && i.Details.Count > 0);
            if (monitorEntrustInfo != null && monitorEntrustInfo.Details.Count > 0)
            {
                //根据委托信息设置监控项的状态
                var states = monitorEntrustInfo.Details.Select(i => i.State);
                // Branch order matters because some status sets pass more than one test. For
                // example, {'8','8'} gives Dealed and {'1','2'} gives Entrusting. {'8','2'} fails
                // every earlier test and reaches the last Dealing branch. {'6','2'} matches
                // nothing, logs a warning and leaves WorkState unchanged.
                if (states.All(i => i == '8'))
                {
                    monitor.WorkState = MonitorWorkState.Dealed;
                }
                else if (states.Any(i => i == '9'))
                {
                    // Any detail with status '9' marks the stock EntrustFailed unless every detail
                    // is '8'.
                    monitor.WorkState = MonitorWorkState.EntrustFailed;
                }
                else if (states.All(i => i == '6'))
                {
                    monitor.WorkState = MonitorWorkState.WithDrawed;
                }
                else if (states.All(i => i == '3') || states.Any(i => i == '5'))
                {
                    // For these statuses the quantities decide. Dealt plus withdrawn equal to the
                    // ordered amount gives WithDrawed, less gives WithDrawing, and more leaves
                    // WorkState unchanged. Example: ordered 1000, dealt 300, withdrawn 700 gives
                    // WithDrawed.
                    if (monitorEntrustInfo.DealedAmount + monitorEntrustInfo.DrawedAmount == monitorEntrustInfo.EntrustAmount)
                    {
                        monitor.WorkState = MonitorWorkState.WithDrawed;
                    }
                    else if (monitorEntrustInfo.DealedAmount + monitorEntrustInfo.DrawedAmount < monitorEntrustInfo.EntrustAmount)
                    {
                        monitor.WorkState = MonitorWorkState.WithDrawing;
                    }
                }
                else if (states.All(i => i == '2'))
                {
                    monitor.WorkState = MonitorWorkState.Entrusted;
                }
                else if (states.All(i => i == '2' || i == '1' || i == '0'))
                {
                    monitor.WorkState = MonitorWorkState.Entrusting;
                }
                else if (states.Any(i => i == '7' || i == '4'))
                {
                    monitor.WorkState = MonitorWorkState.Dealing;
                }
                else if (states.All(i => i == '8' || i == '2' || i == '1' || i == '0') &&
                    states.Any(i => i == '8' || i == '7'))
                {
                    monitor.WorkState = MonitorWorkState.Dealing;
                }
                else
                {
                    Bribebex.PBOXFAST.Infrastructure.LogHelper.LogWarn($"{"委托集合状态异常"}");
                }
            }
        }

        private void UpdateMonitorState(LimitupEntrustMonitor monitor)
        {
            // Maps WorkState onto State. None and the in-progress work states only promote a
            // monitor out of Prepare, so Stop, Start or LimitUp are left alone there. Finished and
            // failed work states overwrite State whatever it was.
            switch (monitor.WorkState)
            {
                case MonitorWorkState.None:
                    {
                        //此时状态为未开始时设置为开始
                        if (monitor.State == MonitorState.Prepare)
                        {
                            monitor.State = MonitorState.Start;
                        }
                        break;
                    }
                case MonitorWorkState.Entrusting:
                case MonitorWorkState.Entrusted:
                case MonitorWorkState.Dealing:
                case MonitorWorkState.WithDrawing:
                    {
                        //此时任务状态未进行中时设置为进行中
                        if (monitor.State == MonitorState.Prepare)
                        {
                            monitor.State = MonitorState.Dealing;
                        }
                        break;
                    }
                case MonitorWorkState.Dealed:
                case MonitorWorkState.WithDrawed:
                    {
                        monitor.State = MonitorState.Completed;
                        break;
                    }
                case MonitorWorkState.EntrustFailed:
                case MonitorWorkState.WithDrawedFailed:
                    {
                        monitor.State = MonitorState.Error;
                        break;
                    }
            }
        }

        /// <summary>
        /// Writes a template under key with the names ChaseLimitUpParaTemplateInfo reads it by.
        /// </summary>
        private void SaveParaTemplate(string key, ChaseLimitUpParaTemplateInfo template)
        {
            this.Global.UserConfig.SetItem($"{key}{"/BEGIN_ENTRUST_AMOUNT_TYPE"}", template.BeginEntrustAmountType);
            this.Global.UserConfig.SetItem($"{key}{"/ENTRUST_AMOUNT_TYPE"}", template.EntrustAmountType);
            this.Global.UserConfig.SetItem($"{key}{"/BEGIN_ENTRUST_AMOUNT"}", template.BeginEntrustAmount);
            this.Global.UserConfig.SetItem($"{key}{"/ENTRUST_AMOUNT"}", template.EntrustAmount);
            this.Global.UserConfig.SetItem($"{key}{"/ENTRUST_NUMBER_FLAG"}", template.NumberFlag);
            this.Global.UserConfig.SetItem($"{key}{"/AUTO_DRAW_DELAY"}", template.AutoDrawDelay);
            this.Global.UserConfig.SetItem($"{key}{"/ENTRUST_CONFIRM"}", template.EntrustConfirm);
            this.Global.UserConfig.SetItem($"{key}{"/DRAW_CONFIRM"}", template.DrawConfirm);
            // Begin and end times are stored as long time strings rather than as DateTime values.
            this.Global.UserConfig.SetItem($"{key}{"/BEGIN_TIME"}", template.BeginTime.ToLongTimeString());
            this.Global.UserConfig.SetItem($"{key}{"/END_TIME"}", template.EndTime.ToLongTimeString());
        }

        private async void QueryEntrust(string entrustNo)
        {
            // The trade data's order dictionary is loaded on demand when it is still null. A
            // failed load is logged and this order is skipped.
            if (this.SecuUser.TradeData.EntrustDictionary == null)
            {
                var result = await this.SecuUser.TradeData.QueryEntrustInfo();
                if (result.HasError == true)
                {
                    Bribebex.PBOXFAST.Infrastructure.LogHelper.LogError(result.ErrorInfo);
                    return;
                }

            }

            // Only orders present in the dictionary are cached. The entry is added or replaced by
            // order number, so a newer query overwrites an older response.
            if (this.SecuUser.TradeData.EntrustDictionary != null &&
                this.SecuUser.TradeData.EntrustDictionary.Keys.Contains(entrustNo))
            {
                var ent = this.SecuUser.TradeData.EntrustDictionary[entrustNo];
                if (ent != null)
                {
                    if (!this.EntrustQryResponses.Keys.Contains(ent.EntrustNo))
                    {
                        this.EntrustQryResponses.TryAdd(ent.EntrustNo, ent);
                    }
                    else
                    {
                        this.EntrustQryResponses[ent.EntrustNo] = ent;
                    }
                }
            }
        }

        private void RemoveMonitor(string stockCode)
        {
            //更新界面
            Monitors.Remove(Monitors.FirstOrDefault(i => i.StockCode == stockCode));
            // Removing the monitor also drops its order info and the cached response of each of
            // its order numbers, so later refreshes and withdrawals no longer see them.
            var monitorEntrustInfo = MonitorEntrustInfos.FirstOrDefault(i => i.StockCode == stockCode);
            if (monitorEntrustInfo != null)
            {
                var nos = monitorEntrustInfo.Details.Select(i => i.EntrustNo);
                if (nos != null && nos.Count() > 0)
                {
                    foreach (var no in nos)
                    {
                        if (this.EntrustQryResponses.Keys.Contains(no))
                        {
                            EntrustQryResponse res = null;
                            if (this.EntrustQryResponses.TryGetValue(no, out res))
                            {
                                this.EntrustQryResponses.TryRemove(no, out res);
                            }
                        }
                    }
                }
                MonitorEntrustInfos.Remove(monitorEntrustInfo);
            }
        }

        private void StartMonitorItem(LimitupEntrustMonitor monitor)
        {
            // A monitor starts only when the current time lies between the template's begin and
            // end times and its State is Stop; otherwise nothing changes.
            if (DateTime.Now < monitor.ParaTemplate.BeginTime || DateTime.Now > monitor.ParaTemplate.EndTime || monitor.State != MonitorState.Stop)
            {
                return;
            }
            // Prepare lets UpdateMonitorState move the monitor to Start when WorkState is None, to
            // Dealing for work in progress, or to Completed or Error for finished or failed
            // orders.
            monitor.State = MonitorState.Prepare;
            UpdateWorkState(monitor);
            this.UpdateMonitorState(monitor);
            // Returns early unless the state is Start, Dealing or LimitUp.
            // Otherwise the plan amount is computed and quotes are subscribed.
            if (monitor.State != MonitorState.Start && monitor.State != MonitorState.Dealing && monitor.State != MonitorState.LimitUp)
            {
                return;
            }
            if (monitor.MarketCode == null)
            {
                // MarketCode is filled lazily from the first market code mapped from ExchangeType;
                // Subscribe and Unsubscribe do the same.
                monitor.MarketCode = monitor.ExchangeType.ExchangeTypeToMarketCodes().FirstOrDefault();
            }
            var snapshot = QuoteHelper.GetSnapshot(monitor.StockCode, monitor.MarketCode);
            if (monitor.ParaTemplate.EntrustAmountType == AmountType.Proportion)
            {
                if (snapshot != null && snapshot.LastPrice > 0)
                {
                    //解决监控项计划总额度为0的问题
                    //原因为，第一次配置参数计算总额度时，行情快照返回为null
                    //所以第1次计划总额度为0
                    //这里重新计算计划总额度
                    var assetBalanceTemp = (decimal)this.Global.SecuUser.TradeData.CapitalInfo.AssetBalance;
                    var lastPrice = snapshot.LastPrice;
                    // In proportion mode the template amount is a percentage of asset balance,
                    // divided by the last price and truncated to a long. Example: balance
                    // 1,000,000, 10 percent, price 12: 100,000 / 12 / 100 = 83.33, times 100 gives
                    // PlanAmount 8333, which EntrustMonitor divides into 83 lots. Without a usable
                    // snapshot PlanAmount keeps its earlier value.
                    var usedAmount = assetBalanceTemp * monitor.ParaTemplate.EntrustAmount / 100 / lastPrice / 100;
                    monitor.PlanAmount = (long)(usedAmount * 100);
                }
            }
            else
            {
                // In fixed mode the template amount counts lots and is stored times 100; for
                // example, 50 gives PlanAmount 5000.
                monitor.PlanAmount = (long)monitor.ParaTemplate.EntrustAmount * 100;
            }

            // The current snapshot is processed once before subscribing, so a stock already at its
            // up price can trigger without waiting for the next quote.
            ProcessSnapshot(monitor, snapshot);
            this.Subscribe(monitor);
        }

        private void Subscribe(LimitupEntrustMonitor monitor)
        {
            if (monitor.MarketCode == null)
            {
                monitor.MarketCode = monitor.ExchangeType.ExchangeTypeToMarketCodes().FirstOrDefault();
            }
            if (monitor.StockCodeKey == null)
            {
                monitor.StockCodeKey = new QUABERIX.Common.Models.QuoteCode(monitor.StockCode, monitor.MarketCode);
            }
            // Subscribes this view model to FenShi snapshots for the key; Unsubscribe cancels with
            // the same key and subscriber.
            QuoteHelper.SubscribeSnapshot(monitor.StockCodeKey, this, QUABERIX.Common.Models.SubscribeType.FenShi, null);
        }

        private void ProcessSnapshot(LimitupEntrustMonitor monitor, QUABERIX.Common.Models.QuoteSnapshot snapshot)
        {
            // Snapshots without circulating shares or bid levels are ignored. Otherwise the
            // monitor stores the snapshot, the bid-one amount times 100, and circulating shares in
            // units of 10,000.
            if (snapshot != null && snapshot.CirculationShares > 0M && snapshot.BidInfos != null && snapshot.BidInfos.Count > 0)
            {
                monitor.QuoteSnapshot = snapshot;
                monitor.BuyFirstAmount = snapshot.BidInfos[0].Amount * 100L;
                monitor.CirculationAmount = snapshot.CirculationShares / 10000M;

                // A started monitor becomes LimitUp once the last price reaches the up price.
                // Nothing in this method moves it back if the price later drops.
                if (monitor.State == MonitorState.Start && snapshot.LastPrice >= snapshot.UpPrice)
                {
                    monitor.State = MonitorState.LimitUp;
                }
                if (monitor.State == MonitorState.LimitUp)
                {

                    var entrustInfo = this.MonitorEntrustInfos.FirstOrDefault(i => i.StockCode == monitor.StockCode);
                    // An existing order info, an order in progress or earlier orders end the
                    // check, so a monitor does not order again here.
                    if (entrustInfo != null || monitor.IsEntrusting || monitor.HasEntrusted)
                    {
                        return;
                    }
                    // The trigger threshold is a percentage of circulating shares in proportion
                    // mode, otherwise the template amount times 100, and it is compared with the
                    // bid-one amount times 100. Example: fixed 5000 gives 500,000, reached at
                    // bid-one amount 5000. Proportion 1 with 100,000,000 shares gives 1,000,000,
                    // reached at bid-one amount 10,000.
                    var temp = monitor.ParaTemplate.BeginEntrustAmountType == AmountType.Proportion ?
                        snapshot.CirculationShares * monitor.ParaTemplate.BeginEntrustAmount / 100 :
                        monitor.ParaTemplate.BeginEntrustAmount * 100;
                    if (snapshot.BidInfos[0].Amount * 100 >= temp)
                    {
                        if (monitor.ParaTemplate.EntrustConfirm && !monitor.IsEntrusting && !monitor.HasEntrusted)
                        {
                            // IsEntrusting is set before the blocking confirmation so snapshots
                            // arriving meanwhile stop at the guard above. Declining stops the
                            // monitor and clears the flag.
                            monitor.IsEntrusting = true;
                            var result = MessageBox.Confirm($"{"股票:"}{monitor.StockCode}{",已经达到开始委托条件，是否开始委托？"}");
                            if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
                            {
                                this.EntrustMonitor(monitor);
                            }
                            else
                            {
                                StopMonitorItem(monitor);
                                monitor.IsEntrusting = false;
                            }
                        }
                        else
                        {
                            this.EntrustMonitor(monitor);
                        }

                        // EntrustMonitor returns to this point at its first await, so these state
                        // updates can run while orders are still being sent.
                        UpdateWorkState(monitor);
                        this.UpdateMonitorState(monitor);
                    }
                }
            }
        }

        private async void EntrustMonitor(LimitupEntrustMonitor monitor)
        {
            // WorkState becomes Entrusting before any order is sent. PlanAmount / 100 gives the
            // lots to split, so 8333 gives 83.
            monitor.WorkState = MonitorWorkState.Entrusting;
            var amounts = this.SplitAmounts(Convert.ToInt64(monitor.ParaTemplate.NumberFlag), monitor.PlanAmount / 100);
            // This single snapshot supplies the up price for every order and the bid-one amount
            // recorded as the amount before ordering.
            var snapshot = QuoteHelper.GetSnapshot(monitor.StockCode, monitor.MarketCode);
            var info = new MonitorEntrustInfo()
            {
                StockCode = monitor.StockCode,
                StockName = monitor.StockName,
                EntrustAmount = monitor.PlanAmount,
            };
            foreach (var amount in amounts)
            {
                // Orders go out one at a time in list order, and entries that are not positive are
                // skipped. Each lot count is sent times 100 at the up price.
                if (amount > 0)
                {

                    var response = await this.Entrust(monitor.StockCode, monitor.ExchangeType,
                        (double)(snapshot.UpPrice), Convert.ToInt32(amount * 100), '1');
                    // The first failed order marks the monitor EntrustFailed with the error as its
                    // remark, stops the monitor and ends the loop.
                    if (response.HasError)
                    {
                        monitor.Remark = response.ErrorInfo;
                        monitor.WorkState = MonitorWorkState.EntrustFailed;
                        this.UpdateMonitorState(monitor);
                        StopMonitorItem(monitor);
                        monitor.IsEntrusting = false;
                        return;
                    }
                    else
                    {
                        // EntrustTime is local time as an HHmmss integer, such as 93015 for
                        // 09:30:15; CheckAutoWithdraw scales it to milliseconds.
                        var responseInfo = new MonitorEntrustDetailInfo()
                        {
                            StockCode = info.StockCode,
                            StockName = info.StockName,
                            Price = snapshot.UpPrice,
                            EntrustAmount = Convert.ToInt32(amount * 100),
                            EntrustNo = response.Response.EntrustNo,
                            EntrustTime = Convert.ToInt32(DateTime.Now.ToString("HHmmss")),
                        };
                        info.Details.Add(responseInfo);
                    }
                }
            }

            // A second snapshot after ordering gives the bid-one amount behind the orders. The
            // info's time is taken from the first order.
            var currSnapshot = QuoteHelper.GetSnapshot(monitor.StockCode, monitor.MarketCode);
            info.EntrustAmountFront = snapshot.BidInfos[0].Amount * 100;
            info.EntrustAmountBehind = currSnapshot.BidInfos[0].Amount * 100;
            info.EntrustTime = info.Details[0].EntrustTime;

            // Only after every order succeeds does the monitor become Dealing and its info get
            // added and refreshed. HasEntrusted then blocks further orders in ProcessSnapshot.
            monitor.State = MonitorState.Dealing;
            this.MonitorEntrustInfos.Add(info);
            this.RefreshEntrustInfo(monitor.StockCode);
            monitor.IsEntrusting = false;
            monitor.HasEntrusted = true;
        }

        private async Task<Reply<EntrustResponse>> Entrust(string stockCode, string exchangeType, double entrustPrice, int entrustAmount, char entrustBS)
        {
            // Builds one order request for this user with entrustBS passed through as given.
            // PtEntrustSrc tags it with this menu's id, as CreateWithdrawRequest does.
            var request = new EntrustRequest(this.SecuUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = entrustPrice,
                EntrustAmount = entrustAmount,
                EntrustBs = entrustBS
            };
            request.PtEntrustSrc = this.TradeMenuId;
            var response = await this.SecuUser.Api.Entrust(request);
            return response;
        }

        private List<long> SplitAmounts(long numberFlag, long totalAmount)
        {
            // Splits a total lot count into four order sizes: two single lots, then pieces based
            // on numberFlag. Examples with numberFlag 37: total 500 gives [1,1,37,461]. Total 2500
            // leaves 2461 in the fourth entry, and its whole thousands move to the third:
            // [1,1,2037,461].
            var list = new List<long> { 0, 0, 0, 0 };

            //第一笔1手打板
            list[0] = 1;
            //第二笔固定1手
            list[1] = 1;
            // A rest exactly equal to numberFlag puts it in the third entry, so numberFlag 37 with
            // total 39 gives [1,1,37,0]. A total below 2 makes the rest negative; with a
            // non-negative numberFlag it lands in the third entry, which EntrustMonitor skips.
            var amount = totalAmount - (list[0] + list[1]);
            if (amount > numberFlag)
            {
                //第3笔是数量标记
                list[2] = numberFlag;
                //第4笔是剩余的手数
                list[3] = amount - numberFlag;

                if (list[3] >= 1000)
                {
                    var multiple = list[3] / 1000;
                    list[3] -= multiple * 1000;
                    list[2] += multiple * 1000;
                }

            }
            else if (amount < numberFlag)
            {
                // When the rest is smaller than numberFlag, its last two digits are tried, then
                // its last digit. Example numberFlag 237: total 30 leaves 28, below 37 but not
                // below 7, giving [1,1,7,21]. Total 5 leaves 3, giving [1,1,3,0].
                var flagRemainder = numberFlag % 100;
                if (amount < flagRemainder)
                {
                    var flagLastDigit = flagRemainder % 10;
                    if (amount < flagLastDigit)
                    {
                        //第3笔是剩余的手数
                        list[2] = amount;
                    }
                    else
                    {
                        //第3笔是数量标记
                        list[2] = flagLastDigit;
                        //第4笔是剩余的手数
                        list[3] = amount - flagLastDigit;
                    }
                }
                else
                {
                    //第3笔是数量标记
                    list[2] = flagRemainder;
                    //第4笔是剩余的手数
                    list[3] = amount - flagRemainder;
                }
            }
            else
            {
                //是数量标记
                list[2] = numberFlag;
            }
            return list;

        }

        private void StopMonitorItem(LimitupEntrustMonitor monitor)
        {
            Unsubscribe(monitor);
            // Quotes are unsubscribed in every case, but only active states move to Stop, so
            // Completed and Error are kept.
            if (monitor.State == MonitorState.Start ||
                monitor.State == MonitorState.Prepare ||
                monitor.State == MonitorState.Dealing ||
                monitor.State == MonitorState.LimitUp
                )
            {
                monitor.State = MonitorState.Stop;
            }
        }

        private void Unsubscribe(LimitupEntrustMonitor monitor)
        {
            if (monitor.MarketCode == null)
            {
                monitor.MarketCode = monitor.ExchangeType.ExchangeTypeToMarketCodes().FirstOrDefault();
            }
            if (monitor.StockCodeKey == null)
            {
                monitor.StockCodeKey = new QUABERIX.Common.Models.QuoteCode(monitor.StockCode, monitor.MarketCode);
            }
            QuoteHelper.CancelSubscribeSnapshot(monitor.StockCodeKey, this, null);
        }

        private void WithdrawMonitor(LimitupEntrustMonitor monitor)
        {
            // Every cached order of the stock goes to Withdraw, which filters out finished ones.
            // HasWithdrawed is set right away because Withdraw is async void and not awaited; the
            // flag stops CheckAutoWithdraw from repeating the withdrawal.
            monitor.WorkState = MonitorWorkState.WithDrawing;
            var code = monitor.StockCode;
            var entrustInfos = this.EntrustQryResponses.Values.Where(i => i.StockCode == code);
            this.Withdraw(entrustInfos.ToList());
            monitor.HasWithdrawed = true;
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // Setup runs on a worker thread with IsIdle false. The collections must exist before
            // LoadConfig adds to them.
            Task.Run(() =>
            {
                this.IsIdle = false;
                this.Monitors = new ObservableCollection<LimitupEntrustMonitor>();
                this.MonitorEntrustInfos = new ObservableCollection<MonitorEntrustInfo>();
                this.EntrustQryResponses = new ConcurrentDictionary<string, EntrustQryResponse>();
                this.LoadConfig();
                // Order and deal update messages for this fund account refresh the named stock on
                // a background thread.
                this.EventAggregator.GetEvent<PubSubEvent<EntrustInfoUpdateMessage>>().Subscribe((message) =>
                {
                    this.RefreshEntrustInfo(message.StockCode);
                }, message => message.FundAccount == this.SecuUser.FundAccount, ThreadOption.BackgroundThread);
                this.EventAggregator.GetEvent<PubSubEvent<DealInfoUpdateMessage>>().Subscribe((message) =>
                {
                    this.RefreshEntrustInfo(message.StockCode);
                }, message => message.FundAccount == this.SecuUser.FundAccount, ThreadOption.BackgroundThread);

                // Published quote snapshots go to QuoteAdapter_OnPublished; OnClosed removes this
                // handler.
                QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;

                // If no saved table exists for this client, the user is told and the template
                // dialog opens.
                var existsUserTemplate = this.Global.UserConfig.GetItem($"{this.SecuUser.ClientId}-涨停买入模板/配置表");

                if (existsUserTemplate == null)
                {
                    MessageBox.Info("检测到您的参数未配置，请先配置参数！");
                    SetParaTemplate();
                }
                this.IsIdle = true;
            });
        }

        /// <summary>
        /// 刷新委托信息
        /// </summary>
        /// <returns></returns>
        public Task Refresh()
        {
            // Refreshes every stock with orders on a worker thread, with IsIdle false meanwhile.
            return Task.Run(() =>
            {
                this.IsIdle = false;
                foreach (var entrust in MonitorEntrustInfos)
                {
                    RefreshEntrustInfo(entrust.StockCode);
                }
                this.IsIdle = true;
            });
        }
        /// <summary>
        /// 撤单
        /// </summary>
        private async void Withdraw(List<EntrustQryResponse> entrustInfos)
        {
            // Orders with status '3', '4', '5', '6', '8' or '9' are left out, and all others go
            // into one batch withdrawal. If none remain, an info message is shown instead.
            var infos = entrustInfos.Where(i => i.EntrustStatus != '4' &&
                  i.EntrustStatus != '5' &&
                  i.EntrustStatus != '6' &&
                  i.EntrustStatus != '8' &&
                  i.EntrustStatus != '9' &&
                  i.EntrustStatus != '3'
                ).ToList();

            if(infos.Count<=0)
            {
                MessageBox.Info($"无可撤单的委托信息");
                return;
            }
            var requestList = infos.Select(i => this.CreateWithdrawRequest(i)).ToList();
            // A failed batch shows its error in a message box.
            var response = await this.SecuUser.BatchWithdraw(requestList);
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo);
            }
        }
        /// <summary>
        /// 监控项状态机
        /// 委托信息结合其它状态，设置监控项状态
        /// </summary>
        private void RefreshEntrustInfo(string stockCode)
        {
            // Stocks without an info, or without order numbers, are skipped.
            var entrustInfo = this.MonitorEntrustInfos.FirstOrDefault(i => i.StockCode == stockCode);
            if (entrustInfo == null) return;
            var nos = entrustInfo.Details.Select(i => i.EntrustNo).ToList();
            if (nos == null || nos.Count() <= 0) return;
            // The queries start without being awaited, so the details take whatever responses are
            // cached at this point.
            nos.ForEach(no => QueryEntrust(no));
            entrustInfo.Details.ForEach(detail =>
            {
                if (EntrustQryResponses.ContainsKey(detail.EntrustNo))
                {
                    entrustInfo.UpdateEntrustQryResponse(EntrustQryResponses[detail.EntrustNo]);
                }
            });
            // WorkState is recomputed. A Dealing stock goes to CheckAutoWithdraw, which updates
            // State itself, while any other stock has State updated here.
            var monitor = Monitors.FirstOrDefault(i => i.StockCode == stockCode);

            UpdateWorkState(monitor);

            if (monitor.WorkState == MonitorWorkState.Dealing)
            {
                CheckAutoWithdraw(entrustInfo.StockCode);
            }
            else
            {
                this.UpdateMonitorState(monitor);
            }
        }

        private void CheckAutoWithdraw(string stockCode)
        {
            var entrustInfo = this.MonitorEntrustInfos.FirstOrDefault(i => i.StockCode == stockCode);
            if (entrustInfo == null) return;
            var entrustNos = entrustInfo.Details.Select(i => i.EntrustNo);
            // Collects deals of this stock with RealType '0' whose order number, compared as a
            // string, belongs to this info's orders.
            var dictListExeBusinessVol = this.SecuUser.TradeData.DealDictionary.Values.ToList()
                .Where(d => d.StockCode == stockCode && d.RealType == '0' && entrustNos.Contains($"{d.EntrustNo}")).ToList();
            var monitor = this.Monitors.FirstOrDefault(i => i.StockCode == stockCode);
            var autoDrawDelay = monitor.ParaTemplate.AutoDrawDelay;
            // Takes the deal with the smallest BusinessTime among those with a positive
            // BusinessAmount. With none, the method returns before any withdrawal or state update.
            var lastDeal = dictListExeBusinessVol.Where(i => i.BusinessAmount > 0).OrderBy(i => i.BusinessTime).FirstOrDefault();
            if (lastDeal == null) return;
            var currTime = Convert.ToInt32(DateTime.Now.ToString("HHmmssfff"));
            // EntrustTime is stored as HHmmss, while currTime is HHmmssfff, so values below
            // 1000000 are scaled by 1000, and both are converted to milliseconds of the day
            // before subtracting. Example: an order at 93015 becomes
            // 93015000, and currTime 93015123 gives a diff of 123.
            var entrustTime = entrustInfo.EntrustTime < 1000000 ? entrustInfo.EntrustTime * 1000 : entrustInfo.EntrustTime;
            // Withdrawal is considered only while this difference is positive and at most
            // AutoDrawDelay seconds; a delay of 0 disables it. Example: delay 3 with diff 2500 ms
            // qualifies, but diff 3500 does not.
            var diff = ToMillisecondsOfDay(currTime) - ToMillisecondsOfDay(entrustTime);
            //自动撤单时间，按照毫秒计算
            if (diff <= autoDrawDelay * 1000 && autoDrawDelay > 0 && diff > 0)
            {
                // IsWithDrawing guards the blocking confirmation and HasWithdrawed a finished
                // withdrawal, so neither is repeated on later refreshes.
                if (monitor.IsWithDrawing || monitor.HasWithdrawed)
                {
                    return;
                }
                if (monitor.ParaTemplate.DrawConfirm && !monitor.IsWithDrawing && !monitor.HasWithdrawed)
                {
                    monitor.IsWithDrawing = true;
                    var result = MessageBox.Confirm($"{"股票:"}{monitor.StockCode}{",已经达到撤单条件，是否开启撤单？"}");
                    if (result == MessageBoxResult.Yes || result == MessageBoxResult.OK)
                    {
                        this.WithdrawMonitor(monitor);
                    }
                    else
                    {
                        // Declining stops the monitor instead. IsWithDrawing is cleared either
                        // way.
                        StopMonitorItem(monitor);
                    }
                    monitor.IsWithDrawing = false;
                }
                else
                {
                    this.WithdrawMonitor(monitor);
                }
            }


            // States are refreshed whether or not a withdrawal was sent.
            this.UpdateWorkState(monitor);
            this.UpdateMonitorState(monitor);
        }

        private static long ToMillisecondsOfDay(long hhmmssfff)
        {
            // Splits an HHmmssfff integer into parts so differences work across minute and hour
            // boundaries. Example: 93015123 gives ((9*60+30)*60+15)*1000+123 = 34,215,123. A raw
            // 93100000 - 93059000 gives 41000, while the converted values differ by 1000.
            var hours = hhmmssfff / 10000000;
            var minutes = hhmmssfff / 100000 % 100;
            var seconds = hhmmssfff / 1000 % 100;
            return ((hours * 60 + minutes) * 60 + seconds) * 1000 + hhmmssfff % 1000;
        }

        private void QuoteAdapter_OnPublished(object sender, QUABERIX.Common.Models.QuoteSnapshot snapshot)
        {
            // Snapshots are matched to a monitor by product code against StockCode; those without
            // a code or a matching monitor are ignored.
            if (snapshot.ProdCode != null)
            {
                var monitor = Monitors.FirstOrDefault(i => i.StockCode == snapshot.ProdCode);
                if (monitor != null)
                {
                    ProcessSnapshot(monitor, snapshot);

                }
            }
        }

        public override void OnClosed()
        {
            // Config is written only here, so monitors and orders from this session are saved when
            // the screen closes.
            this.SaveConfig();
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            base.OnClosed();
        }

        private TradeApi.WithdrawRequest CreateWithdrawRequest(TradeApi.EntrustQryResponse entrustInfo)
        {
            // Copies the order number, property and exchange type from the cached response into a
            // withdrawal request, tagged with this menu's id like Entrust.
            var t = new TradeApi.WithdrawRequest(this.SecuUser)
            {
                EntrustNo = entrustInfo.EntrustNo,
                EntrustProp = entrustInfo.EntrustProp,
                ExchangeType = entrustInfo.ExchangeType,
            };
            t.PtEntrustSrc = this.TradeMenuId;
            return t;
        }

        #endregion
    }
}
