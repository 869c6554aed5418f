/*
 * Keeps per-ETF records of when arbitrage thresholds are crossed, and drives one arbitrage run
 * from setup to placing component orders. A monitor timer rebuilds MonitorInfos on each tick and
 * hands them to AnalyzeSerializeMonitorInfo on a background task. That method opens and closes
 * trigger records in monitorTriggerKeyDictionary and writes trigger counts into
 * monitorInfoDictionary. StartArbitrage builds or resumes a process in processInfoDictionary, then
 * sends purchases to CashSubstitutionHandle and redemptions to PreComponentEntrustHandle. Each
 * picks one next step from the process status, and EntrustHandle places the component orders. The
 * isETFMonitorChange and isProcessChange flags tell a separate save timer which JSON file to
 * rewrite.
 */
#region Using Directives

using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using Timer = System.Timers.Timer;

#endregion

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 工具箱ETF自动套利模块ViewModel
    /// </summary>
    public partial class ETFAutoArbitrageViewModel : ToolPlugin
    {
        #region 序列化

        /// <summary>
        /// 统计监控触发情况
        /// </summary>
        /// <param name="eTFMonitorInfos">ETF基础监控信息</param>
        private void AnalyzeSerializeMonitorInfo(List<ETFMonitorInfo> eTFMonitorInfos)
        {
            // Each ETF is checked on two keys: premium against premiumProfitRate under IN_DIRECT
            // (purchase), and discount against discountProfitRate under OUT_DIRECT (redeem). A
            // record counts as open while its EndTime is empty. At or above the threshold, a
            // record is opened only if none is open. Below it, the first open record is closed.
            // With a threshold of 0.5 and ratios 0.6, 0.7, 0.3 and 0.8 over four ticks, the first
            // tick opens a record, the second changes nothing, the third closes it and the fourth
            // opens a second one.
            for (int i = 0; i < eTFMonitorInfos.Count; i++)
            {
                var model = eTFMonitorInfos[i];
                // Keys combine ETF code and direction, so premium and discount triggers for the
                // same ETF keep separate record lists.
                var monitorTriggerKey = new ETFAutoArbitrageMonitorTriggerKey(model.ETFCode, BuyerDirection.IN_DIRECT);
                if (model.PremiumProfitRadio >= premiumProfitRate)
                {
                    if (!monitorTriggerKeyDictionary.ContainsKey(monitorTriggerKey))
                    {
                        // The record captures the component table and the monitor row as they are
                        // at the moment the threshold is first crossed, for later review.
                        ETFAutoArbitrageTriggerInfo autoArbitrageTriggerInfo = new ETFAutoArbitrageTriggerInfo()
                        {
                            ETFCode = model.ETFCode,
                            Direction = BuyerDirection.IN_DIRECT,
                            TriggerValue = model.PremiumProfitRadio,
                            StartTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:ms"),
                            EndTime = string.Empty,
                            ComponentBalanceDt = BuildComponentsTable(model),
                            ETFMonitorDt = BuildMonitorBaseRow(model)
                        };

                        //校验触发次数字典中不存在对应Key时，进行种子数据初始化
                        if (!monitorTriggerKeyDictionary.ContainsKey(monitorTriggerKey))
                        {
                            monitorTriggerKeyDictionary.Add(monitorTriggerKey, new List<ETFAutoArbitrageTriggerInfo> { autoArbitrageTriggerInfo });
                        }
                    }
                    else
                    {
                        // A key only gets a new record when no record under it is still open, so a
                        // ratio that stays above the threshold across many ticks produces one
                        // record, not one per tick.
                        var monitorTriggerlist = monitorTriggerKeyDictionary[monitorTriggerKey];

                        //全部都是已结束的触发情况时，新增监控触发记录
                        if (!monitorTriggerlist.Any(item => string.IsNullOrEmpty(item.EndTime)))
                        {
                            ETFAutoArbitrageTriggerInfo autoArbitrageTriggerInfo = new ETFAutoArbitrageTriggerInfo()
                            {
                                ETFCode = model.ETFCode,
                                Direction = BuyerDirection.IN_DIRECT,
                                TriggerValue = model.PremiumProfitRadio,
                                StartTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:ms"),
                                EndTime = string.Empty,
                                ComponentBalanceDt = BuildComponentsTable(model),
                                ETFMonitorDt = BuildMonitorBaseRow(model)
                            };

                            monitorTriggerlist.Add(autoArbitrageTriggerInfo);
                            monitorTriggerKeyDictionary[monitorTriggerKey] = monitorTriggerlist;
                        }
                    }
                }
                else
                {
                    // Closing only happens for keys that already exist, so an ETF that never
                    // crossed the threshold gets no list at all.
                    if (monitorTriggerKeyDictionary.ContainsKey(monitorTriggerKey))
                    {
                        var monitorTriggerlist = monitorTriggerKeyDictionary[monitorTriggerKey];
                        if (monitorTriggerlist.Any(item => string.IsNullOrEmpty(item.EndTime)))
                        {
                            // Only the first open record is closed; the code above never opens a
                            // second record while one is open.
                            monitorTriggerlist.First(item => string.IsNullOrEmpty(item.EndTime)).EndTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:ms");
                        }
                    }
                }

                // The redeem side repeats the premium logic with the discount ratio and
                // OUT_DIRECT, against its own threshold.
                var redeemMonitorTriggerKey = new ETFAutoArbitrageMonitorTriggerKey(model.ETFCode, BuyerDirection.OUT_DIRECT);
                if (model.DiscountProfitRadio >= discountProfitRate)
                {
                    if (!monitorTriggerKeyDictionary.ContainsKey(redeemMonitorTriggerKey))
                    {
                        ETFAutoArbitrageTriggerInfo autoArbitrageTriggerInfo = new ETFAutoArbitrageTriggerInfo()
                        {
                            ETFCode = model.ETFCode,
                            Direction = BuyerDirection.OUT_DIRECT,
                            TriggerValue = model.DiscountProfitRadio,
                            StartTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:ms"),
                            EndTime = string.Empty,
                            ComponentBalanceDt = BuildComponentsTable(model),
                            ETFMonitorDt = BuildMonitorBaseRow(model)
                        };

                        //校验触发次数字典中不存在对应Key时，进行种子数据初始化
                        if (!monitorTriggerKeyDictionary.ContainsKey(redeemMonitorTriggerKey))
                        {
                            monitorTriggerKeyDictionary.Add(redeemMonitorTriggerKey, new List<ETFAutoArbitrageTriggerInfo> { autoArbitrageTriggerInfo });
                        }
                    }
                    else
                    {
                        var monitorTriggerlist = monitorTriggerKeyDictionary[redeemMonitorTriggerKey];

                        //全部都是已结束的触发情况时，新增监控触发记录
                        if (!monitorTriggerlist.Any(item => string.IsNullOrEmpty(item.EndTime)))
                        {
                            ETFAutoArbitrageTriggerInfo autoArbitrageTriggerInfo = new ETFAutoArbitrageTriggerInfo()
                            {
                                ETFCode = model.ETFCode,
                                Direction = BuyerDirection.OUT_DIRECT,
                                TriggerValue = model.DiscountProfitRadio,
                                StartTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:ms"),
                                EndTime = string.Empty,
                                ComponentBalanceDt = BuildComponentsTable(model),
                                ETFMonitorDt = BuildMonitorBaseRow(model)
                            };

                            monitorTriggerlist.Add(autoArbitrageTriggerInfo);
                            monitorTriggerKeyDictionary[redeemMonitorTriggerKey] = monitorTriggerlist;
                        }
                    }
                }
                else
                {
                    if (monitorTriggerKeyDictionary.ContainsKey(redeemMonitorTriggerKey))
                    {
                        var monitorTriggerlist = monitorTriggerKeyDictionary[redeemMonitorTriggerKey];
                        if (monitorTriggerlist.Any(item => string.IsNullOrEmpty(item.EndTime)))
                        {
                            monitorTriggerlist.First(item => string.IsNullOrEmpty(item.EndTime)).EndTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:ms");
                        }
                    }
                }

                // The trigger count adds up closed and open records on both directions. For
                // example, two premium records and one open discount record give 3. A key with no
                // list adds nothing.
                int etfTriggerCount = 0;

                if (monitorTriggerKeyDictionary.ContainsKey(monitorTriggerKey))
                {
                    etfTriggerCount += monitorTriggerKeyDictionary[monitorTriggerKey].Count;
                }


                if(monitorTriggerKeyDictionary.ContainsKey(redeemMonitorTriggerKey))
                {
                    etfTriggerCount += monitorTriggerKeyDictionary[redeemMonitorTriggerKey].Count;
                }

                // The count is written only when the ETF has an entry in monitorInfoDictionary;
                // otherwise it is computed and dropped.
                if (monitorInfoDictionary.TryGetValue(model.ETFCode, out var etfAutoArbitrageMonitorInfo))
                {
                    etfAutoArbitrageMonitorInfo.ETFMonitorInfo.TriggerCount = etfTriggerCount;
                }
            }
        }

        /// <summary>
        /// 自动套利 定时器回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EtfAutoArbitrageMonitorTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // When validation fails, monitoring is fully torn down: the timer stops, quote
            // subscriptions are cancelled, and IsMonitor is cleared both in the stored monitor
            // entries and in the visible list, so the UI and the saved data agree.
            if (!ValidateEtfAutoArbitrage())
            {
                MessageBox.Warn("请先选择交易账户！", "提示");
                //启动失败,恢复按钮状态
                autoTriggerTimer.Stop();
                isMonitorStart = false;

                //停止行情推送
                QuaberixContext.QuoteAdapter.CancelSubscribe(subscribeQuoteList, this);

                // Keys are copied to an array first, so the loop walks a fixed snapshot of codes.
                var codes = monitorInfoDictionary.Keys.ToArray();
                for (int i = 0; i < codes.Length; i++)
                {
                    monitorInfoDictionary[codes[i]].ETFMonitorInfo.IsMonitor = false;
                }

                for (int i = 0; i < MonitorInfos.Count; i++)
                {
                    MonitorInfos[i].IsMonitor = false;
                }

                return;
            }

            // The current selection is remembered by ETF code because MonitorInfos is replaced
            // with a new collection on every tick, which would otherwise drop the selection.
            string selectedETFCode = string.Empty;
            if (MonitorInfo != null)
            {
                selectedETFCode = MonitorInfo.ETFCode;
            }

            MonitorInfos = createAndGetETFAutoArbitrageMonitorInfos();

            if (MonitorInfos.Count > 0)
            {
                // With no previous selection the first row is chosen. Otherwise First looks up the
                // row with the same ETF code in the rebuilt list.
                MonitorInfo = string.IsNullOrEmpty(selectedETFCode) ? MonitorInfos[0] : MonitorInfos.First(item => item.ETFCode == selectedETFCode);
            }


            //后台任务进行数据统计
            Task.Run(() =>
            {
                // Statistics run on a thread-pool task, so the timer callback returns without
                // waiting for the trigger bookkeeping to finish.
                AnalyzeSerializeMonitorInfo(MonitorInfos);
            });
        }

        /// <summary>
        /// 获取成分股行情数据
        /// </summary>
        /// <param name="etfComponentInfoDictionary"></param>
        /// <returns></returns>
        Dictionary<string, QuoteSnapshot> GetSnapshotDictionary(Dictionary<string, ETFComponentInfo> etfComponentInfoDictionary)
        {
            // Collects the quote codes to request for an ETF's components; the result is keyed by
            // the snapshot's Code.
            var codeList = new List<QuoteCode>();
            var codes = etfComponentInfoDictionary.Keys.ToArray();
            for (int i = 0; i < codes.Length; i++)
            {
                var etfComponentInfo = etfComponentInfoDictionary[codes[i]];
                var replaceExchangeType = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(etfComponentInfo.ComponentMarket);

                // A component is requested only when ExchangeTypeToMarketCode returns a value
                // different from its ComponentMarket. Components where the two match are not
                // requested and get no entry in the result.
                if (etfComponentInfo.ComponentMarket != replaceExchangeType)
                {
                    QuoteCode quoteCode = new QuoteCode()
                    {
                        ProdCode = etfComponentInfo.ComponentCode,
                        MarketCode = replaceExchangeType
                    };

                    codeList.Add(quoteCode);
                }
            }

            var snapshotDictionary = new Dictionary<string, QuoteSnapshot>();
            // The dictionary is filled inside the callback. If a code comes back more than once,
            // the first snapshot seen is kept.
            QuoteHelper.GetSnapshotList(codeList, (res) =>
            {
                foreach (var snapshot in res)
                {
                    if (!snapshotDictionary.ContainsKey(snapshot.Code))
                    {
                        snapshotDictionary[snapshot.Code] = snapshot;
                    }
                }
            });

            return snapshotDictionary;
        }

        /// <summary>
        /// 保存定时监控信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveMonitorTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Runs on the save timer and writes a file only when its change flag has been set, for
            // example by StartArbitrage setting isProcessChange.
            try
            {
                if (isETFMonitorChange)
                {
                    SaveMonitorData();
                }
                if (isProcessChange)
                {
                    SaveProcessData();
                }
            }
            catch(Exception ex)
            {
                LogHelper.LogException(ex);
            }
            finally
            {
                // Both flags are cleared in finally, even when a save throws, so the next write
                // happens only after some code sets a flag again.
                isETFMonitorChange = false;
                isProcessChange = false;
            }
        }

        /// <summary>
        /// 将监控数据保存到文件
        /// </summary>
        private void SaveMonitorData()
        {
            try
            {
                // The monitor file is named by fund account alone, so the same file is rewritten
                // across trading dates.
                DataHelper.SaveUserToolJsonData($"ETFMonitorData_User_{SecuUser.FundAccount}.json", monitorInfoDictionary, TypeNameHandling.None);
            }
            catch(Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// 将处理数据保存到文件
        /// </summary>
        private void SaveProcessData()
        {
            try
            {
                // The process file also carries SecuUser.InitDate, so each trading date has its
                // own process file for that account.
                DataHelper.SaveUserToolJsonData($"ETFProcessData_User_{SecuUser.FundAccount}_{SecuUser.InitDate}.json", processInfoDictionary, TypeNameHandling.None);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// 启动套利
        /// </summary>
        /// <param name="etfCode"></param>
        /// <param name="direction"></param>
        /// <param name="processNo"></param>
        private void StartArbitrage(string etfCode, string direction, long processNo = 0)
        {
            // A nonzero processNo can match an existing TradeNo, which leads to the resume branch
            // below; otherwise a new process is set up.
            var newETFProcessInfo = createAndGetETFProcessInfo(etfCode, direction, processNo);

            //已有数据处理，此时为断开链接后重新执行，相关数据重置
            if (processInfoDictionary.TryGetValue(newETFProcessInfo.TradeNo, out var etfAutoArbitrageProcessInfo))
            {
                etfAutoArbitrageProcessInfo.ETFProcessInfo = newETFProcessInfo;
                // The visible row is found by the processNo argument and updated in place, so the
                // UI shows the reset status and counters.
                ProcessInfos.First(o => o.TradeNo == processNo).Status = newETFProcessInfo.Status;
                ProcessInfos.First(o => o.TradeNo == processNo).CompleteCount = newETFProcessInfo.CompleteCount;
                ProcessInfos.First(o => o.TradeNo == processNo).EntrustCount = newETFProcessInfo.EntrustCount;
            }
            else
            {
                // Builds this process's own component table from the ETF's monitor entry. If the
                // ETF has no monitor entry, the table stays empty.
                var requestETFComponentInfoDictionary = new Dictionary<string, ETFComponentInfo>();

                //*通过成分股算法获取申赎成分股清单*

                var trendETFRelatedPositions = currentPositionDictionary();

                if (monitorInfoDictionary.TryGetValue(etfCode, out var etfAutoArbitrageMonitorInfo))
                {
                    var componentInfos = etfAutoArbitrageMonitorInfo.ComponentInfoDictionary.Keys.ToArray();
                    foreach( var componentInfoField in componentInfos)
                    {
                        var componentInfo = etfAutoArbitrageMonitorInfo.ComponentInfoDictionary[componentInfoField];
                        // Positions are matched by component code plus market, and EnableAmount is
                        // overwritten only when a position is found.
                        if(trendETFRelatedPositions.TryGetValue(new ETFTrendCodeKey(componentInfo.ComponentCode, componentInfo.ComponentMarket), out var positionInfo))
                        {
                            componentInfo.EnableAmount = positionInfo.EnableAmount;
                        }
                        var entrustAmount = componentInfo.Status == "2" ? 0 : calculateComponentEntrustAmount(componentInfo, direction);  //由于设计原因，成分股停牌的股票进行特殊处理，相关成分股只记录但不下单,2为停牌
                        // EntrustAmount is the amount still to order and is reduced as orders go
                        // out in EntrustHandle. CalculateEntrustAmount keeps the amount originally
                        // calculated.
                        componentInfo.EntrustAmount = entrustAmount;
                        componentInfo.CalculateEntrustAmount = entrustAmount;
                        componentInfo.DealAmount = 0;
                        componentInfo.WaitAmount = 0;
                        componentInfo.Schedule = 0;
                        // These resets are written onto the monitor entry itself before it goes
                        // through DeepCopy, and the returned object is what the process stores.
                        componentInfo.ComponentEntrustNos = new List<string>();

                        var etfComponentInfo = DataHelper.DeepCopy(componentInfo);

                        requestETFComponentInfoDictionary.Add(componentInfoField, etfComponentInfo);
                    }
                }

                //申购时委托批次数 = 需委托的成分股数，赎回时为1
                newETFProcessInfo.EntrustCount = direction == BuyerDirection.IN_DIRECT ? requestETFComponentInfoDictionary.Values.Count(o => o.EntrustAmount > 0) : 1;

                if (direction == BuyerDirection.IN_DIRECT)
                {
                    //申购场景替补款 = 成分股替补款的总和
                    newETFProcessInfo.ReplaceBalance = requestETFComponentInfoDictionary.Values.Sum(etfComponentInfo => etfComponentInfo.ReplaceBalance);
                }

                // The new process becomes the selected one, and the entrust and log views are
                // replaced with empty collections.
                ProcessInfos.Add(newETFProcessInfo);
                SelectedProcessNo = newETFProcessInfo.TradeNo;
                EntrustInfos = new ObservableCollection<EntrustQryResponse>();
                LogInfos = new ObservableCollection<ETFAutoArbitrageLogInfo>();


                //存储处理数据
                var newArbitrageProcessInfo = new ETFAutoArbitrageProcessInfo();
                newArbitrageProcessInfo.ETFProcesDate = SecuUser.InitDate;
                newArbitrageProcessInfo.ETFProcessInfo = newETFProcessInfo;
                newArbitrageProcessInfo.ComponentInfoDictionary = requestETFComponentInfoDictionary;
                newArbitrageProcessInfo.EntrustInfoDictionary = new Dictionary<string, EntrustQryResponse>();
                // TryAdd leaves any existing entry with the same TradeNo untouched.
                processInfoDictionary.TryAdd(newETFProcessInfo.TradeNo, newArbitrageProcessInfo);


                addAutoArbitrageLog(newETFProcessInfo.TradeNo, false, etfCode, $"套利交易处理流程开始，当前处理方向{direction}操作");
            }

            // Both branches run for new and resumed processes alike; the status held in the
            // process decides which step runs next.
            if (direction == BuyerDirection.IN_DIRECT)
            {
                //申购流程
                CashSubstitutionHandle(newETFProcessInfo.TradeNo);
            }
            else
            {
                //赎回流程
                PreComponentEntrustHandle(newETFProcessInfo.TradeNo);
            }

            // After the step has run, isProcessChange tells the save timer to write the process
            // file on its next tick.
            getProcessInfo(newETFProcessInfo.TradeNo);

            //通知线程保存处理数据
            isProcessChange = true;
        }

        /// <summary>
        /// 处理套利信息，此方法只对申购操作进行处理
        /// </summary>
        /// <param name="processNo"></param>
        private void CashSubstitutionHandle(long processNo)
        {
            // Each call runs at most one purchase step, chosen by status: NotFirst places the
            // component buy orders, NotReplace places the replacement cash, and NotEntrust places
            // the ETF purchase itself. Any other status, or an unknown processNo, does nothing.
            if (processInfoDictionary.TryGetValue(processNo, out var etfAutoArbitrageProcessInfo))
            {
                WriteLog("当前申购处理流程" + processNo);

                var status = etfAutoArbitrageProcessInfo.ETFProcessInfo.Status;
                var etfCode = etfAutoArbitrageProcessInfo.ETFProcessInfo.ETFCode;

                //申购场景
                if (status == ETFAutoArbitrageStatus.NotFirst)
                {
                    //成分股批量委托
                    EntrustHandle(processNo, etfCode, BuyerDirection.IN_DIRECT);
                }
                else if (status == ETFAutoArbitrageStatus.NotReplace)
                {
                    //替补款委托
                    ReplenishMoneyHandle(processNo, etfCode);
                }
                else if (status == ETFAutoArbitrageStatus.NotEntrust)
                {
                    EtfPurchaseRedeemHandle(processNo, etfCode, BuyerDirection.IN_DIRECT);
                }
            }
        }

        /// <summary>
        /// 处理套利信息，此方法只对赎回操作进行处理
        /// </summary>
        /// <param name="processNo"></param>
        private void PreComponentEntrustHandle(long processNo)
        {
            // Each call runs at most one redemption step, chosen by status: NotWaitEntrust places
            // the ETF redemption, WaitEntrusting handles the waiting stage, and NotSellEntrust
            // sells the components. Other statuses do nothing.
            if (processInfoDictionary.TryGetValue(processNo, out var etfAutoArbitrageProcessInfo))
            {
                WriteLog("当前赎回处理流程" + processNo);

                var status = etfAutoArbitrageProcessInfo.ETFProcessInfo.Status;
                var etfCode = etfAutoArbitrageProcessInfo.ETFProcessInfo.ETFCode;

                if (status == ETFAutoArbitrageStatus.NotWaitEntrust)
                {
                    EtfPurchaseRedeemHandle(processNo, etfCode, BuyerDirection.OUT_DIRECT);
                }
                else if (status == ETFAutoArbitrageStatus.WaitEntrusting)
                {
                    WaitEntrustingHandle(processNo, etfCode);
                }
                else if (status == ETFAutoArbitrageStatus.NotSellEntrust)
                {
                    //成分股批量委托
                    EntrustHandle(processNo, etfCode, BuyerDirection.OUT_DIRECT);
                }
            }
        }

        /// <summary>
        /// 成分股批量委托处理
        /// </summary>
        /// <param name="processNo"></param>
        /// <param name="etfCode"></param>
        /// <param name="direction"></param>
        private void EntrustHandle(long processNo, string etfCode, string direction)
        {
            WriteLog($"流程{processNo}开始，为{etfCode}进行批量委托,操作方向{direction}");

            // An unknown processNo leaves nothing done apart from the opening log line.
            if (processInfoDictionary.TryGetValue(processNo, out var etfAutoArbitrageProcessInfo))
            {
                #region 批量委托

                //批次数 = 需要批量委托的成分股总数
                int entrustCount = 0;
                // Counts the components that still have an amount to order, which decides whether
                // any batch work is needed at all.
                var componentCodes = etfAutoArbitrageProcessInfo.ComponentInfoDictionary.Keys.ToArray();
                for (int i = 0; i < componentCodes.Length; i++)
                {
                    if (etfAutoArbitrageProcessInfo.ComponentInfoDictionary[componentCodes[i]].EntrustAmount > 0)
                    {
                        entrustCount++;
                    }
                }

                //不处于自动撤单状态,并且本次委托批次为0，跳过本流程操作
                if (!isAutoWithdrawing && entrustCount == 0)
                {
                    var logMsg = $"当前处理数据流程{direction}上成分股全部委托，无需批量委托,流程终止";
                    addAutoArbitrageLog(processNo, false, etfCode, logMsg);
                    return;
                }

                #region 赋值处理参数

                string handicapType = string.Empty;
                bool isMarketProtection = false;
                // The buy or sell handicap setting is chosen by direction. Market protection is on
                // only when that setting is MY5, which later sends EntrustProp "F" instead of "0".
                if (direction == BuyerDirection.IN_DIRECT)
                {
                    handicapType = componentBuyHandicapType;
                    isMarketProtection = componentBuyHandicapType == HandicapType.MY5;
                }
                else if (direction == BuyerDirection.OUT_DIRECT)
                {
                    handicapType = componentSellHandicapType;
                    isMarketProtection = componentSellHandicapType == HandicapType.MY5;
                }

                #endregion

                WriteLog("批量委托处理参数赋值完成");

                var componentInfoDictionary = etfAutoArbitrageProcessInfo.ComponentInfoDictionary;
                string etfExchangeType = etfCodeDictionary[etfCode].ExchangeType;

                // Quotes are fetched once for the whole batch rather than once per component.
                var componentSnapshotDictionary = GetSnapshotDictionary(componentInfoDictionary);

                //遍历ETF成分股
                var etfComponentCodes = componentInfoDictionary.Keys.ToArray();
                for (int i = 0; i < etfComponentCodes.Length; i++)
                {
                    var etfComponentInfo = componentInfoDictionary[etfComponentCodes[i]];

                    // A component is skipped when it has no amount left, was suspended at setup,
                    // already went out in an earlier pass, or when needReEntrustComponent returns
                    // false for this process.
                    if (etfComponentInfo.EntrustAmount <= 0)
                    {
                        continue;
                    }

                    if (!needReEntrustComponent(processNo, etfComponentInfo))
                    {
                        continue;
                    }

                    //跨市场且替代标识为1的成分股不进行委托
                    if (etfComponentInfo.ComponentMarket != etfExchangeType && etfComponentInfo.ReplaceFlag == '1')
                    {
                        continue;
                    }

                    // Components without a quote entry, including those GetSnapshotDictionary did
                    // not request, take the logging branch and get no order in this pass.
                    if (componentSnapshotDictionary.TryGetValue(etfComponentInfo.ComponentCode, out var quoteSnapshot))
                    {
                        var etfBatchEntrustRequest = new EntrustRequest(SecuUser)
                        {
                            ExchangeType = etfComponentInfo.ComponentMarket,
                            StockCode = etfComponentInfo.ComponentCode,
                            StockName = etfComponentInfo.ComponentName,
                            EntrustAmount = etfComponentInfo.EntrustAmount,
                            //成分股价格获取
                            EntrustPrice = etfArbitageService.GetHandicapInfo(quoteSnapshot, handicapType, 0).HandicapPrice
                        };

                        // The order side follows the direction: '1' for purchase (buying
                        // components) and '2' for redemption (selling components).
                        etfBatchEntrustRequest.EntrustBs = direction == BuyerDirection.IN_DIRECT ? '1' : '2';
                        etfBatchEntrustRequest.EntrustProp = isMarketProtection ? "F" : "0";
                        etfBatchEntrustRequest.PtEntrustSrc = TradeMenuId;

                        var request = etfBatchEntrustRequest;

                        lock (componentLocker)
                        {
                            // The request carries the full remaining amount, so this subtraction
                            // brings EntrustAmount to zero. For example, 500 remaining gives a
                            // 500-share order and leaves 0. The update is done under
                            // componentLocker.
                            etfComponentInfo.EntrustAmount -= etfBatchEntrustRequest.EntrustAmount;
                        }

                        //获取委托请求对应的委托ID
                        var requestId = RequestId.New();

                        // The request id is recorded with its process number and request, so it
                        // can be traced back to this process later.
                        entrustNoProcessDictionary.TryAdd(requestId, new ETFAutoArbitrageEntrustInfo
                        {
                            ProcessNo = processNo,
                            EntrustRequest = request
                        });

                        etfComponentInfo.LastRequestId = requestId;

                        // Per-component progress logs are written only outside auto-withdrawing.
                        if (!isAutoWithdrawing)
                        {
                            var logMsg = $"批量委托进程推进，{direction}方向委托股数{request.EntrustAmount}";
                            addAutoArbitrageLog(processNo, false, etfComponentInfo.ComponentCode, logMsg);
                        }

                        // SubmitEntrust is called after the amount is reduced and the request id
                        // is recorded.
                        SubmitEntrust(request, requestId);
                    }
                    else
                    {
                        var logMsg = $"当前 {etfComponentInfo.ComponentCode} 未获取到行情数据，跳过本次委托操作";
                        addAutoArbitrageLog(processNo, false, etfComponentInfo.ComponentCode, logMsg);
                    }
                }

                //不处于自动撤单状态时，标记批量委托完成
                if (!isAutoWithdrawing && processInfoDictionary.TryGetValue(processNo, out var etfAutoArbitrageProcessInfoRef))
                {
                    etfAutoArbitrageProcessInfoRef.ETFProcessInfo.IsBatchEntrustComplete = true;
                }

                #endregion
            }
        }
        #endregion
    }
}
