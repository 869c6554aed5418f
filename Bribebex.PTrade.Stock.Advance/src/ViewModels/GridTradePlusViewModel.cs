/*
 * Manages a set of grid-trading instances for a securities account and, when one is logged in, a
 * credit account. It loads each account's instances from JSON, shows them in a bindable list, and
 * lets the user create, edit, rebuild, delete, start, stop, import and export them. Each instance
 * is held both in TradeInfos, for binding and saving, and in TradeDictionary keyed by TradeId, for
 * lookups from quote and data-service callbacks, so adds and removals touch both. Quote snapshots
 * from the adapter event are queued and handled on one background task, and instance order events
 * become entrust or withdraw requests on the matching account. An account switch arrives as
 * PreInit then PostInit: PreInit stops running instances and saves, and PostInit reloads data and
 * restarts them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Win32;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Models.Enums;
using TORREBEX.WPF.Core;
using TORREBEX.Log;
using Bribebex.Core;
using Bribebex.License;
using Bribebex.TradeApi;
using System.IO;
using System.Text;
using System.Collections;
using QUABERIX.Core;
using CsvHelper;
using System.Globalization;
using QUABERIX.Common.Models;
using QUABERIX.Adapter.Quote;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Exported to MEF under a string contract as an IScreen with a non-shared creation policy, so
    /// each resolution builds a new view model with its own snapshot queue, dictionary and
    /// background consumer task.
    /// </summary>
    [Export("GridTradePlusViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GridTradePlusViewModel : ToolPlugin, IGridTrade
    {
        /// <summary>
        /// Explicit IGridTrade implementation that hands the plugin's own log to instances, which
        /// get this view model through their GridTrade property.
        /// </summary>
        ILogPlugin IGridTrade.LogPlugin => base.LogPlugin;

        /// <summary>
        /// 是否启用历史盈亏
        /// </summary>
        public bool EnableHisProfit { get => GetValue(() => EnableHisProfit); set => SetValue(() => EnableHisProfit, value); }

        /// <summary>
        /// Gets its GetUserTrades and GetTradeInfo callbacks in OnOpened; users are registered with
        /// it one at a time by LoadUserTrades, and WriteAllUserConfig and OnPostInit walk its Users
        /// map.
        /// </summary>
        public GridTradePlusDataService DataService { get => GetValue(() => DataService); set => SetValue(() => DataService, value); }

        /// <summary>
        /// Instances that PreInit stopped and PostInit restarts; it builds up across repeated
        /// PreInit messages until the next PostInit.
        /// </summary>
        private IEnumerable<GridTradeInfo> _pausedTradeInfos;

        /// <summary>
        /// Counts PreInit messages since the last PostInit that finished. Only the first PreInit
        /// saves and clears the data-service cache; the count goes back to 0 only when PostInit
        /// reloads every group.
        /// </summary>
        private int _preInitMessageCount;

        /// <summary>
        /// Read once from the GridTrade config section, default false; when true,
        /// InterceptTradeCode reports no clash, so one code can have several instances.
        /// </summary>
        private readonly bool _isMultiInstance;

        public GridTradePlusViewModel()
        {
            // The queue and dictionary are created before the consumer task starts and before the
            // quote handler is attached, because both read them at once.
            SnapshotQueue = new BlockingCollection<QuoteSnapshot>();
            TradeDictionary = new ConcurrentDictionary<string, GridTradeInfo>();
            // Sent as PtEntrustSrc on every order and withdrawal this view model sends.
            TradeMenuId = int.Parse(Constant.TOOL_GRID_TRADE_PLUS);
            DataService = new GridTradePlusDataService();
            TradeInfos = new ObservableCollection<GridTradeInfo>();
            _isMultiInstance = ConfigHelper.Read<bool>("GridTrade", "MultiInstance", false);
            // Runs TradeSnapshot for the life of the view model; it ends only when OnClosed calls
            // CompleteAdding on the queue.
            _ = Task.Run(TradeSnapshot);
            // Detached again in OnClosed, before the queue is completed.
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
        }

        /// <summary>
        /// 交易列表
        /// </summary>
        public ObservableCollection<GridTradeInfo> TradeInfos { get => GetValue(() => TradeInfos); set => SetValue(() => TradeInfos, value); }

        /// <summary>
        /// 网格交易-当前选择-网格交易
        /// </summary>
        public GridTradeInfo CurrentTradeInfo
        {
            get => GetValue(() => CurrentTradeInfo);
            set => SetValue(() => CurrentTradeInfo, value, () =>
            {
                // A cleared selection passes an empty string rather than null, so the data service
                // is told that no trade is current.
                DataService?.UpdateCurrentTrade(value == null ? string.Empty : value.TradeId);
            });
        }

        /// <summary>
        /// 窗口在加载中
        /// </summary>
        public bool IsLoading { get => GetValue(() => IsLoading); set => SetValue(() => IsLoading, value); }

        /// <summary>
        /// 发生了资金账号切换
        /// </summary>
        public ReloadFlag NeedReload { get => GetValue(() => NeedReload); set => SetValue(() => NeedReload, value); }

        /// <summary>
        /// 是否信用登录
        /// </summary>
        public bool IsCreditLogin { get => GetValue(() => IsCreditLogin); set => SetValue(() => IsCreditLogin, value); }

        /// <summary>
        /// 所有交易实例是否选择
        /// </summary>
        public bool IsSelectedAll
        {
            get => GetValue(() => IsSelectedAll);
            // Selecting all only pushes the value down to each row; later changes to a single
            // row's IsChecked do not update this flag.
            set => SetValue(() => IsSelectedAll, value, () =>
            {
                foreach (var info in TradeInfos)
                {
                    info.IsChecked = value;
                }
            });
        }

        /// <summary>
        /// 新建交易实例命令
        /// </summary>
        public ICommand NewTradeCommand => new DelegateCommand(() =>
        {
            // The dialog gets the duplicate-code and count checkers and also CreateAction. When it
            // reports IsMultiplex, nothing is created here, so creation in that mode is left to
            // the dialog.
            var p = new GridTradeParameterViewModel()
            {
                IsCreditLogin = IsCreditLogin,
                TradeCodeChecker = InterceptTradeCode,
                TradeSizeChecker = InterceptTradeSize,
                CreateAction = CreateTradeInfo,
            };

            var b = WindowManager.ShowDialog(p, null, true);
            if (b == true && !p.IsMultiplex)
            {
                CreateTradeInfo(p);
                // Only the file of the account the new instance belongs to is rewritten: the
                // credit user's if the dialog chose credit, otherwise the securities user's.
                WriteUserConfig(p.IsCredit ? CreUser : SecuUser);
            }
        }, () => IsReady);

        /// <summary>
        /// 修改交易实例命令
        /// </summary>
        public ICommand ModifyTradeCommand => new DelegateCommand<GridTradeInfo>(info =>
        {
            // The dialog opens in AddMode.None on the instance's current parameters, and IsRunning
            // tells it whether the instance is running. On OK only the order-behaviour, limit,
            // schedule and hold fields are copied into the live Parameter object. The grid shape
            // (init price, grid value, up and down limits, order amount settings) is left as it is
            // and changes only through RebuildCommand.
            var p = new GridTradeParameterViewModel(info.Parameter, AddMode.None)
            {
                ExchangeType = info.ExchangeType,
                TradeCode = info.TradeCode,
                TradeClass = info.TradeClass,
                IsRunning = info.TradeStatus == GridTradeStatus.Running
            };

            var b = WindowManager.ShowDialog(p, null, true);
            if (b == true)
            {
                var parameter = info.Parameter;
                parameter.OrderMode = p.OrderMode;
                parameter.OrderGridCount = p.OrderGridCount;
                parameter.StartMode = p.StartMode;
                parameter.SlippageLimit = p.SlippageLimit;
                parameter.BuyHandicap = p.BuyHandicap;
                parameter.BuyHandicapOffset = p.BuyHandicapOffset;
                parameter.SellHandicap = p.SellHandicap;
                parameter.SellHandicapOffset = p.SellHandicapOffset;
                parameter.BuyTurn = p.BuyTurn;
                parameter.SellTurn = p.SellTurn;
                parameter.MinHoldAmount = p.MinHoldAmount;
                parameter.MaxHoldAmount = p.MaxHoldAmount;
                parameter.MinHoldBalance = p.MinHoldBalance;
                parameter.MaxHoldBalance = p.MaxHoldBalance;
                parameter.WithdrawDelay = p.WithdrawDelay;
                parameter.AutoWithdraw = p.AutoWithdraw;
                parameter.OnlyAutoWithdrawBuy = p.OnlyAutoWithdrawBuy;
                parameter.ContinousTrade = p.ContinousTrade;
                parameter.PriceCage = p.PriceCage;
                parameter.CreditTradeDirection = p.CreditTradeDirection;
                parameter.BeginDate = p.BeginDate;
                parameter.EndDate = p.EndDate;
                parameter.BeginTime = p.BeginTime;
                parameter.EndTime = p.EndTime;
                parameter.SleepWhenDR = p.SleepWhenDR;
                // '7' selects the credit file and '0' the securities file, the same test
                // WriteUserConfig uses to filter instances.
                WriteUserConfig(info.FundAccount, info.Parameter.IsCredit ? '7' : '0');
                LogPlugin.AddLog($"{info.FundAccount}修改智能网格交易实例，{info.TradeCode}，{info.TradeId}", HSLogLevel.Important);
            }
        }, info => IsReady);

        /// <summary>
        /// Enabled only for an instance that is not running. The quote subscription is dropped and
        /// the instance is taken out of the dictionary, so no more snapshots reach it, before it
        /// leaves the list, and the file is rewritten last so that it no longer contains the
        /// instance.
        /// </summary>
        public ICommand DeleteTradeCommand => new DelegateCommand<GridTradeInfo>(info =>
        {
            if (MessageBox.Confirm("您确定要删除当前项吗？", "提示信息") != MessageBoxResult.Yes)
            {
                return;
            }

            QuoteHelper.CancelSubscribeSnapshot(info.TradeCode, info.MarketCode, this);
            TradeDictionary.TryRemove(info.TradeId, out _);
            TradeInfos.Remove(info);
            WriteUserConfig(info.FundAccount, info.Parameter.IsCredit ? '7' : '0');
            LogPlugin.AddLog($"{info.FundAccount}删除智能网格交易实例，{info.TradeCode}，{info.TradeId}", HSLogLevel.Important);

            // When the last row is removed the selection is cleared, which also resets the data
            // service's current trade through the CurrentTradeInfo setter.
            if (TradeInfos.Count <= 0)
            {
                CurrentTradeInfo = null;
            }
        }, info => IsReady && info?.TradeStatus != GridTradeStatus.Running);

        public ICommand RebuildCommand => new DelegateCommand<GridTradeInfo>(info =>
        {
            // A confirmation is asked only if the instance has traded or has open orders. For
            // example, a buy business amount of 100 with all other amounts 0 sums to 100 and
            // prompts; a fresh instance with all four at 0 goes straight to the dialog.
            if (info.BuyBusinessAmount + info.SellBusinessAmount + info.BuyOrderAmount + info.SellOrderAmount > 0)
            {
                if (MessageBox.Confirm("重建网格将清空已委托的挂单及已完成的成交历史统计，网格交易将重新计算，是否确认重建？", "提示信息") != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            // The dialog opens in Rebuild mode and is seeded with the instance's current base
            // price as its InitPrice.
            var viewModel = new GridTradeParameterViewModel(info.Parameter, AddMode.Rebuild)
            {
                ExchangeType = info.ExchangeType,
                TradeCode = info.TradeCode,
                TradeClass = info.TradeClass,
                InitPrice = info.GetBasePrice()
            };
            var result = WindowManager.ShowDialog(viewModel, null, true);
            if (result == true)
            {
                // The rebuild changes the instance in place, keeping its TradeId, dictionary entry
                // and quote subscription; only its file is rewritten.
                RebuildTradeInfo(info, viewModel);
                WriteUserConfig(info.FundAccount, info.Parameter.IsCredit ? '7' : '0');
            }
        }, info => IsReady && info?.TradeStatus != GridTradeStatus.Running);

        /// <summary>
        /// 启动网格交易命令
        /// </summary>
        public ICommand StartCommand => new DelegateCommand<GridTradeInfo>(info => { info.Start(); }, info => IsReady);

        /// <summary>
        /// 停止网格交易命令
        /// </summary>
        public ICommand StopCommand => new DelegateCommand<GridTradeInfo>(info => { info.Stop(); }, info => IsReady);

        /// <summary>
        /// 批量启动交易命令
        /// </summary>
        public ICommand StartAllCommand => new DelegateCommand(() =>
        {
            // Enumerates the dictionary, which is filled alongside TradeInfos, so a start sees the
            // same instances the list shows.
            foreach (var item in TradeDictionary.Values)
            {
                item.Start();
            }
        }, () => IsReady);

        /// <summary>
        /// 批量停止交易实例
        /// </summary>
        public ICommand StopAllCommand => new DelegateCommand(() =>
        {
            foreach (var item in TradeDictionary.Values)
            {
                item.Stop();
            }
        }, () => IsReady);

        /// <summary>
        /// 批量启动已选择的交易
        /// </summary>
        public ICommand StartCheckedCommand => new DelegateCommand(() =>
        {
            foreach (var item in TradeDictionary.Values)
            {
                if (item.IsChecked)
                {
                    item.Start();
                }
            }
        }, () => IsReady);

        /// <summary>
        /// 批量停止已选择的交易
        /// </summary>
        public ICommand StopCheckedCommand => new DelegateCommand(() =>
        {
            foreach (var item in TradeDictionary.Values)
            {
                if (item.IsChecked)
                {
                    item.Stop();
                }
            }
        }, () => IsReady);

        /// <summary>
        /// 批量移除选择项的交易
        /// </summary>
        public ICommand DeleteSelectedCommand => new DelegateCommand(() =>
        {
            // Running instances are left out even if checked, so they survive a batch delete
            // without notice. If nothing qualifies, the method returns before asking for
            // confirmation.
            var ids = TradeInfos.Where(x => x.IsChecked && x.TradeStatus != GridTradeStatus.Running).Select(a => a.TradeId).ToList();
            if (ids.Count <= 0)
            {
                return;
            }

            if (MessageBox.Confirm("您确定要删除当前选中的网格交易实例吗？", "提示信息") != MessageBoxResult.Yes)
            {
                return;
            }

            foreach (var tradeId in ids)
            {
                // Ids were taken from TradeInfos, so each is looked up in the dictionary to get
                // the instance to remove from the list and unsubscribe.
                TradeDictionary.TryRemove(tradeId, out var info);
                TradeInfos.Remove(info);
                QuoteHelper.SubscribeSnapshot(info.TradeCode, info.MarketCode, this, SubscribeType.Remove);
                LogPlugin.AddLog($"{info.FundAccount}删除智能网格交易实例，{info.TradeCode}，{info.TradeId}", HSLogLevel.Important);
            }

            // Selected rows may belong to both accounts, so every registered user's file is
            // rewritten, not just one.
            WriteAllUserConfig();
            if (TradeInfos.Count <= 0)
            {
                CurrentTradeInfo = null;
            }
        }, () => IsReady);

        /// <summary>
        /// 导入实例命令
        /// </summary>
        public ICommand ImportCommand => new DelegateCommand(() =>
        {
            var dialog = new OpenFileDialog()
            {
                Title = "请选择导入的文件",
                Filter = "CSV文件(*.csv)|*.csv",
                Multiselect = false,
                RestoreDirectory = true
            };

            if (dialog.ShowDialog() == true)
            {
                try
                {
                    // LoadFile fills any empty GridValue with the configured default; a null or
                    // empty result stops the import with an error.
                    var result = LoadFile(dialog.FileName);
                    if (result == null || result.Count <= 0)
                    {
                        MessageBox.Error("没有找到有效的网格交易实例数据！", "错误信息");
                        return;
                    }

                    // Each row is offered to the import dialog, which calls ImprotTradeInfo for
                    // the rows it imports. All users' files are rewritten once the dialog closes,
                    // whatever it returned, since imports may span accounts.
                    var vm = new GridTradeImportViewModel()
                    {
                        ImportData = result,
                        ImportAction = ImprotTradeInfo
                    };

                    WindowManager.ShowDialog(vm, null, true);
                    WriteAllUserConfig();
                }
                catch (Exception ex)
                {
                    // Read, parse and import errors are shown to the user and logged; instances
                    // already created before the error stay in the list.
                    MessageBox.Error($"导入出现错误{ex.Message}", "错误信息");
                    UcfContext.LogException(ex, null);
                }
            }
        }, () => IsReady);

        /// <summary>
        /// 导出实例命令
        /// </summary>
        public ICommand ExportCommand => new DelegateCommand(() =>
        {
            // SaveFile is called in its default mode, so only checked instances are exported.
            var dialog = new SaveFileDialog()
            {
                Title = "请输入保存的文件名",
                Filter = "CSV文件(*.csv)|*.csv",
                FileName = "智能网格交易实例备份",
                RestoreDirectory = true
            };

            if (dialog.ShowDialog() == true)
            {
                try
                {
                    SaveFile(dialog.FileName);
                    MessageBox.Success("导出成功！", "信息");
                }
                catch (Exception ex)
                {
                    MessageBox.Error($"导出出现错误{ex.Message}", "错误信息");
                    UcfContext.LogException(ex, null);
                }
            }
        }, () => IsReady);

        /// <summary>
        /// 信用登录命令
        /// </summary>
        public ICommand CreditLoginCommand => new AsyncCommand(async () =>
        {
            // IsReady is cleared first so that every command gated on it is disabled during login.
            // It also makes OnUserLogin ignore the login message, leaving the credit load below to
            // this command.
            IsReady = false;
            if (AttemptGetCreditUser(out var fundAccount, out var password))
            {
                await CreditLoginAsync(fundAccount, password);
            }
            else
            {
                // Without stored credentials the embedded login dialog is shown for a credit
                // account. Its success is reported through UserLoginMessage, so the credit load below
                // covers both paths.
                var loginModel = IoC.Get<IBoot>(SettingService.Read<string>("Login.EmbeddedId"));
                loginModel.IsFirst = false;
                loginModel.SetOption(UserType.Credit);
                var b = WindowManager.ShowDialog(loginModel, null, true);
                if (b == true)
                {
                    LogPlugin.AddLog("网格交易-信用用户登录成功！", HSLogLevel.Info);
                }
            }

            // CreUser is non-null only if one of the two login paths succeeded. A failed load sets
            // NeedReload to Credit, so the next Reload skips the securities account and retries
            // only the credit one.
            if (CreUser != null)
            {
                LogPlugin.AddLog($"{CreUser.FundAccount}-正在加载网格交易实例数据……", HSLogLevel.Info);
                var success = await LoadUserTrades(CreUser);
                if (!success)
                {
                    NeedReload = ReloadFlag.Credit;
                }
            }

            UpdateHoldNumber();
            IsReady = true;
        }, () => IsReady);

        /// <summary>
        /// 刷新页面命令
        /// </summary>
        public ICommand ReloadCommand => new AsyncCommand(async () =>
        {
            // Gated on IsLoading rather than IsReady, so a reload can be retried after a failed
            // load has left IsReady false.
            await Reload();
        }, () => !IsLoading);

        /// <summary>
        /// 打开智能网格交易分析窗口命令
        /// </summary>
        public ICommand AnalysisCommand => new DelegateCommand<GridTradeInfo>(info =>
        {
            var vm = new GridTradeAnalysisViewModel()
            {
                TradeInfo = info
            };
            WindowManager.ShowWindow(vm, null, false);
        }, info => IsReady);

        /// <summary>
        /// 重新统计成交信息命令
        /// </summary>
        public ICommand RefreshEntrustCommand => new AsyncCommand<GridTradeInfo>(Entrust, info => IsIdle);

        /// <summary>
        /// Async void lifecycle hook. The data-service log and callbacks are wired before the first
        /// Reload, so they are in place when users are registered.
        /// </summary>
        public override async void OnOpened()
        {
            PluginCloseService.RegisterCloseService(this);
            DataService.SetLog(LogPlugin);
            DataService.GetUserTrades = GetUserTrades;
            DataService.GetTradeInfo = GetTradeInfo;
            var configs = SettingService.Read<string>("HisProfit");
            // HisProfit is a comma list of node types. For example, a setting of "1,3" with a
            // securities NodeType of 3 enables history profit; an empty or missing setting
            // disables it.
            EnableHisProfit = !string.IsNullOrEmpty(configs) && configs.Split(',').Contains(SecuUser.NodeType.ToString());
            // A credit user already logged in before the plugin opened is picked up here; later
            // credit logins set the flag in OnUserLogin.
            if (CreUser != null)
            {
                IsCreditLogin = true;
            }

            LogPlugin.AddLog("智能网格交易准备载入用户数据，请稍等……", HSLogLevel.Info);
            await Reload();
        }

        /// <summary>
        /// Every instance is stopped first. The quote handler is detached before CompleteAdding,
        /// because adding to a completed BlockingCollection throws; completing the queue lets the
        /// consumer drain what is left and leave its loop.
        /// </summary>
        public override void OnClosed()
        {
            //关闭所有交易
            foreach (var info in TradeInfos)
            {
                info.Stop();
            }

            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            SnapshotQueue.CompleteAdding();
            // Runs after the instances are stopped, so the CSV reflects their final parameters.
            RemindDarvasProfit();
            base.OnClosed();
        }

        /// <summary>
        /// Writes every instance, checked or not, to a CSV under a relative path named with the
        /// securities fund account and a minute-resolution timestamp. Two closes within the same
        /// minute overwrite the same file, since SaveFile opens with FileMode.Create.
        /// </summary>
        private void RemindDarvasProfit()
        {
            var fileName = $"智能网格交易-DARVAS止盈线-{SecuUser.FundAccount}-{DateTime.Now:yyyyMMddHHmm}.csv";
            SaveFile(fileName, true);
        }

        protected override void RegisterMessages()
        {
            // Only credit logins reach OnUserLogin; timing updates pass through HandleTimingUpdate
            // before OnTimingUpdate runs.
            SubscribeMessage<UserLoginMessage>(OnUserLogin, msg => msg.UserType == UserType.Credit);
            SubscribeMessage<PreInitMessage>(OnPreInit);
            SubscribeMessage<PostInitMessage>(OnPostInit);
            SubscribeMessage<TimingUpdateMessage>(OnTimingUpdate, HandleTimingUpdate);
            base.RegisterMessages();
        }

        protected override void SaveData(bool isTimeSave = false)
        {
            // The JSON instance lists are written on every save, but the data service saves only
            // while IsReady, so nothing is written by it while an account switch or load is under
            // way.
            WriteAllUserConfig();
            if (IsReady)
            {
                DataService?.SaveData();
            }

            base.SaveData();
        }

        /// <summary>
        /// 注册信用账号
        /// </summary>
        /// <param name="fund"></param>
        private async Task CreditLoginAsync(string fund, string password)
        {
            LogPlugin.AddLog($"{fund}-开始信用用户自动登录……", HSLogLevel.Info);
            // Failure is only logged; callers check CreUser afterwards to know whether the login
            // took.
            var reply = await LoginHelper.CreditLogin(fund, password, false, true, SecuUser.SysnodeId);
            if (reply.HasError)
            {
                LogPlugin.AddLog(reply.ErrorInfo, HSLogLevel.Error);
            }
            else
            {
                LogPlugin.AddLog($"{fund}-信用用户自动登录完成！", HSLogLevel.Info);
            }
        }

        /// <summary>
        /// Loads the securities account, waits for multi-account auto-login, tries a
        /// stored-credential credit login, loads the credit account, then refreshes positions. A
        /// failure at either load records which account failed in NeedReload and returns with
        /// IsReady unchanged. When NeedReload is Credit, the securities steps are skipped, because
        /// that account loaded on the earlier pass.
        /// </summary>
        private async Task Reload()
        {
            IsLoading = true;
            if (NeedReload != ReloadFlag.Credit)
            {
                LogPlugin.AddLog($"{SecuUser.FundAccount}-正在加载网格交易实例数据……", HSLogLevel.Info);
                if (!await LoadUserTrades(SecuUser))
                {
                    NeedReload = ReloadFlag.Secu;
                    IsLoading = false;
                    return;
                }

                if (!MultiAccountService.Instance.IsMulAccountAutoLogined)
                {
                    LogPlugin.AddLog("智能网格交易等待资金账号重置，正在校验密码匹配关系……", HSLogLevel.Info);
                    // Polls once a second with no timeout; the reload stays in this loop until the
                    // multi-account service reports auto-login done.
                    while (!MultiAccountService.Instance.IsMulAccountAutoLogined)
                    {
                        await Task.Delay(1000);
                    }
                }

                //如果没有登录信用账号，切换资金账号后智能网格交易插件会尝试使用信用相同密码进行自动登录
                if (Global.HasCreditRight && CreUser == null)
                {
                    //获取原来的信用账号和密码
                    if (AttemptGetCreditUser(out var fundAccount, out var password))
                    {
                        await CreditLoginAsync(fundAccount, password);
                    }
                }
            }

            if (CreUser != null)
            {
                LogPlugin.AddLog($"{CreUser.FundAccount}-正在加载网格交易实例数据……", HSLogLevel.Info);
                if (!await LoadUserTrades(CreUser))
                {
                    NeedReload = ReloadFlag.Credit;
                    IsLoading = false;
                    return;
                }
            }

            // Reached only when every required load succeeded, so the retry marker is cleared
            // before positions are queried.
            NeedReload = ReloadFlag.None;
            LogPlugin.AddLog("正在统计持仓数据……", HSLogLevel.Info);
            // Positions are queried before UpdateHoldNumber, because it reads the cached
            // PositionInfos that this query fills.
            await UpdatePositionData();
            UpdateHoldNumber();
            if (DataService != null && CurrentTradeInfo != null)
            {
                DataService.UpdateCurrentTrade(CurrentTradeInfo.TradeId);
            }

            LogPlugin.AddLog("智能网格交易实例加载完成!", HSLogLevel.Info);
            IsReady = true;
            IsLoading = false;
        }

        /// <summary>
        /// Returns false, with nothing added, if migration or data-service registration fails. The
        /// list, which may be null, is registered before any instance is attached. A null list
        /// counts as success with nothing to add. Otherwise each instance is wired up, indexed and
        /// listed, and the account's file is rewritten to store the status changes AddTradeInfo
        /// made.
        /// </summary>
        private async Task<bool> LoadUserTrades(IUser user)
        {
            if (!MigrateUserData(user))
            {
                LogPlugin.AddLog($"{user.FundAccount}-网格交易数据迁移不成功！", HSLogLevel.Error);
                return false;
            }

            var tradeInfos = DataHelper.LoadUserToolJsonData<ObservableCollection<GridTradeInfo>>($@"{user.FundAccount}\{user.AssetProp}\{Name}.json");

            var reg = await DataService.RegisterUser(user, tradeInfos);
            if (!reg)
            {
                LogPlugin.AddLog($"{user.FundAccount}-网格交易数据注册不成功！", HSLogLevel.Error);
                return false;
            }

            LogPlugin.AddLog($"{user.FundAccount}-注册网格交易数据完成！", HSLogLevel.Info);

            if (tradeInfos == null)
            {
                return true;
            }

            foreach (var item in tradeInfos)
            {
                // Instances are wired up (owner, order handler, quote subscription) before they
                // enter the dictionary, where the snapshot consumer can find them.
                AddTradeInfo(item);
                TradeDictionary.TryAdd(item.TradeId, item);
                TradeInfos.Add(item);
            }

            WriteUserConfig(user);
            return true;
        }

        /// <summary>
        /// 将旧版按资金账号保存的数据迁移到按资产属性保存的目录
        /// </summary>
        private bool MigrateUserData(IUser user)
        {
            var oldFile = $@"{user.FundAccount}\{Name}.json";
            var newFile = $@"{user.FundAccount}\{user.AssetProp}\{Name}.json";
            // Nothing to migrate, counted as success, when the old file is absent or a file
            // already exists at the new location.
            if (!File.Exists(oldFile) || File.Exists(newFile))
            {
                return true;
            }

            var oldDirectory = $@"{user.FundAccount}\{Name}";
            var newDirectory = $@"{user.FundAccount}\{user.AssetProp}\{Name}";
            try
            {
                if (!Directory.Exists(newDirectory))
                {
                    Directory.CreateDirectory(newDirectory);
                }

                // Files are copied into the new layout before any original is moved, so a failure
                // part-way still leaves the originals where they were.
                File.Copy(oldFile, newFile, true);
                if (Directory.Exists(oldDirectory))
                {
                    foreach (var file in Directory.GetFiles(oldDirectory))
                    {
                        var fileName = Path.GetFileName(file);
                        File.Copy(file, Path.Combine(newDirectory, fileName), true);
                    }
                }

                // Originals are then moved into the account's backup folder. If a move fails, the
                // catch returns false, but the next call finds the new file present and returns
                // true without retrying the backup.
                var backupDirectory = $@"{user.FundAccount}\backup\{Name}";
                if (!Directory.Exists(backupDirectory))
                {
                    Directory.CreateDirectory(backupDirectory);
                }

                var backupFile = $@"{user.FundAccount}\backup\{Name}.json";
                File.Move(oldFile, backupFile);
                if (Directory.Exists(oldDirectory))
                {
                    foreach (var file in Directory.GetFiles(oldDirectory))
                    {
                        var fileName = Path.GetFileName(file);
                        File.Move(file, Path.Combine(backupDirectory, fileName));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any I/O error is logged and reported as false, which makes LoadUserTrades abort
                // that account.
                UcfContext.LogException(ex, null);
                return false;
            }

            return true;
        }

        private void AddTradeInfo(GridTradeInfo info)
        {
            // Every loaded instance is set to Stopped unless it is Sleeping, so nothing resumes
            // trading on load until the user starts it.
            info.GridTrade = this;
            if (info.TradeStatus != GridTradeStatus.Sleeping)
            {
                info.TradeStatus = GridTradeStatus.Stopped;
            }

            // Orders the instance raises are routed through CreateSnapshotHandler to this view
            // model's accounts.
            info.OnEntrust += CreateSnapshotHandler;
            info.UpdateTradeName();
            QuoteHelper.SubscribeSnapshot(info.TradeCode, info.MarketCode, this);
        }

        private void WriteAllUserConfig()
        {
            // Writes one file per user registered with the data service, keyed by fund account and
            // asset property.
            foreach (var u in DataService.Users)
            {
                WriteUserConfig(u.Value);
            }
        }

        private void WriteUserConfig(IUser user)
        {
            WriteUserConfig(user.FundAccount, user.AssetProp);
        }

        private void WriteUserConfig(string fundAccount, char assetProp)
        {
            try
            {
                // The list is chosen by fund account and by whether assetProp is '7' (credit). An
                // empty list is still written, which empties the file after the last instance of
                // that account is deleted.
                var list = TradeInfos.Where(t => t.FundAccount == fundAccount && t.Parameter.IsCredit == (assetProp == '7')).ToList();
                DataHelper.SaveUserToolJsonData($@"{fundAccount}\{assetProp}\{Name}.json", list);
            }
            catch (Exception ex)
            {
                // Write errors are logged and not rethrown, so commands carry on even if the file
                // could not be saved.
                UcfContext.LogException(ex, null);
            }
        }

        private GridTradeInfo InterceptTradeCode(string code, bool isCredit)
        {
            // In multi-instance mode no clash is ever reported.
            if (_isMultiInstance)
            {
                return null;
            }

            // A clash needs both the same code and the same credit flag, so one code may have one
            // securities instance and one credit instance.
            return TradeInfos.FirstOrDefault(info => info.TradeCode == code && info.Parameter.IsCredit == isCredit);
        }

        /// <summary>
        /// Returns whether another instance may be added, given limit x.
        /// </summary>
        private bool InterceptTradeSize(int x)
        {
            //不限制
            if (x <= 0)
            {
                return true;
            }

            // The count spans all accounts. For example, with x = 5, four instances return true
            // and five return false.
            return TradeInfos.Count < x;
        }

        private void CreateTradeInfo(GridTradeParameterViewModel vm)
        {
            // When the dialog points at an existing instance, that instance is rebuilt in place
            // instead of a new one being created.
            if (vm.ExistGridTradeInfo != null)
            {
                RebuildTradeInfo(vm.ExistGridTradeInfo, vm);
                return;
            }

            var info = new GridTradeInfo
            {
                GridTrade = this
            };

            // A credit instance takes the credit user's fund account, so CreUser must be logged in
            // for that choice.
            info.FundAccount = vm.IsCredit ? CreUser.FundAccount : SecuUser.FundAccount;
            info.MarketCode = vm.QuoteCode.MarketCode;
            info.ExchangeType = vm.ExchangeType;
            info.TradeCode = vm.TradeCode;
            info.TradeName = vm.TradeName;
            info.TradeClass = vm.TradeClass;
            info.TradeGrids = vm.TradeGrids;
            info.NeverStarted = true;
            var parameter = new GridTradeParameter
            {
                IsCredit = vm.IsCredit,
                Precision = vm.Precision,
                PriceStep = vm.PriceStep,
                AmountStep = vm.AmountStep,
                MinAmount = vm.MinAmount,
                AmountUnit = vm.AmountUnit,
                Multiplier = vm.Multiplier,
                InitPriceType = vm.InitPriceType,
                InitPrice = vm.InitPrice,
                GridValueType = vm.GridValueType,
                GridValue = vm.GridValue,
                APGridValue = vm.APGridValue,
                UpLimitType = vm.UpLimitType,
                UpLimitPrice = vm.UpLimitPrice,
                DownLimitType = vm.DownLimitType,
                DownLimitPrice = vm.DownLimitPrice,
                OrderAmountMode = vm.OrderAmountMode,
                OrderAmountValue = vm.OrderAmountValue,
                OrderAmountStrategy = vm.OrderAmountStrategy,
                OrderAmountFactor = vm.OrderAmountFactor,
                OrderMode = vm.OrderMode,
                OrderGridCount = vm.OrderGridCount,
                StartMode = vm.StartMode,
                SlippageLimit = vm.SlippageLimit,
                BuyHandicap = vm.BuyHandicap,
                BuyHandicapOffset = vm.BuyHandicapOffset,
                SellHandicap = vm.SellHandicap,
                SellHandicapOffset = vm.SellHandicapOffset,
                BuyTurn = vm.BuyTurn,
                SellTurn = vm.SellTurn,
                CreditTradeDirection = vm.CreditTradeDirection,
                BeginDate = vm.BeginDate,
                EndDate = vm.EndDate,
                BeginTime = vm.BeginTime,
                EndTime = vm.EndTime,
                MinHoldAmount = vm.MinHoldAmount,
                MaxHoldAmount = vm.MaxHoldAmount,
                MinHoldBalance = vm.MinHoldBalance,
                MaxHoldBalance = vm.MaxHoldBalance,
                WithdrawDelay = vm.WithdrawDelay,
                AutoWithdraw = vm.AutoWithdraw,
                OnlyAutoWithdrawBuy = vm.OnlyAutoWithdrawBuy,
                ContinousTrade = vm.ContinousTrade,
                PriceCage = vm.PriceCage,
                SleepWhenDR = vm.SleepWhenDR
            };
            info.Parameter = parameter;
            // The current grid is set up only after Parameter is attached.
            info.InitCurrentGrid();
            info.OnEntrust += CreateSnapshotHandler;
            // Not written to file here; the callers (the new-trade command and the import flow)
            // rewrite the files afterwards.
            TradeInfos.Add(info);
            TradeDictionary.TryAdd(info.TradeId, info);
            CurrentTradeInfo = info;
            QuoteHelper.SubscribeSnapshot(info.TradeCode, info.MarketCode, this);
            // Hold fields are filled from the positions already cached; no new query is made.
            UpdateHoldStatus(info);
            LogPlugin.AddLog($"{info.FundAccount}创建智能网格交易实例，{info.TradeCode}，{info.TradeId}", HSLogLevel.Important);
        }

        private void RebuildTradeInfo(GridTradeInfo info, GridTradeParameterViewModel vm)
        {
            // Copies the grid shape and all order, schedule and hold settings from the dialog onto
            // the live Parameter. The instrument fields (credit flag, precision, steps, units,
            // multiplier) and WithdrawDelay keep their values.
            var parameter = info.Parameter;
            parameter.InitPriceType = vm.InitPriceType;
            parameter.InitPrice = vm.InitPrice;
            parameter.GridValueType = vm.GridValueType;
            parameter.GridValue = vm.GridValue;
            parameter.APGridValue = vm.APGridValue;
            parameter.UpLimitType = vm.UpLimitType;
            parameter.UpLimitPrice = vm.UpLimitPrice;
            parameter.DownLimitType = vm.DownLimitType;
            parameter.DownLimitPrice = vm.DownLimitPrice;
            parameter.OrderAmountMode = vm.OrderAmountMode;
            parameter.OrderAmountValue = vm.OrderAmountValue;
            parameter.OrderAmountStrategy = vm.OrderAmountStrategy;
            parameter.OrderAmountFactor = vm.OrderAmountFactor;
            parameter.OrderMode = vm.OrderMode;
            parameter.OrderGridCount = vm.OrderGridCount;
            parameter.StartMode = vm.StartMode;
            parameter.SlippageLimit = vm.SlippageLimit;
            parameter.BuyHandicap = vm.BuyHandicap;
            parameter.BuyHandicapOffset = vm.BuyHandicapOffset;
            parameter.SellHandicap = vm.SellHandicap;
            parameter.SellHandicapOffset = vm.SellHandicapOffset;
            parameter.BuyTurn = vm.BuyTurn;
            parameter.SellTurn = vm.SellTurn;
            parameter.CreditTradeDirection = vm.CreditTradeDirection;
            parameter.BeginDate = vm.BeginDate;
            parameter.EndDate = vm.EndDate;
            parameter.BeginTime = vm.BeginTime;
            parameter.EndTime = vm.EndTime;
            parameter.MinHoldAmount = vm.MinHoldAmount;
            parameter.MaxHoldAmount = vm.MaxHoldAmount;
            parameter.MinHoldBalance = vm.MinHoldBalance;
            parameter.MaxHoldBalance = vm.MaxHoldBalance;
            parameter.AutoWithdraw = vm.AutoWithdraw;
            parameter.OnlyAutoWithdrawBuy = vm.OnlyAutoWithdrawBuy;
            parameter.ContinousTrade = vm.ContinousTrade;
            parameter.PriceCage = vm.PriceCage;
            parameter.SleepWhenDR = vm.SleepWhenDR;
            info.TradeGrids = vm.TradeGrids;
            info.NeverStarted = true;
            // The instance's rebuild, with the user's clear-profit choice, runs before the grid is
            // set up again, and the data service then drops its records for this TradeId.
            info.Rebuild(vm.ClearProfitFlag);
            info.InitCurrentGrid();
            DataService.RemoveWhenRebuild(info.TradeId);
            LogPlugin.AddLog($"{info.FundAccount}修改智能网格交易实例，{info.TradeCode}，{info.TradeId}, 用户已清空网格成交信息", HSLogLevel.Important);
        }

        /// <summary>
        /// 当前持仓的交易项目
        /// </summary>
        /// <returns></returns>
        private List<string> GetUserTrades(string fundAccount, char assetProp)
        {
            // Handed to the data service in OnOpened; returns the ids of one account's instances,
            // chosen by fund account and the credit flag ('7').
            return TradeInfos.Where(info => info.FundAccount == fundAccount && info.Parameter.IsCredit == (assetProp == '7')).Select(info => info.TradeId).ToList();
        }

        private GridTradeInfo GetTradeInfo(string tradeId)
        {
            // Returns null for an unknown id instead of throwing.
            TradeDictionary.TryGetValue(tradeId, out var info);
            return info;
        }

        /// <summary>
        /// 获取信用用户名和密码
        /// </summary>
        /// <param name="fundAccount"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private bool AttemptGetCreditUser(out string fundAccount, out string password)
        {
            // Both outputs start empty and stay empty on every false path.
            fundAccount = string.Empty;
            password = string.Empty;
            // Stored credentials are keyed by the securities fund account; a missing item, an
            // empty account or an empty stored password all return false.
            var configItem = Global.UserConfig.GetItem($"CreditUser.{SecuUser.FundAccount}");
            if (configItem == null)
            {
                return false;
            }

            fundAccount = configItem.GetAttribute("FundAccount");
            if (string.IsNullOrEmpty(fundAccount))
            {
                return false;
            }

            var secret = configItem.GetAttribute("Password");
            if (string.IsNullOrEmpty(secret))
            {
                return false;
            }

            // The stored password is decrypted with LicenseHelper before it is returned.
            password = LicenseHelper.Decrypt(secret);
            return true;
        }

        private void SaveFile(string path, bool isRemind = false)
        {
            // In-memory LINQ; in export mode only checked rows are kept, in remind mode all rows
            // are.
            var data = TradeInfos.AsQueryable();
            if (!isRemind)
            {
                data = data.Where(t => t.IsChecked);
            }

            var select = data.Select(a => new GridTradeInfoProxy()
            {
                AssetProp = a.Parameter.IsCredit ? AssetProp.Credit : AssetProp.Secu,
                TradeCode = a.TradeCode,
                ExchangeType = a.ExchangeType,
                InitPrice = a.Parameter.InitPrice,
                UpLimitPrice = a.Parameter.UpLimitPrice,
                DownLimitPrice = a.Parameter.DownLimitPrice,
                GridValueType = a.Parameter.GridValueType,
                GridValue = a.Parameter.GridValueType == GridValueType.AP ? a.Parameter.APGridValue.ToString() : a.Parameter.GridValue.ToString(),
                OrderAmountMode = a.Parameter.OrderAmountMode,
                OrderAmountValue = a.Parameter.OrderAmountValue,
                OrderAmountStrategy = a.Parameter.OrderAmountStrategy,
                OrderAmountFactor = a.Parameter.OrderAmountFactor,
                OrderMode = a.Parameter.OrderMode,
                OrderGridCount = a.Parameter.OrderGridCount,
                SlippageLimit = a.Parameter.SlippageLimit,
                StartMode = a.Parameter.StartMode,
                BuyHandicap = a.Parameter.BuyHandicap,
                BuyHandicapOffset = a.Parameter.BuyHandicapOffset,
                SellHandicap = a.Parameter.SellHandicap,
                SellHandicapOffset = a.Parameter.SellHandicapOffset,
                BuyTurn = a.Parameter.BuyTurn,
                SellTurn = a.Parameter.SellTurn,
                CreditTradeDirection = a.Parameter.CreditTradeDirection,
                BeginDate = a.Parameter.BeginDate,
                EndDate = a.Parameter.EndDate,
                BeginTime = a.Parameter.BeginTime,
                EndTime = a.Parameter.EndTime,
                MinHoldAmount = a.Parameter.MinHoldAmount,
                MaxHoldAmount = a.Parameter.MaxHoldAmount,
                MinHoldBalance = a.Parameter.MinHoldBalance,
                MaxHoldBalance = a.Parameter.MaxHoldBalance,
                PriceCage = a.Parameter.PriceCage,
                AutoWithdraw = a.Parameter.AutoWithdraw,
                ContinousTrade = a.Parameter.ContinousTrade,
                SleepWhenDR = a.Parameter.SleepWhenDR,
                OnlyAutoWithdrawBuy = a.Parameter.OnlyAutoWithdrawBuy,
            });

            // Invariant culture and the GridTradeInfoMap class map are shared with LoadFile, so an
            // exported file can be imported again.
            var config = new CsvHelper.Configuration.CsvConfiguration(CultureInfo.InvariantCulture);
            config.RegisterClassMap<GridTradeInfoMap>();
            // FileMode.Create truncates an existing file. The text is written in GBK, the same
            // encoding LoadFile reads.
            using (var stream = File.Open(path, FileMode.Create))
            {
                using (var streamWriter = new StreamWriter(stream, Encoding.GetEncoding("GBK")))
                {
                    using (var streamReader = new CsvWriter(streamWriter, config))
                    {
                        streamReader.WriteRecords(select);
                    }
                }
            }
        }

        /// <summary>
        /// Reads every row into memory with the export's map, culture and encoding. Parse errors
        /// propagate to the import command's handler.
        /// </summary>
        private List<GridTradeInfoProxy> LoadFile(string path)
        {
            List<GridTradeInfoProxy> results;
            var config = new CsvHelper.Configuration.CsvConfiguration(CultureInfo.InvariantCulture);
            config.RegisterClassMap<GridTradeInfoMap>();
            using (var streamReader = new StreamReader(path, Encoding.GetEncoding("GBK")))
            {
                using (var reader = new CsvReader(streamReader, config))
                {
                    results = reader.GetRecords<GridTradeInfoProxy>().ToList();
                }
            }

            foreach (var result in results)
            {
                if (string.IsNullOrEmpty(result.GridValue))
                {
                    // Each blank GridValue gets the configured default for its type, read from the
                    // GridTrade config section.
                    result.GridValue = result.GridValueType == GridValueType.AP ? ConfigHelper.Read<string>("GridTrade", "Default.APGridValue", true) : ConfigHelper.Read<string>("GridTrade", "Default.GridValue", true);
                }
            }

            return results;
        }

        private async Task ImprotTradeInfo(GridTradeInfoProxy info)
        {
            // Each imported row gets a fresh parameter view model, wired with the same code and
            // size checkers and CreateAction as in the new-trade command.
            var vm = new GridTradeParameterViewModel()
            {
                TradeCodeChecker = InterceptTradeCode,
                TradeSizeChecker = InterceptTradeSize,
                CreateAction = CreateTradeInfo,
                IsCreditLogin = IsCreditLogin
            };

            await vm.LoadFromGridTradeInfoProxy(info);
        }

        /// <summary>
        /// Async void handler for credit logins (the filter is set in RegisterMessages). It reads
        /// CreUser, not the message.
        /// </summary>
        private async void OnUserLogin(UserLoginMessage msg)
        {
            IsCreditLogin = true;
            // Skipped when the credit account is already registered, or while not ready, because
            // CreditLoginCommand and Reload then load it themselves.
            if (DataService.IsRegisted(CreUser.FundAccount, CreUser.AssetProp) || !IsReady)
            {
                return;
            }

            LogPlugin.AddLog($"{CreUser.FundAccount}-正在加载网格交易实例数据……", HSLogLevel.Info);
            if (!await LoadUserTrades(CreUser))
            {
                // A failed load marks the credit account for retry on the next Reload.
                NeedReload = ReloadFlag.Credit;
            }
        }

        private void OnPreInit(PreInitMessage msg)
        {
            _preInitMessageCount++;
            IsReady = false;
            // Clears the log and disables commands for the whole switch; OnPostInit sets IsReady
            // again.
            LogPlugin.Clear();
            LogPlugin.AddLog("正在准备切换账户数据，请稍后……", HSLogLevel.Info);
            // The running set is captured on each call and added to the instances already paused
            // by an earlier PreInit, so PostInit restarts all of them.
            var running = TradeDictionary.Values.Where(t => t.TradeStatus == GridTradeStatus.Running).ToList();
            // For example, if A is running at the first PreInit the set is {A}; A is then stopped,
            // so a second PreInit finds nothing running and the set stays {A}.
            _pausedTradeInfos = _preInitMessageCount == 1 || _pausedTradeInfos == null ? running : _pausedTradeInfos.Union(running).ToList();
            if (running != null)
            {
                foreach (var info in running)
                {
                    // Each running instance is stopped with the true flag, and its code is logged.
                    info.Stop(true);
                    LogPlugin.AddLog($"标的{info.TradeCode}已停止正在运行的网格交易。", HSLogLevel.Important);
                }
            }

            // Only the first PreInit of a switch saves and clears the cache, so repeated messages
            // do not save again or clear a second time.
            if (_preInitMessageCount == 1)
            {
                LogPlugin.AddLog("正在保存数据……", HSLogLevel.Info);
                DataService.SaveData();
                DataService.ClearCache();
            }
        }

        private async void OnPostInit(PostInitMessage msg)
        {
            LogPlugin.AddLog("正在重新加载网格交易数据……", HSLogLevel.Info);
            // Groups are keyed by fund account and '7' or '0', matching the keys of
            // DataService.Users, so each group reloads against its own user.
            var groups = TradeDictionary.Values.GroupBy(info => new Tuple<string, char>(info.FundAccount, info.Parameter.IsCredit ? '7' : '0'));
            foreach (var group in groups)
            {
                var user = DataService.Users[group.Key];
                if (!await DataService.Reload(user, group))
                {
                    LogPlugin.AddLog("网格交易数据重新加载不成功！", HSLogLevel.Error);
                    // On the first failed group it returns early. IsReady stays false, paused
                    // instances are not restarted, and the PreInit count is not reset.
                    return;
                }
            }

            if (CurrentTradeInfo != null)
            {
                DataService.UpdateCurrentTrade(CurrentTradeInfo.TradeId);
            }

            // The paused set is not cleared here; the next first PreInit replaces it instead of
            // merging with it.
            if (_pausedTradeInfos != null && _pausedTradeInfos.Count() > 0)
            {
                foreach (var info in _pausedTradeInfos)
                {
                    info.Start();
                    LogPlugin.AddLog($"标的{info.TradeCode}已恢复运行网格交易。", HSLogLevel.Important);
                }
            }

            LogPlugin.AddLog("智能网格交易实例加载完成!", HSLogLevel.Info);
            IsReady = true;
            _preInitMessageCount = 0;
        }

        private void OnTimingUpdate(TimingUpdateMessage msg) { UpdateHoldNumber(); }

        private bool HandleTimingUpdate(TimingUpdateMessage msg)
        {
            // Accepts updates only for the securities account or the logged-in credit account;
            // with no credit user, only the securities account matches.
            return msg.FundAccount == SecuUser.FundAccount || msg.FundAccount == CreUser?.FundAccount;
        }

        private async Task UpdatePositionData()
        {
            // Refreshes the cached positions of each logged-in user; UpdateHoldStatus reads these
            // caches.
            await SecuUser.TradeData.QueryPositionInfo();
            if (CreUser != null)
            {
                await CreUser.TradeData.QueryPositionInfo();
            }
        }

        private void UpdateHoldNumber()
        {
            // Indexed, with a try per item, so one instance that fails is logged and the rest are
            // still updated.
            for (var i = 0; i < TradeInfos.Count; i++)
            {
                try
                {
                    var info = TradeInfos[i];
                    UpdateHoldStatus(info);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex, null);
                }
            }
        }

        private void UpdateHoldStatus(GridTradeInfo info)
        {
            // Option instances are skipped. Others are matched on exchange type and stock code in
            // the positions of the user their credit flag selects.
            if (info.TradeClass != GridTradeClass.Option)
            {
                var positionInfo = info.Parameter.IsCredit
               ? CreUser.TradeData.PositionInfos.FirstOrDefault(p => p.ExchangeType == info.ExchangeType && p.StockCode == info.TradeCode)
               : SecuUser.TradeData.PositionInfos.FirstOrDefault(p => p.ExchangeType == info.ExchangeType && p.StockCode == info.TradeCode);
                // With no matching position the hold fields keep their earlier values rather than
                // being reset to zero.
                if (positionInfo != null)
                {
                    info.LongHoldAmount = positionInfo.CurrentAmount;
                    info.LongEnableAmount = positionInfo.EnableAmount;
                    info.HoldBalance = positionInfo.MarketValue;
                }
            }
        }

        /// <summary>
        /// Filled by the quote event and drained by the single TradeSnapshot task, so snapshots are
        /// handled one at a time in arrival order.
        /// </summary>
        protected BlockingCollection<QuoteSnapshot> SnapshotQueue;

        /// <summary>
        /// 交易信息
        /// </summary>
        protected ConcurrentDictionary<string, GridTradeInfo> TradeDictionary;

        /// <summary>
        /// Blocks while the queue is empty and leaves the loop once CompleteAdding has been called
        /// and the queue is drained. Each snapshot's error is logged and the loop goes on.
        /// </summary>
        private void TradeSnapshot()
        {
            foreach (var snap in SnapshotQueue.GetConsumingEnumerable())
            {
                try
                {
                    TradeQuote(snap);
                }
                catch (Exception ex)
                {
                    LogPlugin.AddLog($"处理行情快照错误{ex.Message}", HSLogLevel.Error);
                    UcfContext.LogError(ex.ToFullString(), null);
                }
            }
        }

        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot e)
        {
            // Only snapshots whose ProdCode matches some instance's TradeCode are queued; the
            // market code is not compared.
            if (TradeDictionary.Values.FirstOrDefault(t => t.TradeCode == e.ProdCode) != null)
            {
                SnapshotQueue.Add(e);
            }
        }

        private void TradeQuote(QuoteSnapshot snapshot)
        {
            // Runs on the consumer task. Several instances can share a code, such as a securities
            // and a credit instance, or several instances in multi-instance mode, and each gets
            // the snapshot.
            var infos = TradeDictionary.Values.Where(t => t.TradeCode == snapshot.ProdCode);
            foreach (var info in infos)
            {
                info.HandleQuoteSnapshot(snapshot);
            }
        }

        /// <summary>
        /// Handles an instance's order event: EntrustType '0' sends a new order and '2' cancels the
        /// order with that EntrustNo; any other type is ignored. The account is chosen by the
        /// instance's credit flag, and the asynchronous API calls are not awaited.
        /// </summary>
        private void CreateSnapshotHandler(IGridTradeInfo info, GridTradeOrderEventArgs a)
        {
            var param = ((GridTradeInfo)info).Parameter;
            var order = a.Order;
            if (order.EntrustType == '0')
            {
                // A new request id is made for this order, so the data service can tie the reply
                // back to the instance and grid index.
                var newRequestId = RequestId.New();
                if (param.IsCredit)
                {
                    var pEntrustRequest = new MarginEntrustRequest(CreUser)
                    {
                        OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, CreUser),
                        ExchangeType = order.ExchangeType,
                        StockCode = order.StockCode,
                        EntrustBs = order.EntrustBS,
                        EntrustAmount = order.EntrustAmount,
                        EntrustPrice = order.EntrustPrice,
                        EntrustProp = "0",
                        PtEntrustSrc = TradeMenuId,
                        OpStation = GetOpStation(CreUser)
                    };

                    // The credit order type is chosen from the instance's credit trade direction:
                    // MarginTrade (financing buy, sell to repay) sends '6', Collateral sends '9'.
                    if (param.CreditTradeDirection == CreditTradeDirection.MarginTrade)
                    {
                        pEntrustRequest.EntrustType = '6';
                    }
                    else
                    {
                        pEntrustRequest.EntrustType = '9';
                    }

                    // The request is recorded before it is sent, so a fast reply can already find
                    // its instance and grid index.
                    DataService.AddRequest(info.TradeId, order.GridIndex, newRequestId, order);
                    CreUser.Api.MarginEntrustAsync(pEntrustRequest, newRequestId);
                }
                else
                {
                    var pEntrustRequest = new EntrustRequest(SecuUser)
                    {
                        OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser),
                        ExchangeType = order.ExchangeType,
                        StockCode = order.StockCode,
                        EntrustBs = order.EntrustBS,
                        EntrustAmount = order.EntrustAmount,
                        EntrustPrice = order.EntrustPrice,
                        PtEntrustSrc = TradeMenuId,
                        OpStation = GetOpStation(SecuUser)
                    };

                    DataService.AddRequest(info.TradeId, order.GridIndex, newRequestId, order);
                    SecuUser.Api.EntrustAsync(pEntrustRequest, newRequestId);
                }
            }
            else if (order.EntrustType == '2')
            {
                var newRequestId2 = RequestId.New();
                if (param.IsCredit)
                {
                    var pWithdrawRequest = new MarginWithdrawRequest(CreUser)
                    {
                        OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, CreUser),
                        ExchangeType = order.ExchangeType,
                        EntrustNo = order.EntrustNo,
                        PtEntrustSrc = TradeMenuId,
                        OpStation = GetOpStation(CreUser)
                    };

                    // Credit withdrawals go through the company service for the credit user, while
                    // securities withdrawals use SecuApiService; neither is recorded with the data
                    // service.
                    CompanyService.Instance.GetCompany(CreUser).MarginWithdrawAsync(pWithdrawRequest, newRequestId2);
                }
                else
                {
                    var pWithdrawRequest2 = new WithdrawRequest(SecuUser)
                    {
                        OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser),
                        ExchangeType = order.ExchangeType,
                        EntrustNo = order.EntrustNo,
                        PtEntrustSrc = TradeMenuId,
                        OpStation = GetOpStation(SecuUser)
                    };

                    SecuUser.SecuApiService.WithdrawAsync(pWithdrawRequest2, newRequestId2);
                }
            }
        }

        /// <summary>
        /// Re-queries the order list of the instance's account and passes every order on that
        /// account, not only this instance's, to the data service for a manual update. Returns at
        /// once if not ready or given null.
        /// </summary>
        private async Task Entrust(GridTradeInfo info)
        {
            if (!IsReady || info == null)
            {
                return;
            }

            LogPlugin.AddLog($"正在重新统计已成交数据，请等候……", HSLogLevel.Important);
            IsIdle = false;
            if (info.Parameter.IsCredit)
            {
                var resp = await CreUser.TradeData.QueryEntrustInfo();
                // A query error is shown to the user and no records are updated.
                if (resp.HasError)
                {
                    MessageBox.Error(resp.ErrorInfo, "错误信息");
                }
                else
                {
                    foreach (var o in CreUser.TradeData.GetEntrustInfos(o => true))
                    {
                        DataService.UpdateEntrustManual(o);
                    }
                }
            }
            else
            {
                var resp = await SecuUser.TradeData.QueryEntrustInfo();
                if (resp.HasError)
                {
                    MessageBox.Error(resp.ErrorInfo, "错误信息");
                }
                else
                {
                    foreach (var o in SecuUser.TradeData.GetEntrustInfos(o => true))
                    {
                        DataService.UpdateEntrustManual(o);
                    }
                }
            }
            // Restores IsIdle so RefreshEntrustCommand can run again.
            IsIdle = true;
        }
    }
}
