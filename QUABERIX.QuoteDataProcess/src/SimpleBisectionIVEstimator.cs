/*
 * Finds the implied volatility whose model price matches a quote by bisecting sigma in [0, 10],
 * repricing through the supplied engine at every step. Quotes at or below the discounted forward
 * intrinsic value give NaN, and quotes at or above the price at sigma=10 give 10. The loop stops
 * when a repriced value is within epsilon, after 60 passes within 20·epsilon, or when the
 * iteration budget runs out, which gives NaN.
 */
using System;
using ImpliedVolatility;

namespace QUABERIX.QuoteDataProcess
{
    /// <summary>
    /// 二分查找期权IV
    /// </summary>
    public class SimpleBisectionIVEstimator : IImpliedVolatilitySolver
    {
        /// <summary>
        /// Bisection depends on the engine price rising with sigma, so a higher repriced value
        /// moves the upper bound down.
        /// </summary>
        public double CalcIV(IOptionPricing pricingModel, double optionPrice, double S, double K, double r, double d, double t, OptionType type, double epsilon, int maxIteration = 200)
        {
            // The untouched copy marks the first pass, when maxIteration still equals it.
            int maxIterationsRecord = maxIteration;
            double initSigmaHigh = 10.0;
            double preSigma = double.NaN;
            double refSigma = double.NaN;
            double refPrice = double.NaN;
            // Uses the forward price for the lower bound; a price at or below the discounted
            // forward intrinsic value has no solution.
            double parity = S * Math.Exp((r - d) * t);
            double innerValue = Math.Exp(-r * t) * (type == OptionType.CALL ? parity - K : K - parity);
            if ((optionPrice - innerValue) <= 0) {
                return double.NaN;
            }
            
            //初始化计算价格判断是否达到精度
            int minLimit = 0;
            double maxSigma = initSigmaHigh;
            double maxPrice = pricingModel.CalcOptionPrice(S, K, r, d, maxSigma, t, type, epsilon, 500);
            double minSigma = 0.0;
            
            //循环最大次数
            do {
                // The reference price at sigma=10 is computed only on the first pass.
                if (double.IsNaN(refPrice)) {
                    refPrice = pricingModel.CalcOptionPrice(S, K, r, d, initSigmaHigh, t, type, epsilon, 500);
                }
                if (optionPrice > refPrice) {
                    // Both branches return 10 because initSigmaHigh never changes.
                    if (maxIteration == maxIterationsRecord) {
                        return 10;
                    } else {
                        return initSigmaHigh;
                    }
                }
                if (optionPrice == refPrice) {
                    return initSigmaHigh;
                }
                
                //初始波动率
                if (maxIteration == maxIterationsRecord) {
                    preSigma = initSigmaHigh / 2.0;
                    // refSigma holds a repriced option value, not a volatility; it is overwritten
                    // right after this.
                    refSigma = refPrice / 2.0;
                }
                refSigma = pricingModel.CalcOptionPrice(S, K, r, d, preSigma, t, type, epsilon, 500);
                if (Math.Abs(optionPrice - refSigma) < epsilon) {
                    return preSigma;
                } else if (refSigma > optionPrice) {
                    if (!double.IsNaN(preSigma)) {
                        maxSigma = preSigma;
                    }
                    preSigma = (maxSigma + minSigma) / 2.0;
                } else {
                    if (!double.IsNaN(preSigma)) {
                        minSigma = preSigma;
                    }
                    preSigma = (maxSigma + minSigma) / 2.0;
                }
                
                //判断是否进入精度范围，防止死循环
                maxIteration--;
                // In a do-while, continue jumps to the loop condition, which then fails on the
                // same test and exits with preSigma.
                if (Math.Abs(optionPrice - refSigma) < epsilon) { continue; }
                if (Math.Abs(optionPrice - refSigma) <= epsilon * 20) {
                    minLimit++;
                }
                // The counter never resets, so passes within 20·epsilon accumulate across the
                // whole search.
                if (minLimit >= 60) {
                    return preSigma;
                }
            } while (Math.Abs(optionPrice - refSigma) >= epsilon && maxIteration >= 0);

            // Only a loop that ended before the count went below zero counts as converged; running
            // out returns NaN.
            if (maxIteration >= 0) {
                return preSigma;
            } else {
                return double.NaN;
            }
        }
    }
}
