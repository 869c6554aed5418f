/*
 * Holds the fields of one exchange-traded fund order for the IUser given at construction, which
 * passes straight to the Request base. The constructor sets one default, and every property after
 * that is a plain read and write of its own value. Nothing checks a value on the way in or keeps
 * two fields consistent, so the request holds exactly what the caller assigned. A caller builds
 * the object, sets the properties in any order, and then hands it on.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Request for an exchange-traded fund order. Unlike EntrustRequest, EntrustProp has no default
    /// here and stays null unless the caller sets it.
    /// </summary>
    public class ETFApplyRequest : Request
    {
        /// <summary>
        /// The base(user) call runs before the body, so the flag default is written after Request's
        /// constructor finishes. The user reference is passed through unchanged, and nothing here
        /// checks it for null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ETFApplyRequest(IUser user)
            : base(user)
        {
            // Only RegisteSureFlag gets a default ('1'); every other field keeps its type default
            // until assigned.
            this.RegisteSureFlag = '1';
        }

        /// <summary>
        /// The code is stored exactly as given. A null, empty or padded string goes through
        /// unchanged, with no trimming and no change of case.
        /// </summary>
        public string StockCode
        {
            // NoInlining stops the JIT from inlining this accessor, so every read is a real method
            // call. The returned value is the same either way.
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

        /// <summary>
        /// This is a free-form string. Nothing compares it with StockCode, so a mismatched pair is
        /// accepted here.
        /// </summary>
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

        /// <summary>
        /// Whole-unit quantity with no range check on this object.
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
        /// Only a numeric price exists here; there is no text form as in EntrustRequest.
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

        /// <summary>
        /// Side code defaults to '\0' until set.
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
        /// EntrustRequest's constructor fills this from the field-name table, but this type does
        /// not. Code that moves from that type to this one has to assign the value itself.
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
        /// The setter accepts any char, including '\0'. Assigning default(char) therefore removes
        /// the '1' the constructor put in place.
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

        /// <summary>
        /// Single-char code with no default; it stays '\0' unless the caller assigns it.
        /// </summary>
        public char ETFCodeType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.etfCodeType;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.etfCodeType = value;
            }
        }

        /// <summary>
        /// Single-char code with no default; it stays '\0' unless the caller assigns it.
        /// </summary>
        public char ChannelType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.channelType;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.channelType = value;
            }
        }

        /// <summary>
        /// This is a plain string holder. A request sent without setting it carries null.
        /// </summary>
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

        /// <summary>
        /// This is stored as given, with no format check. It stays null until assigned.
        /// </summary>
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

        /// <summary>
        /// Each private field is the only storage behind its matching property. The getter reads it
        /// and the setter overwrites it, with no caching or copying of its own.
        /// </summary>
        private string stockCode;

        private string exchangeType;

        private int entrustAmount;

        private double entrustPrice;

        private char entrustBs;

        private string entrustProp;

        /// <summary>
        /// This is the only field the constructor writes. All the others start at their type
        /// defaults: null for strings, 0 for numbers and '\0' for chars.
        /// </summary>
        private char registeSureFlag;

        private char etfCodeType;

        private char channelType;

        private string quoteNo;

        private string riskSignNo;
        /// <summary>
        /// This is an auto-property, so it starts at 0 until assigned. Its accessors carry no
        /// NoInlining attribute, unlike the explicit properties above.
        /// </summary>
        public int BatchNo { get; set; }
        /// <summary>
        /// This is an auto-property that stays null until a caller sets it. Like every other field,
        /// it has no validation.
        /// </summary>
        public string SeatNo { get; set; }
    }
}
