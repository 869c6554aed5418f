/*
 * Holds one row of an algorithm open-set query result, tied to a strategy, scheme, market and
 * stock. Most properties keep their values through the base Response's GetValue and SetValue,
 * keyed by a lambda that names the property. StockCode has no storage of its own.
 */
namespace Bribebex.TradeApi
{
    public class QueryAlgoOpenSetResponse : Response
    {
        public bool IsChecked
        {
            get => GetValue(() => IsChecked);
            set => SetValue(() => IsChecked, value);
        }

        public int CreateDate
        {
            get => GetValue(() => CreateDate);
            set => SetValue(() => CreateDate, value);
        }

        public string StrategyId
        {
            get => GetValue(() => StrategyId);
            set => SetValue(() => StrategyId, value);
        }

        public string SchemeNo
        {
            get => GetValue(() => SchemeNo);
            set => SetValue(() => SchemeNo, value);
        }

        public string MarketNo
        {
            get => GetValue(() => MarketNo);
            set => SetValue(() => MarketNo, value);
        }

        public string ReportCode
        {
            get => GetValue(() => ReportCode);
            set => SetValue(() => ReportCode, value);
        }

        /// <summary>
        /// This is a read-only alias: it always returns the current ReportCode, so assigning
        /// ReportCode is the only way to change it.
        /// </summary>
        public string StockCode => ReportCode;

        public string StockName
        {
            get => GetValue(() => StockName);
            set => SetValue(() => StockName, value);
        }

        /// <summary>
        /// 累计定盘值
        /// </summary>
        public decimal AccumulatedDailyOpen
        {
            get => GetValue(() => AccumulatedDailyOpen);
            set => SetValue(() => AccumulatedDailyOpen, value);
        }
        /// <summary>
        /// These three are ordinary auto-properties, so unlike the members above they do not go
        /// through GetValue and SetValue.
        /// </summary>
        public string SetsText { get; set; }
        public string StrategyName { get; set; }
        public int StrategyNo { get; set; }
    }
}
