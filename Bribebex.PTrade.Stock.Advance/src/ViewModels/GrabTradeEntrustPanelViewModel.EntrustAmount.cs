/*
 * Works out order quantities and the step sizes the buy and sell inputs use for the grab-trade
 * panel, with '1' selecting the buy-side fields and '2' the sell-side fields throughout.
 * Quantities come either from an available balance divided by price or from default-button
 * settings read through SettingService. Step, unit and minimum values come from TradeHelper, keyed
 * by stock type, exchange type and the current user's node type. Both quantity methods round with
 * the stored amount interval, so they use whatever value SetEntrustAmountInterval last wrote.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using QUABERIX.Component.Quote;
using QUABERIX.Common.Models;
using Bribebex.TradeApi;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using System.Windows;
using System.Windows.Threading;
using System.Data;
using System.Windows.Input;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 抢单交易面板
    /// </summary>
    public partial class GrabTradeEntrustPanelViewModel : ToolPlugin
    {
        #region 方法
        /// <summary>
        /// 快捷键买入
        /// </summary>
        private void HotKeyEntrustBuy()
        {
            // The hot keys pass '1' for buy and '2' for sell, the same side code the other methods
            // test.
            SubmitEntrustAsync('1');
        }

        /// <summary>
        /// 快捷键卖出
        /// </summary>
        private void HotKeyEntrustSell()
        {
            SubmitEntrustAsync('2');
        }

        /// <summary>
        /// 委托交易方式下拉框
        /// </summary>
        /// <returns></returns>
        private List<EntrustAmountType> GetEntrustAmunts()
        {
            // The list order sets the order of the choices in the drop-down, with fixed amount
            // first.
            List<EntrustAmountType> list = new List<EntrustAmountType>();
            list.Add(EntrustAmountType.FixedAmount);
            list.Add(EntrustAmountType.FixedBalance);
            return list;
        }

        /// <summary>
        /// set委托方式
        /// </summary>
        /// <param name="entrustBS"></param>
        private void SetEntrustAmountType(char entrustBS)
        {
            // Only fixed-balance mode recomputes the quantity here; in any other mode the current
            // quantity is left unchanged.
            if ((entrustBS == '1' ? EntrustAmountTypeBuy : EntrustAmountTypeSell) == EntrustAmountType.FixedBalance)
            {
                double? entrustPrice = entrustBS == '1' ? EntrustPriceBuy : EntrustPriceSell;
                double? enableBalance = entrustBS == '1' ? EntrustBalanceBuy : EntrustBalanceSell;
                int amountStep = entrustBS == '1' ? EntrustAmountBuyInterval : EntrustAmountSellInterval;
                //根据不同证券类型，获取最小委托数量
                var amountUnitStep = TradeHelperBase.GetAmountUnitStep(entrustBS == '1' ? StockTypeBuy : StockTypeSell, entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell, GetCurrentUser().NodeType);
                // If the price is null, the value per unit step is null and the quantity becomes
                // 0.
                double? balance = entrustPrice * amountUnitStep;
                //预估可委托金额不为空
                int amount = balance != null && balance != 0 ? Utility.Round((int)(enableBalance / balance ?? 0), amountStep, RoundType.Floor) : 0;
                if (entrustBS == '1')
                    EntrustAmountBuy = amount;
                else
                    EntrustAmountSell = amount;
            }
        }

        /// <summary>
        /// set委托金额
        /// </summary>
        /// <param name="entrustBS"></param>
        private void InitEntrust_EntrustBalance(char entrustBS)
        {
            var onceAmount = 0;
            var amount = entrustBS == '1' ? EnableAmountBuy : EnableAmountSell;
            var price = entrustBS == '1' ? EntrustPriceBuy : EntrustPriceSell;
            var stockType = entrustBS == '1' ? StockTypeBuy : StockTypeSell;
            var exChangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            var amountStep = entrustBS == '1' ? EntrustAmountBuyInterval : EntrustAmountSellInterval;
            var jyfs = entrustBS == '1' ? EntrustAmountTypeBuy : EntrustAmountTypeSell;
            //系统设置
            var keyPrefix = SettingService.Read<bool>("UseCustomSetting") ? "CustomSetting/" : (entrustBS == '1' ? "DefaultEntrustBuy/" : "DefaultEntrustSell/");
            //按钮默认委托方式
            int defaultBtnType = SettingService.Read<int>(keyPrefix + "DefaultBtn");
            // Button type 3 in fixed-balance mode only stores the configured balance and returns,
            // leaving the quantity as it was.
            if (jyfs == EntrustAmountType.FixedBalance && defaultBtnType == 3)
            {
                var entrustBalanceBuy = SettingService.Read<double>(keyPrefix + "Btn3Balance");
                if (entrustBS == '1')
                    EntrustBalanceBuy = entrustBalanceBuy;
                else
                    EntrustBalanceSell = entrustBalanceBuy;

                return;
            }
            else if (defaultBtnType == 1)
            {
                onceAmount = SettingService.Read<int>(keyPrefix + "Btn1Amount");
            }
            else if (defaultBtnType == 2)
            {
                // Button type 2 takes a fraction of the available quantity, for example 1000 × 0.5
                // = 500; a null available quantity counts as 0.
                var entrustPercentAmountBuy = SettingService.Read<double>(keyPrefix + "Btn2Amount");
                onceAmount = (int)((amount ?? 0) * entrustPercentAmountBuy);
            }
            else
            {
                // Any other button type, including type 3 outside fixed-balance mode, divides the
                // configured balance by price, so 5000 / 10.5 truncates to 476; a null price gives
                // 0.
                var entrustBalanceBuy = SettingService.Read<double>(keyPrefix + "Btn3Balance");
                var entrustAmountBuy1 = entrustBalanceBuy / price;
                onceAmount = (int)(entrustAmountBuy1 ?? 0);
            }

            // A zero quantity skips this step, so it stays 0 instead of being raised to the
            // minimum.
            if (onceAmount != 0)
            {
                var amountMin = TradeHelper.GetAmountMin(stockType, exChangeType, GetCurrentUser().NodeType);
                // Quantities below the minimum are raised to it; all others are floored to a
                // multiple of the step.
                onceAmount = onceAmount < amountMin ? amountMin : Utility.Round(onceAmount, amountStep, RoundType.Floor);
            }

            // The quantity is capped at the available amount, and a negative available amount
            // gives 0. When the available amount is null, onceAmount < amount is false, so the
            // result is also 0.
            var amount1 = amount < 0 ? 0 : (onceAmount < amount ? onceAmount : (amount ?? 0));
            if (entrustBS == '1')
                EntrustAmountBuy = amount1;
            else
                EntrustAmountSell = amount1;
        }

        /// <summary>
        /// 设置委托数量刻度
        /// </summary>
        private void SetEntrustAmountInterval(char entrustBS)
        {
            // The quantity step sets the rounding used by both quantity methods above.
            if (entrustBS == '1')
                EntrustAmountBuyInterval = TradeHelper.GetAmountStep(StockTypeBuy, ExchangeTypeBuy, GetCurrentUser().NodeType);
            else
                EntrustAmountSellInterval = TradeHelper.GetAmountStep(StockTypeSell, ExchangeTypeSell, GetCurrentUser().NodeType);
        }

        /// <summary>
        /// 更新委托数量单位
        /// </summary>
        protected virtual void UpdateEntrustAmountUnit(char entrustBS)
        {
            // This is virtual so a derived panel can supply its own unit lookup.
            if (entrustBS == '1')
                EntrustAmountUnitBuy = TradeHelper.GetAmountUnit(this.StockTypeBuy, this.ExchangeTypeBuy, GetCurrentUser().NodeType);
            else
                EntrustAmountUnitSell = TradeHelper.GetAmountUnit(StockTypeSell, ExchangeTypeSell, GetCurrentUser().NodeType);
        }

        /// <summary>
        /// 设置委托价格刻度
        /// </summary>
        private void SetEntrustPriceInterval(char entrustBS)
        {
            // The price step is looked up per side from that side's own stock and exchange type.
            if (entrustBS == '1')
            {
                //委托价格刻度
                EntrustPriceBuyInterval = TradeHelper.GetPriceStep(this.StockTypeBuy, this.ExchangeTypeBuy, GetCurrentUser().NodeType);
            }
            else
            {
                EntrustPriceSellInterval = TradeHelper.GetPriceStep(StockTypeSell, ExchangeTypeSell, GetCurrentUser().NodeType);
            }

        }

        #endregion
    }
}
