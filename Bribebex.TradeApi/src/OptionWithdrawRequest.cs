/*
 * Holds the fields for withdrawing an option order. The constructor passes the user to the base
 * Request and sets only the asset property, so each field declared here keeps its default until
 * the caller assigns it.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Cancels an option order, identified by EntrustNo. AssetProp is preset to 'B'.
    /// </summary>
    public class OptionWithdrawRequest : Request
    {
        /// <summary>
        /// Left null until set, because the constructor supplies no order number.
        /// </summary>
        public  String EntrustNo { [MethodImpl(MethodImplOptions.NoInlining)] get { return entrustNo; } [MethodImpl(MethodImplOptions.NoInlining)] set { entrustNo = value; } }  private String entrustNo;

public  String ExchangeType { [MethodImpl(MethodImplOptions.NoInlining)] get { return exchangeType; } [MethodImpl(MethodImplOptions.NoInlining)] set { exchangeType = value; } }  private String exchangeType;

/// <summary>
/// Defaults to '\0' when not assigned by the caller.
/// </summary>
public  char EntrustOC { [MethodImpl(MethodImplOptions.NoInlining)] get { return entrustOC; } [MethodImpl(MethodImplOptions.NoInlining)] set { entrustOC = value; } }  private char entrustOC;

    [MethodImpl(MethodImplOptions.NoInlining)]
        public OptionWithdrawRequest( IUser user ) : base ( user )
        {
            // Runs after the base constructor, so it replaces any AssetProp the base assigned.
            this.AssetProp = 'B';
        }
        /// <summary>
        /// These auto-properties start at 0 or null, so an unset count reads as zero.
        /// </summary>
        public int BatchNo { get; set; }
        public int ApprovalAmount { get; set; }
        public string ClientNo { get; set; }
        public string EntrustMethod { get; set; }
        public string StockAccount { get; set; }
        public string StockAccountSortFlag { get; set; }
        public string Reserve1 { get; set; }
    }
}
