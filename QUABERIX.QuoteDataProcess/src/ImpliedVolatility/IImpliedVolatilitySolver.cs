/*
 * Internal solver contract mirroring IOptionPricing's parameters, with V replacing sigma and the
 * same 500 iteration default.
 */
using QUABERIX.QuoteDataProcess;

namespace ImpliedVolatility
{
    internal interface IImpliedVolatilitySolver
    {
        double CalcIV(IOptionPricing optionPricingModel, double V, double S, double K, double r, double d,double t ,
            OptionType type, double epsilon, int maxIteration = 500);
    }
}
