/*
 * Draws five fixed text labels, two of them empty, evenly across the tick bar in place of tick
 * marks. The text brush comes from the "AlgoTickForeground" resource, with light gray used when
 * that resource is missing or is not a Brush.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows;

namespace Bribebex.PTrade.Stock.Advance.Controls
{
    public class AlgoTickBar : TickBar
    {
        protected override void OnRender(DrawingContext dc)
        {
            // 设置Tick的枚举
            string[] priceCategory = { "跌停", "", "平", "", "涨停" };

            // 设置Tick的单位长度
            double unitWidth = this.ActualWidth / (priceCategory.Length - 1);

            // 设置Tick的要显示的内容
            Brush tickBrush = TryFindResource("AlgoTickForeground") as Brush;
            if (tickBrush == null)
            {
                tickBrush = Brushes.LightGray;
            }
            for (int i = 0; i < priceCategory.Length; i++)
            {
                FormattedText t = new FormattedText(priceCategory[i], System.Globalization.CultureInfo.CurrentCulture
                    , FlowDirection.LeftToRight, new Typeface("微软雅黑"), 12, tickBrush);
                // The first label is left-aligned at x = 0 and the last is right-aligned at x =
                // ActualWidth, so both stay inside the control. The middle labels are centred on
                // their anchor points.
                if (i == 0)
                {
                    t.TextAlignment = TextAlignment.Left;
                }
                else if (i == priceCategory.Length - 1)
                {
                    t.TextAlignment = TextAlignment.Right;
                }
                else
                {
                    t.TextAlignment = TextAlignment.Center;
                }
                dc.DrawText(t, new Point(i * unitWidth, 2));
            }
        }
    }
}
