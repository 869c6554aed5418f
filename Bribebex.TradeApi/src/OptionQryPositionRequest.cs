/*
 * Holds the filters for an option position query: option and stock accounts, exchange type, hold
 * type, option and stock codes, and a covered flag. The constructor presets only the inherited
 * AssetProp, to 'B'. HoldType and CoveredFlag stay '\0' and the strings stay null until set.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    public class OptionQryPositionRequest : Request
    {
        public  String ExchangeType { [MethodImpl(MethodImplOptions.NoInlining)] get { return exchangeType; } [MethodImpl(MethodImplOptions.NoInlining)] set { exchangeType = value; } }  private String exchangeType;

public  String OptionAccount { [MethodImpl(MethodImplOptions.NoInlining)] get { return optionAccount; } [MethodImpl(MethodImplOptions.NoInlining)] set { optionAccount = value; } }  private String optionAccount;

public  char HoldType { [MethodImpl(MethodImplOptions.NoInlining)] get { return holdType; } [MethodImpl(MethodImplOptions.NoInlining)] set { holdType = value; } }  private char holdType;

public  String OptionCode { [MethodImpl(MethodImplOptions.NoInlining)] get { return optionCode; } [MethodImpl(MethodImplOptions.NoInlining)] set { optionCode = value; } }  private String optionCode;

    [MethodImpl(MethodImplOptions.NoInlining)]
        public OptionQryPositionRequest( IUser user ) : base ( user )
        {
            this.AssetProp = 'B';
        }

        
        public string StockAccount { get; set; }
        public string StockCode { get; set; }
        /// <summary>
        /// CoveredFlag is a char, like HoldType, so its unset state is '\0' rather than null. A
        /// reader can't tell a flag that was never set from one explicitly set to '\0'.
        /// </summary>
        public char CoveredFlag { get; set; }
    }
}
