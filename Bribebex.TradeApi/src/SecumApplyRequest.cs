/*
 * Carries a ProdCode, a ProdtaNo, a double EntrustBalance and a char Exceedflag for a Request
 * subtype. Each value is stored as given, so a zero or negative balance passes through unchanged.
 */
namespace Bribebex.TradeApi
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Bribebex.Debug;

    public class SecumApplyRequest : Request
    {
        private string prodCode;
        private string prodtaNo;
        private double entrustBalance;

        public SecumApplyRequest(IUser user) : base(user)
        {
        }

        public string ProdCode
        {
            get => 
                this.prodCode;
            set => 
                this.prodCode = value;
        }

        public string ProdtaNo
        {
            get => 
                this.prodtaNo;
            set => 
                this.prodtaNo = value;
        }

        public double EntrustBalance
        {
            get => 
                this.entrustBalance;
            set => 
                this.entrustBalance = value;
        }
        /// <summary>
        /// This is an auto-property, while SecumExchangeRequest backs its Exceedflag with a field;
        /// both are char and default to '\0'.
        /// </summary>
        public char Exceedflag { get; set; }
    }
}
