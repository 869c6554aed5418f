/*
 * Shows deal records for the current swap user, limited to the contract held in
 * TradeData.ContractInfo. Opening the view runs a full query through QueryDealInfo. Contract
 * changes, matching entrust updates and swap notifications then rebuild the list from
 * TradeData.GetDealInfos without querying again. A QueryTokenHelper also raises QueryData, which
 * runs Refresh, and it decides through TakeTokenOnce whether a contract change triggers a rebuild.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Swap.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Swap.ViewModels
{
    /// <summary>
    /// 有备成交查询
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ReturnSwapDealQryViewModel", typeof(IPlugin))]
    public class ReturnSwapDealQryViewModel : QueryPlugin
    {
        /// <summary>
        /// Every update assigns a new collection rather than editing items in place, so bindings
        /// always receive a fresh instance.
        /// </summary>
        public ObservableCollection<SwapDealQryResponse> DealInfos
        {
            get { return GetValue(() => DealInfos); }
            set { SetValue(() => DealInfos, value); }
        }

        private QueryTokenHelper _helper;
        public ReturnSwapDealQryViewModel()
        {
            DealInfos = new ObservableCollection<SwapDealQryResponse>();
            _helper = new QueryTokenHelper();
            // Each QueryData event from the helper runs a full Refresh.
            _helper.QueryData += async () => await Refresh();
        }

        /// <summary>
        /// OnOpened is async void, so whoever calls it does not wait for the first load to finish.
        /// </summary>
        public override async void OnOpened()
        {
            await OnRefresh();
        }

        protected override async Task Refresh()
        {
            var reply = await SwapUser.TradeData.QueryDealInfo();
            if (reply.HasError)
            {
                MessageBox.Error(string.Format("询价成交查询失败：{0}", reply.ErrorInfo), "有备数据查询");
                return;
            }

            // The list is rebuilt only when the reply is a Reply<SwapDealQryResponse>. The rows
            // come from TradeData.GetDealInfos, not from the reply's own result, so any other
            // reply type leaves DealInfos unchanged.
            if (reply is Reply<SwapDealQryResponse>)
                DealInfos = new ObservableCollection<SwapDealQryResponse>(SwapUser.TradeData.GetDealInfos(SwapUser.TradeData.ContractInfo));
        }

        protected override void RegisterMessages()
        {
            // Every handler here runs on a background thread, so DealInfos is assigned off the UI
            // thread.
            EventAggregator.GetEvent<PubSubEvent<ContractChangeMessage>>().Subscribe(OnContractChange, null, ThreadOption.BackgroundThread);
            // With a null SwapUser the comparison is still true and the subscriptions are made. A
            // CounterpartNode user only follows contract changes.
            if (SwapUser?.SwapNodeType != SwapNodeType.CounterpartNode)
            {
                EventAggregator.GetEvent<PubSubEvent<SwapEntrustUpdateMessage>>().Subscribe(OnEntrustUpdated, OnEntrustUpdatedFilter, ThreadOption.BackgroundThread);
                EventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Subscribe(OnNotification, msg => msg.NotificationType == NotificationType.Swap, ThreadOption.BackgroundThread);
            }
        }

        private void OnNotification(NotifyMessage obj)
        {
            DealInfos = new ObservableCollection<SwapDealQryResponse>(SwapUser.TradeData.GetDealInfos(SwapUser.TradeData.ContractInfo));
        }

        private void OnContractChange(ContractChangeMessage msg)
        {
            // The list is rebuilt only when TakeTokenOnce returns true; otherwise the contract
            // change is ignored.
            if (_helper.TakeTokenOnce())
            {
                DealInfos = new ObservableCollection<SwapDealQryResponse>(SwapUser.TradeData.GetDealInfos(SwapUser.TradeData.ContractInfo));
            }
        }

        private void OnEntrustUpdated(SwapEntrustUpdateMessage msg)
        {
            DealInfos = new ObservableCollection<SwapDealQryResponse>(SwapUser.TradeData.GetDealInfos(SwapUser.TradeData.ContractInfo));
        }

        private bool OnEntrustUpdatedFilter(SwapEntrustUpdateMessage msg)
        {
            // An entrust update passes only when both its fund account and its asset property
            // match this user's.
            return msg.EntrustInfo.FundAccount == this.SwapUser.FundAccount && msg.AssetProp == this.SwapUser.AssetProp;
        }
    }
}
