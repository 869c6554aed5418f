/*
 * Answers with a bool whether the bound tag text contains the converter parameter, falling back to
 * DefaultValue when there is no tag.
 */
using System;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class QuaberixQuoteBidOfferTagToVisibilityConverter : InstanceMarkupExtension<QuaberixQuoteBidOfferTagToVisibilityConverter>, IValueConverter
    {
        /// <summary>
        /// This is the result for a null or empty value; it is true unless set otherwise in XAML.
        /// </summary>
        public bool DefaultValue { get; set; }

        public QuaberixQuoteBidOfferTagToVisibilityConverter()
        {
            DefaultValue = true;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || string.IsNullOrEmpty(value.ToString())) return DefaultValue;

            // This is a substring test, so tag "BO" with parameter "B" gives true; the parameter
            // must be non-null here.
            return value.ToString().Contains(parameter.ToString());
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
