using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// ETF趋势套利
    /// </summary>
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        #region 方法

        #region 操作

        #region ClearFinishedProcesses

        /// <summary>
        /// 清除已完成的进程
        /// </summary>
        private void ClearFinishedProcesses()
        {
            // The user confirms before the checks below, so the warnings appear only after a
            // "Yes".
            if (Bribebex.WPF.Core.MessageBox.Confirm("MSG_CONFIRM_CLEAR_PROCESSES", "CAPTION_CONFIRM") != MessageBoxResult.Yes)
            {
                return;
            }
            if (ProcessInfos.Count == 0)
            {
                Bribebex.WPF.Core.MessageBox.Warn("MSG_NO_PROCESS", "CAPTION_WARN");
                return;
            }
            if (!ProcessInfos.Any(item => item.Status == "STATUS_FINISHED"))
            {
                Bribebex.WPF.Core.MessageBox.Warn("MSG_NO_FINISHED_PROCESS", "CAPTION_WARN");
                return;
            }
            // Snapshot the finished runs first, because the loop removes them from ProcessInfos
            // and that collection cannot change while it is being enumerated.
            List<ETFProcessInfo> finishedProcessInfos = ProcessInfos.Where(item => item.Status == "STATUS_FINISHED").ToList();
            for (int i = 0; i < finishedProcessInfos.Count; i++)
            {
                ETFProcessInfo finishedProcessInfo = finishedProcessInfos[i];
                ProcessInfos.Remove(finishedProcessInfo);
                int tradeNo = finishedProcessInfo.TradeNo;
                ETFTrendViewModels.Remove(tradeNo);
                ETFTradeNoInfo tradeNoInfo = TradeNoInfos.FirstOrDefault(item => item.TradeNoKey == tradeNo.ToString());
                // If the tab being removed is the selected one, move the selection to the "申购" tab
                // before removing it, so TradeNoInfo never points at a tab that is gone.
                if (TradeNoInfo.TradeNoKey == tradeNoInfo.TradeNoKey)
                {
                    TradeNoInfo = TradeNoInfos.FirstOrDefault(item => item.TradeNoKey == "申购");
                }
                TradeNoInfos.Remove(tradeNoInfo);
            }
        }

        #endregion

        #region QueryDetails(根据账户编号查询ETF详细信息)

        /// <summary>
        /// 查询详细信息
        /// </summary>
        private void QueryDetails()
        {
            if (!IsETFCodeValid())
            {
                return;
            }
            InitEtfCodeInfos();
            if (TradeNoInfo == null)
            {
                return;
            }
            // Details are queried only on the "申购" and "赎回" tabs, not on numbered run tabs.
            if (TradeNoInfo.TradeNoKey != "申购" && TradeNoInfo.TradeNoKey != "赎回")
            {
                return;
            }
            IsComponentCheckedAll = true;
            // Totals and the monitor are reset before the new query, so values from the previous
            // ETF are not added to it.
            EstimateBalance = 0;
            ETFDealAmount = 0;
            ETFWaitAmount = 0;
            monitorInfo = new ETFMonitorInfo();
            QueryEtfDetails(EdxuOugysG);
            LoadEntrusts(EdxuOugysG);
            if (IsPosition)
            {
                SwitchETFComponentTabItems(true);
            }
            RefreshComponentStocksTabItem();
        }

        #endregion

        #region Clear(清除数据)

        /// <summary>
        /// 清除
        /// </summary>
        private void Clear()
        {
            // Stop the timer before clearing the ETF fields so that no tick runs against the
            // cleared data.
            dispatcherTimer.Stop();
            ETFQuoteCode = null;
            EdxuOugysG = null;
            ProcessStatus = TradeNoInfo.TradeNoKey;
            ChangeRunScriptStatus();
            MonitorInfos = new ObservableCollection<ETFMonitorInfo>();
            ComponentInfos = new ObservableCollection<ETFComponentInfo>();
            EntrustInfos = new ObservableCollection<EntrustQryResponse>();
        }

        #endregion

        #region SetActualPrice

        /// <summary>
        /// 设置实际价格
        /// </summary>
        /// <param name="priceLevel">价格层次</param>
        private void SetActualPrice(String priceLevel)
        {
            if (ComponentInfos == null)
            {
                return;
            }
            foreach (ETFComponentInfo componentInfo in ComponentInfos)
            {
                QuoteSnapshot componentQuote = FastQuotes.FirstOrDefault(item => item.Code == componentInfo.ComponentCode);
                ETFComponentCodeHandicapInfo handicapInfo = FwD9gd7KGY.GetHandicapInfo(componentQuote, priceLevel, 0);
                componentInfo.ComponentPrice = handicapInfo.HandicapPrice;
                // HandicapAmount is scaled by 100, so 35 becomes 3500.
                componentInfo.ComponentAmount = handicapInfo.HandicapAmount * 100L;
                if (componentInfo.Status == "申购")
                {
                    // Weight of the component in the basket, as a percent. For example, unit 1000,
                    // price 10, IOPV 2 and ETFUnit 1000000 give 10000 / 2000000 * 100 = 0.5. When
                    // IOPV is 0 the weight is 0 rather than a division by zero.
                    componentInfo.MarketValue = IOPV == 0 ? 0 : componentInfo.ComponentUnit * componentInfo.ComponentPrice / (IOPV * ETFUnit) * 100;
                }
            }
        }

        /// <summary>
        /// 设置ETF实际价格
        /// </summary>
        /// <param name="priceLevel">价格层次</param>
        private void SetETFActualPrice(String priceLevel)
        {
            if (EdxuOugysG == null)
            {
                return;
            }
            QuoteSnapshot etfQuote = GetQuoteSnapshot(EdxuOugysG.FundCode, EdxuOugysG.ExchangeType);
            // With no quote for the ETF, its price falls back to 0.
            ETFPrice = etfQuote == null ? 0 : FwD9gd7KGY.GetHandicapInfo(etfQuote, priceLevel, 0).HandicapPrice;
        }

        #endregion

        #region TradeNoChanged

        /// <summary>
        /// 交易编号变更
        /// </summary>
        private void TradeNoChanged()
        {
            if (TradeNoInfo == null)
            {
                return;
            }
            // Switching tabs resets every automation button to idle and stops withdrawal, so state
            // from the previous run does not carry over.
            AutoPurchaseButtonContent = "申购自动化";
            AutoRedeemButtonContent = "赎回自动化";
            BuyBasketAndPurchaseButtonContent = "买篮子申购";
            BuyETFAndRedeemButtonContent = "买ETF赎回";
            isAutoWithdrawing = false;
            autoTradeTimer.Stop();
            TipContent = String.Empty;
            if (TradeNoInfo.TradeNoKey == "申购" || TradeNoInfo.TradeNoKey == "赎回")
            {
                ProcessStatus = TradeNoInfo.TradeNoKey;
                ChangeRunScriptStatus();
                EntrustInfos = new ObservableCollection<EntrustQryResponse>();
                if (!IsETFCodeValid())
                {
                    if (ETFCodeInfos == null || ETFCodeInfos.Count == 0)
                    {
                        return;
                    }
                    // With no valid code, the first available ETF is used. With no ETFs listed
                    // there is nothing to query.
                    ETFCode = ETFCodeInfos.First().FundCode;
                }
                InitEtfCodeInfos();
                if (EdxuOugysG != null)
                {
                    QueryEtfDetails(EdxuOugysG);
                    LoadEntrusts(EdxuOugysG);
                }
                if (IsPosition)
                {
                    SwitchETFComponentTabItems(true);
                }
            }
            else
            {
                // Tab keys other than "申购" and "赎回" are run numbers, so int.Parse throws on any
                // other text.
                SwitchETFComponentTabItems(int.Parse(TradeNoInfo.TradeNoKey));
            }
        }

        #endregion

        #region AutoPurchase

        /// <summary>
        /// 申购自动化
        /// </summary>
        private void AutoPurchase()
        {
            if (EdxuOugysG == null)
            {
                Bribebex.WPF.Core.MessageBox.Error("MSG_NO_ETF_INFO", "CAPTION_ERROR");
                return;
            }
            // The button text doubles as the start or stop state. "申购自动化" means idle and
            // "AUTO_STOP" means running.
            if (AutoPurchaseButtonContent == "申购自动化")
            {
                if (Bribebex.WPF.Core.MessageBox.Confirm("MSG_CONFIRM_START_AUTO_PURCHASE", "CAPTION_CONFIRM") != MessageBoxResult.Yes)
                {
                    return;
                }
                if (TradeNoInfo.TradeNoKey == "申购")
                {
                    // Component infos are changed under keySyncAdd so the status update does not
                    // interleave with other access to the same components.
                    lock (keySyncAdd)
                    {
                        if (!ComponentInfos.Any(item => item.IsChecked))
                        {
                            Bribebex.WPF.Core.MessageBox.Error("MSG_NO_COMPONENT_CHECKED", "CAPTION_ERROR");
                            return;
                        }
                        ComponentInfos.ToList().ForEach(item => item.Status = "申购");
                    }
                    StartAutoTrade(TradeNoInfo.TradeNoKey, "申购", false);
                    return;
                }
                if (BuyBasketAndPurchaseButtonContent == "AUTO_STOP")
                {
                    Bribebex.WPF.Core.MessageBox.Error("MSG_BUY_BASKET_RUNNING", "CAPTION_ERROR");
                    return;
                }
                // The current key here is a run number, because the "申购" tab was handled above.
                // Each status below picks how the automated purchase continues for that run.
                ETFProcessInfo processInfo = ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo;
                if (processInfo.Status == "STATUS_1")
                {
                    AutoPurchaseButtonContent = "AUTO_STOP";
                    lock (keySyncAdd)
                    {
                        List<ETFComponentInfo> componentInfos = ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ComponentDictionary.Values.ToList();
                        componentInfos.ForEach(item => item.Status = "申购");
                        ComponentInfos = QUABERIX.Core.Ex.GoObservableCollection(SortComponentInfos(componentInfos));
                    }
                    // With no component checked there is nothing to buy, so the run goes straight
                    // to withdrawal and only its trade type is recorded.
                    if (ComponentInfos.Any(item => item.IsChecked))
                    {
                        StartAutoTrade(TradeNoInfo.TradeNoKey, "申购", false);
                        return;
                    }
                    // Start the withdrawal timer only once. Its counter and flag are reset first
                    // so a new cycle begins from zero.
                    if (!isAutoWithdrawing)
                    {
                        tjf9MfRkg4 = 0;
                        vvH9hEA2MX = true;
                        isAutoWithdrawing = true;
                        autoTradeTimer.Start();
                    }
                    ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.TradeType = "申购";
                    return;
                }
                if (processInfo.Status == "STATUS_2")
                {
                    AutoPurchaseButtonContent = "AUTO_STOP";
                    StartAutoTrade(TradeNoInfo.TradeNoKey, "申购", false);
                    return;
                }
                if (processInfo.Status == "STATUS_3")
                {
                    AutoPurchaseButtonContent = "AUTO_STOP";
                    // Automated trading restarts only when the redemption entrust did not succeed.
                    // Otherwise only the trade type is recorded.
                    if (!ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.RedemptionEntrustIsSuccess)
                    {
                        StartAutoTrade(TradeNoInfo.TradeNoKey, "申购", false);
                        return;
                    }
                    ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.TradeType = "申购";
                    return;
                }
                if (processInfo.Status == "STATUS_4")
                {
                    AutoPurchaseButtonContent = "AUTO_STOP";
                    StartAutoTrade(TradeNoInfo.TradeNoKey, "申购", false);
                    return;
                }
                if (processInfo.Status == "STATUS_5")
                {
                    AutoPurchaseButtonContent = "AUTO_STOP";
                    // Trading restarts only when there is a positive ETF unit to create.
                    if (ETFUnit > 0)
                    {
                        StartAutoTrade(TradeNoInfo.TradeNoKey, "申购", false);
                        return;
                    }
                    ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.TradeType = "申购";
                    return;
                }
            }
            else if (AutoPurchaseButtonContent == "AUTO_STOP")
            {
                if (Bribebex.WPF.Core.MessageBox.Confirm("MSG_CONFIRM_STOP_AUTO_PURCHASE", "CAPTION_CONFIRM") != MessageBoxResult.Yes)
                {
                    return;
                }
                AutoPurchaseButtonContent = "申购自动化";
                isAutoWithdrawing = false;
                autoTradeTimer.Stop();
            }
        }

        #endregion

        #region SubscripeTradingComplete

        /// <summary>
        /// 订阅交易完成
        /// </summary>
        private void SubscripeTradingComplete()
        {
            // The subscription runs off the calling thread. ContinueWith without options also runs
            // the completion handler when the task faults or is cancelled.
            System.Threading.Tasks.Task.Run(() => SubscripeTradingCompleteAsync()).ContinueWith(task => OnSubscripeTradingCompleted(task));
        }

        #endregion

        #region CodeChanged

        /// <summary>
        /// 代码变更
        /// </summary>
        private void CodeChanged()
        {
            if (ProcessInfo == null)
            {
                return;
            }
            // Skip the reassignment when the selected tab already matches the process, so the tab
            // is not reselected for no change.
            if (ProcessInfo.TradeNo.ToString() == TradeNoInfo.TradeNoKey)
            {
                return;
            }
            TradeNoInfo = TradeNoInfos.FirstOrDefault(item => item.TradeNoKey == ProcessInfo.TradeNo.ToString());
        }

        #endregion

        #endregion

        #endregion
    }
}
