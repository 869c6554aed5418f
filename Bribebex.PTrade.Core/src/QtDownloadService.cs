/*
 * Downloads quantitative market data from a remote service on demand or on a daily schedule,
 * saving the results as chunked packages that are then unpacked into a local folder. Each public
 * download method builds a JSON request from the fund account and user token, turns a resource
 * path into a URL and hands it to ChunkDownloadFile. ChunkDownloadFile posts one request per chunk
 * until the server flags the last chunk, then groups the saved files by package name, extracts
 * them and deletes the archives. QtServerVaild must run before any download, because it copies the
 * server address, token and cookies into fields that every request reads. Progress and step
 * changes are reported through bindable properties, and every log line goes both to the log view
 * and to a per-day log file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bribebex.WPF.Core;

using System.IO;

using System.Net;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


using Bribebex.TradeApi;


using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core.Models.QuantizationData;
using QUABERIX.Common.Models;


using System.Threading;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

using Global = Bribebex.PBOXFAST.Infrastructure.Global;
using System.Timers;
using Timer = System.Timers.Timer;
namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 量化服务
    /// </summary>
    public class QtDownloadService: BindableBase
    {
        #region 变量

        // 下载参数
        private const string QuoteDownloadResource = @"/qtfile/api/quote/download_history_kline";     // 下载行情数据
        /// <summary>
        /// Each resource path is relative; GetDownloadUrl joins it to the server address taken from
        /// the quantization context.
        /// </summary>
        private const string FinanceDownloadResource = @"/qtfile/api/quote/download_fundamentals";    // 下载财务数据
        private const string BaseDownloadResource = @"/qtfile/api/quote/download_base_data";          // 下载基础数据
        private const string TrendDownloadResource = @"/qtfile/api/quote/download_trend_data";          // 下载盘前分集合增量数据
        private string qtDataPath;

        // 量化信息
        private string server;
        /// <summary>
        /// Server, cookies and token are copied from the global quantization context by
        /// QtServerVaild and stay empty until it has run.
        /// </summary>
        private CookieContainer cookieContainer;
        private string fundAccount;
        private string userToken;


        // 读写对象
        private readonly object logLocker = new object();
        private readonly object downloadLocker = new object();


        /// <summary>
        /// A manual service honours the Cancel step between requests and writes to
        /// manualdownload.log; an automatic one writes to autodownload.log.
        /// </summary>
        private bool isManual;

        // 定时器数据
        private Timer monitorTimer;
        /// <summary>
        /// The lists and schedule values from here down to downloadTime are reloaded by
        /// QtAutoDownloadConfig at start and on every matching config-changed message, and are read
        /// by the timer handler.
        /// </summary>
        private List<QuantizationVarietyInfo> downloadMarkets;
        private List<QuantizationVarietyInfo> downloadCodes;
        private List<QuantizationKlineType> downloadKlines;
        private bool isEnableDownload;
        private string downloadTime;
        /// <summary>
        /// A "start-end" pair of times such as the default 20:00:00-06:00:00, used by
        /// GetDownloadDate to decide whether the scheduled run belongs to today or to the previous
        /// day.
        /// </summary>
        private string enableDownloadRange;
        /// <summary>
        /// Time of the previous timer tick, so that each tick can check whether the scheduled time
        /// fell between the two ticks.
        /// </summary>
        private DateTime lastTickTime;

        #endregion

        #region 枚举

        #endregion

        #region 属性
        /// <summary>
        /// Setting the step runs OnQtDownloadStepChanged, which logs a line for every step that
        /// message table knows; the step also works as the cancel signal that the download loops
        /// read.
        /// </summary>
        public QtDownloadStep QtDownloadStep
        {
            get => GetValue<QtDownloadStep>(() => QtDownloadStep);
            set => SetValue(() => QtDownloadStep, value, () =>
            {
                OnQtDownloadStepChanged(value);
            });
        }

        /// <summary>
        /// A fraction from 0 to 1: the quote download raises it per code, and the other downloads
        /// set it to 0 at start and to 1 at the end.
        /// </summary>
        public double DownloadProgress
        {
            get => GetValue<double>(() => DownloadProgress);
            set => SetValue(() => DownloadProgress, value);
        }

        public ILogPlugin LogPlugin
        {
            get => GetValue<ILogPlugin>(() => LogPlugin);
            set => SetValue(() => LogPlugin, value);
        }


        #endregion

        #region 构造器

        /// <summary>
        /// 构造方法
        /// </summary>
        public QtDownloadService(bool isManual)
        {
            // Captured once; it decides whether the Cancel step can stop a download and which log
            // file is written.
            this.isManual = isManual;
            Global global = (Global)IoC.Get<IGlobal>();
            // The fund account is read once here and goes into every request body and into the
            // folder path of the schedule settings.
            fundAccount = global.SecuUser.FundAccount;
            qtDataPath = Path.Combine(Environment.CurrentDirectory, "PTradeQT");

            #region 日志视图

            // 日志视图
            LogPlugin = IoC.Get<ILogPlugin>("LogPluginViewModel");
            // The log view is tagged with this class name and holds at most 10000 entries.
            LogPlugin.Owner = this.GetType().Name;
            LogPlugin.MaxCount = 10000;

            #endregion

            // Setting the step here already runs the step-changed handler, which needs LogPlugin,
            // so the log view has to be assigned first.
            QtDownloadStep = QtDownloadStep.None;
        }

        #endregion
        #region 公共方法


        /// <summary>
        /// 量化下载定时启动
        /// </summary>
        public void QtAutoDownloadStart()
        {
            // The range is read from settings; an empty value or one without a '-' separator falls
            // back to the default, since GetDownloadDate splits it on '-' and reads both halves.
            enableDownloadRange = SettingService.Read<string>("SystemSetting/QtDownloadSetting/AutoDownload/EnableDownloadRange");
            if (string.IsNullOrEmpty(enableDownloadRange) || !enableDownloadRange.Contains('-'))
            {
                enableDownloadRange = "20:00:00-06:00:00";
            }

            // Loads the markets, codes, kline types, enable flag and time before the timer starts,
            // so the first tick already has a schedule.
            QtAutoDownloadConfig();

            #region 启动定时器

            // Seeding the last tick with the start time means a scheduled time already passed
            // before start does not fire until its next daily occurrence.
            lastTickTime = DateTime.Now;
            monitorTimer = new Timer();
            monitorTimer.Elapsed += MonitorTimer_Tick;
            // A one-second interval; the tick handler itself decides whether the scheduled moment
            // fell inside the interval that just ended.
            monitorTimer.Interval = 1000;
            monitorTimer.Start();

            #endregion

            #region 订阅配置改变

            // Any change published under the automatic download settings reloads the schedule and
            // lists without restarting the timer.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ConfigChangedMessage>>()
                .Subscribe(msg =>
                {
                    if (msg.ConfigName == "SystemSetting/QtDownloadSetting/AutoDownload")
                    {
                        QtAutoDownloadConfig();
                    }
                });

            #endregion
        }

        /// <summary>
        /// 量化服务检查
        /// </summary>
        /// <returns></returns>
        public Reply QtServerVaild()
        {
            // A Reply with no error set means the service is ready; each check below sets an error
            // message and returns at the first failure.
            Reply reply = new Reply();
            bool isQtLogin = false;

            // 服务连接信息
            Global global = (Global)IoC.Get<IGlobal>();
            // The connection values are copied into fields even when login is false; a missing
            // global context leaves isQtLogin false and so produces the not-logged-in error.
            if (global != null)
            {
                isQtLogin = global.QuantizationContext.IsLogin;
                server = global.QuantizationContext.Server;
                userToken = global.QuantizationContext.UserToken;
                cookieContainer = global.QuantizationContext.CookieContainer;
            }

            if (!isQtLogin)
            {
                reply.SetError("量化未登录，无法下载。");
                return reply;
            }

            if (string.IsNullOrEmpty(server))
            {
                reply.SetError("量化服务器地址为空，无法下载。");
                return reply;
            }

            if (string.IsNullOrEmpty(userToken))
            {
                reply.SetError("量化访问令牌为空，无法下载。");
                return reply;
            }

            // Reaching here means login, server address and token are all present; cookies are not
            // checked.
            return reply;
        }

        /// <summary>
        /// 量化下载行情
        /// </summary>
        /// <param name="downloadMarketInfos">下载市场</param>
        /// <param name="downloadCodeInfos">下载品种</param>
        /// <param name="downloadKlines">下载k线</param>
        /// <param name="years">下载年份</param>
        /// <returns></returns>
        public async Task OnQuoteDownload(List<QuantizationVarietyInfo> downloadMarketInfos,
             List<QuantizationVarietyInfo> downloadCodeInfos, List<QuantizationKlineType> downloadKlines,
            List<int> years)
        {
            // Resets progress and sets the step, which also logs that the kline download has
            // started.
            DownloadProgress = 0;
            QtDownloadStep = QtDownloadStep.DownloadingKline;

            // Merges the codes of the chosen markets with the checked custom codes into one flat
            // list.
            List<QUABERIX.Common.Models.QuoteCode> downloadCodes = GetDownloadCodes(downloadMarketInfos, downloadCodeInfos);

            int downloadIndex = 0;
            int downloadCount = downloadCodes.Count;

            // One request is sent for every code, kline type and year: for example 2 codes, 2
            // kline types and 1 year give 4 requests, while progress moves only once per code.
            foreach (QUABERIX.Common.Models.QuoteCode downloadCode in downloadCodes)
            {
                foreach (QuantizationKlineType klineInfo in downloadKlines)
                {
                    foreach (int year in years)
                    {
                        // The kline type is sent as the number that GetKlineIndex maps from its
                        // key; ChunkDownloadFile adds chunk_index to this body for each chunk.
                        string request = JsonConvert.SerializeObject(new
                        {
                            fund_account = fundAccount,
                            userToken,
                            prod_code = downloadCode.ProdCode,
                            prod_type = downloadCode.Mic,
                            kline_key = GetKlineIndex(klineInfo.KlineKey),
                            year,
                        });

                        string webResourcePath = GetDownloadUrl(QuoteDownloadResource);

                        // On a manual run a step set to Cancel ends the method here before the
                        // next request; the step stays Cancel and no completion step is set.
                        if (isManual && QtDownloadStep == QtDownloadStep.Cancel)
                        {
                            return;
                        }
                        // A failed request is only logged, and the loop carries on with the next
                        // year, kline type or code.
                        Reply reply = await ChunkDownloadFile(webResourcePath, request);
                        if (reply.HasError)
                        {
                            DownloadLogError($"代码：{downloadCode.ProdCode}，市场大类：{downloadCode.Mic}，K线类型：{klineInfo.KlineKey}，年份：{year}的数据报错，错误信息：{reply.ErrorInfo}。");
                        }
                        else
                        {
                            DownloadLogInfo($"代码：{downloadCode.ProdCode}，市场大类：{downloadCode.Mic}，K线类型：{klineInfo.KlineKey}，年份：{year}的数据成功。");
                        }

                    }
                }

                downloadIndex++;

                // Rounds down to three decimals, for example 1 of 3 codes gives floor(333.33) /
                // 1000 = 0.333; with no codes the loop body never runs, so nothing is divided by
                // zero.
                DownloadProgress =  Math.Floor((double)downloadIndex / downloadCount * 1000) / 1000;
            }

            // A cancelled run keeps the Cancel step instead of being marked finished.
            if(QtDownloadStep != QtDownloadStep.Cancel)
            {
                QtDownloadStep = QtDownloadStep.DownloadedKline;
            }

        }

        /// <summary>
        /// Downloads the base data in a single chunked request with only the account and token, so
        /// it has no per-item progress.
        /// </summary>
        public async Task OnBaseDownload()
        {
            DownloadProgress = 0;
            QtDownloadStep = QtDownloadStep.DownloadingBase;
           
            string request = JsonConvert.SerializeObject(new
            {
                fund_account = fundAccount,
                userToken,
            });

            string webResourcePath = GetDownloadUrl(BaseDownloadResource);

            if (isManual && QtDownloadStep == QtDownloadStep.Cancel)
            {
                return;
            }

            // An error is logged but does not stop the method: the step still moves to
            // DownloadedBase and progress to 1.
            Reply reply = await ChunkDownloadFile(webResourcePath, request);
            if (reply.HasError)
            {
                DownloadLogError($"基础数据下载报错，错误信息：{reply.ErrorInfo}。");
            }

            QtDownloadStep = QtDownloadStep.DownloadedBase;
            DownloadProgress = 1;
        }

        /// <summary>
        /// 量化下载盘前分集合增量数据
        /// </summary>
        /// <param name="beginDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns></returns>
        public async Task OnTrendDownload(int beginDate, int endDate)
        {
            // Same pattern as the base download, with a begin and end date added to the request
            // body.
            DownloadProgress = 0;
            QtDownloadStep = QtDownloadStep.DownloadingTrend;

            string request = JsonConvert.SerializeObject(new
            {
                fund_account = fundAccount,
                userToken,

                begin_date = beginDate,
                end_date = endDate,
            });

            string webResourcePath = GetDownloadUrl(TrendDownloadResource);

            if (isManual && QtDownloadStep == QtDownloadStep.Cancel)
            {
                return;
            }

            // A failed download is only logged; the completion step and full progress below are
            // still set.
            Reply reply = await ChunkDownloadFile(webResourcePath, request);
            if (reply.HasError)
            {
                DownloadLogError($"盘前集合竞价增量数据下载报错，错误信息：{reply.ErrorInfo}。");
            }

            QtDownloadStep = QtDownloadStep.DownloadedTrend;
            DownloadProgress = 1;
        }

        /// <summary>
        /// 量化下载财务数据
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public async Task OnFinanceDownload(int beginDate, int endDate)
        {
            // Same pattern as the trend download, sent to the finance resource with the same date
            // range.
            DownloadProgress = 0;
            QtDownloadStep = QtDownloadStep.DownloadingFinance;

            string request = JsonConvert.SerializeObject(new
            {
                fund_account = fundAccount,
                userToken,

                begin_date = beginDate,
                end_date = endDate,
            });

            string webResourcePath = GetDownloadUrl(FinanceDownloadResource);
            // A manual cancel stops the method here before the request goes out.
            if (isManual && QtDownloadStep == QtDownloadStep.Cancel)
            {
                return;
            }
            Reply reply =  await ChunkDownloadFile(webResourcePath, request);
            if (reply.HasError)
            {
                DownloadLogError($"财务数据下载报错，错误信息：{reply.ErrorInfo}。");
            }

            // Set whether or not the download reported an error, so the caller sees the step
            // finish in either case.
            QtDownloadStep = QtDownloadStep.DownloadedFinance;
            DownloadProgress = 1;
        }
        #endregion


        #region 事件

        /// <summary>
        /// 量化定时下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void MonitorTimer_Tick(object sender, ElapsedEventArgs e)
        {
            // The run fires when the scheduled time of today lies in (previous tick, now]: with
            // downloadTime 22:00:00, a tick at 22:00:00.4 after one at 21:59:59.4 fires, and the
            // next tick no longer does, so it runs once a day; an unparsable downloadTime never
            // fires.
            DateTime now = DateTime.Now;
            DateTime previousTick = lastTickTime;
            lastTickTime = now;

            // 未开启
            if (!isEnableDownload)
            {
                return;
            }

            // 未达下载时间
            if (!TimeSpan.TryParse(downloadTime, out TimeSpan scheduledSpan)
                || !(previousTick < now.Date + scheduledSpan && now.Date + scheduledSpan <= now))
            {
                return;
            }


            // 获取量化配置
            LogPlugin.Clear();

            // 服务准备
            Reply reply = QtServerVaild();
            // A failed readiness check is logged to the view and file, and this tick's run is
            // skipped.
            if (reply.HasError)
            {
                DownloadLogError(reply.ErrorInfo);
                return;
            }

            // 下载代码校验
            if (!IsDownloadCodeValid())
            {
                return;
            }

            // 下载k线类型
            if (!IsKlineVaild())
            {
                return;
            }

            // The whole sequence runs on a pool thread, one download after another, each awaited
            // before the next begins.
            await Task.Run(async () =>
            {
                DownloadLogInfo($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}定时下载开始。");

                // Scheduled runs only fetch klines for the current calendar year.
                List<int> years = new List<int>() { DateTime.Now.Year };
                await OnQuoteDownload(downloadMarkets, downloadCodes, downloadKlines, years);

                await OnBaseDownload();

                // The trend and finance downloads both use the single date this returns, as begin
                // and end; it is 0 when downloadTime falls outside the enabled range.
                int downloadDate = GetDownloadDate();

                await OnTrendDownload(downloadDate, downloadDate);

                await OnFinanceDownload(downloadDate, downloadDate);

                DownloadLogInfo($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}定时下载完成。");
            });
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 读取量化下载配置
        /// </summary>
        private void QtAutoDownloadConfig()
        {
            // Settings files live under a folder per fund account, so each account keeps its own
            // schedule and selections.
            string customDataFolder = $@"Data\{fundAccount}\QtDownload\AutoDownload";

            // 读取配置的行情市场
            downloadMarkets = new List<QuantizationVarietyInfo>();
            // Each list is first reset to empty and replaced only when its JSON file loads, so a
            // missing or unreadable file leaves an empty selection rather than the previous one.
            var checkedMarkets = DataHelper.LoadUserJsonData<List<QuantizationVarietyInfo>>($@"{customDataFolder}/CheckedMarkets.json");
            if (checkedMarkets != null)
            {
                downloadMarkets = new List<QuantizationVarietyInfo>(checkedMarkets);
            }

            // 读取下载的代码
            downloadCodes = new List<QuantizationVarietyInfo>();
            var defineCodes = DataHelper.LoadUserJsonData<List<QuantizationVarietyInfo>>($@"{customDataFolder}/UserDefineCodes.json");
            if (defineCodes != null)
            {
                downloadCodes = new List<QuantizationVarietyInfo>(defineCodes);
            }

            // 读取下载k线
            downloadKlines = new List<QuantizationKlineType>();
            var klines = DataHelper.LoadUserJsonData<List<QuantizationKlineType>>($@"{customDataFolder}/CheckedKlineTypes.json");
            if (klines != null)
            {
                downloadKlines = new List<QuantizationKlineType>(klines);
            }

            // 定时触发参数
            isEnableDownload = false;
            // Without AutoDownloadPram.json the schedule is off, with 22:00:00 as the default
            // time.
            downloadTime = "22:00:00";
            var autoDownloadPram = DataHelper.LoadUserJsonData<QuantizationAutoDownloadPram>($@"{customDataFolder}/AutoDownloadPram.json");
            if (autoDownloadPram != null)
            {
                isEnableDownload = autoDownloadPram.IsEnableDownload;
                downloadTime = autoDownloadPram.AutoDownloadTime;
            }
        }


        /// <summary>
        /// 下载代码校验
        /// </summary>
        /// <returns></returns>
        private bool IsDownloadCodeValid()
        {
            // 判断下载行情和代码
            if (downloadMarkets.Count == 0)
            {
                // Custom codes count only when checked; the check applies just when no market is
                // chosen, since any chosen market is enough to go ahead.
                int checkCount = downloadCodes.Where(c => c.IsChecked).Count();
                if (checkCount == 0)
                {
                    DownloadLogError("没有勾选行情市场和代码，无需下载。");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 判断K线有效性
        /// </summary>
        /// <returns></returns>
        private bool IsKlineVaild()
        {
            // Without any kline type the quote loop would send nothing, so the scheduled run stops
            // here with a logged message.
            if (downloadKlines.Count == 0)
            {
                DownloadLogError("没有勾选K线类型，无需下载。");
                return false;
            }

            return true;
        }


        private List<QUABERIX.Common.Models.QuoteCode> GetDownloadCodes(List<QuantizationVarietyInfo> marketItems, List<QuantizationVarietyInfo> codeItems)
        {
            // The result list is replaced by the market product list when that list is not empty,
            // and checked custom codes are then appended to whichever list is held.
            List<QUABERIX.Common.Models.QuoteCode> downloadCodes = new List<QUABERIX.Common.Models.QuoteCode>();

            List<QUABERIX.Common.Models.QuoteCode> marketCodes = new List<QUABERIX.Common.Models.QuoteCode>();
            // A market entry may hold several market codes joined by ';', and each becomes its own
            // QuoteCode; entries with an empty code are skipped.
            foreach (QuantizationVarietyInfo marketItem in marketItems)
            {
                string marketCode = marketItem.MarketCode;
                if (!string.IsNullOrEmpty(marketCode))
                {
                    if (marketCode.Contains(';'))
                    {
                        foreach (string mc in marketCode.Split(new char[] { ';' }))
                        {
                            marketCodes.Add(new QUABERIX.Common.Models.QuoteCode()
                            {
                                MarketCode = mc,
                            });
                        }
                    }
                    else
                    {
                        marketCodes.Add(new QUABERIX.Common.Models.QuoteCode()
                        {
                            MarketCode = marketCode,
                        });
                    }
                }
            }

            // 下载市场行情代码
            QuoteHelper.GetProductList(marketCodes, (list) =>
            {
                if (list.Count > 0)
                {
                    // Duplicates in the product list are removed with the
                    // QuoteCodeDistinctProvince comparer.
                    downloadCodes = list.Distinct(new QuoteCodeDistinctProvince()).ToList();
                }

            });

            // Keys of the form "prodCode,marketCode" keep each custom code from being added twice;
            // they are checked only against other custom codes, not against the market product
            // list.
            HashSet<string> hashSet = new HashSet<string>();

            // 下载自定义代码
            foreach (QuantizationVarietyInfo codeItem in codeItems)
            {
                if (codeItem.IsChecked)
                {
                    string downloadCode = $"{codeItem.ProdCode},{codeItem.MarketCode}";
                    if (!hashSet.Contains(downloadCode))
                    {
                        hashSet.Add(downloadCode);

                        downloadCodes.Add(new QUABERIX.Common.Models.QuoteCode()
                        {
                            ProdCode = codeItem.ProdCode,
                            MarketCode = codeItem.MarketCode,
                        });
                    }
                }
            }

            return downloadCodes;
        }

        /// <summary>
        /// 获取K线索引
        /// </summary>
        /// <param name="klineKey">下载k线</param>
        /// <returns></returns>
        private int GetKlineIndex(string klineKey)
        {
            // Maps the kline key to the number the server expects, following the table below; any
            // key not listed yields 0.
            int klineIndex = 0;
            switch (klineKey)
            {
                case "Minute1":
                    klineIndex = 1;
                    break;
                case "Minute5":
                    klineIndex = 2;
                    break;
                case "Minute15":
                    klineIndex = 3;
                    break;
                case "Minute30":
                    klineIndex = 4;
                    break;
                case "Minute60":
                    klineIndex = 5;
                    break;
                case "Minute120":
                    klineIndex = 13;
                    break;
                case "Day":
                    klineIndex = 6;
                    break;
            }

            return klineIndex;
        }


        /// <summary>
        /// 获取下载日期
        /// </summary>
        /// <returns></returns>
        private int GetDownloadDate()
        {
            // Returns 0 when downloadTime cannot be parsed or lies between the range end and
            // start.
            int downloadDate = 0;
            if (TimeSpan.TryParse(downloadTime, out TimeSpan downloadSpan))
            {
                DateTime dateTime = DateTime.Now;

                // The range must hold exactly one '-' between two parsable times, otherwise Parse
                // or the index read throws.
                var enableDownloadRanges = enableDownloadRange.Split(new char[] { '-' });
                TimeSpan min = TimeSpan.Parse(enableDownloadRanges[0]);
                TimeSpan max = TimeSpan.Parse(enableDownloadRanges[1]);

                // With the default range 20:00:00-06:00:00, a 22:00:00 schedule is at or after
                // 20:00, so today's date is used as an eight-digit yyyyMMdd integer.
                if (downloadSpan >= min)
                {
                    downloadDate = int.Parse(dateTime.ToString("yyyyMMdd"));
                }
                else if (downloadSpan < max)
                {
                    // A time before the range end, such as 02:00:00 with the default range, falls
                    // after midnight, so the previous day's date is used.
                    downloadDate = int.Parse(dateTime.AddDays(-1).ToString("yyyyMMdd"));
                }
            }

            return downloadDate;
        }


        /// <summary>
        /// 获取资源下载地址
        /// </summary>
        /// <param name="resource">资源</param>
        /// <returns></returns>
        private string GetDownloadUrl(string resource)
        {
            try
            {
                // Trims trailing slashes from the server and leading slashes from the resource,
                // after turning backslashes into slashes, so exactly one '/' joins them.
                return string.Join("/", server.TrimEnd('/'), resource.Replace('\\', '/').TrimStart('/'));
            }
            catch
            {
                // A missing server makes the join throw, and the empty string returned here is
                // then posted to as the URL.
                return "";
            }
        }

        /// <summary>
        /// cookie容器中的所有cookie
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        private List<Cookie> GetAllCookies(CookieContainer container)
        {
            List<Cookie> lstCookies = new List<Cookie>();
            // Reads the non-public m_domainTable field of CookieContainer by reflection, because
            // the container offers no public way to list cookies for every domain.
            Hashtable table = (Hashtable)container.GetType().InvokeMember("m_domainTable",
                System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.GetField |
                System.Reflection.BindingFlags.Instance,
                null,
                container,
                new object[] { });
            foreach (object pathList in table.Values)
            {
                // Each domain entry holds a non-public m_list field, a SortedList of cookie
                // collections keyed by path, also read by reflection.
                SortedList lstCookieCol = (SortedList)pathList.GetType().InvokeMember("m_list",
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.GetField
                    | System.Reflection.BindingFlags.Instance,
                    null,
                    pathList,
                    new object[] { });
                // All cookies from every domain and path are flattened into one list, which
                // ChunkDownloadFile sends as a single Cookie header.
                foreach (CookieCollection colCookies in lstCookieCol.Values)
                    foreach (Cookie c in colCookies) lstCookies.Add(c);
            }
            return lstCookies;
        }


        /// <summary>
        /// 获取http错误
        /// </summary>
        /// <param name="webException"></param>
        /// <returns></returns>
        private string GetHttpError(WebException webException)
        {
            // The exception message is the fallback; it is replaced only when the response body
            // parses as the service's JSON error shape.
            string errorMsg = webException.Message;
            try
            {
                if (webException.Response is HttpWebResponse httpResponse)
                {
                    using (var stream = httpResponse.GetResponseStream())
                    {
                        if (stream != null)
                        {
                            using (var sr = new StreamReader(stream))
                            {
                                JsonSerializer serializer = new JsonSerializer();
                                serializer.TypeNameHandling = TypeNameHandling.None;
                                serializer.Formatting = Formatting.Indented;
                                using (JsonTextReader reader = new JsonTextReader(sr))
                                {
                                    // Any failure while reading or parsing the body is swallowed
                                    // by the empty catch below, leaving the plain exception
                                    // message.
                                    QtDownloadErrorInfo info = serializer.Deserialize<QtDownloadErrorInfo>(reader);
                                    errorMsg = $"error_no = {info.error_no}，error_info = {info.error_info_ext}";
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception)
            {

            }

            return errorMsg;
        }


        /// <summary>
        /// 量化命令编号改变
        /// </summary>
        /// <param name="step">量化命令</param>
        private void OnQtDownloadStepChanged(QtDownloadStep step)
        {
            // Each known step writes one info line; a step not listed, such as None, logs nothing.
            switch (step)
            {
                case QtDownloadStep.DownloadingKline:
                    DownloadLogInfo("行情数据下载中。");
                    break;
                case QtDownloadStep.DownloadedKline:
                    DownloadLogInfo("行情数据下载完成。");
                    break;

                case QtDownloadStep.DownloadingBase:
                    DownloadLogInfo("基础数据下载中。");
                    break;
                case QtDownloadStep.DownloadedBase:
                    DownloadLogInfo("基础数据下载完成。");
                    break;

                case QtDownloadStep.DownloadingTrend:
                    DownloadLogInfo("盘前数据下载中。");
                    break;
                case QtDownloadStep.DownloadedTrend:
                    DownloadLogInfo("盘前数据下载完成。");
                    break;

                case QtDownloadStep.DownloadingFinance:
                    DownloadLogInfo("财务数据下载中。");
                    break;
                case QtDownloadStep.DownloadedFinance:
                    DownloadLogInfo("财务数据下载完成。");
                    break;

                case QtDownloadStep.Cancel:
                    DownloadLogInfo("数据下载已取消。");
                    break;

                case QtDownloadStep.Complete:
                    DownloadLogInfo("数据下载已完成。");
                    break;
            }
        }

        #region 日志


        /// <summary>
        /// 记录下载日志
        /// </summary>
        /// <param name="message">日志信息</param>
        /// <param name="isPlugin">是否输出到控件</param>
        private void DownloadLogInfo(string message, bool isPlugin= true)
        {
            // Callers pass false for the clean-up messages so they reach only the file, not the
            // log view.
            if(isPlugin)
            {
                LogPlugin.AddLog(message, TORREBEX.Log.HSLogLevel.Info);
            }

            // Doubled braces produce literal braces, so an entry reads {yyyyMMdd-HHmmss-fff}{INFO}
            // {message}.
            string logEntry = $"{{{DateTime.Now.ToString("yyyyMMdd-HHmmss-fff")}}}{{{"INFO"}}} {{{message}}}";
            WriteLog(logEntry);
        }


        /// <summary>
        /// 记录下载错误日志
        /// </summary>
        /// <param name="message"></param>
        private void DownloadLogError(string message, bool isPlugin = true)
        {
            if(isPlugin)
            {
                LogPlugin.AddLog(message, TORREBEX.Log.HSLogLevel.Error);
            }

            string logEntry = $"{{{DateTime.Now.ToString("yyyyMMdd-HHmmss-fff")}}}{{{"ERROR"}}} {{{message}}}";
            WriteLog(logEntry);
        }

        /// <summary>
        /// 写入业务日志
        /// </summary>
        /// <param name="logEntry">日志条目</param>
        private void WriteLog(string logEntry)
        {
            // 确保日志目录存在
            string logPath = isManual? "manualdownload.log": "autodownload.log";
            // Logs go into a folder per day under Logs/QtDownload, with the file name chosen by
            // isManual.
            string logDir = Path.Combine(Environment.CurrentDirectory, $@"Logs/QtDownload/{DateTime.Now.ToString("yyyy-MM-dd")}", logPath);
            string folderPath = Path.GetDirectoryName(logDir);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            // The lock keeps appends from several threads, such as the pool thread of a scheduled
            // run and the UI, from interleaving; a failed write is dropped without an error.
            lock (logLocker)
            {
                try
                {
                    using (StreamWriter writer = File.AppendText(logDir))
                    {
                        writer.WriteLine(logEntry);
                    }
                }
                catch (Exception)
                {
                    // 处理日志写入失败
                }
            }
        }
        #endregion



        /// <summary>
        /// 分块下载文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        private async Task<Reply> ChunkDownloadFile(string url, string request)
        {
            // The Reply starts without an error; each failure path sets one and deletes the chunks
            // saved so far.
            Reply reply = new Reply();

            // Names of the chunk files saved in this call, used both for extraction and for
            // clean-up on failure.
            var downloadedFiles = new System.Collections.Generic.List<string>();

            // 使用程序目录下的固定文件夹进行下载
            string downloadDirectoryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PTradeQT");

            try
            {
                int chunkIndex = 0;

                // Chunks are saved under PTradeQT in the application base directory, created here
                // when missing.
                if (!Directory.Exists(downloadDirectoryPath))
                {
                    Directory.CreateDirectory(downloadDirectoryPath);
                }



                // The loop ends only on a chunk flagged as last, or on an error that returns or
                // throws.
                while (true)
                {
                    // The same request body is resent for every chunk with chunk_index set to 0,
                    // 1, 2 and so on.
                    string chunkRequest = GetChunkDownloadRequest(request, chunkIndex);

                    // A new client is built for each chunk, and its Cookie header is rebuilt from
                    // the shared container each time.
                    using (var client = new HttpClient())
                    {
                        client.DefaultRequestHeaders.Add("ContentType", "application/json");
                        List<Cookie> allCookies = GetAllCookies(cookieContainer);
                        client.DefaultRequestHeaders.Add("Cookie", string.Join(";", allCookies.Select(c => $"{c.Name}={c.Value}")));

                        var content = new StringContent(chunkRequest, Encoding.UTF8, "application/json");

                        DownloadLogInfo($@"分块{chunkIndex}数据开始下载。");

                        // A non-success status ends the whole download with the status code in the
                        // error and removes any chunks already saved.
                        var response = await client.PostAsync(url, content);

                        if (!response.IsSuccessStatusCode)
                        {
                            reply.SetError($"分块{chunkIndex}数据下载报错，HTTP请求错误: {response.StatusCode}");
                            CleanupDownloadedFiles(downloadedFiles, downloadDirectoryPath);
                            return reply;
                        }

                        // 获取文件信息
                        var currentChunkIndex = response.Headers.GetValues("X-Chunk-Index")?.FirstOrDefault();
                        // A flag of "1" marks the last chunk; if the header is missing, GetValues
                        // throws and the general catch below reports it.
                        var chunkFlag = response.Headers.GetValues("X-Chunk-flag")?.FirstOrDefault();

                        // 文件名解析优先级：Content-Disposition > 响应头特有字段
                        string filename = null;  // 容器包名
                        // The chunk file name comes only from Content-Disposition, with
                        // surrounding quotes removed.
                        if (!string.IsNullOrEmpty(response.Content.Headers.ContentDisposition?.FileName))
                        {
                            filename = response.Content.Headers.ContentDisposition.FileName.Trim('"');
                        }

                        DownloadLogInfo($"分块{chunkIndex}数据下载完成，分块{chunkIndex}包名：{filename}。");

                        // Without a file name the chunk cannot be saved or grouped into a package,
                        // so the download fails.
                        if (string.IsNullOrEmpty(filename))
                        {
                            reply.SetError($"分块{chunkIndex}数据下载报错，错误原因：未返回包名，无法解析");
                            CleanupDownloadedFiles(downloadedFiles, downloadDirectoryPath);
                            return reply;
                        }

                        // 保存文件，确保正确关闭流
                        string filePath = Path.GetFullPath(Path.Combine(downloadDirectoryPath, filename));
                        // The resolved file path must begin with the download folder plus a
                        // separator; a name that resolves elsewhere, for example through ".."
                        // segments, is refused.
                        string basePath = Path.GetFullPath(downloadDirectoryPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                        if (!filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                        {
                            reply.SetError($"分块{chunkIndex}数据下载报错，错误原因：包名无效：{filename}");
                            CleanupDownloadedFiles(downloadedFiles, downloadDirectoryPath);
                            return reply;
                        }

                        // 先删除已存在的同名文件，避免文件被占用
                        if (File.Exists(filePath))
                        {
                            // Any file with the same name from an earlier run is removed before
                            // the chunk is written.
                            File.Delete(filePath);
                        }

                        // The response body is streamed into the file, and both streams are closed
                        // before the name is recorded.
                        using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                        using (var responseStream = await response.Content.ReadAsStreamAsync())
                        {
                            await responseStream.CopyToAsync(fileStream);
                        }

                        // Only the bare name is kept; extraction and deletion combine it with the
                        // folder again.
                        downloadedFiles.Add(filename);

                        // On the last chunk all saved files are extracted and then deleted before
                        // the loop ends with a successful reply.
                        if (chunkFlag == "1")
                        {
                            DownloadLogInfo("分块数据下载全部完成，开始解压。");
                            // 处理所有已下载的文件
                            HandleDownloadedFiles(downloadedFiles, downloadDirectoryPath);
                            break;
                        }

                        chunkIndex++;
                        filename = null;
                    }
                }
            }
            catch (WebException ex)
            {
                // Each catch sets the error and deletes the chunks saved so far; WebException gets
                // the body-derived message from GetHttpError.
                reply.SetError($"HTTP请求错误: {GetHttpError(ex)}");
                CleanupDownloadedFiles(downloadedFiles, downloadDirectoryPath);
            }
            catch (IOException ex)
            {
                reply.SetError($"文件操作错误: {ex.Message}");
                CleanupDownloadedFiles(downloadedFiles, downloadDirectoryPath);
            }
            catch (Exception ex)
            {
                // Other failures, including a missing chunk header or reflection errors while
                // reading cookies, end up here.
                reply.SetError($"未知错误: {ex.Message}");
                CleanupDownloadedFiles(downloadedFiles, downloadDirectoryPath);
            }

            // On success the reply has no error and the extracted data stays in the download
            // folder.
            return reply;
        }

        private void HandleDownloadedFiles(System.Collections.Generic.List<string> downloadedFiles, string downloadDirectoryPath)
        {
            // 按容器包名分组文件
            var filesGroup = GroupFilesByPackageName(downloadedFiles);

            // 按容器包名分组文件，支持多个不同路径的容器包合并
            foreach (var group in filesGroup)
            {
                // Files whose names differ only in their last extension share a group, for example
                // data.z01, data.z02 and data.zip under "data".
                string packageName = group.Key;
                var packageFiles = group.Value;

                // A group counts as a split archive when any file ends in .z followed by digits,
                // matched without regard to case.
                if (packageFiles.Any(f => Regex.IsMatch(f, @"\.(z\d+)$", RegexOptions.IgnoreCase)))
                {
                    // 处理分卷压缩包
                    HandleSplitPackageFiles(packageName, packageFiles, downloadDirectoryPath);
                }
                else
                {
                    // 处理单卷压缩包
                    HandlePackageFiles(packageFiles, downloadDirectoryPath);
                }

                // Every file in the group is deleted after the extraction attempt, whether it
                // succeeded or not.
                DeleteGroupDownloadFiles(packageFiles, downloadDirectoryPath);
            }
        }

        /// <summary>
        /// 处理分卷压缩包
        /// </summary>
        /// <param name="packageName"></param>
        /// <param name="packageFiles"></param>
        /// <param name="downloadDirectoryPath"></param>
        private void HandleSplitPackageFiles(string packageName, System.Collections.Generic.List<string> packageFiles, string downloadDirectoryPath)
        {
            DownloadLogInfo($@"检测到分卷压缩包：{packageName}，开始解压。");

            // Only the .zip part of a split archive is extracted; when the group has none, the
            // package name plus ".zip" is used.
            string filename = packageFiles.FirstOrDefault(f => f.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)) ?? packageName + ".zip";
            // ExtractZip is given the bare file name plus the download folder as target, and its
            // Reply says whether it worked.
            Reply reply = FileHelper.ExtractZip(filename, downloadDirectoryPath);

            if (reply.HasError)
            {
                DownloadLogError($"解压报错，包名：{filename}，错误信息：{reply.ErrorInfo}"); ;
                return;
            }
            DownloadLogInfo($@"分卷压缩包：{packageName}解压完成。");
        }

        /// <summary>
        /// 处理ZIP压缩包
        /// </summary>
        /// <param name="packageFiles"></param>
        /// <param name="downloadDirectoryPath"></param>
        private void HandlePackageFiles(System.Collections.Generic.List<string> packageFiles, string downloadDirectoryPath)
        {
            // Each file in a non-split group is extracted on its own, and one failure is logged
            // without stopping the rest.
            foreach (string filename in packageFiles)
            {
                DownloadLogInfo($@"检测到ZIP文件:{filename}，开始解压。");

                Reply reply = FileHelper.ExtractZip(filename, downloadDirectoryPath);

                if (reply.HasError)
                {
                    DownloadLogError($"解压报错，包名：{filename}，错误信息：{reply.ErrorInfo}"); ;
                    continue;
                }
                DownloadLogInfo($@"ZIP文件：{filename}解压完成。");
            }
        }

        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> GroupFilesByPackageName(System.Collections.Generic.List<string> files)
        {
            // Groups are keyed by the name without its last extension, so "a.tar.zip" falls under
            // "a.tar".
            var groups = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();

            foreach (string file in files)
            {
                // 提取包名（去除文件扩展名）
                string packageName = Path.GetFileNameWithoutExtension(file);

                // The first file of a package creates its list, and later files with the same stem
                // are appended in download order.
                if (!groups.ContainsKey(packageName))
                {
                    groups[packageName] = new System.Collections.Generic.List<string>();
                }

                groups[packageName].Add(file);
            }

            return groups;
        }

        /// <summary>
        /// 下载成功，删除压缩包下的文件
        /// </summary>
        /// <param name="files"></param>
        /// <param name="directoryPath"></param>
        private void DeleteGroupDownloadFiles(System.Collections.Generic.List<string> files, string directoryPath)
        {
            // These messages go to both the log view and the file, unlike the clean-up after a
            // failure.
            DownloadLogInfo($@"开始删除压缩包文件，共{files.Count}个文件。");
            foreach (string fileName in files)
            {
                try
                {
                    // 删除文件
                    string filePath = Path.Combine(directoryPath, fileName);
                    // A file already missing is skipped quietly; a delete error is logged as info
                    // and the loop goes on.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                        DownloadLogInfo($@"已删除文件: {fileName}");
                    }
                }
                catch (Exception ex)
                {
                    DownloadLogInfo($@"删除文件：{fileName}时出错: {ex.Message}");
                }
            }
            DownloadLogInfo($@"压缩包文件删除完成。");
        }

        /// <summary>
        /// 将请求参数转换为分块下载的请求参数
        /// </summary>
        /// <param name="originalRequest">原始请求</param>
        /// <param name="chunkIndex">块索引</param>
        /// <returns></returns>
        private string GetChunkDownloadRequest(string originalRequest, int chunkIndex)
        {
            try
            {
                // The body is parsed as a JSON object and chunk_index is set or overwritten, so
                // every chunk request carries its own index.
                JObject requestObj = JObject.Parse(originalRequest);
                // If the body is not valid JSON, the catch below returns it unchanged, without any
                // chunk index.
                requestObj["chunk_index"] = chunkIndex;
                return requestObj.ToString();
            }
            catch
            {
                // 如果解析失败，返回原始请求
                return originalRequest;
            }
        }

        /// <summary>
        /// 清理已下载的临时文件
        /// </summary>
        /// <param name="downloadedFiles">已下载的文件列表</param>
        /// <param name="downloadDirectoryPath">下载目录路径</param>
        private void CleanupDownloadedFiles(System.Collections.Generic.List<string> downloadedFiles, string downloadDirectoryPath)
        {
            // Nothing to clean when no chunk was saved, for example when the first request fails.
            if (downloadedFiles == null || downloadedFiles.Count == 0)
            {
                return;
            }

            // Clean-up messages go only to the log file, so the log view shows just the error that
            // caused the failure.
            DownloadLogInfo($@"下载失败，开始清理临时下载文件，共{downloadedFiles.Count}个文件。", false);

            foreach (string fileName in downloadedFiles)
            {
                try
                {
                    string filePath = Path.Combine(downloadDirectoryPath, fileName);
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                        DownloadLogInfo($@"已清理临时文件: {fileName}", false);
                    }
                }
                catch (Exception ex)
                {
                    DownloadLogError($@"清理临时文件失败：{fileName}，错误: {ex.Message}", false);
                }
            }

            DownloadLogInfo($@"临时下载文件清理完成。", false);
        }

        #endregion

    }
}
