/*
 * Describes one security that can be borrowed for short selling: its exchange, code, type and
 * name, the margin ratio, the quantity that can be borrowed, and the pool counts and contract
 * dates behind it. Each property stores its value through the inherited GetValue and SetValue,
 * passing an expression that names the property itself. Every setter is public, so values are
 * filled from outside after construction, and no property derives from another.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 可融券
    /// </summary>
    public class MarginEnSloSecuResponse : BindableBase, IResponse
    {
        #region 只读数据

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 证券类型
        /// </summary>
        public string StockType
        {
            get { return GetValue(() => StockType); }
            set { SetValue(() => StockType, value); }
        }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 证券状态
        /// </summary>
        public char SloStatus
        {
            // A single-character status code whose values are not interpreted anywhere in this
            // class.
            get { return GetValue(() => SloStatus); }
            set { SetValue(() => SloStatus, value); }
        }

        /// <summary>
        /// 保证金比例
        /// </summary>
        public double SloRatio
        {
            // Held as a double, so a ratio such as 0.6 is only approximated in binary and exact
            // equality tests can miss.
            get { return GetValue(() => SloRatio); }
            set { SetValue(() => SloRatio, value); }
        }

        /// <summary>
        /// 可融券数量
        /// </summary>
        public int EnableAmount
        {
            // An int caps this at 2,147,483,647 shares; it is stored as given, not computed from
            // the pool counts below.
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        /// <summary>
        /// 可用持仓情况
        /// </summary>
        public string PositionStr
        {
            // Position details stay as one string, and any parsing of it happens outside this
            // class.
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }

        /// <summary>
        /// F标记
        /// </summary>
        public char CashgroupProp
        {
            // Like SloStatus, a one-character flag with no meaning assigned here.
            get { return GetValue(() => CashgroupProp); }
            set { SetValue(() => CashgroupProp, value); }
        }

        /// <summary>
        /// 总券量
        /// </summary>
        public int TotalAmount
        {
            // TotalAmount, Stklast, Stkused and Stkusedreal are set separately, and nothing
            // requires them to add up.
            get { return GetValue(() => TotalAmount); }
            set { SetValue(() => TotalAmount, value); }
        }

        /// <summary>
        /// 库存券数量
        /// </summary>
        public int Stklast
        {
            get { return GetValue(() => Stklast); }
            set { SetValue(() => Stklast, value); }
        }

        /// <summary>
        /// 客户预派券数量
        /// </summary>
        public int Stkused
        {
            get { return GetValue(() => Stkused); }
            set { SetValue(() => Stkused, value); }
        }

        /// <summary>
        /// 客户已派券数量
        /// </summary>
        public int Stkusedreal
        {
            get { return GetValue(() => Stkusedreal); }
            set { SetValue(() => Stkusedreal, value); }
        }

        /// <summary>
        /// 合约开始日期
        /// </summary>
        public int Begindate
        {
            // The contract dates are ints like the other dates in these responses, and DebtendDate
            // is not checked against EndDate.
            get { return GetValue(() => Begindate); }
            set { SetValue(() => Begindate, value); }
        }

        /// <summary>
        /// 合约到期日期
        /// </summary>
        public int EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }

        /// <summary>
        /// 融券最晚到期日期
        /// </summary>
        public int DebtendDate
        {
            get { return GetValue(() => DebtendDate); }
            set { SetValue(() => DebtendDate, value); }
        }

        /// <summary>
        /// 融券最大可展期期限
        /// </summary>
        public int Debtterm
        {
            // A bare int, with no unit attached in this class.
            get { return GetValue(() => Debtterm); }
            set { SetValue(() => Debtterm, value); }
        }

        /// <summary>
        /// 昨日余券
        /// </summary>
        public int YesterdayQty
        {
            get { return GetValue(() => YesterdayQty); }
            set { SetValue(() => YesterdayQty, value); }
        }

        /// <summary>
        /// 冻结券数
        /// </summary>
        public int FrozenQty
        {
            // FrozenQty is not subtracted from EnableAmount or any other count here.
            get { return GetValue(() => FrozenQty); }
            set { SetValue(() => FrozenQty, value); }
        }

        #endregion
    }
}
