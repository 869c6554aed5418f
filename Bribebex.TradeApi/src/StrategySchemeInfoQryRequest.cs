/*
 * Carries a single StrategyNo for a strategy scheme info query. The constructor only forwards the
 * user to the Request base, so the number stays 0 until set.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    public class  StrategySchemeInfoQryRequest : Request
    {
        public  int StrategyNo { [MethodImpl(MethodImplOptions.NoInlining)] get { return strategyNo; } [MethodImpl(MethodImplOptions.NoInlining)] set { strategyNo = value; } }  private int strategyNo;

    [MethodImpl(MethodImplOptions.NoInlining)]
        public StrategySchemeInfoQryRequest( IUser user ) : base ( user )
        {
        }
    }
}
