/*
 * Describes a history query for margin entrusts by start date, end date and a position string. The
 * constructor sets nothing, so the dates start at 0 and the string at null.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    public class MarginHisEntrustQryRequest : Request
    {
        public  int StartDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return startDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { startDate = value; } }  private int startDate;

public  int EndDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return endDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { endDate = value; } }  private int endDate;

/// <summary>
/// PositionStr is kept exactly as the caller assigns it; this class neither builds nor checks it.
/// </summary>
public  String PositionStr { [MethodImpl(MethodImplOptions.NoInlining)] get { return positionStr; } [MethodImpl(MethodImplOptions.NoInlining)] set { positionStr = value; } }  private String positionStr;

    [MethodImpl(MethodImplOptions.NoInlining)]
        public MarginHisEntrustQryRequest( IUser user ) : base ( user )
        {
        }
    }
}
