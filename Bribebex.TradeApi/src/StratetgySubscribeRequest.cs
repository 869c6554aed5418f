/*
 * Has the same shape as StratetgyFavoriteRequest: a string id and a char status, set freely after
 * construction, defaulting to null and '\0', with no validation.
 */
namespace Bribebex.TradeApi {

    public class StratetgySubscribeRequest : Request {

        private string markStrategyId;

        private char status;

        public StratetgySubscribeRequest(IUser user) : base(user) {
        }

        public string MarkStrategyId {
            get {
                return this.markStrategyId;
            }
            set {
                this.markStrategyId = value;
            }
        }

        public char Status {
            get {
                return this.status;
            }
            set {
                this.status = value;
            }
        }
    }
}
