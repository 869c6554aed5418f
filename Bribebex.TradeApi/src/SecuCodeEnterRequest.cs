
/*
 * Gathers the inputs for entering a security code as a Request tied to one user. Seven properties,
 * each over its own private field with NoInlining accessors, hold the exchange type, account,
 * code, order property, side, order type and cash-group property. The constructor sets none of
 * them, so strings start null and chars '\0'. The setters store values without validation or
 * cross-checks, so any combination the caller assigns is carried as is.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 证券代码录入
    /// </summary>
    public class SecuCodeEnterRequest : Request
    {
        /// <summary>
        /// NoInlining on the constructor and on every accessor keeps each one a separate call that
        /// the JIT does not inline.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SecuCodeEnterRequest(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// A string, so any exchange code, empty or null, is accepted without lookup.
        /// </summary>
        private string m_ExchangeType;
        /// <summary>
        /// 交易所类别
        /// </summary>
        public string ExchangeType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_ExchangeType;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_ExchangeType = value;
            }
        }


        /// <summary>
        /// The account and the code are independent; setting one does not validate it against the
        /// other.
        /// </summary>
        private string m_StockAccount;
        /// <summary>
        /// 股东帐号
        /// </summary>
        public string StockAccount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_StockAccount;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_StockAccount = value;
            }
        }


        private string m_StockCode;
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_StockCode;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_StockCode = value;
            }
        }


        /// <summary>
        /// EntrustProp is a string while EntrustBs and EntrustType are single chars, so
        /// multi-character codes fit only in EntrustProp.
        /// </summary>
        private string m_EntrustProp;
        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_EntrustProp;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_EntrustProp = value;
            }
        }


        /// <summary>
        /// When unset, this reads as '\0'; no default side is chosen for the caller.
        /// </summary>
        private char m_EntrustBs;
        /// <summary>
        /// 委托买卖
        /// </summary>
        public char EntrustBs
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_EntrustBs;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_EntrustBs = value;
            }
        }


        /// <summary>
        /// A char code stored as given; values outside whatever set the reader expects are not
        /// rejected here.
        /// </summary>
        private char m_EntrustType;
        /// <summary>
        /// 委托类别
        /// </summary>
        public char EntrustType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_EntrustType;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_EntrustType = value;
            }
        }

        /// <summary>
        /// Also starts at '\0'. Unlike the margin order request, this constructor presets no flag.
        /// </summary>
        private char m_CashGroupProp;
        /// <summary>
        /// 资金组属性
        /// </summary>
        public char CashGroupProp
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_CashGroupProp;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_CashGroupProp = value;
            }
        }
    }
}
