/*
 * Converts an object to T, returning defaultValue whenever the conversion throws.
 */
using System;
using System.Runtime.CompilerServices;

namespace Bribebex.Core
{
    /// <summary>
    /// 对象辅助类
    /// </summary>
    public static class ObjectHelper
    {
        /// <summary>
        /// 类型转换
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T CastTo<T>(this object value, T defaultValue = default)
        {
            try
            {
                var type = typeof(T);
                // A nullable target converts to its underlying type, so int? is handled like int.
                type = Nullable.GetUnderlyingType(type) ?? type;

                if (type.IsEnum)
                {
                    // Enums and Guids are parsed from ToString. A null value throws here and so
                    // yields defaultValue through the catch.
                    return (T)Enum.Parse(type, value.ToString());
                }
                else if (type == typeof(Guid))
                {
                    return (T)(object)Guid.Parse(value.ToString());
                }
                else
                {
                    // Only this branch checks explicitly for null and DBNull.
                    if (value == null || Convert.IsDBNull(value))
                        return defaultValue;
                    else
                        return (T)Convert.ChangeType(value, type);
                }
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
