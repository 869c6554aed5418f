using System;

namespace QUABERIX.Adapter.Quote
{
    /// <summary>
    /// An error of the quote adapter itself (e.g. used before it is initialised).
    /// </summary>
    public class QuoteAdapterException : InvalidOperationException
    {
        public QuoteAdapterException(string message) : base(message)
        {
        }
    }
}
