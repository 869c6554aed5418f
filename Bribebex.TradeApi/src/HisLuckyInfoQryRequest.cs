/*
 * Holds the parameters of one query request as settable values tied to the IUser given at
 * construction. The class does no sending or checking itself, so a caller fills the properties and
 * hands the object on to whatever consumes Request instances.
 */
using System.Runtime.CompilerServices;
namespace Bribebex.TradeApi;

public class HisLuckyInfoQryRequest : Request {
    private int startDate;
    private int endDate;
    private int requestNum;
    private string positionStr;
    private string stockCode;
    /// <summary>
    /// Passes the user straight to the Request base. Every field here starts at its type default,
    /// so StartDate, EndDate and RequestNum are 0 and the strings are null until set.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public HisLuckyInfoQryRequest(IUser user) : base(user) {
    }
    public int StartDate {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return startDate;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            startDate = value;
        }
    }
    public int EndDate {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return endDate;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            endDate = value;
        }
    }
    public int RequestNum {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return requestNum;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            requestNum = value;
        }
    }
    public string PositionStr {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return positionStr;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            positionStr = value;
        }
    }
    public string StockCode {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return stockCode;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            stockCode = value;
        }
    }
    /// <summary>
    /// This auto-property has no NoInlining attribute, unlike the members above, and it also starts
    /// null.
    /// </summary>
    public string SubStockType { get; set; }
}
