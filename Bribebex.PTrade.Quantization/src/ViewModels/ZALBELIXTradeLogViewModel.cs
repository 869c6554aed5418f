/*
 * Shows a trade strategy's log in an AvalonEdit text editor, polling through a one-shot timer.
 * OnOpened loads the syntax highlighting, creates the timer, subscribes to trade messages and
 * starts polling if a trade id is already known. Each tick, guarded by IsIdle, either pages the
 * log from the API by offset or, for a past date in zip-log mode, shows a cached file or downloads
 * and unzips the log into that cache. Every read path sets IsIdle back to true, but only some of
 * them rearm the timer. A new trade id or a new QueryDate clears the editor and restarts reading
 * from line zero.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using ICSharpCode.SharpZipLib.Zip;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export("ZALBELIXTradeLogViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZALBELIXTradeLogViewModel : QueryPlugin
    {
        public ZALBELIXTradeLogViewModel()
        {
            // Starting at today keeps the first tick from taking the day-change branch in
            // Callback.
            m_lastQueryDate = DateTime.Today;
        }

        public override void OnOpened()
        {
            MaxValue = DateTime.Today;
            QueryDate = DateTime.Today; 
            // Highlighting is applied only when an element named textEditor is found and the
            // embedded .xshd resource exists.
            m_textEditor = VisualTreeOper.FindFirstVisualChild<TextEditor>(View, "textEditor");
            if (m_textEditor != null)
            {
                var stream = GetType().Assembly.GetManifestResourceStream("Bribebex.PTrade.Quantization.Plugins.ZALBELIXTradeLogPlugin.Log.xshd");
                if (stream != null)
                { 
                    m_textEditor.SyntaxHighlighting = HighlightingLoader.Load(new XmlTextReader(stream), HighlightingManager.Instance);
                }
            } 

            m_logline = 0;
            if (m_timer == null)
            {
                // The timer is created stopped. Because its period is always Infinite, each
                // ResetTimer call fires exactly one tick.
                m_timer = new System.Threading.Timer(Callback, null, Timeout.Infinite, Timeout.Infinite);
            }

            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ZALBELIXTradeMessage>>().Subscribe(Event_ZALBELIXTradeMessage);

            m_tradeid = QuantizationStatic.ZALBELIXTradeId;
            if (!string.IsNullOrEmpty(m_tradeid))
            {
                // A due time of 0 fires the first read at once on a thread-pool thread.
                ResetTimer(0);
            }
        }

        protected override async Task Refresh()
        {
            // Refresh only schedules a tick 100 ms later; the short delay merely gives the method
            // an awaitable body.
            ResetTimer(100);
            await Task.Delay(1);
        }

        /// <summary>
        /// 计时器句柄
        /// </summary>
        private System.Threading.Timer m_timer;
        private string m_tradeid;
        /// <summary>
        /// 日志编辑框
        /// </summary>
        private TextEditor m_textEditor;
        /// <summary>
        /// 最新日期
        /// </summary>
        private DateTime m_lastQueryDate;
        /// <summary>
        /// 下次提取日志开始行数
        /// </summary>
        private int m_logline;

        /// <summary>
        /// 交易策略日志-历史查询：查询时间
        /// </summary>
        public DateTime QueryDate
        {
            get { return GetValue(() => QueryDate); }
            // The change callback runs QueryTradeLogByDate, which restarts the read for the newly
            // chosen date.
            set { SetValue(() => QueryDate, value, () => { QueryTradeLogByDate(); }); }
        }

        /// <summary>
        /// 日期最小值
        /// </summary>
        public DateTime MinValue
        {
            get { return GetValue(() => MinValue); }
            set { SetValue(() => MinValue, value); }
        }

        /// <summary>
        /// 日期最大值 
        /// </summary>
        public DateTime MaxValue
        {
            get { return GetValue(() => MaxValue); }
            set { SetValue(() => MaxValue, value); }
        }

        /// <summary>
        /// Does nothing until a trade id is known. Otherwise it resets the read position, clears
        /// the editor on the caller's thread and fires a tick at once.
        /// </summary>
        private void QueryTradeLogByDate()
        {
            if (m_tradeid == null)
                return;

            m_logline = 0;
            m_textEditor.Clear();
            ResetTimer(0);
        }

        private void Event_ZALBELIXTradeMessage(ZALBELIXTradeMessage msg)
        {
            // A message carrying the current trade id is ignored. A different id resets the date
            // to today and clears the editor and log position.
            if (m_tradeid == msg.TradeId)
                return;

            MaxValue = DateTime.Today;
            QueryDate = DateTime.Today;
            m_tradeid = msg.TradeId;
            Execute.OnUIThread(() =>
            {
                // 清除日志记录
                m_logline = 0;
                m_textEditor.Clear();
            });
          
            if (string.IsNullOrEmpty(m_tradeid))
            {
                // -1 equals Timeout.Infinite, so an empty trade id stops polling entirely; a real
                // id schedules a read after one second.
                ResetTimer(-1);
                return;
            }

            ResetTimer(1000);
        }

        /// <summary>
        /// 计时器回调函数
        /// </summary>
        private void Callback(object timerData)
        {
            // Runs on a thread-pool thread. A tick is dropped while no trade id is set or while a
            // previous read still holds IsIdle false, and such a dropped tick does not rearm the
            // timer.
            if (m_tradeid == null)
                return;

            if (!IsIdle)
                return;

            IsIdle = false;

            // When the day has rolled over since the last tick, reading restarts: position zero,
            // editor cleared and both dates moved to today on the UI thread.
            if( m_lastQueryDate != DateTime.Today)
            {
                m_logline = 0;
                Execute.OnUIThread(() =>
                {
                    m_textEditor.Clear();
                    m_lastQueryDate = DateTime.Today;
                    MaxValue = DateTime.Today;
                    QueryDate = DateTime.Today;
                });
            }

            // Today's log, or any date when zip-log mode is off, comes from the paged API; a past
            // date in zip-log mode comes from the zip path.
            if (QueryDate == DateTime.Today || !QuantizationStatic.IsZipLogModel)
            {
                GetTradeLog();
            }
            else
            {                
                GetZipHistoryTradeLog();
            }
        }


        /// <summary>
        /// Interval is in milliseconds: 0 fires at once, -1 stops the timer, and the default is 30
        /// seconds.
        /// </summary>
        private void ResetTimer(int interval = 30000)
        {
            if (m_timer != null)
                m_timer.Change(interval, Timeout.Infinite);
        }

        private void GetTradeLog()
        {
            while (true)
            {
                var ret = QuantizationStatic.GetApi().QueryTradeLog(m_tradeid, m_logline, QueryDate.ToString("yyyyMMdd"));
                if (ret.ErrorNo == 0 && ret.Result.logArr != null && ret.Result.logArr != "")
                {
                    Execute.OnUIThread(() =>
                    {
                        m_textEditor.AppendText(ret.Result.logArr);
                    });
                    if (ret.Result.offset > 0)
                    {
                        m_logline = ret.Result.offset;
                        continue;
                    }
                }
                break;
            }
            IsIdle = true;
            ResetTimer(30000); // 30秒执行一次
        }

        private void GetZipHistoryTradeLog()
        {
            try
            {
                // The cache path is LogPath\UserName\tradeid_yyyyMMdd.log. When that file exists
                // it is shown as is, and the timer is not rearmed.
                var path = string.Format(@"{0}\{1}\{2}_{3}.log", QuantizationStatic.LogPath, QuantizationStatic.UserName, m_tradeid, QueryDate.ToString("yyyyMMdd"));
                if (File.Exists(path))
                {
                    FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                    StreamReader sr = new StreamReader(fileStream, Encoding.UTF8);
                    var strLog = sr.ReadToEnd();
                    fileStream.Close();
                    sr.Close();
                    Execute.OnUIThread(() =>
                    {
                        m_textEditor.AppendText(strLog);
                    });
                    IsIdle = true;
                    return;
                }

                int code;
                var ret = QuantizationStatic.GetApi().QueryHistoryTradeLog(m_tradeid, QueryDate.ToString("yyyyMMdd"),  out code);
                if (code != 0)
                {
                    var strError = Encoding.Default.GetString(ret);
                    // If the server reports that no record exists for that day, zip-log mode is
                    // switched off and a tick fires at once, so Callback falls back to GetTradeLog
                    // for the same date.
                    if (strError.IndexOf("当天记录不存在") != -1)
                    {
                        QuantizationStatic.IsZipLogModel = false;
                        IsIdle = true;
                        ResetTimer(0);
                        return;
                    }

                    // Any other error text is shown in the editor, and polling stops until
                    // something calls ResetTimer again.
                    Execute.OnUIThread(() =>
                    {
                        m_textEditor.AppendText(strError);
                    });
                    IsIdle = true;
                    return;
                }

                // Each entry is written to a .tmp file and then moved over the .log path, so the
                // cache file appears only once it is fully written. If there are several entries,
                // the last one overwrites the others.
                using (ZipInputStream s = new ZipInputStream(new MemoryStream(ret)))
                {
                    ZipEntry theEntry;
                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        path = string.Format(@"{0}\{1}", QuantizationStatic.LogPath, QuantizationStatic.UserName);
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        path = path + @"\" + m_tradeid + "_" + QueryDate.ToString("yyyyMMdd") + ".log";
                        using (FileStream stream = File.Create(path + ".tmp"))
                        {
                            int size = 5120;
                            byte[] data = new byte[size];

                            while (true)
                            {
                                // Copies in chunks of up to 5120 bytes until Read returns 0 at the
                                // end of the entry.
                                size = s.Read(data, 0, data.Length); //读取解压数据长度
                                if (size > 0)
                                {
                                    stream.Write(data, 0, size);//解压
                                }
                                else
                                {
                                    break;
                                }
                            }
                            stream.Close();
                        }
                        File.Delete(path);
                        File.Move(path + ".tmp", path);
                    }
                }

                IsIdle = true;
                // The immediate tick finds the newly written cache file and displays it through
                // the branch above.
                ResetTimer(0);
            }
            catch (Exception ex)
            {
                // The exception message goes into the editor, and the timer is not rearmed.
                Execute.OnUIThread(() => m_textEditor.AppendText(ex.Message));
                IsIdle = true;
            }

        }
    }
}
