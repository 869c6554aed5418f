/*
 * Carries one contract type's settings as a Response subtype, with plain settable properties and
 * no logic of its own.
 */
namespace Bribebex.TradeApi
{
    public class FutuQryContractTypeResponse : Response
    {
        public string ContractType { get; set; }

        public string ContractTypeName { get; set; }

        public string ExchangeType { get; set; }

        public int Multiplier { get; set; }

        public double PriceTick { get; set; }

        public string MoneyType { get; set; }

    }

}
