/*
 * Plain settable record of an order's session ids, reference, contract, direction flags, amount,
 * price and error text.
 */
namespace Bribebex.TradeApi
{
    public class CTPEntrustErrorReturn
    {
        public int FrontId { get; set; }
        public int SessionId { get; set; }
        public string OrderRef { get; set; }
        public string EntrustNo { get; set; }
        public string ContractCode { get; set; }
        public char EntrustBS { get; set; }
        public char FuturesDirection { get; set; }
        /// <summary>
        /// The amount is an int, so fractional quantities cannot be held.
        /// </summary>
        public int EntrustAmount { get; set; }
        public double EntrustPrice { get; set; }
        public string ErrorInfo { get; set; }
    }
}
