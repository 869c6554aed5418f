using System.Windows;
using System.Windows.Media;
using ModulusFE;
using QUABERIX.Common.Models;

namespace QUABERIX.Component.Quote
{
    /// <summary>板块：板块代码与其行情类别代码。</summary>
    public class BlockInfo
    {
        public string BlockCode { get; set; }

        public string HqTypeCode { get; set; }
    }

    public delegate void StockBlockDoubleClickedHandler(object sender, BlockInfo blockInfo, QuoteCode quoteCode);

    /// <summary>
    /// 所属板块窗口：双击其中一个板块时发出 DoubleClicked。本版本没有打开它的调用者，Close 无窗口可关。
    /// </summary>
    public static class StockBlockWindow
    {
        public static event StockBlockDoubleClickedHandler DoubleClicked;

        public static void Close()
        {
        }
    }

    /// <summary>T型报价中一行的哪一边：认购或认沽。</summary>
    public enum TOptionType
    {
        Call,
        Put
    }

    /// <summary>T型报价中选中或双击一行时的事件参数：所在的一边与该行的数据。</summary>
    public class TRoutedEventArgs : RoutedEventArgs
    {
        public TRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }

        public TOptionType Type { get; set; }

        public object SelectData { get; set; }
    }

    public static partial class UserContext
    {
        private static readonly MenuManager _menuManager = new MenuManager();

        /// <summary>所属板块窗口中当前选中的板块</summary>
        public static BlockInfo BlockInfo { get; set; }

        /// <summary>图表右键菜单各组保存的选项</summary>
        public static MenuManager MenuManager
        {
            get { return _menuManager; }
        }
    }

    /// <summary>
    /// 图表右键菜单各组保存的选项。本版本没有保存选项的右键菜单，故每组都没有值，调用者改用全局设置。
    /// </summary>
    public class MenuManager
    {
        public object GetMenuItemValue(string groupName, MenuItemType itemType)
        {
            return null;
        }
    }

    public partial class QuaberixQuoteTrendChart
    {
        /// <summary>所画代码是 stockCode 时，在主面板上按成本价画一条虚线，替换先前的成本线。</summary>
        public void SetCostPriceLine(double costPrice, string stockCode)
        {
            if (Chart == null || StockCodeKey == null || StockCodeKey.ProdCode != stockCode) return;
            Chart.RemoveObject("CostPrice");
            Chart.CreateHorizontalLine("CostPrice", 0, costPrice, Brushes.Orange, LinePattern.Dash);
            Chart.Update();
        }
    }

    public partial class QuaberixQuoteKLineChart
    {
        /// <summary>按代码与图表类型换K线周期并重画；代码未变时按 keepSeries 重画。</summary>
        public void SetChart(string prodCode, string stockName, string marketCode, StockChartType chartType, bool keepSeries)
        {
            Period = ToPeriod(chartType);
            if (StockCodeKey != null && StockCodeKey.ProdCode == prodCode && StockCodeKey.MarketCode == marketCode)
            {
                ReloadChart(keepSeries);
            }
            else
            {
                StockCodeKey = new QuoteCode(prodCode, marketCode);
            }
        }

        /// <summary>行情适配器只给一分钟、五分钟、日与周K线；其他类型按日K线取。</summary>
        private static KLinePeriod ToPeriod(StockChartType chartType)
        {
            switch (chartType)
            {
                case StockChartType.OneMinute:
                    return KLinePeriod.Min1;
                case StockChartType.FiveMinute:
                    return KLinePeriod.CK5;
                case StockChartType.Week:
                case StockChartType.WEEK_K:
                    return KLinePeriod.Weekly;
                default:
                    return KLinePeriod.Day;
            }
        }
    }
}
