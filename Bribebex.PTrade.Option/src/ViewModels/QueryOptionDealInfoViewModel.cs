/*
 * A view model for an option account's deal records, held in DealInfos. On open it subscribes to
 * init-data, deal-update and timing-update events and then awaits OnRefresh. Refresh awaits
 * QueryDealInfos and, on success, rebuilds DealInfos from GetOptionDealInfos. Deal and timing
 * events for the user's fund account rebuild the list from GetOptionDealInfos without a new query,
 * while init-data events rerun the full refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Option.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a separate instance for each import.
    /// </summary>
    [Export("QueryOptionDealInfoViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [NeedUser(UserType = UserType.Option)]
    public class QueryOptionDealInfoViewModel : QueryPlugin
    {
        public ObservableCollection<OptionQryDealResponse> DealInfos
        {
            get { return GetValue(() => DealInfos); }
            set { SetValue(() => DealInfos, value); }
        }

        public QueryOptionDealInfoViewModel()
        {
            // Starts empty so the bound list is never null before the first refresh completes.
            DealInfos = new ObservableCollection<OptionQryDealResponse>();
        }

        public override async void OnOpened()
        {
            // Subscribing before awaiting the first refresh lets messages published while the
            // query is pending still be handled.
            SubscribeEvents();
            await OnRefresh();
        }

        protected override async Task Refresh()
        {
            var reply = await OptionUser.TradeData.QueryDealInfos();
            if (reply.HasError)
            {
                // On error the list is emptied rather than left showing earlier rows, and then the
                // error is shown.
                DealInfos = new ObservableCollection<OptionQryDealResponse>();
                MessageBox.Error(reply.ErrorInfo, "3CufUoP8g9OtNUzJ5KY");
                return;
            }
            var list = OptionUser.TradeData.GetOptionDealInfos();
            // The whole collection is replaced, not cleared and refilled.
            DealInfos = new ObservableCollection<OptionQryDealResponse>(list);
        }

        private void SubscribeEvents()
        {
            SubscribeInitData();
            SubscribeDealInfoUpdate();
            SubscribeTimingUpdate();
        }

        /// <summary>
        /// 成交数据更新
        /// </summary>
        private void SubscribeDealInfoUpdate()
        {
            // The filter passes only messages whose FundAccount equals this user's, and the
            // handler runs on the UI thread because it replaces the bound collection.
            EventAggregator.GetEvent<PubSubEvent<DealInfoUpdateMessage>>()
               .Subscribe(OnDealInfoUpdated, IsDealInfoForCurrentAccount, ThreadOption.UIThread);
        }

        /// <summary>
        /// 定时更新数据
        /// </summary>
        private void SubscribeTimingUpdate()
        {
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>()
               .Subscribe(OnTimingUpdated, IsTimingForCurrentAccount);
        }

        private void SubscribeInitData()
        {
            // The null filter means every InitDataMessage, for any account, triggers a full
            // refresh.
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>()
                .Subscribe(OnInitData, null, ThreadOption.UIThread);
        }

        /// <summary>
        /// 成交数据更新
        /// </summary>
        void OnDealInfoUpdated(DealInfoUpdateMessage message)
        {
            var list = OptionUser.TradeData.GetOptionDealInfos();
            DealInfos = new ObservableCollection<OptionQryDealResponse>(list);
        }

        bool IsDealInfoForCurrentAccount(DealInfoUpdateMessage message)
        {
            return message.FundAccount == OptionUser.FundAccount;
        }

        /// <summary>
        /// 定时更新数据
        /// </summary>
        void OnTimingUpdated(TimingUpdateMessage message)
        {
            var list = OptionUser.TradeData.GetOptionDealInfos();
            DealInfos = new ObservableCollection<OptionQryDealResponse>(list);
        }

        bool IsTimingForCurrentAccount(TimingUpdateMessage message)
        {
            return message.FundAccount == OptionUser.FundAccount;
        }

        async void OnInitData(InitDataMessage message)
        {
            await OnRefresh();
        }
    }
}
