using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Members of the handicap-spread screen that its pieces call and no piece holds, and its
    /// commands over the operations of .4 and .5 (the first commit's commands are another
    /// program's, moved to the Left-out .OtherVersion.cs).
    /// </summary>
    public partial class HandicapSpreadTradeViewModel
    {
        /// <summary>Order updates waiting for ConsumeEntrustNotifies.</summary>
        private BlockingCollection<EntrustQryResponse> _entrustNotifyQueue = new BlockingCollection<EntrustQryResponse>();

        /// <summary>The settings section of the screen's parameters (an own-name key).</summary>
        private string PluginGroupName => nameof(HandicapSpreadTradeViewModel);

        /// <summary>Shows only the orders that can still be cancelled.</summary>
        public bool OnlyShowCanCancel
        {
            get => GetValue(() => OnlyShowCanCancel);
            set => SetValue(() => OnlyShowCanCancel, value, ApplyOnlyShowCanCancelFilter);
        }

        public ICommand AddCommand => new DelegateCommand(ProcessAddToAction);

        public ICommand DeleteCommand => new DelegateCommand(() =>
        {
            var infos = CheckedMonitors();
            StopMonitor(infos);
            lock (_lockObject)
            {
                foreach (var info in infos)
                {
                    CurrentGroup.MonitorInfos.Remove(info);
                    _groupMonitorInfo.Remove(info.StockCode);
                }
            }
        });

        public ICommand ModifyCommand => new DelegateCommand<HandicapSpreadTradeMonitorInfo>((monitor) =>
        {
            if (monitor != null)
            {
                ModifyMonitorParameter(new List<HandicapSpreadTradeMonitorInfo> { monitor });
            }
        });

        public ICommand BatchModifyCommand => new DelegateCommand(() =>
        {
            var infos = CheckedMonitors();
            if (infos.Count > 0)
            {
                ModifyMonitorParameter(infos);
            }
        });

        /// <summary>Withdraws the pending buys of the checked monitors.</summary>
        public ICommand MonitorWithdrawBuyCommand => new DelegateCommand(() => CheckedMonitors().ForEach(ClearingBack));

        /// <summary>Withdraws the pending sells of the checked monitors.</summary>
        public ICommand MonitorWithdrawSellCommand => new DelegateCommand(() => CheckedMonitors().ForEach(Clearing));

        public ICommand BidOneSellCommand => new DelegateCommand(() => BidOneSellingInfos(CheckedMonitors()));

        public ICommand ClearanceCommand => new DelegateCommand(() => ClearingInfos(CheckedMonitors()));

        public ICommand WithdrawCheckedCommand => new AsyncCommand<EntrustQryResponse>(WithdrawEntrust);

        public ICommand WithdrawBuyCommand => new AsyncCommand(WithdrawBuy);

        /// <summary>Withdraws the pending sells of every monitor.</summary>
        public ICommand WithdrawSellCommand => new DelegateCommand(() => _groupMonitorInfo.Values.ToList().ForEach(Clearing));

        public ICommand WithdrawAllCommand => new AsyncCommand(WithdrawAllWaitingInfo);

        public ICommand RefreshCommand => new AsyncCommand(RefreshSecuEntrustInfos);

        private List<HandicapSpreadTradeMonitorInfo> CheckedMonitors()
        {
            lock (_lockObject)
            {
                return CurrentGroup.MonitorInfos.Where(m => m.IsChecked).ToList();
            }
        }

        /// <summary>
        /// Loads the groups that Reload saves for the account and registers their monitors.
        /// </summary>
        private void InitMonitorGroups()
        {
            var groups = DataHelper.LoadUserToolJsonData<ObservableCollection<HandicapSpreadTradeGroupInfo>>(string.Format(@"MonitorGroups{0}.json", SecuUser.FundAccount));
            if (groups == null)
            {
                return;
            }
            lock (_lockObject)
            {
                foreach (var group in groups)
                {
                    var target = group.Id == 0 ? CurrentGroup : group;
                    if (group.Id == 0)
                    {
                        CurrentGroup.MonitorInfos = group.MonitorInfos;
                    }
                    else
                    {
                        MonitorGroups.Add(group);
                    }
                    _monitorGroupInfos[target.Id] = target;
                    foreach (var monitorInfo in target.MonitorInfos)
                    {
                        monitorInfo.SetHandleMonitorAction(HandleUpdateQuote);
                        _groupMonitorInfo[monitorInfo.StockCode] = monitorInfo;
                    }
                }
            }
        }

        /// <summary>
        /// The timer of the timed buy withdrawal (CancelBuyTimerElapsed), started before the
        /// parameter's withdraw time.
        /// </summary>
        private void InitEvent()
        {
            _timer = new System.Timers.Timer(60000);
            _timer.Elapsed += CancelBuyTimerElapsed;
            if (int.Parse(System.DateTime.Now.ToString("HHmmss")) < _parameter.WithdrawBuyTime)
            {
                _timer.Start();
            }
        }

        /// <summary>Hands the day's orders to their monitors.</summary>
        private async void InitEntrustResponse()
        {
            await RefreshSecuEntrustInfos();
        }

        private void HandleEntrustNotify()
        {
            Task.Factory.StartNew(ConsumeEntrustNotifies);
        }

        /// <summary>Withdraws the monitor's pending buys and sells.</summary>
        private async void WithdrawInfo(HandicapSpreadTradeMonitorInfo info)
        {
            var entrustInfos = info.GetEntrustingInfos(EntrustBs.Buy);
            entrustInfos.AddRange(info.GetEntrustingInfos(EntrustBs.Sell));
            if (entrustInfos.Count > 0)
            {
                var replay = await BatchWithdraw(entrustInfos);
                if (replay.HasError)
                {
                    LogPlugin.AddLog($"标的【{info.StockCode},{info.StockName}】操作异常：{replay.ErrorInfo}", TORREBEX.Log.HSLogLevel.Error);
                }
            }
        }
    }
}
