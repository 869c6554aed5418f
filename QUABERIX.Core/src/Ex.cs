using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;

namespace QUABERIX.Core
{
    /// <summary>
    /// 常用扩展方法
    /// </summary>
    public static class Ex
    {
        /// <summary>
        /// 转为可观察集合
        /// </summary>
        public static ObservableCollection<T> GoObservableCollection<T>(this IEnumerable<T> source)
        {
            return source == null ? new ObservableCollection<T>() : new ObservableCollection<T>(source);
        }

        /// <summary>
        /// 按键去重，保留每个键的第一个元素
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var seen = new HashSet<TKey>();
            foreach (var item in source)
            {
                if (seen.Add(keySelector(item)))
                    yield return item;
            }
        }

        /// <summary>
        /// 枚举的描述文本，无描述时为其名称
        /// </summary>
        public static string EnumToDesc(this Enum value)
        {
            string name = Enum.GetName(value.GetType(), value);
            FieldInfo field = name == null ? null : value.GetType().GetField(name);
            var attribute = field == null ? null : Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
            return attribute != null ? attribute.Description : value.ToString();
        }
    }
}
