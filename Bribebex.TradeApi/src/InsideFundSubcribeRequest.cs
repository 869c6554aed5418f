/*
 * Holds the fields of one fund subscription entrust: account and security identifiers as strings,
 * the amount as an int and the price as a double. The constructor only forwards the user to the
 * Request base. So every field starts empty, with strings null and the numbers zero, until the
 * caller fills it.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    public class InsideFundSubcribeRequest : Request
    {
        public  String EntrustProp { [MethodImpl(MethodImplOptions.NoInlining)] get { return entrustProp; } [MethodImpl(MethodImplOptions.NoInlining)] set { entrustProp = value; } }  private String entrustProp;

public  String ExchangeType { [MethodImpl(MethodImplOptions.NoInlining)] get { return exchangeType; } [MethodImpl(MethodImplOptions.NoInlining)] set { exchangeType = value; } }  private String exchangeType;

public  String StockAccount { [MethodImpl(MethodImplOptions.NoInlining)] get { return stockAccount; } [MethodImpl(MethodImplOptions.NoInlining)] set { stockAccount = value; } }  private String stockAccount;

public  String StockCode { [MethodImpl(MethodImplOptions.NoInlining)] get { return stockCode; } [MethodImpl(MethodImplOptions.NoInlining)] set { stockCode = value; } }  private String stockCode;

/// <summary>
/// EntrustAmount is an int, so quantities are whole units and can't exceed int.MaxValue.
/// </summary>
public  int EntrustAmount { [MethodImpl(MethodImplOptions.NoInlining)] get { return entrustAmount; } [MethodImpl(MethodImplOptions.NoInlining)] set { entrustAmount = value; } }  private int entrustAmount;

/// <summary>
/// EntrustPrice is a binary double, so a decimal price such as 1.1 is held only approximately.
/// </summary>
public  double EntrustPrice { [MethodImpl(MethodImplOptions.NoInlining)] get { return entrustPrice; } [MethodImpl(MethodImplOptions.NoInlining)] set { entrustPrice = value; } }  private double entrustPrice;

    [MethodImpl(MethodImplOptions.NoInlining)]
        public InsideFundSubcribeRequest( IUser user ) : base ( user )
        {
        }
    }
}
