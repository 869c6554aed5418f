/*
 * Handles the ETF trend view's trade commands: buying an ETF with its components, investing
 * component or underlying securities, starting or stopping the buy-ETF-and-redeem process and
 * auto-withdrawal, recovering a selected process, and cancelling checked orders. Each command
 * checks its preconditions in a fixed order, then asks the user to confirm, and only then acts.
 * The preconditions are a selected fund, no conflicting toggle running, a connected trade channel
 * and a usable quantity. The trade number is TradeTypeSelected.TradeNoKey for a new trade and
 * SelectProcessTradeNo for an existing process. Most paths end in PTradeTrading with that number
 * and an action label. The two toggle buttons' captions also serve as their running state, with
 * "关闭" meaning the process is on.
 */
using System.Collections.Generic;
using System.Linq;

using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class NewETFTrendViewModel : NewETFTrendSingleEntrustModel
    {
        /// <summary>
        /// 买入ETF及组分股
        /// </summary>
        private void BuyAllETFAndMember()
        {
            // A fund must be selected first; every command that trades starts with this check.
            if (string.IsNullOrEmpty(SelectedETFCodeInfo.FundCode))
            {
                MessageBox.Error("请先选中一个ETF申赎产品。", "温馨提示");
                return;
            }
            // The button caption is the running flag: when it reads "关闭", auto-withdrawal is on,
            // so this command is refused to keep the two processes from running together.
            if (AutoRedeemButtonContent == "关闭")
            {
                MessageBox.Error("已启动自动撤单，请先关闭自动撤单。", "温馨提示");
                return;
            }
            if (BuyETFAndRedeemButtonContent == "关闭")
            {
                MessageBox.Error("已启动买ETF副赎回进程，请先关闭副赎回进程。", "温馨提示");
                return;
            }
            if (!IsTradeChannelConnected())
            {
                MessageBox.Error("当前未与YT通道建立连接，请联系您的客户经理。", "温馨提示");
                return;
            }

            // A zero ETFEntrustAmount means component data has not been generated yet, so there is
            // no ETF quantity to buy.
            if (ETFEntrustAmount == 0)
            {
                MessageBox.Error("买入ETF实际委托数量为0，请先生成组分股信息。", "温馨提示");
                return;
            }

            if (MessageBox.Confirm("您确定要买入ETF及组分股吗？", "询问") != MessageBoxResult.Yes)
            {
                return;
            }

            // Each component's EntrustAmount is set to zero before the trade call, so this action
            // enters PTradeTrading with no component quantities. Keys are copied to an array so
            // the loop walks a fixed snapshot of the dictionary.
            var codeKeys = ETFComponentCodesDictionary.Keys.ToArray();
            foreach (var codeKey in codeKeys)
            {
                ETFComponentCodesDictionary[codeKey].EntrustAmount = 0;
            }

            var tradeNo = string.Empty;

            // A new trade takes its number from the selected trade type; an existing process uses
            // its numeric process number as text.
            if (IsNewTrade)
            {
                tradeNo = TradeTypeSelected.TradeNoKey;
            }
            else
            {
                tradeNo = SelectProcessTradeNo.ToString();
            }

            PTradeTrading(tradeNo, "买入ETF及组分股", false);
        }

        /// <summary>
        /// 投入ETF成分券
        /// </summary>
        private void InvestComponentSecurities()
        {
            if (string.IsNullOrEmpty(SelectedETFCodeInfo.FundCode))
            {
                MessageBox.Error("请先选中一个ETF申赎产品。", "温馨提示");
                return;
            }
            if (AutoRedeemButtonContent == "关闭")
            {
                MessageBox.Error("已启动自动撤单，请先关闭自动撤单。", "温馨提示");
                return;
            }
            if (BuyETFAndRedeemButtonContent == "关闭")
            {
                MessageBox.Error("已启动买ETF副赎回进程，请先关闭副赎回进程。", "温馨提示");
                return;
            }
            if (!IsTradeChannelConnected())
            {
                MessageBox.Error("当前未与YT通道建立连接，请联系您的客户经理。", "温馨提示");
                return;
            }

            if (MessageBox.Confirm("您确定要投入ETF成分券吗？", "询问") != MessageBoxResult.Yes)
            {
                return;
            }

            // Component quantities are cleared here as in the ETF buy, before the process-state
            // check below.
            var codeKeys = ETFComponentCodesDictionary.Keys.ToArray();
            foreach (var codeKey in codeKeys)
            {
                ETFComponentCodesDictionary[codeKey].EntrustAmount = 0;
            }

            var tradeNo = string.Empty;

            if (IsNewTrade)
            {
                tradeNo = TradeTypeSelected.TradeNoKey;
            }
            else
            {
                tradeNo = SelectProcessTradeNo.ToString();

                ETFTrendTradeInfo tradeInfo;
                // TryGetValue makes this check optional: if the process number is not in
                // TradeNoInfosDictionary, nothing is blocked and the trade proceeds. It is blocked
                // only when the status is "赎回" and the redemption order already succeeded.
                if (TradeNoInfosDictionary.TryGetValue(SelectProcessTradeNo, out tradeInfo))
                {
                    if (tradeInfo.ProcessInfo.Status == "赎回" && tradeInfo.ProcessInfo.RedemptionEntrustIsSuccess)
                    {
                        MessageBox.Error("当前投入成分券的母委托赎回委托成功，无法委托。", "温馨提示");
                        return;
                    }
                }
            }

            PTradeTrading(tradeNo, "投入成分券", false);
        }

        /// <summary>
        /// 投入底层证券
        /// </summary>
        private void InvestUnderlyingSecurities()
        {
            if (string.IsNullOrEmpty(SelectedETFCodeInfo.FundCode))
            {
                MessageBox.Error("请先选中一个ETF申赎产品。", "温馨提示");
                return;
            }
            // An ETF with no component configuration has nothing to allocate, so the command stops
            // before the running-process checks.
            if (ETFComponentCodesDictionary.Count == 0)
            {
                MessageBox.Error("当前ETF申赎产品无组合证券配置，无法委托。", "温馨提示");
                return;
            }
            if (AutoRedeemButtonContent == "关闭")
            {
                MessageBox.Error("已启动自动撤单，请先关闭自动撤单。", "温馨提示");
                return;
            }
            if (BuyETFAndRedeemButtonContent == "关闭")
            {
                MessageBox.Error("已启动买ETF副赎回进程，请先关闭副赎回进程。", "温馨提示");
                return;
            }
            if (!IsTradeChannelConnected())
            {
                MessageBox.Error("当前未与YT通道建立连接，请联系您的客户经理。", "温馨提示");
                return;
            }

            // mExist becomes true once any component is both checked and has a positive
            // EntrustAmount. For example, A (checked, 0) plus B (checked, 100) gives true, while
            // only C (unchecked, 200) gives false. Quantities are not cleared in this command,
            // because they are what gets allocated.
            var mExist = false;

            var codeKeys = ETFComponentCodesDictionary.Keys.ToArray();
            for (var index = 0; index < codeKeys.Length; index++)
            {
                var key = codeKeys[index];
                var item = ETFComponentCodesDictionary[key];

                if (!mExist)
                {
                    if (item.IsChecked && item.EntrustAmount > 0)
                    {
                        mExist = true;
                    }
                }
            }

            if (!mExist)
            {
                MessageBox.Error("当前申购列表内没有证券可分配，无法委托。", "温馨提示");
                return;
            }

            if (MessageBox.Confirm("您确定要投入底层证券吗？", "询问") != MessageBoxResult.Yes)
            {
                return;
            }

            var tradeNo = string.Empty;

            if (IsNewTrade)
            {
                tradeNo = TradeTypeSelected.TradeNoKey;
            }
            else
            {
                tradeNo = SelectProcessTradeNo.ToString();
            }

            PTradeTrading(tradeNo, "投入底层证券", false);
        }

        /// <summary>
        /// 启动或关闭买ETF副赎回进程
        /// </summary>
        private void ToggleBuyETFAndRedeemProcess()
        {
            if (string.IsNullOrEmpty(SelectedETFCodeInfo.FundCode))
            {
                MessageBox.Error("请先选中一个ETF申赎产品。", "温馨提示");
                return;
            }

            if (!IsTradeChannelConnected())
            {
                MessageBox.Error("当前未与YT通道建立连接，请联系您的客户经理。", "温馨提示");
                return;
            }

            // The caption decides the direction: the start caption launches the process, and "关闭"
            // stops it. Any other caption makes the call do nothing.
            if (BuyETFAndRedeemButtonContent == "启动买ETF副赎回进程")
            {
                // In the new-trade branch only the ETF quantity is checked. The auto-withdraw
                // conflict is checked only in the existing-process branch below.
                if (IsNewTrade)
                {
                    if (ETFEntrustAmount == 0)
                    {
                        MessageBox.Error("买入ETF实际委托数量为0，请先生成组分股信息。", "温馨提示");
                        return;
                    }

                    if (MessageBox.Confirm("您确定要启动买ETF副赎回进程吗？", "询问") != MessageBoxResult.Yes)
                    {
                        return;
                    }

                    var codeKeys = ETFComponentCodesDictionary.Keys.ToArray();
                    foreach (var codeKey in codeKeys)
                    {
                        ETFComponentCodesDictionary[codeKey].EntrustAmount = 0;
                    }

                    PTradeTrading(TradeTypeSelected.TradeNoKey, "买ETF副赎回", false);
                }
                else
                {
                    if (AutoRedeemButtonContent == "关闭")
                    {
                        MessageBox.Error("已启动自动撤单，请先关闭自动撤单。", "温馨提示");
                        return;
                    }
                   
                    if (MessageBox.Confirm("您确定要启动买ETF副赎回进程吗？", "询问") != MessageBoxResult.Yes)
                    {
                        return;
                    }

                    // This indexer read assumes the selected process number is present in
                    // TradeNoInfosDictionary. A missing key throws here, after the user has already confirmed.
                    var process = TradeNoInfosDictionary[SelectProcessTradeNo].ProcessInfo.Status;
                    // The process status picks the action. For "申购待投入", the caption flips to "关闭"
                    // first. The code trades at once if an ETF quantity exists; otherwise it only
                    // tags the process TradeType with the mode. Statuses not listed here change
                    // nothing, and the caption keeps its start text.
                    if (process == "申购待投入")
                    {
                        BuyETFAndRedeemButtonContent = "关闭";
                        if (this.ETFEntrustAmount > 0)
                        {
                            PTradeTrading(SelectProcessTradeNo.ToString(), "买ETF副赎回", false);
                        }
                        else
                        {
                            TradeNoInfosDictionary[SelectProcessTradeNo].ProcessInfo.TradeType = "买ETF副赎回";
                        }
                    }
                    else if (process == "申购待分配")
                    {
                        // For "申购待分配" the trade call is made unconditionally after the caption
                        // flips.
                        BuyETFAndRedeemButtonContent = "关闭";

                        PTradeTrading(SelectProcessTradeNo.ToString(), "买ETF副赎回", false);
                    }
                    else if (process == "赎回")
                    {
                        BuyETFAndRedeemButtonContent = "关闭";

                        // For "赎回", a trade is sent only while the redemption order has not
                        // succeeded. After success the process is only tagged with the mode.
                        if (!TradeNoInfosDictionary[SelectProcessTradeNo].ProcessInfo.RedemptionEntrustIsSuccess)
                        {
                            PTradeTrading(SelectProcessTradeNo.ToString(), "买ETF副赎回", false);
                        }
                        else
                        {
                            TradeNoInfosDictionary[SelectProcessTradeNo].ProcessInfo.TradeType = "买ETF副赎回";
                        }
                    }
                }
            }
            else
            {
                // Stopping only restores the start caption after confirmation; no trade call or
                // process update is made here.
                if (BuyETFAndRedeemButtonContent == "关闭")
                {
                    if (MessageBox.Confirm("您确定要关闭买ETF副赎回进程吗？", "询问") != MessageBoxResult.Yes)
                    {
                        return;
                    }
                    BuyETFAndRedeemButtonContent = "启动买ETF副赎回进程";
                }
            }
        }

        /// <summary>
        /// 启动或关闭自动撤单
        /// </summary>
        private void ToggleAutoRedeem()
        {
            if (string.IsNullOrEmpty(SelectedETFCodeInfo.FundCode))
            {
                MessageBox.Error("请先选中一个ETF申赎产品。", "温馨提示");
                return;
            }
            
            if (!IsTradeChannelConnected())
            {
                MessageBox.Error("当前未与YT通道建立连接，请联系您的客户经理。", "温馨提示");
                return;
            }

            // Same caption-as-state scheme as the buy-ETF-and-redeem toggle, with "启动自动撤单" as the
            // idle text.
            if (AutoRedeemButtonContent == "启动自动撤单")
            {
                if (IsNewTrade)
                {
                    // For a new trade, auto-withdrawal starts only when the selected trade type
                    // key equals "买入ETF赎回进程". Any other key leaves this branch without a message
                    // or a state change.
                    if (TradeTypeSelected.TradeNoKey == "买入ETF赎回进程")
                    {
                        if (ETFEntrustAmount == 0)
                        {
                            MessageBox.Error("买入ETF实际委托数量为0，请先生成组分股信息。", "温馨提示");
                            return;
                        }

                        if (MessageBox.Confirm("您确定要启动自动撤单吗？", "询问") != MessageBoxResult.Yes)
                        {
                            return;
                        }

                        var codeKeys = ETFComponentCodesDictionary.Keys.ToArray();
                        foreach (var codeKey in codeKeys)
                        {
                            ETFComponentCodesDictionary[codeKey].EntrustAmount = 0;
                        }

                        PTradeTrading(TradeTypeSelected.TradeNoKey, "自动撤单", false);
                    }
                }                
                else
                {
                    if (BuyETFAndRedeemButtonContent == "关闭")
                    {
                        MessageBox.Error("已启动买ETF副赎回进程，请先关闭副赎回进程。", "温馨提示");
                        return;
                    }

                    if (MessageBox.Confirm("您确定要启动自动撤单吗？", "询问") != MessageBoxResult.Yes)
                    {
                        return;
                    }

                    // The status checks below follow the buy-ETF-and-redeem toggle, with two more
                    // statuses: "赎回待分配" and "成功".
                    var tradeProcessInfo = TradeNoInfosDictionary[SelectProcessTradeNo].ProcessInfo;
                    if (tradeProcessInfo.Status == "申购待投入")
                    {
                        AutoRedeemButtonContent = "关闭";
                        if (this.ETFEntrustAmount > 0)
                        {
                            PTradeTrading(SelectProcessTradeNo.ToString(), "自动撤单", false);
                        }
                        else
                        {
                            TradeNoInfosDictionary[SelectProcessTradeNo].ProcessInfo.TradeType = "自动撤单";
                        }
                    }
                    else if (tradeProcessInfo.Status == "申购待分配")
                    {
                        AutoRedeemButtonContent = "关闭";

                        PTradeTrading(SelectProcessTradeNo.ToString(), "自动撤单", false);
                    }
                    else if (tradeProcessInfo.Status == "赎回")
                    {
                        AutoRedeemButtonContent = "关闭";

                        if (!TradeNoInfosDictionary[SelectProcessTradeNo].ProcessInfo.RedemptionEntrustIsSuccess)
                        {
                            PTradeTrading(SelectProcessTradeNo.ToString(), "自动撤单", false);
                        }
                        else
                        {
                            TradeNoInfosDictionary[SelectProcessTradeNo].ProcessInfo.TradeType = "自动撤单";
                        }
                    }
                    else if (tradeProcessInfo.Status == "赎回待分配")
                    {
                        // "赎回待分配" always sends the trade after the caption flips.
                        AutoRedeemButtonContent = "关闭";
                        PTradeTrading(SelectProcessTradeNo.ToString(), "自动撤单", false);
                    }
                    else if (tradeProcessInfo.Status == "成功")
                    {
                        // For "成功", the code checks whether any checked component has a positive
                        // quantity, using the same test as InvestUnderlyingSecurities. If one
                        // exists, a trade is sent. If none exists, the local withdraw timer starts
                        // instead.
                        AutoRedeemButtonContent = "关闭";

                        var mExist = false;

                        var codeKeys = ETFComponentCodesDictionary.Keys.ToArray();
                        for (var index = 0; index < codeKeys.Length; index++)
                        {
                            var key = codeKeys[index];
                            var item = ETFComponentCodesDictionary[key];

                            if (!mExist)
                            {
                                if (item.IsChecked && item.EntrustAmount > 0)
                                {
                                    mExist = true;
                                }
                            }
                        }
                        if (mExist)
                        {
                            PTradeTrading(SelectProcessTradeNo.ToString(), "自动撤单", false);
                        }
                        else
                        {
                            // The IsAutoWithdrawing guard keeps a timer that is already running
                            // from being restarted. Without it, autoWithdrawTickCount would be
                            // reset to 0 mid-run. Each fresh start begins with tick count 0 and
                            // isWithdrawTurn set to true.
                            if (!this.IsAutoWithdrawing)
                            {
                                autoWithdrawTickCount = 0;
                                isWithdrawTurn = true;

                                this.IsAutoWithdrawing = true;
                                WithdrawTimer.Start();
                            }

                            // The process is tagged with the mode whether or not the timer was
                            // already running.
                            TradeNoInfosDictionary[SelectProcessTradeNo].ProcessInfo.TradeType = "自动撤单";
                        }
                    }
                }

            }
            else
            {
                if (AutoRedeemButtonContent == "关闭")
                {
                    if (MessageBox.Confirm("您确定要关闭自动撤单吗？", "询问") != MessageBoxResult.Yes)
                    {
                        return;
                    }
                    // Stopping clears the caption, the IsAutoWithdrawing flag and the timer
                    // together, whichever path started auto-withdrawal. This is also what unblocks
                    // WithdrawSelectedEntrusts.
                    AutoRedeemButtonContent = "启动自动撤单";
                    this.IsAutoWithdrawing = false;
                    WithdrawTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Recovery applies only to an existing process; for a new trade there is no process number
        /// to recover, so the call returns at once.
        /// </summary>
        private void RecoverSelectedProcess(string sFlag)
        {
            if (IsNewTrade)
            {
                return;
            }

            RecoverSingleETFEntrust(SelectProcessTradeNo, true);
        }

        /// <summary>
        /// 撤销选中的委托
        /// </summary>
        private void WithdrawSelectedEntrusts()
        {
            // A null or empty order list returns silently, without a message or confirmation
            // prompt.
            if (EntrustNoInfos == null || EntrustNoInfos.Count == 0)
            { 
                return; 
            }

            // Manual cancel is refused while the timer-driven auto-withdrawal is active, so the
            // two cannot cancel the same orders.
            if (this.IsAutoWithdrawing)
            {
                MessageBox.Error("自动撤单进行中，请关闭自动撤单后操作。", "温馨提示");
                return;
            }
            
            if (MessageBox.Confirm("您确定要撤单吗？", "询问") != MessageBoxResult.Yes)
            {
                return;
            }

            // Only rows that are both checked and cancelable are collected. For example, three
            // checked rows with one not cancelable give a list of two.
            var modelList = new List<EntrustQryResponse>();
            for (var index = 0; index < EntrustNoInfos.Count; index++)
            {
                var tmpModel = EntrustNoInfos[index];
                if (tmpModel.IsChecked && tmpModel.CanCancel)
                {
                    modelList.Add(tmpModel);
                }
            }

            // The count comes back from EntrustHangupWithdraw. Any positive count is reported to
            // the user. Zero, including when no row qualified and an empty list was passed, shows
            // the "select a cancelable order" error instead.
            var validCount = this.EntrustHangupWithdraw(modelList);
            if (validCount > 0)
            {
                MessageBox.Info("已操作委托撤单" + validCount, "撤单");
            }
            else
            {
                MessageBox.Error("请选择可以撤单的委托。", "温馨提示");
            }
        }
    }
}
