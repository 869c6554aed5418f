/*
 * Fills the public static fields of a delegate type with delegates built from metadata tokens
 * resolved in the assembly's manifest module, which the static constructor caches.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DelegateResolution
{
    internal class DelegateResolver
    {
        internal static Module manifestModule;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResolveDelegates(int typemdt)
        {
            // Builds a TypeDef token from the row number, e.g. 5 becomes 0x02000005.
            Type manifestType = manifestModule.ResolveType(0x02000000 + typemdt);
            MethodInfo method;
            foreach (FieldInfo field in manifestType.GetFields())
            {
                // A field token 0x04000003 plus 0x06000000 gives 0x0A000003, the MemberRef row
                // with the same number as the field.
                method = (MethodInfo)manifestModule.ResolveMethod(field.MetadataToken + 0x06000000);
                field.SetValue(null, (MulticastDelegate)Delegate.CreateDelegate(manifestType, method));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DelegateResolver()
        {
            T7vU5H0NWo5tYqiUtG.tk5spK9WDR57Q2IlXS.auMUHwyzL8fEP();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static DelegateResolver()
        {
            T7vU5H0NWo5tYqiUtG.tk5spK9WDR57Q2IlXS.auMUHwyzL8fEP();

            manifestModule = typeof(DelegateResolver).Assembly.ManifestModule;
        }

        internal delegate void ProxyDelegate(object o);
    }
}
