
/*
 * Holds the inputs for a maximum-buyable-quantity query on a security, attached to one user
 * through the Request base. The first eight properties wrap private fields with NoInlining
 * accessors. The ten after them are auto-implemented and mix strings, a double and a char. The
 * constructor assigns nothing, so every field reads as null, 0.0 or '\0' until set, and no setter
 * checks its input or relates it to another property.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 证券最大可买查询
    /// </summary>
    public class SecuMaxBuyQryRequest : Request
    {
        /// <summary>
        /// Only the user is forwarded; the query fields are left for the caller to fill.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SecuMaxBuyQryRequest(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// Any string is accepted, null included, with no lookup of known exchanges.
        /// </summary>
        private string m_ExchangeType;
        /// <summary>
        /// 交易所类型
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
        /// Stored as given; an unset account stays null.
        /// </summary>
        private string m_StockAccount;
        /// <summary>
        /// 股东号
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


        /// <summary>
        /// The code is kept verbatim; no trimming or padding happens in the setter.
        /// </summary>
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
        /// A double, so a price like 10.01 is held in binary floating point and may differ slightly
        /// from its decimal form. Negative or zero prices are stored as given.
        /// </summary>
        private double m_EntrustPrice;
        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_EntrustPrice;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_EntrustPrice = value;
            }
        }

        /// <summary>
        /// EntrustProp is text while EntrustBs and EntrustType are single chars; each is stored
        /// without checking the others.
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
        /// The side is a single char that reads '\0' until assigned.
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
        /// Starts at '\0' because the constructor assigns nothing.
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
        /// <summary>
        /// BailAmount, TradeAmount and the other string properties here are kept as text with no
        /// parsing. EnableBalance is the only double, so any numeric work on the others needs an
        /// explicit conversion by the reader.
        /// </summary>
        public string BailAmount { get; set; }
        public double EnableBalance { get; set; }
        public string EtfTransFundamt { get; set; }
        public string Ext1 { get; set; }
        public string FundOrderId { get; set; }
        /// <summary>
        /// The one char among the auto-implemented properties; it reads '\0' until set.
        /// </summary>
        public char NeedAutoQueryStktInfo { get; set; }
        public string NetDeltaOpenQty { get; set; }
        public string ShBondOrderqty { get; set; }
        public string TradeAmount { get; set; }
        public string TrdQuaUi { get; set; }
    }
}
