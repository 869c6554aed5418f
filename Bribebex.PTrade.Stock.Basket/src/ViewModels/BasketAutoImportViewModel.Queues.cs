/*
 * Reads basket entrust files and throttles the entrusts built from them. Queued file paths are
 * parsed, moved to a dated backup folder and turned into items. Those items go into the shared
 * import list, are stored directly in fast mode, or have their first row published as an RAP
 * message. A separate consumer sends queued entrusts one at a time, keeping at least
 * timeCircleSpan milliseconds between sends via lastEntrustTime. Trade and algorithm update
 * messages are only enqueued here, and EnableAll wires account events, query plugins and a timer
 * that stops expired TWAP algorithms, with oneTimeObjLock guarding the shared list across these
 * threads.
 */
using DevExpress.Xpf.Grid;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.PTrade.Algorithm;
using TORREBEX.Communication;
using TORREBEX.Log;
using TORREBEX.Plus.Helper;
using TORREBEX.WPF.Core;
using TORREBEX.WPF.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Stock.Basket.ViewModels;
using System.Windows;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {

        #region 变量

        /// <summary>
        /// Shared between the file consumer, StartAlgorithmEntrust and the timer callback; every
        /// add and the timer's filtered copy are done under oneTimeObjLock.
        /// </summary>
        private List<BasketImportEntrustInfo> basketEntrustListImport = new List<BasketImportEntrustInfo>();   //导入的篮子委托




        /// <summary>
        /// 通过输出路径动态生成导出文件名
        /// </summary>
        private string fileExportCurPath;


        /// <summary>
        /// Holds the result of InitExportFile from the latest OnPostInit.
        /// </summary>
        private bool dealFileFlag;

        /// <summary>
        /// Filled by the On*Update and algo bar handlers, which only enqueue so the publishing
        /// thread returns at once; processing happens wherever this queue is consumed.
        /// </summary>
        private readonly BlockingCollection<MessageBase> _updateMessageQueue = new BlockingCollection<MessageBase>();

        /// <summary>
        /// Drained one item at a time by HandleEntrustListCocurrent, which paces each send.
        /// </summary>
        private readonly BlockingCollection<BasketImportEntrustInfo> entrustImportQueue = new BlockingCollection<BasketImportEntrustInfo>();

        /// <summary>
        /// A path whose read returns 0 is re-added here by HandleBasketAutoImportFile, so the same
        /// file can pass through the queue many times.
        /// </summary>
        private BlockingCollection<string> fileImportQueue = new BlockingCollection<string>();

        /// <summary>
        /// Only the value 1 makes HandleBasketAutoImportFile publish a BasketEntrustRAPMeaasge; any
        /// other value publishes nothing.
        /// </summary>
        private int importEntrustExFlag; //导入委托是否走RAP 0-Api快速委托 1-RAP

        private object oneTimeObjLock = new object();

        /// <summary>
        /// Minimum gap in milliseconds between entrust sends; also used as the SpinWait timeout, so
        /// no single wait lasts longer than this.
        /// </summary>
        private int timeCircleSpan;

        /// <summary>
        /// Raw Stopwatch ticks, not milliseconds; set after each send and by the TWAP timer, and
        /// read by the send pacing.
        /// </summary>
        private long lastEntrustTime;


        /// <summary>
        /// Refreshed whenever a ConfigChangedMessage is published; when true, fast-mode imports
        /// also update the batch record's read and entrust times.
        /// </summary>
        private bool isShowDetail;

        #endregion

        #region 属性



        #endregion

        protected async void EnableAll()
        {
            QueryBasketEntrusts();
            algoBarTradeData = new AlgoBarTradeData(TradeMenuId);

            MultiAccountService.Instance.OnMultiAccountChange += ReRegisterUsers;
            MultiAccountService.Instance.OnAutoLogined += RegisterUsers;

            // Users already logged in are registered now, one await at a time; later auto-logins
            // reach RegisterUsers through the event subscribed just above.
            if (MultiAccountService.Instance.IsMulAccountAutoLogined)
            {
                foreach (SecuUser current in MultiAccountService.Instance.MultiSecuUsers.Cast<SecuUser>())
                {
                    await DataService.RegisterUser(current);
                }
            }

            // 添加自动处理
            if (IsAutoRunMode)
            {
                HandleReturnCocurrent();
            }
            HandleImportFileCocurrent();

            // 初始化功能键
            List<IQueryPlugin> algorithmQueryPlugins = CompanyService.Instance.GetCompany(SecuUser).GetAlgorithmQueryPlugins(QueryStockEntrust, QueryCrdtEntrust, QueryOptiEntrust, QuerySwapStockEntrust, QuerySwapStockDeal);

            // The detail query is added only when the company's plugin list includes the stock
            // entrust query.
            if (algorithmQueryPlugins.Contains(QueryStockEntrust))
            {
                algorithmQueryPlugins.Add(QueryStockEntrustDetail);
            }
            Plugins = new System.Collections.ObjectModel.ObservableCollection<IQueryPlugin>(algorithmQueryPlugins);
            // Select-all starts on only when nothing has been imported yet.
            IsAllSelect = this.basketEntrustListImport.Count == 0;
            QueryStockEntrust.UpdateParam(TradeMenuId);
            QueryStockEntrustDetail.UpdateParam(TradeMenuId);

            LoadTradeData();
            EntrustErrorMsgHandle();
            EntrustReturnMsgHandle();
            EventAggregator.GetEvent<PubSubEvent<ConfigChangedMessage>>().Subscribe((s) =>
            {
                this.isShowDetail = IsShowDetailHelper.IsShowDetail(EnumFunctionName.BasketAutoImport);
            });
            if (IsAutoRun)
            {
                OnChangeFileWatchStatus();
            }
            // Candidates are copied under the lock and processed outside it, so stopping an
            // algorithm never holds oneTimeObjLock.
            _timer.Elapsed += (object sender, System.Timers.ElapsedEventArgs e) =>
            {
                List<BasketImportEntrustInfo> list;
                lock (oneTimeObjLock)
                {
                    list = this.basketEntrustListImport.Where(s => s.AlgoType == AlgoTypeEnum.TWAP && s.DealFlag.Equals(BasketImportEntrustInfo.DEAL_ING) && s.CheckExpire).ToList();
                }
                foreach (BasketImportEntrustInfo b in list)
                {
                    // A TWAP item is stopped only when its algorithm is still Running and it has
                    // expired. Otherwise only lastEntrustTime is refreshed.
                    if (b.AlgoInfo.AlgorithmStatus == AlgorithmStatus.Running && b.IsExpire)
                    {
                        b.AlgoInfo.Stop();
                        b.DealFlag = BasketImportEntrustInfo.ALGORITM_TERMINATED;
                        LogHelper.LogInfo($"{b.FundAccount} {b.PortfolioCode}  算法已过期，停止算法", "Basket");
                        EventAggregator.GetEvent<PubSubEvent<BasketFileImportStateMessage>>().Publish(new BasketFileImportStateMessage()
                        {
                            Message = $"{b.FundAccount}  {b.PortfolioCode}  文件已过期，请检查输入日期是否合理。"
                        });
                    }
                    else
                    {
                        // Refreshing the timestamp pushes the entrust consumer's next send back by
                        // up to timeCircleSpan.
                        lastEntrustTime = System.Diagnostics.Stopwatch.GetTimestamp();
                    }

                }
            };

        }

        #region 生成算法单 处理导入文件
        /// <summary>
        /// 消费 文件队列 整理数据 标注状态
        /// </summary>
        private void HandleBasketAutoImportFile()
        {
            // Blocks until a path arrives; the loop ends only once the queue is marked complete
            // for adding.
            foreach (string path in fileImportQueue.GetConsumingEnumerable())
            {

                try
                {
                    List<BasketImportEntrustInfo> result = new List<BasketImportEntrustInfo>();

                    // Return codes: 0 re-queues the path, -2 logs an empty file, 1 continues
                    // processing, and any other value skips the file silently and leaves it in
                    // place.
                    int code = ReadCSVFile(path, result);

                    if (code == 0)
                    {
                        // Re-added at the tail with no delay, so a file that keeps returning 0 is
                        // retried after any other queued paths.
                        fileImportQueue.Add(path);
                        continue;
                    }
                    if (code == -2)
                    {
                        LogHelper.LogInfo(string.Format("生成算法委托单失败,读取到的数据为空: {0}", path));
                        continue;
                    }
                    if (code != 1) continue;
                    // The file is moved before any items are recorded. Its backup name gets a time
                    // prefix, e.g. a.csv read at 09:30:15.123 becomes 093015123_a.csv. If the move
                    // throws, the catch logs the error and the rows are dropped.
                    File.Move(path, string.Format(@"{0}\{1}_{2}", this.importBackPath, DateTime.Now.ToString("HHmmssfff"), Path.GetFileName(path)));

                    if (FastEntrust)
                    {
                        // In fast mode only manual (no-algorithm) SwapBuy rows go into the on-screen list, but
                        // every row in result is still written by storageToDataBase.
                        List<BasketImportEntrustInfo> basketEntrustListSwap = result.Where(s => s.AlgoType == AlgoTypeEnum.None && s.EntrustBs == EntrustBsEnum.SwapBuy).ToList();
                        lock (oneTimeObjLock)
                        {
                            this.basketEntrustListImport.AddRange(basketEntrustListSwap);
                        }
                        if (isShowDetail)
                        {
                            // The batch code is the file name up to its first dot, e.g.
                            // C:\in\B01.csv gives B01. Only the path string is used, so the
                            // earlier move does not matter.
                            var batchCode = path.Split('\\').Last().Split('.')[0];
                            var record = basketRecordService.GetRecord(batchCode);
                            record.CreateTime = result.First().CreateTime;
                            // Times are HHmmss integers, so 09:30:15 becomes 93015. ReadTime and
                            // EntrustTime are taken before and after storageToDataBase, bracketing
                            // the storage call.
                            record.ReadTime = int.Parse(DateTime.Now.ToString("HHmmss"));
                            storageToDataBase(result);
                            record.EntrustTime = int.Parse(DateTime.Now.ToString("HHmmss"));

                        }
                        else
                        {
                            storageToDataBase(result);
                        }
                    }
                    else
                    {
                        // Outside fast mode every parsed row, of any algorithm type, goes into the
                        // shared list.
                        lock (this.oneTimeObjLock)
                        {
                            this.basketEntrustListImport.AddRange(result);
                        }
                    }

                    LogHelper.LogInfo(string.Format("应用子系统读取到文件：{0}", path));

                    if (importEntrustExFlag == 1)
                    {
                        // Only the first row of the file is used to build the RAP message.
                        var entrustDetailSingle = result.FirstOrDefault();

                        var semdInfo = new BasketEntrustRAPMeaasge()
                        {
                            EntrustAmount = (int)entrustDetailSingle.EntrustAmount,
                            EntrustBS = entrustDetailSingle.EntrustBS,
                            EntrustPrice = (double)entrustDetailSingle.EntrustPrice,
                            EntrustProp = entrustDetailSingle.EntrustProp,
                            ExchangeType = entrustDetailSingle.ExchangeType,
                            StockCode = entrustDetailSingle.ComponentCode
                        };

                        // Checks run in order and the first match wins. They compare the enum's
                        // integer values against inclusive ranges, so they depend on how
                        // EntrustBsEnum members are numbered. Anything unmatched falls to the
                        // normal buy tab.
                        if ((int)entrustDetailSingle.EntrustBs >= (int)EntrustBsEnum.OptionBuy && (int)entrustDetailSingle.EntrustBs <= (int)EntrustBsEnum.OptionStandardApplyCoveredWarrant)
                        {
                            semdInfo.CTabID = Constant.PC_OPTION_TRADE;
                            semdInfo.SubTabName = "期权交易";
                        }
                        else if ((int)entrustDetailSingle.EntrustBs >= (int)EntrustBsEnum.ShHgt && (int)entrustDetailSingle.EntrustBs <= (int)EntrustBsEnum.SzHgt)
                        {
                            semdInfo.CTabID = Constant.PC_MARGIN_TRADE;
                            semdInfo.SubTabName = "融资融券";
                        }
                        else if (entrustDetailSingle.EntrustBs == EntrustBsEnum.CrdFinaBuy || entrustDetailSingle.EntrustBs == EntrustBsEnum.CrdFinaBuyS)
                        {
                            semdInfo.CTabID = Constant.PC_MARGIN_TRADE;
                            semdInfo.SubTabName = "担保品买入";
                        }
                        else if (entrustDetailSingle.EntrustBs == EntrustBsEnum.CrdSecuSell || entrustDetailSingle.EntrustBs == EntrustBsEnum.CrdSecuSellS)
                        {
                            semdInfo.CTabID = Constant.PC_MARGIN_TRADE;
                            semdInfo.SubTabName = "担保品卖出";
                        }
                        else if ((int)entrustDetailSingle.EntrustBs >= (int)EntrustBsEnum.PurchaseNewStocksFromToday
                            && (int)entrustDetailSingle.EntrustBs <= (int)EntrustBsEnum.Reverserepurchase)
                        {
                            semdInfo.CTabID = Constant.PC_SECU_TRADE;
                            semdInfo.SubTabName = "普通委托";
                        }
                        else
                        {
                            semdInfo.CTabID = Constant.PC_SECU_TRADE;
                            semdInfo.SubTabName = "买入";
                        }


                        this.EventAggregator.GetEvent<PubSubEvent<BasketEntrustRAPMeaasge>>().Publish(semdInfo);
                    }
                }
                catch (Exception e)
                {
                    UcfContext.LogException(e, $"处理文件时，出现问题");
                }

            }
        }
        #endregion

        #region 后台生成委托单
        /// <summary>
        /// 消费 委托队列 发送等级消息
        /// 该部分逻辑负责控制导入委托队列内容 中最上面一行
        /// </summary>
        private void HandleEntrustListCocurrent()
        {
            foreach (var entrustDetail in entrustImportQueue.GetConsumingEnumerable())
            {

                try
                {
                    // Waits until the milliseconds since lastEntrustTime reach timeCircleSpan.
                    // Elapsed ticks × 1000 / Frequency gives milliseconds: with Frequency
                    // 10,000,000, 3,000,000 ticks is 300 ms, so a 500 ms span waits about 200 ms
                    // more. The timeout caps the wait at timeCircleSpan even if the timer keeps
                    // refreshing the timestamp.
                    SpinWait.SpinUntil(() => (System.Diagnostics.Stopwatch.GetTimestamp() - this.lastEntrustTime) * 1000 / System.Diagnostics.Stopwatch.Frequency >= this.timeCircleSpan, this.timeCircleSpan);

                    DealEntrusts(new List<BasketImportEntrustInfo> { entrustDetail });
                    // Stamped after DealEntrusts returns, so the gap is measured from the end of
                    // one send to the start of the next.
                    this.lastEntrustTime = System.Diagnostics.Stopwatch.GetTimestamp(); ;
                }
                catch (Exception e)
                {
                    LogHelper.LogException(e, $"处理委托时，出现问题");
                }
            }

        }
        #endregion

        #region 算法委托

        /// <summary>
        /// True only for TWAP items belonging to the currently selected fund account.
        /// </summary>
        private bool IsAccountAlgorithmEntrust(BasketImportEntrustInfo b)
        {
            return b.AlgoType == AlgoTypeEnum.TWAP && b.FundAccount == SecuUser.FundAccount;
        }

        /// <summary>
        /// Rebuilds the algorithm's past child orders from the account's entrust dictionary.
        /// Entrust numbers the dictionary doesn't hold are skipped. It then subscribes the
        /// handlers, refreshes, starts the algorithm and finally adds the item to the shared list.
        /// </summary>
        private void StartAlgorithmEntrust(BasketImportEntrustInfo b)
        {
            List<EntrustInfo> pastEntrusts = new List<EntrustInfo>();

            if (b.AlgoEntrustNoList != null)
            {
                // Iterates over a copy of the entrust number list.
                b.AlgoEntrustNoList.ToList().ForEach(algoEntrustNo =>
                {
                    if (SecuUser.TradeData.EntrustDictionary.TryGetValue(algoEntrustNo, out EntrustQryResponse entrustQryResponse))
                    {
                        pastEntrusts.Add(new EntrustInfo()
                        {
                            BusinessAmount = entrustQryResponse.BusinessAmount,
                            EntrustAmount = entrustQryResponse.EntrustAmount,
                            EntrustNo = entrustQryResponse.EntrustNo,
                            EntrustPrice = entrustQryResponse.EntrustPrice,
                            EntrustStatus = entrustQryResponse.EntrustStatus,
                            ExchangeType = entrustQryResponse.ExchangeType,
                            StockCode = entrustQryResponse.StockCode,
                            WithdrawAmount = entrustQryResponse.WithdrawAmount,
                            EntrustBS = entrustQryResponse.EntrustBS,
                            FundAccount = entrustQryResponse.FundAccount,
                            EntrustTime = entrustQryResponse.EntrustTime,
                            EntrustProp = entrustQryResponse.EntrustProp,
                            StockName = entrustQryResponse.StockName,
                            BusinessPrice = entrustQryResponse.BusinessPrice,
                            BusinessBalance = entrustQryResponse.BusinessBalance,
                            CancelInfo = entrustQryResponse.CancelInfo
                        });
                    }
                });
            }

            // 成交回调
            // 进度回调
            b.AlgoInfo.AlgorithmOrderCreated += AlgorithmOrderCreatedEventHandler;
            // Handlers are attached before Refresh and Init, so events raised during startup are
            // not missed.
            b.AlgoInfo.AlgorithmProgressChanged += AlgorithmProgressEventHandler;
            try
            {
                b.AlgoInfo.Refresh(pastEntrusts);
            }
            catch (Exception ec)
            {
                // A failed refresh is only logged; the algorithm is still marked running and
                // started.
                UcfContext.LogException(ec, $"算法的初始状态获取失败");
            }
            // Marked DEAL_ING before Init, so the expiry timer can pick the item up as soon as it
            // is in the list.
            b.DealFlag = BasketImportEntrustInfo.DEAL_ING;
            // 开启算法
            b.AlgoInfo.Init();
            lock (oneTimeObjLock)
            {
                basketEntrustListImport.Add(b);
            }
        }

        /// <summary>
        /// True for non-TWAP items of the current account whose status is imported or import error;
        /// other statuses are excluded.
        /// </summary>
        private bool IsAccountManualEntrust(BasketImportEntrustInfo x)
        {
            return x.AlgoType != AlgoTypeEnum.TWAP && x.FundAccount == SecuUser.FundAccount &&
                new char[] { BasketImportEntrustInfo.IS_IMPORT, BasketImportEntrustInfo.IMPORT_ERROR }
                .Contains(x.EntrustStatus);
        }

        #endregion

        #region 响应更新信息

        /// <summary>
        /// Handled directly on the publishing thread rather than through _updateMessageQueue.
        /// </summary>
        private void OnWindowRPAMessage(WindowRPAMessage message)
        {
            WindowRPAMessageHandle(message);
        }

        private void OnSecuEntrustUpdate(SecuEntrustUpdateMessage message)
        {
            _updateMessageQueue.Add(message);
        }

        private void OnMarginEntrustUpdate(MarginEntrustUpdateMessage message)
        {
            _updateMessageQueue.Add(message);
        }

        private void OnFutuEntrustUpdate(FutuEntrustUpdateMessage message)
        {
            _updateMessageQueue.Add(message);
        }

        private void OnOptionEntrustUpdate(OptionEntrustUpdateMessage message)
        {
            _updateMessageQueue.Add(message);
        }

        private void OnSwapEntrustUpdate(SwapEntrustUpdateMessage message)
        {
            _updateMessageQueue.Add(message);
        }

        private void OnAlgoBarSumReturn(AlgoBarSumReturnMessage message)
        {
            _updateMessageQueue.Add(message);
        }

        private void OnAlgoBarStatus(AlgoBarStatusMessage message)
        {
            _updateMessageQueue.Add(message);
        }

        /// <summary>
        /// Rebuilds the export and backup paths for the trading date and reopens the export file.
        /// The export date is the later of today's yyyyMMdd and SecuUser.InitDate, compared as
        /// integers.
        /// </summary>
        private void OnPostInit(PostInitMessage message)
        {
            LogHelper.LogInfo("初始化后拿到参数信息，设置路径和超市回撤", "BasketAutoImportViewModel");

            DateTime now = DateTime.Now;
            int todayDate = Convert.ToInt32(now.ToString("yyyyMMdd"));
            int exportDate = (todayDate >= SecuUser.InitDate) ? todayDate : SecuUser.InitDate;

            // Folder and date are joined with no separator, so FileExportPath has to end with one
            // to yield a dated subfolder.
            this.fileExportCurPath = string.Format(@"{0}{1}", FileExportPath, exportDate);
            //关闭文件
            ExportStreamWriter?.Close();
            ExportFileStream?.Close();

            InitTitle();

            dealFileFlag = InitExportFile();

            //生成导入文件备份文件夹
            if (!string.IsNullOrEmpty(BasketFilePath))
            {
                importBackPath = $"{BasketFilePath}{DateTime.Now.Date.ToString("yyyyMMdd")}";
                // A failure is only logged. Later file moves into this folder would then throw and
                // be logged by the file consumer's catch.
                if (!this.CreateDirectory(importBackPath))
                {
                    LogHelper.LogInfo("导入文件备份文件夹生成失败", "BasketAutoImportViewModel");
                }
            }
            LogHelper.LogInfo("初始化后拿到参数信息，设置路径和超市回撤", "BasketAutoImportViewModel");
        }

        /// <summary>
        /// Delegates to UserLoginMessageHandle on the publishing thread.
        /// </summary>
        private void OnUserLogin(UserLoginMessage message)
        {
            UserLoginMessageHandle(message);
        }
        #endregion

    }
}
