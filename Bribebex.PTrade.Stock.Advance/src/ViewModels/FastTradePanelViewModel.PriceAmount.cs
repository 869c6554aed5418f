/*
 * Buy and sell helpers for a quick-order panel, where a side code of '1' selects the buy fields
 * and any other value selects the sell fields. They flag edited sides, show the collected error
 * list, and start initialisation in the background. They derive each side's default price from a
 * market snapshot, its default quantity from settings and available amount, and its quantity step,
 * unit, price step, price precision and order amount. Before an order is sent, Exec chains the
 * checks for a loaded product, the price and the quantity, stopping at the first that fails.
 */
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.Core;
using QUABERIX.Common.Models;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 快速下单
    /// </summary>
    public partial class FastTradePanelViewModel : ToolPlugin
    {
        /// <summary>
        /// 修改委托备份标识
        /// </summary>
        /// <param name="entrustBs"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ChangeHoldFlag(char entrustBs)
        {
            // Only sets a flag and never clears it, so a side stays marked as changed until other
            // code resets it.
            if (entrustBs == '1')
                IsBuyChanged = true;
            else
                IsSellChanged = true;
        }

        /// <summary>
        /// 委托数量变化时修改备份标识
        /// </summary>
        /// <param name="entrustBs"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ChangeEntrustAmount(char entrustBs)
        {
            if (entrustBs == '1')
            {
                if (!IsBuyChanged)
                {
                    // Compares the current quantity with the remembered _lastAmountBuy, so an edit
                    // that restores the old value leaves the flag unset.
                    if (_lastAmountBuy != EntrustAmountBuy)
                        IsBuyChanged = true;
                }
            }
            else
            {
                if (!IsSellChanged)
                {
                    if (_lastAmountSell != EntrustAmountSell)
                        IsSellChanged = true;
                }
            }
        }

        /// <summary>
        /// 显示错误信息列表
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowErrorList()
        {
            StringBuilder builder = new StringBuilder();
            // The lock covers only the reading of ErrorMsgs, so the message box is shown outside
            // it and cannot block other threads that take _displayErrorLock.
            lock (_displayErrorLock)
            {
                for (int i = 0; i < ErrorMsgs.Count; i++)
                {
                    //错误提示信息逐条返回
                    string error = string.Format("{0}.{1}", i + 1, ErrorMsgs[i]);
                    // Each error is numbered from 1, so errors "a" and "b" become the lines "1.a"
                    // and "2.b".
                    builder.AppendLine(error);
                }
            }
            // With no errors the builder stays empty and no box is shown.
            if (!string.IsNullOrEmpty(builder.ToString()))
                MessageBox.Error(builder.ToString(), "错误信息");
        }

        /// <summary>
        /// 初始化
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Initialize()
        {
            // The tip and IsReady are set before the background work starts, so the panel shows as
            // not ready from the moment this returns.
            InitTip = "正在初始化……";
            IsReady = false;

            // InitApp runs on the thread pool and is not awaited, so Initialize returns before
            // initialisation finishes.
            Task.Run(new Func<Task>(InitApp));
        }

        /// <summary>
        /// 更新买入委托金额
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateBalanceBuy()
        {
            UpdateEntrustBalance('1');
        }

        /// <summary>
        /// 更新卖出委托金额
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateBalanceSell()
        {
            // Same call as RefreshBalanceSell; both recompute the sell amount from the current
            // quantity and price.
            UpdateEntrustBalance('2');
        }

        /// <summary>
        /// 刷新卖出委托金额
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshBalanceSell()
        {
            UpdateEntrustBalance('2');
        }

        /// <summary>
        /// 计算委托价格 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double? CalcutePrice(char entrustBs)
        {
            // Stays null when the setting is None, when the chosen order-book level has no entry
            // with index 1, or when the snapshot callback assigns nothing.
            double? entrustPrice = default(double?);
            // Buy and sell read separate settings, so each side can default to a different price
            // source.
            var prices = entrustBs == '1' ? SettingService.Read<Handicap>(SystemFeature.BuyFixedPriceHandicap) : SettingService.Read<Handicap>(SystemFeature.SellFixedPriceHandicap);
            if (prices != Handicap.None)
            {
                // The lambda writes into the captured local, so the value returned is whatever the
                // callback has assigned by the time the return runs.
                QuoteHelper.GetSnapshot(entrustBs == '1' ? StockCodeBuy : StockCodeSell,
                    entrustBs == '1' ? QuoteCodeBuy.MarketCode : QuoteCodeSell.MarketCode, quote =>
                    {
                        switch (prices)
                        {
                            case Handicap.OpenPrice:
                                entrustPrice = quote.Open;
                                break;
                            case Handicap.PreClose:
                                entrustPrice = quote.LastClose;
                                break;
                            case Handicap.HighestPrice:
                                entrustPrice = quote.High;
                                break;
                            case Handicap.MinimumPrice:
                                entrustPrice = quote.Low;
                                break;
                            case Handicap.BidPrice1:
                                // Index 1 is taken as the best bid; if the buy book has no such
                                // entry the price stays null.
                                var buy = quote.BuyOrders.FirstOrDefault(o => o.Index == 1);
                                if (buy != null)
                                {
                                    entrustPrice = (double)buy.Price;
                                }
                                break;
                            case Handicap.OfferPrice1:
                                var sell = quote.SellOrders.FirstOrDefault(o => o.Index == 1);
                                if (sell != null)
                                {
                                    entrustPrice = (double)sell.Price;
                                }
                                break;
                            case Handicap.UpPrice:
                                entrustPrice = (double)quote.UpPrice;
                                break;
                            case Handicap.DownPrice:
                                entrustPrice = (double)quote.DownPrice;
                                break;
                            case Handicap.PledgeMortgageRate:
                                entrustPrice = quote.PledgeMortgageRate;
                                break;
                        }
                    });
            }
            return entrustPrice;
        }

        /// <summary>
        /// 计算可用数量 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int? CalculateEnableAmount(char entrustBs)
        {
            // Each side's source values are read up front; the buy-only settings are ignored for a
            // sell.
            int? entrustAmount = 0;

            var entrustAmountOrigin = entrustBs == '1' ? EnableAmountBuy : EnableAmountSell;
            var entrustPriceOrigin = entrustBs == '1' ? EntrustPriceBuy : EntrustPriceSell;
            var stockType = entrustBs == '1' ? StockTypeBuy : StockTypeSell;
            var exchangeType = entrustBs == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            var entrustAmountStep = entrustBs == '1' ? EntrustAmountBuyInterval : EntrustAmountSellInterval;
            var useMax = SettingService.Read<bool>(SystemFeature.TriBuyAmountUseMax);
            var presetBuyAmount = SettingService.Read<double>(SystemFeature.SmartBuyAmountPreAutoFiteCash);
            var buyAmountAdvanced = SettingService.Read<int>(SystemFeature.BuyAmountAdvanced);
            var sellAmountAdvanced = SettingService.Read<int>(SystemFeature.SellAmountAdvanced);

            // Priority order: the use-max switch (buy side only), then the preset cash amount,
            // then the per-side advanced default. The preset cash branch applies to buys only.
            if (entrustBs == '1' && useMax)
            {
                entrustAmount = EnableAmountBuy;
            }
            else if (entrustBs == '1' && presetBuyAmount > 0)
            {
                // A preset cash amount is turned into shares by dividing by the price: 10000 at
                // price 12.5 gives 800. A null price makes the division null, which falls back to
                // 0.
                entrustAmount = (int)((presetBuyAmount / entrustPriceOrigin) ?? 0);
            }
            else
            {
                // For a buy this takes the advanced setting even when it is 0. For a sell a
                // positive advanced setting wins, otherwise the available amount is used.
                entrustAmount = entrustBs == '1' ?
                    buyAmountAdvanced :
                    sellAmountAdvanced > 0 ? sellAmountAdvanced : entrustAmountOrigin;
            }

            if (!entrustAmount.HasValue)
            {
                entrustAmount = 0;
            }
            // A zero quantity skips the minimum and rounding step and stays 0.
            if (entrustAmount != 0)
            {
                int minAmount = TradeHelper.GetAmountMin(stockType, exchangeType, SecuUser.NodeType);
                // A quantity below the minimum is raised to the minimum, not rounded; any other
                // value is rounded down to the step. With a minimum of 100 and a step of 100, 850
                // becomes 800 and 40 becomes 100.
                entrustAmount = entrustAmount < minAmount ? minAmount : Utility.Round(entrustAmount.Value, entrustAmountStep, RoundType.Down);
            }
            // The result is capped at the available amount: 800 with 500 available returns 500. A
            // negative available amount returns 0, and a null one makes both comparisons false, so
            // the result is origin ?? 0, that is 0.
            return entrustAmountOrigin < 0 ? 0 : entrustAmount < entrustAmountOrigin ? entrustAmount : entrustAmountOrigin ?? 0;
        }

        /// <summary>
        /// 更新委托数量步长 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateEntrustAmount(char entrustBs)
        {
            // Recomputed from the side's stock type, exchange type and the user's node type, so
            // call it again whenever the product on that side changes.
            if (entrustBs == '1')
                EntrustAmountBuyInterval = TradeHelper.GetAmountStep(StockTypeBuy, ExchangeTypeBuy, SecuUser.NodeType);
            else
                EntrustAmountSellInterval = TradeHelper.GetAmountStep(StockTypeSell, ExchangeTypeSell, SecuUser.NodeType);
        }

        /// <summary>
        /// 更新委托数量单位 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void UpdateEntrustAmountUnit(char entrustBs)
        {
            // Protected and virtual, so a derived panel can supply its own quantity unit.
            if (entrustBs == '1')
            {
                EntrustAmountUnitBuy = TradeHelper.GetAmountUnit(StockTypeBuy, ExchangeTypeBuy, SecuUser.NodeType);
            }
            else
            {
                EntrustAmountUnitSell = TradeHelper.GetAmountUnit(StockTypeSell, ExchangeTypeSell, SecuUser.NodeType);
            }
        }

        /// <summary>
        /// 更新委托价格步长 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateEntrustPrice(char entrustBs)
        {
            // The price step set here is also the fallback source for UpdatePrecisionEntrustPrice,
            // so it should be current before that method runs.
            if (entrustBs == '1')
                EntrustPriceBuyInterval = TradeHelper.GetPriceStep(StockTypeBuy, ExchangeTypeBuy, SecuUser.NodeType);
            else
                EntrustPriceSellInterval = TradeHelper.GetPriceStep(StockTypeSell, ExchangeTypeSell, SecuUser.NodeType);
        }

        /// <summary>
        /// 计算委托金额
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateEntrustBalance(char entrustBs)
        {
            if (entrustBs == '1')
            {
                // The entered quantity is counted in units, so it is multiplied by the unit factor
                // before pricing. For example, 5 units with a factor of 100 at price 10.2 gives
                // 5100.
                int unitFactor = TradeHelperBase.GetAmountUnitStep(StockTypeBuy, ExchangeTypeBuy, SecuUser.NodeType);

                var entrustAmount = EntrustAmountBuy * unitFactor;
                var entrustPrice = EntrustPriceBuy;
                EntrustBalanceBuy = entrustAmount * entrustPrice;
            }
            else
            {
                int unitFactor = TradeHelperBase.GetAmountUnitStep(StockTypeSell, ExchangeTypeSell, SecuUser.NodeType);

                var entrustAmount = EntrustAmountSell * unitFactor;
                var entrustPrice = EntrustPriceSell;
                EntrustBalanceSell = entrustAmount * entrustPrice;
            }
        }

        /// <summary>
        /// 更新报价精度
        /// </summary>
        /// <param name="entrustBs"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdatePrecisionEntrustPrice(char entrustBs)
        {
            if (entrustBs == '1')
            {
                // 更新委托价格精度               
                var quotes = Bribebex.PTrade.Core.QuoteHelper.GetSnapshot(QuoteCodeBuy.ProdCode, QuoteCodeBuy.MarketCode);
                // Prefers the market's own price precision from the snapshot, and otherwise
                // derives it from the current price step.
                BuyPricePrecision = quotes != null && quotes.MarketInfo != null ? quotes.MarketInfo.PricePrecision : Utility.GetPrecision(EntrustPriceBuyInterval);
            }
            else
            {
                // 更新委托价格精度                
                var quotes = Bribebex.PTrade.Core.QuoteHelper.GetSnapshot(QuoteCodeSell.ProdCode, QuoteCodeSell.MarketCode);
                SellPricePrecision = quotes != null && quotes.MarketInfo != null ? quotes.MarketInfo.PricePrecision : Utility.GetPrecision(EntrustPriceSellInterval);
            }
        }

        /// <summary>
        /// 查询条件匹配
        /// </summary>
        /// <param name="entrustBS"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Check(char entrustBS)
        {
            if (entrustBS == '1')
            {
                // A product counts as loaded only when the quote code exists, matches the code
                // typed on that side, and the side's confirm input is set.
                return QuoteCodeBuy != null && StockCodeBuy == QuoteCodeBuy.ProdCode && buyInputConfirm != null;
            }
            else
            {
                return QuoteCodeSell != null && StockCodeSell == QuoteCodeSell.ProdCode && sellInputConfirm != null;
            }
        }

        /// <summary>
        /// 提交委托检查
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Exec(char entrustBS)
        {
            // The && operators short-circuit, so the checks run in this order and each one that
            // fails shows its own message and stops the later ones.
            return ExecStockCode(entrustBS) && ExecApply(entrustBS) && EntrustAmountValidation(entrustBS);
        }

        /// <summary>
        /// 检查证券代码是否已加载查询数据
        /// </summary>
        /// <param name="entrustBS"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ExecStockCode(char entrustBS)
        {
            if (!Check(entrustBS))
            {
                MessageBox.Info("预委托查询产品信息未加载！", "错误");
                // Focus returns to that side's code box so the user can re-enter the product.
                FocusedElement = entrustBS == '1' ? FocusedElement.BuyInputBox : FocusedElement.SellInputBox;
                LogInfo("fasttrade");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查委托价格
        /// </summary>
        /// <param name="entrustBS"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ExecApply(char entrustBS)
        {
            // Each value comes from the buy fields for '1' and from the sell fields otherwise.
            var stockType = entrustBS == '1' ? StockTypeBuy : StockTypeSell;
            var exchangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            var entrustProp = entrustBS == '1' ? EntrustPropBuy : EntrustPropSell;
            var entrustPrice = entrustBS == '1' ? EntrustPriceBuy : EntrustPriceSell;
            var quoteCode = entrustBS == '1' ? QuoteCodeBuy : QuoteCodeSell;
            // Only entrust props in the block list get the special handling below; any other prop
            // goes straight to the zero-price check.
            if (Constants.EntrustPropListPerBlock.Contains(entrustProp))
            {
                // checkLimit needs the registration flag, a prop in the ISCM list, and the
                // Shanghai exchange type.
                bool checkLimit = IsRegistration &&
                    Constants.EntrustPropListPerISCM.Contains(entrustProp) &&
                    exchangeType == Constant.SH_EXCHANGE_TYPE;
                // In the block list, a stock type outside the three listed types with checkLimit
                // false is accepted at once, without the zero-price check below.
                if (stockType != TradeBaseLogic.STOCK_BK_SH_KZZ && stockType != TradeBaseLogic.STOCK_ZQ_XG_SH_KSG && stockType != TradeBaseLogic.STOCK_ZQ_SH_KZZ && !checkLimit)
                {
                    return true;
                }
                // Under checkLimit, a price of 10000 or more, or of 0 or less (a null price counts
                // as 0), asks the user only if the snapshot carries an up or down limit. Otherwise
                // control falls through to the zero-price check.
                if (checkLimit &&
                    (DoubleHelper.DoubleGreaterThanEquals(entrustPrice ?? 0, 10000) || DoubleHelper.DoubleLessThanEquals(entrustPrice ?? 0, 0)))
                {
                    var quoteSnapshot = QuoteHelper.GetSnapshot(quoteCode.ProdCode, quoteCode.MarketCode);
                    if (quoteSnapshot != null && (quoteSnapshot.UpPrice > 0 || quoteSnapshot.DownPrice > 0))
                    {
                        // Answering Yes accepts the order here, so the zero-price check below is
                        // not reached.
                        if (MessageBox.Confirm("参考价格超出限价，是否继续提交委托？", "提示") == MessageBoxResult.Yes)
                        {
                            return true;
                        }
                        FocusedElement = entrustBS == '1' ? FocusedElement.BuyPriceBox : FocusedElement.SellPriceBox;
                        LogInfo("fasttrade.pricelimit");
                        return false;
                    }
                }
            }
            // A null price is rejected together with a price equal to zero, using the tolerant
            // DoubleEquals comparison.
            if (!entrustPrice.HasValue || DoubleHelper.DoubleEquals(entrustPrice ?? 0, 0))
            {
                MessageBox.Info("委托价格不允许为零", "错误");
                FocusedElement = entrustBS == '1' ? FocusedElement.BuyPriceBox : FocusedElement.SellPriceBox;
                LogInfo("fasttrade.pricezero");
                return false;
            }
            return true;
        }
    }
}
