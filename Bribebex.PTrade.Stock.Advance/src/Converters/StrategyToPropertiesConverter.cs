/*
 * Turns a strategy object into a list of Property wrappers read through TypeDescriptor. Properties
 * whose DisplayName differs from their Name make up the returned list. The remaining properties
 * are kept aside only as candidates for unit properties. Each returned Property then has its
 * Children and its UnitProperty linked from these two lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Data;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Stock.Advance.Converters
{
    public class StrategyToPropertiesConverter : InstanceMarkupExtension<StrategyToPropertiesConverter>, IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                 
                var propertyGroup = new List<Property>();
                Type type = value.GetType();
                List<Property> propertyItems = new List<Property>();
                // A property without a DisplayNameAttribute has a DisplayName equal to its Name,
                // so it goes to propertyItems and never appears in the returned list.
                foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(type))
                {
                    if (pd.DisplayName != pd.Name)
                    {
                        Property p = new Property(value, pd);
                        propertyGroup.Add(p);
                    }
                    else
                    {
                        Property p = new Property(value, pd);
                        propertyItems.Add(p);
                    }
                }
                foreach (var param in propertyGroup)
                {
                    // Children are drawn from the same top-level list, matched where Category
                    // equals the parent's Name. As a result, a child also remains in the returned
                    // list itself.
                    param.Children = propertyGroup.Where(p => p.Category == param.Name).ToList();
                    // FirstOrDefault returns null when no plain property matches UnitPropertyName.
                    // If several match, the first one is used.
                    param.UnitProperty = propertyItems.FirstOrDefault(p => p.Name == param.UnitPropertyName);
                }


                return propertyGroup;
            }
            // A null strategy gives null rather than an empty list.
            return null;
        }



        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
