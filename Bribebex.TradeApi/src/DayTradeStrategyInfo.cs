/*
 * Data models for day-trade strategy schemes. Two bindable classes describe a scheme's detail rows
 * and its per-code rows, and every property reads and writes through the BindableBase
 * GetValue/SetValue helpers, each given a lambda that names the property. Two plain classes extend
 * the deal and entrust return records with a scheme number, a strategy number and a scheme detail
 * number. SchemeCode, ExchangeType and SchemeDetailNo recur across these types as the keys they
 * share.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// One detail line of a scheme, identified by SchemeCode plus SchemeDetailNo, with its own
    /// status code.
    /// </summary>
    public class DayTradeStrategySchemeDetailInfo : BindableBase
    {
        /// <summary>
        /// 方案编号
        /// </summary>
        public string SchemeCode
        {
            get { return GetValue(() => SchemeCode); }
            set { SetValue(() => SchemeCode, value); }
        }
        /// <summary>
        /// 交易类别
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
        /// <summary>
        /// 方案明细流水
        /// </summary>
        public string SchemeDetailNo
        {
            get { return GetValue(() => SchemeDetailNo); }
            set { SetValue(() => SchemeDetailNo, value); }
        }
        /// <summary>
        /// 明细方案状态,字段与母方案保持一致
        /// </summary>
        public char SchemeDetailStatus
        {
            // Kept as a single char, so any status value copied from the parent scheme must fit in
            // one character.
            get { return GetValue(() => SchemeDetailStatus); }
            set { SetValue(() => SchemeDetailStatus, value); }
        }
    }

    /// <summary>
    /// Per-code scheme row. It holds the stock name, exchange type, quantities and cost price, plus
    /// a selection flag and the status and entrust direction codes.
    /// </summary>
    public class DayTradeStrategySchemeCodeInfo : BindableBase
    {
        /// <summary>
        /// 方案编号
        /// </summary>
        public string SchemeCode
        {
            get { return GetValue(() => SchemeCode); }
            set { SetValue(() => SchemeCode, value); }
        }
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        /// <summary>
        /// 交易类别
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
        /// <summary>
        /// 报送量（可不指定）
        /// </summary>
        public int ReportAmount
        {
            // The optional quantities are plain ints, so a value left unspecified cannot be told
            // apart from an explicit zero.
            get { return GetValue(() => ReportAmount); }
            set { SetValue(() => ReportAmount, value); }
        }
        /// <summary>
        /// 方案可用量（需填）
        /// </summary>
        public int SchemeEnableAmount
        {
            // Marked as required, unlike ReportAmount and CurrentAmount. It is the scheme's own
            // available quantity, separate from EnableAmount below.
            get { return GetValue(() => SchemeEnableAmount); }
            set { SetValue(() => SchemeEnableAmount, value); }
        }
        /// <summary>
        /// 当前量（可不指定）
        /// </summary>
        public int CurrentAmount
        {
            get { return GetValue(() => CurrentAmount); }
            set { SetValue(() => CurrentAmount, value); }
        }
        /// <summary>
        /// 可用（需填）
        /// </summary>
        public int EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }
        /// <summary>
        /// 成本价（可不指定）
        /// </summary>
        public double CostPrice
        {
            get { return GetValue(() => CostPrice); }
            set { SetValue(() => CostPrice, value); }
        }
        /// <summary>
        /// 多选
        /// </summary>
        public bool IsChecked
        {
            // Multi-select state for a list, held on the model rather than being a trade field.
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 方案状态
        /// </summary>
        public char SchemeDetailStatus
        {
            get { return GetValue(() => SchemeDetailStatus); }
            set { SetValue(() => SchemeDetailStatus, value); }
        }

        /// <summary>
        /// 委托方向
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }
    }
    /// <summary>
    /// Deal return extended with scheme identifiers. StrategyNo is an int, while the scheme number
    /// and detail number stay strings.
    /// </summary>
    public class SchemeDealReturn : DealReturn
    {
        /// <summary>
        /// 方案编号
        /// </summary>
        public string SchemeNo { get; set; }

        /// <summary>
        /// 策略编号
        /// </summary>
        public int StrategyNo { get; set; }

        /// <summary>
        /// 方案明细编号
        /// </summary>
        public string SchemeDetailNo { get; set; }
    }

    /// <summary>
    /// Entrust counterpart of SchemeDealReturn, adding the same three identifiers to EntrustReturn.
    /// </summary>
    public class SchemeEntrustReturn : EntrustReturn
    {
        /// <summary>
        /// 方案编号
        /// </summary>
        public string SchemeNo { get; set; }

        /// <summary>
        /// 策略编号
        /// </summary>
        public int StrategyNo { get; set; }

        /// <summary>
        /// 方案明细编号
        /// </summary>
        public string SchemeDetailNo { get; set; }
    }
}
