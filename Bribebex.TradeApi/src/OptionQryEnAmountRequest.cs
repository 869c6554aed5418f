/*
 * Holds the inputs of a query for the largest quantity that can be entrusted for one option:
 * market, option code, quantity, price, direction, open/close flag, covered flag, order property,
 * query type and option type. Its order fields match those of OptionEntrustRequest by name and
 * type. Its constructor sets the same three defaults, so a query filled in like a planned order
 * starts from matching values. Unlike the entrust request, it has no stock code, account or batch
 * fields. Every property is a plain get/set over a private field with no checks.
 */
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期权最大可委托数量查询请求。
    /// </summary>
    public class OptionQryEnAmountRequest : Request
    {
        #region 字段声明

        /// <summary>
        /// 交易市场
        /// </summary>
        private string _ExchangeType;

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
        /// 查询类型
        /// </summary>
        private char _EnAmountType;
        /// <summary>
        /// 期权类型。
        /// </summary>
        private char _OptionType;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OptionQryEnAmountRequest(IUser user)
            : base(user)
        {
            // Matches the AssetProp default in OptionEntrustRequest. Change both together, or a
            // default-built query and a default-built order will start from different values.
            AssetProp = 'B';
            // EntrustProp is read from the field-name table at index 1784, the same index the
            // entrust request uses, so both default to one string. The lookup runs again on every
            // construction rather than being cached in this class.
            EntrustProp = FieldNameTable.FieldNames.GetName(1784);
            // CoveredFlag defaults to a space, not '\0'. EnAmountType and OptionType get no
            // default and read as '\0' until the caller sets them.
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
        /// 查询类型
        /// </summary>
        public char EnAmountType { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _EnAmountType; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _EnAmountType = value; }
        }
        /// <summary>
        /// 期权类型。
        /// </summary>
        public char OptionType { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _OptionType; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _OptionType = value; }
        }

        #endregion
    }
}
