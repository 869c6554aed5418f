/*
 * Holds one instrument-menu entry for the plugin configuration dialog: its name, contract, version
 * flag, help text and permitted sub-items. Only IsChecked and IsNew go through the base class's
 * GetValue/SetValue; the other properties are plain fields.
 */
using System.Collections.Generic;
using Bribebex.WPF.Core;
using Bribebex.Core;

namespace Bribebex.PTrade.Menu.Instrument.Models
{
	public class PluginConfigItem : BindableBase
	{
		private bool canCheck;

		private string name;

		private string contract;

		private string flag;

		private string instruction;

		private List<ConfigItem> items;

		/// <summary>
		/// Starts true from the constructor; SetCheckedItems sets it false for entries already
		/// present, which keeps them out of GetAddedItems and new-item marking.
		/// </summary>
		public bool CanCheck
		{
			get
			{
				return canCheck;
			}
			set
			{
				canCheck = value;
			}
		}

		public bool IsChecked
		{
			get
			{
				return GetValue(() => IsChecked);
			}
			set
			{
				SetValue(() => IsChecked, value);
			}
		}

		public bool IsNew
		{
			get
			{
				return GetValue(() => IsNew);
			}
			set
			{
				SetValue(() => IsNew, value);
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public string Contract
		{
			get
			{
				return contract;
			}
			set
			{
				contract = value;
			}
		}

		public string Flag
		{
			get
			{
				return flag;
			}
			set
			{
				flag = value;
			}
		}

		public string Instruction
		{
			get
			{
				return instruction;
			}
			set
			{
				instruction = value;
			}
		}

		public List<ConfigItem> Items
		{
			get
			{
				return items;
			}
			set
			{
				items = value;
			}
		}

		public PluginConfigItem()
		{
			canCheck = true;
		}
	}
}
