/*
 * Lets XAML hand a callback to a ZaldeTroBrowser through a bindable dependency property. When the
 * behavior attaches, it subscribes to the browser's AfterBrowserCreated event. Each time that
 * event fires, it calls whatever handler the property holds at that moment and passes the browser
 * itself.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;

using ZaldeTroBrowser = TORREBEX.WPF.WebBrowser.ZaldeTroBrowser;

namespace Bribebex.PTrade.Stock.Advance.Selectors
{
    /// <summary>
    /// 算法区域事件行为
    /// </summary>
    public class AttachAlgoBrowserEventBehavior : Behavior<ZaldeTroBrowser>
    {
        /// <summary>
        /// 设置算法外部事件 浏览器参数
        /// </summary>
        public static readonly DependencyProperty AfterBrowserCreatedHandlerProperty =
            DependencyProperty.Register("AfterBrowserCreatedHandler",
            typeof(Action<ZaldeTroBrowser>), typeof(AttachAlgoBrowserEventBehavior));

        /// <summary>
        /// 浏览器初始化完成委托
        /// </summary>
        public Action<ZaldeTroBrowser> AfterBrowserCreatedHandler
        {
            // The event lambda reads this property when the event fires, not when the behavior
            // attaches, so a handler bound or replaced after attachment is still called; a null
            // value makes the event do nothing.
            get { return (Action<ZaldeTroBrowser>)GetValue(AfterBrowserCreatedHandlerProperty); }
            set { SetValue(AfterBrowserCreatedHandlerProperty, value); }
        }

        /// <summary>
        /// 附加事件
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            //浏览器初始化事件
            AssociatedObject.AfterBrowserCreated += (s, e) => AfterBrowserCreatedHandler?.Invoke(AssociatedObject);
        }
    }
}
