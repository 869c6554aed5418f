/*
 * Holds one withdraw entry: stock code, entrust number, request id, an optional withdraw time, an
 * EntrustBS value and a Handicap. Each value sits in a private backing field behind a plain
 * get/set property, and no property checks or converts what it is given. The class derives from
 * Region, and it adds no behaviour of its own beyond storage.
 */
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using QUABERIX.Common.Models;
namespace SELLAFEN.ETFArbitrage
{
  public class ETFWithdrawInfo:Region
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string stockCode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string entrustNo;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int requestId;
    /// <summary>
    /// Nullable, and null until a time is assigned, so readers must handle the case where no time
    /// was recorded.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DateTime? withdrawTime;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EntrustBS entrustBS;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Handicap handicap;
    /// <summary>
    /// Accepts any string, including null or empty, without trimming.
    /// </summary>
    public string StockCode
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return this. stockCode;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this. stockCode=value;
      }
    }

    public string EntrustNo
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return this. entrustNo;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this. entrustNo=value;
      }
    }

    /// <summary>
    /// The public name is spelled RequsetId even though the field is requestId, and callers and
    /// bindings must use that exact spelling.
    /// </summary>
    public int RequsetId
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return this. requestId;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this. requestId=value;
      }
    }

    public DateTime? WithdrawTime
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return this. withdrawTime;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this. withdrawTime=value;
      }
    }

    public EntrustBS EntrustBS
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return this. entrustBS;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this. entrustBS=value;
      }
    }

    public Handicap Handicap
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return this. handicap;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this. handicap=value;
      }
    }

    /// <summary>
    /// Leaves all fields at their defaults: null strings, a request id of 0 and no withdraw time.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ETFWithdrawInfo(){
    }
  }
}
