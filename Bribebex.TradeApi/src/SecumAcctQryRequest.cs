/*
 * Holds a ProdtaNo, an int RequestNum, a PositionStr and a BusinessNo4 for a Request subtype. Each
 * value is stored exactly as set, with no validation.
 */
namespace Bribebex.TradeApi
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Bribebex.Debug;

    public class SecumAcctQryRequest : Request
    {
        private string prodtaNo;
        private int requestNum;
        private string positionStr;

        public SecumAcctQryRequest(IUser user) : base(user)
        {
        }

        public string ProdtaNo
        {
            get => 
                this.prodtaNo;
            set => 
                this.prodtaNo = value;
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
        /// Unlike the other three members, this is an auto-property with no named backing field; it
        /// is null until set.
        /// </summary>
        public string BusinessNo4 { get; set; }
    }
}
