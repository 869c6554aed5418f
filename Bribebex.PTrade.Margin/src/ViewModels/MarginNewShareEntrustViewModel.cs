/*
 * Sets up a margin order panel that is exported as a plugin and fixes its order side, type and
 * property values in the constructor. The default price comes from the quote snapshot. The
 * available quantity comes from a maximum-quantity query. The default quantity is derived from
 * that available quantity. A double-click message from a new-share list feeds a new code into the
 * panel, and the panel's base logic then runs these overrides.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Margin.ViewModels
{
	/// <summary>
	/// NonShared makes MEF create a separate instance for each import, so each panel keeps its own
	/// order state.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export("MarginNewShareEntrustViewModel", typeof(IPlugin))]
	public class MarginNewShareEntrustViewModel : MarginEntrustPanel
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public MarginNewShareEntrustViewModel()
		{
			// The empty InitialEntrustProps and SetEntrustProp overrides below stop the base
			// versions from running, so these values stay as set here.
			EntrustProp = Constant.PURCHASE_ENTRUST_PROP;
			base.EntrustBS = '1';
			base.EntrustType = '9';
		}

		protected override bool NeedLimitPrice
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return false; }
		}

		protected override bool NeedLimitAmount
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return false; }
		}

		protected override bool NeedClearCode
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return true; }
		}

		protected override bool NeedAddOptional
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return false; }
		}

		protected override void InitialValues()
		{
		}

		protected override void InitialEntrustProps()
		{
		}

		protected override void SetEntrustProp()
		{
		}

		protected override void SetDefaultEntrustPrice()
		{
			if (IsValidCode())
			{
				var snp = QuoteHelper.GetSnapshot(StockCode, QuoteCode.MarketCode);
				if (snp != null)
				{
					// If LastPrice is 0 and PreClose is 10.5, the price becomes 10.5; if LastPrice
					// is 10.8, it becomes 10.8. A null snapshot leaves the price unchanged.
					EntrustPrice = (double)(snp.LastPrice == 0 ? snp.PreClose : snp.LastPrice);
				}
			}
		}

		protected override async Task UpdateEnableAmount()
		{
			// A null price counts as 0, so no query runs and EnableAmount is cleared.
			if (QuoteCode != null && (EntrustPrice ?? 0) != 0)
			{
				var reply = await QueryMaxEntrustAmount();
				if (reply.HasError)
				{
					EnableAmount = null;
				}
				else
				{
					EnableAmount = reply.Response.EnableBuyAmount;
				}
			}
			else
			{
				EnableAmount = null;
			}
		}

		protected override void SetDefaultEntrustAmount()
		{
			// For -5 the result is 0, for null it is 0 (the comparison is false), and for 300 it
			// is 300.
			EntrustAmount = EnableAmount < 0 ? 0 : (EnableAmount ?? 0);
		}

		protected override bool CheckStarMarketConfirm()
		{
			// Wraps the current code in a one-item list so the shared helper can check its
			// confirmation control string.
			return NewShareSubscribeHelper.StarMarketConfirmValid(new List<NewStockQryResponse>
			{
				new NewStockQryResponse
				{
					StockCode = StockCode,
					ExchangeType = ExchangeType,
					StkcodeCtrlStr = InputConfirmResult.StkcodeCtrlStr
				}
			});
		}

		protected override void RegisterMessages()
		{
			base.RegisterMessages();
			// The filter decides which double-click messages reach the handler.
			SubscribeMessage<NewStockDoubleClickMessage>(HandleNewStockDoubleClickMessage, FilterMessage);
		}

		protected virtual void HandleNewStockDoubleClickMessage(NewStockDoubleClickMessage message)
		{
			UpdateQuoteCode(message.QuoteCode);
		}
	}
}
