/*
 * Holds the input fields of an ETF cash subscription request as plain get/set properties over
 * private fields, built on the Request base that receives the user. Nothing here sends, checks or
 * converts data. A caller constructs it with a user, fills the properties in any order, and hands
 * the object on. Any field never set keeps its C# default.
 */
namespace Bribebex.TradeApi
{
    public class ETFCashSubcribeRequest : Request
    {
        /// <summary>
        /// Only passes the user to the Request base. Unlike EntrustRequest it sets no defaults, so
        /// EntrustProp stays null and EntrustBs stays '\0' until assigned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ETFCashSubcribeRequest(IUser user)
            : base(user)
        {
        }

        public string ExchangeType
        {
            // NoInlining stops the JIT from inlining this accessor, so each read and write of
            // these properties stays a real method call.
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
        /// Price is a double, so a value such as 1.234 may not be held exactly. The setter stores
        /// whatever it is given, with no rounding or range check.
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
        /// A char property, so it reads '\0' when never set.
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
        /// Backing fields, read and written only through the properties above.
        /// </summary>
        private string exchangeType;

        private string stockCode;

        private int entrustAmount;

        private double entrustPrice;

        private char entrustBs;

        private string entrustProp;
    }
}
