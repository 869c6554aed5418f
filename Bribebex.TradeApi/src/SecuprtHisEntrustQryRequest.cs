/*
 * Holds the parameters of one history entrust query for the IUser given at construction. The
 * constructor adds nothing beyond the base call, so every value here starts at its type default
 * and is stored unchecked.
 */
using System.Runtime.CompilerServices;
namespace Bribebex.TradeApi;

public class SecuprtHisEntrustQryRequest : Request {
    private int startDate;
    private int endDate;
    private string positionStr;
    private string enEntrustProp;
    private int requestNum;
    /// <summary>
    /// StartDate, EndDate and RequestNum all start at 0. No check keeps StartDate at or before
    /// EndDate, so a reversed range passes through unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SecuprtHisEntrustQryRequest(IUser user) : base(user) {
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
    /// <summary>
    /// Kept as a single string, null until assigned and not split or parsed here.
    /// </summary>
    public string EnEntrustProp {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return enEntrustProp;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            enEntrustProp = value;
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
}
