/*
 * Stores the parameters of a query request as independent get/set properties. The constructor only
 * passes the user to the base Request, so every field starts out null or 0.
 */
namespace Bribebex.TradeApi {

    public class SecuVoteResultRequest : Request {

        private string stockCode;

        private string meetingSeq;

        private string exchangeType;

        private int requestNum;

        private string positionStr;

        public SecuVoteResultRequest(IUser user) : base(user) {
        }

        public string StockCode {
            get {
                return this.stockCode;
            }
            set {
                this.stockCode = value;
            }
        }

        public string MeetingSeq {
            get {
                return this.meetingSeq;
            }
            set {
                this.meetingSeq = value;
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

        /// <summary>
        /// No check is made on RequestNum, so zero or negative values pass through unchanged to
        /// whatever consumes the request; PositionStr likewise starts null.
        /// </summary>
        public int RequestNum {
            get {
                return this.requestNum;
            }
            set {
                this.requestNum = value;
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
    }
}
