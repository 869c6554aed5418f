/*
 * Finds implied volatility by bisection on the range 0 to 10, pricing the option through the given
 * model at each midpoint. It first rejects prices that are not above the discounted forward
 * intrinsic value. It then returns 10 when the price is above the model price at sigma 10. Each
 * pass prices the current sigma, moves the upper or lower bound to it and bisects again. The
 * search ends when the price is within epsilon, when too many passes land just outside epsilon, or
 * when the iteration count runs out.
 */
using System;
using ImpliedVolatility;

namespace SELLAFEN.CalculateManager {
    public class SimpleBisectionIVEstimator : IImpliedVolatilitySolver {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public double CalcIV(IOptionPricing pricingModel, double optionPrice, double S, double K, double r,double d, double t, OptionType type, double epsilon, int maxIteration = 200) {
            double Low = 0;
            int interationNumber = maxIteration;
            // Upper edge of the search. Any price above the model price at this sigma is reported
            // as 10 instead of being solved.
            double maxSigma = 10; //max vol 
            double deltaDiscount = Math.Exp((r - d) * t);
            double maxfuturePrice = S * deltaDiscount;
            // Discounted forward intrinsic value: exp(-rt) × (S·exp((r-d)t) - K) for a call, or
            // the reverse difference for a put.
            double temp = Math.Exp(-r * t) * (type == OptionType.CALL ? maxfuturePrice - K : K - maxfuturePrice);

            double vegaIniValue1 = double.NaN, SigmaResult = double.NaN, vegaIniValue = double.NaN;
            // The price must exceed the discounted forward intrinsic value exp(-rt)(S*exp((r-d)t) - K)
            // for a call (K minus the forward for a put). Otherwise no volatility fits and the result is NaN.
            if (optionPrice - temp <= 0) return double.NaN;

            int twentyTimes = 0;
            double Estep = 10;
            double bmax = pricingModel.CalcOptionPrice(S, K, r, d, Estep, t, type, epsilon, 500);
            double sigmaFlagUp = 10;
            double sigmaFlagDown = 0;
            bool condition;
            do {
                // The model price at maxSigma is computed only on the first pass and kept for the
                // comparisons below.
                if (double.IsNaN(vegaIniValue)) {
                    vegaIniValue = pricingModel.CalcOptionPrice(S, K, r, d, maxSigma, t, type, epsilon, 500);
                    //vega flag
                    bmax = vegaIniValue;
                }
                if (optionPrice > vegaIniValue) {
                    if (maxIteration == interationNumber) {
                        return 10.0;
                    } else {
                        return maxSigma;
                    }
                }
                if (optionPrice == vegaIniValue) {
                    return maxSigma;
                }

                //优化计算 使得初始的SigmaResult 左右逼和
                if (maxIteration == interationNumber) {
                    SigmaResult = maxSigma / 2;
                    vegaIniValue1 = vegaIniValue / 2;
                }
                //下次计算的值
                vegaIniValue1 = pricingModel.CalcOptionPrice(S, K, r, d, SigmaResult, t, type, epsilon, 500);
                // Low keeps the sigma just priced, and this value is returned on success, since
                // SigmaResult has already moved on to the next midpoint.
                Low = SigmaResult;                                     //记录下历史份波动率值
                if (vegaIniValue1 == optionPrice) {
                    return Low;
                } else if (vegaIniValue1 > optionPrice) {
                    var btmp = sigmaFlagUp;
                    if (!double.IsNaN(SigmaResult)) sigmaFlagUp = SigmaResult;       //记录最大波动率 如果当前计算值copy
                    SigmaResult = (sigmaFlagUp + sigmaFlagDown) / 2;
                } else {
                    var atmp = sigmaFlagDown;
                    if (!double.IsNaN(SigmaResult)) sigmaFlagDown = SigmaResult;     //记录最小波动率 如果当前计算值copy
                    SigmaResult = (sigmaFlagUp + sigmaFlagDown) / 2;
                }
                maxIteration--;
                // Counts passes that land between epsilon and 20 × epsilon from the target. After
                // 60 such passes the last priced sigma is accepted as close enough.
                if (Math.Abs(optionPrice - vegaIniValue1) >= epsilon && Math.Abs(optionPrice - vegaIniValue1) <= epsilon * 20) {
                    twentyTimes++;
                }
                if (twentyTimes >= 60) {
                    return Low;
                }
                condition = (Math.Abs(optionPrice - vegaIniValue1) >= epsilon) && maxIteration >= 0;
            } while (condition);
            // maxIteration stays non-negative only when the loop ended on the epsilon test, and
            // running out of iterations gives NaN.
            if (maxIteration >= 0) { return Low; } else return double.NaN;
        }
    }
}
