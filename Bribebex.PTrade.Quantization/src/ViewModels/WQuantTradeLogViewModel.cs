/*
 * Shows a portfolio's trade log in an AvalonEdit editor and refreshes it from a one-shot timer.
 * UpdateParam sets the portfolio ID and name and arms the timer. TimerCallback runs on a
 * thread-pool thread and uses IsIdle so that only one pass runs at a time. For today, or when
 * zip-log mode is off, Request pages the live log from offset iFirstNo and rearms after 30 s. For
 * an earlier day, BackRequest shows the locally cached file if there is one; otherwise it
 * downloads a zip, stores it in the cache and rearms at once so the next tick reads the cache.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using ICSharpCode.SharpZipLib.Zip;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.WPF.Core;
namespace Bribebex.PTrade.Quantization.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("WQuantTradeLogViewModel", typeof(IPlugin))]
    public class WQuantTradeLogViewModel : QueryPlugin
    {
        #region 构造函数
        public WQuantTradeLogViewModel()
        {
            // No portfolio ID is set yet, so the setter's callback skips the clear and the timer
            // start.
            this.QueryDate = DateTime.Today;
        }
        #endregion

        #region 属性定义

        public DateTime QueryDate
        {
            get { return GetValue(() => QueryDate); }
            set
            {
                // A date change restarts the log from offset 0 and fires the timer at once, but
                // only once a portfolio is selected.
                SetValue(() => QueryDate, value, () =>
                {
                    if (this.strPortfolioModelID != null)
                    {
                        iFirstNo = 0;
                        textEditor.Clear();
                        ControlTimer(0);
                    }
                });
            }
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

        public string TradeName
        {
            get { return GetValue(() => TradeName); }
            set { SetValue(() => TradeName, value); }
        }
        #endregion
        #region Event和Init代码
        public override void OnOpened()
        {                        
            this.MaxValue = DateTime.Today;
            this.QueryDate = DateTime.Today;
            
            // Without an editor in the view, highlighting is skipped.
            textEditor = VisualTreeOper.FindFirstVisualChild<TextEditor>(this.View);
            if (textEditor != null)
            {
                Stream stream = this.GetType().Assembly.GetManifestResourceStream("Bribebex.PTrade.Quantization.Views.TradeLog.xshd");
                if (stream != null)
                {
                    textEditor.SyntaxHighlighting = HighlightingLoader.Load(new XmlTextReader(stream), HighlightingManager.Instance);
                }
            }
            iFirstNo = 0;

            if (ucTimer == null)
            {
                // Due time and period are both -1, so the timer is created stopped; only
                // ControlTimer starts it.
                ucTimer = new Timer(this.TimerCallback, null, -1, -1);
            }
            // A portfolio chosen before the view opened starts loading now.
            if (!string.IsNullOrEmpty(strPortfolioModelID))
            {
                ControlTimer(0);
            }
        }

        public override void UpdateParam(object param)
        {
            // param is expected to be a string array holding the portfolio ID at [0] and the
            // display name at [1].
            string[] ss = param as string[];
            // Selecting the same portfolio again keeps the current log and offset.
            if (strPortfolioModelID == ss[0])
            {
                return;
            }
            this.MaxValue = DateTime.Today;
            this.QueryDate = DateTime.Today;
            
            strPortfolioModelID = ss[0];
            this.TradeName = ss[1];
            // Before OnOpened there is no editor; the timer stays unarmed and OnOpened starts it
            // later.
            if (this.textEditor == null)
            {
                return;
            }
            Execute.OnUIThread(() =>
            {
                iFirstNo = 0;
                this.textEditor.Clear();
            });
            // An empty ID stops the timer, because ControlTimer(-1) disables it.
            if (string.IsNullOrEmpty(strPortfolioModelID))
            {
                this.ControlTimer(-1);
                return;
            }
            ControlTimer(1000);
        }

        protected async override Task Refresh()
        {
            await Task.Delay(1);
            // A manual refresh runs a pass after 100 ms.
            ControlTimer(100);
        }    
        #endregion

        #region Private Methods
        /// <summary>
        /// The period is always -1, so each call schedules exactly one callback, and every pass has
        /// to rearm the timer itself. A delay of -1 disables the timer, and 0 fires it immediately.
        /// </summary>
        private void ControlTimer(int delay = 30000)
        {
            if (ucTimer != null)
            {
                ucTimer.Change(delay, -1);
            }
        }
        #endregion

        #region Private Fields
        private Timer ucTimer;
        private string strPortfolioModelID;        
        private TextEditor textEditor = null;
        /// <summary>
        /// Compared with DateTime.Today on each tick to detect that the day has changed.
        /// </summary>
        private DateTime TodayDate = DateTime.Today;
        /// <summary>
        /// Paging offset sent to QueryTradeLog; it is reset to 0 whenever the editor is cleared.
        /// </summary>
        private int iFirstNo = 0;
        #endregion

        #region Private Methods：HttpRequest
        private void Request()
        {
            while(true)
            {
                var ret = QuantizationStatic.GetApi().QueryTradeLog(strPortfolioModelID, iFirstNo, this.QueryDate.ToString("yyyyMMdd"));
                if (ret.ErrorNo == 0)
                {
                    // A null or empty page means there is nothing new, so the pass ends.
                    if (ret.Result.logArr == null) break;
                    if (ret.Result.logArr == "") break;
                    Execute.OnUIThread(() =>
                    {
                        textEditor.AppendText(ret.Result.logArr);
                    });
                    // A page with no positive offset still gets appended, but it ends the pass and
                    // the same offset is asked for again on the next tick.
                    if (ret.Result.offset > 0)
                    {
                        iFirstNo = ret.Result.offset;
                    }
                    else break;
                }
                else
                {
                    // A server error ends the pass quietly; the 30 s rearm below still runs.
                    break;
                }
            }
            // Releases the IsIdle guard so the next tick can run.
            this.IsIdle = true;
            ControlTimer(30000);
        }

        
        //日志回溯接口
        private void BackRequest()
        {          
            try
            {
                // The cache path is QuantLogPath\UserName\{portfolio}_{yyyyMMdd}.log.
                string strPath = string.Format("{0}\\{1}\\{2}_{3}.log", QuantizationStatic.QuantLogPath, QuantizationStatic.UserName, this.strPortfolioModelID, this.QueryDate.ToString("yyyyMMdd"));
                // 如果本地没有缓存，直接向服务端请求
                if (File.Exists(strPath))
                {
                    // A cached past-day log is shown whole and the timer is not rearmed, because a
                    // past log does not grow.
                    FileStream fs = new FileStream(strPath, FileMode.Open, FileAccess.Read);
                    StreamReader sr = new StreamReader(fs, System.Text.Encoding.UTF8);
                    string strLog = sr.ReadToEnd();
                    fs.Close();sr.Close();
                    Execute.OnUIThread(() =>
                    {
                        textEditor.AppendText(strLog);                        
                    });
                    this.IsIdle = true;
                    return;
                }
                int errorCode;
                byte[] zipData = QuantizationStatic.GetApi().QueryHistoryTradeLog(strPortfolioModelID, this.QueryDate.ToString("yyyyMMdd"), out errorCode);
                //解析服务端的返回 
                if (errorCode != 0)
                {
                    // The error body is decoded as text. A "log file not found" message turns zip
                    // mode off for every view, and an immediate retry then goes through Request.
                    string strError = System.Text.Encoding.Default.GetString(zipData);
                    if (strError.IndexOf("未找到指定的日志文件") != -1)
                    {
                        QuantizationStatic.IsZipLogModel = false;
                        this.IsIdle = true;
                        ControlTimer(0);
                        return; 
                    }
                    // Any other error is shown in the editor and the timer stays stopped.
                    Execute.OnUIThread(() =>
                    {
                        textEditor.AppendText(strError);
                    });
                    this.IsIdle = true;
                    return;
                }

                using (ZipInputStream zipstream = new ZipInputStream(new MemoryStream(zipData)))
                {
                    // Every entry is written to the same path, so the last entry is the one kept.
                    while (zipstream.GetNextEntry() != null)
                    {
                        //每个用户对应一个目录，在这个目录下缓存历史回溯日志。
                        strPath = string.Format("{0}\\{1}", QuantizationStatic.QuantLogPath, QuantizationStatic.UserName);
                        if (!Directory.Exists(strPath))
                        {
                            Directory.CreateDirectory(strPath);
                        }
                        strPath = strPath + "\\" + this.strPortfolioModelID + "_" + this.QueryDate.ToString("yyyyMMdd") + ".log";
                        // Writing to a .tmp file first and then replacing the .log means an
                        // interrupted download never leaves a partial .log that the cache check
                        // would accept.
                        using (FileStream fs = File.Create(strPath + ".tmp"))
                        {
                            int size = 5120;
                            byte[] buffer = new byte[5120];
                            while (true)
                            {
                                size = zipstream.Read(buffer, 0, buffer.Length);
                                if (size <= 0)
                                {
                                    break;
                                }
                                fs.Write(buffer, 0, size);
                            }
                            fs.Close();
                        }
                        // File.Delete does not throw when the file is absent, so this works on the
                        // first download too.
                        File.Delete(strPath);
                        File.Move(strPath + ".tmp", strPath);
                    }
                }
                this.IsIdle = true;
                // Rearms immediately; the next tick finds the cache file and displays it.
                ControlTimer(0);
                return;
            }
            catch (Exception ex)
            {
                // The exception text goes to the editor and the timer is not rearmed.
                Execute.OnUIThread(() => textEditor.AppendText(ex.Message));
                this.IsIdle = true;
                return;
            }
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Runs on a thread-pool thread, so editor work is marshalled through Execute.OnUIThread.
        /// </summary>
        private void TimerCallback(object a)
        {
            if (strPortfolioModelID == null)
            {
                return;
            }
            // A tick that arrives while a pass is still running is dropped. Request and
            // BackRequest set IsIdle back to true on every exit.
            if (this.IsIdle == false)
            {
                return;
            }
            this.IsIdle = false;
            // After midnight the log is cleared and the view moves to the new day. Setting
            // QueryDate there also runs the setter's reset.
            if (TodayDate != DateTime.Today)
            {
                iFirstNo = 0;
                Execute.OnUIThread(() =>
                {
                    this.textEditor.Clear();
                    this.TodayDate = DateTime.Today;
                    this.MaxValue = DateTime.Today;
                    this.QueryDate = DateTime.Today;
                });
            }
            // Today's log, or any day once zip mode is off, is read page by page from the live
            // API; older days go through the cached zip download.
            if ((QueryDate == DateTime.Today) || (QuantizationStatic.IsZipLogModel == false))
            {
                this.Request();
                return;
            }
            this.BackRequest();
        }
        #endregion
    }
}
