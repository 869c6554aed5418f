/*
 * Hosts a templated view with a rolling news list part and an economic calendar part, and forwards
 * news clicks as its own bubbling NewsClicked event. After base content initialization, both parts
 * are located by name, but only the news list is subscribed. CategoryCommand, created in the
 * runtime constructor, copies a string parameter into the MoudleName of the behaviour info
 * attached to this control. Dispose unhooks the news list and disposes both parts if present.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Windows;
using System.Windows.Input;

namespace QUABERIX.Component.Information
{
    public class QuaberixGlobalIndexInformation : ComponentBase, IDisposable
    {
        #region 属性
        private QuaberixInfoRollingNews _RollingNews;
        public QuaberixInfoRollingNews RollingNews
        {
            get { return _RollingNews; }
            private set { _RollingNews = value; }
        }
        private QuaberixInfoEconomicCalendar _Calendar;
        public QuaberixInfoEconomicCalendar Calendar
        {
            get { return _Calendar; }
            private set { _Calendar = value; }
        }
        /// <summary>
        /// The host may replace this command through the public setter. It is null in the designer
        /// because the constructor returns early.
        /// </summary>
        private ICommand _CategoryCommand;
        public ICommand CategoryCommand
        {
            get { return _CategoryCommand; }
            set { _CategoryCommand = value; }
        }
        #endregion
        #region 事件
        /// <summary>
        /// Each information control registers its own NewsClicked routed event under its own owner
        /// type, so a handler added for this one does not receive the others.
        /// </summary>
        public static readonly RoutedEvent NewsClickedEvent = EventManager.RegisterRoutedEvent("NewsClicked", RoutingStrategy.Bubble, typeof(QuaberixInfoDetailEventHandler), typeof(QuaberixGlobalIndexInformation));
        #region CLR事件
        [System.ComponentModel.Description("新闻列表单击事件")]
        public event QuaberixInfoDetailEventHandler NewsClicked
        {
            add { AddHandler(NewsClickedEvent, value); }
            remove { RemoveHandler(NewsClickedEvent, value); }
        }
        #endregion
        protected virtual void OnNewsClicked(QuaberixInfoDetailEventArgs args)
        {
            RaiseEvent(args);
        }
        #endregion
        static QuaberixGlobalIndexInformation()
        {
            //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixGlobalIndexInformation), new FrameworkPropertyMetadata(typeof(QuaberixGlobalIndexInformation)));
        }
        public QuaberixGlobalIndexInformation()
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) { return; }
            // Each execution hands the raw parameter to UpdateModuleName.
            CategoryCommand = new RelayCommand<object>((e) => { UpdateModuleName(e); });
        }
        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);

            //获取添加的子控件
            RollingNews = VisualTreeOper.FindFirstVisualChild<QuaberixInfoRollingNews>(this, "PART_RollingNews");
            // Calendar is only stored and later disposed; its events are not hooked.
            Calendar = VisualTreeOper.FindFirstVisualChild<QuaberixInfoEconomicCalendar>(this, "PART_Calendar");

            if (RollingNews != null) { RollingNews.InfoClicked += RollingNews_NewsClicked; }
        }

        private void RollingNews_NewsClicked(object sender, QuaberixInfoDetailEventArgs e)
        {
            // The arguments are rebuilt so that the bubbling event belongs to this control while
            // still carrying the clicked item's Info and Title.
            QuaberixInfoDetailEventArgs args = new QuaberixInfoDetailEventArgs(e.Info, e.Title, NewsClickedEvent);
            OnNewsClicked(args);
            // Propagating Handled back lets a NewsClicked listener stop the child's own click
            // handling.
            if (args.Handled) { e.Handled = true; return; }
        }
        #region IDisposable Support
        public void Dispose()
        {
            if (RollingNews != null) { RollingNews.InfoClicked -= RollingNews_NewsClicked;}
            // Missing parts are skipped by the null-conditional calls.
            RollingNews?.Dispose();Calendar?.Dispose();
        }
        #endregion
        private void UpdateModuleName(object e)
        {
            // When no behaviour info is attached, the method returns without changes.
            BehaviorInfo info = BehaviorProperties.GetBehaviorInfo(this);
            if (info == null) { return; }
            string moduleName = e as string;
            // Only a string parameter is applied: for example, "Index" becomes the new MoudleName,
            // while a null or non-string value is ignored.
            if (moduleName != null) { info.MoudleName = moduleName; }
        }
    }
}
