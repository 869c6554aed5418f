using System;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Bribebex.Core
{
    /// <summary>
    /// 枚举辅助类
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// 获取枚举的注释文本
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDescription(this Enum value)
        {
            Type type = value.GetType();
            // Enum.GetName returns null for a value with no named member, such as a combined flags
            // value; such a value falls back to ToString.
            string name = Enum.GetName(type, value);
            FieldInfo fieldInfo = name == null ? null : type.GetField(name);
            if (fieldInfo != null && Attribute.GetCustomAttribute(fieldInfo, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
            {
                return attribute.Description;
            }
            else
            {
                // Without a Description attribute the member name is returned, so the output is
                // always non-empty for a named member.
                return value.ToString();
            }
        }

        /// <summary>
        /// 尝试从描述转换为值
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryParse<T>(string description, out T value)
        {
            // GetFields also walks the public static members of a non-enum T; only fields carrying
            // a matching Description are considered.
            foreach (FieldInfo field in typeof(T).GetFields())
            {
                if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute &&
                    attribute.Description == description)
                {
                    // Enum fields are static, so the instance argument is null.
                    value = (T)field.GetValue(null);
                    return true;
                }
            }

            // On no match the value is default(T), which for an enum is the member with value
            // zero.
            value = default;
            return false;
        }
    }
}
