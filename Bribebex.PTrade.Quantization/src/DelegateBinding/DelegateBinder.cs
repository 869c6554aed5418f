/*
 * Fills each public field of a type, found by metadata token, with a delegate built from a method
 * whose token is derived from that field's token.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DelegateBinding
{
	internal class DelegateBinder
	{
		internal delegate void ObjectCallback(object o);

		internal static Module ManifestModule;

		static DelegateBinder()
		{
			ManifestModule = typeof(DelegateBinder).Assembly.ManifestModule;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void BindDelegates(int typemdt)
		{
			// Adding the TypeDef table prefix 0x02000000 makes typemdt a row number, so 5 gives
			// token 0x02000005.
			Type type = ManifestModule.ResolveType(33554432 + typemdt);
			FieldInfo[] fields = type.GetFields();
			foreach (FieldInfo fieldInfo in fields)
			{
				MethodInfo methodInfo = (MethodInfo)ManifestModule.ResolveMethod(fieldInfo.MetadataToken + 0x6000000);
				fieldInfo.SetValue(null, Delegate.CreateDelegate(type, methodInfo));
			}
		}
	}
}
