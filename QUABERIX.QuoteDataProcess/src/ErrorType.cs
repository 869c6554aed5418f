/*
 * Result codes for option calculations: zero is success, and every failure is negative.
 */
namespace QUABERIX.QuoteDataProcess
{
    public enum ErrorType
    {
        NO_ERR = 0,
        INVALID_OPTION_INFO = -1,
        INVALID_OPTION_PRICE = -2,
        INVALID_MATURITY_TIME = -3,
        CALCULATION_ERR = -4
    }
   
}
