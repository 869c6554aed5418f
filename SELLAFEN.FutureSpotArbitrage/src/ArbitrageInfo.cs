/*
 * Keeps the store of arbitrage records and the rows shown for them, and applies order feedback to
 * those records. ArbitrageDataObj.ArbitrageDatas maps each record's batch number to its
 * ArbitrageData, and ArbitrageShowData wraps records in Info rows for display. The display list is
 * rebuilt from the store on first load, on the today filter and after clearing. Stock and future
 * query responses arrive on the caller's thread, are pushed onto QueryResponseQueue and signalled
 * through ThreadEvent. A worker thread started in the constructor drains that queue, files each
 * response under its record's targets and calls Update on the record, and OnClosed stops that
 * worker.
 */
using SELLAFEN.Common;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using SELLAFEN;
using System.Diagnostics;
using SELLAFEN.Themes;
using SELLAFEN.FutureSpotArbitrage.Themes;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 委托详情
    /// </summary>
    public class ArbitrageInfo : Region, IContainer
    {
        /// <summary>
        /// 查询反馈数据队列
        /// </summary>
        private ConcurrentQueue<Object> QueryResponseQueue = new ConcurrentQueue<object>();

        /// <summary>
        /// 线程事件
        /// </summary>
        private AutoResetEvent ThreadEvent = new AutoResetEvent(false);
        
        /// <summary>
        /// 是否初始化
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        [JsonIgnore]
        private bool IsInitOtherParam
        {
            // OnLoaded sets this to true after its first run, so later load events do not reset
            // the user's filters or rebuild the rows.
            get;
            set;
        }

        /// <summary>
        /// 取消token
        /// </summary>
        private CancellationTokenSource CancelToken = new CancellationTokenSource();

        /// <summary>
        /// 清除窗口内容
        /// </summary>
        [JsonIgnore]
        public ICommand InfoClearCommand
        {
            // Each access builds a new RelayCommand, and its action reads the display list as it
            // is when the command runs.
            get
            {
                return new RelayCommand(() =>
                {
                    // Deletes from the store every record currently shown. With the today filter
                    // on, only today's records go; with it off, every shown record goes. Keys are
                    // StockBatchNo, the same key AddData stores under.
                    foreach (var value in ArbitrageShowData)
                    {
                        ArbitrageDataObj.ArbitrageDatas.Remove(value.ArbitrageData.StockBatchNo);
                    }
                    // The removal is persisted before the rows are rebuilt, so the saved store and
                    // the refreshed view agree.
                    ArbitrageDataObj.Save();
                    ShowTodayCommand.Execute(null); //清除后需要再更新，否则内存数据和显示不一致
                });
            }
        }

        /// <summary>
        /// 导出文件
        /// </summary>
        [JsonIgnore]
        public ICommand InfoExportCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The dialog offers only the CSV filter. Export runs only when ShowDialog
                    // returns true, so cancelling writes nothing.
                    var dlg = new SaveFileDialog();
                    dlg.Filter = "CSV文件(*.csv)|*.csv";
                    if (dlg.ShowDialog() == true)
                    {
                        string filename = dlg.FileName;
                        Export(filename);
                    }
                });

            }
        }

        /// <summary>
        /// 导出显示数据到文件
        /// </summary>
        private void Export(string fileName)
        {
            // A missing target folder is created first, because FileStream cannot open a file in a
            // directory that does not exist.
            FileInfo fileInfo = new FileInfo(fileName);
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }
            // FileMode.Create overwrites any existing file of that name rather than appending to
            // it.
            FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            // Encoding.UTF8 writes a byte-order mark at the start of the file, ahead of the
            // Chinese header text.
            StreamWriter writer = new StreamWriter(stream, Encoding.UTF8);
            // The header has 19 columns whose order must match the 19 arguments of the row format
            // below. Adding or moving a column means changing both format strings and both
            // argument lists together.
            string header = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17},{18}",
                "交易编号", "套利方向", "参考基差", "成交基差", "停牌点数", "期货成交", "现货成交", "委托前基差", "委托前盘口", "交易类别",
                "状态", "委托数量", "成交数量", "委托后基差", "委托后盘口", "涨停股票", "跌停股票", "停牌股票", "模版名称");
            writer.WriteLine(header);
            // Exports the display list, not the whole store, so the file follows the current today
            // filter. Enums are written by their names, and values are written without quoting.
            foreach (Info value in ArbitrageShowData)
            {
                string line = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17},{18}",
                    value.ArbitrageData.ArbitrageTransactionID.ToString(),
                    value.ArbitrageData.ArbitrageDirection.ToString(),
                    value.ArbitrageData.ArbitrageReferenceBasis,
                    value.ArbitrageData.ArbitrageDealBasis,
                    value.ArbitrageData.ArbitrageSuspendedPoint,
                    value.ArbitrageData.ArbitrageFutureDeal,
                    value.ArbitrageData.ArbitrageSpotDeal,
                    value.ArbitrageData.ArbitrageBeforeEntrustBasis,
                    value.ArbitrageData.ArbitrageBeforeEntrustHandicap,
                    value.ArbitrageData.ArbitrageTradeCategories.ToString(),
                    value.ArbitrageData.ArbitrageState.ToString(),
                    value.ArbitrageData.ArbitrageEntrustNumber,
                    value.ArbitrageData.ArbitrageDealNumber,
                    value.ArbitrageData.ArbitrageAfterEntrustBasis,
                    value.ArbitrageData.ArbitrageAfterEntrustHandicap,
                    value.ArbitrageData.ArbitrageLimitUpStockNumber,
                    value.ArbitrageData.ArbitrageLimitDownStockNumber,
                    value.ArbitrageData.ArbitrageSuspendedStockNumber,
                    value.ArbitrageData.ArbitrageTemplateName);
                writer.WriteLine(line);
            }
            // Closing the writer flushes its buffered text into the stream before the stream
            // itself is closed.
            writer.Close();
            stream.Close();
            (Container as FutureSpotArbitrage).MessageBox.Show("导出成功", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// 显示今天
        /// </summary>
        [JsonIgnore]
        public ICommand ShowTodayCommand
        {
            get
            {
                // Rebuilds ArbitrageShowData from the store under the current IsShowToday value.
                // It runs when the filter is toggled and after clearing.
                return new RelayCommand(() => {
                    // Today's records are matched by comparing dates formatted as yyyyMMdd, so the
                    // time of day is ignored. A record triggered at 14:59 today matches; the same
                    // time yesterday does not.
                    if(IsShowToday)
                    {
                        ArbitrageShowData.Clear();
                        // Rows are added in the store's enumeration order with no sort, unlike
                        // AnaylsisArbitrage, which orders them by batch number descending.
                        foreach (var value in ArbitrageDataObj.ArbitrageDatas)
                        {
                            if(value.Value.ArbitrageTriggerTime.ToString("yyyyMMdd")==System.DateTime.Now.ToString("yyyyMMdd"))
                            {
                                Info info = new Info(value.Value);
                                ArbitrageShowData.Add(info);
                            }
                        }
                    }
                    else
                    {
                        ArbitrageShowData.Clear();
                        foreach (var value in ArbitrageDataObj.ArbitrageDatas)
                        {
                            Info info = new Info(value.Value);
                            ArbitrageShowData.Add(info);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 汇总
        /// </summary>
        [JsonIgnore]
        public ICommand AggregateInfoCommand
        {
            get
            {
                return new RelayCommand(()=>
                {
                    // Opens no window when nothing is shown, so CalculateSummary never sees an
                    // empty list from this path.
                    if (ArbitrageShowData==null || ArbitrageShowData.Count == 0)
                    {
                        return;
                    }
                    ObservableCollection<ArbitrageData> summaryItemsSource = new ObservableCollection<ArbitrageData>();
                    // Rounds four fields to two decimals on each row's ArbitrageData before
                    // passing it to the summary. For example, 12.3456 becomes 12.35.
                    foreach (Info a in ArbitrageShowData)
                    {
                        //只计算soure
                        a.ArbitrageData.ArbitrageReferenceBasis = Math.Round(a.ArbitrageData.ArbitrageReferenceBasis, 2);
                        a.ArbitrageData.ArbitrageDealBasis = Math.Round(a.ArbitrageData.ArbitrageDealBasis, 2);
                        a.ArbitrageData.ArbitrageBeforeEntrustHandicap = Math.Round(a.ArbitrageData.ArbitrageBeforeEntrustHandicap, 2);
                        a.ArbitrageData.ArbitrageAfterEntrustHandicap = Math.Round(a.ArbitrageData.ArbitrageAfterEntrustHandicap, 2);
                        summaryItemsSource.Add(a.ArbitrageData);
                    }

                    Debug.WriteLine(summaryItemsSource.Count.ToString());

                    // The ExpandoObject carries the window settings to WindowHelper.GetWindow. The
                    // 统计字段 entry is added through the dictionary interface because it is not a C#
                    // member name.
                    dynamic setting = new ExpandoObject();
                    setting.ResizeMode = ResizeMode.NoResize;
                    setting.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    setting.Title = "打印输出";
                    ((IDictionary<string, object>)setting)["统计字段"] = "统计汇总";


                    // The container is expected to be a QCControl, since its WindowType and Owner
                    // decide the window that is opened.
                    var containerSet = Container as QCControl;
                    Summary<ArbitrageData> subRegion = new Summary<ArbitrageData>() { OriginalDataSource = summaryItemsSource};
                    // Set before the window is built, so the summary grid picks up the aggregation
                    // template.
                    ThemeKeys.DatagridTemplateKey = FutureSpotThemeKeys.AggregationTemplateKey;
                    // CalculateSummary is attached as the StartSummary handler and supplies the
                    // DataView the summary shows. The handler and the container are set before
                    // GetWindow opens the region.
                    subRegion.StartSummary += CalculateSummary;
                    subRegion.SetContainer(containerSet);
                    dynamic window0 = WindowHelper.GetWindow(containerSet.WindowType, subRegion, ThemeKeys.SummaryRegionTemplateKey, setting, containerSet.Owner);

                    if (window0 == true)
                    {
                        Console.WriteLine("Test-CalculateSummary(,)");
                    }
                });
            }
        }

        /// <summary>
        /// 统计计算
        /// </summary>
        private System.Data.DataView CalculateSummary(IList<ArbitrageData> dataList)
        {
            // A null or empty list yields a null view instead of a table of zero rows.
            if (dataList == null || dataList.Count == 0) return null;

            //创建数据表来支持
            var dataTable = new DataTable();
            // Both columns are strings; the numeric results assigned below are converted to text
            // by the DataTable.
            dataTable.Columns.Add(new DataColumn("统计字段", Type.GetType("System.String")));
            dataTable.Columns.Add(new DataColumn("统计结果", Type.GetType("System.String")));

            DataRow dataRow ;
            //方向
            dataRow = dataTable.NewRow();
            dataRow["统计字段"] = "是否正套:";
            // Direction is judged from the first record only, so a mixed list reports whatever its
            // first entry is.
            dataRow["统计结果"] = dataList.First().ArbitrageDirection == ArbitrageDirectionEnum.PositiveSimulationSpot ? "是" : "否";
            dataTable.Rows.Add(dataRow);

            //总均价
            dataRow = dataTable.NewRow();
            dataRow["统计字段"] = "总均价:";
            // The overall average uses ArbitrageBeforeEntrustBasis across all records, including
            // any of neither direction. The per-direction averages below use
            // ArbitrageReferenceBasis instead. For example, before-entrust bases 12, 18 and 6 give
            // 12.
            dataRow["统计结果"] = Math.Round(dataList.Sum(x => x.ArbitrageBeforeEntrustBasis) / dataList.Count, 2);
            dataTable.Rows.Add(dataRow);

            //正套均价;正套笔数
            IEnumerable<ArbitrageData> positive = dataList.Where(d => d.ArbitrageDirection == ArbitrageDirectionEnum.PositiveSimulationSpot);
            // positive is a deferred query that is re-evaluated by each Count and Sum call. Two
            // positive records with reference bases 10 and 20 give an average of 15 and a count of
            // 2.
            if (positive.Count() != 0)
            {
                dataRow = dataTable.NewRow();
                dataRow["统计字段"] = "正套均价:";
                dataRow["统计结果"] = Math.Round(positive.Sum(x => x.ArbitrageReferenceBasis) / positive.Count(), 2);
                dataTable.Rows.Add(dataRow);

                dataRow = dataTable.NewRow();
                dataRow["统计字段"] = "正套笔数:";
                dataRow["统计结果"] = positive.Count();
                dataTable.Rows.Add(dataRow);
            }
            else
            {
                // With no positive records both rows are still written as 0, so a non-empty list
                // always yields six rows in the same order.
                dataRow = dataTable.NewRow();
                dataRow["统计字段"] = "正套均价:";
                dataRow["统计结果"] = 0;
                dataTable.Rows.Add(dataRow);

                dataRow = dataTable.NewRow();
                dataRow["统计字段"] = "正套笔数:";
                dataRow["统计结果"] = 0;
                dataTable.Rows.Add(dataRow);
            }

            //反套均价;反套笔数
            IEnumerable<ArbitrageData> negative = dataList.Where(d => d.ArbitrageDirection == ArbitrageDirectionEnum.NegativeSimulationSpot);
            // Mirrors the positive branch. A single negative record with reference basis 5 gives
            // an average of 5 and a count of 1; none gives two zero rows.
            if (negative.Count() != 0)
            {
                dataRow = dataTable.NewRow();
                dataRow["统计字段"] = "反套均价:";
                dataRow["统计结果"] = Math.Round(negative.Sum(x => x.ArbitrageReferenceBasis) / negative.Count(), 2);
                dataTable.Rows.Add(dataRow);

                dataRow = dataTable.NewRow();
                dataRow["统计字段"] = "反套笔数:";
                dataRow["统计结果"] = negative.Count();
                dataTable.Rows.Add(dataRow);
            }
            else
            {
                dataRow = dataTable.NewRow();
                dataRow["统计字段"] = "反套均价:";
                dataRow["统计结果"] = 0;
                dataTable.Rows.Add(dataRow);

                dataRow = dataTable.NewRow();
                dataRow["统计字段"] = "反套笔数:";
                dataRow["统计结果"] = 0;
                dataTable.Rows.Add(dataRow);
            }

            // The table's DefaultView is handed back to the summary region as its display source.
            return dataTable.DefaultView;
        }

        /// <summary>
        /// 加入查询反馈数据
        /// </summary>
        public void TryEnqueue(object response)
        {
            // Set comes after Enqueue so a waiting worker wakes to handle this item.
            QueryResponseQueue.Enqueue(response);
            ThreadEvent.Set();
        }
        
        /// <summary>
        /// 添加数据
        /// </summary>
        public void AddData(ArbitrageData data)
        {
            // An existing batch number replaces the stored record, but the display keeps the Info
            // row built from the earlier one.
            if (ArbitrageDataObj.ArbitrageDatas.ContainsKey(data.StockBatchNo))
            {
                ArbitrageDataObj.ArbitrageDatas[data.StockBatchNo] = data;
            }
            else
            {
                // A new batch is inserted at index 0, so the newest record sits on top, matching
                // the descending order used by AnaylsisArbitrage.
                ArbitrageDataObj.ArbitrageDatas.Add(data.StockBatchNo, data);
                ArbitrageShowData.Insert(0, new Info(data));
            }
            // The record gets this region's container whether it was new or a replacement.
            data.SetContainer(Container);

            // The store is saved after every add, so each incoming record is persisted at once.
            ArbitrageDataObj.Save();
        }

        #region AttributionProperty

        /// <summary>
        /// 窗口事件之 - 加载完成
        /// </summary>
        public void OnLoaded()
        {
            // Runs only on the first load. The defaults below and the initial fill happen once per
            // instance.
            if (IsInitOtherParam == false)
            {
                SelectedDirection = ArbitrageDirections.All;
                SelectedOpenCloseDirection = ArbitrageDirectionEnum.PositiveSimulationSpot;
                // The default range covers today from 09:30 to 15:00 local time.
                StartDate = DateTime.Now.Date.AddHours(9).AddMinutes(30);
                EndDate = DateTime.Now.Date.AddHours(15);
                // Takes the template collection held by the container's settings, which requires
                // the container to be a FutureSpotArbitrage.
                TemplateList = (Container as FutureSpotArbitrage).FutureSpotSetting.TemplateSet.TemplateList;
                // The first template is selected only when the list is not empty; otherwise
                // SelectedTemplate is left unset.
                if (TemplateList.Count > 0)
                {
                    SelectedTemplate = TemplateList[0];
                }
                IsShowToday = false;
                IsInitOtherParam = true;
                // First fill of the display list from the stored records.
                AnaylsisArbitrage();
            }
        }

        /// <summary>
        /// 下拉所选择的状态
        /// </summary>
        [JsonIgnore]
        public DetailTemplateSetting SelectedTemplate
        {
            get { return GetValue(() => SelectedTemplate); }
            set { SetValue(() => SelectedTemplate, value); }
        }


        /// <summary>
        /// 所选择的方向
        /// </summary>
        [JsonIgnore]
        public ArbitrageDirections SelectedDirection
        {
            get { return GetValue(() => SelectedDirection); }
            set { SetValue(() => SelectedDirection, value); }
        }
        /// <summary>
        /// 所选择的正反向类型
        /// </summary>
        [JsonIgnore]
        public ArbitrageDirectionEnum SelectedOpenCloseDirection
        {
            get { return GetValue(() => SelectedOpenCloseDirection); }
            set { SetValue(() => SelectedOpenCloseDirection, value); }
        }

        /// <summary>
        /// 模版类型
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<DetailTemplateSetting> TemplateList
        {
            get { return GetValue(() => TemplateList); }
            set { SetValue(() => TemplateList, value); }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        [JsonIgnore]
        public DateTime StartDate
        {
            get { return GetValue(() => StartDate); }
            set { SetValue(() => StartDate, value); }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        [JsonIgnore]
        public DateTime EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }

        /// <summary>
        /// 所有的套利数据
        /// </summary>
        public ArbitrageDataDictObj ArbitrageDataObj
        {
            // ArbitrageDataObj is the only property here not marked JsonIgnore. Every command,
            // AddData and the worker read it, so it must be set before any of them run.
            get { return GetValue(() => ArbitrageDataObj); }
            set { SetValue(() => ArbitrageDataObj, value); }
        }

        /// <summary>
        /// 是否显示今日
        /// </summary>
        [JsonIgnore]
        public bool IsShowToday
        {
            get { return GetValue(() => IsShowToday); }
            set { SetValue(() => IsShowToday, value); }
        }


        /// <summary>
        /// 显示窗口数据
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<Info> ArbitrageShowData
        {
            // AnaylsisArbitrage replaces this collection wholesale, while the other commands clear
            // and refill the same instance.
            get { return GetValue(() => ArbitrageShowData); }
            set { SetValue(() => ArbitrageShowData, value); }
        }

        #endregion AttributionProperty

        /// <summary>
        /// 构造函数 - 委托详情
        /// </summary>
        public ArbitrageInfo()
        {
            // The display list exists before the worker starts, so AddData and the commands never
            // find it null.
            ArbitrageShowData = new ObservableCollection<Info>();
            Initialize();
        }
        /// <summary>
        /// 重载关闭事件
        /// </summary>
        public override void OnClosed()
        {
            // Cancel comes before Set, so the worker sees the request when it wakes and leaves its
            // loop. If the order were reversed, the worker could recheck before cancellation and
            // wait again with no further signal.
            CancelToken.Cancel();
            ThreadEvent.Set();
        }

        /// <summary>
        /// 初始化工作
        /// </summary>
        private void Initialize()
        {
            // A new Thread is a foreground thread by default, so this worker keeps the process
            // running until OnClosed cancels it.
            Thread thd = new Thread(StartHandler);
            thd.Start();
        }

        /// <summary>
        /// 加载套利显示数据
        /// </summary>
        private void AnaylsisArbitrage()
        {
            List<Info> dataList = new List<Info>();

            foreach (var data in ArbitrageDataObj.ArbitrageDatas)
            {
                Info info = new Info(data.Value);
                dataList.Add(info);
            }
            // Sorts by StockBatchNo descending so the highest batch number is shown first, then
            // assigns a fresh collection.
            dataList = dataList.OrderByDescending<Info, int>((Info a) => { return a.ArbitrageData.StockBatchNo; }).ToList<Info>();
            ArbitrageShowData = new ObservableCollection<Info>(dataList);
        }

        /// <summary>
        /// 委托查询回报
        /// </summary>
        public void DataApi_SecuEntrustReturn(StockEntrustQueryResponse entrust)
        {
            // Queues the response, logs it together with the queue length, and only then signals
            // the worker, as TryEnqueue does.
            StockEntrustQueryResponse entrustCopy = new StockEntrustQueryResponse();
            entrustCopy = entrust;
            QueryResponseQueue.Enqueue(entrustCopy);
         
            FutureSpotArbitrage futureSpotArbitrage = this.Container as FutureSpotArbitrage;
            // Requires the container to be a FutureSpotArbitrage, since its LogRegion receives
            // this line.
            futureSpotArbitrage.LogRegion.AddLog($"现货委托回报：委托时间={entrust.EntrustTime}, 股票={entrust.StockCode}, 批次={entrust.BatchNo}, 报单状态={entrust.EntrustStatus}, 查询反馈队列数={QueryResponseQueue.Count}", HSLogLevel.Info);
            ThreadEvent.Set();
        }

        /// <summary>
        ///委托查询回报
        /// </summary>
        public void DataApi_FutuEntrustReturn(FutureEntrustQueryResponse entrust)
        {
            // Future responses are queued through TryEnqueue without a log line.
            TryEnqueue(entrust);
        }

        /// <summary>
        /// 线程启动函数
        /// </summary>
        private void StartHandler()
        {
            // The cancellation flag is checked on every pass, so the loop ends on the first pass
            // after OnClosed.
            while (!CancelToken.IsCancellationRequested)
            {
                try
                {
                    // The queue is drained before the worker waits. An AutoResetEvent stays
                    // signalled if Set arrives mid-processing, so an item queued then does not sit
                    // unhandled.
                    if (QueryResponseQueue.Count > 0)
                    {
                        Object response = new object();
                        // This loop is the only code in the class that dequeues, so a positive
                        // Count means TryDequeue finds an item.
                        QueryResponseQueue.TryDequeue(out response);

                        //股票回报
                        if (response is StockEntrustQueryResponse)
                        {
                            StockEntrustQueryResponse entrustData = (StockEntrustQueryResponse)response;
                            FutureSpotArbitrage futureSpotArbitrage = this.Container as FutureSpotArbitrage;

                            // The order map key is the processing date as yyyyMMdd followed by the
                            // entrust number. A response with no entry is dropped, not requeued.
                            if (!futureSpotArbitrage.TradeAdapter.FutureToSpotDict.ContainsKey(DateTime.Now.ToString("yyyyMMdd") + entrustData.EntrustNo))
                            {
                                continue;
                            }

                            int batchNo = futureSpotArbitrage.TradeAdapter.FutureToSpotDict[DateTime.Now.ToString("yyyyMMdd") + entrustData.EntrustNo];
                            // The record is looked up by the response's own BatchNo; a response
                            // for a batch not in the store is ignored.
                            if (ArbitrageDataObj.ArbitrageDatas.ContainsKey(entrustData.BatchNo))
                            {

                                if (entrustData.EntrustNo != "" && entrustData != null)
                                {
                                    SELLAFENUserContext.Logger.LogInfo("StockEntrustQueryResponse：" + entrustData.BatchNo + "|" + entrustData.EntrustNo + "|" + entrustData.StockCode + "|" + entrustData.EntrustStatus + "|" + entrustData.EntrustAmount + "|" + entrustData.BusinessAmount);
                                    // A stock code that is not among the record's deal targets is
                                    // logged with the ！ marker and skipped.
                                    if (!ArbitrageDataObj.ArbitrageDatas[entrustData.BatchNo].DealTargetDict.ContainsKey(entrustData.StockCode))
                                    {
                                        SELLAFENUserContext.Logger.LogInfo("StockEntrustQueryResponse！：" + entrustData.BatchNo + "|" + entrustData.EntrustNo + "|" + entrustData.StockCode + "|" + entrustData.EntrustStatus + "|" + entrustData.EntrustAmount + "|" + entrustData.BusinessAmount);
                                        continue;
                                    }
                                    DealTarget stockTarget = ArbitrageDataObj.ArbitrageDatas[entrustData.BatchNo].DealTargetDict[entrustData.StockCode];
                                    // Responses are keyed by entrust number, so a later status for
                                    // the same order replaces the earlier one and each order keeps
                                    // a single entry.
                                    if (!stockTarget.Responses.ContainsKey(entrustData.EntrustNo))
                                    {
                                        stockTarget.Responses.Add(entrustData.EntrustNo, entrustData);
                                    }
                                    else
                                    {
                                        stockTarget.Responses[entrustData.EntrustNo] = entrustData;
                                    }
                                    ArbitrageDataObj.ArbitrageDatas[entrustData.BatchNo].Update();
                                }
                            }
                        }

                        //期货回报
                        if (response is FutureEntrustQueryResponse)
                        {
                            FutureEntrustQueryResponse entrustData = (FutureEntrustQueryResponse)response;
                            // The same key looks up the batch in FutureToSpotDict and indexes the
                            // future target's Responses.
                            string key = ArbitrageHelper.GetFutureKey(entrustData);
                            FutureSpotArbitrage futureSpotArbitrage = this.Container as FutureSpotArbitrage;
                            if (futureSpotArbitrage.TradeAdapter.FutureToSpotDict.ContainsKey(key))
                            {
                                if (entrustData != null)
                                {
                                    // The indexer throws if the mapped batch is missing from the
                                    // store. The catch below logs that, and the response is lost.
                                    ArbitrageData data = ArbitrageDataObj.ArbitrageDatas[futureSpotArbitrage.TradeAdapter.FutureToSpotDict[key]];
                                    // The lock on FutureTarget serializes the response upsert and
                                    // Update with any other code that locks the same object.
                                    lock (data.FutureTarget)
                                    {
                                        if (!data.FutureTarget.Responses.ContainsKey(key))
                                        {
                                            data.FutureTarget.Responses.Add(key, entrustData);
                                        }
                                        else
                                        {
                                            data.FutureTarget.Responses[key] = entrustData;
                                        }

                                        data.Update();
                                    }
                                }
                            }
                        }

                    }
                    else
                    {
                        // Blocks until TryEnqueue, DataApi_SecuEntrustReturn or OnClosed signals
                        // the event.
                        ThreadEvent.WaitOne();
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and the loop continues. The item that failed has already
                    // been dequeued and is not retried.
                    SELLAFENUserContext.Logger.LogError(ex.ToString());
                }
            }
        }
    }
}
