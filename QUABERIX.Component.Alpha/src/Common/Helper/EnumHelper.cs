/*
 * Turns enum values into display text from their DescriptionAttribute, or the member name when
 * none is set. GetDescription caches each value. When a value's ToString names no single field, as
 * with combined flags, GetDescriptions splits it on commas and describes each member. Both paths
 * end in the FieldInfo overload.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Collections.Concurrent;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    /// <summary>
    /// Enum扩展类
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// Keyed by enum value, so each value is described once and later calls read the cached
        /// text.
        /// </summary>
        private static ConcurrentDictionary<Enum, string> _ConcurrentDictionary = new ConcurrentDictionary<Enum, string>();
        /// <summary>
        /// 获取枚举变量值的 Description 属性
        /// </summary>
        public static string GetDescription(this Enum @this)
            => _ConcurrentDictionary.GetOrAdd(@this, key =>
            {
                var type = key.GetType();
                FieldInfo info = type.GetField(key.ToString());
                if (info == null) return GetDescriptions(key);

                // 获取枚举常数的说明特性
                return GetDescription(info);
            });
        public static string GetDescriptions(this Enum @this, string separator=",")
        {
            string[] strNames = @this.ToString().Split(new char[] {','});
            string[] result = new string[strNames.Length];

            Type t = @this.GetType();
            for(int i = 0; i < strNames.Length; i++) 
            {
                FieldInfo info = t.GetField(strNames[i].Trim());
                // An unmatched name, such as the digits of an undefined value, leaves a null slot
                // that string.Join writes as empty.
                if (info == null) continue;

                result[i] = GetDescription(info);
            }

            return string.Join(separator, result);
        }

        internal static string GetDescription(FieldInfo field)
        {
            Attribute attr = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute), false);
            return attr == null ? field.Name : ((DescriptionAttribute)attr).Description;
        }
    }
}
