/*
 * Holds the parameters for the contract query in the summary, mixing explicit backing fields for
 * the first three values with auto-properties for the rest. Both styles behave the same: a plain
 * stored value that is null or 0 until set.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 上海固定收益平台合约查询
    /// </summary>
    public class ExtfinTransinfoQyrRequest : Request
    {
        /// <summary>
        /// Takes an IUser and hands it to the Request base; no property is initialised here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ExtfinTransinfoQyrRequest(IUser user) : base(user) { }
        private string _positionStr;
        private int _requestNum;

        private string _enTprtransstatus;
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
        /// Property name and field differ only in the case of one letter; both refer to the same
        /// stored string.
        /// </summary>
        public string EnTprtransStatus
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _enTprtransstatus; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _enTprtransstatus = value; }
        }
        /// <summary>
        /// From here on the values are auto-properties with hidden storage and no NoInlining
        /// attribute, unlike the accessors above; each stays null until assigned.
        /// </summary>
        public string ExchangeType { get; set; }
        public string OppoAgency { get; set; }
        public string OppoBondInvestorId { get; set; }
        public string OppoBondInvestorType { get; set; }
        public string StockAccount { get; set; }
        public string StockCode { get; set; }
    }
}
