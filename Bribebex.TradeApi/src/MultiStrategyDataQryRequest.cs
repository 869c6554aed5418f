/*
 * Holds the settings for one strategy data query. The constructor only passes the user to the base
 * Request, and nothing here checks or links the fields.
 */
namespace Bribebex.TradeApi
{
    using Newtonsoft.Json;
    using Bribebex.Debug;

    public class MultiStrategyDataQryRequest : Request
    {
        /// <summary>
        /// Selects which strategy data to read. An unset value stays '\0'.
        /// </summary>
        private char multiStrategyDataType;

        public MultiStrategyDataQryRequest(IUser user) : base(user)
        {
        }

        public char MultiStrategyDataType
        {
            get => 
                this.multiStrategyDataType;
            set => 
                this.multiStrategyDataType = value;
        }
        /// <summary>
        /// These auto-properties default to null, unlike the char field above, which defaults to
        /// '\0'. AnalysisDate is a plain string with no date format check.
        /// </summary>
        public string AnalysisDate { get; set; }
        public string CashWarnFlag { get; set; }
        public string DataProp { get; set; }
        public string ScaleWarnFlag { get; set; }
        public string StrategyAccount { get; set; }
    }
}
