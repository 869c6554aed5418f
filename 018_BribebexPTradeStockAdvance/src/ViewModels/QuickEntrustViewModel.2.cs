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
	    public ConfigItem EntrustPropSell
	    {
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        get
	        {
	            // Backed by the base class value store. The setter calls OnEntrustPropSellChanged
	            // through SetValue's change callback.
	            return GetValue<ConfigItem>(() => EntrustPropSell);
	        }
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        set
	        {
	            SetValue(() => EntrustPropSell, value, delegate
	            {
	                OnEntrustPropSellChanged();
	            });
	        }
	    }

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
	            SetValue(() => EntrustPriceSell, value, delegate
	            {
	                OnEntrustPriceSellChanged();
	            });
	        }
	    }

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
	            SetValue(() => EntrustAmountSell, value, delegate
	            {
	                OnEntrustAmountSellChanged();
	            });
	        }
	    }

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
			// Quote events are queued here by OnQuotePublished and drained by the
			// StartQuoteProcessing loop. This keeps the publisher's thread from doing the quote
			// work.
			this._quoteSnapshots = new BlockingCollection<QuoteSnapshot>();
			this._entrustLock = new object();
			this._pricingSelectMode = "PRICING_SELECT_AUTO";
			this._lastEntrustCodeBuy = string.Empty;
			// The last-entrust values start at 0 and an empty code rather than null.
			// GetValueOrDefault checks in OnWithdrawSuccess then see 0.
			this._lastEntrustPriceBuy = new double?(0.0);
			this._lastEntrustAmountBuy = new int?(0);
			this._lastEntrustCodeSell = string.Empty;
			this._lastEntrustPriceSell = new double?(0.0);
			this._lastEntrustAmountSell = new int?(0);
			// int.Parse throws unless the constant is a decimal integer string.
			base.TradeMenuId = int.Parse(Constant.TOOL_QUICK_ENTRUST);
			// Credit-side setup below runs only when a credit user is logged in.
			this.IsCrdtLogined = (base.CreUser != null);
			this.SubscribeMessages();
			if (this.IsCrdtLogined)
			{
				this._creditEntrustWay = TradeHelper.GetMenuEntrustWay(base.ToolMenuId, (User)base.CreUser);
				this._creditOpStation = this.GetOpStation((User)base.CreUser);
				this.InitializeCreditEntrust();
			}
			this.UpdateGroup(159);
			this.DefaultQueryPlugins?.UpdateGroup(159);
			this.DealQueryPlugins?.UpdateGroup(159);
			this._entrustQueryResponses = new BlockingCollection<EntrustQryResponse>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
		{
		    _entrustWay=TradeHelper.GetMenuEntrustWay(base.ToolMenuId,(User)base.SecuUser);
		    _opStation=this.GetOpStation((User)base.SecuUser);
		    EntrustTypesBuy=GetEntrustTypes('1').GoObservableCollection();
		    // Index 0 is the default entrust type. This throws if GetEntrustTypes returns an empty
		    // list.
		    EntrustTypeBuy=EntrustTypesBuy[0];
		    EntrustTypesSell=GetEntrustTypes('2').GoObservableCollection();
		    EntrustTypeSell=EntrustTypesSell[0];
		    EntrustPropsBuy=GetEntrustProps("ENTRUST_PROP_BUY","CASH_GROUP_PROP_BUY").GoObservableCollection();
		    EntrustPropsSell=GetEntrustProps("ENTRUST_PROP_BUY","CASH_GROUP_PROP_BUY").GoObservableCollection();
		    FocusedPanel=FocusedPanel.Buy;
		    FocusedElement=FocusedElement.StockCodeBuy;
		    IsStockCodeRelation=true;
		    EntrustAmountBuyInterval=TradeHelper.GetAmountStep("CASH_GROUP_PROP_BUY","ENTRUST_PROP_BUY",((User)base.SecuUser).NodeType,string.Empty);
		    EntrustPriceBuyInterval=TradeHelper.GetPriceStep("CASH_GROUP_PROP_BUY","ENTRUST_PROP_BUY",((User)base.SecuUser).NodeType);
		    EntrustAmountUnitBuy=TradeHelper.GetAmountUnit("CASH_GROUP_PROP_BUY","ENTRUST_PROP_BUY",((User)base.SecuUser).NodeType);
		    EntrustAmountSellInterval=TradeHelper.GetAmountStep("CASH_GROUP_PROP_BUY","ENTRUST_PROP_BUY",((User)base.SecuUser).NodeType,string.Empty);
		    EntrustPriceSellInterval=TradeHelper.GetPriceStep("CASH_GROUP_PROP_BUY","ENTRUST_PROP_BUY",((User)base.SecuUser).NodeType);
		    EntrustAmountUnitSell=TradeHelper.GetAmountUnit("CASH_GROUP_PROP_BUY","ENTRUST_PROP_BUY",((User)base.SecuUser).NodeType);
		    BuyEntrustShortcutValue=ShortcutService.ShortcutRead("QT_BUYENTRUST").Value;
		    SellEntrustShortcutValue=ShortcutService.ShortcutRead("QT_SELLENTRUST").Value;
		    this.EntrustPriceSelectMode = this.ReadPriceSelectMode();
		    this.SubscribeQuote();
		    this.StartQuoteProcessing();
		    // The timer is created and wired here but not started. Its first two ticks drive the
		    // deferred entrust query in OnRefreshTimerElapsed.
		    this._refreshTimer = new System.Timers.Timer(2000.0);
		    this._refreshTimer.Elapsed += new ElapsedEventHandler(this.OnRefreshTimerElapsed);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnClosed()
		{
			// Removes the quote subscription so no further snapshots are queued after close.
			QuaberixContext.QuoteAdapter.OnPublished -= this.OnQuotePublished;
			// The timer is null if the panel closes before OnOpened has run.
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
			// Price shortcuts switch the pricing mode. Amount shortcuts pass a divisor: 1 = all, 2
			// = half, 4 = quarter, 100 = one hundredth.
			switch (shortcut.Value)
			{
			case "QT_DECREASEORDERPRICE":
				this.EntrustPriceSelectMode = "PRICING_SELECT_1";
				break;
			case "QT_INCREASEORDERPRICE":
				this.EntrustPriceSelectMode = "PRICING_SELECT_2";
				break;
			case "QT_AUTOORDERPRICE":
				this.EntrustPriceSelectMode = "PRICING_SELECT_AUTO";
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
			// The break shortcuts first set the full enable amount, then select the code for that
			// side.
			case "QT_BUYBREAK":
				this.AdjustBuyEntrustRatio(1);
				await this.SelectQuoteCode('1');
				break;
			case "QT_SELLBREAK":
				this.AdjustSellEntrustRatio(1);
				await this.SelectQuoteCode('2');
				break;
			}
			// Reports every shortcut as handled, including values not listed above.
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void OnQuotePublished(object sender, QuoteSnapshot snapshot)
		{
			// Only enqueues, so the quote adapter's callback returns at once. The matching and
			// applying happen on the consumer task.
			this._quoteSnapshots.Add(snapshot);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConfigChanged(ConfigChangedMessage message)
		{
			// Each config change only re-derives defaults for a side that already has a quote
			// code. This leaves empty forms empty.
			if (message.ConfigName == "ENTRUST_AMOUNT_UNIT_BUY" && this.HasQuoteCode('1'))
			{
				this.EntrustAmountBuy = this.GetDefaultEntrustAmount('1');
			}
			// The enable flags affect both sides, so buy and sell amounts are both recomputed.
			if (message.ConfigName == "BUY_ENABLE_ALL_FLAG" || message.ConfigName == "BUY_ENABLE_TYPE1" || message.ConfigName == "BUY_ENABLE_TYPE2")
			{
				if (this.HasQuoteCode('1'))
				{
					this.EntrustAmountBuy = this.GetDefaultEntrustAmount('1');
				}
				if (this.HasQuoteCode('2'))
				{
					this.EntrustAmountSell = this.GetDefaultEntrustAmount('2');
				}
			}
			if (message.ConfigName == "ENTRUST_PRICE_UNIT_BUY" && this.HasQuoteCode('1'))
			{
				this.EntrustPriceBuy = this.GetDefaultEntrustPrice('1');
			}
			if (message.ConfigName == "ENTRUST_PRICE_UNIT_SELL" && this.HasQuoteCode('2'))
			{
				this.EntrustPriceSell = this.GetDefaultEntrustPrice('2');
			}
			if (message.ConfigName == "PRICING_SELECT_MODE")
			{
				this.EntrustPriceSelectMode = this.ReadPriceSelectMode();
			}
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
				// The selection and form updates below run while holding _entrustLock, so they do
				// not interleave with SelectQuoteCodeCore running from other commands.
				Monitor.Enter(this._entrustLock);
				// When this setting is on, a double-clicked position always fills the sell form,
				// whichever panel has focus.
				if (SettingService.Read<bool>("QT_POSITION_SELL_ORDER"))
				{
					this.QuoteCodeSell = message.QuoteCode;
					this.StockCodeSell = message.QuoteCode.ProdCode;
					this.FocusedPanel = FocusedPanel.Sell;
					// Blocks this handler until the selection task finishes. An exception from it
					// is logged by the catch below.
					this.SelectQuoteCode('2').Wait();
				}
				else if (this.FocusedPanel == FocusedPanel.Buy)
				{
					this.QuoteCodeBuy = message.QuoteCode;
					this.StockCodeBuy = message.QuoteCode.ProdCode;
					this.SelectQuoteCode('1').Wait();
				}
				else
				{
					this.QuoteCodeSell = message.QuoteCode;
					this.StockCodeSell = message.QuoteCode.ProdCode;
					this.SelectQuoteCode('2').Wait();
				}
			}
			catch (Exception exce)
			{
				UcfContext.LogException(exce);
			}
			finally
			{
				Monitor.Exit(this._entrustLock);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnWithdrawSuccess(WithdrawSuccessMessage message)
		{
			// The refresh runs only for withdrawals whose source flag resolves to "QuickEntrust",
			// and only when the op station uses a cash group and wants auto query.
			if (WithdrawFlags.GetWithdrawSourceFlag(message.SourceFlag) == "QuickEntrust" && this._opStation.UseCashGroup && this._opStation.NeedAutoQuery())
			{
				IPlugin[] plugins = base.MDIManager.GetCurrentMDIPanel()?.GetPlugins();
				Type type = Type.GetType("Bribebex.PTrade.Stock.QueryPosition.ViewModels.CashStockPositionViewModel,PTrade.Stock.QueryPosition");
				// The position plugin is found through its type name. The refresh only happens if
				// that type loads, implements IPositionQuery, and an open plugin in the current
				// MDI panel shares this op station's TradeMenuId.
				bool flag = !(type == null) && type.GetInterfaces().Contains(typeof(IPositionQuery));
				if (flag)
				{
					IPlugin[] array = plugins;
					flag = (array != null && array.OfType<IPositionQuery>().Any((IPositionQuery v) => v.TradeMenuId == this._opStation.TradeMenuId));
				}
				if (flag)
				{
					// Waits one second before re-reading cash group props and querying entrusts.
					await Task.Delay(1000);
					ConfigItem item = base.GetCashGroupProp('1');
					string property = item.Property;
					base.GetCashGroupProp('2');
					string value = item.Value;
					string text = this.ResolvePricingSelectMode(this._pricingSelectMode, property, value);
					// With no last buy amount and a resolved mode other than
					// PRICING_SELECT_LATEST, the lighter RefreshEntrustQuery(false) is used.
					// Otherwise the full async query runs.
					if (this._lastEntrustAmountBuy.GetValueOrDefault() == 0 && text != "PRICING_SELECT_LATEST")
					{
						this.RefreshEntrustQuery(false);
					}
					else
					{
						await this.QueryEntrustsAsync();
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void StartQuoteProcessing()
		{
			// Quote snapshots are consumed on one background task, in the order they were
			// published. ApplySnapshot therefore runs off the UI thread.
			Task.Factory.StartNew(delegate
			{
				// This loop never exits. Take blocks until OnQuotePublished adds a snapshot, so
				// the task only waits while idle and keeps running after OnClosed unsubscribes.
				while (true)
				{
					QuoteSnapshot snapshot = this._quoteSnapshots.Take();
					if (snapshot != null)
					{
						// A snapshot whose code matches both the buy and the sell selection is
						// applied to the buy side only, because of the else-if below.
						if (this.QuoteCodeBuy != null && this.QuoteCodeBuy.ProdCode == snapshot.ProdCode)
						{
							this.ApplySnapshot(snapshot, '1');
						}
						else if (this.QuoteCodeSell != null && this.QuoteCodeSell.ProdCode == snapshot.ProdCode)
						{
							this.ApplySnapshot(snapshot, '2');
						}
					}
				}
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnRefreshTimerElapsed(object sender, ElapsedEventArgs e)
		{
			// The first elapsed tick only arms _refreshPending. The next tick stops the timer and
			// queries. With the 2000 ms interval, the query runs about two intervals (about 4 s)
			// after the timer starts.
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
                // A new command instance is created on every get. Bindings that re-read this
                // property receive different objects.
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
                return new DelegateCommand(this.OpenSimpleSetting);
            }
        }

		public ICommand PriceClickCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<char>(this.OnPriceClick);
            }
        }

		public ICommand PricePreviewKeyUpCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<char>(this.OnPricePreviewKeyUp);
            }
        }

		public ICommand AmountClickCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<char>(this.OnAmountClick);
            }
        }

		public ICommand AmountPreviewKeyUpCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<char>(this.OnAmountPreviewKeyUp);
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        private async Task SelectQuoteCode(char entrustBs)
		{
			// Credit entrust way '0' validates the password with false. Any other way validates
			// with true. A failed validation ends the selection with no change.
			if (this._creditEntrustWay == '0')
			{
				bool result=TradeHelper.ValidateCashAccountPassword(base.ToolMenuId, this._opStation.Id, false);
				if (!(result))
				{
					return;
				}
			}
			else
			{
				bool result = TradeHelper.ValidateCashAccountPassword(base.ToolMenuId, this._opStation.Id,true);
				if(!(result))
				{
					return;
				}
			}
			// SelectQuoteCodeCore runs on a pool thread under _entrustLock. Quote selections from
			// shortcuts, commands and double-clicks are therefore serialized.
			await Task.Factory.StartNew(delegate()
			{
				lock (this._entrustLock)
				{
					this.SelectQuoteCodeCore(entrustBs);
				}
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStockCodeChanged(char entrustBs)
		{
			// When the typed code no longer resolves, quote and entrust fields are cleared and the
			// last quote code is forgotten along with them.
			if (!this.HasQuoteCode(entrustBs))
			{
				ClearQuote(entrustBs);
				this.ClearEntrust(entrustBs);
				this._lastQuoteCode = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void AdjustBuyEntrustRatio(int a)
		{
			// a == 1 means "all". The whole enable amount is used as is, without rounding to the
			// step.
			if (a == 1)
			{
				this.EntrustAmountBuy = new int?(this.EnableAmountBuy ?? 0);
				return;
			}
			if (a > 0 && this.EntrustAmountBuyInterval > 0)
			{
				// Integer division comes first, then rounding down to the amount step. For
				// example, an enable amount of 1000 with a=4 gives 250, and a step of 100 rounds
				// that to 200. A null enable amount counts as 0. With a <= 0 or a step <= 0, the
				// amount is left unchanged.
				this.EntrustAmountBuy = new int?(Utility.Round((this.EnableAmountBuy ?? 0) / a, this.EntrustAmountBuyInterval, RoundType.RoundDown));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void AdjustSellEntrustRatio(int a)
		{
			// "All" copies the sell enable amount directly. A null enable amount becomes 0.
			if (a == 1)
			{
				this.EntrustAmountSell = new int?(this.EnableAmountSell ?? 0);
				return;
			}
			if (a > 0 && this.EntrustAmountSellInterval > 0)
			{
				// Same rule as the buy side: divide, then round down to EntrustAmountSellInterval.
				// For example, 950 / 2 = 475, and a step of 100 gives 400.
				this.EntrustAmountSell = new int?(Utility.Round((this.EnableAmountSell ?? 0) / a, this.EntrustAmountSellInterval, RoundType.RoundDown));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private async Task Entrust(char entrustBs)
		{
			// IsWaitingBuy and IsWaitingSell make a second entrust on the same side return
			// immediately while one is pending. The two sides are guarded independently.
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
		    bool result2 = TradeHelper.ValidateCashAccountPassword(base.ToolMenuId, this._opStation.Id, false);
            if (result2)
            {
                this.SetWaiting(entrustBs);
                return;
            }
            await Task.Delay(5000);
            if (this._creditEntrustWay == '0')
            {
                bool result=TradeHelper.ValidateCashAccountPassword(base.ToolMenuId, this._opStation.Id, false);
				if (!(result))
				{
					return;
				}
			}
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
			await Task.Factory.StartNew(delegate()
			{
				lock (this._entrustLock)
				{
					this.SelectQuoteCodeCore(entrustBs);
				}
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void SetWaiting(char entrustBs)
		{
			// Only raises the waiting flag for the given side. It is a no-op if the flag is
			// already set. '1' is buy, anything else is sell.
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
