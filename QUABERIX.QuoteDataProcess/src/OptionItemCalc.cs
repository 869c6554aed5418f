/*
 * Computes per-option values from spot S, strike K, rate r, volatility sigma and time t: intrinsic
 * value, theoretical price, Greeks, implied volatility and simple derived figures. Prices come
 * from an engine injected through SetPricingModel, and implied volatility comes from a solver
 * created lazily by IntialModel that prices through that same engine. Every call records its
 * outcome in the shared Error property, replacing the previous one, so callers check Error right
 * after each call. UpdateGreeks stores its results in properties, and GetOtherIVs reads the stored
 * Vega, so UpdateGreeks must run first for the same option.
 */
using System;
using System.Collections.Generic;
using ImpliedVolatility;

namespace QUABERIX.QuoteDataProcess
{
    public class OptionItemCalc : IOptionCalc
    {
        /// <summary>
        /// Pricing engine set by SetPricingModel and used by both GetTheroeticalPrice and the IV
        /// solver.
        /// </summary>
        private IOptionPricing mPricingEngine;
        /// <summary>
        /// IV solver, created once by IntialModel and reused on later calls.
        /// </summary>
        private IImpliedVolatilitySolver mEstimator;
        public PricingModel OptionPricingModel { get; set; }
        /// <summary>
        /// IV计算方法
        /// </summary>
        /// <value>The estimator.</value>
        private IVEstimator Estimator { get; set; }
        //计算结果
        public ErrorType Error { get; private set; }
        public double Delta { get; private set; }
        public double Gamma { get; private set; }
        public double Vega { get; private set; }
        public double Theta { get; private set; }
        public double Rho { get; private set; }
        public double Vanna { get; private set; }
        public double Vomma { get; private set; }
        public double Psi { get; private set; }


        /// <summary>
        /// 设置定价模型
        /// </summary>
        /// <param name="model">Model.</param>
        public void SetPricingModel(IOptionPricing model)
        {
            mPricingEngine = model;
        }

        /// <summary>
        /// Estimator is assigned SIMPLEBISECTION just before the switch, so the solver created here
        /// is a SimpleBisectionIVEstimator; a solver already in place is kept.
        /// </summary>
        private void IntialModel()
        {

            Estimator = IVEstimator.SIMPLEBISECTION;

            //iv estimotor 初始化
            if (mEstimator == null) {
                switch (Estimator) {
                    case IVEstimator.SIMPLEBISECTION:
                        mEstimator = new SimpleBisectionIVEstimator();
                        break;
                    case IVEstimator.NEWTON:
                        mEstimator = new NewtonIVEstimator();
                        break;
                    case IVEstimator.BISECTION:
                        mEstimator = new BisectionIVEstimator();
                        break;
                    default:
                        mEstimator = new SimpleBisectionIVEstimator();
                        break;
                }
            }
        }

        #region IOptionCalc

        /// <summary>
        /// Payoff at current spot, e.g. S=105, K=100 gives 5 for a call and 0 for a put.
        /// </summary>
        public virtual double GetInnerValue(double S, double K, OptionType type)
        {
            if (type == OptionType.CALL) {
                return Math.Max(S - K, 0.0);
            } else {
                return Math.Max(K - S, 0.0);
            }
        }

        /// <summary>
        /// A zero sigma returns intrinsic value before any other input is checked, and that path
        /// leaves Error unchanged.
        /// </summary>
        public virtual double GetTheroeticalPrice(double S, double K, double r, double d, double sigma, double t, OptionType type, double epsilon = 1e-3)
        {
            // The dividend yield argument is overwritten with zero, so the engine always prices
            // without dividends.
            d = 0;
            if (sigma == 0) {
                return GetInnerValue(S, K, type);
            }
            if (S < 0 || K < 0 || r < 0 || sigma < 0) {
                Error = ErrorType.INVALID_OPTION_INFO;
                return 0;
            }

            if (t <= 0) {
                Error = ErrorType.INVALID_MATURITY_TIME;
                return 0;
            }

            if (mPricingEngine == null) {
                // IntialModel only creates the IV estimator; with no engine set through
                // SetPricingModel the price fails with CALCULATION_ERR.
                IntialModel();
                Error = ErrorType.CALCULATION_ERR;
                return 0;
            }

            // The engine gets a cap of 500 iterations, and a negative price is treated as an
            // engine failure.
            double result = mPricingEngine.CalcOptionPrice(S, K, r, d, sigma, t, type, epsilon, 500);
            if (result < 0) {
                Error = ErrorType.CALCULATION_ERR;
                return 0;
            }

            Error = ErrorType.NO_ERR;
            return result;
        }

        /// <summary>
        /// Returns 0 on success, -1 on invalid input and NaN for a NaN sigma; on the -1 paths the
        /// Greeks from the previous call stay in place.
        /// </summary>
        public virtual double UpdateGreeks(double S, double K, double r, double d, double sigma, double t, OptionType type)
        {
            if (Double.IsNaN(sigma)) {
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

            // With d forced to zero, discountFactor below is 1 and every dividend term vanishes.
            d = 0;

            if (S <= 0 || K <= 0 || r < 0 || sigma < 0) {
                Error = ErrorType.INVALID_OPTION_INFO;
                return -1;
            }
            if (sigma == 0) {
                Delta = 0;
                Rho = 0;
                Theta = 0;
                Psi = 0;
                Gamma = 0;
                Vega = 0;
                Vanna = 0;
                Vomma = 0;
                return 0;
            }

            if (t <= 0) {
                Error = ErrorType.INVALID_MATURITY_TIME;
                return -1;
            }

            double discountFactor = Math.Exp(-d * t);
            double discountedRate = Math.Exp(-r * t);
            double sqrdt = Math.Sqrt(t);

            // Example: S=K=100, r=0, sigma=0.2, t=1 gives d1=(0+0.02)/0.2=0.1 and d2=-0.1.
            double d1 = (Math.Log(S / K) + (r - d + 0.5 * sigma * sigma) * t) / (sigma * sqrdt);
            double cdfD1 = CalcHelper.CDF(d1);
            double pdfD1 = CalcHelper.PDF(d1);
            double d2 = d1 - sigma * sqrdt;
            double cdfD2 = CalcHelper.CDF(d2);

            if (type == OptionType.CALL) {
                Delta = cdfD1 * discountFactor;
                Rho = K * t * discountedRate * cdfD2;
                // Theta is the rate of change per unit of t, with no per-day scaling.
                Theta = -S * pdfD1 * sigma * discountFactor / (2 * sqrdt) + d * S * cdfD1 * discountFactor - r * K * discountedRate * cdfD2;
                Psi = -S * t * discountFactor * cdfD1;
            }
            else {
                // Put delta equals call delta minus discountFactor, e.g. N(d1)=0.54 gives -0.46.
                Delta = (cdfD1 - 1) * discountFactor;
                Rho = -K * t * discountedRate * (1 - cdfD2);
                Theta = -S * pdfD1 * sigma * discountFactor / (2 * sqrdt) - d * S * (1 - cdfD1) * discountFactor + r * K * discountedRate * (1 - cdfD2);
                Psi = S * t * discountFactor * (1 - cdfD1);
            }

            // Gamma, Vega, Vanna and Vomma take the same value for calls and puts.
            Gamma = pdfD1 * discountFactor / (S * sigma * sqrdt);
            Vega = S * sqrdt * pdfD1 * discountFactor;
            Vanna = -discountFactor * pdfD1 * d2 / sigma;
            Vomma = S * discountFactor * pdfD1 * sqrdt * d1 * d2 / sigma;

            Error = ErrorType.NO_ERR;
            return 0;
        }

        /// <summary>
        /// Returns NaN with Error set when inputs are invalid, or when the quote is zero or below
        /// intrinsic value, because no volatility can reproduce such a price.
        /// </summary>
        public virtual double GetIV(double optionPrice, double S, double K, double r, double d, double t, OptionType type, double epsilon)
        {
            d = 0;
            if (S <= 0 || K <= 0 || r < 0) {
                Error = ErrorType.INVALID_OPTION_INFO;
                return Double.NaN;
            }

            if (t <= 0) {
                Error = ErrorType.INVALID_MATURITY_TIME;
                return Double.NaN;
            }

            if (optionPrice < GetInnerValue(S, K, type) || optionPrice == 0) {
                Error = ErrorType.INVALID_OPTION_PRICE;
                return Double.NaN;
            }

            if (mEstimator == null) {
                IntialModel();
            }
            // A NaN from the solver is not negative, so it is returned with Error set to NO_ERR.
            double resultSigma = mEstimator.CalcIV(mPricingEngine, optionPrice, S, K, r, d, t, type, epsilon, 500);
            if (resultSigma < 0) {
                Error = ErrorType.CALCULATION_ERR;
                return Double.NaN;
            }
            Error = ErrorType.NO_ERR;
            return resultSigma;
        }

        /// <summary>
        /// Estimates further IVs to first order from the stored Vega: iv_i = iv + (p_i - p_0) /
        /// Vega. Example: iv=0.2, Vega=50, p0=10, p1=10.5 gives 0.21.
        /// </summary>
        public virtual List<double> GetOtherIVs(List<double> prices, double iv)
        {
            List<double> result = new List<double>() { iv };

            // On invalid input the list holds only the given iv, with Error set.
            if (prices == null || prices.Count < 1 || this.Vega == 0) {
                this.Error = ErrorType.INVALID_OPTION_INFO;
                return result;
            }
            for (int i = 1; i < prices.Count; i++) {
                // A non-positive price or iv yields NaN in that slot, which keeps the result
                // indexes aligned with prices.
                if (prices[i] > 0 && iv > 0) {
                    result.Add((prices[i] - prices[0]) / Vega + result[0]);
                } else {
                    result.Add(Double.NaN);
                }
            }

            this.Error = ErrorType.NO_ERR;
            return result;
        }

        public virtual double GetTimeValue(double optionPrice, double S, double K, OptionType type)
        {
            if (optionPrice <= 0 || S <= 0 || K <= 0) {
                Error = ErrorType.INVALID_OPTION_INFO;
                return -1;
            }

            Error = ErrorType.NO_ERR;
            // Example: a call quoted at 7 with S=105 and K=100 has time value 7-5=2.
            return optionPrice - GetInnerValue(S, K, type);
        }

        public virtual double GetPNL(double optionPrice, double S, double K, OptionType type)
        {
            if (optionPrice < 0 || S < 0 || K < 0) {
                Error = ErrorType.INVALID_OPTION_INFO;
                return -1;
            }
            Error = ErrorType.NO_ERR;
            // Payoff at current spot minus premium, e.g. 5-7=-2 for the call above.
            return GetInnerValue(S, K, type) - optionPrice;
        }
        #endregion
    }

}
