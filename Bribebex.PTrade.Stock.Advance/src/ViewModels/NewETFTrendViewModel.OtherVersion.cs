// Left out: members of another version of NewETFTrendViewModel (named in the README's Left out list).
// Nothing of this version calls them, each repeats the work of a member this version's pieces call,
// and each stands on names no piece of this version holds.
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Timers;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
    using Bribebex.TradeApi;

    public partial class NewETFTrendViewModel
    {
        // From NewETFTrendViewModel.AsyncLoad.cs: closure classes of another version's option loading (they call
        // `VTr1AlKQac`/`bdo1XeaDOy`, which no piece holds); nothing creates them. This version loads its
        // options in QueryETFCodeInfosAsync and LoadETFCodeSourceInfosAsync.
        private sealed partial class afs
        {
            /// <summary>
            /// The finally block clears the tip, marks the view ready and runs the follow-up step even
            /// when loading throws, so the screen is never left busy.
            /// </summary>
            internal void gly()
            {
                try
                {
                    this.glx.VTr1AlKQac(this.etfCodeKey);
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex, (string) null);
                }
                finally
                {
                    this.glx.ETFTrendTipInfo = string.Empty;
                    this.glx.IsReady = true;
                    this.glx.bdo1XeaDOy();
                }
            }
        }

        private sealed class aft
        {
            public NewETFTrendViewModel glz;
            public ETFTrendCodeKey etfCodeKey;

            /// <summary>
            /// Same pattern as above: the tip is cleared and IsReady set whether or not loading succeeds.
            /// </summary>
            internal void gma()
            {
                try
                {
                    this.glz.VTr1AlKQac(this.etfCodeKey);
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex, (string) null);
                }
                finally
                {
                    this.glz.ETFTrendTipInfo = string.Empty;
                    this.glz.IsReady = true;
                    this.glz.bdo1XeaDOy();
                }
            }
        }

        private sealed partial class afz
        {
            public NewETFTrendViewModel gmz;
            public int tradeNo;
            public bool isShowPurchaseRedeemTip;
            public string processType;
        }


        // From NewETFTrendViewModel.ProcessCounts.cs: another version's view and trade-flag hooks (load/unload on view
        // events, target flags, a refresh through RefreshETFTrendData); no piece holds their targets. This
        // version starts in OnOpened/InitParameter and stops in OnClosed.
        private void OnActivePartCancelTargetFlag()
        {
            ActivePartCancelTargetFlag();
        }

        private void OnActivePartTradeTargetFlag()
        {
            ActivePartTradeTargetFlag();
        }

        private void OnApplyTradeTargetFlag()
        {
            ApplyTradeTargetFlag();
        }

        private void OnRedeemTradeTargetFlag()
        {
            RedeemTradeTargetFlag();
        }

        private void OnViewLoaded()
        {
            LoadData();
        }

        private void OnViewUnloaded()
        {
            UnloadData();
        }

        private void OnActivated()
        {
            LoadData();
        }

        private void OnDeactivated()
        {
            UnloadData();
        }

        private void OnRefreshETFTrendData()
        {
            RefreshETFTrendData();
        }


        // From NewETFTrendViewModel.Queries.cs: another version's refresh (preview, premium items, a preset timer,
        // its own component init); this version refreshes through RefreshTradeData and RefreshTradeDataAsync.
        /// <summary>
        /// Steps run strictly one after another so the tip always names the step in progress;
        /// positions and orders are loaded before the preview is rebuilt from them.
        /// </summary>
        private async Task RefreshETFTrendData()
        {
            ETFTrendTipInfo = MessageLanguage.ETFTrd_SCZT;
            await SecuUser.TradeData.QueryPositionInfo();
            ETFTrendTipInfo = MessageLanguage.ETFTrd_SCJY;
            await SecuUser.TradeData.QueryEntrustInfo();
            ETFTrendTipInfo = MessageLanguage.ETFTrd_SCJYBH;
            await RefreshPreview();
            if (IsRefreshSHETFComponent)
            {
                ETFTrendTipInfo = MessageLanguage.ETFTrd_SCSHETFCFGZ;
                // Not awaited, so the premium refresh below may start before the Shanghai
                // component refresh has finished.
                RefreshSHETFComponent();
            }
            ETFTrendTipInfo = MessageLanguage.ETFTrd_SCSHETFJZ;
            await RefreshPremiumItem();
            ETFTrendTipInfo = MessageLanguage.ETFTrd_SCPCZQ;
            SetPresetTimer();
            ETFTrendTipInfo = MessageLanguage.ETFTrd_SCPCR;
            InitETFComponent();
            ETFTrendTipInfo = MessageLanguage.ETFTrd_SCSCMAIN;
            // Keeps the last tip visible for one second before it is cleared.
            await Task.Delay(1000);
            // An empty tip hides the progress text; an exception in any earlier step skips this
            // line and leaves the last tip shown.
            ETFTrendTipInfo = string.Empty;
        }


        // From NewETFTrendViewModel.AsyncAmounts.cs: another version's purchase/redeem completion and day-change reset
        // (button states by `TrendETFProcessType`, a dozen clear members); this version's completion is
        // ProcessETFWithdrawStatus (NewETFTrendViewModel.EntrustStatus.cs) and its reset SetPageDefaultInfo.
        /// <summary>
        /// Clears the tip when asked to, and reverts the button only when it still shows the paused
        /// caption for the selected process, so the text of a button that was changed meanwhile is
        /// left as it is.
        /// </summary>
        private void OnPurchaseTaskCompleted(Task task, int tradeNo, bool isShowPurchaseRedeemTip, string processType)
        {
            // IsCompleted is true for faulted and cancelled tasks too, so the reset also runs
            // after a failed purchase.
            if (task.IsCompleted)
            {
                if (isShowPurchaseRedeemTip)
                {
                    IsReady = true;
                    this.ETFTrendTipInfo = String.Empty;
                }

                if (processType == TrendETFProcessType.Purchase)
                {
                    if (tradeNo == SelectProcessTradeNo && this.BuyBasketAndPurchaseButtonContent == "暂停中")
                    {
                        this.BuyBasketAndPurchaseButtonContent = "购买篮子";
                    }
                }
                else if (processType == TrendETFProcessType.AutoPurchase && tradeNo == SelectProcessTradeNo && this.AutoPurchaseButtonContent == "暂停中")
                {
                    RefreshETFTrendButtonState(tradeNo.ToString(), TrendETFProcessType.AutoPurchase, false);
                }
            }
        }

        private void OnRedeemTaskCompleted(Task task, int tradeNo, bool isShowPurchaseRedeemTip, string processType)
        {
            // As with purchase, faulted and cancelled redeem tasks also count as completed here.
            if (task.IsCompleted)
            {
                if (isShowPurchaseRedeemTip)
                {
                    IsReady = true;
                    this.ETFTrendTipInfo = String.Empty;
                }

                if (processType == TrendETFProcessType.Redeem)
                {
                    if (tradeNo == SelectProcessTradeNo && this.BuyETFAndRedeemButtonContent == "暂停中")
                    {
                        this.BuyETFAndRedeemButtonContent = "购买ETF";
                    }
                }
                else if (processType == TrendETFProcessType.AutoRedeem && tradeNo == SelectProcessTradeNo && this.AutoRedeemButtonContent == "暂停中")
                {
                    RefreshETFTrendButtonState(tradeNo.ToString(), TrendETFProcessType.AutoRedeem, false);
                }
            }
        }

        private async void UpdateETFTradeStatusAsync()
        {
            // Re-initialisation fires only when the day (yyMMdd) differs from TradeDate and
            // the clock reads exactly 09:10:00; if no call lands in that second, the reset does
            // not happen that day.
            int currentTradeDate = int.Parse(DateTime.Now.ToString("yyMMdd"));
            if (this.TradeDate != currentTradeDate)
            {
                if (int.Parse(DateTime.Now.ToString("HHmmss")) == 91000)
                {
                    // IsReady stays false from the start of the clearing until InitData finishes,
                    // and is set back to true only after that.
                    this.IsReady = false;
                    this.ControlAndInit(false);
                    this.ClearData(this.SelectProcessTradeNo);
                    this.ClearTradeComponentCodes();

                    this.ETFTrendTipInfo = GetRemindTrend("P003");

                    this.ClearETFTrendTradeComponentCodes();
                    this.ClearSelfSelectETFTrendComponentCodes();
                    this.ClearActivationETFTrendComponentCodes();
                    this.ClearAwaitActivationETFTrendComponentCodes();
                    this.ClearCompletionETFTrendComponentCodes();
                    this.ClearCancellationETFTrendComponentCodes();
                    this.ClearAbnormalETFTrendComponentCodes();
                    this.ClearTradeComponentCodeRecord();
                    this.ClearETFTrendProcessLog();
                    this.ClearETFTrendTipRecord();

                    // TradeDate is set before InitData is awaited, so calls that arrive
                    // while initialisation runs see the same day and do not start a second reset.
                    this.TradeDate = currentTradeDate;
                    await InitData();
                    this.IsReady = true;
                }
            }
        }


        // From NewETFTrendViewModel.TickData.cs: another version's batch-order worker (process locks, filters and
        // builders no piece holds); this version orders through NewETFTradeKJCommand (NewETFTrendViewModel.QuickTrade.cs).
        /// <summary>
        /// 发起成份券交易
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void WorkOnETFEntrust(ETFTrendCodeKey etfCodeKey)
        {
            try
            {
                // This begins with every component key. When filtering is on, the list is narrowed
                // for this fund.
                var filterCKeys = ETFComponentCodesDictionary.Keys.ToArray();
                if (IsComponentEntrustFilter)
                {
                    filterCKeys = GetFilterComponentCode(etfCodeKey, filterCKeys);
                }
                /// 如果交易界面已经有对应的进程了则不发起份交易
                if (CheckProcessEnd(etfCodeKey))
                {
                    //  计算进程预估金额
                    double buyBalance = 0, sellBalance = 0;
                    // Estimates are summed only over the filtered components, so the process
                    // records the balance of what is actually traded.
                    var filterComponents = new Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo>();
                    {
                        foreach (var ckey in filterCKeys)
                        {
                            if(ETFComponentCodesDictionary.TryGetValue(ckey,out var componentInfo))
                            {
                                filterComponents.Add(ckey, componentInfo);
                                buyBalance += CalculateComponentReplaceBalance(componentInfo, '1');
                                sellBalance += CalculateComponentReplaceBalance(componentInfo, '2');
                            }
                        }
                    }
                    //  第一次检查通过后锁定进程
                    LockETFProcess(etfCodeKey);
                    //  查询持仓
                    var positionDict = GetETFComponentPosition();
                    //  根据持仓和成交量设置成份券信息
                    var componentDict = new Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo>();
                    foreach (var ckey in filterCKeys)
                    {
                        // The fund's own key is excluded, so the fund is never traded as one of
                        // its components.
                        if(ckey==etfCodeKey) continue;
                        if(ETFComponentCodesDictionary.TryGetValue(ckey,out var ci))
                        {
                            // The process gets copies, so later quote updates to the screen list
                            // do not change what was entrusted.
                            var componentInfo = ci.GetSimpleCopy();
                            if (positionDict.TryGetValue(ckey, out var position))
                            {
                                componentInfo.EnableAmount = position.EnableAmount;
                                componentInfo.HoldAmount = position.CurrentAmount;
                            }
                            if (componentInfo.Status != dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(51018))
                            {
                                componentInfo.EntrustAmount = componentInfo.IsReplace ? 0 : CalculateComponentCodeEntrustAmount(componentInfo);
                            }
                            componentDict.Add(ckey, componentInfo);
                        }
                    }
                    //  生成进程
                    BuildProcess(etfCodeKey, componentDict, buyBalance, sellBalance);
                    CalculateOperationButton(false);
                    // The deal check timer is started only for auto-withdrawing processes, and
                    // only if it is not already running.
                    if (IsAutoWithdrawing)
                    {
                        if (!dealCheckTimer.Enabled)
                        {
                            dealCheckTimer.Start();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure while building the process triggers a withdrawal of all fund
                // entrusts before the error is reported.
                AutoWithdraw();
                LogHelper.LogException(exception);
                MessageBox.Error(exception.Message, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(73470));
            }
            finally
            {
                // The function buttons are re-enabled on both success and failure.
                SwitchAllFunctionButton(true);
            }
        }


        // From NewETFTrendViewModel.PageState.cs: another version's max-basket button (`DisplayMaxCalculateNumberOfUnit`,
        // which no piece holds); this version computes the ETF amount in CalculateETFEntrustAmount.
        /// <summary>
        /// 处理买ETF & 卖篮子 和 卖ETF & 买篮子 选中后处方法，当前业务选中后将禁用
        /// </summary>
        private async void DisposeMaxBasketCountButtonClick()
        {
            this.DisplayMaxCalculateNumberOfUnit();
        }

        /// <summary>
        /// 刷新最大批次展示
        /// </summary>
        private void RefreshMaxCalculateNumberOfUnit()
        {
            this.DisplayMaxCalculateNumberOfUnit();
        }

    }
}
