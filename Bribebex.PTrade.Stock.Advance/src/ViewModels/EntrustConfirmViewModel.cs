/*
 * A view model for an order confirmation dialog. The caller fills EntrustInfo, and optionally
 * IsSubscribe, before OnOpened runs. OnOpened turns them into a display name and show/hide flags
 * for the price, type and name rows. OK and Cancel then set DialogResult for the host to read.
 */
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.ComponentModel.Composition;
using System.Windows;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
	[Export("EntrustConfirmViewModel", typeof(IScreen))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class EntrustConfirmViewModel : Screen
	{
		/// <summary>
		/// Only the title gets a default; every other property keeps its default until the caller
		/// assigns it.
		/// </summary>
		public EntrustConfirmViewModel()
		{
			ConfirmTitle = "提示";
		}

		public bool? DialogResult
		{
			get
			{
				return GetValue(() => DialogResult);
			}
			set
			{
				SetValue(() => DialogResult, value);
			}
		}

		public string ConfirmTitle
		{
			get
			{
				return GetValue(() => ConfirmTitle);
			}
			set
			{
				SetValue(() => ConfirmTitle, value);
			}
		}

		public TradeConfirmInfo EntrustInfo
		{
			get
			{
				return GetValue(() => EntrustInfo);
			}
			set
			{
				SetValue(() => EntrustInfo, value);
			}
		}

		public bool IsEntrustPriceShow
		{
			get
			{
				return GetValue(() => IsEntrustPriceShow);
			}
			set
			{
				SetValue(() => IsEntrustPriceShow, value);
			}
		}

		public bool IsEntrustTypeShow
		{
			get
			{
				return GetValue(() => IsEntrustTypeShow);
			}
			set
			{
				SetValue(() => IsEntrustTypeShow, value);
			}
		}

		public bool IsEntrustNameShow
		{
			get
			{
				return GetValue(() => IsEntrustNameShow);
			}
			set
			{
				SetValue(() => IsEntrustNameShow, value);
			}
		}

		public string EntrustAmountContent
		{
			get
			{
				return GetValue(() => EntrustAmountContent);
			}
			set
			{
				SetValue(() => EntrustAmountContent, value);
			}
		}

		public string EntrustName
		{
			get
			{
				return GetValue(() => EntrustName);
			}
			set
			{
				SetValue(() => EntrustName, value);
			}
		}

		public bool IsSubscribe
		{
			get
			{
				return GetValue(() => IsSubscribe);
			}
			set
			{
				SetValue(() => IsSubscribe, value);
			}
		}

		/// <summary>
		/// EntrustInfo must already be set, because the price and type checks read it even when
		/// IsSubscribe is true.
		/// </summary>
		public override void OnOpened()
		{
			// The subscribe flag takes precedence over EntrustProp in choosing the name.
			if (IsSubscribe)
			{
				EntrustName = "订阅ETF";
			}
			else if (EntrustInfo.EntrustProp == "8")
			{
				EntrustName = "对手方价格";
			}
			else
			{
				// EntrustProp is expected to match the Key of one of the configured
				// MarketPriceType items, whose Name becomes the display name.
				var items = ((Global)IoC.Get<IGlobal>()).SystemConfig["MarketPriceType"]["MarketPriceType"].Items;
				EntrustName = items.Find((ConfigItem a) => a.Key == EntrustInfo.EntrustProp).Name;
			}
			// The zero test goes through DoubleEquals rather than ==, and a zero price hides only
			// the price row.
			if (DoubleHelper.DoubleEquals(EntrustInfo.EntrustPrice, 0.0))
			{
				IsEntrustPriceShow = false;
				IsEntrustNameShow = true;
			}
			else
			{
				IsEntrustPriceShow = true;
				IsEntrustNameShow = true;
			}
			// The type row is hidden both for '0' and for an unset char field, which is '\0'.
			if (EntrustInfo.EntrustType == '0' || EntrustInfo.EntrustType == '\0')
			{
				IsEntrustTypeShow = false;
				return;
			}
			IsEntrustTypeShow = true;
		}

		/// <summary>
		/// Each read of this property builds a new command instance.
		/// </summary>
		public DelegateCommand OkCommand
		{
			get
			{
				return new DelegateCommand(new Action(OkHandler));
			}
		}

		public DelegateCommand CancelCommand
		{
			get
			{
				return new DelegateCommand(new Action(CancelHandler));
			}
		}

		/// <summary>
		/// DialogResult stays null until one of the two handlers runs.
		/// </summary>
		private void OkHandler()
		{
			DialogResult = new bool?(true);
		}

		private void CancelHandler()
		{
			DialogResult = new bool?(false);
		}
	}
}
