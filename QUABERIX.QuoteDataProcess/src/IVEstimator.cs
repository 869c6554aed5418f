/*
 * Three estimator choices coded 0 to 2; two are bisection variants.
 */
namespace QUABERIX.QuoteDataProcess
{
    public enum IVEstimator
    {
        BISECTION = 0,
        NEWTON = 1,
        SIMPLEBISECTION = 2
    }
}
