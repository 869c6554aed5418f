/*
 * Carries the fields of an order (entrust) request. These cover the account, exchange and stock
 * identity, the amount, the price both as a double and as a string, direction and type flags,
 * batch and quote data, meeting and voting fields, and several reference strings. The constructor
 * is the only place with logic: it seeds EntrustProp from the shared FieldNameTable string table
 * and sets RegisteSureFlag to '1', and callers then overwrite whatever they need. Most properties
 * are hand-written accessors over private fields. The last five are auto-properties with
 * compiler-generated storage.
 */
namespace Bribebex.TradeApi
{
    public class EntrustRequest : Request
    {
        /// <summary>
        /// Hands the user to the Request base, whose constructor finishes before the two defaults
        /// below are written.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EntrustRequest(IUser user)
            : base(user)
        {
            // Takes a default string from the shared FieldNameTable by index rather than holding a
            // literal, and repeats the lookup for every new request. The value goes through the
            // setter, so a caller's later assignment simply replaces it.
            this.EntrustProp = FieldNameTable.FieldNames.GetString(0x6f8);
            // Starts the flag at '1'; without this line it would hold the char default '\0'.
            this.RegisteSureFlag = '1';
        }

        /// <summary>
        /// Every string property here starts as null until assigned, because the constructor seeds
        /// only EntrustProp.
        /// </summary>
        public string StockAccount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.stockAccount;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.stockAccount = value;
            }
        }

        public string ExchangeType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.exchangeType;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.exchangeType = value;
            }
        }

        public string StockCode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.stockCode;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.stockCode = value;
            }
        }

        public string StockName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.stockName;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.stockName = value;
            }
        }

        /// <summary>
        /// Amount is an int, so it holds at most 2,147,483,647. A zero or negative value is stored
        /// as given.
        /// </summary>
        public int EntrustAmount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.entrustAmount;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.entrustAmount = value;
            }
        }

        /// <summary>
        /// EntrustPrice and EntrustPriceStr use separate fields and are not kept in step. Setting
        /// 9.5 here leaves EntrustPriceStr unchanged, so a caller who reads both must fill both.
        /// </summary>
        public double EntrustPrice
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.entrustPrice;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.entrustPrice = value;
            }
        }

        public string EntrustPriceStr
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.entrustPriceStr;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.entrustPriceStr = value;
            }
        }

        /// <summary>
        /// Reads and writes the entrustBs field, which is separate from the EntrustBS auto-property
        /// declared at the end. Assigning '1' to one leaves the other at '\0'.
        /// </summary>
        public char EntrustBs
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.entrustBs;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.entrustBs = value;
            }
        }

        /// <summary>
        /// Holds the value seeded by the constructor until a caller replaces it. Assigning null is
        /// allowed and is stored as given.
        /// </summary>
        public string EntrustProp
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.entrustProp;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.entrustProp = value;
            }
        }

        /// <summary>
        /// BatchNo, MaxPriceLevels and CreatTime are ints that read 0 when never set, so a consumer
        /// cannot tell an explicit 0 from an unset value.
        /// </summary>
        public int BatchNo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.batchNo;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.batchNo = value;
            }
        }

        public int MaxPriceLevels
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.maxPriceLevels;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.maxPriceLevels = value;
            }
        }

        public string QuoteNo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.quoteNo;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.quoteNo = value;
            }
        }

        public int CreatTime
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.creatTime;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.creatTime = value;
            }
        }

        /// <summary>
        /// The only char property given a non-default starting value. EntrustBs, VoteType,
        /// EntrustBS and EntrustType all read '\0' until assigned.
        /// </summary>
        public char RegisteSureFlag
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.registeSureFlag;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.registeSureFlag = value;
            }
        }

        public string MeetingSeq
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.meetingSeq;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.meetingSeq = value;
            }
        }

        /// <summary>
        /// EntrustReference and RiskSignNo are passed through as given, with no length or format
        /// check.
        /// </summary>
        public string EntrustReference
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.entrustReference;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.entrustReference = value;
            }
        }

        public string RiskSignNo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.riskSignNo;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.riskSignNo = value;
            }
        }

        public char VoteType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.voteType;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.voteType = value;
            }
        }

        /// <summary>
        /// Backing fields for the hand-written properties above. Each is touched only by its own
        /// property's accessors, so every write passes through a NoInlining setter.
        /// </summary>
        private string stockAccount;

        private string exchangeType;

        private string stockCode;

        private string stockName;

        private int entrustAmount;

        private double entrustPrice;

        private string entrustPriceStr;

        private char entrustBs;

        private string entrustProp;

        private int batchNo;

        private int maxPriceLevels;

        private string quoteNo;

        private int creatTime;

        private char registeSureFlag;

        private string meetingSeq;

        private string entrustReference;

        private string riskSignNo;

        private char voteType;
        /// <summary>
        /// From here on the properties are auto-properties with compiler-generated backing fields.
        /// They lack the NoInlining attribute that marks the accessors above, so the JIT may inline
        /// them.
        /// </summary>
        public string AlgothrimKind { get; set; }
        public char EntrustBS { get; set; }
        public string EntrustNo { get; set; }
        public char EntrustType { get; set; }
        public string SeatNo { get; set; }
    }
}
