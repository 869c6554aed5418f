/*
 * Holds one record of an option combination-position query as a Response subclass whose properties
 * keep no fields of their own. Every getter and setter hands a lambda naming its own property to
 * the inherited GetValue or SetValue, so reads and writes go through the base class and whatever
 * it stores. The properties fall into three groups: the two legs of the combination, the
 * combination itself, and a later group of position and profit figures written on single lines.
 * None depends on another, so they can be set in any order.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期权组合持仓查询
    /// </summary>
    public class OptionQryCombHoldResponse : Response
    {
        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType
        {
            // The lambda is passed to GetValue, not invoked here; invoking it inside this getter
            // would re-enter the same getter. Because it refers to the property by symbol, a
            // rename carries over to the lambda and keeps the getter and setter on the same name.
            get { return GetValue(() => ExchangeType); }
            // The lambda is the only argument naming the property, so copying this pair to add a
            // property needs both lambdas changed; leaving either one pointing at the copied-from
            // property routes that accessor to the wrong name.
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 组合代码
        /// </summary>
        public string OptCombId
        {
            get { return GetValue(() => OptCombId); }
            set { SetValue(() => OptCombId, value); }
        }

        /// <summary>
        /// 第一腿合约代码
        /// </summary>
        public string FirstOptionCode
        {
            get { return GetValue(() => FirstOptionCode); }
            set { SetValue(() => FirstOptionCode, value); }
        }

        /// <summary>
        /// 第一腿合约名称
        /// </summary>
        public string FirstOptionName
        {
            get { return GetValue(() => FirstOptionName); }
            set { SetValue(() => FirstOptionName, value); }
        }

        /// <summary>
        /// 第一腿持仓数量
        /// </summary>
        public int FirstOptAmount
        {
            // Leg quantities are int while prices, margins and the component count are double, so
            // the values handed to SetValue and returned from GetValue differ in type across
            // properties; changing a property's declared type changes what the base accessors are
            // given.
            get { return GetValue(() => FirstOptAmount); }
            set { SetValue(() => FirstOptAmount, value); }
        }

        /// <summary>
        /// 第一腿合约类型
        /// </summary>
        public char FirstOptionType
        {
            // Type and direction fields are single char codes; their code values are not defined
            // in this class.
            get { return GetValue(() => FirstOptionType); }
            set { SetValue(() => FirstOptionType, value); }
        }

        /// <summary>
        /// 第一腿持仓方向
        /// </summary>
        public char FirstOptholdType
        {
            get { return GetValue(() => FirstOptholdType); }
            set { SetValue(() => FirstOptholdType, value); }
        }

        /// <summary>
        /// 第二腿合约代码
        /// </summary>
        public string SecondOptionCode
        {
            get { return GetValue(() => SecondOptionCode); }
            set { SetValue(() => SecondOptionCode, value); }
        }

        /// <summary>
        /// 第二腿合约名称
        /// </summary>
        public string SecondOptionName
        {
            get { return GetValue(() => SecondOptionName); }
            set { SetValue(() => SecondOptionName, value); }
        }

        /// <summary>
        /// 第二腿持仓数量
        /// </summary>
        public int SecondOptAmount
        {
            get { return GetValue(() => SecondOptAmount); }
            set { SetValue(() => SecondOptAmount, value); }
        }

        /// <summary>
        /// 第二腿合约类型
        /// </summary>
        public char SecondOptionType
        {
            get { return GetValue(() => SecondOptionType); }
            set { SetValue(() => SecondOptionType, value); }
        }

        /// <summary>
        /// 第二腿持仓方向
        /// </summary>
        public char SecondOptholdType
        {
            get { return GetValue(() => SecondOptholdType); }
            set { SetValue(() => SecondOptholdType, value); }
        }

        /// <summary>
        /// 组合策略
        /// </summary>
        public string OptCombCode
        {
            get { return GetValue(() => OptCombCode); }
            set { SetValue(() => OptCombCode, value); }
        }

        /// <summary>
        /// 组合策略名称
        /// </summary>
        public string OptCombName
        {
            get { return GetValue(() => OptCombName); }
            set { SetValue(() => OptCombName, value); }
        }

        /// <summary>
        /// 组合最大可拆分数量
        /// </summary>
        public int EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        /// <summary>
        /// 组合持仓数量
        /// </summary>
        public int RealCombAmount
        {
            get { return GetValue(() => RealCombAmount); }
            set { SetValue(() => RealCombAmount, value); }
        }

        /// <summary>
        /// 组合已拆分数量
        /// </summary>
        public int RealSplitAmount
        {
            get { return GetValue(() => RealSplitAmount); }
            set { SetValue(() => RealSplitAmount, value); }
        }

        /// <summary>
        /// 组合已签约生效拆分申报数量
        /// </summary>
        public int EntrustSplitAmount
        {
            get { return GetValue(() => EntrustSplitAmount); }
            set { SetValue(() => EntrustSplitAmount, value); }
        }

        /// <summary>
        /// 组合保证金
        /// </summary>
        public double CombBailBalance
        {
            // CombBailBalance and ComponentCount are double, so fractional values pass through
            // unchanged, unlike the int quantity fields above.
            get { return GetValue(() => CombBailBalance); }
            set { SetValue(() => CombBailBalance, value); }
        }

        /// <summary>
        /// 组合份数
        /// </summary>
        public double ComponentCount
        {
            get { return GetValue(() => ComponentCount); }
            set { SetValue(() => ComponentCount, value); }
        }
        /// <summary>
        /// From here on, each property is written on one line but uses the same GetValue and
        /// SetValue pattern as the multi-line ones above, without doc comments.
        /// </summary>
        public int InitDate { get { return GetValue(() => InitDate); } set { SetValue(() => InitDate, value); } }
        public char AssetProp { get { return GetValue(() => AssetProp); } set { SetValue(() => AssetProp, value); } }
        public string StockAccount { get { return GetValue(() => StockAccount); } set { SetValue(() => StockAccount, value); } }
        /// <summary>
        /// YdPosiQty, TdPosiQty, FrzQty and RealOpenQty are separate int values; this class
        /// computes no total or difference from them.
        /// </summary>
        public int YdPosiQty { get { return GetValue(() => YdPosiQty); } set { SetValue(() => YdPosiQty, value); } }
        public int TdPosiQty { get { return GetValue(() => TdPosiQty); } set { SetValue(() => TdPosiQty, value); } }
        public int FrzQty { get { return GetValue(() => FrzQty); } set { SetValue(() => FrzQty, value); } }
        public int RealOpenQty { get { return GetValue(() => RealOpenQty); } set { SetValue(() => RealOpenQty, value); } }
        public double PreClosePrice { get { return GetValue(() => PreClosePrice); } set { SetValue(() => PreClosePrice, value); } }
        public double RealOpenCost { get { return GetValue(() => RealOpenCost); } set { SetValue(() => RealOpenCost, value); } }
        public double SumRealCloseProfit { get { return GetValue(() => SumRealCloseProfit); } set { SetValue(() => SumRealCloseProfit, value); } }
        public double PositionProfit { get { return GetValue(() => PositionProfit); } set { SetValue(() => PositionProfit, value); } }
        public double HoldMargin { get { return GetValue(() => HoldMargin); } set { SetValue(() => HoldMargin, value); } }
        public double PreOptPrem { get { return GetValue(() => PreOptPrem); } set { SetValue(() => PreOptPrem, value); } }
        public int ContactUnit { get { return GetValue(() => ContactUnit); } set { SetValue(() => ContactUnit, value); } }
        public double PreTotalPrice { get { return GetValue(() => PreTotalPrice); } set { SetValue(() => PreTotalPrice, value); } }
        public char CoveredFlag { get { return GetValue(() => CoveredFlag); } set { SetValue(() => CoveredFlag, value); } }
        /// <summary>
        /// SurCoveredQty ends the class like the rest: a stored int with no check in this class, so
        /// zero or negative values reach SetValue as given.
        /// </summary>
        public int SurCoveredQty { get { return GetValue(() => SurCoveredQty); } set { SetValue(() => SurCoveredQty, value); } }
    }
}
