/*
 * Turns an HSLogLevel into its Chinese display label for one-way bindings; ConvertBack throws.
 */
using TORREBEX.Log;
using System;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Core.Converters
{
    /// <summary>
    /// 日志等级转换器
    /// </summary>
    public class LogLevelConverter : InstanceMarkupExtension<LogLevelConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The Error fallback is only a placeholder, because the switch runs only when value
            // really is an HSLogLevel.
            HSLogLevel logLevel = value is HSLogLevel ? (HSLogLevel)value : HSLogLevel.Error;
            if (value is HSLogLevel)
            {
                switch (logLevel)
                {
                    case HSLogLevel.Info:
                        return "信息";
                    case HSLogLevel.Warn:
                        return "警告";
                    case HSLogLevel.Error:
                        return "错误";
                }
            }
            // Input that is not an HSLogLevel, and HSLogLevel values other than Info, Warn and
            // Error, pass through unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
