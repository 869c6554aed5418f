/*
 * Bindable holder for one two-leg option combination: the exchange, the combination code and type,
 * and the same contract, price, size, date and quantity fields for each leg. No property keeps a
 * backing field here. Every getter and setter hands BindableBase a lambda naming the property
 * itself, so storage and any change notification live in the base class.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Option
{
    /// <summary>
    /// 期权组合合约信息
    /// </summary>
    public class OptionCombInfo : BindableBase
    {
        /// <summary>
        /// 交易所代码
        /// </summary>
        public string ExchangeType
        {
            // The lambda must name the property it belongs to, because that lambda is all the base
            // class is given to tell one property from another.
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        #region 期权合约组合第一腿

        /// <summary>
        /// 期权代码
        /// </summary>
        public string FirstOptionCode
        {
            get { return GetValue(() => FirstOptionCode); }
            set { SetValue(() => FirstOptionCode, value); }
        }

        /// <summary>
        /// 期权名称
        /// </summary>
        public string FirstOptionName
        {
            get { return GetValue(() => FirstOptionName); }
            set { SetValue(() => FirstOptionName, value); }
        }

        /// <summary>
        /// 保证金计算买卖方向
        /// </summary>
        public char FirstHoldType
        {
            // Stored as a single char code, the same kind that OptionComKey pairs with an option
            // code to form a position key.
            get { return GetValue(() => FirstHoldType); }
            set { SetValue(() => FirstHoldType, value); }
        }

        /// <summary>
        /// 期权类型
        /// </summary>
        public char FirstOptionType
        {
            get { return GetValue(() => FirstOptionType); }
            set { SetValue(() => FirstOptionType, value); }
        }

        /// <summary>
        /// 行权价格
        /// </summary>
        public double FirstExercisePrice
        {
            // The strike is held as a double, so it carries binary floating-point rounding, and
            // comparing strikes between the two legs needs care.
            get { return GetValue(() => FirstExercisePrice); }
            set { SetValue(() => FirstExercisePrice, value); }
        }

        /// <summary>
        /// 每张合约规模
        /// </summary>
        public int FirstAmountPerHand
        {
            get { return GetValue(() => FirstAmountPerHand); }
            set { SetValue(() => FirstAmountPerHand, value); }
        }

        /// <summary>
        /// 截至日期
        /// </summary>
        public int FirstEndDate
        {
            // The end date is an int rather than a DateTime, so any display formatting or date
            // arithmetic has to convert it first.
            get { return GetValue(() => FirstEndDate); }
            set { SetValue(() => FirstEndDate, value); }
        }

        /// <summary>
        /// 组合数量
        /// </summary>
        public int FirstHoldAmount
        {
            // The held and available counts are separate ints with no check between them here, so
            // keeping the available count within the held count falls to whoever sets them.
            get { return GetValue(() => FirstHoldAmount); }
            set { SetValue(() => FirstHoldAmount, value); }
        }

        /// <summary>
        /// 可用数量
        /// </summary>
        public int FirstEnableAmount
        {
            get { return GetValue(() => FirstEnableAmount); }
            set { SetValue(() => FirstEnableAmount, value); }
        }

        #endregion

        #region 期权合约组合基本属性

        /// <summary>
        /// 组合合约代码
        /// </summary>
        public string OptionCombCode
        {
            // The combination code and type sit between the two legs and are strings, unlike the
            // char-coded hold and option type fields of each leg.
            get { return GetValue(() => OptionCombCode); }
            set { SetValue(() => OptionCombCode, value); }
        }

        /// <summary>
        /// 组合类型代码
        /// </summary>
        public string OptionCombType
        {
            get { return GetValue(() => OptionCombType); }
            set { SetValue(() => OptionCombType, value); }
        }

        #endregion

        #region 期权合约组合第二腿

        /// <summary>
        /// 期权代码
        /// </summary>
        public string SecondOptionCode
        {
            // The second leg repeats the first leg's nine fields one for one under a Second
            // prefix, so a field added to one leg needs its twin on the other.
            get { return GetValue(() => SecondOptionCode); }
            set { SetValue(() => SecondOptionCode, value); }
        }

        /// <summary>
        /// 期权名称
        /// </summary>
        public string SecondOptionName
        {
            get { return GetValue(() => SecondOptionName); }
            set { SetValue(() => SecondOptionName, value); }
        }

        /// <summary>
        /// 保证金计算买卖方向
        /// </summary>
        public char SecondHoldType
        {
            get { return GetValue(() => SecondHoldType); }
            set { SetValue(() => SecondHoldType, value); }
        }

        /// <summary>
        /// 期权类型
        /// </summary>
        public char SecondOptionType
        {
            get { return GetValue(() => SecondOptionType); }
            set { SetValue(() => SecondOptionType, value); }
        }

        /// <summary>
        /// 行权价格
        /// </summary>
        public double SecondExercisePrice
        {
            get { return GetValue(() => SecondExercisePrice); }
            set { SetValue(() => SecondExercisePrice, value); }
        }

        /// <summary>
        /// 每张合约规模
        /// </summary>
        public int SecondAmountPerHand
        {
            get { return GetValue(() => SecondAmountPerHand); }
            set { SetValue(() => SecondAmountPerHand, value); }
        }

        /// <summary>
        /// 截至日期
        /// </summary>
        public int SecondEndDate
        {
            get { return GetValue(() => SecondEndDate); }
            set { SetValue(() => SecondEndDate, value); }
        }

        /// <summary>
        /// 组合数量
        /// </summary>
        public int SecondHoldAmount
        {
            get { return GetValue(() => SecondHoldAmount); }
            set { SetValue(() => SecondHoldAmount, value); }
        }

        /// <summary>
        /// 可用数量
        /// </summary>
        public int SecondEnableAmount
        {
            get { return GetValue(() => SecondEnableAmount); }
            set { SetValue(() => SecondEnableAmount, value); }
        }

        #endregion
    }
}
