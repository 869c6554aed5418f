/*
 * Shows an arbitrage direction value as text for WPF bindings, and turns a selected string pair
 * back into an ArbitrageDirectionEnum member by its key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using SELLAFEN.Common;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class ArbitrageDirectionEnumConvert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null bound value shows as an empty string instead of failing.
            if (value == null) return "";
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a KeyValuePair<string,string> whose Key is a member name; another
            // type fails the cast and an unknown name makes Enum.Parse throw.
            return   (ArbitrageDirectionEnum)Enum.Parse(typeof(ArbitrageDirectionEnum), ((KeyValuePair<string, string>)value).Key.ToString());
        }
    }
}
