/*
 * Hosts a tool screen that keeps a list of per-stock sweep monitors and lets the user add, edit,
 * start, stop and delete them through dialogs and commands. It persists the list per fund account.
 * InitData loads saved monitors and seeds a static entrust counter, SaveData writes them back, and
 * OnClosed stops every monitor. Deal returns and both kinds of entrust update arrive as subscribed
 * messages and are routed to monitors whose stock code, exchange type and entrust type match. The
 * _lock object guards MonitorInfos across commands, message handlers and loading.
 */
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System;
using Bribebex.TradeApi;
using System.Windows.Input;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared), Export("HandicapSweepViewModel", typeof(IScreen))]
    public class HandicapSweepViewModel : ToolPlugin
    {
        /// <summary>
        /// Static, so one sequence is shared by every instance of this screen; it starts at 1 and
        /// only rises.
        /// </summary>
        private static int TriggerNo { get; set; } = 1;
        private static readonly object _lockTriggerNo = new object();

        /// <summary>
        /// Raises the counter to no when no is larger and never lowers it, so a smaller seed after
        /// numbers were already handed out is ignored.
        /// </summary>
        private static void SetTriggerNo(int no)
        {
            lock (_lockTriggerNo)
            {
                TriggerNo = Math.Max(TriggerNo, no);
            }
        }

        /// <summary>
        /// Returns the current value and then increments it under the lock, so concurrent callers
        /// each get a distinct number: with the counter at 5, this caller gets 5 and the next gets
        /// 6.
        /// </summary>
        public static int GetTriggerNo()
        {
            lock (_lockTriggerNo)
            {
                return TriggerNo++;
            }
        }

        /// <summary>
        /// Guards MonitorInfos and its items. Every read or change of the collection in this class
        /// takes it, including message handlers that may run while commands edit the list.
        /// </summary>
        readonly object _lock;

        public ObservableCollection<HandicapSweepMonitorInfo> MonitorInfos
        {
            get { return GetValue(() => MonitorInfos); }
            set { SetValue(() => MonitorInfos, value); }
        }

        public HandicapSweepMonitorInfo MonitorInfo
        {
            get { return GetValue(() => MonitorInfo); }
            set { SetValue(() => MonitorInfo, value); }
        }

        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                // The callback pushes the new value to every item's IsChecked, so toggling
                // select-all overwrites individual check marks.
                SetValue(() => IsSelectedAll, value, () =>
                {
                    lock (_lock)
                    {
                        foreach (var item in MonitorInfos)
                        {
                            item.IsChecked = value;
                        }
                    }
                });
            }
        }

        public HandicapSweepViewModel()
        {
            this._lock = new object();            
            this.MonitorInfos = new ObservableCollection<HandicapSweepMonitorInfo>();
            this.UpdateGroup((int)GroupIndex.Group_4);
            // int.Parse throws if the constant is not a whole number, which would fail
            // construction.
            TradeMenuId = int.Parse(Constant.TOOL_HANDICP_SWEEP);
        }

        public override void OnClosed()
        {
            // Monitors are stopped before the base close runs, so none keeps acting on a closed
            // screen.
            StopMonitorInfos();
            base.OnClosed();
        }

        protected override Task InitData()
        {
            // Saved monitors are in MonitorInfos before the base initialisation runs.
            LoadMonitorInfos();
            return base.InitData();
        }

        protected override void SaveData(bool isTimeSave = false)
        {
            SaveMonitorInfos();
            base.SaveData(false);
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // Only deal returns whose RealType is RealType.Added and whose RealStatus is 'O' reach
            // the handler; securities and margin entrust updates are taken unfiltered.
            this.SubscribeMessage<DealReturnMessage>(OnReceivedDealReturnMessage, msg => msg.DealReturn.RealType == (char)RealType.Added && msg.DealReturn.RealStatus == 'O');
            this.SubscribeMessage<SecuEntrustUpdateMessage>(OnReceivedSecuEntrustMessage);
            this.SubscribeMessage<MarginEntrustUpdateMessage>(OnReceivedMarginEntrustMessage);
        }

        public ICommand AddMonitorCommand
        {
            // Each read builds a new DelegateCommand; the command holds no state of its own.
            get { return new DelegateCommand(AddMonitorInfo); }
        }

        public ICommand DeleteMonitorCommand
        {
            get { return new DelegateCommand(DeleteMonitorInfo); }
        }

        public ICommand StartCommand
        {
            get { return new DelegateCommand(StartMonitorInfo); }
        }

        public ICommand StopCommand
        {
            get { return new DelegateCommand(StopMonitorInfo); }
        }


        public ICommand ModifyCommand
        {
            get { return new DelegateCommand<HandicapSweepMonitorInfo>(ModifyMonitorInfo); }
        }

        #region Command

        private void AddMonitorInfo()
        {
            var vm = new HandicapSweepConfigViewModel(null);
            var result = this.WindowManager.ShowDialog(vm);
            // A non-null DialogResult is enough to add the monitor; only a true result from
            // ShowDialog also tries to start it.
            if (vm.DialogResult != null)
            {
                var quoteCode = vm.Parameter.QuoteCode;
                lock (_lock)
                {
                    // Rejects a second unfinished monitor for the same quote code. Completed ones
                    // do not block, so a stock can have one active entry plus any number of
                    // finished ones.
                    if (MonitorInfos.FirstOrDefault(m => QuoteHelper.IsSameCode(m.Parameter.QuoteCode, quoteCode) && !m.IsCompleted) != null)
                    {
                        MessageBox.Error("相关股票未完成的监控条件已存在。", "提示");
                        return;
                    }

                    var info = new HandicapSweepMonitorInfo(vm.Parameter, ToolMenuId);
                    MonitorInfos.Add(info);
                    MonitorInfo = info;

                    if (result == true)
                    {
                        // An entrust type other than '0' needs CreUser to be set; without it the
                        // monitor stays in the list but is not started.
                        if (info.Parameter.EntrustType != '0' && CreUser == null)
                        {
                            MessageBox.Info("未登录融资融券用户，请重新选择策略执行账户。", "提示");
                            return;
                        }

                        info.StartMonitor();
                    }
                }
            }
        }

        private void DeleteMonitorInfo()
        {
            var infos = new List<HandicapSweepMonitorInfo>();
            
            // The checked items are snapshotted under the lock, and the lock is released during
            // the confirm dialog so message handlers are not blocked while the user decides.
            lock (_lock)
            {
                infos = MonitorInfos.Where(m => m.IsChecked).ToList();
            }

            if (infos.Count(m => m.IsMonitoring) > 0 && MessageBox.Confirm("已选中的记录中存在监控中的记录，是否确定删除？", "提示") != MessageBoxResult.Yes)
            {
                return;
            }

            lock (_lock)
            {
                foreach (var item in infos)
                {
                    // Each monitor is stopped before it is removed.
                    item.StopMonitor();
                    MonitorInfos.Remove(item);
                }
            }
        }

        private void StartMonitorInfo()
        {
            var infoList="";
            lock (_lock)
            {
                var infos = MonitorInfos.Where(m => m.IsChecked).ToList();
                foreach (var item in infos)
                {
                    // Entries that need CreUser while it is unset are skipped. Their names are
                    // joined back to back as code（name）, so two skipped entries give "A（a）B（b）",
                    // and they are shown in one message after the lock is released.
                    if (item.Parameter.EntrustType != '0' && CreUser == null)
                    {
                        infoList += $"{item.Parameter.StockCode}（{ item.Parameter.StockName}）";
                        continue;
                    }

                    item.StartMonitor();
                }
            }

            if (!string.IsNullOrEmpty(infoList))
            {
                infoList = "以下选中的记录策略执行账户异常：\n" + infoList;
                MessageBox.Info(infoList, "提示");
            }

        }

        private void StopMonitorInfo()
        {
            lock (_lock)
            {
                var infos = MonitorInfos.Where(m => m.IsChecked).ToList();
                foreach (var item in infos)
                {
                    item.StopMonitor();
                }
            }
        }

        private void ModifyMonitorInfo(HandicapSweepMonitorInfo info)
        {
            if (info == null) return;

            // A running monitor can still be edited once the user confirms; the prompt says the
            // change will not take effect on it.
            if (info.IsMonitoring && MessageBox.Confirm("监控中的记录修改内容将不会生效。\n确认是否立即修改？", "提示") != MessageBoxResult.Yes)
            {
                return;
            }

            var vm = new HandicapSweepConfigViewModel(info.Parameter);
            var result = this.WindowManager.ShowDialog(vm);
            if (result == true)
            {
                lock (_lock)
                {

                    // A change from '0' to another type, or back, replaces the monitor with a new
                    // one at the same index after stopping the old one, and the replacement is not
                    // started. Any other change, including one between two non-'0' types, updates
                    // the parameter in place.
                    if (info.Parameter.EntrustType != vm.Parameter.EntrustType)
                    {
                        if (info.Parameter.EntrustType == '0' ||
                            vm.Parameter.EntrustType == '0')
                        {
                            info.StopMonitor();
                            var infoIndex = MonitorInfos.IndexOf(info);
                            info = new HandicapSweepMonitorInfo(vm.Parameter, ToolMenuId);
                            MonitorInfos[infoIndex] = info;
                            MonitorInfo = info;
                            return;
                        }
                    }

                    info.UpdateParameter(vm.Parameter);
                }
            }
        }
        #endregion

        #region Load & Save

        private void LoadMonitorInfos()
        {
            // The storage key ends with SecuUser.FundAccount, so each fund account keeps its own
            // list; a null result leaves the collection unchanged.
            var infos = DataHelper.LoadUserToolJsonData<ObservableCollection<HandicapSweepMonitorInfo>>(string.Format("个股盘中扫货_{0}", SecuUser.FundAccount));
            if (infos != null)
            {
                lock (_lock)
                {
                    int maxEntrustNo = 0;
                    foreach (var info in infos)
                    {
                        // Max throws on an empty sequence, hence the count check before it.
                        if (info.EntrustNoDictionary.Values.Count > 0)
                        {
                            maxEntrustNo = Math.Max(maxEntrustNo, info.EntrustNoDictionary.Values.Max());
                        }
                        // Completion is recomputed on load: a business amount equal to the target
                        // marks the monitor Completed whatever status was stored.
                        if (info.BusinessAmount == info.Parameter.TargetAmount)
                        {
                            info.MonitorStatus = HandicapSweepMonitorStatus.Completed;
                        }
                        // Loaded monitors are appended to the existing collection rather than
                        // replacing it.
                        this.MonitorInfos.Add(info);
                    }

                    // Seeds the shared counter one past the highest entrust number found in any
                    // saved monitor, so numbers handed out after a reload do not collide with ones
                    // already stored. Example: saved values {3, 7} and {12} give a next number of
                    // at least 13; the counter is never moved lower than its current value.
                    SetTriggerNo(maxEntrustNo + 1);
                }
            }
        }

        private void StopMonitorInfos()
        {
            lock (_lock)
            {
                foreach (var info in MonitorInfos)
                {
                    info.StopMonitor();
                }
            }
        }

        private void SaveMonitorInfos()
        {
            // Writes the whole collection under the same key LoadMonitorInfos reads.
            DataHelper.SaveUserToolJsonData(string.Format("个股盘中扫货_{0}", SecuUser.FundAccount), MonitorInfos);
        }

        #endregion

        #region Messages

        private void OnReceivedDealReturnMessage(DealReturnMessage msg)
        {
            OnDealReturnReceived(msg.DealReturn);
        }

        private void OnReceivedSecuEntrustMessage(SecuEntrustUpdateMessage msg)
        {
            OnEntrustUpdateReceived(msg.EntrustInfo);
        }

        private void OnReceivedMarginEntrustMessage(MarginEntrustUpdateMessage msg)
        {
            OnEntrustUpdateReceived(msg.EntrustInfo);
        }

        private void OnDealReturnReceived(DealReturn dealReturn)
        {
            lock (_lock)
            {
                // Every monitor matching stock code, exchange type and entrust type gets the deal
                // return, whether finished or not.
                foreach (var info in MonitorInfos.Where(m => m.Parameter.StockCode == dealReturn.StockCode && m.Parameter.ExchangeType == dealReturn.ExchangeType))
                {
                    if (dealReturn.EntrustType == info.Parameter.EntrustType)
                    {
                        info.HandleDealReturn(dealReturn);
                    }
                }
            }
        }

        private void OnEntrustUpdateReceived(IEntrustQryResponse entrustInfo)
        {
            lock (_lock)
            {
                // Securities and margin updates both land here and use the same matching as deal
                // returns.
                foreach (var info in MonitorInfos.Where(m => m.Parameter.StockCode == entrustInfo.StockCode && m.Parameter.ExchangeType == entrustInfo.ExchangeType))
                {
                    if (entrustInfo.EntrustType == info.Parameter.EntrustType)
                    {
                        info.HandleEntrustUpdate(entrustInfo);
                    }
                }
            }
        }
        #endregion

    }
}
