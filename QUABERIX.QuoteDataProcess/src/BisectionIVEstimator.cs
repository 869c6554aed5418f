/*
 * Finds the volatility at which the supplied pricing model reproduces a market option price by
 * keeping a bracket, starting at [0.01, 3]. Each pass prices both ends, interpolates linearly
 * between them, and replaces one end by the new estimate according to whether the model price at
 * that estimate is low or high. Prices not above the discounted forward intrinsic value give NaN.
 * On the first pass a target outside the bracket prices gives 0 or 10; later passes return the
 * bracket end. The loop also ends when the estimate repeats, the budget runs out, or the error
 * sits just above epsilon for 60 passes.
 */
using System;
using ImpliedVolatility;

namespace QUABERIX.QuoteDataProcess
{
    /// <summary>
    /// 二分法估算隐含波动率
    /// </summary>
    public class BisectionIVEstimator : IImpliedVolatilitySolver
    {
        /// <summary>
        /// 计算隐含波动率
        /// </summary>
        /// <param name="pricingModel">定价模型实例</param>
        /// <param name="optionPrice">期权合约价格</param>
        /// <param name="S">标的物价格</param>
        /// <param name="K">执行价格</param>
        /// <param name="r">无风险收益率</param>
        /// <param name="d">股息贴水率</param>
        /// <param name="t">存续期(年化）</param>
        /// <param name="type">C看涨|P看跌</param>
        /// <param name="epsilon">精度</param>
        /// <param name="maxIteration">最大迭代次数</param>
        public double CalcIV(IOptionPricing pricingModel, double optionPrice,
                                       double S, double K, double r, double d, double t, OptionType type, double epsilon, int maxIteration = 200)
        {
            // The starting budget is kept so a match of maxIteration against it identifies the
            // first pass.
            int maxIterationTP = maxIteration;
            double sigmaLower = 0.01;//最小操作波动率
            double sigmaUpper = 3;//最大操作波动率
            double sigma = 0;//默认次级操作波动率（将作为结果返回）
            double modelPrice = 0;

            // Example: S = K = 100 with r = d = 0 gives a bound of 0, so a quoted price of 0
            // returns NaN.
            double forward = S * Math.Exp((r - d) * t);
            double ieBound = Math.Exp(-r * t) * (type == OptionType.CALL ? (forward - K) : (K - forward));
            if ((optionPrice - ieBound) <= 0) return double.NaN;
            // tick, used for calculating how many time is revising upper bound or lower bound
            int revisingCounts = 0;
            double oldSigma = 0.0;
            do
            {
               
                // Both bracket ends are repriced on every pass because one of them moves at the
                // end of the pass.
                double optionPriceL = pricingModel.CalcOptionPrice(S, K, r, d, sigmaLower, t, type, epsilon, 500);
                double optionPriceU = pricingModel.CalcOptionPrice(S, K, r, d, sigmaUpper, t, type, epsilon, 500);
                //判断合约价格是否超出波幅为sigmaLower和sigmaUpper的theoPrice
                if (optionPrice < optionPriceL)
                {

                    // A target below the lowest price on the first pass is reported as 0; on later
                    // passes the current lower end is returned.
                    if (maxIteration == maxIterationTP)
                    {
                        return 0;
                    }
                    else
                    {
                        return sigmaLower;
                    }
                }
                else if (optionPrice == optionPriceL)
                {
                    return sigmaLower;
                }
                else if (optionPrice > optionPriceU)
                {
                    // A target above the highest price on the first pass is reported as 10; on
                    // later passes the current upper end is returned.
                    if (maxIteration == maxIterationTP)
                    {
                        return 10;
                    }
                    else
                    {
                        return sigmaUpper;
                    }
                }
                else if (optionPrice == optionPriceU)
                {
                    return sigmaUpper;
                }

                //根据theoPriceH和theoPriceh在optionPrice的不同位置来确定sigma的值
                if (optionPriceU != optionPriceL)
                {
                    // Both branches compute the same linear interpolation, anchored at the upper
                    // or at the lower end, chosen by the parity of the remaining budget; e.g.
                    // prices 1 at 0.01 and 11 at 3 with target 6 give 0.01 + 5·2.99/10 = 1.505.
                    if (maxIteration % 2 == 0)//根据循环迭代次数是否为偶数执行不同的计算（当不判断这个值时，会导致向上取值太多）
                    {
                        sigma = sigmaUpper - (sigmaUpper - sigmaLower) * (optionPriceU - optionPrice) / (optionPriceU - optionPriceL);
                    }
                    else
                    {
                        sigma = sigmaLower + (optionPrice - optionPriceL) * (sigmaUpper - sigmaLower) / (optionPriceU - optionPriceL);
                    }
                }
                else
                {
                    // Equal prices at both ends that are zero or negative give NaN; otherwise the
                    // midpoint is used.
                    if (optionPriceU == 0 || optionPriceU < 0 || optionPriceU < 0)
                    {
                        return double.NaN;
                    }
                    sigma = (sigmaLower + sigmaUpper) / 2;
                }

                // An unchanged estimate means interpolation has stalled, so it is returned.
                if (oldSigma == sigma)
                {
                    return sigma;
                }
                oldSigma = sigma;
                modelPrice = pricingModel.CalcOptionPrice(S, K, r, d, sigma, t, type, epsilon, 500);

                if ((optionPriceL - optionPrice) * (optionPriceU - optionPrice) > 0)
                {
                    return double.NaN;
                }

                if (modelPrice == optionPrice)
                {
                    return sigma;
                }
                else if (optionPriceL == optionPrice)
                {
                    return sigmaLower;
                }
                else if (optionPriceU == optionPrice)
                {
                    return sigmaUpper;
                }

                // Option prices rise with volatility, so a model price below the target means the
                // estimate becomes the new lower end.
                if (modelPrice < optionPrice)
                {
                    sigmaLower = sigma;
                }
                else
                {
                    sigmaUpper = sigma;
                }
                maxIteration--;

                // Passes whose error lies between epsilon and 20·epsilon are counted, so a search
                // that hovers just outside tolerance still ends.
                if ((Math.Abs(optionPrice - modelPrice) >= epsilon) && (Math.Abs(optionPrice - modelPrice) <= epsilon * 20))
                {
                    revisingCounts = revisingCounts + 1;
                }

                //if iterate bound revising happens 60 times or more, return the current sigma
                if (revisingCounts >= 60)
                {
                    return sigma; 
                }


            } while ((Math.Abs(optionPrice - modelPrice) >= epsilon) && maxIteration >= 0);

            // maxIteration reaches -1 only when the budget runs out, so zero still returns sigma.
            if (maxIteration >= 0)
            {
                return sigma;
            }
            else
            {
                return double.NaN;
            }

        }
    }
}
