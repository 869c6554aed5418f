/*
 * Shows capital rows for several accounts at once in one view model. Opening the view subscribes
 * to timing updates and then queries. Refresh has each account's trade data re-query capital.
 * RefreshUi then merges every account's cached capital rows into one collection, which matching
 * timing messages also rebuild.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("MulAccountQueryCapitalViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulAccountQueryCapitalViewModel : MulAccountQueryBase, IQueryCapitalPlugin
    {
        public ObservableCollection<CapitalQryResponse> CapitalInfos
        {
            get { return GetValue(() => CapitalInfos); }
            set { SetValue(() => CapitalInfos, value); }
        }

        public MulAccountQueryCapitalViewModel()
            :base()
        {
            CapitalInfos = new ObservableCollection<CapitalQryResponse>();
        }

        public override async void OnOpened()
        {
            base.OnOpened();
            Subscribe();

            await OnRefresh();
        }

        public override void OnClosed()
        {
            base.OnClosed();
            // Removed on close and added again by the next open, so a closed view stops
            // refreshing.
            this.EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Unsubscribe(OnTimingReceived);
        }

        private void Subscribe()
        {
            // Unsubscribing first keeps a reopened view from holding the handler twice, which
            // would rebuild the list twice per message.
            this.EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Unsubscribe(OnTimingReceived);
            // The filter passes only messages whose FundAccount matches an account in
            // AccountInfos, as the list stands when each message arrives; the handler runs on a
            // background thread.
            this.EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Subscribe(OnTimingReceived, a => AccountInfos.Select(b => b.Account).Contains(a.FundAccount), ThreadOption.BackgroundThread);
        }

        private void OnTimingReceived(TimingUpdateMessage a)
        {
            RefreshUi();
        }

        private void RefreshUi()
        {
            var infos = new List<CapitalQryResponse>();

            // Rows are concatenated in AccountInfos order: accounts with 3 and 2 capital rows give
            // a 5-row collection, with the first account's rows first.
            foreach (var info in AccountInfos)
            {
                infos.AddRange(info.SecuUser.TradeData.CapitalInfos.ToList());
            }

            CapitalInfos = new ObservableCollection<CapitalQryResponse>(infos);
        }

        protected override async Task Refresh()
        {
            if (AccountInfos != null)
            {
                string errors = string.Empty;

                foreach (var info in AccountInfos)
                {
                    var reply = await info.SecuUser.TradeData.QueryCapitalInfo();
                    if (reply.HasError)
                    {
                        errors += reply.ErrorInfo + "\r\n";
                        // The first failing account stops the loop, so later accounts are not
                        // queried and errors holds only that one message.
                        break;
                    }
                }

                // On error, only the message box is shown and the displayed rows stay as they
                // were.
                if (!string.IsNullOrEmpty(errors))
                    MessageBox.Info(errors, "提示");
                else
                    RefreshUi();
            }
        }
    }
}
