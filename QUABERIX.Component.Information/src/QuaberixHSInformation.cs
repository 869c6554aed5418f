/*
 * Turns a templated information panel into one place to listen for news clicks, and releases its
 * child parts when disposed. When the component content is initialized, it finds its
 * financial-news, rolling-news, calendar and new-shares parts by name. Clicks from the
 * financial-news part are raised again as InfoClicked, and clicks from the rolling-news part as
 * NewsClicked. Both are bubbling routed events that carry the clicked item and title, and a
 * Handled flag set by an outer handler is copied back to the child's event. Dispose detaches those
 * two subscriptions and then disposes whichever of the four parts were found. NewsCommand, created
 * in the constructor outside design mode, writes a string parameter into the behavior info
 * attached to the control.
 */
using QUABERIX.Core;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUABERIX.Common.Models;
using TORREBEX.WPF.Core;

namespace QUABERIX.Component.Information
{
    /// <summary>
    /// 资讯控件
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Style", "CSE0003:不能用 var 声明。需要标明类型。", Justification = "<挂起>")]
    public class QuaberixHSInformation : QUABERIX.Core.ComponentBase, IDisposable
    {
        /// <summary>
        /// 单击事件  
        /// </summary>
        [Description("财经新闻列表单击事件")]
        public event QuaberixInfoDetailEventHandler InfoClicked
        {
            // Handlers are stored with the routed-event system under InfoClickedEvent, so
            // ancestors that attach to that routed event also see it as it bubbles up from here.
            add { AddHandler(QuaberixHSInformation.InfoClickedEvent, value); }
            remove { RemoveHandler(QuaberixHSInformation.InfoClickedEvent, value); }
        }

        protected virtual void OnInfoClicked(QuaberixInfoDetailEventArgs args)
        {
            // RaiseEvent routes by the RoutedEvent stored in args, so InfoClicked handlers run
            // only for args built with InfoClickedEvent, as FinancialNews_InfoClicked does.
            this.RaiseEvent(args);
        }
        /// <summary>
        /// 单击事件新闻
        /// </summary>
        [Description("新闻列表单击事件")]
        public event QuaberixInfoDetailEventHandler NewsClicked
        {
            add { AddHandler(QuaberixHSInformation.NewsClickedEvent, value); }
            remove { RemoveHandler(QuaberixHSInformation.NewsClickedEvent, value); }
        }
        /// <summary>
        /// 资讯新闻
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnNewsClicked(QuaberixInfoDetailEventArgs args)
        {
            // Handlers run only for args built with NewsClickedEvent, as RollingNews_InfoClicked
            // does.
            this.RaiseEvent(args);
        }

        static QuaberixHSInformation()
        {
            // The registered names InfoDetailClicked and NewsDetailClicked differ from the CLR
            // event names, so anything that looks these routed events up by name must use the
            // registered strings.
            InfoClickedEvent = EventManager.RegisterRoutedEvent("InfoDetailClicked", RoutingStrategy.Bubble, typeof(QuaberixInfoDetailEventHandler), typeof(QuaberixHSInformation));
            NewsClickedEvent = EventManager.RegisterRoutedEvent("NewsDetailClicked", RoutingStrategy.Bubble, typeof(QuaberixInfoDetailEventHandler), typeof(QuaberixHSInformation));
            // Takes the default style, and with it the template that must supply the PART_
            // children looked up later, from a style keyed by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixHSInformation), new FrameworkPropertyMetadata(typeof(QuaberixHSInformation)));
        }


        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public QuaberixHSInformation()
            : base()
        {
            // In the designer the constructor stops here, so NewsCommand stays null there.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            this.NewsCommand = new RelayCommand<object>(NewsExcuete);
        }
        #endregion

        #region 路由事件指令
        /// <summary>
        /// 单击事件处理
        /// </summary>
        public static readonly RoutedEvent InfoClickedEvent;

        public static readonly RoutedEvent NewsClickedEvent;
        #endregion
        #region  变量属性

        /// <summary>
        /// 金融资讯（主题色）
        /// </summary>
        public QuaberixInfoFinancialNews FinancialNews { get; private set; }

        /// <summary>
        /// 快讯资讯（主题色）
        /// </summary>
        public QuaberixInfoRollingNews RollingNews { get; private set; }

        /// <summary>
        /// 日历
        /// </summary>
        public QuaberixInfoCalendar Calendar { get; private set; }

        /// <summary>
        /// 新股资讯新股
        /// </summary>
        public QuaberixInfoNewShares NewShares { get; private set; }

        /// <summary>
        /// 新股资讯指令
        /// </summary>
        public ICommand NewsCommand { get; set; }
        #endregion

        #region 重写模板

        /// <summary>
        /// 组件初始化
        /// </summary>
        /// <param name="e"></param>
        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);
            // Each lookup can return null when the template lacks that part, and the null checks
            // here and in Dispose then skip it. Only the two news parts get click subscriptions;
            // Calendar and NewShares are kept so that Dispose can release them.
            this.FinancialNews = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<QuaberixInfoFinancialNews>(this, "PART_FinancialNews");
            this.RollingNews = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<QuaberixInfoRollingNews>(this, "PART_RollingNews");
            this.Calendar = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<QuaberixInfoCalendar>(this, "PART_GalleryCalendar");
            this.NewShares = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<QuaberixInfoNewShares>(this, "PART_NewShares");
            if (this.FinancialNews != null)
            {
                this.FinancialNews.InfoClicked += FinancialNews_InfoClicked;
            }
            if (this.RollingNews != null)
            {
                this.RollingNews.InfoClicked += RollingNews_InfoClicked;
            }
        }
        /// <summary>
        /// 滚动新闻单击事件
        /// </summary>
        /// <param name="e"></param>
        /// <param name="o"></param>
        private void RollingNews_InfoClicked(object e, QuaberixInfoDetailEventArgs o)
        {
            // The child's args are not re-raised. A new args object copies Info and Title but
            // carries NewsClickedEvent, so listeners see this control's routed event.
            QuaberixInfoDetailEventArgs rtn = new QuaberixInfoDetailEventArgs(o.Info, o.Title, NewsClickedEvent);
            this.OnNewsClicked(rtn);
            // Handled is read after RaiseEvent returns, when every handler on the bubble route has
            // run, so the child learns whether an outer handler consumed the click.
            if (rtn.Handled)
            {
                o.Handled = true;
                return;
            }
        }
        /// <summary>
        /// 财经新闻单击事件
        /// </summary>
        /// <param name="e"></param>
        /// <param name="o"></param>
        private void FinancialNews_InfoClicked(object e, QuaberixInfoDetailEventArgs o)
        {
            QuaberixInfoDetailEventArgs rtn = new QuaberixInfoDetailEventArgs(o.Info, o.Title, InfoClickedEvent);
            this.OnInfoClicked(rtn);
            if (rtn.Handled)
            {
                o.Handled = true;
                return;
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // The two click handlers are removed before the parts are disposed, so the children no
            // longer refer back to this control's methods.
            if (this.FinancialNews != null)
            {
                this.FinancialNews.InfoClicked -= FinancialNews_InfoClicked;
            }
            if (this.RollingNews != null)
            {
                this.RollingNews.InfoClicked -= RollingNews_InfoClicked;
            }
            if (this.FinancialNews != null)
            {
                this.FinancialNews.Dispose();
            }
            if (this.RollingNews != null)
            {
                this.RollingNews.Dispose();
            }
            if (this.Calendar != null)
            {
                this.Calendar.Dispose();
            }
            if (this.NewShares != null)
            {
                this.NewShares.Dispose();
            }
        }
        #endregion

        private void NewsExcuete(object e)
        {
            // Without attached behavior info the command does nothing, and a non-string parameter
            // leaves MoudleName unchanged.
            BehaviorInfo info = QUABERIX.Core.BehaviorProperties.GetBehaviorInfo(this);
            if (info == null)
            {
                return;
            }
            if (e is string)
            {
                info.MoudleName = e as string;
            }
        }
    }
}
