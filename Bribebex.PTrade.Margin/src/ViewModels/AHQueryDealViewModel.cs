/*
 * Loads the margin AH stock deal records for CreUser's company through Filter and exposes them as
 * a bindable collection. Opening the plugin refreshes once and only then subscribes, so later
 * timing updates for the same fund account and init-data messages each trigger another refresh.
 * Every refresh swaps in a whole new collection instead of editing the existing one.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
	/// <summary>
	/// NonShared gives every import its own instance, so each open query panel keeps separate
	/// state.
	/// </summary>
	[System.ComponentModel.Composition.Export("AHQueryDealViewModel", typeof(IPlugin))]
	[System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
	public class AHQueryDealViewModel : QueryPlugin, IQueryDealPlugin, IQueryPlugin, IPlugin, IViewAware
	{
		public ObservableCollection<SecuprtDealQryResponse> DealInfos
		{
			get
			{
				return GetValue(() => DealInfos);
			}
			set
			{
				SetValue(() => DealInfos, value);
			}
		}

		public AHQueryDealViewModel()
		{
			DealInfos = new ObservableCollection<SecuprtDealQryResponse>();
		}

		public override async void OnOpened()
		{
			// Subscriptions start after the first load finishes, so messages published during that
			// load are not received.
			await OnRefresh();
			SubscribeMessages();
		}

		protected override async Task Refresh()
		{
			var dealInfos = await CompanyService.Instance.GetCompany(CreUser).GetMarginAHStockDealInfos(Filter);
			// The list is rebuilt on the UI thread because refreshes can be triggered from
			// background-thread message handlers.
			Execute.OnUIThread(() => DealInfos = new ObservableCollection<SecuprtDealQryResponse>(dealInfos));
		}

		private void SubscribeMessages()
		{
			EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Subscribe(OnTimingUpdate, IsCurrentAccount, ThreadOption.BackgroundThread);
			SubscribeMessage<InitDataMessage>(OnInitData, null, ThreadOption.BackgroundThread);
		}

		private async void OnTimingUpdate(TimingUpdateMessage message)
		{
			await OnRefresh();
		}

		private bool IsCurrentAccount(TimingUpdateMessage message)
		{
			// Updates for other fund accounts are dropped here before any refresh runs.
			return message.FundAccount == CreUser.FundAccount;
		}

		private async void OnInitData(InitDataMessage message)
		{
			await OnRefresh();
		}
	}
}
