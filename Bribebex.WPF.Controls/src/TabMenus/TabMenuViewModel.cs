/*
 * Bindable flags that say whether the copy and close actions are enabled. Both are stored through
 * BindableBase's GetValue and SetValue, keyed by property expressions.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;

namespace TabMenus;

internal class TabMenuViewModel : BindableBase
{
	public bool EnableCopy
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return GetValue(() => EnableCopy);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetValue(() => EnableCopy, value);
		}
	}

	public bool EnableClose
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return GetValue(() => EnableClose);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetValue(() => EnableClose, value);
		}
	}
}
