/*
 * Handles the commands and selection changes of an ETF purchase and redeem trading view: commands
 * bound to the view, deleting recorded batches, the settings and code-manager dialogs, and
 * automatic cancel or supplement of component-stock entrusts. Most handlers act on the batch
 * chosen by SelectProcessTradeNo, which they look up in TradeNoInfosDictionary, and do nothing or
 * stop with an error when IsNewTrade is true. Selection changes clear the shown quote data, stop
 * dealCheckTimer, set IsReady to false and leave the loading to a background task. Actions on an
 * existing batch pass the same gates in order: not new, IsNewTradeETFTradeInfo, not
 * IsAutoWithdrawing, then a status of EntrustSuccess or PartDeal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class NewETFTrendViewModel : NewETFTrendSingleEntrustModel
    {
        #region 属性定义

        #region 套利监控

        /// <summary>
        /// Each read of this property builds a new DelegateCommand, which passes the string
        /// parameter from the view to OnEntrustStatusChanged.
        /// </summary>
        public DelegateCommand<string> EntrustStatusChanged
        {
            get
            {
                return new DelegateCommand<string>(OnEntrustStatusChanged);
            }
        }
        #endregion
        #endregion

        #region 按钮定义
        /// <summary>
        /// Like the other command properties here, a new command object is built on every get;
        /// running it calls WithdrawSelectedEntrusts.
        /// </summary>
        public DelegateCommand SingleEntrustViewWithdrawCommand
        {
            get
            {
                return new DelegateCommand(WithdrawSelectedEntrusts);
            }
        }

        /// <summary>
        /// The double-clicked row's EntrustQryResponse is passed to DisposeHandCancelEntrustNo.
        /// </summary>
        public DelegateCommand<EntrustQryResponse> EntrustInfoDoubleClickCommand
        {
            get
            {
                return new DelegateCommand<EntrustQryResponse>(DisposeHandCancelEntrustNo);
            }
        }

        /// <summary>
        /// This command runs RefreshTradeDataAsync, not the RefreshTradeData method further down.
        /// </summary>
        public ICommand QueryRefreshCommand
        {
            get
            {
                return new DelegateCommand(RefreshTradeDataAsync);
            }
        }
        #endregion

        #region 属性通知变更
        /// <summary>
        /// SelectTradeNoChanged
        /// </summary>
        private void OnTradeNoChanged()
        {
            // Nothing is shown for a new trade; the lookup below runs only for an existing batch.
            if (IsNewTrade)
            {
                return;
            }

            // 当前
            int tradeNo = SelectProcessTradeNo;

            // This empty list is replaced inside the lock by the batch's own ProcessErrorInfos
            // list, and the loop below reads that list after the lock is released.
            List<string> errorInfos = new List<string>();
            lock (_etfOptionDictionary_LOCKER)
            {
                // The indexer expects tradeNo to be in TradeNoInfosDictionary and throws if it is not. The
                // read is guarded by _etfOptionDictionary_LOCKER.
                errorInfos = this.TradeNoInfosDictionary[tradeNo].ProcessInfo.ProcessErrorInfos;
            }

            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < errorInfos.Count; i++)
            {
                string content = string.Format("异常数据{0}：{1}", i + 1, errorInfos[i]);
                builder.AppendLine(content);
            }

            // When there are no errors the builder stays empty and no message box opens.
            if (!string.IsNullOrEmpty(builder.ToString()))
            {
                Bribebex.WPF.Core.MessageBox.Error(builder.ToString(), "提示");
            }
        }
        #endregion

        #region 套利监控
        /// <summary>
        /// Sets the checked flag on the batch whose number is ETFProcessInfo.TradeNo; if that
        /// number is not in TradeNoInfosDictionary, nothing changes.
        /// </summary>
        private void SetProcessInfoChecked(bool isChecked)
        {
            ETFTrendTradeInfo tradeInfo;
            if (this.TradeNoInfosDictionary.TryGetValue(ETFProcessInfo.TradeNo, out tradeInfo))
            {
                tradeInfo.ProcessInfo.IsChecked = isChecked;
            }
        }

        /// <summary>
        /// Deletes the checked batch records, removing each batch's entries from both entrust maps
        /// and from the trade-number dictionary, and saves once at the end.
        /// </summary>
        private void DeleteProcessInfos()
        {
            // An empty list, or a list with nothing checked, ends in a warning before the
            // confirmation is asked.
            if (ETFProcessInfos.Count == 0)
            {
                Bribebex.WPF.Core.MessageBox.Warn("当前没有套利交易记录", "警告");
                return;
            }

            if (!ETFProcessInfos.Any(x => x.IsChecked))
            {
                Bribebex.WPF.Core.MessageBox.Warn("请勾选需要删除的套利交易记录", "警告");
                return;
            }

            if (Bribebex.WPF.Core.MessageBox.Confirm("确定删除勾选的套利交易记录?", "确认") != MessageBoxResult.Yes)
            {
                return;
            }

            // The checked items are copied to a list first, so removing them from ETFProcessInfos
            // does not disturb this loop.
            List<ETFTrendProcessInfo> checkedInfos = ETFProcessInfos.Where(x => x.IsChecked).ToList();
            for (int i = 0; i < checkedInfos.Count; i++)
            {
                ETFTrendProcessInfo processInfo = checkedInfos[i];
                ETFProcessInfos.Remove(processInfo);

                int tradeNo = processInfo.TradeNo;
                // Every entrust key that maps to this batch number is dropped, because a batch can
                // own several keys.
                foreach (KeyValuePair<ETFTrendEntrustKey, int> item in ETF_CodeEntrustDictionary)
                {
                    int removedTradeNo = 0;
                    if (item.Value == tradeNo)
                    {
                        ETF_CodeEntrustDictionary.TryRemove(item.Key, out removedTradeNo);
                    }
                }

                // The same cleanup for batch entrusts, matched on the TradeNo held in each value.
                foreach (KeyValuePair<int, ETFBatchEntrustInfo> item in BATCH_EntrustDictionary)
                {
                    if (item.Value.TradeNo == tradeNo)
                    {
                        ETFBatchEntrustInfo removedInfo;
                        BATCH_EntrustDictionary.TryRemove(item.Key, out removedInfo);
                    }
                }

                // The batch leaves TradeNoInfosDictionary under the _tradeTypeInfos_LOCKER lock. Removing a number that is
                // absent does nothing.
                lock (_tradeTypeInfos_LOCKER)
                {
                    this.TradeNoInfosDictionary.Remove(tradeNo);
                }

                // Only when the deleted batch is the one on screen: stop dealCheckTimer and reset the
                // selected fund, so the view no longer shows data from a removed batch.
                if (!IsNewTrade && SelectProcessTradeNo == tradeNo)
                {
                    dealCheckTimer.Stop();
                    SelectedETFCodeInfo = new ETFTrendETFCodeInfo();
                    // 清除上一次ETF数据信息
                    ClearQuoteCodeInfo();
                }
            }

            // The change flag is set once, after all checked batches are removed, and only then is
            // the data saved.
            isTradeDataChanged = true;
            SaveTradeInfo(true);
        }

        private void RefreshTradeData()
        {
            // IsReady is cleared before the query starts. OnResumeCompleted is attached with
            // ContinueWith, so it runs when the query task ends, whether the task completed or
            // faulted.
            IsReady = false;
            Task.Run(QueryETFCodeInfosAsync).ContinueWith(OnResumeCompleted);
        }
        #endregion

        #region 机构ETF配置
        /// <summary>
        /// 机构ETF配置
        /// </summary>
        private void ShowETFTrendSetting()
        {
            // The dialog is refused while any automatic operation runs: auto-withdrawing, or any
            // of the four buttons showing the AutoPurchase content. One true condition is enough
            // to block it.
            if (IsAutoWithdrawing
                || (BuyBasketAndPurchaseButtonContent == NewETFTrendContentConst.AutoPurchase)
                || (BuyETFAndRedeemButtonContent == NewETFTrendContentConst.AutoPurchase)
                || (AutoPurchaseButtonContent == NewETFTrendContentConst.AutoPurchase)
                || (AutoRedeemButtonContent == NewETFTrendContentConst.AutoPurchase))
            {
                Bribebex.WPF.Core.MessageBox.Warn("自动申购赎回界面交易中，不能点击机构ETF配置按钮", "警告");
                return;
            }

            // 机构ETF配置
            NewETFTrendSettingViewModel viewModel = new NewETFTrendSettingViewModel(this.ETF_TradeSettingInfo, this.ETF_OptionDictionary);

            // The dialog receives the current settings and the option dictionary, and ShowDialog
            // returns only after the dialog closes, so DialogResult is read after that.
            WindowManager.ShowDialog(viewModel);

            // Settings are copied back only when the dialog is confirmed. Cancelling leaves
            // ETF_TradeSettingInfo untouched.
            if (viewModel.DialogResult == true)
            {
                this.ETF_TradeSettingInfo.IsCheckETFTradeDay = viewModel.IsCheckETFTradeDay;
                this.ETF_TradeSettingInfo.AutoWithdrawTime = viewModel.AutoWithdrawTime;
                this.ETF_TradeSettingInfo.BeginTime = viewModel.BeginTime;
                this.ETF_TradeSettingInfo.EndTime = viewModel.EndTime;

                // The monitor fields are copied only when isAutoFreshTrendMonitor is true; otherwise their
                // previous values stay.
                if (this.isAutoFreshTrendMonitor)
                {
                    this.ETF_TradeSettingInfo.IsMonitor = viewModel.IsMonitor;
                    // The fund code and exchange type come from the ETF selected in the dialog,
                    // and only the Key of the selected monitor type is stored.
                    this.ETF_TradeSettingInfo.MonitorETFCode = viewModel.SelectedETFCodeInfo.FundCode;
                    this.ETF_TradeSettingInfo.MonitorETFExchangeType = viewModel.SelectedETFCodeInfo.ExchangeType;
                    this.ETF_TradeSettingInfo.MonitorTypeKey = viewModel.SelectedMonitorType.Key;
                    this.ETF_TradeSettingInfo.MonitorTriggerOperator = viewModel.SelectedTriggerOperator;
                    this.ETF_TradeSettingInfo.MonitorValue = viewModel.MonitorValue;
                }
            }
        }

        /// <summary>
        /// Opens the code manager and, when it is confirmed, starts a background load for the codes
        /// that have no report file yet.
        /// </summary>
        private void ManageETFCodes()
        {
            NewETFTrendOptionManageViewModel viewModel = new NewETFTrendOptionManageViewModel(this.ETF_OptionDictionary, this.ETFOptionDictionary);
            bool? ret = WindowManager.ShowDialog(viewModel);

            if (ret == true)
            {
                IsReady = false;
                ETFTrendTipInfo = "正在后台加载代码数据...";

                // 未创建ETF计算报表
                List<ETFCodeQryResponse> etfOptionInfos = viewModel.ETFCodeInfos.Where(s => s.IsCreateESTReportFile == false).ToList();

                // The load is not awaited, so this method returns as soon as IsReady is false and
                // the loading tip is set.
                Task.Run(async () =>
                {
                    await LoadETFCodeSourceInfosAsync(etfOptionInfos).ConfigureAwait(false);
                });
            }
        }

        /// <summary>
        /// Runs when the ETF code picked in the option list changes; the report for the new code
        /// loads in the background.
        /// </summary>
        private void OnETFOptionSelectedItemChanged()
        {
            if (ETFOptionSelectItem == null)
            {
                return;
            }

            // Picking again the fund already set on a new trade does nothing, so no reload takes
            // place.
            if (IsNewTrade && SelectedETFCodeInfo.FundCode == ETFOptionSelectItem.FundCode)
            {
                return;
            }

            // The same guard as the settings dialog, so the code cannot be switched during any
            // automatic operation.
            if (IsAutoWithdrawing
                || (BuyBasketAndPurchaseButtonContent == NewETFTrendContentConst.AutoPurchase)
                || (BuyETFAndRedeemButtonContent == NewETFTrendContentConst.AutoPurchase)
                || (AutoPurchaseButtonContent == NewETFTrendContentConst.AutoPurchase)
                || (AutoRedeemButtonContent == NewETFTrendContentConst.AutoPurchase))
            {
                Bribebex.WPF.Core.MessageBox.Warn("自动申购赎回界面交易中，不能切换ETF代码", "警告");
                return;
            }

            // 设置当前ETF代码
            this.SelectedETFCodeInfo = ETFOptionSelectItem;

            // 清除上一次ETF数据信息
            ClearQuoteCodeInfo();

            // dealCheckTimer is stopped before the reload starts, and nothing in this method
            // starts it again.
            dealCheckTimer.Stop();

            // The key pairs fund code with exchange type. It is a local value captured by the
            // lambda, so the background task uses this key even if SelectedETFCodeInfo changes
            // later.
            ETFTrendCodeKey etfCodeKey = new ETFTrendCodeKey(this.SelectedETFCodeInfo.FundCode,
                                                             this.SelectedETFCodeInfo.ExchangeType);

            IsReady = false;
            ETFTrendTipInfo = "正在加载ETF计算报表...";

            Task.Run(() => UpdateETFRedeemPurchaseAmountAsync(etfCodeKey));
        }

        /// <summary>
        /// ETF成分股装载
        /// </summary>
        private void OnETFTradeSelectedItemChanged()
        {
            // Reloads the report for the current ETF when the trade type changes. Unlike the
            // code-change handler, it keeps SelectedETFCodeInfo and does not check for running
            // automatic operations.
            if (TradeTypeSelected == null)
            {
                return;
            }

            // 没有未加载ETF基础信息
            if (string.IsNullOrEmpty(SelectedETFCodeInfo.FundCode))
            {
                return;
            }

            // 清除上一次ETF数据信息
            ClearQuoteCodeInfo();

            dealCheckTimer.Stop();

            ETFTrendCodeKey etfCodeKey = new ETFTrendCodeKey(this.SelectedETFCodeInfo.FundCode,
                                                             this.SelectedETFCodeInfo.ExchangeType);

            IsReady = false;
            ETFTrendTipInfo = "正在加载ETF计算报表...";

            Task.Run(() => UpdateETFRedeemPurchaseAmountAsync(etfCodeKey));
        }
        #endregion

        #region 指定ETF成分股进行全自动取消

        /// <summary>
        /// For the selected batch, cancels every open entrust whose component is checked, then
        /// starts queryTimeSectionTimer counting from tick 0.
        /// </summary>
        private void AutomaticWithdrawal()
        {
            if (IsNewTrade)
            {
                return;
            }

            // 最新交易记录是否为账户导入
            if (!IsNewTradeETFTradeInfo())
            {
                Bribebex.WPF.Core.MessageBox.Error("当前交易记录不允许操作", "提示");
                return;
            }

            if (IsAutoWithdrawing)
            {
                Bribebex.WPF.Core.MessageBox.Error("请等待自动撤单执行完毕", "提示");
                return;
            }

            int tradeNo = SelectProcessTradeNo;

            ETFTrendTradeInfo tradeInfo;
            if (this.TradeNoInfosDictionary.TryGetValue(tradeNo, out tradeInfo))
            {
                string status = tradeInfo.ProcessInfo.Status;
                if (status != TradeOperConst.ETFTrade.EntrustSuccess && status != TradeOperConst.ETFTrade.PartDeal)
                {
                    Bribebex.WPF.Core.MessageBox.Error(string.Format("请选择操作状态为[已报、部分成交]的交易记录，{0}", status), "提示");
                    return;
                }

                // 全自动取消指定成分股
                if (Bribebex.WPF.Core.MessageBox.Confirm("确定全自动取消选中代码批次PTF篮子股票?\r\n", "确认") != MessageBoxResult.Yes)
                {
                    return;
                }

                List<EntrustQryResponse> componentCodeEntrustDatas = new List<EntrustQryResponse>();

                // The keys are copied to an array, so the loop walks a snapshot of the batch's
                // entrust keys.
                foreach (ETFTrendEntrustKey item in tradeInfo.EntrustInfosDictionary.Keys.ToArray())
                {
                    // 委托查询信息
                    EntrustQryResponse take11;
                    // Entrusts that are not in the account's EntrustDictionary are skipped.
                    if (SecuUser.TradeData.EntrustDictionary.TryGetValue(item.EntrustNo, out take11) == false)
                    {
                        continue;
                    }

                    ETFTrendCodeKey take21 = new ETFTrendCodeKey(take11.StockCode, take11.ExchangeType);

                    ETFTrendComponentCodeInfo etfTrendComponentCodeInfo;
                    // An entrust is kept only if its stock and exchange pair is a component of
                    // this batch, that component is checked and the entrust can still be
                    // cancelled. Example: with three keys, one missing from EntrustDictionary, one
                    // on an unchecked component and one cancellable on a checked component, only
                    // the last is kept.
                    if (tradeInfo.ComponentCodesDictionary.TryGetValue(take21, out etfTrendComponentCodeInfo)
                        && etfTrendComponentCodeInfo.IsChecked == true
                        && take11.CanCancel == true)
                    {
                        componentCodeEntrustDatas.Add(take11);
                    }
                }

                // 撤回申购或者赎回成分股单
                EntrustHangupWithdraw(componentCodeEntrustDatas);

                // queryTimeSectionTickCount is reset to 0 before queryTimeSectionTimer starts. This follow-up start is the
                // only step that AutomaticWithdrawalCodes does not share.
                queryTimeSectionTickCount = 0;

                this.queryTimeSectionTimer.Start();
            }
        }

        #endregion

        #region 指定委托单进行全自动取消
        /// <summary>
        /// Runs the same gates and the same entrust filter as AutomaticWithdrawal, but instead of
        /// starting the timer it shows the count returned by EntrustHangupWithdraw.
        /// </summary>
        private void AutomaticWithdrawalCodes()
        {
            if (IsNewTrade)
            {
                return;
            }

            // 最新交易记录是否为账户导入
            if (!IsNewTradeETFTradeInfo())
            {
                Bribebex.WPF.Core.MessageBox.Error("当前交易记录不允许操作", "提示");
                return;
            }

            if (IsAutoWithdrawing)
            {
                Bribebex.WPF.Core.MessageBox.Error("请等待自动撤单执行完毕", "提示");
                return;
            }

            int tradeNo = SelectProcessTradeNo;

            ETFTrendTradeInfo tradeInfo;
            if (this.TradeNoInfosDictionary.TryGetValue(tradeNo, out tradeInfo))
            {
                string status = tradeInfo.ProcessInfo.Status;
                if (status != TradeOperConst.ETFTrade.EntrustSuccess && status != TradeOperConst.ETFTrade.PartDeal)
                {
                    Bribebex.WPF.Core.MessageBox.Error(string.Format("请选择操作状态为[已报、部分成交]的交易记录，{0}", status), "提示");
                    return;
                }

                if (Bribebex.WPF.Core.MessageBox.Confirm("确定全自动取消选中代码批次所有可撤单委托?\r\n", "确认") != MessageBoxResult.Yes)
                {
                    return;
                }

                List<EntrustQryResponse> componentCodeEntrustDatas = new List<EntrustQryResponse>();

                foreach (ETFTrendEntrustKey item in tradeInfo.EntrustInfosDictionary.Keys.ToArray())
                {
                    // 委托查询信息
                    EntrustQryResponse take1;
                    if (SecuUser.TradeData.EntrustDictionary.TryGetValue(item.EntrustNo, out take1) == false)
                    {
                        continue;
                    }

                    ETFTrendCodeKey take2 = new ETFTrendCodeKey(take1.StockCode, take1.ExchangeType);

                    ETFTrendComponentCodeInfo etfTrendComponentCodeInfo;
                    if (tradeInfo.ComponentCodesDictionary.TryGetValue(take2, out etfTrendComponentCodeInfo)
                        && etfTrendComponentCodeInfo.IsChecked == true
                        && take1.CanCancel == true)
                    {
                        componentCodeEntrustDatas.Add(take1);
                    }
                }

                int count = EntrustHangupWithdraw(componentCodeEntrustDatas);
                // The message shows whatever count EntrustHangupWithdraw returns for the filtered
                // list.
                Bribebex.WPF.Core.MessageBox.Info("成功取消委托笔数：" + count.ToString(), "提示");
            }
        }
        #endregion

        #region 指定持仓成分股进行全自动补单

        /// <summary>
        /// Re-submits the basket for the selected batch through PTradeTrading, once at least one
        /// checked component has a positive entrust amount.
        /// </summary>
        private void AutomaticPositionSupplement()
        {
            if (this.IsNewTrade)
            {
                Bribebex.WPF.Core.MessageBox.Error("新交易批次，不允许操作", "提示");
                return;
            }

            // 最新交易记录是否为账户导入
            if (!IsNewTradeETFTradeInfo())
            {
                Bribebex.WPF.Core.MessageBox.Error("当前交易记录不允许操作", "提示");
                return;
            }

            if (IsAutoWithdrawing)
            {
                Bribebex.WPF.Core.MessageBox.Error("请等待自动撤单执行完毕", "提示");
                return;
            }

            int tradeNo = SelectProcessTradeNo;

            ETFTrendTradeInfo tradeInfo;
            if (this.TradeNoInfosDictionary.TryGetValue(tradeNo, out tradeInfo))
            {
                string status = tradeInfo.ProcessInfo.Status;
                if (status != TradeOperConst.ETFTrade.EntrustSuccess && status != TradeOperConst.ETFTrade.PartDeal)
                {
                    Bribebex.WPF.Core.MessageBox.Error(string.Format("请选择操作状态为[已报、部分成交]的交易记录，{0}", status), "提示");
                    return;
                }

                bool isCheckETFCodes = false;
                // This check reads the on-screen ETFComponentCodesDictionary, not the batch's own
                // ComponentCodesDictionary.
                ETFTrendCodeKey[] keys = this.ETFComponentCodesDictionary.Keys.ToArray();
                for (int i = 0; i < keys.Length; i++)
                {
                    ETFTrendComponentCodeInfo etfCodeInfo = this.ETFComponentCodesDictionary[keys[i]];
                    // Once a match is found the flag stays true, though the loop still visits the
                    // remaining keys. Example: checked components with amounts 0 and 500 pass; all
                    // unchecked, or all checked with amount 0, fail.
                    if (isCheckETFCodes == false && etfCodeInfo.IsChecked == true && etfCodeInfo.EntrustAmount > 0)
                    {
                        isCheckETFCodes = true;
                    }
                }

                if (isCheckETFCodes == false)
                {
                    Bribebex.WPF.Core.MessageBox.Error("ETF成分股申报金额总和必须大于0", "提示");
                    return;
                }

                if (Bribebex.WPF.Core.MessageBox.Confirm("确定全自动补足选中代码批次PTF篮子股票?\r\n", "确认") != MessageBoxResult.Yes)
                {
                    return;
                }

                //补全ETF成分股功能
                string tradeType = tradeInfo.ProcessInfo.TradeType;
                // The batch number is passed as text, together with the trade type stored on the
                // batch record.
                this.PTradeTrading(tradeNo.ToString(), tradeType, false);
            }
        }
        #endregion

        #region 选中复选框,指定ETF成分股参与交易处理
        /// <summary>
        /// 指定ETF成分股参与交易处理
        /// </summary>
        private void SetETFCodeChecked(bool isChecked)
        {
            // The key is built from the component row currently held in ETFComponentCodeInfo.
            ETFTrendCodeKey etfCodeKey = new ETFTrendCodeKey(ETFComponentCodeInfo.ComponentCode,
                                                             ETFComponentCodeInfo.ComponentMarket);

            ETFTrendComponentCodeInfo item;
            if (this.ETFComponentCodesDictionary.TryGetValue(etfCodeKey, out item))
            {
                item.IsChecked = isChecked;
            }

            // 交易记录中ETF成分股参与交易处理
            ETFTrendTradeInfo tradeInfo;
            // For an existing batch the flag is also copied into the batch's own record. The
            // indexer is used here, so the key must exist in that batch's
            // ComponentCodesDictionary.
            if (!IsNewTrade && this.TradeNoInfosDictionary.TryGetValue(this.SelectProcessTradeNo, out tradeInfo))
            {
                tradeInfo.ComponentCodesDictionary[etfCodeKey].IsChecked = isChecked;
            }
        }

        private void SetETFCodeReplace(bool isChecked)
        {
            ETFTrendCodeKey etfCodeKey = new ETFTrendCodeKey(ETFComponentCodeInfo.ComponentCode,
                                                             ETFComponentCodeInfo.ComponentMarket);

            // The replacement flag is handled by SetComponentCodeReplace, using the same key form
            // as SetETFCodeChecked.
            SetComponentCodeReplace(isChecked, etfCodeKey);
        }

        /// <summary>
        /// ETF成分股申报数据标记持仓状态
        /// </summary>
        private void SetETFCodePosition(bool isPosition)
        {
            ETFTrendCodeKey take1 = new ETFTrendCodeKey(this.ETFComponentCodeInfo.ComponentCode,
                                                        this.ETFComponentCodeInfo.ComponentMarket);

            ETFTrendComponentCodeInfo take11;
            if (this.ETFComponentCodesDictionary.TryGetValue(take1, out take11))
            {
                // IsPosition is stored whenever the component is found. The entrust amount is
                // recalculated only for components that are not IsReplace and whose ReplaceFlag is
                // '0' or '1'.
                take11.IsPosition = isPosition;

                // 局部更新ETF篮子股票
                if (take11.IsReplace == true)
                {
                    return;
                }

                // Example: ReplaceFlag '2' leaves EntrustAmount unchanged, while '0' with
                // IsReplace false leads to recalculation.
                if (take11.ReplaceFlag != '0' && take11.ReplaceFlag != '1')
                {
                    return;
                }

                // The record is read again by key and passed to CalculateEntrustAmount, and the
                // result becomes its EntrustAmount.
                this.ETFComponentCodesDictionary[take1].EntrustAmount = CalculateEntrustAmount(this.ETFComponentCodesDictionary[take1]);
            }
        }
        #endregion
    }
}
