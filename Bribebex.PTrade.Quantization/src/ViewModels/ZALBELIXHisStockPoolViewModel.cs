/*
 * Shows the stock-pool entries for one query type over a date range, loaded day by day from the
 * quantization API and kept current with quote snapshots. OnOpened resets the range to today,
 * applies the saved range from ReadQueryConfig, hooks the snapshot event, starts a one-minute
 * timer and runs QueryData. QueryData checks the range and passes the work to QueryDataHis on a
 * worker task, which saves the range, fetches each calendar day, fills in a reference price and a
 * snapshot, replaces StockPoolSource and resubscribes snapshots. IsIdle is the busy flag that both
 * QueryData and DeleteData check and reset, so a load and a delete never overlap.
 */
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Microsoft.Win32;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 开发者历史选股池
    /// </summary>
    [Export("ZALBELIXHisStockPoolViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZALBELIXHisStockPoolViewModel : Plugin
    {
        /// <summary>
        /// 驻留行情快照列表
        /// </summary>
        private List<QuoteCode> _quoteList = new List<QuoteCode>();

        /// <summary>
        /// 强制刷新页面数据
        /// </summary>
        private bool _isForRefresh = false;
        /// <summary>
        /// 定时刷新计时器
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// 开始日期
        /// </summary>
        DateTime _startDate;
        /// <summary>
        /// 一个交易日期间开始时间
        /// </summary>
        TimeSpan _startTime;
        /// <summary>
        /// 一个交易日期间结束时间
        /// </summary>
        TimeSpan _endTime;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ZALBELIXHisStockPoolViewModel()
        {
            // The timed refresh window is 09:30 to 14:57, both ends exclusive, and is checked only
            // by IsTimeRefresh.
            _startDate = DateTime.Today;
            _startTime = DateTime.Parse("09:30:00").TimeOfDay;
            _endTime = DateTime.Parse("14:57:00").TimeOfDay;
            // QueryType stays empty until UpdateParam supplies it, so any query made before that
            // is sent with an empty type.
            this.QueryType = "";
            this.StockPoolSource = new ObservableCollection<StockPoolData>();
        }

        /// <summary>
        /// 页面激活
        /// </summary>
        public override void OnOpened()
        {
            // The range is first set to today so that, if ReadQueryConfig fails or finds no saved
            // pair, the view still queries the current day.
            _startDate = DateTime.Today;
            this.StartQueryDate= _startDate;
            this.EndQueryDate = _startDate;
            ReadQueryConfig();
            //行情快照数据通知
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
            // Any timer from an earlier opening is disposed first, so only one one-minute timer is
            // left calling Timer_Elapsed.
            _timer?.Dispose();
            // The interval is 60,000 ms and AutoReset repeats it. Elapsed is raised on a
            // thread-pool thread, so the refresh path runs off the UI thread.
            Timer timer = new Timer(1 * 60 * 1000) { AutoReset = true };
            _timer = timer;
            timer.Elapsed += Timer_Elapsed;
            timer.Start();
            // The first load runs after the saved configuration has been read, so it uses the
            // restored range and the near-query settings.
            QueryData();
        }

        /// <summary>
        /// 更新参数
        /// </summary>
        /// <param name="param"></param>
        public override void UpdateParam(object param)
        {
            // The cast assumes the parameter is a string. Only the long-opportunity type shows the
            // "previous T days" option; any other type hides it and also turns it off, so
            // QueryDataHis then uses the explicit date range.
            this.QueryType = (string)param;
            if(this.QueryType != "寻找做多机会")
            {
                this.IsShowNearQuery = false;
                this.IsNearQuery = false;
                return;
            }
            this.IsShowNearQuery = true;
        }

        #region 属性
        /// <summary>
        /// 提示信息
        /// </summary>
        public string InfoPrompt
        {
            get { return GetValue(() => InfoPrompt); }
            set { SetValue(() => InfoPrompt, value); }
        }

        /// <summary>
        /// 选股池数据
        /// </summary>
        public ObservableCollection<StockPoolData> StockPoolSource
        {
            get { return GetValue(() => StockPoolSource); }
            set { SetValue(() => StockPoolSource, value); }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartQueryDate
        {
            get { return GetValue(() => StartQueryDate); }
            set { SetValue(() => StartQueryDate, value); }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndQueryDate
        {
            get { return GetValue(() => EndQueryDate); }
            set { SetValue(() => EndQueryDate, value); }
        }

        /// <summary>
        /// 全选结果
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value); }
        }

        /// <summary>
        /// 查询类型
        /// </summary>
        public string QueryType
        {
            get { return GetValue(() => QueryType); }
            set { SetValue(() => QueryType, value); }
        }

        /// <summary>
        /// 是否显示查询前T日数据
        /// </summary>
        public bool IsShowNearQuery
        {
            get { return GetValue(() => IsShowNearQuery); }
            set { SetValue(() => IsShowNearQuery, value); }
        }
        
        /// <summary>
        /// 是否查询前T日数据
        /// </summary>
        public bool IsNearQuery
        {
            get { return GetValue(() => IsNearQuery); }
            set { SetValue(() => IsNearQuery, value); }
        }

        /// <summary>
        /// 查询前T日数据
        /// </summary>
        public int QueryDay
        {
            get { return GetValue(() => QueryDay); }
            set { SetValue(() => QueryDay, value); }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 查询
        /// </summary>
        public ICommand QueryCommand
        {
            // A new command object is built on each read of the property, and it always goes
            // through Query so that the forced-refresh flag is set.
            get { return new DelegateCommand(() => Query()); }
        }

        /// <summary>
        /// 跳转东财详情
        /// </summary>
        public ICommand RowLeftButtonClickCommand
        {
            get { return new DelegateCommand<StockPoolData>(s1 => OpenQuoteCode(s1)); }
        }

        /// <summary>
        /// 跳转到交易页面
        /// </summary>
        public ICommand RowDoubleClickCommand
        {
            get { return new DelegateCommand<StockPoolData>(s1 => GoTradePage(s1)); }
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        public ICommand ExportDataCommand
        {
            get { return new DelegateCommand(() => ExportData()); }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public ICommand DeleteCommand
        {
            get { return new DelegateCommand(() => DeleteData()); }
        }

        /// <summary>
        /// 选择框切换
        /// </summary>
        public ICommand IsCheckedCommand
        {
            get { return new DelegateCommand<bool>(s1 => IsCheckedData(s1)); }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public ICommand IsAllCheckedCommand
        {
            get { return new DelegateCommand<bool>(s1 => IsAllCheckedData(s1)); }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 查询
        /// </summary>
        private void Query()
        {
            // Setting the flag before QueryData makes QueryDataHis rebuild the rows and snapshots
            // even if the new result has the same number of rows as the old one.
            this._isForRefresh = true;
            QueryData();
        }

        /// <summary>
        /// 跳转东财详情
        /// </summary>
        /// <param name="itme"></param>
        private void OpenQuoteCode(StockPoolData itme)
        {
            if (itme is null)
                return;
            // StockCode is expected to look like a code followed by a dot and an exchange suffix.
            // Values without exactly one dot are ignored with no message.
            string[] arr = itme.StockCode.Split('.');
            if (arr.Length == 2)
            {
                string sMic = "";
                // SZ maps to XSHE and SH maps to XSHG. Any other suffix leaves an empty market
                // string in the wizard filter.
                if (arr[1] == "SZ")
                    sMic = "XSHE";
                else if (arr[1] == "SH")
                    sMic = "XSHG";
                List<string> scList = new List<string>();
                scList.Add(sMic);
                // The keyboard wizard is asked for up to 20 matches in that market, and only the
                // first is used to build the QuoteCode.
                var qi = QuaberixContext.QuoteAdapter.GetKeyboradWizard(arr[0], 20, scList, null).FirstOrDefault();
                if (qi is null)
                {
                    Bribebex.WPF.Core.MessageBox.Error("没有查询到"+arr[0]+"对应的信息");
                    return;
                }
                // IsOnlyRefreshMarket and this view's GroupId go with the message, so the receiver
                // gets the resolved product and market code rather than the raw StockCode text.
                H5QuoteCodeMessage qm = new H5QuoteCodeMessage()
                {
                    QuoteCode = new QuoteCode(qi.ProdCode, qi.MarketCode),
                    IsOnlyRefreshMarket = true,
                    GroupId = this.GroupId
                };
                this.EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(qm);
            }
        }

        /// <summary>
        /// 跳转到交易页面
        /// </summary>
        /// <param name="itme"></param>
        private void GoTradePage(StockPoolData itme)
        {
            if (itme is null)
                return;
            // The code is resolved the same way as in OpenQuoteCode, so a row that cannot be found
            // in the wizard shows the same error and publishes nothing.
            string[] arr = itme.StockCode.Split('.');
            if (arr.Length == 2)
            {
                string sMic = "";
                if (arr[1] == "SZ")
                    sMic = "XSHE";
                else if (arr[1] == "SH")
                    sMic = "XSHG";
                List<string> scList = new List<string>();
                scList.Add(sMic);
                var qi = QuaberixContext.QuoteAdapter.GetKeyboradWizard(arr[0], 20, scList, null).FirstOrDefault();
                if (qi is null)
                {
                    Bribebex.WPF.Core.MessageBox.Error("没有查询到" + arr[0] + "对应的信息");
                    return;
                }
                var temp = this.EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>();
                // EntrustBS is fixed to '1' for every double-click, together with the resolved
                // code and this view's GroupId.
                PositionDoubleClickMessage message = new PositionDoubleClickMessage()
                {
                    QuoteCode = new QuoteCode(qi.ProdCode, qi.MarketCode),
                    EntrustBS = '1',
                    GroupId = this.GroupId
                };
                temp.Publish(message);
            }
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        void ExportData()
        {
            // An empty list stops before the save dialog opens, so an empty file is never written.
            if (this.StockPoolSource.Count <= 0)
            {
                Bribebex.WPF.Core.MessageBox.Error("没有数据需要导出");
                return;
            }
            ObservableCollection<StockPoolData> hisDataList = this.StockPoolSource;
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "导出Excel文件";
            saveFileDialog.Filter = "csv文件(*.csv)|*.csv";
            // The suggested file name carries the query range and a strategy label picked by
            // QueryType: the long-opportunity type gets one label and every other type gets the
            // second.
            string str = this.QueryType == "寻找做多机会"? "业绩+量价-近" : "业绩+量价-回";
            saveFileDialog.FileName = string.Format("历史选股池数据-开始：{0}-结束：{1}-策略：{2}", 
                    StartQueryDate.ToString("yyyy-MM-dd"), 
                    EndQueryDate.ToString("yyyy-MM-dd"), 
                    str);
            saveFileDialog.RestoreDirectory = true;
            var result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                // FileMode.Create overwrites an existing file. The text is written in GBK and
                // holds one StockCode per line, with no header and no other columns.
                using (StreamWriter sw = new StreamWriter(
                            new FileStream(saveFileDialog.FileName, FileMode.Create), Encoding.GetEncoding("GBK")))
                {
                string codestr = "";
                foreach (StockPoolData item in hisDataList)
                {
                    codestr = item.StockCode;
                    sw.WriteLine(codestr);
                }
                sw.Close();
                }
                Bribebex.WPF.Core.MessageBox.Info("导出成功");
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        void DeleteData()
        {
            // The IsIdle guard keeps a delete from starting while a load or another delete is
            // running. Every early return below sets it back to true.
            if (!this.IsIdle)
                return;
            this.IsIdle = false;
            bool isChecked = false;
            // The API is called only after at least one checked row is found and the user
            // confirms, so an empty selection never reaches the server.
            foreach (StockPoolData item in this.StockPoolSource)
            {
                if (item.IsChecked)
                {
                    isChecked = true;
                    break;
                }
            }
            if (!isChecked)
            {
                Bribebex.WPF.Core.MessageBox.Info("没有设置需要删除的数据");
                this.IsIdle = true;
                return;
            }
            string strResult = "";
            if (Bribebex.WPF.Core.MessageBox.Confirm("确定删除所设置的数据吗?", "询问") == MessageBoxResult.No)
            {
                this.IsIdle = true;
                return;
            }
            // The API calls run on a worker task. Each checked row is removed by its birth_day and
            // code, and the server is called once per row.
            Task.Run(() =>
            {
                foreach (StockPoolData item in this.StockPoolSource)
                {
                    if (item.IsChecked)
                    {
                        IList<KeyValuePair<string, string>> param = new List<KeyValuePair<string, string>>()
                        {
                            new KeyValuePair<string, string>("birth_day", item.BirthDay),
                            new KeyValuePair<string, string>("code", item.StockCode)
                        };
                        try
                        {
                            var result = QuantizationStatic.GetApi().TradeTemplateParamsDel(
                                    ManageViewModel.BackTestingKey, this.QueryType, param);
                            if (result.ErrorNo != 0)
                            {
                                // Only the last failure is kept. If several rows fail, the message
                                // shown afterwards describes only the last one handled.
                                strResult = result.ErrorInfo;
                            }
                        }
                        catch (Exception er)
                        {
                            strResult = er.Message;
                        }
                    }
                }
                if (strResult != "")
                {
                    Bribebex.WPF.Core.MessageBox.Error(strResult);
                }
                // IsIdle must be true again before QueryData, because QueryData returns at once
                // while the view is busy and the list would then not reload after the delete.
                this.IsIdle = true;
                QueryData();
            });
        }

        /// <summary>
        /// 选择框切换处理函数
        /// </summary>
        /// <param name="isChecked"></param>
        private void IsCheckedData(bool isChecked)
        {
            // Unchecking any row clears the select-all box. Checking a row sets it only when every
            // row in the list is checked, so one unchecked row returns early and leaves it false.
            if(isChecked == false && this.IsSelectedAll != isChecked)
            {
                this.IsSelectedAll = isChecked;
            }
            else if(isChecked == true && this.IsSelectedAll != isChecked)
            {
                foreach (var item in this.StockPoolSource)
                {
                    if (!item.IsChecked)
                        return;
                }
                this.IsSelectedAll = isChecked;
            }
        }

        /// <summary>
        /// 全选/全不选
        /// </summary>
        /// <param name="isAllChecked"></param>
        private void IsAllCheckedData(bool isAllChecked)
        {
            // Each row is set to the new state, and rows that already match are not written again.
            foreach (var item in this.StockPoolSource)
            {
                if (item.IsChecked != isAllChecked)
                    item.IsChecked = isAllChecked;
            }
        }

        /// <summary>
        /// 行情快照数据通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot e)
        {
            // Rows are matched on both product code and market. Rows whose StockCode had no
            // recognised suffix have no Mic and never receive updates.
            var query = this.StockPoolSource.Where(s => s.Code == e.ProdCode && s.Mic == e.Mic);
            if (query is null)
                return;
            foreach (var item in query)
            {
                item.LastPrice = e.LastPrice;
                // The change is measured from the reference price stored by GetOpenPrice. For
                // example, a reference of 10.00 and a last price of 10.50 give (10.50 - 10.00) /
                // 10.00 * 100 = 5. If either price is zero, the snapshot's own ChangePct is used
                // instead.
                if (item.OpenPrice > 0.00M && item.LastPrice > 0.00M)
                {
                    item.ChangePct = (item.LastPrice - item.OpenPrice) / item.OpenPrice * 100;
                }
                else
                {
                    item.ChangePct = e.ChangePct;
                }
                item.ChangePct5 = e.ChangePctMin5;
                item.TurnoverRatio = e.TurnoverRatio;
            }
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        private void QueryData()
        {
            // This entry point is shared by OnOpened, the manual query, the timer and the end of a
            // delete. IsIdle makes calls that overlap with a running one do nothing.
            if (!this.IsIdle)
                return;
            this.IsIdle = false;
            this.InfoPrompt = "";
            // Each failed check sets a message and frees IsIdle, so the next call can run.
            if (this.EndQueryDate > DateTime.Today)
            {
                this.InfoPrompt = "【结束时间】后时段数据尚未产生";
                this.IsIdle = true;
                return;
            }
            if (this.StartQueryDate > this.EndQueryDate)
            {
                this.InfoPrompt = "【开始时间】小于【结束时间】";
                this.IsIdle = true;
                return;
            }
            // Only the explicit range is limited: a start more than 100 days before the end is
            // rejected, and exactly 100 days is allowed. The near-query range in QueryDataHis is
            // not checked here.
            if (this.StartQueryDate < this.EndQueryDate.AddDays(-100))
            {
                this.InfoPrompt = "【开始时间】与【结束时间】跨度不能超过100天";
                this.IsIdle = true;
                return;
            }
            // A day count of zero or below is corrected to 1, so a near query always covers at
            // least today.
            if(this.QueryDay <= 0)
                this.QueryDay = 1;
            // The slow per-day fetch runs off the caller's thread. QueryDataHis is responsible for
            // setting IsIdle back on every path.
            Task.Run(() => 
                {
                    QueryDataHis();
                }
            ) ;
        }

        /// <summary>
        /// 退订快照
        /// </summary>
        void UnSubscribeSnapshot()
        {
            // The old subscription is always cancelled and cleared first, so rows from the
            // previous result stop receiving snapshots.
            if (_quoteList.Count != 0)
            {
                QuoteHelper.CancelSubscribeSnapshot(_quoteList, this, null);
                _quoteList.Clear();
            }
            //注册快照
            if (this.StockPoolSource.Count <= 200)
            {
                foreach (var item in this.StockPoolSource)
                {
                    QuoteCode newQuote = new QuoteCode()
                    {
                        ProdCode = item.Code,
                        MarketCode = item.Mic,
                    };
                    _quoteList.Add(newQuote);
                }
                if (_quoteList.Count != 0)
                {
                    QuoteHelper.SubscribeSnapshot(_quoteList, this, SubscribeType.QUOTE_SUB_STORAGE, null);
                }
            }
        }

        /// <summary>
        /// 获取开盘价
        /// </summary>
        /// <returns></returns>
        decimal GetOpenPrice(string prod, string market, string date)
        {
            try
            {
                // A BirthDay in yyyy-MM-dd form becomes the integer yyyyMMdd, which is used as
                // both the start and the end of a one-day daily-bar request with no price
                // adjustment.
                int dt = int.Parse(date.Replace("-",""));
                var quoteS = QuoteHelper.GetKlineByRange(prod, market, dt, dt, KLinePeriod.KLINE_DAY, 
                                RightRecoveryMode.RIGHT_RECOVERY_NONE, null);
                // Exactly one bar is required. If no bar or several bars come back, the result is
                // 0, which makes the change-percent code use the snapshot's value.
                if(quoteS != null && quoteS.Count == 1)
                {
                    //是当日就取昨收价
                    if(dt == int.Parse(DateTime.Today.ToString("yyyyMMdd")))
                    {
                        return quoteS[0].PreClosePrice;
                    }
                    // For a past birth day the reference is that day's low price. For today it is
                    // the previous close, because today's bar is not finished yet.
                    return quoteS[0].LowPrice;
                }
                return 0.00M;
            }
            catch
            {
                // Any parse or fetch failure also gives 0, so one bad row cannot stop the whole
                // load.
                return 0.00M;
            }
        }

        /// <summary>
        /// 判断是否时段刷新
        /// </summary>
        /// <returns></returns>
        bool IsTimeRefresh()
        {
            //时间开始和结束相等
            if (this.StartQueryDate != this.EndQueryDate || this.StartQueryDate != this._startDate)
                return false;
            // On the first tick after midnight both query dates move to the new day, so a view
            // left open on "today" keeps following the current day.
            if (_startDate != DateTime.Today)
            {
                _startDate = DateTime.Today;
                this.StartQueryDate = _startDate;
                this.EndQueryDate = _startDate;
            }
            // With the 09:30–14:57 window, a tick at 10:00 reloads and a tick at 15:00 does not,
            // while the day rollover above still happens.
            TimeSpan thisTime = DateTime.Now.TimeOfDay;
            if (thisTime > _startTime && thisTime < _endTime)
                return true;
            return false;
        }

        /// <summary>
        /// 读取保存配置
        /// </summary>
        void ReadQueryConfig()
        {
            try
            {
                // The saved parameters are shared by both query types. The long-opportunity type
                // reads before_date and its near-query settings, and every other type reads
                // handle_date.
                var result = QuantizationStatic.GetApi().ZALBELIXTemplateParamsQuery(
                       ManageViewModel.BackTestingKey, ManageViewModel.TradeKey, "zalbelix_template_params");
                if (result.ErrorNo == 0 && result.Result != null)
                {
                    if (this.QueryType == "寻找做多机会")
                    {
                        this.IsNearQuery = result.Result.before_type == 1 ? true : false;
                        this.QueryDay = result.Result.before_day;
                    }
                    string[] arr = this.QueryType == "寻找做多机会"?
                                    result.Result.before_date.Split(','):result.Result.handle_date.Split(',');
                    // The saved range must be a pair of dates separated by a comma. Any other
                    // shape leaves the dates at today as set in OnOpened.
                    if(arr.Length == 2)
                    {
                        this.StartQueryDate = Convert.ToDateTime(arr[0]);
                        this.EndQueryDate = Convert.ToDateTime(arr[1]);
                    }
                }
            }
            catch (Exception er)
            {
                // On failure the previous settings are kept and the error is only logged, so
                // opening the view still goes on to query.
                LogHelper.LogException(er, "获取KSAITradeStockPoolInfo参数失败");
            }
        }

        /// <summary>
        /// 保存查询配置
        /// </summary>
        void SaveQueryConfig()
        {
            try
            {
                // Only the fields for the current type are changed on the shared static object.
                // The whole object is then posted, so the other type's fields are sent as they are
                // held in memory.
                if (this.QueryType == "寻找做多机会")
                {
                    QuantizationStatic.ZALBELIXStaticTradeStockPoolInfo.before_date =
                            this.StartQueryDate.ToString("yyyy-MM-dd") + "," + this.EndQueryDate.ToString("yyyy-MM-dd");
                    QuantizationStatic.ZALBELIXStaticTradeStockPoolInfo.before_day = this.QueryDay;
                    QuantizationStatic.ZALBELIXStaticTradeStockPoolInfo.before_type = this.IsNearQuery? 1:0 ;
                }
                else
                {
                    QuantizationStatic.ZALBELIXStaticTradeStockPoolInfo.handle_date =
                            this.StartQueryDate.ToString("yyyy-MM-dd") + "," + this.EndQueryDate.ToString("yyyy-MM-dd");
                }
                // The settings are stored as one JSON document under the same template key that
                // ReadQueryConfig reads.
                string result = Newtonsoft.Json.JsonConvert.SerializeObject(QuantizationStatic.ZALBELIXStaticTradeStockPoolInfo);
                var api = QuantizationStatic.GetApi().ZALBELIXTemplateParamsAdd(
                            ManageViewModel.BackTestingKey, "zalbelix_template_params", ManageViewModel.TradeKey, result);
                if (api.ErrorNo != 0)
                {
                    LogHelper.LogError(api.ErrorInfo, "获取KSAITradeStockPoolInfo参数失败");
                }
            }
            catch (Exception er)
            {
                LogHelper.LogException(er, "获取KSAITradeStockPoolInfo参数失败");
            }
        }

        /// <summary>
        /// 定时任务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer only triggers QueryData inside the trading window on a single-day view.
            // The IsIdle guard in QueryData still drops a tick that overlaps a running load.
            if(this.IsTimeRefresh())
            {
                QueryData();
            }
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        private void QueryDataHis()
        {
            try
            {
                // The range is saved before any data is fetched, so a query that fails afterwards
                // still keeps the dates the user chose.
                SaveQueryConfig();
                List<StockPoolData> hisDataList = new List<StockPoolData>();
                //查询开始日期
                DateTime startDate = this.StartQueryDate;
                //查询结束日期
                DateTime endDate = this.EndQueryDate;
                //查询前T日数据
                if(this.IsNearQuery)
                {
                    // In near mode the chosen dates are ignored. For example, QueryDay 3 gives
                    // today minus 2 through today, which is three calendar days including
                    // weekends.
                    endDate = DateTime.Today;
                    startDate = endDate.AddDays(1 - QueryDay);
                }
                // One API request is made per calendar day. Rows keep the day they came from in
                // BirthDay, which GetOpenPrice and DeleteData use later.
                for (DateTime i = startDate; i <= endDate; i = i.AddDays(1))
                {
                    string strDate = i.ToString("yyyy-MM-dd");
                    IList<KeyValuePair<string, string>> param = new List<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>("birth_day", strDate)
                    };
                    var result = QuantizationStatic.GetApi().TradeTemplateParamsQuery(
                            ManageViewModel.BackTestingKey, ManageViewModel.ImportStockPoolKey, this.QueryType, param);
                    // A day that fails or returns no rows writes its error text to InfoPrompt, so
                    // the message left at the end comes from the last such day.
                    if (result.ErrorNo == 0 && result.Result.zalbelix_trade_stock_list != null && result.Result.zalbelix_trade_stock_list.Count > 0)
                    {
                        List<StockPoolData> list = new List<StockPoolData>();
                        foreach (ZALBELIXTradeStockInfo item in result.Result.zalbelix_trade_stock_list)
                        {
                            if (item.code is null)
                                continue;
                            StockPoolData data = new StockPoolData();
                            // SZ and SH become XSHE and XSHG. Codes with another suffix or no dot
                            // keep a null Mic and do not match any snapshot.
                            string[] arr = item.code.Split('.');
                            if (arr.Length == 2)
                            {
                                data.Code = arr[0];
                                if (arr[1] == "SZ")
                                    data.Mic = "XSHE";
                                else if (arr[1] == "SH")
                                    data.Mic = "XSHG";
                            }
                            data.IsChecked = false;
                            data.LastPrice = 0.00M;
                            data.StockName = "";
                            data.ChangePct = 0.00M;
                            data.ChangePct5 = 0.00M;
                            data.TurnoverRatio = 0.00M;
                            data.Industry = item.HY;
                            data.Concept = item.GN;
                            data.IsChecked = false;
                            data.Region = item.DY;
                            data.StockCode = item.code;
                            data.StrategyCombo = item.model;
                            data.BirthDay = strDate;
                            list.Add(data);
                        }
                        // The comparer adds the string comparison to twice the reversed length
                        // comparison. When the string comparison gives ±1, a length difference
                        // outweighs it, so longer combos come first; for equal lengths the plain
                        // string order decides. Sorting is done per day, so days stay in date
                        // order.
                        list.Sort(delegate (StockPoolData a, StockPoolData b) {
                            return (a.StrategyCombo.CompareTo(b.StrategyCombo) +
                                    b.StrategyCombo.Length.CompareTo(a.StrategyCombo.Length) * 2);
                        }); //按照首选条件排序
                        hisDataList.AddRange(list);
                    }
                    else
                    {
                        this.InfoPrompt = result.ErrorInfo;
                    }
                }
                if (hisDataList.Count > 0)
                {
                    // A timer reload that returns the same number of rows leaves the current list
                    // and its live prices in place. A changed count or a manual query rebuilds the
                    // list.
                    if (this.StockPoolSource.Count != hisDataList.Count || this._isForRefresh)
                    {
                        List<QuoteSnapshot> Snapshots = null;
                        List<QuoteCode> codeList = new List<QuoteCode>();
                        foreach (var item in hisDataList)
                        {
                            // Every row needs a reference price before the snapshot pass. This
                            // makes one daily-bar request per row, on top of the one per day
                            // above.
                            item.OpenPrice = GetOpenPrice(item.Code, item.Mic, item.BirthDay);
                            codeList.Add(new QuoteCode() { ProdCode = item.Code, MarketCode = item.Mic });
                        }
                        // Snapshots is set only if the callback has run by the time the next line
                        // is reached. Otherwise the rows keep their zero placeholders until live
                        // updates arrive.
                        QuoteHelper.GetSnapshotList(codeList, (snapshotList) =>
                        {
                            Snapshots = new List<QuoteSnapshot>(snapshotList);
                        }, null);
                        if (Snapshots != null)
                        {
                            foreach (QuoteSnapshot e in Snapshots)
                            {
                                var query = hisDataList.Where(s => s.Code == e.ProdCode && s.Mic == e.Mic);
                                if (query is null)
                                    continue;
                                foreach (var item in query)
                                {
                                    // New rows still have LastPrice 0 at this point, because it is
                                    // assigned below, so this pass stores the snapshot's
                                    // ChangePct. The reference-based percentage appears on later
                                    // live snapshots.
                                    if (item.OpenPrice > 0.00M && item.LastPrice > 0.00M)
                                    {
                                        item.ChangePct = (item.LastPrice - item.OpenPrice) / item.OpenPrice * 100;
                                    }
                                    else
                                    {
                                        item.ChangePct = e.ChangePct;
                                    }
                                    item.ChangePct5 = e.ChangePctMin5;
                                    item.TurnoverRatio = e.TurnoverRatio;
                                    item.LastPrice = e.LastPrice;
                                    item.StockName = e.Name;
                                }
                            }
                        }
                        _isForRefresh = false;
                        IsSelectedAll = false;
                        // A new collection is assigned instead of changing the old one in place,
                        // so the bound grid gets a single property change. The subscriptions are
                        // then moved to the new rows.
                        StockPoolSource = new ObservableCollection<StockPoolData>(hisDataList);
                        UnSubscribeSnapshot();
                    }
                }
                else
                {
                    // A day-level API error already in InfoPrompt is kept; the generic no-data
                    // message is shown only when no error was recorded.
                    if (this.InfoPrompt == "")
                    {
                        this.InfoPrompt = "最近时段没有查询到数据";
                    }
                    IsSelectedAll = false;
                    this.StockPoolSource = new ObservableCollection<StockPoolData>();
                    UnSubscribeSnapshot();
                }
                this.IsIdle = true;
            }
            catch (Exception er)
            {
                // Any exception empties the list, cancels the snapshots, shows the message and
                // frees IsIdle, so the next query can run.
                IsSelectedAll = false;
                this.StockPoolSource = new ObservableCollection<StockPoolData>();
                UnSubscribeSnapshot();
                this.InfoPrompt = er.Message;
                this.IsIdle = true;
            }
        }


        #endregion
    }
}
