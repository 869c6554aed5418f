/*
 * Holds per-stock values for one leg of a futures-versus-spot position, kept through the inherited
 * GetValue/SetValue store, and derives them from market data inherited from ObjectAttributes. The
 * Calc methods fill the weight, impact cost and total order size from market values and amounts.
 * FutureDirectionToStockDirection sets BsDirection from a futures order direction. The two price
 * getters read BsDirection, so it should be set before they are called. StockInitState classifies
 * the stock from its latest quote.
 */
using SELLAFEN.Common;
using QUABERIX.Common.Models;
using System;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class StockAttributes : ObjectAttributes
    {
        /// <summary>
        /// 股票权重
        /// </summary>
        public double StockWeight
        {
            get
            {
                return GetValue(() => StockWeight);
            }
            set
            {
                SetValue(() => StockWeight, value);
            }
        }

        /// <summary>
        /// 股票冲击成本
        /// </summary>
        public double StockImpactCost
        {
            get
            {
                return GetValue(() => StockImpactCost);
            }
            set
            {
                SetValue(() => StockImpactCost, value);
            }
        }

        /// <summary>
        /// 下单次数
        /// </summary>
        public int OrderCopies
        {
            get
            {
                return GetValue(() => OrderCopies);
            }
            set
            {
                SetValue(() => OrderCopies, value);
            }
        }

        /// <summary>
        /// 股票总数
        /// </summary>
        public int OrderStockTotalAmount
        {
            get
            {
                return GetValue(() => OrderStockTotalAmount);
            }
            set
            {
                SetValue(() => OrderStockTotalAmount, value);
            }
        }

        
        /// <summary>
        /// 交易日
        /// </summary>
        public int Date
        {
            get
            {
                return GetValue(() => Date);
            }
            set
            {
                SetValue(() => Date, value);
            }
        }

        /// <summary>
        /// 计算股票冲击成本
        /// </summary>
        public void CalcImpactCost(int contactMultiplier, int futureCopies)
        {
            // Impact cost is only recomputed when Utility.IsInitTime() is true, otherwise the
            // previous value stays.
            if(Utility.IsInitTime() == true)
            {
                // Absolute market-value change per futures copy, e.g. MarketValue 10500,
                // LastMarketValue 10000, multiplier 300, copies 2: 500 / 300 / 2 ≈ 0.833.
                this.StockImpactCost = Math.Abs((this.MarketValue - this.LastMarketValue) / contactMultiplier / futureCopies);
            }
        }

        /// <summary>
        /// 计算股票权重
        /// </summary>
        public void CalcStockWeight(double totalLastMarketValue)
        {
            // Weight is a percentage of the given total, e.g. 20000 / 400000 * 100 = 5. Because
            // totalLastMarketValue is a double, a zero total yields infinity or NaN rather than
            // throwing.
            this.StockWeight = this.LastMarketValue / totalLastMarketValue * 100;
        }

        /// <summary>
        /// 计算股票总共下单数量
        /// </summary>
        public void CalcStockTotalAmout()
        {
            // Shares to order overall, e.g. 3 copies of 100 shares gives 300.
            this.OrderStockTotalAmount = this.OrderCopies * this.Amount;
        }

        


        /// <summary>
        /// 根据期货多空方向计算股票多空方向
        /// </summary>
        public void FutureDirectionToStockDirection(FutureDirections FutureDirection)
        {
            // ShortOpen and BuyClose map to a stock buy, while ShortClose and BuyOpen map to a
            // stock sell. Any other value leaves BsDirection unchanged.
            switch (FutureDirection)
            {
                case FutureDirections.ShortOpen:
                case FutureDirections.BuyClose:
                    this.BsDirection = SecurityBsDirectionEnum.Buy;
                    break;
                case FutureDirections.ShortClose:
                case FutureDirections.BuyOpen:
                    this.BsDirection = SecurityBsDirectionEnum.Sell;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 买卖盘
        /// </summary>
        public Handicap BuySellHandicap
        {
            get
            {
                return GetValue(() => BuySellHandicap);
            }
            set
            {
                SetValue(() => BuySellHandicap, value);
            }
        }

        /// <summary>
        /// 获取自动股票价格
        /// </summary>
        public double GetAutoStockHandicapPrice()
        {
            double offsetTick = 0;
            // The tick offset depends on the current BsDirection, the stored HandicapOffset and
            // Hops.
            offsetTick = CalcOffset.GetStockOffsetPrice(this.BsDirection, this.HandicapOffset, this.Hops);
            // The computed price is also cached in AutoHandicapPrice before being returned.
            AutoHandicapPrice = CalcOffset.
                                  GetStockLastPriceByBuySellHandicap(this.LastQuote, this.BuySellHandicap, offsetTick);
            return AutoHandicapPrice;
        }

        /// <summary>
        /// 获取手动股票价格
        /// </summary>
        public double GetManualStockHandicapPrice(Handicap buySellHandicap, int handicapOffset)
        {
            double offsetTick = 0;
            // Same calculation as the automatic price, but the caller supplies the handicap and
            // offset. Direction and Hops still come from this object, and the result is cached in
            // ManualHandicapPrice.
            offsetTick = CalcOffset.GetStockOffsetPrice(this.BsDirection, handicapOffset, this.Hops);
            ManualHandicapPrice = CalcOffset.
                                  GetStockLastPriceByBuySellHandicap(this.LastQuote, buySellHandicap, offsetTick);
            return ManualHandicapPrice;
        }

        /// <summary>
        /// 股票初始状态
        /// </summary>
        public void StockInitState()
        {
            // Trading status is checked first, so a halted or closed stock is INITIAL even if its
            // price sits at a limit.
            if (LastQuote.TradeStatus == TradeStatus.NonTradding || LastQuote.TradeStatus == TradeStatus.Pause
                || LastQuote.TradeStatus == TradeStatus.EndTrading)
            {
                State = SecurityStatusEnum.INITIAL;
                return;
            }
            else if (LastQuote.OfferInfos[0].Amount == 0 && LastQuote.LastPrice == LastQuote.UpPrice)
            {
                State = SecurityStatusEnum.LIMIT_UP;
                return;
            }
            else if (LastQuote.BidInfos[0].Amount == 0 && LastQuote.LastPrice == LastQuote.DownPrice)
            {
                State = SecurityStatusEnum.LIMIT_LOW;
                return;
            }
            else
                State = SecurityStatusEnum.WORKING;
        }

        /// <summary>
        /// 股票交易所类型（新增证券组合）
        /// </summary>
        public string ExchangeType
        {
            get
            {
                return GetValue(() => ExchangeType);
            }
            set
            {
                SetValue(() => ExchangeType, value);
            }
        }
    }
}
