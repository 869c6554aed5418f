/*
 * Holds the filters for an investor-information query: an agency number, an investor id, a
 * position string and an int count. Every value sits in a private field behind a plain get/set
 * property, and the IUser given at construction goes to the Request base.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Same shape as the agency query class alongside it, with BondInvestorId added and no trader
    /// fields; the two classes share no state, and each instance keeps its own values.
    /// </summary>
    public class ExtuserBondInvestorInfoQryRequest : Request
    {
        /// <summary>
        /// 机构编码
        /// </summary> 
        private string _agencyNo;
        /// <summary>
        /// 合格投资人编码
        /// </summary>
        private string _bondInvestorId;
        /// <summary>
        /// PositionStr and RequestNum have no summary: a string defaulting to null and an int
        /// defaulting to 0, both stored as given.
        /// </summary>
        private string _positionStr;
        private int _requestNum;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ExtuserBondInvestorInfoQryRequest(IUser user) : base(user) { }

        public string AgencyNo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _agencyNo; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _agencyNo = value; }
        }

        /// <summary>
        /// Both identifiers are independent strings; setting BondInvestorId neither requires nor
        /// changes AgencyNo.
        /// </summary>
        public string BondInvestorId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _bondInvestorId; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _bondInvestorId = value; }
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
    }
}
