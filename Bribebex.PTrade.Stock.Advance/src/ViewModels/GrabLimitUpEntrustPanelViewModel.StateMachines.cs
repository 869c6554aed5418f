/*
 * Runs the grab-limit-up entrust panel's asynchronous steps for the buy side ('1') and the sell
 * side ('2') as explicit state machines. Each machine's MoveNext runs until an await is not yet
 * complete, records where it stopped in state, keeps the awaiter in a field, and continues from
 * that point on the next call; at the end it sets state to -2 and hands a result or exception to
 * its builder. Picking a quote goes through QuoteCodeSelected, which looks up stock info and
 * passes the response to ApplyInputConfirm, which fills the side's fields and queries the
 * available amount. Price and prop changes re-query that amount, and RefreshStockCodeRelation
 * copies one side's code to the other. The owner's buyRsp and sellRsp fields are shared: later
 * sell queries read sellRsp.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using Bribebex.PTrade.Core;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Newtonsoft.Json;
using System.Windows.Media.Animation;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
	public partial class GrabLimitUpEntrustPanelViewModel : Bribebex.PTrade.Core.ToolPlugin
	{
		/// <summary>
		/// Holds a filter string so FilterContainsKey can test config items against it.
		/// </summary>
		private sealed class EntrustPropConfigsClosure
		{
			public string filter;

			internal bool FilterContainsKey(Bribebex.Core.ConfigItem i)
			{
				// string.Contains is a substring test, so a Key of "ab" matches a filter of
				// "xabc"; a null filter throws NullReferenceException and a null Key throws
				// ArgumentNullException.
				return filter.Contains(i.Key);
			}
		}

		/// <summary>
		/// Stateless holder; CopyKeyAndName builds a fresh ConfigItem carrying only Key and Name,
		/// and any other property keeps its default.
		/// </summary>
		[Serializable]
		private sealed class EntrustPropConfigsLambdas
		{
            public static readonly GrabLimitUpEntrustPanelViewModel.EntrustPropConfigsLambdas Instance = new GrabLimitUpEntrustPanelViewModel.EntrustPropConfigsLambdas();

			/// <summary>
			/// Static delegate slot with the same signature as CopyKeyAndName; it stays null until
			/// something assigns it.
			/// </summary>
			public static Func<Bribebex.Core.ConfigItem, Bribebex.Core.ConfigItem> CopyKeyAndNameCache;

			internal Bribebex.Core.ConfigItem CopyKeyAndName(Bribebex.Core.ConfigItem c)
			{
				// A new object is returned, so editing the copy's Key or Name never alters the
				// source item c.
				return new Bribebex.Core.ConfigItem
				{
					Key = c.Key,
					Name = c.Name
				};
			}
		}

		private partial struct RefreshStockCodeRelationStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// Copies the focused side's code to the other side and reruns selection there. With
			/// the buy panel focused and HasInputConfirm('1') true, the sell quote becomes a copy
			/// of the buy quote and QuoteCodeSelected('2') runs; otherwise, with
			/// HasInputConfirm('2') true, the reverse happens with '1'. States 0 and 1 both mean
			/// that QuoteCodeSelected is pending.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			void IAsyncStateMachine.MoveNext()
			{
				int currentState = state;
				GrabLimitUpEntrustPanelViewModel grabLimitUpEntrustPanelViewModel = owner;
				try
				{
					TaskAwaiter awaiter;
					// On resume both states read the same awaiter field; GetResult rethrows a
					// QuoteCodeSelected failure into the catch below.
					if (currentState == 0 || currentState == 1)
					{
						awaiter = quoteCodeSelectedAwaiter;
						quoteCodeSelectedAwaiter = default(TaskAwaiter);
						currentState = (state = -1);
						awaiter.GetResult();
					}
					else if (grabLimitUpEntrustPanelViewModel.FocusedPanel == FocusedPanel.BuyPanel)
					{
						// If the focused side has no input confirm, nothing changes and the task
						// completes at once.
						if (grabLimitUpEntrustPanelViewModel.HasInputConfirm('1'))
						{
							// A new QuoteCode is built instead of sharing QuoteCodeBuy, so a later
							// edit to one side's object does not reach the other.
							grabLimitUpEntrustPanelViewModel.QuoteCodeSell = new QuoteCode
							{
								ProdCode = grabLimitUpEntrustPanelViewModel.QuoteCodeBuy.ProdCode,
								MarketCode = grabLimitUpEntrustPanelViewModel.QuoteCodeBuy.MarketCode
							};
							// The sell code is set before the lookup, so QuoteCodeSelected('2')
							// reads the copied sell quote.
							grabLimitUpEntrustPanelViewModel.StockCodeSell = grabLimitUpEntrustPanelViewModel.QuoteCodeSell.ProdCode;
							awaiter = grabLimitUpEntrustPanelViewModel.QuoteCodeSelected('2').GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								currentState = (state = 0);
								quoteCodeSelectedAwaiter = awaiter;
								builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
							awaiter.GetResult();
						}
					}
					else if (grabLimitUpEntrustPanelViewModel.HasInputConfirm('2'))
					{
						grabLimitUpEntrustPanelViewModel.QuoteCodeBuy = new QuoteCode
						{
							ProdCode = grabLimitUpEntrustPanelViewModel.QuoteCodeSell.ProdCode,
							MarketCode = grabLimitUpEntrustPanelViewModel.QuoteCodeSell.MarketCode
						};
						grabLimitUpEntrustPanelViewModel.StockCodeBuy = grabLimitUpEntrustPanelViewModel.QuoteCodeBuy.ProdCode;
						awaiter = grabLimitUpEntrustPanelViewModel.QuoteCodeSelected('1').GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							currentState = (state = 1);
							quoteCodeSelectedAwaiter = awaiter;
							builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
						awaiter.GetResult();
					}
				}
				catch (Exception exception)
				{
					// -2 marks the machine finished; the exception goes to the builder, so it
					// faults the task instead of escaping MoveNext.
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			/// <summary>
			/// Passes the boxed machine to the builder so later resumptions act on that copy.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Resets one side's price to GetSideDefaultPrice and re-queries its available amount. It
		/// uses AsyncVoidMethodBuilder, so no task reaches the caller, and a failure of
		/// RequeryEnableAmount is raised through SetException on the captured synchronization
		/// context.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct EntrustPropSellChangedExecStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// 0 while RequeryEnableAmount is pending, -2 when done; any other value starts from
			/// the top.
			/// </summary>
			public int state;

			public AsyncVoidMethodBuilder builder;

			/// <summary>
			/// '1' selects the buy fields; any other char selects the sell fields.
			/// </summary>
			public char entrustBS;

			public GrabLimitUpEntrustPanelViewModel owner;

			/// <summary>
			/// Keeps the pending awaiter across a suspension; it is reset to default once taken
			/// back.
			/// </summary>
			private TaskAwaiter requeryEnableAmountAwaiter;

			[MethodImpl(MethodImplOptions.NoInlining)]
			void IAsyncStateMachine.MoveNext()
			{
				int currentState = state;
				GrabLimitUpEntrustPanelViewModel grabLimitUpEntrustPanelViewModel = owner;
				try
				{
					TaskAwaiter awaiter;
					if (currentState != 0)
					{
						if (entrustBS == '1')
						{
							// The price for the chosen side is set before RequeryEnableAmount runs, so that
							// call sees the new price.
							grabLimitUpEntrustPanelViewModel.EntrustPriceBuy = grabLimitUpEntrustPanelViewModel.GetSideDefaultPrice(entrustBS);
						}
						else
						{
							grabLimitUpEntrustPanelViewModel.EntrustPriceSell = grabLimitUpEntrustPanelViewModel.GetSideDefaultPrice(entrustBS);
						}
						awaiter = grabLimitUpEntrustPanelViewModel.RequeryEnableAmount(entrustBS).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							currentState = (state = 0);
							requeryEnableAmountAwaiter = awaiter;
							builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						// Resuming: the awaiter is taken back and the field cleared before
						// GetResult can rethrow.
						awaiter = requeryEnableAmountAwaiter;
						requeryEnableAmountAwaiter = default(TaskAwaiter);
						currentState = (state = -1);
					}
					awaiter.GetResult();
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Recomputes the buy quantity after the buy price changes: it first awaits
		/// QueryEnableBuyAmount, then either applies the capital-ratio proportion or derives the
		/// amount from EntrustBalanceBuy. Like the other void handlers, it reports failures only
		/// through SetException.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct OnEntrustPriceBuyChangedStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncVoidMethodBuilder builder;

			public GrabLimitUpEntrustPanelViewModel owner;

			/// <summary>
			/// Holds the QueryEnableBuyAmount awaiter while state is 0.
			/// </summary>
			private TaskAwaiter enableBuyAmountAwaiter;

			[MethodImpl(MethodImplOptions.NoInlining)]
			void IAsyncStateMachine.MoveNext()
			{
				int currentState = state;
				GrabLimitUpEntrustPanelViewModel grabLimitUpEntrustPanelViewModel = owner;
				try
				{
					TaskAwaiter awaiter;
					if (currentState != 0)
					{
						double? priceBuy = grabLimitUpEntrustPanelViewModel.EntrustPriceBuy;
						// A null EntrustPriceBuy is replaced by MarketOrderPrice() so the call always
						// receives a price. The quantity below is only recomputed after this await
						// finishes.
						awaiter = grabLimitUpEntrustPanelViewModel.QueryEnableBuyAmount(grabLimitUpEntrustPanelViewModel.ExchangeTypeBuy, grabLimitUpEntrustPanelViewModel.StockCodeBuy, priceBuy.HasValue ? priceBuy.GetValueOrDefault() : grabLimitUpEntrustPanelViewModel.MarketOrderPrice(), grabLimitUpEntrustPanelViewModel.EntrustPropBuy).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							currentState = (state = 0);
							enableBuyAmountAwaiter = awaiter;
							builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = enableBuyAmountAwaiter;
						enableBuyAmountAwaiter = default(TaskAwaiter);
						currentState = (state = -1);
					}
					awaiter.GetResult();
					// In Proportion mode the quantity comes from SetWholeProportionAmount, and the balance-based
					// formula below is skipped.
					if (grabLimitUpEntrustPanelViewModel.EntrustAmountTypeBuy == EntrustAmountType.CapitalRatio)
					{
						grabLimitUpEntrustPanelViewModel.SetWholeProportionAmount('1');
					}
					else
					{
						// Step size for the buy stock and exchange and the selected user's node
						// type; one step costs price times this value.
						int amountUnitStep = TradeHelperBase.GetAmountUnitStep(grabLimitUpEntrustPanelViewModel.StockTypeBuy, grabLimitUpEntrustPanelViewModel.ExchangeTypeBuy, grabLimitUpEntrustPanelViewModel.SelectedUser.NodeType);
						double? entrustPriceBuy = grabLimitUpEntrustPanelViewModel.EntrustPriceBuy;
						double? stepCost;
						if (!entrustPriceBuy.HasValue)
						{
							stepCost = null;
						}
						else
						{
							// A null price leaves stepCost null, and the check below then yields
							// an amount of 0.
							stepCost = entrustPriceBuy.GetValueOrDefault() * amountUnitStep;
						}
						entrustPriceBuy = stepCost;
						// Example: a price of 10.5 and a step of 100 give a stepCost of 1050; a
						// balance of 21500 / 1050 = 20.47 is cut to 20 by the int cast and passed
						// to Utility.Round with EntrustAmountBuyInterval. A null or zero price (or
						// step) gives 0 instead of dividing by zero.
						grabLimitUpEntrustPanelViewModel.EntrustAmountBuy = ((entrustPriceBuy.GetValueOrDefault() == 0.0) ? new int?(0) : new int?(Utility.Round((int)(grabLimitUpEntrustPanelViewModel.EntrustBalanceBuy / stepCost).GetValueOrDefault(), grabLimitUpEntrustPanelViewModel.EntrustAmountBuyInterval, RoundType.Round)));
					}
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Sell-side counterpart of the buy price handler: awaits QueryEnableSellAmount, then
		/// applies SetWholeProportionAmount('2') or derives the amount from EntrustBalanceSell.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct OnEntrustPriceSellChangedStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncVoidMethodBuilder builder;

			public GrabLimitUpEntrustPanelViewModel owner;

			/// <summary>
			/// Holds the QueryEnableSellAmount awaiter while state is 0.
			/// </summary>
			private TaskAwaiter enableSellAmountAwaiter;

			[MethodImpl(MethodImplOptions.NoInlining)]
			void IAsyncStateMachine.MoveNext()
			{
				int currentState = state;
				GrabLimitUpEntrustPanelViewModel grabLimitUpEntrustPanelViewModel = owner;
				try
				{
					TaskAwaiter awaiter;
					if (currentState != 0)
					{
						double? priceSell = grabLimitUpEntrustPanelViewModel.EntrustPriceSell;
						// The sell side passes the stored confirm response sellRsp, not a code
						// and exchange pair, so it depends on that response having been set
						// already.
						awaiter = grabLimitUpEntrustPanelViewModel.QueryEnableSellAmount(grabLimitUpEntrustPanelViewModel.sellRsp, priceSell.HasValue ? priceSell.GetValueOrDefault() : grabLimitUpEntrustPanelViewModel.MarketOrderPrice(), grabLimitUpEntrustPanelViewModel.EntrustPropSell).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							currentState = (state = 0);
							enableSellAmountAwaiter = awaiter;
							builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = enableSellAmountAwaiter;
						enableSellAmountAwaiter = default(TaskAwaiter);
						currentState = (state = -1);
					}
					awaiter.GetResult();
					// In CapitalRatio mode the balance formula below is skipped and the sell
					// quantity comes from the proportion call.
					if (grabLimitUpEntrustPanelViewModel.EntrustAmountTypeSell == EntrustAmountType.CapitalRatio)
					{
						grabLimitUpEntrustPanelViewModel.SetWholeProportionAmount('2');
					}
					else
					{
						// Step size for the sell stock and exchange and the selected user's node
						// type.
						int amountUnitStep = TradeHelperBase.GetAmountUnitStep(grabLimitUpEntrustPanelViewModel.StockTypeSell, grabLimitUpEntrustPanelViewModel.ExchangeTypeSell, grabLimitUpEntrustPanelViewModel.SelectedUser.NodeType);
						double? entrustPriceSell = grabLimitUpEntrustPanelViewModel.EntrustPriceSell;
						double? stepCost;
						if (!entrustPriceSell.HasValue)
						{
							stepCost = null;
						}
						else
						{
							stepCost = entrustPriceSell.GetValueOrDefault() * amountUnitStep;
						}
						entrustPriceSell = stepCost;
						// Example: a price of 8 and a step of 100 give a stepCost of 800; a
						// balance of 4000 / 800 = 5 is rounded with EntrustAmountSellInterval. A
						// null or zero price sets EntrustAmountSell to 0.
						grabLimitUpEntrustPanelViewModel.EntrustAmountSell = ((entrustPriceSell.GetValueOrDefault() == 0.0) ? new int?(0) : new int?(Utility.Round((int)(grabLimitUpEntrustPanelViewModel.EntrustBalanceSell / stepCost).GetValueOrDefault(), grabLimitUpEntrustPanelViewModel.EntrustAmountSellInterval, RoundType.Round)));
					}
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Handles a quote picked for one side: it sets that side's exchange type from the market
		/// code, awaits GetStockInfo, then either reports the error or awaits ApplyInputConfirm. It
		/// returns a Task through AsyncTaskMethodBuilder, so callers such as
		/// RefreshStockCodeRelation can await it. States 0 and 1 mean the buy or the sell lookup is
		/// pending; state 2 means ApplyInputConfirm is pending.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct QuoteCodeSelectedStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder builder;

			public char entrustBS;

			public GrabLimitUpEntrustPanelViewModel owner;

			/// <summary>
			/// Shared by states 0 and 1, because both sides await the same reply type.
			/// </summary>
			private TaskAwaiter<Reply<InputConfirmResponse>> stockInfoAwaiter;

			/// <summary>
			/// Used only for state 2.
			/// </summary>
			private TaskAwaiter applyInputConfirmAwaiter;

			[MethodImpl(MethodImplOptions.NoInlining)]
			void IAsyncStateMachine.MoveNext()
			{
				int currentState = state;
				GrabLimitUpEntrustPanelViewModel grabLimitUpEntrustPanelViewModel = owner;
				try
				{
					TaskAwaiter confirmAwaiter;
					// State 2 skips the lookup and error handling and only finishes
					// ApplyInputConfirm.
					if (currentState != 2)
					{
						Reply<InputConfirmResponse> result;
						TaskAwaiter<Reply<InputConfirmResponse>> awaiter;
						if (currentState == 0 || currentState == 1)
						{
							awaiter = stockInfoAwaiter;
							stockInfoAwaiter = default(TaskAwaiter<Reply<InputConfirmResponse>>);
							currentState = (state = -1);
						}
						else
						{
							result = new Reply<InputConfirmResponse>();
							if (entrustBS == '1')
							{
								// The exchange type is derived from the quote's market code before
								// the lookup, so GetStockInfo receives the matching exchange.
								grabLimitUpEntrustPanelViewModel.ExchangeTypeBuy = MarketExchangeTypeHelper.MarketCodeToExchangeType(grabLimitUpEntrustPanelViewModel.QuoteCodeBuy.MarketCode);
								// The side's prop, product code, side char and the exchange just
								// derived go to the lookup.
								awaiter = grabLimitUpEntrustPanelViewModel.GetStockInfo(grabLimitUpEntrustPanelViewModel.EntrustPropBuy, grabLimitUpEntrustPanelViewModel.QuoteCodeBuy.ProdCode, '1', grabLimitUpEntrustPanelViewModel.ExchangeTypeBuy).GetAwaiter();
								if (!awaiter.IsCompleted)
								{
									currentState = (state = 0);
									stockInfoAwaiter = awaiter;
									builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
									return;
								}
							}
							else
							{
								grabLimitUpEntrustPanelViewModel.ExchangeTypeSell = MarketExchangeTypeHelper.MarketCodeToExchangeType(grabLimitUpEntrustPanelViewModel.QuoteCodeSell.MarketCode);
								awaiter = grabLimitUpEntrustPanelViewModel.GetStockInfo(grabLimitUpEntrustPanelViewModel.EntrustPropSell, grabLimitUpEntrustPanelViewModel.QuoteCodeSell.ProdCode, '2', grabLimitUpEntrustPanelViewModel.ExchangeTypeSell).GetAwaiter();
								if (!awaiter.IsCompleted)
								{
									currentState = (state = 1);
									stockInfoAwaiter = awaiter;
									builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
									return;
								}
							}
						}
						// If the lookup task itself faults, GetResult throws into the catch and
						// the task faults without any message box.
						result = awaiter.GetResult();
						if (result.HasError)
						{
							// On error 101015 ClearStockCode runs for this side before the error box
							// is shown. Every error, including this one, is reported to the user,
							// and ApplyInputConfirm is not called.
							if (result.ErrorNo == 101015)
							{
								grabLimitUpEntrustPanelViewModel.ClearStockCode(entrustBS);
							}
							Bribebex.WPF.Core.MessageBox.Error(result.ErrorInfo, "提示");
						}
						else
						{
							InputConfirmResponse response = result.Response;
							// The successful response is handed on; ApplyInputConfirm stores it
							// into the side's fields.
							confirmAwaiter = grabLimitUpEntrustPanelViewModel.ApplyInputConfirm(entrustBS, response).GetAwaiter();
							if (!confirmAwaiter.IsCompleted)
							{
								currentState = (state = 2);
								applyInputConfirmAwaiter = confirmAwaiter;
								builder.AwaitUnsafeOnCompleted(ref confirmAwaiter, ref this);
								return;
							}
							confirmAwaiter.GetResult();
						}
					}
					else
					{
						// Resume after ApplyInputConfirm; its failure is rethrown here and faults
						// this task.
						confirmAwaiter = applyInputConfirmAwaiter;
						applyInputConfirmAwaiter = default(TaskAwaiter);
						currentState = (state = -1);
						confirmAwaiter.GetResult();
					}
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Stores a confirmed response for one side and brings that side's settings in line, in
		/// this order: response fields, then the interval, unit and precision updates, then the
		/// default price, then the change handler on the UI thread, then the available-amount
		/// query, and last the balance.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct ApplyInputConfirmStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder builder;

			public char entrustBS;

			public GrabLimitUpEntrustPanelViewModel owner;

			/// <summary>
			/// Read at once in both branches, so a null response throws into the catch and faults
			/// the task.
			/// </summary>
			public InputConfirmResponse inputConfirm;

			private TaskAwaiter enableAmountAwaiter;

			[MethodImpl(MethodImplOptions.NoInlining)]
			void IAsyncStateMachine.MoveNext()
			{
				int currentState = state;
				GrabLimitUpEntrustPanelViewModel grabLimitUpEntrustPanelViewModel = owner;
				try
				{
					TaskAwaiter awaiter;
					if (currentState == 0 || currentState == 1)
					{
						awaiter = enableAmountAwaiter;
						enableAmountAwaiter = default(TaskAwaiter);
						currentState = (state = -1);
					}
					else
					{
						if (entrustBS == '1')
						{
							// The response's ExchangeType overwrites the value QuoteCodeSelected
							// derived from the market code.
							grabLimitUpEntrustPanelViewModel.buyRsp = inputConfirm;
							grabLimitUpEntrustPanelViewModel.buyStockName = inputConfirm.StockName;
							grabLimitUpEntrustPanelViewModel.StockTypeBuy = inputConfirm.StockType;
							grabLimitUpEntrustPanelViewModel.ExchangeTypeBuy = inputConfirm.ExchangeType;
						}
						else
						{
							grabLimitUpEntrustPanelViewModel.sellRsp = inputConfirm;
							grabLimitUpEntrustPanelViewModel.sellStockName = inputConfirm.StockName;
							grabLimitUpEntrustPanelViewModel.StockTypeSell = inputConfirm.StockType;
							grabLimitUpEntrustPanelViewModel.ExchangeTypeSell = inputConfirm.ExchangeType;
						}
						// These four calls take only entrustBS, so anything they need about the
						// stock must already be in the owner fields set just above.
						grabLimitUpEntrustPanelViewModel.UpdateEntrustAmountInterval(entrustBS);
						grabLimitUpEntrustPanelViewModel.UpdateEntrustPriceInterval(entrustBS);
						grabLimitUpEntrustPanelViewModel.UpdateEntrustAmountUnit(entrustBS);
						grabLimitUpEntrustPanelViewModel.UpdatePricePrecision(entrustBS);
						if (entrustBS == '1')
						{
							// The default price is set before the dispatcher call and the query,
							// so both see it.
							grabLimitUpEntrustPanelViewModel.EntrustPriceBuy = grabLimitUpEntrustPanelViewModel.GetSideDefaultPrice(entrustBS);
							// Dispatcher.Invoke runs Stock1ChangedExec on the UI thread and blocks
							// until it returns; an exception from it propagates here and faults
							// the task.
							Application.Current.Dispatcher.Invoke(new Action(grabLimitUpEntrustPanelViewModel.Stock1ChangedExec));
							string stockCodeBuy = grabLimitUpEntrustPanelViewModel.StockCodeBuy;
							string exchangeTypeBuy = grabLimitUpEntrustPanelViewModel.ExchangeTypeBuy;
							double? entrustPriceBuy = grabLimitUpEntrustPanelViewModel.EntrustPriceBuy;
							// A null buy price falls back to MarketOrderPrice().
							awaiter = grabLimitUpEntrustPanelViewModel.QueryEnableBuyAmount(exchangeTypeBuy, stockCodeBuy, entrustPriceBuy.HasValue ? entrustPriceBuy.GetValueOrDefault() : grabLimitUpEntrustPanelViewModel.MarketOrderPrice(), grabLimitUpEntrustPanelViewModel.EntrustPropBuy).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								currentState = (state = 0);
								enableAmountAwaiter = awaiter;
								builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
						}
						else
						{
							grabLimitUpEntrustPanelViewModel.EntrustPriceSell = grabLimitUpEntrustPanelViewModel.GetSideDefaultPrice(entrustBS);
							// Same synchronous UI-thread call for the sell side.
							Application.Current.Dispatcher.Invoke(new Action(grabLimitUpEntrustPanelViewModel.Stock2ChangedExec));
							// This is the response stored in sellRsp a few lines above.
							InputConfirmResponse response = grabLimitUpEntrustPanelViewModel.sellRsp;
							double? entrustPriceSell = grabLimitUpEntrustPanelViewModel.EntrustPriceSell;
							awaiter = grabLimitUpEntrustPanelViewModel.QueryEnableSellAmount(response, entrustPriceSell.HasValue ? entrustPriceSell.GetValueOrDefault() : grabLimitUpEntrustPanelViewModel.MarketOrderPrice(), grabLimitUpEntrustPanelViewModel.EntrustPropSell).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								currentState = (state = 1);
								enableAmountAwaiter = awaiter;
								builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
						}
					}
					awaiter.GetResult();
					// UpdateEntrustBalance runs only after the side's await has completed without throwing.
					grabLimitUpEntrustPanelViewModel.UpdateEntrustBalance(entrustBS);
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Re-runs the available-amount query for one side from its current fields, and only when
		/// HasInputConfirm(entrustBS) is true. The buy side queries directly; the sell side first
		/// refreshes stock info through GetStockInfo and, only for a reply without an error,
		/// replaces sellRsp and then queries. State 0 is the buy query, 1 the stock-info lookup and
		/// 2 the sell query.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct RequeryEnableAmountStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder builder;

			public GrabLimitUpEntrustPanelViewModel owner;

			public char entrustBS;

			/// <summary>
			/// Captured at the start so the values stay fixed through any suspension, even if the
			/// owner's fields change meanwhile.
			/// </summary>
			private string exchangeType;

			private string stockCode;

			private string entrustProp;

			private double entrustPrice;

			private TaskAwaiter enableAmountAwaiter;

			private TaskAwaiter<Reply<InputConfirmResponse>> stockInfoAwaiter;

			[MethodImpl(MethodImplOptions.NoInlining)]
			void IAsyncStateMachine.MoveNext()
			{
				int currentState = state;
				GrabLimitUpEntrustPanelViewModel grabLimitUpEntrustPanelViewModel = owner;
				try
				{
					TaskAwaiter awaiter;
					// States 0 and 2 share enableAmountAwaiter, and both end right after
					// GetResult.
					if (currentState == 0 || currentState == 2)
					{
						awaiter = enableAmountAwaiter;
						enableAmountAwaiter = default(TaskAwaiter);
						currentState = (state = -1);
						awaiter.GetResult();
					}
					else
					{
						TaskAwaiter<Reply<InputConfirmResponse>> confirmAwaiter = default(TaskAwaiter<Reply<InputConfirmResponse>>);
						// Set when a stock-info reply is ready to read, either after resuming in
						// state 1 or when the lookup completed at once.
						bool confirmPending = currentState == 1;
						if (confirmPending)
						{
							confirmAwaiter = stockInfoAwaiter;
							stockInfoAwaiter = default(TaskAwaiter<Reply<InputConfirmResponse>>);
							currentState = (state = -1);
						}
						else if (grabLimitUpEntrustPanelViewModel.HasInputConfirm(entrustBS))
						{
							// The side's exchange, code, prop and price are captured into fields
							// so they survive a suspension and the sell branch can reuse entrustPrice and
							// entrustProp after its lookup.
							exchangeType = ((entrustBS == '1') ? grabLimitUpEntrustPanelViewModel.ExchangeTypeBuy : grabLimitUpEntrustPanelViewModel.ExchangeTypeSell);
							stockCode = ((entrustBS == '1') ? grabLimitUpEntrustPanelViewModel.StockCodeBuy : grabLimitUpEntrustPanelViewModel.StockCodeSell);
							entrustProp = ((entrustBS == '1') ? grabLimitUpEntrustPanelViewModel.EntrustPropBuy : grabLimitUpEntrustPanelViewModel.EntrustPropSell);
							// The test is inverted, but it picks the same side as the lines above:
							// '1' gives the buy price.
							double? price = (entrustBS != '1') ? grabLimitUpEntrustPanelViewModel.EntrustPriceSell : grabLimitUpEntrustPanelViewModel.EntrustPriceBuy;
							// A set price such as 9.8 is used as is; a null price falls back to
							// MarketOrderPrice().
							entrustPrice = (price.HasValue ? price.GetValueOrDefault() : grabLimitUpEntrustPanelViewModel.MarketOrderPrice());
							if (entrustBS == '1')
							{
								awaiter = grabLimitUpEntrustPanelViewModel.QueryEnableBuyAmount(exchangeType, stockCode, entrustPrice, entrustProp).GetAwaiter();
								if (!awaiter.IsCompleted)
								{
									currentState = (state = 0);
									enableAmountAwaiter = awaiter;
									builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
									return;
								}
								awaiter.GetResult();
							}
							else
							{
								confirmAwaiter = grabLimitUpEntrustPanelViewModel.GetStockInfo(entrustProp, stockCode, entrustBS, exchangeType).GetAwaiter();
								if (!confirmAwaiter.IsCompleted)
								{
									currentState = (state = 1);
									stockInfoAwaiter = confirmAwaiter;
									builder.AwaitUnsafeOnCompleted(ref confirmAwaiter, ref this);
									return;
								}
								// The lookup finished without suspending, so its result is read by
								// the shared block below.
								confirmPending = true;
							}
						}
						if (confirmPending)
						{
							Reply<InputConfirmResponse> result = confirmAwaiter.GetResult();
							// A reply with an error is dropped with no message and no change to
							// sellRsp, and the task still completes normally.
							if (!result.HasError)
							{
								// sellRsp is replaced before QueryEnableSellAmount is called, because that
								// method is given this field.
								grabLimitUpEntrustPanelViewModel.sellRsp = result.Response;
								awaiter = grabLimitUpEntrustPanelViewModel.QueryEnableSellAmount(grabLimitUpEntrustPanelViewModel.sellRsp, entrustPrice, entrustProp).GetAwaiter();
								if (!awaiter.IsCompleted)
								{
									currentState = (state = 2);
									enableAmountAwaiter = awaiter;
									builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
									return;
								}
								awaiter.GetResult();
							}
						}
					}
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				// Same builder hand-off as in the other machines, so resumptions run on the boxed
				// copy.
				builder.SetStateMachine(stateMachine);
			}
		}
	}
}
