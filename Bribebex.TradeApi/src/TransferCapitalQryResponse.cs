/*
 * Holds a fund account, exchange type, integer node ID and double rate, each in a private field
 * behind a plain property. It implements IResponse directly instead of extending Response.
 */
using Newtonsoft.Json;
using System.Linq.Expressions;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class TransferCapitalQryResponse : IResponse
    {
        #region Value
        string fundAccount;
        string exchangeType;
        int nodeID;
        double rate;
        #endregion

        #region Property
        public string FundAccount { get => fundAccount; set => fundAccount = value; }
        public string ExchangeType { get => exchangeType; set => exchangeType = value; }
        public int NodeID { get => nodeID; set => nodeID = value; }
        public double Rate { get => rate; set => rate = value; }
        #endregion
    }
}
