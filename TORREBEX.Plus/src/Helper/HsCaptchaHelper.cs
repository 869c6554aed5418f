/*
 * Copies the Value of an HsCaptcha into the attached string property Captcha, so that callers can
 * read or bind it from there. Setting Attach to true copies Value once and registers a
 * value-changed listener through a DependencyPropertyDescriptor. Unloaded and Loaded lambdas share
 * a captured flag: unloading removes the listener, and loading adds it back and copies Value
 * again.
 */
using TORREBEX.WPF.Controls;
using System.Windows;

namespace TORREBEX.Plus.Helper
{
    public static class HsCaptchaHelper
    {
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(HsCaptchaHelper), new FrameworkPropertyMetadata(default(bool), (e, o) =>
            {
                HsCaptcha control = e as HsCaptcha;
                // Only a change to true on an HsCaptcha does any work; other targets and changes
                // to false fall through.
                if (control != null && (bool)o.NewValue)
                {
                    e.SetValue(CaptchaProperty, control.Value);
                    // The descriptor subscription is removed on Unloaded and restored on Loaded;
                    // setting true twice adds a second listener.
                    var descriptor = System.ComponentModel.DependencyPropertyDescriptor
  .FromProperty(HsCaptcha.ValueProperty, typeof(HsCaptcha));
                    System.EventHandler handler = (sender, args) => e.SetValue(CaptchaProperty, control.Value);
                    descriptor.AddValueChanged(control, handler);
                    // Starts true because the listener was just added; the flag keeps repeated
                    // Unloaded or Loaded events from removing or adding the listener twice.
                    bool subscribed = true;
                    control.Unloaded += (s, a) =>
                    {
                        if (subscribed)
                        {
                            descriptor.RemoveValueChanged(control, handler);
                            subscribed = false;
                        }
                    };
                    control.Loaded += (s, a) =>
                    {
                        if (!subscribed)
                        {
                            descriptor.AddValueChanged(control, handler);
                            subscribed = true;
                            // Value may have changed while no listener was attached, so it is
                            // copied again here.
                            e.SetValue(CaptchaProperty, control.Value);
                        }
                    };
                }
            }
        ));

        public static bool GetAttach(DependencyObject obj) => (bool)obj.GetValue(AttachProperty);

        public static void SetAttach(DependencyObject obj, bool value) => obj.SetValue(AttachProperty, value);

        /// <summary>
        /// Returns null until Attach is set to true on an HsCaptcha, because Captcha is registered
        /// without a default value.
        /// </summary>
        public static string GetCaptcha(DependencyObject obj) => (string)obj.GetValue(CaptchaProperty);

        public static void SetCaptcha(DependencyObject obj, string value) => obj.SetValue(CaptchaProperty, value);

        public static readonly DependencyProperty CaptchaProperty  =
                DependencyProperty.RegisterAttached("Captcha", typeof(string), typeof(HsCaptchaHelper));
    }
}
