/*
 * Holds a position string and a requested count for a query request, plus exchange and account
 * strings; the constructor only passes the IUser to the Request base.
 */
using System.Runtime.CompilerServices;
namespace Bribebex.TradeApi
{
    /// <summary>
    ///  。集中报价查询市场实时已成交记录
    /// </summary>
    public class BondTradeBtjrealtimeQryRequest : Request
    {
 

		/// <summary>
        /// 定位位置
		/// </summary>
        private string _positionStr;

		/// <summary>
        /// 请求数量
		/// </summary>
        private int _requestNum;

    /// <summary>
    /// Passes the user to the Request base and sets nothing else.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]       
        public BondTradeBtjrealtimeQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 定位位置
        /// </summary>
        public string PositionStr
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _positionStr; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _positionStr = value; }
        }

        /// <summary>
        /// 请求数量
        /// </summary>
        public int RequestNum
        {
            // Reads 0 until set; any int, negatives included, is stored unchanged.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _requestNum; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _requestNum = value; }
        }
        /// <summary>
        /// These two are auto-implemented, without the NoInlining mark the other accessors carry,
        /// so the JIT may inline them; both read null until set.
        /// </summary>
        public string ExchangeType { get; set; }
        public string StockAccount { get; set; }
    }
}
