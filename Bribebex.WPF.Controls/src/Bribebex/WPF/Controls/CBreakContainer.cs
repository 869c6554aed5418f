/*
 * Provides a content control that shows whether its rendered height has reached a threshold. The
 * read-only IsBreak flag is computed as ActualHeight >= BreakHeight. It is first set when the
 * control loads, then kept current by a value-changed handler on ActualHeight that is attached in
 * OnApplyTemplate and on load and detached on unload. MainContent, BreakContent and MainHeight are
 * plain dependency properties for the control template to use.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Markup;


namespace Bribebex.WPF.Controls
{
    /// <summary>
    /// Container   容器类（）
    /// </summary>
    [DefaultProperty(nameof(MainContent))]
    [ContentProperty(nameof(MainContent))]
    public class CBreakContainer : ContentControl
    {
        #region "... 变    量 ..."       // IsBreak
        /// <summary>
        /// Registers the read-only IsBreak property through a key so that only this class can set
        /// it, and points DefaultStyleKey at this type so the default style keyed by
        /// CBreakContainer is looked up for the control.
        /// </summary>
        static CBreakContainer()
        {
            IsBreakProperty = DependencyProperty.RegisterReadOnly(
                                                  "IsBreak",
                                                  typeof(bool),
                                                  typeof(CBreakContainer),
                                                  new FrameworkPropertyMetadata(false));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CBreakContainer)
                                                                    , new FrameworkPropertyMetadata(typeof(CBreakContainer)));
        }

        /// <summary>
        /// Holding the key is what allows setting the value. Outside code reads through
        /// IsBreakProperty.DependencyProperty.
        /// </summary>
        public static readonly DependencyPropertyKey IsBreakProperty;
        #endregion

        #region "... 依赖属性 ..."     // MainConent 属性

        public object MainContent
        {
            get => GetValue(MainContentProperty);
            set => SetValue(MainContentProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="MainContent"/> dependency property
        /// </summary>
        public static readonly DependencyProperty MainContentProperty =
             DependencyProperty.Register(nameof(MainContent), typeof(object), typeof(CBreakContainer));
        #endregion

        #region "... 依赖属性 ..."     // MainHeight 属性

        public double MainHeight
        {
            get => (double)GetValue(MainHeightProperty);
            set => SetValue(MainHeightProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="MainHeight"/> dependency property
        /// </summary>
        public static readonly DependencyProperty MainHeightProperty =
            DependencyProperty.Register(nameof(MainHeight), typeof(double), typeof(CBreakContainer),
                                             new FrameworkPropertyMetadata(double.NaN));
        #endregion

        #region "... 依赖属性 ..."     // BreakContent 属性

        public object BreakContent
        {
            get => GetValue(BreakContentProperty);
            set => SetValue(BreakContentProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="BreakContent"/> dependency property
        /// </summary>
        public static readonly DependencyProperty BreakContentProperty =
             DependencyProperty.Register(nameof(BreakContent), typeof(object), typeof(CBreakContainer));
        #endregion

        #region "... 依赖属性 ..."     // BreakHeight 属性

        /// <summary>
        /// Threshold in device-independent units, 500 by default. With ActualHeight 480 IsBreak is
        /// false, and at 500 or more it is true.
        /// </summary>
        public double BreakHeight
        {
            get => (double)GetValue(BreakHeightProperty);
            set => SetValue(BreakHeightProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="BreakHeight"/> dependency property
        /// </summary>
        public static readonly DependencyProperty BreakHeightProperty =
            DependencyProperty.Register(nameof(BreakHeight), typeof(double), typeof(CBreakContainer),
                                             new FrameworkPropertyMetadata(500d));
        #endregion

        #region "... 属    性 ..."

        /// <summary>
        /// Container
        /// </summary>
        public bool IsBreak
        {
            // The getter must use the public DependencyProperty behind the key, while the private
            // setter passes the key itself.
            get => (bool)GetValue(IsBreakProperty.DependencyProperty);
            private set => SetValue(IsBreakProperty, value);
        }
        #endregion

        #region "... 函    数 ..."

        private static readonly DependencyPropertyDescriptor ActualHeightDescriptor =
            DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualHeightProperty, typeof(CBreakContainer));

        // 处理面板加载事件
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // 处理面板加载事件
            this.Loaded -= OnContainerLoaded;
            // Removing before adding keeps a single subscription when the template is applied more
            // than once.
            this.Loaded += OnContainerLoaded;
            this.Unloaded -= OnContainerUnloaded;
            this.Unloaded += OnContainerUnloaded;

            // 处理自定义ActualHeight大小改变事件
            ActualHeightDescriptor.RemoveValueChanged(this, OnActualHeightChanged);
            // Remove-then-add means one handler per instance even if the template is reapplied or
            // Loaded also attaches it.
            ActualHeightDescriptor.AddValueChanged(this, OnActualHeightChanged);
        }

        private void OnContainerLoaded(object sender, RoutedEventArgs args)
        {
            // Sets the initial state, because no height change may fire after loading if the size
            // is already final.
            IsBreak = this.ActualHeight >= BreakHeight;

            ActualHeightDescriptor.RemoveValueChanged(this, OnActualHeightChanged);
            // Reattaches the handler that OnContainerUnloaded removed, so a control that is
            // unloaded and loaded again keeps tracking its height.
            ActualHeightDescriptor.AddValueChanged(this, OnActualHeightChanged);
        }

        private void OnContainerUnloaded(object sender, RoutedEventArgs args)
        {
            // The descriptor holds a reference to the handler, and through it to this control,
            // until the handler is removed here.
            ActualHeightDescriptor.RemoveValueChanged(this, OnActualHeightChanged);
        }

        private void OnActualHeightChanged(object sender, System.EventArgs args)
        {
            // Same comparison as on load, so IsBreak switches each time ActualHeight crosses
            // BreakHeight in either direction.
            IsBreak = this.ActualHeight >= BreakHeight;
        }
        #endregion
    }
}
