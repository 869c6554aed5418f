/*
 * Loads and saves this trading tool's state: the per-account entrust list, blacklist and factor
 * parameters as JSON keyed by FundAccount, plus timer and day-limit settings in the user config.
 * It also holds the start-trade routine and the withdrawal path. In that path, entrust-update
 * messages for tracked requests are queued once each on mTaskWithdrawnCollections, and
 * DispatcherProcessWithdraw drains that queue and calls WithdrawStock. LoadTradeData reads
 * LifeCycle, which LoadParamData sets, so LifeCycle's value at load time decides whether saved
 * entries are reset.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Properties;
using Bribebex.WPF.Core;
using Thread = System.Threading.Thread;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class TimeMomentumTradeViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// 加载交易数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadTradeData()
        {
            try
            {
                // A null result leaves TimeMomentumEntrustInfos and mTaskRunEntrustDatas
                // untouched; only the catch below replaces the collection with an empty one.
                var item = DataHelper.LoadUserToolJsonData<ObservableCollection<TimeMomentumEntrustInfo>>(string.Format(TimeMomentumKeys.TimeMomentumTradeInfo,
               SecuUser.FundAccount));
                if (item != null)
                {
                    TimeMomentumEntrustInfos = item;
                    foreach (var e in TimeMomentumEntrustInfos)
                    {
                        // Today is rendered as an eight-digit yyyyMMdd integer and compared with
                        // LifeCycle. With the default LifeCycle of 0 this is true on any day, so
                        // every loaded entry is stopped and its live market figures are zeroed.
                        if (Convert.ToInt32(DateTime.Today.ToString("yyyyMMdd")) > LifeCycle)
                        {
                            // 任务状态设置为停止
                            e.Status = TimeMomentumStatus.Stop;
                            e.Speed = decimal.Zero;
                            e.TotalAmount = decimal.Zero;
                            e.TotalBalance = decimal.Zero;
                            e.VolRatio = decimal.Zero;
                            e.Amplitude = decimal.Zero;
                            e.CurrChangePct = decimal.Zero;
                            e.LastPrice = decimal.Zero;
                            e.HasUpDown = false;
                            e.HasDeviateAvePrice = false;
                        }
                        else if (e.Status == TimeMomentumStatus.Start)
                            e.Status = TimeMomentumStatus.Stop;
                        // Each loaded entry is indexed by stock code. If the map already holds a
                        // code, TryAdd does not replace it, so the first entry with that code
                        // stays indexed.
                        mTaskRunEntrustDatas.TryAdd(e.StockCode, e);
                    }
                }
            }
            catch (Exception e)
            {
                UcfContext.LogException(e, "[时间动量刷单Trade.LoadTradeData]:获取交易数据异常");
                // Entries indexed into mTaskRunEntrustDatas before the failure stay there even
                // though the visible collection is reset to empty.
                TimeMomentumEntrustInfos = new ObservableCollection<TimeMomentumEntrustInfo>();
            }
        }

        /// <summary>
        /// 加载黑名单数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadBlacklistData()
        {
            try
            {
                var item = DataHelper.LoadUserToolJsonData<Dictionary<string, TimeMomentBlackInfo>>(string.Format(TimeMomentumKeys.TimeMomentumBlacklistInfo,
               SecuUser.FundAccount));
                if (item != null)
                {
                    // A null result keeps whatever blacklist was already in mSerialBlacklist.
                    mSerialBlacklist = item;
                }
            }
            catch (Exception e)
            {
                UcfContext.LogException(e, "[时间动量刷单Trade.LoadBlacklistData]:获取黑名单数据异常");
                // 黑名单设置为空
                mSerialBlacklist = new Dictionary<string, TimeMomentBlackInfo>();
            }
        }

        /// <summary>
        /// 加载参数数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadParamData()
        {
            // Settings live under "ClientId@TimeMomentumTrade". When no such item exists, only
            // LifeCycle is reset, and StartTime, StopTime and IsTimer keep their current values.
            var userConfig = Global.UserConfig.GetItem(string.Format("{0}@{1}", SecuUser.ClientId, "TimeMomentumTrade"));
            if (userConfig != null)
            {
                if (userConfig.HasItem("控制刷单总天数"))
                {
                    LifeCycle = Convert.ToInt32(userConfig["控制刷单总天数"].Value);

                }
                else
                {
                    LifeCycle = 0;
                }
                if (userConfig.HasItem("程序定时运行时间"))
                {
                    // The presence of the start-time key alone selects this branch, and the
                    // stop-time key is read alongside it.
                    StartTime = Convert.ToDateTime(userConfig["程序定时运行时间"].Value);
                    StopTime = Convert.ToDateTime(userConfig["程序定时停止时间"].Value);
                }
                else
                {
                    // A time-only string converts to today's date at that time, e.g. 09:30:00 and
                    // 14:57:00 today. Later code compares only TimeOfDay, so the date part does
                    // not matter.
                    StartTime = Convert.ToDateTime("09:30:00");
                    StopTime = Convert.ToDateTime("14:57:00");
                }
                if (userConfig.HasItem("是否定时运行"))
                    IsTimer = Convert.ToBoolean(userConfig["是否定时运行"].Value);
                else
                {
                    IsTimer = false;
                }
            }
            else
            {
                LifeCycle = 0;
            }
            try
            {
                var item = DataHelper.LoadUserToolJsonData<List<TimeMomentumFactorInfo>>(string.Format(TimeMomentumKeys.TimeMomentumTradeParam,
                   SecuUser.FundAccount));
                // An empty or null list leaves the factor properties as they were. Only the first
                // factor's values are copied to the view-model properties, even when several are
                // stored.
                if (item != null && item.Count > 0)
                {
                    TimeMomentumFactors = item;
                    var timeMomentumFactor = TimeMomentumFactors.FirstOrDefault();
                    IsLimitChangePct = timeMomentumFactor.IsLimitChangePct;
                    LimitChangePctDown = timeMomentumFactor.LimitChangePctDown;
                    LimitChangePctUp = timeMomentumFactor.LimitChangePctUp;
                    EntrustBalance = timeMomentumFactor.EntrustBalance;
                    PriceOffset = timeMomentumFactor.PriceOffset;
                    PriceProp = timeMomentumFactor.PriceProp;
                    IsLimitRegionAmplitude = timeMomentumFactor.IsLimitRegionAmplitude;
                    RegionTime = timeMomentumFactor.RegionTime;
                    RegionChangePctDown = timeMomentumFactor.RegionChangePctDown;
                    IsCompareNClosePrice = timeMomentumFactor.IsCompareNClosePrice;
                    IsCompareNHighPrice = timeMomentumFactor.IsCompareNHighPrice;
                    IsCompareTrendPrice = timeMomentumFactor.IsCompareTrendPrice;
                    CompareNClosePriceDays = timeMomentumFactor.CompareNClosePriceDays;
                    CompareNHighPriceDays = timeMomentumFactor.CompareNHighPriceDays;
                    IsLimitLowPrice = timeMomentumFactor.IsLimitLowPrice;
                    LimitLowPricePct = timeMomentumFactor.LimitLowPricePct;
                    IsAveragePriceDeviate = timeMomentumFactor.IsAveragePriceDeviate;
                    UpAveragePriceDeviate = timeMomentumFactor.UpAveragePriceDeviate;
                    DownAveragePriceDeviate = timeMomentumFactor.DownAveragePriceDeviate;
                }
            }
            catch (Exception e)
            {
                // No properties are changed on failure; only the factor list is emptied, so the
                // values copied earlier remain.
                UcfContext.LogException(e, "[时间动量刷单Trade.LoadParamData]:获取参数数据异常");
                // 参数列表设置为空
                TimeMomentumFactors = new List<TimeMomentumFactorInfo>();
            }

        }

        /// <summary>
        /// 保存交易数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveTradeData()
        {
            // Uses the same key format and account as LoadTradeData, so the next load reads back
            // exactly this collection.
            DataHelper.SaveUserToolJsonData(string.Format(TimeMomentumKeys.TimeMomentumTradeInfo,
                SecuUser.FundAccount), TimeMomentumEntrustInfos);
        }

        /// <summary>
        /// 保存黑名单数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveBlacklistData()
        {
            DataHelper.SaveUserToolJsonData(string.Format(TimeMomentumKeys.TimeMomentumBlacklistInfo,
                SecuUser.FundAccount), mSerialBlacklist);
        }

        /// <summary>
        /// 保存参数数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveParamData()
        {
            var config = Global.UserConfig;
            var param = string.Format("{0}@{1}", SecuUser.ClientId, "TimeMomentumTrade");
            // The settings keys use "/" under the same "ClientId@TimeMomentumTrade" prefix that
            // LoadParamData reads through GetItem. A separate "@controlDate" entry records today's
            // yyyyMMdd.
            config.SetItem(param + "@controlDate", DateTime.Today.ToString("yyyyMMdd"));
            // Times are stored as HH:mm:ss, which LoadParamData's Convert.ToDateTime reads back as
            // today at that time.
            config.SetItem(param + "/程序定时运行时间", StartTime.ToString("HH:mm:ss"));
            config.SetItem(param + "/程序定时停止时间", StopTime.ToString("HH:mm:ss"));
            config.SetItem(param + "/是否定时运行", IsTimer);
            DataHelper.SaveUserToolJsonData(string.Format(TimeMomentumKeys.TimeMomentumTradeParam,
                SecuUser.FundAccount), TimeMomentumFactors);
        }

        /// <summary>
        /// 撤单线程
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatcherProcessWithdraw()
        {
            // Runs for as long as mTaskWithdrawnCollections is not completed; each item is handled in
            // turn, and a failure is logged without stopping the loop, so one bad withdrawal does
            // not block the rest.
            foreach (var item in mTaskWithdrawnCollections.GetConsumingEnumerable())
            {
                try
                {
                    // Items arrive here from ProcessStockEntrustUpdateMessage and
                    // ProcessMarginEntrustUpdateMessage, each tagged with the UserType that
                    // WithdrawStock receives.
                    WithdrawStock(item);
                }
                catch (Exception e)
                {
                    LogHelper.LogException(e, "[时间动量刷单TimeMomentTrade.DispatcherProcessWithdraw]:" +
                        "提交任务异常");
                }
            }
        }

        /// <summary>
        /// 选择证券切换
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ItemSelectionChanged()
        {
            // Points the quote view at the selected entry; CurrentEntrustInfo must be set before
            // this runs.
            SelectKey = new QuoteCode(CurrentEntrustInfo.StockCode, CurrentEntrustInfo.MarketCode);
        }

        /// <summary>
        /// 开启交易
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartTrade()
        {
            var entrustStockCount = 0;
            var failEntrustStockCount = 0;
            DeleteMarketMonitor = false;
            // Both guards return before any entry changes state. EntrustBalance comes from the
            // first stored factor, via LoadParamData.
            if (TimeMomentumFactors.Count() == 0)
            {
                MessageBox.Info("请先设置开仓前参数");
                return;
            }
            if (EntrustBalance == 0)
            {
                MessageBox.Info("刷单委托不能为0");
                return;
            }
            foreach (var entrustInfo in TimeMomentumEntrustInfos)
            {
                // Entries with any risk status other than None are skipped entirely and counted
                // nowhere.
                if (entrustInfo.RiskStatus == TimeMomentumRiskStatus.None)
                {
                    // Only checked, stopped entries start. Their tick history is cleared so
                    // momentum is measured afresh, and a quote snapshot subscription is opened
                    // with this view model as receiver. Entries already running are not counted
                    // again.
                    if (entrustInfo.IsChecked && entrustInfo.Status == TimeMomentumStatus.Stop)
                    {
                        entrustInfo.TimeMomentumTicks.Clear();
                        entrustInfo.Status = TimeMomentumStatus.Start;
                        entrustStockCount++;
                        // 订阅快照
                        QuoteHelper.SubscribeSnapshot(entrustInfo.StockCode, entrustInfo.MarketCode, this);
                    }
                    else if (entrustInfo.Status == TimeMomentumStatus.Wrong)
                    {
                        // Entries in Wrong status are counted as failures whether or not they are
                        // checked.
                        failEntrustStockCount++;
                    }
                }
            }
            // The flag is set even when no entry started.
            IsTradeStarted = true;
            // Only the time of day is compared. At 15:00 with the default stop of 14:57, the scan
            // timer is not started, although entries are still marked Start.
            if (DateTime.Now.TimeOfDay < StopTime.TimeOfDay)
            {
                mScanTimer.Start();
            }

            // 记录日志
            LogHelper.LogInfo("启动交易", "开仓前");
            MessageBox.Show("成功交易[" + entrustStockCount + "]只，交易失败[" + failEntrustStockCount + "]只");
        }

        /// <summary>
        /// 响应撤单流程
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessStockEntrustUpdateMessage(SecuEntrustUpdateMessage message)
        {
            TimeMomentWithdrawInfo entrust;
            // Only orders whose request id is in mPendingRequestStockWithdrawns are handled; status updates
            // for any other order are ignored here.
            if (mPendingRequestStockWithdrawns.TryGetValue(message.EntrustInfo.RequestId, out entrust))
            {
                // The status is refreshed on every update for the request, so the queued object
                // carries the latest status when WithdrawStock handles it.
                entrust.EntrustStatus = message.EntrustStatus;
                // IsWithdrawing makes the first update enqueue the order and later updates only
                // refresh its status, so each request is queued for withdrawal once.
                if (!entrust.IsWithdrawing)
                {
                    entrust.IsWithdrawing = true;
                    entrust.EntrustNo = message.EntrustInfo.EntrustNo;
                    entrust.UserType = UserType.Secu;
                    mTaskWithdrawnCollections.Add(entrust);
                }
            }
        }

        /// <summary>
        /// 响应撤单流程
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessMarginEntrustUpdateMessage(MarginEntrustUpdateMessage message)
        {
            TimeMomentWithdrawInfo entrust;
            // Credit-account updates share the same pending-request map as stock updates; only the
            // UserType set before queueing differs.
            if (mPendingRequestStockWithdrawns.TryGetValue(message.EntrustInfo.RequestId, out entrust))
            {
                entrust.EntrustStatus = message.EntrustStatus;
                if (!entrust.IsWithdrawing)
                {
                    entrust.IsWithdrawing = true;
                    entrust.EntrustNo = message.EntrustInfo.EntrustNo;
                    // Credit marks the queued entry so that WithdrawStock, called from
                    // DispatcherProcessWithdraw, receives it tagged as a credit-account order
                    // rather than a stock-account one.
                    entrust.UserType = UserType.Credit;
                    mTaskWithdrawnCollections.Add(entrust);
                }
            }
        }
    }
}
