/*
 * Lists covered option positions for an option user in a plugin view. When the view opens, it
 * picks a quantity column label from the group, loads the data, and then listens for refresh
 * messages for its own group. Each refresh queries with exchange type "0", passes the results
 * through a company-specific detail step, and replaces the whole collection. Double-clicking a row
 * publishes that row together with the group id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Option.ViewModels
{
    /// <summary>
    /// NonShared gives each import its own instance, so every opened view keeps its own list and
    /// its own group subscription.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryCoveredViewModel", typeof(IPlugin))]
    [NeedUser(UserType = UserType.Option)]
    public class QueryCoveredViewModel : QueryPlugin
    {
        public ObservableCollection<OptionQryCoveredResponse> CoveredInfos
        {
            get { return GetValue(() => CoveredInfos); }
            set { SetValue(() => CoveredInfos, value); }
        }

        public string AmountName
        {
            get { return GetValue(() => AmountName); }
            set { SetValue(() => AmountName, value); }
        }

        public QueryCoveredViewModel()
        {
            CoveredInfos = new ObservableCollection<OptionQryCoveredResponse>();
        }

        public async override void OnOpened()
        {
            // Group 136 gets the first label, and in QueryCovered it also gets lock direction '1'.
            // Any other group gets the second label and '2'.
            AmountName = GroupId == 136 ? "持仓数量" : "可用数量";
            await OnRefresh();

            // The subscription is made only after the first refresh has finished. Its filter
            // accepts only messages whose GroupId matches this view's.
            BindEvent();
        }

        protected async override Task Refresh()
        {
            // Without an option user there is nothing to query, so the current list is left
            // unchanged.
            if (OptionUser == null) return;

            var covered = new List<OptionQryCoveredResponse>();
            Reply reply = await QueryCovered("0");
            // On an error reply the list stays empty, but the company step still runs on it and
            // its result still replaces the collection.
            if (!reply.HasError)
            {
                (reply as Reply<OptionQryCoveredResponse>).Result.ForEach(r => covered.Add(r));
            }

            covered = CompanyService.Instance.GetCompany(OptionUser).GetOptionCoveredDetail(OptionUser.TradeData.OptionStockAccountInfos, covered);

            CoveredInfos = new ObservableCollection<OptionQryCoveredResponse>(covered);
        }

        private void BindEvent()
        {
            EventAggregator.GetEvent<PubSubEvent<RefreshOptionalMessage>>().Subscribe(async (m) => await RefreshSomething(), m => m.GroupId == GroupId);
        }

        public DelegateCommand<OptionQryCoveredResponse> RowDoubleClickCommand
        {
            get
            {
                return new DelegateCommand<OptionQryCoveredResponse>((r) =>
                {
                    // A double click that hits no row passes null, and nothing is published.
                    if (r == null)
                    {
                        return;
                    }

                    EventAggregator.GetEvent<PubSubEvent<OptionCoveredMessage>>()
                        .Publish(new OptionCoveredMessage()
                    {
                        CoveredInfo = r,
                        GroupId = GroupId
                    });
                });
            }
        }

        private async Task<Reply> QueryCovered(string exchangeType)
        {
            OptionQryCoveredRequest request = new OptionQryCoveredRequest(OptionUser)
            {
                ExchangeType = exchangeType
            };
            request.FundAccount = CompanyService.Instance.GetCompany(OptionUser).GetOptionFundAccount();
            request.FundAccountOpt = CompanyService.Instance.GetCompany(OptionUser).GetOptionFundAccountOpt();
            // The lock direction follows the same group 136 split as AmountName.
            request.LockDirection = GroupId == 136 ? '1' : '2';
            Reply reply = await OptionUser.Api.QueryCovered(request);
            return reply;
        }

        private async Task RefreshSomething()
        {
            await OnRefresh();
        }
    }
}
