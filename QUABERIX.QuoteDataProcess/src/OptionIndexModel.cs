/*
 * Computes per-contract option indicators (implied volatilities, greeks, theoretical and time
 * value, premium, intrinsic value and moneyness) from a quote snapshot and the underlying's price,
 * and stores the results in an OptionIndexSnapshot. OptionIndexModel reads its inputs from a
 * QuoteSnapshot given through UpdateSnapshot and hands pricing to an IOptionCalc created by
 * reflection. UpdateFirstIV derives ask, bid, last and mid IVs. When the mid IV is missing, it
 * fills it from neighbouring strikes of the same expiry, using OptionTCodeModel rows that pair a
 * call model and a put model at each strike. UpdateAllFiled then prices from the snapshot's
 * TheoreticalIV, while UpdateRFVValue sets the moneyness that UpdateRatios relies on for intrinsic
 * value.
 */
using QUABERIX.Adapter.Quote.CacheModels;
using QUABERIX.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using QUABERIX.Common.Models;
namespace QUABERIX.QuoteDataProcess
{
    /// <summary>
    /// 期权指标行情数据Model
    /// </summary>
    public class OptionIndexModel
    {
        /// <summary>
        /// Day count that MaturityTime divides by; the constructor sets it to 365.
        /// </summary>
        private int yearDays;
        private double riskFreeRate;
        private double impliedDividend;
        /// <summary>
        /// Output side: every computed indicator is written here, never into the quote snapshot.
        /// </summary>
        private OptionIndexSnapshot snapshot;
        /// <summary>
        /// Input side: null until UpdateSnapshot or the Snapshot setter runs, so any property or
        /// method that reads Snapshot throws NullReferenceException before then.
        /// </summary>
        private QuoteSnapshot quoteSnapshot;

        /// <summary>
        /// 精度因子
        /// </summary>
        public int _accFactor;
        /// <summary>
        /// 行情快照
        /// </summary>
        public QuoteSnapshot Snapshot
        {
            get { return quoteSnapshot; }
            set { quoteSnapshot = value; }
        }
        /// <summary>
        /// 指标数据快照
        /// </summary>
        public OptionIndexSnapshot OptionIndexSnapshot
        {
            get { return snapshot; }
            set { snapshot = value; }
        }
        /// <summary>
        /// 到期时间，年化
        /// </summary>
        public double MaturityTime
        {
            get
            {
                // The guard checks ExpireDate, from which the date is built. The date
                // is read as yyyymmdd, e.g. 20240628 gives year 2024, month 6, day 28.
                if (Snapshot.ExpireDate == 0)
                    return 0;
                DateTime time = new DateTime(Snapshot.ExpireDate / 10000, Snapshot.ExpireDate / 100 % 100, Snapshot.ExpireDate % 100);
                // The +1 counts the expiry day itself: an option expiring today gives 1 day, so
                // 1/365 ≈ 0.00274 years rather than 0.
                int days = time.Subtract(DateTime.Today).Days + 1;
                return (double)days / yearDays;
            }
        }
        /// <summary>
        /// 无风险利率
        /// </summary>
        public double RiskFreeRate
        {
            get { return riskFreeRate; }
            set { riskFreeRate = value; }
        }
        /// <summary>
        /// 年股利率
        /// </summary>
        public double ImpliedDividend
        {
            get { return impliedDividend; }
            set { impliedDividend = value; }
        }
        /// <summary>
        /// 最小变动单位,通过行情合约信息判断
        /// </summary>
        public double TickSize
        {
            get
            {
                // Options on an underlying whose code starts with 510 or 511 (the funds) get a
                // 0.0001 tick; all others, including one with no underlying, get 0.5.
                if (Snapshot.Underlying == null)
                    return 0.5;
                else if (Snapshot.Underlying.StartsWith("510") || Snapshot.Underlying.StartsWith("511"))
                    return 0.0001;
                else return 0.5;
            }
        }
        /// <summary>
        /// 看涨看跌期权类型
        /// </summary>
        public OptionType CallPutType
        {
            get
            {
                // Only the exact string "C" means call; any other non-null value is treated as a
                // put, and a missing value falls back to call.
                if (Snapshot.CallPut != null)
                {
                    if (Snapshot.CallPut == "C")
                        return OptionType.CALL;
                    else
                        return OptionType.PUT;
                }
                else
                {
                    return OptionType.CALL;
                }
            }
        }
        private RFVValue rfvValueType;
        /// <summary>
        /// 期权价格计算器
        /// </summary>
        private IOptionCalc calculator;

        private IOptionCalc optionCalc
        {
            get { return calculator; }
            set { calculator = value; }
        }

        /// <summary>
        /// 实值虚值
        /// </summary>
        public RFVValue RFVValueType
        {
            get { return rfvValueType; }
            set { rfvValueType = value; }
        }

        /// <summary>
        /// 行情保留小数位。
        /// </summary>
        public int PricePrecision
        {
            get
            {
                // Defaults to 2 decimal places when the snapshot carries no market info.
                return Snapshot.MarketInfo != null ? Snapshot.MarketInfo.PricePrecision : 2;
            }
        }

        /// <summary>
        /// ImpliedDividend is not set here, so it stays 0 until assigned.
        /// </summary>
        public OptionIndexModel()
        {
            yearDays = 365;
            _accFactor = 1000;
            RiskFreeRate = 0.05;
            // The calculator must exist before SetPricingModel is called on it, which selects the
            // BAW model for every later GetIV, UpdateGreeks and price call.
            optionCalc = GetDefaultOptionCalc();
            optionCalc.SetPricingModel(GetOptionCalc.GetOptionPricoing(PricingModel.BAW));
            RFVValueType = RFVValue.Virtual;
            OptionIndexSnapshot = new OptionIndexSnapshot();
        }

        /// <summary>
        /// 根据行情信息更新计算IV
        /// </summary>
        /// <param name="underlyingPrice">标的最新价</param>
        public void UpdateFirstIV(double underlyingPrice, List<OptionTCodeModel> optionTItemSouce)
        {
            //ASKIV
            OptionIndexSnapshot.AskIV = optionCalc.GetIV((double)Snapshot.SellPrice, underlyingPrice, (double)Snapshot.ExercisePrice, RiskFreeRate, ImpliedDividend, MaturityTime, CallPutType, TickSize / _accFactor);

            //BIDIV
            OptionIndexSnapshot.BidIV = optionCalc.GetIV((double)Snapshot.BuyPrice, underlyingPrice, (double)Snapshot.ExercisePrice, RiskFreeRate, ImpliedDividend, MaturityTime, CallPutType, TickSize / _accFactor);
            //LastIV
            var LastIV = optionCalc.GetIV((double)Snapshot.LastPrice, underlyingPrice, (double)Snapshot.ExercisePrice, RiskFreeRate, ImpliedDividend, MaturityTime, CallPutType, TickSize / _accFactor);
            // All three IVs share the same last argument, TickSize / _accFactor: 0.0001 / 1000 =
            // 1e-7 for 510/511 underlyings and 0.5 / 1000 = 0.0005 otherwise.
            OptionIndexSnapshot.LastIV = LastIV;
            //MidIV
            if (double.IsNaN(OptionIndexSnapshot.AskIV) || double.IsNaN(OptionIndexSnapshot.BidIV))
            {
                // A mid IV needs both sides; if either the ask IV or the bid IV is NaN, the mid
                // stays NaN and the neighbour search below runs.
                OptionIndexSnapshot.New_MidIV = double.NaN;
            }
            else
            {
                OptionIndexSnapshot.New_MidIV = (OptionIndexSnapshot.AskIV + OptionIndexSnapshot.BidIV) / 2;
            }

            //作为理论IV去计算Theta、Gamma、Vega、Rho、理论价格
            OptionIndexSnapshot.MidIV = OptionIndexSnapshot.New_MidIV;
            //插值法用最近的平值合约IV数据计算虚值合约的IV
            if (double.IsNaN(OptionIndexSnapshot.MidIV))
            {
                // In this block callNext holds the nearest usable row with a higher strike and
                // putNext the nearest with a lower strike, despite their names. If neither is
                // found, MidIV stays NaN.
                OptionTCodeModel callNext = null, putNext = null;
                if (CallPutType == OptionType.CALL)
                {
                    // Rows count as the same expiry when the put leg's MaturityTime equals this
                    // contract's MaturityTime exactly. Find returns the first match in list order,
                    // which is the nearest higher strike only if optionTItemSouce is sorted by
                    // ascending strike.
                    callNext = optionTItemSouce.Where(d => d.ExercisePrice > Snapshot.ExercisePrice && d.POptionCode.MaturityTime == MaturityTime).ToList().Find(d => d.ExercisePrice > Snapshot.ExercisePrice && !double.IsNaN(d.COptionCode.OptionIndexSnapshot.New_MidIV));
                    // FindLast takes the last lower-strike row with a usable call mid IV, which is
                    // the nearest lower strike under the same ascending ordering.
                    putNext = optionTItemSouce.Where((d => d.ExercisePrice < Snapshot.ExercisePrice && d.POptionCode.MaturityTime == MaturityTime)).ToList().FindLast(d => d.ExercisePrice < Snapshot.ExercisePrice && !double.IsNaN(d.COptionCode.OptionIndexSnapshot.New_MidIV));
                    OptionIndexModel cnext = callNext == null ? null : callNext.COptionCode, pnext = putNext == null ? null : putNext.COptionCode;
                    if (cnext != null && pnext != null)
                    {
                        // Both neighbours exist, so their strikes are strictly above and below
                        // this one and can never be equal, which keeps the interpolation's divisor
                        // non-zero.
                        OptionIndexSnapshot.MidIV = Interpolation(cnext.OptionIndexSnapshot.New_MidIV, pnext.OptionIndexSnapshot.New_MidIV, (double)cnext.Snapshot.ExercisePrice, (double)pnext.Snapshot.ExercisePrice, (double)Snapshot.ExercisePrice);
                    }
                    else if (cnext == null && pnext != null)
                    {
                        // With only one side available, its mid IV is copied flat rather than
                        // extrapolated.
                        OptionIndexSnapshot.MidIV = pnext.OptionIndexSnapshot.New_MidIV;
                    }
                    else if (cnext != null && pnext == null)
                    {
                        OptionIndexSnapshot.MidIV = cnext.OptionIndexSnapshot.New_MidIV;
                    }
                }
                else
                {
                    // The put branch repeats the call search but reads the put legs' mid IVs, so a
                    // put is filled only from other puts.
                    callNext = optionTItemSouce.Where(d => d.ExercisePrice > Snapshot.ExercisePrice && d.POptionCode.MaturityTime == MaturityTime).ToList().Find(d => d.ExercisePrice > Snapshot.ExercisePrice && !double.IsNaN(d.POptionCode.OptionIndexSnapshot.New_MidIV));
                    putNext = optionTItemSouce.Where((d => d.ExercisePrice < Snapshot.ExercisePrice && d.POptionCode.MaturityTime == MaturityTime)).ToList().FindLast(d => d.ExercisePrice < Snapshot.ExercisePrice && !double.IsNaN(d.POptionCode.OptionIndexSnapshot.New_MidIV));
                    OptionIndexModel cnext = callNext == null ? null : callNext.POptionCode, pnext = putNext == null ? null : putNext.POptionCode;
                    if (cnext != null && pnext != null)
                    {
                        OptionIndexSnapshot.MidIV = Interpolation(cnext.OptionIndexSnapshot.New_MidIV, pnext.OptionIndexSnapshot.New_MidIV, (double)cnext.Snapshot.ExercisePrice, (double)pnext.Snapshot.ExercisePrice, (double)Snapshot.ExercisePrice);
                    }
                    else if (cnext == null && pnext != null)
                    {
                        OptionIndexSnapshot.MidIV = pnext.OptionIndexSnapshot.New_MidIV;
                    }
                    else if (cnext != null && pnext == null)
                    {
                        OptionIndexSnapshot.MidIV = cnext.OptionIndexSnapshot.New_MidIV;
                    }
                }
            }
        }

        /// <summary>
        /// 根据新的IV重新计算Theta,Gamma,Vega,Rho和理论价格
        /// </summary>
        /// <param name="underlyingPrice">标的最新价</param>
        public void UpdateAllFiled(double underlyingPrice)
        {
            // Pricing uses the snapshot's TheoreticalIV, not the MidIV computed by UpdateFirstIV.
            var iv = OptionIndexSnapshot.TheoreticalIV;
            var desiredPrice = 0.0;
            // When iv is NaN, UpdateGreeks is skipped and desiredPrice stays 0. The else branch
            // below then copies whatever greek values the calculator currently holds.
            if (!double.IsNaN(iv))
            {
                desiredPrice = optionCalc.UpdateGreeks(underlyingPrice, (double)Snapshot.ExercisePrice, RiskFreeRate, ImpliedDividend, iv, MaturityTime, CallPutType);
            }
            //如果理论价格小于0, 则所有数据置为NAN, 因为计算的理论价格不对
            if (desiredPrice < 0.0)
            {
                OptionIndexSnapshot.Theta = double.NaN;
                OptionIndexSnapshot.Gamma = double.NaN;
                OptionIndexSnapshot.Vega = double.NaN;
                OptionIndexSnapshot.Rho = double.NaN;
                OptionIndexSnapshot.Delta = double.NaN;
            }
            else
            {
                // Theta is divided by 365 to give a per-day value. Vega and Rho are scaled by 0.01
                // to give the change per one percentage point.
                OptionIndexSnapshot.Theta = optionCalc.Theta / 365.0;
                OptionIndexSnapshot.Gamma = optionCalc.Gamma;
                OptionIndexSnapshot.Vega = optionCalc.Vega * 0.01;
                OptionIndexSnapshot.Rho = optionCalc.Rho * 0.01;
                OptionIndexSnapshot.Delta = optionCalc.Delta;
            }
            string tick = TickSize.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Decimal places come from the tick's text: "0.0001" gives 4 and "0.5" gives 1. The
            // theoretical price and the time value are both rounded to that many places.
            int indexdec = tick.IndexOf("."); int dec = tick.Substring(indexdec + 1).Length;
            // A zero or NaN IV falls back to the last traded price as the theoretical price.
            if (iv != 0 && !double.IsNaN(iv))
            {
                OptionIndexSnapshot.TheoreticPrice = Math.Round(optionCalc.GetTheroeticalPrice(underlyingPrice, (double)Snapshot.ExercisePrice, RiskFreeRate, ImpliedDividend, iv, MaturityTime, CallPutType,TickSize), dec, MidpointRounding.AwayFromZero);
            }
            else
            {
                OptionIndexSnapshot.TheoreticPrice = (double)Snapshot.LastPrice;
            }
            // Time value is always computed from the last price, whatever the IV.
            OptionIndexSnapshot.TimePrice = Math.Round(optionCalc.GetTimeValue((double)Snapshot.LastPrice, 
                underlyingPrice, 
                (double)Snapshot.ExercisePrice, CallPutType),dec, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 价格更新
        /// </summary>
        public void UpdateRatios(decimal? underlyingLastPrice)
        {
            // A missing or zero underlying price returns early, which leaves the previous Premium
            // and InnerPrice unchanged and avoids dividing by zero.
            if (!underlyingLastPrice.HasValue || underlyingLastPrice == 0)
                return;
            switch (CallPutType)
            {
                case OptionType.CALL:
                    // Call premium is (strike + option price − underlying) / underlying. For
                    // example, strike 3.0, price 0.1 and underlying 2.9 give 0.2 / 2.9 ≈ 0.069.
                    OptionIndexSnapshot.Premium = (double)((Snapshot.ExercisePrice + Snapshot.LastPrice - underlyingLastPrice) / underlyingLastPrice);
                    // Intrinsic value is set only when RFVValueType is Real, so UpdateRFVValue
                    // should run first with the same underlying price. Flat and Virtual both give
                    // NaN.
                    if (RFVValueType == RFVValue.Real)
                        OptionIndexSnapshot.InnerPrice = (double)(underlyingLastPrice - Snapshot.ExercisePrice);
                    else
                        OptionIndexSnapshot.InnerPrice = double.NaN;
                    break;
                case OptionType.PUT:
                    // Put premium is (underlying − (strike − option price)) / underlying. For
                    // example, underlying 3.0, strike 3.2 and price 0.25 give 0.05 / 3.0 ≈ 0.0167.
                    OptionIndexSnapshot.Premium = (double)((underlyingLastPrice - (Snapshot.ExercisePrice - Snapshot.LastPrice)) / underlyingLastPrice);
                    if (RFVValueType == RFVValue.Real)
                        OptionIndexSnapshot.InnerPrice = (double)(Snapshot.ExercisePrice - underlyingLastPrice);
                    else
                        OptionIndexSnapshot.InnerPrice = double.NaN;
                    break;
            }
        }
        #region 工具类方法
        /// <summary>
        /// 插值法求值公式 result=y1+(y2-y1)*(x-x1)/(x2-x1)
        /// </summary>
        double Interpolation(double y1, double y2, double x1, double x2, double x)
        {
            // This is the straight line through (x1, y1) and (x2, y2) evaluated at x. For example,
            // y1 = 0.30 at x1 = 3.0 and y2 = 0.20 at x2 = 2.5 give, at x = 2.75, 0.20 + 0.10 ×
            // 0.25 / 0.5 = 0.25. The formula is undefined when x1 equals x2.
            return y2 + (y1 - y2) * (x - x2) / (x1 - x2);
        }

        /// <summary>
        /// 实值虚值判断
        /// </summary>
        /// <param name="lastPrice">当前标的物的最新价</param>
        public void UpdateRFVValue(decimal? lastPrice)
        {
            // A missing price leaves the previous moneyness in place; the constructor starts it at
            // Virtual.
            if (!lastPrice.HasValue)
                return;
            //看涨
            if (CallPutType == OptionType.CALL)
            {
                // A call is Real when the strike is below the underlying, Virtual when it is
                // above, and Flat on an exact match. The put branch mirrors these comparisons.
                if (Snapshot.ExercisePrice < lastPrice)
                {
                    RFVValueType = RFVValue.Real;
                }
                else if (Snapshot.ExercisePrice > lastPrice)
                {
                    RFVValueType = RFVValue.Virtual;
                }
                else
                {
                    RFVValueType = RFVValue.Flat;
                }
            }
            else//看跌
            {
                if (Snapshot.ExercisePrice > lastPrice)
                {
                    RFVValueType = RFVValue.Real;
                }
                else if (Snapshot.ExercisePrice < lastPrice)
                {
                    RFVValueType = RFVValue.Virtual;
                }
                else
                {
                    RFVValueType = RFVValue.Flat;
                }
            }
        }

        /// <summary>
        /// 初次使用时用Product实例化其他属性
        /// </summary>
        public void UpdateSnapshot(QuoteSnapshot product)
        {
            // A null product is ignored, so the model keeps its previous snapshot.
            if (product == null) return;
            Snapshot = product;
        }
        #endregion

        IOptionCalc GetDefaultOptionCalc()
        {
            // Activator.CreateInstance needs a public parameterless constructor on the configured
            // type, and the cast throws if that type does not implement IOptionCalc.
            return (IOptionCalc)Activator.CreateInstance(GetOptionCalc.OptionCalcType);
        }
    }

    /// <summary>
    /// 每行的对象
    /// </summary>
    public class OptionTCodeModel
    {
        private QuoteSnapshot underlyingSnapshot;

        /// <summary>
        /// UpdateFirstIV compares this strike with a contract's own strike to pick its neighbours.
        /// </summary>
        private decimal exercisePrice;

        private string expireMouth;

        /// <summary>
        /// Call leg of this strike's row; UpdateFirstIV reads it when filling mid IVs for calls.
        /// </summary>
        private OptionIndexModel cOptionCode;
        /// <summary>
        /// Put leg of this strike's row; its MaturityTime decides which rows belong to the same
        /// expiry, for calls and puts alike.
        /// </summary>
        private OptionIndexModel pOptionCode;

        public OptionIndexModel COptionCode
        {
            get { return cOptionCode; }
            set { cOptionCode = value; }
        }

        public OptionIndexModel POptionCode
        {
            get { return pOptionCode; }
            set { pOptionCode = value; }
        }

        /// <summary>
        /// 行权价
        /// </summary>
        public decimal ExercisePrice
        {
            get { return exercisePrice; }
            set { exercisePrice = value; }
        }

        /// <summary>
        /// 交割月
        /// </summary>
        public string ExpireMouth
        {
            get { return expireMouth; }
            set { expireMouth = value; }
        }

        /// <summary>
        /// 标的合约
        /// </summary>
        public QuoteSnapshot UnderlyingSnapshot
        {
            get { return underlyingSnapshot; }
            set { underlyingSnapshot = value; }
        }
    }
}
