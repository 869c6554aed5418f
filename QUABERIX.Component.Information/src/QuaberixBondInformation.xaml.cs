/*
 * A WPF composite control that holds a rolling-news, an announcement and a bond-calendar child.
 * Once its content is initialized it finds those children in its visual tree and re-raises their
 * click events as its own bubbling routed events. The static constructor registers those events
 * and the default style key once per type. The child handlers are attached in
 * OnComponentContentInitialized and removed again in Dispose, which also disposes every child that
 * was found.
 */
using QUABERIX.Core;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace QUABERIX.Component.Information
{
    public class QuaberixBondInformation : ComponentBase, IDisposable
    {
        #region  Controls

        /// <summary>滚动新闻控件</summary>
        public QuaberixInfoRollingNews RollingNews { get; private set; }

        /// <summary>公告控件</summary>
        public QuaberixInfoAnnouncement Announcement { get; private set; }

        /// <summary>投资日历控件</summary>
        public QuaberixInfoBondCalendar Calendar { get; private set; }
        #endregion

        #region Route Events

        /// <summary>公告列表单击 事件路由参数</summary>
        public static readonly RoutedEvent InfoClickedEvent;

        [Description("公告列表单击事件")]
        public event QuaberixInfoDetailEventHandler InfoClicked
        {
            // Handlers are stored by the WPF routed event system under InfoClickedEvent, not in a
            // delegate field. They run whenever RaiseEvent receives args carrying that event,
            // whether raised here or bubbling up from a descendant.
            add { AddHandler(InfoClickedEvent, value); }
            remove { RemoveHandler(InfoClickedEvent, value); }
        }

        protected virtual void OnInfoClicked(QuaberixInfoDetailEventArgs args)
        {
            // RaiseEvent routes by the RoutedEvent stored inside args, so callers must build args
            // with InfoClickedEvent, as OnInfo_Clicked does.
            RaiseEvent(args);
        }

        /// <summary>新闻列表单击事件路由参数</summary>
        public static readonly RoutedEvent NewsClickedEvent;

        [Description("新闻列表单击事件")]
        public event QuaberixInfoDetailEventHandler NewsClicked
        {
            add { AddHandler(NewsClickedEvent, value); }
            remove { RemoveHandler(NewsClickedEvent, value); }
        }

        protected virtual void OnNewsClicked(QuaberixInfoDetailEventArgs args)
        {
            RaiseEvent(args);
        }
        #endregion

        /// <summary>
        /// Runs once before any instance exists. The routed event fields are static readonly, so
        /// they can only be assigned here.
        /// </summary>
        static QuaberixBondInformation()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixBondInformation),
                new FrameworkPropertyMetadata(typeof(QuaberixBondInformation)));

            // With Bubble, the event starts at this control and travels up through its ancestors.
            InfoClickedEvent = EventManager.RegisterRoutedEvent("InfoClicked", RoutingStrategy.Bubble, typeof(QuaberixInfoDetailEventHandler), typeof(QuaberixBondInformation));
            NewsClickedEvent = EventManager.RegisterRoutedEvent("NewsClicked", RoutingStrategy.Bubble, typeof(QuaberixInfoDetailEventHandler), typeof(QuaberixBondInformation));
        }

        #region Commands

        public System.Windows.Input.ICommand BondCommand { get; set; }
        #endregion

        public QuaberixBondInformation()
        {
            // In the designer no command is created, so BondCommand stays null there.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // The command takes any object parameter and passes it unchanged to
            // OnBondCommandExecute.
            BondCommand = new TORREBEX.WPF.Core.RelayCommand<object>(OnBondCommandExecute);
        }

        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);

            // A lookup yields null when the template lacks a child of that type and name. Calendar
            // is only looked up and disposed, never subscribed to.
            RollingNews = VisualTreeOper.FindFirstVisualChild<QuaberixInfoRollingNews>(this, "QuaberixInfoRollingNews");
            Calendar = VisualTreeOper.FindFirstVisualChild<QuaberixInfoBondCalendar>(this, "QuaberixInfoBondCalendar");
            Announcement = VisualTreeOper.FindFirstVisualChild<QuaberixInfoAnnouncement>(this, "QuaberixInfoAnnouncement");

            // Each control's presence is checked separately before subscribing.
            if (Announcement != null)
                Announcement.InfoClicked += OnInfo_Clicked;
            if (RollingNews != null)
                RollingNews.InfoClicked += OnNews_Clicked;
        }

        /// <summary>
        /// Attached to RollingNews.InfoClicked only if RollingNews was found. Info and Title are
        /// copied into new args because the child's args carry the child's own routed event, not
        /// NewsClickedEvent.
        /// </summary>
        private void OnNews_Clicked(object sender, QuaberixInfoDetailEventArgs e)
        {
            // News and announcement clicks are re-raised as separate bubbling events, NewsClicked
            // and InfoClicked, so hosts can tell them apart; a handled outer event marks the inner
            // one handled.
            QuaberixInfoDetailEventArgs args = new QuaberixInfoDetailEventArgs(e.Info, e.Title, NewsClickedEvent);
            OnNewsClicked(args);
            if (args.Handled)
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Mirrors OnNews_Clicked for the announcement child, using InfoClickedEvent instead.
        /// </summary>
        private void OnInfo_Clicked(object sender, QuaberixInfoDetailEventArgs e)
        {
            QuaberixInfoDetailEventArgs args = new QuaberixInfoDetailEventArgs(e.Info, e.Title, InfoClickedEvent);
            // If no handler sets Handled, e is left untouched and keeps routing from the
            // announcement child.
            OnInfoClicked(args);
            if (args.Handled)
            {
                e.Handled = true;
                return;
            }
        }

        #region  IDisposable Support

        /// <summary>
        /// Each child is checked separately because any of the three lookups may have returned
        /// null.
        /// </summary>
        public void Dispose()
        {
            if (RollingNews != null)
            {
                // Removing the handler drops the child's reference back to this control through
                // OnNews_Clicked.
                RollingNews.InfoClicked -= OnNews_Clicked;
            }

            if (Announcement != null)
            {
                Announcement.InfoClicked -= OnInfo_Clicked;
            }
            RollingNews?.Dispose();
            Calendar?.Dispose();
            Announcement?.Dispose();
        }
        #endregion

        /// <summary>
        /// A string parameter overrides the module name on this control's behaviour info; other
        /// values, or no behaviour info, change nothing.
        /// </summary>
        private void OnBondCommandExecute(object model)
        {
            var eventInfo = BehaviorProperties.GetBehaviorInfo(this);
            if (eventInfo != null)
            {
                // The as cast gives null for non-strings. A parameter of 42 leaves MoudleName as
                // it was, while "Bond" replaces it.
                var name = model as string;
                if (name != null) eventInfo.MoudleName = name;
            }
        }
    }
}
