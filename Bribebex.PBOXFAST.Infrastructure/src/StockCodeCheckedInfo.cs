/*
 * Holds check results for a stock code: the name, market, available balance and available amount
 * as public fields, plus single-char flags for enablement, video, the Elig* checks and business
 * risk level.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class StockCodeCheckedInfo : BindableBase
    {
        /// <summary>
        /// These four members are public fields, not properties, so WPF bindings cannot target
        /// them.
        /// </summary>
        public string StockName;

        public string ExchangeType;

        public double EnableBalance;

        public int EnableAmount;

        public char EnableFlag { get; set; }

        public char NeedVideoFlag { get; set; }

        public char EligRiskFlag { get; set; }

        public char EligInvestkindFlag { get; set; }

        public char EligTermFlag { get; set; }

        public char EligDeficitrateFlag { get; set; }

        public char BusiRiskLevel { get; set; }

     }
}
