using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace TORREBEX.WPF.Controls
{
    /// <summary>
    /// A busy ring that shows while IsActive.
    /// </summary>
    public class HsProgressRing : Control
    {
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(HsProgressRing), new FrameworkPropertyMetadata(false));

        static HsProgressRing()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HsProgressRing), new FrameworkPropertyMetadata(typeof(HsProgressRing)));
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
    }

    /// <summary>
    /// An indeterminate wait indicator.
    /// </summary>
    public class HsProcessWait : Control
    {
        static HsProcessWait()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HsProcessWait), new FrameworkPropertyMetadata(typeof(HsProcessWait)));
        }
    }

    /// <summary>
    /// Scrolls its content from right to left once per Duration (PART_Content inside a clipping
    /// canvas PART_Canvas) and raises AnimationEnd after each pass.
    /// </summary>
    [TemplatePart(Name = "PART_Canvas", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_Content", Type = typeof(FrameworkElement))]
    public class HsMarquee : ContentControl
    {
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(TimeSpan), typeof(HsMarquee),
                new FrameworkPropertyMetadata(TimeSpan.FromSeconds(10), (d, e) => ((HsMarquee)d).Start()));

        public static readonly RoutedEvent AnimationEndEvent =
            EventManager.RegisterRoutedEvent("AnimationEnd", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HsMarquee));

        private Canvas _canvas;
        private FrameworkElement _content;

        static HsMarquee()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HsMarquee), new FrameworkPropertyMetadata(typeof(HsMarquee)));
        }

        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public event RoutedEventHandler AnimationEnd
        {
            add { AddHandler(AnimationEndEvent, value); }
            remove { RemoveHandler(AnimationEndEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _canvas = GetTemplateChild("PART_Canvas") as Canvas;
            _content = GetTemplateChild("PART_Content") as FrameworkElement;
            if (_canvas != null)
                _canvas.SizeChanged += (s, e) => Start();
            if (_content != null)
                _content.SizeChanged += (s, e) => Start();
            Start();
        }

        private void Start()
        {
            if (_canvas == null || _content == null)
                return;
            var animation = new DoubleAnimation(_canvas.ActualWidth, -_content.ActualWidth, new Duration(Duration));
            animation.Completed += (s, e) => RaiseEvent(new RoutedEventArgs(AnimationEndEvent, this));
            _content.BeginAnimation(Canvas.LeftProperty, animation);
        }
    }

    /// <summary>
    /// Shows a random four-character code in Value; a click makes a new one.
    /// </summary>
    public class HsCaptcha : Control
    {
        private const string Letters = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ";
        private static readonly Random Random = new Random();

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(HsCaptcha), new FrameworkPropertyMetadata(string.Empty));

        static HsCaptcha()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HsCaptcha), new FrameworkPropertyMetadata(typeof(HsCaptcha)));
        }

        public HsCaptcha()
        {
            Refresh();
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public void Refresh()
        {
            var chars = new char[4];
            lock (Random)
            {
                for (int i = 0; i < chars.Length; i++)
                    chars[i] = Letters[Random.Next(Letters.Length)];
            }
            Value = new string(chars);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Refresh();
        }
    }

    /// <summary>
    /// Page navigation for RecordCount records, PageSize a page (PART_Prev, PART_Next,
    /// PART_Refresh); CurrentPageIndex counts from 1.
    /// </summary>
    [TemplatePart(Name = "PART_Prev", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Next", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Refresh", Type = typeof(Button))]
    public class HsPagination : Control
    {
        public static readonly DependencyProperty PageSizeProperty =
            DependencyProperty.Register("PageSize", typeof(int), typeof(HsPagination), new FrameworkPropertyMetadata(20, OnCountChanged));

        public static readonly DependencyProperty RecordCountProperty =
            DependencyProperty.Register("RecordCount", typeof(int), typeof(HsPagination), new FrameworkPropertyMetadata(0, OnCountChanged));

        public static readonly DependencyProperty CurrentPageIndexProperty =
            DependencyProperty.Register("CurrentPageIndex", typeof(int), typeof(HsPagination), new FrameworkPropertyMetadata(1));

        private static readonly DependencyPropertyKey PageCountPropertyKey =
            DependencyProperty.RegisterReadOnly("PageCount", typeof(int), typeof(HsPagination), new FrameworkPropertyMetadata(1));

        public static readonly DependencyProperty PageCountProperty = PageCountPropertyKey.DependencyProperty;

        public static readonly DependencyProperty PageSizeVisibilityProperty =
            DependencyProperty.Register("PageSizeVisibility", typeof(bool), typeof(HsPagination), new FrameworkPropertyMetadata(true));

        static HsPagination()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HsPagination), new FrameworkPropertyMetadata(typeof(HsPagination)));
        }

        public event EventHandler PageIndexChanged;

        public event EventHandler RefreshButtonClick;

        public int PageSize
        {
            get { return (int)GetValue(PageSizeProperty); }
            set { SetValue(PageSizeProperty, value); }
        }

        public int RecordCount
        {
            get { return (int)GetValue(RecordCountProperty); }
            set { SetValue(RecordCountProperty, value); }
        }

        public int CurrentPageIndex
        {
            get { return (int)GetValue(CurrentPageIndexProperty); }
            set { SetValue(CurrentPageIndexProperty, value); }
        }

        public int PageCount
        {
            get { return (int)GetValue(PageCountProperty); }
        }

        public bool PageSizeVisibility
        {
            get { return (bool)GetValue(PageSizeVisibilityProperty); }
            set { SetValue(PageSizeVisibilityProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Prev") is Button prev)
                prev.Click += (s, e) => GoTo(CurrentPageIndex - 1);
            if (GetTemplateChild("PART_Next") is Button next)
                next.Click += (s, e) => GoTo(CurrentPageIndex + 1);
            if (GetTemplateChild("PART_Refresh") is Button refresh)
                refresh.Click += (s, e) => RefreshButtonClick?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Moves to the page, kept within 1..PageCount, and raises PageIndexChanged when it moved.
        /// </summary>
        public void GoTo(int pageIndex)
        {
            pageIndex = Math.Max(1, Math.Min(PageCount, pageIndex));
            if (pageIndex == CurrentPageIndex)
                return;
            CurrentPageIndex = pageIndex;
            PageIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        private static void OnCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (HsPagination)d;
            var size = Math.Max(1, p.PageSize);
            p.SetValue(PageCountPropertyKey, Math.Max(1, (p.RecordCount + size - 1) / size));
        }
    }
}
