/*
 * Monitors convertible bonds and arbitrages each one against its underlying stock. When a bond's
 * dynamic premium rate drops to or below the configured threshold, it buys the bond and sells the
 * stock at the same time. It then follows both orders, cancels ones still open and rebalances any
 * gap between the bond quantity dealt and the stock dealt converted into bond units. Quote updates
 * are queued and handled one at a time by a single background consumer, which holds _taskLock
 * while it works. Each bond's progress lives in _entrustTasks, and IsEntrusting marks a task whose
 * orders are in flight so later updates skip it until a continuation clears the flag. Tasks are
 * saved to a JSON file per fund account, and the blacklist and parameters go to configuration, all
 * when the view closes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TORREBEX.Log;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("ConvertibleAutoArbitrageT0ViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ConvertibleAutoArbitrageT0ViewModel : ToolPlugin
    {
        #region 字段
        /// <summary>
        /// Holds the same instance as Parameter, set in InitParameter. SetParameter edits it in
        /// place, so SaveParameter sees the changes through Parameter, and Handle reads the new
        /// thresholds on its next pass.
        /// </summary>
        ConvertibleAutoArbitrageT0Parameter _parameter;

        readonly object _syncObject;

        /// <summary>
        /// Guards _entrustTasks, the fields of each EntrustTask and the IsMonitoring checks inside
        /// Handle. Order and cancel continuations take it again before writing results back, so
        /// Handle never reads a half-updated task.
        /// </summary>
        readonly object _taskLock;  //任务锁

        /// <summary>
        /// Separates the ConvertibleService event thread from processing. The one consumer loop is
        /// started in InitData, and CompleteAdding in OnClosed ends that loop once the queue is
        /// drained.
        /// </summary>
        BlockingCollection<ConvertibleInfo> _convertibleQueue;

        /// <summary>
        /// Keyed by "BondCode.ExchangeType"; a present key means an arbitrage for that bond is
        /// open, so no new opening is attempted for it. InitializeEntrustTask replaces the whole
        /// dictionary with the saved one when a file exists.
        /// </summary>
        Dictionary<string, EntrustTask> _entrustTasks;
        #endregion

        #region 属性
        protected override bool FirstNeedParameter { get; } = true;

        /// <summary>
        /// 插件下单服务实例
        /// </summary>
        public PluginEntrustService PluginEntrustService
        {
            get { return GetValue(() => PluginEntrustService); }
            set { SetValue(() => PluginEntrustService, value); }
        }
        /// <summary>
        /// 转债信息管理对象
        /// </summary>
        public ConvertibleService ConvertibleService
        {
            get { return GetValue(() => ConvertibleService); }
            set { SetValue(() => ConvertibleService, value); }
        }
        /// <summary>
        /// 监控数据
        /// </summary>
        public ObservableCollection<ConvertibleInfo> MonitorInfos
        {
            get { return GetValue(() => MonitorInfos); }
            set { SetValue(() => MonitorInfos, value); }
        }
        /// <summary>
        /// 黑名单
        /// </summary>
        public List<QuoteSnapshot> BlackList
        {
            get { return GetValue(() => BlackList); }
            set { SetValue(() => BlackList, value); }
        }
        /// <summary>
        /// 委托数据
        /// </summary>
        public ObservableCollection<EntrustQryResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }
        /// <summary>
        /// 成交数据
        /// </summary>
        public ObservableCollection<DealQryResponse> DealInfos
        {
            get { return GetValue(() => DealInfos); }
            set { SetValue(() => DealInfos, value); }
        }
        /// <summary>
        /// 选项卡选中的索引
        /// </summary>
        public int CTabSelectedIndex
        {
            get { return GetValue(() => CTabSelectedIndex); }
            set { SetValue(() => CTabSelectedIndex, value); }
        }
        /// <summary>
        /// 是否正在监控
        /// </summary>
        public bool IsMonitoring
        {
            get { return GetValue(() => IsMonitoring); }
            set { SetValue(() => IsMonitoring, value); }
        }
        #endregion

        #region 构造函数
        public ConvertibleAutoArbitrageT0ViewModel()
        {
            _taskLock = new object();
            _syncObject = new object();

            _convertibleQueue = new BlockingCollection<ConvertibleInfo>();
            _entrustTasks = new Dictionary<string, EntrustTask>();

            // The same node constant is passed to GetDynamicPremiumRate and
            // SetDynamicPremiumRateParam, so orders and premium data share one plugin node.
            PluginEntrustService = PluginEntrustService.GetInstance(ConstHelper.PLUGIN_ENTRUST_NODE_CONVERTIBLE);
            ConvertibleService = Singleton<ConvertibleService>.Instance;

            MonitorInfos = new ObservableCollection<ConvertibleInfo>();
            BlackList = new List<QuoteSnapshot>();

            EntrustInfos = new ObservableCollection<EntrustQryResponse>();
            DealInfos = new ObservableCollection<DealQryResponse>();

            UpdateGroup(164);
            // TradeMenuId becomes PtEntrustSrc on every order and withdraw request built below.
            TradeMenuId = int.Parse(Constant.TOOL_CONVERTIBLE_AUTO_ARBITRAGE_T0);
        }
        #endregion

        #region 重写方法
        /// <summary>
        /// Order matters: monitoring stops first so OnConvertibleInfoUpdate stops enqueuing, and
        /// only then is the queue closed. Task records are saved under _taskLock, so open
        /// arbitrages are restored on the next start.
        /// </summary>
        public override void OnClosed()
        {
            FinalizeMonitoring();

            _convertibleQueue.CompleteAdding();

            SaveBlackList();

            FinalizeEntrustTask();

            SaveParameter(); //退出时保存参数

            base.OnClosed();
        }
        /// <summary>
        /// Deal returns pass only when RealType and RealStatus are both '0'. Entrust and deal
        /// update messages are limited to this user's fund account and refresh the grids on a
        /// background thread.
        /// </summary>
        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            //委托
            SubscribeMessage<DealReturnMessage>((msg) => Handle(msg.DealReturn), (msg) => msg.DealReturn.RealType == '0' && msg.DealReturn.RealStatus == '0');
            SubscribeMessage<EntrustInfoUpdateMessage>((a) => RefreshEntrustInfos(), (a) => a.FundAccount == SecuUser.FundAccount, ThreadOption.BackgroundThread);
            SubscribeMessage<DealInfoUpdateMessage>((a) => RefreshDealInfos(), (a) => a.FundAccount == SecuUser.FundAccount, ThreadOption.BackgroundThread);
        }

        protected override void InitParameter()
        {
            // Defaults when nothing is saved: open at a premium of -0.03 or lower, rebalance at a
            // premium of 0 or lower, cap each opening at 1,000,000 shares, price both legs from
            // Sell1, and use close type 0 on both sides.
            Parameter = _parameter = new ConvertibleAutoArbitrageT0Parameter
            {
                IsUsed = ConfigHelper.Read(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_IS_USED, false, false),
                PremiumRate = ConfigHelper.Read(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_PREMIUM_RATE, -0.03),
                MinPremiumRate = ConfigHelper.Read(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_MIN_PREMIUM_RATE, 0.000),
                EntrustAmount = ConfigHelper.Read(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_ENTRUST_AMOUNT, 1000000),
                BondHandicap = ConfigHelper.Read(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_BOND_HANDICAP, Handicap.Sell1),
                StockHandicap = ConfigHelper.Read(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_STOCK_HANDICAP, Handicap.Sell1),
                BondCloseType = ConfigHelper.Read(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_BOND_CLOSE_TYPE, 0),
                StockCloseType = ConfigHelper.Read(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_STOCK_CLOSE_TYPE, 0)
            };
        }

        /// <summary>
        /// The blacklist and saved tasks load before the consumer starts, so the first queued
        /// update already sees persisted tasks. The consumer task is not awaited; it runs until
        /// CompleteAdding.
        /// </summary>
        protected override async Task InitData()
        {
            InitializeBlackList();
            InitializeEntrustTask();

            //启动队列消费线程
            Task.Factory.StartNew(ConsumeConvertibleInfos);

            RefreshEntrustInfos();
            RefreshDealInfos();

            await base.InitData();
        }

        protected override void SetParameter()
        {
            // The current IsMonitoring state goes to the dialog. Handicap changes only reach the
            // quotes in InitializeMonitoring, so they take effect on the next Start, while rates,
            // amount and close types apply on the next Handle pass.
            var viewModel = new ConvertibleAutoArbitrageT0ConfigViewModel(_parameter, IsMonitoring);

            var result = WindowManager.ShowDialog(viewModel);
            // Fields are copied only when the dialog returns true; IsUsed is never changed here.
            if (result == true)
            {
                _parameter.PremiumRate = viewModel.PremiumRate;
                _parameter.MinPremiumRate = viewModel.MinPremiumRate;
                _parameter.EntrustAmount = viewModel.EntrustAmount;

                _parameter.BondHandicap = viewModel.BondHandicap;
                _parameter.StockHandicap = viewModel.StockHandicap;

                _parameter.BondCloseType = viewModel.BondCloseType;
                _parameter.StockCloseType = viewModel.StockCloseType;
            }
        }

        protected override void SaveParameter()
        {
            // If Parameter is not this type, nothing is written.
            if (Parameter is ConvertibleAutoArbitrageT0Parameter config)
            {
                ConfigHelper.Save(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_IS_USED, value: config.IsUsed);
                ConfigHelper.Save(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_PREMIUM_RATE, config.PremiumRate);
                ConfigHelper.Save(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_MIN_PREMIUM_RATE, config.MinPremiumRate);
                ConfigHelper.Save(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_ENTRUST_AMOUNT, config.EntrustAmount);

                ConfigHelper.Save(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_BOND_HANDICAP, config.BondHandicap);
                ConfigHelper.Save(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_STOCK_HANDICAP, config.StockHandicap);

                ConfigHelper.Save(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_BOND_CLOSE_TYPE, config.BondCloseType);
                ConfigHelper.Save(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_STOCK_CLOSE_TYPE, config.StockCloseType);
            }
        }
        #endregion

        #region 公开命令
        public ICommand StartCommand => new DelegateCommand(()=>
        {
            // IsReady blocks a second Start while this one runs, and the IsMonitoring check makes
            // a repeat Start a no-op.
            if (!IsReady)
            {
                return;
            }

            if (IsMonitoring)
            {
                return;
            }

            IsReady = false;

            try
            {
                // InitializeMonitoring is async void, so this call returns at its first await. The
                // subscription and IsMonitoring can therefore be set before MonitorInfos is
                // filled, and Handle ignores bonds not yet in that list.
                InitializeMonitoring();

                ConvertibleService.ConvertibleInfoUpdate += OnConvertibleInfoUpdate;

                IsMonitoring = true; //标识设置改变
            }
            catch (Exception ex)
            {
                LogPlugin.AddLog(ex.Message, HSLogLevel.ERROR);
            }
            finally
            {
                IsReady = true;
            }
        });
        public ICommand StopCommand => new DelegateCommand(()=>
        {
            // After Stop, updates still in the queue are dropped by the IsMonitoring check in
            // Handle. Entries in _entrustTasks and orders already sent are kept.
            if (!IsReady)
            {
                return;
            }

            if (!IsMonitoring)
            {
                return;
            }

            IsReady = false;

            ConvertibleService.ConvertibleInfoUpdate -= OnConvertibleInfoUpdate;

            IsReady = true;

            IsMonitoring = false;
        });
        public ICommand SetBlackListCommand => new DelegateCommand(()=>
        {
            // The blacklist is applied only in InitializeMonitoring, so edits are refused while
            // running.
            if (IsMonitoring)
            {
                MessageBox.Info("转债交易套利正在运行，暂时不能修改转债黑名单！");
                return;
            }

            var viewModel = new ConvertibleAutoArbitrageBlackListViewModel(BlackList);

            var result = WindowManager.ShowDialog(viewModel);
            if (result == true)
            {
                BlackList = viewModel.BlackList.ToList();
            }
        });
        public ICommand RefreshCommand => new DelegateCommand(()=>
        {
            IsIdle = false;
            // Tab 0 shows entrusts and any other index shows deals; the reload runs on the calling
            // thread between the IsIdle changes.
            if (CTabSelectedIndex == 0)
            {
                RefreshEntrustInfos();
            }
            else
            {
                RefreshDealInfos();
            }
            IsIdle = true;
        });
        #endregion

        #region 私有方法 其他
        private void InitializeBlackList()
        {
            // Each saved item becomes a snapshot holding the product code, market code and name.
            // The same attributes are written back by SaveBlackList, in the same (user) layer.
            var items = ConfigHelper.Read(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_BLACK_LIST);

            BlackList = items.Select(item => new QuoteSnapshot
            {
                ProdCode = item.GetAttribute(MODULE_ATTRIBUTE_PROD_CODE),
                MarketCode = item.GetAttribute(MODULE_ATTRIBUTE_MARKET_CODE),
                Name = item.Name
            }).ToList();
        }
        private void InitializeEntrustTask() //将本地保存的记录初始化到内存
        {
            // The file name includes the fund account, so each account resumes only its own tasks.
            // When no data is loaded, the empty dictionary from the constructor stays.
            var data = DataHelper.LoadUserToolJsonData<Dictionary<string, EntrustTask>>(
                $"ConvertibleAutoArbitrageT0_EntrustTask_{SecuUser.FundAccount}.json",
                true,
                TypeNameHandling.None
            );

            if (data != null)
            {
                _entrustTasks = data;
            }
        }

        private void ConsumeConvertibleInfos()
        {
            // Blocks until an item arrives. Each exception is logged and the loop continues, so
            // one bad quote does not stop processing; the loop exits only after CompleteAdding and
            // an empty queue.
            foreach (var info in _convertibleQueue.GetConsumingEnumerable())
            {
                try
                {
                    Handle(info);
                }
                catch (Exception ex)
                {
                    LogPlugin.AddLog($"消费行情信息失败：{ex.Message}", HSLogLevel.ERROR);
                }
            }
        }

        private void OnConvertibleInfoUpdate(ConvertibleInfo info)
        {
            // Runs on the service's event thread and only enqueues, so the heavy work never
            // happens on that thread.
            if (IsMonitoring)
            {
                _convertibleQueue.Add(info);
            }
        }

        /// <summary>
        /// 可转债自动套利
        /// </summary>
        /// <param name="a"></param>
        private void Handle(ConvertibleInfo a)
        {
            // One pass of the per-bond state machine, under _taskLock. With no task it may open
            // one; with one in flight it skips; otherwise it refreshes both orders from trade
            // data, then removes the task on total failure or full fill. It cancels open orders
            // when it can, and otherwise hands the dealt quantities to ConvertibleStep3 for
            // rebalancing.
            lock (_taskLock)
            {
                // Checked again under the lock because an update may have been queued just before
                // Stop.
                if (!IsMonitoring) 
                {
                    return;
                }

                // Only bonds chosen at Start are handled; bonds removed later for a small position
                // are ignored from then on.
                if (!MonitorInfos.Contains(a)) 
                {
                    return;
                }

                DynamicPremiumRate item = a.GetDynamicPremiumRate(ConstHelper.PLUGIN_ENTRUST_NODE_CONVERTIBLE); //获取动态溢价率数据

                if (!item.IsReady) //未准备完成，暂时不计算
                {
                    return;
                }

                // The key format must match the one in AddConvertibleInfoToMonitor,
                // ConvertibleStep3 and ClosePosition.
                string key = $"{a.BondCode}.{a.ExchangeType}";

                string name = $"{a.BondCode}-{a.BondName}";

                if (!_entrustTasks.ContainsKey(key)) //尚未下单
                {
                    AddConvertibleInfoToMonitor(a, item);
                    return;
                }

                EntrustTask entrustTask = _entrustTasks[key];

                //首先判断是否下单正在进行
                if (entrustTask.IsEntrusting) //正在下单不能进行之后操作
                {
                    return;
                }

                //获取已成交的信息并更新至本地
                if (!entrustTask.IsBondEntrustFinalStatus) //可转债委托单未完结
                {
                    var response = SecuUser.TradeData.GetEntrustInfos(s => s.EntrustNo == entrustTask.BondEntrustInfo.EntrustNo).FirstOrDefault();
                    if (response != null)
                    {
                        entrustTask.BondEntrustInfo = response;
                    }
                }

                if (!entrustTask.IsStockEntrustFinalStatus) //正股委托单未完结
                {
                    var response = SecuUser.TradeData.GetEntrustInfos(s => s.EntrustNo == entrustTask.StockEntrustInfo.EntrustNo).FirstOrDefault();
                    if (response != null)
                    {
                        entrustTask.StockEntrustInfo = response;
                    }
                }

                //分析本地记录
                if (!entrustTask.IsStockEntrustSuccess && !entrustTask.IsBondEntrustSuccess) //双边都失败的情况
                {
                    // After removal the same quote is evaluated at once, so a new opening can
                    // follow in this pass.
                    LogPlugin.AddLog($"{name}委托失败(已在黑名单中去除)。", HSLogLevel.INFO);

                    _entrustTasks.Remove(key);

                    AddConvertibleInfoToMonitor(a, item);

                    return;
                }

                if (entrustTask.IsBondEntrustDealed && entrustTask.IsStockEntrustDealed) //双边都全部成交情况
                {
                    LogPlugin.AddLog($"{name}委托成功(已在黑名单中去除)。", HSLogLevel.INFO);

                    _entrustTasks.Remove(key);

                    AddConvertibleInfoToMonitor(a, item);

                    return;
                }

                if (entrustTask.IsBondEntrustCanCancel || entrustTask.IsStockEntrustCanCancel) //存在可以撤单的情况
                {
                    LogPlugin.AddLog($"{name}超时未成交，尝试撤单...", HSLogLevel.INFO);

                    // The flag is set before the cancel tasks start, so updates that arrive
                    // meanwhile return early at the IsEntrusting check.
                    entrustTask.IsEntrusting = true;

                    // The two placeholders let ContinueWhenAll always take a pair of tasks when
                    // only one side needs cancelling.
                    var task1 = Task.Run(() => Task.Delay(1)); //示例任务，无法表示任何作用
                    var task2 = Task.Run(() => Task.Delay(1)); //示例任务，无法表示任何作用

                    if (entrustTask.IsBondEntrustCanCancel)
                    {
                        var entrustInfo = entrustTask.BondEntrustInfo;

                        task2 = Task.Run(async () =>
                        {
                            LogPlugin.AddLog($"{name}:正股委单（{GetEntrustNoView(entrustInfo.EntrustNo)}）尝试撤单...", HSLogLevel.INFO);

                            var reply = await Withdraw(entrustInfo);

                            if (reply.HasError)
                            {
                                LogPlugin.AddLog($"{name}:正股委单（{GetEntrustNoView(entrustInfo.EntrustNo)}）撤单失败。{reply.ErrorInfo}", HSLogLevel.WARN);
                            }
                            else
                            {
                                LogPlugin.AddLog($"{name}:正股委单（{GetEntrustNoView(entrustInfo.EntrustNo)}）撤单成功。", HSLogLevel.INFO);
                            }
                        });
                    }

                    if (entrustTask.IsStockEntrustCanCancel)
                    {
                        var entrustInfo = entrustTask.StockEntrustInfo;

                        task1 = Task.Run(async () =>
                        {
                            LogPlugin.AddLog($"{name}:可转债委单（{GetEntrustNoView(entrustInfo.EntrustNo)}）尝试撤单...", HSLogLevel.INFO);

                            var reply = await Withdraw(entrustInfo);

                            if (reply.HasError)
                            {
                                LogPlugin.AddLog($"{name}:可转债委单（{GetEntrustNoView(entrustInfo.EntrustNo)}）撤单失败。{reply.ErrorInfo}", HSLogLevel.WARN);
                            }
                            else
                            {
                                LogPlugin.AddLog($"{name}:可转债委单（{GetEntrustNoView(entrustInfo.EntrustNo)}）撤单成功。", HSLogLevel.INFO);
                            }
                        });
                    }

                    // The flag is cleared only after both cancel attempts end, whether they
                    // succeed or fail; the next update reads the new order status and decides
                    // again.
                    TaskHelper.Run(() =>
                    {
                        Task.Factory.ContinueWhenAll(new[] { task1, task2 }, tasks =>
                        {
                            lock (_taskLock)
                            {
                                entrustTask.IsEntrusting = false; //解除锁定，允许监测代码进行处理
                            }
                        });
                    });

                    return;
                }

                // Reached when neither leg can be cancelled and the orders have not both failed or
                // both fully dealt, for example one side filled and the other ended part-filled.
                ConvertibleStep3(a, item, entrustTask);
            }
        }
        private void AddConvertibleInfoToMonitor(ConvertibleInfo a, DynamicPremiumRate item)
        {
            string key = $"{a.BondCode}.{a.ExchangeType}";

            string name = $"{a.BondCode}-{a.BondName}";

            // Opens only when the premium is at or below the threshold. With the default of -0.03,
            // a premium of -0.035 opens a task and -0.02 does nothing.
            if (DoubleHelper.DoubleLessThanEquals(item.PremiumRate, _parameter.PremiumRate)) //满足下单条件
            {
                LogPlugin.AddLog($"{name} 根据模型，计算价差:{item.PremiumRate}小于等于设置值:{_parameter.PremiumRate}", HSLogLevel.INFO);

                var stockPosition = SecuUser.TradeData.GetPositionInfos(s => s.StockCode == a.StockCode
                                                                               && s.ExchangeType == a.ExchangeType)
                                                                               .FirstOrDefault();
                if (stockPosition == null)
                {
                    LogPlugin.AddLog($"{name}，正股持仓信息尚未返回，不能下单", HSLogLevel.WARN);
                    return;
                }

                // A position of exactly 100 passes the check in InitializeMonitoring but is
                // removed here. Removal from MonitorInfos stops all later handling of this bond
                // until the next Start.
                if (stockPosition.EnableAmount <= 100)
                {
                    LogPlugin.AddLog($"{name}，正股持仓小于100，不能下单", HSLogLevel.WARN);
                    MonitorInfos.Remove(a); //移除
                    return;
                }

                int stockAmount = Math.Min(stockPosition.EnableAmount, _parameter.EntrustAmount);
                var step = TradeHelperBase.GetAmountUnitStep(ConstHelper.STOCK_TYPE_B, a.ExchangeType, SecuUser.NodeType);
                // Converts shares to bond units. For example, 1,000 shares at ConvertPrice 12.5
                // give 125, which Utility.Round floors with unit 10, and the result is
                // integer-divided by the bond step.
                int bondAmount = (int)Utility.Round(stockAmount * a.ConvertPrice / 100, 10, RoundType.Floor) / step; //向下取整

                var entrustTask = new EntrustTask();

                // The key is added before any order goes out, so a later update finds the task and
                // skips it through IsEntrusting instead of opening again.
                _entrustTasks.Add(key, entrustTask); //锁定不允许下单

                entrustTask.IsEntrusting = true;

                // The bond buy ('1') and the stock sell ('2') run at the same time. A leg that
                // fails leaves its entrust info empty, and the flag is cleared only after both
                // finish.
                TaskHelper.Run(() =>
                {
                    var task1 = Task.Run(async () =>
                    {
                        var reply = await Entrust(a.BondCode, a.ExchangeType, item.BondPrice, bondAmount, '1');
                        if (reply.HasError)
                        {
                            LogPlugin.AddLog($"{name}：买入可转债失败。{reply.ErrorInfo}", HSLogLevel.WARN);
                        }
                        else
                        {
                            LogPlugin.AddLog($"{name}：买入可转债成功，委托编号：{GetEntrustNoView(reply.Response.EntrustNo)}", HSLogLevel.INFO);
                            lock (_taskLock)
                            {
                                entrustTask.BondEntrustInfo = reply.Response;
                            }
                        }
                    });

                    var task2 = Task.Run(async () =>
                    {
                        var reply = await Entrust(a.StockCode, a.ExchangeType, item.StockPrice, stockAmount, '2');
                        if (reply.HasError)
                        {
                            LogPlugin.AddLog($"{name}：卖出正股失败。{reply.ErrorInfo}", HSLogLevel.WARN);
                        }
                        else
                        {
                            LogPlugin.AddLog($"{name}：卖出正股成功，委托编号：{GetEntrustNoView(reply.Response.EntrustNo)}", HSLogLevel.INFO);
                            lock (_taskLock)
                            {
                                entrustTask.StockEntrustInfo = reply.Response;
                            }
                        }
                    });

                    Task.Factory.ContinueWhenAll(new[] { task1, task2 }, _ =>
                    {
                        lock (_taskLock)
                        {
                            entrustTask.IsEntrusting = false; //解除锁定，允许监测代码进行处理
                        }
                    });
                });
            }
        }

        private void ConvertibleStep3(ConvertibleInfo a, DynamicPremiumRate item, EntrustTask entrustTask)
        {
            // Called from Handle under _taskLock. The diff below compares bonds dealt with stock
            // dealt converted into bond units, less ReplacedAmount, which keeps earlier
            // rebalancing orders counted.
            string key = $"{a.BondCode}.{a.ExchangeType}";

            string name = $"{a.BondCode}-{a.BondName}";

            //分析成交与委托实际情况

            int dealBondAmount = 0; //可转债成交数量
            double dealBondPrice = 0;

            int dealStockAmount = 0; //正股成交数量
            double dealStockPrice = 0;

            if (entrustTask.BondEntrustInfo != null)
            {
                dealBondAmount = entrustTask.BondEntrustInfo.BusinessAmount;
                dealBondPrice = entrustTask.BondEntrustInfo.BusinessPrice;
            }

            if (entrustTask.StockEntrustInfo != null)
            {
                dealStockAmount = entrustTask.StockEntrustInfo.BusinessAmount;
                dealStockPrice = entrustTask.StockEntrustInfo.BusinessPrice;
            }

            int sn = TradeHelperBase.GetAmountUnitStep(ConstHelper.STOCK_TYPE_B, a.ExchangeType, SecuUser.NodeType);

            // Uses the same share-to-bond conversion as the opening, so a full fill on both legs
            // gives a diff of 0.
            int convertedBondAmount = (int)Utility.Round(dealStockAmount * a.ConvertPrice / 100, 10, RoundType.Floor) / sn; //转成张数

            //计算差异

            int diff = dealBondAmount - convertedBondAmount - entrustTask.ReplacedAmount; //转换后差额

            // Example: 12 bond units dealt, stock converting to 10 and ReplacedAmount 0 give a
            // diff of 2, meaning extra bonds.
            if (diff > 0) //正股少，可转债多，需要卖出可转债，或者卖出部分正股
            {
                LogPlugin.AddLog($"{name}，可转债多买了{diff}张", HSLogLevel.INFO);

                // The stock price converted to bond terms: with ConvertPrice 10 and StockPrice 11
                // it is 110, and a dealt bond price of 108 gives a premium of about -0.018.
                double stockPrice = 100.0 / a.ConvertPrice * item.StockPrice; //正股换算成可转债价格

                double premiumRate = (dealBondPrice - stockPrice) / stockPrice;

                if (DoubleHelper.DoubleLessThanEquals(premiumRate, _parameter.MinPremiumRate)) //溢价率小于等于补仓溢价率，用现价卖出正股补仓
                {
                    LogPlugin.AddLog($"{name}，当前溢价率：{premiumRate}，小于等于设定补仓溢价率{_parameter.MinPremiumRate}，用剩余可转债现价买入正股", HSLogLevel.INFO);

                    // Converts the extra bond units back to shares, rounded up by 100. With diff
                    // 2, step 10 and ConvertPrice 10, that is 200 shares.
                    int replaceAmount = (int)Utility.Round(diff * sn * 100 / a.ConvertPrice, 100d, RoundType.Ceiling);

                    if (replaceAmount == 0)
                    {
                        LogPlugin.AddLog($"{name}，正股补仓后为0，任务完成。", HSLogLevel.INFO);

                        _entrustTasks.Remove(key);

                        AddConvertibleInfoToMonitor(a, item);

                        return;
                    }

                    // The already-matched conversion moves into ReplacedAmount and
                    // StockEntrustInfo is cleared. The next pass then measures only the new stock
                    // order, while dealBondAmount still counts the original bond fill.
                    entrustTask.ReplacedAmount += convertedBondAmount;
                    entrustTask.StockEntrustInfo = null;
                    entrustTask.IsEntrusting = true; //需要下单
                    // The flag is cleared when this order ends, whatever the result, so the next
                    // update checks the diff again.
                    Task.Run(async () =>
                    {
                        var reply = await Entrust(a.StockCode, a.ExchangeType, item.StockPrice, replaceAmount, '2');

                        if (reply.HasError)
                        {
                            LogPlugin.AddLog($"{name}正股补仓失败:{reply.ErrorInfo}", HSLogLevel.WARN);
                        }
                        else
                        {
                            LogPlugin.AddLog($"{name}正股补仓成功，委托编号:{GetEntrustNoView(reply.Response.EntrustNo)}", HSLogLevel.INFO);

                            lock (_taskLock)
                            {
                                entrustTask.StockEntrustInfo = reply.Response;
                            }
                        }

                        lock (_taskLock)
                        {
                            entrustTask.IsEntrusting = false; //运行结束，解除任务标识
                        }
                    });
                }
                else if (_parameter.BondCloseType == 0) //市价卖出转债平衡
                {
                    LogPlugin.AddLog($"{name}，当前溢价率：{premiumRate}，大于补仓溢价率{_parameter.MinPremiumRate}，市价平掉剩余多余仓位", HSLogLevel.INFO);

                    // Integer division gives the rounding unit: step 10 gives unit 1, step 1 gives
                    // unit 10.
                    int closingAmount = Utility.Round(diff, 10 / sn, RoundType.Floor);

                    entrustTask.ClosingAmount = closingAmount;
                    entrustTask.BondEntrustInfo = null;
                    entrustTask.IsEntrusting = true; //需要下单
                    // Sells the extra bonds at BondDownPrice through ClosePosition, which removes
                    // the task when it finishes instead of clearing IsEntrusting.
                    ClosePosition(a, entrustTask, a.BondDownPrice, closingAmount, '2', true);
                }
                else if (_parameter.BondCloseType == 1) //卖出正股平衡
                {
                    LogPlugin.AddLog($"{name}，当前溢价率：{premiumRate}，大于补仓溢价率{_parameter.MinPremiumRate}，市价卖出可转债平掉剩余仓位", HSLogLevel.INFO);

                    int closingAmount = (int)Utility.Round(diff * sn * 100 / a.ConvertPrice, 100d, RoundType.Ceiling);

                    if (closingAmount == 0)
                    {
                        LogPlugin.AddLog($"{name}，正股补仓后为0，任务完成。", HSLogLevel.INFO);

                        _entrustTasks.Remove(key);

                        AddConvertibleInfoToMonitor(a, item);

                        return;
                    }

                    entrustTask.ClosingAmount = closingAmount;
                    entrustTask.StockEntrustInfo = null;
                    entrustTask.IsEntrusting = true; //需要下单
                    // Sells shares instead of bonds (isBond false) at StockDownPrice. A close type
                    // other than 0 or 1 places no order and keeps the task, so the same diff is
                    // worked out again on the next update.
                    ClosePosition(a, entrustTask, a.StockDownPrice, closingAmount, '2', false);
                }
            }
            else if (diff < 0) //正股多，可转债少
            {
                diff = Math.Abs(diff);

                LogPlugin.AddLog($"{name}，正股多卖了{diff}张", HSLogLevel.INFO);

                // Built from the dealt stock price, not the live quote, while the bond side uses
                // the live BondPrice.
                double bondPrice = 100.0 / a.ConvertPrice * dealStockPrice; //正股折合可转债价格

                double premiumRate = (item.BondPrice - bondPrice) / bondPrice;

                if (DoubleHelper.DoubleLessThanEquals(premiumRate, _parameter.MinPremiumRate)) //溢价率小于等于补仓溢价率，用现价买入可转债补仓
                {
                    LogPlugin.AddLog($"{name}，当前溢价率：{premiumRate}，小于等于设定补仓溢价率{_parameter.MinPremiumRate}，用剩余正股现价买入可转债", HSLogLevel.INFO);

                    int replaceAmount = Utility.Round(diff, 10 / sn, RoundType.Floor);

                    // Subtracting the original bond fill and clearing BondEntrustInfo means the
                    // next diff is new bonds plus old bonds minus converted stock, so both fills
                    // still count.
                    entrustTask.ReplacedAmount += -1 * dealBondAmount;
                    entrustTask.BondEntrustInfo = null;
                    entrustTask.IsEntrusting = true; //需要下单
                    Task.Run(async () =>
                    {
                        var reply = await Entrust(a.BondCode, a.ExchangeType, item.BondPrice, replaceAmount, '1');

                        if (reply.HasError)
                        {
                            LogPlugin.AddLog($"{name}正股补仓失败:{reply.ErrorInfo}", HSLogLevel.WARN);
                        }
                        else
                        {
                            LogPlugin.AddLog($"{name}正股补仓成功，委托编号:{GetEntrustNoView(reply.Response.EntrustNo)}", HSLogLevel.INFO);

                            lock (_taskLock)
                            {
                                entrustTask.BondEntrustInfo = reply.Response;
                            }
                        }

                        lock (_taskLock)
                        {
                            entrustTask.IsEntrusting = false; //运行结束，解除任务标识
                        }
                    });
                }
                else if (_parameter.StockCloseType == 0) //买入可转债平衡
                {
                    int closingAmount = Utility.Round(diff, 10 / sn, RoundType.Floor);

                    entrustTask.ClosingAmount = closingAmount;
                    entrustTask.BondEntrustInfo = null;
                    entrustTask.IsEntrusting = true; //需要下单
                    // Buys the missing bonds at BondUpPrice through ClosePosition.
                    ClosePosition(a, entrustTask, a.BondUpPrice, closingAmount, '1', true);
                }
                else if (_parameter.StockCloseType == 1) //买入正股平衡
                {
                    // Same conversion as in the bond-surplus branch: bond units to shares, rounded
                    // up by 100.
                    int closingAmount = (int)Utility.Round(diff * sn * 100 / a.ConvertPrice, 100d, RoundType.Ceiling);

                    if (closingAmount == 0)
                    {
                        LogPlugin.AddLog($"{name}，正股补仓后为0，任务完成。", HSLogLevel.INFO);

                        _entrustTasks.Remove(key);

                        AddConvertibleInfoToMonitor(a, item);

                        return;
                    }

                    entrustTask.ClosingAmount = closingAmount;
                    entrustTask.BondEntrustInfo = null;
                    entrustTask.IsEntrusting = true; //需要下单
                    ClosePosition(a, entrustTask, a.StockUpPrice, closingAmount, '1', false);
                }
            }
            else
            {
                // A diff of 0 means the legs match; the task is removed and the quote may open a
                // new one.
                _entrustTasks.Remove(key);

                AddConvertibleInfoToMonitor(a, item);
            }
        }

        /// <summary>
        /// 平仓委托
        /// </summary>
        private void ClosePosition(ConvertibleInfo a, EntrustTask entrustTask, double price, int amount, char entrustBS, bool isBond = true)
        {
            // Places the closing order with EntrustWithRetry. If every attempt fails, the task is
            // removed and the bond is dropped from MonitorInfos; if one succeeds, only the task is
            // removed, so a later update may open again. IsEntrusting is never cleared here, so
            // the task stays skipped until it is removed.
            string key = $"{a.BondCode}.{a.ExchangeType}";

            string name = $"{a.BondCode}-{a.BondName}";

            TaskHelper.Run<Task>(async () =>
            {
                var stockCode = isBond ? a.BondCode : a.StockCode;

                var reply = await EntrustWithRetry(stockCode, a.ExchangeType, price, amount, entrustBS, 10);

                if (reply.HasError)
                {
                    LogPlugin.AddLog($"{name}平仓失败:{reply.ErrorInfo}", HSLogLevel.WARN);

                    lock (_taskLock)
                    {
                        _entrustTasks.Remove(key);
                        MonitorInfos.Remove(a);
                    }
                    return;
                }

                LogPlugin.AddLog($"{name}平仓成功，委托编号:{GetEntrustNoView(reply.Response.EntrustNo)}", HSLogLevel.INFO);

                lock (_taskLock)
                {
                    _entrustTasks.Remove(key);
                }
            });
        }

        private async void InitializeMonitoring()
        {
            // The list is rebuilt on every Start, so bonds removed earlier come back if they still
            // qualify.
            MonitorInfos.Clear();

            if (SecuUser.TradeData.PositionInfos == null)
            {
                var reply = await SecuUser.TradeData.QueryPositionInfo();

                if (reply.HasError)
                {
                    LogPlugin.AddLog($"持仓信息查询失败{reply.ErrorInfo}", HSLogLevel.ERROR);
                    // FinalizeMonitoring does nothing unless IsMonitoring is already set, which
                    // depends on whether StartCommand has reached that line.
                    FinalizeMonitoring();
                    return;
                }
            }

            foreach (var info in ConvertibleService.GetConvertibleInfos(x => x.IsInTime))
            {
                // A bond is blacklisted when ProdCode matches its code and the saved market code
                // maps to its exchange type.
                if (BlackList.FirstOrDefault(i => i.ProdCode == info.BondCode && MarketExchangeTypeHelper.MarketCodeToExchangeType(i.MarketCode) == info.ExchangeType) == null) //不在黑名单中
                {
                    var pi = SecuUser.TradeData.GetPositionInfos(s => s.StockCode == info.StockCode
                                                                      && s.ExchangeType == info.ExchangeType)
                                                                      .FirstOrDefault();
                    // A bond needs at least 100 shares of its stock available to sell, since each
                    // opening sells stock.
                    if (pi != null && pi.EnableAmount >= 100)
                    {
                        var config = Parameter as ConvertibleAutoArbitrageT0Parameter;

                        // Sets the handicaps that GetDynamicPremiumRate uses for this node, which
                        // is why handicap changes need a restart.
                        info.SetDynamicPremiumRateParam(ConstHelper.PLUGIN_ENTRUST_NODE_CONVERTIBLE, config.StockHandicap, config.BondHandicap);

                        MonitorInfos.Add(info); //加入监控
                    }
                }
            }
        }

        /// <summary>
        /// 执行一个交易，失败时重试
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<EntrustQryResponse>> EntrustWithRetry(string stockCode, string exchangeType, double entrustPrice, int entrustAmount, char entrustBS, int maxNum = 10)
        {
            // With maxNum 10 there can be up to 11 attempts (maxNum 10 down to 0), sent back to
            // back with no delay. The last error gets a prefix saying the retry limit was reached.
            var reply = await Entrust(stockCode, exchangeType, entrustPrice, entrustAmount, entrustBS);
            if (reply.HasError)
            {
                if (maxNum == 0)
                {
                    var s = $"达到委托重试最大次数。{reply.ErrorInfo}";
                    reply.SetError(reply.ErrorNo, s);
                    return reply;
                }
                else
                {
                    return await EntrustWithRetry(stockCode, exchangeType, entrustPrice, entrustAmount, entrustBS, maxNum - 1);
                }
            }

            return reply;
        }

        /// <summary>
        /// 执行一个交易
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<EntrustQryResponse>> Entrust(string stockCode, string exchangeType, double entrustPrice, int entrustAmount, char entrustBS)
        {
            EntrustQryResponse entrustInfo = null;

            var request = new EntrustRequest(SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser),
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = entrustPrice,
                EntrustAmount = entrustAmount,
                EntrustBs = entrustBS,
                PtEntrustSrc = TradeMenuId,
                OpStation = GetOpStation(SecuUser)
            };

            var reply = await PluginEntrustService.Entrust(request);
            if (!reply.HasError)
            {
                // Trade data may not hold the new entrust yet. A stub with the entrust number and
                // status '0' is built so Handle can later match the real record by EntrustNo.
                entrustInfo = SecuUser.TradeData.GetEntrustInfos(s => s.EntrustNo == reply.Response.EntrustNo).FirstOrDefault();
                if (entrustInfo == null)
                {
                    entrustInfo = new EntrustQryResponse();
                    entrustInfo.StockCode = stockCode;
                    entrustInfo.ExchangeType = exchangeType;
                    entrustInfo.EntrustAmount = entrustAmount;
                    entrustInfo.EntrustPrice = entrustPrice;
                    entrustInfo.EntrustBS = entrustBS;
                    entrustInfo.EntrustNo = reply.Response.EntrustNo;
                    entrustInfo.EntrustStatus = '0';
                }
            }

            // The service's error is copied as it is; on error Response stays null, so callers
            // must check HasError first.
            var response = new Reply<EntrustQryResponse>();
            response.SetError(reply.ErrorNo, reply.ErrorInfo);
            response.Response = entrustInfo;
            return response;
        }

        private async Task<Reply<WithdrawResponse>> Withdraw(EntrustQryResponse entrustInfo)
        {
            // EntrustProp comes from the stored entrust record; the stubs built in Entrust do not
            // set it.
            var request = new WithdrawRequest(SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser),
                EntrustNo = entrustInfo.EntrustNo,
                EntrustProp = entrustInfo.EntrustProp,
                ExchangeType = entrustInfo.ExchangeType,
                PtEntrustSrc = TradeMenuId,
                OpStation = GetOpStation(SecuUser)
            };

            var reply = await SecuUser.SecuApiService.Withdraw(request);

            return reply;
        }

        /// <summary>
        /// 处理回报
        /// </summary>
        /// <param name="dealReturn"></param>
        private async void Handle(DealReturn dealReturn)
        {
            // Acts only on deals of stock type B whose entrust number belongs to this plugin
            // service. A known entrust that is not a buy ('1') is skipped, while an entrust
            // missing from trade data is treated as a buy. It then submits the follow-up order for
            // the dealt amount.
            string name = null;
            if (dealReturn.StockType == ConstHelper.STOCK_TYPE_B && PluginEntrustService.IsPluginEntrustNo(dealReturn.EntrustNo))
            {
                var dealEntrust = SecuUser.TradeData.GetEntrustInfos(s => s.EntrustNo == dealReturn.EntrustNo).FirstOrDefault();
                if (dealEntrust != null && dealEntrust.EntrustBS != '1')
                {
                    return;
                }

                name = $"{dealReturn.StockCode}-{MarketExchangeTypeHelper.GetStockName(dealReturn.StockCode, dealReturn.ExchangeType)}";

                var entrustStockCode = dealReturn.StockCode;

                // On the SH exchange the order uses the bond's ConvertCode, so the bond must be
                // found in ConvertibleService or nothing is sent.
                if (dealReturn.ExchangeType == ConstHelper.EXCHANGE_TYPE_SH)
                {
                    var convertibleInfo = ConvertibleService.GetConvertibleInfo(dealReturn.StockCode, dealReturn.ExchangeType);
                    if (convertibleInfo == null)
                    {
                        LogPlugin.AddLog($"转换【{name}】失败。", HSLogLevel.WARN);
                        return;
                    }

                    entrustStockCode = convertibleInfo.ConvertCode;
                }

                var reply = await ConvertBond(entrustStockCode, dealReturn.ExchangeType, dealReturn.BusinessAmount);

                if (reply.HasError)
                {
                    LogPlugin.AddLog($"查询\"{name}\"成交{dealReturn.BusinessAmount}吃回购委托的余额失败:{reply.ErrorInfo}", HSLogLevel.WARN);
                }
                else
                {
                    LogPlugin.AddLog($"查询\"{name}\"成交{dealReturn.BusinessAmount}吃回购委托的余额成功,委托编号{GetEntrustNoView(reply.Response.EntrustNo)}", HSLogLevel.INFO);
                }
            }
        }

        private async Task<Reply<EntrustResponse>> ConvertBond(string stockCode, string exchangeType, int amount)
        {
            // A sell-side ('2') order at price 1 with a fixed entrust property, for the amount
            // passed in; the reply goes straight back to the caller.
            var request = new EntrustRequest(SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser),
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustAmount = amount,
                EntrustPrice = 1,
                EntrustBs = '2',
                EntrustProp = ConstHelper.ENTRUST_PROP_HZRQHGXJHG,
                PtEntrustSrc = TradeMenuId,
                OpStation = GetOpStation(SecuUser)
            };

            var reply = await PluginEntrustService.Entrust(request);
            return reply;
        }

        private void RefreshEntrustInfos()
        {
            // Each refresh replaces the whole collection instead of editing it, so the view
            // rebinds to a new list; message handlers call this from a background thread.
            var items = PluginEntrustService.GetEntrustInfos(i => true, true);
            EntrustInfos = new ObservableCollection<EntrustQryResponse>(items);
        }

        private void RefreshDealInfos()
        {
            var items = PluginEntrustService.GetDealInfos(i => true, true);
            DealInfos = new ObservableCollection<DealQryResponse>(items);
        }

        private void FinalizeMonitoring()
        {
            // Taken under _taskLock so Handle never sees monitoring end halfway through a pass;
            // repeat calls do nothing.
            lock (_taskLock)
            {
                if (IsMonitoring)
                {
                    ConvertibleService.ConvertibleInfoUpdate -= OnConvertibleInfoUpdate;
                    IsMonitoring = false;
                }
            }
        }

        private void FinalizeEntrustTask()
        {
            lock (_taskLock)
            {
                // Same file name as InitializeEntrustTask, so open tasks, including any marked
                // IsEntrusting, are restored on the next start.
                DataHelper.SaveUserToolJsonData<Dictionary<string, EntrustTask>>(
                    $"ConvertibleAutoArbitrageT0_EntrustTask_{SecuUser.FundAccount}.json",
                    _entrustTasks,
                    TypeNameHandling.None
                );
            }
        }

        private void SaveBlackList()
        {
            // Writes the attributes InitializeBlackList reads back; an empty blacklist saves an
            // empty root.
            var root = new ConfigItem();
            foreach (var snapshot in BlackList)
            {
                var item = new ConfigItem();
                item.SetAttribute(MODULE_ATTRIBUTE_PROD_CODE, snapshot.ProdCode);
                item.SetAttribute(MODULE_ATTRIBUTE_MARKET_CODE, snapshot.MarketCode);
                item.Name = snapshot.Name;
                root.Items.Add(item);
            }

            ConfigHelper.Save(MODULE_TOOL_CONVERTIBLE_AUTO_ARBITRAGE, KEY_BLACK_LIST, root);
        }
        #endregion
    }
}
