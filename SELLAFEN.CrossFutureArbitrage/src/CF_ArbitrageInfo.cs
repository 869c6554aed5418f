/*
 * Keeps the cross-future arbitrage records and shows them in a list that can be filtered, cleared,
 * exported and aggregated. It also feeds futures order responses back into those records. Records
 * live in CF_ArbitrageDataObj.ArbitrageDatas, keyed by series number and guarded by
 * arbitrageDataLock when written, while ArbitrageShowData is the list view rebuilt from them.
 * Futures responses arrive through UpdateResponse and are queued only when
 * orderManager.FutureKeyToSeriesNo knows their key; a worker task started in the constructor
 * drains the queue, updates leg A or B of the owning record and reports totals to the monitor.
 * SetContainer assigns orderManager, re-registers unfinished withdraw infos, replays existing
 * futures entrusts and then runs DoLoad once. The manual withdraw and redeem methods pick today's
 * records by strategy and direction and pass the withdraw info of each matching contract to the
 * withdraw manager.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using SELLAFEN.Common;
using SELLAFEN.CrossFutureArbitrage.Themes;
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace SELLAFEN.CrossFutureArbitrage
{
    /// <summary>
    /// Represents the setting object for option container.<para/>
    /// 跨期套利信息展示
    /// </summary>
    public class CF_ArbitrageInfo : Setting, IContainer, IUpdateResponse
    {
        /// <summary>
        /// 期货回报闭锁读取队列
        /// </summary>
        [JsonIgnore]
        private ConcurrentQueue<FutureEntrustQueryResponse> queue;

        /// <summary>
        /// 期货回报队列线程，在有成员时执行线程
        /// </summary>
        [JsonIgnore]
        private AutoResetEvent futu_Event;
        /// <summary>
        /// 套利数据字典访问锁
        /// </summary>
        [JsonIgnore]
        private readonly object arbitrageDataLock = new object();
        /// <summary>
        /// 下单管理器
        /// </summary>
        [JsonIgnore]
        private OrderManager orderManager;

        /// <summary>
        /// 交易适配器
        /// </summary>
        [JsonIgnore]
        private CF_TradeAdapter TradeAdapter;
        /// <summary>
        /// Guards DoLoad so that the default filters and the first full load run only once per
        /// instance. The constructor sets it to false, and DoLoad sets it to true. The DefaultValue
        /// attribute does not itself assign a value.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        [JsonIgnore]
        private bool isInitialInfo
        {
            get;
            set;
        }

        #region 日志操作
        /// <summary>
        /// 清除数据
        /// </summary>
        [JsonIgnore]
        public System.Windows.Input.ICommand InfoClearCommand
        {
            get
            {
                // Each read of the property builds a new RelayCommand, and that command runs
                // DoClear.
                return new RelayCommand(DoClear);
            }
        }
        [JsonIgnore]
        public System.Windows.Input.ICommand InfoExportCommand
        {
            get
            {
                // Opens a save dialog and writes the CSV only when ShowDialog returns true; a
                // cancelled dialog returns false or null, and nothing is written then.
                return new RelayCommand(() =>
                {
                    // The filter only limits which files the dialog offers. The chosen path is
                    // used as it stands.
                    var Options = new SaveFileDialog
                    {
                        Filter = "CSV Exckbe file|*.csv",
                    };
                    var res = Options.ShowDialog();
                    if (res == true)
                    {
                        string logPath = Options.FileName;
                        DoOutputCsv(logPath);
                    }
                });

            }
        }
        /// <summary>
        /// 点击显示当天套利
        /// </summary>
        [JsonIgnore]
        public System.Windows.Input.ICommand ShowTodayCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Rebuilds the list according to IsShowToday. Unlike LoadArbitrageData, the
                    // rebuild follows the order in which ArbitrageDatas enumerates its entries,
                    // not a sort by trigger time.
                    RefreshArbitrageData();
                });

            }
        }
        /// <summary>
        /// 查询单个策略所有数据
        /// </summary>
        [JsonIgnore]
        public System.Windows.Input.ICommand AggregateInfoCommand
        {
            get
            {
                // Filters the displayed records by the selected strategy, direction, time range
                // and open/close setting, then opens the aggregation dialog on the result.
                return new RelayCommand(SelectData);
            }
        }
        /// <summary>
        /// 发起聚合数据
        /// </summary>
        /// <param name="a"></param>
        private void DoGetAggreateData(ObservableCollection<CF_ArbitrageData> a)
        {
            // Wraps the filtered records in a CF_Aggregation and shows it as a modal dialog with
            // the aggregation template. The window settings are passed as an ExpandoObject whose
            // property names match those of the window.
            Debug.WriteLine(a.Count);
            var aggInfo = new CF_Aggregation(a);
            dynamic aggWindow = new ExpandoObject();
            aggWindow.ResizeMode = ResizeMode.NoResize;
            aggWindow.Height = 700;
            aggWindow.Width = 200;
            aggWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The dialog is owned by the window that hosts the container control, so it stays in
            // front of that window while it is open.
            var window = Window.GetWindow(Container as QCControl);
            aggWindow.Owner = window;
            dynamic show =
                WindowHelper.ShowDialog(typeof(Window),
                    aggInfo,
                    CrossFutureThemeKeys.AggregationTemplateKey, aggWindow);
            // The dialog result is dynamic, and here it only decides whether a message goes to the
            // console; nothing else depends on it.
            if (show == true)
            {
                //弹出框被关闭之后所执行的操作
                System.Console.WriteLine("弹出框已经关闭");
            }
        }

        /// <summary>
        /// 查询策略数据
        /// </summary>
        private void SelectData()
        {
            // Only rows already in ArbitrageShowData are searched, so a today-only view limits the
            // aggregation to today. Both time bounds are inclusive. For example, with strategy S1,
            // direction IND, 09:00 to 15:00 and Open selected, an S1/IND row triggered at 10:30 as
            // Close is skipped. With All selected, that row is kept.
            if (this.SelectedStrategy != null)
            {
                //聚合数据显示
                var tempList = new ObservableCollection<CF_ArbitrageData>();

                foreach (var item in this.ArbitrageShowData)
                {
                    if (this.SelectedStrategy.StrategyID == item.CF_ArbitrageData.ArbitrageStrategyID &&
                        this.SelectedDirection == item.CF_ArbitrageData.Direction &&
                        (StartDate <= item.CF_ArbitrageData.ArbitrageTriggerTime
                         && item.CF_ArbitrageData.ArbitrageTriggerTime <= EndDate))
                    {
                        // ArbitrageDirectionEnum.All turns off the open/close check; any other
                        // value must match the record exactly.
                        if (this.SelectedOpenCloseDirection != ArbitrageDirectionEnum.All &&
                            item.CF_ArbitrageData.ArbitrageDirection != this.SelectedOpenCloseDirection)
                        {
                            continue;
                        }
                        tempList.Add(item.CF_ArbitrageData);
                    }
                }
                // The dialog opens even when no record matched, in which case it receives an empty
                // collection.
                DoGetAggreateData(tempList);
            }
            else
            {
                ((CrossFutureArbitrage)Container).MessageBox.Show("请选择策略");
            }
        }
        /// <summary>
        /// 加载数据时执行
        /// </summary>
        private void DoLoad()
        {
            // Sets the filter defaults to today from 09:00 to 15:00, direction IND and Open. It
            // takes the strategy list from the strategy settings and selects the first strategy
            // when the list is not empty, then loads every record.
            if (!isInitialInfo)
            {
                this.SelectedDirection = ArbitrageDirections.IND;
                this.SelectedOpenCloseDirection = ArbitrageDirectionEnum.Open;
                this.StartDate = DateTime.Now.Date.AddHours(9);
                this.EndDate = DateTime.Now.Date.AddHours(15);
                this.StrategyList = ((CrossFutureArbitrage)Container).CrossFutureSetting.StrategySetting.Strategies;
                if (this.StrategyList.Count > 0)
                {
                    this.SelectedStrategy = this.StrategyList[0];
                }
                IsShowToday = false;
                this.isInitialInfo = true;
                // Replaces ArbitrageShowData with all records, newest first. This gives AddData's
                // insert at index 0 a consistent order.
                LoadArbitrageData();
            }
        }
        /// <summary>
        /// 删除当天之前的数据
        /// </summary>
        private void DoClear()
        {
            // Removes records triggered at or before today's midnight, which leaves only today's
            // records. A record from yesterday at 14:00 is removed, one from today at 09:01 is
            // kept, and one stamped exactly 00:00:00 today is removed, because the check uses a
            // strict greater-than.
            lock (arbitrageDataLock)
            {
                // The values are copied to a list first, so that entries can be removed from the
                // dictionary while this loop runs.
                var delList = CF_ArbitrageDataObj.ArbitrageDatas.Values.ToList();
                foreach (var item in delList)
                {
                    if (item.ArbitrageTriggerTime > DateTime.Now.Date) continue;
                    CF_ArbitrageDataObj.ArbitrageDatas.Remove(item.SeriesNo);
                }
            }
            // Saves and refreshes after the lock is released. The refreshed view keeps the current
            // IsShowToday setting.
            CF_ArbitrageDataObj.Save();
            RefreshArbitrageData();
        }
        /// <summary>
        /// 导出单次Csv文件
        /// </summary>
        /// <param name="filePath"></param>
        private void DoOutputCsv(string filePath)
        {
            // Creates the target folder when it is missing, so FileStream can open the path.
            FileInfo fi = new FileInfo(filePath);
            if (!fi.Directory.Exists)
            {
                fi.Directory.Create();
            }

            // FileMode.Create replaces any existing file at the path. Encoding.UTF8 makes the
            // writer put a byte-order mark at the start of the file.
            var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            var strWriter = new StreamWriter(fs, Encoding.UTF8);
            // 开始写入
            var headStr = string.Format("{0},{1},{2},{3},{4},{5},{6},{7}", "识别时间", "策略名称", "序列号", "策略方向", "开平仓", "成交亏损", "触发亏损", "挂单亏损");
            strWriter.WriteLine(headStr);
            // Exports only the rows currently in ArbitrageShowData, so a today-only view gives a
            // today-only file.
            foreach (var item in ArbitrageShowData)
            {
                // The values are written in the same order as the header. None of the fields are
                // quoted, so commas inside a value would shift the columns.
                var info = string.Format("{0},{1},{2},{3},{4},{5},{6},{7}"
                    , item.CF_ArbitrageData.ArbitrageTriggerTime.ToString()
                    , item.CF_ArbitrageData.ArbitrageStrategyName
                    , item.CF_ArbitrageData.SeriesNo.ToString()
                    , item.CF_ArbitrageData.Direction.ToString()
                    , item.CF_ArbitrageData.ArbitrageDirection.ToString()
                    , item.CF_ArbitrageData.ArbitrageDealSpread
                    , item.CF_ArbitrageData.ArbitrageTriggerSpread
                    , item.CF_ArbitrageData.ArbitrageBeforeEntrustSpread);
                strWriter.WriteLine(info);
            }
            // Closing the writer flushes the buffered rows. The file stream is closed after it.
            strWriter.Close();
            fs.Close();
            ((CrossFutureArbitrage)Container).MessageBox.Show("数据写入成功");
        }
        /// <summary>
        /// 刷新套利数据，根据界面勾选，显示当天
        /// </summary>
        private void RefreshArbitrageData()
        {
            // Both branches clear the list and rebuild it from ArbitrageDatas. One keeps only
            // today's records, and the other keeps all of them.
            if (IsShowToday)
            {
                this.ArbitrageShowData.Clear();
                foreach (var item in CF_ArbitrageDataObj.ArbitrageDatas)
                {
                    // Compares local calendar days by formatting both times as yyyyMMdd strings. A
                    // record triggered at 23:59 yesterday gives yesterday's string, so it does not
                    // match.
                    if (item.Value.ArbitrageTriggerTime.ToString("yyyyMMdd") == DateTime.Now.ToString("yyyyMMdd"))
                    {
                        var temp = new CF_Info(item.Value);
                        this.ArbitrageShowData.Add(temp);
                    }
                }
            }
            else
            {
                this.ArbitrageShowData.Clear();
                foreach (var item in CF_ArbitrageDataObj.ArbitrageDatas)
                {
                    var temp = new CF_Info(item.Value);
                    this.ArbitrageShowData.Add(temp);
                }
            }
        }
        /// <summary>
        /// 加载全部套利数据，按触发时间倒序显示
        /// </summary>
        private void LoadArbitrageData()
        {
            // Wraps every stored record in a CF_Info for display.
            var list = new List<CF_Info>();
            foreach (var item in CF_ArbitrageDataObj.ArbitrageDatas)
            {
                var temp = new CF_Info(item.Value);
                list.Add(temp);
            }
            // Sorts by trigger time, latest first, and then sets a new collection instead of
            // clearing the old one.
            list = list.OrderByDescending(e => e.CF_ArbitrageData.ArbitrageTriggerTime).ToList();
            this.ArbitrageShowData = new ObservableCollection<CF_Info>(list);
        }
        #endregion

        /// <summary>
        /// 持仓拆分撤单回调函数
        /// </summary>
        /// <param name="info"></param>
        /// <param name="request"></param>
        public void RequestUpdate(WithdrawInfo info, QueryResponse request)
        {
            #region 获取数据

            // The entrust key built from the request becomes the lookup key in FutureKeyToSeriesNo
            // and the subscription key below. This method is the ResponseAction that SetContainer
            // attaches to unfinished withdraw infos.
            string key = request.GetEntrustKey();
            CF_DealTargetFutu target = null;
            CF_ArbitrageData data = null;

            foreach (var item in CF_ArbitrageDataObj.ArbitrageDatas)
            {
                var targetA = item.Value.FutureTargetA.Values.FirstOrDefault(e => e.WithdrawInfo == info);
                var targetB = item.Value.FutureTargetB.Values.FirstOrDefault(e => e.WithdrawInfo == info);

                if (targetA != null)
                {
                    target = targetA;
                    data = item.Value;
                    break;
                }
                else if (targetB != null)
                {
                    target = targetB;
                    data = item.Value;
                    break;
                }
                else
                {
                    continue;
                }
            }
            #endregion

            //添加对应的查询策略
            if (!orderManager.FutureKeyToSeriesNo.ContainsKey(key))
            {
                //添加到这个变量下的唯一key
                ArbitrageHelper.AddOrPeplace(orderManager.FutureKeyToSeriesNo, key, info.Key);
                // The mapping from key to series number registered just above is what lets later
                // responses with this key pass the filter in EnqueueFutureResponse and reach the
                // worker. The first element of the SeriesNoToStrategeID entry is used as the
                // strategy ID to find the monitor item. All of this runs only the first time a key
                // is seen.
                var id = orderManager.SeriesNoToStrategeID[info.Key];
                //在监控界面中出现，针对成交单
                var item = ((CrossFutureArbitrage)Container).CFAMonitorRegion.MonitorItems.FirstOrDefault(e => e.MonitorStrategy.StrategyID == id[0]);
                //添加到监控界面中
                if (item != null)
                {
                    // A matching monitor row subscribes to entrust updates for this contract key;
                    // when no monitor row matches, only this object subscribes.
                    DataCenter.SELLAFENContext.EntrustData.AddSubscriber(key, item, EntrustKeyType.Contract);
                }
                // Subscribes this object, so that responses for the key come back through
                // UpdateResponse.
                DataCenter.SELLAFENContext.EntrustData.AddSubscriber(key, this, EntrustKeyType.Contract);
            }
        }

        public List<WithdrawInfo> withdrawInfos
        {
            get;
            set;
        }


        /// <summary>
        /// 添加单条交易信息
        /// </summary>
        /// <param name="data"></param>
        public void AddData(CF_ArbitrageData data)
        {
            // Under the lock, an existing series number has its dictionary entry replaced. Only a
            // new record gets SetContainer and a new row at the top of the view, which matches the
            // newest-first order.
            lock (arbitrageDataLock)
            {
                if (this.CF_ArbitrageDataObj.ArbitrageDatas.ContainsKey(data.SeriesNo))
                {
                    //替换
                    this.CF_ArbitrageDataObj.ArbitrageDatas[data.SeriesNo] = data;
                }
                else
                {
                    data.SetContainer(Container);
                    this.CF_ArbitrageDataObj.ArbitrageDatas.Add(data.SeriesNo, data);
                    this.ArbitrageShowData.Insert(0, new CF_Info(data));
                }
            }
            // Saves the whole record store after each add, outside the lock.
            CF_ArbitrageDataObj.Save();
        }

        #region 聚合套利相关属性
        /// <summary>
        /// 选择策略
        /// </summary>
        public Strategy SelectedStrategy
        {
            // Unlike the other filter properties, this one has no JsonIgnore attribute.
            get { return GetValue(() => this.SelectedStrategy); }
            set { SetValue(() => this.SelectedStrategy, value); }
        }
        /// <summary>
        /// 策略列表
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<Strategy> StrategyList
        {
            get { return GetValue(() => this.StrategyList); }
            set { SetValue(() => this.StrategyList, value); }
        }
        /// <summary>
        /// 查询开始时间
        /// </summary>
        [JsonIgnore]
        public DateTime StartDate
        {
            get { return GetValue(() => this.StartDate); }
            set { SetValue(() => this.StartDate, value); }
        }

        /// <summary>
        /// 查询结束时间
        /// </summary>
        [JsonIgnore]
        public DateTime EndDate
        {
            get { return GetValue(() => this.EndDate); }
            set { SetValue(() => this.EndDate, value); }
        }
        /// <summary>
        /// 选择方向
        /// </summary>
        [JsonIgnore]
        public ArbitrageDirections SelectedDirection
        {
            get { return GetValue(() => this.SelectedDirection); }
            set { SetValue(() => this.SelectedDirection, value); }
        }
        /// <summary>
        /// 选择开平仓判定
        /// </summary>
        [JsonIgnore]
        public ArbitrageDirectionEnum SelectedOpenCloseDirection
        {
            get { return GetValue(() => this.SelectedOpenCloseDirection); }
            set { SetValue(() => this.SelectedOpenCloseDirection, value); }
        }
        /// <summary>
        /// Holds every arbitrage record keyed by series number. Save on it stores the records, and
        /// the view, the worker and the manual commands all read from it.
        /// </summary>
        public CF_ArbitrageDataDictObj CF_ArbitrageDataObj
        {
            get { return GetValue(() => this.CF_ArbitrageDataObj); }
            set { SetValue(() => this.CF_ArbitrageDataObj, value); }
        }
        /// <summary>
        /// 仅查看当天套利
        /// </summary>
        [JsonIgnore]
        public bool IsShowToday
        {
            get { return GetValue(() => this.IsShowToday); }
            set { SetValue(() => this.IsShowToday, value); }
        }

        /// <summary>
        /// 界面展示的套利数据
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<CF_Info> ArbitrageShowData
        {
            get { return GetValue(() => this.ArbitrageShowData); }
            set { SetValue(() => this.ArbitrageShowData, value); }
        }
        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        public CF_ArbitrageInfo()
        {
            // The queue and the event must exist before InitialThread starts the worker, which
            // uses both. The event starts unsignalled, so the worker blocks until the first
            // response is queued.
            this.queue = new ConcurrentQueue<FutureEntrustQueryResponse>();
            this.futu_Event = new AutoResetEvent(false);

            this.isInitialInfo = false;

            // Created here so that AddData can insert rows before DoLoad or LoadArbitrageData
            // replaces the collection.
            ArbitrageShowData = new ObservableCollection<CF_Info>();

            // The worker starts before any container is set. It stays idle in WaitOne until
            // EnqueueFutureResponse signals it.
            InitialThread();


        }
        /// <summary>
        /// 手动设置成撤单
        /// </summary>
        /// <param name="codeListA">期货A策略撤单代码</param>
        /// <param name="codeListB">期货B策略撤单代码</param>
        /// <param name="strategyID">策略ID</param>
        /// <param name="ArbitrageDirection">开平仓方向</param>
        public void ManualWithdrawRedeem(HashSet<string> codeListA, HashSet<string> codeListB, string strategyID, ArbitrageDirectionEnum ArbitrageDirection)
        {
            // Selects today's Normal records for the given strategy and open/close direction, and
            // applies the withdraw-redeem action to the contracts in codeListA on leg A and in
            // codeListB on leg B.
            var date = DateTime.Now.Date;
            var delInfo = CF_ArbitrageDataObj.ArbitrageDatas.Values.Where(a => a.ArbitrageTriggerTime.Date == date &&
                a.ArbitrageStrategyID == strategyID && a.ArbitrageDirection == ArbitrageDirection
                && a.ArbitrageTradeCategories == ArbitrageTradeCategoriesEnum.Normal).ToList();
            foreach (var item in delInfo)
            {
                ManualSingleWithdrawRedeem(codeListA, item.FutureTargetA, item.SeriesNo);

                ManualSingleWithdrawRedeem(codeListB, item.FutureTargetB, item.SeriesNo);

            }
        }

        /// <summary>
        /// 手动撤单（单行）
        /// * 通过滑动条方向判断应该按照哪个合约
        /// </summary>
        /// <param name="codeListA"></param>
        /// <param name="codeListB"></param>
        /// <param name="strategyID"></param>
        /// <param name="direction"></param>
        public void ManualItemWithdrawRedeem(HashSet<string> codeListA, HashSet<string> codeListB, string strategyID, ArbitrageDirections direction)
        {
            // Runs on a new thread and returns at once. It filters LimitLoss records by their
            // ArbitrageDirections value rather than by open/close direction.
            Thread th = new Thread(() =>
            {
                var date = DateTime.Now.Date;
                var delInfo = CF_ArbitrageDataObj.ArbitrageDatas.Values.Where(a => a.ArbitrageTriggerTime.Date == date &&
                a.ArbitrageStrategyID == strategyID && a.Direction == direction
                && a.ArbitrageTradeCategories == ArbitrageTradeCategoriesEnum.LimitLoss).ToList();
                foreach (var item in delInfo)
                {
                    ManualSingleWithdrawRedeem(codeListA, item.FutureTargetA, item.SeriesNo);
                    ManualSingleWithdrawRedeem(codeListB, item.FutureTargetB, item.SeriesNo);
                }
            });

            th.Start();

        }
        /// <summary>
        /// 手动成交单处理，hold单
        /// </summary>
        /// <param name="codeList"></param>
        /// <param name="dictList"></param>
        /// <param name="seriesNo"></param>
        /// <param name="strategyID"></param>
        private void ManualWithdrawRedeem(HashSet<string> codeList, Dictionary<string, CF_DealTargetFutu> dictList, string seriesNo, string strategyID)
        {
            // Calls ManualRedeem for each target whose contract is in codeList. Targets without a
            // withdraw info are skipped.
            foreach (var target in dictList.Values)
            {
                if (codeList.Contains(target.FutuContract))
                {
                    if (target.WithdrawInfo != null)
                        DataCenter.SELLAFENContext.WithdrawManager.ManualRedeem(target.WithdrawInfo);
                }
            }
        }
        /// <summary>
        /// 手动设置成撤单
        /// </summary>
        /// <param name="codeListA">期货A策略撤单代码</param>
        /// <param name="codeListB">期货B策略撤单代码</param>
        /// <param name="strategyID">策略ID</param>
        /// <param name="ArbitrageDirection">开平仓方向</param>
        public void ManualRedeem(HashSet<string> codeListA, HashSet<string> codeListB, string strategyID, ArbitrageDirectionEnum ArbitrageDirection)
        {
            // Uses the same record selection as ManualWithdrawRedeem, but calls the plain redeem
            // action on both legs.
            var date = DateTime.Now.Date;
            var delInfo = CF_ArbitrageDataObj.ArbitrageDatas.Values.Where(a => a.ArbitrageTriggerTime.Date == date &&
                a.ArbitrageStrategyID == strategyID && a.ArbitrageDirection == ArbitrageDirection
                && a.ArbitrageTradeCategories == ArbitrageTradeCategoriesEnum.Normal).ToList();
            foreach (var item in delInfo)
            {
                ManualWithdrawRedeem(codeListA, item.FutureTargetA, item.SeriesNo, item.ArbitrageStrategyID);

                ManualWithdrawRedeem(codeListB, item.FutureTargetB, item.SeriesNo, item.ArbitrageStrategyID);

            }
        }

        /// <summary>
        /// 单个合约手动撤单处理
        /// </summary>
        /// <param name="codeList"></param>
        /// <param name="dictList"></param>
        /// <param name="seriesNo"></param>
        private void ManualSingleWithdrawRedeem(HashSet<string> codeList, Dictionary<string, CF_DealTargetFutu> dictList, string seriesNo)
        {
            // Calls ManualWithdrawRedeem for each target whose contract is in codeList and which
            // has a withdraw info.
            foreach (var target in dictList.Values)
            {
                if (codeList.Contains(target.FutuContract))
                {
                    if (target.WithdrawInfo != null)
                        DataCenter.SELLAFENContext.WithdrawManager.ManualWithdrawRedeem(target.WithdrawInfo);
                }
            }
        }
        /// <summary>
        /// 手动撤单
        /// </summary>
        /// <param name="codeListA">期货A策略撤单代码</param>
        /// <param name="codeListB">期货B策略撤单代码</param>
        /// <param name="strategyID">策略ID</param>
        /// <param name="ArbitrageDirection">开平仓方向</param>
        public void ManualWithdraw(HashSet<string> codeListA, HashSet<string> codeListB, string strategyID, ArbitrageDirectionEnum ArbitrageDirection)
        {
            // Uses the same today, strategy, direction and Normal filter as the methods above, but
            // performs a plain withdraw on the listed contracts.
            var date = DateTime.Now.Date;
            var delInfo = CF_ArbitrageDataObj.ArbitrageDatas.Values.Where(a => a.ArbitrageTriggerTime.Date == date &&
                a.ArbitrageStrategyID == strategyID && a.ArbitrageDirection == ArbitrageDirection
                && a.ArbitrageTradeCategories == ArbitrageTradeCategoriesEnum.Normal).ToList();
            foreach (var item in delInfo)
            {
                ManualWithdraw(codeListA, item.FutureTargetA, item.SeriesNo);

                ManualWithdraw(codeListB, item.FutureTargetB, item.SeriesNo);

            }
        }
        /// <summary>
        /// 手动单行撤单处理
        /// </summary>
        /// <param name="codeList"></param>
        /// <param name="dictList"></param>
        /// <param name="seriesNo"></param>
        private void ManualWithdraw(HashSet<string> codeList, Dictionary<string, CF_DealTargetFutu> dictList, string seriesNo)
        {
            // Calls ManualWithdraw for each target whose contract is in codeList and which has a
            // withdraw info.
            foreach (var target in dictList.Values)
            {
                if (codeList.Contains(target.FutuContract))
                {
                    if (target.WithdrawInfo != null)
                        DataCenter.SELLAFENContext.WithdrawManager.ManualWithdraw(target.WithdrawInfo);
                }
            }
        }

        #region 期货回报处理接口
        /// <summary>
        /// 单个处理期货回报
        /// </summary>
        /// <param name="response"></param>
        public void UpdateResponse(QueryResponse response)
        {
            // The argument must be a FutureEntrustQueryResponse. The cast runs before the try
            // block in EnqueueFutureResponse.
            EnqueueFutureResponse((FutureEntrustQueryResponse)response);
        }
        /// <summary>
        /// 将需要处理的期货回报加入闭锁队列
        /// </summary>
        /// <param name="response"></param>
        private void EnqueueFutureResponse(FutureEntrustQueryResponse response)
        {
            try
            {
                // The futures key decides whether the response belongs to a tracked arbitrage
                // order. Every response is logged, but only keys registered in FutureKeyToSeriesNo
                // are queued.
                var temp111 = ArbitrageHelper.GetFutureKey(response);
                SELLAFENUserContext.Logger.LogDebug("收到期货回报 " + DateTime.Now.ToString("HH:mm:ss.fff") + " ：" + JsonConvert.SerializeObject(response) + "", null);
                var isNeed = orderManager.FutureKeyToSeriesNo.ContainsKey(temp111);
                if (isNeed)
                {
                    if (response != null)
                    {
                        // A clone of the response is queued instead of the object that was
                        // received.
                        var tempEntrust = response.Clone();
                        queue.Enqueue(tempEntrust);
                        // Wakes the worker. Several Set calls made before it waits merge into one
                        // signal, but the worker drains the whole queue before it waits again, so
                        // no queued response is left behind.
                        futu_Event.Set();
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are only logged, and the response is dropped.
                var log = HsLogger.Instance;
                System.Diagnostics.Debug.WriteLine("添加闭锁回报队列错误\n" + e.ToString());
                log.LogDebug(e.ToString(), null);
                log.LogDebug("持仓拆分错误+添加到闭锁队列出错： " + ArbitrageHelper.GetFutureKey(response) + "|" + response.ContractCode, null);
            }


        }
        /// <summary>
        /// 初始化时多个查询完成
        /// </summary>
        /// <param name="response"></param>
        private void UpdateResponse(FutureEntrustQueryResponse response) => UpdateResponse((QueryResponse)response);

        #endregion

        /// <summary>
        /// 设置容器的一些初始化信息
        /// </summary>
        /// <param name="container"></param>
        public override void SetContainer(IContainer container)
        {
            // Must run before responses can be queued, because EnqueueFutureResponse reads
            // orderManager, which is assigned here.
            base.SetContainer(container);
            this.orderManager = ((CrossFutureArbitrage)container).OrderManagerRegion;
            foreach (var item in CF_ArbitrageDataObj.ArbitrageDatas)
            {
                // Only today's records are rearmed. Each unfinished withdraw info gets
                // RequestUpdate as its callback and is handed back to the withdraw manager.
                if (item.Value.ArbitrageTriggerTime < DateTime.Now.Date) continue;
                foreach (var target in item.Value.FutureTargetA)
                {
                    if (target.Value.WithdrawInfo != null)
                    {
                        if (!target.Value.WithdrawInfo.IsFinish)
                        {
                            target.Value.WithdrawInfo.ResponseAction = RequestUpdate;
                            SELLAFEN.DataCenter.SELLAFENContext.WithdrawManager.AddWithdraw(target.Value.WithdrawInfo);
                        }
                    }
                }

                foreach (var target in item.Value.FutureTargetB)
                {
                    if (target.Value.WithdrawInfo != null)
                    {
                        if (!target.Value.WithdrawInfo.IsFinish)
                        {
                            target.Value.WithdrawInfo.ResponseAction = RequestUpdate;
                            SELLAFEN.DataCenter.SELLAFENContext.WithdrawManager.AddWithdraw(target.Value.WithdrawInfo);
                        }
                    }
                }
            }
            //加载成功时
            var allentrusts = SELLAFEN.DataCenter.SELLAFENContext.EntrustData.GetFutuEntrusts(((QCControl)container).GetAccount(OptionGroupAccountType.FutuSub));
            // Replays every existing futures entrust of the FutuSub account through the same
            // queueing path as live responses. A null list is skipped.
            allentrusts?.ForEach(e => UpdateResponse(e));

            // TradeAdapter is needed for the price snapshots in SingleRepair.
            this.TradeAdapter = ((CrossFutureArbitrage)container).CF_TradeAdapter;

            // DoLoad runs last, so that the first full load sees the records this method has just
            // prepared.
            DoLoad();
        }
        /// <summary>
        /// 期货返回处理
        /// </summary>
        private void InitialThread()
        {
            // Single consumer of the queue. It handles one response per pass and waits on the
            // event only when the queue is empty.
            System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
            {

                // This loop never ends. Any exception is logged and skipped, so one bad response
                // does not stop later responses from being processed.
                while (true)
                {
                    try
                    {
                        // This object is overwritten by TryDequeue.
                        FutureEntrustQueryResponse tempEntrust = new FutureEntrustQueryResponse();
                        var ok = queue.TryDequeue(out tempEntrust);
                        if (ok)
                        {
                            // The key is checked again when the response is handled, and its
                            // mapped series number selects the owning record.
                            var key = ArbitrageHelper.GetFutureKey(tempEntrust);
                            if (orderManager.FutureKeyToSeriesNo.ContainsKey(key))
                            {
                                //获取的TargetA/TargetB是引用，下面对引用进行更新，则会更新到外面
                                var a = CF_ArbitrageDataObj.ArbitrageDatas[orderManager.FutureKeyToSeriesNo[key]];
                                //一个合约对应一个回报信息
                                string respKey = tempEntrust.ContractCode.ToUpper() + tempEntrust.EntrustBS.ToString();
                                // The leg key is the upper-case contract code followed by the name
                                // of the buy/sell side, for example ab01 bought gives
                                // AB01EntrustBuy. Leg A is checked first, so a key found in both
                                // legs goes to A.
                                if (a.FutureTargetA.ContainsKey(respKey))
                                {
                                    // Each entrust key keeps one entry per leg. A repeated
                                    // response replaces the stored one, and a new key adds an
                                    // entry tagged with the record's trade category.
                                    if (a.FutureTargetA[respKey].Responses.ContainsKey(key))
                                    {
                                        a.FutureTargetA[respKey].Responses[key].response = tempEntrust;
                                    }
                                    else
                                    {
                                        var info = new CF_FutureEntrustInfo
                                        {
                                            OrderType = a.ArbitrageTradeCategories,
                                            response = tempEntrust
                                        };
                                        a.FutureTargetA[respKey].Responses.Add(key, info);
                                    }
                                    // Recomputes the leg from its stored responses before the
                                    // record-level Update below.
                                    a.FutureTargetA[respKey].Update();
                                }
                                else if (a.FutureTargetB.ContainsKey(respKey))
                                {
                                    if (a.FutureTargetB[respKey].Responses.ContainsKey(key))
                                    {
                                        a.FutureTargetB[respKey].Responses[key].response = tempEntrust;
                                    }
                                    else
                                    {
                                        var info = new CF_FutureEntrustInfo
                                        {
                                            OrderType = a.ArbitrageTradeCategories,
                                            response = tempEntrust
                                        };
                                        a.FutureTargetB[respKey].Responses.Add(key, info);
                                    }
                                    a.FutureTargetB[respKey].Update();
                                }
                                else
                                {
                                    Debug.WriteLine("该合约不属于A和B合约");
                                }

                                // When the record's state becomes None, the code sums OrderNum and
                                // takes the unweighted average deal spread over all of the
                                // strategy's records in that state. For example, OrderNum 2 and 3
                                // with spreads 1.0 and 2.0 give a total of 5 and an average of
                                // 1.5.
                                a.Update();

                                if (a.ArbitrageState == ArbitrageStatusEnum.None)
                                {
                                    List<CF_ArbitrageData> data;
                                    lock (arbitrageDataLock)
                                    {
                                        data = this.CF_ArbitrageDataObj.ArbitrageDatas.Values.Where(b => b.ArbitrageStrategyID == a.ArbitrageStrategyID && b.ArbitrageState == ArbitrageStatusEnum.None).ToList();
                                    }

                                    var Total_Num = data.Sum(c => c.OrderNum);
                                    var Avg_dealSpread = data.Average(c => c.ArbitrageDealSpread);

                                    // Invoke runs the monitor update on the UI thread and blocks
                                    // the worker until it finishes.
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        ((CrossFutureArbitrage)this.Container).CFAMonitorRegion.SetDealInfo(
                                            a.ArbitrageStrategyID, Total_Num, Avg_dealSpread);
                                    });
                                }

                            }
                        }
                        else
                        {
                            // Blocks until the next Set, so an empty queue is not polled.
                            futu_Event.WaitOne();
                        }
                    }
                    catch (Exception ex)
                    {
                        //下单里面容错处理不当
                        HsLogger.Instance.LogDebug("期货回报处理出错：" + ex.ToString(), null);
                    }
                }
            });
            task.Start();
        }

        #region 回补、再平衡相关


        /// <summary>
        /// 执行回补持仓信息单个
        /// </summary>
        /// <param name="target">期货合约</param>
        /// <param name="key">Key ID</param>
        /// <param name="seriesNo"></param>
        /// <param name="strategyID"></param>
        private void SingleRepair(CF_DealTargetFutu target, string key, string seriesNo, string strategyID)
        {
            // Marks the response as redeemed and no longer in need of redeeming. This happens
            // before the price is looked up and whether or not a new order is placed.
            var temp = target.Responses[key];
            //赋空值
            temp.IsReedemed = true;
            temp.IsNeedReedem = false;
            QueryResponse response = temp.response;
            // Reads a snapshot for the upper-case contract and picks the price given by the
            // target's handicap setting.
            var PriceResult = TradeAdapter.GetSnapshot(target.FutuContract.ToUpper(), target.Market);
            var price = ArbitrageHelper.Futu_GetPrice(PriceResult, target.Handicap);

            //挂单价格浮动修改
            if (response.EntrustBS == EntrustBS.EntrustBuy)
            {
                // Buying moves the price up by HandicapOffset ticks and selling moves it down. For
                // example, price 100.0, offset 2 and tick 0.2 give 100.4 for a buy and 99.6 for a
                // sell.
                price = price + target.HandicapOffset * target.PriceTick;
            }
            else
            {
                price = price - target.HandicapOffset * target.PriceTick;
            }

            // Clamps the price to the snapshot's limit prices. With UpPrice 100.2, the buy price
            // of 100.4 becomes 100.2.
            price = Math.Min((double)PriceResult.UpPrice, price);
            price = Math.Max((double)PriceResult.DownPrice, price);

            // Only the unfilled part is sent again. For example, 10 entrusted with 4 filled gives
            // a new request for 6; a fully filled order sends nothing.
            if (response.EntrustAmount - response.BusinessAmount > 0)
            {
                var request = new FutureEntrustRequest();
                request.ContractCode = target.FutuContract;
                request.ExchangeType = target.Market;
                request.EntrustAmount = response.EntrustAmount - response.BusinessAmount;
                request.EntrustPrice = price;
                request.EntrustBS = response.EntrustBS;
                request.FuturesDirection = temp.response.FuturesDirection;

                // The order is placed on the UI thread, and the redeemed entry is passed along
                // with it.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    //往下单模型中传入持仓拆分的下单请求
                    this.orderManager.SingleEntrust(request, seriesNo, strategyID, temp);
                });
            }
        }
        /// <summary>
        /// 创建撤单管理
        /// </summary>
        /// <param name="seriesNo"></param>
        /// <param name="strategyID"></param>
        /// <param name="response"></param>
        /// <param name="request"></param>
        public void CreateWithdrawInfo(string seriesNo, string strategyID, FutureEntrustResponse response,
            FutureEntrustRequest request)
        {
            // Finds the record by series number, then finds the leg by the same contract-and-side
            // key that the response worker uses, checking A before B.
            var data = CF_ArbitrageDataObj.ArbitrageDatas[seriesNo];
            CF_DealTargetFutu target = null;

            var key = request.ContractCode.ToUpper() + request.EntrustBS.ToString();
            if (data.FutureTargetA.ContainsKey(key))
            {
                target = data.FutureTargetA[key];
            }
            else if (data.FutureTargetB.ContainsKey(key))
            {
                target = data.FutureTargetB[key];
            }
            else
            {
                // When the contract belongs to neither leg, a warning is logged and no withdraw
                // info is created.
                SELLAFENUserContext.Logger.LogWarn("该合约不属于A和B合约", null);
                return; //不考虑该合约不属于A和B的情况
            }

            if (target != null)
            {
                // The record builds the withdraw info. This object is passed to it as the handler
                // for later responses.
                data.CreateWithdrawInfo(response, request, target, this);
            }
        }
        #endregion
    }
}
