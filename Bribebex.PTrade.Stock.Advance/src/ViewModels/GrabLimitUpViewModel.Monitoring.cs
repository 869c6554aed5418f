/*
 * Turns typed text and per-account saved files into custom-monitoring and forbid lists, and passes
 * incoming quote snapshots on for processing. Batch entry pulls six-digit codes out of free text,
 * checks each against _subscribedCodes and a live snapshot, drops names containing "ST", and
 * replaces CustomMonitorInfos or ForbidCodeInfos outright, together with their dictionaries keyed
 * by stock code. The forbid dictionary is shared state in three ways: it filters custom monitoring
 * when lists are built, it strips codes from daily and custom monitoring when a forbid batch is
 * applied, and it stops snapshots from being queued. The loaders rebuild the same state from saved
 * strings, and the start helpers start a timer only when it exists and is stopped.
 */
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    #region Using Directives

    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    using TORREBEX.Log;
    using Newtonsoft.Json;
    using QUABERIX.Common.Models;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Stock.Advance.Models;
    using Bribebex.WPF.Core;

    using TradeStatus = QUABERIX.Common.Models.TradeStatus;
    using System.Text.RegularExpressions;

    #endregion

    /// <summary>
    /// 打板助手模型
    /// </summary>
    public partial class GrabLimitUpViewModel : ToolPlugin
    {
        #region Private Methods

        /// <summary>
        /// 批量处理自定义监控
        /// </summary>
        /// <param name="customString">待处理自定义监控字符串</param>
        private void HandleBatchCustom(string customString)
        {
            // Null and empty input stop here before any parsing or logging. Whitespace-only text
            // passes this check and is rejected later, because it yields no recognized codes.
            if (string.IsNullOrEmpty(customString))
            {
                MessageBox.Error("请输入符合格式的内容。", "提示");
                return;
            }

            // 合约信息字典
            var monitorInfoList = RecognitionHelper(customString);
            // An empty result means no digit run survived recognition, for example input "abc" or
            // "12345". Each rejected candidate was already logged by RecognitionHelper.
            if (monitorInfoList.Count == 0)
            {
                MessageBox.Error("请输入符合格式的内容。", "提示");
                return;
            }

            // The limit counts recognized, deduplicated codes, not digit runs in the text. It is
            // checked before forbidden codes are dropped, so 101 valid codes are refused even if
            // some of them are forbidden.
            if (monitorInfoList.Count > 100) // 批量监控数量不应超过100
            {
                MessageBox.Info($"批量监控数量不应超过{100}！", "提示");
                return;
            }

            // 批量监控确认窗口
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("批量监控可能会导致打板失败，请确定是否进行批量监控？");
            stringBuilder.AppendLine("确定是 ——> 批量监控");
            stringBuilder.AppendLine("确定否 ——> 批量监控失败");
            // Only a Yes answer changes state. Any other result leaves the current custom list,
            // its dictionary and the subscriptions as they were.
            if (MessageBox.Confirm(stringBuilder.ToString(), "操作提示") == MessageBoxResult.Yes)
            {
                // 批量监控
                ObservableCollection<GrabLimitUpMonitorInfo> monitorInfos = new ObservableCollection<GrabLimitUpMonitorInfo>();
                foreach (GrabLimitUpMonitorInfo monitorInfo in monitorInfoList)
                {
                    var code = monitorInfo.StockCode;
                    // Codes already in _forbidCodeInfoDict are skipped here. Each batch therefore only
                    // includes codes that are not in that dictionary when the batch runs.
                    if (_forbidCodeInfoDict.ContainsKey(code))
                    {
                        var addLog = string.Format("批量监控:股票{0}处于禁买名单中，略过", code);
                        base.LogPlugin.AddLog(addLog, HSLogLevel.Info);
                        continue;
                    }

                    // 初始化监控打板信息
                    this.StartMonitor(monitorInfo);

                    // Only codes that reach StartMonitor are collected, so the count in the
                    // success message excludes forbidden ones. For example, 100 recognized codes
                    // with 3 forbidden report 97.
                    monitorInfos.Add(monitorInfo);
                }

                // 初始化批量监控列表
                CustomMonitorInfos = monitorInfos;
                // The previous batch is replaced, not merged. The dictionary is cleared and
                // refilled from the new collection so the two stay in step. TryAdd cannot collide
                // here because RecognitionHelper already dropped duplicate codes.
                _customMonitorInfoDict.Clear();
                for (int i = 0; i < CustomMonitorInfos.Count; i++)
                {
                    GrabLimitUpMonitorInfo monitorInfo = CustomMonitorInfos[i];

                    this._customMonitorInfoDict.TryAdd(monitorInfo.StockCode, monitorInfo);
                }

                // 订阅批量监控股票的实时行情
                this.SubscribeBatchCustomMonitorInfo();

                // 启动监测
                this.StartMonitoring();

                // 批量监控成功提示
                MessageBox.Info($"批量监控{monitorInfos.Count}只股票成功！", "提示");
            }
        }

        /// <summary>
        /// 打板批量监控识别
        /// </summary>
        /// <param name="argument">待处理字符串</param>
        /// <returns>监控信息列表</returns>
        private List<GrabLimitUpMonitorInfo> RecognitionHelper(string argument)
        {
            // The returned list keeps the order in which codes appear in the text.
            // LoadCustomMonitorInfo depends on this when it keeps only the first 100.
            List<GrabLimitUpMonitorInfo> monitorInfos = new List<GrabLimitUpMonitorInfo>();

            List<string> subscribeStocks = new List<string>();
            // Every maximal digit run is one candidate. "600000,000001 12345" yields "600000",
            // "000001" and "12345", and the last fails the length check. A run such as "6000001"
            // is a single seven-digit match and is rejected whole rather than split.
            var regex = new Regex(@"\d+");
            var monitorStocks = regex.Matches(argument);

            foreach (var monitorStock in monitorStocks)
            {
                var codeItem = monitorStock.ToString();
                // subscribeStocks holds only codes that passed every check. A repeat of an
                // accepted code is therefore logged as illegal, while a repeat of a code that
                // failed a later check is checked and logged again.
                if (string.IsNullOrEmpty(codeItem) || codeItem.Length != 6 || subscribeStocks.Contains(codeItem))
                {
                    string information = $"批量监控: 股票：{codeItem}, 参数非法";
                    base.LogPlugin.AddLog(information, HSLogLevel.Info);
                    continue;
                }

                // The code must exist in _subscribedCodes, because the market code used for the snapshot
                // query comes from there.
                var quoteCode = _subscribedCodes.FirstOrDefault(p => p.ProdCode == codeItem);
                if (quoteCode == null)
                {
                    string information = $"批量监控: 股票：{codeItem}, 未从字典中找到对应的行情信息";
                    base.LogPlugin.AddLog(information, HSLogLevel.Info);
                    continue;
                }

                // Each candidate that gets this far costs one snapshot query, using the market
                // code from the matching subscribed entry.
                var simpleQuote = QuoteHelper.GetSnapshot(quoteCode.ProdCode, quoteCode.MarketCode);
                if (simpleQuote == null)
                {
                    string information = $"批量监控: 股票：{codeItem}, 查询实时行情为空";
                    base.LogPlugin.AddLog(information, HSLogLevel.Info);
                    continue;
                }

                // Contains is ordinal and case-sensitive. Any name with "ST" anywhere in it is
                // dropped, including one prefixed with "*ST".
                if (simpleQuote.Name.Contains("ST"))
                {
                    base.LogPlugin.AddLog($"禁寸:{codeItem}属于ST股不能是寸寸股", HSLogLevel.Info);
                    continue;
                }

                // A code is marked as seen only once it is accepted. Each monitor info is built
                // from the current _parameter and the code's snapshot.
                subscribeStocks.Add(codeItem);
                monitorInfos.Add(new GrabLimitUpMonitorInfo(_parameter, simpleQuote));
                base.LogPlugin.AddLog($"批量监控: 股票：{codeItem}, 成功！", HSLogLevel.Info);
            }

            return monitorInfos;
        }

        /// <summary>
        /// 打板禁监控批量处理
        /// </summary>
        /// <param name="customString">待处理字符串</param>
        private void HandleForbidBatchCustom(string customString)
        {
            // Uses the same empty-input rule as HandleBatchCustom: null or empty text stops here
            // with an error dialog.
            if (string.IsNullOrEmpty(customString))
            {
                MessageBox.Error("请输入符合格式的内容。", "提示");
                return;
            }

            // 合约信息字典
            var codeInfoList = ForbidRecognitionHelper(customString);
            if (codeInfoList.Count == 0)
            {
                MessageBox.Error("请输入符合格式的内容。", "提示");
                return;
            }

            // Nothing filters the list after this check, so the count in the final message equals
            // the count checked here.
            if (codeInfoList.Count > 100) // 批量监控数量不应超过100
            {
                MessageBox.Info($"批量设置禁止交易合约不应超过{100}！", "提示");
                return;
            }

            // 批量监控确认窗口
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("批量设置禁止交易合约操作逐个禁寸，请确定是否进行批量？");
            stringBuilder.AppendLine("确定是 ——> 批量监控");
            stringBuilder.AppendLine("确定否 ——> 批量监控失败");
            // On Yes the forbid list is replaced outright. Codes dropped from the previous list
            // only leave _forbidCodeInfoDict; nothing here adds them back to any monitoring list.
            if (MessageBox.Confirm(stringBuilder.ToString(), "操作提示") == MessageBoxResult.Yes)
            {
                ForbidCodeInfos = codeInfoList;

                _forbidCodeInfoDict.Clear();
                for (int i = 0; i < ForbidCodeInfos.Count; i++)
                {
                    // For each forbidden code, daily monitoring is pruned only while IsMonitoring
                    // is true, but custom monitoring is pruned in every case. Each time, the
                    // dictionary entry is removed first and then every matching item in the bound
                    // collection.
                    GrabLimitUpForbidCodeInfo codeInfo = ForbidCodeInfos[i];

                    this._forbidCodeInfoDict.TryAdd(codeInfo.StockCode, codeInfo);

                    // 移除监控列表
                    if (this.IsMonitoring && _monitorInfoDict.ContainsKey(codeInfo.StockCode))
                    {
                        // 字典中移除
                        _monitorInfoDict.TryRemove(codeInfo.StockCode, out GrabLimitUpMonitorInfo monitor);

                        // 集合中移除
                        for (int j = 0; j < MonitorInfos.Count; j++)
                        {
                            var item = this.MonitorInfos[j];
                            if (item.StockCode == codeInfo.StockCode)
                            {
                                var addLog = string.Format("禁寸:股票{0}已从每日监控中移除！", codeInfo.StockCode);
                                base.LogPlugin.AddLog(addLog, HSLogLevel.Info);

                                // Only the Remove call runs under _monitorLock. The indexed read
                                // and the count check in the loop run outside it.
                                lock (_monitorLock)
                                {
                                    MonitorInfos.Remove(item);
                                }

                                // Removing at index j shifts the next item into j, so stepping
                                // back keeps that item from being skipped. With two entries for
                                // the same code at j and j+1, both are removed.
                                j--;
                            }
                        }
                    }

                    if (_customMonitorInfoDict.ContainsKey(codeInfo.StockCode))
                    {
                        // 字典中移除
                        _customMonitorInfoDict.TryRemove(codeInfo.StockCode, out GrabLimitUpMonitorInfo monitor);

                        // 集合中移除
                        for (int j = 0; j < CustomMonitorInfos.Count; j++)
                        {
                            var item = this.CustomMonitorInfos[j];
                            if (item.StockCode == codeInfo.StockCode)
                            {
                                var addLog = string.Format("禁寸:股票{0}已从批量监控中移除！", codeInfo.StockCode);
                                base.LogPlugin.AddLog(addLog, HSLogLevel.Info);

                                // Follows the same pattern as the daily list, with _customLock
                                // around each removal from CustomMonitorInfos.
                                lock (_customLock)
                                {
                                    CustomMonitorInfos.Remove(item);
                                }

                                // Stepping back after removal has the same purpose as in the daily
                                // loop: the item shifted into index j is still checked.
                                j--;
                            }
                        }
                    }
                }

                // 启动监测
                this.StartMonitoring();

                // 启动删除监测
                this.StartDeleteMonitoring();

                // Both the refresh and withdraw timers have been started by this point, after all
                // removals. The message reports the size of the new forbid list.
                MessageBox.Info($"批量监控{codeInfoList.Count}只股票成功！", "提示");
            }
        }

        /// <summary>
        /// 禁止打板合约识别
        /// </summary>
        /// <param name="argument">待处理字符串</param>
        /// <returns>数据列表</returns>
        private ObservableCollection<GrabLimitUpForbidCodeInfo> ForbidRecognitionHelper(string argument)
        {
            // Applies the same digit-run, length, duplicate, subscription, snapshot and ST checks
            // as RecognitionHelper, but builds forbid entries instead of monitor infos.
            ObservableCollection<GrabLimitUpForbidCodeInfo> codeInfoList = new ObservableCollection<GrabLimitUpForbidCodeInfo>();

            List<string> subscribeStocks = new List<string>();
            var regex = new Regex(@"\d+");
            var monitorStocks = regex.Matches(argument);

            foreach (var monitorStock in monitorStocks)
            {
                var codeItem = monitorStock.ToString();
                if (string.IsNullOrEmpty(codeItem) || codeItem.Length != 6 || subscribeStocks.Contains(codeItem))
                {
                    string information = $"批量监控: 股票：{codeItem}, 参数非法";
                    base.LogPlugin.AddLog(information, HSLogLevel.Info);
                    continue;
                }

                var quoteCode = _subscribedCodes.FirstOrDefault(p => p.ProdCode == codeItem);
                if (quoteCode == null)
                {
                    string information = $"批量监控: 股票：{codeItem}, 未从字典中找到对应的行情信息";
                    base.LogPlugin.AddLog(information, HSLogLevel.Info);
                    continue;
                }

                var simpleQuote = QuoteHelper.GetSnapshot(quoteCode.ProdCode, quoteCode.MarketCode);
                if (simpleQuote == null)
                {
                    string information = $"批量监控: 股票：{codeItem}, 查询实时行情为空";
                    base.LogPlugin.AddLog(information, HSLogLevel.Info);
                    continue;
                }

                if (simpleQuote.Name.Contains("ST"))
                {
                    string information = $"禁寸:{quoteCode.ProdCode}属于ST股不能是寸寸股";
                    base.LogPlugin.AddLog(information, HSLogLevel.Info);
                    continue;
                }

                subscribeStocks.Add(codeItem);

                // 禁寸合约
                var codeInfo = new GrabLimitUpForbidCodeInfo()
                {
                    StockCode = simpleQuote.ProdCode,
                    StockName = simpleQuote.Name,
                    MarketCode = simpleQuote.MarketCode,
                    ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(simpleQuote.MarketCode),
                    Source = "自主添加"
                };
                // Each entry takes its code, name and market code from the snapshot and derives
                // ExchangeType from the market code. Source is a fixed literal. These five fields
                // are the ones LoadForbidCodeInfo reads back.
                codeInfoList.Add(codeInfo);

                base.LogPlugin.AddLog($"批量监控: 股票：{codeItem}, 成功！", HSLogLevel.Info);
            }

            return codeInfoList;
        }

        /// <summary>
        /// 合约订阅行情处理
        /// </summary>
        private void SubscribeQuote()
        {
            // 打板股票行情订阅
            QuoteHelper.SubscribeSnapshot(_subscribedCodes, this);
        }

        /// <summary>
        /// 取消合约订阅行情处理
        /// </summary>
        private void CancelSubscribeQuote()
        {
            // 取消打板股票行情订阅
            QuoteHelper.CancelSubscribeSnapshot(_subscribedCodes, this);
        }

        /// <summary>
        /// 订阅批量监控自定义合约下实时行情（自定义监控股票）
        /// </summary>
        private void SubscribeBatchCustomMonitorInfo()
        {
            List<QuoteCode> quoteCodes = new List<QuoteCode>();
            for (int i = 0; i < this.CustomMonitorInfos.Count; i++)
            {
                GrabLimitUpMonitorInfo monitorInfo = this.CustomMonitorInfos[i];

                // Entries whose status is NoMonitoring are left out, so only codes still being
                // monitored get snapshot subscriptions. An empty list is still passed to
                // SubscribeSnapshot.
                if (monitorInfo.MonitorStatus != GrabLimitUpMonitorStatus.NoMonitoring)
                {
                    quoteCodes.Add(new QuoteCode() { ProdCode = monitorInfo.StockCode, MarketCode = monitorInfo.MarketCode });
                }
            }

            // 实时行情订阅
            QuoteHelper.SubscribeSnapshot(quoteCodes, this);
        }

        /// <summary>
        /// 订阅批量监控全部自定义合约下实时行情（自定义监控股票）
        /// </summary>
        private void SubscribeAllBatchCustomMonitorInfo()
        {
            List<QuoteCode> quoteCodes = new List<QuoteCode>();
            for (int i = 0; i < this.CustomMonitorInfos.Count; i++)
            {
                GrabLimitUpMonitorInfo monitorInfo = this.CustomMonitorInfos[i];

                // Unlike SubscribeBatchCustomMonitorInfo, this subscribes every entry whatever its
                // MonitorStatus.
                quoteCodes.Add(new QuoteCode() { ProdCode = monitorInfo.StockCode, MarketCode = monitorInfo.MarketCode });
            }

            // 实时行情订阅
            QuoteHelper.SubscribeSnapshot(quoteCodes, this);
        }

        /// <summary>
        /// 从文件加载触发监控信息
        /// </summary>
        private void LoadMonitorInfo()
        {
            // The file name is built from UserToolFileNameFormat with the fund account,
            // SecuUser.InitDate and a fixed suffix, so each account and date pair has its own
            // file. A null result leaves _triggeredInfoDict unchanged.
            var customStrings = DataHelper.LoadUserToolJsonData<List<string>>(string.Format(UserToolFileNameFormat, SecuUser.FundAccount, SecuUser.InitDate, "GrabLimitUpStocks"), false, TypeNameHandling.Auto);
            if (customStrings != null)
            {
                for (int i = 0; i < customStrings.Count; i++)
                {
                    var customString = customStrings[i];
                    // Stored entries are '|'-joined strings in the field order
                    // code|exchangeType|entrustType|triggerTime|entrustNos, as SaveGrabLimitUpStocks
                    // writes them. The last field is ' '-joined, so "a b" gives two entrust numbers.
                    // char.Parse throws unless the third field is exactly one character.
                    string stockCode = customString.Split('|')[0];
                    string exchangeType = customString.Split('|')[1];
                    char entrustType = char.Parse(customString.Split('|')[2]);
                    string triggerTime = customString.Split('|')[3];
                    // Index 4 is read, so an entry with fewer than five '|' fields throws and
                    // stops loading the remaining entries.
                    string stringEntrustNos = customString.Split('|')[4];
                    List<string> entrustNos = new List<string>();
                    // An empty last field still splits into one empty string. "600000|1|1|093000|"
                    // therefore yields an EntrustNos list holding a single "".
                    for (int j = 0; j < stringEntrustNos.Split(' ').Length; j++)
                    {
                        string entrustNo = stringEntrustNos.Split(' ')[j];

                        entrustNos.Add(entrustNo);
                    }
                    var triggeredInfo = new GrabLimitUpTriggeredInfo()
                    {
                        StockCode = stockCode,
                        ExchangeType = exchangeType,
                        EntrustType = entrustType,
                        TriggerTime = triggerTime,
                        EntrustNos = entrustNos
                    };

                    // TryAdd keeps the first entry for a code. A later line with the same code is
                    // ignored, and entries already in the dictionary are not overwritten.
                    _triggeredInfoDict.TryAdd(stockCode, triggeredInfo);
                }
            }
        }

        /// <summary>
        /// 从文件加载自定义监控信息
        /// </summary>
        private void LoadCustomMonitorInfo()
        {
            // The whitelist is stored as one raw string, not a list, and is parsed by
            // RecognitionHelper. Saved text therefore goes through the same checks as typed input,
            // including a live snapshot query for each code.
            var customStrings = DataHelper.LoadUserToolJsonData<string>(string.Format(UserToolFileNameFormat, SecuUser.FundAccount, SecuUser.InitDate, "GrabLimitUpWhitelist"), false, TypeNameHandling.Auto);
            if (customStrings != null)
            {
                ObservableCollection<GrabLimitUpMonitorInfo> monitorInfos = new ObservableCollection<GrabLimitUpMonitorInfo>();

                List<GrabLimitUpMonitorInfo> monitorInfoList = RecognitionHelper(customStrings);
                // On load the list is cut to the first 100 recognized codes instead of being
                // refused, as the interactive path does. With 130 valid codes, codes 101 to 130
                // are dropped and one log line is written.
                if (monitorInfoList.Count > 100)
                {
                    monitorInfoList = monitorInfoList.GetRange(0, 100);
                    base.LogPlugin.AddLog($"打板批量监控数量不应超过{100}！目前过滤后均为{100}个！", HSLogLevel.Info);
                }

                for (int i = 0; i < monitorInfoList.Count; i++)
                {
                    GrabLimitUpMonitorInfo monitorInfo = monitorInfoList[i];

                    // The forbid check only sees what _forbidCodeInfoDict holds at this moment.
                    // Codes forbidden later are not filtered here, and forbidden codes found after
                    // the cut to 100 reduce the count further.
                    var code = monitorInfo.StockCode;
                    // 禁止打板交易的合约不能进行打板操作
                    if (_forbidCodeInfoDict.ContainsKey(code))
                    {
                        var addLog = string.Format("批量监控:股票{0}处于禁买名单中，略过", code);
                        base.LogPlugin.AddLog(addLog, HSLogLevel.Info);
                        continue;
                    }

                    // 初始化监控打板信息
                    this.StartMonitor(monitorInfo);

                    monitorInfos.Add(monitorInfo);
                }

                // 初始化自定义监控列表
                CustomMonitorInfos = monitorInfos;
                // Unlike HandleBatchCustom, _customMonitorInfoDict is not cleared first. TryAdd
                // leaves any existing entry for the same code in place.
                for (int i = 0; i < CustomMonitorInfos.Count; i++)
                {
                    GrabLimitUpMonitorInfo monitorInfo = CustomMonitorInfos[i];

                    this._customMonitorInfoDict.TryAdd(monitorInfo.StockCode, monitorInfo);
                }

                // 订阅批量监控股票的实时行情
                this.SubscribeBatchCustomMonitorInfo();
            }
        }

        /// <summary>
        /// 从文件加载禁止交易合约信息
        /// </summary>
        private void LoadForbidCodeInfo()
        {
            var customStrings = DataHelper.LoadUserToolJsonData<List<string>>(string.Format(UserToolFileNameFormat, SecuUser.FundAccount, SecuUser.InitDate, "GrabLimitUpForbidCode"), false, TypeNameHandling.Auto);
            if (customStrings != null)
            {
                // Saved forbid entries are cut to the first 100 before parsing. They are not
                // rechecked against subscriptions or snapshots, so a stored code is forbidden even
                // if no quote exists for it.
                if (customStrings.Count > 100)
                {
                    customStrings = customStrings.GetRange(0, 100);
                    base.LogPlugin.AddLog($"打板设置禁止交易合约自定义数量不应超过{100}！目前过滤后均为{100}个！", HSLogLevel.Info);
                }

                ObservableCollection<GrabLimitUpForbidCodeInfo> codeInfos = new ObservableCollection<GrabLimitUpForbidCodeInfo>();
                for (int i = 0; i < customStrings.Count; i++)
                {
                    var customString = customStrings[i];
                    // The field order is code|name|marketCode|exchangeType|source, as
                    // SaveGrabLimitUpForbidInstrument writes it.
                    string stockCode = customString.Split('|')[0];
                    string stockName = customString.Split('|')[1];
                    string marketCode = customString.Split('|')[2];
                    string exchangeType = customString.Split('|')[3];
                    // As with the triggered entries, a line with fewer than five fields throws at
                    // this index.
                    string source = customString.Split('|')[4];

                    GrabLimitUpForbidCodeInfo codeInfo = new GrabLimitUpForbidCodeInfo()
                    {
                        StockCode = stockCode,
                        StockName = stockName,
                        MarketCode = marketCode,
                        ExchangeType = exchangeType,
                        Source = source
                    };

                    codeInfos.Add(codeInfo);

                    base.LogPlugin.AddLog($"设置禁止交易合约:{stockCode}", HSLogLevel.Info);
                }

                // The collection and the dictionary are replaced together. If the file repeats a
                // code, TryAdd keeps the first entry in the dictionary, while ForbidCodeInfos
                // still lists both.
                ForbidCodeInfos = codeInfos;
                _forbidCodeInfoDict.Clear();
                for (int i = 0; i < ForbidCodeInfos.Count; i++)
                {
                    GrabLimitUpForbidCodeInfo codeInfo = ForbidCodeInfos[i];

                    this._forbidCodeInfoDict.TryAdd(codeInfo.StockCode, codeInfo);
                }
            }
        }

        /// <summary>
        /// 启动打板监控
        /// </summary>
        private void StartMonitoring()
        {
            // Starting is idempotent. A null timer or one that is already enabled is left alone,
            // so repeated calls from each batch path do not restart it.
            if (_refreshTimer != null && !_refreshTimer.Enabled)
            {
                _refreshTimer.Start();
            }
        }

        /// <summary>
        /// 启动删除打板监控
        /// </summary>
        private void StartDeleteMonitoring()
        {
            // Uses the same guard for the withdraw timer: nothing happens when it is null or
            // already enabled.
            if (_withdrawTimer != null && !_withdrawTimer.Enabled)
            {
                _withdrawTimer.Start();
            }
        }

        /// <summary>
        /// 启动行情监测
        /// </summary>
        private void StartQuoteMonitoring()
        {
            // Uses the same guard for the quote timer.
            if (_monitorTimer != null && !_monitorTimer.Enabled)
            {
                _monitorTimer.Start();
            }
        }

        /// <summary>
        /// 行情更新事件
        /// </summary>
        /// <param name="sender">参数1</param>
        /// <param name="args">参数2</param>
        private void QuoteHelper_OnDataUpdated(object sender, QuoteSnapshot args)
        {
            // 记录行情日志
            this.LogDebugInfo($"进入:实时行情更新:{args.ProdCode}");

            // ST股不再执行判断（只做普通股票）
            if (args.Name != null && args.Name.Contains("ST"))
            {
                // The filters in this handler run in order and return early. Only snapshots that
                // pass all of them reach _snapshotQueue. Name is null-checked here because the
                // empty-data filter below allows a null or empty name.
                return;
            }

            // 停牌的不再执行判断
            if (args.TradeStatus == TradeStatus.StopFlag || args.TradeStatus == TradeStatus.Suspended)
            {
                return;
            }

            // 原始数据没有的不再执行判断
            if (string.IsNullOrEmpty(args.Name) && args.OpenPrice == 0.00M && args.PreClose == 0.00m)
            {
                // All three conditions must hold. A snapshot with an empty name but a non-zero
                // PreClose is still queued.
                return;
            }

            // 禁止买卖的合约不再执行判断
            if (this._forbidCodeInfoDict.ContainsKey(args.ProdCode))
            {
                // The forbid dictionary is read on every update. Codes added by
                // HandleForbidBatchCustom stop being queued from their next snapshot on.
                return;
            }

            // The handler only enqueues. Processing happens outside this callback when the queue
            // is read.
            _snapshotQueue.Add(args);
        }

        /// <summary>
        /// 处理最新行情
        /// </summary>
        private void ProcessLastestQuotes()
        {
            // StartNew runs GrabLimitUpstocksCode on the thread pool and returns at once. The task
            // is not awaited, so any exception it throws is not seen by the caller.
            Task.Factory.StartNew(this.GrabLimitUpstocksCode);
        }

        /// <summary>
        /// 处理单个行情
        /// </summary>
        /// <param name="e">行情</param>
        private void ProcessQuote(QuoteSnapshot e)
        {
            // The three calls run in this order on the same snapshot and thread, so
            // DetectAutoForbid runs only after the other two have returned.
            this.ProcessSnapshot(e);

            this.MonitorCustomQuote(e);

            this.DetectAutoForbid(e);
        }

        #endregion
    }
}
