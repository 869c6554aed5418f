/*
 * Contract for an option calculator that takes a pluggable IOptionPricing model and exposes
 * Greeks, implied volatility, intrinsic, time value and PNL helpers. The Greek properties and
 * Error have getters only, so they report state the implementation sets in its own calculation
 * methods.
 */
using System.Collections.Generic;

namespace QUABERIX.QuoteDataProcess
{
    public interface IOptionCalc
    {
    
        /// <summary>
        /// No other member accepts a pricing model, so this is the interface's only way to supply
        /// one.
        /// </summary>
        void SetPricingModel(IOptionPricing model);


        //greeks
        double Delta { get; }
       
        double Gamma { get; }
        
        double Vega { get; }
        
        double Theta { get; }
        
        double Rho { get; }
        
        double Vanna { get; }
        
        double Vomma { get; }
       
        double Psi { get; }

        /// <summary>
        /// NO_ERR is zero and every failure code is negative.
        /// </summary>
        ErrorType Error { get; }
        
        double GetInnerValue(double S, double K, OptionType type);
        
        /// <summary>
        /// Epsilon defaults to 0.001 here, while GetIV requires callers to pass it.
        /// </summary>
        double GetTheroeticalPrice(double S, double K, double r, double d, double sigma, double t, OptionType type, double epsilon = 0.001);
        
        double UpdateGreeks(double S, double K, double r, double d, double sigma, double t, OptionType type);

        //implied volatility
        double GetIV(double optionPrice, double S, double K, double r, double d, double t, OptionType type, double epsilon);


        double GetTimeValue(double optionPrice, double S, double K,OptionType type);
        double GetPNL(double optionPrice, double S, double K, OptionType type);
        /// <summary>
        /// 给定期权价格列表，预测出相应的波动率列表
        /// </summary>
        List<double> GetOtherIVs(List<double> prices, double iv);

    }
}
