/*
 * Holds the state of a two-sided entrust panel, with a buy side and a sell side, exported through
 * MEF as an IPlugin under a fixed contract name; the NonShared policy gives each import its own
 * instance. Each public property keeps its value through the base class GetValue/SetValue pair,
 * which receives a lambda naming that property. Some setters also hand SetValue a callback, such
 * as OnEntrustTypeBuy. Private fields hold two blocking queues, a timer, a lock object and
 * separate confirmation state for each side. Small non-inlined helpers either read typed values
 * from SettingService, using keys from EncodedStrings.Get, or return fixed defaults.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Timers;
using TORREBEX.Plus;
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
	[Export("QuickEntrustViewModel", typeof(IPlugin))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class QuickEntrustViewModel : ToolPlugin
	{
		/// <summary>
		/// A thread-safe producer/consumer collection of EntrustQryResponse items: a consumer can
		/// block on Take until an item is added or adding is completed. It has no initializer, so
		/// it stays null until assigned.
		/// </summary>
		private BlockingCollection<EntrustQryResponse> _entrustQueue;

		/// <summary>
		/// A separate queue for QuoteSnapshot items, so quote data and entrust results each have
		/// their own backlog instead of sharing one.
		/// </summary>
		private BlockingCollection<QuoteSnapshot> _quoteQueue;

		private string _buyStockName;

		/// <summary>
		/// _buyFlag and _sellFlag are plain chars and hold '\0' until assigned, as does
		/// _entrustDirection.
		/// </summary>
		private char _buyFlag;

		private char _sellFlag;

		private string _sellStockName;

		private char _entrustDirection;

		private string _lastEntrustNo;

		/// <summary>
		/// This resolves to System.Timers.Timer, since System.Threading is not imported. Its
		/// Elapsed event is raised on a thread-pool thread, not on the UI thread.
		/// </summary>
		private Timer _refreshTimer;

		/// <summary>
		/// Being readonly, it can only be set in a field initializer or a constructor, and it has
		/// no initializer here. Any lock statement on it needs it already set, because locking on
		/// null throws ArgumentNullException.
		/// </summary>
		private readonly object _syncRoot;

		private string _lastQuoteCode;

		/// <summary>
		/// Buy-side confirmation state: a key, the InputConfirmResponse, and, for both price and
		/// amount, a bool flag plus a nullable value. This keeps "not confirmed" and "no value"
		/// apart from a confirmed zero.
		/// </summary>
		private string _buyConfirmKey;

		private InputConfirmResponse _buyConfirmResponse;

		private bool _buyPriceConfirmed;

		private double? _buyConfirmPrice;

		private bool _buyAmountConfirmed;

		private int? _buyConfirmAmount;

		/// <summary>
		/// The sell-side counterpart of the buy confirmation fields, matched one for one, so the
		/// two sides never share confirmation state.
		/// </summary>
		private string _sellConfirmKey;

		private InputConfirmResponse _sellConfirmResponse;

		private bool _sellPriceConfirmed;

		private double? _sellConfirmPrice;

		private bool _sellAmountConfirmed;

		private int? _sellConfirmAmount;

		/// <summary>
		/// The property has no backing field of its own. GetValue and SetValue receive a lambda
		/// that names this very property, so a copied property whose lambda was left unchanged
		/// would read and write the original property's value.
		/// </summary>
		public FocusedPanel FocusedPanel
		{
			get
			{
				return GetValue<FocusedPanel>(() => this.FocusedPanel);
			}
			set
			{
				SetValue<FocusedPanel>(() => this.FocusedPanel, value);
			}
		}

		public IQueryGroupPanel DefaultQueryPlugins
		{
			get
			{
				return GetValue<IQueryGroupPanel>(() => this.DefaultQueryPlugins);
			}
			set
			{
				SetValue<IQueryGroupPanel>(() => this.DefaultQueryPlugins, value);
			}
		}

		public IQueryGroupPanel DealQueryPlugins
		{
			get
			{
				return GetValue<IQueryGroupPanel>(() => this.DealQueryPlugins);
			}
			set
			{
				SetValue<IQueryGroupPanel>(() => this.DealQueryPlugins, value);
			}
		}

		/// <summary>
		/// The setter hands OnStockCodeRelation to SetValue as an Action, so setting this flag can
		/// do more than store a bool.
		/// </summary>
		public bool IsStockCodeRelation
		{
			get
			{
				return GetValue<bool>(() => this.IsStockCodeRelation);
			}
			set
			{
				SetValue<bool>(() => this.IsStockCodeRelation, value, (Action)delegate
				{
					OnStockCodeRelation();
				});
			}
		}

		public bool IsRegistration
		{
			get
			{
				return GetValue<bool>(() => this.IsRegistration);
			}
			set
			{
				SetValue<bool>(() => this.IsRegistration, value);
			}
		}

		public bool IsCrdtLogined
		{
			get
			{
				return GetValue<bool>(() => this.IsCrdtLogined);
			}
			set
			{
				SetValue<bool>(() => this.IsCrdtLogined, value);
			}
		}

		public SelectMode EntrustPriceSelectMode
		{
			get
			{
				return GetValue<SelectMode>(() => this.EntrustPriceSelectMode);
			}
			set
			{
				SetValue<SelectMode>(() => this.EntrustPriceSelectMode, value);
			}
		}

		public QuoteCode QuoteCodeBuy
		{
			get
			{
				return GetValue<QuoteCode>(() => this.QuoteCodeBuy);
			}
			set
			{
				SetValue<QuoteCode>(() => this.QuoteCodeBuy, value);
			}
		}

		public string StockCodeBuy
		{
			get
			{
				return GetValue<string>(() => this.StockCodeBuy);
			}
			set
			{
				SetValue<string>(() => this.StockCodeBuy, value);
			}
		}

		public string ExchangeTypeBuy
		{
			get
			{
				return GetValue<string>(() => this.ExchangeTypeBuy);
			}
			set
			{
				SetValue<string>(() => this.ExchangeTypeBuy, value);
			}
		}

		public string StockTypeBuy
		{
			get
			{
				return GetValue<string>(() => this.StockTypeBuy);
			}
			set
			{
				SetValue<string>(() => this.StockTypeBuy, value);
			}
		}

		public ObservableCollection<EntrustTypeInfo> EntrustTypesBuy
		{
			get
			{
				return GetValue<ObservableCollection<EntrustTypeInfo>>(() => this.EntrustTypesBuy);
			}
			set
			{
				SetValue<ObservableCollection<EntrustTypeInfo>>(() => this.EntrustTypesBuy, value);
			}
		}

		/// <summary>
		/// Setting the selected buy type passes OnEntrustTypeBuy to SetValue. EntrustPropBuy,
		/// EntrustPriceBuy and EntrustAmountBuy follow the same pattern on the buy side, and
		/// EntrustTypeSell does on the sell side.
		/// </summary>
		public EntrustTypeInfo EntrustTypeBuy
		{
			get
			{
				return GetValue<EntrustTypeInfo>(() => this.EntrustTypeBuy);
			}
			set
			{
				SetValue<EntrustTypeInfo>(() => this.EntrustTypeBuy, value, (Action)delegate
				{
					OnEntrustTypeBuy();
				});
			}
		}

		public ObservableCollection<ConfigItem> EntrustPropsBuy
		{
			get
			{
				return GetValue<ObservableCollection<ConfigItem>>(() => this.EntrustPropsBuy);
			}
			set
			{
				SetValue<ObservableCollection<ConfigItem>>(() => this.EntrustPropsBuy, value);
			}
		}

		public ConfigItem EntrustPropBuy
		{
			get
			{
				return GetValue<ConfigItem>(() => this.EntrustPropBuy);
			}
			set
			{
				SetValue<ConfigItem>(() => this.EntrustPropBuy, value, (Action)delegate
				{
					OnEntrustPropBuyChanged();
				});
			}
		}

		/// <summary>
		/// Nullable, so an empty price is null rather than 0.0. By contrast,
		/// EntrustPriceBuyInterval and BuyPricePrecision are plain value types and start at 0.
		/// </summary>
		public double? EntrustPriceBuy
		{
			get
			{
				return GetValue<double?>(() => this.EntrustPriceBuy);
			}
			set
			{
				SetValue<double?>(() => this.EntrustPriceBuy, value, (Action)delegate
				{
					OnEntrustPriceBuy();
				});
			}
		}

		/// <summary>
		/// Here GetValue's type argument is inferred as double from the lambda, unlike the explicit
		/// type arguments used elsewhere.
		/// </summary>
		public double EntrustPriceBuyInterval
		{
			get
			{
				return GetValue(() => this.EntrustPriceBuyInterval);
			}
			set
			{
				SetValue<double>(() => this.EntrustPriceBuyInterval, value);
			}
		}

		public int BuyPricePrecision
		{
			get
			{
				return GetValue(() => this.BuyPricePrecision);
			}
			set
			{
				SetValue<int>(() => this.BuyPricePrecision, value);
			}
		}

		/// <summary>
		/// The nullable amount separates "nothing entered" from 0; its step,
		/// EntrustAmountBuyInterval, is a plain int that starts at 0.
		/// </summary>
		public int? EntrustAmountBuy
		{
			get
			{
				return GetValue<int?>(() => this.EntrustAmountBuy);
			}
			set
			{
				SetValue<int?>(() => this.EntrustAmountBuy, value, (Action)delegate
				{
					OnEntrustAmountBuy();
				});
			}
		}

		public int EntrustAmountBuyInterval
		{
			get
			{
				return GetValue(() => this.EntrustAmountBuyInterval);
			}
			set
			{
				SetValue<int>(() => this.EntrustAmountBuyInterval, value);
			}
		}

		public double? EntrustBalanceBuy
		{
			get
			{
				return GetValue<double?>(() => this.EntrustBalanceBuy);
			}
			set
			{
				SetValue<double?>(() => this.EntrustBalanceBuy, value);
			}
		}

		/// <summary>
		/// Nullable, so an unset available amount stays distinct from a real 0.
		/// </summary>
		public int? EnableAmountBuy
		{
			get
			{
				return GetValue<int?>(() => this.EnableAmountBuy);
			}
			set
			{
				SetValue<int?>(() => this.EnableAmountBuy, value);
			}
		}

		public string BuyEntrustShortcutValue
		{
			get
			{
				return GetValue<string>(() => this.BuyEntrustShortcutValue);
			}
			set
			{
				SetValue<string>(() => this.BuyEntrustShortcutValue, value);
			}
		}

		public string EntrustAmountUnitBuy
		{
			get
			{
				return GetValue<string>(() => this.EntrustAmountUnitBuy);
			}
			set
			{
				SetValue<string>(() => this.EntrustAmountUnitBuy, value);
			}
		}

		public bool IsSellRelation
		{
			get
			{
				return GetValue<bool>(() => this.IsSellRelation);
			}
			set
			{
				SetValue<bool>(() => this.IsSellRelation, value);
			}
		}

		public bool IsCashGroupPropBuy
		{
			get
			{
				return GetValue<bool>(() => this.IsCashGroupPropBuy);
			}
			set
			{
				SetValue<bool>(() => this.IsCashGroupPropBuy, value);
			}
		}

		public bool IsWaitingBuy
		{
			get
			{
				return GetValue<bool>(() => this.IsWaitingBuy);
			}
			set
			{
				SetValue<bool>(() => this.IsWaitingBuy, value);
			}
		}

		/// <summary>
		/// The sell-side properties mirror the buy-side ones by name, and each is stored through
		/// the same GetValue/SetValue pattern.
		/// </summary>
		public QuoteCode QuoteCodeSell
		{
			get
			{
				return GetValue<QuoteCode>(() => this.QuoteCodeSell);
			}
			set
			{
				SetValue<QuoteCode>(() => this.QuoteCodeSell, value);
			}
		}

		public string StockCodeSell
		{
			get
			{
				return GetValue<string>(() => this.StockCodeSell);
			}
			set
			{
				SetValue<string>(() => this.StockCodeSell, value);
			}
		}

		public string ExchangeTypeSell
		{
			get
			{
				return GetValue<string>(() => this.ExchangeTypeSell);
			}
			set
			{
				SetValue<string>(() => this.ExchangeTypeSell, value);
			}
		}

		public string StockTypeSell
		{
			get
			{
				return GetValue<string>(() => this.StockTypeSell);
			}
			set
			{
				SetValue<string>(() => this.StockTypeSell, value);
			}
		}

		public ObservableCollection<EntrustTypeInfo> EntrustTypesSell
		{
			get
			{
				return GetValue<ObservableCollection<EntrustTypeInfo>>(() => this.EntrustTypesSell);
			}
			set
			{
				SetValue<ObservableCollection<EntrustTypeInfo>>(() => this.EntrustTypesSell, value);
			}
		}

		public EntrustTypeInfo EntrustTypeSell
		{
			get
			{
				return GetValue<EntrustTypeInfo>(() => this.EntrustTypeSell);
			}
			set
			{
				SetValue<EntrustTypeInfo>(() => this.EntrustTypeSell, value, (Action)delegate
				{
					OnEntrustTypeSell();
				});
			}
		}

		public ObservableCollection<ConfigItem> EntrustPropsSell
		{
			get
			{
				return GetValue<ObservableCollection<ConfigItem>>(() => this.EntrustPropsSell);
			}
			set
			{
				SetValue<ObservableCollection<ConfigItem>>(() => this.EntrustPropsSell, value);
			}
		}

		/// <summary>
		/// NoInlining keeps this helper and those below as real calls that the JIT will not inline.
		/// Each bool helper reads a bool setting under the key that EncodedStrings.Get returns for
		/// its number.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ReadFlagSettingE()
		{
			return SettingService.Read<bool>(EncodedStrings.Get(62268));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ReadFlagSettingF()
		{
			return SettingService.Read<bool>(EncodedStrings.Get(62332));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ReadFlagSettingA()
		{
			return SettingService.Read<bool>(EncodedStrings.Get(57742));
		}

		/// <summary>
		/// Always returns StockCodeBuy; DefaultSellFocus below does the same for StockCodeSell.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private FocusedElement DefaultBuyFocus()
		{
			return FocusedElement.StockCodeBuy;
		}

		/// <summary>
		/// Reads a double setting with the same lookup pattern as the bool helpers; only the type
		/// argument differs, and ReadValueSettingB works the same way.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private double ReadValueSettingA()
		{
			return SettingService.Read<double>(EncodedStrings.Get(57798));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private FocusedElement DefaultSellFocus()
		{
			return FocusedElement.StockCodeSell;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double ReadValueSettingB()
		{
			return SettingService.Read<double>(EncodedStrings.Get(57856));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ReadFlagSettingB()
		{
			return SettingService.Read<bool>(EncodedStrings.Get(57916));
		}

		/// <summary>
		/// Reads an int setting, again keyed by the string EncodedStrings.Get returns.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int ReadCountSetting()
		{
			return SettingService.Read<int>(EncodedStrings.Get(57974));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ReadFlagSettingC()
		{
			return SettingService.Read<bool>(EncodedStrings.Get(58028));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ReadFlagSettingD()
		{
			return SettingService.Read<bool>(EncodedStrings.Get(58092));
		}

		/// <summary>
		/// Always returns 1.0, the multiplicative identity, so a value scaled by it is unchanged;
		/// for example, 12.5 * 1.0 = 12.5.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private double DefaultMultiplier()
		{
			return 1.0;
		}
	}
}
