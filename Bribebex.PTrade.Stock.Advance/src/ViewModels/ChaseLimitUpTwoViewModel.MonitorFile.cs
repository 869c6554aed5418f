/*
 * Manages the monitored stock list for this tool: it exports a sample code template, imports codes
 * from a CSV table or from text with quoted six-digit codes, restores a saved list when the tool
 * opens, and feeds live quote snapshots into each monitored entry. Every import or restore builds
 * ChaseLimitUpTwoMonitorInfo objects from the product list of the markets in SupportedMarket, then
 * passes them to SaveMonitorInfo, which replaces MonitorInfos and _monitorInfoDic together.
 * UpdateQuoteInfo finds entries through _monitorInfoDic by product code, so a stock gets quotes
 * only after SaveMonitorInfo has added it. StartSubscribeQuote and StartPolling start the
 * background work as unawaited tasks.
 */
using DevExpress.Xpf.Grid;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ChaseLimitUpTwoViewModel : ToolPlugin
    {
        /// <summary>
        /// Builds a one-column table headed "代码" with one sample code per market (Shanghai A/B,
        /// Shenzhen A/B) and exports it as CSV; FileToImport reads its CSV files by this same
        /// column header.
        /// </summary>
        private void Download()
        {
            LogHelper.LogInfo("导出模板文件.", "下载");
            DataTable dtSource = new DataTable();
            dtSource.Columns.Add("代码", Type.GetType("System.String"));

            // 沪市A
            dtSource.Rows.Add(new object[] { "600519" });
            // 沪市B
            dtSource.Rows.Add(new object[] { "900901" });
            // 深市A
            dtSource.Rows.Add(new object[] { "000625" });
            // 深市B
            dtSource.Rows.Add(new object[] { "200581" });

            if (FileHelper.ExportCSVFile(dtSource, "一键添加模板文件.csv", out Exception failedReason, saveExportFileAutomatically: true))
            {
                this.LogPlugin.AddLog("导出模板文件成功.", TORREBEX.Log.HSLogLevel.Normal);
            }
            else
            {
                // A failed export with no exception reported writes nothing to the log.
                if (failedReason != null)
                {
                    this.LogPlugin.AddLog(string.Format("导出模板文件失败:{0}", failedReason.Message), TORREBEX.Log.HSLogLevel.Normal);
                }
            }
        }

        /// <summary>
        /// 新增一只标的监测时查询其昨收价格
        /// </summary>
        /// <param name="entrustInfo"></param>
        /// <returns></returns>
        private async Task OnEntrust(IEntrustQryResponse entrustInfo)
        {
            var quote = await QuoteHelper.GetSnapshotAsync(this.QuoteCode.ProdCode, this.QuoteCode.MarketCode);

            // ToList gives a copy to iterate, so ForEach can be used on it; every entry whose
            // StockCode equals the entrust's code moves to Stabilizing, duplicates included.
            MonitorInfos.ToList().ForEach(info =>
            {
                if (info.StockCode == entrustInfo.StockCode)
                {
                    // 委托后立即进入企稳监测
                    info.StockState = ChaseLimitUpTwoStockState.Stabilizing;
                }
            });
        }       

        /// <summary>
        /// 打开日内追板2指标
        /// </summary>
        private void LoadMonitorInfo()
        {
            // The key joins the client id and the runtime class name; an item stored under it
            // takes precedence over the per-fund-account file read in the else branch.
            var key = string.Format(DataHelper.UserKeyFormat, SecuUser.ClientId, GetType().Name);
            var userConfig = base.Global.UserConfig.GetItem(key);

            if (userConfig != null)
            {
                // The stored value goes through GetJsonData, so only codes that match its pattern
                // and are found in the product list are restored.
                var infos = GetJsonData(userConfig.Value);
                SaveMonitorInfo(infos);

                // Drops the consumed item from the module whose Key equals SupportedMarket; if no
                // such module exists, the ?. skips the removal.
                var toolFile = Global.UserConfig.Modules.FirstOrDefault(x => x.Key == SupportedMarket);
                toolFile?.Items.RemoveAll(x => x.Key == key);
            }
            else
            {
                // The file name includes the fund account, and initDate receives the date stored
                // with the data; a null result leaves the current list untouched.
                var infos = DataHelper.LoadUserToolJsonData<List<ChaseLimitUpTwoMonitorInfo>>(string.Format("ChaseLimitUpTwoMonitorInfos_{0}", SecuUser.FundAccount), out int initDate);

                if (infos != null)
                {
                    // Lists saved under a different init date keep their stocks, but each
                    // EvaluateResult is reset to empty.
                    if (initDate != SecuUser.InitDate)
                    {
                        infos.ForEach(x => { x.EvaluateResult = string.Empty; });
                    }

                    SaveMonitorInfo(infos);
                }
            }
        }

        /// <summary>
        /// 导入日内追板2指标
        /// </summary>
        private void FileToImport()
        {
            // Files with a .csv extension are read as a table with a "代码" column; any other file
            // is read as text and passed to GetJsonData.
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "模板文件(.csv)|*.csv";

            if (dialog.ShowDialog() == true)
            {
                string filePath = dialog.FileName;
                if (filePath == null)
                    return;

                // The extension is compared case-insensitively, so a file named "X.CSV" is read
                // as a table.
                if (filePath.Substring(filePath.LastIndexOf(".") + 1, (filePath.Length - filePath.LastIndexOf(".")) - 1).Equals("csv", StringComparison.OrdinalIgnoreCase))
                {
                    int errCodeNumber = 0;
                    var validList = new List<string>();

                    DataTable dataSourceFromFile = new DataTable();
                    // When reading fails, IsIdle is set back to true and the exception message is
                    // shown; nothing is imported.
                    if (!FileHelper.ImportCSVFile(dataSourceFromFile, filePath, out Exception exception))
                    {
                        IsIdle = true;
                        MessageBox.Error(exception.Message, "提示");
                        return;
                    }

                    foreach (var item in dataSourceFromFile.Rows)
                    {
                        // Spaces inside the value are removed as well, so " 600 519 " becomes
                        // "600519".
                        var code = ((DataRow)item)["代码"].ToString().Trim().Replace(" ", "");

                        if (string.IsNullOrEmpty(code))
                        {
                            continue;
                        }

                        // Text that is not an int, including digit strings too long for an int, is
                        // counted as an error and skipped.
                        if (!int.TryParse(code, out int num))
                        {
                            LogHelper.LogInfo(string.Format("表格文件含有不合法文本:{0}", code));
                            errCodeNumber++;
                            continue;
                        }

                        // Codes are forced to six characters: "6005191" is cut to "600519", and
                        // "625" is padded to "000625".
                        if (code.Length > 6)
                        {
                            code = code.Substring(0, 6);
                        }
                        else if (code.Length < 6)
                        {
                            code = code.PadLeft(6, '0');
                        }

                        // 去重
                        if (!validList.Contains(code))
                        {
                            validList.Add(code);
                        }
                        else
                        {
                            errCodeNumber++;
                            LogHelper.LogInfo(string.Format("重复添加:{0}", code));
                        }           
                    }

                    // Stops before any quote request when no row produced a code.
                    if (validList.Count == 0)
                    {
                        var prompt = "表格文件中导入为0只标的!";
                        this.LogPlugin.AddLog(prompt, TORREBEX.Log.HSLogLevel.Normal);
                        MessageBox.Error(prompt, "提示");
                        return;
                    }

                    List<ChaseLimitUpTwoMonitorInfo> infos = new List<ChaseLimitUpTwoMonitorInfo>();
                    // Requests the product list for each market code in SupportedMarket split on
                    // ';'; the callback builds infos only while it is still empty, so a repeated
                    // callback cannot add the codes twice.
                    QuoteHelper.GetProductList(SupportedMarket.Split(';').Select(item => new QUABERIX.Common.Models.QuoteCode { MarketCode = item }).ToList(), (quotes) =>
                    {
                        if (0 == infos.Count)
                        {
                            foreach (var code in validList)
                            {
                                var quote = quotes.FirstOrDefault(item => item.StockCode == code);
                                if (quote == null)
                                {
                                    // Codes missing from the product list and codes whose minimum
                                    // price is not positive are added to the error count.
                                    errCodeNumber++;
                                    continue;
                                }

                                var info = new ChaseLimitUpTwoMonitorInfo();
                                info.SetBaseInfo(quote);

                                // 行情最小价格所对应名称小于等于0则为非法股票代码
                                if (info.MinSalePrice <= 0)
                                {
                                    errCodeNumber++;
                                    continue;
                                }

                                infos.Add(info);                              
                            }
                        }
                    });

                    // Reached when none of the codes matched a product with a positive minimum
                    // price.
                    if (infos.Count == 0)
                    {
                        var prompt = "表格文件中导入为0只标的!";
                        this.LogPlugin.AddLog(prompt, TORREBEX.Log.HSLogLevel.Normal);
                        MessageBox.Error(prompt, "提示");
                        return;
                    }

                    // The list is replaced only after the user answers Yes; otherwise nothing is
                    // saved and no success message is shown.
                    if (MessageBox.Confirm("确定一键添加吗?", "提示") == MessageBoxResult.Yes)
                    {
                        SaveMonitorInfo(infos);
                        // The error count covers non-numeric text, duplicates and codes with no
                        // valid price. Codes that are missing from the quote list are counted too.
                        var prompt = $"一键添加成功{infos.Count}只标的！其中,{errCodeNumber}只代码错误或重复.";
                        this.LogPlugin.AddLog(prompt, TORREBEX.Log.HSLogLevel.Normal);
                        MessageBox.Info(prompt, "处理完成");
                    }
                }
                else
                {
                    // The text is read with the system default encoding, and leading whitespace is
                    // trimmed before the emptiness check.
                    StreamReader streamReader = new StreamReader(filePath, Encoding.Default);
                    string csvText = streamReader.ReadToEnd().TrimStart();
                    if (string.IsNullOrEmpty(csvText))
                    {
                        var prompt = "表格文件中导入为0只标的!";
                        this.LogPlugin.AddLog(prompt, TORREBEX.Log.HSLogLevel.Normal);
                        MessageBox.Error(prompt, "提示");
                        streamReader.Close();
                        return;
                    }

                    // This path keeps no error count; codes that are invalid or not found are
                    // dropped silently by GetJsonData.
                    List<ChaseLimitUpTwoMonitorInfo> infos = GetJsonData(csvText);
                    if (infos.Count == 0)
                    {
                        var prompt = "表格文件中导入为0只标的!";
                        this.LogPlugin.AddLog(prompt, TORREBEX.Log.HSLogLevel.Normal);
                        MessageBox.Error(prompt, "提示");
                        streamReader.Close();
                        return;
                    }

                    if (MessageBox.Confirm("确定一键添加吗?", "提示") == MessageBoxResult.Yes)
                    {
                        SaveMonitorInfo(infos);
                        var prompt = string.Format("成功导入{0}只标的.", infos.Count);
                        this.LogPlugin.AddLog(prompt, TORREBEX.Log.HSLogLevel.Normal);
                        MessageBox.Info(prompt, "处理完成");
                    }

                    streamReader.Close();
                }
            }
        }

        /// <summary>
        /// Extracts six-digit codes and turns each into a monitor entry using the product list, in
        /// the order found.
        /// </summary>
        private List<ChaseLimitUpTwoMonitorInfo> GetJsonData(string str)
        {
            var infos = new List<ChaseLimitUpTwoMonitorInfo>();       

            // A match must follow :" and be followed by a quote, an optional }, then a required ];
            // so in {"Code":"600519"}] the code 600519 is taken, but in "Code":"600519"}, nothing
            // is taken. Distinct drops repeated codes.
            List<string> list = Regex.Matches(str, "(?<=:\")\\d{6}(?=\"}{0,1}],{0,1})").OfType<Match>().Select(m => m.ToString()).Where(item => item.Length == 6).Distinct().ToList();

            // With no codes found, no quote request is made and an empty list is returned.
            if (list.Count > 0)
            {
                QuoteHelper.GetProductList(this.SupportedMarket.Split(';').Select(item => new QUABERIX.Common.Models.QuoteCode { MarketCode = item }).ToList(), (quotes) =>
                {
                    foreach (var code in list)
                    {
                        // 去重
                        if (infos.FirstOrDefault(item => item.StockCode == code) != null)
                            continue;

                        var quote = quotes.FirstOrDefault(item => item.StockCode == code);
                        // Codes not in the product list are skipped without being reported.
                        if (quote == null)
                            continue;

                        var info = new ChaseLimitUpTwoMonitorInfo();
                        info.SetBaseInfo(quote);

                        // 行情最小价格所对应名称小于等于0则为非法股票代码
                        if (info.MinSalePrice <= 0)
                        {
                            continue;
                        }

                        infos.Add(info);
                    }
                });
            }

            // Returns whatever entries the callback has added by the time GetProductList returns.
            return infos;
        }

        private void SaveMonitorInfo(List<ChaseLimitUpTwoMonitorInfo> value)
        {
            // MonitorInfos and _monitorInfoDic are cleared and refilled under one lock. A reader
            // holding that lock never sees the list and the lookup disagree. checkParameterWithMonitorInfos runs
            // after the lock is released.
            lock (_monitorInfosLock)
            {
                // 重置列表及记录
                MonitorInfos.Clear();
                _monitorInfoDic.Clear();

                // 更新记录
                value.ForEach(item => AddMonitorInfo(item));
            }

            // 更新数据
            checkParameterWithMonitorInfos();
        }

        /// <summary>
        /// Starts SubscribeMonitorQuote on a task and returns at once without waiting for it.
        /// </summary>
        private void StartSubscribeQuote()
        {
            Task.Factory.StartNew(SubscribeMonitorQuote);
        }

        /// <summary>
        /// 启动轮询逻辑
        /// </summary>
        private void StartPolling()
        {
            // HandleQuote and HandleMonitor each run on their own task; this method returns
            // without waiting for either.
            Task.Factory.StartNew(HandleQuote);
            Task.Factory.StartNew(HandleMonitor);
        }        

        /// <summary>
        /// Applies one snapshot to its monitored entry and keeps a history entry for it; snapshots
        /// for codes not in _monitorInfoDic are ignored.
        /// </summary>
        private void UpdateQuoteInfo(QUABERIX.Common.Models.QuoteSnapshot value)
        {
            var time = value.DataTime;

            _monitorInfoDic.TryGetValue(value.ProdCode, out ChaseLimitUpTwoMonitorInfo info);
            if (info == null)
            {
                return;
            }

            // Read before info.UpdateQuoteInfo runs, so the gap check below uses the time held
            // before this snapshot was applied.
            var lastUpdateTime = info.LastSnapshotTime;
            info.UpdateQuoteInfo(value);

            // Each cache entry keeps the total amount and the first bid level; the balance is
            // amount × SharesPerHand × price, so 500 × 100 × 10.00 gives 500000.
            lock (info.SnapshotCacheLocker)
            {
                info.SnapshotCacheInfoList.Add(new ChaseLimitUpTwoSnapshotCacheInfo
                {
                    DataTime = time,
                    TotalAmount = value.TotalAmount,
                    ClosureAmount = value.BidInfos[0].Amount,
                    ClosureBalance = (double)(value.BidInfos[0].Amount * value.SharesPerHand * value.BidInfos[0].Price),
                });
            }

            // The first snapshot for an entry has no earlier time and is never checked for a gap.
            if (lastUpdateTime.HasValue)
            {
                // A gap over 30 seconds is logged at Debug level as a lost quote feed; for
                // example, 09:30:00 to 09:30:31 is 31 seconds and is logged.
                if (DoubleHelper.DoubleGreaterThan((time - lastUpdateTime.Value).TotalSeconds, 30.0))
                {
                    LogPlugin.AddLog(string.Format("【{0}_{1}】行情断联.上次:{2}，最新:{3}", info.StockCode, info.StockName, lastUpdateTime.Value, time), TORREBEX.Log.HSLogLevel.Debug);
                }
            }
        }
    }
}
