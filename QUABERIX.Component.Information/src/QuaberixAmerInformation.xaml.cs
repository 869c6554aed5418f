/*
 * Re-raises clicks from an embedded rolling-news control as this component's own bubbling
 * NewsClicked routed event. Once the component content is initialized, it finds a
 * QuaberixInfoRollingNews child by name and subscribes to its InfoClicked. Each click is re-raised
 * with the same Info and Title, and if a handler marks it handled, the original click is marked
 * handled too. Dispose detaches the handler and disposes the child.
 */
using QUABERIX.Core;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QUABERIX.Component.Information
{
    public class QuaberixAmerInformation : ComponentBase, IDisposable
    {
        #region Route Events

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
        /// Sets the default style key so the control's look comes from the theme style keyed by
        /// this type. NewsClicked is registered with bubble routing, so handlers on ancestor
        /// elements receive it.
        /// </summary>
        static QuaberixAmerInformation()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixAmerInformation),
                new FrameworkPropertyMetadata(typeof(QuaberixAmerInformation)));

            NewsClickedEvent = EventManager.RegisterRoutedEvent("NewsClicked", RoutingStrategy.Bubble, typeof(QuaberixInfoDetailEventHandler), typeof(QuaberixAmerInformation));
        }

        #region Commands

        public ICommand CategoryCommand { get; set; }
        #endregion

        public QuaberixAmerInformation()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
        }

        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);

            // If no child named QuaberixInfoRollingNews is found, RollingNews stays null and no
            // clicks are forwarded.
            RollingNews = VisualTreeOper.FindFirstVisualChild<QuaberixInfoRollingNews>(this, "QuaberixInfoRollingNews");
            if (RollingNews != null)
            {
                RollingNews.InfoClicked += OnInfo_Clicked;
            }
        }

        private void OnInfo_Clicked(object sender, QuaberixInfoDetailEventArgs e)
        {
            QuaberixInfoDetailEventArgs args = new QuaberixInfoDetailEventArgs(e.Info, e.Title, NewsClickedEvent);
            OnNewsClicked(args);
            // Copies Handled back so the rolling-news control's other listeners see that the click
            // was consumed.
            if (args.Handled)
            {
                e.Handled = true;
                return;
            }
        }

        #region  IDisposable Support


        /// <summary>滚动新闻控件</summary>
        public QuaberixInfoRollingNews RollingNews { get; private set; }

        public void Dispose()
        {         
            if (RollingNews != null)
            {
                RollingNews.InfoClicked -= OnInfo_Clicked;
            }
            RollingNews?.Dispose();
        }
        #endregion
    }
}
