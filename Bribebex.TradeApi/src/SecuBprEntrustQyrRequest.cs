/*
 * Holds the inputs of a query request as plain properties; the user goes to the base Request at
 * construction, and every other value is only stored and returned without validation.
 */
namespace Bribebex.TradeApi {

    public class SecuBprEntrustQyrRequest : Request {

        private string positionStr;

        private int requestNum;

        private string stockCode;

        private string exchangeType;

        private int actionIn;

        public SecuBprEntrustQyrRequest(IUser user) : base(user) {
        }

        public string PositionStr {
            get {
                return this.positionStr;
            }
            set {
                this.positionStr = value;
            }
        }

        /// <summary>
        /// RequestNum and ActionIn both default to 0 because no constructor sets them, and any
        /// range rule for them is left to the code that reads the request.
        /// </summary>
        public int RequestNum {
            get {
                return this.requestNum;
            }
            set {
                this.requestNum = value;
            }
        }

        public string StockCode {
            get {
                return this.stockCode;
            }
            set {
                this.stockCode = value;
            }
        }

        public string ExchangeType {
            get {
                return this.exchangeType;
            }
            set {
                this.exchangeType = value;
            }
        }

        public int ActionIn {
            get {
                return this.actionIn;
            }
            set {
                this.actionIn = value;
            }
        }
    }
}
