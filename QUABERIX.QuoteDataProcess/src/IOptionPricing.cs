/*
 * Single-method pricing contract; maxIteration defaults to 500 when omitted.
 */
namespace QUABERIX.QuoteDataProcess
{
    public interface IOptionPricing
    {
        double CalcOptionPrice(double S, double K, double r, double d, double sigma, double t, OptionType type, double epsilon, int maxIteration = 500);
    }
}
