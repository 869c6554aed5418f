/*
 * Defines a trade-only strategy that fires when the last price moves a set fraction above or below
 * a moving average. Verify rejects snapshots outside trading time. It builds the average from
 * one-minute bars plus the live last price, or from the snapshot's weighted average price for MA1
 * and short histories. It then compares the last price with that average shifted by OffsetRate.
 * OffsetRate and OffsetRatePercent hold one setting as a fraction and as a percent, and Initialize
 * reads a saved setting to show only one of them for editing.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using QUABERIX.Common;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QUABERIX.Engine.QFormula;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PBOXFAST.Strategy
{
    public class MAStrategy : Strategy
    {
        [DisplayName("均线类型")]
        public MAType MAType
        {
            get;
            set;
        }

        [DisplayName("偏移方向")]
        public OffsetDirection OffsetDirection
        {
            get;
            set;
        }


        /// <summary>
        /// Set in Initialize as the opposite of IsOffsetRatePercentVisible, so exactly one way of
        /// entering the offset is shown.
        /// </summary>
        [VisibilityParameter("IsOffsetRateVisible")]
        public bool IsOffsetRateVisible { get; set; }

        [Visibility("IsOffsetRateVisible")]
        [DisplayName("偏离比例")]
        [MinValue(0)]
        [DisplayFormat(DataFormatString = "P2")]
        public double OffsetRate
        {
            get
            {
                return this.GetValue<double>(() => this.OffsetRate);
            }
            set
            {
                // Each setter updates the other form through a SetValue callback, keeping the pair
                // in step: a rate of 0.02 gives a percent of 2, and a percent of 2 gives a rate of
                // 0.02.
                this.SetValue<double>(() => this.OffsetRate, value, () =>
                {
                    this.OffsetRatePercent = value * 100;
                });
            }
        }

        [VisibilityParameter("IsOffsetRatePercentVisible")]
        public bool IsOffsetRatePercentVisible { get; set; }


        [DisplayFormat(DataFormatString = "N2")]
        [Visibility("IsOffsetRatePercentVisible")]
        [MinValue(0)]
        [DisplayName("偏离比例(%)")]
        public double OffsetRatePercent
        {
            get
            {
                return this.GetValue<double>(() => this.OffsetRatePercent);
            }
            set
            {
                this.SetValue<double>(() => this.OffsetRatePercent, value, () =>
                {
                    this.OffsetRate = value / 100;
                });
            }
        }


        protected override void Initialize()
        {
            //MA策略不支持组合委托类型
            this.AllowActionType = ActionType.Trade;
            // A true IsOffsetRate setting shows the fraction field; false shows the percent field
            // instead.
            var isOffsetRate= SettingService.Read<bool>("IsOffsetRate");
            if (isOffsetRate)
            {
                IsOffsetRateVisible = true;
                IsOffsetRatePercentVisible = false;
            }
            else
            {
                IsOffsetRateVisible = false;
                IsOffsetRatePercentVisible = true;
            }
        }

        public override bool Verify(QuoteSnapshot snapshot, NodeType nodeType)
        {
            if (!TradeHelper.IsTradeTime(this.StockType, this.ExchangeType, nodeType))
            {
                return false;
            }

            var count = 0;
            // An MAType not listed here leaves count at 0 and so falls back to the weighted
            // average price, as MA1 does.
            switch (this.MAType)
            {
                case MAType.MA1:
                    count = 1;
                    break;
                case MAType.MA5:
                    count = 5;
                    break;
                case MAType.MA10:
                    count = 10;
                    break;
                case MAType.MA20:
                    count = 20;
                    break;
            }
            var aveMaprice = 0d;
            if (count > 1)
            {
                // Requests up to count one-minute bars; the checks below allow for the list coming
                // back shorter.
                var list = QuaberixContext.QuoteAdapter.GetKLineByOffset(snapshot.ProdCode, snapshot.MarketCode, KLinePeriod.MIN1, 0, -1, count);
                // With fewer than two bars nothing would remain after dropping the last one, so
                // the weighted average price is used instead.
                if (list.Count < 2)
                {
                    aveMaprice = (double)snapshot.WAvgPrice;
                }
                else
                {
                    // The last bar is dropped and the live last price takes its place. Example for
                    // MA5: with five bars, four closes plus the last price are divided by 5; with
                    // only three bars, two closes plus the last price are divided by 3.
                    list.RemoveAt(list.Count - 1);
                    aveMaprice = (double)(list.Sum(m => m.ClosePrice) + snapshot.LastPrice) / (list.Count + 1);
                }
            }
            else
            {
                aveMaprice = (double)snapshot.WAvgPrice;
            }

            // A zero average gives no usable band, so the strategy does not fire.
            if (aveMaprice == 0)
            {
                return false;
            }

            if (this.OffsetDirection == OffsetDirection.Upward)
            {
                // Example: an average of 10 and OffsetRate 0.02 give 10.2, which the last price
                // must reach or exceed; downward the bound is 9.8 and the last price must be at or
                // below it.
                var value = aveMaprice * (1 + this.OffsetRate);
                return DoubleHelper.DoubleGreaterThanEquals((double)snapshot.LastPrice, value);
            }
            else
            {
                var value = aveMaprice * (1 - this.OffsetRate);
                return DoubleHelper.DoubleLessThanEquals((double)snapshot.LastPrice, value);
            }
        }

        public override string ToString()
        {
            // Prints OffsetRate as a fraction, not in its percent form.
            var str = $"{this.MAType.GetDescription()}  {this.OffsetDirection.GetDescription()} {this.OffsetRate}";
            return str;
        }

        public override object Clone()
        {
            // Copies OffsetRate but neither OffsetRatePercent nor the two visibility flags.
            return new MAStrategy()
            {
                ExchangeType = this.ExchangeType,
                StockType = this.StockType,
                NodeType = this.NodeType,
                MAType = this.MAType,
                OffsetDirection = this.OffsetDirection,
                OffsetRate = this.OffsetRate,
            };
        }
    }
}
