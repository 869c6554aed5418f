/*
 * Treats two QuoteCode values as equal when both ProdCode and MarketCode match, for use wherever
 * an IEqualityComparer removes duplicates, such as Distinct.
 */
using System.Collections.Generic;
using QUABERIX.Common.Models;
using System.Runtime.CompilerServices;
namespace Bribebex.PTrade.SystemSetting
{
    /// <summary>
    /// 证券代码去重
    /// </summary>
    public class QuoteCodeDistinctProvince : IEqualityComparer<QuoteCode>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(QuoteCode x, QuoteCode y)
        {
            // Null on either side, including both, returns false rather than throwing.
            if (x == null || y == null)
            {
                return false;
            }
            if (x.ProdCode == y.ProdCode && x.MarketCode == y.MarketCode)
            {
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetHashCode(QuoteCode obj)
        {
            //取得key的哈希代码
            if (obj == null)
            {
                return 0;
            }
            // XOR of both field hashes, so pairs equal under Equals always hash alike.
            return obj.ProdCode.GetHashCode() ^ obj.MarketCode.GetHashCode();
        }
    }
}
