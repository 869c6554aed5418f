/*
 * Builds a query request over a range of exchange dates. The constructor fills in asset property
 * '0', terminal type '1' and an exchange type read from the FieldNames table. It also sets a begin
 * date thirty days before the current local date. EndExchDate is left at 0 for the caller to set.
 */
using Newtonsoft.Json;
using System;
using FieldNameTable;
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    public class ExchangeDateQryRequest : Request
    {
        public  char TerminalType { [MethodImpl(MethodImplOptions.NoInlining)] get { return terminalType; } [MethodImpl(MethodImplOptions.NoInlining)] set { terminalType = value; } }  private char terminalType;

public  String ExchangeType { [MethodImpl(MethodImplOptions.NoInlining)] get { return exchangeType; } [MethodImpl(MethodImplOptions.NoInlining)] set { exchangeType = value; } }  private String exchangeType;

public  int BeginExchDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return beginExchDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { beginExchDate = value; } }  private int beginExchDate;

public  int EndExchDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return endExchDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { endExchDate = value; } }  private int endExchDate;

    [MethodImpl(MethodImplOptions.NoInlining)]
        public ExchangeDateQryRequest( IUser user ) : base ( user )
        {
            this.AssetProp = '0';
            this.TerminalType = '1';
            this.ExchangeType = FieldNames.Get( 3990 );
            DateTime i;
            i = DateTime.Now;
            i = i.AddDays( -30 );
            // The date thirty days back is formatted with a pattern taken from FieldNames and then
            // parsed back to an int. That pattern must produce digits only, or int.Parse throws a
            // FormatException.
            BeginExchDate = int.Parse( i.ToString( FieldNames.Get( 3970 ) ) );
        }
    }
}
