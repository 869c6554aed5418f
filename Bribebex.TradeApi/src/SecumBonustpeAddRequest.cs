/*
 * Carries the inputs for setting how one product's dividends are handled: ProdCode and ProdtaNo
 * name the product and its registrar account, and DividendWay holds the choice.
 */
namespace Bribebex.TradeApi
{
    using Newtonsoft.Json;
    using Bribebex.Debug;

    public class SecumBonustpeAddRequest : Request
    {
        /// <summary>
        /// Both strings default to null and are stored as given, with no check that the code
        /// belongs to the registrar account.
        /// </summary>
        private string prodCode;
        private string prodtaNo;
        /// <summary>
        /// Char choice of dividend handling; an unset field is sent as '\0'.
        /// </summary>
        private char dividendWay;

        public SecumBonustpeAddRequest(IUser user) : base(user)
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

        public char DividendWay
        {
            get => 
                this.dividendWay;
            set => 
                this.dividendWay = value;
        }
    }
}
