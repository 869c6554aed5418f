/*
 * Shows the selected strategy's trade log in an AvalonEdit editor and keeps it up to date with a
 * one-shot timer. OnOpened finds the editor and loads Python highlighting. It creates the timer
 * disarmed, subscribes to strategy-change messages, and starts polling only if a strategy id is
 * already set. Each tick uses IsIdle as a busy flag and resets the view when the day rolls over.
 * It then either pages through the log from the API by offset, or, for a past date in zip mode,
 * shows a cached local file or downloads a zip into that cache and fires again. Only the query
 * paths re-arm the timer, so a tick that returns early or ends on a cache hit, an error or an
 * exception is not rescheduled by itself.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System.ComponentModel.Composition;
using ICSharpCode.SharpZipLib.Zip;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using QUABERIX.Core;
using Bribebex.WPF.Core;
using System.Threading;
using System.Linq.Expressions;
using System.Xml;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    #region 策略日志查看
    [Export("KSAIV1TradeLogViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class KSAIV1TradeLogViewModel : QueryPlugin
    {

        #region 内部数据
        /// <summary>
        /// One-shot timer: every Change call passes Timeout.Infinite as the period, so each arming
        /// produces at most one callback.
        /// </summary>
        private Timer _timer;//定时器
        private string _tradeId;//所选策略 
        private TextEditor _logEditor;//查询日志输出目标

        /// <summary>
        /// When a tick sees that DateTime.Today differs from this value, it resets the offset,
        /// clears the editor and moves MaxValue and QueryDate to the new day.
        /// </summary>
        private DateTime _lastCheckDate;//最后检查的日期


        /// <summary>
        /// 下次查询开始
        /// </summary>
        private int _offset;

        #endregion
        public KSAIV1TradeLogViewModel()
        {
            // Starting at today means the first tick on the day the view is created does not
            // trigger the rollover reset.
            _lastCheckDate = DateTime.Today;
        }

        #region 查询月份
        /// <summary>
        /// 查询月份
        /// </summary>
        public DateTime QueryDate
        {
            get { return GetValue(() => this.QueryDate); }
            set
            {
                // SetValue is given QueryChanged as its callback, so the QueryDate assignments in
                // OnOpened, OnTimer and OnTradeChanged also run the restart logic in QueryChanged.
                SetValue
                (
                   () => this.QueryDate,
                   value,
                   QueryChanged
                 );
            }
        }


        #endregion

        #region 最小时间
        /// <summary>
        /// 最小时间
        /// </summary>
        public DateTime MinValue
        {
            get { return GetValue(() => this.MinValue); }
            set
            {
                SetValue
                (
                   () => this.MinValue,
                   value
                 );
            }
        }


        #endregion

        #region 最大时间
        /// <summary>
        /// 最大时间
        /// </summary>
        public DateTime MaxValue
        {
            get { return GetValue(() => this.MaxValue); }
            set
            {
                SetValue
                (
                   () => this.MaxValue,
                   value
                 );
            }
        }


        #endregion

        /// <summary>
        /// 界面打开处理
        /// </summary>
        public override void OnOpened()
        {

            MaxValue = DateTime.Today;
            QueryDate = DateTime.Today;
            //获取输出日志窗口
            _logEditor = View.FindFirstVisualChild<TextEditor>("TextEditor");
            if (_logEditor != null)
            {
                //设置语法加载器

                Stream shd = GetType().Assembly.GetManifestResourceStream("Bribebex.PTrade.Quantization.Common.Main.PythonHighlighting.xshd");
                // If the embedded highlighting resource is not found, the editor keeps its default
                // highlighting.
                if (shd != null)
                {
                    _logEditor.SyntaxHighlighting = HighlightingLoader.Load(new XmlTextReader(shd), HighlightingManager.Instance);
                }
            }
            // Offset 0 makes the first API request read the log from its beginning.
            this._offset = 0;

            if (_timer == null)
            {
                // A due time of -1 creates the timer disarmed; it fires only after ResetTimer arms
                // it. The null check keeps a single timer if OnOpened runs again.
                _timer = new Timer(OnTimer, null, -1, Timeout.Infinite);
            }
            //构造订阅消息

            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ZALBELIXTradeMessage>>().Subscribe(OnTradeChanged);
            this._tradeId = QuantizationStatic.ZALBELIXTradeId;
            // Without a strategy id, polling waits until OnTradeChanged supplies one.
            if (!string.IsNullOrEmpty(this._tradeId))
            {
                ResetTimer(0);
            }

        }

        /// <summary>
        /// 启动加载一次数据
        /// </summary>
        /// <returns></returns>
        protected override async Task Refresh()
        {
            // Refresh only schedules a tick 100 ms later instead of querying inline; the delay
            // just gives the method something to await.
            ResetTimer(100);
            await Task.Delay(1);
        }
        #region 处理事件

        /// <summary>
        /// 手工选择了月份
        /// </summary>
        private void QueryChanged()
        {
            // With a strategy selected, a new month restarts from offset 0 with an empty editor
            // and fires the timer at once.
            if (_tradeId != null)
            {
                _offset = 0;
                _logEditor.Clear();
                ResetTimer(0);
            }
        }





        /// <summary>
        /// 定时处理日志
        /// </summary>
        /// <param name="obj"></param>
        private void OnTimer(object obj)
        {
            if (_tradeId == null)
            {
                return;
            }
            // If a query is still running, the overlapping tick returns without re-arming; the
            // running query re-arms the timer when it finishes.
            if (!IsIdle)
            {
                return;
            }
            IsIdle = false;
            // The date rollover is detected on the timer thread, but the clearing and date changes
            // are handed to the UI thread.
            if (_lastCheckDate != DateTime.Today)
            {
                _offset = 0;
                Execute.OnUIThread(() =>
                {
                    _logEditor.Clear();
                    _lastCheckDate = DateTime.Today;
                    MaxValue = DateTime.Today;

                    QueryDate = DateTime.Today;
                });
            }
            // Today's log, or any date when zip mode is off, goes through the paged API query;
            // only past dates in zip mode take the history path.
            if (QueryDate == DateTime.Today || !QuantizationStatic.IsZipLogModel)
            {

                QueryTodayLog();

            }
            else
            {

                QueryHistoryLog();

            }
        }


        /// <summary>
        /// 重定位计时
        /// </summary>
        private void ResetTimer(int a = 30000)
        {
            // The default due time is 30 s. Passing -1 disarms the timer. This does nothing if
            // OnOpened has not yet created the timer.
            _timer?.Change(a, Timeout.Infinite);
        }

        /// <summary>
        /// 正常刷新
        /// </summary>
        private void QueryTodayLog()
        {

            // Pages through the log. Each successful, non-empty response is appended, and a
            // positive returned offset becomes the next request's start. For example, offset 0
            // returns text and 4096, so the loop asks again from 4096. An error, empty text or a
            // returned offset of 0 ends the loop, which marks the view idle and re-arms for 30 s.
            while (true)
            {
                //获取查询内容
                var ret = QuantizationStatic.GetApi().QueryTradeLog(_tradeId, _offset, QueryDate.ToString("yyyyMMdd"));
                if (ret.ErrorNo == 0)
                {
                    if (ret.Result.logArr != null && ret.Result.logArr != "")
                    {
                        Execute.OnUIThread(() =>
                        {
                            _logEditor.AppendText(ret.Result.logArr);
                        });
                        if (ret.Result.offset > 0)
                        {
                            // Keeping the returned offset lets the next 30 s tick continue from
                            // where this one stopped instead of appending the same text again.
                            _offset = ret.Result.offset;
                            continue;
                        }
                    }

                }
                IsIdle = true;
                ResetTimer();

                break;
            }
        }


        /// <summary>
        /// 处理历史日志
        /// </summary>
        private void QueryHistoryLog()
        {

            try
            {
                // Cache path is <app
                // folder>\UserData\TradeLog\<user>\<tradeId>_<yyyyMMdd>_Log.txt; the zip download
                // below writes to the same path.
                string strlogPath = string.Format(@"{0}\UserData\TradeLog\{1}\{2}_{3}_Log.txt",
        QuantizationStatic.GetAppFolder(), QuantizationStatic.UserName, _tradeId, QueryDate.ToString("yyyyMMdd"));
                // On a cache hit, the whole file is shown and the method returns without re-arming
                // the timer, so that date is not polled again.
                if (File.Exists(strlogPath))
                {
                    //处理本地文件
                    FileStream buffByte = new FileStream(strlogPath, FileMode.Open, FileAccess.Read);
                    StreamReader buffStream = new StreamReader(buffByte, Encoding.UTF8);
                    string strLog = buffStream.ReadToEnd();
                    buffByte.Close();
                    buffStream.Close();
                    Execute.OnUIThread(() =>
                    {
                        _logEditor.AppendText(strLog);
                    });
                    this.IsIdle = true;

                    return;
                }
                //获取查询内容
                var buff = QuantizationStatic.GetApi().QueryHistoryTradeLog(_tradeId, QueryDate.ToString("yyyyMMdd"), out var errorId);
                // On an error, buff holds the error text, decoded with the system default
                // encoding.
                if (errorId != 0)
                {
                    string strError = Encoding.Default.GetString(buff);
                    // When the server rejects the zip request, this turns off the shared zip flag
                    // and fires at once, so the next tick reads the same date through the paged
                    // API query.
                    if (strError.IndexOf("Only accept zip") != -1)
                    {
                        QuantizationStatic.IsZipLogModel = false;
                        IsIdle = true;
                        ResetTimer(0);
                    }
                    else
                    {
                        Execute.OnUIThread(() =>
                        {
                            _logEditor.AppendText(strError);
                        });
                        IsIdle = true;
                    }
                    return;

                }

                // Each zip entry is written to the same cache path, so with several entries the
                // last one is what remains.
                using (ZipInputStream s = new ZipInputStream(new MemoryStream(buff)))
                {
                    ZipEntry theEntry;   
                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        //保存文件到计算机
                        string lp2 = string.Format(@"{0}\UserData\TradeLog\{1}",
       QuantizationStatic.GetAppFolder(), QuantizationStatic.UserName);
                        if (!Directory.Exists(lp2))
                        {
                            Directory.CreateDirectory(lp2);
                        }
                        lp2 = lp2 + "\\" + _tradeId + "_" + QueryDate.ToString("yyyyMMdd")+"_Log.txt";
                        // Writing to a .tmp file and then renaming it means the cache path appears
                        // only once the file is fully written, so the cache check never reads a
                        // partial file.
                        using (FileStream streamWriter = File.Create(lp2 + ".tmp"))   //文件写入到本地
                        {
                            int size = 5120;
                            byte[] data = new byte[5120];
                            while (true)
                            {
                                // Copies in 5120-byte chunks until Read returns 0.
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            streamWriter.Close();
                        }
                        File.Delete(lp2);
                        File.Move(lp2 + ".tmp", lp2);
                    }
                }
                this.IsIdle = true;
                // Fires again at once; that tick finds the new cache file and displays it.
                ResetTimer(0);
            }
            catch (Exception ex)
            {
                // Any failure is shown as text in the editor, and the timer is left disarmed.
                Execute.OnUIThread(() => _logEditor.AppendText(ex.Message));
                IsIdle = true;
            }
        }

        #region 策略发生改变
        /// <summary>
        /// 策略发生改变执行处理
        /// </summary>
        private void OnTradeChanged(ZALBELIXTradeMessage model)
        {
            // A message for the strategy already shown is ignored, so the view is not cleared and
            // reloaded.
            if (_tradeId == model.TradeId)
            {
                return;
            }
            MaxValue = DateTime.Today;
            // QueryDate is assigned before _tradeId changes, so the QueryChanged callback still
            // sees the previous id.
            QueryDate = DateTime.Today;

            _tradeId = model.TradeId;
            Execute.OnUIThread(() =>
            {
                _offset = 0;
                _logEditor.Clear();
            });

            //进行日志初始化
            if (string.IsNullOrEmpty(_tradeId))
            {
                // An empty selection disarms the timer; a real one gets its first tick after one
                // second.
                ResetTimer(-1);
            }
            else
            {
                ResetTimer(1000);
            }
        }
        #endregion


        #endregion


    }
    #endregion


}
