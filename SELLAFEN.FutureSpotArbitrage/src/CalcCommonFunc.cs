/*
 * Works out order prices for the futures and stock legs of an arbitrage, and also offers small
 * helpers for long values and market codes. CalcOffsetPrice reads a BasisMonitorCalc and picks the
 * build or close side, then the future or stock leg. It takes that leg's quote snapshot, tick
 * size, direction and handicap settings, using either the manual overrides or the per-instrument
 * values. It turns the handicap offset into a signed price offset and passes it to the matching
 * price method. That method reads a base price from the snapshot, adds the offset and clamps the
 * result through GetRealDealPrice, where the offset's sign decides whether UpPrice or DownPrice
 * applies.
 */
using SELLAFEN.Common;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using System;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 计算-公共方法
    /// </summary>
    public class CalcCommonFunc : Region
    {

        #region 内部方法

        /// <summary>
        /// 小值
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        public long MinValue(long value1, long value2)
        {
            // On a tie value2 is returned, which equals value1, so the result is the smaller value
            // in every case.
            return (value2 > value1 ? value1 : value2);
        }
        /// <summary>
        /// 大值
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private long Maxlong(long a, long b)
        {
            // On a tie b is returned, and since both are equal the result is still the larger
            // value.
            return a > b ? a : b;
        }

        /// <summary>
        /// 截取市场标识市场代码
        /// </summary>
        /// <param name="marketCode"></param>
        /// <returns></returns>
        public string GetNewMarketCode(string marketCode)
        {
            string[] code = new string[3];
            // The array from Split replaces the one created above, and element 0 is the text
            // before the first dot, e.g. "600000.SH" gives "600000"; a code with no dot comes back
            // whole.
            code = marketCode.Split('.');
            return code[0];
        }

        /// <summary>
        /// 获取关系成交价格
        /// </summary>
        /// <param name="closerecord"></param>
        /// <param name="dealPrice"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        private double GetRealDealPrice(QuoteSnapshot closerecord, double dealPrice, double direction)
        {
            double realDealPrice = 0;
            // Callers pass the offset as direction. A positive offset caps the price at UpPrice,
            // e.g. 11.05 with UpPrice 11.00 gives 11.00. A zero or negative offset raises the
            // price to at least DownPrice, e.g. 8.95 with DownPrice 9.00 gives 9.00.
            if (direction > 0)
            {
                realDealPrice = (double)closerecord.UpPrice > dealPrice ? dealPrice : (double)closerecord.UpPrice;
            }
            else
            {
                realDealPrice = dealPrice > (double)closerecord.DownPrice ? dealPrice : (double)closerecord.DownPrice;
            }
            return realDealPrice;
        }

        /// <summary>
        /// 计算偏移后的价格
        /// </summary>
        /// <param name="CalcResult"></param>
        /// <param name="stockFullCode"></param>
        /// <param name="BuildOrCloseFlag"></param>
        /// <param name="TradeCategories"></param>
        /// <returns></returns>
        public double CalcOffsetPrice(BasisMonitorCalc CalcResult, string stockFullCode, ArbitrageDirectionEnum BuildOrCloseFlag, ArbitrageTradeCategoriesEnum TradeCategories)
        {
            double newPrice = 0;

            double offset = 0;
            QuoteSnapshot snap;
            int handicapOffset = 0;
            double priceTick = 0;
            SecurityBsDirectionEnum Directions;
            FutureDirections directions;

            #region 建仓

            // Any flag other than BuildArbitrage falls through to the close branch.
            if (BuildOrCloseFlag == ArbitrageDirectionEnum.BuildArbitrage)
            {

                #region 买卖期货
                // Only the exact build future code is priced as a future, and every other code is
                // looked up as a stock in buildStockValue, so it must be a key there.
                if (stockFullCode == CalcResult.buildFutureCode)
                {
                    snap = CalcResult.buildFutureValue[stockFullCode].LastQuote;
                    // The future's tick size comes from the build spot setting's index, not from
                    // the future entry, while stocks use their own Hops.
                    priceTick = CalcResult.calcBuildCloseSetting.BuildSpotCode.Index.PriceTick;
                    directions = CalcResult.buildFutureValue[stockFullCode].FutureDirection;

                    FutureHandicap buySellHandicapSetting;
                    #region 变换手动自动参数
                    // Manual deals use the single manual handicap and offset for this leg, and any
                    // other trade category uses the settings stored on the instrument's own entry.
                    if (TradeCategories == ArbitrageTradeCategoriesEnum.ManualDeal)
                    {
                        buySellHandicapSetting = CalcResult.manualBuildFutureHandicap;
                        handicapOffset = CalcResult.manualBuildFutureOffset;
                    }
                    else
                    {
                        buySellHandicapSetting = CalcResult.buildFutureValue[stockFullCode].BuySellHandicap;
                        handicapOffset = CalcResult.buildFutureValue[stockFullCode].HandicapOffset;
                    }
                    #endregion

                    // The offset is computed first because its sign also chooses which price limit
                    // the clamp applies.
                    offset = GetFutureOffsetPrice(directions, handicapOffset, priceTick);
                    newPrice = GetFutureLastPriceByBuySellHandicap(snap, buySellHandicapSetting, offset);
                }
                #endregion
                #region 买卖个股
                else
                {
                    snap = CalcResult.buildStockValue[stockFullCode].LastQuote;
                    priceTick = CalcResult.buildStockValue[stockFullCode].Hops;
                    Directions = CalcResult.buildStockValue[stockFullCode].BsDirection;

                    Handicap buySellHandicapSetting;
                    #region 变换手动自动参数
                    if (TradeCategories == ArbitrageTradeCategoriesEnum.ManualDeal)
                    {
                        buySellHandicapSetting = CalcResult.manualBuildSpotHandicap;
                        handicapOffset = CalcResult.manualBuildSpotOffset;
                    }
                    else
                    {
                        buySellHandicapSetting = CalcResult.buildStockValue[stockFullCode].BuySellHandicap;
                        handicapOffset = CalcResult.buildStockValue[stockFullCode].HandicapOffset;
                    }
                    #endregion

                    offset = GetStockOffsetPrice(Directions, handicapOffset, priceTick);
                    newPrice = GetStockLastPriceByBuySellHandicap(snap, buySellHandicapSetting, offset);
                }
                #endregion
            }

            #endregion

            #region 平仓

            else
            {
                #region 买卖期货
                // The close side mirrors the build side with closeFutureCode, closeFutureValue and
                // closeStockValue, and its future tick size comes from CloseSpot's index.
                if (stockFullCode == CalcResult.closeFutureCode)
                {
                    snap = CalcResult.closeFutureValue[stockFullCode].LastQuote;
                    directions = CalcResult.closeFutureValue[stockFullCode].FutureDirection;
                    priceTick = CalcResult.calcBuildCloseSetting.CloseSpot.Index.PriceTick;

                    FutureHandicap buySellHandicapSetting;
                    #region 变换手动自动参数
                    if (TradeCategories == ArbitrageTradeCategoriesEnum.ManualDeal)
                    {

                        buySellHandicapSetting = CalcResult.manualCloseFutureHandicap;
                        handicapOffset = CalcResult.manualCloseFutureOffset;
                    }
                    else
                    {
                        buySellHandicapSetting = CalcResult.closeFutureValue[stockFullCode].BuySellHandicap;
                        handicapOffset = CalcResult.closeFutureValue[stockFullCode].HandicapOffset;

                    }
                    #endregion

                    offset = GetFutureOffsetPrice(directions, handicapOffset, priceTick);
                    newPrice = GetFutureLastPriceByBuySellHandicap(snap, buySellHandicapSetting, offset);
                }
                #endregion
                #region 买卖个股
                else
                {
                    snap = CalcResult.closeStockValue[stockFullCode].LastQuote;
                    priceTick = CalcResult.closeStockValue[stockFullCode].Hops;
                    Directions = CalcResult.closeStockValue[stockFullCode].BsDirection;

                    Handicap buySellHandicapSetting;
                    #region 变换手动自动参数
                    if (TradeCategories == ArbitrageTradeCategoriesEnum.ManualDeal)
                    {
                        buySellHandicapSetting = CalcResult.manualCloseSpotHandicap;
                        handicapOffset = CalcResult.manualCloseSpotOffset;
                    }
                    else
                    {
                        buySellHandicapSetting = CalcResult.closeStockValue[stockFullCode].BuySellHandicap;
                        handicapOffset = CalcResult.closeStockValue[stockFullCode].HandicapOffset;
                    }
                    #endregion

                    offset = GetStockOffsetPrice(Directions, handicapOffset, priceTick);
                    newPrice = GetStockLastPriceByBuySellHandicap(snap, buySellHandicapSetting, offset);
                }
                #endregion
            }
            #endregion

            // Stays 0 when the stock leg's base price is zero, or when the future leg's handicap
            // value has no case in the price switch.
            return newPrice;
        }


        /// <summary>
        /// 获取个股偏移量
        /// </summary>
        /// <param name="Directions"></param>
        /// <param name="handicapOffset"></param>
        /// <param name="priceTick"></param>
        /// <returns></returns>
        public double GetStockOffsetPrice(SecurityBsDirectionEnum Directions, int handicapOffset, double priceTick)
        {
            double offset = 0;
            // Buy adds handicapOffset ticks and every other direction subtracts them, e.g. 3 ticks
            // of 0.01 give +0.03 for Buy and -0.03 otherwise; a negative handicapOffset reverses
            // the sign.
            if (Directions == SecurityBsDirectionEnum.Buy)
            {
                offset = handicapOffset * priceTick;
            }
            else
            {
                offset = -handicapOffset * priceTick;
            }
            return offset;
        }
        /// <summary>
        /// 获取期货偏移量
        /// </summary>
        /// <param name="futureDirections"></param>
        /// <param name="handicapOffset"></param>
        /// <param name="priceTick"></param>
        /// <returns></returns>
        public double GetFutureOffsetPrice(FutureDirections futureDirections, int handicapOffset, double priceTick)
        {
            double offset = 0;
            // kj and PD give a positive offset and kd and PDK a negative one; any other value
            // leaves 0, which GetRealDealPrice then clamps against DownPrice.
            switch (futureDirections)
            {
                case FutureDirections.kj:
                case FutureDirections.PD:
                    offset = handicapOffset * priceTick;
                    break;
                case FutureDirections.kd:
                case FutureDirections.PDK:
                    offset = -handicapOffset * priceTick;
                    break;
            }
            return offset;
        }


        /// <summary>
        /// 获取个股最新价
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="buySellHandicap"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public double GetStockLastPriceByBuySellHandicap(QuoteSnapshot snapshot, Handicap buySellHandicap, double offset)
        {
            double newPrice = 0;

            // The base price for the chosen handicap comes from QuoteHelper.GetHandicapPrice.
            newPrice = QuoteHelper.GetHandicapPrice(snapshot, buySellHandicap);

            // A zero base price is returned as it is, with no offset or clamp, so callers get 0
            // rather than a shifted price.
            if (newPrice == 0) return newPrice;

            // The offset is added to the price and also passed as the direction that selects
            // UpPrice or DownPrice clamping.
            newPrice = GetRealDealPrice(snapshot, newPrice + offset, offset);
            return newPrice;
        }


        /// <summary>
        /// 获取期货最新价
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="buySellHandicap"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public double GetFutureLastPriceByBuySellHandicap(QuoteSnapshot snapshot, FutureHandicap buySellHandicap, double offset)
        {
            double newPrice = 0;
            // Bid and offer use level 0 of BidInfos and OfferInfos, and any handicap value not
            // listed returns 0. Unlike the stock version there is no zero check, so a zero level
            // price still receives the offset and the limit clamp.
            switch (buySellHandicap)
            {
                case FutureHandicap.LastPrice:
                    newPrice = GetRealDealPrice(snapshot, (double)snapshot.LastPrice + offset, offset);
                    break;
                case FutureHandicap.BuyPrice:
                    newPrice = GetRealDealPrice(snapshot, (double)snapshot.BidInfos[0].Price + offset, offset);
                    break;
                case FutureHandicap.SellPrice:
                    newPrice = GetRealDealPrice(snapshot, (double)snapshot.OfferInfos[0].Price + offset, offset);
                    break;
            }


            return newPrice;
        }

        #endregion

    }
}
