/*
 * Holds the fields of an ETF code query: a stock code, a position string and a request count. The
 * constructor only passes the user to the Request base, so StockCode3 and PositionStr start null
 * and RequestNum starts at 0 until a caller sets them. No accessor checks or changes a value.
 */
namespace Bribebex.TradeApi
{
    public class ETFCodeQryRequest : Request
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ETFCodeQryRequest(IUser user)
            : base(user)
        {
        }

        public string StockCode3
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.stockCode3;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.stockCode3 = value;
            }
        }

        public string PositionStr
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.positionStr;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.positionStr = value;
            }
        }

        /// <summary>
        /// Stored as given, so a zero or negative count is not rejected here.
        /// </summary>
        public int RequestNum
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.requestNum;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.requestNum = value;
            }
        }

        /// <summary>
        /// Backing fields, reached only through the NoInlining accessors above.
        /// </summary>
        private string stockCode3;

        private string positionStr;

        private int requestNum;
    }
}
