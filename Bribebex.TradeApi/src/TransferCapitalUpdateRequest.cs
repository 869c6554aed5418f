/*
 * Carries two int node ids and two double rates as plain settable values for an update request,
 * with the user handed to the base Request.
 */
namespace Bribebex.TradeApi {

    public class TransferCapitalUpdateRequest : Request {

        private int nodeID1;

        private int nodeID2;

        private double rate1;

        private double rate2;

        public TransferCapitalUpdateRequest(IUser user) : base(user) {
        }

        public int NodeID1 {
            get {
                return this.nodeID1;
            }
            set {
                this.nodeID1 = value;
            }
        }

        public int NodeID2 {
            get {
                return this.nodeID2;
            }
            set {
                this.nodeID2 = value;
            }
        }

        /// <summary>
        /// Rates are stored as double with no range check, so any value, including NaN or a
        /// negative number, is kept as given; both default to 0.
        /// </summary>
        public double Rate1 {
            get {
                return this.rate1;
            }
            set {
                this.rate1 = value;
            }
        }

        public double Rate2 {
            get {
                return this.rate2;
            }
            set {
                this.rate2 = value;
            }
        }
    }
}
