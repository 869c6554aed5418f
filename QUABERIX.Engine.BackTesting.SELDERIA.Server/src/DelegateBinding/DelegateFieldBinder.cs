using System.Runtime.CompilerServices;

namespace DelegateBinding
{
	internal class DelegateFieldBinder
	{
		internal static System.Reflection.Module HostModule;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void BindDelegateFields(int typemdt)
		{
			// 33554432 is 0x02000000, the TypeDef table prefix, so typemdt is a row index: 5 gives
			// token 0x02000005.
			System.Type delegateType = HostModule.ResolveType(33554432 + typemdt);
			System.Reflection.MethodInfo method;
			foreach (System.Reflection.FieldInfo field in delegateType.GetFields())
			{
				// A field token 0x04000007 plus 0x06000000 gives 0x0A000007, a MemberRef token
				// with the same row number.
				method = (System.Reflection.MethodInfo)HostModule.ResolveMethod(field.MetadataToken + 100663296);
				// The target is null because only static fields can be filled.
				field.SetValue(null, (System.MulticastDelegate)System.Delegate.CreateDelegate(delegateType, method));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DelegateFieldBinder()
		{
			Bootstrapping.InitHelper.TriggerStaticInit();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static DelegateFieldBinder()
		{
			Bootstrapping.InitHelper.TriggerStaticInit();
			HostModule = typeof(DelegateFieldBinder).Assembly.ManifestModule;
		}

		internal delegate void StateCallback(object o);
	}
}
