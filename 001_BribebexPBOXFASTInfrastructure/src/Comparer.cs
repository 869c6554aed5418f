using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 排序器
    /// </summary>
    public static class Comparer
    {
        /// <summary>
        /// 整数类型比较
        /// </summary>
        public static Func<object, object, int> IntComparer = (value1, value2) =>
        {
            //统一进行格式化
            if (value1 == null)
            {
                if (value2 == null)
                {
                    return 0;
                }
                // Null sorts before any non-null value.
                return -1;
            }
            if (value2 == null)
            {
                return 1;
            }
            // Padding to 8 makes numeric strings compare by value as text. For example, "12" vs
            // "9" becomes "00000012" vs "00000009", so 12 sorts after 9. Values longer than 8
            // characters are compared as plain text.
            string v1 = value1.ToString().PadLeft(8, '0');
            string v2 = value2.ToString().PadLeft(8, '0');
            return v1.CompareTo(v2.ToString());
        };
    }
}
