/*
 * Carries a ProdCode, a ProdtaNo and a SwitchProdCode, along with a char Exceedflag and an int
 * TransAmount, for a Request subtype. Every property reads and writes its private field directly,
 * with no checks.
 */
namespace Bribebex.TradeApi
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Bribebex.Debug;

    public class SecumExchangeRequest : Request
    {
        private string prodCode;
        private string prodtaNo;
        /// <summary>
        /// Nothing here stops SwitchProdCode from equalling ProdCode; the value is kept as given.
        /// </summary>
        private string switchProdCode;
        private char exceedflag;
        /// <summary>
        /// Because this is an int, TransAmount holds whole numbers only, unlike the double
        /// EntrustBalance in SecumApplyRequest; it is 0 until set.
        /// </summary>
        private int transAmount;

        public SecumExchangeRequest(IUser user) : base(user)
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

        public string SwitchProdCode
        {
            get => 
                this.switchProdCode;
            set => 
                this.switchProdCode = value;
        }

        public char Exceedflag
        {
            get => 
                this.exceedflag;
            set => 
                this.exceedflag = value;
        }

        public int TransAmount
        {
            get => 
                this.transAmount;
            set => 
                this.transAmount = value;
        }
    }
}
