/*
 * Holds the filters for an agency lookup: an agency number, a position string, a count, a
 * default-trader flag and a trader id. The first three are private fields behind plain get/set
 * properties, the last two auto-properties, and the user given at construction goes to the Request
 * base.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// No summary of its own; every value below starts as null, 0 or '\0' until set.
    /// </summary>
    public class ExtuserAgencyQryRequest : Request
    {
        /// <summary>
        /// 机构编码
        /// </summary>
        private string _agencyNo;
        private string _positionStr;
        private int _requestNum;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ExtuserAgencyQryRequest(IUser user) : base(user) { }

        public string AgencyNo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _agencyNo; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _agencyNo = value; }
        }

        public string PositionStr
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _positionStr; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _positionStr = value; }
        }

        public int RequestNum
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _requestNum; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _requestNum = value; }
        }
        /// <summary>
        /// The char flag defaults to '\0' and accepts any character; TraderId is null until set.
        /// Neither is tied to AgencyNo by any code here.
        /// </summary>
        public char DefaultTraderFlag { get; set; }
        public string TraderId { get; set; }
    }
}
