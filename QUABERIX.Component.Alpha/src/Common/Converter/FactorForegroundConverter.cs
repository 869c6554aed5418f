/*
 * Chooses a tree item's foreground from application resources: entries whose data-belong value is
 * "prd" get the ordinary tree foreground, and anything else gets the test-result title foreground.
 * Convert accepts either an AlphaTreeItem or a raw value turned into text, and both paths end in
 * GetForeground. Null and empty values always take the ordinary foreground, as do folders and
 * items with children. TryFindResource returns null when a key is missing rather than throwing.
 */
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace QUABERIX.Component.Alpha.Common.Converter
{
    /// <summary>
    /// 构造新的转换器依据data中的类比进行区分color
    /// 统一转换值和背景
    /// </summary>
    public class FactorForegroundConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Application.Current.TryFindResource("TreeViewItemForeground");
            else if (value.GetType() != typeof(AlphaTreeItem))
            {
                // string.Concat yields the value's ToString text, e.g. an int 5 becomes "5", which
                // is not "prd" and so gets the test-result colour.
                if (string.IsNullOrEmpty(string.Concat(value)))
                    return Application.Current.TryFindResource("TreeViewItemForeground");
                return GetForeground(string.Concat(value));
            }
            else
            {
                AlphaTreeItem treeItem = value as AlphaTreeItem;
                if ((treeItem.Children != null && treeItem.Children.Count > 0) || treeItem.IsFolder)
                    return Application.Current.TryFindResource("TreeViewItemForeground");
                else return GetForeground(treeItem.DataBelong);
            }
        }

        private object GetForeground(string dataBelong)
        {

            if (dataBelong != "prd")
            {
                return Application.Current.TryFindResource("QuaberixAlphaTestResultTitleForeground");
            }
            else
            {
                return Application.Current.TryFindResource("TreeViewItemForeground");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
