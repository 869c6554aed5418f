/*
 * Declares an attached boolean property named IsSelected that any WPF element can carry. It is
 * read and written through the static GetIsSelected and SetIsSelected pair, and it registers with
 * no default value or change callback.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PBOXFAST.MarketDetail.AttachProperties
{
    public class OptionalStockComboBoxHelper
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.RegisterAttached("IsSelected", typeof(bool), typeof(OptionalStockComboBoxHelper), new UIPropertyMetadata());

        public static bool GetIsSelected(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSelectedProperty);
        }

        public static void SetIsSelected(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSelectedProperty, value);
        }
    }
}
