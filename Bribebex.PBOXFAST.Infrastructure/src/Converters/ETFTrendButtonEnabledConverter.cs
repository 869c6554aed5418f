/*
 * Decides whether a button is enabled from three bound values: a state, a content value and a
 * control name, each compared by its string form. Convert first picks a branch by control name,
 * then looks the state up in that branch's switch, and two branches also test the content. Null
 * input, an unknown control name or an unlisted state falls through to false. ConvertBack throws,
 * so only source-to-target bindings work, and ProvideValue returns this same object, so XAML
 * markup usage yields this converter.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    /// <summary>
    /// The class declares no fields, so one instance can serve any number of bindings; the result
    /// depends only on the values passed to Convert.
    /// </summary>
    public class ETFTrendButtonEnabledConverter : InstanceMarkupExtension<ETFTrendButtonEnabledConverter>, IMultiValueConverter
    {
        /// <summary>
        /// Reads values[0] as the state, values[1] as the content and values[2] as the control
        /// name, so the binding needs at least three entries; fewer throws
        /// IndexOutOfRangeException. Extra entries are ignored. The result is a boxed bool,
        /// whatever targetType asks for.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // False is the default answer for every path that does not set it, including null
            // inputs, unknown control names and states missing from a switch.
            var retVal = false;
            // WPF passes DependencyProperty.UnsetValue rather than null for an unresolved source;
            // that object is not null, so it is converted by ToString, matches no case and gives
            // false.
            if (values[0] != null && values[1] != null && values[2] != null)
            {
                var state = values[0].ToString();
                var content = values[1].ToString();
                var ctrlName = values[2].ToString();
                // String == is ordinal and case-sensitive, so "control_0" matches no branch and
                // yields false. For CONTROL_0, every listed state enables the button except
                // STATE_3 and STATE_7.
                if (ctrlName == "CONTROL_0")
                {
                    switch (state)
                    {
                        case "STATE_0":
                        case "STATE_1":
                        case "STATE_2":
                        case "STATE_4":
                        case "STATE_5":
                        case "STATE_6":
                        case "STATE_8":
                        case "STATE_9":
                            retVal = true;
                            break;
                        // These cases set false, which is already the default, so removing them
                        // would not change the result.
                        case "STATE_3":
                        case "STATE_7":
                            retVal = false;
                            break;
                    }
                }
                else if (ctrlName == "CONTROL_1")
                {
                    switch (state)
                    {
                        case "STATE_7":
                            retVal = true;
                            break;
                        case "STATE_0":
                        case "STATE_1":
                        case "STATE_2":
                        case "STATE_3":
                        case "STATE_4":
                        case "STATE_5":
                        case "STATE_6":
                        case "STATE_8":
                        case "STATE_9":
                            retVal = false;
                            break;
                    }
                }
                else if (ctrlName == "CONTROL_2")
                {
                    switch (state)
                    {
                        case "STATE_0":
                        case "STATE_5":
                            retVal = true;
                            break;
                        case "STATE_2":
                            // The check at the top guarantees content is non-null here. For
                            // example, state "STATE_2" with content "CONTENT_0" gives false, while
                            // any other content, including an empty string, gives true.
                            retVal = content != "CONTENT_0";
                            break;
                        case "STATE_1":
                        case "STATE_3":
                        case "STATE_4":
                        case "STATE_6":
                        case "STATE_7":
                        case "STATE_8":
                        case "STATE_9":
                            retVal = false;
                            break;
                    }
                }
                else if (ctrlName == "CONTROL_3")
                {
                    switch (state)
                    {
                        case "STATE_0":
                        case "STATE_3":
                            retVal = true;
                            break;
                        case "STATE_1":
                        case "STATE_2":
                        case "STATE_4":
                        case "STATE_5":
                        case "STATE_6":
                        case "STATE_7":
                        case "STATE_8":
                        case "STATE_9":
                            retVal = false;
                            break;
                    }
                }
                else if (ctrlName == "CONTROL_4")
                {
                    switch (state)
                    {
                        case "STATE_0":
                        case "STATE_2":
                        case "STATE_4":
                        case "STATE_5":
                            retVal = true;
                            break;
                        case "STATE_1":
                        case "STATE_3":
                        case "STATE_6":
                        case "STATE_7":
                        case "STATE_8":
                        case "STATE_9":
                            retVal = false;
                            break;
                    }
                }
                else if (ctrlName == "CONTROL_5")
                {
                    switch (state)
                    {
                        case "STATE_0":
                        case "STATE_2":
                        case "STATE_5":
                            retVal = true;
                            break;
                        case "STATE_1":
                        case "STATE_3":
                        case "STATE_4":
                        case "STATE_6":
                        case "STATE_7":
                        case "STATE_8":
                        case "STATE_9":
                            retVal = false;
                            break;
                    }
                }
                else if (ctrlName == "CONTROL_6")
                {
                    switch (state)
                    {
                        case "STATE_1":
                        case "STATE_7":
                            retVal = true;
                            break;
                        case "STATE_0":
                        case "STATE_2":
                        case "STATE_3":
                        case "STATE_4":
                        case "STATE_5":
                        case "STATE_6":
                        case "STATE_8":
                        case "STATE_9":
                            retVal = false;
                            break;
                    }
                }
                else if (ctrlName == "CONTROL_7")
                {
                    switch (state)
                    {
                        case "STATE_0":
                        case "STATE_1":
                        case "STATE_2":
                        case "STATE_3":
                        case "STATE_4":
                        case "STATE_5":
                        case "STATE_6":
                        case "STATE_7":
                        case "STATE_8":
                        case "STATE_9":
                            retVal = false;
                            break;
                    }
                }
                else if (ctrlName == "CONTROL_8")
                {
                    switch (state)
                    {
                        case "STATE_1":
                        case "STATE_6":
                        case "STATE_8":
                        case "STATE_9":
                            retVal = true;
                            break;
                        case "STATE_0":
                        case "STATE_2":
                        case "STATE_3":
                        case "STATE_4":
                        case "STATE_5":
                        case "STATE_7":
                            retVal = false;
                            break;
                    }
                }
                else if (ctrlName == "CONTROL_9")
                {
                    switch (state)
                    {
                        case "STATE_1":
                        case "STATE_6":
                        case "STATE_9":
                            retVal = true;
                            break;
                        case "STATE_0":
                        case "STATE_2":
                        case "STATE_3":
                        case "STATE_4":
                        case "STATE_5":
                        case "STATE_7":
                        case "STATE_8":
                            retVal = false;
                            break;
                    }
                }
                else if (ctrlName == "CONTROL_10")
                {
                    switch (state)
                    {
                        case "STATE_0":
                            retVal = true;
                            break;
                        case "STATE_1":
                        case "STATE_2":
                        case "STATE_3":
                        case "STATE_4":
                        case "STATE_5":
                        case "STATE_6":
                        case "STATE_7":
                        case "STATE_8":
                        case "STATE_9":
                            retVal = false;
                            break;
                    }
                }
                else if (ctrlName == "CONTROL_11")
                {
                    switch (state)
                    {
                        case "STATE_1":
                        case "STATE_9":
                            retVal = true;
                            break;
                        case "STATE_6":
                            // For example, state "STATE_6" with content "CONTENT_1" gives false,
                            // and any other content gives true. The content value is compared only
                            // here and for CONTROL_2 in STATE_2.
                            retVal = content != "CONTENT_1";
                            break;
                        case "STATE_0":
                        case "STATE_2":
                        case "STATE_3":
                        case "STATE_4":
                        case "STATE_5":
                        case "STATE_7":
                        case "STATE_8":
                            retVal = false;
                            break;
                    }
                }
                else if (ctrlName == "CONTROL_12")
                {
                    switch (state)
                    {
                        case "STATE_1":
                        case "STATE_7":
                            retVal = true;
                            break;
                        case "STATE_0":
                        case "STATE_2":
                        case "STATE_3":
                        case "STATE_4":
                        case "STATE_5":
                        case "STATE_6":
                        case "STATE_8":
                        case "STATE_9":
                            retVal = false;
                            break;
                    }
                }
            }
            // Each path reaches this line with a plain bool. It is boxed as object, which suits a
            // bound IsEnabled property.
            return retVal;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Any binding that pushes a value from the target back to the source calls this method
            // and gets an exception, so bindings using this converter must be one-way.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returning this object means the XAML element that names this converter gets the
        /// converter itself as its value, ready to be set as a binding's Converter.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
