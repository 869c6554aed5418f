/*
 * Holds one stock code row from a strategy query: provider, strategy, market, stock, status, ratio
 * and upload fields as plain properties. Only IsChecked is stored through BindableBase's GetValue
 * and SetValue.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class QueryStrategyStockCodeResponse : BindableBase, IResponse
    {
        public int StrategyProviderId { get; set; }
        public string StrategyProviderName { get; set; }
        public int StrategyId { get; set; }
        public string StrategyName { get; set; }
        public string ExchangeType { get; set; }
        public string MarketNo { get; set; }
        public string StockCode { get; set; }
        public string StockName { get; set; }
        public char Status { get; set; }
        public double Ratio { get; set; }
        public int UploadedDate { get; set; }
        public bool IsChecked
        {
            get { return GetValue<bool>(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
        public string ProdCode { get; set; }
        /// <summary>
        /// Kept as a single string beside StockCode, with no parsing done here.
        /// </summary>
        public string StockCodeList { get; set; }
    }

}
