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
            // Values that parse as numbers are compared by value, so 12 sorts after 9 and
            // 100000000 after 99999999; other values are padded to 8 and compared as plain text.
            string v1 = value1.ToString();
            string v2 = value2.ToString();
            decimal d1, d2;
            if (decimal.TryParse(v1, out d1) && decimal.TryParse(v2, out d2))
            {
                return d1.CompareTo(d2);
            }
            return v1.PadLeft(8, '0').CompareTo(v2.PadLeft(8, '0'));
        };
    }
}
