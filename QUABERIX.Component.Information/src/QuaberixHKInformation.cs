/*
 * Wraps a templated rolling news list, found by the part name PART_RollingNews, and republishes
 * its InfoClicked clicks as this control's bubbling NewsClicked routed event. The click handler
 * builds fresh arguments for this control's event, raises them, and copies the handled flag back
 * to the child. Dispose unhooks the handler and disposes the child. No command is created here;
 * CategoryCommand is only exposed for a host to set.
 */
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Windows;
using System.Windows.Input;

namespace QUABERIX.Component.Information
{
    public class QuaberixHKInformation : ComponentBase, IDisposable
    {
        #region 属性
        /// <summary>
        /// The owner type is this class, so this NewsClicked is a separate event from the
        /// same-named events on the other information controls.
        /// </summary>
        public static readonly RoutedEvent NewsClickedEvent = EventManager.RegisterRoutedEvent("NewsClicked", RoutingStrategy.Bubble, typeof(QuaberixInfoDetailEventHandler), typeof(QuaberixHKInformation));
        private ICommand _CategoryCommand;
        /// <summary>
        /// Nothing in this class assigns the command, so it is null until a host sets it.
        /// </summary>
        public ICommand CategoryCommand
        {
            get { return _CategoryCommand; }
            set { _CategoryCommand = value; }
        }
        #endregion
        #region 事件
        #region CLR事件
        [System.ComponentModel.Description("新闻列表单击事件")]
        public event QuaberixInfoDetailEventHandler NewsClicked
        {
            add { AddHandler(NewsClickedEvent, value); }
            remove { RemoveHandler(NewsClickedEvent, value); }
        }
        #endregion
        /// <summary>
        /// The handled check in the click handler runs after this call, so an override that does
        /// not raise the event leaves the child's click unhandled.
        /// </summary>
        protected virtual void OnNewsClicked(QuaberixInfoDetailEventArgs args)
        {
            RaiseEvent(args);
        }
        #endregion
        QuaberixInfoRollingNews rollingNews;
        /// <summary>
        /// The setter is private; the value is set only from the template lookup.
        /// </summary>
        public QuaberixInfoRollingNews RollingNews
        {
            get { return rollingNews; }
            private set { rollingNews = value; }
        }

        static QuaberixHKInformation()
        {
            //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixHKInformation), new FrameworkPropertyMetadata(typeof(QuaberixHKInformation)));
        }
        public QuaberixHKInformation()
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) { return; }
        }
        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);

            //获取添加的子控件
            RollingNews = VisualTreeOper.FindFirstVisualChild<QuaberixInfoRollingNews>(this, "PART_RollingNews");
            // If the template has no PART_RollingNews, the lookup returns null and clicks are
            // never forwarded.
            if (RollingNews != null) { RollingNews.InfoClicked += RollingNews_NewsClicked; }
        }

        private void RollingNews_NewsClicked(object sender, QuaberixInfoDetailEventArgs e)
        {
            // Only Info and Title are carried over, and the routed event becomes NewsClickedEvent
            // so listeners see this control as the source.
            QuaberixInfoDetailEventArgs args = new QuaberixInfoDetailEventArgs(e.Info, e.Title, NewsClickedEvent);
            OnNewsClicked(args);
            // A listener that handles NewsClicked also causes the child's click to be marked
            // handled.
            if (args.Handled)  { e.Handled = true; return; }
        }
        #region IDisposable Support
        public void Dispose()
        {
            // The handler is removed before disposal, and both steps are skipped when the part was
            // not found.
            if (RollingNews != null) { RollingNews.InfoClicked -= RollingNews_NewsClicked; }
            RollingNews?.Dispose();
        }
        #endregion
    }
}
