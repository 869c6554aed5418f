/*
 * Holds the fields of an ETF component query: stock code, exchange type, a position string and a
 * request count, each a plain property over a private field. It has PositionStr and RequestNum in
 * common with ETFCodeQryRequest, but names its code StockCode and adds ExchangeType. The two types
 * share no code beyond the Request base. The constructor only forwards the user, so every field
 * keeps its C# default until set.
 */
namespace Bribebex.TradeApi
{
    public class ETFComponentQryRequest : Request
    {
        /// <summary>
        /// Sets no defaults, unlike EntrustRequest, so ExchangeType is null rather than a preset
        /// value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ETFComponentQryRequest(IUser user)
            : base(user)
        {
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
        /// Stored as given. The int default of 0 cannot be told apart from an explicit 0.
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
        /// Each field is written only by its property's setter, which stores the value without
        /// checking it.
        /// </summary>
        private string stockCode;

        private string positionStr;

        private int requestNum;

        private string exchangeType;
    }
}
