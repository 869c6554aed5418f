namespace Bribebex.PTrade.Quantization.Views
{
    public partial class KSAIV1StockQuoteKChartView
    {
        /// <summary>在第 index 根 K 线处标出买点。</summary>
        private void MarkStockBuyPoint(int index)
        {
            StockQuoteKChartMarks.MarkBuy(QuaberixQuoteStockChart.Chart, index);
        }

        /// <summary>在第 index 根 K 线处标出卖点。</summary>
        private void MarkStockSellPoint(int index)
        {
            StockQuoteKChartMarks.MarkSell(QuaberixQuoteStockChart.Chart, index);
        }
    }
}
