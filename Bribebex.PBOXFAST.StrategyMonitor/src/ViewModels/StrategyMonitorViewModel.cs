/*
 * Backs a tool window that lists stock monitor items, each with a code, a market, a strategy and a
 * trigger action, and keeps each item supplied with quote snapshots. The user can add, copy, edit,
 * start, stop, delete, import and export items. Quote adapter events only enqueue snapshots. A
 * background task started in OnOpened drains that queue and hands each snapshot to items with the
 * same code and market. A dictionary keyed by code and market makes each code subscribe once, and
 * the subscription is cancelled when the last item using it is deleted or the window closes.
 * Credit items, those whose entrust type is not '0', need IsCreditLogin, which LoginCredit or a
 * credit UserLoginMessage sets. The add dialog sends its result back as an AddMonitorMessage,
 * which is routed to Add, Copy or Update, and each of these ends by saving the items.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.Core;
using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.StrategyMonitor.Messages;
using Bribebex.PBOXFAST.StrategyMonitor.Models;
using Bribebex.PBOXFAST.Strategy;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.StrategyMonitor.ViewModels
{
    /// <summary>
    /// Exported to MEF under a contract name with NonShared creation, so each import gets its own
    /// instance, and the login flag, tabs and subscriptions belong to that one window.
    /// </summary>
    [Export("StrategyMonitorViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StrategyMonitorViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Assigned in OnOpened and null until then, which is why OnClosed and SaveData test it.
        /// The commands read it without a check, so they rely on OnOpened having run.
        /// </summary>
        public MonitorData MonitorData { get => GetValue(() => MonitorData); set => SetValue(() => MonitorData, value); }

        /// <summary>
        /// Resolved from IoC in the constructor, titled in OnImportsSatisfied and added to Plugins
        /// in OnOpened.
        /// </summary>
        public IQueryPlugin QueryStockEntrust { get => GetValue(() => QueryStockEntrust); set => SetValue(() => QueryStockEntrust, value); }

        public IQueryPlugin QueryStockDeal { get => GetValue(() => QueryStockDeal); set => SetValue(() => QueryStockDeal, value); }

        /// <summary>
        /// Tabs in display order: entrust and deal from OnOpened, then the two added once by
        /// Plugin_synchroInsertKCYD after a credit login.
        /// </summary>
        public ObservableCollection<IQueryPlugin> Plugins { get => GetValue(() => Plugins); set => SetValue(() => Plugins, value); }

        /// <summary>
        /// The selected tab. RefreshCommand refreshes only this one, and does nothing while it is
        /// null.
        /// </summary>
        public IQueryPlugin Plugin { get => GetValue(() => Plugin); set => SetValue(() => Plugin, value); }

        /// <summary>
        /// Cleared while LoginCredit runs and set again when it finishes.
        /// </summary>
        public bool IsCreditLoginEnable { get => GetValue(() => IsCreditLoginEnable); set => SetValue(() => IsCreditLoginEnable, value); }

        /// <summary>
        /// Gates starting, adding, copying and updating credit items. It is set true when a credit
        /// user already exists at open or when a credit login message arrives, and nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool IsCreditLogin { get => GetValue(() => IsCreditLogin); set => SetValue(() => IsCreditLogin, value); }

        /// <summary>
        /// Shows the tip banner that TipInfo fills. The credit login message handler clears both.
        /// </summary>
        public bool IsTip { get => GetValue(() => IsTip); set => SetValue(() => IsTip, value); }

        public string TipInfo { get => GetValue(() => TipInfo); set => SetValue(() => TipInfo, value); }

        /// <summary>
        /// key 品种代码|市场
        /// </summary>
        private Dictionary<QuoteCodeKey, QuoteCode> quoteCodeInternals;

        /// <summary>
        /// 快照数据
        /// </summary>
        private BlockingCollection<QuoteSnapshot> dataQueueSnapshot;

        /// <summary>
        /// Created by SnapshotDataSlink and cancelled in OnClosed. The null-conditional call there
        /// covers a window closed before it was opened.
        /// </summary>
        private CancellationTokenSource snapshotCancellation;

        /// <summary>
        /// Makes Plugin_synchroInsertKCYD add its two tabs only on the first call, however many
        /// credit logins follow.
        /// </summary>
        private bool isKCYDInserted;

        /// <summary>
        /// Creates the snapshot queue and the subscription map before any event can reach them, and
        /// resolves the two fixed query tabs.
        /// </summary>
        public StrategyMonitorViewModel()
        {
            dataQueueSnapshot = new BlockingCollection<QuoteSnapshot>();

            quoteCodeInternals = new Dictionary<QuoteCodeKey, QuoteCode>();

            UpdateGroup(193);

            Plugins = new ObservableCollection<IQueryPlugin>();
            QueryStockEntrust = IoC.Get<IQueryPlugin>(Constant.PLUGIN_QUERY_STOCK_ENTRUST);
            QueryStockDeal = IoC.Get<IQueryPlugin>(Constant.PLUGIN_QUERY_STOCK_DEAL);

            // int.Parse throws FormatException if the tool constant is not a plain integer.
            TradeMenuId = int.Parse(Bribebex.PBOXFAST.Infrastructure.Constant.TOOL_STRATEGY_MONITOR);
        }



        /// <summary>
        /// Called from OnOpened after the consumer task has started. OnClosed removes the same
        /// method group, so detaching matches this attach.
        /// </summary>
        private void RegisterQuoteMessage()
        {

            this.SubscribeMessage<AddMonitorMessage>((e) =>
            {
                // A direct cast, so a message carrying any other view model type throws
                // InvalidCastException.
                AddMonitorItemViewModel vm = (AddMonitorItemViewModel)e.AddMonitorItemViewModel;

                // Routes by window type. A message with any other type is ignored.
                if (e.AddMonitorWindowType == AddMonitorWindowType.Add)
                {
                    //添加监控
                    Add(vm);
                }
                else if (e.AddMonitorWindowType == AddMonitorWindowType.Copy)
                {
                    //复制监控
                    Copy(vm, e.MonitorItem);
                }
                else if (e.AddMonitorWindowType == AddMonitorWindowType.Update)
                {
                    //修改监控
                    Update(vm, e.MonitorItem);
                }
            });
            QuaberixContext.QuoteAdapter.OnPublished += OnQuotePublished;
        }

        /// <summary>
        /// Only enqueues, so the thread raising the event does no per-item work. The unbounded
        /// queue means Add does not block.
        /// </summary>
        private void OnQuotePublished(object sender, QuoteSnapshot qs)
        {
            dataQueueSnapshot.Add(qs);
        }

        #region

        /// <summary>
        /// A new command object is built on every get, and the dialog's result comes back later
        /// through AddMonitorMessage.
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    WriteLog("点击添加按钮");

                    // The limit is checked before the dialog opens: with 99 items one more may be
                    // added, and with 100 the message is shown and nothing opens.
                    if (MonitorData.MonitorItems.Count >= 100)
                    {
                        Bribebex.WPF.Core.MessageBox.Info(string.Format("单个窗口最大监控组合数为{0}个！", 100));
                        return;
                    }

                    WriteLog("打开添加界面");

                    // The 'as' cast yields null if this name resolves to another type, so the next
                    // line relies on the registration being an AddMonitorItemViewModel.
                    var vm = IoC.Get<IPlugin>(Constant.PLUGIN_STRATEGOR_MONITOR_ADD) as AddMonitorItemViewModel;
                    vm.AddMonitorWindowType = AddMonitorWindowType.Add;
                    WindowManager.ShowDialog(vm);
                });

            }
        }

        /// <summary>
        /// Deletes the checked rows after one confirmation. An empty list shows an error without
        /// asking. A non-empty list with nothing checked still asks and then only saves.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    //删除选中的监控项
                    WriteLog("点击删除按钮");

                    if (MonitorData.MonitorItems.Count <= 0)
                    {
                        Bribebex.WPF.Core.MessageBox.Error("无删除策略监控项！", "删除");
                        return;
                    }

                    if (Bribebex.WPF.Core.MessageBox.Confirm("确认删除策略监控项?", "删除") == Bribebex.WPF.Core.MessageBoxResult.Yes)
                    {
                        // Iterates a copy, because removing from the collection it is enumerating
                        // would throw InvalidOperationException.
                        foreach (MonitorItem monitorItem in MonitorData.MonitorItems.Where(e => e.IsChecked).ToList())
                        {
                            if (monitorItem.IsChecked)
                            {
                                WriteLog($"删除停止监控项[证券代码:{monitorItem.StockCode} 策略名称:{monitorItem.StrategyType} 触发条件:{monitorItem.TriggerAction}]");

                                // Stopped before removal, so a deleted item no longer acts on
                                // snapshots.
                                monitorItem.Stop();

                                MonitorData.Remove(monitorItem);

                                WriteLog($"删除策略监控项成功[证券代码:{monitorItem.StockCode} 策略名称:{monitorItem.StrategyType} 触发条件:{monitorItem.TriggerAction}]");

                                // Runs after Remove, because the unused-code check counts the
                                // remaining items and would still find this item if it ran
                                // earlier.
                                CancelSubscribeUnusedQuoteCode(monitorItem);
                            }
                        }
                        // One save after the loop covers all deletions.
                        MonitorData.SaveMonitorData();
                    }
                });
            }
        }

        public ICommand CopyCommand
        {
            get
            {
                // Prefills the add dialog from the clicked row so a new item can start from its
                // settings. The row itself is not changed here.
                return new DelegateCommand<MonitorItem>((e) =>
                {
                    //选中的一行，弹出对话框，默认选中的一行的策略参数
                    WriteLog("点击复制按钮");

                    if (MonitorData.MonitorItems.Count >= 100)
                    {
                        Bribebex.WPF.Core.MessageBox.Info(string.Format("单个窗口最大监控组合数为{0}个！", 100));
                        return;
                    }

                    WriteLog($"选择对策略监控项[证券代码:{e.StockCode} 策略名称:{e.StrategyType} 触发条件:{e.TriggerAction}]进行复制");

                    var vm = IoC.Get<IPlugin>(Constant.PLUGIN_STRATEGOR_MONITOR_ADD) as AddMonitorItemViewModel;

                    vm.selectMonitorItem = e;
                    vm.AddMonitorWindowType = AddMonitorWindowType.Copy;

                    vm.QuoteCodeInternal = new QuoteCode(e.StockCode, e.MarketCode);
                    vm.StockCodeInternal = e.StockCode;
                    vm.StockType = e.StockType;
                    vm.SplitType = e.SplitType;

                    vm.IsHKCode = e.IsHKCode;

                    // If no strategy type matches, vm.strategyType keeps its previous value. First
                    // throws InvalidOperationException when no TradeStrategyInfo has the matched
                    // name.
                    foreach (var strategyType in vm.strategyTypes)
                    {
                        if (strategyType.Value == e.StrategyType)
                        {
                            vm.strategyType = strategyType;

                            vm.TradeStrategyInfo = vm.TradeStrategyInfos.First(t => t.StrategyName == strategyType.Value);
                        }
                    }
                    // A clone, so edits in the dialog do not reach the source row's strategy.
                    vm.Strategy = (IStrategy)e.Strategy.Clone();

                    vm.MonitorType = e.TriggerAction.MonitorType;

                    vm.EntrustPriceType = e.TriggerAction.EntrustPriceType;
                    vm.EntrustPrice = e.TriggerAction.EntrustPrice;
                    vm.EntrustPriceOffset = e.TriggerAction.EntrustPriceOffset;

                    vm.EntrustAmountType = e.TriggerAction.EntrustAmountType;
                    vm.EntrustAmount = e.TriggerAction.EntrustAmount;
                    vm.EntrustBalance = e.TriggerAction.EntrustBalance;

                    vm.HKEntrustProp = e.TriggerAction.HKEntrustProp;
                    vm.HKPriceLevelInfo = e.TriggerAction.HKPriceLevelInfo;

                    WindowManager.ShowDialog(vm);
                });

            }
        }

        /// <summary>
        /// Starts the checked rows. Normal rows start whatever their status, while credit rows
        /// marked Completed are skipped.
        /// </summary>
        public ICommand StartCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    //启动选中项
                    WriteLog("点击启动按钮");

                    // Collects the codes of credit rows that could not start. For example, rows A
                    // and B give "A、B", which is reported once after the loop.
                    string stockCodes = string.Empty;
                    foreach (MonitorItem monitorItem in MonitorData.MonitorItems)
                    {
                        if (monitorItem.IsChecked)
                        {
                            // '0' marks the normal account, which takes the securities user's node
                            // type. Any other value takes the credit path.
                            if (monitorItem.TriggerAction.MonitorType.EntrustType == '0')
                            {
                                //普通交易
                                monitorItem.Strategy.NodeType = SecuUser.NodeType;

                                WriteLog($"启动监控项[证券代码:{monitorItem.StockCode} 策略名称:{monitorItem.StrategyType} 触发条件:{monitorItem.TriggerAction}]");

                                monitorItem.Start();
                            }
                            else if (monitorItem.MonitorStatus != MonitorStatus.Completed)
                            {
                                //信用交易
                                if (!IsCreditLogin)
                                {
                                    //信用未登录情况下
                                    stockCodes += string.IsNullOrEmpty(stockCodes) ? monitorItem.StockCode : "、" + monitorItem.StockCode;
                                }
                                else
                                {
                                    // Credit rows run on the credit user's node type.
                                    monitorItem.Strategy.NodeType = CreUser.NodeType;

                                    WriteLog($"启动监控项[证券代码:{monitorItem.StockCode} 策略名称:{monitorItem.StrategyType} 触发条件:{monitorItem.TriggerAction}]");

                                    monitorItem.Start();
                                }
                            }
                        }
                    }

                    // Only shown when at least one credit row was skipped for lack of a credit
                    // login.
                    if (!string.IsNullOrEmpty(stockCodes))
                    {
                        Bribebex.WPF.Core.MessageBox.Info(string.Format("信用未登录，以下证券的监控项未启动：{0}", stockCodes));
                    }

                    // Saved after the loop, so the status of each started row is stored together.
                    MonitorData.SaveMonitorData();
                });
            }
        }

        /// <summary>
        /// Stops every checked row whatever its status, then saves once.
        /// </summary>
        public ICommand StopCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    //停止选中项
                    WriteLog($"点击停止按钮");

                    foreach (MonitorItem monitorItem in MonitorData.MonitorItems)
                    {
                        if (monitorItem.IsChecked)
                        {
                            WriteLog($"停止监控项[证券代码:{monitorItem.StockCode} 策略名称:{monitorItem.StrategyType} 触发条件:{monitorItem.TriggerAction}]");

                            monitorItem.Stop();

                        }
                    }
                    MonitorData.SaveMonitorData();
                });
            }
        }

        #endregion

        #region 
        public ICommand StartSingleCommand
        {
            get
            {
                // Unlike the bulk start, a credit row here starts even if it is Completed. Without
                // a credit login it returns before saving.
                return new DelegateCommand<MonitorItem>((e) =>
                {
                    WriteLog("点击启动按钮");
                    //启动选中项
                    if (e.TriggerAction.MonitorType.EntrustType == '0')
                    {
                        //普通交易
                        e.Strategy.NodeType = SecuUser.NodeType;

                        WriteLog($"启动监控项[证券代码:{e.StockCode} 策略名称:{e.StrategyType} 触发条件:{e.TriggerAction}]");

                        e.Start();
                    }
                    else
                    {
                        //信用交易

                        if (!IsCreditLogin)
                        {
                            //信用没有登陆情况下操作
                            Bribebex.WPF.Core.MessageBox.Info("信用没有登陆！");
                            return;
                        }

                        e.Strategy.NodeType = CreUser.NodeType;

                        WriteLog($"启动监控项[证券代码:{e.StockCode} 策略名称:{e.StrategyType} 触发条件:{e.TriggerAction}]");

                        e.Start();
                    }

                    MonitorData.SaveMonitorData();
                });
            }
        }

        public ICommand StopSingleCommand
        {
            get
            {
                // Stops the clicked row whatever its status and saves.
                return new DelegateCommand<MonitorItem>((e) =>
                {
                    //停止此行
                    WriteLog($"点击停止按钮，监控项[证券代码:{e.StockCode}策略名称:{e.StrategyType}触发条件:{e.TriggerAction}]");

                    e.Stop();

                    MonitorData.SaveMonitorData();
                });
            }
        }

        public ICommand DeleteSingleCommand
        {
            get
            {
                // Deletes only the clicked row. The quote code is released after removal, as in
                // the bulk delete.
                return new DelegateCommand<MonitorItem>((e) =>
                {
                    //删除此行
                    WriteLog("点击删除按钮");
                    string msg = string.Empty;
                    // msg only changes the confirm text. Items in any status can be deleted.
                    // As in the bulk delete, the quote subscription is cancelled once no item uses the code.
                    if (e.MonitorStatus == MonitorStatus.Running)
                    {
                        msg = "正在监控中";
                    }
                    else if (e.MonitorStatus == MonitorStatus.Completed)
                    {
                        msg = "已经交易成功";
                    }

                    if (Bribebex.WPF.Core.MessageBox.Confirm($"请确认删除{msg}的组合监控项?", "删除") == Bribebex.WPF.Core.MessageBoxResult.Yes)
                    {
                        WriteLog($"删除停止监控项[证券代码:{e.StockCode} 策略名称:{e.StrategyType} 触发条件:{e.TriggerAction}]");

                        // Stopped before removal, matching DeleteCommand.
                        e.Stop();

                        MonitorData.Remove(e);

                        WriteLog($"删除策略监控项成功[证券代码:{e.StockCode} 策略名称:{e.StrategyType} 触发条件:{e.TriggerAction}]");

                        // Must follow Remove so this row is not counted as still using the code.
                        CancelSubscribeUnusedQuoteCode(e);

                        MonitorData.SaveMonitorData();
                    }
                });
            }
        }

        public ICommand ModifySingleCommand
        {
            get
            {
                // Fills the dialog exactly as CopyCommand does. Only the window type differs, so
                // the result arrives as an Update message.
                return new DelegateCommand<MonitorItem>((e) =>
                {
                    WriteLog($"对策略监控项选择修改操作[证券代码:{e.StockCode} 策略名称:{e.StrategyType} 触发条件:{e.TriggerAction}]");

                    var vm = IoC.Get<IPlugin>(Constant.PLUGIN_STRATEGOR_MONITOR_ADD) as AddMonitorItemViewModel;

                    vm.selectMonitorItem = e;
                    vm.AddMonitorWindowType = AddMonitorWindowType.Update;
                    vm.QuoteCodeInternal = new QuoteCode(e.StockCode, e.MarketCode);

                    vm.StockCodeInternal = e.StockCode;
                    vm.StockType = e.StockType;
                    vm.SplitType = e.SplitType;
                    vm.IsHKCode = e.IsHKCode;

                    foreach (var strategyType in vm.strategyTypes)
                    {
                        if (strategyType.Value == e.StrategyType)
                        {
                            vm.strategyType = strategyType;

                            vm.TradeStrategyInfo = vm.TradeStrategyInfos.First(t => t.StrategyName == strategyType.Value);
                        }
                    }
                    // A clone, so cancelling the dialog leaves the row's strategy untouched.
                    // Update later assigns the dialog's copy to the row.
                    vm.Strategy = (IStrategy)e.Strategy.Clone();

                    vm.MonitorType = e.TriggerAction.MonitorType;

                    vm.EntrustPriceType = e.TriggerAction.EntrustPriceType;
                    vm.EntrustPrice = e.TriggerAction.EntrustPrice;
                    vm.EntrustPriceOffset = e.TriggerAction.EntrustPriceOffset;

                    vm.EntrustAmountType = e.TriggerAction.EntrustAmountType;
                    vm.EntrustAmount = e.TriggerAction.EntrustAmount;
                    vm.EntrustBalance = e.TriggerAction.EntrustBalance;

                    vm.HKEntrustProp = e.TriggerAction.HKEntrustProp;
                    vm.HKPriceLevelInfo = e.TriggerAction.HKPriceLevelInfo;

                    WindowManager.ShowDialog(vm);
                });
            }
        }

        #endregion



        #region

        public ICommand RefreshCommand
        {
            get
            {
                // Awaits the selected tab's own refresh.
                return new AsyncCommand(async () =>
                {
                    //刷新
                    if (Plugin != null)
                    {
                        await Plugin.OnRefresh();
                    }
                });
            }
        }

        public ICommand CreditLoginCommand
        {
            get
            {
                // Logs in with the stored auto-login settings if they are complete. Otherwise it
                // opens the settings window on the credit option.
                return new AsyncCommand(async () =>
                {
                    string creAccount, creAccountPassword;
                    int stockAccountIndex;
                    var isExit = SetCreAccountLogin(out creAccount, out creAccountPassword, out stockAccountIndex);

                    if (isExit)
                    {
                        //自动登录信用
                        IsTip = true;

                        TipInfo = "信用自动登录中…";

                        var reply = await LoginHelper.CreditLogin(creAccount, creAccountPassword, false, true, stockAccountIndex);
                        // Only failure is reported here. The banner is cleared by the credit login
                        // message handler.
                        if (reply.HasError)
                        {
                            TipInfo = $"信用自动登录失败：{reply.ErrorInfo}";
                        }
                    }
                    else
                    {
                        // The window is resolved by a name read from settings, not by a fixed
                        // name.
                        IBoot vm = IoC.Get<IBoot>(SettingService.Read<string>(Constant.PLUGIN_CON_SETTING_WINDOW));
                        vm.IsFirst = false;
                        vm.SetOption(UserType.Credit);
                        WindowManager.ShowDialog(vm);
                    }
                });
            }
        }

        /// <summary>
        /// Runs once from OnOpened for users with credit rights. It ends with a credit user marked
        /// as logged in, with an auto-login attempt, or with a tip asking the user to set up
        /// auto-login.
        /// </summary>
        private async Task LoginCredit()
        {
            IsCreditLoginEnable = false;

            // An existing credit session needs no login, only the flag and the extra tabs.
            if (CreUser != null)
            {
                IsCreditLogin = true;

                Plugin_synchroInsertKCYD();
            }
            else
            {
                IsTip = true;

                if (!MultiAccountService.Instance.IsMulAccountAutoLogined)
                {
                    TipInfo = "信用自动登录中…";

                    // Polls once a second until the multi-account auto-login is done. The await
                    // keeps the UI thread free, and the loop has no other exit.
                    while (true)
                    {
                        await Task.Delay(1000);
                        if (MultiAccountService.Instance.IsMulAccountAutoLogined)
                        {
                            break;
                        }
                    }
                }

                string creAccount, creAccountPassword;
                int stockAccountIndex;
                var isExit = SetCreAccountLogin(out creAccount, out creAccountPassword, out stockAccountIndex);

                if (isExit)
                {
                    //自动登录信用
                    if (CreUser == null)
                    {
                        var reply = await LoginHelper.CreditLogin(creAccount, creAccountPassword, false, true, stockAccountIndex);
                        if (reply.HasError)
                        {
                            TipInfo = $"信用自动登录失败：{reply.ErrorInfo}";
                        }
                    }
                }
                else
                {
                    //手动登录信用
                    TipInfo = "请点击此处，设置信用【登录自动设置】！";
                }
            }

            // Re-enabled after either branch completes.
            IsCreditLoginEnable = true;
        }

        public ICommand ImportCommand
        {
            get
            {
                // The file work is in MonitorData. This command adds no save or subscription of
                // its own.
                return new DelegateCommand(() =>
                {
                    MonitorData.ImportMonitorData();
                });
            }
        }

        public ICommand ExportCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    MonitorData.ExportMonitorData();
                });
            }
        }

        public ICommand ExportTemplateCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Created directly, not through IoC, and shown as a modal dialog.
                    var vm = new ExportTemplateViewModel();

                    WindowManager.ShowDialog(vm);
                });
            }
        }
        #endregion



        /// <summary>
        /// Runs in a fixed order: base setup, tabs, loading the items, starting the consumer,
        /// registering handlers, subscribing codes, then the credit login.
        /// </summary>
        public override async void OnOpened()
        {
            base.OnOpened();

            Plugins.Add(QueryStockEntrust);
            Plugins.Add(QueryStockDeal);

            // Built here, after base.OnOpened, with the securities user and the tool menu id. The
            // data is loaded before anything reads MonitorData.
            MonitorData = new MonitorData(SecuUser, ToolMenuId);
            MonitorData.LoadMonitorData();
            MonitorData.LoadTriggerRecords();

            // The consumer must be running before the quote handler is attached, or early
            // snapshots wait in the queue until it starts. It reads MonitorData, which is
            // assigned above.
            SnapshotDataSlink();

            RegisterQuoteMessage();

            // Every loaded item is stopped, so nothing runs on open until the user starts it. Rows
            // sharing a code subscribe once, because SubscribeQuoteCode skips known keys.
            foreach (MonitorItem monitorItem in MonitorData.MonitorItems)
            {
                monitorItem.Stop();

                var CalcQuoteCode = new QuoteCode(monitorItem.StockCode, monitorItem.MarketCode);
                SubscribeQuoteCode(CalcQuoteCode);
            }

            // Awaited inside async void, so OnOpened returns to its caller at the first await
            // inside LoginCredit.
            if (Global.HasCreditRight)
            {
                await LoginCredit();
            }
        }



        /// <summary>
        /// Reverses OnOpened: stops the items, releases their codes, detaches the quote handler and
        /// stops the consumer.
        /// </summary>
        public override void OnClosed()
        {
            if (MonitorData != null)
            {
                foreach (MonitorItem monitorItem in MonitorData.MonitorItems)
                {
                    monitorItem.Stop();

                    var CalcQuoteCode = new QuoteCode(monitorItem.StockCode, monitorItem.MarketCode);
                    CancelSubscribeQuoteCode(CalcQuoteCode);
                }
            }

            // Detached before cancelling, so no new snapshot is queued for a consumer that is
            // ending.
            QuaberixContext.QuoteAdapter.OnPublished -= OnQuotePublished;
            // Cancelling the token ends GetConsumingEnumerable with an OperationCanceledException,
            // which finishes the consumer task.
            snapshotCancellation?.Cancel();

            base.OnClosed();
        }

        /// <summary>
        /// Saves the items and the trigger records. Before OnOpened there is nothing to save beyond
        /// the base data.
        /// </summary>
        protected override void SaveData(bool isTimeSave = false)
        {
            base.SaveData(false);

            if (MonitorData != null)
            {
                //保存监控策略集合
                MonitorData.SaveMonitorData();

                //保存策略触发日志集合
                MonitorData.SaveTriggerRecords();
            }
        }



        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            // Only credit logins reach this handler, through the filter below. Every one of them
            // calls Plugin_synchroInsertKCYD, which adds the two tabs only once.
            this.SubscribeMessage<UserLoginMessage>(msg =>
            {
                IsCreditLogin = true;
                IsTip = false;
                TipInfo = string.Empty;
                // Plugins is bound to the view, so the tabs are added on the UI thread even if the
                // message arrives on another thread.
                Execute.OnUIThread(() =>
                {
                    Plugin_synchroInsertKCYD();
                });
            }, msg => msg.UserType == UserType.Credit);
        }

        /// <summary>
        /// Adds two query tabs after the credit login, once per view model.
        /// </summary>
        private void Plugin_synchroInsertKCYD()
        {
            // The flag is set before the tabs are added, so only the first call adds them.
            if (isKCYDInserted)
            {
                return;
            }
            isKCYDInserted = true;
            //主板优选
            var KCYDplugin = (IQueryPlugin)IoC.Get<IPlugin>(Constant.PLUGIN_STRATEGOR_MONITOR_ADD_KCYD);
            KCYDplugin.Title = "主板优选";
            Plugins.Add(KCYDplugin);

            //添加监控项
            var insertPlugin = (IQueryPlugin)IoC.Get<IPlugin>(Constant.PLUGIN_STRATEGOR_MONITOR_ADD_QUERY);
            insertPlugin.Title = "行情";
            Plugins.Add(insertPlugin);
        }

        /// <summary>
        /// 只订阅行情，触发条件中相应的行情统一操作
        /// </summary>
        /// <param name="viewModel"></param>
        private void Add(AddMonitorItemViewModel viewModel)
        {
            // A credit item without a credit login is refused before anything is subscribed or
            // added.
            if (viewModel.MonitorType.EntrustType != '0')
            {
                if (!IsCreditLogin)
                {
                    Bribebex.WPF.Core.MessageBox.Info("信用未登录，不能添加信用委托！");
                    return;
                }
            }

            //检查主动快照是否订阅
            var snapshot = QuoteHelper.GetSnapshot(viewModel.QuoteCode.ProdCode, viewModel.QuoteCode.MarketCode);

            var CalcQuoteCode = new QuoteCode(viewModel.QuoteCode.ProdCode, viewModel.QuoteCode.MarketCode);
            // Adds this code to the subscription map, or does nothing if another item already uses
            // it.
            SubscribeQuoteCode(CalcQuoteCode);

            // The securities node type is the default, and credit items replace it with the credit
            // user's.
            viewModel.Strategy.NodeType = SecuUser.NodeType;
            if (viewModel.MonitorType.EntrustType != '0')
            {
                viewModel.Strategy.NodeType = CreUser.NodeType;
            }

            var monitorItem = new MonitorItem
            {
                StockCode = snapshot.ProdCode,
                MarketCode = snapshot.MarketCode,
                StockName = snapshot.Name,
                Snapshot = snapshot,
                IsHKCode = viewModel.IsHKCode,
                StrategyType = viewModel.strategyType.Value,
                Strategy = viewModel.Strategy,
                StockType = viewModel.StockType,
                SplitType = viewModel.SplitType,

                TriggerAction = new TriggerAction
                {
                    MonitorType = viewModel.MonitorType,

                    EntrustPriceType = viewModel.EntrustPriceType,
                    EntrustPrice = viewModel.EntrustPrice,
                    EntrustPriceOffset = viewModel.EntrustPriceOffset,

                    EntrustAmountType = viewModel.EntrustAmountType,
                    EntrustAmount = viewModel.EntrustAmount,
                    EntrustBalance = viewModel.EntrustBalance,

                    HKEntrustProp = viewModel.HKEntrustProp,
                    HKPriceLevelInfo = viewModel.HKPriceLevelInfo,
                }
            };

            MonitorData.Add(monitorItem);

            // Added in every case, but started only if the dialog asked for it.
            if (viewModel.IsEnabled)
            {
                monitorItem.Start();
            }

            MonitorData.SaveMonitorData();
        }

        /// <summary>
        /// 复制监控项
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="monitorItem"></param>
        private void Copy(AddMonitorItemViewModel viewModel, MonitorItem monitorItem)
        {
            if (viewModel.MonitorType.EntrustType != '0')
            {
                if (!IsCreditLogin)
                {
                    Bribebex.WPF.Core.MessageBox.Info("信用未登录，不能添加信用委托！");
                    return;
                }
            }

            viewModel.Strategy.NodeType = SecuUser.NodeType;
            if (viewModel.MonitorType.EntrustType != '0')
            {
                viewModel.Strategy.NodeType = CreUser.NodeType;
            }

            //检查主动快照是否订阅
            var snapshot = QuoteHelper.GetSnapshot(viewModel.QuoteCode.ProdCode, viewModel.QuoteCode.MarketCode);

            var CalcQuoteCode = new QuoteCode(viewModel.QuoteCode.ProdCode, viewModel.QuoteCode.MarketCode);
            SubscribeQuoteCode(CalcQuoteCode);

            var newMonitorItem = new MonitorItem
            {
                StockCode = snapshot.ProdCode,
                MarketCode = snapshot.MarketCode,
                StockName = snapshot.Name,
                Snapshot = snapshot,
                IsHKCode = viewModel.IsHKCode,
                StrategyType = viewModel.strategyType.Value,
                Strategy = viewModel.Strategy,
                StockType = viewModel.StockType,
                SplitType = viewModel.SplitType,

                TriggerAction = new TriggerAction
                {
                    MonitorType = viewModel.MonitorType,

                    EntrustPriceType = viewModel.EntrustPriceType,
                    EntrustPrice = viewModel.EntrustPrice,
                    EntrustPriceOffset = viewModel.EntrustPriceOffset,

                    EntrustAmountType = viewModel.EntrustAmountType,
                    EntrustAmount = viewModel.EntrustAmount,
                    EntrustBalance = viewModel.EntrustBalance,

                    HKEntrustProp = viewModel.HKEntrustProp,
                    HKPriceLevelInfo = viewModel.HKPriceLevelInfo,
                }
            };



            MonitorData.Add(newMonitorItem);

            if (viewModel.IsEnabled)
            {
                newMonitorItem.Start();
            }

            MonitorData.SaveMonitorData();
        }

        /// <summary>
        /// 修改监控项
        /// </summary>
        /// <param name="vm"></param>
        /// <param name="monitorItem"></param>
        private void Update(AddMonitorItemViewModel vm, MonitorItem monitorItem)
        {
            // The credit check uses the edited monitor type, so switching an item to credit needs
            // a credit login.
            if (vm.MonitorType.EntrustType != '0')
            {
                if (!IsCreditLogin)
                {
                    Bribebex.WPF.Core.MessageBox.Info("信用未登录，不能修改信用委托！");
                    return;
                }
            }

            vm.Strategy.NodeType = SecuUser.NodeType;
            if (vm.MonitorType.EntrustType != '0')
            {
                vm.Strategy.NodeType = CreUser.NodeType;
            }

            // The dialog's strategy copy replaces the item's, with the node type set just above.
            monitorItem.Strategy = vm.Strategy;

            monitorItem.SplitType = vm.SplitType;
            //修改主动触发条件
            monitorItem.TriggerAction = new TriggerAction
            {
                MonitorType = vm.MonitorType,

                EntrustPriceType = vm.EntrustPriceType,
                EntrustPrice = vm.EntrustPrice,
                EntrustPriceOffset = vm.EntrustPriceOffset,

                EntrustAmountType = vm.EntrustAmountType,
                EntrustAmount = vm.EntrustAmount,
                EntrustBalance = vm.EntrustBalance,

                HKEntrustProp = vm.HKEntrustProp,
                HKPriceLevelInfo = vm.HKPriceLevelInfo,
            };

            MonitorData.SaveMonitorData();
        }

        /// <summary>
        /// 订阅标的代码
        /// </summary>
        /// <param name="quoteCode"></param>
        private void SubscribeQuoteCode(QuoteCode quoteCode)
        {
            var key = new QuoteCodeKey(quoteCode.ProdCode, quoteCode.MarketCode);
            if (!quoteCodeInternals.ContainsKey(key))
            {
                quoteCodeInternals.Add(key, quoteCode);

                // Passes this view model as the subscriber, the same value given when cancelling.
                QuoteHelper.SubscribeSnapshot(quoteCode.ProdCode, quoteCode.MarketCode, this);
            }
        }

        /// <summary>
        /// 取消订阅标的代码
        /// </summary>
        /// <param name="quoteCode"></param>
        private void CancelSubscribeQuoteCode(QuoteCode quoteCode)
        {
            QuoteHelper.CancelSubscribeSnapshot(quoteCode.ProdCode, quoteCode.MarketCode, this);

            var key = new QuoteCodeKey(quoteCode.ProdCode, quoteCode.MarketCode);
            if (quoteCodeInternals.ContainsKey(key))
            {
                quoteCodeInternals.Remove(key);
            }
        }

        /// <summary>
        /// Cancels the code of a removed item once no remaining item uses it.
        /// </summary>
        private void CancelSubscribeUnusedQuoteCode(MonitorItem removed)
        {
            // If items A and B both use code X in market M, deleting A keeps the subscription
            // because B remains. Deleting B afterwards cancels it.
            if (!MonitorData.MonitorItems.Any(m => m.StockCode == removed.StockCode && m.MarketCode == removed.MarketCode))
            {
                CancelSubscribeQuoteCode(new QuoteCode(removed.StockCode, removed.MarketCode));
            }
        }

        /// <summary>
        /// 循环做推送的快照数据
        /// </summary>
        private void SnapshotDataSlink()
        {
            // A new token source on each call. OnClosed cancels the most recent one.
            snapshotCancellation = new CancellationTokenSource();
            var token = snapshotCancellation.Token;
            // The token is also passed to StartNew, so a cancel before the task starts keeps it
            // from running at all.
            Task.Factory.StartNew(() =>
            {
                // Runs on a worker thread until the window closes and cancels it. Each snapshot
                // is pushed to every monitor item with the same stock code and market, so two
                // items on one code both see every update. The item list is copied before it is
                // read, since UI commands add and remove items on another thread.
                foreach (var qs in dataQueueSnapshot.GetConsumingEnumerable(token))
                {
                    foreach (var monitorItem in MonitorData.MonitorItems.ToList())
                    {
                        if (monitorItem.StockCode == qs.ProdCode && monitorItem.MarketCode == qs.MarketCode)
                        {
                            monitorItem.Snapshot = qs;
                        }
                    }
                }
            }, token);
        }

        /// <summary>
        /// Adds a fixed tag before every message from this window.
        /// </summary>
        void WriteLog(string msg)
        {
            UcfContext.LogInfo($"【股票监控交易】{msg}");
        }

        /// <summary>
        /// Returns true only when the stored auto-login entry for this fund account has both a
        /// credit account and a password. On false, the callers ignore the out values.
        /// </summary>
        private bool SetCreAccountLogin(out string sCreAccount, out string sCreAccountPassword, out int nStockAccountIndex)
        {
            sCreAccount = string.Empty;
            sCreAccountPassword = string.Empty;
            nStockAccountIndex = 0;

            // The entry key joins the auto-login constant and the fund account with '-', so each
            // securities account has its own credit settings.
            var item = Global.UserConfig.GetItem(string.Format("{0}-{1}", Constant.CON_LOGIN_CREDIT_AUTO, SecuUser.FundAccount));
            if (item == null)
            {
                return false;
            }

            // Set before the password check, so a false return for a missing password can still
            // leave the account in sCreAccount.
            sCreAccount = item.GetAttribute(ConstantA.ATTR_CRE_ACCOUNT);
            if (string.IsNullOrEmpty(sCreAccount))
            {
                return false;
            }

            var creditPassword = item.GetAttribute(ConstantA.ATTR_CRE_PASSWORD);
            if (string.IsNullOrEmpty(creditPassword))
            {
                return false;
            }

            //云统一模式下，有多个股票账户，才会取这个值对应的股票账户
            if (UfxCallback.IsCloudUnityMode)
            {
                // In cloud unity mode the stock account index comes from a separate setting. A
                // missing or non-numeric value leaves it at 0, since TryParse writes 0 when it
                // fails.
                var accountIndexStr = Global.UserConfig.GetItem(Constant.CON_LOGIN_CLOUD_CREDIT_STOCK_ACCOUNT_SELECT)?.Value;
                if (!string.IsNullOrEmpty(accountIndexStr))
                {
                    int.TryParse(accountIndexStr, out nStockAccountIndex);
                }
            }

            // Decrypted only after every check has passed.
            sCreAccountPassword = LicenseHelper.Decrypt(creditPassword);

            return true;
        }

        /// <summary>
        /// MEF calls this after construction and import. The tab titles are set here, on the
        /// objects the constructor resolved.
        /// </summary>
        public void OnImportsSatisfied()
        {
            QueryStockEntrust.Title = "委托";
            QueryStockDeal.Title = "成交";
        }
    }
}
