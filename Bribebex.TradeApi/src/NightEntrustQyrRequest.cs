/*
 * Carries one int QueryFlag for a Request subtype. The setter has no check, so any int is kept,
 * and the value is 0 until set.
 */
namespace Bribebex.TradeApi
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Bribebex.Debug;

    public class NightEntrustQyrRequest : Request
    {
        private int queryFlag;

        public NightEntrustQyrRequest(IUser user) : base(user)
        {
        }

        public int QueryFlag
        {
            get => 
                this.queryFlag;
            set => 
                this.queryFlag = value;
        }
    }
}
