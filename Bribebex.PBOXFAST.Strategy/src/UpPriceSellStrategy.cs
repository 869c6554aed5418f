/*
 * A sell-side trigger for limit-up stocks based on how thin the best quote is. AmountType selects
 * the check: bid mode fires when the stock is limit-up and the top bid volume is below a
 * threshold, and ask mode fires when the last price and best ask both equal the limit-up price and
 * the top ask volume is below its threshold. Changing AmountType flips two visibility flags so
 * only the matching threshold is shown. Verify returns false outside trading time, and a zero
 * threshold disables its check.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PBOXFAST.Strategy
{
    public class UpPriceSellStrategy : Strategy
    {
        #region 属性

        /// <summary>
        /// 数量类型
        /// </summary>
        [DisplayName("数量类型")]
        public UpPriceSellAmountType AmountType
        {
            // Unlike the other properties, AmountType is stored through the base class's GetValue
            // and SetValue rather than a field.
            get { return GetValue(() => AmountType); }
            set
            {
                // The callback keeps one threshold visible: BuyOneAmount shows the bid threshold,
                // and any other value shows the ask threshold.
                SetValue(() => AmountType, value, () =>
                {
                    if (value == UpPriceSellAmountType.BuyOneAmount)
                    {
                        IsBidOneAmountVisible = true;
                        IsOfferOneAmountVisible = false;
                    }
                    else
                    {
                        IsBidOneAmountVisible = false;
                        IsOfferOneAmountVisible = true;
                    }
                });
            }
        }

        /// <summary>
        /// Named by the Visibility attribute on BidOneAmount; true while AmountType is
        /// BuyOneAmount.
        /// </summary>
        private bool isBidOneAmountVisible;

        /// <summary>
        /// 买价数量（显示）
        /// </summary>
        [VisibilityParameter("IsBidOneAmountVisible")]
        public bool IsBidOneAmountVisible
        {
            get { return isBidOneAmountVisible; }
            set { isBidOneAmountVisible = value; }
        }

        /// <summary>
        /// 买一量（万手）
        /// </summary>
        private double bidOneAmount;

        /// <summary>
        /// 买一量（万）
        /// </summary>
        [Tooltip("代码处于涨停状态，并且行情买一量低于设置的买一量，则触发。")]
        [DisplayName("买一量(万手)"), MinValue(0), DisplayFormat(DataFormatString = "N4"), Visibility("IsBidOneAmountVisible")]
        public double BidOneAmount { get { return bidOneAmount; } set { bidOneAmount = value; } }

        /// <summary>
        /// Named by the Visibility attribute on OfferOneAmount; true for any AmountType other than
        /// BuyOneAmount.
        /// </summary>
        private bool isOfferOneAmountVisible;

        /// <summary>
        /// 卖一量（显示）
        /// </summary>
        [VisibilityParameter("IsOfferOneAmountVisible")]
        public bool IsOfferOneAmountVisible
        {
            get { return isOfferOneAmountVisible; }
            set { isOfferOneAmountVisible = value; }
        }

        /// <summary>
        /// 卖一量（万手）
        /// </summary>
        private double offerOneAmount;

        /// <summary>
        /// 卖一量（万）
        /// </summary>
        [Tooltip("代码处于即将涨停状态，并且行情卖一量低于设置的卖一量，则触发。")]
        [DisplayName("卖一量(万手)"), MinValue(0), DisplayFormat(DataFormatString = "N4"), Visibility("IsOfferOneAmountVisible")]
        public double OfferOneAmount { get { return offerOneAmount; } set { offerOneAmount = value; } }

        #endregion

        #region 实现接口

        protected override void Initialize()
        {
            // Only sell, collateral sell and finance sell actions are allowed, combined as bit
            // flags.
            AllowActionType = ActionType.Sell | ActionType.CollateralSell | ActionType.FinanceSell;
            AmountType = UpPriceSellAmountType.BuyOneAmount;

            // Repeats the state the AmountType callback sets for BuyOneAmount: bid threshold
            // shown, ask threshold hidden.
            IsBidOneAmountVisible = true;
            IsOfferOneAmountVisible = false;
        }

        public override object Clone()
        {
            return new UpPriceSellStrategy
            {
                ExchangeType = ExchangeType,
                StockType = StockType,
                NodeType = NodeType,

                AmountType = AmountType,
                BidOneAmount = BidOneAmount,
                OfferOneAmount = OfferOneAmount
            };
        }

        public override bool Verify(QuoteSnapshot snapshot, NodeType nodeType)
        {
            // 是否在交易时间段
            if (!TradeHelper.IsTradeTime(StockType, ExchangeType, nodeType))
            {
                return false;
            }

            bool isTrigger = false;

            // 涨停时，根据条件触发
            // 买一量
            if (AmountType == UpPriceSellAmountType.BuyOneAmount)
            {
                if (QuoteHelper.IsLimitUp(snapshot, true))
                {
                    if (DoubleHelper.DoubleGreaterThan(BidOneAmount, 0))
                    {
                        if (snapshot.BidInfos.Count > 0)
                        {
                            // The threshold is in ten-thousands: BidOneAmount 2.5 gives 25,000, so
                            // a top bid of 20,000 triggers and 25,000 does not.
                            if (snapshot.BidInfos[0].Amount < BidOneAmount * 10000)
                            {
                                isTrigger = true;
                            }
                        }
                    }
                }
            }
            else // 卖一量
            {
                // 当最新价和卖一价均为涨停价
                if (snapshot.LastPrice == snapshot.UpPrice
                    && snapshot.OfferInfos.Count > 0
                    && snapshot.LastPrice == snapshot.OfferInfos[0].Price)
                {
                    // Reached only with a non-empty ask book, since && stops before OfferInfos[0]
                    // on an empty list; as in the bid branch, a zero threshold skips the volume
                    // test.
                    if (DoubleHelper.DoubleGreaterThan(OfferOneAmount, 0))
                    {
                        if (snapshot.OfferInfos.Count > 0)
                        {
                            // OfferOneAmount 1.2 gives 12,000, so a top ask volume of 11,999
                            // triggers.
                            if (snapshot.OfferInfos[0].Amount < OfferOneAmount * 10000)
                            {
                                isTrigger = true;
                            }
                        }
                    }
                }
            }

            return isTrigger;
        }

        public override string ToString()
        {
            // The text follows AmountType: any value other than BuyOneAmount reports the ask
            // threshold, and otherwise the bid threshold is shown.
            if (AmountType != UpPriceSellAmountType.BuyOneAmount)
            {
                return string.Format("卖一委卖一档量小于【{0}】万手", OfferOneAmount);
            }

            return string.Format("委卖一档量小于【{0}】万手", BidOneAmount);
        }

        #endregion
    }
}
