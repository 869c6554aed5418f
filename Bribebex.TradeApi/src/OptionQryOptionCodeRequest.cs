/*
 * Describes a lookup of option codes filtered by exchange type, underlying stock code, option
 * code, option type and exercise month. The constructor only passes the user to the Request base,
 * so no filter is preset. Strings begin null, OptionType begins as '\0' and ExerciseMonth begins
 * at 0.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    public class OptionQryOptionCodeRequest : Request
    {
        public  String ExchangeType { [MethodImpl(MethodImplOptions.NoInlining)] get { return exchangeType; } [MethodImpl(MethodImplOptions.NoInlining)] set { exchangeType = value; } }  private String exchangeType;

public  String StockCode { [MethodImpl(MethodImplOptions.NoInlining)] get { return stockCode; } [MethodImpl(MethodImplOptions.NoInlining)] set { stockCode = value; } }  private String stockCode;

public  String OptionCode { [MethodImpl(MethodImplOptions.NoInlining)] get { return optionCode; } [MethodImpl(MethodImplOptions.NoInlining)] set { optionCode = value; } }  private String optionCode;

public  char OptionType { [MethodImpl(MethodImplOptions.NoInlining)] get { return optionType; } [MethodImpl(MethodImplOptions.NoInlining)] set { optionType = value; } }  private char optionType;

/// <summary>
/// ExerciseMonth is a bare int with no range check, so any value the caller stores, including 0 or
/// a negative number, is kept as it is.
/// </summary>
public  int ExerciseMonth { [MethodImpl(MethodImplOptions.NoInlining)] get { return exerciseMonth; } [MethodImpl(MethodImplOptions.NoInlining)] set { exerciseMonth = value; } }  private int exerciseMonth;

    [MethodImpl(MethodImplOptions.NoInlining)]
        public OptionQryOptionCodeRequest( IUser user ) : base ( user )
        {
        }
    }
}
