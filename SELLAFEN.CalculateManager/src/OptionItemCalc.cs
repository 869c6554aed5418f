/*
 * Computes figures for one option from plain numbers: intrinsic value, a model price through an
 * injected pricer, closed-form Greeks, implied volatility through a lazily created solver, IVs
 * spread from one price, time value and PNL. The public methods report failure through the Error
 * property together with a sentinel return of 0, -1 or NaN. UpdateGreeks stores its results in
 * properties, and GetOtherIVs reads the Vega left there by the last successful UpdateGreeks call.
 * SetPricingModel is the only place pricer is assigned, so it has to run before pricing.
 */
using System;
using System.Collections.Generic;
using ImpliedVolatility;

namespace SELLAFEN.CalculateManager {

    public class OptionItemCalc : IOptionCalc {

        /// <summary>
        /// Pricing model used by GetTheroeticalPrice and handed to the solver in GetIV; it is
        /// assigned only in SetPricingModel.
        /// </summary>
        private IOptionPricing pricer;

        /// <summary>
        /// Implied volatility solver, created on first need by ActiveSolver and then reused for
        /// every later GetIV call.
        /// </summary>
        private IImpliedVolatilitySolver solver;

        /// <summary>
        /// 期权定价模型
        /// </summary>
        public PricingModel OptionPricingModel { get; set; }

        /// <summary>
        /// iv 求解器
        /// </summary>
        private IVEstimator SolverModel { get; set; }

        /// <summary>
        /// 计算错误信息
        /// </summary>
        /// <value>The error.</value>
        public ErrorType Error { get; private set; }

        /// <summary>
        /// 得尔塔 
        /// </summary>
        /// <value>The delta.</value>
        public double Delta { get; private set; }

        /// <summary>
        /// 伽玛 
        /// </summary>
        /// <value>The gamma.</value>
        public double Gamma { get; private set; }

        /// <summary>
        /// vega 值
        /// </summary>
        /// <value>The vega.</value>
        public double Vega { get; private set; }

        /// <summary>
        /// theta 值
        /// </summary>
        /// <value>The theta.</value>
        public double Theta { get; private set; }

        /// <summary>
        /// rho值
        /// </summary>
        /// <value>The rho.</value>
        public double Rho { get; private set; }

        /// <summary>
        /// vanna 值
        /// </summary>
        /// <value>The vanna.</value>
        public double Vanna { get; private set; }

        /// <summary>
        /// vomma 值
        /// </summary>
        /// <value>The vomma.</value>
        public double Vomma { get; private set; }

        /// <summary>
        /// psi值
        /// </summary>
        /// <value>The psi.</value>
        public double Psi { get; private set; }

        /// <summary>
        /// Creates the solver only when none exists yet, so repeated calls keep the first instance.
        /// </summary>
        private void ActiveSolver() {

            // SolverModel is assigned SIMPLEBISECTION right before the switch, so the solver
            // created here is a SimpleBisectionIVEstimator.
            this.SolverModel = IVEstimator.SIMPLEBISECTION;
            if (solver == null) {
                switch (this.SolverModel) {
                    case IVEstimator.SIMPLEBISECTION:
                        solver = new SimpleBisectionIVEstimator();
                        break;
                    case IVEstimator.NEWTON:
                        solver = new NewtonIVEstimator();
                        break;
                    case IVEstimator.BISECTION:
                        solver = new BisectionIVEstimator();
                        break;
                    default:
                        solver = new SimpleBisectionIVEstimator();
                        break;
                }
            }


        }

        /// <summary>
        /// 设置定价模型
        /// </summary>
        /// <param name="model"></param>
        public void SetPricingModel(IOptionPricing model) {
            this.pricer = model;
        }

        /// <summary>
        /// 内在价值 = s-k
        /// </summary>
        /// <returns>The inner value.</returns>
        /// <param name="S">S.</param>
        /// <param name="K">K.</param>
        /// <param name="type">Type.</param>
        public virtual double GetInnerValue(double S, double K, OptionType type) {
            // Payoff if exercised now: with S = 105 and K = 100 a call gives 5 and a put gives
            // max(-5, 0) = 0.
            if (type == OptionType.CALL) {
                return Math.Max(S - K, 0);
            } else {
                return Math.Max(K - S, 0);
            }
        }

        /// <summary>
        /// 期权价值
        /// </summary>
        /// <returns>The theroetical price.</returns>
        /// <param name="S">S.</param>
        /// <param name="K">K.</param>
        /// <param name="r">当前年化利率</param>
        /// <param name="sigma">Sigma.</param>
        /// <param name="t">T.</param>
        /// <param name="type">Type.</param>
        /// <param name="epsilon">Epsilon.</param>
        public virtual double GetTheroeticalPrice(double S, double K, double r, double d, double sigma, double t, OptionType type, double epsilon = 0.001) {
            // Any non-zero d is replaced by zero, so the price is always computed with d = 0.
            if (d != 0) d = 0;
            // Zero volatility is tested before the input checks, so it returns intrinsic value
            // even for negative inputs and leaves Error unchanged.
            if (sigma == 0) {
                return GetInnerValue(S, K, type);
            } else if (S < 0 || K < 0 || r < 0 || sigma < 0) {
                Error = ErrorType.INVALID_OPTION_INFO;
                return 0;
            } else if (t <= 0) {
                Error = ErrorType.INVALID_MATURITY_TIME;
                return 0;
            } else {

                // A missing pricer triggers solver creation and the price fails with
                // CALCULATION_ERR. The pricer itself is set only through SetPricingModel.
                if (pricer == null) {

                    // Without a pricer the price fails, but the solver is still created here so
                    // that a later GetIV finds one ready.
                    ActiveSolver();
                    Error = ErrorType.CALCULATION_ERR;
                    return 0;
                }

                double optionPrice = pricer.CalcOptionPrice(S, K, r, d, sigma, t, type, epsilon, 500);

                // A negative result from the pricer is taken as a failed calculation and becomes 0
                // with CALCULATION_ERR.
                if (optionPrice < 0) {
                    Error = ErrorType.CALCULATION_ERR;
                    return 0;
                } else {
                    Error = ErrorType.NO_ERR;
                    return optionPrice;
                }

            }
        }

        /// <summary>
        /// 希腊指标
        /// </summary>
        /// <returns>希腊指标计算结果 -1错误 0 成功</returns>
        /// <param name="S">标的资产价格</param>
        /// <param name="K">行权价格</param>
        /// <param name="r">当前年化利率</param>
        /// <param name="sigma">标的资产波动率</param>
        /// <param name="t">剩余时间 单位天</param>
        /// <param name="type">期权类型 认沽 认购</param>
        public virtual double UpdateGreeks(double S, double K, double r, double d, double sigma, double t, OptionType type) {
            // A NaN volatility turns every Greek into NaN and returns NaN without touching Error,
            // so a failed IV carries through to the Greeks.
            if (double.IsNaN(sigma)) {
                Delta = double.NaN;
                Rho = double.NaN;
                Theta = double.NaN;
                Psi = double.NaN;
                Gamma = double.NaN;
                Vega = double.NaN;
                Vanna = double.NaN;
                Vomma = double.NaN;
                return double.NaN;
            }

            // d is forced to zero as in the pricing method, so deltaS below is always 1 and the d
            // terms in Theta vanish.
            if (d != 0) d = 0;

            // Unlike GetTheroeticalPrice, a price or strike of exactly zero is rejected here,
            // because Log(S / K) and the division by S in Gamma need both to be positive.
            if (S <= 0 || K <= 0 || r < 0 || sigma < 0) {
                Error = ErrorType.INVALID_OPTION_INFO;
                return -1;
            } else if (sigma == 0) {
                Delta = 0.0;
                Rho = 0.0;
                Theta = 0.0;
                Psi = 0.0;
                Gamma = 0.0;
                Vega = 0.0;
                Vanna = 0.0;
                Vomma = 0.0;
                return 0;
            } else if (t <= 0) {
                Error = ErrorType.INVALID_MATURITY_TIME;
                return -1;
            } else {
                double deltaS = Math.Exp(-d * t);
                double deltaK = Math.Exp(-r * t);
                double sqrtT = Math.Sqrt(t);
                // Example with S = K = 100, r = 0, sigma = 0.2 and t = 1: d1 = (0 + 0.02) / 0.2 =
                // 0.1 and d2 = -0.1, so a call has Delta ≈ N(0.1) ≈ 0.540, Gamma ≈ 0.397 / 20 ≈
                // 0.0199 and Vega ≈ 100 × 0.397 ≈ 39.7.
                double d1 = (Math.Log(S / K) + (r - d + sigma * sigma / 2) * t) / (sigma * sqrtT);

                double Nd1 = CalcHelper.CDF(d1);
                double pdfD1 = CalcHelper.PDF(d1);
                double d2 = d1 - sigma * sqrtT;

                double Nd2 = CalcHelper.CDF(d2);
                if (type == OptionType.CALL) {

                    // Put values follow from call values through put-call parity, which is why the
                    // put branch uses Nd1 - 1 and 1 - Nd2.
                    Delta = Nd1 * deltaS;
                    Rho = K * t * deltaK * Nd2;
                    Theta = -(S * pdfD1 * sigma * deltaS / (2 * sqrtT)) + d * S * Nd1 * deltaS - r * K * deltaK * Nd2;
                    Psi = -S * t * deltaS * Nd1;
                } else {
                    Delta = (Nd1 - 1) * deltaS;
                    Rho = -K * t * deltaK * (1 - Nd2);
                    Theta = -(S * pdfD1 * sigma * deltaS / (2 * sqrtT)) - d * S * (1 - Nd1) * deltaS + r * K * deltaK * (1 - Nd2);
                    Psi = S * t * deltaS * (1 - Nd1);
                }

                // Gamma, Vega, Vanna and Vomma are the same for calls and puts, so they are
                // computed once after the branch.
                Gamma = pdfD1 * deltaS / (S * sigma * sqrtT);
                // Vega is measured per unit of sigma, which is why GetOtherIVs can turn a price
                // gap straight into a volatility gap by dividing by it.
                Vega = S * sqrtT * pdfD1 * deltaS;
                Vanna = -deltaS * pdfD1 * d2 / sigma;
                Vomma = S * deltaS * pdfD1 * sqrtT * d1 * d2 / sigma;
                Error = ErrorType.NO_ERR;
                return 0;
            }
        }

        /// <summary>
        /// 获得期权IV所需求解器求解
        /// </summary>
        /// <returns>The iv.</returns>
        /// <param name="optionPrice">Option price.</param>
        /// <param name="S">S.</param>
        /// <param name="K">K.</param>
        /// <param name="r">当前年化利率</param>
        /// <param name="t">T.</param>
        /// <param name="type">Type.</param>
        /// <param name="epsilon">Epsilon.</param>
        public virtual double GetIV(double optionPrice, double S, double K, double r, double d, double t, OptionType type, double epsilon) {
            // d is forced to zero here as well, and the forced value is the one passed on to the
            // solver.
            if (d != 0) d = 0;

            if (S <= 0 || K <= 0 || r < 0) {
                Error = ErrorType.INVALID_OPTION_INFO;
                return double.NaN;
            } else if (t <= 0) {
                Error = ErrorType.INVALID_MATURITY_TIME;
                return double.NaN;
            } else if (optionPrice < GetInnerValue(S, K, type) || optionPrice == 0) {
                Error = ErrorType.INVALID_OPTION_PRICE;
                return double.NaN;
            } else {
                if (solver == null) {

                    ActiveSolver();
                }
                // The solver gets 500 iterations, whatever default its own CalcIV declares.
                double result = solver.CalcIV(pricer, optionPrice, S, K, r, d, t, type, epsilon, 500);
                // A negative solver result counts as failure and is reported as NaN with
                // CALCULATION_ERR.
                if (result < 0) {
                    Error = ErrorType.CALCULATION_ERR;
                    return double.NaN;
                } else {
                    Error = ErrorType.NO_ERR;
                    return result;
                }
            }
        }

        /// <summary>
        /// Taylor's expansion
        /// </summary>
        /// <returns>The others iv.</returns>
        /// <param name="prices">Prices.</param>
        /// <param name="iv">Iv.</param>
        public virtual List<double> GetOtherIVs(List<double> prices, double iv) {
            // Entry 0 of the result is always iv itself; each later entry i is estimated from the
            // gap between prices[i] and prices[0].
            List<double> result = new List<double>() { iv };
            // Vega comes from the last UpdateGreeks call, so that call must run first with the
            // volatility matching iv. A zero Vega would make the division below undefined.
            if (prices == null || prices.Count < 1 || Vega == 0) {
                Error = ErrorType.INVALID_OPTION_INFO;
                return result;
            }
            for (int i = 1; i < prices.Count; i++) {
                // First-order Taylor step: with iv = 0.2, prices[0] = 1.00, prices[i] = 1.05 and
                // Vega = 0.5, the entry is 0.2 + 0.05 / 0.5 = 0.3. A price or iv that is not
                // positive gives NaN in that slot.
                if (prices[i] > 0 && iv > 0)
                    result.Add((prices[i] - prices[0]) / Vega + result[0]);
                else
                    result.Add(double.NaN);
            }
            Error = ErrorType.NO_ERR;
            return result;
        }

        /// <summary>
        /// 时间价值 = 期权价格 - 内在价值
        /// </summary>
        /// <returns>The time value.</returns>
        /// <param name="optionPrice">Option price.</param>
        /// <param name="S">S.</param>
        /// <param name="K">K.</param>
        /// <param name="type">Type.</param>
        public virtual double GetTimeValue(double optionPrice, double S, double K, OptionType type) {
            // Result is the option price minus intrinsic value: a call priced 7 with S = 105 and K
            // = 100 gives 7 - 5 = 2. Error tells the -1 sentinel apart from a real result.
            if (optionPrice <= 0 || S <= 0 || K <= 0) {
                Error = ErrorType.INVALID_OPTION_INFO;
                return -1;
            } else {
                Error = ErrorType.NO_ERR;
                double innerValue = GetInnerValue(S, K, type);
                return optionPrice - innerValue;
            }
        }

        /// <summary>
        ///  内在价值 - 期权价格
        /// </summary>
        /// <returns>The PNL.</returns>
        /// <param name="optionPrice">Option price.</param>
        /// <param name="S">S.</param>
        /// <param name="K">K.</param>
        /// <param name="type">Type.</param>
        public virtual double GetPNL(double optionPrice, double S, double K, OptionType type) {
            // Result is intrinsic value minus option price, so the same call gives 5 - 7 = -2.
            // Only negative inputs are rejected, and a zero price is allowed.
            if (optionPrice < 0 || S < 0 || K < 0) {
                Error = ErrorType.INVALID_OPTION_INFO;
                return -1;
            } else {
                Error = ErrorType.NO_ERR;
                double innerValue = GetInnerValue(S, K, type);
                return innerValue - optionPrice;
            }
        }
    }
}
