/*
 * Holds the date range for a net value analysis as two ints, BeginDate and EndDate. Both start at
 * 0 because the constructor only hands the user to the Request base. Nothing checks that the begin
 * date comes before the end date.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    public class NetValueAnalysisRequest : Request
    {
        public  int BeginDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return beginDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { beginDate = value; } }  private int beginDate;

public  int EndDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return endDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { endDate = value; } }  private int endDate;

    [MethodImpl(MethodImplOptions.NoInlining)]
        public NetValueAnalysisRequest( IUser user ) : base ( user )
        {
        }
    }
}
