/*
 * Builds an option-user trade plugin that pairs an entrust panel with a query group panel and
 * routes keyboard shortcuts. The panels come from saved menu settings when they exist and are
 * otherwise built as defaults. The settings lookup receives a filter that keeps only entrust
 * records whose EntrustBS is '1'.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using static EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9;

namespace Bribebex.PTrade.Option.ViewModels;

[Export("CoveredLockingViewModel", typeof(IPlugin))]
[NeedUser(UserType = UserType.Option)]
[PartCreationPolicy(CreationPolicy.NonShared)]
public class CoveredLockingViewModel : TradePlugin
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public CoveredLockingViewModel()
	{
		UpdateGroup(136);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void InitialPanels()
	{
		SettingMenuPlugin settingMenuPlugin = TradeHelper.GetSettingMenuPlugin(aX7VyJWgQi(3464), base.OptionUser.NodeType, CreateEntrustFilters());
		// Without saved settings, InitialDefaultPanels builds both panels, and the early return
		// stops the settings plugin's panels from replacing them.
		if (!settingMenuPlugin.HasSetting)
		{
			InitialDefaultPanels();
			return;
		}
		base.EntrustPanel = settingMenuPlugin.EntrustPanel;
		base.QueryGroupPanel = settingMenuPlugin.QueryGroupPanel;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override async Task<bool> HandleShortcut(IShortcut shortcut)
	{
		switch (shortcut.Key)
		{
		case "Enter":
		{
			// Current may be null, in which case nothing is refreshed, yet the key still counts as
			// handled.
			Task refresh = base.QueryGroupPanel.Current?.OnRefresh();
			if (refresh != null)
			{
				await refresh;
			}
			break;
		}
		case "F1":
		case "F2":
		case "F3":
		case "F4":
		case "F5":
		case "F6":
		case "F7":
		case "F9":
		case "Delete":
		case "Escape":
		case "F10":
		case "F11":
			// These keys are reported as not handled and never reach the base handler.
			return false;
		case "F12":
			ShortcutPublish(shortcut);
			break;
		default:
			return await base.HandleShortcut(shortcut);
		}
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void InitialDefaultPanels()
	{
		// The default entrust panel is the locking variant, which sets LockDirection to '1'.
		base.EntrustPanel = new CoveredLockingPanelViewModel();
		base.QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>(aX7VyJWgQi(3514));
		IQueryPlugin queryPlugin = (IQueryPlugin)IoC.Get<IPlugin>(aX7VyJWgQi(3566));
		queryPlugin.Title = aX7VyJWgQi(3612);
		queryPlugin.ShowRefresh = false;
		base.QueryGroupPanel.Panels.Add(queryPlugin);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private Dictionary<string, Predicate<object>> CreateEntrustFilters()
	{
		return new Dictionary<string, Predicate<object>>
		{
			{
				aX7VyJWgQi(3624),
				(object o) => (o as OptionQryEntrustResponse).EntrustBS == '1'
			}
		};
	}
}
