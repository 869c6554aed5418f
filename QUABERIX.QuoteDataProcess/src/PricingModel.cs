/*
 * Model selector numbered from 1, so default zero matches no member.
 */
namespace QUABERIX.QuoteDataProcess
{
    public enum PricingModel
    {
        BSM = 1,
        BAW = 2
    }
}
