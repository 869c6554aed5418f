/*
 * Shows a trade's log text in an AvalonEdit editor and fetches that text on a one-shot thread
 * timer. OnOpened finds the editor, loads its highlighting and creates the timer. Depending on
 * Title, it subscribes one of two handlers to StrategyMallTradeMessage. Those handlers and date
 * changes set _tradeId and IsNewQuery, then fire the timer at once. TimerRunProc uses IsIdle to
 * keep one query running at a time and resets the view on a new query or a new day. It then either
 * pages through the server log by offset or reads and downloads a zipped history file. Only the
 * view whose title matches re-arms the timer for 30-second polling.
 */
using ICSharpCode.AvalonEdit;
using ICSharpCode.SharpZipLib.Zip;
using QUABERIX.Core;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.PTrade.Quantization.Models;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export("QueryStrategyMallLogViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryStrategyMallLogViewModel : QueryPlugin
    {         
        #region 字段 
        /// <summary>
        /// Created disarmed; each DelayGoNextQuery call makes it fire exactly once, so every tick
        /// that wants another must re-arm it.
        /// </summary>
        private Timer _Timer;

        private string _tradeId;

        private TextEditor _logView;

        /// <summary>
        /// Compared with DateTime.Today on each tick to detect a day rollover.
        /// </summary>
        private DateTime _today;              //今天日期

        /// <summary>
        /// Server-returned position where the next page of today's log starts; kept between ticks
        /// so each poll appends only new text.
        /// </summary>
        private int _offset = 0;              //当日偏移量

        /// <summary>
        /// Set by message handlers and date changes; RunNewQuery checks it before every page so it
        /// can drop a paging run that belongs to the old query.
        /// </summary>
        private bool IsNewQuery;              //是否需要重新开始查询日志
        #endregion
        #region 属性
        public DateTime QueryDate
        {
            get { return GetValue(() => QueryDate); }
            // The change callback starts a fresh query for the selected date.
            set { SetValue(() => QueryDate, value, OnQueryDateChange); }
        }

        public DateTime MinValue
        {
            get { return GetValue(() => MinValue); }
            set { SetValue(() => MinValue, value); }
        }

        public DateTime MaxValue
        {
            get { return GetValue(() => MaxValue); }
            set { SetValue(() => MaxValue, value); }
        }
        #endregion
        #region 构造方法
        public QueryStrategyMallLogViewModel()
        {
            this._today = DateTime.Today;
        }

        public override void OnOpened()
        {
            MaxValue = DateTime.Today;
            QueryDate = DateTime.Today;
            // Located by name in the view's visual tree.
            _logView = VisualTreeOper.FindFirstVisualChild<TextEditor>(this.View, "logView");
            if (_logView != null)
            {
                // Highlighting is read from a resource in this assembly and applied only when the
                // resource exists.
                var strReader = base.GetType().Assembly.GetManifestResourceStream("ICSharpCode.AvalonEdit.Resources.Xml.xshd");
                if (strReader != null)
                {
                    _logView.SyntaxHighlighting = ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.Load(new XmlTextReader(strReader), ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance);
                }
            }

            _offset = 0;
            if (_Timer == null)
            {
                // Both due time and period are Infinite, so the timer does nothing until
                // DelayGoNextQuery arms it.
                _Timer = new Timer(TimerRunProc, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            }

            // The title picks the mode: this view follows every trade message and polls, while the
            // other view follows only history messages.
            if (this.Title == "资金日志")
            {
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<StrategyMallTradeMessage>>().Subscribe(GetStrategyId);
                this._tradeId = QuantizationStatic.StrategyMallTradeId;
                if (!string.IsNullOrEmpty(this._tradeId))
                {
                    // Queries immediately if a trade was already chosen before the view opened.
                    DelayGoNextQuery(0);
                }
            }
            else
            {
                // Keeps the date range at today until a history message widens it.
                this.MinValue = DateTime.Today;
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<StrategyMallTradeMessage>>().Subscribe(GetHistoryStrategyId);
            }
        }

        protected async override Task Refresh()
        {
            // Refresh does not query directly; it schedules a tick so that the IsIdle guard still
            // applies.
            DelayGoNextQuery(100);
            await Task.Delay(1);
        }
        #endregion
        #region 方法

        private void OnQueryDateChange()
        {
            // Without a trade there is nothing to query, so a date change only takes effect once a
            // trade is known.
            if (this._tradeId != null)
            {
                IsNewQuery = true;
                DelayGoNextQuery(0);
            }
        }

        private void TimerRunProc(object sender)
        {
            // With no trade chosen the view is emptied and the timer is not re-armed.
            if (_tradeId == null)
            {
                Execute.OnUIThread(() =>
                {
                    _logView.Clear();
                });
                return;
            }
            // A query is still running, so retry after 100 ms rather than overlap it.
            if (!IsIdle)
            {
                DelayGoNextQuery(100);
                return;
            }
            IsIdle = false;
            // After midnight, or on a new trade or date, the offset restarts at 0 and old text is
            // cleared before fetching.
            if (IsNewQuery || _today != DateTime.Today)
            {
                _offset = 0;
                Execute.OnUIThread(() =>
                {
                    _logView.Clear();
                });
                IsNewQuery = false;
                if (_today != DateTime.Today)
                {
                    _today = DateTime.Today;
                    this.MaxValue = DateTime.Today;
                    this.QueryDate = DateTime.Today;
                }
            }

            // Today's log, or any date when zip mode is off, is paged from the server; past dates
            // in zip mode go to the history path.
            if (QueryDate == DateTime.Today || !QuantizationStatic.IsZipLogModel)
            {
                RunNewQuery();
            }
            else
            {
                RunHistoryQuery();
            }
        }

        private void DelayGoNextQuery(int waitTime = 30000)
        {
            // The period is Infinite, so this schedules a single tick; 30000 ms is the polling
            // interval.
            _Timer?.Change(waitTime, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// 新查询日志
        /// </summary>
        private void RunNewQuery()
        {
            // Each call returns text and the next offset. For example, offset 0 returns a page and
            // 500, so the next call asks from 500. Paging stops on an error, empty text or an
            // offset of 0 or less.
            while (true)
            {
                if (IsNewQuery)
                {
                    IsIdle = true;
                    return;
                }
                var ret = QuantizationStatic.GetApi().QueryTradeLog(_tradeId, _offset, QueryDate.ToString("yyyyMMdd"));
                if (ret.ErrorNo != 0 || ret.Result.logArr == null || ret.Result.logArr == "")
                {
                    break;
                }
                //文本内容合并
                Execute.OnUIThread(() =>
                {
                    _logView.AppendText(ret.Result.logArr);
                });

                if (ret.Result.offset > 0)
                {
                    _offset = ret.Result.offset;
                }
                else break;
            }
            IsIdle = true;

            // Only this view keeps polling; the other view shows the log once.
            if (this.Title == "资金日志")
            {
                DelayGoNextQuery();
            }
        }

        /// <summary>
        /// 查询历史日志
        /// </summary>
        private void RunHistoryQuery()
        {
            try
            {
                var strPath = string.Format("{0}\\{1}\\{2}_{3}.log", "Logs", QuantizationStatic.UserName, _tradeId, QueryDate.ToString("yyyyMMdd"));
                // A file downloaded earlier is shown as-is, and no further tick is scheduled.
                if (File.Exists(strPath))         //如果已经生成了日志文件则直接读取
                {
                    FileStream fs = new FileStream(strPath, FileMode.Open, FileAccess.Read);
                    StreamReader sr = new StreamReader(fs, System.Text.Encoding.UTF8);
                    var strLog = sr.ReadToEnd();

                    fs.Close();
                    sr.Close();

                    Execute.OnUIThread(() =>
                    {
                        _logView.AppendText(strLog);
                    });
                    IsIdle = true;
                    return;
                }
                int errorNo;
                var result = QuantizationStatic.GetApi().QueryHistoryTradeLog(_tradeId, QueryDate.ToString("yyyyMMdd"), out errorNo);
                if (errorNo != 0)           //如果不是0，可能是因为当前起的Server不支持查询压缩文件，仅仅实现了New的方法，因此先将标志设为False，并启动一次查询，这样就会从New这边查询
                {
                    // The error payload is decoded as text with the system default encoding.
                    var strError = System.Text.Encoding.Default.GetString(result);
                    if (strError.IndexOf("Invalid module name:") != -1)
                    {
                        QuantizationStatic.IsZipLogModel = false;
                        IsIdle = true;
                        DelayGoNextQuery(0);
                        return;
                    }
                    Execute.OnUIThread(() =>
                    {
                        _logView.AppendText(strError);
                    });
                    IsIdle = true;
                    return;
                }
                // Every entry is written to the same path, so the last entry wins.
                using (ZipInputStream s = new ZipInputStream(new MemoryStream(result)))
                {
                    while (s.GetNextEntry() != null)
                    {
                        strPath = string.Format("{0}\\{1}", "Logs", QuantizationStatic.UserName);
                        if (!Directory.Exists(strPath))
                        {
                            Directory.CreateDirectory(strPath);
                        }
                        strPath = strPath + "\\" + _tradeId + "_" + QueryDate.ToString("yyyyMMdd") + ".log";
                        // Writing to .tmp first and then moving it means the File.Exists check
                        // above never sees a half-written log.
                        using (FileStream outDStream = File.Create(strPath + ".tmp"))
                        {
                            int size = 5 * 1024;
                            byte[] data = new byte[size];

                            while (true)
                            {
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    outDStream.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            outDStream.Close();
                        }
                        if (File.Exists(strPath))
                        {
                            File.Delete(strPath);
                        }
                        File.Move(strPath + ".tmp", strPath);
                    }
                }
                IsIdle = true;
                // The immediate re-tick finds the new file and displays it through the cached-file
                // branch.
                DelayGoNextQuery(0);
            }
            catch (Exception ex)
            {
                Execute.OnUIThread(() =>
                {
                    // Any failure is shown in the log view itself; only the polling view retries
                    // after 30 seconds.
                    _logView.AppendText(ex.Message);
                });
                IsIdle = true;
                if (this.Title == "资金日志")
                {
                    DelayGoNextQuery();
                }
            }
        }

        private void GetStrategyId(StrategyMallTradeMessage msg)
        {
            // A repeat of the current trade is ignored, so the text already loaded is not
            // reloaded.
            if (this._tradeId == msg.TradeId)
            {
                return;
            }
            this._tradeId = msg.TradeId;
            if (this.QueryDate != msg.Date)
            {
                // A different date goes through the QueryDate setter, whose change callback starts
                // the query, so returning avoids a second start.
                this.QueryDate = msg.Date;
                return;
            }
            IsNewQuery = true;
            DelayGoNextQuery(0);
        }

        private void GetHistoryStrategyId(StrategyMallTradeMessage msg)
        {
            // This view reacts only to messages marked as history.
            if (!msg.IsHistory)
            {
                return;
            }
            if (this._tradeId == msg.TradeId)
            {                
                return;
            }
            // QueryDate is set before _tradeId, so the change callback still sees the old trade;
            // the explicit re-tick below starts the query for the new one.
            this.QueryDate = msg.Date;
            this.MaxValue = DateTime.Today;
            // Limits date selection to the range from the message's date up to today.
            this.MinValue = this.QueryDate;
            this._tradeId = msg.TradeId;
            Execute.OnUIThread(() =>
            {
                // The offset is reset and the view cleared on the UI thread before the queued tick
                // runs.
                _offset = 0;
                _logView.Clear();
            });
            DelayGoNextQuery(0);
        }
        #endregion
    }
}
