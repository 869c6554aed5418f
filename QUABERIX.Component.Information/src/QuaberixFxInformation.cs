/*
 * Hosts a templated view with three named parts: a rolling news list, an economic calendar and a
 * second rolling news list for central bank news. Once the base content initialization has run,
 * each part is looked up. Only the first news list's clicks are re-raised as this control's
 * bubbling NewsClicked event, and the handled flag flows back to the child. CategoryCommand is
 * built in the runtime constructor and writes a string parameter into the MoudleName of the
 * behaviour info attached to this control. Dispose unhooks the news list and disposes whichever
 * parts were found.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Windows;
using System.Windows.Input;

namespace QUABERIX.Component.Information
{
    public class QuaberixFxInformation : ComponentBase, IDisposable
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
        private QuaberixInfoRollingNews _CentralBankNews;
        public QuaberixInfoRollingNews CentralBankNews
        {
            get { return _CentralBankNews; }
            private set { _CentralBankNews = value; }
        }
        /// <summary>
        /// The public setter lets a host replace the command. In design mode it stays null because
        /// the constructor returns before creating it.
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
        /// This event is registered with this class as owner, so it is distinct from the
        /// NewsClicked events of the other information controls.
        /// </summary>
        public static readonly RoutedEvent NewsClickedEvent = EventManager.RegisterRoutedEvent("NewsClicked", RoutingStrategy.Bubble, typeof(QuaberixInfoDetailEventHandler), typeof(QuaberixFxInformation));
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
        static QuaberixFxInformation()
        {
            //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixFxInformation), new FrameworkPropertyMetadata(typeof(QuaberixFxInformation)));
        }
        public QuaberixFxInformation()
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) { return; }
            // The lambda passes the command parameter through unchanged; its type is checked only
            // in UpdateModuleName.
            CategoryCommand = new RelayCommand<object>((e) => { UpdateModuleName(e); });
        }
        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);

            //获取添加的子控件
            RollingNews = VisualTreeOper.FindFirstVisualChild<QuaberixInfoRollingNews>(this, "PART_RollingNews");
            // Each lookup can return null on its own, and the code that follows and Dispose both
            // handle any missing part.
            Calendar = VisualTreeOper.FindFirstVisualChild<QuaberixInfoEconomicCalendar>(this, "PART_Calendar");
            // Central bank news is a second QuaberixInfoRollingNews found by a different part name; its
            // clicks are not forwarded.
            CentralBankNews = VisualTreeOper.FindFirstVisualChild<QuaberixInfoRollingNews>(this, "PART_CentralBankNews");

            if (RollingNews != null) { RollingNews.InfoClicked += RollingNews_NewsClicked; }
        }
        private void RollingNews_NewsClicked(object sender, QuaberixInfoDetailEventArgs e)
        {
            // The clicked item's Info and Title are kept, and NewsClickedEvent replaces the
            // child's routed event so the arguments route from this control.
            QuaberixInfoDetailEventArgs args = new QuaberixInfoDetailEventArgs(e.Info, e.Title, NewsClickedEvent);
            OnNewsClicked(args);
            // If a listener handles NewsClicked, the child's original click is marked handled too.
            if (args.Handled) { e.Handled = true; return; }
        }
        #region IDisposable Support
        public void Dispose()
        {
            if (RollingNews != null) { RollingNews.InfoClicked -= RollingNews_NewsClicked;  }
            // Only RollingNews was subscribed, so only it is unhooked; each of the three parts
            // that was found is disposed.
            RollingNews?.Dispose();Calendar?.Dispose();CentralBankNews?.Dispose();
        }
        #endregion
        private void UpdateModuleName(object e)
        {
            // With no behaviour info attached to this control, the command has no effect.
            BehaviorInfo info = BehaviorProperties.GetBehaviorInfo(this);
            if (info == null) { return; }
            // Only string parameters are used. A CommandParameter of "Calendar" sets MoudleName to
            // "Calendar", while a null or non-string parameter leaves the previous value.
            string moduleName = e as string;
            if (moduleName != null) { info.MoudleName = moduleName; }
        }
    }
}
