/*
 * Carries the fields of a product eligibility reply as plain auto-properties on a Response
 * subclass: risk levels as ints, several markers as single chars, a balance as double and two date
 * fields as ints. No member validates, converts or derives anything.
 */
namespace Bribebex.TradeApi
{
    public class ExtProdEligInfoGetResponse : Response
    {
        public int CorpRiskLevel
        {
            get;
            set;
        }

        public int ProdriskLevel
        {
            get;
            set;
        }

        public string RiskMatchStr
        {
            get;
            set;
        }

        /// <summary>
        /// Unset char flags stay '\0' and unset ints stay 0, so a zero here cannot be told apart
        /// from a value that was never filled in.
        /// </summary>
        public char ProfFlag
        {
            get;
            set;
        }

        public int ProfBeginDate
        {
            get;
            set;
        }

        public int ProfEndDate
        {
            get;
            set;
        }

        public double AssetBalance
        {
            get;
            set;
        }

        public char SpsurveyFlag
        {
            get;
            set;
        }

        public char NominalHoldFlag
        {
            get;
            set;
        }

        public char ProdriskFlag
        {
            get;
            set;
        }

        public char EnableFlag
        {
            get;
            set;
        }

        public char ForceRiskMatchflag
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike the other risk levels this one is a string, so it defaults to null rather than 0.
        /// </summary>
        public string TariskLevel
        {
            get;
            set;
        }

        public int BankRiskLevel
        {
            get;
            set;
        }

    }
}
