/*
 * Finds the volatility at which a pricing model reproduces a given option price. It starts with
 * the bracket [0.01, 3] and repeatedly interpolates linearly between the bracket's model prices
 * (false position), falling back to the midpoint when the two prices are equal. Each trial price
 * replaces the lower or upper end, which assumes price rises with volatility. Iteration stops when
 * the price error drops below epsilon, when the estimate stalls, after 60 near-miss steps, or when
 * maxIteration is exhausted. A NaN result marks an input with no solution or no convergence.
 */
using System;
using ImpliedVolatility;

namespace SELLAFEN.CalculateManager
{
    public class BisectionIVEstimator : IImpliedVolatilitySolver
    {
        public double CalcIV(IOptionPricing pricingModel, double optionPrice, double S, double K, double r, double d, double t
            , OptionType type, double epsilon, int maxIteration = 200)
        {

            // cmpcounter holds the starting budget, so maxIteration == cmpcounter identifies the
            // first pass.
            int cmpcounter = maxIteration;
            double sigma_Tmp = 0.01;
            double sigma_p_Tmp = 3;
            double sigma = 0.0, lastprice;
            double sfor = S * Math.Exp((r - d) * t);
            // Discounted forward intrinsic value; a price at or below it has no volatility solution, so
            // NaN is returned.
            double mArbitrage = Math.Exp(-r * t) * (type == OptionType.CALL ? sfor - K : K - sfor);

            if (optionPrice - mArbitrage <= 0)
            {
                return double.NaN;
            }
            int counter_equal = 0;
            double sigma_Tmp_Last = 0.0;
            do
            {
                double lowPrice = pricingModel.CalcOptionPrice(S, K, r, d, sigma_Tmp, t, type, epsilon, 500);
                double highPrice = pricingModel.CalcOptionPrice(S, K, r, d, sigma_p_Tmp, t, type, epsilon, 500);
                if (optionPrice < lowPrice)
                {
                    // A target below the price at 0.01 on the first pass returns 0. On later
                    // passes the current lower bound is returned.
                    if (maxIteration == cmpcounter)
                    {
                        return 0;
                    }
                    return sigma_Tmp;
                }
                else if (optionPrice == lowPrice)
                {
                    return sigma_Tmp;
                }
                else if (optionPrice > highPrice)
                {
                    // A target above the price at 3 on the first pass returns 10. On later passes
                    // the current upper bound is returned.
                    if (maxIteration == cmpcounter)
                    {
                        return 10;
                    }
                    return sigma_p_Tmp;
                }
                else if (optionPrice == highPrice)
                {
                    return sigma_p_Tmp;
                }

                if (highPrice != lowPrice)
                {
                    // The two branches are algebraically the same interpolation, with the parity
                    // of the remaining budget choosing the form. For example, bounds 0.01 and 3
                    // with prices 1 and 11 and a target of 6 give 0.01 + 5·2.99/10 = 1.505.
                    if (maxIteration % 2 == 0)
                    {
                        sigma = sigma_p_Tmp - (sigma_p_Tmp - sigma_Tmp) * (highPrice - optionPrice) / (highPrice - lowPrice);
                    }
                    else
                    {
                        sigma = sigma_Tmp + (optionPrice - lowPrice) * (sigma_p_Tmp - sigma_Tmp) / (highPrice - lowPrice);
                    }
                }
                else
                {
                    // Equal prices with no spread: a zero or negative model price means the model
                    // cannot be inverted here, so NaN is returned.
                    if (highPrice == 0)
                    {
                        return double.NaN;
                    }
                    if (highPrice < 0)
                    {
                        return double.NaN;
                    }
                    sigma = (sigma_Tmp + sigma_p_Tmp) / 2.0;
                }
                // An estimate identical to the previous one means the interpolation has stalled,
                // so it is accepted.
                if (sigma_Tmp_Last == sigma)
                    return sigma;
                sigma_Tmp_Last = sigma;

                lastprice = pricingModel.CalcOptionPrice(S, K, r, d, sigma, t, type, epsilon, 500);
                if ((lowPrice - optionPrice) * (highPrice - optionPrice) > 0)
                {
                    return double.NaN;
                }
                else if (lastprice == optionPrice)
                {
                    return sigma;
                }
                else if (lowPrice == optionPrice)
                {
                    return sigma_Tmp;
                }
                else if (highPrice == optionPrice)
                {
                    return sigma_p_Tmp;
                }

                // A trial price below the target means the root lies above sigma, so sigma becomes
                // the new lower bound; otherwise it becomes the new upper bound.
                if (lastprice < optionPrice)
                {
                    sigma_Tmp = sigma;
                }
                else
                {
                    sigma_p_Tmp = sigma;
                }
                maxIteration--;

                // Counts steps whose error lies between epsilon and 20·epsilon; 60 such steps end
                // the search with the current sigma.
                if (Math.Abs(optionPrice - lastprice) >= epsilon && Math.Abs(optionPrice - lastprice) <= epsilon * 20)
                    counter_equal++;

                if (counter_equal >= 60)
                    return sigma;

            }
            while (Math.Abs(optionPrice - lastprice) >= epsilon && maxIteration >= 0);

            // A non-negative budget here means the loop exited on the error test, so sigma is
            // returned; otherwise NaN.
            if (maxIteration >= 0)
            {
                return sigma;
            }
            else
                return double.NaN;
        }
    }
}
