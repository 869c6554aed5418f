/*
 * Writes a number in Chinese numerals using the financial digit characters (壹, 貳, 叁 and so on).
 * Convert takes the integer part of the value's text and turns a leading minus into a 负 prefix. It
 * cuts the digits into groups of four from the right and joins them with 万 and 亿. ConvertDigit
 * sends each group to Converter2, Converter3 or Converter4 by its length, and these write every
 * digit through Converter1. Each layer first writes every digit with its unit, zeros included.
 * String replacements then drop units after 零 and shrink runs of 零, and Convert finally strips a
 * trailing 零.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    /// <summary>
    /// 阿拉伯数字（Integer、Double）转中文数字
    /// </summary>
    public class ArabToChineseConverter : InstanceMarkupExtension<ArabToChineseConverter>, IValueConverter
    {
        /// <summary>
        /// Numbers of up to 12 integer digits are handled. A longer digit string falls through
        /// every branch and gives an empty result, or just 负 for a negative value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Only the text before the first '.' is read, so 12.7 is written as 12, with no
            // rounding.
            string arabNumber = value.ToString().Split('.')[0]; //传过来要转的阿拉伯数字字串  
            string Strminus = string.Empty;
            //读出负号并截取负号
            if (arabNumber.StartsWith("-"))
            {
                arabNumber = arabNumber.Remove(0, 1);
                Strminus = "负";
            }
            // If no digits are left, as for "-" or ".5", the method skips to the 零 at the end,
            // without the 负.
            if (!string.IsNullOrEmpty(arabNumber))
            {
                int lth = arabNumber.Length;
                var chineseNumber = "";
                if (lth <= 4)
                {
                    chineseNumber = ConvertDigit(arabNumber);
                }
                else if (lth <= 8)
                {
                    string s = "";
                    // For 5 to 8 digits, the last four form the low group and the 1 to 4 digits
                    // before them go in front of 万. For example, 12345 gives 壹 and 貳千叁百肆十伍, joined
                    // as 壹万貳千叁百肆十伍.
                    s = arabNumber.Substring(lth - 4, 4);
                    chineseNumber = ConvertDigit(s);

                    s = arabNumber.Substring(0, lth - 4);
                    chineseNumber = ConvertDigit(s) + "万" + chineseNumber;

                    chineseNumber = chineseNumber.Replace("一万", "万");
                    chineseNumber = chineseNumber.Replace("零零", "零");
                    // A high group ending in 零, as in 壹十零万 for 100000, drops it before its unit.
                    chineseNumber = chineseNumber.Replace("零万", "万");
                }
                else if (lth <= 12) //12位数
                {
                    string s = "";
                    // For 9 to 12 digits, the last four form the low group, the four before them
                    // go before 万, and the remaining 1 to 4 go before 亿.
                    s = arabNumber.Substring(lth - 4, 4);
                    chineseNumber = ConvertDigit(s);

                    s = arabNumber.Substring(lth - 8, 4);
                    chineseNumber = ConvertDigit(s) + "万" + chineseNumber;

                    s = arabNumber.Substring(0, lth - 8);
                    chineseNumber = ConvertDigit(s) + "亿" + chineseNumber;

                    chineseNumber = chineseNumber.Replace("一亿", "亿");
                    chineseNumber = chineseNumber.Replace("一万", "零");
                    // A group ending in 零 drops it before its unit; an all-zero 万 group leaves one 零.
                    chineseNumber = chineseNumber.Replace("亿零万", "亿零");
                    chineseNumber = chineseNumber.Replace("零万", "万");
                    chineseNumber = chineseNumber.Replace("零亿", "亿");
                    // The pass runs twice because each Replace collapses pairs without rescanning,
                    // so 零零零 needs a second pass to become 零.
                    chineseNumber = chineseNumber.Replace("零零", "零");
                    chineseNumber = chineseNumber.Replace("零零", "零");
                }
                lth = chineseNumber.Length;
                if (lth >= 2)
                {
                    // Only the last two characters are checked. So 1000 arrives as 壹千零 and leaves
                    // as 壹千, and 100000000 arrives as 壹亿零 and leaves as 壹亿.
                    switch (chineseNumber.Substring(lth - 2, 2)) //去除尾部的零
                    {
                        case "零零":
                            chineseNumber = chineseNumber.Substring(0, lth - 2);
                            break;
                        case "十零":
                        case "百零":
                        case "千零":
                        case "万零":
                        case "亿零":
                            chineseNumber = chineseNumber.Substring(0, lth - 1);
                            break;
                    }
                }
                return Strminus + chineseNumber;
            }
            return "零";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 数字转汉字
        /// </summary>
        public string ConvertDigit(string str)
        {
            // Any group length other than 1 to 4 gives an empty string.
            int lth = str.Length;
            string strDigit = "";
            switch (lth)
            {
                case 1:
                    strDigit = this.Converter1(str);
                    break;
                case 2:
                    strDigit = this.Converter2(str);
                    break;
                case 3:
                    strDigit = this.Converter3(str);
                    break;
                case 4:
                    strDigit = this.Converter4(str);
                    break;
            }
            strDigit = strDigit.Replace("一十", "十");
            return strDigit;
        }

        /// <summary>
        /// 4位数转汉字
        /// </summary>
        public string Converter4(string str)
        {
            string s1 = str.Substring(0, 1);
            string s2 = str.Substring(1, 1);
            string s3 = str.Substring(2, 1);
            string s4 = str.Substring(3, 1);
            // Every position gets its unit even when the digit is zero. "1005" first becomes
            // 壹千零百零十伍, and then the passes below drop the units after 零 and shrink runs of 零.
            string strDigit = "" + Converter1(s1) + "千" + Converter1(s2) + "百" + Converter1(s3) + "十" + Converter1(s4);
            // Each unit after 零 is removed, so a zero digit is written as 零 alone. Three 零零 passes
            // then bring a run of up to four 零 down to one, because each pass only halves pairs.
            // For example, 0000 ends as 零.
            strDigit = strDigit.Replace("零千", "零");
            strDigit = strDigit.Replace("零百", "零");
            strDigit = strDigit.Replace("零十", "零");
            strDigit = strDigit.Replace("零零", "零");
            strDigit = strDigit.Replace("零零", "零");
            strDigit = strDigit.Replace("零零", "零");
            return strDigit;
        }

        /// <summary>
        /// 3位数转汉字
        /// </summary>
        public string Converter3(string str)
        {
            string s1 = str.Substring(0, 1);
            string s2 = str.Substring(1, 1);
            string s3 = str.Substring(2, 1);
            // For 100 this gives 壹百零十零, then 壹百零零, then 壹百零, and Convert later drops the trailing
            // 零.
            string strDigit = "" + Converter1(s1) + "百" + Converter1(s2) + "十" + Converter1(s3);
            strDigit = strDigit.Replace("零百", "零");
            strDigit = strDigit.Replace("零十", "零");
            strDigit = strDigit.Replace("零零", "零");
            strDigit = strDigit.Replace("零零", "零");
            return strDigit;
        }

        /// <summary>
        /// 2位数转汉字
        /// </summary>
        public string Converter2(string str)
        {
            string s1 = str.Substring(0, 1);
            string s2 = str.Substring(1, 1);
            // For 10 this gives 壹十零, and Convert later removes the trailing 零 through its 十零 case.
            string strDigit = "" + Converter1(s1) + "十" + Converter1(s2);
            strDigit = strDigit.Replace("叁忆", "零");
            strDigit = strDigit.Replace("零零", "零");
            return strDigit;
        }

        /// <summary>
        /// 单数字转换
        /// </summary>
        public string Converter1(string str)
        {
            // Any character other than 0 to 9 maps to an empty string and disappears from the
            // output.
            var strDigit = "";
            switch (str)
            {
                case "0":
                    strDigit = "零";
                    break;
                case "1":
                    strDigit = "壹"; //壹或一
                    break;
                case "2":
                    strDigit = "貳"; //貮，贰或二
                    break;
                case "3":
                    strDigit = "叁"; //叁或三
                    break;
                case "4":
                    strDigit = "肆"; //肆或四
                    break;
                case "5":
                    strDigit = "伍"; //伍或五
                    break;
                case "6":
                    strDigit = "陆"; //陆或六
                    break;
                case "7":
                    strDigit = "柒"; //柒或七
                    break;
                case "8":
                    strDigit = "捌"; //捌或八
                    break;
                case "9":
                    strDigit = "玖"; //玖或九
                    break;
            }
            return strDigit;
        }

        /// <summary>
        /// Returns this same instance, so using the class as a XAML markup extension yields the
        /// converter itself.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
