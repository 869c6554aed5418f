/*
 * Gathers the filters for an option entrust query: account, codes, entrust number, date, client
 * and a position string. The constructor presets the asset property to 'B' and three char flags:
 * QueryKind '0', QueryType '1' and SortDirection '1'. Every string filter starts null and InitDate
 * starts at 0, so callers set only the filters they need.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    public class OptionQryEntrustRequest : Request
    {
        public  String ExchangeType { [MethodImpl(MethodImplOptions.NoInlining)] get { return exchangeType; } [MethodImpl(MethodImplOptions.NoInlining)] set { exchangeType = value; } }  private String exchangeType;

public  String OptionAccount { [MethodImpl(MethodImplOptions.NoInlining)] get { return optionAccount; } [MethodImpl(MethodImplOptions.NoInlining)] set { optionAccount = value; } }  private String optionAccount;

public  String OptionCode { [MethodImpl(MethodImplOptions.NoInlining)] get { return optionCode; } [MethodImpl(MethodImplOptions.NoInlining)] set { optionCode = value; } }  private String optionCode;

public  String StockCode { [MethodImpl(MethodImplOptions.NoInlining)] get { return stockCode; } [MethodImpl(MethodImplOptions.NoInlining)] set { stockCode = value; } }  private String stockCode;

public  char SortDirection { [MethodImpl(MethodImplOptions.NoInlining)] get { return sortDirection; } [MethodImpl(MethodImplOptions.NoInlining)] set { sortDirection = value; } }  private char sortDirection;

public  char QueryKind { [MethodImpl(MethodImplOptions.NoInlining)] get { return queryKind; } [MethodImpl(MethodImplOptions.NoInlining)] set { queryKind = value; } }  private char queryKind;

public  char QueryType { [MethodImpl(MethodImplOptions.NoInlining)] get { return queryType; } [MethodImpl(MethodImplOptions.NoInlining)] set { queryType = value; } }  private char queryType;

public  String EntrustNo { [MethodImpl(MethodImplOptions.NoInlining)] get { return entrustNo; } [MethodImpl(MethodImplOptions.NoInlining)] set { entrustNo = value; } }  private String entrustNo;

    [MethodImpl(MethodImplOptions.NoInlining)]
        public OptionQryEntrustRequest( IUser user ) : base ( user )
        {
            // AssetProp is inherited from Request. The base constructor runs before this body, so
            // this 'B' overrides any value the base assigned.
            this.AssetProp = 'B';
            QueryKind = '0';
            QueryType = '1';
            SortDirection = '1';
        }

        
        public int InitDate { get; set; }
        public string ClientNo { get; set; }
        public string LocateEntrustNo { get; set; }
        /// <summary>
        /// LocateEntrustNo and PositionStr are passed through exactly as the caller sets them; this
        /// class neither derives nor validates them.
        /// </summary>
        public string PositionStr { get; set; }
    }
}
