/*
 * Implemented by anything that consumes QuoteSnapshot updates through HandleSnapshot.
 */
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Core
{
    public interface IQuoteSubcriber
    {
        void HandleSnapshot(QuoteSnapshot snapshot);
    }
}
