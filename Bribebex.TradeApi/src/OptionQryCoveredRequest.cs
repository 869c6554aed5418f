using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期权锁定解锁查询请求。
    /// </summary>
    public class OptionQryCoveredRequest : Request
    {
        #region 字段声明

        /// <summary>
        /// 期权账户
        /// </summary>
        private string _OptionAccount;

        /// <summary>
        /// 交易市场
        /// </summary>
        private string _ExchangeType;
        /// <summary>
        /// 股票代码
        /// </summary>
        private string _StockCode;
        /// <summary>
        /// 锁定方向。
        /// </summary>
        private char _LockDirection;
        /// <summary>
        /// 资金账号
        /// </summary>
        private string _FundAccountOpt;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OptionQryCoveredRequest(IUser user)
            : base(user)
        {
        }
        #endregion

        #region  属性
        /// <summary>
        /// 期权账户
        /// </summary>
        public string OptionAccount { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _OptionAccount; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _OptionAccount = value; }
        }


        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _ExchangeType; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _ExchangeType = value; }
        }
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _StockCode; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _StockCode = value; }
        }
        /// <summary>
        /// 锁定方向。
        /// </summary>
        public char LockDirection { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _LockDirection; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _LockDirection = value; }
        }

        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccountOpt { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _FundAccountOpt; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _FundAccountOpt = value; }
        }
        #endregion
    }
}
