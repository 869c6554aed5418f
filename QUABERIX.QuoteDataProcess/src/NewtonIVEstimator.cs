using System;
using ImpliedVolatility;

namespace QUABERIX.QuoteDataProcess
{
    /// <summary>
    /// 牛顿法求解隐含波动率
    /// </summary>
    public class NewtonIVEstimator : IImpliedVolatilitySolver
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
        public double CalcIV(IOptionPricing pricingModel, double optionPrice, double S, double K,
            double r, double d, double t, OptionType type, double epsilon, int maxIteration = 50)
        {            
            double sigma = 0;
            double fx = 0;//单次牛顿迭代的上极限 f(σi)
            double slope = 0; //单次牛顿迭代的上极限 f'(σi)  

            double T2 = Math.Sqrt(t);
            double erT = Math.Exp(-d * t);
            double LnSX = Math.Log(S / K);

            //初始波动率估计值
            sigma = Math.Sqrt(Math.Abs(Math.Log(S / K) + r * t) * 2 / t); 
            if (sigma == 0) { sigma = Math.Sqrt(2 * Math.PI / t) * optionPrice / S; }
            fx = pricingModel.CalcOptionPrice(S, K, r, d, sigma, t, type, epsilon, maxIteration);

            //对σ求导  
            double D = CalcHelper.PDF((LnSX + (r - d + sigma * sigma / 2) * t) / (sigma * T2));

            // The slope is the Black-Scholes vega S*sqrt(t)*N'(d1)*e^(-dt); it is used even when
            // the pricing model is BAW.
            slope = S * T2 * D * erT;
            //进行牛顿迭代  
            while ((Math.Abs(optionPrice - fx) >= epsilon) && (maxIteration-- > 0))
            {
                sigma -= ((fx - optionPrice) / slope);
                // The slope is checked only after sigma has already been updated with it, so a
                // zero slope has already produced an infinite sigma.
                if (slope <= 0)
                {
                    return -1;
                }
                fx = pricingModel.CalcOptionPrice(S, K, r, d, sigma, t, type, epsilon, 500);
                //对σ求导  
                D = CalcHelper.PDF((LnSX + (r - d + sigma * sigma / 2) * t) / (sigma * T2));
                slope = S * T2 * D * erT;
            }


            // An iteration count that runs out (-1), or a non-positive sigma, both give -1.
            if ((maxIteration >= 0) && (sigma > 0))
            {
                return sigma;
            }
            else
            {
                return -1;
            }

        }
    }
}
