/*
 * Implements a range slider with a left thumb, a right thumb and a draggable bar between them, all
 * placed on a canvas. Each drag handler moves the other parts so that the bar always spans the gap
 * between the thumbs. When a drag ends, DoEvent turns the thumb positions into start and end
 * fractions of the slider width and raises ValueChanged. Reload must run once Width is known,
 * because it copies Width into SliderWidth, sizes the thumbs and sends the right thumb back to the
 * far end. SliderTickBar draws the year-month labels and reads slider values as OLE Automation
 * dates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control
{
    /// <summary>
    /// AlphaSlider.xaml 的交互逻辑
    /// </summary>
    public partial class AlphaSlider : UserControl
    {
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
        /// <summary>
        /// Maximum and Minimum both default to 0. In the code shown, only Reload reads them,
        /// copying them onto tickBar.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
                                     "Maximum",
                                     typeof(double),
                                     typeof(AlphaSlider),
                                     new PropertyMetadata(default(double)));

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
                                     "Minimum",
                                     typeof(double),
                                     typeof(AlphaSlider),
                                     new PropertyMetadata(default(double)));

        public double TickFrequency
        {
            get { return (double)GetValue(TickFrequencyProperty); }
            set { SetValue(TickFrequencyProperty, value); }
        }
        /// <summary>
        /// Defaults to 1.0, but Reload sets the tick bar's frequency to the range divided by 12 and
        /// never reads this property.
        /// </summary>
        public static readonly DependencyProperty TickFrequencyProperty = DependencyProperty.Register(
                                     "TickFrequency",
                                     typeof(double),
                                     typeof(AlphaSlider),
                                     new PropertyMetadata(1.0));

        /// <summary>
        /// 起始比例,结束比例(0~1)
        /// </summary>
        public event Action<double, double> ValueChanged;

        /// <summary>
        /// Track width in pixels. It starts at 1430 and Reload replaces it with the control's
        /// Width; DoEvent divides by it to turn positions into fractions.
        /// </summary>
        private double SliderWidth = 1430;
        private double ThumbHeight = 11;
        private double ThumbWidth = 17;

        private double cLeft = 0;                   //矩形条左边的位置
        private double cTop = 0;                    //矩形条top位置

        private double nLeft = 0;                   //左按钮左边的值
        private double nTop = 0;                    //左按钮top值
        private double nLeft2 = 0;                  //右按钮left值
        private double nTop2 = 0;                   //右按钮top值

        private double iLeft = 0;                   //左按钮的相应间隔
        private double iLeft2 = 0;                  //右按钮的相应间隔

        /// <summary>
        /// Smallest pixel gap allowed between the right edge of the left thumb and the left edge of
        /// the right thumb; both thumb drag handlers enforce it.
        /// </summary>
        private double intervalWidth = 10;            //左右按钮的间隔

        public AlphaSlider()
        {
            InitializeComponent();
            // Until Reload runs, the right thumb's position assumes the default width: 1430 - 17 =
            // 1413.
            nLeft2 = SliderWidth - ThumbWidth;              //初始值

            this.Loaded += AlphaSlider_Loaded;

        }

        private void AlphaSlider_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void Reload(bool resetValue=false)
        {
            // A zero or negative Width returns here, so SliderWidth, which is later a divisor in
            // DoEvent, is never set to such a value.
            if (this.Width <= 0) return;
            SliderWidth = this.Width;
            leftthumb.Width = ThumbWidth;
            rightthumb.Width = ThumbWidth;
            leftthumb.Height = ThumbHeight;
            rightthumb.Height = ThumbHeight;

            // The right thumb always goes back to the far end; the left thumb keeps its position
            // unless resetValue is true.
            nLeft2 = SliderWidth - ThumbWidth;                  //初始值
            if (resetValue)
            {
                nLeft = 0;
            }

            Canvas.SetLeft(leftthumb, nLeft);                   //left按钮left
            Canvas.SetLeft(rightthumb, nLeft2);                 //right按钮left
            // Centres the bar vertically on the thumbs at (ThumbHeight - bor.Height) / 2.
            Canvas.SetTop(bor, ((ThumbHeight - bor.Height) / 2));//bor按钮top
            Canvas.SetTop(rect, ((ThumbHeight - bor.Height) / 2));//矩形按钮top

            // The bar fills the space between the thumbs. With Width 1430 and nLeft 0, it starts
            // at 17 and is 1413 - 0 - 17 = 1396 wide.
            rect.Width = (nLeft2 - nLeft) - ThumbWidth;               //矩形的宽度
            Canvas.SetLeft(rect, nLeft + ThumbWidth);                  //矩形left

            tickBar.Maximum = Maximum;
            tickBar.Minimum = Minimum;
            // Splits the range into 12 equal steps, whatever TickFrequency is set to.
            tickBar.TickFrequency = (Maximum - Minimum) / 12;
        }

        /// <summary>
        /// 左侧边干
        /// </summary>
        private void LeftThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            nLeft2 = Canvas.GetLeft(rightthumb);                            //获取另外一边thumb的left和top
            nTop2 = Canvas.GetTop(rightthumb);

            // The new position is the thumb's current Canvas.Left plus this drag step; the right
            // thumb was re-read just above so the gap check uses its live position.
            nLeft = Canvas.GetLeft(leftthumb) + e.HorizontalChange;         //横向上更改的left
            nTop = Canvas.GetTop(leftthumb) + e.VerticalChange;             //竖向上更改的top

            //控制thumb不会动
            if (nTop != 0)
                nTop = 0;

            //控制thumb在canvas 的边界拖动
            if (nLeft <= 0)
                nLeft = 0;
            // Keeps the thumb inside the canvas. The bounds come from canvas.Width, not from
            // SliderWidth.
            if (nLeft >= canvas.Width - leftthumb.Width)
                nLeft = canvas.Width - leftthumb.Width;

            //控制两个thumb不会重叠
            if (intervalWidth >= nLeft2 - nLeft - leftthumb.Width)
            {
                // Pushes the left thumb back to keep the gap. With the right thumb at 1413 and a
                // drag to 1400, 1413 - 1400 - 17 = -4 is below 10, so nLeft becomes 1413 - 10 - 17
                // = 1386 and the bar is 10 wide.
                nLeft = nLeft2 - intervalWidth - leftthumb.Width;
            }

            Canvas.SetTop(leftthumb, nTop);
            Canvas.SetLeft(leftthumb, nLeft);
            //矩形条的宽度和left
            rect.Width = (nLeft2 - nLeft) - leftthumb.Width;
            Canvas.SetLeft(rect, nLeft + leftthumb.Width);
        }

        /// <summary>
        /// 右侧边干
        /// </summary>
        private void RightThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            nLeft = Canvas.GetLeft(leftthumb);                              //获取另外一边thumb的left和top
            nTop = Canvas.GetTop(leftthumb);

            // The left thumb's position was read just above and stays fixed while the right thumb
            // moves by this drag step.
            nLeft2 = Canvas.GetLeft(rightthumb) + e.HorizontalChange;       //横向上更改的left 
            nTop2 = Canvas.GetTop(rightthumb) + e.VerticalChange;           //横向上更改的top

            if (nTop2 != 0)                                                 //thumb始终不会竖向移动
                nTop2 = 0;

            if (nLeft2 <= 0)
                nLeft2 = 0;

            if (nLeft2 >= canvas.Width - rightthumb.Width)
                nLeft2 = canvas.Width - rightthumb.Width;

            if (intervalWidth >= nLeft2 - nLeft - leftthumb.Width)
            {
                // Pushes the right thumb out to keep the gap. With the left thumb at 0 and a drag
                // to 20, 20 - 0 - 17 = 3 is below 10, so nLeft2 becomes 0 + 10 + 17 = 27.
                nLeft2 = nLeft + intervalWidth + leftthumb.Width;
            }

            Canvas.SetTop(rightthumb, nTop2);
            Canvas.SetLeft(rightthumb, nLeft2);

            rect.Width = (nLeft2 - nLeft) - leftthumb.Width;
            Canvas.SetLeft(rect, nLeft + leftthumb.Width);

        }

        /// <summary>
        /// Values are reported only when a drag ends, never during each DragDelta step.
        /// </summary>
        private void Leftthumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            DoEvent();
        }
        private void DoEvent()
        {
            // start uses the left thumb's left edge and end uses the right thumb's right edge.
            // With SliderWidth 1430 and the right thumb at 1413, end = (1413 + 17) / 1430 = 1.0.
            double start = (Canvas.GetLeft(this.leftthumb) / SliderWidth);
            double end = (Canvas.GetLeft(this.rightthumb) + ThumbWidth) / SliderWidth;
            if (this.ValueChanged != null)
            {
                // The values are clamped to 0..1 only when there are subscribers, because they are
                // used nowhere else.
                if (start <= 0)
                {
                    start = 0;
                }
                if (end >= 1.0)
                {
                    end = 1.0;
                }
                // The handlers run on the UI thread, one after another, in subscription order.
                this.ValueChanged(start, end);
            }
        }
        private void Rightthumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            DoEvent();
        }

        private void Rectthumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            DoEvent();
        }

        private void RectThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The bar moves as a block: its width stays the same and both thumbs follow it.
            cLeft = Canvas.GetLeft(rect) + e.HorizontalChange;

            //控制在左边界，防止拖出左边界
            if (cLeft <= ThumbWidth)
                cLeft = ThumbWidth;

            //控制右边界，防止拖出右边界
            if (cLeft >= (canvas.Width - rect.Width - ThumbWidth))             //thumb + rect + thumb == canvas, so rect + thumb = canvas - thumb
                cLeft = canvas.Width - rect.Width - ThumbWidth;

            Canvas.SetTop(rect, (ThumbHeight - bor.Height) / 2); //防止走边

            Canvas.SetLeft(rect, cLeft);                        //排除第一个thumb的宽度
            // Both thumbs are placed from the bar's clamped position: the left one ThumbWidth
            // before the bar, the right one right after its right edge.
            Canvas.SetLeft(leftthumb, Canvas.GetLeft(rect) - ThumbWidth);
            Canvas.SetLeft(rightthumb, Canvas.GetLeft(rect) + rect.Width);
        }
    }

    /// <summary>
    /// Tick bar that draws its labels as year-month text, reading Minimum + TickFrequency * i as an
    /// OLE Automation date.
    /// </summary>
    public class SliderTickBar : TickBar
    {
        string LabelFormat = "yyyy-MM";
        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            var fill = this.Fill;
            var brush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#4B4448"));
            var linePen = new System.Windows.Media.Pen(brush, 1);
            System.Windows.Media.FormattedText tb = null;
            Size size = new Size(ActualWidth, ActualHeight);
            // Counts steps across the range. With range 1200 and frequency 100, this gives 12 + 1
            // = 13, then 12 because the range divides evenly; 12 is even, so labels are drawn for
            // i = 0..12.
            int maxNum = (int)((Maximum - Minimum) / this.TickFrequency) + 1;
            if ((Maximum - Minimum) % this.TickFrequency == 0)
                maxNum--;
            // Pixels per step: ActualWidth * TickFrequency / range.
            double x = size.Width * this.TickFrequency / (this.Maximum - this.Minimum);

            var label = "";
            double totalValue = this.Maximum - this.Minimum;

            Point textPoint = new Point();
            var texttop = 15d;

            // Forces an even step count by dropping the last label when the count is odd.
            if (maxNum % 2 != 0)
            {
                maxNum--;
            }
            for (int i = 0; i <= maxNum; i++)
            {
                label = DateTime.FromOADate(Minimum + TickFrequency * i).ToString(LabelFormat);
                tb = new System.Windows.Media.FormattedText(label, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new System.Windows.Media.Typeface("微软雅黑"), 14, fill);
                // The first label is left-aligned at x = 0. Middle labels are centred on a short
                // tick line. The last label is shifted left by 1.1 label widths so that it ends
                // before its position.
                if (i == 0)
                {
                    textPoint = new Point(x * i, texttop);
                }
                else if (i > 0 && i < maxNum)
                {
                    textPoint = new Point(x * i - tb.Width / 2, texttop);
                    dc.DrawLine(linePen, new Point(x * i, 8), new Point(x * i, 3));
                }
                else if (i == maxNum)
                {
                    textPoint = new Point(x * i - tb.Width * 1.1, texttop);
                }
                dc.DrawText(tb, textPoint);
            }
        }

    }

}
