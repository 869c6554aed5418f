/*
 * Holds one strategy setting as a bindable object. Most values, including period, amount, ranges
 * and the stock list, are stored as strings. RSIParams is the only decimal. All properties go
 * through the base class's GetValue and SetValue, and none are validated or parsed.
 */
namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class RSIStockSettingData : Bribebex.WPF.Core.BindableBase
    {
        public RSIStockSettingData()
        {

        }
        /// <summary>
        /// IsWorking is a string rather than a bool, so its meaning depends on the text the writer
        /// puts in it.
        /// </summary>
        public string IsWorking
        {
            get { return GetValue(() => IsWorking); }
            set { SetValue(() => IsWorking, value); }
        }
        public string PlanId
        {
            get { return GetValue(() => PlanId); }
            set { SetValue(() => PlanId, value); }
        }
        /// <summary>
        /// RSIPeriod and KLineAmount are strings. Code using them as numbers must parse them and
        /// handle empty or non-numeric text.
        /// </summary>
        public string RSIPeriod
        {
            get { return GetValue(() => RSIPeriod); }
            set { SetValue(() => RSIPeriod, value); }
        }
        public string KLineAmount
        {
            get { return GetValue(() => KLineAmount); }
            set { SetValue(() => KLineAmount, value); }
        }
        public decimal RSIParams
        {
            get { return GetValue(() => RSIParams); }
            set { SetValue(() => RSIParams, value); }
        }
        /// <summary>
        /// The range fields are single strings; the class does not split or check them into lower
        /// and upper bounds.
        /// </summary>
        public string RSIRange
        {
            get { return GetValue(() => RSIRange); }
            set { SetValue(() => RSIRange, value); }
        }
        public string StockRange
        {
            get { return GetValue(() => StockRange); }
            set { SetValue(() => StockRange, value); }
        }
        public string TrunOver
        {
            get { return GetValue(() => TrunOver); }
            set { SetValue(() => TrunOver, value); }
        }
        /// <summary>
        /// StrategyStocks is one string, not a collection. Any separator or format is defined by
        /// the code that builds and reads it.
        /// </summary>
        public string StrategyStocks
        {
            get { return GetValue(() => StrategyStocks); }
            set { SetValue(() => StrategyStocks, value); }
        }
    }
}
