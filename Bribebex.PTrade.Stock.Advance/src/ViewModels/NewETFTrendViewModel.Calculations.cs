/*
 * Computes the ETF arbitrage figures for this view model and records new arbitrage runs. Component
 * stocks are priced by walking five levels of the order book. Replacement flags and cash
 * substitution amounts are decided per component, and replacement and cost balances are added into
 * the ETF record, which CalculateTradeInfo turns into IOPV and premium or discount profit. Order
 * quantities for components and the ETF are derived from the basket size, EntrustRatio, holdings
 * and exchange minimum and step sizes, and fills are judged complete against those quantities.
 * AddETFProcessInfo then stores a deep-copied snapshot of components and parameters per trade
 * number, under _tradeTypeInfos_LOCKER.
 */
using DevExpress.Xpf.Bars;
using TORREBEX.Communication;
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using static Bribebex.PTrade.Core.Utility;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class NewETFTrendViewModel : NewETFTrendSingleEntrustModel
	{
        /// <summary>
        /// Trade type tags compared with the tradeType argument of AddETFProcessInfo. The first two
        /// let the entered StockCode replace the ETF code in the process record. The last four
        /// choose which button text is switched to ProcessingButtonContent.
        /// </summary>
        private const string FirstCodeTradeType = "FirstCodeTrade";
        private const string SecondCodeTradeType = "SecondCodeTrade";
        private const string AutoPurchaseTradeType = "AutoPurchase";
        private const string AutoRedeemTradeType = "AutoRedeem";
        private const string BuyBasketAndPurchaseTradeType = "BuyBasketAndPurchase";
        private const string BuyETFAndRedeemTradeType = "BuyETFAndRedeem";
        /// <summary>
        /// Text shown on a trade button once AddETFProcessInfo has registered a process of that
        /// type.
        /// </summary>
        private const string ProcessingButtonContent = "Processing";
        /// <summary>
        /// Local wall-clock format for ProcessInfo.BeginTime, for example 09:31:05; the date is not
        /// kept.
        /// </summary>
        private const string BeginTimeFormat = "HH:mm:ss";
        /// <summary>
        /// A new process starts with an empty end time, which is filled in elsewhere when it
        /// finishes.
        /// </summary>
        private const string EmptyEndTime = "";

		#region NewETFTrendViewModel Functions

		/// <summary>
		/// 获取成分股价格
		/// </summary>
		/// <param name="componentCodeInfo"></param>
		/// <param name="entrustBs"></param>
		/// <param name="componentPriceType"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public double GetComponentCodeHandicapPrice(ETFTrendComponentCodeInfo componentCodeInfo, char entrustBs, string componentPriceType)
        {
            // Works out the average price of filling the handicap quantity, in shares, against
            // five levels of one book side. When entrustBs is '1' the offers are walked, otherwise
            // the bids. Example: level sizes of 1000 and 2000 shares at 10.00 and 10.01, with a
            // handicap total of 1500 shares, give 1000*10.00 + 500*10.01 = 15005, so the price is
            // 15005/1500 ≈ 10.0033.
            QuoteSnapshot quoteSnapshot = componentCodeInfo.Snapshot;
            if (quoteSnapshot == null)
            {
                // Without a snapshot there is no price to use, and 0 is returned.
                return 0;
            }

            #region 计算金额:如果停牌，以前收估值计算金额

            double amount = 0;

            // 停牌，按照前收价格计算
            if (componentCodeInfo.Status == "S") // 停牌
            {
                // A suspended component, status "S", is valued at the previous close without
                // looking at the book.
                return (double)quoteSnapshot.PreClose;
            }


            if (quoteSnapshot.BidInfos.Count < 5 || quoteSnapshot.OfferInfos.Count < 5)
            {
                // With fewer than five levels on either side the book walk cannot index levels 0
                // to 4. The last price is used instead, or the previous close when the last price
                // is 0.
                return (double)(quoteSnapshot.LastPrice == 0 ? quoteSnapshot.PreClose : quoteSnapshot.LastPrice);
            }

            // 引用对象属性非常耗性能，因此这里取出来
            long amount1 = entrustBs == '1' ? quoteSnapshot.OfferInfos[0].Amount * quoteSnapshot.SharesPerHand : quoteSnapshot.BidInfos[0].Amount * quoteSnapshot.SharesPerHand;
            // Each level size is multiplied by SharesPerHand, so all quantities here are in
            // shares, matching totalAmount below.
            long amount2 = entrustBs == '1' ? quoteSnapshot.OfferInfos[1].Amount * quoteSnapshot.SharesPerHand : quoteSnapshot.BidInfos[1].Amount * quoteSnapshot.SharesPerHand;
            long amount3 = entrustBs == '1' ? quoteSnapshot.OfferInfos[2].Amount * quoteSnapshot.SharesPerHand : quoteSnapshot.BidInfos[2].Amount * quoteSnapshot.SharesPerHand;
            long amount4 = entrustBs == '1' ? quoteSnapshot.OfferInfos[3].Amount * quoteSnapshot.SharesPerHand : quoteSnapshot.BidInfos[3].Amount * quoteSnapshot.SharesPerHand;
            long amount5 = entrustBs == '1' ? quoteSnapshot.OfferInfos[4].Amount * quoteSnapshot.SharesPerHand : quoteSnapshot.BidInfos[4].Amount * quoteSnapshot.SharesPerHand;

            // Prices are cast to double once, so the branches below do plain double arithmetic.
            double price1 = entrustBs == '1' ? (double)quoteSnapshot.OfferInfos[0].Price : (double)quoteSnapshot.BidInfos[0].Price;
            double price2 = entrustBs == '1' ? (double)quoteSnapshot.OfferInfos[1].Price : (double)quoteSnapshot.BidInfos[1].Price;
            double price3 = entrustBs == '1' ? (double)quoteSnapshot.OfferInfos[2].Price : (double)quoteSnapshot.BidInfos[2].Price;
            double price4 = entrustBs == '1' ? (double)quoteSnapshot.OfferInfos[3].Price : (double)quoteSnapshot.BidInfos[3].Price;
            double price5 = entrustBs == '1' ? (double)quoteSnapshot.OfferInfos[4].Price : (double)quoteSnapshot.BidInfos[4].Price;

            // GetCodeHandicap chooses the handicap quantity for componentPriceType. It is
            // converted to shares in the same way as the level sizes.
            long totalAmount = GetCodeHandicap(quoteSnapshot, componentPriceType).HandicapAmount * quoteSnapshot.SharesPerHand;
            // The comparisons are strict. A total exactly equal to the first level falls into the
            // next branch with a remainder of 0, which yields the same amount.
            if (totalAmount < amount1)
            {
                amount = totalAmount * price1;
            }                                 
            else if (totalAmount < amount1 + amount2)
            {
                amount = amount1 * price1 + (totalAmount - amount1) * price2;
            }                          
            else if (totalAmount < amount1 + amount2 + amount3)
            {
                amount = amount1 * price1 + amount2 * price2 + (totalAmount - amount1 - amount2) * price3;
            }   
            else if (totalAmount < amount1 + amount2 + amount3 + amount4)
            {
                amount = amount1 * price1 + amount2 * price2 + amount3 * price3 + (totalAmount - amount1 - amount2 - amount3) * price4;
            }   
            else if (totalAmount < amount1 + amount2 + amount3 + amount4 + amount5)
            {
                amount = amount1 * price1 + amount2 * price2 + amount3 * price3 + amount4 * price4 + (totalAmount - amount1 - amount2 - amount3 - amount4) * price5;
            }
            else
            {
                // A total beyond all five levels is priced entirely at the fifth level price, not
                // as the sum of the levels.
                amount = totalAmount*price5;
            }                        
            

            // An amount of 0 comes from a zero total or zero prices. Falling back to last price or
            // previous close here also keeps the division below from using a zero totalAmount.
            if (DoubleHelper.DoubleEquals(amount, 0))
            {
                return (double)(quoteSnapshot.LastPrice == 0 ? quoteSnapshot.PreClose : quoteSnapshot.LastPrice);
            }

            // 计算股价
            double price = amount / totalAmount;

            #endregion

            // The amount is divided by the total shares, giving a per-share average price.
            return price;
        }

        #endregion

        #region NewETFTrendViewModel Private Methods

        /// <summary>
        /// 获取委托状态
        /// </summary>
        /// <param name="quoteSnapshot"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetEntrustStatus(QuoteSnapshot quoteSnapshot)
        {
            // "1" is the default status when none of the checks below match.
            string result = "1";

            // The checks run in order, so a missing snapshot and a stopped stock both give "S".
            // Limit-up is tested before limit-down, and the first match wins.
            if (quoteSnapshot == null)
            {
                result = "S";
            }
            else if (QuoteHelper.IsStopt(quoteSnapshot))
            {
                result = "S";
            }
            else if (QuoteHelper.IsLimitUp(quoteSnapshot, false))
            {
                result = "L";
            }
            else if (QuoteHelper.IsLimitDown(quoteSnapshot, false))
            {
                result = "D";
            }

            return result;
        }

        /// <summary>
        /// 计算成分股替代冻结
        /// </summary>
        /// <param name="componentCodeInfo"></param>
        /// <param name="side"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CalculateComponentCodeReplaceFlag(ETFTrendComponentCodeInfo componentCodeInfo, string side)
        {
            // The result stays false for any side or trade-type combination that does not set it
            // below.
            var isReplace = false;

            switch (side)
            {
                // On the "买入" side, a suspended component is never marked for replacement.
                // Otherwise replacement depends only on ReplaceFlag being '0' or '1'.
                case "买入":
                    if (componentCodeInfo.Status == "S")
                    {
                        isReplace = false;
                    }
                    else
                    {
                        isReplace = (componentCodeInfo.ReplaceFlag == '0' || componentCodeInfo.ReplaceFlag == '1') ? true : false;
                    }
                    break;
                // On the "赎回" side, only a new trade of type 模拟替代 can mark replacement, and only
                // for ReplaceFlag '1' on a component that is not suspended. 转账 and non-new trades
                // give false.
                case "赎回":
                    {
                        if (IsNewTrade)
                        {
                            if (TradeTypeSelected.TradeNoKey == TBTradeTypeList.转账.TradeNoKey)
                            {
                                isReplace = false;
                            }
                            else if (TradeTypeSelected.TradeNoKey == TBTradeTypeList.模拟替代.TradeNoKey)
                            {
                                isReplace = (componentCodeInfo.Status == "S" ? false : componentCodeInfo.ReplaceFlag == '1') ? true : false;
                            }
                        }
                        else
                        {
                            isReplace = false;
                        }
                    }
                    break;
                // Any other side acts like "赎回", except that ReplaceFlag '0' also qualifies under
                // 模拟替代.
                default:
                    {
                        if (IsNewTrade)
                        {
                            if (TradeTypeSelected.TradeNoKey == TBTradeTypeList.转账.TradeNoKey)
                            {
                                isReplace = false;
                            }
                            else if (TradeTypeSelected.TradeNoKey == TBTradeTypeList.模拟替代.TradeNoKey)
                            {
                                isReplace = (componentCodeInfo.Status == "S" ? false : (componentCodeInfo.ReplaceFlag == '0' || componentCodeInfo.ReplaceFlag == '1')) ? true : false;
                            }
                        }
                        else
                        {
                            isReplace = false;
                        }
                    }                  
                    break;
            }

            return isReplace;
        }

        /// <summary>
        /// 计算替代资金
        /// </summary>
        /// <param name="eTFComponentCodeInfo"></param>
        /// <param name="iETFComponentCodeInfo"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalculateReplaceBalance(ETFTrendETFCodeInfo eTFComponentCodeInfo, ETFTrendComponentCodeInfo iETFComponentCodeInfo)
        {
            // Adds one component's contribution to the ETF's running balances. It only adds and
            // never resets them, so the caller has to start from cleared totals for each
            // recalculation.
            if(eTFComponentCodeInfo == null || iETFComponentCodeInfo == null)
            {
                return;
            }

            // Components with this code add nothing to any balance.
            if (iETFComponentCodeInfo.ComponentCode != "LD000000")
            {
                // 1.成分股最新价，无最新价时取前收价
                double dprice = iETFComponentCodeInfo.ComponentLastPrice != 0 ? iETFComponentCodeInfo.ComponentLastPrice : (double)(iETFComponentCodeInfo.Snapshot?.PreClose ?? 0);

                // A component on a different market than the ETF, with ReplaceFlag '1', is valued
                // at full basket size times price on both sides. Example: unit 200 at 10.5 adds
                // 2100 to BuyReplaceBalance and to SellReplaceBalance.
                if (iETFComponentCodeInfo.ComponentMarket != eTFComponentCodeInfo.ExchangeType && iETFComponentCodeInfo.ReplaceFlag == '1')//同一个交易所的不可以替代
                {
                    //跨市场可以替代
                    eTFComponentCodeInfo.BuyReplaceBalance += iETFComponentCodeInfo.ComponentUnit * dprice;
                    eTFComponentCodeInfo.SellReplaceBalance += iETFComponentCodeInfo.ComponentUnit * dprice;
                }
                else
                {
                    // For flags '3' and '5', the code comment calls this absolute replacement. A
                    // positive ReplaceBalance is preferred, and otherwise unit times price is
                    // used.
                    if (iETFComponentCodeInfo.ReplaceFlag == '3' || iETFComponentCodeInfo.ReplaceFlag == '5')//绝对替代
                    {
                        double balance = iETFComponentCodeInfo.ReplaceBalance > 0 ? iETFComponentCodeInfo.ReplaceBalance : iETFComponentCodeInfo.ComponentUnit * dprice;
                        eTFComponentCodeInfo.BuyReplaceBalance += balance;
                        eTFComponentCodeInfo.SellReplaceBalance += balance;
                    }
                    else if (iETFComponentCodeInfo.ReplaceFlag == '2' || iETFComponentCodeInfo.ReplaceFlag == '4' || iETFComponentCodeInfo.ReplaceFlag == '6')//比例替代
                    {
                        // For flags '2', '4' and '6', the code comment calls this proportional
                        // replacement. The stored ReplaceBalance is added as is, even when it is
                        // 0.
                        eTFComponentCodeInfo.BuyReplaceBalance += iETFComponentCodeInfo.ReplaceBalance;
                        eTFComponentCodeInfo.SellReplaceBalance += iETFComponentCodeInfo.ReplaceBalance;
                    }
                    else
                    {
                        // All other components, including '0' and same-market '1', are counted as
                        // stock to trade. They are costed at separate buy and sell handicap
                        // prices, so the buy and sell IOPV can differ.
                        eTFComponentCodeInfo.BuyCostBalance += iETFComponentCodeInfo.ComponentUnit * iETFComponentCodeInfo.BuyHandicapPrice;
                        eTFComponentCodeInfo.SellCostBalance += iETFComponentCodeInfo.ComponentUnit * iETFComponentCodeInfo.SellHandicapPrice;
                    }
                }
            }
        }

        /// <summary>
        /// 计算交易信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalculateTradeInfo(ETFTrendETFCodeInfo fTFComponentCodeInfo)
        {
            // 溢价:按照已挂买入价成交后计算买入均价，即：用卖出价计算价差
            fTFComponentCodeInfo.PremiumSell = GetCashSubstitution(fTFComponentCodeInfo, '2');
            // IOPV
            fTFComponentCodeInfo.BuyIOPV = ((fTFComponentCodeInfo.BuyCostBalance + fTFComponentCodeInfo.BuyReplaceBalance + fTFComponentCodeInfo.CashBalance) / fTFComponentCodeInfo.ReportUnit);
            // 溢价套利利润
            fTFComponentCodeInfo.PremiumProfit = ((fTFComponentCodeInfo.PremiumSell - fTFComponentCodeInfo.BuyIOPV) * fTFComponentCodeInfo.ReportUnit);
            // 贴水:按照已挂卖出价成交后计算买入均价，即：用买入价计算价差
            fTFComponentCodeInfo.SellIOPV = ((fTFComponentCodeInfo.SellCostBalance + fTFComponentCodeInfo.SellReplaceBalance + fTFComponentCodeInfo.CashBalance) / fTFComponentCodeInfo.ReportUnit);
            // Reads the cost, replace and cash balances that CalculateReplaceBalance accumulated,
            // so it has to run after all components have been added. Example: buy cost 900000, buy
            // replace 100000 and cash 5000 over a ReportUnit of 1000000 give a BuyIOPV of 1.005. A
            // PremiumSell of 1.010 then gives a PremiumProfit of 0.005*1000000 = 5000.
            fTFComponentCodeInfo.DiscountBuy = GetCashSubstitution(fTFComponentCodeInfo, '1');
            // 贴水套利利润
            fTFComponentCodeInfo.DiscountProfit = ((fTFComponentCodeInfo.SellIOPV - fTFComponentCodeInfo.DiscountBuy) * fTFComponentCodeInfo.ReportUnit);
        }

        /// <summary>
        /// 计算成分股实际申赎数量
        /// 成分股的实际股票数量以ETF的比例进行最大只小于找的方式计算
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int CalculateComponentCodeEntrustAmount(ETFTrendComponentCodeInfo etfTrendComponentCodeInfo)
        {
            // Stays 0 for a new trade whose type is neither 模拟替代 nor 转账, and for flags other than
            // '0' or '1'.
            var entrust_amount = 0;

            // Example: unit 300, basket units 2 and ratio 50 give 300*2*50/100 = 300 shares.
            var c_amount = etfTrendComponentCodeInfo.ComponentUnit * ETFComponentEntrustUnit * EntrustRatio / 100;// 套利份数 * 套利成分股基准数量 * 系数
            var aminMin = GetEntrustAmountMin(etfTrendComponentCodeInfo); 
            // A quantity below the exchange minimum from GetEntrustAmountMin becomes 0 before any
            // holdings are subtracted.
            var eamount = c_amount < aminMin ? 0 : c_amount;// 实际委托数量
            if (IsNewTrade)
            {
                if (TradeTypeSelected.TradeNoKey == TBTradeTypeList.模拟替代.TradeNoKey) // 模拟替代
                {
                    if (etfTrendComponentCodeInfo.ReplaceFlag == '0' || etfTrendComponentCodeInfo.ReplaceFlag == '1') // 必须替代或可选替代
                    {
                        if (etfTrendComponentCodeInfo.IsReplace) // 替代
                        {
                            entrust_amount = 0;
                        }
                        else if (etfTrendComponentCodeInfo.IsPosition) // ！替代 && 已持仓
                        {                            
                            // Only the shortfall over the current holding is ordered. A holding at
                            // or above the target gives 0, and the shortfall is rounded by
                            // Utility.Round to AmountInterval.
                            entrust_amount = Utility.Round(etfTrendComponentCodeInfo.HoldAmount >= eamount ? 0 : eamount - etfTrendComponentCodeInfo.HoldAmount, etfTrendComponentCodeInfo.AmountInterval, RoundType.Round);
                        }
                        else // 不替代 && 未持仓
                        {
                            entrust_amount = Utility.Round(eamount, etfTrendComponentCodeInfo.AmountInterval, RoundType.Round);
                        }
                    }
                }
                else if (TradeTypeSelected.TradeNoKey == TBTradeTypeList.转账.TradeNoKey)
                {
                    if (etfTrendComponentCodeInfo.ReplaceFlag == '0' || etfTrendComponentCodeInfo.ReplaceFlag == '1') // 必须替代或可选替代
                    {
                        // Under 转账 the order is capped by EnableAmount. A non-positive available
                        // amount gives 0, and a smaller one is ordered in full after rounding.
                        if (etfTrendComponentCodeInfo.EnableAmount <= 0)
                        {
                            entrust_amount = 0;
                        }
                        else if (etfTrendComponentCodeInfo.EnableAmount < eamount)
                        {
                            entrust_amount = Utility.Round(etfTrendComponentCodeInfo.EnableAmount, etfTrendComponentCodeInfo.AmountInterval, RoundType.Round);
                        }
                        else
                        {
                            entrust_amount = Utility.Round(eamount, etfTrendComponentCodeInfo.AmountInterval, RoundType.Round);
                        }
                    }
                }
            }
            else
            {
                // For a trade that is not new, the stored CalculateEntrustAmount is returned
                // unchanged.
                entrust_amount = etfTrendComponentCodeInfo.CalculateEntrustAmount;
            }

            return entrust_amount;
        }

        /// <summary>
        /// 指定份数内计算当前成分股定价下的替代金额
        /// </summary>
        /// <param name="etfTrendComponentCodeInfo">计算替代交易金额的成分股</param>
        /// <param name="buyORSell">买卖标志</param>
        /// <returns>替代交易金额</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double CalculateComponentReplaceBalance(ETFTrendComponentCodeInfo etfTrendComponentCodeInfo, char buyORSell)
        {
            // Components with flags other than '0' or '1' return their stored ReplaceBalance with
            // no pricing.
            if (etfTrendComponentCodeInfo.ReplaceFlag == '0' || etfTrendComponentCodeInfo.ReplaceFlag == '1')
            {
                if (etfTrendComponentCodeInfo.IsReplace)
                {
                    var price = 0.00;
                    // Components on the "HK" market are priced at the previous close. Others use
                    // the buy price when buyORSell is '1' and the sell price otherwise.
                    if (etfTrendComponentCodeInfo.ComponentMarket == "HK")
                    {
                        price = etfTrendComponentCodeInfo.PreClose;
                    }
                    else
                    {
                        price = buyORSell == '1' ? etfTrendComponentCodeInfo.ComponentBuyPrice : etfTrendComponentCodeInfo.ComponentSellPrice;
                    }

                    // Unlike CalculateComponentCodeEntrustAmount, this rounds to AmountInterval
                    // before the minimum check, and it ignores holdings.
                    var eamount = Utility.Round(etfTrendComponentCodeInfo.ComponentUnit * ETFComponentEntrustUnit * EntrustRatio / 100, etfTrendComponentCodeInfo.AmountInterval, RoundType.Round);
                    var aminMin = GetEntrustAmountMin(etfTrendComponentCodeInfo);
                    var entrust_amount = eamount < aminMin ? 0 : eamount;
                    // The cash needed is quantity times price marked up by ReplaceRatio. Example:
                    // 300 shares at 10 with a ratio of 0.1 give 300*10*1.1 = 3300.
                    return entrust_amount * price * (1 + etfTrendComponentCodeInfo.ReplaceRatio);
                }                    

                // A component that is not replaced is valued at its current EntrustAmount and the
                // side's price.
                return buyORSell == '1'
                    ? etfTrendComponentCodeInfo.EntrustAmount * etfTrendComponentCodeInfo.ComponentBuyPrice
                    : etfTrendComponentCodeInfo.EntrustAmount * etfTrendComponentCodeInfo.ComponentSellPrice;
            }
            return etfTrendComponentCodeInfo.ReplaceBalance;
        }

        /// <summary>
        /// 计算成分股实际申赎数量
        /// 成分股的实际股票数量以ETF的比例进行最大只小于找的方式计算
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int CalculateEntrustAmount(ETFTrendComponentCodeInfo etfTrendComponentCodeInfo)
        {
            var entrust_amount = 0;

            // The factor 100/100 leaves the full basket quantity, so EntrustRatio has no effect
            // here, unlike CalculateComponentCodeEntrustAmount.
            var c_amount = etfTrendComponentCodeInfo.ComponentUnit * ETFComponentEntrustUnit * 100 / 100;// 套利份数 * 套利成分股基准数量 * 系数
            var stockTypeCode = "218001";
            if (null != etfTrendComponentCodeInfo.Snapshot)
            {
               if(etfTrendComponentCodeInfo.Snapshot.MarketCode == "XSHG")
                {
                    // An XSHG snapshot switches the stock type code used to look up the step.
                    // Without a snapshot the default code is used.
                    stockTypeCode = "385402"; 
                }
            }                
            // The step comes from TradeHelper.GetAmountStep, not from AmountInterval. No minimum
            // quantity check is applied in this method.
            var amountStep = TradeHelper.GetAmountStep(stockTypeCode,
                etfTrendComponentCodeInfo.ComponentMarket, SecuUser.NodeType, "", ' ');
            // Holdings are subtracted only under 模拟替代. Trades that are not new, and other trade
            // types, return 0.
            if (IsNewTrade && TradeTypeSelected.TradeNoKey == TBTradeTypeList.模拟替代.TradeNoKey) // 模拟替代
            {
                if (etfTrendComponentCodeInfo.ReplaceFlag == '0' || etfTrendComponentCodeInfo.ReplaceFlag == '1') // 必须替代或可选替代
                {
                    if (etfTrendComponentCodeInfo.IsReplace) // 替代
                    {
                        entrust_amount = 0;
                    }
                    else if (etfTrendComponentCodeInfo.IsPosition) // ！替代 && 已持仓
                    {
                        entrust_amount = Utility.Round(etfTrendComponentCodeInfo.HoldAmount >= c_amount ? 0 : c_amount - etfTrendComponentCodeInfo.HoldAmount, amountStep, RoundType.Round);
                    }
                    else // 不替代 && 未持仓
                    {
                        entrust_amount = Utility.Round(c_amount, amountStep, RoundType.Round);
                    }
                }
            }
            else if (IsNewTrade && TradeTypeSelected.TradeNoKey == TBTradeTypeList.转账.TradeNoKey) // 转账
            {
                // Under 转账 the basket quantity is capped by EnableAmount, which matches
                // CalculateComponentCodeEntrustAmount except for the step used.
                if (etfTrendComponentCodeInfo.ReplaceFlag == '0' || etfTrendComponentCodeInfo.ReplaceFlag == '1') // 必须替代或可选替代
                {
                    if (etfTrendComponentCodeInfo.EnableAmount <= 0)
                    {
                        entrust_amount = 0;
                    }
                    else if (etfTrendComponentCodeInfo.EnableAmount < c_amount)
                    {
                        entrust_amount = Utility.Round(etfTrendComponentCodeInfo.EnableAmount, amountStep, RoundType.Round);
                    }
                    else
                    {
                        entrust_amount = Utility.Round(c_amount, amountStep, RoundType.Round);
                    }
                }
            }

            return entrust_amount;
        }

        /// <summary>
        /// 设置成分股是否替代状态
        /// </summary>
        /// <param name="isReplace"></param>
        /// <param name="componentCodeKey"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetComponentCodeReplace(bool isReplace, ETFTrendCodeKey componentCodeKey)
        {
			// The dictionary indexer throws if componentCodeKey is missing. Clearing IsReplace
			// first makes both branches start from a component that is not replaced.
			ETFComponentCodesDictionary[componentCodeKey].IsReplace = false;
			if (isReplace)
            {
                ETFComponentCodesDictionary[componentCodeKey].EntrustAmount = 0;
                // Replacing sets the order quantity to zero and turns the computed quantity into
                // cash at last price plus ReplaceRatio. The quantity is read before IsReplace
                // is set, so it reflects the unreplaced order quantity.
                double replaceBalance = CalculateComponentCodeEntrustAmount(ETFComponentCodesDictionary[componentCodeKey]) * (1 + ETFComponentCodesDictionary[componentCodeKey].ReplaceRatio) * ETFComponentCodesDictionary[componentCodeKey].ComponentLastPrice;
                // Example: 300 shares with ReplaceRatio 0.1 at a last price of 10 store 3300 as
                // the replace balance.
                ETFComponentCodesDictionary[componentCodeKey].ReplaceBalance = replaceBalance;
                ETFComponentCodesDictionary[componentCodeKey].IsReplace = true;
            }
            else
            {
                // Not replacing restores the computed order quantity and clears any cash replace
                // balance.
                var iEntrustAmount = CalculateComponentCodeEntrustAmount(ETFComponentCodesDictionary[componentCodeKey]);
                var iReplaceRatio = ETFComponentCodesDictionary[componentCodeKey].ReplaceRatio;
                var iComponentLastPrice = ETFComponentCodesDictionary[componentCodeKey].ComponentLastPrice;
                ETFComponentCodesDictionary[componentCodeKey].EntrustAmount = iEntrustAmount;
                ETFComponentCodesDictionary[componentCodeKey].ReplaceBalance = 0;
            }
        }

        /// <summary>
        /// 获取成分股委托数量步长
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int CalculateComponentCodeIndex(ETFTrendComponentCodeInfo etfTrendComponentCodeInfo)
        {
            // Returns the exchange amount step. It uses the same stock type choice as
            // CalculateEntrustAmount, so both read the same step for a component.
            var indexNum = 0;

            var stockTypeCode = "218001";
            if (null != etfTrendComponentCodeInfo.Snapshot)
            {
                if (etfTrendComponentCodeInfo.Snapshot.MarketCode == "XSHG")
                {
                    stockTypeCode = "385402";
                }
            }
           // The result is whatever TradeHelper.GetAmountStep returns, and it is not checked here.
           indexNum = TradeHelper.GetAmountStep(stockTypeCode,etfTrendComponentCodeInfo.ComponentMarket, SecuUser.NodeType, "", ' ');

            return indexNum;
        }

        /// <summary>
        /// 判断成分股是否已成交完成
        /// </summary>
        /// <param name="componentCodeInfo"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsComponentCodeComplete(ETFTrendComponentCodeInfo componentCodeInfo)
        {
            // A component counts as complete only once something has filled, the remainder is
            // below the exchange minimum, and no quantity is still waiting.
            int dealAmount;
            int waitAmount;
            // The deal and wait quantities are read together under _componentDictionary_LOCKER so that both come
            // from the same update.
            lock (_componentDictionary_LOCKER)
            {
                dealAmount = componentCodeInfo.DealAmount;
                waitAmount = componentCodeInfo.WaitAmount;
            }

            // Nothing filled yet means not complete, even when the target quantity is 0.
            if (dealAmount == 0)
            {
                return false;
            }

            int amountMin = GetEntrustAmountMin(componentCodeInfo);
            // Example: a target of 1000, 950 filled, a minimum of 100 and nothing waiting give a
            // remainder of 50, which is below 100, so the component is complete.
            if (componentCodeInfo.CalculateEntrustAmount - dealAmount < amountMin && waitAmount == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 根据成交数量、挂单数量和应委托数量判断是否已成交完成
        /// </summary>
        /// <param name="dealAmount">成交数量</param>
        /// <param name="waitAmount">挂单数量</param>
        /// <param name="entrustAmount">应委托数量</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsAmountComplete(int dealAmount, int waitAmount, int entrustAmount)
        {
            // Same rule as IsComponentCodeComplete, but the caller supplies the target, and the
            // minimum is fixed at 100.
            if (dealAmount == 0)
            {
                return false;
            }

            // Example: target 1000, dealt 920, wait 0 give a remainder of 80, which is below 100,
            // so the result is true. With wait 10 the result is false.
            int amountMin = 100;
            if (entrustAmount - dealAmount < amountMin && waitAmount == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 计算ETF应委托数量，已持仓时扣除持仓数量
        /// </summary>
        /// <param name="etfCodeInfo"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int CalculateETFEntrustAmount(ETFTrendETFCodeInfo etfCodeInfo)
        {
            // Looks up the ETF by fund code and exchange. An ETF not in ETF_OptionDictionary gives
            // 0.
            ETFTrendCodeKey etfCodeKey = new ETFTrendCodeKey(etfCodeInfo.FundCode, etfCodeInfo.ExchangeType);
            if (ETF_OptionDictionary.TryGetValue(etfCodeKey, out ETFTrendETFCodeInfo etfInfo))
            {
                // The product is computed in long before the cast to int, then rounded with a step
                // of 100. Example: ReportUnit 1000000, basket units 2 and ratio 50 give 1000000.
                int entrustAmount = Utility.Round((int)((long)etfInfo.ReportUnit * ETFComponentEntrustUnit * EntrustRatio / 100), 100, RoundType.Round);
                // With IsPosition set, the current ETF holding is subtracted. A holding above the
                // target gives 0, and no position found counts as 0 held.
                if (IsPosition)
                {
                    Dictionary<ETFTrendCodeKey, PositionQryResponse> positions = GetETFComponentPosition();
                    int holdAmount = 0;
                    if (positions.TryGetValue(etfCodeKey, out PositionQryResponse position))
                    {
                        holdAmount = position.CurrentAmount;
                    }

                    if (holdAmount <= entrustAmount)
                    {
                        return entrustAmount - holdAmount;
                    }

                    return 0;
                }

                return entrustAmount;
            }

            return 0;
        }

        /// <summary>
        /// 查找成分股最小委托数量
        /// </summary>
        /// <param name="componentCodeInfo"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetEntrustAmountMin(ETFTrendComponentCodeInfo componentCodeInfo)
        {
            // A null component gives a minimum of 0, so callers compare against 0 and keep their
            // quantity.
            int amountMin = 0;
            if(null != componentCodeInfo)
            {
                string stockType = "218001";
                if (componentCodeInfo.Snapshot != null)
                {
                    // When a snapshot exists, its market code is mapped to a stock type. Otherwise
                    // the default type is used.
                    stockType = MarketExchangeTypeHelper.MarketCodeToStockType(componentCodeInfo.Snapshot.MarketCode);
                }
                amountMin = TradeHelper.GetAmountMin(stockType,
                    componentCodeInfo.ComponentMarket, SecuUser.NodeType, "", ' ');
            }         
            return amountMin;
        }

        #endregion



        /// <summary>
        /// 是否检测T-1交易日期
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsCheckTradeDay()
        {
            // When the trade-day check is switched off in the settings, trading is allowed at
            // once.
            if (ETF_TradeSettingInfo.IsCheckETFTradeDay == false)
            {
                return true;
            }

            // Stays false unless the selected ETF's record matches the trade date.
            bool check = false;

            // 查找交易日期为T-1申请记录，若不存在则允许交易，存在则不允许交易
            ETFTrendCodeKey etfTrendCodeKey = new ETFTrendCodeKey(SelectedETFCodeInfo.FundCode, SelectedETFCodeInfo.ExchangeType);
            if (ETF_OptionDictionary.TryGetValue(etfTrendCodeKey, out ETFTrendETFCodeInfo etfComponentCodeInfo))
            {
                // This returns true only when the ETF's TradingDay equals TradeDate, and
                // false when the ETF is not in the dictionary.
                if (etfComponentCodeInfo.TradingDay == TradeDate)
                {
                    check = true;
                }
            }

            return check;
        }

        /// <summary>
        /// 添加ETF套利流程信息，并保存当前交易参数
        /// </summary>
        /// <param name="tradeNo">流程编号</param>
        /// <param name="tradeType">套利类型</param>
        /// <param name="isStockCodeEntrust">是否按输入代码委托</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddETFProcessInfo(int tradeNo, string tradeType, bool isStockCodeEntrust)
        {
            // Sets up a new arbitrage run. It updates the live components, builds the process row
            // shown in ETFProcessInfos, and stores a snapshot of all parameters under tradeNo.
            ETFTrendProcessInfo processInfo = new ETFTrendProcessInfo();

            ETFTrendCodeKey[] componentCodeKeys = ETFComponentCodesDictionary.Keys.ToArray();
            for (int index = 0; index < componentCodeKeys.Length; index++)
            {
                // The values read from this copy were taken before the flag and quantity updates
                // below. ReplaceBalance is therefore summed as it stood at the start.
                ETFTrendComponentCodeInfo componentCodeInfo = DataHelper.DeepCopy(ETFComponentCodesDictionary[componentCodeKeys[index]]);
                if (componentCodeInfo.ReplaceFlag == '0' || componentCodeInfo.ReplaceFlag == '1')
                {
                    // The schedule is shown only for flags '0' and '1', the components that this
                    // class trades as stock. The replace and position columns are hidden for every
                    // component.
                    ETFComponentCodesDictionary[componentCodeKeys[index]].IsScheduleVisibility = true;
                }
                else
                {
                    ETFComponentCodesDictionary[componentCodeKeys[index]].IsScheduleVisibility = false;
                }
                ETFComponentCodesDictionary[componentCodeKeys[index]].IsReplaceVisibility = false;
                ETFComponentCodesDictionary[componentCodeKeys[index]].IsPositionVisibility = false;
                if (componentCodeInfo.Status != "S")
                {
                    // Suspended components keep their previous CalculateEntrustAmount. The new
                    // value is computed from the copy but written to the live entry.
                    ETFComponentCodesDictionary[componentCodeKeys[index]].CalculateEntrustAmount = CalculateEntrustAmount(componentCodeInfo);
                }
                processInfo.ReplaceBalance += componentCodeInfo.ReplaceBalance;
            }

            processInfo.IsChecked = false;
            processInfo.TradeNo = tradeNo;
            // StockCode is used only when entering by code for a first-code or second-code trade.
            // All other cases use the selected ETF's fund code.
            if (isStockCodeEntrust && (tradeType == FirstCodeTradeType || tradeType == SecondCodeTradeType))
            {
                processInfo.ETFCode = StockCode;
            }
            else
            {
                processInfo.ETFCode = SelectedETFCodeInfo.FundCode;
            }

            ETFTrendCodeKey etfCodeKey = new ETFTrendCodeKey(SelectedETFCodeInfo.FundCode, SelectedETFCodeInfo.ExchangeType);
            // This indexer throws if the selected ETF is missing from ETF_OptionDictionary.
            ETFTrendETFCodeInfo etfCodeInfo = ETF_OptionDictionary[etfCodeKey];
            processInfo.ExchangeType = etfCodeInfo.ExchangeType;
            // Direction, status and entrust count come from tradeNo and tradeType, through helpers
            // defined elsewhere in this class.
            processInfo.Direction = GetDirection(tradeType);
            processInfo.BasketUnit = ETFComponentEntrustUnit;
            processInfo.Status = GetTradeStatus(tradeNo, tradeType);
            processInfo.CompleteCount = 0;
            processInfo.EntrustCount = GetHadEntrustCount(tradeNo, tradeType);
            processInfo.CashBalance = etfCodeInfo.CashBalance;
            processInfo.BuyBalance = 0;
            processInfo.SellBalance = 0;
            processInfo.BeginTime = DateTime.Now.ToString(BeginTimeFormat);
            processInfo.EndTime = EmptyEndTime;
            processInfo.TradeType = tradeType;
            processInfo.HasError = false;
            processInfo.ProcessErrorInfos = new List<string>();
            processInfo.ETFCodeEntrustNos = new List<ETFTrendEntrustKey>();
            // The row is added to the visible list before the trade parameters are saved below.
            ETFProcessInfos.Add(processInfo);

            // 保存流程对应的交易参数
            ETFTrendTradeInfo tradeInfo = new ETFTrendTradeInfo();
            tradeInfo.ETFProcesDate = TradeDate;
            // The process record is deep-copied, so later changes to the visible row do not alter
            // the saved parameters.
            tradeInfo.ProcessInfo = DataHelper.DeepCopy(processInfo);

            Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo> componentCodesDictionary = new Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo>();
            // This second copy is taken after the loop above, so the saved components include the
            // new CalculateEntrustAmount and visibility flags.
            ETFTrendCodeKey[] copyCodeKeys = ETFComponentCodesDictionary.Keys.ToArray();
            for (int index = 0; index < copyCodeKeys.Length; index++)
            {
                ETFTrendComponentCodeInfo componentCodeInfo = DataHelper.DeepCopy(ETFComponentCodesDictionary[copyCodeKeys[index]]);
                componentCodesDictionary.Add(copyCodeKeys[index], componentCodeInfo);
            }
            tradeInfo.ComponentCodesDictionary = componentCodesDictionary;

            tradeInfo.TradePramInfo.ETFEntrustAmount = ETFEntrustAmount;
            // Unlike CalculateETFEntrustAmount, this target ignores EntrustRatio and is not
            // rounded. Example: ReportUnit 1000000 with 2 basket units gives 2000000.
            int etfCalculateEntrustAmount = etfCodeInfo.ReportUnit * ETFComponentEntrustUnit;
            if (IsPosition)
            {
                int holdAmount = 0;
                if (GetETFComponentPosition().TryGetValue(etfCodeKey, out PositionQryResponse position))
                {
                    holdAmount = position.CurrentAmount;
                }
                // A holding above the target gives 0. An equal holding also gives 0 through the
                // subtraction.
                etfCalculateEntrustAmount = holdAmount > etfCalculateEntrustAmount ? 0 : etfCalculateEntrustAmount - holdAmount;
            }
            tradeInfo.TradePramInfo.ETFCalculateEntrustAmount = etfCalculateEntrustAmount;
            tradeInfo.TradePramInfo.ETFDealAmount = ETFDealAmount;
            tradeInfo.TradePramInfo.ETFWaitAmount = ETFWaitAmount;
            tradeInfo.TradePramInfo.ETFSchedule = ETFSchedule;
            tradeInfo.TradePramInfo.IsETFComplete = IsETFComplete;
            tradeInfo.TradePramInfo.BasketUnit = ETFComponentEntrustUnit;
            tradeInfo.TradePramInfo.EntrustRatio = EntrustRatio;
            tradeInfo.TradePramInfo.IsPosition = IsPosition;
            tradeInfo.TradePramInfo.ExceptBuyUpCode = ExceptBuyUpCode;
            tradeInfo.TradePramInfo.ExceptBuyDownCode = ExceptBuyDownCode;
            tradeInfo.TradePramInfo.ExceptSellUpCode = ExceptSellUpCode;
            tradeInfo.TradePramInfo.ExceptSellDownCode = ExceptSellDownCode;
            // Entrust records for this trade start empty and are filled in after the process has
            // been saved.
            tradeInfo.EntrustInfosDictionary = new Dictionary<ETFTrendEntrustKey, EntrustQryResponse>();

            lock (_tradeTypeInfos_LOCKER)
            {
                // Dictionary.Add throws if tradeNo is already registered. The lock guards
                // TradeNoInfosDictionary against other users of _tradeTypeInfos_LOCKER.
                TradeNoInfosDictionary.Add(tradeNo, tradeInfo);
            }

            // 更新对应按钮显示
            if (tradeType == AutoPurchaseTradeType)
            {
                // Only the four automatic trade types change a button. First-code and second-code
                // trades leave every button as it is.
                AutoPurchaseButtonContent = ProcessingButtonContent;
            }
            else if (tradeType == AutoRedeemTradeType)
            {
                AutoRedeemButtonContent = ProcessingButtonContent;
            }
            else if (tradeType == BuyBasketAndPurchaseTradeType)
            {
                BuyBasketAndPurchaseButtonContent = ProcessingButtonContent;
            }
            else if (tradeType == BuyETFAndRedeemTradeType)
            {
                BuyETFAndRedeemButtonContent = ProcessingButtonContent;
            }
        }
    }
}
