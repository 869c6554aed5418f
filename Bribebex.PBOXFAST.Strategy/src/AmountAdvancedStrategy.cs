/*
 * Defines a trade-only strategy that fires when the order size at one chosen level of the quote
 * book passes a threshold. Verify first rejects snapshots outside trading time for the strategy's
 * stock, exchange and node. It then reads the chosen level's amount through GetPriceValue and
 * compares it with TriggerAmount scaled by 10000, using the chosen operator. A match is logged
 * before true is returned. Initialize fixes the action type and the default level, and Clone
 * copies the settings into a fresh instance.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using QUABERIX.Common;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QUABERIX.Engine.QFormula;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using TORREBEX.WPF.Core;

namespace Bribebex.PBOXFAST.Strategy
{
    public class AmountAdvancedStrategy : Strategy
    {
        [DisplayName("数量类型")]
        public AmountHandicap AmountHandicap
        {
            get;
            set;
        }

        [DisplayName("数量条件")]
        public TriggerOperator TriggerOperator
        {
            get;
            set;
        }

        /// <summary>
        /// Entered in units of ten thousand; Verify multiplies it by 10000 before comparing, so 1.5
        /// here means 15000 in the snapshot's amount.
        /// </summary>
        [DisplayFormat(DataFormatString = "N4")]
        [MinValue(0)]
        [DisplayName("数量阈值(万手)")]
        public double TriggerAmount
        {
            get;
            set;
        }

        /// <summary>
        /// Restricts this strategy to plain trade actions and starts on the first bid level; the
        /// operator and threshold keep their defaults.
        /// </summary>
        protected override void Initialize()
        {
            //AmountStrategy不支持组合委托类型
            this.AllowActionType = ActionType.Trade;
            this.AmountHandicap = AmountHandicap.BuyOneAmount;
        }

        public override object Clone()
        {
            // Copies only the exchange, stock, node and the three trigger settings; any other
            // state of the source instance is not carried over.
            return new AmountAdvancedStrategy()
            {
                ExchangeType = this.ExchangeType,
                StockType = this.StockType,
                NodeType = this.NodeType,
                AmountHandicap = this.AmountHandicap,
                TriggerOperator = this.TriggerOperator,
                TriggerAmount = this.TriggerAmount,
            };
        }

        public override bool Verify(QuoteSnapshot snapshot, NodeType nodeType)
        {
            if (!TradeHelper.IsTradeTime(this.StockType, this.ExchangeType, nodeType))
            {
                return false;
            }

            // The value is a long read from the book, while the threshold is a double, so every
            // comparison below goes through DoubleHelper.
            var value = this.GetPriceValue(snapshot, this.AmountHandicap);

            var isSuccess = false;
            // An operator not listed below leaves isSuccess false, so the strategy never fires for
            // it.
            switch (this.TriggerOperator)
            {
                case TriggerOperator.Great:
                    {
                        // Example: with TriggerAmount 2 and Great, an amount of 20001 fires while
                        // 20000 does not; GreatEqual would also accept 20000.
                        isSuccess = DoubleHelper.DoubleGreaterThan(value, this.TriggerAmount * 10000);
                        break;
                    }

                case TriggerOperator.GreatEqual:
                    {
                        isSuccess = DoubleHelper.DoubleGreaterThanEquals(value, this.TriggerAmount * 10000);
                        break;
                    }

                case TriggerOperator.Less:
                    {
                        isSuccess = DoubleHelper.DoubleLessThan(value, this.TriggerAmount * 10000);
                        break;
                    }

                case TriggerOperator.LessEqual:
                    {
                        isSuccess = DoubleHelper.DoubleLessThanEquals(value, this.TriggerAmount * 10000);
                        break;
                    }
                case TriggerOperator.Equal:
                    {
                        isSuccess = DoubleHelper.DoubleEquals(value, this.TriggerAmount * 10000);
                        break;
                    }
            }
            if (isSuccess)
            {
                // Only successful checks are logged, showing the current amount next to the scaled
                // threshold.
                UcfContext.LogInfo($"当前数量:{value} {this.AmountHandicap.GetDescription()} {this.TriggerOperator.GetDescription()} 预设数量1：{TriggerAmount * 10000}");
            }
            return isSuccess;

        }

        public override string ToString()
        {
            // Shows the threshold in its entered units, without the 10000 scaling used in Verify.
            var str = $"{this.AmountHandicap.GetDescription()} {this.TriggerOperator.GetDescription()} {this.TriggerAmount}";
            return str;
        }

        /// <summary>
        /// Maps a level to its amount: buy levels read BidInfos and sell levels read OfferInfos at
        /// indexes 0 to 4, so the snapshot must carry at least five levels on the side used. An
        /// unlisted level yields 0, which is then compared like any other amount.
        /// </summary>
        private long GetPriceValue(QuoteSnapshot snapshot, AmountHandicap atype)
        {
            switch (atype)
            {
                case AmountHandicap.BuyOneAmount:
                    return snapshot.BidInfos[0].Amount;
                case AmountHandicap.BuyTwoAmount:
                    return snapshot.BidInfos[1].Amount;
                case AmountHandicap.BuyThreeAmount:
                    return snapshot.BidInfos[2].Amount;
                case AmountHandicap.BuyFourAmount:
                    return snapshot.BidInfos[3].Amount;
                case AmountHandicap.BuyFiveAmount:
                    return snapshot.BidInfos[4].Amount;
                case AmountHandicap.SellOneAmount:
                    return snapshot.OfferInfos[0].Amount;
                case AmountHandicap.SellTwoAmount:
                    return snapshot.OfferInfos[1].Amount;
                case AmountHandicap.SellThreeAmount:
                    return snapshot.OfferInfos[2].Amount;
                case AmountHandicap.SellFourAmount:
                    return snapshot.OfferInfos[3].Amount;
                case AmountHandicap.SellFiveAmount:
                    return snapshot.OfferInfos[4].Amount;
                default:
                    return 0;
            }
        }
    }
}
