/*
 * Three-state enum; Normal is zero, so it is the default value.
 */
using System.Timers;

using System.Collections.Concurrent;

namespace QUABERIX.QuoteDataProcess
{
    public enum BuildORCloseGroup
    {
        Normal,
        Build,
        Close
    }
}
