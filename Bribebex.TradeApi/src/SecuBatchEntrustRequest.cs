/*
 * Carries the fields of one batch request as plain settable values, with no checks and no logic
 * beyond storing them. A caller builds it with a user, sets the properties, and whatever consumes
 * the Request reads them back. Unset values keep the C# defaults: 0 for the two ints, null for the
 * strings and '\0' for the flag.
 */
namespace Bribebex.TradeApi {

    public class SecuBatchEntrustRequest : Request {

        private int batchNo;

        private int entrustNum;

        private string exchangeTypeStr;

        private string stockAccountStr;

        private string entrustBsStr;

        private string stockCodeStr;

        private string entrustPriceStr;

        private string entrustAmountStr;

        private string entrustPropStr;

        private char registeSureFlag;

        /// <summary>
        /// Only hands the user to the base Request constructor; every other field stays at its
        /// default until set.
        /// </summary>
        public SecuBatchEntrustRequest(IUser user) : base(user) {
        }

        public int BatchNo {
            get {
                return this.batchNo;
            }
            set {
                this.batchNo = value;
            }
        }

        /// <summary>
        /// Nothing here checks EntrustNum against the contents of the string properties, so keeping
        /// them consistent is up to the caller.
        /// </summary>
        public int EntrustNum {
            get {
                return this.entrustNum;
            }
            set {
                this.entrustNum = value;
            }
        }

        public string ExchangeTypeStr {
            get {
                return this.exchangeTypeStr;
            }
            set {
                this.exchangeTypeStr = value;
            }
        }

        public string StockAccountStr {
            get {
                return this.stockAccountStr;
            }
            set {
                this.stockAccountStr = value;
            }
        }

        public string EntrustBsStr {
            get {
                return this.entrustBsStr;
            }
            set {
                this.entrustBsStr = value;
            }
        }

        public string StockCodeStr {
            get {
                return this.stockCodeStr;
            }
            set {
                this.stockCodeStr = value;
            }
        }

        public string EntrustPriceStr {
            get {
                return this.entrustPriceStr;
            }
            set {
                this.entrustPriceStr = value;
            }
        }

        public string EntrustAmountStr {
            get {
                return this.entrustAmountStr;
            }
            set {
                this.entrustAmountStr = value;
            }
        }

        public string EntrustPropStr {
            get {
                return this.entrustPropStr;
            }
            set {
                this.entrustPropStr = value;
            }
        }

        public char RegisteSureFlag {
            get {
                return this.registeSureFlag;
            }
            set {
                this.registeSureFlag = value;
            }
        }
        /// <summary>
        /// ExchangeType is stored apart from ExchangeTypeStr, and setting one leaves the other
        /// unchanged, so each must be set on its own.
        /// </summary>
        public string ExchangeType { get; set; }
        public string MoneyType { get; set; }
        public string SysNodeId { get; set; }
    }
}
