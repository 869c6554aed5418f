/*
 * Decides, snapshot by snapshot, whether a buy may go ahead after a price dip and rebound. It has
 * two modes, chosen by CheckStrategy1 and CheckStrategy2, whose setters keep each other opposite.
 * Mode one tracks the session low and compares it with prior-day MA or average prices and with a
 * floating real-time MA. Mode two checks the last price against a floating MA taken from the
 * opening auction. Both modes need the last price to rebound a set percentage above the tracked
 * low. When an earlier price filter rejects, CheckApSign can still approve through an AP line
 * signal. Verify fills the per-day state in private fields lazily and Reset clears it, while
 * UpdateParam and the count setters refresh the read-only preview prices.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using QUABERIX.Common.Models;
using dYbRdGlvEJfuD2uOgG;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System.ComponentModel;
using Bribebex.PTrade.Stock.Advance.Attributes;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    public class BuyAtMA5Strategy : Strategy
    {
        /// <summary>
        /// Returns a new seven-element array on every read, each entry fetched from the shared
        /// string table by its numeric key.
        /// </summary>
        protected override string[] AllowMarketCodes
        {
            get => new string[] { TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(33398), TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(33446), TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(33422), TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(33494), TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(33466), TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(110740), TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(110764) };
        }

        #region 买入条件

        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        [DisplayName("开始时间")]
        public override DateTime BeginTime { get; set; }

        [DisplayName("结束时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime EndTime { get; set; }

        /// <summary>
        /// Selects mode one. Its setter sets CheckStrategy2 to the opposite value, and switching
        /// mode one off also clears EnableStrategy1 to EnableStrategy3, so the sub-filters of an
        /// inactive mode stay off.
        /// </summary>
        [DisplayName("策略一")]
        public bool CheckStrategy1
        {
            get => GetValue(() => CheckStrategy1);
            set => SetValue(() => CheckStrategy1, value, () =>
            {
                CheckStrategy2 = !value;
                if (!value)
                {
                    EnableStrategy1 = false;
                    EnableStrategy2 = false;
                    EnableStrategy3 = false;
                }
            });
        }

        /// <summary>
        /// Turns on the prior-MA filter. Verify loads the MA of the previous N days once per market
        /// date and rejects unless the tracked low is at or below it.
        /// </summary>
        [Category(nameof(CheckStrategy1))]
        [DisplayName("前N日均线价格")]
        public bool EnableStrategy1
        {
            get => GetValue(() => EnableStrategy1);
            set => SetValue(() => EnableStrategy1, value);
        }

        /// <summary>
        /// Day count N for the prior-MA filter, used as the enum's int value. Changing it
        /// recomputes both preview prices through ChangeMAPrice.
        /// </summary>
        [Category(nameof(EnableStrategy1))]
        [DisplayName("MA5均线数量")]
        [Tooltip("拐点价格小于等于前N日（不包含当日）均线价格，N为参数值。")]
        [Unit("天")]
        public MA5PreCount MA5PreCount
        {
            get => GetValue(() => MA5PreCount);
            set => SetValue(() => MA5PreCount, value, ChangeMAPrice);
        }

        /// <summary>
        /// Preview only: ChangeMAPrice fills it from QuoteHelper and rounds it to three decimals.
        /// Verify ignores it and reads the value from the snapshot instead. JsonIgnore keeps it out
        /// of serialized settings.
        /// </summary>
        [JsonIgnore]
        [DisplayName("前N日均线价格")]
        [Tooltip("监控标的的前N日均线价格")]
        [IsEnable(false)]
        [MinValue(0)]
        public double PreMAPriceShow
        {
            get => GetValue(() => PreMAPriceShow);
            set => SetValue(() => PreMAPriceShow, value);
        }

        /// <summary>
        /// Turns on the prior-average filter. The tracked low must be at or below the average price
        /// of the previous N days, loaded once per market date.
        /// </summary>
        [Category(nameof(CheckStrategy1))]
        [DisplayName("前N日平均价格")]
        public bool EnableStrategy2
        {
            get => GetValue(() => EnableStrategy2);
            set => SetValue(() => EnableStrategy2, value);
        }

        /// <summary>
        /// Day count for the prior-average filter. Like MA5PreCount, changing it refreshes the
        /// previews through ChangeMAPrice.
        /// </summary>
        [Category(nameof(EnableStrategy2))]
        [DisplayName("平均价格K线数量")]
        [Tooltip("拐点价格小于等于前N日平均价格（成交总金额/成交总量），N为参数值。")]
        [Unit("天")]
        public MA5PreCount KLineCount
        {
            get => GetValue(() => KLineCount);
            set => SetValue(() => KLineCount, value, ChangeMAPrice);
        }

        /// <summary>
        /// Preview counterpart of preAvgPrice, filled and rounded by ChangeMAPrice and not read by
        /// Verify.
        /// </summary>
        [JsonIgnore]
        [DisplayName("前N日平均价格")]
        [Tooltip("监控标的的前N日平均价格")]
        [IsEnable(false)]
        [MinValue(0)]
        public double PreAvgPriceShow
        {
            get => GetValue(() => PreAvgPriceShow);
            set => SetValue(() => PreAvgPriceShow, value);
        }

        /// <summary>
        /// Turns on two real-time MA checks. The tracked low must not exceed the MA captured at
        /// that low raised by MA5FloatingPercent. The last price must not exceed the current MA
        /// scaled by LastPriceMA5PricePercent.
        /// </summary>
        [Category(nameof(CheckStrategy1))]
        [DisplayName("实时MA上浮")]
        public bool EnableStrategy3
        {
            get => GetValue(() => EnableStrategy3);
            set => SetValue(() => EnableStrategy3, value);
        }

        /// <summary>
        /// Day count for the real-time MA. Verify reads it on every mode-one snapshot, even with
        /// EnableStrategy3 off, because the MA is recorded alongside each new low.
        /// </summary>
        [Category(nameof(EnableStrategy3))]
        [DisplayName("实时MA天数")]
        [Tooltip("拐点价格小于等于实时MA上浮比例价格。根据参数值取MA。")]
        [Unit("天")]
        public MA5PreCount MACount { get; set; }

        /// <summary>
        /// Raises the MA captured at the low. With an MA of 10.00 and 1 percent, floatingMAPrice is
        /// 10.00 × 1.01 = 10.10, and a low above that fails the filter.
        /// </summary>
        [Category(nameof(EnableStrategy3))]
        [DisplayName("实时MA上浮比例")]
        [Tooltip("拐点价格小于等于实时MA上浮比例价格。")]
        [Unit("%")]
        [MinValue(0)]
        public double MA5FloatingPercent { get; set; }

        /// <summary>
        /// Percent of the current real-time MA that caps the last price. The default 100 caps it at
        /// the MA itself; with 98 and an MA of 10.00 the cap is 9.80.
        /// </summary>
        [Category(nameof(EnableStrategy3))]
        [DisplayName("屏蔽最新价实时MA比例")]
        [Tooltip("最新价小于等于实时MA比例价格。")]
        [Unit("%")]
        [MinValue(0)]
        public double LastPriceMA5PricePercent { get; set; }

        /// <summary>
        /// Required rise above the tracked low in mode one. With a low of 9.80 and 1 percent, the
        /// rebound price is 9.898, so a last price of 9.85 keeps waiting and 9.90 passes. This
        /// check has no AP fallback.
        /// </summary>
        [Category(nameof(CheckStrategy1))]
        [DisplayName("触底反弹幅度")]
        [Tooltip("从下跌拐点价开始计算，反弹幅度大于等于参数值。")]
        [Unit("%")]
        [MinValue(0)]
        public double ReboundPercent { get; set; }

        /// <summary>
        /// Selects mode two. Its setter flips CheckStrategy1 to the opposite value and clears
        /// EnableStrategy4 when mode two is switched off. Verify tests CheckStrategy1 first, so
        /// mode one wins if both read true.
        /// </summary>
        [DisplayName("策略二")]
        public bool CheckStrategy2
        {
            get => GetValue(() => CheckStrategy2);
            set => SetValue(() => CheckStrategy2, value, () =>
            {
                CheckStrategy1 = !value;
                if (!value)
                {
                    EnableStrategy4 = false;
                }
            });
        }

        /// <summary>
        /// Turns on the auction MA check in mode two. The last price must reach the auction-based
        /// MA raised by CallAutionMA5FloatingPercent before the rebound check is reached.
        /// </summary>
        [Category(nameof(CheckStrategy2))]
        [DisplayName("集合竞价MA上浮")]
        public bool EnableStrategy4
        {
            get => GetValue(() => EnableStrategy4);
            set => SetValue(() => EnableStrategy4, value);
        }

        /// <summary>
        /// Day count passed to MultiStrategyTradeService.GetOpenPriceMAAvgPrice when the auction MA
        /// is fetched.
        /// </summary>
        [Category(nameof(EnableStrategy4))]
        [DisplayName("集合竞价MA天数")]
        [Tooltip("最新价大于等于集合竞价9:25的MA上浮比例价格。根据参数值取MA。")]
        [Unit("天")]
        public MA5PreCount CallAutionMACount { get; set; }

        /// <summary>
        /// Raises the auction MA. An auction MA of 10.00 at 1 percent requires a last price of at
        /// least 10.10.
        /// </summary>
        [Category(nameof(EnableStrategy4))]
        [DisplayName("集合竞价MA上浮比例")]
        [Tooltip("最新价大于等于集合竞价9:25的MA上浮比例价格。")]
        [Unit("%")]
        [MinValue(0)]
        public double CallAutionMA5FloatingPercent { get; set; }

        /// <summary>
        /// Rebound percentage for mode two, applied to the low in the same way ReboundPercent is in
        /// mode one.
        /// </summary>
        [Category(nameof(CheckStrategy2))]
        [DisplayName("触底反弹幅度")]
        [Tooltip("从下跌拐点价开始计算，反弹幅度大于等于参数值。")]
        [Unit("%")]
        [MinValue(0)]
        public double CheckStrategy2ReboundPercent { get; set; }
        #endregion

        /// <summary>
        /// Lets CheckApSign approve a buy that a price filter rejected. With it off, every such
        /// rejection stands.
        /// </summary>
        [DisplayName("叠加AP信号买入")]
        public bool EnableAPSign { get; set; }

        /// <summary>
        /// Start of the window in which the AP signal is consulted. Both window ends are formatted
        /// to integers with the same format as the snapshot time and compared inclusively.
        /// </summary>
        [Category(nameof(EnableAPSign))]
        [DisplayName("信号开始时间")]
        [DisplayFormat(DataFormatString = "HH:mm")]
        public DateTime SignBeginTime { get; set; }

        [Category(nameof(EnableAPSign))]
        [DisplayName("信号结束时间")]
        [DisplayFormat(DataFormatString = "HH:mm")]
        public DateTime SignEndTime { get; set; }

        /// <summary>
        /// Passed unchanged into SignParam for the AP line calculation, in both the per-minute and
        /// the real-time path.
        /// </summary>
        [Category(nameof(EnableAPSign))]
        [DisplayName("AP线MM值")]
        [MinValue(0)]
        public double MMValue { get; set; }

        /// <summary>
        /// Second AP line parameter, passed into SignParam together with MMValue.
        /// </summary>
        [Category(nameof(EnableAPSign))]
        [DisplayName("AP线NN值")]
        [MinValue(0)]
        public double NNValue { get; set; }

        /// <summary>
        /// Chooses between GetRealTimeApData when checked and GetApLineSign otherwise. Both paths
        /// decide on the Attention2 flag of the returned sign.
        /// </summary>
        [Category(nameof(EnableAPSign))]
        [DisplayName("实时计算AP信号")]
        [Tooltip("勾选则按实时计算AP信号，不勾选则按分钟计算AP信号。")]
        public bool IsCalcuRealTime
        {
            get => GetValue(() => IsCalcuRealTime);
            set => SetValue(() => IsCalcuRealTime, value);
        }

        /// <summary>
        /// Order price level; Initialize sets it to OfferPrice5.
        /// </summary>
        [DisplayName("委托价格")]
        public override TriggerHandicap EntrustHandicap { get; set; }

        /// <summary>
        /// Market date for which preMAPrice and preAvgPrice were last loaded. It is zero after
        /// Reset, so the first snapshot always triggers a load. It advances only once every enabled
        /// prior-day value came back nonzero.
        /// </summary>
        [JsonIgnore]
        private int lastMarketDate;

        /// <summary>
        /// Prior-day MA from the snapshot, loaded once per market date when EnableStrategy1 is on.
        /// </summary>
        [JsonIgnore]
        private double preMAPrice;

        /// <summary>
        /// Prior-day average price from the snapshot, loaded once per market date when
        /// EnableStrategy2 is on.
        /// </summary>
        [JsonIgnore]
        private double preAvgPrice;

        /// <summary>
        /// Lowest last price seen since Reset. Zero doubles as "not yet set", so the first snapshot
        /// always seeds it.
        /// </summary>
        [JsonIgnore]
        private double lowestPrice;

        /// <summary>
        /// Real-time MA captured on the snapshot that set lowestPrice, kept for logging and for
        /// floatingMAPrice.
        /// </summary>
        [JsonIgnore]
        private double lowestMAPrice;

        /// <summary>
        /// lowestMAPrice raised by MA5FloatingPercent. It is fixed at the moment of the low and
        /// changes only when a new low appears.
        /// </summary>
        [JsonIgnore]
        private double floatingMAPrice;

        /// <summary>
        /// Instrument supplied by UpdateParam. Only ChangeMAPrice reads it, and a null value zeroes
        /// the previews.
        /// </summary>
        [JsonIgnore]
        private QuoteCode QuoteCode { get; set; }

        /// <summary>
        /// Auction-based MA for mode two, fetched once and then kept. Zero means not yet fetched or
        /// unavailable, and in either case the fetch is retried on the next snapshot.
        /// </summary>
        [JsonIgnore]
        private double callAuctionMAPrice;

        /// <summary>
        /// Set once the last price has passed the auction floating check; after that the check is
        /// skipped until Reset.
        /// </summary>
        [JsonIgnore]
        private bool callAuctionChecked;

        /// <summary>
        /// Sets defaults: a trading window from 9:00 to 15:00 today, day counts of five, 1 percent
        /// floats and rebounds, a 100 percent last-price cap, and mode one selected. Setting
        /// CheckStrategy1 true also turns CheckStrategy2 off through its setter.
        /// </summary>
        protected override void Initialize()
        {
            StrategyType = StrategyType.BuyAtMA5;
            EntrustBS = '1';
            BeginTime = DateTime.Today.AddHours(9);
            EndTime = DateTime.Today.AddHours(15);

            EntrustHandicap = TriggerHandicap.OfferPrice5;

            MA5PreCount = MA5PreCount.Five;
            KLineCount = MA5PreCount.Five;
            MACount = MA5PreCount.Five;

            MA5FloatingPercent = 1;
            EnableAPSign = false;
            SignBeginTime = DateTime.Today.AddHours(9).AddMinutes(33);
            SignEndTime = DateTime.Today.AddHours(10).AddMinutes(30);
            MMValue = 0.5;
            NNValue = 2.5;

            ReboundPercent = 1;
            LastPriceMA5PricePercent = 100;

            CheckStrategy1 = true;

            CallAutionMACount = MA5PreCount.Five;
            CallAutionMA5FloatingPercent = 1;
            CheckStrategy2ReboundPercent = 1;
            NeedCallAution = true;
        }

        /// <summary>
        /// Returns true when a buy may go ahead for this snapshot. If neither selector is set, no
        /// check runs and the result is true. Price-filter rejections defer to CheckApSign, while
        /// missing data, the auction period and an unmet rebound return false directly.
        /// </summary>
        public override bool Verify(QuoteSnapshot snapshot)
        {
            var lastPrice = snapshot.LastPrice.CastTo<double>();

            if (CheckStrategy1)
            {
                // Prior-day values load at most once per market date. A zero result returns false
                // before lastMarketDate is updated, so the load is retried on the following
                // snapshot.
                if (snapshot.MarketDate != lastMarketDate)
                {
                    if (EnableStrategy1)
                    {
                        preMAPrice = snapshot.GetPreMAAvgPrice((int)MA5PreCount);
                        if (preMAPrice.DoubleEquals(0))
                        {
                            LogAction?.Invoke(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(113532), StrategyKey, (int)MA5PreCount));
                            return false;
                        }
                    }

                    if (EnableStrategy2)
                    {
                        preAvgPrice = snapshot.GetPreAvgPrice((int)KLineCount);
                        if (preAvgPrice.DoubleEquals(0))
                        {
                            LogAction?.Invoke(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(113584), StrategyKey, (int)KLineCount));
                            return false;
                        }
                    }

                    lastMarketDate = snapshot.MarketDate;
                }

                // Real-time MA over MACount days. It is read on every snapshot because it is
                // stored with each new low.
                var maPrice = snapshot.GetMAAvgPrice((int)MACount);

                // 记录最低价及对应的实时MA价格
                if (lowestPrice.DoubleEquals(0) || lastPrice.DoubleLessThan(lowestPrice))
                {
                    // Capturing the MA at the moment of the low ties the floating threshold to
                    // that point.
                    lowestPrice = lastPrice;
                    lowestMAPrice = maPrice;
                    floatingMAPrice = maPrice * (1 + (MA5FloatingPercent / 100.00));
                }

                // The snapshot time is formatted to an integer using a format from the string
                // table; during the call auction, values below 92457000 return false. The low is
                // recorded before this check, so auction prices can seed lowestPrice.
                var dataTime = int.Parse(snapshot.DataTime.ToString(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(72162)));
                if (snapshot.IsCallAuction() && dataTime < 92457000)
                {
                    LogAction?.Invoke(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(113636), StrategyKey, snapshot.DataTime, lowestPrice, (int)MACount, lowestMAPrice));
                    return false;
                }

                // Each filter failure below hands the decision to CheckApSign instead of returning
                // false, so a found AP signal can still approve the buy. The filters run in order
                // and the first failing one decides.
                if (EnableStrategy1 && lowestPrice.DoubleGreaterThan(preMAPrice))
                {
                    LogAction?.Invoke(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(113788), StrategyKey, lowestPrice, (int)MA5PreCount, preMAPrice));
                    return CheckApSign(snapshot);
                }

                if (EnableStrategy2 && lowestPrice.DoubleGreaterThan(preAvgPrice))
                {
                    LogAction?.Invoke(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(113860), StrategyKey, lowestPrice, (int)KLineCount, preAvgPrice));
                    return CheckApSign(snapshot);
                }

                if (EnableStrategy3 && lowestPrice.DoubleGreaterThan(floatingMAPrice))
                {
                    LogAction?.Invoke(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(113932), StrategyKey, lowestPrice, (int)MACount, lowestMAPrice, MA5FloatingPercent, floatingMAPrice));
                    return CheckApSign(snapshot);
                }

                // With the default 100 percent and an MA of 10.00 the limit is 10.00. Unlike the
                // checks above, this compares the current last price, not the low.
                var maLimitPrice = maPrice * LastPriceMA5PricePercent / 100.00;
                if (EnableStrategy3 && lastPrice.DoubleGreaterThan(maLimitPrice))
                {
                    LogAction?.Invoke(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(114042), StrategyKey, lastPrice, (int)MACount, maPrice, LastPriceMA5PricePercent, maLimitPrice));
                    return CheckApSign(snapshot);
                }

                // On the snapshot that sets a new low, the last price equals the low, so any
                // positive percentage returns false here; a buy needs a later rise.
                var reboundPrice = lowestPrice * (1 + (ReboundPercent / 100.00));
                if (lastPrice.DoubleLessThan(reboundPrice))
                {
                    LogAction?.Invoke(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(114156), StrategyKey, lastPrice, lowestPrice, ReboundPercent, reboundPrice));
                    return false;
                }

                // 执行买入
                var message = string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(113280), StrategyKey, snapshot.DataTime);
                // The approval log is built by appending one part per enabled filter plus the
                // rebound part, then written once.
                if (EnableStrategy1)
                {
                    message += string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(114268), lowestPrice, (int)MA5PreCount, preMAPrice);
                }

                if (EnableStrategy2)
                {
                    message += string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(114320), lowestPrice, (int)KLineCount, preAvgPrice);
                }

                if (EnableStrategy3)
                {
                    message += string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(114372), lowestPrice, (int)MACount, lowestMAPrice, MA5FloatingPercent, floatingMAPrice)
                        + string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(114462), lastPrice, (int)MACount, maPrice, LastPriceMA5PricePercent, maLimitPrice);
                }

                message += string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(114556), lastPrice, lowestPrice, ReboundPercent, reboundPrice);

                LogAction?.Invoke(message);
            }
            else if (CheckStrategy2)
            {
                // No decision is made during the call auction. The auction MA is fetched on the
                // first snapshot after it and then kept.
                if (EnableStrategy4)
                {
                    if (snapshot.IsCallAuction())
                    {
                        LogAction?.Invoke(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(114652), StrategyKey));
                        return false;
                    }

                    if (callAuctionMAPrice.DoubleEquals(0))
                    {
                        callAuctionMAPrice = MultiStrategyTradeService.GetOpenPriceMAAvgPrice(snapshot, (int)CallAutionMACount);
                        LogAction?.Invoke(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(115460), StrategyKey, (int)CallAutionMACount, callAuctionMAPrice));
                    }

                    // The floating check repeats until it first passes. A zero MA keeps returning
                    // false, and a last price below the floating price hands over to CheckApSign.
                    if (!callAuctionChecked)
                    {
                        if (callAuctionMAPrice.DoubleEquals(0))
                        {
                            LogAction?.Invoke(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(114758), StrategyKey, (int)CallAutionMACount));
                            return false;
                        }

                        // 最新价大于等于集合竞价的均线MA价格
                        var callAuctionFloatingPrice = callAuctionMAPrice * (1 + (CallAutionMA5FloatingPercent / 100.00));
                        if (lastPrice.DoubleLessThan(callAuctionFloatingPrice))
                        {
                            LogAction?.Invoke(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(114810), StrategyKey, lastPrice, (int)CallAutionMACount, callAuctionMAPrice, CallAutionMA5FloatingPercent, callAuctionFloatingPrice));
                            return CheckApSign(snapshot);
                        }

                        callAuctionChecked = true;
                    }
                }

                // 记录最低价
                if (lowestPrice.DoubleEquals(0) || lastPrice.DoubleLessThan(lowestPrice))
                {
                    // Mode two tracks only the low; lowestMAPrice and floatingMAPrice stay
                    // untouched.
                    lowestPrice = lastPrice;
                }

                // Same rebound rule as mode one but with CheckStrategy2ReboundPercent, and again
                // without an AP fallback.
                var reboundPrice = lowestPrice * (1 + (CheckStrategy2ReboundPercent / 100.00));
                if (lastPrice.DoubleLessThan(reboundPrice))
                {
                    LogAction?.Invoke(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(114156), StrategyKey, lastPrice, lowestPrice, CheckStrategy2ReboundPercent, reboundPrice));
                    return false;
                }

                var message = string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(113280), StrategyKey, snapshot.DataTime);
                // The floating auction price is recomputed here for the log, since its local
                // variable only exists inside the check above.
                if (EnableStrategy4)
                {
                    message += string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(115514), lastPrice, (int)CallAutionMACount, callAuctionMAPrice, CallAutionMA5FloatingPercent, callAuctionMAPrice * (1 + (CallAutionMA5FloatingPercent / 100.00)));
                }

                message += string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(114556), lastPrice, lowestPrice, CheckStrategy2ReboundPercent, reboundPrice);

                LogAction?.Invoke(message);
            }

            // Reached only when every enabled check of the chosen mode passed, or when neither
            // mode is selected.
            return true;
        }

        /// <summary>
        /// Fallback approval used when a price filter rejects. It returns false when AP signals are
        /// off or the snapshot time lies outside the signal window; otherwise it returns the
        /// Attention2 flag of the AP sign and logs the result either way.
        /// </summary>
        private bool CheckApSign(QuoteSnapshot quoteSnapshot)
        {
            if (!EnableAPSign)
            {
                return false;
            }

            // The window ends and the snapshot time share one format, so plain integer comparison
            // orders them. Both bounds are inclusive.
            var beginTime = SignBeginTime.ToString(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(6448)).CastTo<int>();
            var endTime = SignEndTime.ToString(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(6448)).CastTo<int>();
            var dataTime = quoteSnapshot.DataTime.ToString(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(6448)).CastTo<int>();
            if (dataTime < beginTime || dataTime > endTime)
            {
                return false;
            }

            var found = false;

            if (!IsCalcuRealTime)
            {
                // The per-minute path takes the window and MM/NN values in a SignParam and uses
                // only the returned Attention2 flag.
                var apSign = MultiStrategyTradeService.GetApLineSign(quoteSnapshot, new SignParam(beginTime, endTime, MMValue, NNValue));

                found = apSign.Attention2;
                if (found)
                {
                    LogAction?.Invoke(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(115148), StrategyKey, quoteSnapshot.DataTime, apSign.Attention2));
                }
                else
                {
                    LogAction?.Invoke(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(115212), StrategyKey, apSign.Attention2));
                }
            }
            else
            {
                // The real-time path also logs the last power-line entry as JSON. LastOrDefault
                // yields null for an empty list, which serializes as null.
                var realtimeApData = MultiStrategyTradeService.GetRealTimeApData(quoteSnapshot, new SignParam(beginTime, endTime, MMValue, NNValue));

                var apSign = realtimeApData.Sign;

                var lastLineData = realtimeApData.PowerLineList.LastOrDefault();

                found = apSign.Attention2;
                if (found)
                {
                    LogAction?.Invoke(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(115262), StrategyKey, quoteSnapshot.DataTime, apSign.Attention2, MMValue, NNValue, JsonConvert.SerializeObject(lastLineData)));
                }
                else
                {
                    LogAction?.Invoke(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(115368), StrategyKey, apSign.Attention2, MMValue, NNValue, JsonConvert.SerializeObject(lastLineData)));
                }
            }

            return found;
        }

        /// <summary>
        /// Clears all per-day state so the next Verify reloads prior-day prices, reseeds the low
        /// and refetches the auction MA. Settings and preview prices are left unchanged.
        /// </summary>
        public override void Reset()
        {
            lastMarketDate = 0;
            preMAPrice = 0;
            preAvgPrice = 0;
            lowestPrice = 0;
            lowestMAPrice = 0;
            floatingMAPrice = 0;
            callAuctionChecked = false;
            callAuctionMAPrice = 0;
        }

        /// <summary>
        /// Validates the AP window only when EnableAPSign is on. Each failure shows a message box
        /// and returns false; otherwise the result is true.
        /// </summary>
        public override bool CheckParams()
        {
            if (EnableAPSign)
            {
                var beginTime = SignBeginTime.ToString(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(6448)).CastTo<int>();
                // The formatted start must be at least 933, and the end below must not precede it.
                if (beginTime < 933)
                {
                    MessageBox.Info(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(115620), TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                    return false;
                }

                var endTime = SignEndTime.ToString(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(6448)).CastTo<int>();
                if (endTime < beginTime)
                {
                    MessageBox.Info(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(115668), TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Copies settings only; runtime fields, QuoteCode and the preview prices are not copied.
        /// The two selectors are assigned last because their setters change each other and can
        /// clear the Enable flags assigned above.
        /// </summary>
        public override object Clone()
        {
            return new BuyAtMA5Strategy()
            {
                BeginTime = BeginTime,
                EndTime = EndTime,

                EntrustHandicap = EntrustHandicap,

                EnableStrategy1 = EnableStrategy1,
                MA5PreCount = MA5PreCount,
                EnableStrategy2 = EnableStrategy2,
                KLineCount = KLineCount,
                EnableStrategy3 = EnableStrategy3,
                MACount = MACount,
                MA5FloatingPercent = MA5FloatingPercent,

                EnableAPSign = EnableAPSign,
                SignBeginTime = SignBeginTime,
                SignEndTime = SignEndTime,
                MMValue = MMValue,
                NNValue = NNValue,

                ReboundPercent = ReboundPercent,
                LastPriceMA5PricePercent = LastPriceMA5PricePercent,

                IsCalcuRealTime = IsCalcuRealTime,

                EnableStrategy4 = EnableStrategy4,
                CallAutionMACount = CallAutionMACount,
                CallAutionMA5FloatingPercent = CallAutionMA5FloatingPercent,
                CheckStrategy2ReboundPercent = CheckStrategy2ReboundPercent,

                CheckStrategy1 = CheckStrategy1,
                CheckStrategy2 = CheckStrategy2,
            };
        }

        /// <summary>
        /// Stores the instrument and immediately refreshes the preview prices for it.
        /// </summary>
        public override void UpdateParam(QuoteCode quoteCode)
        {
            QuoteCode = quoteCode;

            ChangeMAPrice();
        }

        #region MA5

        /// <summary>
        /// Recomputes both preview prices for the current QuoteCode, passing the current time,
        /// formatted to an integer, to QuoteHelper as the reference. Missing results become 0, and
        /// values are rounded to three decimals. It runs from UpdateParam and from the MA5PreCount
        /// and KLineCount setters.
        /// </summary>
        private void ChangeMAPrice()
        {
            var quote = QuoteCode;
            if (quote == null)
            {
                PreMAPriceShow = 0;
                PreAvgPriceShow = 0;
            }
            else
            {
                var t = DateTime.Now.ToString(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(6460)).CastTo<int>();
                PreMAPriceShow = Math.Round(QuoteHelper.GetPreMAAvgPrice(quote.ProdCode, quote.MarketCode, (int)MA5PreCount, t) ?? 0, 3);
                PreAvgPriceShow = Math.Round(QuoteHelper.GetPreAvgPrice(quote.ProdCode, quote.MarketCode, (int)KLineCount, t) ?? 0, 3);
            }
        }

        #endregion
    }
}
