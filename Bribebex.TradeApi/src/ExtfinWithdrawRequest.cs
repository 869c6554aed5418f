/*
 * Holds what a withdrawal request needs to identify one earlier order, all as strings in private
 * fields behind plain get/set properties with no validation. The IUser passed at construction goes
 * to the Request base, and nothing else is set there.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 上海固定收益平台撤单
    /// </summary>
    public class ExtfinWithdrawRequest : Request
    {
        /// <summary>
        /// 合同编号
        /// </summary>
        private string _entrustNo;
        /// <summary>
        /// 交易所类型
        /// </summary>
        private string _exchangeType;
        /// <summary>
        /// 股东账户
        /// </summary>
        private string _stockAccount;
        /// <summary>
        /// No overload takes the identifying values, so callers set EntrustNo and the other two
        /// properties after construction; until then they are null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ExtfinWithdrawRequest(IUser user) : base(user) { }

        /// <summary>
        /// Stored as text and returned unchanged, so leading zeros or spaces in the number are kept
        /// exactly as given.
        /// </summary>
        public string EntrustNo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _entrustNo; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _entrustNo = value; }
        }

        public string ExchangeType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _exchangeType; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _exchangeType = value; }
        }

        public string StockAccount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _stockAccount; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _stockAccount = value; }
        }
    }
}
