/*
 * Pairs a one-character MultiStrategyDataType with a string of MultiStrategyData for a Request
 * subtype. Both values are stored as given, so nothing here checks that the data fits the chosen
 * type.
 */
namespace Bribebex.TradeApi
{
    using Newtonsoft.Json;
    using Bribebex.Debug;

    public class MultiStrategyDataSetRequest : Request
    {
        /// <summary>
        /// Stays '\0' if the setter is never called.
        /// </summary>
        private char multiStrategyDataType;
        private string multiStrategyData;

        public MultiStrategyDataSetRequest(IUser user) : base(user)
        {
        }

        public char MultiStrategyDataType
        {
            get => 
                this.multiStrategyDataType;
            set => 
                this.multiStrategyDataType = value;
        }

        public string MultiStrategyData
        {
            get => 
                this.multiStrategyData;
            set => 
                this.multiStrategyData = value;
        }
    }
}
