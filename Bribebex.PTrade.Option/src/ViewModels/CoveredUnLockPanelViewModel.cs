/*
 * Defines an entrust panel exported through MEF, created anew for each import, that sets
 * LockDirection to '2', the counterpart of the locking panel's '1'.
 */
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Option.Models;

namespace Bribebex.PTrade.Option.ViewModels;

[Export("CoveredUnLockPanelViewModel", typeof(IPlugin))]
[PartCreationPolicy(CreationPolicy.NonShared)]
public class CoveredUnLockPanelViewModel : CoveredEntrustPanel
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public CoveredUnLockPanelViewModel()
	{
		base.LockDirection = '2';
	}
}
