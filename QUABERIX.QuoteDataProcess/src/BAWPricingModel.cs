/*
 * Prices American options with the Barone-Adesi–Whaley quadratic approximation, layered on the
 * European price from the one shared BSPricingModel instance. CalcOptionPrice rescales epsilon and
 * dispatches by option type. The call and put routines each derive the quadratic exponent and seed
 * a guess for the critical underlying price from its long-maturity limit. findSk or findSN then
 * refines that guess iteratively, calling the same BS instance on every step. Finally the routine
 * returns either the European price plus an early-exercise premium, or the intrinsic value once
 * the underlying is past the critical price.
 */
using System;

namespace QUABERIX.QuoteDataProcess
{
    /// <summary>
    /// 美式期权定价模型
    /// </summary>
    public class BAWPricingModel : IOptionPricing
    {
        /// <summary>
        /// BS定价模型实例
        /// </summary>
        private BSPricingModel bs = new BSPricingModel();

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
        public double CalcOptionPrice(double S, double K, double r, double d, double sigma, double t, OptionType type, double epsilon, int maxIteration = 50)
        {
            //考虑BS的数值迭代问题，需要校准epsilon
            epsilon /= Math.Pow(10, ((int)epsilon).ToString().Length - 1);

            // Any type other than CALL, not just PUT, goes to the put routine.
            if (type == OptionType.CALL)
            {
                return calcBAWCallPrice(S, K, r, d, sigma, t, epsilon, maxIteration);
            }
            else
            {
                return calcBAWPutPrice(S, K, r, d, sigma, t, epsilon, maxIteration);
            }
        }

        /// <summary>
        /// 期权美式定价（看涨）
        /// </summary>
        /// <param name="S">期权标的价格</param>
        /// <param name="K">期权执行价格</param>
        /// <param name="r">无风险收益率</param>
        /// <param name="d">股息率</param>
        /// <param name="sigma">波动率</param>
        /// <param name="t">时间</param>
        /// <param name="epsilon">科学计算中使用的无穷小数</param>
        /// <param name="maxIteration">最大迭代次数</param>
        /// <returns></returns>
        private double calcBAWCallPrice(double S, double K, double r, double d, double sigma, double t, double epsilon, int maxIteration)
        {
            // With no positive dividend yield the call is priced as European, because early
            // exercise is never optimal; the BAW terms below would also use b = r.
            if (d <= 0)
            {
                return bs.CalcOptionPrice(S, K, r, d, sigma, t, OptionType.CALL, epsilon);
            }
            // b is the cost of carry; m, n and k below are the usual BAW building blocks 2b/σ²,
            // 8r/σ² and (m−1)².
            double b = r - d;

            double vol = Math.Sqrt(t); //时间平方根
            double vol2 = sigma * sigma; //波动率的平方
            double m = 2 * b / vol2;
            double n = 8 * r / vol2;
            double k = (m - 1) * (m - 1);
            // q2 is the positive root of the quadratic; the factor 1 - exp(-r*t) puts r*t in the
            // denominator, so r = 0 takes its limit 8/(sigma^2*t) and t = 0 divides by zero.
            double q2 = 0.5 * (1 - m + Math.Sqrt(k + (r == 0 ? 8 / (vol2 * t) : n / (1 - Math.Exp(-r * t)))));
            // q2u is q2 with the 1 − exp(−r·t) factor set to 1, i.e. its infinite-maturity limit,
            // used only to seed the search.
            double q2u = 0.5 * (1 - m + Math.Sqrt(k + n)); //计量临界时间        
            // su is the perpetual critical price minus K; for example q2u = 2 gives K/0.5 − K = K,
            // so the perpetual critical price is 2K.
            double su = K / (1 - 1 / q2u) - K; //计量临界股票价格

            // so is never positive when b·t ≥ 0, so s2 moves from K (t → 0, so → 0) toward K + su
            // (long maturities, exp(so) → 0).
            double so = -(b * t + 2 * sigma * vol) * (K / su); //计量中间量
            double s2 = K + su * (1 - Math.Exp(so)); //计量中间量           

            //计算临界股票价格
            double SK = findSk(K, r, d, q2, sigma, t, epsilon, maxIteration, s2);

            // Below the critical price holding is worth more than exercising, so the value is the
            // European call plus the premium A2·(S/SK)^q2; at or above SK the call is worth
            // exactly S − K.
            if (S < SK)
            {
                double d1 = (Math.Log(SK / K) + (b + vol2 / 2) * t) / (vol * sigma);
                // (b − r)·t equals −d·t, so this is SK/q2·(1 − e^(−dt)·N(d1)) with d1 evaluated at
                // the critical price.
                double A2 = SK / q2 * (1 - Math.Exp((b - r) * t) * CalcHelper.CDF(d1)); //计量中间量
                return bs.CalcOptionPrice(S, K, r, d, sigma, t, OptionType.CALL, epsilon) + A2 * Math.Pow(S / SK, q2);
            }
            return Math.Max(S - K, 0);
        }

        /// <summary>
        /// 计算临界股票价格
        /// </summary>
        /// <param name="K">期权执行价格</param>
        /// <param name="r">无风险收益率</param>
        /// <param name="d">股息率</param>
        /// <param name="q2">计量中间量</param>
        /// <param name="sigma">波动率</param>
        /// <param name="t">时间</param>
        /// <param name="epsilon">科学计算中使用的无穷小数</param>
        /// <param name="iteration">迭代次数</param>
        /// <param name="initVal">初始值</param>
        /// <returns></returns>
        private double findSk(double K, double r, double d, double q2, double sigma, double t, double epsilon, int iteration, double initVal)
        {
            //初始量的计算
            double r2 = r - d;
            double v2 = Math.Sqrt(t);
            // at and v3 hold the maturity-only parts of d1, so each step recomputes d1 with just
            // one log.
            double at = (r2 + sigma * sigma * 0.5) * t;
            double v3 = v2 * sigma;
            double e = Math.Exp(-d * t);           
            double si = initVal;
            // Solves SK − K = c(SK) + (1 − e^(−dt)·N(d1))·SK/q2 by Newton steps; the loop starts
            // at 1, so maxIteration 50 allows at most 49 updates.
            for (int i = 1; i < iteration; i++)
            {
                //1、计算f(si)的内容，d1(si),N(d1(si))
                double d1 = (Math.Log(si / K) + at) / v3;
                // N_d1 holds the normal density at d1, used as N′(d1) in the slope term i1; c_d1
                // holds the cumulative probability.
                double N_d1 = CalcHelper.PDF(d1);
                double c_d1 = CalcHelper.CDF(d1);
                //2、计算公式的中间量
                double d2 = bs.CalcOptionPrice(si, K, r, d, sigma, t, OptionType.CALL, 500); //c(si)
                double a = si - K;//si-K          	
                // e1 is the right-hand side of the critical-price equation and a is the left-hand
                // side, both at the current si.
                double e1 = d2 + (1 - e * c_d1) * si / q2;//Ei = ci(si)+(1-e<-d*t>N(d1(si)))*si/q2
                double i1 = e * c_d1 * (1 - 1 / q2) + (1 - e * N_d1 / (sigma * v2)) / q2;//Ii = e<-d*t>N(d1(si))(1-1/q2)+(1-e<-d*t>N'(d1(si))/(sigma*sqrt(t)))/q2
                double siKp1 = si;
                si = (K + e1 - i1 * si) / (1 - i1);                              //Si+1=(K+Ei-Ii*si)/(1-Ii)
                // If the step lands on zero or below, the last positive iterate is kept, because
                // Math.Log of a non-positive ratio would make d1 NaN.
                if (si <= 0)    //若FVi小于等于0
                {                 
                    return siKp1;
                }
                else
                {
                    // Convergence is judged on the equation's residual at the old si, relative to
                    // K, but the freshly updated si is returned.
                    if (Math.Abs(a - e1) / K < epsilon)            //判断si是否收敛
                    {
                        return si;
                    }
                }
            }
            // Without convergence the last iterate is used as the critical price.
            return si;
        }

        /// <summary>
        /// 美式期权定价（看跌）
        /// </summary>
        /// <param name="S">期权标的价格</param>
        /// <param name="K">期权执行价格</param>
        /// <param name="r">无风险收益率</param>
        /// <param name="d">股息率</param>
        /// <param name="sigma">波动率</param>
        /// <param name="t">时间</param>
        /// <param name="epsilon">科学计算中使用的无穷小数</param>
        /// <param name="maxIteration">最大迭代次数</param>
        private double calcBAWPutPrice(double S, double K, double r, double d, double sigma, double t, double epsilon, int maxIteration)
        {
            #region 初始计算
            double b = r - d;
            double v = Math.Sqrt(t); //时间平方根
            double v2 = sigma * sigma; //波动率的平方
            double m = 2 * b / v2;
            double n = 8 * r / v2;
            double k = (m - 1) * (m - 1);
            // q1 is the negative root of the quadratic, so the put premium term (S/SK)^q1 shrinks
            // as S rises above SK; the zero-rate and zero-time cases match q2's in the call
            // routine.
            double q1 = 0.5 * (1 - m - Math.Sqrt(k + (r == 0 ? 8 / (v2 * t) : n / (1 - Math.Exp(-r * t)))));
            double q1u = 0.5 * (1 - m - Math.Sqrt(k + n)); //计量临界时间            

            // q1u < 0 makes 1 − 1/q1u > 1, so su lies below K; for example q1u = −1 gives su =
            // K/2.
            double su = K / (1 - 1 / q1u);
            double so = (b * t - 2 * sigma * v) * (K / (K - su));
            // s2 starts at K for t → 0 and moves toward su as maturity grows.
            double s2 = su + (K - su) * Math.Exp(so);
            #endregion

            double SK = findSN(K, r, d, q1, sigma, t, epsilon, maxIteration, s2);  //计算临界股票价格

            #region 对期权进行定价
            // Above the critical price the put is held and worth the European put plus
            // A1·(S/SK)^q1; at or below SK immediate exercise, K − S, is returned.
            if (S > SK)
            {
                double d1 = (Math.Log(SK / K) + (b + v2 * 0.5) * t) / (v * sigma);//计量中间量
                double A1 = -SK / q1 * (1 - Math.Exp((b - r) * t) * CalcHelper.CDF(-d1));////计量中间量
                return bs.CalcOptionPrice(S, K, r, d, sigma, t, OptionType.PUT, epsilon) + A1 * Math.Pow(S / SK, q1);
            }
            else
            {
                return Math.Max(K - S, 0);
            }
            #endregion
        }

        /// <summary>
        /// 计算临界股票价格
        /// </summary>
        /// <param name="K">期权执行价格</param>
        /// <param name="r">无风险收益率</param>
        /// <param name="d">股息率</param>
        /// <param name="q2">计量中间量</param>
        /// <param name="sigma">波动率</param>
        /// <param name="t">时间</param>
        /// <param name="epsilon">科学计算中使用的无穷小数</param>
        /// <param name="iteration">循环次数</param>
        /// <param name="initVal">初始值</param>
        /// <returns></returns>
        private double findSN(double K, double r, double d, double q2, double sigma, double t, double epsilon, int iteration, double initVal)
        {
            #region 初始量的计算
            double r2 = r - d;
            double v2 = Math.Sqrt(t);
            double at = (r2 + sigma * sigma * 0.5) * t;
            double v3 = v2 * sigma;
            double e = Math.Exp(-d * t);
            #endregion

            double si = initVal;

            // Mirrors findSk for puts: the q2 parameter receives q1, and the target is K − SK =
            // p(SK) − (1 − e^(−dt)·N(−d1))·SK/q1, with −d1 in both the density and the cumulative
            // term.
            for (int i = 1; i < iteration; i++)
            {

                #region 1、计算f(si)的内容，d1(si),N(d1(si))

                double d1 = (Math.Log(si / K) + at) / v3;
                double N_d1 = CalcHelper.PDF(-d1);
                double c_d1 = CalcHelper.CDF(-d1);
                #endregion

                #region 2、计算公式的中间量

                double d2 = bs.CalcOptionPrice(si, K, r, d, sigma, t, OptionType.PUT, 500); //p(si)
                double a = K - si;//K-Si 
                double e1 = d2 - (1 - e * c_d1) * si / q2;//Ei = pi(si)-(1-e<-d*t>N(d1(si)))*si/q2
                double i1 = -e * c_d1 * (1 - 1 / q2) - (1 + e * N_d1 / (sigma * v2)) / q2;//Ii = -e<-d*t>N(d1(si))(1-1/q2)-(1+e<-d*t>N'(d1(si))/(sigma*sqrt(t)))/q2
                #endregion 

                double siKp1 = si; 
                // Same non-positive guard and residual test as findSk, with the update rearranged
                // for the put's signs.
                si = (K - e1 + i1 * si) / (1 + i1); //Si+1=(K-Ei+Ii*si)/(1+Ii)                

                if (si <= 0)    //若FVi小于等于0
                {
                    return siKp1;
                }
                else
                {
                    if (Math.Abs(a - e1) / K < epsilon)            //判断si是否收敛
                    {
                        return si;
                    }
                }
            }
            return si;
        }
    }
}
