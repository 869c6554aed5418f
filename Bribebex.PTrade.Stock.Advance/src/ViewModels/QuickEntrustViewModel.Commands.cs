/*
 * Holds the sell-side form state of a quick order-entry tool, together with the lifecycle,
 * shortcut, message and command handlers that drive both its buy panel and its sell panel. Most
 * handlers take a side character, with '1' for buy and '2' for sell. Quote snapshots from the
 * quote adapter are queued into _quoteQueue and consumed by one background loop. Quote-code
 * selection first validates the account password and then runs SelectQuoteCodeCore on a pool
 * thread under _syncRoot, so selections started from shortcuts, bound commands, position
 * double-clicks and Entrust are serialized. OnOpened sets the defaults and starts quote handling,
 * and OnClosed detaches the quote handler and the refresh timer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System.Runtime.CompilerServices;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.Core;
using TORREBEX.WPF.Core;
using System.Reflection;
using Bribebex.TradeApi;
using Bribebex.PTrade.Algorithm;
using TORREBEX.Plus;
using TORREBEX.Communication;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
	public partial class QuickEntrustViewModel : ToolPlugin
	{
	    /// <summary>
	    /// Sell-side entrust property. Each property here is stored through GetValue/SetValue keyed
	    /// by the property expression. Where a setter passes a callback, as this one does with
	    /// OnEntrustPropSellChanged, that callback is handed to SetValue along with the new value.
	    /// </summary>
	    public ConfigItem EntrustPropSell
	    {
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        get
	        {
	            return GetValue<ConfigItem>(() => EntrustPropSell);
	        }
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        set
	        {
	            SetValue(() => EntrustPropSell, value, (Action)delegate
	            {
	                OnEntrustPropSellChanged();
	            });
	        }
	    }

	    /// <summary>
	    /// Sell price is nullable so the field can be empty. A new value is passed to SetValue
	    /// together with the OnEntrustPriceSellChanged callback, and OnConfigChanged recomputes it
	    /// from GetEntrustPrice('2').
	    /// </summary>
	    public double? EntrustPriceSell
	    {
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        get
	        {
	            return GetValue<double?>(() => EntrustPriceSell);
	        }
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        set
	        {
	            SetValue(() => EntrustPriceSell, value, (Action)delegate
	            {
	                OnEntrustPriceSellChanged();
	            });
	        }
	    }

	    /// <summary>
	    /// Price step for the sell price field. OnOpened fills it from TradeHelper.GetPriceStep.
	    /// </summary>
	    public double EntrustPriceSellInterval
	    {
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        get
	        {
	            return GetValue<double>(() => EntrustPriceSellInterval);
	        }
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        set
	        {
	            SetValue(() => EntrustPriceSellInterval, value);
	        }
	    }

	    public int SellPricePrecision
	    {
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        get
	        {
	            return GetValue<int>(() => SellPricePrecision);
	        }
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        set
	        {
	            SetValue(() => SellPricePrecision, value);
	        }
	    }

	    /// <summary>
	    /// Sell quantity is nullable so the field can be empty. It is written by
	    /// AdjustSellEntrustRatio and OnConfigChanged, and the OnEntrustAmountSellChanged callback
	    /// is passed to SetValue with each new value.
	    /// </summary>
	    public int? EntrustAmountSell
	    {
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        get
	        {
	            return GetValue<int?>(() => EntrustAmountSell);
	        }
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        set
	        {
	            SetValue(() => EntrustAmountSell, value, (Action)delegate
	            {
	                OnEntrustAmountSellChanged();
	            });
	        }
	    }

	    /// <summary>
	    /// Quantity step for the sell side. AdjustSellEntrustRatio only applies a fractional ratio
	    /// when this is above zero.
	    /// </summary>
	    public int EntrustAmountSellInterval
	    {
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        get
	        {
	            return GetValue<int>(() => EntrustAmountSellInterval);
	        }
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        set
	        {
	            SetValue(() => EntrustAmountSellInterval, value);
	        }
	    }

	    public double? EntrustBalanceSell
	    {
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        get
	        {
	            return GetValue<double?>(() => EntrustBalanceSell);
	        }
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        set
	        {
	            SetValue(() => EntrustBalanceSell, value);
	        }
	    }

	    /// <summary>
	    /// Sellable quantity used as the base of the sell ratio shortcuts. A null value counts as 0
	    /// there.
	    /// </summary>
	    public int? EnableAmountSell
	    {
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        get
	        {
	            return GetValue<int?>(() => EnableAmountSell);
	        }
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        set
	        {
	            SetValue(() => EnableAmountSell, value);
	        }
	    }

	    public string SellEntrustShortcutValue
	    {
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        get
	        {
	            return GetValue<string>(() => SellEntrustShortcutValue);
	        }
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        set
	        {
	            SetValue(() => SellEntrustShortcutValue, value);
	        }
	    }

	    public string EntrustAmountUnitSell
	    {
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        get
	        {
	            return GetValue<string>(() => EntrustAmountUnitSell);
	        }
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        set
	        {
	            SetValue(() => EntrustAmountUnitSell, value);
	        }
	    }

	    public bool IsBuyRelation
	    {
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        get
	        {
	            return GetValue<bool>(() => IsBuyRelation);
	        }
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        set
	        {
	            SetValue(() => IsBuyRelation, value);
	        }
	    }

	    public bool IsCashGroupPropSell
	    {
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        get
	        {
	            return GetValue<bool>(() => IsCashGroupPropSell);
	        }
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        set
	        {
	            SetValue(() => IsCashGroupPropSell, value);
	        }
	    }

	    /// <summary>
	    /// True while a sell entrust is in progress. Entrust returns at once when it is already
	    /// set, which stops a second sell from starting.
	    /// </summary>
	    public bool IsWaitingSell
	    {
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        get
	        {
	            return GetValue<bool>(() => IsWaitingSell);
	        }
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        set
	        {
	            SetValue(() => IsWaitingSell, value);
	        }
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
        public QuickEntrustViewModel()
		{
			// The queue is created before SubscribeMessages and long before OnOpened subscribes to
			// quotes, so it already exists when quote events first arrive.
			this._quoteQueue = new BlockingCollection<QuoteSnapshot>();
			this._syncRoot = new object();
			this._pricingSelectMode = "PRICING_SELECT_AUTO";
			this._lastEntrustCodeBuy = string.Empty;
			this._lastEntrustPriceBuy = new double?(0.0);
			this._lastEntrustAmountBuy = new int?(0);
			this._lastEntrustCodeSell = string.Empty;
			this._lastEntrustPriceSell = new double?(0.0);
			this._lastEntrustAmountSell = new int?(0);
			// int.Parse throws if the constant is not an integer string.
			base.TradeMenuId = int.Parse(Constant.TOOL_QUICK_ENTRUST);
			// Credit setup below only runs when a credit user is present.
			this.IsCrdtLogined = (base.CreUser != null);
			this.SubscribeMessages();
			if (this.IsCrdtLogined)
			{
				this._creditEntrustWay = TradeHelper.GetMenuEntrustWay(base.ToolMenuId, base.CreUser);
				this._creditOpStation = this.GetOpStation(base.CreUser);
				this.InitializeCreditEntrust();
			}
			this.UpdateGroup(159);
			this.DefaultQueryPlugins?.UpdateGroup(159);
			this.DealQueryPlugins?.UpdateGroup(159);
			// Query plugins are updated through null-conditional calls, so an absent plugin is
			// skipped.
			this._entrustQueue = new BlockingCollection<EntrustQryResponse>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
		{
		    // Entrust way and op station come from the securities user. SelectQuoteCode and
		    // Entrust read _opStation.
		    _entrustWay=TradeHelper.GetMenuEntrustWay(base.ToolMenuId,base.SecuUser);
		    _opStation=this.GetOpStation(base.SecuUser);
		    // InitializeEntrustType is called with '1' for the buy list and '2' for the sell list.
		    // The first entry of each list becomes the default, so each list must not be empty.
		    EntrustTypesBuy=InitializeEntrustType('1').GoObservableCollection();
		    EntrustTypeBuy=EntrustTypesBuy[0];
		    EntrustTypesSell=InitializeEntrustType('2').GoObservableCollection();
		    EntrustTypeSell=EntrustTypesSell[0];
		    EntrustPropsBuy=GetEntrustProps("ENTRUST_PROP_BUY","CASH_GROUP_PROP_BUY").GoObservableCollection();
		    EntrustPropsSell=GetEntrustProps("ENTRUST_PROP_BUY","CASH_GROUP_PROP_BUY").GoObservableCollection();
		    FocusedPanel=FocusedPanel.BuyPanel;
		    FocusedElement=FocusedElement.StockCodeBuy;
		    IsStockCodeRelation=true;
		    EntrustAmountBuyInterval=TradeHelper.GetAmountStep("CASH_GROUP_PROP_BUY","ENTRUST_PROP_BUY",base.SecuUser.NodeType,string.Empty);
		    EntrustPriceBuyInterval=TradeHelper.GetPriceStep("CASH_GROUP_PROP_BUY","ENTRUST_PROP_BUY",base.SecuUser.NodeType);
		    EntrustAmountUnitBuy=TradeHelper.GetAmountUnit("CASH_GROUP_PROP_BUY","ENTRUST_PROP_BUY",base.SecuUser.NodeType);
		    // The sell amount step, price step and amount unit are read with the same
		    // configuration names as the buy side.
		    EntrustAmountSellInterval=TradeHelper.GetAmountStep("CASH_GROUP_PROP_BUY","ENTRUST_PROP_BUY",base.SecuUser.NodeType,string.Empty);
		    EntrustPriceSellInterval=TradeHelper.GetPriceStep("CASH_GROUP_PROP_BUY","ENTRUST_PROP_BUY",base.SecuUser.NodeType);
		    EntrustAmountUnitSell=TradeHelper.GetAmountUnit("CASH_GROUP_PROP_BUY","ENTRUST_PROP_BUY",base.SecuUser.NodeType);
		    BuyEntrustShortcutValue=ShortcutService.ShortcutRead(Bribebex.PBOXFAST.Infrastructure.TORREBEXEnums.ShortcutEvent.BuyEntrustShortcut).Value;
		    SellEntrustShortcutValue=ShortcutService.ShortcutRead(Bribebex.PBOXFAST.Infrastructure.TORREBEXEnums.ShortcutEvent.SellEntrustShortcut).Value;
		    // Quote events are subscribed before the consuming loop starts. Snapshots published in
		    // between simply wait in _quoteQueue.
		    this.EntrustPriceSelectMode = this.GetSelectMode();
		    this.SubscribeQuote();
		    this.StartQuoteProcessing();
		    // The timer fires every 2000 ms and calls OnRefreshTimerElapsed. This method creates
		    // it and attaches the handler but does not call Start.
		    this._refreshTimer = new System.Timers.Timer(2000.0);
		    this._refreshTimer.Elapsed += new ElapsedEventHandler(this.OnRefreshTimerElapsed);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnClosed()
		{
			// Unsubscribing first stops new snapshots from reaching _quoteQueue. The timer is only
			// stopped and detached when OnOpened created it.
			QuaberixContext.QuoteAdapter.OnPublished -= this.OnQuotePublished;
			if (this._refreshTimer != null)
			{
				this._refreshTimer.Stop();
				this._refreshTimer.Elapsed -= this.OnRefreshTimerElapsed;
			}
			base.OnClosed();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        protected async override Task<bool> HandleShortcut(IShortcut shortcut)
		{
			// Pricing shortcuts only change _pricingSelectMode. Ratio shortcuts pass a divisor,
			// where 1 means the full enable amount. BUYBREAK and SELLBREAK fill the whole enable
			// amount before selecting the quote code. Unknown values fall through, and the method
			// always reports the shortcut as handled.
			switch (shortcut.Value)
			{
			case "QT_DECREASEORDERPRICE":
				this._pricingSelectMode = "PRICING_SELECT_1";
				break;
			case "QT_INCREASEORDERPRICE":
				this._pricingSelectMode = "PRICING_SELECT_2";
				break;
			case "QT_AUTOORDERPRICE":
				this._pricingSelectMode = "PRICING_SELECT_AUTO";
				break;
			case "QT_HALFENABLEAMOUNT":
				this.AdjustBuyEntrustRatio(2);
				break;
			case "QT_ONEFOURTYENABLEAMOUNT":
				this.AdjustBuyEntrustRatio(4);
				break;
			case "QT_ONEONEHUNDREDENABLEAMOUNT":
				this.AdjustBuyEntrustRatio(100);
				break;
			case "QT_ALLENABLEAMOUNT":
				this.AdjustBuyEntrustRatio(1);
				break;
			case "QT_BYASORTITION":
				this.AdjustSellEntrustRatio(2);
				break;
			case "QT_BYASORTITIONENABLEAMOUNTHALF":
				this.AdjustSellEntrustRatio(4);
				break;
			case "QT_BYASORTITIONENABLEAMOUNTOneOfHundred":
				this.AdjustSellEntrustRatio(100);
				break;
			case "QT_BYASORTITIONENABLEAMOUNTALL":
				this.AdjustSellEntrustRatio(1);
				break;
			case "QT_BUYENTRUST":
				await this.SelectQuoteCode('1');
				break;
			case "QT_SELLENTRUST":
				await this.SelectQuoteCode('2');
				break;
			case "QT_BUYBREAK":
				this.AdjustBuyEntrustRatio(1);
				await this.SelectQuoteCode('1');
				break;
			case "QT_SELLBREAK":
				this.AdjustSellEntrustRatio(1);
				await this.SelectQuoteCode('2');
				break;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void OnQuotePublished(object sender, QuoteSnapshot snapshot)
		{
			// Runs on the publisher's thread and only enqueues, so the quote adapter is never
			// blocked by form updates.
			this._quoteQueue.Add(snapshot);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConfigChanged(ConfigChangedMessage message)
		{
			// Each configuration name only triggers a refresh for a side that currently has a
			// quote code. The enable-flag settings refresh the amounts of both sides.
			if (message.ConfigName == "ENTRUST_AMOUNT_UNIT_BUY" && this.HasQuoteCode('1'))
			{
				this.EntrustAmountBuy = this.GetEntrustAmount('1');
			}
			if (message.ConfigName == "BUY_ENABLE_ALL_FLAG" || message.ConfigName == "BUY_ENABLE_TYPE1" || message.ConfigName == "BUY_ENABLE_TYPE2")
			{
				if (this.HasQuoteCode('1'))
				{
					this.EntrustAmountBuy = this.GetEntrustAmount('1');
				}
				if (this.HasQuoteCode('2'))
				{
					this.EntrustAmountSell = this.GetEntrustAmount('2');
				}
			}
			if (message.ConfigName == "ENTRUST_PRICE_UNIT_BUY" && this.HasQuoteCode('1'))
			{
				this.EntrustPriceBuy = this.GetEntrustPrice('1');
			}
			if (message.ConfigName == "ENTRUST_PRICE_UNIT_SELL" && this.HasQuoteCode('2'))
			{
				this.EntrustPriceSell = this.GetEntrustPrice('2');
			}
			if (message.ConfigName == "PRICING_SELECT_MODE")
			{
				this.EntrustPriceSelectMode = this.GetSelectMode();
			}
			// Amount records are refreshed only when the buy side has a quote code.
			if (message.ConfigName == "EntrustAmoutRecodeSize" && this.HasQuoteCode('1'))
			{
				this.UpdateAmountRecords();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPositionDoubleClick(PositionDoubleClickMessage message)
		{
			try
			{
				// The form updates below run while holding _syncRoot, so they do not interleave
				// with SelectQuoteCodeCore running from other commands. The selection itself is
				// not waited for: its pool task takes _syncRoot once this handler releases it.
				Monitor.Enter(this._syncRoot);
				// When this setting is on, a double-click always fills the sell panel and moves
				// focus there. Otherwise the code goes to whichever panel has focus, and any focus
				// other than the buy panel counts as the sell panel.
				if (SettingService.Read<bool>("QT_POSITION_SELL_ORDER"))
				{
					this.QuoteCodeSell = message.QuoteCode;
					this.StockCodeSell = message.QuoteCode.ProdCode;
					this.FocusedPanel = FocusedPanel.SellPanel;
					this.SelectQuoteCode('2');
				}
				else if (this.FocusedPanel == FocusedPanel.BuyPanel)
				{
					this.QuoteCodeBuy = message.QuoteCode;
					this.StockCodeBuy = message.QuoteCode.ProdCode;
					this.SelectQuoteCode('1');
				}
				else
				{
					this.QuoteCodeSell = message.QuoteCode;
					this.StockCodeSell = message.QuoteCode.ProdCode;
					this.SelectQuoteCode('2');
				}
			}
			catch (Exception exce)
			{
				UcfContext.LogException(exce);
			}
			finally
			{
				Monitor.Exit(this._syncRoot);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void StartQuoteProcessing()
		{
			// Quote snapshots are consumed on one background task, in the order they were
			// published. OnSnapshotChanged therefore runs off the UI thread.
			Task.Factory.StartNew(delegate
			{
				while (true)
				{
					// Take blocks until a snapshot is available, so the loop waits rather than
					// spins. The loop has no exit condition.
					QuoteSnapshot snapshot = this._quoteQueue.Take();
					if (snapshot != null)
					{
						// OnSnapshotChanged applies the snapshot to each side that shows its code.
						if (this.QuoteCodeBuy != null && this.QuoteCodeBuy.ProdCode == snapshot.ProdCode)
						{
							this.OnSnapshotChanged(snapshot);
						}
						else if (this.QuoteCodeSell != null && this.QuoteCodeSell.ProdCode == snapshot.ProdCode)
						{
							this.OnSnapshotChanged(snapshot);
						}
					}
				}
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnRefreshTimerElapsed(object sender, ElapsedEventArgs e)
		{
			// Two-tick scheme: the first elapsed event only sets _refreshPending, and the next one
			// stops the timer and queries entrusts. With the 2000 ms interval, the query runs
			// about 4 seconds after the timer starts. This method does not reset _refreshPending.
			if (this._refreshPending)
			{
				this._refreshTimer.Stop();
				await this.QueryEntrustsAsync();
			}
			else
			{
				this._refreshPending = true;
			}
		}

		public ICommand QuoteCodeSelectedCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Each access to a command property builds a new command instance. Side-aware
                // commands take '1' or '2' as their parameter.
                return new AsyncCommand<char>(this.SelectQuoteCode);
            }
        }

		public ICommand StockCodeChangedCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<char>(this.OnStockCodeChanged);
            }
        }

		public ICommand BuyAdjustEntrustRatioCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<int>(this.AdjustBuyEntrustRatio);
            }
        }

		public ICommand SellAdjustEntrustRatioCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<int>(this.AdjustSellEntrustRatio);
            }
        }

		public ICommand EntrustCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new AsyncCommand<char>(this.Entrust);
            }
        }

		public ICommand FocusedPanelCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<string>(this.SetFocusedPanel);
            }
        }

		public ICommand SimpleSettingCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(this.SettingExecute);
            }
        }

		public ICommand PriceClickCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<char>(this.PriceDataSourceChangedHandler);
            }
        }

		public ICommand PricePreviewKeyUpCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<char>(this.PriceIntelligentInfoHandler);
            }
        }

		public ICommand AmountClickCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<char>(this.DataSourceChangedHandler);
            }
        }

		public ICommand AmountPreviewKeyUpCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<char>(this.IntelligentInfoHandler);
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        private async Task SelectQuoteCode(char entrustBs)
		{
			// The third argument of the password check is false when the credit entrust way is '0'
			// and true for any other value. A failed check ends the selection before any quote
			// work starts.
			if (this._creditEntrustWay == '0')
			{
				bool result=TradeHelper.ValidateCashAccountPassword(base.ToolMenuId, this._opStation, false);
				if (!(result))
				{
					return;
				}
			}
			else
			{
				bool result = TradeHelper.ValidateCashAccountPassword(base.ToolMenuId, this._opStation,true);
				if(!(result))
				{
					return;
				}
			}
			// SelectQuoteCodeCore runs on a pool thread under _syncRoot. Quote selections from
			// shortcuts, commands and double-clicks are therefore serialized.
			await Task.Factory.StartNew(delegate()
			{
				lock (this._syncRoot)
				{
					this.SelectQuoteCodeCore(entrustBs);
				}
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStockCodeChanged(char entrustBs)
		{
			// Clearing only happens once the typed code no longer resolves to a quote code.
			// Resetting _lastQuoteCode means the next code that is entered is treated as new.
			if (!this.HasQuoteCode(entrustBs))
			{
				ClearQuote(entrustBs);
				this.ClearEntrustInput(entrustBs);
				this._lastQuoteCode = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void AdjustBuyEntrustRatio(int a)
		{
			// A divisor of 1 copies the full enable amount without any step handling, with null
			// treated as 0.
			if (a == 1)
			{
				this.EntrustAmountBuy = new int?(this.EnableAmountBuy ?? 0);
				return;
			}
			// Other divisors use integer division before Utility.Round with RoundType.Down. For
			// example, 1050 / 4 gives 262, which is passed with the step. A divisor of zero or
			// below, or a step of zero or below, leaves the amount unchanged.
			if (a > 0 && this.EntrustAmountBuyInterval > 0)
			{
				this.EntrustAmountBuy = new int?(Utility.Round((this.EnableAmountBuy ?? 0) / a, this.EntrustAmountBuyInterval, RoundType.Down));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void AdjustSellEntrustRatio(int a)
		{
			// Same rules as AdjustBuyEntrustRatio, applied to EnableAmountSell, EntrustAmountSell
			// and the sell step.
			if (a == 1)
			{
				this.EntrustAmountSell = new int?(this.EnableAmountSell ?? 0);
				return;
			}
			if (a > 0 && this.EntrustAmountSellInterval > 0)
			{
				this.EntrustAmountSell = new int?(Utility.Round((this.EnableAmountSell ?? 0) / a, this.EntrustAmountSellInterval, RoundType.Down));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private async Task Entrust(char entrustBs)
		{
			// The waiting flag for the side acts as a re-entry guard. A second call for the same
			// side returns while the flag is set.
			if (entrustBs == '1')
			{
				if (this.IsWaitingBuy)
				{
					return;
				}
				this.IsWaitingBuy = true;
			}
			else
			{
				if (this.IsWaitingSell)
				{
					return;
				}
				this.IsWaitingSell = true;
			}
            // When this check passes, the method calls SetWaiting and returns here. The flag is
            // already set, so SetWaiting leaves it unchanged, and no selection runs on this path.
            if (TradeHelper.ValidateCashAccountPassword(base.ToolMenuId, this._opStation, false))
            {
                this.SetWaiting(entrustBs);
                return;
            }
            // A failed check leads to a 5 second wait. After that, the check is repeated only when
            // the credit entrust way is '0'. A second failure returns with the waiting flag still
            // set.
            await Task.Delay(5000);
            if (this._creditEntrustWay == '0')
            {
                bool result=TradeHelper.ValidateCashAccountPassword(base.ToolMenuId, this._opStation, false);
				if (!(result))
				{
					return;
				}
			}
			// The flag for the side is cleared before the selection runs, so a new Entrust for
			// that side can start while SelectQuoteCodeCore is still running.
			if (entrustBs == '1')
			{
				if (this.IsWaitingBuy)
				{
					this.IsWaitingBuy = false;
				}
			}
			else if (this.IsWaitingSell)
			{
				this.IsWaitingSell = false;
			}
			// The selection runs under the same _syncRoot lock that SelectQuoteCode uses, so it is
			// serialized with other selections.
			await Task.Factory.StartNew(delegate()
			{
				lock (this._syncRoot)
				{
					this.SelectQuoteCodeCore(entrustBs);
				}
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void SetWaiting(char entrustBs)
		{
			// Sets the waiting flag for the side ('1' buy, otherwise sell). Calling it again once
			// the flag is set changes nothing.
			if (entrustBs == '1')
			{
				if (this.IsWaitingBuy)
				{
					return;
				}
				this.IsWaitingBuy = true;
				return;
			}
			if (this.IsWaitingSell)
			{
				return;
			}
			this.IsWaitingSell = true;
		}
	}
}
