/*
 * Collects the fields of an option asset request. The constructor fills only MoneyType, taking it
 * from the FieldNames table. Every other member, including the contract, report and
 * related-position fields, starts at null or 0.
 */
using Newtonsoft.Json;
using System;
using FieldNameTable;
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    public class OptionQryAssetRequest : Request
    {
        public  String MoneyType { [MethodImpl(MethodImplOptions.NoInlining)] get { return moneyType; } [MethodImpl(MethodImplOptions.NoInlining)] set { moneyType = value; } }  private String moneyType;

    [MethodImpl(MethodImplOptions.NoInlining)]
        public OptionQryAssetRequest( IUser user ) : base ( user )
        {
            // MoneyType is the one preset value here. A caller that leaves it alone gets the table
            // entry rather than null, and assigning it afterwards replaces it.
            this.MoneyType = FieldNames.Get( 1784 );
        }

        
        public string Reserve { get; set; }
        public string OptionAccount { get; set; }
        public string Market { get; set; }
        public string UnderlyingSecuId { get; set; }
        public string ContractId { get; set; }
        public int ReportNo { get; set; }
        public int EntrustAmount { get; set; }
        public int BusinessFlag { get; set; }
        public string RelatedNo { get; set; }
        public string RelatedRowid { get; set; }
        public string RelatedPosition { get; set; }
    }
}
