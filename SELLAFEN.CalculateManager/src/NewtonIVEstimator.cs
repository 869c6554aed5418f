using System;
using ImpliedVolatility;
namespace SELLAFEN.CalculateManager {

    public class NewtonIVEstimator : IImpliedVolatilitySolver {

        /// <summary>
        /// 计算隐含波动率通用的初等函数
        /// </summary>
        /// <param name="pricingModel">定价模型</param>
        /// <param name='optionPrice'>期权价格</param>
        /// <param name='S'>标的资产价格</param>
        /// <param name='K'>行权价格</param>
        /// <param name='r'>当前年化利率</param>
        /// <param name='t'>距离到期天数</param>
        /// <param name='type'>期权类型</param>
        /// <param name='epsilon'>精度要求</param>
        /// <param name="maxIteration">牛顿下降法迭代次数</param>
        /// <returns>成功返回隐含波动率 else return -1</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public double CalcIV(IOptionPricing pricingModel, double optionPrice, double S, double K, double r,double d, double t, OptionType type, double epsilon, int maxIteration = 50) {
            double sigmaresult = 0;
            double optionResult = 0;
            double d1 = 0;
            double vega = 0;
            double vega_cite = 0;
            double sqrtT = Math.Sqrt(t);
            double deltaS = Math.Exp(-d * t);
            double logSK = Math.Log(S / K);
            // Starting guess sqrt(2|ln(S/K) + r*t| / t). At the money with r = 0 that guess is 0,
            // so the at-the-money approximation sqrt(2*pi/t) * price / S is used instead.
            sigmaresult = Math.Sqrt(Math.Abs(Math.Log(S / K) + r * t) * 2 / t);                 //initial value
            if (sigmaresult == 0) { sigmaresult = Math.Sqrt(2 * Math.PI / t) * optionPrice / S; }
            optionResult = pricingModel.CalcOptionPrice(S, K, r, d, sigmaresult, t, type, epsilon, maxIteration);
            // d1 is recomputed here rather than taken from the pricer, so this vega is the
            // Black-Scholes vega with dividend discount exp(-d*t).
            d1 = (logSK + (r - d + sigmaresult * sigmaresult / 2) * t) / (sigmaresult * sqrtT);
            vega = CalcHelper.PDF(d1);
            vega_cite = S * sqrtT * vega * deltaS;
            // Stops once the price is within epsilon or the iteration budget runs out. The
            // post-decrement leaves maxIteration at -1 when the budget is exhausted.
            while (Math.Abs((optionPrice - optionResult)) >= epsilon && maxIteration-- > 0) {
                // Newton step on sigma. The step is taken before the vega sign is checked, but a
                // non-positive vega still returns -1 before the next price is computed.
                sigmaresult = sigmaresult - (optionResult - optionPrice) / vega_cite;
                if (vega_cite <= 0) { return -1; }
                optionResult = pricingModel.CalcOptionPrice(S, K, r, d, sigmaresult, t, type, epsilon, 500);
                d1 = (logSK + (r - d + sigmaresult * sigmaresult / 2) * t) / (sigmaresult * sqrtT);
                vega = CalcHelper.PDF(d1);
                vega_cite = S * sqrtT * vega * deltaS;
            }
            // A result counts only if the loop stopped by converging with budget left and a
            // positive sigma. Otherwise -1 is the failure signal that callers test with result <
            // 0.
            if (maxIteration >= 0 && sigmaresult > 0) { return sigmaresult; }
            return -1;
        }
    }
}
