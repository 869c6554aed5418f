/*
 * Turns a bound value into a name-to-text dictionary for a list control. The value's runtime type
 * picks the entries, not the value itself, so every member of an enum is listed whichever member
 * is bound. Convert uses a fixed table for KLinePeriod and reflection over the type's fields
 * otherwise; ConvertBack is not supported.
 */
using Bribebex.WPF.Core.MarkupExtensions;
using System;
using System.Reflection;
using System.Windows.Data;
using QUABERIX.Common.Models;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;

namespace Bribebex.PBOXFAST.StrategyMonitor.Converters
{
    /// <summary>
    /// Ã¶¾ÙÀàÐÍ×ª»»Îª¼ÓÔØµ½ComboBoxÖÐµÄListÐÍ
    /// </summary>
    public class EnumToListConverter : InstanceMarkupExtension<EnumToListConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Keys are field names and values are the display text.
            var lst = new Dictionary<string, string>();
            // A null value is passed through before GetType is called.
            if (value == null)
                return value;
            Type t = value.GetType();
            // KLinePeriod gets a hand-written table instead of reflection, so its entries come
            // from FillKLinePeriods rather than from the enum's members or attributes.
            if (t == typeof(KLinePeriod))    //Èç¹ûÎªK¶şÀàÐÍ£¬ÔòÌâÊ¾¹ÉÆ±¼ÛÇ°Í¼£¬¸²ÎÇÈ¨´¦Àí
                FillKLinePeriods(ref lst);
            else
                FillEnumDescriptions(t, ref lst);  //»ñÈ¡Ã¶¾ÙÀàÐÍ×Ö·û´®ÁÐ±í²¢·µ»Ø
            return lst;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The list is one-way; any write-back through the binding throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// »ñÈ¡Ã¶¾ÙÀàÐÍ×Ö·û´®ÁÐ±í
        /// </summary>
        /// <param name="t"></param>
        /// <param name="lst"></param>
        private void FillEnumDescriptions(Type t, ref Dictionary<string, string> lst)
        {
            // For an enum, the public static fields are its members.
            foreach (var field in t.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                // Only the first DescriptionAttribute on the field is read, with inherit false. A
                // member without one shows its own name, so a member Daily with no attribute
                // yields Daily -> Daily.
                var att = field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (att != null && att.Length > 0)
                    lst.Add(field.Name, (att[0] as DescriptionAttribute).Description);
                else
                    lst.Add(field.Name, field.Name);
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so every key in this table must stay distinct.
        /// </summary>
        private void FillKLinePeriods(ref Dictionary<string, string> lst)
        {
            lst.Add("BeforeRight", "Ç°¸´È¨");
            lst.Add("AfterRight", "ºó¸´È¨");
            lst.Add("KLineExists", "ÎÞÈ¨¼Û");
            lst.Add("QianzZFFQ", "Ç°×Ö·ûÐý×ªÌô");
            lst.Add("HouzZFFQ", "ºó×Ö·ûÐý×ªÌô");
            lst.Add("QianTZFFQ", "Ç°Ìô×ÖÐý·¨Á¬Ðø");
            lst.Add("HouTZFF", "ºóÌô×Ö·þÎñÈÈÃÅ");
            lst.Add("PingFLZ", "Æ½·ÖÁ¦Õù");
        }
    }
}
