/*
 * Equality rule for QuoteCode values: two codes match when both ProdCode and MarketCode are equal,
 * and the hash XORs those two hashes so that matching codes hash alike.
 */
using System.Collections.Generic;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Core.Models.QuantizationData
{
    public class QuoteCodeDistinctProvince : IEqualityComparer<QuoteCode>
    {
        public bool Equals(QuoteCode x, QuoteCode y)
        {
            // Null never matches anything, not even another null.
            if (x == null || y == null)
                return false;
            if (x.ProdCode == y.ProdCode && x.MarketCode == y.MarketCode)
                return true;
            else
                return false;
        }

        public int GetHashCode(QuoteCode obj)
        {
            if (obj == null) return 0;
            return obj.ProdCode.GetHashCode() ^ obj.MarketCode.GetHashCode();
        }
    }
}
