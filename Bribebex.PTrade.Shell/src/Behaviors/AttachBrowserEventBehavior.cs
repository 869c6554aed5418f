/*
 * Forwards the hosted ZaldeTroBrowser's AfterBrowserCreated event to a bindable callback, so XAML
 * can hand the created browser to other code. OnAttached subscribes once, and each event passes
 * AssociatedObject, not the sender, to whatever handler the property holds at that moment.
 */
using TORREBEX.WPF.WebBrowser;
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Bribebex.PTrade.Shell.Behaviors {
    /// <summary>
    /// webBrowser
    /// </summary>
    public class AttachBrowserEventBehavior : Behavior<ZaldeTroBrowser> {
        public static readonly DependencyProperty AfterBrowserCreatedHandlerProperty = DependencyProperty.Register("AfterBrowserCreatedHandler", typeof(Action<ZaldeTroBrowser>), typeof(AttachBrowserEventBehavior));

        /// <summary>
        /// webbrowser创建完成的事件
        /// </summary>
        public Action<ZaldeTroBrowser> AfterBrowserCreatedHandler {
            get { return (Action<ZaldeTroBrowser>)GetValue(AfterBrowserCreatedHandlerProperty); }
            set { SetValue(AfterBrowserCreatedHandlerProperty, value); }
        }

        protected override void OnAttached() {
            base.OnAttached();

            base.AssociatedObject.AfterBrowserCreated += AssociatedObject_AfterBrowserCreated;
        }

        void AssociatedObject_AfterBrowserCreated(object sender, EventArgs e) {
            // With no handler set, the event is ignored; a handler bound after attaching still
            // receives later events.
            if (AfterBrowserCreatedHandler != null)
                AfterBrowserCreatedHandler(base.AssociatedObject);
        }
    }
}
