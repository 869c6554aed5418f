using System.Windows;
using System.Windows.Media;
using ModulusFE;
using ModulusFE.LineStudies;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>Buy and sell marks on a K-line chart, shared by the strategies' K-line views.</summary>
    internal static class StockQuoteKChartMarks
    {
        internal static void MarkBuy(StockChartX chart, int index)
        {
            Mark(chart, SymbolType.Buy, "Buy" + index, index, Brushes.Red);
        }

        internal static void MarkSell(StockChartX chart, int index)
        {
            Mark(chart, SymbolType.Sell, "Sell" + index, index, Brushes.Green);
        }

        private static void Mark(StockChartX chart, SymbolType type, string key, int index, Brush brush)
        {
            chart.RemoveObject(key);
            chart.CreateSymbolObject(type, key, 0, new Size(10, 10), brush).SetXYValues(index, 0, index, 0);
            chart.Update();
        }
    }
}
