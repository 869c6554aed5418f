using System;

namespace QUABERIX.QuoteDataProcess
{
    /// <summary>
    /// Black-Scholes期权定价模型
    /// </summary>
    public class BSPricingModel : IOptionPricing
    {        
        /// <summary>
        /// 计量期权价格
        /// </summary>
        /// <param name="S">期权标的价格</param>
        /// <param name="K">期权执行价格</param>
        /// <param name="r">无风险收益率</param>
        /// <param name="d">股息率</param>
        /// <param name="sigma">波动率</param>
        /// <param name="t">时间</param>
        /// <param name="type">期权类型【C看涨|P看跌】</param>
        /// <param name="epsilon">科学计算中使用的无穷小数</param>
        /// <param name="maxIteration">最大迭代次数</param>
        public double CalcOptionPrice(double S, double K, double r, double d, double sigma, double t, OptionType type, double epsilon, int maxIteration = 500)
        {
            double value = double.NaN;

            // Zero volatility would make d1 divide by zero, so the discounted forward intrinsic
            // value is returned directly.
            if (sigma == 0)
            {
                double forward = S * Math.Exp(-d * t) - K * Math.Exp(-r * t);
                return Math.Max(type == OptionType.CALL ? forward : -forward, 0);
            }

            // t = 0 gives a zero denominator, and S/K <= 0 makes the log NaN or infinite.
            double d1 = (Math.Log(S / K) + ((r - d) + Math.Pow(sigma, 2) / 2) * t) / (sigma * Math.Sqrt(t));

            double Nd1 = CalcHelper.CDF(d1);
            double Nd2 = CalcHelper.CDF(d1 - sigma * Math.Sqrt(t));

            if (type == OptionType.CALL)
            {
                value = S * Math.Exp(-d * t) * Nd1 - K * Math.Exp(-r * t) * Nd2;
                // A NaN price is reported as -1, so callers must treat negative prices as
                // failures.
                if (double.IsNaN(value))
                {
                    return -1;
                }
                else
                {
                    return value;
                }
            }
            else
            {
                // 1 - N(x) is used for N(-x), which follows from the symmetry of the normal
                // distribution.
                value = K * Math.Exp(-r * t) * (1 - Nd2) - S * Math.Exp(-d * t) * (1 - Nd1);
                if (double.IsNaN(value))
                {
                    return -1;
                }
                else
                {
                    return value;
                }
            }

        }
    }
}
