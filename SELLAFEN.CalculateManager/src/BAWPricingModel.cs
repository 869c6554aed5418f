/*
 * Prices American options as a Black-Scholes value plus an early-exercise premium A·(S/S*)^q, or
 * as intrinsic value once the underlying is past a critical price S*. CalcOptionPrice rescales
 * epsilon and dispatches to CallPrice or PutPrice. Each of those derives the exponent q and a seed
 * for S*, then refines the seed by Newton iteration in CallCriticalPrice or PutCriticalPrice
 * before choosing the regime for S. D1_without_dividend with CalPSStar is a second put path with
 * its own fixed-tolerance loop. Every path uses the single BSPricingModel created in the
 * constructor.
 */
using System;
using System.Linq;
using QUABERIX.Common.Models;

namespace SELLAFEN.CalculateManager
{
    public class BAWPricingModel : IOptionPricing
    {
        /// <summary>
        /// Assigned in the constructor and used by every path, both for the European part of the
        /// price and inside each critical-price iteration.
        /// </summary>
        private BSPricingModel _bsPricing; 

        /// <summary>
        /// maxIteration bounds only the critical-price Newton loop; every inner Black-Scholes call
        /// passes 500 instead.
        /// </summary>
        public double CalcOptionPrice(double S, double K, double r, double d, double sigma, double t, OptionType type, double epsilon, int maxIteration = 50)
        {
            // Scales epsilon down by the digit count of its integer part: 0.001 has integer part
            // "0" (1 digit), so it is unchanged; 250 has "250" (3 digits), so it becomes 2.5.
            epsilon = epsilon / Math.Pow(10, ((int)epsilon).ToString().Length - 1);
            if (type == OptionType.CALL)
            {
                return CallPrice(S, K, r, d, sigma, t, epsilon, maxIteration);
            }
            return PutPrice(S, K, r, d, sigma, t, epsilon, maxIteration);
        }

        /// <summary>
        /// 美式期权看涨价格计算
        /// </summary>
        /// <param name="tmpS">标的最新价格</param>
        /// <param name="X">执行价</param>
        /// <param name="r">无风险利率</param>
        /// <param name="dy">红利收益率</param>
        /// <param name="sigma">波动率</param>
        /// <param name="t">剩余年限</param>
        /// <param name="epsilon">计算精度 </param>
        /// <param name="maxIteration">最大次数</param>
        /// <returns></returns>
        private double CallPrice(double tmpS, double X, double r, double dy, double sigma, double t, double epsilon, int maxIteration)
        {
            // With zero or negative dividend yield the call is priced by Black-Scholes alone, with
            // no early-exercise premium and no critical price.
            if (dy <= 0)
            {
                return _bsPricing.CalcOptionPrice(tmpS, X, r, dy, sigma, t, OptionType.CALL, epsilon, 500);
            }
            // b is the cost of carry; m and n are the scaled drift and rate terms that enter the
            // quadratic for the exponent.
            double b = r - dy;
            double st = Math.Sqrt(t);
            double ss = sigma * sigma;

            double m = 2 * b / ss;
            double n = 8 * r / ss;
            double mn1 = (m - 1) * (m - 1);           
            // Positive root with the time factor n/(1-e^(-rt)). At r == 0 that ratio is 0/0, so
            // its limit 8/(σ²t) is used instead: (8r/σ²)/(rt) = 8/(σ²t).
            double q2u = 0.5 * (1 - m + Math.Sqrt(mn1 + (r == 0 ? 8 / (ss * t) : n / (1 - Math.Exp(-r * t)))));

            // res_x is the same root without the time factor, i.e. the infinite-horizon exponent.
            // su is then the infinite-horizon critical price minus X, and si blends X and X+su
            // through e^h2 to give the Newton seed.
            double res_x = 0.5 * (1 - m + Math.Sqrt(mn1 + n));
            double su = X / (1 - 1 / res_x) - X;
            double h2 = -(b * t + 2 * sigma * st) * (X / su);
            double si = X + su * (1 - Math.Exp(h2));

            // k is the critical price; at or above it, immediate exercise is worth more than
            // holding.
            double k = CallCriticalPrice(X, r, dy, q2u, sigma, t, epsilon, maxIteration, si);

            if (tmpS < k)
            {
                // d1 and a1 are evaluated at the critical price k, not at tmpS. Note that
                // e^((b-r)t) equals e^(-dy·t).
                double d1 = (Math.Log(k / X) + (b + ss / 2) * t) / (st * sigma);
                double a1 = k / q2u * (1 - Math.Exp((b - r) * t) * CalcHelper.CDF(d1));
                // Continuation region: the European call plus the premium a1 scaled by
                // (tmpS/k)^q2u, which reaches a1 exactly at tmpS = k.
                return _bsPricing.CalcOptionPrice(tmpS, X, r, dy, sigma, t, OptionType.CALL, epsilon, 500) + a1 * Math.Pow(tmpS / k, q2u);
            }
            // Exercise region: the option is worth its intrinsic value.
            return
                Math.Max(tmpS - X, 0);
        }

        /// <summary>
        /// 美式期权看涨临界价格迭代
        /// </summary>
        /// <param name="X">执行价</param>
        /// <param name="r">无风险利率</param>
        /// <param name="dy">红利收益率</param>
        /// <param name="q2u">看涨指数</param>
        /// <param name="sigma">波动率</param>
        /// <param name="t">剩余年限</param>
        /// <param name="epsilon">计算精度</param>
        /// <param name="maxIterations">最大次数</param>
        /// <param name="i">临界价格初始值</param>
        /// <returns></returns>
        private double CallCriticalPrice(double X, double r, double dy, double q2u, double sigma, double t, double epsilon, int maxIterations, double i)
        {
            // Newton iteration on the call critical price k, solving k - X = C_BS(k) + (1 -
            // e^(-dy·t)·N(d))·k/q2u.
            double c = r - dy;
            double sqt = Math.Sqrt(t);
            double ss = sigma * sigma;

            double k = i;
            double kt = sqt * sigma;
            double emc = Math.Exp(-dy * t);
            // Runs at most maxIterations-1 steps; if tolerance is never met, the last k is
            // returned as is.
            for (int n = 1; n < maxIterations; n++)
            {
                double d = (Math.Log(k / X) + (c + 0.5 * ss) * t) / kt;
                double khd = CalcHelper.PDF(d);
                double cdf = CalcHelper.CDF(d);
                double _callPrice = _bsPricing.CalcOptionPrice(k, X, r, dy, sigma, t, OptionType.CALL, epsilon, 500);
                double k_S = k - X;
                // rhv is the right-hand side of the critical-price equation at the current k; the
                // fixed point is where it equals k - X.
                double rhv = _callPrice + (1 - emc * cdf) * k / q2u;

                // cdf_q is the slope of the right-hand side with respect to k, built from N(d) and
                // the density at d.
                double cdf_q = emc * cdf * (1 - 1 / q2u) + (1 - emc * khd / sigma / sqt) / q2u;
                double k_tem = k;
                // Newton step: the slope replaces the right-hand side's dependence on k, and the
                // resulting linear equation is solved for the next k.
                k = (X + rhv - (cdf_q * k)) / (1 - cdf_q);
                // A non-positive step would make Log(k/X) undefined on the next pass, so the
                // previous k is returned instead.
                if (k <= 0)
                    return k_tem;
                // The tolerance is measured on the pre-step gap relative to X, but the post-step k
                // is returned. For example, X = 100 and epsilon = 0.001 accept a gap under 0.1.
                if (Math.Abs(k_S - rhv) / X < epsilon)
                    return k;
            }
            return k;
        }

        /// <summary>
        /// 美式期权计算看跌价格
        /// </summary>
        /// <param name="S">标的最新价格</param>
        /// <param name="X">执行价</param>
        /// <param name="r">无风险利率</param>
        /// <param name="dy">红利收益率</param>
        /// <param name="sigma">波动率</param>
        /// <param name="t">剩余年限</param>
        /// <param name="epsilon">计算精度</param>
        /// <param name="maxIteration">最大次数</param>
        /// <returns></returns>
        private double PutPrice(double S, double X, double r, double dy, double sigma, double t, double epsilon, int maxIteration)
        {
            // Same setup as CallPrice, except that q1u takes the negative root. There is no
            // dividend shortcut: a put can be exercised early even without dividends.
            double b = r - dy;
            double st = Math.Sqrt(t);
            double ss = sigma * sigma;

            double m = 2 * b / ss;
            double n = 8 * r / ss;

            double mn1 = (m - 1) * (m - 1);
            double q1u = 0.5 * (1 - m - Math.Sqrt(mn1 + (r == 0 ? 8 / (ss * t) : n / (1 - Math.Exp(-r * t)))));
            double res_x = 0.5 * (1 - m - Math.Sqrt(mn1 + n));
            // Unlike the call path, su here is the infinite-horizon critical price itself. The
            // seed si lies between su and X, weighted by e^h.
            double su = X / (1 - 1 / res_x);
            double h = (b * t - 2 * sigma * st) * (X / (X - su));
            double si = su + (X - su) * Math.Exp(h);

            double od = PutCriticalPrice(X, r, dy, q1u, sigma, t, epsilon, maxIteration, si);

            // For a put, the continuation region lies above the critical price od, and the premium
            // adv·(S/od)^q1u fades as S rises because q1u is negative.
            if (S > od)
            {
                double d1 = (Math.Log(od / X) + (b + ss * 0.5) * t) / (st * sigma);
                double adv = -(od / q1u) * (1 - Math.Exp((b - r) * t) * CalcHelper.CDF(-d1));
                return
                    _bsPricing.CalcOptionPrice(S, X, r, dy, sigma, t, OptionType.PUT, epsilon, 500) + adv * Math.Pow(S / od, q1u);
            }
            // At or below od the put is exercised, so its intrinsic value is returned.
            return
                Math.Max(X - S, 0);
        }

        /// <summary>
        /// 美式期权看跌临界价格迭代
        /// </summary>
        /// <param name="X">执行价</param>
        /// <param name="r">无风险利率</param>
        /// <param name="dy">红利收益率</param>
        /// <param name="q1u">看跌指数</param>
        /// <param name="sigma">波动率</param>
        /// <param name="t">剩余年限</param>
        /// <param name="epsilon">计算精度</param>
        /// <param name="maxIterations">最大次数</param>
        /// <param name="i">临界价格初始值</param>
        /// <returns></returns>
        private double PutCriticalPrice(double X, double r, double dy, double q1u, double sigma, double t, double epsilon, int maxIterations, double i)
        {
            // Newton iteration on the put critical price k, solving X - k = P_BS(k) - (1 -
            // e^(-dy·t)·N(-d))·k/q1u. It mirrors the call version with signs flipped and -d in
            // place of d.
            double c = r - dy;
            double sqt = Math.Sqrt(t);
            double ss = sigma * sigma;
            double k = i;
            double kt = sqt * sigma;
            double emc = Math.Exp(-dy * t);
            // At most maxIterations-1 steps; returns the last k if not converged.
            for (int n = 1; n < maxIterations; n++)
            {
                double d = (Math.Log(k / X) + (c + 0.5 * ss) * t) / kt;
                double khd = CalcHelper.PDF(-d);
                double cdf = CalcHelper.CDF(-d);
                double _putPrice = _bsPricing.CalcOptionPrice(k, X, r, dy, sigma, t, OptionType.PUT, epsilon, 500);
                double X_k = X - k;
                double rhv = _putPrice - (1 - emc * cdf) * k / q1u;

                double cdf_q = -emc * cdf * (1 - 1 / q1u) - (1 + emc * khd / sigma / sqt) / q1u;
                double k_tem = k;
                // Put form of the Newton step: solves X - k_new = rhv + cdf_q·(k_new - k) for
                // k_new.
                k = (X - rhv + cdf_q * k) / (1 + cdf_q);
                // Keeps the last positive estimate rather than stepping into Log of a non-positive
                // ratio.
                if (k <= 0)
                    return k_tem;
                // Convergence is tested on X - k versus rhv from before the step, relative to X.
                if (Math.Abs(X_k - rhv) / X < epsilon)
                    return k;
            }
            return k;
        }

        /// <summary>
        /// 美式期权看跌价格（牛顿迭代求临界价格）
        /// </summary>
        /// <param name="S">标的最新价格</param>
        /// <param name="K">执行价</param>
        /// <param name="r">无风险利率</param>
        /// <param name="dv">红利收益率</param>
        /// <param name="sigma">波动率</param>
        /// <param name="t">剩余年限</param>
        /// <param name="epsilon">计算精度</param>
        /// <param name="maxIterations">最大次数</param>
        /// <returns></returns>
        double D1_without_dividend(double S, double K, double r, double dv, double sigma, double t, double epsilon, int maxIterations)
        {
            double res = 0.0;

            // Put price using the critical price from CalPSStar; the structure matches PutPrice,
            // and only the S* search differs.
            double b = r - dv;
            double sStar = CalPSStar(K, t, r, b, sigma, epsilon, maxIterations);

            double M = 2 * b / (sigma * sigma), N = 2 * r / (sigma * sigma * (1 - Math.Exp(-r * t)));
            double d = (Math.Log(sStar / K) + (b + sigma * sigma / 2) * t) / (sigma * Math.Sqrt(t));
            // (M-1)² + 4N expands to (M-1)² + 8r/(σ²(1-e^(-rt))), the same negative root as q1u in
            // PutPrice.
            double q = (-(M - 1) - Math.Sqrt((M - 1) * (M - 1) + 4 * N)) / 2;
            double spart = -(sStar / q) * (1 - Math.Exp((b - r) * t) * CalcHelper.CDF(-d));
            // Above sStar: European put plus premium. At or below it: K - S, taken without a Max
            // against zero.
            if (S > sStar)
            {
                res = _bsPricing.CalcOptionPrice(S, K, r, dv, sigma, t, OptionType.PUT, epsilon, 500) + spart * Math.Pow(S / sStar, q);
            }
            else
            {
                res = K - S;
            }
            return res;
        }

        /// <summary>
        /// 美式期权看跌临界价格
        /// </summary>
        /// <param name="K">执行价</param>
        /// <param name="t">剩余年限</param>
        /// <param name="r">无风险利率</param>
        /// <param name="b">持有成本</param>
        /// <param name="sigma">波动率</param>
        /// <param name="epsilon">计算精度</param>
        /// <param name="loopTime">最大次数</param>
        /// <returns></returns>
        private double CalPSStar(double K, double t, double r, double b, double sigma, double epsilon, int loopTime)
        {
            double S1 = 0.0;
            // Recovers the dividend yield from the carry b, because the Black-Scholes call takes a
            // yield, not a carry.
            double dv = r - b;

            double q = 2 * b / (sigma * sigma);
            double p = 2 * r / (sigma * sigma);

            // q1 is the infinite-horizon negative root. sInf and h give the seed S1, as in
            // PutPrice.
            double q1 = (-(q - 1) - Math.Sqrt((q - 1) * (q - 1) + 4 * p)) / 2;
            double sInf = K / (1 - 1 / q1);
            double h = (b * t - 2 * sigma * Math.Sqrt(t)) * K / (K - sInf);
            S1 = sInf + (K - sInf) * Math.Exp(h);

            double n = 2 * r / (sigma * sigma * (1 - Math.Exp(-r * t)));
            double d0 = (Math.Log(S1 / K) + (b + sigma * sigma / 2) * t) / (sigma * Math.Sqrt(t));
            // q1t is the time-adjusted root used in the critical-price equation itself; the seed
            // uses q1 instead.
            double q1t = (-(q - 1) - Math.Sqrt((q - 1) * (q - 1) + 4 * n)) / 2;
            double lhs = K - S1;
            double rhs = _bsPricing.CalcOptionPrice(S1, K, r, dv, sigma, t, OptionType.PUT, epsilon, 500) - (1 - Math.Exp((b - r) * t) * CalcHelper.CDF(-d0)) * S1 / q1t;
            // di is the coefficient the update step uses to linearize the right-hand side around
            // S1.
            double di = -Math.Exp((b - r) * t) * CalcHelper.CDF(-d0) * (1 - 1 / q1t) - (1 + Math.Exp((b - r) * t) * CalcHelper.CDF(-d0) / (sigma * Math.Sqrt(t))) / q1t;
            // The stopping tolerance is fixed at 1e-6 relative to K; epsilon is only forwarded to
            // the Black-Scholes calls.
            double tolerance = 1e-06;

            // Because the guard is loopTime >= 0, up to loopTime+1 updates run; the loop then
            // stops without further checks.
            while (Math.Abs(lhs - rhs) / K > tolerance && loopTime >= 0)
            {
                S1 = (K - rhs + di * S1) / (1 + di);
                d0 = (Math.Log(S1 / K) + (b + sigma * sigma / 2) * t) / (sigma * Math.Sqrt(t));
                lhs = K - S1;
                rhs = _bsPricing.CalcOptionPrice(S1, K, r, dv, sigma, t, OptionType.PUT, epsilon, 500) - (1 - Math.Exp((b - r) * t) * CalcHelper.CDF(-d0)) * S1 / q1t;
                di = -Math.Exp((b - r) * t) * CalcHelper.CDF(-d0) * (1 - 1 / q1t) - (1 + Math.Exp((b - r) * t) * CalcHelper.CDF(-d0) / (sigma * Math.Sqrt(t))) / q1t;
                loopTime--;
            }
            return S1;
        }

        /// <summary>
        /// Creates the Black-Scholes model that every pricing path needs; the class holds no other
        /// state.
        /// </summary>
        public BAWPricingModel()
        {
            _bsPricing = new BSPricingModel();
        }
    }
}
