/*
 * Computes ETF arbitrage indicators from the fund's creation data, its component list and live
 * quotes. GetETFCodeMonitorInfo sums per-component cost, replacement and impact amounts from
 * GetComponentItemCostBalance and fetches the ETF snapshot. From these it derives a computed IOPV
 * plus fee-adjusted buy and sell IOPVs, then prices the ETF itself with GetETFHandicapPrice to get
 * premium and discount spreads and profits per creation unit. GetETFHandicapPrice and
 * GetComponentCodeHandicapPrice both walk the five best book levels for an average fill price;
 * GetHandicapInfo maps a price-key string to a price and a book amount. The class holds no state
 * between calls.
 */
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// ETF套利算法服务
    /// </summary>
    public class ETFArbitageService
    {
        #region ETF套利计算
        /// <summary>
        /// 计算ETF监控相关指标
        /// </summary>
        /// <param name="etfCodeInfo"></param>
        /// <param name="componentInfos">ETF组件列表</param>
        /// <param name="fareArray">费率数组</param>
        /// <returns></returns>
        public ETFMonitorInfo GetETFCodeMonitorInfo(ETFCodeQryResponse etfCodeInfo, List<ETFComponentInfo> componentInfos, double[] fareArray = null)
        {
            // Fee rates default to zero. A non-null fareArray must hold at least five entries,
            // read by position: commission, stamp tax, buy transfer fee, sell transfer fee, and a
            // rate that scales the replace balances in both BuyIOPV and SellIOPV.
            double commissionRate = 0, markStampTaxRate = 0, buyTransferFareRate = 0, sellTransferFareRate = 0, buyImpactRate = 0;
            if (fareArray != null)
            {
                commissionRate = fareArray[0];
                markStampTaxRate = fareArray[1];
                buyTransferFareRate = fareArray[2];
                sellTransferFareRate = fareArray[3];
                buyImpactRate = fareArray[4];
            }

            var componentBalance = new ETFMonitorInfo();
            // Per-component amounts are summed into the result object itself, which then becomes
            // info. Only the seven balances are accumulated, so an empty component list leaves
            // them all zero.
            foreach (var componentCodeInfo in componentInfos)
            {
                var stockCostBalance = GetComponentItemCostBalance(componentCodeInfo, etfCodeInfo.ExchangeType);
                componentBalance.CalculateCostBalance += stockCostBalance.CalculateCostBalance;
                componentBalance.BuyCostBalance += stockCostBalance.BuyCostBalance;
                componentBalance.SellCostBalance += stockCostBalance.SellCostBalance;
                componentBalance.BuyReplaceBalance += stockCostBalance.BuyReplaceBalance;
                componentBalance.SellReplaceBalance += stockCostBalance.SellReplaceBalance;
                componentBalance.BuyImpactBalance += stockCostBalance.BuyImpactBalance;
                componentBalance.SellImpactBalance += stockCostBalance.SellImpactBalance;
            }

            var info = componentBalance;
            info.ETFCode = etfCodeInfo.FundCode;
            info.TradingDay = etfCodeInfo.TradingDay;
            QuoteSnapshot etfCodeSnapshot = null;
            // The ETF snapshot is looked up under the first market code mapped from the fund's
            // exchange type.
            string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(etfCodeInfo.ExchangeType).FirstOrDefault();
            // The snapshot arrives through the callback, and the code after this call reads
            // etfCodeSnapshot immediately. If it is still null, LastPrice and IOPV keep their
            // defaults and every handicap price below comes back 0.
            QuoteHelper.GetSnapshot(etfCodeInfo.FundCode, marketCode, snapshot =>
            {
                etfCodeSnapshot = snapshot;
            });

            if (etfCodeSnapshot != null)
            {
                // A zero last price means no trade yet, so the previous close stands in.
                info.LastPrice = etfCodeSnapshot.LastPrice == 0 ? (double)etfCodeSnapshot.PreClose : (double)etfCodeSnapshot.LastPrice;
                info.IOPV = (double)etfCodeSnapshot.IOPV;
            }
            // Everything from here is either per creation unit (ReportUnit shares) or per share
            // after dividing by ReportUnit.
            info.EstimateBalance = info.LastPrice * etfCodeInfo.ReportUnit;
            // Computed IOPV per share is component value at last price, plus cash replacements,
            // plus the fund's cash component. Example: 95,000 of stock, 3,000 replaced and 2,000
            // cash over a unit of 100,000 gives 1.00.
            info.CalculateIOPV = (componentBalance.CalculateCostBalance + componentBalance.BuyReplaceBalance + etfCodeInfo.CashBalance) / etfCodeInfo.ReportUnit;
            // Buying the basket adds commission to stock cost and the index-4 rate to
            // replacements; selling it deducts stamp tax from stock and the same rate from
            // replacements.
            info.BuyIOPV = (componentBalance.BuyCostBalance * (1 + commissionRate) + componentBalance.BuyReplaceBalance * (1 + buyImpactRate) + etfCodeInfo.CashBalance) / etfCodeInfo.ReportUnit;
            info.SellIOPV = (componentBalance.SellCostBalance * (1 - markStampTaxRate) + componentBalance.SellReplaceBalance * (1 - buyImpactRate) + etfCodeInfo.CashBalance) / etfCodeInfo.ReportUnit;
            info.Spread = info.CalculateIOPV - info.LastPrice;
            // Spread is IOPV minus price, so a price above IOPV by more than 1e-7 is a premium
            // (溢价), while zero or tiny spreads count as discount (折价). IOPV 1.000 with price 1.002
            // gives -0.002, a premium.
            info.Direction = (info.Spread < -0.0000001) ? "溢价" : "折价";
            //计算溢价
            info.PremiumBuy = info.BuyIOPV;
            info.PremiumSell = GetETFHandicapPrice(etfCodeInfo, etfCodeSnapshot, '2') * (1 - sellTransferFareRate);
            info.PremiumSpread = info.PremiumSell - info.PremiumBuy;
            info.PremiumProfitRadio = info.PremiumSpread / info.LastPrice;
            info.PremiumProfit = info.PremiumSpread * etfCodeInfo.ReportUnit;
            //计算折价
            info.DiscountBuy = GetETFHandicapPrice(etfCodeInfo, etfCodeSnapshot, '1') * (1 + buyTransferFareRate);
            info.DiscountSell = info.SellIOPV;
            info.DiscountSpread = info.DiscountSell - info.DiscountBuy;
            info.DiscountProfitRadio = info.DiscountSpread / info.LastPrice;
            info.DiscountProfit = info.DiscountSpread * etfCodeInfo.ReportUnit;

            info.Expenses = 0;
            // Attack is the basket's impact cost per share on the side the direction calls for:
            // buy impact for a premium, sell impact for a discount.
            info.Attack = info.Direction == "溢价" ? componentBalance.BuyImpactBalance / etfCodeInfo.ReportUnit : componentBalance.SellImpactBalance / etfCodeInfo.ReportUnit;
            info.RedemptionExpenses = 0;
            // ETF-side slippage is last price minus the bid fill for a premium, and the offer fill
            // minus last price for a discount.
            info.ETFAttack = info.Direction == "溢价" ? info.LastPrice - GetETFHandicapPrice(etfCodeInfo, etfCodeSnapshot, '2') : GetETFHandicapPrice(etfCodeInfo, etfCodeSnapshot, '1') - info.LastPrice;
            // Per-share funds needed to buy the basket: fee-adjusted stock cost and replacements
            // plus buy impact, without the fund's cash component.
            info.EnableBalance = (componentBalance.BuyCostBalance * (1 + commissionRate) + componentBalance.BuyReplaceBalance * (1 + buyImpactRate) + componentBalance.BuyImpactBalance) / etfCodeInfo.ReportUnit;
            return info;
        }


        /// <summary>
        /// 标的行情快照盘口价计算
        /// </summary>
        /// <param name="etfCodeInfo"></param>
        /// <param name="snapShot"></param>
        /// <param name="entrustBs"></param>
        /// <returns></returns>
        public double GetETFHandicapPrice(ETFCodeQryResponse etfCodeInfo, QuoteSnapshot snapShot, char entrustBs)
        {
            // A missing snapshot gives 0, which callers multiply straight into premium and
            // discount prices.
            if (snapShot == null)
            {
                return 0;
            }

            // With fewer than five levels on either side, the book walk is skipped and the last
            // price is returned, or the previous close when last is 0.
            if (snapShot.BidInfos.Count < 5 || snapShot.OfferInfos.Count < 5)
            {
                if (snapShot.LastPrice != 0)
                {
                    return (double)snapShot.LastPrice;
                }
                else
                {
                    return (double)snapShot.PreClose;
                }
            }

            double amount = 0;

            // entrustBs '1' reads the offer side (a buy lifts offers); any other value reads the
            // bids. Book amounts are multiplied by SharesPerHand to get shares comparable with
            // ReportUnit.
            long handicapAmount1 = entrustBs == '1' ? snapShot.OfferInfos[0].Amount * snapShot.SharesPerHand : snapShot.BidInfos[0].Amount * snapShot.SharesPerHand;
            long handicapAmount2 = entrustBs == '1' ? snapShot.OfferInfos[1].Amount * snapShot.SharesPerHand : snapShot.BidInfos[1].Amount * snapShot.SharesPerHand;
            long handicapAmount3 = entrustBs == '1' ? snapShot.OfferInfos[2].Amount * snapShot.SharesPerHand : snapShot.BidInfos[2].Amount * snapShot.SharesPerHand;
            long handicapAmount4 = entrustBs == '1' ? snapShot.OfferInfos[3].Amount * snapShot.SharesPerHand : snapShot.BidInfos[3].Amount * snapShot.SharesPerHand;
            long handicapAmount5 = entrustBs == '1' ? snapShot.OfferInfos[4].Amount * snapShot.SharesPerHand : snapShot.BidInfos[4].Amount * snapShot.SharesPerHand;

            double handicapPrice1 = entrustBs == '1' ? (double)snapShot.OfferInfos[0].Price : (double)snapShot.BidInfos[0].Price;
            double handicapPrice2 = entrustBs == '1' ? (double)snapShot.OfferInfos[1].Price : (double)snapShot.BidInfos[1].Price;
            double handicapPrice3 = entrustBs == '1' ? (double)snapShot.OfferInfos[2].Price : (double)snapShot.BidInfos[2].Price;
            double handicapPrice4 = entrustBs == '1' ? (double)snapShot.OfferInfos[3].Price : (double)snapShot.BidInfos[3].Price;
            double handicapPrice5 = entrustBs == '1' ? (double)snapShot.OfferInfos[4].Price : (double)snapShot.BidInfos[4].Price;

            if (etfCodeInfo.ReportUnit < handicapAmount1)
            {
                amount = etfCodeInfo.ReportUnit * handicapPrice1;
            }
            else if (etfCodeInfo.ReportUnit < handicapAmount1 + handicapAmount2)
            {
                amount = handicapAmount1 * handicapPrice1 + (etfCodeInfo.ReportUnit - handicapAmount1) * handicapPrice2;
            }
            else if (etfCodeInfo.ReportUnit < handicapAmount1 + handicapAmount2 + handicapAmount3)
            {
                amount = handicapAmount1 * handicapPrice1 +
                    handicapAmount2 * handicapPrice2 +
                    (etfCodeInfo.ReportUnit - handicapAmount1 - handicapAmount2) * handicapPrice3;
            }
            else if (etfCodeInfo.ReportUnit < handicapAmount1 + handicapAmount2 + handicapAmount3 + handicapAmount4)
            {
                amount = handicapAmount1 * handicapPrice1 +
                    handicapAmount2 * handicapPrice2 +
                    handicapAmount3 * handicapPrice3 +
                    (etfCodeInfo.ReportUnit - handicapAmount1 - handicapAmount2 - handicapAmount3) * handicapPrice4;
            }
            else if (etfCodeInfo.ReportUnit < handicapAmount1 + handicapAmount2 + handicapAmount3 + handicapAmount4 + handicapAmount5)
            {
                amount = handicapAmount1 * handicapPrice1 +
                    handicapAmount2 * handicapPrice2 +
                    handicapAmount3 * handicapPrice3 +
                    handicapAmount4 * handicapPrice4 +
                    (etfCodeInfo.ReportUnit - handicapAmount1 - handicapAmount2 - handicapAmount3 - handicapAmount4) * handicapPrice5;
            }
            else
            {
                // When five levels cannot cover the unit, the whole unit is priced at the fifth
                // level instead of at the cumulative cost.
                amount = etfCodeInfo.ReportUnit * handicapPrice5;
            }
            // A zero total, such as from zero prices in the book, falls back to the last price
            // only, without the previous-close step used above.
            if (amount==0)
            {
                return (double)snapShot.LastPrice;
            }
            return amount / etfCodeInfo.ReportUnit;
        }
        /// <summary>
        /// 计算成分港盘口价
        /// </summary>
        /// <param name="componentInfo"></param>
        /// <param name="snapShot"></param>
        /// <param name="entrustBs"></param>
        /// <param name="stockHandicapType"></param>
        /// <returns></returns>
        public double GetComponentCodeHandicapPrice(ETFComponentInfo componentInfo, QuoteSnapshot snapShot, char entrustBs, string stockHandicapType)
        {
            double amount = 0;
            if (snapShot == null)
            {
                return 0;
            }
            // A component whose status is 停牌 (suspended) is priced at its previous close before
            // the book is inspected.
            if (componentInfo.Status == "停牌")
            {
                return (double)snapShot.PreClose;
            }

            if (snapShot.BidInfos.Count < 5 || snapShot.OfferInfos.Count < 5)
            {
                if (snapShot.LastPrice != 0)
                {
                    return (double)snapShot.LastPrice;
                }
                else
                {
                    return (double)snapShot.PreClose;
                }
            }

            // Same side choice and share scaling as GetETFHandicapPrice; only the quantity to fill
            // differs.
            long handicapAmount1 = entrustBs == '1' ? snapShot.OfferInfos[0].Amount * snapShot.SharesPerHand : snapShot.BidInfos[0].Amount * snapShot.SharesPerHand;
            long handicapAmount2 = entrustBs == '1' ? snapShot.OfferInfos[1].Amount * snapShot.SharesPerHand : snapShot.BidInfos[1].Amount * snapShot.SharesPerHand;
            long handicapAmount3 = entrustBs == '1' ? snapShot.OfferInfos[2].Amount * snapShot.SharesPerHand : snapShot.BidInfos[2].Amount * snapShot.SharesPerHand;
            long handicapAmount4 = entrustBs == '1' ? snapShot.OfferInfos[3].Amount * snapShot.SharesPerHand : snapShot.BidInfos[3].Amount * snapShot.SharesPerHand;
            long handicapAmount5 = entrustBs == '1' ? snapShot.OfferInfos[4].Amount * snapShot.SharesPerHand : snapShot.BidInfos[4].Amount * snapShot.SharesPerHand;

            double handicapPrice1 = entrustBs == '1' ? (double)snapShot.OfferInfos[0].Price : (double)snapShot.BidInfos[0].Price;
            double handicapPrice2 = entrustBs == '1' ? (double)snapShot.OfferInfos[1].Price : (double)snapShot.BidInfos[1].Price;
            double handicapPrice3 = entrustBs == '1' ? (double)snapShot.OfferInfos[2].Price : (double)snapShot.BidInfos[2].Price;
            double handicapPrice4 = entrustBs == '1' ? (double)snapShot.OfferInfos[3].Price : (double)snapShot.BidInfos[3].Price;
            double handicapPrice5 = entrustBs == '1' ? (double)snapShot.OfferInfos[4].Price : (double)snapShot.BidInfos[4].Price;

            //获取当前盘口数量
            long componentAmount = GetHandicapInfo(snapShot, stockHandicapType).HandicapAmount * snapShot.SharesPerHand;
            // The fill size is the book amount GetHandicapInfo reports for stockHandicapType, in
            // shares. Keys such as LastPrice report amount 0, so the walk yields 0 and the
            // fallback below applies. For FreePrice it is the first offer level's amount, since no
            // order size is passed.
            if (componentAmount < handicapAmount1)
            {
                amount = componentAmount * handicapPrice1;
            }
            else if (componentAmount < handicapAmount1 + handicapAmount2)
            {
                amount = handicapAmount1 * handicapPrice1 + (componentAmount - handicapAmount1) * handicapPrice2;
            }
            else if (componentAmount < handicapAmount1 + handicapAmount2 + handicapAmount3)
            {
                amount = handicapAmount1 * handicapPrice1 +
                    handicapAmount2 * handicapPrice2 +
                    (componentAmount - handicapAmount1 - handicapAmount2) * handicapPrice3;
            }
            else if (componentAmount < handicapAmount1 + handicapAmount2 + handicapAmount3 + handicapAmount4)
            {
                amount = handicapAmount1 * handicapPrice1 +
                    handicapAmount2 * handicapPrice2 +
                    handicapAmount3 * handicapPrice3 +
                    (componentAmount - handicapAmount1 - handicapAmount2 - handicapAmount3) * handicapPrice4;
            }
            else if (componentAmount < handicapAmount1 + handicapAmount2 + handicapAmount3 + handicapAmount4 + handicapAmount5)
            {
                amount = handicapAmount1 * handicapPrice1 +
                    handicapAmount2 * handicapPrice2 +
                    handicapAmount3 * handicapPrice3 +
                    handicapAmount4 * handicapPrice4 +
                    (componentAmount - handicapAmount1 - handicapAmount2 - handicapAmount3 - handicapAmount4) * handicapPrice5;
            }
            else
            {
                // Beyond five levels, the whole size is priced at level five.
                amount = componentAmount * handicapPrice5;
            }

            // The zero check also guards the division: when componentAmount is 0, every branch
            // gives 0, so the last price or previous close is returned instead of dividing by
            // zero.
            if (amount == 0)
            {
                if (snapShot.LastPrice != 0)
                {
                    return (double)snapShot.LastPrice;
                }
                else
                {
                    return (double)snapShot.PreClose;
                }
            }
            // Average fill price per share for the chosen size.
            return amount / componentAmount;
        }

        /// <summary>
        /// 获取盘口数据
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="priceKey"></param>
        /// <param name="entrustAmount">委托数量</param>
        /// <returns></returns>
        public ETFComponentCodeHandicapInfo GetHandicapInfo(QuoteSnapshot snapshot, string priceKey, int entrustAmount = 0)
        {
            // Price and amount both stay 0 for a null snapshot or an unrecognised key. Amounts are
            // raw book amounts, which callers multiply by SharesPerHand.
            double handicapPrice = 0;
            long handicapAmount = 0;
            if (snapshot != null)
            {
                // Fixed-price keys report amount 0; MarketPrice takes the snapshot's SellPrice.
                if (priceKey == "LastPrice")
                {
                    handicapPrice = (double)snapshot.LastPrice;
                    handicapAmount = 0;
                }
                else if (priceKey == "MarketPrice")
                {
                    handicapPrice = (double)snapshot.SellPrice;
                    handicapAmount = 0;
                }
                else if (priceKey == "UpPrice")
                {
                    handicapPrice = (double)snapshot.UpPrice;
                    handicapAmount = 0;
                }
                else if (priceKey == "DownPrice")
                {
                    handicapPrice = (double)snapshot.DownPrice;
                    handicapAmount = 0;
                }
                else if (priceKey == "FreePrice")
                {
                    // FreePrice picks the shallowest offer level whose cumulative amount covers
                    // entrustAmount, returning that level's price and the cumulative amount.
                    // Example: offers 200, 300, 500 with entrustAmount 400 stop at level two with
                    // amount 500. With the default 0, the first level matches whenever an offer
                    // exists.
                    if (snapshot.OfferInfos.Count > 0 && snapshot.OfferInfos[0].Amount >= entrustAmount)
                    {
                        handicapPrice = (double)snapshot.OfferInfos[0].Price;
                        handicapAmount = snapshot.OfferInfos[0].Amount;
                    }
                    else if (snapshot.OfferInfos.Count > 1 && (snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount) >= entrustAmount)
                    {
                        handicapPrice = (double)snapshot.OfferInfos[1].Price;
                        handicapAmount = snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount;
                    }
                    else if (snapshot.OfferInfos.Count > 2 && (snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount + snapshot.OfferInfos[2].Amount) >= entrustAmount)
                    {
                        handicapPrice = (double)snapshot.OfferInfos[2].Price;
                        handicapAmount = snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount + snapshot.OfferInfos[2].Amount;
                    }
                    else if (snapshot.OfferInfos.Count > 3 && (snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount + snapshot.OfferInfos[2].Amount + snapshot.OfferInfos[3].Amount) >= entrustAmount)
                    {
                        handicapPrice = (double)snapshot.OfferInfos[3].Price;
                        handicapAmount = snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount + snapshot.OfferInfos[2].Amount + snapshot.OfferInfos[3].Amount;
                    }
                    else if (snapshot.OfferInfos.Count > 4)
                    {
                        // If five levels still fall short of the order, this returns the fifth
                        // price and the five-level total.
                        handicapPrice = (double)snapshot.OfferInfos[4].Price;
                        handicapAmount = snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount + snapshot.OfferInfos[2].Amount + snapshot.OfferInfos[3].Amount + snapshot.OfferInfos[4].Amount;
                    }
                    else
                    {
                        // With no usable offers, the last price is returned with amount 0.
                        handicapPrice = (double)snapshot.LastPrice;
                        handicapAmount = 0;
                    }
                }
                else
                {
                    // The price comes from QuoteHelper. A level 2 to 5 key whose level is missing
                    // from the book reports amount zero.
                    var key = QuoteHelper.GetHandicapKey(priceKey);
                    handicapPrice = QuoteHelper.GetHandicapPrice(snapshot, key);
                    // Amounts are set only when both sides of the book have at least one level.
                    // Buy keys give that single bid level's amount, while sell keys give the
                    // cumulative offer amount up to and including that level.
                    if (snapshot.BidInfos.Count > 0 && snapshot.OfferInfos.Count > 0)
                    {
                        switch (priceKey)
                        {
                            case "BuyOnePrice":
                                handicapAmount = snapshot.BidInfos[0].Amount;
                                break;
                            case "BuyTwoPrice":
                                handicapAmount = snapshot.BidInfos.Count > 1 ? snapshot.BidInfos[1].Amount : 0;
                                break;
                            case "BuyThreePrice":
                                handicapAmount = snapshot.BidInfos.Count > 2 ? snapshot.BidInfos[2].Amount : 0;
                                break;
                            case "BuyFourPrice":
                                handicapAmount = snapshot.BidInfos.Count > 3 ? snapshot.BidInfos[3].Amount : 0;
                                break;
                            case "BuyFivePrice":
                                handicapAmount = snapshot.BidInfos.Count > 4 ? snapshot.BidInfos[4].Amount : 0;
                                break;
                            case "SellOnePrice":
                                handicapAmount = snapshot.OfferInfos[0].Amount;
                                break;
                            case "SellTwoPrice":
                                handicapAmount = snapshot.OfferInfos.Count > 1 ? snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount : 0;
                                break;
                            case "SellThreePrice":
                                handicapAmount = snapshot.OfferInfos.Count > 2 ? snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount + snapshot.OfferInfos[2].Amount : 0;
                                break;
                            case "SellFourPrice":
                                handicapAmount = snapshot.OfferInfos.Count > 3 ? snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount + snapshot.OfferInfos[2].Amount + snapshot.OfferInfos[3].Amount : 0;
                                break;
                            case "SellFivePrice":
                                handicapAmount = snapshot.OfferInfos.Count > 4 ? snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount + snapshot.OfferInfos[2].Amount + snapshot.OfferInfos[3].Amount + snapshot.OfferInfos[4].Amount : 0;
                                break;
                            // Any other key keeps amount 0 while still using the QuoteHelper
                            // price.
                            default:
                                break;
                        }
                    }
                }
            }

            return new ETFComponentCodeHandicapInfo { HandicapPrice = handicapPrice, HandicapAmount = handicapAmount };
        }

        #endregion

        /// <summary>
        /// 计算成分股成本和冲击成本
        /// </summary>
        /// <param name="componentCodeInfo"></param>
        /// <param name="etfExchangeType"></param>
        /// <returns></returns>
        public ETFComponentCostBalanceInfo GetComponentItemCostBalance(ETFComponentInfo componentCodeInfo, string etfExchangeType)
        {
            // All seven outputs start at 0; component code 159900 skips every branch and returns
            // them unchanged.
            double calculateCostBalance = 0, buyCostBalance = 0, sellCostBalance = 0, buyReplaceBalance = 0, sellReplaceBalance = 0, buyImpactBalance = 0, sellImpactBalance = 0;
            if (componentCodeInfo.ComponentCode != "159900")
            {
                // Replace flag '1' on a component whose market differs from the ETF's exchange
                // type is valued as a replacement at last price times unit, with no impact cost.
                // When the markets match, flag '1' falls through to the stock branch.
                if (componentCodeInfo.ComponentMarket != etfExchangeType && componentCodeInfo.ReplaceFlag == '1')
                {
                    buyReplaceBalance = componentCodeInfo.ComponentUnit * (double)componentCodeInfo.LastPrice;
                    sellReplaceBalance = componentCodeInfo.ComponentUnit * (double)componentCodeInfo.LastPrice;

                    buyImpactBalance = 0;
                    sellImpactBalance = 0;
                }
                else if (componentCodeInfo.ReplaceFlag == '3' || componentCodeInfo.ReplaceFlag == '5')//3-必须现金替代  5-普通要填金额
                {
                    // Flags 3 and 5 are valued the same way, at last price times unit, with no
                    // impact.
                    buyReplaceBalance = componentCodeInfo.ComponentUnit * (double)componentCodeInfo.LastPrice;
                    sellReplaceBalance = componentCodeInfo.ComponentUnit * (double)componentCodeInfo.LastPrice;
                    buyImpactBalance = 0;
                    sellImpactBalance = 0;
                }
                else if (componentCodeInfo.ReplaceFlag == '2' || componentCodeInfo.ReplaceFlag == '4' || componentCodeInfo.ReplaceFlag == '6')//必须现金  深交所 上交所 黄金溢价 涉及汇率  现金替代要填金额
                {
                    // Flags 2, 4 and 6 take the fixed ReplaceBalance from the component data
                    // instead of a market value.
                    buyReplaceBalance = (double)componentCodeInfo.ReplaceBalance;
                    sellReplaceBalance = (double)componentCodeInfo.ReplaceBalance;
                    buyImpactBalance = 0;
                    sellImpactBalance = 0;
                }
                else
                {
                    // Any other flag values the stock at last, buy-side and sell-side book prices.
                    // Impact is the gap to last price times unit; for example, unit 100, last
                    // 10.00 and buy price 10.02 give a buy impact of 2.00.
                    calculateCostBalance = componentCodeInfo.ComponentUnit * (double)componentCodeInfo.LastPrice;
                    buyCostBalance = componentCodeInfo.ComponentUnit * (double)componentCodeInfo.BuyHandicapPrice;
                    sellCostBalance = componentCodeInfo.ComponentUnit * (double)componentCodeInfo.SellHandicapPrice;

                    buyImpactBalance = (componentCodeInfo.BuyHandicapPrice - componentCodeInfo.LastPrice) * componentCodeInfo.ComponentUnit;
                    sellImpactBalance = (componentCodeInfo.LastPrice - componentCodeInfo.SellHandicapPrice) * componentCodeInfo.ComponentUnit;
                }
            }

            // Returned for GetETFCodeMonitorInfo to add into its running totals.
            var componentItemInfo = new ETFComponentCostBalanceInfo()
            {
                CalculateCostBalance = calculateCostBalance,
                BuyCostBalance = buyCostBalance,
                SellCostBalance = sellCostBalance,
                BuyReplaceBalance = buyReplaceBalance,
                SellReplaceBalance = sellReplaceBalance,
                BuyImpactBalance = buyImpactBalance,
                SellImpactBalance = sellImpactBalance,
            };
            return componentItemInfo;

        }

    }
}
