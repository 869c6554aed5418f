/*
 * Describes one record from an option combination exercise flow query. It carries the order's
 * date, number, time, status and protocol, and the two legs of the combination, each with contract
 * code, name, side, quantity and exercise price. It also holds the ordered and filled quantities,
 * the market and the cancellation text. Every property goes through the GetValue and SetValue
 * members inherited from Response, with a lambda naming the property, so the class holds no fields
 * and leaves storage and defaults to that base class. The documented properties come first; the
 * undocumented ones at the end use the same pattern, written one per line.
 */
using System;
using TORREBEX.Communication;
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期权合约组合行权流水查询返回
    /// </summary>
    public class OptionQryCombExerciseFlowResponse : Response
    {
        /// <summary>
        /// 成交日期
        /// </summary>
        /// 
        public int InitDate
        {
            get { return this.GetValue(() => InitDate); }
            set { this.SetValue(() => InitDate, value); }
        }

        /// <summary>
        /// 委托编号
        /// </summary>
        /// 
        public string EntrustNo
        {
            get { return this.GetValue(() => EntrustNo); }
            set { this.SetValue(() => EntrustNo, value); }
        }

        /// <summary>
        /// 委托时间
        /// </summary>
        /// 
        public int EntrustTime
        {
            get { return this.GetValue(() => EntrustTime); }
            set { this.SetValue(() => EntrustTime, value); }
        }

        /// <summary>
        /// 委托状态
        /// </summary>
        /// 
        public char EntrustStatus
        {
            get { return this.GetValue(() => EntrustStatus); }
            set { this.SetValue(() => EntrustStatus, value); }
        }

        /// <summary>
        /// 委托协议：(Char[8])
        /// </summary>
        /// 
        public string EntrustProp
        {
            get { return this.GetValue(() => EntrustProp); }
            set { this.SetValue(() => EntrustProp, value); }
        }

        /// <summary>
        /// 第一合约代码
        /// </summary>
        /// 
        public string FirstOptionCode
        {
            get { return this.GetValue(() => FirstOptionCode); }
            set { this.SetValue(() => FirstOptionCode, value); }
        }

        /// <summary>
        /// 第一合约名称
        /// </summary>
        /// 
        public string FirstOptionName
        {
            get { return this.GetValue(() => FirstOptionName); }
            set { this.SetValue(() => FirstOptionName, value); }
        }

        /// <summary>
        /// 第一方向买卖方向：1.买     2.卖
        /// </summary>
        /// 
        public char FirstOptionType
        {
            get { return this.GetValue(() => FirstOptionType); }
            set { this.SetValue(() => FirstOptionType, value); }
        }

        /// <summary>
        /// 第一份数
        /// </summary>
        /// 
        public int FirstOptAmount
        {
            // Leg quantities are int, so they are whole units. The exercise prices further down
            // are double, so they carry fractions in binary floating point.
            get { return this.GetValue(() => FirstOptAmount); }
            set { this.SetValue(() => FirstOptAmount, value); }
        }

        /// <summary>
        /// 第二合约代码
        /// </summary>
        /// 
        public string SecondOptionCode
        {
            get { return this.GetValue(() => SecondOptionCode); }
            set { this.SetValue(() => SecondOptionCode, value); }
        }

        /// <summary>
        /// 第二合约名称
        /// </summary>
        /// 
        public string SecondOptionName
        {
            get { return this.GetValue(() => SecondOptionName); }
            set { this.SetValue(() => SecondOptionName, value); }
        }

        /// <summary>
        /// 第二合约买卖方向
        /// </summary>
        /// 
        public char SecondOptionType
        {
            get { return this.GetValue(() => SecondOptionType); }
            set { this.SetValue(() => SecondOptionType, value); }
        }

        /// <summary>
        /// 第二合约份数
        /// </summary>
        /// 
        public int SecondOptAmount
        {
            get { return this.GetValue(() => SecondOptAmount); }
            set { this.SetValue(() => SecondOptAmount, value); }
        }

        /// <summary>
        /// 委托份数
        /// </summary>
        /// 
        public int EntrustAmount
        {
            // EntrustAmount and BusinessAmount are separate values. This class does not compute
            // one from the other or from the two leg quantities, so a filled amount below the
            // ordered amount is simply stored as set.
            get { return this.GetValue(() => EntrustAmount); }
            set { this.SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 成交份数
        /// </summary>
        /// 
        public int BusinessAmount
        {
            get { return this.GetValue(() => BusinessAmount); }
            set { this.SetValue(() => BusinessAmount, value); }
        }

        /// <summary>
        /// 交易市场(Char[3])
        /// </summary>
        /// 
        public string ExchangeType
        {
            get { return this.GetValue(() => ExchangeType); }
            set { this.SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 撤销说明
        /// </summary>
        /// 
        public string CancelInfo
        {
            get { return this.GetValue(() => CancelInfo); }
            set { this.SetValue(() => CancelInfo, value); }
        }
        /// <summary>
        /// The members from here on have no summaries; each wraps GetValue and SetValue exactly
        /// like the documented ones above, compressed to a single line.
        /// </summary>
        public string OptCombId { get { return GetValue(() => OptCombId); } set { SetValue(() => OptCombId, value); } }
        public string CombCode { get { return GetValue(() => CombCode); } set { SetValue(() => CombCode, value); } }
        public string CombName { get { return GetValue(() => CombName); } set { SetValue(() => CombName, value); } }
        /// <summary>
        /// Exercise prices are double, so binary rounding applies: 0.1 + 0.2 is not exactly 0.3 as
        /// a double, and an equality check against a computed price can fail unless a tolerance is
        /// used.
        /// </summary>
        public double FirstExercisePrice { get { return GetValue(() => FirstExercisePrice); } set { SetValue(() => FirstExercisePrice, value); } }
        public double SecondExercisePrice { get { return GetValue(() => SecondExercisePrice); } set { SetValue(() => SecondExercisePrice, value); } }
        /// <summary>
        /// DateStr and TimeStr are strings kept apart from the int InitDate and EntrustTime above;
        /// no code in this class keeps the two forms in step.
        /// </summary>
        public string DateStr { get { return GetValue(() => DateStr); } set { SetValue(() => DateStr, value); } }
        public string TimeStr { get { return GetValue(() => TimeStr); } set { SetValue(() => TimeStr, value); } }
        /// <summary>
        /// ExerciseIncome and CombBailBalance are also double, with the same rounding behaviour as
        /// the exercise prices.
        /// </summary>
        public double ExerciseIncome { get { return GetValue(() => ExerciseIncome); } set { SetValue(() => ExerciseIncome, value); } }
        public string EntrustPrompt { get { return GetValue(() => EntrustPrompt); } set { SetValue(() => EntrustPrompt, value); } }
        public double CombBailBalance { get { return GetValue(() => CombBailBalance); } set { SetValue(() => CombBailBalance, value); } }
        /// <summary>
        /// CompareType is one raw char, not mapped to an enum here.
        /// </summary>
        public char CompareType { get { return GetValue(() => CompareType); } set { SetValue(() => CompareType, value); } }
    }
}
