using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Adapts the shared Comparer.IntComparer delegate to IComparer&lt;string&gt; so padded numeric
    /// ordering can be used in sorts.
    /// </summary>
    public class IntComparer : IComparer<string>
    {

        /// <summary>
        /// 一般的逻辑为：
        /// 如果相等，返回0
        /// 如果x>y，返回1
        /// 如果x<y，返回-1
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public int Compare(string value1, string value2)
        {
            return Comparer.IntComparer(value1, value2);
        }

    }
}
