/*
 * Backs a dialog that edits a set of integer and time strategy parameters and saves them as JSON
 * tied to the current user's fund account. The view model is exported through MEF as an IPlugin,
 * holds the parameters in StrategyParams, and exposes OK and Cancel commands. OK saves
 * StrategyParams and closes with a true result only if the save succeeds. Cancel closes with false
 * without saving.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
	/// <summary>
	/// NonShared makes MEF build a new instance for each import, so each dialog gets its own
	/// parameter state.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export("MKCStrategyConfigViewModel", typeof(IPlugin))]
	public class MKCStrategyConfigViewModel : Plugin
	{
		public string TradeToolTip
		{
			get
			{
				return base.GetValue(() => TradeToolTip);
			}
			set
			{
				base.SetValue(() => TradeToolTip, value);
			}
		}

		/// <summary>
		/// Nothing in this class assigns it, so the caller sets it, and OnOK saves whatever
		/// instance it holds at that moment.
		/// </summary>
		public MKCStrategyParams StrategyParams
		{
			get
			{
				return base.GetValue(() => StrategyParams);
			}
			set
			{
				base.SetValue(() => StrategyParams, value);
			}
		}

		public MKCStrategyConfigViewModel()
		{
		}

		public override void OnOpened()
		{
		}

		/// <summary>
		/// Each read builds a new DelegateCommand, and each one routes to OnOK.
		/// </summary>
		public ICommand OKCommand
		{
			get
			{
				return new DelegateCommand(OnOK);
			}
		}

		public ICommand CancelCommand
		{
			get
			{
				return new DelegateCommand(OnCancel);
			}
		}

		/// <summary>
		/// IsIdle is cleared before the save and restored on both outcomes, so a second OK while a
		/// save is running returns at once.
		/// </summary>
		private void OnOK()
		{
			if (!base.IsIdle)
			{
				return;
			}
			base.IsIdle = false;
			// TypeNameHandling.Auto makes Json.NET write a type name only where a value's runtime
			// type differs from its declared type.
			if (DataHelper.SaveUserToolJsonData<MKCStrategyParams>(string.Format("", base.SecuUser.FundAccount), StrategyParams, TypeNameHandling.Auto, 0))
			{
				MessageBox.Success("", "");
			}
			else
			{
				// A failed save leaves the dialog open so the user can try again.
				base.IsIdle = true;
				return;
			}
			base.IsIdle = true;
			base.TryClose(true);
		}

		private void OnCancel()
		{
			base.TryClose(false);
		}
	}

	/// <summary>
	/// Every property reads and writes through BindableBase's GetValue/SetValue, keyed by the
	/// property named in the selector expression.
	/// </summary>
	public class MKCStrategyParams : BindableBase
	{
		public int PriceOffset
		{
			get
			{
				return base.GetValue(() => PriceOffset);
			}
			set
			{
				base.SetValue(() => PriceOffset, value);
			}
		}

		public int BuyBalance
		{
			get
			{
				return base.GetValue(() => BuyBalance);
			}
			set
			{
				base.SetValue(() => BuyBalance, value);
			}
		}

		public DateTime TriggerTime
		{
			get
			{
				return base.GetValue(() => TriggerTime);
			}
			set
			{
				base.SetValue(() => TriggerTime, value);
			}
		}

		public int BuySHORT
		{
			get
			{
				return base.GetValue(() => BuySHORT);
			}
			set
			{
				base.SetValue(() => BuySHORT, value);
			}
		}

		public int BuyLONG
		{
			get
			{
				return base.GetValue(() => BuyLONG);
			}
			set
			{
				base.SetValue(() => BuyLONG, value);
			}
		}

		public int BuyMID
		{
			get
			{
				return base.GetValue(() => BuyMID);
			}
			set
			{
				base.SetValue(() => BuyMID, value);
			}
		}

		public int SellSHORT
		{
			get
			{
				return base.GetValue(() => SellSHORT);
			}
			set
			{
				base.SetValue(() => SellSHORT, value);
			}
		}

		public int SellLONG
		{
			get
			{
				return base.GetValue(() => SellLONG);
			}
			set
			{
				base.SetValue(() => SellLONG, value);
			}
		}

		public int SellMID
		{
			get
			{
				return base.GetValue(() => SellMID);
			}
			set
			{
				base.SetValue(() => SellMID, value);
			}
		}

		public int BuyN
		{
			get
			{
				return base.GetValue(() => BuyN);
			}
			set
			{
				base.SetValue(() => BuyN, value);
			}
		}

		public int BuyM1
		{
			get
			{
				return base.GetValue(() => BuyM1);
			}
			set
			{
				base.SetValue(() => BuyM1, value);
			}
		}

		public int BuyM2
		{
			get
			{
				return base.GetValue(() => BuyM2);
			}
			set
			{
				base.SetValue(() => BuyM2, value);
			}
		}

		public int SellN
		{
			get
			{
				return base.GetValue(() => SellN);
			}
			set
			{
				base.SetValue(() => SellN, value);
			}
		}

		public int SellM1
		{
			get
			{
				return base.GetValue(() => SellM1);
			}
			set
			{
				base.SetValue(() => SellM1, value);
			}
		}

		public int SellM2
		{
			get
			{
				return base.GetValue(() => SellM2);
			}
			set
			{
				base.SetValue(() => SellM2, value);
			}
		}

		public MKCStrategyParams()
		{
		}
	}
}
