/*
 * A WPF multi-value converter, also usable inline in XAML as a markup extension, that uses the
 * ConverterParameter text to pick one of several mappings. It reads only values[0] and turns it
 * into a Visibility, a string or a SolidColorBrush. A key that matches no branch yields null.
 * ConvertBack is not supported, so bindings must be one-way.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using System.Windows.Media;
using Bribebex.PTrade.Margin.Models;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Margin.Converters
{
    public class MarginStyleConverter : InstanceMarkupExtension<MarginStyleConverter>, IMultiValueConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MarginStyleConverter()
        {
            T7vU5H0NWo5tYqiUtG.tk5spK9WDR57Q2IlXS.auMUHwyzL8fEP();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Each branch that reads mode assigns it from values[0] first, so this initial value
            // never reaches a result.
            RepayBeltMode mode = RepayBeltMode.RepayByBuyStock;
            // A ConverterParameter must be set, because a null parameter throws here.
            string key = parameter.ToString();
            // The first two branches are inverses: a mode of None collapses the element here and
            // shows it in the next branch.
            if (key == OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(12528))
            {
                mode = (RepayBeltMode)values[0];
                return mode == RepayBeltMode.None ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
            if (key == OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(12574))
            {
                mode = (RepayBeltMode)values[0];
                return mode == RepayBeltMode.None ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
            if (key == OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(12616))
            {
                // values[0] must be a boxed bool; any other type makes this cast throw an
                // InvalidCastException.
                var valicking = (bool)values[0];
                if (!valicking)
                    return OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(12980);
                else
                    return OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(12990);
            }
            if (key == OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(12658))
            {
                mode = (RepayBeltMode)values[0];
                // Visible for None or RepayBySellStock; every other mode collapses the element.
                return mode == RepayBeltMode.None || mode == RepayBeltMode.RepayBySellStock ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
            if (key == OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(12710))
            {
                var borderching = (bool)values[0];
                if (!borderching)
                    return OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(13000);
                else
                    return OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(13008);
            }
            if (key == OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(12748))
            {
                var isbuy = (bool)values[0];
                // Both brushes are parsed and built on every call, even though only one of them is
                // returned.
                SolidColorBrush buybrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(13016)));
                SolidColorBrush sellbrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(13034)));
                if (isbuy)
                    return buybrush;
                else
                    return sellbrush;
            }
            if (key == OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(12792))
            {
                var foreching = (bool)values[0];
                SolidColorBrush greenbrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(13052)));
                SolidColorBrush whitebrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(13070)));
                if (!foreching)
                    return whitebrush;
                else
                    return greenbrush;
            }
            if (key == OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(12844))
            {
                TranserBs bs = (TranserBs)values[0];
                // Uses the same two color entries as the isbuy branch, so TranserBs.Buy gets the
                // same brush as isbuy true, and any other value gets the other brush.
                SolidColorBrush bsbuybrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(13016)));
                SolidColorBrush bssellbrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(13034)));
                if (bs == TranserBs.Buy)
                    return bsbuybrush;
                else
                    return bssellbrush;
            }
            if (key == OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(12884))
            {
                // Uses the same color entries as the foreching branch: Buy matches foreching true,
                // and any other TranserBs matches false.
                SolidColorBrush borderbsbuybrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(13052)));
                SolidColorBrush borderbssellbrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(13070)));
                if ((TranserBs)values[0] == TranserBs.Buy)
                    return borderbsbuybrush;
                else
                    return borderbssellbrush;
            }
            if (key == OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(12932))
            {
                mode = (RepayBeltMode)values[0];
                // The reverse of the RepayBySellStock branch's rule: only RepayByCash and
                // RepayByStock collapse the element, and None and every other mode show it.
                var vvv = mode == RepayBeltMode.RepayByCash || mode == RepayBeltMode.RepayByStock ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                return vvv;
            }
            // A key that matches no branch falls through to null, and WPF then uses null as the
            // bound value.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object ProvideValue(IServiceProvider serviceProvider)
        {

            // Defers entirely to the base markup extension, so XAML receives whatever object that
            // base supplies.
            return base.ProvideValue(serviceProvider);
        }
    }
}
