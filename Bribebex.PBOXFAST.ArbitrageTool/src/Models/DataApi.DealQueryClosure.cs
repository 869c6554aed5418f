/*
 * Queries deals for the user, keeps only those matching one entrust number, copies them into a
 * list of entrust query rows and then signals are. Alongside sit a helper that raises close,
 * account-change and manual-refresh events, and a message box adapter whose overloads fill in
 * defaults and pass the call to another message box.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using SELLAFEN;
using Bribebex.Core;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.ArbitrageTool.Models
{
	public partial class DataApi : IDataApi
	{
		private sealed partial class DealQueryClosure
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal async Task QueryAsync()
			{
				DealQryRequest request = new DealQryRequest(owner.SecuUser);
				Reply<DealQryResponse> reply = await owner.SecuUser.Api.QueryDeal(request);
				// On an error reply nothing is added, but are is still set below, so a waiter is
				// released with list unchanged.
				if (!reply.HasError)
				{
					// Only deals whose EntrustNo equals entrustNo as a string are kept; the
					// predicate delegate is created once and cached in filter.
					foreach (DealQryResponse deal in reply.Result.Where(filter ?? (filter = MatchesEntrustNo)))
					{
						// The buy/sell direction is translated through owner, while amount, price
						// and balance are copied unchanged.
						list.Add(new StockEntrustQueryResponse
						{
							EntrustNo = deal.EntrustNo,
							StockCode = deal.StockCode,
							StockName = deal.StockName,
							EntrustBS = owner.UfxEntrustBSTranslate(deal.EntrustBS),
							BusinessAmount = deal.BusinessAmount,
							BusinessPrice = deal.BusinessPrice,
							BusinessBalance = deal.BusinessBalance
						});
					}
				}
				are.Set();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool MatchesEntrustNo(DealQryResponse i)
			{
				// The match is a string comparison, so the text of entrustNo must equal EntrustNo
				// exactly.
				return i.EntrustNo == entrustNo.ToString();
			}
		}
	}
	public class SELLAFENHelper : IHSQCComponentHelper
	{
		public event ControlCloseHandler ControlClosed;

		public event AccoutChangeHandler AccountChanged;

		public event ManualRefreshHandler ManualRefreshed;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnClosed()
		{
			// Each event is raised only when a handler is attached, so a call with no subscribers
			// does nothing.
			if (this.ControlClosed != null)
			{
				this.ControlClosed();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetAccount(Account account)
		{
			if (this.AccountChanged != null)
			{
				this.AccountChanged(account);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Refresh()
		{
			if (this.ManualRefreshed != null)
			{
				this.ManualRefreshed();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeppAccountSet()
		{
			// Returns true only while at least one AccountChanged handler is attached.
			return this.AccountChanged != null;
		}
	}
	public class MessageBoxAdapter : IMessageBoxAdapter
	{
		public static MessageBoxAdapter Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Singleton<MessageBoxAdapter>.Instance;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MessageBoxResult Show(string messageBoxText)
		{
			// Each shorter overload supplies one default (an empty caption, the OK button, no
			// icon) and calls the next, ending in the four-argument form.
			return Show(messageBoxText, string.Empty);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MessageBoxResult Show(string messageBoxText, string caption)
		{
			return Show(messageBoxText, caption, MessageBoxButton.OK);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
		{
			return Show(messageBoxText, caption, button, MessageBoxImage.None);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
		{
			// Enum values are cast by number between the System.Windows and Bribebex.WPF.Core
			// types, so the two sets of enums must share the same numeric values.
			return (MessageBoxResult)global::Bribebex.WPF.Core.MessageBox.Show(messageBoxText, caption, (global::Bribebex.WPF.Core.MessageBoxButton)button, (global::Bribebex.WPF.Core.MessageBoxImage)icon);
		}
	}
}
