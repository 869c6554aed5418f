/*
 * Keeps the ETF trend trading view model in step with saved data and with live order results. On
 * load it reads per-account setting, monitor and same-day trade records from user tool JSON files.
 * It recomputes each trade's progress ratios, rebuilds the entrust-to-trade map and replays known
 * entrusts through UpdateEntrust. At run time, entrust updates resolve a trade number through
 * BATCH_EntrustDictionary or ETF_CodeEntrustDictionary, then go to a handler chosen by the trade's
 * TradeType and Status. Failed automatic orders mark their trade as in error and recount deal,
 * wait and entrust amounts from the current entrust records. TradeNoInfosDictionary and
 * ETF_CodeEntrustDictionary are the shared state, and several lock objects guard parts of their
 * updates.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 新ETF趋势交易
    /// </summary>
    public partial class NewETFTrendViewModel : NewETFTrendSingleEntrustModel
    {
        #region 初始化 
        /// <summary>
        /// 初始化定时器
        /// </summary>
        private void InitTimer()
        {
            // Only the tick and deal-check timers start here. System.Timers.Timer raises Elapsed
            // on thread-pool threads, so every handler below can run at the same time as the
            // others and as the UI.
            this.tickTimer = new Timer(1000);
            this.tickTimer.Elapsed += this.TickTimer_Elapsed;
            tickTimer.Start();

            this.dealCheckTimer = new Timer(2000);
            this.dealCheckTimer.Elapsed += DealCheckTimer_Elapsed;
            this.dealCheckTimer.Start();

            // Created stopped. AutoEntrustManage_AutoWithdrawEvent stops it again when an order
            // for a known trade fails.
            this.WithdrawTimer = new Timer(1000);
            this.WithdrawTimer.Elapsed += this.AutoWithdraw_Tick;

            this.queryTimeSectionTimer = new Timer(1000);
            this.queryTimeSectionTimer.Elapsed += this.QueryTimeSection_Tick;

            // Created stopped. UpdateEntrust starts it when an entrust arrives for the currently
            // selected ETF and the timer is not already running.
            this.singleEntrustTimer = new Timer(2000);
            this.singleEntrustTimer.Elapsed += this.SingleEntrustTimer_Elapsed;
        }
        #endregion

        #region 更新数据

        /// <summary>
        /// 更新ETF组合代码委托、交易、申赎和错误信息
        /// </summary>
        private void UpdateETFOptionDictionary()
        {
            // The dictionary is filled locally and then assigned in one step at the end, so
            // ETFOptionDictionary never points at a half-built map.
            Dictionary<ETFTrendCodeKey, ETFTrendETFCodeInfo> optionDictionary = new Dictionary<ETFTrendCodeKey, ETFTrendETFCodeInfo>();
            // A key snapshot keeps the loop independent of later changes to CodeSourceDictionary.
            ETFTrendCodeKey[] etfCodeKyes = this.CodeSourceDictionary.Keys.ToArray();

            for (int i = 0; i < etfCodeKyes.Length; i++)
            {
                // Each option entry carries only these six fields from the source ETF info; its
                // other fields keep their defaults.
                ETFTrendETFCodeInfo etfCodeInfo = DataHelper.DeepCopy(
                    new ETFTrendETFCodeInfo()
                    {
                        FundCode = this.CodeSourceDictionary[etfCodeKyes[i]].ETFCodeInfo.FundCode,
                        CodeName = this.CodeSourceDictionary[etfCodeKyes[i]].ETFCodeInfo.CodeName,
                        ExchangeType = this.CodeSourceDictionary[etfCodeKyes[i]].ETFCodeInfo.ExchangeType,
                        PremiumProfit = this.CodeSourceDictionary[etfCodeKyes[i]].ETFCodeInfo.PremiumProfit,
                        DiscountProfit = this.CodeSourceDictionary[etfCodeKyes[i]].ETFCodeInfo.DiscountProfit,
                        PdSecuFlag = this.CodeSourceDictionary[etfCodeKyes[i]].ETFCodeInfo.PdSecuFlag,
                    });
                // Add cannot hit a duplicate here, because the keys come from another dictionary's
                // key set.
                optionDictionary.Add(etfCodeKyes[i], etfCodeInfo);
            }
            this.ETFOptionDictionary = optionDictionary;
        }

        #endregion

        #region 处理数据

        /// <summary>
        /// 处理监控条件设置信息
        /// </summary>
        private void ProcessMonitorInfo()
        {
            // The file name is per fund account. A null result, such as when no file is found,
            // leaves the in-memory monitor map as it is.
            Dictionary<int, ETFTrendMonitorInfo> dictionary = DataHelper.LoadUserToolJsonData<Dictionary<int, ETFTrendMonitorInfo>>($"NewETFTrendMonitorlist{this.SecuUser.FundAccount}", false, TypeNameHandling.None);
            if (dictionary != null)
            {
                foreach (var item in dictionary)
                {
                    // Indexer assignment lets saved entries overwrite existing ones with the same
                    // key, while keys that are not in the file are kept.
                    this.TradeNoETFProcessInfosDictionary[item.Key] = item.Value;
                }
            }
            //每次打开窗口重置监控状态为false
            if (!this.TradeNoETFProcessInfosDictionary.ContainsKey(this.initDate))
            {
                // An entry for initDate is created only when none exists, so a saved entry for the
                // same date keeps its IsTriggered value.
                this.TradeNoETFProcessInfosDictionary.Add(this.initDate, new ETFTrendMonitorInfo()
                {
                    IsTriggered = false,
                    TriggerInfo = String.Empty
                });
            }
            // This lookup cannot throw, because the block above guarantees an entry for initDate.
            this.isMonitorTriggered = this.TradeNoETFProcessInfosDictionary[this.initDate].IsTriggered;
        }
        /// <summary>
        /// 处理设置信息
        /// </summary>
        private void ProcessSettingInfo()
        {
            // When nothing is loaded, ETF_TradeSettingInfo keeps its current value.
            ETFTrendTradeSettingInfo settingInfo = DataHelper.LoadUserToolJsonData<ETFTrendTradeSettingInfo>($"NewETFTrendsettinginfo{this.SecuUser.FundAccount}", false, TypeNameHandling.None);
            if (settingInfo != null)
            {
                // The auto-withdraw time has a floor of 3; for example, a saved 1 becomes 3, while
                // 5 stays 5.
                if (settingInfo.AutoWithdrawTime < 3)
                {
                    settingInfo.AutoWithdrawTime = 3;
                }
                // A zero begin or end time counts as unset and is replaced with the default
                // withdraw window bound.
                if (settingInfo.BeginTime == 0)
                {
                    settingInfo.BeginTime = DEFAULT_WITHDRAW_BEGIN_TIME;
                }
                if (settingInfo.EndTime == 0)
                {
                    settingInfo.EndTime = DEFAULT_WITHDRAW_END_TIME;
                }
                // Without auto-refresh of the trend monitor, every saved monitor condition is
                // cleared, so a condition from an earlier session is not applied again.
                if (!this.isAutoFreshTrendMonitor)
                {
                    settingInfo.IsMonitor = false;
                    settingInfo.MonitorETFCode = string.Empty;
                    settingInfo.MonitorETFExchangeType = string.Empty;
                    settingInfo.MonitorTypeKey = string.Empty;
                    settingInfo.MonitorTriggerOperator = TriggerOperator.None;
                    settingInfo.MonitorValue = 0;
                }
                this.ETF_TradeSettingInfo = settingInfo;

            }
        }

        /// <summary>
        /// 处理进度界面相关的数据
        /// </summary>
        private void LoadProcessInfo()
        {
            // The dictionary is replaced, not cleared, so every trade record held before this call
            // is dropped.
            this.TradeNoInfosDictionary = new Dictionary<int, ETFTrendTradeInfo>();
            //获取保存的已操作过的交易信息
            Dictionary<int, ETFTrendTradeInfo> dic = DataHelper.LoadUserToolJsonData<Dictionary<int, ETFTrendTradeInfo>>($"NewTrenddoneinfo{this.SecuUser.FundAccount}-{initDate}", false, TypeNameHandling.None);
            if (dic != null)
            {
                foreach (var item in dic)
                {
                    // Records whose ETFProcesDate differs from initDate are skipped, even though
                    // the file name already carries the date.
                    if (item.Value.ETFProcesDate == initDate)
                    {
                        lock (this._tradeTypeInfos_LOCKER)  //交易数据加锁加载
                        {
                            // If the same key appears more than once, only the first record is
                            // kept.
                            if (!this.TradeNoInfosDictionary.ContainsKey(item.Key))
                            {
                                //计算批量交易进度
                                if (item.Value.TradePramInfo.ETFDealAmount > 0)
                                {
                                    // The deal ratio is truncated to three decimals, not rounded.
                                    // For example, 2,345 dealt of 10,000 gives 0.2345,
                                    // floor(234.5) = 234, so the schedule is 0.234.
                                    double process = item.Value.TradePramInfo.ETFDealAmount / (double)item.Value.TradePramInfo.ETFCalculateEntrustAmount;
                                    item.Value.TradePramInfo.ETFSchedule = Math.Floor(process * 1000) / 1000;
                                    // Completion depends on the deal, wait and calculated amounts
                                    // together, not on the ratio alone.
                                    item.Value.TradePramInfo.IsETFComplete = IsAmountComplete(item.Value.TradePramInfo.ETFDealAmount, item.Value.TradePramInfo.ETFWaitAmount, item.Value.TradePramInfo.ETFCalculateEntrustAmount);
                                }
                                //计算单个交易进度
                                foreach (var etfCodeKey in item.Value.ComponentCodesDictionary.Keys.ToArray())
                                {
                                    ETFTrendComponentCodeInfo etfCodeInfo = item.Value.ComponentCodesDictionary[etfCodeKey];
                                    // Components with no deals keep whatever Schedule and
                                    // IsComplete values were saved.
                                    if (etfCodeInfo.DealAmount > 0)
                                    {
                                        // Same truncation per component; for example, 150 dealt of
                                        // 400 gives 0.375 exactly.
                                        double process = etfCodeInfo.DealAmount / (double)etfCodeInfo.CalculateEntrustAmount;
                                        etfCodeInfo.Schedule = Math.Floor(process * 1000) / 1000;
                                        etfCodeInfo.IsComplete = IsComponentCodeComplete(etfCodeInfo);
                                    }
                                }
                                // The loaded record is stored and already carries the recalculated
                                // progress values set above.
                                this.TradeNoInfosDictionary.Add(item.Key, item.Value);
                            }
                        }
                    }
                }
            }
            //初始化委托和成交之间的关系
            InitTradeAndEntrsut();
            //界面更新相关属性
            List<ETFTrendProcessInfo> processInfos = new List<ETFTrendProcessInfo>();
            // The UI list follows the key order of the dictionary's enumeration.
            int[] serialNos = this.TradeNoInfosDictionary.Keys.ToArray();
            for (int i = 0; i < serialNos.Length; i++)
            {
                // The UI collection is built from DeepCopy results of each ProcessInfo, not from
                // the trade records' own ProcessInfo references.
                ETFTrendProcessInfo processInfo = DataHelper.DeepCopy(this.TradeNoInfosDictionary[serialNos[i]].ProcessInfo);
                processInfos.Add(processInfo);
            }
            // A new ObservableCollection is assigned rather than the old one being changed.
            ETFProcessInfos = new ObservableCollection<ETFTrendProcessInfo>(processInfos);
        }

        /// <summary>
        /// 初始化委托和交易之间的关系
        /// </summary>
        private void InitTradeAndEntrsut()
        {
            // The entrust-to-trade map is rebuilt from scratch on every load.
            this.ETF_CodeEntrustDictionary = new ConcurrentDictionary<ETFTrendEntrustKey, int>();
            //处理委托信息
            int[] serialNos = this.TradeNoInfosDictionary.Keys.ToArray();
            for (int i = 0; i < serialNos.Length; i++)
            {
                ETFTrendTradeInfo tradeInfo;
                if (this.TradeNoInfosDictionary.TryGetValue(serialNos[i], out tradeInfo))
                {
                    // Trades whose status equals Constants.PROCESS get no entrust mapping and no
                    // replay here.
                    if (tradeInfo.ProcessInfo.Status != Constants.PROCESS)
                    {
                        ETFTrendEntrustKey[] entrustKeys = tradeInfo.EntrustInfosDictionary.Keys.ToArray();
                        for (int j = 0; j < entrustKeys.Length; j++)
                        {
                            // TryAdd keeps the first trade number if two trades list the same
                            // entrust key.
                            this.ETF_CodeEntrustDictionary.TryAdd(entrustKeys[j], serialNos[i]);
                            EntrustQryResponse entrustInfo;
                            // Entrusts that already exist in the account's trade data are replayed
                            // with inBatch set to false, so trade state catches up with orders
                            // that reported before the load.
                            if (this.SecuUser.TradeData.EntrustDictionary.TryGetValue(entrustKeys[j].EntrustNo, out entrustInfo))
                            {
                                this.UpdateEntrust(serialNos[i], entrustInfo, false);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 接收返回数据

        /// <summary>
        /// 发回交易信息给对应的服务端
        /// </summary>
        private void SendTradeInfoToServer()
        {
            // Saving runs on a background task that nobody waits for, so this returns at once, and
            // any exception inside SaveTradeInfo is not seen here.
            Task.Factory.StartNew(() => this.SaveTradeInfo());
        }
        #endregion

        #region 更新操作

        /// <summary>
        /// 自动撤单
        /// </summary>
        /// <param name="code"></param>
        /// <param name="message"></param>
        /// <param name="cancelCount"></param>
        /// <param name="requestId"></param>
        private void AutoEntrustManage_AutoWithdrawEvent(int code, string message, int cancelCount, int requestId)
        {
            // Failures whose request id is not in BATCH_EntrustDictionary, or whose trade number
            // is unknown, are ignored.
            if (BATCH_EntrustDictionary.TryGetValue(requestId, out var etfBatchEntrustInfos))
            {
                //交易信息列表
                if (TradeNoInfosDictionary.TryGetValue(etfBatchEntrustInfos.TradeNo, out var tradeInfo))
                {
                    // Any failure for a known trade stops the auto-withdraw loop and clears its
                    // flag.
                    WithdrawTimer.Stop();
                    this.IsAutoWithdrawing = false;
                    // For the convertible put-back entrust property, the redemption entrust is
                    // marked as not successful.
                    if (etfBatchEntrustInfos.EntrustRequestInfo.EntrustProp == "转股回售")
                    {
                        tradeInfo.ProcessInfo.RedemptionEntrustIsSuccess = false;
                    }

                    string infoLog = $"证券{etfBatchEntrustInfos.EntrustRequestInfo.StockCode}, 申报数量{etfBatchEntrustInfos.EntrustRequestInfo.EntrustAmount}下单失败:{message}";
                    lock (_etfOptionDictionary_LOCKER)
                    {
                        tradeInfo.ProcessInfo.HasError = true;
                        tradeInfo.ProcessInfo.ProcessErrorInfos.Add(infoLog);
                    }
                    // When the message contains Constants.WITHDRAW_TYPE, the amounts are not
                    // recounted, but the error log and the UI reset below still happen.
                    if (!message.Contains(Constants.WITHDRAW_TYPE))
                    {
                        ETFTrendCodeKey etfTrendCodeKey = new ETFTrendCodeKey(etfBatchEntrustInfos.EntrustRequestInfo.StockCode, etfBatchEntrustInfos.EntrustRequestInfo.ExchangeType);
                        // A stock found among the ETF option codes is recounted at ETF level from
                        // ProcessInfo.ETFCodeEntrustNos. Any other stock is treated as a
                        // component.
                        if (this.ETF_OptionDictionary.ContainsKey(etfTrendCodeKey))
                        {
                            if (etfBatchEntrustInfos.EntrustRequestInfo.EntrustProp != "转股回售")
                            {
                                //重新计算新的申报委托数量及申报委托数量
                                int totalEntrsutAmount = 0;     //名義申報回購總數
                                int dealAmount = 0;
                                //委托信息
                                for (int j = 0; j < tradeInfo.ProcessInfo.ETFCodeEntrustNos.Count; j++)
                                {
                                    ETFTrendEntrustKey entrustKey = tradeInfo.ProcessInfo.ETFCodeEntrustNos[j];
                                    lock (_etfOptionSelectItem_LOCKER)
                                    {
                                        EntrustQryResponse entrustInfo;
                                        if (this.SecuUser.TradeData.EntrustDictionary.TryGetValue(entrustKey.EntrustNo, out entrustInfo))
                                        {
                                            // Entrusts with status '9' add nothing to the live
                                            // amount, but their BusinessAmount still counts toward
                                            // deals.
                                            if (entrustInfo.EntrustStatus != '9')
                                            {
                                                totalEntrsutAmount += entrustInfo.EntrustAmount - entrustInfo.WithdrawAmount;
                                            }
                                            dealAmount += entrustInfo.BusinessAmount;
                                        }
                                    }
                                }
                                lock (this._componentDictionary_LOCKER)
                                {
                                    // The withdrawn amount is the calculated total minus what is
                                    // still live. Example: calculated 10,000, one entrust of 7,000
                                    // with 1,000 withdrawn and 2,500 dealt. Live is 6,000,
                                    // withdrawn is 4,000, deal is 2,500, and wait is 10,000 -
                                    // 4,000 - 2,500 = 3,500.
                                    int totalWithdrawAmount = tradeInfo.TradePramInfo.ETFCalculateEntrustAmount - totalEntrsutAmount;

                                    tradeInfo.TradePramInfo.ETFDealAmount = dealAmount;
                                    tradeInfo.TradePramInfo.ETFWaitAmount = tradeInfo.TradePramInfo.ETFCalculateEntrustAmount - totalWithdrawAmount - tradeInfo.TradePramInfo.ETFDealAmount;
                                    // The next ETF entrust amount is the withdrawn amount passed
                                    // through Utility.Round with a step of 100.
                                    tradeInfo.TradePramInfo.ETFEntrustAmount = Utility.Round(totalWithdrawAmount, 100);
                                }
                            }
                        }
                        else
                        {
                            // Components missing from the trade's component map are left
                            // unchanged.
                            if (tradeInfo.ComponentCodesDictionary.TryGetValue(etfTrendCodeKey, out var eTFTrendComponentCodeInfo))
                            {
                                //重新计算新的申报委托数量及申报委托数量
                                int totalEntrsutAmount = 0;     //名義申報回購總數
                                int dealAmount = 0;
                                //委托信息
                                for (int j = 0; j < eTFTrendComponentCodeInfo.ComponentEntrustNos.Count; j++)
                                {
                                    ETFTrendEntrustKey entrustKey = eTFTrendComponentCodeInfo.ComponentEntrustNos[j];
                                    lock (_etfOptionSelectItem_LOCKER)
                                    {
                                        EntrustQryResponse entrustInfo;
                                        if (this.SecuUser.TradeData.EntrustDictionary.TryGetValue(entrustKey.EntrustNo, out entrustInfo))
                                        {
                                            if (entrustInfo.EntrustStatus != '9')
                                            {
                                                totalEntrsutAmount += entrustInfo.EntrustAmount - entrustInfo.WithdrawAmount;
                                            }
                                            dealAmount += entrustInfo.BusinessAmount;
                                        }
                                    }
                                }
                                lock (this._componentDictionary_LOCKER)
                                {
                                    // This uses the same arithmetic as the ETF branch, applied to
                                    // the component's calculated amount and its own entrust list.
                                    int totalWithdrawAmount = eTFTrendComponentCodeInfo.CalculateEntrustAmount - totalEntrsutAmount;

                                    eTFTrendComponentCodeInfo.DealAmount = dealAmount;
                                    eTFTrendComponentCodeInfo.WaitAmount = eTFTrendComponentCodeInfo.CalculateEntrustAmount - totalWithdrawAmount - eTFTrendComponentCodeInfo.DealAmount;
                                    // The step for the component comes from its AmountInterval
                                    // instead of a fixed 100.
                                    eTFTrendComponentCodeInfo.EntrustAmount = Utility.Round(totalWithdrawAmount, eTFTrendComponentCodeInfo.AmountInterval);
                                }
                            }
                        }
                    }
                    // The tip and button captions change only while this trade is the one on
                    // display and no new trade is being set up. Each caption is reset only if it
                    // still shows the in-progress text for the matching trade type.
                    if (!this.IsNewTrade && this.SelectProcessTradeNo == etfBatchEntrustInfos.TradeNo)
                    {
                        this.ProcessTipInfo = "交易异常，请检查";
                        string tradeType = tradeInfo.ProcessInfo.TradeType;
                        if (tradeType == "两融账户交易" && this.BuyBasketAndPurchaseButtonContent == "一键买入篮子并申购中")
                        {
                            this.BuyBasketAndPurchaseButtonContent = "一键买入篮子并申购";
                        }
                        if (tradeType == "一揽子篮子股票赎回" && this.BuyETFAndRedeemButtonContent == "一键买入ETF并赎回中")
                        {
                            this.BuyETFAndRedeemButtonContent = "一键买入ETF并赎回";
                        }
                        if (tradeType == "申购交易" && this.AutoPurchaseButtonContent == "自动申购中")
                        {
                            this.AutoPurchaseButtonContent = "一键申购";
                        }
                        if (tradeType == "赎回交易" && this.AutoRedeemButtonContent == "自动赎回中")
                        {
                            this.AutoRedeemButtonContent = "一键赎回";
                        }
                    }
                    // The collection is refreshed and the data is marked as changed so that later
                    // saving picks up the new error and amounts.
                    this.InitTradeProcessCollection();
                    this.isTradeDataChanged = true;
                }
            }
        }

        /// <summary>
        /// 处理成交对于的委托，更新内存中的修改状态
        /// </summary>
        /// <param name="newEntrust"></param>
        private void UpdateEntrust(EntrustQryResponse newEntrust)
        {
            // Entrusts are keyed by entrust number and exchange type, the same key stored in
            // ETF_CodeEntrustDictionary.
            ETFTrendEntrustKey entrustKey = new ETFTrendEntrustKey(newEntrust.EntrustNo, newEntrust.ExchangeType);
            // The first report of a batch-submitted entrust links it to its trade through
            // RequestId. An existing link is never replaced.
            if (this.BATCH_EntrustDictionary.TryGetValue(newEntrust.RequestId, out var batchEntrustInfos))
            {
                if (!this.ETF_CodeEntrustDictionary.ContainsKey(entrustKey))
                {
                    this.ETF_CodeEntrustDictionary.TryAdd(entrustKey, batchEntrustInfos.TradeNo);
                }
            }
            // An entrust that is not linked to any trade still triggers the collection refresh
            // below but changes no trade.
            if (this.ETF_CodeEntrustDictionary.TryGetValue(entrustKey, out var serialNo))
            {
                //更新委托
                UpdateEntrust(serialNo, newEntrust);
                //更新代码和总体
                this.isTradeDataChanged = true;
            }
            this.InitTradeProcessCollection();
            // The single-entrust timer starts only when the entrust's stock code matches the
            // selected ETF's fund code.
            if (!this.singleEntrustTimer.Enabled)
            {
                if (this.SelectedETFCodeInfo!=null && this.SelectedETFCodeInfo.FundCode== newEntrust.StockCode)
                {
                    this.singleEntrustTimer.Start();
                }
            }
        }

        /// <summary>
        /// Routes an entrust to one of three handlers by the trade's TradeType, then by its current
        /// Status. Only the withdraw-status handler receives inBatch. Unknown trade numbers and
        /// unlisted trade types do nothing.
        /// </summary>
        private void UpdateEntrust(int tradeNo, EntrustQryResponse entrustInfo, bool inBatch = true)
        {
            if (this.TradeNoInfosDictionary.TryGetValue(tradeNo, out var tradeInfo))
            {
                ETFTrendProcessInfo processInfo = tradeInfo.ProcessInfo;
                // Automatic subscription and redemption trades always use the ETF entrust handler,
                // whatever their status.
                if (processInfo.TradeType == "自动申购交易" || processInfo.TradeType == "自动赎回交易")
                {
                    ProcessETFEntrustStatus(tradeNo, entrustInfo);
                    return;
                }
                if (processInfo.TradeType == "申购交易" || processInfo.TradeType == "赎回交易")
                {
                    ProcessEntrustStatusEvent(tradeNo, entrustInfo);
                    return;
                }
                if (processInfo.TradeType == "债券转股交易" || processInfo.TradeType == "债券转股回售")
                {
                    ProcessETFWithdrawStatus(tradeNo, entrustInfo, inBatch);
                    return;
                }
                // For the 两融账户交易 type, the 一揽子篮子股票买入 status uses the ETF entrust handler, and
                // every other status uses the withdraw handler.
                if (processInfo.TradeType == "两融账户交易")
                {
                    if (processInfo.Status == "一揽子篮子股票买入")
                    {
                        ProcessETFEntrustStatus(tradeNo, entrustInfo);
                    }
                    else
                    {
                        ProcessETFWithdrawStatus(tradeNo, entrustInfo, inBatch);
                    }
                    return;
                }
                if (processInfo.TradeType == "一揽子篮子股票赎回")
                {
                    if (processInfo.Status == "一揽子篮子股票赎回")
                    {
                        ProcessEntrustStatusEvent(tradeNo, entrustInfo);
                    }
                    else
                    {
                        ProcessETFWithdrawStatus(tradeNo, entrustInfo, inBatch);
                    }
                    return;
                }
                // For ETF basket buys, the basket stock buy stage and the component buy stage each
                // have their own handler. Any other status falls back to the entrust status event
                // handler.
                if (processInfo.TradeType == "一揽子篮子ETF买入")
                {
                    if (processInfo.Status == "一揽子篮子股票买入")
                    {
                        ProcessETFEntrustStatus(tradeNo, entrustInfo);
                    }
                    else if (processInfo.Status == "成份股买入")
                    {
                        ProcessETFWithdrawStatus(tradeNo, entrustInfo, inBatch);
                    }
                    else
                    {
                        ProcessEntrustStatusEvent(tradeNo, entrustInfo);
                    }
                    return;
                }
                // This branch has no return, but it is the last check, so the result matches the
                // branches above; any status other than the two listed goes to the ETF entrust
                // handler.
                if (processInfo.TradeType == "一揽子篮子ETF赎回")
                {
                    if (processInfo.Status == "一揽子篮子股票赎回")
                    {
                        ProcessEntrustStatusEvent(tradeNo, entrustInfo);
                    }
                    else if (processInfo.Status == "成份股卖出")
                    {
                        ProcessETFWithdrawStatus(tradeNo, entrustInfo, inBatch);
                    }
                    else
                    {
                        ProcessETFEntrustStatus(tradeNo, entrustInfo);
                    }
                }
            }
        }
        #endregion
    }
}
