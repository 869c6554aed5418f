/*
 * Holds an id and a one-character status for a request, with both fields only stored and returned;
 * until set, the id is null and the status is '\0'.
 */
namespace Bribebex.TradeApi {

    public class StratetgyFavoriteRequest : Request {

        private string markStrategyId;

        private char status;

        public StratetgyFavoriteRequest(IUser user) : base(user) {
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
