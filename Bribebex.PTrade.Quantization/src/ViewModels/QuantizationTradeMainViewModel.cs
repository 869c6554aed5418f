/*
 * Drives a plugin view that shows the strategy code and the trade log of one selected trade.
 * Selection and strategy-code messages from the event aggregator set _strTradeID and fill a
 * read-only Python editor. A single-shot Timer then pulls the log in one of two ways: for today,
 * or whenever zip mode is off, it sends repeated offset requests to the server API; for a past day
 * in zip mode, it reads a per-day cache file, downloading it as a zip archive when it is missing.
 * Chunks go through SetText into two kept copies, one newest-first and one in arrival order, and
 * SetReadLog pushes the selected copy to the log control and publishes it. The bToday flag and
 * IsIdle keep a date or trade change from mixing with a running pull, and the export commands
 * write the kept text, or a range of cached days, to a chosen file.
 */
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using ICSharpCode.SharpZipLib.Zip;
using QUABERIX.Common.Models;
using QUABERIX.Component.BackTesting;
using QUABERIX.Core;
using QUABERIX.Tool.CodeEditor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using Bribebex.PTrade.Quantization.HttpRequest;
using MessageBox = Bribebex.WPF.Core.MessageBox;
using IEventAggregator = Bribebex.WPF.Core.IEventAggregator;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported under a contract name, the same way the constructor resolves its child plugins;
    /// NonShared gives each resolution its own instance, and so its own timer and log state.
    /// </summary>
    [Export("QuantizationTradeMainViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuantizationTradeMainViewModel: Plugin,TORREBEX.WPF.Core.IHandle<ThemeChangedMessage>
    {
        /// <summary>
        /// Editor found in the view at open; it is null when the view has no such child, which
        /// MsgHandle checks for and the code-message handler's catch absorbs.
        /// </summary>
        private CodeEditor _codeEdit;
        /// <summary>
        /// Id of the selected trade; null means nothing is selected, which makes each timer tick
        /// clear the log view and stop polling.
        /// </summary>
        private String _strTradeID;
        /// <summary>
        /// Log control found in the view; the reset, error and SetReadLog paths write to it without
        /// a null check, so they expect it to have been found.
        /// </summary>
        private QuaberixStrategyLog _logView;
        Timer _timer;
        /// <summary>
        /// Server offset reached in today's log; each request asks for text after it, and it
        /// returns to 0 on every reset.
        /// </summary>
        int maxSend = 0;
        /// <summary>
        /// Day the kept log belongs to; a tick that finds DateTime.Today has moved past it resets
        /// the state and moves QueryDate to the new day.
        /// </summary>
        DateTime lastToday = DateTime.Today;
        /// <summary>
        /// Set once the 10240000 stop note has been shown, so later chunks past that offset are
        /// kept only for export.
        /// </summary>
        bool isClear = false;
        /// <summary>
        /// Restart request, set when the date or trade changes; it makes the next tick clear all
        /// kept text and pull from offset 0, and it makes a running CheckLogData loop quit.
        /// </summary>
        private bool bToday = false;
        /// <summary>
        /// Newest-first copy of the log lines, built by SetText.
        /// </summary>
        private string _strlogInfo = string.Empty;
        /// <summary>
        /// Arrival-order copy, holding the chunks appended as they were received.
        /// </summary>
        private string _strlogDescInfo = string.Empty;

        /// <summary>
        /// 构造函数
        /// </summary>
        public QuantizationTradeMainViewModel()
        {
            lastToday = DateTime.Today;
            _strlogInfo = string.Empty;
            _strlogDescInfo = string.Empty;

            //加载基本信息
            this.QuantizationTradeFundPlugin = IoC.Get<IPlugin>("QuantizationTradeFundViewModel");
            // The fund, chart and info child plugins are resolved by contract name and exposed
            // through the bindable plugin properties below.
            this.QuantizationTradeChartPlugin = IoC.Get<IPlugin>("QuantizationTradeChartViewModel");
            this.QuantizationTradeInfoPlugin = IoC.Get<IPlugin>("QuantizationTradeInfoViewModel");

            //主题切换事件
            UcfContext.EventAggregator.Subscribe(this, null);
        }

        /// <summary>
        /// 界面打开
        /// </summary>
        public override void OnOpened()
        {
            // The log day defaults to today and the batch range to the last seven days; MinValue
            // is replaced by the trade start day once a trade is selected.
            MaxValue = DateTime.Today;
            MinValue = DateTime.Today.AddDays(-7);
            QueryDate = DateTime.Today;
            QueryStartDate = DateTime.Today.AddDays(-7);
            QueryEndDate = DateTime.Today;

            // Controls are looked up by name in the view's visual tree, so this must run after the
            // view exists; either lookup may return null.
            _logView = VisualTreeOper.FindFirstVisualChild<QuaberixStrategyLog>(this.View, "StrategyLog");
            IsShowName = false;
            _codeEdit = VisualTreeOper.FindFirstVisualChild<CodeEditor>(this.View, "StrategyCodeEditor");

            if (_timer == null)
            {
                // Created idle; it fires only through StartTimer, and each pull schedules the next
                // one itself, so ticks never overlap.
                _timer = new Timer(Timer_callback, null, Timeout.Infinite, Timeout.Infinite);
            }

            if (_codeEdit != null)
            {
                try
                {
                    // Any failure while setting up the editor is swallowed, leaving it in whatever
                    // state it reached.
                    _codeEdit.Initialize("Python");
                    _codeEdit.TextEditor.IsReadOnly = true;

                    // Matches the editor theme to the saved user theme at open; later switches
                    // arrive through MsgHandle.
                    if (this.Global.UserConfig.GetItem("Theme")?.Value == "Dark")
                    {
                        _codeEdit.SetThemes("Dark");
                    }
                    else
                    {
                        _codeEdit.SetThemes("Light");
                    }
                }
                catch { }
            }

            // These two messages drive the rest: the code message fills the editor, and the
            // selection message sets the trade and starts the first pull.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationStrategyCodeMessage>>().Subscribe(QuantizationStrategyCodeMessageHandle);
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSelectedMessage>>().Subscribe(QuantizationTradeSelectedMessageHandle);
        }

        public IPlugin QuantizationTradeFundPlugin
        {
            get { return GetValue(() => QuantizationTradeFundPlugin); }
            set { SetValue(() => QuantizationTradeFundPlugin, value); }
        }
        /// <summary>
        /// 交易名称
        /// </summary>
        public String TradeName
        {
            get { return GetValue(() => TradeName); }
            set { SetValue(() => TradeName, value); }
        }

        /// <summary>
        /// 策略名称
        /// </summary>
        public String StrategyName
        {
            get { return GetValue(() => StrategyName); }
            set { SetValue(() => StrategyName, value); }
        }

        /// <summary>
        /// 是否显示名称
        /// </summary>
        public bool IsShowName
        {
            get { return GetValue(() => IsShowName); }
            set { SetValue(() => IsShowName, value); }
        }

        public IPlugin QuantizationTradeInfoPlugin
        {
            get { return GetValue(() => QuantizationTradeInfoPlugin); }
            set { SetValue(() => QuantizationTradeInfoPlugin, value); }
        }

        public IPlugin QuantizationTradeChartPlugin
        {
            get { return GetValue(() => QuantizationTradeChartPlugin); }
            set { SetValue(() => QuantizationTradeChartPlugin, value); }
        }

        /// <summary>
        /// 查询日志日期
        /// </summary>
        public DateTime QueryDate
        {
            get { return GetValue(() => QueryDate); }
            // Picking a new log day goes through QueryDateChangedFunc, which restarts the pull for
            // that day.
            set { SetValue(() => QueryDate, value,()=> { QueryDateChangedFunc(); }); }
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime QueryStartDate
        {
            get { return GetValue(() => QueryStartDate); }
            set { SetValue(() => QueryStartDate, value); }
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime QueryEndDate
        {
            get { return GetValue(() => QueryEndDate); }
            set { SetValue(() => QueryEndDate, value); }
        }

        /// <summary>
        /// 最大日期
        /// </summary>
        public DateTime MaxValue
        {
            get { return GetValue(() => MaxValue); }
            set { SetValue(() => MaxValue, value); }
        }

        /// <summary>
        /// 最小日期
        /// </summary>
        public DateTime MinValue
        {
            get { return GetValue(() => MinValue); }
            set { SetValue(() => MinValue, value); }
        }

        public bool OutputLogDesc
        {
            get { return GetValue(() => OutputLogDesc); }
            set { SetValue(() => OutputLogDesc, value, ()=> { SetReadLog(); }); }
        }

        public ICommand DetailCommand
        {
            get
            {
                // A new command is built on each read; it only publishes a
                // QuantizationTradeMessage carrying true.
                return new DelegateCommand(() => 
                {
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeMessage>>().Publish(new QuantizationTradeMessage(true));
                });
            }
        }

        public ICommand ExportLogCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Writes QuantizationStatic.TradeLogInfo as UTF-8 over the picked file;
                    // nothing is written if the dialog is cancelled.
                    System.Windows.Forms.SaveFileDialog sqlSFD = new System.Windows.Forms.SaveFileDialog();
                    sqlSFD.DefaultExt = ".txt";
                    sqlSFD.Filter = "文本文件(*.txt)|*.txt";
                    sqlSFD.FilterIndex = 1;
                    sqlSFD.FileName = "交易日志.txt";

                    if (sqlSFD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        try
                        {
                            using (FileStream fs = new FileStream(sqlSFD.FileName, FileMode.Create, FileAccess.Write))
                            {
                                using (StreamWriter m_streamWriter = new StreamWriter(fs, Encoding.UTF8))
                                {
                                    // Exports the full text kept for today or the chosen day,
                                    // including parts beyond the display cap.
                                    m_streamWriter.Write(QuantizationStatic.TradeLogInfo);
                                    m_streamWriter.Close();
                                }
                                fs.Close();
                                MessageBox.Info("日志导出完毕.", "温馨提示");
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Error(ex.Message, "导出错误");
                            sqlSFD.Dispose();
                        }
                    }                    
                });
            }
        }

        public ICommand ExporBatchLogCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    DateTime queryEnd = this.QueryEndDate;
                    DateTime queryStart = QueryStartDate;

                    // The range may be picked in either order; it is swapped so start is never
                    // later than end.
                    if (queryStart > QueryEndDate)
                    {
                        queryEnd = queryStart;
                        queryStart = QueryEndDate;

                    }

                    // Today's log is still growing and has no zipped copy, so a range ending today
                    // is refused.
                    if(queryEnd == DateTime.Today)
                    {
                        MessageBox.Info("不支持当日的批量导出", "温馨提示");
                        return;
                    }


                    System.Windows.Forms.SaveFileDialog sqlSFD = new System.Windows.Forms.SaveFileDialog();
                    sqlSFD.DefaultExt = ".txt";
                    sqlSFD.Filter = "文本文件(*.txt)|*.txt";
                    sqlSFD.FilterIndex = 1;
                    sqlSFD.FileName = "交易日志-批量导出.txt";

                    if (sqlSFD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {

                        // Export runs off the UI thread because each day can need a download. The
                        // dialog is disposed right after, so only its file name string is used
                        // inside the task.
                        Task.Run(() =>
                        {
                            BatchExportQuantizationLog(sqlSFD.FileName);
                        });
                        sqlSFD.Dispose();
                    }
                });
            }
        }

        /// <summary>
        /// Restarts the pull for the newly chosen day; with no trade selected nothing is scheduled,
        /// and the selection handler starts the pull later.
        /// </summary>
        private void QueryDateChangedFunc()
        {
            //主要预防萌新 选中交易策略前选择了日志日期 没生效的问题
            if (_strTradeID!=null)
            {
                bToday = true;
                StartTimer(0);
            }
        }

        /// <summary>
        /// Defaults to the 30 s polling gap; callers pass 0 for an immediate tick and 100 for a
        /// short retry.
        /// </summary>
        private void StartTimer(int nextTime = 30000)
        {
            // Due time fires once; the period is infinite, so the callback must reschedule itself
            // to keep polling.
            _timer?.Change(nextTime, Timeout.Infinite);
        }

        /// <summary>
        /// 定时拉取日志
        /// </summary>
        private void Timer_callback(object state)
        {
            // With no trade, the view is emptied and no new tick is scheduled, so polling stays
            // stopped until a selection or date change calls StartTimer.
            if (_strTradeID == null)
            {
                Execute.OnUIThread(() =>
                {
                    if (_logView != null)
                    {
                        _logView.LogInfo = "";
                    }
                });
                return;
            }

            // Only one pull may run at a time; a busy tick retries after 100 ms instead of
            // starting a second pull.
            if (!IsIdle)
            {
                StartTimer(100);
                return;
            }

            // Marked busy until the chosen pull ends; each return path of the two pull methods
            // sets it back to true.
            IsIdle = false;
            //清除标记
            if (bToday || this.lastToday != DateTime.Today)
            {

                // Reset for a new day or trade: the offset restarts at 0, the exported text and
                // both kept copies are emptied, and the stop note is rearmed, after which the view
                // shows a loading notice.
                maxSend = 0;
                QuantizationStatic.TradeLogInfo = string.Empty;
                _strlogInfo = string.Empty;
                _strlogDescInfo = string.Empty;
                isClear = false;

                Execute.OnUIThread(() =>
                {
                    _logView.LogInfo = "";
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSendLogMessage>>().Publish(new QuantizationTradeSendLogMessage(false, "日志加载中..."));
                });
                bToday = false;

                //解决客户电脑系统时间错误，导致点开日志显示当日的情况                        2022/03/24
                if (lastToday != DateTime.Today)
                {
                    // On a day rollover the state moves to the new day; if assigning QueryDate
                    // runs its change callback, bToday is set again and an immediate tick is
                    // queued, so this pull quits and the next tick starts clean.
                    lastToday = DateTime.Today;
                    this.MaxValue = DateTime.Today;
                    QueryDate = DateTime.Today;
                }
            }

            //检查是否拉取历史数据，分为本地模式和正常模式
            if (QueryDate == DateTime.Today || !QuantizationStatic.IsZipLogModel)
            {
                CheckLogData();
            }
            else
            {
                CheckHistoryLogData();
            }
        }

        /// <summary>
        /// 检查日志数据
        /// </summary>
        private void CheckLogData()
        {
            // bWarn records that the stop note was written in this pass; bEnd records that the
            // server returned empty text rather than an error.
            bool bWarn = false;
            bool bEnd = false;
            // Loops until the server has nothing newer: each pass asks for the log from offset
            // maxSend, appends it, and stops once the returned offset stops advancing. A date or
            // trade change sets bToday, which drops out at once so the restart from offset zero is
            // not mixed with a stale pull.
            while (true)
            {
                // The code that sets bToday also calls StartTimer(0), so the next tick is already
                // queued and none is queued here.
                if (bToday)
                {
                    this.IsIdle = true;
                    return;
                }

                // The day is sent as yyyyMMdd; a nonzero ErrorNo ends this pass but still reaches
                // the 30 s reschedule below.
                var ret = QuantizationStatic.GetApi().QueryTradeLog(_strTradeID, maxSend, QueryDate.ToString("yyyyMMdd"));
                if (ret.ErrorNo != 0)
                    break;

                // Empty text means nothing newer is available; the loop ends and the tick is
                // rescheduled.
                if(ret.Result.logArr == null || ret.Result.logArr == "")
                {
                    bEnd = true;
                    break;
                }

                //如果返回了第一个文本 吧数据重置掉
                if (maxSend == 0)
                {
                    // The first chunk after a reset replaces the exported text instead of
                    // appending to it, and fills the emptied view copies.
                    Execute.OnUIThread(() =>
                    {
                        QuantizationStatic.TradeLogInfo = ret.Result.logArr;
                        SetText(ret.Result.logArr);
                    });
                }
                else
                {
                    Execute.OnUIThread(() =>
                    {
                        QuantizationStatic.TradeLogInfo += ret.Result.logArr;
                        // Past 10240000 in offset, new chunks still go into TradeLogInfo for
                        // export, but the view gets only a single stop note; isClear keeps that
                        // note from being written twice until the next reset.
                        if (maxSend >= 10240000)
                        {
                            if (!isClear)
                            {
                                isClear = true;
                                bWarn = true;
                                string strtimeInfo = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " 日志超过10M,终止拉取, 日志结束";
                                SetText(strtimeInfo);
                                return;
                            }
                        }
                        else
                        {
                            SetText(ret.Result.logArr);
                        }
                    });
                }


                // The server offset must grow for the loop to go on; an offset at or below maxSend
                // means no new text arrived. For example, offset 5000 after maxSend 0 sets maxSend
                // to 5000 and the next request starts there.
                if (ret.Result.offset <= maxSend)
                    break;
                maxSend = ret.Result.offset;
            }

            // The closing hint is added only in a pass that wrote the stop note and ended on empty
            // text, so later ticks, which find isClear already set, do not repeat it.
            if (bEnd && bWarn)
            {
                Execute.OnUIThread(() =>
                {
                    string strtimeInfo = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " 日志太大,导出日志或查看日志详情";
                    SetText(strtimeInfo);
                });
            }

            // Whatever ended the loop, apart from a bToday exit, the next poll is queued 30 s
            // later.
            IsIdle = true;
            StartTimer(30000);
        }

        /// <summary>
        /// 检查历史日志(压缩日志模式)
        /// </summary>
        private void CheckHistoryLogData()
        {
            try
            {
                // The cache file is named by user, trade and day, so one downloaded day is reused
                // on later views and by batch export.
                string path = string.Format(@"{0}\{1}\{2}_{3}.txt", QuantizationStatic.DefaultSavePath, QuantizationStatic.UserName, _strTradeID, QueryDate.ToString("yyyyMMdd"));

                if (File.Exists(path))
                {
                    // A cached day is shown straight from disk with no server call.
                    FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                    StreamReader m_streamReader = new StreamReader(fs, Encoding.UTF8);
                    string strLog = m_streamReader.ReadToEnd();
                    // The full text is kept for export before the display copy is cut.
                    QuantizationStatic.TradeLogInfo = strLog;
                    bool bWarn = false;
                    //最大不能超过10M
                    if (strLog.Length > 10240000)
                    {
                        bWarn = true;
                        strLog = strLog.Substring(0, 10240000);
                        int index = strLog.LastIndexOf("\n");
                        if (index != -1)
                            strLog = strLog.Substring(0, index);
                    }
                    fs.Close();
                    m_streamReader.Close();

                    Execute.OnUIThread(() =>
                    {
                        SetText(strLog);

                        if (bWarn)
                        {
                            string strtimeInfo = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " 日志太大,导出日志或查看日志详情";
                            SetText(strtimeInfo);
                        }
                    });
                    // Nothing is rescheduled on this path: a cached past day is shown once and not
                    // polled again until the date or trade changes.
                    IsIdle = true;
                    return;
                }

                // A nonzero status means the body holds an error text rather than a zip archive.
                var ret2 = QuantizationStatic.GetApi().QueryHistoryTradeLog(_strTradeID, QueryDate.ToString("yyyyMMdd"),out int status);
                if (status != 0)
                {
                    // The error body is decoded with the system default encoding before it is
                    // searched and shown.
                    string strError = System.Text.Encoding.Default.GetString(ret2);
                    // A maintenance reply switches this session to plain server polling and
                    // retries at once through CheckLogData.
                    if(strError.IndexOf("系统正在维护") !=-1)
                    {
                        QuantizationStatic.IsZipLogModel = false;
                        IsIdle = true;
                        StartTimer(0);
                        return;
                    }
                    else
                    {
                        // Any other error is shown in place of the log; nothing is rescheduled, so
                        // the day stays unloaded until the date or trade changes.
                        Execute.OnUIThread(() =>
                        {
                            _logView.LogInfo = strError;
                            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSendLogMessage>>().Publish(new QuantizationTradeSendLogMessage(true, strError));
                        });
                    }

                    IsIdle = true;
                    return;
                }

                // Each archive entry is written to the same cache file for the trade and day, so a
                // later entry replaces an earlier one. After unpacking, the timer fires again so
                // the cached file is read and shown by the branch above.
                using (ZipInputStream zipfiles = new ZipInputStream(new MemoryStream(ret2)))
                {
                    while ((zipfiles.GetNextEntry()) != null)
                    {
                        // The user's folder under DefaultSavePath is created on demand.
                        path = string.Format(@"{0}\{1}",QuantizationStatic.DefaultSavePath, QuantizationStatic.UserName);
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }

                        path = path + $"\\" + _strTradeID + "_" + QueryDate.ToString("yyyyMMdd") + ".txt";
                        //创建日志文件成功
                        using (FileStream fs = File.Create(path + ".tmp"))
                        {
                            // Copies the entry in 5120-byte blocks until Read returns 0.
                            int size = 5120;
                            byte[] bt = new byte[5120];
                            while (true)
                            {
                                size = zipfiles.Read(bt, 0, bt.Length);
                                if (size <= 0)
                                    break;
                                fs.Write(bt, 0, size);
                            }
                            fs.Close();
                        }
                        // Deleting first lets the move replace an older copy; File.Delete does not
                        // throw when the file is absent.
                        File.Delete(path);
                        File.Move(path + ".tmp", path);
                    }
                }

                IsIdle = true;
                StartTimer(0);
            }
            catch (Exception ex)
            {
                // Any failure, such as an unreadable archive or a file error, is shown as the log
                // text, and no tick is scheduled afterwards.
                IsIdle = true;
                Execute.OnUIThread(() =>
                {
                    _logView.LogInfo = ex.Message;
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSendLogMessage>>().Publish(new QuantizationTradeSendLogMessage(true, ex.Message));
                });
            }
        }

        /// <summary>
        /// 批量导出 
        /// </summary>
        /// <param name="strTotalPath"></param>
        private void BatchExportQuantizationLog(string strTotalPath)
        {
            // Runs on a worker thread started by ExporBatchLogCommand; the range is swapped the
            // same way as there, and days from today on are never exported because the loop stops
            // before DateTime.Today.
            QuantizationStatic.TradeBatchLogInfo = "";
            DateTime queryEnd = this.QueryEndDate;
            DateTime queryStart = QueryStartDate;
            if (queryStart > QueryEndDate)
            {
                queryEnd = queryStart;
                queryStart = QueryEndDate;
            }
            //三种情况 本地 缓存 网络
            //把日志存起来
            while (queryStart <= queryEnd && queryStart < DateTime.Today)
            {
                try
                {
                    string path = string.Format(@"{0}\{1}\{2}_{3}.txt", QuantizationStatic.DefaultSavePath, QuantizationStatic.UserName, _strTradeID, queryStart.ToString("yyyyMMdd"));

                    if (File.Exists(path))
                    {
                        using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                        using (StreamReader m_streamReader = new StreamReader(fs, Encoding.UTF8))
                        {
                            string strLog = m_streamReader.ReadToEnd();
                            // The batch text is kept apart from TradeLogInfo, so the single-day
                            // view and its export are untouched.
                            QuantizationStatic.TradeBatchLogInfo += strLog;
                        }
                        queryStart = queryStart.AddDays(1);
                        continue;
                    }

                    var ret2 = QuantizationStatic.GetApi().QueryHistoryTradeLog(_strTradeID, queryStart.ToString("yyyyMMdd"), out int status);

                    if (status == 0)
                    {
                        // An archive with no entries writes nothing and leaves path unchanged, so
                        // that day is also skipped by the check below.
                        using (ZipInputStream zipfiles = new ZipInputStream(new MemoryStream(ret2)))
                        {
                            while ((zipfiles.GetNextEntry()) != null)
                            {
                                path = string.Format(@"{0}\{1}", QuantizationStatic.DefaultSavePath, QuantizationStatic.UserName);
                                if (!Directory.Exists(path))
                                {
                                    Directory.CreateDirectory(path);
                                }

                                path = path + $"\\" + _strTradeID + "_" + queryStart.ToString("yyyyMMdd") + ".txt";
                                //创建日志文件成功
                                using (FileStream fs = File.Create(path + ".tmp"))
                                {
                                    int size = 5120;
                                    byte[] bt = new byte[5120];
                                    while (true)
                                    {
                                        size = zipfiles.Read(bt, 0, bt.Length);
                                        if (size <= 0)
                                            break;
                                        fs.Write(bt, 0, size);
                                    }
                                    fs.Close();
                                }
                                File.Delete(path);
                                File.Move(path + ".tmp", path);

                            }
                        }
                    }

                    // After a successful download the day is not advanced, so the loop comes round
                    // and reads the new cache file. A failed download leaves no file, and the day
                    // is skipped.
                    if (!File.Exists(path))
                    {
                        queryStart = queryStart.AddDays(1);
                    }
                }
                catch
                {
                    // Any exception, such as a bad archive or a read error, skips the day so the
                    // loop moves on.
                    queryStart = queryStart.AddDays(1);
                }
            }

            try
            {
                // The collected text is written as UTF-8 over the chosen file; when no day could
                // be loaded, the file is still created but holds no log text.
                using (FileStream fs = new FileStream(strTotalPath, FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter m_streamWriter = new StreamWriter(fs, Encoding.UTF8))
                    {
                        m_streamWriter.Write(QuantizationStatic.TradeBatchLogInfo);
                        m_streamWriter.Close();
                    }
                    fs.Close();
                    MessageBox.Info("日志导出完毕.", "温馨提示");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, "导出错误");
            }
        }

        /// <summary>
        /// Theme switches after open are applied to the editor using the theme name carried in the
        /// message.
        /// </summary>
        public void MsgHandle(ThemeChangedMessage value, string srcHandleID = null)
        {
            _codeEdit?.SetThemes(value.ThemeName);
        }

        /// <summary>
        /// 从头部添加日志
        /// </summary>
        private void SetText(String strPush)
        {
            //先格式化 再截取
            string[] strSp = strPush.Split(new char[] {'\n'});
            // Each nonempty line is moved to the front, so lines reverse within a chunk as well: a
            // chunk "a\nb\n" followed by "c\n" leaves "c\nb\na\n". Empty pieces from blank lines
            // or a trailing newline are dropped here but kept in the arrival-order copy.
            foreach(var itemText in strSp)
            {
                if (itemText.Length > 0)
                {
                    string strInfo = itemText + "\n";
                    _strlogInfo = _strlogInfo.Insert(0, strInfo);
                }
            }

            _strlogDescInfo += strPush;
            // Callers reach this through Execute.OnUIThread, since SetReadLog writes to the log
            // control.
            SetReadLog();
        }

        /// <summary>
        /// 发送进度条显示的LOG
        /// </summary>
        private void SetReadLog()
        {
            string strInfo = string.Empty;
            // When OutputLogDesc is set the newest-first copy is shown, otherwise the
            // arrival-order copy; changing the flag rebuilds the view from the kept text with no
            // new pull.
            if(OutputLogDesc)
            {
                strInfo = _strlogInfo;
            }
            else
            {
                strInfo = _strlogDescInfo;
            }

            // The log control and subscribers of QuantizationTradeSendLogMessage get the same
            // text, flagged false here, whereas the error paths flag it true.
            _logView.LogInfo = strInfo;
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSendLogMessage>>().Publish(new QuantizationTradeSendLogMessage(false, strInfo));
        }

        /// <summary>
        /// 策略代码跟随切换
        /// </summary>
        /// <param name="code"></param>
        private void QuantizationStrategyCodeMessageHandle(QuantizationStrategyCodeMessage code)
        {
            try
            {
                // The editor is read-only to the user, but its text is replaced by each code
                // message.
                _codeEdit.Text = code.StrCode;

                if (!string.IsNullOrEmpty(code.StrCodeExtend))
                {
                    // StrCodeExtend carries the editor state as JSON for TextAreStatus; a parse
                    // failure or a missing editor is swallowed by the catch, leaving any text
                    // already set.
                    var objTextStatus = JsonConvert.DeserializeObject<TextAreStatus>(code.StrCodeExtend);

                    if (objTextStatus != null)
                    {
                        // int.MinValue marks a missing selection, and then the editor keeps its
                        // default caret and scroll.
                        if (objTextStatus.SelectionLength != int.MinValue && objTextStatus.SelectionStart != int.MinValue)
                        {
                            _codeEdit.RestoreTextAreaStatus(objTextStatus.SelectionStart, objTextStatus.SelectionLength, objTextStatus.HorizontalOffset, objTextStatus.VerticalOffset, objTextStatus.IsFoldedSource);
                        }
                    }
                }
            }
            catch { }

        }

        /// <summary>
        /// 交易选中变动事件
        /// </summary>
        /// <param name="selectTrade"></param>
        private void QuantizationTradeSelectedMessageHandle(QuantizationTradeSelectedMessage selectTrade)
        {
            // A message for the trade already shown only updates the names; a different trade, or
            // a deselection to null, restarts the log for today.
            if (_strTradeID != selectTrade.TradeId)
            {
                _strTradeID = selectTrade.TradeId;
                TradeName = selectTrade.TradeName;
                StrategyName = selectTrade.StrategyName;
                IsShowName = _strTradeID != null;

                //清除标记
                if (QueryDate != DateTime.Today)
                {
                    QueryDate = DateTime.Today;
                }
                else
                {
                    bToday = true;
                    StartTimer(0);
                }

                //查询范围取交易的创建时间作为左边界    2023/03/16
                try
                {
                    // The trade start is cut to its day by formatting and reparsing, so a start in
                    // mid-afternoon yields that day's midnight as MinValue; an unparsable value
                    // falls back to today.
                    var dateTradeStart = Convert.ToDateTime(selectTrade.TradeStartTime);
                    var strDateTradeStart = dateTradeStart.ToString("yyyyMMdd");
                    MinValue = DateTime.ParseExact(strDateTradeStart, "yyyyMMdd", CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    MinValue = DateTime.Today;
                }

                // The default range goes back seven days, but never before the trade start.
                QueryStartDate = System.DateTime.Today.AddDays(-7);
                if(QueryStartDate< MinValue)
                {
                    QueryStartDate = MinValue;
                }
            }
            else
            {
                // For the same trade, the names are refreshed in place and polling continues
                // undisturbed.
                if (TradeName != selectTrade.TradeName)
                {
                    //修改交易名称
                    TradeName = selectTrade.TradeName;
                }
                if (StrategyName != selectTrade.StrategyName)
                {
                    //修改策略名称
                    StrategyName = selectTrade.StrategyName;
                }
            }
        }
    }
}
