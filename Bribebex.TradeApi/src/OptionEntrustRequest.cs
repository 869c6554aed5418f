/*
 * Holds everything needed to place one option order: market, underlying stock code, option code,
 * quantity, price, buy/sell direction, open/close flag, covered flag, order property, batch
 * number, option type, quote number and creation time. Each of these is a plain get/set over a
 * private field, with no checks on range or format. The constructor hands the user to the Request
 * base and then pre-fills three values, so a caller only sets what differs from those defaults. A
 * second group of auto-properties at the end carries extra order fields that get no defaults at
 * all.
 */
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期权委托申报请求。
    /// </summary>
    public class OptionEntrustRequest : Request
    {
        #region 字段声明

        /// <summary>
        /// 交易市场
        /// </summary>
        private string _ExchangeType;
        /// <summary>
        /// 股票代码
        /// </summary>
        private string _StockCode;

        /// <summary>
        /// 期权代码
        /// </summary>
        private string _OptionCode;
        /// <summary>
        /// 委托数量
        /// </summary>
        private int _EntrustAmount;

        /// <summary>
        /// 委托价格
        /// </summary>
        private double _EntrustPrice;
        /// <summary>
        /// 委托方向
        /// </summary>
        private char _EntrustBS;
        /// <summary>
        /// 委托开平
        /// </summary>
        private char _EntrustOC;
        /// <summary>
        /// 备兑标志。
        /// </summary>
        private char _CoveredFlag;

        /// <summary>
        /// 委托属性
        /// </summary>
        private string _EntrustProp;

        /// <summary>
        /// 申报批号
        /// </summary>
        private int _BatchNo;
        /// <summary>
        /// 期权类型。
        /// </summary>
        private char _OptionType;

        /// <summary>
        /// 询价编号
        /// </summary>
        private string _QuoteNo;

        /// <summary>
        /// 创建时间
        /// </summary>
        private int _CreateTime;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OptionEntrustRequest(IUser user)
            : base(user)
        {
            // Sets the AssetProp inherited from Request to 'B' on every new order request. A
            // caller can still overwrite it after construction, since nothing here locks it.
            AssetProp = 'B';
            // The default EntrustProp is read from the shared field-name table at index 1784
            // rather than written as a literal. OptionQryEnAmountRequest does the same lookup, so
            // both start from one string only while both keep this index.
            EntrustProp = FieldNameTable.FieldNames.GetName(1784);
            // Gives CoveredFlag a space instead of leaving the char default '\0'. A caller that
            // needs another flag value must assign it after construction.
            CoveredFlag = ' ';
        }
        #endregion

        #region  属性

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
        /// 期权代码
        /// </summary>
        public string OptionCode { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _OptionCode; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _OptionCode = value; }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _EntrustAmount; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _EntrustAmount = value; }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _EntrustPrice; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _EntrustPrice = value; }
        }
        /// <summary>
        /// 委托方向
        /// </summary>
        public char EntrustBS { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _EntrustBS; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _EntrustBS = value; }
        }
        /// <summary>
        /// 委托开平
        /// </summary>
        public char EntrustOC { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _EntrustOC; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _EntrustOC = value; }
        }
        /// <summary>
        /// 备兑标志。
        /// </summary>
        public char CoveredFlag { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _CoveredFlag; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _CoveredFlag = value; }
        }
        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _EntrustProp; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _EntrustProp = value; }
        }
        /// <summary>
        /// 申报批号
        /// </summary>
        public int BatchNo { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _BatchNo; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _BatchNo = value; }
        }
        /// <summary>
        /// 期权类型。
        /// </summary>
        public char OptionType { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _OptionType; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _OptionType = value; }
        }
        /// <summary>
        /// 询价编号
        /// </summary>
        public string QuoteNo { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _QuoteNo; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _QuoteNo = value; }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public int CreateTime { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _CreateTime; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _CreateTime = value; }
        }

        #endregion
        /// <summary>
        /// Unlike the properties above, these are auto-properties with no NoInlining attribute and
        /// no constructor default. Ints start at 0, strings at null and chars at '\0', so a caller
        /// must fill in any of these the receiving side requires.
        /// </summary>
        public int InitDate { get; set; }
        public string EntrustMethod { get; set; }
        public char CompanyFlag { get; set; }
        public string SubsidiarBurseFlag { get; set; }
        public string EntrustNo { get; set; }
        public char EntrustTransfer { get; set; }
        public string StockAccount { get; set; }
        public string StockAccountSortFlag { get; set; }
        /// <summary>
        /// RealType, BatchFlag, CompanyFlag and EntrustTransfer are chars, so an unset one reads as
        /// '\0' rather than null. Code that tests whether one was set must compare against '\0'.
        /// </summary>
        public char RealType { get; set; }
        public string TestifyNo { get; set; }
        public int Closetype { get; set; }
        public string Direction { get; set; }
        public string OptPriceType { get; set; }
        public string OpenTips { get; set; }
        public char BatchFlag { get; set; }
        public string StockHolderId { get; set; }
        public string Reserve1 { get; set; }
    }
}
