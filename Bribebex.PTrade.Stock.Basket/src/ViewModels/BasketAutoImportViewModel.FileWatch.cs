/*
 * Reads basket CSV files dropped into a monitored directory and turns their rows into entrusts.
 * FileSystemWatcher_Created queues each new path once in fileImportQueue, and ReadCSVFile parses a
 * file into BasketImportEntrustInfo rows: it sends algorithm start and stop rows straight to the
 * running algorithm and normalises the other rows. OnEntrust and OnSetFastEntrust take the checked
 * rows of basketEntrustListImport under oneTimeObjLock, recheck each with CompleteBasketEntrust,
 * and pass that list to EntrustRelatePlugin. EntrustRelatePlugin either queues the rows or groups
 * them for DealEntrusts. CheckPath validates the monitor and export directories before watching
 * starts, and the remaining methods set up hotkeys and query plugins.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;

using TORREBEX.WPF.Core;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Algorithm;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Core.Helper;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// 按广播包导入菜单
    /// </summary>
    public partial class BasketAutoImportViewModel
        : ToolPlugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// 一键下单
        ///
        /// </summary>
        public void OnEntrust()
        {
            // Manual sending is refused only when auto-run mode and fast entrust are both on; if
            // either one is off, the checked rows are sent here.
            if (IsAutoRunMode && FastEntrust)
            {
                MessageBox.Error("立即模式启用时不能执行一键下单", "错误");
                return;
            }

            // This empty list is replaced inside the lock, so only the snapshot taken there is
            // dispatched.
            var componentInfos = new List<BasketImportEntrustInfo>();

            // Selecting the checked rows and rechecking them share oneTimeObjLock, so the list
            // cannot change between the filter and CompleteBasketEntrust.
            lock (oneTimeObjLock)
            {
                // 对全部委托均做单次重新校验
                componentInfos = basketEntrustListImport.Where(f => f.IsChecked).ToList();
                componentInfos.ForEach(CompleteBasketEntrust);
            }

            // Dispatch runs after the lock is released, on the snapshot list, so DealEntrusts is
            // never called while oneTimeObjLock is held.
            EntrustRelatePlugin(componentInfos);
        }

        /// <summary>
        /// 帮助文档
        /// </summary>
        public void OnHelpDocument()
        {
            HelpHelper.ShowHelp(@"
小组合自动监控
");
        }

        /// <summary>
        /// 修改极速下单选框
        /// </summary>
        public void OnSetFastEntrust()
        {
            // Only switching fast entrust on does anything here; switching it off leaves existing
            // rows untouched.
            if (FastEntrust)
            {
                // 检查篮子路径是否选择了
                if (string.IsNullOrEmpty(BasketFilePath) || string.IsNullOrEmpty(FileExportPath))
                {
                    // The checkbox is forced back off, so fast entrust is never left on without
                    // both directories set.
                    FastEntrust = false;
                    MessageBox.Error("请先完善 监控文件目录 和 导出文件保存目录 后再开启此选项", "错误");
                    return;
                }

                var componentInfos = new List<BasketImportEntrustInfo>();

                lock (oneTimeObjLock)
                {
                    componentInfos = basketEntrustListImport.Where(f => f.IsChecked).ToList();
                    componentInfos.ForEach(CompleteBasketEntrust);
                }

                // Turning the option on sends every currently checked row at once, exactly as
                // OnEntrust would.
                EntrustRelatePlugin(componentInfos);
            }
        }

        #region IPartImportsSatisfiedNotification 成员

        /// <summary>
        /// 设置各查询插件标题
        /// </summary>
        public virtual void OnImportsSatisfied()
        {
            // The titles are written to whatever objects the six query properties hold at this
            // point; InitPlugins is the method shown that fills them.
            QueryStockEntrust.Title = "股票买卖及股票质押入库";
            QuerySwapStockEntrust.Title = "股票期权评估及组合策略委托";
            QuerySwapStockDeal.Title = "股票期权评估及组合策略成交";
            QueryCrdtEntrust.Title = "信用交易委托";
            QueryOptiEntrust.Title = "期权买入卖出";
            QueryStockEntrustDetail.Title = "股票委托组合详情";
        }

        #endregion

        #region 自定义方法

        /// <summary>
        /// 检验监控路径与导出路径是否存在而且不相同
        /// </summary>
        /// <returns></returns>
        private bool CheckPath()
        {
            // The checks run only while the watcher is not yet raising events; once watching has
            // started, the method returns true with no checks.
            if (!fileSystemWatcher.EnableRaisingEvents)
            {
                // 目录是否存在
                if (!Directory.Exists(BasketFilePath))
                {
                    MessageBox.Error("监控路径不存在，请检点输入的监控路径是否正确", "错误");
                    IsAutoRun = false;
                    return false;
                }

                // 目录是否存在
                if (!Directory.Exists(FileExportPath))
                {
                    MessageBox.Error("导出路径不存在，请检点输入的监控路径是否正确", "错误");
                    IsAutoRun = false;
                    return false;
                }

                // 目录是否相同
                if (BasketFilePath.Equals(FileExportPath))
                {
                    // Reached when the two path strings are exactly equal, case included, so
                    // differently written forms of the same directory pass this test.
                    MessageBox.Error("监控路径和导出路径相同，存在重复委托风险", "错误");
                    return false;
                }

                try
                {
                    // The backup directory is created before the file scan, and any failure while
                    // creating it is reported through the catch below.
                    if (!Directory.Exists(importBackPath))
                    {
                        Directory.CreateDirectory(importBackPath);
                    }

                    var importInfo = new DirectoryInfo(BasketFilePath);

                    // Every existing *.csv file in the monitor directory must be openable, and the
                    // first locked file found stops the check with false.
                    foreach (FileInfo fileInfo in importInfo.GetFiles("*.csv"))
                    {
                        if (!IsFileAvailable(fileInfo.FullName))
                        {
                            MessageBox.Error(string.Format("监控路径下存在未关闭的文件,{0}", fileInfo.FullName), "错误");
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Error(string.Format("监控路径下存在未关闭的文件,{0}", ex.Message), "错误");
                    return false;
                }
            }

            // True means either the watcher was already running or every check above passed.
            return true;
        }

        /// <summary>
        /// 初始化快捷键
        /// </summary>
        protected virtual void InitKeys()
        {
            // The same two shortcut names are read again in UnRegisterHotKey, so the Key values
            // used to register here are the ones disposed there.
            var uploadKey = ShortcutService.ShortcutRead("BasketAutoImportView_Upload");
            var autoRunKey = ShortcutService.ShortcutRead("BasketAutoImportView_AutoRun");
            HotKeyHelper.ReqisterHotKeyByKeyStr(uploadKey.Value, uploadKey.Key);
            HotKeyHelper.ReqisterHotKeyByKeyStr(autoRunKey.Value, autoRunKey.Key);
        }

        /// <summary>
        /// 销毁快捷键
        /// </summary>
        protected virtual void UnRegisterHotKey()
        {
            var uploadKey = ShortcutService.ShortcutRead("BasketAutoImportView_Upload");
            var autoRunKey = ShortcutService.ShortcutRead("BasketAutoImportView_AutoRun");
            HotKeyHelper.Dispose(uploadKey.Key);
            HotKeyHelper.Dispose(autoRunKey.Key);
        }

        /// <summary>
        /// 加载插件
        /// </summary>
        protected virtual void InitPlugins()
        {
            // Each query plugin is resolved from the container by a fixed contract name, and
            // OnImportsSatisfied later sets their titles.
            QueryStockEntrust = IoC.Get<IQueryPlugin>("QueryStockEntrustViewModel");
            QuerySwapStockEntrust = IoC.Get<IQueryPlugin>("QuerySwapEntrustViewModel");
            QuerySwapStockDeal = IoC.Get<IQueryPlugin>("QuerySwapDealViewModel");
            QueryCrdtEntrust = IoC.Get<IQueryPlugin>("QueryMarginEntrustViewModel");
            QueryOptiEntrust = IoC.Get<IQueryPlugin>("QueryOptionEntrustViewModel");
            QueryStockEntrustDetail = IoC.Get<BasketEntrustDetailQueryViewModel>("BasketEntrustDetailQueryViewModel");
        }

        /// <summary>
        /// 委托后续处理
        /// </summary>
        /// <param name="componentInfos"></param>
        private void EntrustRelatePlugin(List<BasketImportEntrustInfo> componentInfos)
        {
            // Returning on an empty list means an empty selection never reaches DealEntrusts or
            // the import queue.
            if (componentInfos.Count() == 0)
            {
                return;
            }

            // When monitoring, intent through pledge-redeem rows are marked DealFlag "0" and
            // queued in entrustImportQueue instead of being sent at once; the rest are sent per group,
            // seat and user type.
            if (monitorSwitch > 0) // 监控
            {
                var commonBskEnts = new List<BasketImportEntrustInfo>(); // 股票委托 & 质押委托

                foreach (var bskEnt in componentInfos)
                {
                    if (bskEnt.EntrustBs >= EntrustBsEnum.IntentEntrust && bskEnt.EntrustBs <= EntrustBsEnum.PledgeRedeem)
                    {
                        bskEnt.DealFlag = "0";
                        entrustImportQueue.Add(bskEnt);
                    }
                    else
                    {
                        commonBskEnts.Add(bskEnt);
                    }
                }

                // Rows that are not queued are sent in batches that share GroupId, UserType and
                // DeptSeat. For example, two rows of group 1 on the same seat and user type go out
                // in one DealEntrusts call.
                foreach (var group in commonBskEnts.GroupBy(info => new { info.GroupId, info.UserType, info.DeptSeat }))
                {
                    DealEntrusts(group.ToList());
                }
            }
            else // 未监控
            {
                // When not monitoring, rows for the listed user types under an option child node
                // are dispatched first, and the rest follow.
                var swapEntrustList = new List<BasketImportEntrustInfo>();

                // 分仓子节点的账号按席位和账户类型分组委托
                if (base.SwapUser != null && base.SwapUser.SwapNodeType == SwapNodeType.OptionParticularChildNode)
                {
                    // Only these user types take the seat-based path, and that path applies only
                    // when the current SwapUser is an OptionParticularChildNode.
                    swapEntrustList = componentInfos.Where(p => p.UserType == UserType.奇点 || p.UserType == UserType.EES || p.UserType == UserType.优易 ||
                                                                p.UserType == UserType.怡文 || p.UserType == UserType.华宝 || p.UserType == UserType.光大 ||
                                                                p.UserType == UserType.融期 || p.UserType == UserType.彦科 ||
                                                                p.UserType == UserType.久凌 || p.UserType == UserType.中州 || p.UserType == UserType.中泰 || p.UserType == UserType.玖兆 || p.UserType == UserType.因诺 || p.UserType == UserType.紫极 || p.UserType == UserType.先锋 || p.UserType == UserType.千方 || p.UserType == UserType.世艺 || p.UserType == UserType.奇点二期).ToList();

                    // 执行分仓调度
                    if (swapEntrustList.Count > 0)
                    {
                        // These rows are grouped by DeptSeat and UserType only, without GroupId,
                        // so rows from different groups on one seat are sent together.
                        foreach (var group in swapEntrustList.GroupBy(info => new { info.DeptSeat, info.UserType }))
                        {
                            DealEntrusts(group.ToList());
                        }
                    }
                }

                // The rows already sent are removed from the caller's list itself, so the final
                // pass below never sends them a second time.
                swapEntrustList.ForEach(info => componentInfos.Remove(info));

                if (componentInfos.Count > 0)
                {
                    foreach (var group in componentInfos.GroupBy(info => new { info.GroupId, info.UserType, info.DeptSeat }))
                    {
                        DealEntrusts(group.ToList());
                    }
                }
            }
        }

        /// <summary>
        /// 处理监控文件有新文件到达
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void FileSystemWatcher_Created(object source, FileSystemEventArgs e)
        {
            // fileImportQueue holds the paths still waiting to be read, so a file that raises Created
            // again before it is read is recorded and queued only once.
            if (!fileImportQueue.Contains(e.FullPath))
            {
                if (isShowDetail) // 监控
                {
                    var record = new BasketRecord();
                    // The file id is the last backslash segment up to its first dot. For example,
                    // D:\mon\bsk001.csv gives bsk001, and a.b.csv gives a.
                    record.FileId = e.FullPath.Split('\\').Last().Split('.')[0];
                    // The time is written in the format BasketRecordService reads back,
                    // MMddHHmmss, which stays below Int32.MaxValue.
                    record.DiscoveryTime = Int32.Parse(DateTime.Now.ToString(Constant.DateTimeFormatter)); // 主推发现时间
                    basketRecordService.AddRecord(record);
                }

                // The path is queued only after the optional record is stored, so a queued path
                // with detail on always has its discovery record.
                fileImportQueue.Add(e.FullPath);
                LogHelper.LogInfo("监控到新广播包" + e.FullPath, "监控文件到达");
            }
        }

        /// <summary>
        /// 检查文件使用权
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool IsFileAvailable(string fileName)
        {
            try
            {
                // The FileStream(string, FileMode) constructor opens for read and write, so the
                // open fails while another handle holds the file in a conflicting way.
                using (var stream = new FileStream(fileName, FileMode.Open))
                {
                    return true;
                }
            }
            catch
            {
                // Any exception, not only a sharing conflict, makes the file count as unavailable.
                return false;
            }
        }

        /// <summary>
        /// 处理监控文件有文件变动
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void FileSystemWatcher_Changed(object source, FileSystemEventArgs e)
        {
            // Changes to a watched file are only logged; they never re-queue or re-read the file.
            WriteLogData(string.Format("文件 {0} 发生变动", e.FullPath));
        }

        /// <summary>
        /// Appends the parsed rows to componentInfos and returns a status code: 1 means read, -1
        /// means file not found, 0 means another IO error such as the file being in use, and -2
        /// means any other failure, which is logged.
        /// </summary>
        private int ReadCSVFile(string csvPath, List<BasketImportEntrustInfo> componentInfos)
        {
            try
            {
                // FileShare.None makes the open fail with an IOException while any other handle
                // has the file open, and that failure returns 0.
                using (var fileStream = new FileStream(csvPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                using (var sdr = new StreamReader(fileStream, Encoding.Default))
                {
                    // The reader is given the stream, and its header is read and initialised
                    // before the record loop starts, in that order.
                    _reader.InputStream(sdr);
                    _reader.ReadHeader();
                    _reader.InitHeader();

                    while (_reader.Read())
                    {
                        var componentInfo = new BasketImportEntrustInfo();
                        // Each CSV record fills a fresh entry, so rows never share state.
                        _reader.GetRecordFaster(componentInfo);

                        // 批量属性赋值
                        componentInfo.DealFlag = "-1"; // 初始化为-1
                        // Every row read starts with the import default for IsChecked and DealFlag
                        // -1; DealFlag is changed later, for example to 0 when the row is queued.
                        componentInfo.IsChecked = isImportChecked;
                        componentInfo.FundAccount = FillSecuAccId((int)componentInfo.EntrustBs, componentInfo.FundAccount);
                        // The EntrustProp value read from the file is copied before
                        // AssembleEntrustPropExt is called.
                        componentInfo.EntrustPropPT = componentInfo.EntrustProp;
                        AssembleEntrustPropExt(componentInfo);

                        // 算法启停信号
                        if (componentInfo.EntrustBs >= EntrustBsEnum.AlgoStop && componentInfo.EntrustBs <= EntrustBsEnum.AlgoStart)
                        {
                            // Algorithm start and stop rows act on the running algorithm and are
                            // skipped, so they are never added to the list or converted for TWAP.
                            SendAlgoSignal(componentInfo.EntrustBs, componentInfo.AlgorithmId);
                            continue;
                        }
                        else if (componentInfo.EntrustBs == EntrustBsEnum.Algo)
                        {
                            // Algo rows carry their sub-orders as pipe-separated fields, which
                            // SetStrategyParam expands into SchemeStocks.
                            SetStrategyParam(componentInfo);
                        }
                        else if (componentInfo.EntrustBs == EntrustBsEnum.SmartAlgoEntrust)
                        {
                            AssembleSmartStocks(componentInfo);
                        }
                        else
                        {
                            // Code padding depends on the EntrustBs range. The bond-conversion
                            // range is tested first, then the algo and pledge ranges, then the
                            // general rule.
                            AssembleTradeStock(componentInfo);

                            if (componentInfo.EntrustBs >= EntrustBsEnum.BondConvertibleBuy && componentInfo.EntrustBs <= EntrustBsEnum.XBondStripping) // 债券转换
                            {
                                // Bond conversion codes are padded to five digits. For example,
                                // 123 becomes 00123.
                                componentInfo.ComponentCode = componentInfo.ComponentCode.PadLeft(5, '0');
                            }
                            else if (componentInfo.EntrustBs >= EntrustBsEnum.AlgoEntrust || (componentInfo.EntrustBs >= EntrustBsEnum.IntentEntrust && componentInfo.EntrustBs <= EntrustBsEnum.PledgeRedeem)) // 质押委托 or 股票委托
                            {
                                // Rows at or above AlgoEntrust, and rows from IntentEntrust
                                // through PledgeRedeem, keep their code as read.
                                AssembleEntrustPropExt(componentInfo);
                            }
                            else if (componentInfo.EntrustBs != EntrustBsEnum.HKWithdraw && // 撤单
                                     componentInfo.EntrustBs != EntrustBsEnum.CrdtWithdraw &&
                                     componentInfo.EntrustBs != EntrustBsEnum.SecuWith &&
                                     componentInfo.EntrustBs != EntrustBsEnum.OptWith &&
                                     (!(componentInfo.EntrustBs >= EntrustBsEnum.OptionSecuritiesBuy && componentInfo.EntrustBs <= EntrustBsEnum.OptionSecuritiesCoveredSell))) // 期权的证券买卖
                            {
                                // All remaining rows except withdrawals and option securities
                                // trades get six-digit codes. For example, 600 becomes 000600.
                                componentInfo.ComponentCode = componentInfo.ComponentCode.PadLeft(6, '0');
                            }
                        }

                        // The TWAP conversion runs for any row that reaches here, algo rows
                        // included, once its code is settled.
                        if (componentInfo.AlgoType == AlgoTypeEnum.TWAP)
                        {
                            // 折算TWAP
                            InitBizAlgorithm(componentInfo);
                        }

                        componentInfos.Add(componentInfo);
                    }

                    // CompleteBasketEntrust runs over the whole list passed in, including entries
                    // the caller put there before this read.
                    componentInfos.ForEach(CompleteBasketEntrust);
                    return 1;
                }
            }
            catch (FileNotFoundException)
            {
                // 文件不存在
                return -1;
            }
            catch (DirectoryNotFoundException dex)
            {
                LogHelper.LogException(dex, null);
                return -2;
            }
            catch (DriveNotFoundException drex)
            {
                LogHelper.LogException(drex, null);
                return -2;
            }
            catch (EndOfStreamException eosex)
            {
                LogHelper.LogException(eosex, null);
                return -2;
            }
            catch (FileLoadException flex)
            {
                LogHelper.LogException(flex, null);
                return -2;
            }
            catch (PathTooLongException ptex)
            {
                LogHelper.LogException(ptex, null);
                return -2;
            }
            catch (IOException)
            {
                // This catches every IOException not matched above. The FileNotFound,
                // DirectoryNotFound, DriveNotFound, EndOfStream, FileLoad and PathTooLong subtypes
                // must stay listed before it to keep their own codes.
                return 0;
            }
            catch (Exception ex)
            {
                // Errors that are not IO errors, such as a failed parse in SetStrategyParam, end
                // here, are logged and return -2.
                UcfContext.LogException(ex, null);
                return -2;
            }
        }

        /// <summary>
        /// 向分仓发送算法信号包
        /// </summary>
        /// <param name="entrustBs"></param>
        /// <param name="algoId"></param>
        private void SendAlgoSignal(EntrustBsEnum entrustBs, string algoId)
        {
            // The signal goes to the first loaded component whose AlgorithmId matches; if none
            // matches, the signal is ignored.
            var busiEntrust = BasketComponentInfos.FirstOrDefault(info => info.AlgorithmId == algoId);
            if (busiEntrust != null)
            {
                // AlgoInfo must hold an Algorithm instance, because the cast throws for any other
                // type.
                var algoObj = (Bribebex.PTrade.Algorithm.Algorithm)busiEntrust.AlgoInfo;
                // Values in the caller's range other than AlgoStop and AlgoStart match no case and
                // do nothing.
                switch (entrustBs)
                {
                    case EntrustBsEnum.AlgoStop: algoObj.Stop(); // 停止
                        break;
                    case EntrustBsEnum.AlgoStart: algoObj.Start(); // 开始
                        break;
                }
            }
        }

        /// <summary>
        /// 设置篮子体中的策略信息
        /// </summary>
        /// <param name="busiEntrust"></param>
        private void SetStrategyParam(BasketImportEntrustInfo busiEntrust)
        {
            // RemoveEmptyEntries drops empty segments, so SH||SZ yields two items and a trailing
            // pipe adds nothing.
            var paramArr = busiEntrust.ExchangeTypeStr.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            var amtArr = busiEntrust.EntrustAmountStr.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            var codeArr = busiEntrust.StockCodeStr.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            var pirceArr = busiEntrust.EntrustPriceStr.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            var EntrusetBS = busiEntrust.EntrustBSStr.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            var PriceTypeArr = busiEntrust.EntrustPriceTypeStr.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            var StockTargetTypeArr = busiEntrust.StockTargetTypeStr.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            var BizClassArr = busiEntrust.BusinClassStr.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            // 数组长度校验
            var totalItems = new int[]
                                 {
                                     paramArr.Count(), amtArr.Count(), codeArr.Count(),
                                     pirceArr.Count(), EntrusetBS.Count(), PriceTypeArr.Count(),
                                     StockTargetTypeArr.Count(), BizClassArr.Count()
                                 };
            // All eight fields must yield the same number of items. For example, SH|SZ with only
            // one amount gives counts of 2 and 1 and throws.
            if (totalItems.Max() != totalItems.Min())
            {
                throw new Exception("个股或参数的各分量数量不匹配，请重新确认");
            }

            // Each index becomes one scheme stock built from the items at the same position. For
            // example, codes 600000|000001 and amounts 100|200 give two sub-orders.
            for (int schNum = 0; schNum < paramArr.Count(); schNum++) // 计算方案分量数
            {
                // Convert.ToChar needs each business class, price type and target type item to be
                // exactly one character, and double.Parse uses the current culture, so either can
                // throw on bad input. The amount fills both InsAmount and InsBalance.
                busiEntrust.SchemeStocks.Add(
                    new AlgoSchemeStock
                        {
                            BusinClass = Convert.ToChar(BizClassArr[schNum]),
                            EntrustDirection = EntrusetBS[schNum],
                            EntrustPriceType = Convert.ToChar(PriceTypeArr[schNum]),
                            InsAmount = double.Parse(amtArr[schNum]),
                            InsBalance = double.Parse(amtArr[schNum]),
                            InsPrice = double.Parse(pirceArr[schNum]),
                            MarketNo = paramArr[schNum],
                            ReportCode = codeArr[schNum],
                            StockTargetType = Convert.ToChar(StockTargetTypeArr[schNum])
                        });
            }

            // The strategy parameters are parsed only after every scheme stock has been added, so
            // a bad sub-order stops the method before ParamStr is read.
            busiEntrust.StrategyParams = FormatStrategyParams(busiEntrust.ParamStr);
        }

        /// <summary>
        /// 格式化TraderEntrustModel 中算法的参数
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private Dictionary<string, string> FormatStrategyParams(string item)
        {
            var dicParams = new Dictionary<string, string>();

            // Pairs are separated by semicolons, and empty pairs are skipped. For example, a=1;b=2
            // gives {a: 1, b: 2}.
            var pArrays = item.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            pArrays.ForEach(
                s =>
                    {
                        // Only the first two parts are used, so a=b=c stores a with value b. A
                        // pair without a value, such as a=, leaves one part, and reading temp[1]
                        // then throws.
                        var temp = s.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                        // Dictionary.Add throws on a repeated key, so the same parameter name
                        // twice fails the whole row.
                        dicParams.Add(temp[0], temp[1]);
                    });
            return dicParams;
        }

        #endregion
    }
}
