/*
 * Runs a settings page that shows and saves keyboard shortcuts for trade actions. When the page
 * opens, OnOpened fills one IShortcut property per action from ShortcutService, using a fixed key
 * string for each. The view binds to those properties. SaveConfig then asks the same service to
 * save everything under the trade shortcut type. Loading and saving both go through
 * ShortcutService, so this class keeps no shortcut state of its own apart from the property
 * values.
 */
using Bribebex.PTrade.Core;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
namespace Bribebex.PTrade.SystemSetting.ViewModels
{
	/// <summary>
	/// MEF finds this page as an IConfigPlugin by its contract name. Because the policy is
	/// NonShared, each import gets a new instance, so shortcuts loaded in one instance are not seen
	/// by another.
	/// </summary>
	[Export("TradeShortcutsViewModel", typeof(Bribebex.PBOXFAST.Infrastructure.IConfigPlugin))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class TradeShortcutsViewModel : Bribebex.PTrade.Core.ConfigPlugin
	{
		/// <summary>
		/// Every shortcut property follows this pattern. The value is kept through the inherited
		/// GetValue/SetValue pair, and the lambda passed in names the property itself, so a new
		/// property must point its lambda at itself, not copy a neighbour's.
		/// </summary>
		public Bribebex.PTrade.Core.IShortcut PrevInputShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => PrevInputShortcut);
			}
			set
			{
				SetValue(() => PrevInputShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut NextInputShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => NextInputShortcut);
			}
			set
			{
				SetValue(() => NextInputShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut ValueUpShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => ValueUpShortcut);
			}
			set
			{
				SetValue(() => ValueUpShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut ValueDownShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => ValueDownShortcut);
			}
			set
			{
				SetValue(() => ValueDownShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut EntrustShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => EntrustShortcut);
			}
			set
			{
				SetValue(() => EntrustShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut WithdrawAllShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => WithdrawAllShortcut);
			}
			set
			{
				SetValue(() => WithdrawAllShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut WithdrawCheckedShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => WithdrawCheckedShortcut);
			}
			set
			{
				SetValue(() => WithdrawCheckedShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut WithdrawBuyShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => WithdrawBuyShortcut);
			}
			set
			{
				SetValue(() => WithdrawBuyShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut WithdrawSellShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => WithdrawSellShortcut);
			}
			set
			{
				SetValue(() => WithdrawSellShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut WithdrawLastShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => WithdrawLastShortcut);
			}
			set
			{
				SetValue(() => WithdrawLastShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut WithdrawCodeShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => WithdrawCodeShortcut);
			}
			set
			{
				SetValue(() => WithdrawCodeShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut FlashBuyShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => FlashBuyShortcut);
			}
			set
			{
				SetValue(() => FlashBuyShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut FlashSellShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => FlashSellShortcut);
			}
			set
			{
				SetValue(() => FlashSellShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut FocusCodeShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => FocusCodeShortcut);
			}
			set
			{
				SetValue(() => FocusCodeShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut FocusEntrustGridShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => FocusEntrustGridShortcut);
			}
			set
			{
				SetValue(() => FocusEntrustGridShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut FocusDealGridShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => FocusDealGridShortcut);
			}
			set
			{
				SetValue(() => FocusDealGridShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut FocusPositionGridShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => FocusPositionGridShortcut);
			}
			set
			{
				SetValue(() => FocusPositionGridShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut FocusCapitalGridShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => FocusCapitalGridShortcut);
			}
			set
			{
				SetValue(() => FocusCapitalGridShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut PositionToSellShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => PositionToSellShortcut);
			}
			set
			{
				SetValue(() => PositionToSellShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut CheckedEntrustShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => CheckedEntrustShortcut);
			}
			set
			{
				SetValue(() => CheckedEntrustShortcut, value);
			}
		}

		public Bribebex.PTrade.Core.IShortcut RefreshShortcut
		{
			get
			{
				return GetValue<IShortcut>(() => RefreshShortcut);
			}
			set
			{
				SetValue(() => RefreshShortcut, value);
			}
		}

		/// <summary>
		/// The properties stay unset until the page is opened, because loading happens here and not
		/// in a constructor.
		/// </summary>
		public override void OnOpened()
		{
			ShortcutInit();
		}

		/// <summary>
		/// Saving is passed on entirely to ShortcutService. No property of this view model is
		/// handed over, so replacing a property here with a different IShortcut object is not seen
		/// by the save.
		/// </summary>
		public override void SaveConfig()
		{
			SaveShortcutSetting();
		}

		private void ShortcutInit()
		{
			// Each key string must match the key ShortcutService uses for that action. Renaming a
			// property does not change its key; for example, PrevInputShortcut always reads
			// "PrevInput".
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

		/// <summary>
		/// ShortcutRead is the only link between these properties and what gets saved. So an edit
		/// made in the view only reaches the saved settings if it changes the objects the service
		/// returned, not if it assigns new ones.
		/// </summary>
		private void SaveShortcutSetting()
		{
			// The pending edits are written as the trade shortcuts, the type the order panels read
			// them from (028 ConfigBindableData); the second argument is passed as null.
			ShortcutService.ShortcutsSave(Bribebex.PBOXFAST.Infrastructure.Constant.SHORTCUT_TYPE_TRADE, null);
		}
	}
}
