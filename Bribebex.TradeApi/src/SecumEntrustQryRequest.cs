/*
 * Holds an int RequestNum, a PositionStr and BeginDate and EndDate strings for a Request subtype,
 * each read and written without checks.
 */
namespace Bribebex.TradeApi
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Bribebex.Debug;

    public class SecumEntrustQryRequest : Request
    {
        private int requestNum;
        private string positionStr;

        public SecumEntrustQryRequest(IUser user) : base(user)
        {
        }

        public int RequestNum
        {
            get => 
                this.requestNum;
            set => 
                this.requestNum = value;
        }

        public string PositionStr
        {
            get => 
                this.positionStr;
            set => 
                this.positionStr = value;
        }
        /// <summary>
        /// The dates are plain strings, so this class checks neither their format nor that
        /// BeginDate comes before EndDate.
        /// </summary>
        public string BeginDate { get; set; }
        public string EndDate { get; set; }
    }
}
