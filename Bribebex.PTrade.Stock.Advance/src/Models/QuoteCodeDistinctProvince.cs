using System.Collections.Generic;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// Treats two quote codes as equal when product code and market code match, for use in Distinct
    /// or hash-based sets.
    /// </summary>
    public class QuoteCodeDistinctProvince : IEqualityComparer<QuoteCode>
    {
        public bool Equals(QuoteCode x, QuoteCode y)
        {
            //Check whether either of the compared objects is null.   
            if (x == null || y == null)
            {
                // Null is never equal to anything here, not even to another null.
                return false;
            }   
  
            //Check whether the products' properties are equal.   
            if (x.ProdCode == y.ProdCode && x.MarketCode == y.MarketCode)
            {
                return true;
            }   
            else  
            {
                return false;
            }   
        }   
  
        // If Equals() returns true for a pair of objects     
        // then GetHashCode() must return the same value for these objects.   
  
        public int GetHashCode(QuoteCode obj)
        {
            //Check whether the object is null   
            if (obj == null)
            {
                return 0;
            }   
  
            // Hash combines the same two fields Equals compares; a null ProdCode or MarketCode
            // throws here.
            return obj.ProdCode.GetHashCode() ^ obj.MarketCode.GetHashCode();
        }   
    }
}
