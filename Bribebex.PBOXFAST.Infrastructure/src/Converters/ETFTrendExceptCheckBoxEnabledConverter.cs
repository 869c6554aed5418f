/*
 * Decides whether a checkbox-style control is enabled from two bound values: an option status and
 * an arbitrage record code, both compared as their ToString text. Only two status groups can
 * enable it, each with its own set of allowed codes; every other combination, and any null input,
 * yields false.
 */
using System;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class ETFTrendExceptCheckBoxEnabledConverter : InstanceMarkupExtension<ETFTrendButtonEnabledConverter>, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = false;
            // Needs at least two bound values; a null in either slot leaves the result false.
            if (values[0] != null && values[1] != null)
            {
                string optionBStatus = values[0].ToString();
                string arbitrageRecord = values[1].ToString();
                // Matches are exact and case-sensitive: a record bound as the integer 5 becomes
                // "5" and passes, while "05" does not.
                if (optionBStatus == "Exercised" || optionBStatus == "Expired")
                {
                    if (arbitrageRecord == "2" || arbitrageRecord == "5")
                    {
                        result = true;
                    }
                }
                else if (optionBStatus == "Stereotyped" || optionBStatus == "Lapsed")
                {
                    if (arbitrageRecord == "4" || arbitrageRecord == "14" || arbitrageRecord == "10")
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
