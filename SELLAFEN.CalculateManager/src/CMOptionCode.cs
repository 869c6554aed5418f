/*
 * Holds one option's quote inputs and the values derived from them, and fills those values through
 * the shared ItemCalculator. UpdateFirstIV turns the ask, bid and last option prices into implied
 * volatilities and averages the ask and bid results into a mid IV. When that mid IV is missing, it
 * borrows or interpolates one from the nearest quoted strikes in the same expiration chain, while
 * holding a lock on the chain. UpdateGeeks reads TheoreticalIV, which neither method sets, to fill
 * the Greeks, time value, intrinsic value and theoretical price. Both methods return without
 * changing anything when ItemCalculator is null or any underlying price is zero.
 */
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using System;
using System.Globalization;
using System.Linq;

namespace SELLAFEN.CalculateManager
{
    /// <summary>
    /// Each instance is one option row. Its IV fields are read by sibling options through the
    /// expiration chain, so their NaN state matters beyond this object.
    /// </summary>
    public class CMOptionCode
    {
        #region Fields
        /// <summary>
        /// Divisor that turns the calculator's Theta into the per-day value stored in Theta.
        /// </summary>
        protected double _daysOfYear = 365;
        /// <summary>
        /// TickSize is divided by this to form the last argument of every GetIV call. For example,
        /// a tick of 0.01 gives 0.00001.
        /// </summary>
        protected int _accFactor = 1000;

        #endregion
        /// <summary>
        /// /Option Code
        /// </summary>
        public string OptionCode { get; set; }
        /// <summary>
        /// /Option PubSub List
        /// </summary>
        public System.Collections.Generic.HashSet<string> PubSubList { get; set; }
        /// <summary>
        /// /Option Quote Snapshot
        /// </summary>
        public QuoteSnapshot SnapShot { get; set; }
        /// <summary>
        /// /Underlying
        /// </summary>
        public CMUnderlyingCode Underlying { get; set; }
        /// <summary>
        /// /Underlying Code
        /// </summary>
        public string UnderlyingCode { get; set; }
        /// <summary>
        /// /Multiplier
        /// </summary>
        public int Multiplier { get; set; }
        /// <summary>
        /// /Risk Free Rate
        /// </summary>
        public double RiskFreeRate { get; set; }
        /// <summary>
        /// /Strike Price
        /// </summary>
        public double StrikePrice { get; set; }
        /// <summary>
        /// /Calendar Days Remaining
        /// </summary>
        public int CalendarDaysRemaining { get; set; }
        /// <summary>
        /// /Calendar Maturity Time
        /// </summary>
        public double CalendarMaturityTime { get; set; }
        /// <summary>
        /// /Option Type
        /// </summary>
        public OptionType Type { get; set; }
        /// <summary>
        /// /Option Style
        /// </summary>
        public OptionStyle Style { get; set; }
        /// <summary>
        /// /IV dividend
        /// </summary>
        public double ImpliedDividend { get; set; }
        /// <summary>
        /// /Last Price
        /// </summary>
        public double LastPrice { get; set; }
        /// <summary>
        /// /Buy Price
        /// </summary>
        public double BuyPrice { get; set; }
        /// <summary>
        /// /Sell Price
        /// </summary>
        public double SellPrice { get; set; }

        /// <summary>
        /// Intrinsic Value
        /// </summary>
        public double InnerValue { get; set; }
        /// <summary>
        /// Time Value
        /// </summary>
        public double TimeValue { get; set; }
        /// <summary>
        /// /Theoritical Price
        /// </summary>
        public double TheroeticalPrice { get; set; }
        /// <summary>
        /// /Theoritical IV
        /// </summary>
        public double TheoreticalIV { get; set; }
        /// <summary>
        /// /Last IV
        /// </summary>
        public double LastIV { get; set; }
        /// <summary>
        /// /Mid IV
        /// </summary>
        public double MidIV { get; set; }
        /// <summary>
        /// /NullableMidIV
        /// </summary>
        public double NullableMidIV { get; set; }
        /// <summary>
        /// /Ask IV
        /// </summary>
        public double AskIV { get; set; }
        /// <summary>
        /// /Bid IV
        /// </summary>
        public double BidIV { get; set; }
        /// <summary>
        /// /Last Payoff
        /// </summary>
        public double LastPayoff { get; set; }
        /// <summary>
        /// /Bid Payoff
        /// </summary>
        public double BidPayoff { get; set; }
        /// <summary>
        /// /Ask Payoff
        /// </summary>
        public double AskPayoff { get; set; }
        /// <summary>
        /// /Delta
        /// </summary>
        public double Delta { get; set; }
        /// <summary>
        /// /Gamma
        /// </summary>
        public double Gamma { get; set; }
        /// <summary>
        /// /Vega
        /// </summary>
        public double Vega { get; set; }
        /// <summary>
        /// /Theta
        /// </summary>
        public double Theta { get; set; }
        /// <summary>
        /// /Rho
        /// </summary>
        public double Rho { get; set; }
        /// <summary>
        /// /Vanna
        /// </summary>
        public double Vanna { get; set; }
        /// <summary>
        /// /Vomma
        /// </summary>
        public double Vomma { get; set; }
        /// <summary>
        /// /Psi
        /// </summary>
        public double Psi { get; set; }
        /// <summary>
        /// /Option Items Calculator
        /// </summary>
        public OptionItemCalc ItemCalculator { get; set; }
        /// <summary>
        /// /Tick Size in Double
        /// </summary>
        public double TickSize { get; set; }
        /// <summary>
        /// /Option Pair to get First IV
        /// </summary>
        public CMOptionExpiration OptionExpiration { get; set; }


        /// <summary>
        /// Update IV
        /// </summary>
        public void UpdateFirstIV(object obj, CMOptionExpiration expiration)
        {
            // Without a calculator there is nothing to compute, so every IV field keeps its
            // previous value.
            if (ItemCalculator == null)
                return;

            // Underlying is dereferenced here, so it must already be set. A zero in any of the
            // three underlying prices stops the update before any field is written.
            if (Underlying.LastPrice == 0 || Underlying.BuyPrice == 0 || Underlying.SellPrice == 0)
            {
                return;
            }

            // Any exception is caught and discarded, so fields assigned before the throw keep
            // their new values and later ones keep their old values.
            try
            {
                double underlyingPrice = (double)Underlying?.LastPrice;

                // A zero option price is treated as no quote and yields NaN without calling the
                // solver. All three IVs are solved against the underlying's last price.
                AskIV = (SellPrice == 0 ? double.NaN : 1 * ItemCalculator.GetIV((double)SellPrice,
                    underlyingPrice, StrikePrice, RiskFreeRate, ImpliedDividend, CalendarMaturityTime,
                    Type, TickSize / _accFactor));
                BidIV = (BuyPrice == 0 ? double.NaN : 1 * ItemCalculator.GetIV((double)BuyPrice,
                    underlyingPrice, StrikePrice, RiskFreeRate, ImpliedDividend, CalendarMaturityTime,
                    Type, TickSize / _accFactor));
                LastIV = (LastPrice == 0 ? double.NaN : 1 * ItemCalculator.GetIV((double)LastPrice,
                    underlyingPrice, StrikePrice, RiskFreeRate, ImpliedDividend, CalendarMaturityTime,
                    Type, TickSize / _accFactor));

                // NullableMidIV exists only when both sides are quoted. It is the value other
                // strikes read when they fall back to their neighbours.
                if (double.IsNaN(AskIV) || double.IsNaN(BidIV))
                    NullableMidIV = double.NaN;
                else
                    NullableMidIV = (AskIV + BidIV) / 2;

                // MidIV starts equal to NullableMidIV and is replaced below only when it is NaN.
                MidIV = NullableMidIV;

                if (double.IsNaN(MidIV))
                {
                    // With no expiration chain passed, MidIV stays NaN.
                    if (expiration != null)
                    {
                        CMOptionCode call_pre_code = null;
                        CMOptionCode put_fol_code = null;
                        // The lock covers only the neighbour search. The chosen options' IVs and
                        // strikes are read after the lock is released.
                        lock (expiration)
                        {

                            // For a call, candidate rows must have a higher or lower strike and a
                            // POptionCode with the same maturity time. The nearest higher and
                            // nearest lower strikes whose call NullableMidIV is not NaN are
                            // picked.
                            if (Type == OptionType.CALL)
                            {
                                var callq = expiration.OptionTCodes.ToList().Where(d => d.StrikePrice > StrikePrice && d.POptionCode.CalendarMaturityTime == CalendarMaturityTime).ToList();
                                var call = callq.OrderBy(q => q.StrikePrice).ToList().Where(d => d.StrikePrice > StrikePrice && !double.IsNaN(d.COptionCode.NullableMidIV)).FirstOrDefault();
                                var putq = expiration.OptionTCodes.ToList().Where(d => d.StrikePrice < StrikePrice && d.POptionCode.CalendarMaturityTime == CalendarMaturityTime).ToList();
                                var put = putq.OrderByDescending(q => q.StrikePrice).ToList().Where(d => d.StrikePrice < StrikePrice && !double.IsNaN(d.COptionCode.NullableMidIV)).FirstOrDefault();
                                call_pre_code = (call == null ? null : call.COptionCode);
                                put_fol_code = (put == null ? null : put.COptionCode);
                            }
                            else
                            {
                                // Same search as the call branch, but it tests and returns the put
                                // side of each row.
                                var callq = expiration.OptionTCodes.ToList().Where(d => d.StrikePrice > StrikePrice && d.POptionCode.CalendarMaturityTime == CalendarMaturityTime).ToList();
                                var call = callq.OrderBy(q => q.StrikePrice).ToList().Where(d => d.StrikePrice > StrikePrice && !double.IsNaN(d.POptionCode.NullableMidIV)).FirstOrDefault();
                                var putq = expiration.OptionTCodes.ToList().Where(d => d.StrikePrice < StrikePrice && d.POptionCode.CalendarMaturityTime == CalendarMaturityTime).ToList();
                                var put = putq.OrderByDescending(q => q.StrikePrice).ToList().Where(d => d.StrikePrice < StrikePrice && !double.IsNaN(d.POptionCode.NullableMidIV)).FirstOrDefault();
                                call_pre_code = (call == null ? null : call.POptionCode);
                                put_fol_code = (put == null ? null : put.POptionCode);
                            }
                        }

                        // With a quoted strike on each side, MidIV is interpolated linearly
                        // between them by strike.
                        if (call_pre_code != null && put_fol_code != null)
                        {
                            MidIV = E2DbblnCM4(call_pre_code.NullableMidIV, put_fol_code.NullableMidIV, call_pre_code.StrikePrice, put_fol_code.StrikePrice, StrikePrice);
                        }
                        else if (call_pre_code == null && put_fol_code != null)
                        {
                            // With only a lower neighbour, its mid IV is copied unchanged.
                            MidIV = put_fol_code.NullableMidIV;
                        }
                        else if (call_pre_code != null && put_fol_code == null)
                        {
                            // With only a higher neighbour, its mid IV is copied. If neither side
                            // is found, MidIV stays NaN.
                            MidIV = call_pre_code.NullableMidIV;
                        }
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Update Greeks
        /// </summary>
        public void UpdateGeeks()
        {
            // Same guards as UpdateFirstIV. On either early return, all Greeks and prices keep
            // their old values.
            if (ItemCalculator == null)
                return;

            if (Underlying.LastPrice == 0 || Underlying.BuyPrice == 0 || Underlying.SellPrice == 0)
            {
                return;

            }


            // Counts the digits after the decimal point of the tick: 0.01 prints as "0.01",
            // IndexOf gives 1, and the substring "01" gives 2. This count sets the rounding
            // precision for TimeValue and TheroeticalPrice.
            string tick = TickSize.ToString(CultureInfo.InvariantCulture);
            int all = tick.IndexOf(".");
            int count = tick.Substring(all + 1).Length;

            double underlyingPrice = (double)Underlying?.LastPrice;
            double theoreticalPrice = 0;
            // A NaN TheoreticalIV leaves theoreticalPrice at 0 and skips the calculator. The
            // Greeks copied below are then whatever the calculator holds from its last
            // UpdateGreeks call.
            if(!double.IsNaN(TheoreticalIV))
            {
                theoreticalPrice = ItemCalculator.UpdateGreeks(underlyingPrice, StrikePrice, RiskFreeRate, ImpliedDividend, TheoreticalIV, CalendarMaturityTime, Type);
            }

            #region Greeks
            // A negative price from the calculator is taken as a failed evaluation, so all eight
            // Greeks are set to NaN rather than copied.
            if (theoreticalPrice < 0)
            {
                Delta = double.NaN;
                Theta = double.NaN;
                Gamma = double.NaN;
                Vega = double.NaN;
                Rho = double.NaN;
                Vomma = double.NaN;
                Vanna = double.NaN;
                Psi = double.NaN;
            }
            else
            {
                // Theta is divided by 365 to give a per-day value, Vega and Rho are multiplied by
                // 0.01, and the other Greeks are copied as they are.
                Delta = ItemCalculator.Delta;
                Theta = ItemCalculator.Theta / _daysOfYear;   
                Gamma = ItemCalculator.Gamma;
                Vega = ItemCalculator.Vega * 0.01;
                Rho = ItemCalculator.Rho * 0.01;
                Vomma = ItemCalculator.Vomma;
                Vanna = ItemCalculator.Vanna;
                Psi = ItemCalculator.Psi;
            }
            #endregion

            // Time value is taken from LastPrice and rounded to the tick's decimal count, with
            // midpoints rounded away from zero. InnerValue below is stored unrounded.
            TimeValue = Math.Round(ItemCalculator.GetTimeValue((double)LastPrice, underlyingPrice, StrikePrice, Type), count, MidpointRounding.AwayFromZero);
            InnerValue = ItemCalculator.GetInnerValue(underlyingPrice, StrikePrice, Type);

            // A TheoreticalIV of 0 or NaN gives no model price, so TheroeticalPrice falls back to
            // LastPrice without rounding.
            if (TheoreticalIV != 0 && !double.IsNaN(TheoreticalIV))
                TheroeticalPrice = Math.Round(ItemCalculator.GetTheroeticalPrice(underlyingPrice, StrikePrice, RiskFreeRate,
                    ImpliedDividend, TheoreticalIV, CalendarMaturityTime, Type, TickSize), count, MidpointRounding.AwayFromZero);
            else
                TheroeticalPrice = (double)LastPrice;

        }



        #region Helper Methods

        /// <summary>
        /// Straight-line interpolation of a value at strike Q between (prevQ, prev) and (folQ,
        /// fol). For example, prev 0.30 at 110, fol 0.20 at 90 and Q 100 gives 0.20 + 0.10 × 10 /
        /// 20 = 0.25. Its caller always passes one strike above Q and one below it, so the
        /// denominator is never zero.
        /// </summary>
        private double E2DbblnCM4(double prev, double fol, double prevQ, double folQ, double Q)
        {
            return fol + (prev - fol) * (Q - folQ) / (prevQ - folQ);
        }
        #endregion

    }
}
