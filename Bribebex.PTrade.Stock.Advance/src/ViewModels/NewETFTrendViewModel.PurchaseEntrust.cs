/*
 * Turns the user's ETF basket trading commands into strategy trades: buy the component basket and
 * then purchase or redeem, redeem, sell the basket only, and switch the two automatic modes on and
 * off. Each command checks its preconditions in order, shows an error and stops at the first one
 * that fails, and asks for confirmation before acting. It then picks a trade key and calls
 * PTradeTrading with an action label. The button content strings AutoPurchaseButtonContent and
 * BuyBasketAndPurchaseButtonContent double as shared state telling whether an automatic mode is
 * running. Both toggles start and stop the same WithdrawTimer together with IsAutoWithdrawing.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 新的ETF交易视图模型
    /// </summary>
    public partial class NewETFTrendViewModel :NewETFTrendSingleEntrustModel
    {
        /// <summary>
        /// 买篮子成分证券并申赎ETF
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void BuyBasketOfComponentAndPurchaseEntrustETF()
        {
            // An ETF must be selected. An empty FundCode aborts before any trade state is read.
            if ( string.IsNullOrEmpty(SelectedETFCodeInfo.FundCode))
            {
                MessageBox.Error("请选择一个ETF", "友情提醒");
                return;
            }

            // ETFComponentCodesDictionary is empty until the components have been queried. With no
            // components, the scan below could never find an amount to trade.
            if(this.ETFComponentCodesDictionary.Count==0)
            {
                MessageBox.Error("请查询ETF代码成分证券！", "友情提醒");
                return;
            }

            // The action is refused whenever either automatic mode shows "自动申赎中", so a manual
            // order is never sent alongside a running automatic one.
            if(this.AutoPurchaseButtonContent=="自动申赎中")
            {
                MessageBox.Error("请先启动自动申赎功能！", "友情提醒");
                return;
            }

            if (this.BuyBasketAndPurchaseButtonContent == "自动申赎中")
            {
                MessageBox.Error("请先启动相关的自动申赎功能！", "友情提醒");
                return;
            }

            // The connection is checked after the cheaper UI-state checks and before any
            // confirmation, so the user is never asked to confirm an order that cannot be sent.
            if (!IsTradeChannelConnected())
            {
                MessageBox.Error("交易窗口当前不可用！", "友情提醒");
                return;
            }

            bool haveEntrust = false;
            // The keys are copied into an array so they can be walked by index. The loop stops at
            // the first component that is checked and has EntrustAmount > 0. For example, with A
            // checked at 0 and B checked at 100, haveEntrust becomes true at B. Unchecked
            // components never count, whatever their amount.
            var keys = ETFComponentCodesDictionary.Keys.ToArray();
            string tradeNoKey;
            for (int j = 0; j < keys.Length; j++)
            {
                ETFTrendComponentCodeInfo componentInfo = ETFComponentCodesDictionary[keys[j]];
                if (componentInfo.IsChecked && componentInfo.EntrustAmount > 0)
                {
                    haveEntrust = true;
                    break;
                }
            }

            if (!haveEntrust)
            {
                MessageBox.Error("没有可下载的成分股证券小于1股！", "友情提醒");
                return;
            }                              

            //确认框
            if (MessageBox.Confirm("你确认需要买篮子成分证券并申赎ETF吗?","安全提示?") != MessageBoxResult.Yes)
            {                   
                return;
            }

            // A new trade is keyed by the selected trade type's TradeNoKey. An existing process is
            // keyed by SelectProcessTradeNo as a string. Both forms are passed to PTradeTrading.
            if (IsNewTrade)
            {
                tradeNoKey = this.TradeTypeSelected.TradeNoKey;
            }
            else
            {
                tradeNoKey = SelectProcessTradeNo.ToString();
            }            

            //策略交易
            PTradeTrading(tradeNoKey, "买篮子并申赎", false);
        }

        //自动申赎
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AutoPurchaseEntrustETF()
        {
            // Unlike the basket purchase, this command does not require components with an amount,
            // because it goes straight to the redemption action "赎回ETF".
            if (string.IsNullOrEmpty(SelectedETFCodeInfo.FundCode))
            {
                MessageBox.Error("请选择一个ETF", "友情提醒");
                return;
            }

            if (this.AutoPurchaseButtonContent == "自动申赎中")
            {
                MessageBox.Error("请先启动自动申赎功能！", "友情提醒");
                return;
            }

            if (this.BuyBasketAndPurchaseButtonContent == "自动申赎中")
            {
                MessageBox.Error("请先启动相关的自动申赎功能！", "友情提醒");
                return;
            }

            if (!IsTradeChannelConnected())
            {
                MessageBox.Error("交易窗口当前不可用！", "友情提醒");
                return;
            }           

            //确认框
            if (MessageBox.Confirm("你确认需要自动申赎ETF吗?","安全提示?") != MessageBoxResult.Yes)
            {                
                return;
            }

            string tradeNoKey = string.Empty;
            if (IsNewTrade)
            {
                tradeNoKey = this.TradeTypeSelected.TradeNoKey;
            }
            else
            {
                // For an existing process the key is set first. The method can still return below
                // if the process has already finished its redemption.
                tradeNoKey = SelectProcessTradeNo.ToString();

                ETFTrendTradeInfo etfTradeInfo;
                // TryGetValue is used here, so a process number missing from
                // TradeNoInfosDictionary skips the completed-redemption check instead of throwing.
                if (this.TradeNoInfosDictionary.TryGetValue(SelectProcessTradeNo, out etfTradeInfo))
                {
                    // Both conditions must hold. A process whose status is "赎回ETF中" but whose
                    // redemption order has not succeeded is still allowed to continue.
                    if (etfTradeInfo.ProcessInfo.Status == "赎回ETF中" && etfTradeInfo.ProcessInfo.RedemptionEntrustIsSuccess)
                    {
                        MessageBox.Error("已完成卖篮子成分证券并赎回ETF交易！", "友情提醒");
                        return;
                    }
                }                                                   
            }
       
            //策略交易
            PTradeTrading(tradeNoKey, "赎回ETF", false);
        }     

        //只卖篮子，不赎回ETF
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SellETFComponents()
        {
            if (string.IsNullOrEmpty(this.SelectedETFCodeInfo.FundCode))
            {
                MessageBox.Error("请选择一个ETF", "友情提醒");
                return;
            }

            // This command only checks AutoPurchaseButtonContent; it does not consult
            // BuyBasketAndPurchaseButtonContent.
            if (this.AutoPurchaseButtonContent == "自动申赎中")
            {
                MessageBox.Error("请先启动自动申赎功能！", "友情提醒");
                return;
            }

            if (!IsTradeChannelConnected())
            {
                MessageBox.Error("交易窗口当前不可用！", "友情提醒");
                return;
            }

            // ETFEntrustAmount of zero is treated as "components not yet queried", and the sell is
            // blocked.
            if(this.ETFEntrustAmount==0)
            {
                MessageBox.Error("请先查询ETF成分股！", "友情提醒");
                return;
            }

            //确认框
            if (MessageBox.Confirm("你确认只卖篮子成分证券吗?", "安全提示?") != MessageBoxResult.Yes)
            {
                return;
            }

            // Every component's EntrustAmount is set to zero before the hand-off, whether checked
            // or not. As a result, no component carries a buy quantity into PTradeTrading when it
            // runs with the sell-only label "砸盘".
            var keys = this.ETFComponentCodesDictionary.Keys.ToArray();

            for (int k = 0; k < keys.Length; k++)
            {
                this.ETFComponentCodesDictionary[keys[k]].EntrustAmount = 0;
            }


            string tradeNoKey;
            if (IsNewTrade)
            {
                tradeNoKey = this.TradeTypeSelected.TradeNoKey;
            }
            else
            {
                tradeNoKey = SelectProcessTradeNo.ToString();
            }
         
            //策略交易
            PTradeTrading(tradeNoKey, "砸盘", false);
        }  
              
        //买篮子并自动申赎
        [MethodImpl(MethodImplOptions.NoInlining)]
        void BuyBasketAndAutoPurchaseEntrustETF()
        {
            // This method is a toggle: the current BuyBasketAndPurchaseButtonContent decides
            // whether it starts the buy-and-purchase mode or stops it. Any other button text does
            // nothing after the two checks below.
            if (string.IsNullOrEmpty(this.SelectedETFCodeInfo.FundCode))
            {
                MessageBox.Error("请先选择具体的ETF", "友情提醒");
                return;
            }

            if (!IsTradeChannelConnected())
            {
                MessageBox.Error("交易窗口当前不可用！", "友情提醒");
                return;
            }


            //开始买篮子中
            if (this.BuyBasketAndPurchaseButtonContent=="买篮子并申赎")
            {
                // A new trade needs at least one checked component with a positive amount. It is
                // dispatched once, under the selected trade type's key, and the method returns
                // without changing the button text.
                if (this.IsNewTrade)
                {
                    bool haveEntrust = false;
                    var keys = ETFComponentCodesDictionary.Keys.ToArray();
                    for (int j = 0; j < keys.Length; j++)
                    {
                        ETFTrendComponentCodeInfo componentInfo = ETFComponentCodesDictionary[keys[j]];
                        if (componentInfo.IsChecked && componentInfo.EntrustAmount > 0)
                        {
                            haveEntrust = true;
                            break;
                        }
                    }

                    if(!haveEntrust)
                    {
                        MessageBox.Error("没有可下载的成分股证券小于1股！", "友情提醒");
                        return;
                    }

                    //确认框
                    if (MessageBox.Confirm("你确认需要启动买入ETF？","安全提示?") != MessageBoxResult.Yes)
                    {
                        return;
                    }

                    PTradeTrading(this.TradeTypeSelected.TradeNoKey, "买篮子并申赎", false);

                    return;
                }
                else
                {
                    // An existing process cannot start this mode while the separate automatic
                    // redemption mode is running.
                    if(this.AutoPurchaseButtonContent == "自动申赎中")
                    {
                        MessageBox.Error("请先启动相关联的自动申赎功能！", "友情提醒");
                        return;
                    }

                    //确认框
                    if (MessageBox.Confirm("你确认需要启动买入ETF？", "安全提示?") != MessageBoxResult.Yes)
                    {
                        return;
                    }

                    // The indexer throws if SelectProcessTradeNo is absent; an existing trade is
                    // expected to be in TradeNoInfosDictionary here.
                    var process = this.TradeNoInfosDictionary[SelectProcessTradeNo].ProcessInfo;

                    //买篮子中
                    if (process.Status == "买篮子中")
                    {
                        // The button switches to the running text before the amount scan. So in
                        // this branch the mode counts as running even when no order is sent and
                        // only the withdraw timer is started.
                        this.BuyBasketAndPurchaseButtonContent = "自动申赎中";

                        bool haveEntrust = false;

                        var keys = ETFComponentCodesDictionary.Keys.ToArray();
                        for (int j = 0; j < keys.Length; j++)
                        {
                            ETFTrendComponentCodeInfo componentInfo = ETFComponentCodesDictionary[keys[j]];
                            if (componentInfo.IsChecked && componentInfo.EntrustAmount > 0)
                            {
                                haveEntrust = true;
                                break;
                            }
                        }

                        if(haveEntrust)
                        {
                            //策略交易
                            PTradeTrading(SelectProcessTradeNo.ToString(), "买篮子并申赎", false);
                        }
                        else
                        {
                            // With nothing left to buy, the withdraw cycle is started instead.
                            // autoWithdrawTickCount and isWithdrawTurn are reset only when it is
                            // not already running, so an active cycle keeps its counters.
                            if(!this.IsAutoWithdrawing)
                            {
                                this.autoWithdrawTickCount = 0;
                                this.isWithdrawTurn = true;
                                this.IsAutoWithdrawing = true;
                                this.WithdrawTimer.Start();
                            }

                            // Only the process's TradeType is recorded here; no order is placed on
                            // this path.
                            this.TradeNoInfosDictionary[SelectProcessTradeNo].ProcessInfo.TradeType = "买篮子并申赎";
                        }


                    }
                    //卖篮子中
                    else if (process.Status == "卖篮子中")
                    {
                        // A process that is selling its basket is always handed to PTradeTrading
                        // with the buy-and-purchase label; there is no amount check here.
                        this.BuyBasketAndPurchaseButtonContent = "自动申赎中";

                        //策略交易
                        PTradeTrading(SelectProcessTradeNo.ToString(), "买篮子并申赎", false);
                    }
                    //赎回ETF中
                    else if (process.Status == "赎回ETF中")
                    {
                        this.BuyBasketAndPurchaseButtonContent = "自动申赎中";

                        // If the redemption order has not yet succeeded, the process is continued
                        // through PTradeTrading. Otherwise only TradeType is updated. A status
                        // outside the three handled ones leaves the button and process unchanged.
                        if(this.TradeNoInfosDictionary[SelectProcessTradeNo].ProcessInfo.RedemptionEntrustIsSuccess==false)
                        {
                            //就申赎任务继续
                            //策略交易
                            PTradeTrading(SelectProcessTradeNo.ToString(), "买篮子并申赎", false);
                        }
                        else
                        {
                            this.TradeNoInfosDictionary[SelectProcessTradeNo].ProcessInfo.TradeType = "买篮子并申赎";
                        }
                    }
                }              
     
            }
            //正在买篮子 并自动申赎中
            else if(this.BuyBasketAndPurchaseButtonContent=="自动申赎中")
            {
                // Stopping resets only this button's text. WithdrawTimer and IsAutoWithdrawing are
                // shared with AutoPurchase, so stopping here also halts a withdraw cycle that the
                // other mode started.
                if (MessageBox.Confirm("你确认需要停止买入ETF吗?", "安全提示?") != MessageBoxResult.Yes)
                {
                    return;
                }

                this.BuyBasketAndPurchaseButtonContent = "买篮子并申赎";

                this.IsAutoWithdrawing = false;
                this.WithdrawTimer.Stop();
            }
        }

        //启动关闭自动申赎
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AutoPurchase()
        {
            if (string.IsNullOrEmpty(this.SelectedETFCodeInfo.FundCode))
            {
                MessageBox.Error("请先选择具体的ETF", "友情提醒");
                return;
            }

            if (!IsTradeChannelConnected())
            {
                MessageBox.Error("交易窗口当前不可用！", "友情提醒");
                return;
            }

            // A toggle like BuyBasketAndAutoPurchaseEntrustETF. "自动申赎" starts the mode, "自动申赎中"
            // stops it, and any other text does nothing.
            if (AutoPurchaseButtonContent == "自动申赎")
            {
                if(this.IsNewTrade)
                {
                    // For a new trade, the mode starts only when the selected trade type's key is
                    // "自动申赎". Any other key falls through and the method ends silently, with no
                    // message and no trade.
                    if (this.TradeTypeSelected.TradeNoKey == "自动申赎")
                    {
                        bool haveEntrust = false;
                        var keys = ETFComponentCodesDictionary.Keys.ToArray();
                        for (int j = 0; j < keys.Length; j++)
                        {
                            ETFTrendComponentCodeInfo componentInfo = ETFComponentCodesDictionary[keys[j]];
                            if (componentInfo.IsChecked && componentInfo.EntrustAmount > 0)
                            {
                                haveEntrust = true;
                                break;
                            }
                        }

                        if (!haveEntrust)
                        {
                            MessageBox.Error("没有可下载的成分股证券小于1股！", "友情提醒");
                            return;
                        }

                        //确认框
                        if (MessageBox.Confirm("你确认需要自动申赎ETF吗？", "安全提示?") != MessageBoxResult.Yes)
                        {
                            return;
                        }

                        // The new-trade start dispatches once and returns;
                        // AutoPurchaseButtonContent is left unchanged on this path.
                        PTradeTrading(this.TradeTypeSelected.TradeNoKey, "赎回ETF", false);

                        return;
                    }
                }
                else
                {
                    // Starting on an existing process is refused while the buy-and-purchase mode
                    // is running, so the two modes are never both switched on by these commands.
                    if (this.BuyBasketAndPurchaseButtonContent == "自动申赎中")
                    {
                        MessageBox.Error("请先关闭相关联的其他申赎功能！", "友情提醒");
                        return;
                    }

                    //确认框
                    if (MessageBox.Confirm("你确认需要自动申赎ETF吗？", "安全提示?") != MessageBoxResult.Yes)
                    {
                        return;
                    }

                    // As in the buy path, the process must exist in TradeNoInfosDictionary or the indexer
                    // throws.
                    var process = this.TradeNoInfosDictionary[SelectProcessTradeNo].ProcessInfo;

                    //买篮子中
                    if (process.Status == "买篮子中")
                    {
                        // As in the buy path, the running text is set before deciding between
                        // dispatching and starting the withdraw cycle.
                        this.AutoPurchaseButtonContent = "自动申赎中";

                        bool haveEntrust = false;

                        var keys = ETFComponentCodesDictionary.Keys.ToArray();
                        for (int j = 0; j < keys.Length; j++)
                        {
                            ETFTrendComponentCodeInfo componentInfo = ETFComponentCodesDictionary[keys[j]];
                            if (componentInfo.IsChecked && componentInfo.EntrustAmount > 0)
                            {
                                haveEntrust = true;
                                break;
                            }
                        }

                        if (haveEntrust)
                        {
                            //策略交易
                            PTradeTrading(SelectProcessTradeNo.ToString(), "赎回ETF", false);
                        }
                        else
                        {
                            // The withdraw counters are reset and the shared timer is started only
                            // if no cycle is already running.
                            if (this.IsAutoWithdrawing == false)
                            {
                                this.autoWithdrawTickCount = 0;
                                this.isWithdrawTurn = true;
                                this.IsAutoWithdrawing = true;

                                this.WithdrawTimer.Start();
                            }

                            this.TradeNoInfosDictionary[SelectProcessTradeNo].ProcessInfo.TradeType = "赎回ETF";
                        }
                    }
                    //卖篮子中
                    else if (process.Status == "卖篮子中")
                    {
                        this.AutoPurchaseButtonContent = "自动申赎中";

                        //策略交易                                               
                        PTradeTrading(SelectProcessTradeNo.ToString(), "赎回ETF", false);
                    }
                    //赎回ETF中
                    else if (process.Status == "赎回ETF中")
                    {
                        this.AutoPurchaseButtonContent = "自动申赎中";

                        if(false==this.TradeNoInfosDictionary[SelectProcessTradeNo].ProcessInfo.RedemptionEntrustIsSuccess)
                        {
                            //策略交易                                               
                            PTradeTrading(SelectProcessTradeNo.ToString(), "赎回ETF", false);
                        }
                        else
                        {
                            // The redemption already succeeded, so only the TradeType is recorded
                            // and no further order is sent.
                            process.TradeType = "赎回ETF";
                        }                                             
                    }
                    //自动申赎中
                    else if (process.Status == "自动申赎中")
                    {
                        // A process already in the "自动申赎中" status is re-dispatched unconditionally
                        // with the redemption label.
                        this.AutoPurchaseButtonContent = "自动申赎中";

                        //策略交易                                               
                        PTradeTrading(SelectProcessTradeNo.ToString(), "赎回ETF", false);
                    }
                    else if (process.Status == "备选循环中")
                    {
                        this.AutoPurchaseButtonContent = "自动申赎中";

                        // In the "备选循环中" status, a positive ETFEntrustAmount sends a redemption
                        // through PTradeTrading. Zero or less only records TradeType. Statuses not
                        // listed in this chain leave the button unchanged.
                        if (this.ETFEntrustAmount > 0)
                        {
                            //策略交易                                               
                            PTradeTrading(SelectProcessTradeNo.ToString(), "赎回ETF", false);
                        }
                        else
                        {
                            process.TradeType = "赎回ETF";
                        }
                    }
                }                       
            }
            else if (AutoPurchaseButtonContent == "自动申赎中")
            {
                // After confirmation, the button text is reset and the shared withdraw cycle is
                // stopped. Any process TradeType set while starting is left as it was.
                if (MessageBox.Confirm("你确认需要停止自动赎回ETF吗?", "安全提示?") != MessageBoxResult.Yes)
                {
                    return;
                }

                AutoPurchaseButtonContent = "自动申赎";

                this.IsAutoWithdrawing = false;
                this.WithdrawTimer.Stop();
            }
        }      
    }
}
