using Bribebex.PTrade.Core;
using System;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
namespace Bribebex.PTrade.SystemSetting.ViewModels
{
	/// <summary>
	/// Each import of this contract name gets a new instance (NonShared), so the shortcut values
	/// are read again for every page that opens.
	/// </summary>
	[Export("TradeShortcutsViewModel", typeof(Bribebex.PBOXFAST.Infrastructure.IConfigPlugin))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class TradeShortcutsViewModel : Bribebex.PTrade.Core.ConfigPlugin
	{
		public Bribebex.PTrade.Core.IShortcut PrevInputShortcut
		{
			get
			{
				// The lambda names the property, so the stored value is keyed by this property's
				// name; each setter goes through SetValue like the other properties.
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => PrevInputShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => PrevInputShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut NextInputShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => NextInputShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => NextInputShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut ValueUpShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => ValueUpShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => ValueUpShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut ValueDownShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => ValueDownShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => ValueDownShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut EntrustShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => EntrustShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => EntrustShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut WithdrawAllShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => WithdrawAllShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => WithdrawAllShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut WithdrawCheckedShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => WithdrawCheckedShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => WithdrawCheckedShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut WithdrawBuyShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => WithdrawBuyShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => WithdrawBuyShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut WithdrawSellShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => WithdrawSellShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => WithdrawSellShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut WithdrawLastShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => WithdrawLastShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => WithdrawLastShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut WithdrawCodeShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => WithdrawCodeShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => WithdrawCodeShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut FlashBuyShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => FlashBuyShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => FlashBuyShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut FlashSellShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => FlashSellShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => FlashSellShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut FocusCodeShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => FocusCodeShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => FocusCodeShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut FocusEntrustGridShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => FocusEntrustGridShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => FocusEntrustGridShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut FocusDealGridShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => FocusDealGridShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => FocusDealGridShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut FocusPositionGridShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => FocusPositionGridShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => FocusPositionGridShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut FocusCapitalGridShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => FocusCapitalGridShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => FocusCapitalGridShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut PositionToSellShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => PositionToSellShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => PositionToSellShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut CheckedEntrustShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => CheckedEntrustShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => CheckedEntrustShortcut), value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut RefreshShortcut
		{
			get
			{
				return GetValue<IShortcut>((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => RefreshShortcut));
			}
			set
			{
				SetValue((System.Linq.Expressions.Expression<Func<IShortcut>>)(() => RefreshShortcut), value);
			}
		}

		public override void OnOpened()
		{
			// All shortcut values are read from ShortcutService each time the page opens, so
			// values left unsaved from an earlier opening are replaced.
			ShortcutInit();
		}

		public override void SaveConfig()
		{
			SaveShortcutSetting();
		}

		private void ShortcutInit()
		{
			// Each property is read with a literal key string, which is separate from the property
			// name. Renaming a property does not change the key, and changing a key here reads a
			// different entry. For example, PrevInputShortcut is filled from "PrevInput", the
			// property name without the "Shortcut" suffix; every line below follows the same
			// pattern. The order of these reads has no effect on each other, since each line sets
			// its own property. To add a shortcut, add a property built like the others and a read
			// line here with its key.
			PrevInputShortcut = ShortcutService.ShortcutRead("PrevInput");
			NextInputShortcut = ShortcutService.ShortcutRead("NextInput");
			ValueUpShortcut = ShortcutService.ShortcutRead("ValueUp");
			ValueDownShortcut = ShortcutService.ShortcutRead("ValueDown");
			EntrustShortcut = ShortcutService.ShortcutRead("Entrust");
			WithdrawAllShortcut = ShortcutService.ShortcutRead("WithdrawAll");
			WithdrawCheckedShortcut = ShortcutService.ShortcutRead("WithdrawChecked");
			WithdrawBuyShortcut = ShortcutService.ShortcutRead("WithdrawBuy");
			WithdrawSellShortcut = ShortcutService.ShortcutRead("WithdrawSell");
			WithdrawLastShortcut = ShortcutService.ShortcutRead("WithdrawLast");
			WithdrawCodeShortcut = ShortcutService.ShortcutRead("WithdrawCode");
			FlashBuyShortcut = ShortcutService.ShortcutRead("FlashBuy");
			FlashSellShortcut = ShortcutService.ShortcutRead("FlashSell");
			FocusCodeShortcut = ShortcutService.ShortcutRead("FocusCode");
			FocusEntrustGridShortcut = ShortcutService.ShortcutRead("FocusEntrustGrid");
			FocusDealGridShortcut = ShortcutService.ShortcutRead("FocusDealGrid");
			FocusPositionGridShortcut = ShortcutService.ShortcutRead("FocusPositionGrid");
			FocusCapitalGridShortcut = ShortcutService.ShortcutRead("FocusCapitalGrid");
			PositionToSellShortcut = ShortcutService.ShortcutRead("PositionToSell");
			CheckedEntrustShortcut = ShortcutService.ShortcutRead("CheckedEntrust");
			RefreshShortcut = ShortcutService.ShortcutRead("Refresh");
		}

		private void SaveShortcutSetting()
		{
			// The pending edits are written as the trade shortcuts, the type the order panels read
			// them from (028 ConfigBindableData); the second argument is passed as null.
			ShortcutService.ShortcutsSave(Bribebex.PBOXFAST.Infrastructure.Constant.SHORTCUT_TYPE_TRADE, null);
		}
	}
}
