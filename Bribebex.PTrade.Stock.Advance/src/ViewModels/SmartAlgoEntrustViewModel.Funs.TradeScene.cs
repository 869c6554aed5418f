/*
 * Computes each basket component's entrust quantity under several sizing schemes. Each scheme
 * writes EntrustAmount values cut down to multiples of 100 by integer division and floored at
 * zero. It then calls RefreshEstimateBuyAndSellBalance so the estimated buy and sell totals
 * follow. The Amounts4 scheme does this only for a standard stock code.
 */
using System;
using System.Linq;
using QUABERIX.Common.Models;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class SmartAlgoEntrustViewModel
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshBasketComponentInfosEntrustAmounts()
        {
            // Amounts are zeroed when the target ratio is below the starting ratio or either ratio
            // is zero; the zero check on BeginTotalAssetRatio also prevents division by zero
            // below.
            if (TotalAssetRatio < BeginTotalAssetRatio || BeginTotalAssetRatio == 0 || TotalAssetRatio == 0)
            {
                BasketComponentInfos.ToList().ForEach(p => p.EntrustAmount = 0);
                RefreshEstimateBuyAndSellBalance();
            }
            else
            {
                foreach (var item in BasketComponentInfos)
                {
                    SmartAlgoComponentCodeKey codeKey = new SmartAlgoComponentCodeKey(item.ComponentCode, item.ComponentMarket);
                    // The share is rescaled to the starting ratio and multiplied by the ratio
                    // increase. For example, share 0.05, begin 20 and target 30 give 0.25 and then
                    // 0.025; with assets 1,000,000 at price 10 that is 2500.
                    double tempTotalteratio = basketComponentAssetProportionDict[codeKey] / (BeginTotalAssetRatio / 100);
                    double volum = (TotalAssetRatio / 100 - BeginTotalAssetRatio / 100) * tempTotalteratio;
                    // A zero last price yields 0 rather than dividing by zero, and the int cast
                    // with /100*100 cuts down to whole lots, e.g. 2567 becomes 2500.
                    int amount = item.Snapshot.LastPrice == 0 ? 0 : (int)(volum * base.SecuUser.TradeData.CapitalInfo.AssetBalance / (double)item.Snapshot.LastPrice) / 100 * 100;
                    item.EntrustAmount = Math.Max(amount, 0);
                }
                RefreshEstimateBuyAndSellBalance();
            }
        }

        /// <summary>
        /// 按照持仓总量的基准价格/总持仓市值获的基准市值，再按照基准市值 * 标的证券的持仓占比 /标的价格最终获得标的委托数量 
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshBasketComponentInfosEntrustAmounts1()
        {
            // Only checked components are resized, each taking BasePrice times its share of the
            // checked holdings. For example, holdings 300 and 700 with BasePrice 100000 give the
            // first 30000, which is 1500 at price 20. With no checked holdings, amounts stay as
            // they were.
            var exceptBasketComponentInfos = BasketComponentInfos.Where(p => p.IsChecked).ToList();
            double exceptCapitalInfo = exceptBasketComponentInfos.Sum(p => (double)p.CurrentAmount);
            double baseMarketValue = BasePrice;
            if (exceptCapitalInfo > 0)
            {
                exceptBasketComponentInfos.ForEach(p =>
                {
                    var proportion = p.CurrentAmount / exceptCapitalInfo;
                    int entrusAmount = p.Snapshot.LastPrice == 0 ? 0 : (int)(baseMarketValue * proportion / (double)p.Snapshot.LastPrice) / 100 * 100;
                    p.EntrustAmount = Math.Max(entrusAmount, 0);
                });
            }
            RefreshEstimateBuyAndSellBalance();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshBasketComponentInfosEntrustAmounts3()
        {
            // Every component gets the same TradeAmount cut to whole lots, e.g. 1250 becomes 1200.
            BasketComponentInfos.ToList().ForEach(p => { int entrusAmount = this.TradeAmount / 100 * 100; p.EntrustAmount = Math.Max(entrusAmount, 0); });
            RefreshEstimateBuyAndSellBalance();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshBasketComponentInfosEntrustAmounts4()
        {
            // Without a standard quote code, nothing changes and balances are not refreshed.
            if (IsStockCodeStandard())
            {
                QuoteSnapshot o = QuoteHelper.GetSnapshot(this.QuoteCode.ProdCode, this.QuoteCode.MarketCode);
                // Each component then gets as many whole lots as this reference value covers at
                // its own price.
                this.MarketValue = (double)o.LastPrice * ContractAmount * o.ContractUnit;
                BasketComponentInfos.ToList().ForEach(p => { int val = p.Snapshot.LastPrice == 0 ? 0 : (int)(this.MarketValue / (double)p.Snapshot.LastPrice) / 100 * 100; p.EntrustAmount = Math.Max(val, 0); });
                RefreshEstimateBuyAndSellBalance();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshBasketComponentInfosEntrustAmounts2()
        {
            foreach (var item in BasketComponentInfos)
            {
                // The holding is scaled by PositionMarketValueRatio as a percentage, e.g. 1500 at
                // 30 gives 450, cut to 400.
                int amount = (int)(item.CurrentAmount * this.PositionMarketValueRatio / 100) / 100 * 100;
                item.EntrustAmount = Math.Max(amount, 0);
            }
            RefreshEstimateBuyAndSellBalance();
        }
    }
}
