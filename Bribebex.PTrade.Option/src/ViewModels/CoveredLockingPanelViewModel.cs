/*
 * Defines an entrust panel exported through MEF, with a new instance for each import, that differs
 * from the unlock panel only by setting LockDirection to '1'.
 */
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Option.Models;

namespace Bribebex.PTrade.Option.ViewModels;

[Export("CoveredLockingPanelViewModel", typeof(IPlugin))]
[PartCreationPolicy(CreationPolicy.NonShared)]
public class CoveredLockingPanelViewModel : CoveredEntrustPanel
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public CoveredLockingPanelViewModel()
	{
		base.LockDirection = '1';
	}
}
