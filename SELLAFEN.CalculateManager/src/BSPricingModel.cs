/*
 * Computes the European Black-Scholes price of a call or put, with continuous dividend yield d
 * discounting the underlying and rate r discounting the strike. The price is built from N(d1) and
 * N(d2), using CalcHelper.CDF for N. When the arithmetic produces NaN, -1 is returned instead of
 * the price.
 */
using System;
using QUABERIX.Common.Models;

namespace SELLAFEN.CalculateManager
{
    public class BSPricingModel : IOptionPricing
    {
        public double CalcOptionPrice(double S, double K, double r, double d, double sigma, double t, OptionType type, double epsilon, int maxIteration = 500)
        {
            double price = double.NaN;

            // Zero volatility returns the discounted forward intrinsic value.
            if (sigma == 0)
                return Math.Max((type == OptionType.CALL ? 1 : -1) * (S * Math.Exp(-d * t) - K * Math.Exp(-r * t)), 0);
            // d1 is the standard Black-Scholes term with carry r - d; d2 is derived from it by
            // subtracting σ√t.
            double d1 = (Math.Log(S / K) + (r - d + Math.Pow(sigma, 2) / 2) * t) / (sigma * Math.Sqrt(t));
            if (double.IsNaN(d1) || double.IsInfinity(d1)) { }

            double cdf_d1 = CalcHelper.CDF(d1);
            double d2 = d1 - sigma * Math.Sqrt(t);
            double cdf_d2 = CalcHelper.CDF(d2);

            if (type == OptionType.CALL)
            {
                price = S * Math.Exp(-d * t) * cdf_d1 - K * Math.Exp(-r * t) * cdf_d2;
                if (double.IsNaN(price))
                    return -1;
                else
                    return price;
            }
            else
            {
                // The put uses 1 - N(x), which equals N(-x), so it mirrors the call formula.
                price = K * Math.Exp(-r * t) * (1 - cdf_d2) - S * Math.Exp(-d * t) * (1 - cdf_d1);
                if (double.IsNaN(price))
                    return -1;
                else
                    return price;
            }
        }
    }
}
