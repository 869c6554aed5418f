/*
 * Builds the list of instrument-menu entries a user may add, filtered by run mode and rights, with
 * help text from a separate config. The constructor runs LoadInstructions before LoadItems because
 * LoadItems reads the dictionary LoadInstructions fills. SetCheckedItems locks entries already
 * present, GetAddedItems returns only newly ticked ones, and OnOpened stores the app version and
 * then flags entries newer than the stored version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Menu.Instrument.Models;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Menu.Instrument.ViewModels
{
	public class PluginConfigViewModel : Plugin
	{
		private static int appMinorVersion;

		private Dictionary<string, string> instructions;

		private string[] liteModeItems;

		public List<PluginConfigItem> Items
		{
			get
			{
				return GetValue(() => Items);
			}
			set
			{
				SetValue(() => Items, value);
			}
		}

		public bool IsOpenPopup
		{
			get
			{
				return GetValue(() => IsOpenPopup);
			}
			set
			{
				SetValue(() => IsOpenPopup, value);
			}
		}

		public string ItemInstruction
		{
			get
			{
				return GetValue(() => ItemInstruction);
			}
			set
			{
				SetValue(() => ItemInstruction, value);
			}
		}

		public ICommand OKCommand
		{
			get
			{
				return new DelegateCommand(Confirm);
			}
		}

		public ICommand CancelCommand
		{
			get
			{
				return new DelegateCommand(Cancel);
			}
		}

		public ICommand ShowHelpCommand
		{
			get
			{
				return new DelegateCommand<string>(ShowHelp);
			}
		}

		static PluginConfigViewModel()
		{
			appMinorVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location).FileMinorPart;
		}

		public PluginConfigViewModel()
		{
			// Only these names survive in lite or no-quote mode; the first is also the single
			// entry kept in swap mode.
			liteModeItems = new string[4]
			{
				ResourcePaths.Fl7Ceq4iy(248),
				ResourcePaths.Fl7Ceq4iy(258),
				ResourcePaths.Fl7Ceq4iy(270),
				ResourcePaths.Fl7Ceq4iy(284)
			};
			LoadInstructions();
			LoadItems();
		}

		private void Confirm()
		{
			TryClose(true);
		}

		private void Cancel()
		{
			TryClose(false);
		}

		private void ShowHelp(string e)
		{
			HelpHelper.ShowHelp(e);
		}

		public override void OnOpened()
		{
			// SaveSeenVersion writes under the same key and attribute GetLocalVersion reads, so
			// running it first means MarkNewItems compares flags against the version just written.
			SaveSeenVersion();
			MarkNewItems();
		}

		private void LoadItems()
		{
			Items = new List<PluginConfigItem>();
			foreach (ConfigItem i in base.Global.MenuConfig[ResourcePaths.Fl7Ceq4iy(370)].Items)
			{
				// When that service is enabled, the abnormal-behavior tool bypasses the swap, lite
				// and rights filters and gets no sub-item list, leaving its Items null.
				if (i.Key == Constant.TOOL_ABNORMAL_BEHAVIOR_RISK && AbnormalBehaviorRiskService.IsEnableAbnormalBehavior)
				{
					string value;
					PluginConfigItem item = new PluginConfigItem
					{
						Name = i.Name,
						Contract = i.GetAttribute(ResourcePaths.Fl7Ceq4iy(394)),
						Flag = i.GetAttribute(ResourcePaths.Fl7Ceq4iy(598)),
						Instruction = (instructions.TryGetValue(i.Name, out value) ? string.Format(ResourcePaths.Fl7Ceq4iy(622), value) : ResourcePaths.Fl7Ceq4iy(610))
					};
					Items.Add(item);
					continue;
				}
				if (base.Global.IsSwapMode && i.Name != ResourcePaths.Fl7Ceq4iy(248))
				{
					continue;
				}
				if (base.Global.RunMode.IsLiteOrNoQuote() && !liteModeItems.Contains(i.Name))
				{
					continue;
				}
				if (!HasRight(i, Constant.MENU_INSTRUMENT))
				{
					continue;
				}
				// Sub-items are checked against the parent's key rather than the menu id; an entry
				// with none gets an empty list.
				List<ConfigItem> list = new List<ConfigItem>();
				if (i.Items != null && i.Items.Count > 0)
				{
					foreach (ConfigItem subItem in i.Items)
					{
						if (HasRight(subItem, i.Key))
						{
							list.Add(subItem);
						}
					}
				}
				// Text is looked up by Name; a found text is wrapped with format resource 622,
				// otherwise resource 610 is used as is.
				string instruction;
				PluginConfigItem pluginItem = new PluginConfigItem
				{
					Name = i.Name,
					Contract = i.GetAttribute(ResourcePaths.Fl7Ceq4iy(394)),
					Flag = i.GetAttribute(ResourcePaths.Fl7Ceq4iy(598)),
					Instruction = (instructions.TryGetValue(i.Name, out instruction) ? string.Format(ResourcePaths.Fl7Ceq4iy(622), instruction) : ResourcePaths.Fl7Ceq4iy(610)),
					Items = list
				};
				Items.Add(pluginItem);
			}
		}

		private void LoadInstructions()
		{
			instructions = new Dictionary<string, string>();
			Config config = Config.Open(ResourcePaths.Fl7Ceq4iy(638));
			foreach (ConfigItem item in config[ResourcePaths.Fl7Ceq4iy(702)].Items)
			{
				// A duplicate key in that section makes Dictionary.Add throw, failing
				// construction.
				instructions.Add(item.Key, item.Value);
			}
		}

		private void MarkNewItems()
		{
			int localVersion = GetLocalVersion();
			foreach (PluginConfigItem item in Items)
			{
				if (item.CanCheck && IsNewerThan(item, localVersion) && !IsRecorded(item))
				{
					item.IsNew = true;
				}
			}
		}

		private int GetLocalVersion()
		{
			// A missing item or unparseable attribute leaves 0, so every non-negative Flag then
			// counts as newer.
			int localVersion = 0;
			ConfigItem item = base.Global.UserConfig.GetItem(ResourcePaths.Fl7Ceq4iy(564));
			if (item != null)
			{
				int.TryParse(item.GetAttribute(ResourcePaths.Fl7Ceq4iy(598)), out localVersion);
			}
			return localVersion;
		}

		private bool IsNewerThan(PluginConfigItem e, int i)
		{
			if (string.IsNullOrEmpty(e.Flag))
			{
				return false;
			}
			// An unparseable Flag becomes 0; equal versions count, so Flag 7 against stored 7 is
			// newer, against 8 it is not.
			int resultFlag = 0;
			int.TryParse(e.Flag, out resultFlag);
			return resultFlag >= i;
		}

		private bool IsRecorded(PluginConfigItem e)
		{
			ConfigItem item = base.Global.UserConfig.GetItem(ResourcePaths.Fl7Ceq4iy(564));
			if (item == null)
			{
				return false;
			}
			// Recorded means some child of the user-config item has the attribute equal to this
			// entry's Contract.
			return item.Items.Any((ConfigItem i) => i.GetAttribute(ResourcePaths.Fl7Ceq4iy(394)) == e.Contract);
		}

		public void SetCheckedItems(IEnumerable<string> contracts)
		{
			foreach (PluginConfigItem item in Items)
			{
				// Matched entries are ticked and locked, so GetAddedItems omits them and
				// MarkNewItems never flags them.
				if (contracts.Contains(item.Contract))
				{
					item.CanCheck = false;
					item.IsChecked = true;
				}
			}
		}

		public List<PluginConfigItem> GetAddedItems()
		{
			return (from i in Items
				where i.CanCheck && i.IsChecked
				select i).ToList();
		}

		private void SaveSeenVersion()
		{
			base.EventAggregator.GetEvent<PubSubEvent<ClearNoticeMessage>>().Publish(new ClearNoticeMessage
			{
				MenuId = Constant.MENU_INSTRUMENT
			});
			ConfigItem item = base.Global.UserConfig.SetItem(ResourcePaths.Fl7Ceq4iy(564), null);
			item.SetAttribute(ResourcePaths.Fl7Ceq4iy(598), appMinorVersion.ToString());
		}
	}
}
