/*
 * Wraps a templated rolling news list and re-raises its clicks as this control's own bubbling
 * NewsClicked event. After the base content initialization, the part named PART_RollingNews is
 * looked up and its InfoClicked event is hooked. Each click is copied into new arguments and
 * raised from this control, and the handled flag is copied back to the child's arguments. Dispose
 * removes the hook and disposes the child.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Windows;

namespace QUABERIX.Component.Information
{
    public class QuaberixFundInformation : ComponentBase, IDisposable
    {
        #region 属性
        private QuaberixInfoRollingNews _RollingNews;
        public QuaberixInfoRollingNews RollingNews
        {
            get { return _RollingNews; }
            private set { _RollingNews = value; }
        }
        #endregion
        #region 事件
        /// <summary>
        /// The owner type is this class, so this is a separate routed event from the same-named
        /// events on the sibling information controls; because it bubbles, any ancestor can listen.
        /// </summary>
        public static readonly RoutedEvent NewsClickedEvent = EventManager.RegisterRoutedEvent("NewsClicked", RoutingStrategy.Bubble, typeof(QuaberixInfoDetailEventHandler), typeof(QuaberixFundInformation));
        #region CLR事件
        [System.ComponentModel.Description("新闻列表单击事件")]
        public event QuaberixInfoDetailEventHandler NewsClicked
        {
            add { AddHandler(NewsClickedEvent, value); }
            remove { RemoveHandler(NewsClickedEvent, value); }
        }
        #endregion
        /// <summary>
        /// The caller reads args.Handled after this returns, so an override that does not call
        /// RaiseEvent leaves the child's click unhandled.
        /// </summary>
        protected virtual void OnNewsClicked(QuaberixInfoDetailEventArgs args)
        {
            RaiseEvent(args);
        }
        #endregion
        static QuaberixFundInformation()
        {
            //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixFundInformation), new FrameworkPropertyMetadata(typeof(QuaberixFundInformation)));
        }
        public QuaberixFundInformation()
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) { return; }
        }
        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);

            //获取添加的子控件
            RollingNews = VisualTreeOper.FindFirstVisualChild<QuaberixInfoRollingNews>(this, "PART_RollingNews");
            // The lookup can return null if the template has no such part; then no clicks are
            // forwarded and RollingNews stays null.
            if (RollingNews != null) { RollingNews.InfoClicked += RollingNews_NewsClicked; }
        }

        private void RollingNews_NewsClicked(object sender, QuaberixInfoDetailEventArgs e)
        {
            // New arguments are needed because the child's arguments are tied to the child's
            // routed event; Info and Title are copied, and NewsClickedEvent is attached so that
            // this control raises its own event.
            QuaberixInfoDetailEventArgs args = new QuaberixInfoDetailEventArgs(e.Info, e.Title, NewsClickedEvent);
            OnNewsClicked(args);
            // Copying Handled back lets a NewsClicked listener mark the child's click as consumed.
            if (args.Handled) { e.Handled = true; return; }
        }
        #region IDisposable Support
        public void Dispose()
        {
            // Unhooking comes before disposal, and both steps do nothing if the part was never
            // found.
            if (RollingNews != null) { RollingNews.InfoClicked -= RollingNews_NewsClicked; }
            RollingNews?.Dispose();
        }
        #endregion
    }
}
