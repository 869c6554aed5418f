/*
 * Runs the one-click commands of the ETF panel: auto redemption, buy-and-purchase, closing long or
 * short component positions and buying the component basket. Each command needs currentETFCodeInfo
 * loaded and a user confirmation, and checks button captions such as AutoPurchaseButtonContent and
 * BuyBasketAndPurchaseButtonContent before it places anything. For the plain trade keys it resets
 * the entries of ComponentInfos under keySyncAdd and calls ProcessETFOrder. For other keys it
 * reads the ETFProcessInfo.Status of the matching ETFTrendViewModels entry and then places an
 * order now, records a TradeType on that entry, or starts autoTradeTimer.
 */
using System.Linq;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// ETF套利
    /// </summary>
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        /// <summary>
        /// 自动赎回
        /// </summary>
        private void AutoRedeemETF()
        {
            // Every action needs the account's ETF list, held in currentETFCodeInfo, to be loaded first;
            // otherwise it stops with an error.
            if (currentETFCodeInfo == null)
            {
                Bribebex.WPF.Core.MessageBox.Error("账户ETF代码优先加载完成", "提示");
                return;
            }

            // The caption acts as the state: while it reads "一键申购" a press starts the flow, and
            // while it reads "一键赎回" a press stops it. Each branch below that starts a
            // status-driven flow sets the caption to "一键赎回" before returning.
            if (AutoRedeemButtonContent == "一键申购")
            {
                if (MessageBox.Confirm("是否一键卖出本账户ETF仓位", "提示") != MessageBoxResult.Yes) return;

                // Key "0" is handled without looking up ETFTrendViewModels, so it never reaches
                // the int.Parse lookups below. This path leaves AutoRedeemButtonContent unchanged.
                if (TradeNoInfo.TradeNoKey == "0")//一键卖出
                {
                    // An ETFUnit of 0 ends the command before any component is touched.
                    if (ETFUnit == 0)
                    {
                        MessageBox.Error("交易份数不能为0", "提示");
                        return;
                    }
                    lock (keySyncAdd)
                    {

                        // ToList takes a snapshot, so the loop runs over a plain List. Each item
                        // loses its entrust amounts, directions and open/close hypotheses, and
                        // gets Precision 0 and Tag "ETF净值计算" before the order call.
                        ComponentInfos.ToList().ForEach(item =>
                        {
                            item.SellEntrustAmount = 0;
                            item.BuyEntrustAmount = 0;
                            item.SellDirection = null;
                            item.BuyDirection = null;
                            item.ComponentProcessInfo.Precision = 0;
                            item.ComponentProcessInfo.Tag = "ETF净值计算";
                            item.OpenHypothesize = null;
                            item.CloseHypothesize = null;
                        });
                    }
                    // The lock is released by this point, so ProcessETFOrder runs outside
                    // keySyncAdd.
                    ProcessETFOrder(TradeNoInfo.TradeNoKey, "一键赎回", false);
                }
                else if (BuyETFAndRedeemButtonContent == "一键赎回")
                {
                    Bribebex.WPF.Core.MessageBox.Error("买入交易ETF套利交易无法执行一键赎回", "提示");
                    return;
                }
                else if (ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status== "申赎线程已打开")//申赎线程已打开
                {
                    AutoRedeemButtonContent = "一键赎回";
                    // With a positive ETFUnit the order goes out now. Otherwise only TradeType is
                    // recorded on the selected entry, and no order is placed here.
                    if (ETFUnit > 0)
                        ProcessETFOrder(TradeNoInfo.TradeNoKey, "一键赎回", false);
                    else
                        ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.TradeType = "一键赎回";
                    return;
                }
                else if (ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status == "申赎线程已停止")//申赎线程已停止
                {
                    AutoRedeemButtonContent = "一键赎回";
                    ProcessETFOrder(TradeNoInfo.TradeNoKey, "一键赎回", false);
                    return;
                }
                else if (ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status == "申购平空线程已结束")//申购平空线程已结束
                {
                    AutoRedeemButtonContent = "一键赎回";
                    // If RedemptionEntrustIsSuccess is set, only TradeType is recorded on the
                    // entry. Otherwise ProcessETFOrder is called at once.
                    if (ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.RedemptionEntrustIsSuccess)
                        ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.TradeType = "一键赎回";
                    else
                        ProcessETFOrder(TradeNoInfo.TradeNoKey, "一键赎回", false);
                    return;
                }
                else if (ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status == "申购线程已结束")//申购线程已结束
                {
                    AutoRedeemButtonContent = "一键赎回";
                    ProcessETFOrder(TradeNoInfo.TradeNoKey, "一键赎回", false);
                    return;
                }
                else if (ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status == "折价卖出申赎线程线程已结束")//折价卖出申赎线程线程已结束
                {
                    AutoRedeemButtonContent = "一键赎回";
                    // While keySyncAdd is held, the components of the finished trade are reset and
                    // rebuilt into ComponentInfos, so no other holder of that lock sees a
                    // half-reset list.
                    lock (keySyncAdd)
                    {
                        var componentList = ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ComponentDictionary.Values.ToList();
                        componentList.ForEach(item =>
                        {
                            item.SellEntrustAmount = 0;
                            item.BuyEntrustAmount = 0;
                            item.SellDirection = null;
                            item.BuyDirection = null;
                            item.ComponentProcessInfo.Precision = 0;
                            item.ComponentProcessInfo.Tag = "ETF净值计算";
                            item.OpenHypothesize = null;
                            item.CloseHypothesize = null;
                        });
                        // ComponentInfos is replaced by a new collection built from the selected
                        // entry's ComponentDictionary in SortComponentInfos order, rather than
                        // being edited in place as on the key "0" path.
                        ComponentInfos = SortComponentInfos(componentList).GoObservableCollection();
                    }

                    // If any component has status "成交结束", the order is placed at once. Only when
                    // none has does the timer path run.
                    if (ComponentInfos.Any(item => item.ComponentProcessInfo.Status == "成交结束"))
                        ProcessETFOrder(TradeNoInfo.TradeNoKey, "一键赎回", false);
                    else
                    {
                        // The isAutoWithdrawing guard keeps autoTradeTimer from being started twice
                        // and keeps its counter from being reset while a withdraw loop is running.
                        if (!isAutoWithdrawing)
                        {
                            // The timer starts with a zero tick count and isWithdrawTurn set to
                            // true.
                            autoWithdrawTickCount = 0;
                            isWithdrawTurn = true;
                            isAutoWithdrawing = true;
                            autoTradeTimer.Start();
                        }

                        // TradeType is recorded whether or not the timer was just started.
                        ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.TradeType = "一键赎回";
                    }
                    return;
                }
            }
            else if (AutoRedeemButtonContent == "一键赎回")
            {
                // Stopping clears isAutoWithdrawing along with the timer, so the next start resets
                // the tick count again. No order is cancelled by this method.
                if (MessageBox.Confirm("是否停止一键卖出本账户ETF仓位", "提示") != MessageBoxResult.Yes) return;

                AutoRedeemButtonContent = "一键申购";
                isAutoWithdrawing = false;
                autoTradeTimer.Stop();
            }
            
        }


        /// <summary>
        /// 一键买入
        /// </summary>
        private void BuyBasketAndPurchase()
        {
            if (currentETFCodeInfo == null)
            {
                Bribebex.WPF.Core.MessageBox.Error("账户ETF代码优先加载完成", "提示");
                return;
            }
            // Same caption-as-state pattern as AutoRedeemETF, with
            // BuyBasketAndPurchaseButtonContent switching between "一键买入" and "一键赎回".
            if (BuyBasketAndPurchaseButtonContent == "一键买入")
            {
                if (MessageBox.Confirm("是否一键买入本账户1322%仓位", "提示") != MessageBoxResult.Yes) return;

                // Keys "0" and "1" go straight to ProcessETFOrder with "一键申购", and the caption is
                // not changed on this path.
                if (TradeNoInfo.TradeNoKey == "0" || TradeNoInfo.TradeNoKey == "1")//一键买入
                {
                    lock (keySyncAdd)
                    {
                        // The check and the reset share one keySyncAdd section, so at least one
                        // component with TradeNum above 0 is required. Returning inside the lock
                        // releases it.
                        if (!ComponentInfos.Any(item => item.TradeNum > 0))
                        {
                            MessageBox.Error("一键买入交易份数不能为0", "提示");
                            return;
                        }
                        ComponentInfos.ToList().ForEach(item =>
                        {
                            item.SellEntrustAmount = 0;
                            item.BuyEntrustAmount = 0;
                            item.SellDirection = null;
                            item.BuyDirection = null;
                            item.ComponentProcessInfo.Precision = 0;
                            item.ComponentProcessInfo.Tag = "ETF净值计算";
                            item.OpenHypothesize = null;
                            item.CloseHypothesize = null;
                        });
                    }
                    ProcessETFOrder(TradeNoInfo.TradeNoKey, "一键申购", false);
                }

                else if (AutoPurchaseButtonContent == "一键赎回")
                {
                    Bribebex.WPF.Core.MessageBox.Error("卖出交易ETF申购套利交易无法执行一键申购", "提示");
                    return;
                }
                else if (ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status == "申购线程已结束")//申购线程已结束
                {
                    // Mirrors the "折价卖出申赎线程线程已结束" branch of AutoRedeemETF, using trade type "一键申购"
                    // and this method's caption.
                    BuyBasketAndPurchaseButtonContent = "一键赎回";
                    lock (keySyncAdd)
                    {
                        var componentList = ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ComponentDictionary.Values.ToList();
                        componentList.ForEach(item =>
                        {
                            item.SellEntrustAmount = 0;
                            item.BuyEntrustAmount = 0;
                            item.SellDirection = null;
                            item.BuyDirection = null;
                            item.ComponentProcessInfo.Precision = 0;
                            item.ComponentProcessInfo.Tag = "ETF净值计算";
                            item.OpenHypothesize = null;
                            item.CloseHypothesize = null;
                        });
                        ComponentInfos = SortComponentInfos(componentList).GoObservableCollection();
                    }

                    if (ComponentInfos.Any(item => item.ComponentProcessInfo.Status == "成交结束"))
                        ProcessETFOrder(TradeNoInfo.TradeNoKey, "一键申购", false);
                    else
                    {
                        if (!isAutoWithdrawing)
                        {
                            autoWithdrawTickCount = 0;
                            isWithdrawTurn = true;
                            isAutoWithdrawing = true;
                            autoTradeTimer.Start();
                        }

                        // TradeType "一键申购" is set on the selected entry whether or not the timer
                        // was already running.
                        ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.TradeType = "一键申购";
                    }
                    return;
                }
                else if (ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status == "申赎线程已停止")//申赎线程已停止
                {
                    BuyBasketAndPurchaseButtonContent = "一键赎回";
                    ProcessETFOrder(TradeNoInfo.TradeNoKey, "一键申购", false);
                    return;
                }
                else if (ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status == "赎回平空线程已结束")//赎回平空线程已结束
                {
                    BuyBasketAndPurchaseButtonContent = "一键赎回";
                    // Same rule as in AutoRedeemETF: a set RedemptionEntrustIsSuccess only records
                    // TradeType, and otherwise the order is placed now.
                    if(ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.RedemptionEntrustIsSuccess)
                        ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.TradeType = "一键申购";
                    else
                        ProcessETFOrder(TradeNoInfo.TradeNoKey, "一键申购", false);
                    return;
                }
            }
            else if (BuyBasketAndPurchaseButtonContent == "一键赎回")
            {
                // Stopping reverts the caption to "一键买入" and halts autoTradeTimer; orders already
                // placed are left as they are.
                if (MessageBox.Confirm("是否停止一键买入本账户ETF仓位", "提示") != MessageBoxResult.Yes) return;

                BuyBasketAndPurchaseButtonContent = "一键买入";
                isAutoWithdrawing = false;
                autoTradeTimer.Stop();
            }
        }

        /// <summary>
        /// 一键平成份股多头仓
        /// </summary>
        private void OneClickLiquidationLongs()
        {
            if (currentETFCodeInfo == null)
            {
                Bribebex.WPF.Core.MessageBox.Error("账户ETF代码优先加载完成", "提示");
                return;
            }

            // Confirmation comes before the caption check, so the user is asked even when the
            // command is then refused.
            if (MessageBox.Confirm("是否一键多单卖出本账户仓位", "提示") != MessageBoxResult.Yes) return;
            // Only AutoPurchaseButtonContent is consulted here. BuyBasketAndPurchaseButtonContent
            // plays no part in this command.
            if (AutoPurchaseButtonContent == "一键赎回")
            {
                Bribebex.WPF.Core.MessageBox.Error("卖出交易ETF申购套利交易无法执行一键卖出", "提示");
                return;
            }
            if (ETFUnit == 0)
            {
                MessageBox.Error("交易份数不能为0", "提示");
                return;
            }
            lock (keySyncAdd)
            {
                // Same reset as on the key "0" path of AutoRedeemETF, applied before the "一键平多单"
                // order.
                ComponentInfos.ToList().ForEach(item =>
                {
                    item.SellEntrustAmount = 0;
                    item.BuyEntrustAmount = 0;
                    item.SellDirection = null;
                    item.BuyDirection = null;
                    item.ComponentProcessInfo.Precision = 0;
                    item.ComponentProcessInfo.Tag = "ETF净值计算";
                    item.OpenHypothesize = null;
                    item.CloseHypothesize = null;
                });
            }

            // Uses whichever TradeNoInfo.TradeNoKey is selected, with no ETFProcessInfo.Status
            // lookup.
            ProcessETFOrder(TradeNoInfo.TradeNoKey, "一键平多单", false);
        }

        /// <summary>
        /// 一键买入成份股篮子
        /// </summary>
        private void OneClickBuyBasket()
        {
            if (currentETFCodeInfo == null)
            {
                Bribebex.WPF.Core.MessageBox.Error("账户ETF代码优先加载完成", "提示");
                return;
            }

            if (MessageBox.Confirm("是否一键买入本账户成份股篮子", "提示") != MessageBoxResult.Yes) return;

            // An empty ComponentInfos is refused before the caption checks. Both lock sections
            // return inside the lock, which releases it.
            lock (keySyncAdd)
            {
                if (ComponentInfos.Count == 0)
                {
                    Bribebex.WPF.Core.MessageBox.Error("成份股列表为空", "提示");
                    return;
                }
            }

            if (AutoPurchaseButtonContent == "一键赎回")
            {
                Bribebex.WPF.Core.MessageBox.Error("卖出交易ETF申购套利交易无法执行一键买篮", "提示");
                return;
            }

            if (BuyBasketAndPurchaseButtonContent == "一键赎回")
            {
                Bribebex.WPF.Core.MessageBox.Error("买入交易ETF赎回套利交易无法执行一键买篮", "提示");
                return;
            }

            lock (keySyncAdd)
            {
                // At least one component must have TradeNum above 0. ETFUnit is not checked by
                // this command.
                if (!ComponentInfos.Any(item => item.TradeNum > 0))
                {
                    MessageBox.Error("一键买入交易份数不能为0", "提示");
                    return;
                }
            }

            // The basket order is sent with the components as they stand, without the reset used
            // by the other commands.
            ProcessETFOrder(TradeNoInfo.TradeNoKey, "一键买篮", false);
        }

        /// <summary>
        /// 一键平仓成份股空头仓
        /// </summary>
        private void OneClickLiquidationEmpty()
        {
            if (currentETFCodeInfo == null)
            {
                Bribebex.WPF.Core.MessageBox.Error("账户ETF代码优先加载完成", "提示");
                return;
            }

            // Only the two caption guards apply before the "一键平空单" order. There is no ETFUnit,
            // TradeNum or empty-list check and no component reset.
            if (MessageBox.Confirm("是否一键平仓卖出本账户成份股", "提示") != MessageBoxResult.Yes) return;

            if (AutoPurchaseButtonContent == "一键赎回")
            {
                Bribebex.WPF.Core.MessageBox.Error("卖出交易ETF申购套利交易无法执行一键成份股平空", "提示");
                return;
            }

            if (BuyBasketAndPurchaseButtonContent == "一键赎回")
            {
                Bribebex.WPF.Core.MessageBox.Error("买入交易ETF赎回套利交易无法执行一键成份股平空", "提示");
                return;
            }

            ProcessETFOrder(TradeNoInfo.TradeNoKey, "一键平空单", false);
        }
    }
}
