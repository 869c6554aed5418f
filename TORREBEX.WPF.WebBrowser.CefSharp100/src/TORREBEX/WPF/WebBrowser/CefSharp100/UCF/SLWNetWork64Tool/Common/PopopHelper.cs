/*
 * An attached property set on a Popup makes it follow the window that holds a chosen target
 * element. When the property changes, the window of the new target gets handlers for
 * LocationChanged and SizeChanged, and the old target's window loses them. Each handler makes the
 * popup reposition itself. A ConditionalWeakTable gives each popup one refresher for as long as
 * the popup lives. Because of that, the same delegates are added and removed, and -= matches what
 * += attached.
 */
#nullable enable

using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Reflection;
using System.Runtime.CompilerServices;


namespace TORREBEX.WPF.WebBrowser.CefSharp100.UCF.SLWNetWork64Tool.Common
{
    public class PopopHelper
    {
        private static readonly ConditionalWeakTable<DependencyObject, PopupRefresher> Refreshers =
            new ConditionalWeakTable<DependencyObject, PopupRefresher>();

        public static readonly DependencyProperty PopupPlacementTargetProperty =
            DependencyProperty.RegisterAttached("PopupPlacementTarget", typeof(DependencyObject), typeof(PopopHelper),
                new PropertyMetadata(null, OnPopupPlacementTargetChanged));

        public static DependencyObject GetPopupPlacementTarget(DependencyObject obj)
        {
            return (DependencyObject)obj.GetValue(PopupPlacementTargetProperty);
        }

        public static void SetPopupPlacementTarget(DependencyObject obj, DependencyObject value)
        {
            obj.SetValue(PopupPlacementTargetProperty, value);
        }

        private static void OnPopupPlacementTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs element)
        {
            try
            {
                // If the property is set on something other than a Popup, the refresher holds
                // null.
                var refresher = Refreshers.GetValue(d, key => new PopupRefresher(key as Popup));
                if (element.NewValue is DependencyObject)
                {
                    DependencyObject ctrl = element.NewValue as DependencyObject;

                    // A target not yet in a window gives null, and then nothing is subscribed.
                    var parentWindow = Window.GetWindow(ctrl);
                    if (parentWindow != null)
                    {
                        parentWindow.LocationChanged += refresher.RefreshPopupPosition;
                        parentWindow.SizeChanged += refresher.RefreshPopupSize;
                    }
                }
                // The new window is subscribed before the old one is removed. If both targets
                // share a window, that window goes from one handler to two and back to one, so it
                // keeps exactly one.
                if (element.OldValue != null)
                {
                    DependencyObject ctrl = element.OldValue as DependencyObject;
                    var parentWindow = Window.GetWindow(ctrl);
                    if (parentWindow != null)
                    {
                        parentWindow.LocationChanged -= refresher.RefreshPopupPosition;
                        parentWindow.SizeChanged -= refresher.RefreshPopupSize;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private sealed class PopupRefresher
        {
            private readonly Popup? _pop;

            public PopupRefresher(Popup? pop)
            {
                _pop = pop;
            }

            public void RefreshPopupPosition(object? sender, EventArgs e)
            {
                // Looks up a non-public instance method of Popup, named by the string that call
                // returns, and invokes it with no arguments on the stored popup. The lookup runs
                // again on every event.
                MethodInfo info = typeof(System.Windows.Controls.Primitives.Popup).GetMethod(nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(15466), BindingFlags.Instance | BindingFlags.NonPublic);
                info.Invoke(_pop, null);
            }

            public void RefreshPopupSize(object? sender, SizeChangedEventArgs e)
            {
                // A size change is handled the same way as a move.
                RefreshPopupPosition(sender, e);
            }
        }

    }

}
