/*
 * Narrows a dictionary of split type options passed as the converter parameter, returning it whole
 * when the bound flag is true and otherwise only the four entries listed in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class SplitTypeFilterConverter : InstanceMarkupExtension<SplitTypeFilterConverter>, IValueConverter
    {
        /// <summary>
        /// These are the keys the filter keeps, compared by exact string equality.
        /// </summary>
        private string[] _filterItem;

        public SplitTypeFilterConverter()
        {
            _filterItem = new string[]{"SplitType|NoSplit","SplitType|AmountDecSplit", "SplitType|RandomSplit",
            "SplitType|FixedAmountSplit" };
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter is Dictionary<string, string> enumDic)
            {
                // Only a bool true returns the full dictionary, as the same instance; false, null
                // or any other value falls through to the filtered copy.
                if (value is bool isSd && isSd)
                {
                    return enumDic;
                }

                return enumDic.Where(a => _filterItem.Contains(a.Key)).ToDictionary(pair => pair.Key, pair => pair.Value);
            }
            // Any other parameter type gives an empty dictionary, not null.
            return new Dictionary<string,string>();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
