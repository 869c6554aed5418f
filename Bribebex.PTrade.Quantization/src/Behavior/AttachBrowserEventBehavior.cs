/*
 * Lets XAML hand a callback to a ZaldeTroBrowser. On attach, the behavior subscribes to the
 * control's AfterBrowserCreated event, and each time that event fires it calls the bound
 * AfterBrowserCreatedHandler. On detach, it removes the subscription.
 */
using System.Windows;
using System.Windows.Interactivity;

using TORREBEX.WPF.WebBrowser;

namespace Bribebex.PTrade.Quantization.Behavior {
  /// <summary>
  /// 为HsWebBrowser附加事件处理器
  /// </summary>
  public class AttachBrowserEventBehavior : Behavior<ZaldeTroBrowser> {
    /// <summary>
    /// A dependency property, so the handler can be set by binding rather than only in code.
    /// </summary>
    public static readonly DependencyProperty AfterBrowserCreatedHandlerProperty = DependencyProperty.Register("AfterBrowserCreatedHandler", typeof(System.Action<ZaldeTroBrowser>), typeof(AttachBrowserEventBehavior));
    public System.Action<ZaldeTroBrowser> AfterBrowserCreatedHandler {
      get { return (System.Action<ZaldeTroBrowser>)GetValue(AfterBrowserCreatedHandlerProperty); }
      set { SetValue(AfterBrowserCreatedHandlerProperty, value); }
    }

    protected override void OnAttached() {
      base.OnAttached();

      AssociatedObject.AfterBrowserCreated += AssociatedObject_AfterBrowserCreated;
    }

    protected override void OnDetaching() {
      AssociatedObject.AfterBrowserCreated -= AssociatedObject_AfterBrowserCreated;

      base.OnDetaching();
    }

    void AssociatedObject_AfterBrowserCreated(object sender, System.EventArgs e) {
      // Passes the attached control, not the event sender. If no handler is set, the event is
      // ignored.
      AfterBrowserCreatedHandler?.Invoke(AssociatedObject);
    }
  }
}
