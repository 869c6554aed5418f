/*
 * Turns a numeric code bound from the view, together with a location keyword passed as the
 * converter parameter, into a relative upload save path ending in "/origin". Each of the four
 * recognized keywords yields either its own fixed sandbox folder or the code prefixed by a
 * keyword-specific number. ProvideValue returns the instance itself, so markup can use it directly
 * as a converter, and only the forward direction is supported.
 */
namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    #region 命名空间引用
    using System;
    using System.Windows.Data;
    using System.Globalization;
    using Bribebex.WPF.Core.MarkupExtensions;
    #endregion

    /// <summary>
    /// 文件上传保存路径转换器
    /// </summary>
    public class QuerySecuSavePathConverter : InstanceMarkupExtension<QuerySecuSavePathConverter>, IValueConverter
    {
        /// <summary>
        /// 文件上传保存路径转换
        /// </summary>
        /// <param name="value">整型，采编库路径encode</param>
        /// <param name="targetType">无用</param>
        /// <param name="parameter">目标路径,整形字符串</param>
        /// <param name="culture">无用</param>
        /// <returns>对应保存路径</returns>
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Both value and parameter must be non-null, because ToString is called on each before
            // any check.
            string sPath = value.ToString();
            string sLocation = parameter.ToString();
            string rtn = "";
            // A parameter matching none of the four cases falls to default, and the method returns
            // an empty string.
            switch (sLocation)
            {
                case "360":
                    // int.Parse runs before the length check, so a non-integer value throws even
                    // when it is nine characters long. For example, value 191 or 123456789 takes
                    // this branch and gives the sandbox path.
                    if (int.Parse(sPath) == 191 || sPath.Length == 9)
                    {
                        rtn = "360沙箱/origin";
                    }
                    else
                    {
                        // The code is appended as text, not added, so value 5 gives "805/origin"
                        // and value 15 gives "8015/origin".
                        rtn = string.Format("80{0}/origin", sPath);
                    }

                    break;
                case "神偷":
                    if (int.Parse(sPath) == 191 || sPath.Length == 9)
                    {
                        rtn = "神偷沙箱/origin";
                    }
                    else
                    {
                        rtn = string.Format("127{0}/origin", sPath);
                    }

                    break;
                case "鸟哥":
                    if (int.Parse(sPath) == 191 || sPath.Length == 9)
                    {
                        rtn = "鸟哥沙箱/origin";
                    }
                    else
                    {
                        rtn = string.Format("129{0}/origin", sPath);
                    }

                    break;
                case "卡饭":
                    if (int.Parse(sPath) == 191 || sPath.Length == 9)
                    {
                        rtn = "卡饭沙箱/origin";
                    }
                    else
                    {
                        rtn = string.Format("131{0}/origin", sPath);
                    }

                    break;
                default:
                    break;
            }

            return rtn;
        }

        /// <summary>
        /// 该方法没有实现
        /// </summary>
        /// <param name="value">无用</param>
        /// <param name="targetType">无用</param>
        /// <param name="parameter">无用</param>
        /// <param name="culture">无用</param>
        /// <returns>无用</returns>
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Bindings that use this converter must be one-way, because writing a value back
            // throws.
            throw new NotSupportedException();
        }

        #region InstanceMarkupExtension

        //实现标记扩展类中，返回类的实例
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        #endregion
    }
}
