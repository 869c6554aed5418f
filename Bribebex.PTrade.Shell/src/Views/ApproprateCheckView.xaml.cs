/*
 * Code-behind for a CWindow whose ListBox passes mouse-wheel scrolling up to the containers around
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// ApproprateCheckView.xaml 的交互逻辑
    /// </summary>
    public partial class ApproprateCheckView : CWindow
    {
        public ApproprateCheckView()
        {
            InitializeComponent();
        }
        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Handling the tunneling preview event stops the ListBox's inner scroll viewer from
            // taking the wheel.
            e.Handled = true;
            MouseWheelEventArgs e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            e2.RoutedEvent = UIElement.MouseWheelEvent;
            e2.Source = sender;
            // The handler must be attached to a ListBox, or this cast throws.
            var parent = ((System.Windows.Controls.ListBox)sender);
            // The bubbling wheel event starts at the ListBox, above its inner scroll viewer, so an
            // enclosing container scrolls instead.
            parent.RaiseEvent(e2);
        }
    }
}
