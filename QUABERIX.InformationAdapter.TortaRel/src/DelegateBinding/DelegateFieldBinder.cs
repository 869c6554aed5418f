/*
 * Fills each public field of a type, picked by its TypeDef row number in the manifest module, with
 * a delegate of that same type wrapping a method resolved from the field's own metadata token; a
 * null target means the fields must be static.
 */
using System;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
namespace DelegateBinding
{
    internal class DelegateFieldBinder
    {
        internal static Module ManifestModule;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static DelegateFieldBinder()
        {
            ManifestModule = typeof(DelegateFieldBinder).Assembly.ManifestModule;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		internal static void BindDelegateFields(int typemdt)
				{
					Type type = ManifestModule.ResolveType(0x02000000 + typemdt);
					foreach (FieldInfo fieldInfo in type.GetFields())
					{
						// The resolved token is the field's full token plus 0x06000000, so each
						// field's token alone decides its method.
						MethodInfo methodInfo = (MethodInfo)ManifestModule.ResolveMethod(fieldInfo.MetadataToken + 0x06000000);
						fieldInfo.SetValue(null, Delegate.CreateDelegate(type, methodInfo));
					}
				}
				internal delegate void ObjectAction(object o);
    }

}
