/*
 * Shows Hong Kong Connect capital rows (港股通资金信息) built from the account's capital query, with
 * EnableBalance overwritten by the company service's HK capital query. OnOpened subscribes to
 * timing-update and init-data messages and then refreshes once; after that, each of those messages
 * triggers another refresh on the UI thread. Refresh works on a deep copy, so the account's own
 * CapitalInfos keep their values.
 */
namespace Bribebex.PTrade.Stock.ViewModels
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Collections.ObjectModel;
    using Bribebex.TradeApi;
    using Bribebex.PTrade.Core;
    using System.ComponentModel.Composition;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.WPF.Core;

    [Export("QueryHKCapitalViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryHKCapitalViewModel : QueryPlugin
    {
        /// <summary>
        /// 获取或设置港股通资金信息
        /// </summary>
        public ObservableCollection<CapitalQryResponse> HKCapitalInfos
        {
            get { return GetValue(() => this.HKCapitalInfos); }
            set { SetValue(() => this.HKCapitalInfos, value); }
        }
        public override async void OnOpened()
        {
            this.InitTimingUpDate();
            this.InitData();
            await this.OnRefresh();
        }

        protected override async Task Refresh()
        {
            // If this first query fails, the list becomes empty rather than keeping the previous
            // rows.
            var reply = await this.SecuUser.TradeData.QueryCapitalInfo();
            if (!reply.HasError)
            {
                // The copy lets EnableBalance be overwritten without changing the shared
                // TradeData.CapitalInfos.
                var cc = DataHelper.DeepCopy(this.SecuUser.TradeData.CapitalInfos);
                var reply2 = await CompanyService.Instance.GetCompany(this.SecuUser).QueryHKCapital();
                // If the HK query fails or returns no rows, the copied balances are shown
                // unchanged.
                if (!reply2.HasError && reply2.Result.Count > 0)
                {
                    // With a single capital row, the first HK result's EnableBalance is used
                    // regardless of ExchangeType.
                    if (cc.Count == 1) cc[0].EnableBalance = reply2.Result[0].EnableBalance;
                    else if (cc.Count > 1)
                    {
                        // Each row of type "P" or "L" takes the EnableBalance of the first HK
                        // result with the same type; other types are untouched. Example: rows P
                        // and L with results [L: 500] give L 500, while P keeps its own value.
                        for (var i = 0; i < cc.Count; i++)
                        {
                            var t = cc[i];
                            if (t.ExchangeType == "P")
                            {
                                if (reply2.Result.Any(c => c.ExchangeType == "P"))
                                {
                                    var c = reply2.Result.First(n => n.ExchangeType == "P");
                                    t.EnableBalance = c.EnableBalance;
                                    // Skips the "L" check, which a "P" row cannot match.
                                    continue;
                                }
                            }
                            if (t.ExchangeType == "L")
                            {
                                if (reply2.Result.Any(c => c.ExchangeType == "L"))
                                {
                                    var c = reply2.Result.First(n => n.ExchangeType == "L");
                                    t.EnableBalance = c.EnableBalance;
                                }
                            }
                        }
                    }
                }
                // A new collection is assigned, so the property setter runs even when the contents
                // are similar.
                this.HKCapitalInfos = new ObservableCollection<CapitalQryResponse>(cc);
            }
            else this.HKCapitalInfos = new ObservableCollection<CapitalQryResponse>();
        }

        private void InitTimingUpDate()
        {
            // A null filter means every message is handled, and ThreadOption.UIThread runs the
            // handler on the UI thread.
            this.EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Subscribe(OnTimingUpdateMessage, null, ThreadOption.UIThread);
        }

        private void InitData()
        {
            this.EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(OnInitDataMessage, null, ThreadOption.UIThread);
        }

        private async void OnTimingUpdateMessage(TimingUpdateMessage msg)
        {
            await this.OnRefresh();
        }

        private async void OnInitDataMessage(InitDataMessage msg)
        {
            await this.OnRefresh();
        }
    }
}
