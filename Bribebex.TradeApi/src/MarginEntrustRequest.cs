
/*
 * Collects the fields of a margin-financing order as mutable state for a Request built around one
 * user. The constructor presets RegisteSureFlag to '1'; every other field starts at its type's
 * default, so strings are null, numbers 0 and chars '\0' until set. Most properties are thin
 * wrappers over private fields with NoInlining accessors, while the last three are
 * auto-implemented. The price and the contract identifier each have two properties stored
 * separately. The class derives neither from the other, so the caller decides which to fill.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资委托
    /// </summary>
    public class MarginEntrustRequest : Request
    {
        /// <summary>
        /// NoInlining keeps this constructor, and every accessor in this class, a separate call
        /// that the JIT does not inline.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MarginEntrustRequest(IUser user)
            : base(user)
        {
            // This is the only non-default starting value in the class. No constructor parameter
            // carries it, so a caller who wants another flag must overwrite it after construction.
            RegisteSureFlag = '1';
        }

        /// <summary>
        /// ExchangeType is a string, so any exchange code is accepted as given, and null means it
        /// is unset.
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
        /// Stored as given with no format check; an unset account stays null.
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


        /// <summary>
        /// StockCode and StockName are independent: setting the code does not look up or change the
        /// name.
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


        private string m_StockName;
        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_StockName;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_StockName = value;
            }
        }

        /// <summary>
        /// The quantity is an int, so the order size is capped at int.MaxValue (2,147,483,647).
        /// Zero and negative values pass through untouched.
        /// </summary>
        private int m_EntrustAmount;
        /// <summary>
        /// 委托量
        /// </summary>
        public int EntrustAmount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_EntrustAmount;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_EntrustAmount = value;
            }
        }


        /// <summary>
        /// A double, so a price such as 10.1 is held in binary floating point and may not be exact.
        /// When the price must travel as text, EntrustPriceStr is a separate field that this class
        /// never fills from this one.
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
        /// Independent of EntrustPrice: setting one leaves the other unchanged, so a caller that
        /// sets both must keep them consistent.
        /// </summary>
        private string m_EntrustPriceStr;
        /// <summary>
        ///委托价格 市价时字符流使用
        /// </summary>
        public string EntrustPriceStr
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_EntrustPriceStr;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_EntrustPriceStr = value;
            }
        }


        /// <summary>
        /// A single char code; it keeps the default '\0' if the caller never assigns it.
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
        /// EntrustProp is a string while EntrustType is a char. Both are copied in as given, with
        /// no check that they fit together.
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
        /// BatchNo is an int that defaults to 0 and is stored without range checks.
        /// </summary>
        private int m_BatchNo;
        /// <summary>
        /// 批号
        /// </summary>
        public int BatchNo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_BatchNo;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_BatchNo = value;
            }
        }


        /// <summary>
        /// Held as a string and stored separately from CompactIdStr. Nothing in this class copies
        /// one into the other or picks between them, so that choice belongs to the code that reads
        /// the request.
        /// </summary>
        private string m_CompactId;
        /// <summary>
        /// 合同号数值类型,在委托成功的回报中返回,当撤单的时候要使用
        /// </summary>
        public string CompactId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_CompactId;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_CompactId = value;
            }
        }

        /// <summary>
        /// Any string, including an empty one, is kept as is; an empty string and null remain
        /// distinct values here.
        /// </summary>
        private string m_CompactIdStr;
        /// <summary>
        /// 合同号字符类型 优先使用
        /// </summary>
        public string CompactIdStr
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_CompactIdStr;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_CompactIdStr = value;
            }
        }



        /// <summary>
        /// Backs the flag the constructor presets, so reads before any assignment return '1', not
        /// '\0'.
        /// </summary>
        private char m_RegisteSureFlag;
        /// <summary>
        /// 预约确认标识
        /// </summary>
        public char RegisteSureFlag
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_RegisteSureFlag;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_RegisteSureFlag = value;
            }
        }



        /// <summary>
        /// CashGroupProp starts at '\0' because the constructor leaves it alone, unlike
        /// RegisteSureFlag.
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
        /// QuoteNo is free text, with null as its unset value.
        /// </summary>
        private string m_QuoteNo;
        /// <summary>
        /// 报价编号
        /// </summary>
        public string QuoteNo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_QuoteNo;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_QuoteNo = value;
            }
        }


        /// <summary>
        /// CreateTime and CompactDate are plain ints with 0 as the unset value; no date or time
        /// format is enforced when they are set.
        /// </summary>
        private int m_CreateTime;
        /// <summary>
        /// 建立时间
        /// </summary>
        public int CreateTime
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_CreateTime;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_CreateTime = value;
            }
        }


        private int m_CompactDate;
        /// <summary>
        /// 合同日期
        /// </summary>
        public int CompactDate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_CompactDate;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_CompactDate = value;
            }
        }

        /// <summary>
        /// MeetingSeq and RiskSignNo are strings passed through unchanged, and both are null until
        /// set.
        /// </summary>
        private string m_MeetingSeq;
        /// <summary>
        /// 会议流水
        /// </summary>
        public string MeetingSeq
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_MeetingSeq;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_MeetingSeq = value;
            }
        }

        /// <summary>
        /// Kept verbatim, including any leading or trailing spaces, since the setter does no
        /// trimming.
        /// </summary>
        private string m_RiskSignNo;
        /// <summary>
        ///  风险签署批次号
        /// </summary>
        public string RiskSignNo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_RiskSignNo;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_RiskSignNo = value;
            }
        }
        /// <summary>
        /// These three are auto-implemented, so their storage is implicit and their accessors carry
        /// no NoInlining attribute. They start as '\0', null and null respectively.
        /// </summary>
        public char EntrustBS { get; set; }
        public string PositionStr { get; set; }
        public string SeatNo { get; set; }
    }
}
