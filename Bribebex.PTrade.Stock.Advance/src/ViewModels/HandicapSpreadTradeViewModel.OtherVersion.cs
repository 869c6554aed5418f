// Left out (named in the README): members of other versions of the handicap-spread screen, moved
// out of its pieces: another trading program's commands (orders and withdrawals through its
// account objects and TradeAccounts, an add dialog, an alert service, monitor switches its model
// has and this version's lacks, a watch-info list filter) and another version's group loading
// and processing. This version's commands are in HandicapSpreadTradeViewModel.Added.cs, over the
// operations of .4 and .5.
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class HandicapSpreadTradeViewModel : ToolPlugin
    {
    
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
    
        /// <summary>
        /// 初始化
        /// </summary>
        private void Initialize()
        {
            lock (@lock)
            {
                var path = Path.Combine(AppPath + "User\\", User.GetSecurityUnifiedName(), "Data");

                if (Directory.Exists(path))
                {
                    var lastDate = 0;
                    if (File.Exists(Path.Combine(path, "LastDate.json")))
                    {
                        lastDate = JsonHelper.FromJson<int>(File.ReadAllText(Path.Combine(path, "LastDate.json")));
                    }
                    var data = File.ReadAllText(Path.Combine(path, "HandicapSpreadTradeGroupInfo.json"))
                        .FromJson<ObservableCollection<HandicapSpreadTradeGroupInfo>>();
                    if (data.Count > 1)
                    {
                        isReloadModelGroup = true;
                    }
                    foreach (var item in data)
                    {
                        if (item.Id == 0)
                        {
                            CurrentGroup.IsSelectedAll = item.IsSelectedAll;
                            CurrentGroup.MonitorInfos = item.MonitorInfos;
                        }
                        else
                        {
                            if (item.Title == "模型选股")
                            {
                                item.Title = item.Title + item.Id;
                            }
                            MonitorGroups.Add(item);

                            NameWithGroupInfo[item.Id] = item;
                        }

                        foreach (var monitorInfo in item.MonitorInfos)
                        {
                            if (lastDate != ((User)SecuUser).InitDate)
                            {
                                monitorInfo.ResetMonitor();
                            }
                            monitorInfo.SetHandleMonitorAction(this.OnHandleMonitorAction);

                            MonitorInfos.Add(monitorInfo.StockCode, monitorInfo);
                        }
                    }
                }
            }
        }
    
        /// <summary>
        /// 处理所有选中的监控项
        /// </summary>
        /// <param name="infos"></param>
        public void ProcessInfos(List<HandicapSpreadTradeMonitorInfo> infos)
        {
            string groupName = CurrentGroup?.Title;
            foreach (var info in infos)
            {
                ProcessInfo(info);
            }
            LogPlugin.AddLog(string.Format(@"【{0}】，处理完成……", groupName), HSLogLevel.Info);
            IsReady = true;
        }
    }
}
