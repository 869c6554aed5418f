/*
 * Carries one contract's details as a Response subtype; it holds plain settable properties and
 * runs no logic.
 */
namespace Bribebex.TradeApi
{
    public class FutuQryContractCodeResponse : Response
    {
        public string ContractCode { get; set; }

        public string ContractCodeName { get; set; }

        public string ExchangeType { get; set; }

        public string ContractType { get; set; }

        /// <summary>
        /// Char properties that are never set stay '\0', and numeric ones stay zero.
        /// </summary>
        public char ProductClass { get; set; }

        public int DeliverYear { get; set; }

        public int DeliverMonth { get; set; }

        public int Multiplier { get; set; }

        public double PriceTick { get; set; }

        /// <summary>
        /// Dates stay strings here, so nothing parses or checks them.
        /// </summary>
        public string OpenDate { get; set; }

        public string ExpireDate { get; set; }

        public char OptionsType { get; set; }

        public double StrikePrice { get; set; }

        public string UnderlyingContractCode { get; set; }

        public double LongMarginRatio { get; set; }

        public double ShortMarginRatio { get; set; }

    }

}
