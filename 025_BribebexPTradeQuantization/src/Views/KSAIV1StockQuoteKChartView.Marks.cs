using System.Windows;
using System.Windows.Media;
using ModulusFE.LineStudies;

namespace Bribebex.PTrade.Quantization.Views
{
    public partial class KSAIV1StockQuoteKChartView
    {
        /// <summary>在第 index 根 K 线处标出买点。</summary>
        private void GgU5qOlZON(int index)
        {
            MarkStockPoint(SymbolType.Buy, "Buy" + index, index, Brushes.Red);
        }

        /// <summary>在第 index 根 K 线处标出卖点。</summary>
        private void C0U5RLxkZh(int index)
        {
            MarkStockPoint(SymbolType.Sell, "Sell" + index, index, Brushes.Green);
        }

        private void MarkStockPoint(SymbolType type, string key, int index, Brush brush)
        {
            var chart = QuaberixQuoteStockChart.Chart;
            chart.RemoveObject(key);
            chart.CreateSymbolObject(type, key, 0, new Size(10, 10), brush).SetXYValues(index, 0, index, 0);
            chart.Update();
        }
    }
}
