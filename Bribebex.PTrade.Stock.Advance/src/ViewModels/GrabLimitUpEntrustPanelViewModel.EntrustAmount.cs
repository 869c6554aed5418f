/*
 * Keeps the buy and sell sides of a limit-up order panel consistent across quantity, order
 * balance, step sizes and price precision. Each method takes a side flag: '1' selects the buy
 * fields and any other value selects the sell fields. In fixed-balance mode the share quantity is
 * derived from the balance divided by price times the unit step. In fixed-quantity mode the
 * balance is derived from the quantity instead. The quantity-change handlers call
 * UpdateEntrustBalance, which in fixed-balance mode rewrites the balance only when the current
 * quantity no longer matches what the balance implies.
 */
using QUABERIX.Component.Quote;
using System;
using System.Collections.Generic;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.ViewModels;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using Bribebex.Core;
using Bribebex.WPF.Controls;
using QUABERIX.Common.Models;
using DevExpress.Xpf.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class GrabLimitUpEntrustPanelViewModel : ToolPlugin
    {
        #region 方法
        /// <summary>
        /// 按金额委托时，根据委托金额计算委托股数
        /// </summary>
        private void UpdateEntrustAmountByBalance(char entrustBS)
        {
            // Only fixed-balance mode derives the quantity; in any other mode the quantity already
            // entered is left untouched.
            EntrustAmountType amountType = entrustBS == '1' ? EntrustAmountTypeBuy : EntrustAmountTypeSell;
            if (amountType != EntrustAmountType.FixedBalance)
                return;

            double? entrustPrice = entrustBS == '1' ? EntrustPriceBuy : EntrustPriceSell;
            double? entrustBalance = entrustBS == '1' ? EntrustBalanceBuy : EntrustBalanceSell;
            int amountInterval = entrustBS == '1' ? EntrustAmountBuyInterval : EntrustAmountSellInterval;
            string stockType = entrustBS == '1' ? StockTypeBuy : StockTypeSell;
            string exchangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            // Price is multiplied by the unit step, so dividing the balance by the result gives a
            // count of quantity units.
            int unitStep = TradeHelperBase.GetAmountUnitStep(stockType, exchangeType, SelectedUser.NodeType);

            double? unitPrice = entrustPrice * unitStep;
            // A null or zero unit price gives quantity 0 instead of dividing by zero, and a null
            // balance also yields 0. Example: balance 10000 at price 10.5 with unit step 1 gives
            // 952.38, which the int cast truncates to 952 before Utility.Round applies the
            // quantity interval with RoundType.Down.
            int amount = (unitPrice ?? 0d) != 0d
                ? Utility.Round((int)((entrustBalance / unitPrice) ?? 0d), amountInterval, RoundType.Down)
                : 0;

            // UpdateEntrustBalance repeats this same derivation and compares its result with the
            // stored quantity, which is how balance and quantity are kept in step.
            if (entrustBS == '1')
                EntrustAmountBuy = amount;
            else
                EntrustAmountSell = amount;
        }

        private void OnEntrustAmountBuyChanged()
        {
            UpdateEntrustBalance('1');
        }

        private void OnEntrustAmountSellChanged()
        {
            UpdateEntrustBalance('2');
        }

        private List<EntrustAmountType> GetEntrustAmountTypes()
        {
            // Only these two modes are offered for selection.
            return new List<EntrustAmountType> { EntrustAmountType.FixedAmount, EntrustAmountType.FixedBalance };
        }

        private void UpdateEntrustAmountInterval(char entrustBS)
        {
            if (entrustBS == '1')
            {
                // The step stored here is the interval used to round quantities in the
                // fixed-balance calculations.
                EntrustAmountBuyInterval = TradeHelper.GetAmountStep(StockTypeBuy, ExchangeTypeBuy, SelectedUser.NodeType, "", ' ');
                return;
            }
            EntrustAmountSellInterval = TradeHelper.GetAmountStep(StockTypeSell, ExchangeTypeSell, SelectedUser.NodeType, "", ' ');
        }

        /// <summary>
        /// This is the only update method here that is virtual, so a derived panel can supply its
        /// own unit lookup.
        /// </summary>
        protected virtual void UpdateEntrustAmountUnit(char entrustBS)
        {
            if (entrustBS == '1')
            {
                EntrustAmountUnitBuy = TradeHelper.GetAmountUnit(StockTypeBuy, ExchangeTypeBuy, SelectedUser.NodeType);
                return;
            }
            EntrustAmountUnitSell = TradeHelper.GetAmountUnit(StockTypeSell, ExchangeTypeSell, SelectedUser.NodeType);
        }

        private void UpdateEntrustPriceInterval(char entrustBS)
        {
            if (entrustBS == '1')
            {
                // The price step is also the fallback source for the price precision when no quote
                // market info is available.
                EntrustPriceBuyInterval = TradeHelper.GetPriceStep(StockTypeBuy, ExchangeTypeBuy, SelectedUser.NodeType);
                return;
            }
            EntrustPriceSellInterval = TradeHelper.GetPriceStep(StockTypeSell, ExchangeTypeSell, SelectedUser.NodeType);
        }

        /// <summary>
        /// 根据委托股数、价格计算委托金额
        /// </summary>
        private void UpdateEntrustBalance(char entrustBS)
        {
            EntrustAmountType amountType = entrustBS == '1' ? EntrustAmountTypeBuy : EntrustAmountTypeSell;
            // In fixed-balance mode the quantity is recomputed from the balance. If it equals the
            // current quantity, the balance stays as entered. Otherwise the quantity is treated as
            // the newer input and the balance is recalculated from it.
            if (amountType == EntrustAmountType.FixedBalance)
            {
                if (entrustBS == '1')
                {
                    int unitStep = TradeHelperBase.GetAmountUnitStep(StockTypeBuy, ExchangeTypeBuy, SelectedUser.NodeType);
                    double? unitPrice = EntrustPriceBuy * unitStep;
                    int amount = (unitPrice ?? 0d) != 0d
                        ? Utility.Round((int)((EntrustBalanceBuy / unitPrice) ?? 0d), EntrustAmountBuyInterval, RoundType.Down)
                        : 0;
                    if (amount != EntrustAmountBuy)
                    {
                        // If the price is null, the nullable arithmetic makes the balance null as
                        // well.
                        EntrustBalanceBuy = EntrustAmountBuy * unitPrice;
                    }
                }
                else
                {
                    int unitStep = TradeHelperBase.GetAmountUnitStep(StockTypeSell, ExchangeTypeSell, SelectedUser.NodeType);
                    double? unitPrice = EntrustPriceSell * unitStep;
                    int amount = (unitPrice ?? 0d) != 0d
                        ? Utility.Round((int)((EntrustBalanceSell / unitPrice) ?? 0d), EntrustAmountSellInterval, RoundType.Down)
                        : 0;
                    if (amount != EntrustAmountSell)
                    {
                        EntrustBalanceSell = EntrustAmountSell * unitPrice;
                    }
                }
                return;
            }

            // In fixed-quantity mode the balance is always recalculated. Example: quantity 500 ×
            // unit step 1 × price 10.5 = 5250; a null price gives a null balance.
            if (entrustBS == '1')
            {
                int unitStep = TradeHelperBase.GetAmountUnitStep(StockTypeBuy, ExchangeTypeBuy, SelectedUser.NodeType);
                EntrustBalanceBuy = EntrustAmountBuy * unitStep * EntrustPriceBuy;
                return;
            }
            int sellUnitStep = TradeHelperBase.GetAmountUnitStep(StockTypeSell, ExchangeTypeSell, SelectedUser.NodeType);
            EntrustBalanceSell = EntrustAmountSell * sellUnitStep * EntrustPriceSell;
        }

        private void UpdatePricePrecision(char entrustBS)
        {
            if (entrustBS == '1')
            {
                // The snapshot's market info supplies the precision. When the snapshot or its
                // market info is missing, the number of decimals in the price interval is used
                // instead.
                QuoteSnapshot snapshotBuy = QuoteHelper.GetSnapshot(QuoteCodeBuy.ProdCode, QuoteCodeBuy.MarketCode, null);
                BuyPricePrecision = snapshotBuy != null && snapshotBuy.MarketInfo != null
                    ? snapshotBuy.MarketInfo.PricePrecision
                    : Utility.GetPrecision(EntrustPriceBuyInterval);
                return;
            }
            QuoteSnapshot snapshotSell = QuoteHelper.GetSnapshot(QuoteCodeSell.ProdCode, QuoteCodeSell.MarketCode, null);
            SellPricePrecision = snapshotSell != null && snapshotSell.MarketInfo != null
                ? snapshotSell.MarketInfo.PricePrecision
                : Utility.GetPrecision(EntrustPriceSellInterval);
        }

        private bool HasInputConfirm(char entrustBS)
        {
            if (entrustBS == '1')
            {
                // A confirmed input needs three things: a quote code, a typed stock code that
                // still matches that quote, and a stored response for this side.
                return QuoteCodeBuy != null && StockCodeBuy == QuoteCodeBuy.ProdCode && buyRsp != null;
            }
            return QuoteCodeSell != null && StockCodeSell == QuoteCodeSell.ProdCode && sellRsp != null;
        }

        private bool CheckInput(char entrustBS)
        {
            // The checks run in order with short-circuiting, so a failed security-code check skips
            // the property and quantity/balance checks.
            return CheckSecurityCode(entrustBS) && CheckEntrustProp(entrustBS) && CheckEntrustAmountOrBalance(entrustBS);
        }
        #endregion
    }
}
