/*
 * Holds a ProdtaNo string and a one-character SecumOpenMode for a Request subtype. The constructor
 * only forwards the user, so both stay at their defaults (null and '\0') until a caller sets them.
 */
namespace Bribebex.TradeApi
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Bribebex.Debug;

    public class SecumAcctOpenRequest : Request
    {
        private string prodtaNo;
        private char secumOpenMode;

        public SecumAcctOpenRequest(IUser user) : base(user)
        {
        }

        public string ProdtaNo
        {
            get => 
                this.prodtaNo;
            set => 
                this.prodtaNo = value;
        }

        public char SecumOpenMode
        {
            get => 
                this.secumOpenMode;
            set => 
                this.secumOpenMode = value;
        }
    }
}
