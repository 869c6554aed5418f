/*
 * Runs the algorithmic-trading monitor panel. It keeps three things: a registry of algorithm
 * trades keyed by a numeric ID, a flat list of every per-security monitor row, and the subset of
 * rows shown in the grid. Trades are created from a setup dialog or taken from NormalTrades when
 * the container is attached. Restored trades are reconciled against the account's current entrust
 * query, and every trade then receives each quote snapshot through HandleQuoteReceived. Grid
 * commands map each checked or selected row's ID back to its trade in NormalTrades. After
 * TotalMonitorItem changes, the code re-assigns IsTotalVisable, whose setter rebuilds the
 * displayed list and the counters.
 */
using SELLAFEN.DataCenter;
using SELLAFEN.AlgoTrade.Themes;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using TORREBEX.WPF.Core;
using TORREBEX.Log;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;
using DevExpress.Xpf.Grid;
using System.Windows.Media.Animation;
using Newtonsoft.Json;

namespace SELLAFEN.AlgoTrade
{
    /// <summary>
    /// Handles StatusCount and AlgoPortfolioMonitorItem messages, which arrive through the event
    /// aggregator subscription made in the constructor.
    /// </summary>
    public class AlgoPortfolioMonitor : Region, IHandle<StatusCount>, IHandle<AlgoPortfolioMonitorItem>
    {
        #region 属性 和 变量           
        /// <summary>
        /// 其他参数(存储性)
        /// </summary>
        public AlgoOtherSetting OtherSetting { get; set; }

        [JsonIgnore]
        public TimerInvoke timerInvoke { get; set; }

        private HashSet<string> cacheSetOrdSysId = new HashSet<string>();
        private object syncLocker = new object();
        /// <summary>
        /// Last trade ID handed out. Creators pre-increment it, so from the default value the first
        /// new trade gets 100002. The cast to int is used as the NormalTrades key, and the string
        /// form is stored on the trade and on its rows.
        /// </summary>
        public long StartID = 100001;

        /// <summary>
        /// 标志正常方式创建的交易
        /// </summary>
        private bool isNormal = false;

        /// <summary>
        /// Calls the base first because LoadFromClient casts Container and reads the account and
        /// log region from it. A failure while loading is logged and not rethrown, so attaching the
        /// container still completes.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            try
            {
                LoadFromClient();
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// 最里面的交易集合
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<AlgoPortfolioMonitorItem> MonitorItems
        {
            // Holds either the same instance as TotalMonitorItem or a filtered copy of it,
            // depending on LoadMonitorItems. The removal code compares the two references to avoid
            // removing a row twice.
            get { return GetValue(() => MonitorItems); }
            set { SetValue(() => MonitorItems, value); }
        }

        /// <summary>
        /// 全部的交易集合
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<AlgoPortfolioMonitorItem> TotalMonitorItem
        {
            // Flat list of every row from every trade in NormalTrades. New rows are inserted at
            // index 0, so the newest appear first; restored rows are appended.
            get { return GetValue(() => TotalMonitorItem); }
            set { SetValue(() => TotalMonitorItem, value); }
        }

        [JsonIgnore]
        public AlgoPortfolioMonitorItem SelectedItem
        {
            get { return GetValue(() => SelectedItem); }
            set { SetValue(() => SelectedItem, value); }
        }

        /// <summary>
        /// 下单任务监控
        /// </summary>
        public ConcurrentDictionary<int, AlgoTradeMonitor> NormalTrades { get; set; }


        public AlgoPortfolioMonitor()
        {
            // TimerInvoke is created here but is marked JsonIgnore, so it is not written out with
            // the rest of the object.
            timerInvoke = new TimerInvoke(5, 50);
            MonitorItems = new ObservableCollection<AlgoPortfolioMonitorItem>();
            TotalMonitorItem = new ObservableCollection<AlgoPortfolioMonitorItem>();
            NormalTrades = new ConcurrentDictionary<int, AlgoTradeMonitor>();
            OtherSetting = new AlgoOtherSetting();
            // Registers this instance for the two IHandle message types, so both MsgHandle
            // overloads start receiving as soon as construction ends.
            UcfContext.EventAggregator.Subscribe(this);
        }

        #endregion

        #region 行情路由以及重连处理
        /// <summary>
        /// Setting this, even to its current value, always runs LoadMonitorItems. That is why other
        /// methods assign the property to itself to refresh the grid.
        /// </summary>
        public bool IsTotalVisable
        {
            get { return GetValue(() => IsTotalVisable); }
            set
            {
                SetValue(() => IsTotalVisable, value);

                // The flag is inverted: true shows only the running subset, and false shows every
                // row.
                LoadMonitorItems(!value);
            }
        }

        public int? TotalAmount
        {
            get { return GetValue(() => TotalAmount); }
            set { SetValue(() => TotalAmount, value); }
        }

        public int? RunningAmount
        {
            get { return GetValue(() => RunningAmount); }
            set { SetValue(() => RunningAmount, value); }
        }
        #endregion

        #region 命令
            

        /// <summary>
        /// 命令
        /// </summary>
        public ICommand ConfigCommand
        {
            // Each command getter builds a new RelayCommand on every read, so no command state is
            // kept between bindings.
            get { return new RelayCommand(SetBaseConfig); }
        }

        //撤单
        public ICommand StopCommand
        {
            get { return new RelayCommand(DoStop); }
        }

        //开始
        public ICommand StartCommand
        {
            get { return new RelayCommand(DoStart); }
        }

        //参数
        public ICommand ParamCommand
        {
            get { return new RelayCommand(SetParam); }
        }

        //挂起
        public ICommand SuspendCommand
        {
            get { return new RelayCommand(DoSuspend); }
        }

        //全选
        public ICommand CheckAllCommand
        {
            get { return new RelayCommand<bool>(DoAllCheck); }
        }

        //停止并删除
        public ICommand DeleteStopCommand
        {
            // Whether this command can run depends on OnCanDoDeleteStop, which blocks it only
            // while the selected row is revoking.
            get { return new RelayCommand(DoDeleteStop, OnCanDoDeleteStop); }
        }

        /// <summary>
        /// 查看算法单信息命令
        /// </summary>
        public ICommand ShowAlgoParamsCommand
        {
            get { return new RelayCommand<AlgoPortfolioMonitorItem>(DoShowAlgoParams); }
        }

        /// <summary>
        /// 修改算法单参数命令
        /// </summary>
        public ICommand ModifyAlgoParamsCommand
        {
            get { return new RelayCommand(DoModifyAlgoParams, OnCanDoModifyAlgoParams); }
        }

        /// <summary>
        /// 删除选择命令
        /// </summary>
        public ICommand DeleteCheckedCommand
        {
            get => new RelayCommand(DoDeleteChecked);
        }

        /// <summary>
        /// 刷新命令
        /// </summary>
        public ICommand RefreshProgressCommand
        {
            get => new RelayCommand(DoRefreshProgress);
        }

        /// <summary>
        /// 命令
        /// </summary>
        public ICommand ExportCommand
        {
            get => new RelayCommand<object>(DoExport);
        }

        #endregion

        #region 基础设置（全局设置）
        /// <summary>
        /// 基础设置（全局设置）
        /// </summary>
        private void SetBaseConfig()
        {
            try
            {
                dynamic settings = new ExpandoObject();
                settings.ResizeMode = ResizeMode.NoResize;
                settings.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                settings.Title = "交易时段管理";

                // The container must be an AlgorithmicTrade, because the cast is direct and an
                // invalid cast lands in the catch below.
                var container = (AlgorithmicTrade)Container;

                var temp = new AlgoParamSetting();
                temp.SetContainer(container);

                var result = WindowHelper.ShowWindow(container.WindowType, temp, AlgoThemeKeys.AlgoNewTradeTemplateKey, settings);

                // Only an explicit true from the dialog creates trades; a false or null result
                // leaves everything unchanged.
                if (result == true)//完成addItem
                {
                    // Each detail row becomes its own trade with a single security, so one dialog
                    // can register several IDs in NormalTrades.
                    foreach (var item in temp.Details)
                    {
                        var newAlgoTrade = this.CreateAlgoTradeMonitorInstance(temp.AlgoType);
                        newAlgoTrade.CreateTime = DateTime.Now;
                        // Pre-incrementing gives each new trade the next unused ID. The same value
                        // is then the dictionary key, so ID and key always match for trades
                        // created here.
                        newAlgoTrade.ID = (++this.StartID).ToString();
                        // SetPara must run before Init and OnStart, so that the trade already has
                        // its account, settings and log region when it starts.
                        newAlgoTrade.SetPara(container.GetAccount(OptionGroupAccountType.Ashare), OtherSetting, container.LogRegion);
                        NormalTrades.TryAdd((int)this.StartID, newAlgoTrade);
                        newAlgoTrade.Init(temp.GetAlgoSetting(temp.AlgoType), new List<AlgoSecuritiesDetail>() { item });
                        newAlgoTrade.OnStart();

                        // Level-2 quotes for the security are requested after the trade has
                        // started. The snapshots come back through HandleQuoteReceived, which was
                        // hooked in LoadFromClient.
                        QuaberixContext.QuoteAdapter.Subscribe(item.StockCode, item.MarketCode, this, SubscribeType.Level2);

                        foreach (var subitem in newAlgoTrade.MonitorItems)
                        {
                            TotalMonitorItem.Insert(0, subitem.Value);
                        }
                    }


                    // Re-assigning the property rebuilds MonitorItems and the counters so that the
                    // newly inserted rows appear.
                    IsTotalVisable = IsTotalVisable; // 加载算法单明细
                }
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError(ex.ToString());
                (this.Container as QCControl).LogRegion.AddLog("启动失败", HSLogLevel.Warn);
            }
        }  
          
            
        /// <summary>
        /// 算法设置
        /// </summary>
        public void SetParam()
        {
            dynamic settings = new ExpandoObject();
            settings.ResizeMode = ResizeMode.NoResize;
            settings.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            settings.Title = "算法设置";

            var container = (AlgorithmicTrade)Container;

            // The dialog edits a copy filled from the current values. A cancelled dialog therefore
            // leaves OtherSetting untouched, and the three values are copied back only on success.
            var temp = new AlgoOtherSetting();

            temp.LimitHandleMode = OtherSetting.LimitHandleMode;
            temp.MinOrderAmount = OtherSetting.MinOrderAmount;
            temp.MaxOrderAmount = OtherSetting.MaxOrderAmount;
            temp.SetContainer(container);

            var result = WindowHelper.ShowWindow(container.WindowType, temp, AlgoThemeKeys.AlgoGlobalSettingTemplateKey, settings);

            if (!result)
            {
                //不作处理
                return;
            }

            // The values are copied into the existing OtherSetting instead of replacing it,
            // because trades received this same object through SetPara.
            OtherSetting.LimitHandleMode = temp.LimitHandleMode;
            OtherSetting.MinOrderAmount = temp.MinOrderAmount;
            OtherSetting.MaxOrderAmount = temp.MaxOrderAmount;
        }

        #endregion

        #region 全部命令

        /// <summary>
        /// 暂停全部
        /// </summary>
        private void DoSuspend()
        {
            try
            {
                // Several rows can belong to one multi-security trade. Collecting the IDs into a
                // set makes each trade receive only one OnStop call.
                var codes = new HashSet<string>();
                // Only rows in the visible MonitorItems list count, so checked rows hidden by the
                // running-only filter are not affected.
                foreach (var item in MonitorItems)
                {
                    if (item.IsChecked)
                    {
                        if (!codes.Contains(item.ID))
                        {
                            codes.Add(item.ID);
                        }
                    }
                }

                foreach (var code in codes)
                {
                    // Row IDs are strings and are parsed back to the int key. Rows whose trade is
                    // no longer registered are skipped.
                    if (NormalTrades.ContainsKey(int.Parse(code)))
                    {
                        NormalTrades[int.Parse(code)].OnStop();
                    }
                }

                SELLAFENUserContext.Logger.LogDebug("手工暂停任务时间" + DateTime.Now.ToString() + "成功");
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// 开始全部
        /// </summary>
        private void DoStart()
        {
            // Like DoSuspend, this collects the distinct IDs of the checked visible rows so that
            // each trade is started once.
            var codes = new HashSet<string>();
            foreach (var item in MonitorItems)
            {
                if (item.IsChecked)
                {
                    if (!codes.Contains(item.ID))
                    {
                        codes.Add(item.ID);
                    }
                }
            }

            foreach (var code in codes)
            {
                if (NormalTrades.ContainsKey(int.Parse(code)))
                {
                    //订阅行情之后，报价可按照状态显示；
                    var currTrade = NormalTrades[int.Parse(code)];
                    // Re-subscribes Level-2 quotes for every security of the trade before starting
                    // it, so that prices show for each row's status after a restart.
                    foreach (var item in currTrade.MonitorItems.Values)
                    {
                        QuaberixContext.QuoteAdapter.Subscribe(item.StockCode, item.StockMarket, this, SubscribeType.Level2);
                    }

                    NormalTrades[int.Parse(code)].OnStart();
                }
            }
            SELLAFENUserContext.Logger.LogDebug("手工开始任务时间" + DateTime.Now.ToString() + "成功");
        }

        /// <summary>
        /// 撤单全部
        /// </summary>
        private void DoStop()
        {
            // Collects the distinct trade IDs of the checked visible rows and calls OnCancel once
            // per registered trade.
            var codes = new HashSet<string>();
            foreach (var item in MonitorItems)
            {
                if (item.IsChecked)
                {
                    if (!codes.Contains(item.ID))
                    {
                        codes.Add(item.ID);
                    }
                }
            }

            foreach (var code in codes)
            {
                if (NormalTrades.ContainsKey(int.Parse(code)))
                {
                    NormalTrades[int.Parse(code)].OnCancel();
                }
            }
        }

        /// <summary>
        /// 选择全部
        /// </summary>
        /// <param name="v"></param>
        private void DoAllCheck(bool v)
        {
            // Only the rows currently shown are changed, so rows hidden by the running-only filter
            // keep their checked state.
            foreach (var item in MonitorItems)
            {
                item.IsChecked = v;
            }
        }  

        /// <summary>
        /// 停止并删除
        /// </summary>
        private void DoDeleteStop()
        {
            try
            {
                // Acts on the single selected row, not on the checked rows. With no selection the
                // method does nothing.
                var item = SelectedItem;
                if (item == null)
                {
                    return;
                }
                MonitorItems.Remove(item);
                // When MonitorItems is the same instance as TotalMonitorItem, the first Remove
                // already deleted the row from both. A second removal is needed only when a
                // filtered copy is shown.
                if (!MonitorItems.Equals(TotalMonitorItem))
                {
                    TotalMonitorItem.Remove(item);
                }

                int id = int.Parse(item.ID);
                if (NormalTrades.ContainsKey(id))
                {
                    // The trade's rows are keyed by stock code, so the row is removed from its
                    // trade by that code. The trade itself stays registered in NormalTrades.
                    NormalTrades[id]?.MonitorItems?.Remove(item.StockCode);
                }

                // Only the total count is refreshed here; RunningAmount changes on the next
                // LoadMonitorItems.
                TotalAmount = TotalMonitorItem?.Count;
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// 是否可以停止并删除
        /// </summary>
        private bool OnCanDoDeleteStop()
        {
            var item = SelectedItem;
            if (item == null)
            {
                // With no selection the command stays enabled, and DoDeleteStop then returns at
                // once.
                return true;
            }
            return item.TradeStatus != AlgoTradeStatus.Revoking;
        }


        /// <summary>
        /// 查看算法单
        /// </summary>
        /// <param name="item"></param>
        private void DoShowAlgoParams(AlgoPortfolioMonitorItem item)
        {
            // The parameter only gates the call. The dialog itself is built from SelectedItem.
            if (item == null) return;

            try
            {
                if (SelectedItem == null) return;

                dynamic settings = new ExpandoObject();
                settings.ResizeMode = ResizeMode.NoResize;
                settings.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                settings.Title = "查看算法单";

                var container = (AlgorithmicTrade)Container;

                // Looks up the trade by the selected row's ID and falls back to key 100000 when
                // that ID is not registered. A failed lookup ends up in the catch and is logged.
                var tradeObj = NormalTrades[NormalTrades.ContainsKey(int.Parse(SelectedItem.ID)) ? int.Parse(SelectedItem.ID) : 100000];

                var temp = new AlgoParamSetting();
                // SetAlgoSetting fills the dialog from the row and its trade for viewing. The
                // dialog result is not used to change anything.
                temp.SetAlgoSetting(SelectedItem, tradeObj);
                temp.SetContainer(container);

                var result = WindowHelper.ShowWindow(container.WindowType, temp, AlgoThemeKeys.AlgoNewTradeTemplateKey, settings);

                if (!result) return;
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// 修改算法的参数
        /// 1、算法单数量为1
        /// </summary>
        private void DoModifyAlgoParams()
        {
            try
            {
                if (SelectedItem == null) return;

                dynamic settings = new ExpandoObject();
                settings.ResizeMode = ResizeMode.NoResize;
                settings.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                settings.Title = "修改算法设置";

                var container = (AlgorithmicTrade)Container;

                // Resolves the selected row's trade in the same way as DoShowAlgoParams.
                var tradeObj = NormalTrades[NormalTrades.ContainsKey(int.Parse(SelectedItem.ID)) ? int.Parse(SelectedItem.ID) : 100000];

                // For these four algorithm types, a trade that holds more than one security cannot
                // be edited here. The user gets a warning and the method returns before the dialog
                // opens.
                if (tradeObj.MonitorItems.Count > 1)
                {
                    var type = tradeObj.TradeSetings.AlgorithmicType;
                    switch (type)
                    {
                        case AlgorithmicType.VWAP:
                        case AlgorithmicType.POV:
                        case AlgorithmicType.TWAPAdptive:
                        case AlgorithmicType.VWAPAdptive:
                            {
                                (Container as QCControl)?.MessageBox.Show("您选择的算法类型多证券实例，算法参数修改后将会影响所有证券！");
                            }
                            return;
                    }
                }

                var temp = new AlgoParamSetting();
                temp.ModifyAlgoSetting(SelectedItem, tradeObj);
                temp.SetContainer(container);
                var result = WindowHelper.ShowWindow(container.WindowType, temp, AlgoThemeKeys.AlgoNewTradeTemplateKey, settings);

                if (!result) return;

                // A trade with a single security is edited in place, and null is passed because no
                // other trade is involved.
                if (tradeObj.MonitorItems.Count == 1)
                {
                    tradeObj.ModifyParam(temp.GetAlgoSetting(temp.AlgoType), SelectedItem.StockCode, null);
                }
                else if (tradeObj.MonitorItems.Count > 1)
                {
                    // Builds the new trade from the algorithm type chosen in the dialog. Any type
                    // not listed falls back to TWAP, the same as CreateAlgoTradeMonitorInstance.
                    AlgoTradeMonitor newAlgoTrade = temp.AlgoType switch
                    {
                        AlgorithmicType.VWAP => new AlgoVWAPTradeMonitor(),
                        AlgorithmicType.POV => new AlgoPOVTradeMonitor(),
                        AlgorithmicType.IS => new AlgoISTradeMonitor(),
                        AlgorithmicType.IceBerg => new AlgoIceBergTradeMonitor(),
                        AlgorithmicType.TWAPAdptive => new AlgoAdptiveTwapTradeMonitor(),
                        AlgorithmicType.VWAPAdptive => new AlgoAdptiveVwapTradeMonitor(),
                        _ => new AlgoTWAPTradeMonitor(),
                    };
                    newAlgoTrade.SetPara(container.GetAccount(OptionGroupAccountType.Ashare), OtherSetting, container.LogRegion);
                    newAlgoTrade.CreateTime = DateTime.Now;
                    // The new trade shares the TradeSetings object with the old trade; the new
                    // values arrive through ModifyParam below.
                    newAlgoTrade.TradeSetings = tradeObj.TradeSetings;
                    // The row is given the new ID as well, so later commands that parse the row's
                    // ID find the new trade and not the old one.
                    newAlgoTrade.ID = (++this.StartID).ToString();
                    SelectedItem.ID = this.StartID.ToString();
                    NormalTrades.TryAdd((int)this.StartID, newAlgoTrade);
                    // The row moves between dictionaries under the same stock-code key: it is
                    // removed from the old trade, then added as the only row of the new trade.
                    tradeObj.MonitorItems.Remove(SelectedItem.StockCode);
                    newAlgoTrade.MonitorItems = new Dictionary<string, AlgoPortfolioMonitorItem>();
                    newAlgoTrade.MonitorItems.Add(SelectedItem.StockCode, SelectedItem);
                    // The old trade is passed in so that ModifyParam can work with the trade the
                    // row was taken from.
                    newAlgoTrade.ModifyParam(temp.GetAlgoSetting(temp.AlgoType), SelectedItem.StockCode, tradeObj);
                }
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// 是否可以修改算法参数（仅暂停状态）
        /// </summary>
        private bool OnCanDoModifyAlgoParams()
        {
            var item = SelectedItem;
            if (item == null)
            {
                return false;
            }
            // Editing is allowed only while the selected row is suspended. No selection disables
            // the command.
            return item.TradeStatus == AlgoTradeStatus.Suspend;
        }

        /// <summary>
        /// 删除选择
        /// </summary>
        private void DoDeleteChecked()
        {
            //取得选中的数据集合            
            var items = MonitorItems.Where((i) => i.IsChecked).ToList();

            // With nothing checked, no confirmation box is shown and nothing happens.
            if (items.Count <= 0)
            {
                return;
            }
            //判断算法单状态是否在撤销状态中，过滤撤销中的数据；弹出提示
            var container = (QCControl)Container;
            var result = container.MessageBox.Show("确认删除所选项?", "删除",
                      MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);

            if (result != MessageBoxResult.OK)
            {
                //无操作
                return;
            }

            //执行删除操作
            foreach (var item in items)
            {
                // Rows that are revoking are skipped quietly, even though the user confirmed the
                // whole checked set.
                if (item.TradeStatus == AlgoTradeStatus.Revoking)
                {
                    continue;
                }
                MonitorItems.Remove(item);
                if (!MonitorItems.Equals(TotalMonitorItem))
                {
                    TotalMonitorItem.Remove(item);
                }

                // As in DoDeleteStop, the row is removed from its trade by stock code, and the
                // trade stays in NormalTrades.
                int id = int.Parse(item.ID);
                if (NormalTrades.ContainsKey(id))
                {
                    NormalTrades[id]?.MonitorItems?.Remove(item.StockCode);
                }

                TotalAmount = TotalMonitorItem?.Count;
            }
        }

        /// <summary>
        /// 刷新进度
        /// </summary>
        private void DoRefreshProgress()
        {
            foreach (var item in TotalMonitorItem)
            {
                // The progress fraction is filled quantity over target. For example, 300 filled of
                // 1000 gives 0.3. With a target of 0 the double division gives infinity or NaN and
                // does not throw.
                item.FinishedPercent = (double)item.OrderManger.BusinessAmount / item.TargetAmount;
            }

            // Rebuilds the shown list, because the new percentages can move rows in or out of the
            // running-only filter.
            IsTotalVisable = IsTotalVisable;
        }

        /// <summary>
        /// 加载显示的监控项
        /// </summary>
        /// <param name="showAll"></param>
        private void LoadMonitorItems(bool showAll)
        {
            try
            {
                // A row counts as not finished when it is under 100% filled, or when its status is
                // neither Started nor Deleting. A fully filled Started row is excluded, while a
                // fully filled Suspend row is still included.
                var NotFinished = TotalMonitorItem.Where((item) => (item.FinishedPercent < 1)
                      || (item.TradeStatus != AlgoTradeStatus.Started && item.TradeStatus != AlgoTradeStatus.Deleting)).ToList();


                TotalAmount = TotalMonitorItem.Count;
                // RunningAmount counts the not-finished rows whether or not the filter is applied
                // to the display.
                RunningAmount = NotFinished.Count;
                if (showAll)
                {
                    // Shares the TotalMonitorItem instance itself, so adds and removes on either
                    // property show in both.
                    MonitorItems = TotalMonitorItem;
                }
                else
                {
                    // A new collection holding only the not-finished rows; rows added to
                    // TotalMonitorItem later appear only after the next reload.
                    MonitorItems = new ObservableCollection<AlgoPortfolioMonitorItem>(NotFinished);
                }
                TotalAmount = TotalMonitorItem?.Count;
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError(ex.ToString());
            }

        }  

        //根据算法类型，把算法单变成对应类型的
        private AlgoTradeMonitor CreateAlgoTradeMonitorInstance(AlgorithmicType algoType)
        {
            // Maps the algorithm type to its trade class. Any value not listed falls back to TWAP,
            // so the result is never null.
            AlgoTradeMonitor temp = null;
            switch (algoType)
            {
                case AlgorithmicType.TWAP:
                    temp = new AlgoTWAPTradeMonitor();
                    break;
                case AlgorithmicType.VWAP:
                    temp = new AlgoVWAPTradeMonitor();
                    break;
                case AlgorithmicType.POV:
                    temp = new AlgoPOVTradeMonitor();
                    break;
                case AlgorithmicType.IS:
                    temp = new AlgoISTradeMonitor();
                    break;
                case AlgorithmicType.TWAPAdptive:
                    temp = new AlgoAdptiveTwapTradeMonitor();
                    break;
                case AlgorithmicType.VWAPAdptive:
                    temp = new AlgoAdptiveVwapTradeMonitor();
                    break;
                case AlgorithmicType.IceBerg:
                    temp = new AlgoIceBergTradeMonitor();
                    break;
                default:
                    temp = new AlgoTWAPTradeMonitor();
                    break;
            }

            return temp;
        }

        /// <summary>
        /// 导出功能
        /// </summary>
        private void DoExport(object obj)
        {
            // The export service receives the command parameter as it is. A message appears only
            // when the export reports IsExportOK; otherwise nothing is shown.
            ExportResult result = GridControlExportService.GridDataExport(obj);
            if (result.IsExportOK)
            {
                if (result.HasError)
                {
                    (this.Container as QCControl)?.MessageBox.Show(result.ErrorInfo, "提示",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    (this.Container as QCControl)?.MessageBox.Show("导出成功！", "提示",
                           MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// 检测行情的连接状态
        /// </summary>
        /// <param name="isConnected"></param>
        private void HandleQuoteStatus(bool isConnected)
        {
            // isNormal is set by the first quote received. A disconnect while quotes have been
            // flowing is logged as an interruption of order placement.
            if (isNormal)//正在下单中
            {
                if (!isConnected)
                {
                    ((QCControl)Container).LogRegion.AddLog("正在下单中，行情断开,下单终止", HSLogLevel.Warn);
                }
            }

            // On disconnect the flag is cleared and every registered trade is stopped. A reconnect
            // restarts nothing; trades must be started again through DoStart.
            if (!isConnected)
            {
                isNormal = isConnected;
                foreach (var item in NormalTrades.Values)
                {
                    item.OnStop();
                }
            }
        }

        /// <summary>
        /// 收到状态统计消息，刷新显示
        /// </summary>
        /// <param name="value"></param>
        /// <param name="srcHandleId"></param>
        public void MsgHandle(StatusCount value, string srcHandleId = null)
        {
            // A status-count message only triggers a reload of the shown list and the counters;
            // the message content itself is not read.
            try
            {
                IsTotalVisable = IsTotalVisable;
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// 收到撤销的算法单的消息，开启另外一个相同的算法
        /// </summary>
        /// <param name="value"></param>
        /// <param name="srcHandleID"></param>
        public void MsgHandle(AlgoPortfolioMonitorItem value, string srcHandleID = null)
        {
            // Messages whose row ID is not a registered trade are ignored.
            if (!NormalTrades.ContainsKey(int.Parse(value.ID))) return;

            AlgoTradeMonitor temp = NormalTrades[int.Parse(value.ID)];
            //如果子项下只有该item，被撤销了也会被移除
            if (temp.MonitorItems.Count <= 1)
            {
                // When the revoked row is the trade's only row, the whole trade is stopped instead
                // of being split.
                temp.OnStop();
            }
            else
            {
                // Otherwise the row is moved into a new trade of the same runtime type that shares
                // TradeSetings and gets the next ID. The row keeps its stock-code key, and the new
                // trade is registered but not started here.
                AlgoTradeMonitor newAlgoTrade = (AlgoTradeMonitor)Activator.CreateInstance(temp.GetType());

                newAlgoTrade.SetPara(((QCControl)this.Container).GetAccount(OptionGroupAccountType.Ashare), this.OtherSetting, ((QCControl)this.Container).LogRegion);
                newAlgoTrade.CreateTime = DateTime.Now;
                newAlgoTrade.TradeSetings = temp.TradeSetings;
                newAlgoTrade.ID = (++this.StartID).ToString();
                // The row is re-tagged with the new ID, so later commands on it reach the new
                // trade.
                value.ID = this.StartID.ToString();
                NormalTrades.TryAdd((int)this.StartID, newAlgoTrade);
                temp.MonitorItems.Remove(value.StockCode);
                newAlgoTrade.MonitorItems = new Dictionary<string, AlgoPortfolioMonitorItem>();
                newAlgoTrade.MonitorItems.Add(value.StockCode, value);
            }
        }        

        #endregion

        /// <summary>
        /// 反序列化委托单
        /// </summary>     
        private void LoadFromClient()
        {
            var container = (QCControl)Container;
            // Subscribes to the quote feed before anything is restored, so trades can receive
            // snapshots as soon as they are set up.
            QuaberixContext.QuoteAdapter.OnPublished += HandleQuoteReceived;

            List<StockEntrustQueryResponse> responses = SELLAFENContext.EntrustData.GetStockEntrustInfos(container.GetAccount(OptionGroupAccountType.Ashare));

            // Indexes the account's current entrusts by their entrust key for matching against the
            // restored orders. A duplicate key makes ToDictionary throw, which the caller
            // SetContainer logs.
            Dictionary<string, StockEntrustQueryResponse> responseDic = responses.ToDictionary(key => key.GetEntrustKey());

            //订阅状态消息推送
            QuoteHelper.OnQuoteConnectedCall += HandleQuoteStatus;

            // The restore runs later on the UI dispatcher, because it fills TotalMonitorItem,
            // which the grid is bound to.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => this.LoadOldMonitorItems(responseDic)));
        }

        /// <summary>
        /// 取出上一次正在运行的预估委托单，并显示
        /// </summary>
        private void LoadOldMonitorItems(Dictionary<string, StockEntrustQueryResponse> responseDic)
        {
            try
            {
                var currTarder = (QCControl)this.Container;
                // Midnight of the current day. Anything created before it, or with a trigger end
                // time at or before it, counts as stale.
                var hisToday = DateTime.Now.Date;
                var delList = new List<string>();

                foreach (var item in this.NormalTrades.Values)
                {
                    // Stale trades are only collected here and removed after the loop, so the
                    // dictionary is not changed while it is being enumerated.
                    if (item.TradeSetings.TriggerEndTime <= hisToday || item.CreateTime < hisToday)
                    {
                        delList.Add(item.ID);
                        continue;
                    }

                    //根据上次保存的时间，赋值自动启动算法监控状态
                    item.SetPara(currTarder.GetAccount(OptionGroupAccountType.Ashare), this.OtherSetting, currTarder.LogRegion);
                    // Each surviving trade is given its account and settings again, and its status
                    // becomes Started only if it was Started; every other status becomes Suspend.
                    item.ReDealWithdrawInfo();
                    item.TradeSetings.TradeStatus = item.TradeSetings.TradeStatus == AlgoTradeStatus.Started ? AlgoTradeStatus.Started : AlgoTradeStatus.Suspend;
                    foreach (var subItem in item.MonitorItems.Values)
                    {
                        HandleOldTradeMonitorItem(subItem, responseDic, item);
                    }
                }

                delList.ForEach(curr =>
                {
                    this.NormalTrades.TryRemove(int.Parse(curr), out _);
                });

                // Moves StartID past the highest surviving key. For keys 100003 and 100007,
                // StartID becomes 100008, and the next trade gets 100009. With no trades it ends
                // at 100002.
                this.NormalTrades.Keys.ToList().ForEach(curr => this.StartID = Math.Max(curr, this.StartID));
                this.StartID++;

                this.IsTotalVisable = this.IsTotalVisable;

            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
                // The same adjustment runs after a failure, so new IDs never collide with keys
                // that are already registered.
                this.NormalTrades.Keys.ToList().ForEach(curr => this.StartID = Math.Max(curr, this.StartID));
                this.StartID++;
            }
        }

        private void HandleOldTradeMonitorItem(AlgoPortfolioMonitorItem value, Dictionary<string, StockEntrustQueryResponse> responses, AlgoTradeMonitor currMonitor)
        {
            // Every restored row is listed, even when there is no entrust data to reconcile it
            // against.
            this.TotalMonitorItem.Add(value);
            // Only Started and Deleting survive a restore; every other status becomes Suspend, and
            // that choice drives the running-only filter.
            value.TradeStatus = (value.TradeStatus == AlgoTradeStatus.Started || value.TradeStatus == AlgoTradeStatus.Deleting) ? value.TradeStatus : AlgoTradeStatus.Suspend;//会影响后续的显示            

            // Without query results, the stored amounts are kept as they are, because there is
            // nothing to rebuild them from.
            if (responses == null || responses.Count == 0) return;

            // The amounts are rebuilt from scratch using the live query, so the stored totals are
            // discarded first.
            value.OrderManger.BusinessAmount = 0;
            value.OrderManger.EntrustAmount = 0;
            value.OrderManger.ActualEntrustAmount = 0;
            foreach (var subItem in value.EntrusDetail)
            {
                /**
                 * 刚启动时，开关等的默认状态，会影响到算法的下单
                 * **/
                subItem.Status = AlgoTradeStatus.Started;
                subItem.OrderManger.BusinessAmount = 0;
                subItem.OrderManger.EntrustAmount = 0;
                subItem.OrderManger.ActualEntrustAmount = 0;
                foreach (var curr in subItem.Responses)
                {
                    // Each entrust number the detail has recorded is looked up in the live query.
                    // Numbers that are not found add nothing.
                    foreach (string key in curr.Value.EntrustNos.Keys.ToList())
                    {
                        if (responses.ContainsKey(key))
                        {
                            StockEntrustQueryResponse response = null;
                            if (!responses.ContainsKey(key))
                            {
                                continue;
                            }

                            response = responses[key];
                            // Matching responses are also cached on the trade's responseDic;
                            // TryAdd keeps the first response seen for a key.
                            currMonitor.responseDic.TryAdd(key, response);

                            subItem.OrderManger.BusinessAmount += response.BusinessAmount;
                            value.OrderManger.BusinessAmount += response.BusinessAmount;
                            // Filled quantity always counts. The unfilled part of an order counts
                            // as outstanding only while the order is still on trading. For
                            // example, an order for 1000 with 300 filled adds 300 filled and 700
                            // outstanding.
                            if (ArbitrageHelper.IsStockOnTrading(response))
                            {
                                subItem.OrderManger.AddEntrsut(response.EntrustAmount - response.BusinessAmount);
                                value.OrderManger.AddEntrsut(response.EntrustAmount - response.BusinessAmount);
                                subItem.OrderManger.ActualEntrustAmount += (response.EntrustAmount - response.BusinessAmount);
                                value.OrderManger.ActualEntrustAmount += (response.EntrustAmount - response.BusinessAmount);
                            }
                        }
                    }
                }
            }

            // What is left to place is the target minus outstanding and filled quantities. For
            // example, a target of 5000 with 700 outstanding and 300 filled leaves 4000.
            value.RemainAmount = value.TargetAmount - value.OrderManger.EntrustAmount - value.OrderManger.BusinessAmount;            
        }

        private void HandleQuoteReceived(object sender, QuoteSnapshot snapshot)
        {
            // Marks that quotes are flowing; HandleQuoteStatus uses this to log a disconnect that
            // happens during trading.
            this.isNormal = true;
            // One clone of the snapshot is made per event and passed to every trade.
            var temp = QuoteSnapshot.Clone(snapshot);

            foreach (var item in this.NormalTrades)
            {
                // Each trade is updated inside its own try, so an exception in one trade is logged
                // and the remaining trades still receive the snapshot.
                try
                {
                    item.Value.UpdateSnapshot(temp);
                }
                catch (Exception ex)
                {
                    SELLAFENUserContext.Logger.LogError(ex.ToString());
                }
            }
        }
    }
} 
