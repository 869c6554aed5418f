/*
 * Applies a shared look to StockChartX charts from WPF application resources, and supplies a color
 * palette and number-formatting helpers. SetStyle reads every brush through GetResource by key,
 * and only the X-axis font falls back to another value. SetBackground copies one brush onto
 * several chart surfaces. ColorTableHelper fills a static color array once, with a six-color
 * built-in fallback, and hands colors out by index or in rotation. CommonEx rounds and formats
 * doubles using the shared, writable Decimals setting.
 */
using ModulusFE;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    /// <summary>
    ///图表工具
    /// </summary>
    public static class ChartHelper
    {
        /// <summary>
        /// 获取颜色资源
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static SolidColorBrush GetResource(string key)
        {
            // TryFindResource gives null for a missing key, and the as cast gives null for a
            // resource that isn't a SolidColorBrush, so callers can receive null.
            return System.Windows.Application.Current.TryFindResource(key) as SolidColorBrush;
        }

        /// <summary>
        /// 设置Style
        /// </summary>
        /// <param name="chart"></param>
        public static void SetStyle(this StockChartX chart)
        {
            // Needs Application.Current to exist, since every brush below comes from its
            // resources; a missing key assigns null to that property.
            chart.FontSize = 12;
            //十字线为虚线
            chart.CrossHairsPattern = new DoubleCollection(new double[] { 3, 3 });
            //标记的前景颜色
            chart.FontForeground = GetResource("QuaberixAlphaStockChart_Foreground");
            //X轴标尺
            chart.XAxisFontForeground = GetResource("QuaberixAlphaStockChart_XAxisForeground") ?? chart.FontForeground;
            //标尺对齐图表的底部(图表的高度不再包含X轴标尺的高度)
            chart.ScaleAlignment = ScaleAlignmentTypeEnum.Bottom;

            // Labels and values share one background key and one foreground key.
            chart.InfoPanelLabelsBackground = GetResource("QuaberixAlphaStockChart_InfoPanelBackground");
            chart.InfoPanelValuesBackground = GetResource("QuaberixAlphaStockChart_InfoPanelBackground");
            chart.InfoPanelLabelsForeground = GetResource("QuaberixAlphaStockChart_InfoPanelForeground");
            chart.InfoPanelValuesForeground = GetResource("QuaberixAlphaStockChart_InfoPanelForeground");
            chart.InfoPanelBorderThickness = new System.Windows.Thickness(0);
            //隐藏最的空间块
            chart.LeftChartSpace = 1;
            chart.RightChartSpace = 0;
            chart.XGrid = false;
            chart.YGrid = true;
            // Same lookup as GetResource, written out inline.
            chart.GridStroke = System.Windows.Application.Current.TryFindResource("QuaberixAlphaStockChart_GridLineBrush") as SolidColorBrush;
            //所有的Y轴网格线保持等间距
            chart.YGridStepType = YGridStepType.Equidistant;
            //图表的最大可表示的Bar数量
            chart.MaxVisibleRecords = 100;
            //实时的标尺
            chart.RealTimeXLabels = true;
            //优化绘图
            chart.OptimizePainting = true;

            // SetBackground, if called after this, replaces this background.
            chart.Background = GetResource("QuaberixAlphaStockChart_Background");
            // General, vertical and horizontal crosshair text brushes each have their own key,
            // with no fallback between them, unlike the X-axis font.
            chart.CrossHairsTextForeground = GetResource("QuaberixAlphaStockChart_CrossHairTextForeground");
            chart.VerticalCrossHairsTextForeground = GetResource("QuaberixAlphaStockChart_VerticalCrossHairTextForeground");
            chart.HorizontalCrossHairsTextForeground = GetResource("QuaberixAlphaStockChart_HorizontalCrossHairTextForeground");
            chart.CrossHairsTextBackground = GetResource("QuaberixAlphaStockChart_CrossHairTextBackground");
            chart.VerticalCrossHairsTextBackground = GetResource("QuaberixAlphaStockChart_VerticalCrossHairTextBackground");
            chart.HorizontalCrossHairsTextBackground = GetResource("QuaberixAlphaStockChart_HorizontalCrossHairTextBackground");
            chart.CrossHairsTextBorderBrush = GetResource("QuaberixAlphaStockChart_CrossHairBorderBrush");
            chart.VerticalCrossHairsTextBorderBrush = GetResource("QuaberixAlphaStockChart_VerticalCrossHairsTextBorderBrush");
            chart.HorizontalCrossHairsTextBorderBrush = GetResource("QuaberixAlphaStockChart_HorizontalCrossHairsTextBorderBrush");
            chart.CrossHairsStroke = GetResource("QuaberixAlphaStockChart_CrossHairsBrush");
            //不开启alpha的涨跌设置
            chart.UseVolumeUpDownColors = false;
            chart.DisableZoomArea = false;
        }

        public static void SetStyle(this ChartPanel panel)
        { 
        }
        /// <summary>
        /// 设置背景
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="background"></param>
        public static void SetBackground(this StockChartX chart, System.Windows.Media.Brush background)
        {
            // The one brush goes to six surfaces, including the indicator dialog label foreground;
            // call this after SetStyle, or SetStyle overwrites Background.
            chart.Background = background;
            chart.HeatPanelLabelsBackground = background;
            chart.CalendarBackground = background;
            chart.IndicatorDialogLabelForeground = background;
            chart.ChartScrollerProperties.Background = background;
            chart.ChartScrollerProperties.TrendBackground = background;
        }

        public static void SetBackground(this ChartPanel panel, System.Windows.Media.Brush background)
        {
            panel.Background = background;
        }

    }

    /// <summary>
    /// All instances share the static Colors array, but each keeps its own rotation position in
    /// _index.
    /// </summary>
    internal class ColorTableHelper
    {
        /// <summary>
        /// Stays null until the first construction, and is not reloaded once it holds colors.
        /// </summary>
        static Color[] Colors = null;

        public ColorTableHelper()
        {
            if (Colors == null || Colors.Length == 0)
            {
                try
                {
                    // If the resource is missing, the as cast gives null and Select throws; the
                    // empty catch swallows that, so Colors stays null and the fallback below runs.
                    Colors = (System.Windows.Application.Current.TryFindResource("QuaberixAlphaColorTable") as SolidColorBrush[]).Select(a => a.Color).ToArray();
                }
                catch
                { }
                if (Colors == null || Colors.Length == 0)
                {
                    // Six built-in colors used when the resource is missing or empty.
                    Colors = new Color[]
                        {
                            Color.FromRgb(149, 77, 185),
                            Color.FromRgb(255, 141, 30),
                            Color.FromRgb(15, 163, 215),
                            Color.FromRgb(255, 137, 152),
                            Color.FromRgb(242, 201, 18),
                            Color.FromRgb(03, 238, 95),
                        };
                }
            }
        }

        public Color this[int index]
        {
            get
            {
                // An out-of-range index returns the first color instead of throwing: with six
                // colors, index 6 or -1 gives Colors[0].
                if (index >= Colors.Length || index < 0)
                    return Colors[0];
                else
                    return Colors[index];
            }
        }
        /// <summary>
        /// -1 means no color has been handed out yet by this instance.
        /// </summary>
        int _index = -1;
        /// <summary>
        /// 取唯一的颜色
        /// </summary>
        public Color Unique
        {
            get
            {
                // Advances before reading, then wraps: with six colors, the seventh call moves
                // _index to 6, which resets to 0.
                _index++;
                if (_index == Colors.Length)
                {
                    _index = 0;
                }
                return Colors[_index];
            }
        }

        public Color Current
        {
            get
            {
                // Read only after Unique has been called at least once (and again after Reset),
                // because -1 is not a valid array index.
                return Colors[_index];
            }
        }
        /// <summary>
        /// The next Unique call returns the first color again.
        /// </summary>
        public void Reset()
        {
            _index = -1;
        }
    }
    public static class CommonEx
    {
        /// <summary>
        /// Static and writable, so changing it affects every later call by any caller.
        /// </summary>
        public static int Decimals = 2;

        public static string DoubleToString(this double data)
        {
            if (double.IsNaN(data))
                return "0";
            // NaN gives "0" rather than "0.00". Otherwise the value is rounded away from zero to
            // Decimals + 2 places, then printed with two decimals in the current culture: 1.23456
            // becomes 1.2346, then "1.23".
            return Math.Round(data, Decimals + 2, MidpointRounding.AwayFromZero).ToString("F2");
        }

        /// <summary>NaN and infinities, which the server sends for undefined ratios, count as 0.</summary>
        public static double ToReal(this double data)
        {
            return double.IsNaN(data) || double.IsInfinity(data) ? 0 : data;
        }

        public static double DoubleToDouble(this double data)
        {
            // Rounds to Decimals places away from zero, so 3.14159 becomes 3.14; NaN passes
            // through unchanged, unlike DoubleToString.
            return Math.Round(data, Decimals, MidpointRounding.AwayFromZero);
        }
    }
}
