/*
 * Keeps a grid scrolled to its last row whenever its items collection changes, unless the grid has
 * keyboard focus. It finds the ScrollViewer named "scr" once the grid has loaded. It watches
 * ItemsSource so that each new source raising change notifications gets a handler. The focus
 * events toggle the isEnabled flag that those handlers check.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Interactivity;
using DevExpress.Xpf.Grid;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Collections.Specialized;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Core.Behaviors
{
    /// <summary>
    ///  自动滑到表格最后一行
    /// </summary>
    public class AutoScrollToEndBehavior : Behavior<GridControl>
    {
        ScrollViewer sv;
        bool isEnabled = true;//指标是否可滑动表格
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.GotFocus += AssociatedObject_GotFocus;
            AssociatedObject.LostFocus += AssociatedObject_LostFocus;

            AssociatedObject.Loaded += (a, b) =>
             {
                 // Stays null if no ScrollViewer named "scr" is found, and then the ScrollToEnd
                 // call below does nothing.
                 this.sv = VisualHelper.FindVisualChild<ScrollViewer>(AssociatedObject, "scr");
             };
            DependencyPropertyDescriptor.FromProperty(GridControl.ItemsSourceProperty, typeof(GridControl)).AddValueChanged(AssociatedObject, (a, b) =>
              {
                  var notify = AssociatedObject.ItemsSource as INotifyCollectionChanged;
                  // Sources that do not raise collection change notifications are not followed.
                  if (notify == null) return;
                  notify.CollectionChanged += (c, d) =>
                   {
                       if (!isEnabled) return;
                       Execute.BeginOnUIThread(async () =>
                       {
                           // Scrolling is posted to the UI thread and delayed 100 ms, so it runs
                           // after the change notification has returned rather than inside it.
                           await Task.Delay(100);
                           this.sv?.ScrollToEnd();
                       });
                   };
              });
        }

        protected override void OnDetaching()
        {
            AssociatedObject.GotFocus -= AssociatedObject_GotFocus;
            AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
            base.OnDetaching();
        }

        private void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            isEnabled = false;
        }
        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            isEnabled = true;
        }
    }
}
