/*
 * Call and put codes 0 and 1, each with a Description label.
 */
using System.ComponentModel;

namespace QUABERIX.QuoteDataProcess
{
    public enum OptionType
    {
        [Description("看涨")]
        CALL = 0,
        [Description("看跌")]
        PUT = 1
    }
}
