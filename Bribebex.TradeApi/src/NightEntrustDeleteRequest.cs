/*
 * Carries one string PositionStr for a Request subtype through a plain property; it stays null
 * unless a caller sets it after construction.
 */
namespace Bribebex.TradeApi
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Bribebex.Debug;

    public class NightEntrustDeleteRequest : Request
    {
        private string positionStr;

        public NightEntrustDeleteRequest(IUser user) : base(user)
        {
        }

        public string PositionStr
        {
            get => 
                this.positionStr;
            set => 
                this.positionStr = value;
        }
    }
}
