/*
 * A price-threshold trading trigger: the user picks which quote price to watch, a comparison and a
 * non-negative threshold, and Verify reports whether the current snapshot meets it. Verify rejects
 * any call outside trading time. It then maps the chosen price type onto the quote library's
 * Handicap by enum name, reads that price from the snapshot and compares it through DoubleHelper.
 * A hit is logged before true is returned, and Clone copies the base routing fields and all three
 * trigger settings.
 */
using System;
using System.ComponentModel;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PBOXFAST.Strategy
{
    public class PriceAdvancedStrategy : Strategy
    {
        /// <summary>
        /// 价格类型
        /// </summary>
        [DisplayName("价格类型")]
        public TriggerHandicap TriggerHandicap { get; set; }

        /// <summary>
        /// 价格条件
        /// </summary>
        [DisplayName("价格条件")]
        public TriggerOperator TriggerOperator { get; set; }

        //价格阈值
        private double triggerPrice;

        /// <summary>
        /// 价格阈值
        /// </summary>
        [MinValue(0)]
        [DisplayName("价格阈值")]
        public double TriggerPrice
        {
            get { return triggerPrice; }
            set { triggerPrice = value; }
        }

        protected override void Initialize()
        {
            // Permits every action covered by ActionType.Trade; the price type starts at the last
            // traded price, while the operator keeps its enum default.
            AllowActionType = ActionType.Trade;
            TriggerHandicap = TriggerHandicap.LastPrice;
        }

        public override object Clone()
        {
            return new PriceAdvancedStrategy
            {
                ExchangeType = ExchangeType,
                StockType = StockType,
                NodeType = NodeType,

                TriggerHandicap = TriggerHandicap,
                TriggerOperator = TriggerOperator,
                TriggerPrice = TriggerPrice
            };
        }

        public override bool Verify(QuoteSnapshot snapshot, NodeType nodeType)
        {
            if (!TradeHelper.IsTradeTime(StockType, ExchangeType, nodeType))
            {
                return false;
            }

            // 价格类型
            Handicap handicap = (Handicap)Enum.Parse(typeof(Handicap), TriggerHandicap.ToString());
            // The Enum.Parse above needs each TriggerHandicap member name to exist in Handicap; a
            // name with no match throws ArgumentException instead of returning false.
            double dbPrice = QuoteHelper.GetHandicapPrice(snapshot, handicap);

            bool isTrigger = false;

            //价格条件;价格类型；价格阈值
            switch (TriggerOperator)
            {
                case TriggerOperator.Great://大于
                    isTrigger = DoubleHelper.DoubleGreaterThan(dbPrice, TriggerPrice);
                    break;
                case TriggerOperator.GreatEqual://大于等于
                    isTrigger = DoubleHelper.DoubleGreaterThanEquals(dbPrice, TriggerPrice);
                    break;
                case TriggerOperator.Less://小于
                    isTrigger = DoubleHelper.DoubleLessThan(dbPrice, TriggerPrice);
                    break;
                case TriggerOperator.LessEqual://小于等于
                    isTrigger = DoubleHelper.DoubleLessThanEquals(dbPrice, TriggerPrice);
                    break;
                case TriggerOperator.Equal://等于
                    isTrigger = DoubleHelper.DoubleEquals(dbPrice, TriggerPrice);
                    break;
                // An operator outside these five leaves isTrigger false, so the strategy does not
                // fire.
                default:
                    break;
            }

            if (isTrigger)
            {
                UcfContext.LogInfo(string.Format("当前{1}价【{0}】{2}价格阈值【{3}】。", dbPrice, TriggerHandicap.GetDescription(), TriggerOperator.GetDescription(), TriggerPrice), "[价格类]");
            }

            return isTrigger;
        }

        public override string ToString()
        {
            // Renders price type, operator, threshold and unit separated by spaces, using the enum
            // descriptions rather than member names.
            return string.Format("{0} {1} {2} {3}", TriggerHandicap.GetDescription(), TriggerOperator.GetDescription(), TriggerPrice, "元");
        }
    }
}
