using Bribebex.WPF.Core.MarkupExtensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Controls;
using Bribebex.PBOXFAST.StrategyMonitor.Models;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PBOXFAST.StrategyMonitor.Converters
{
    /// <summary>
    /// ·ÖÎöÇ°¶Ë´¦ÀíÌå¶ÔÏóÖÐÌåµÄconfig£¬siteºÍresult¶ÔÏó£¬È¡³öÈ«²¿²ÎÊýÐÅÏ¢£¬ÓÃÓÚ½áºÏÇ°¶ËViewÏÔÊ¾ÒýÆð×¢ÊÍ
    /// </summary>
    public class StrategyToParametersConverter : InstanceMarkupExtension<StrategyToParametersConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // ²ÉÓÃPropertyDescriptor£¬ÎÞÈÝ¼æÈÝ¶à·Ö¸´È¨¼Æ·ÖÐÐÇéÐÎ
                var params_ = new List<Property>();
                // Properties are read through TypeDescriptor, so display names and categories come
                // from attributes or custom type descriptors.
                Type type = value.GetType();   // Æ¾¾İÌå¶ÔÏó»ñÈ¡Ãû³ÆºÍ²ÎÊý
                List<string> visibleParameters = new List<string>(); // ¼¯ºÏËµÃ÷ÇøÓò£¬¼Ç¼isvisible²ÎÊýµØÖ·£¬ÓÃÓÚ¾ö¶Ï ¼¯ºÏ¶ÔÏó ÏÔÊ¾Ìæ»»£¨½ö¼ÇÂ¼ÆäÎÞchildren²ÎÊý£¬¾ù¾ßÓÐcategory²ÎÊý£©
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(type))
                {
                    //¸ù¾ÝÊôÐÔprpÊÇ·ñÊÇIGroupable×ÓÀà¸ø³öÏàÓ¦ÎªGroup»òPropertyµÄÊýÁ¿£¬Ôö¼Óµ½items
                    if (property.DisplayName != property.Name)
                    {
                        // Only properties whose DisplayName differs from their Name are listed;
                        // the rest only contribute visibility keys.
                        var p = new Property(value, property);@params_.Add(p);
                    }
                    else { Property p = new Property(value, property); if (!string.IsNullOrEmpty(p.VisibilityParameter)) visibleParameters.Add(p.VisibilityParameter); }
                }
                // ´¦Àíchildren£¨ÓÉCategoryÊôÐÔÈ·¶¨£¬itemsÖÐÓëgroups.headercontent for div tagÏàî§µÄÎªgroup¶ÔÏó²»±»ÏÔÊ¾£¬ÆäËû¾ÓÓÚ¸Ã¶ÔÏóÏÂ²ãµÄÊôÐÔÏÔÊ¾ÎªËüµÄchildren£©
                foreach (var param in @params_)
                {
                    // A parameter's children are the entries whose Category equals its Name; an
                    // enum switch (which sets the visibility keys, e.g. DrawdownType) also has
                    // every entry whose VisibilityValue is in the collected keys, so those rows are
                    // re-read when it changes.
                    param.Children = @params_.Where((p) => { return p.Category == param.Name || (param.PropertyType.IsEnum && visibleParameters.Contains(p.VisibilityValue)); }).ToList();
                }
                // The list still holds every entry, including those that are also children of
                // another entry.
                return @params_;
            }
            // A null strategy gives a null list instead of an empty one.
            return null;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
