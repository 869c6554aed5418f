/*
 * Defines a bool attached property, ShowBackground, whose change callback gives a TreeViewItem
 * with child items a transparent background. The static Get and Set pair lets XAML attach it to an
 * element.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
namespace Bribebex.PTrade.Quantization.Views
{
    public class TreeViewItemHelper
    {
        public static readonly DependencyProperty ShowBackgroundProperty = DependencyProperty.RegisterAttached("ShowBackground", typeof(bool), typeof(TreeViewItemHelper), new PropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));

        public static bool GetShowBackground(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShowBackgroundProperty);
        }

        public static void SetShowBackground(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowBackgroundProperty, value);
        }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tvi = d as TreeViewItem;
            // A change in either direction triggers this, because the new value is not read. A
            // leaf item, or an item whose children arrive after the change, keeps its background.
            if (tvi != null && tvi.Items.Count > 0)
            {
                tvi.Background = new SolidColorBrush(Colors.Transparent);
            }
        }
    }
}
