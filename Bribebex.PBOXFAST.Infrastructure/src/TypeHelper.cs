using System;

namespace Bribebex.PBOXFAST.Infrastructure
{
    internal static class TypeHelper
    {
        /// <summary>
        /// The type's name, with its namespace when fullName is set.
        /// </summary>
        public static string Type2Name(Type type, bool fullName)
        {
            return fullName ? type.FullName : type.Name;
        }
    }
}
