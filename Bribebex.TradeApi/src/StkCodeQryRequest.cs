/*
 * Gathers the inputs of a code query as plain properties with no logic: a caller creates it with a
 * user, which goes to the base Request, then sets the fields it needs.
 */
namespace Bribebex.TradeApi {

    public class StkCodeQryRequest : Request {

        private char queryType;

        private string positionStr;

        private int requestNum;

        private string stockCode;

        private string exchangeType;

        private string stockType;

        public StkCodeQryRequest(IUser user) : base(user) {
        }

        /// <summary>
        /// QueryType is a char, so an unset instance holds '\0' rather than null, and a caller that
        /// means a real type must set it explicitly.
        /// </summary>
        public char QueryType {
            get {
                return this.queryType;
            }
            set {
                this.queryType = value;
            }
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
        /// RequestNum is stored as given, with no range check, and is 0 until set.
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

        public string StockType {
            get {
                return this.stockType;
            }
            set {
                this.stockType = value;
            }
        }
    }
}
