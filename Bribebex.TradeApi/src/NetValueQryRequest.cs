/*
 * Carries a BeginDate–EndDate range of int dates for a net value query. The constructor adds
 * nothing beyond the Request base, so unset bounds remain 0 and no order between them is enforced.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    public class NetValueQryRequest: Request
    {
         public int BeginDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return beginDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { beginDate = value; } }  private int beginDate;

public int EndDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return endDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { endDate = value; } }  private int endDate;

    [MethodImpl(MethodImplOptions.NoInlining)]
        public NetValueQryRequest( IUser user ) : base ( user )
        {
        }
    }
}
