/*
 * Shows bond trade deals for the current account, filtered by an entrust property whose choices
 * depend on GroupId. On opening, the view model subscribes to refresh messages for its group and
 * builds the choice list. Setting the first choice runs the setter callback, which refreshes, and
 * then one more refresh follows. Each refresh asks the user's company service for deals matching
 * the selected key, replaces the deal collection and selects its first row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// NonShared makes the container build a fresh instance for each import, so each opened view
    /// keeps its own GroupId, selection and results.
    /// </summary>
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    [Export("QueryBondTradeDealViewModel", typeof(IPlugin))]
    public class QueryBondTradeDealViewModel : QueryPlugin
    {

        public ObservableCollection<EntrustPropInfo> EntrustPropTypeInfos
        {
            get { return GetValue(() => this.EntrustPropTypeInfos); }
            set { SetValue(() => this.EntrustPropTypeInfos, value); }
        }

        public EntrustPropInfo EntrustPropTypeInfo
        {
            get
            {
                return GetValue(() => this.EntrustPropTypeInfo);
            }
            set
            {
                // Changing the selected entrust property re-runs the query, so the deal list
                // always follows the current choice.
                SetValue(() => this.EntrustPropTypeInfo, value, () =>
                {
                    InitBusinessType();
                });
            }
        }

        public ObservableCollection<SecuprtDealQryResponse> DealInfos
        {
            get { return GetValue(() => this.DealInfos); }
            set { SetValue(() => this.DealInfos, value); }
        }

        public SecuprtDealQryResponse DealInfo
        {
            get { return GetValue(() => this.DealInfo); }
            set { SetValue(() => this.DealInfo, value); }
        }

        public QueryBondTradeDealViewModel()
            : base()
        { }

        /// <summary>
        /// Order matters: Refresh reads EntrustPropTypeInfo.EntrustPropKey, so the choice list and
        /// its selection must exist before the awaited refresh.
        /// </summary>
        public async override void OnOpened()
        {
            RegisterForChangeCom();
            InitEntrustPropInfos();
            await OnRefresh();
        }

        protected async override Task Refresh()
        {
            var companyInfo = CompanyService.Instance.GetCompany(SecuUser);
            // The key sent is the selected entry's key, for example "0A30" when GroupId is 187 and
            // the second choice is picked.
            var tradeDealInfos = await companyInfo.GetBondTradeDealInfos(EntrustPropTypeInfo.EntrustPropKey);
            DealInfos = new ObservableCollection<SecuprtDealQryResponse>(tradeDealInfos);  //强制刷新数据
            // When the query returns no rows, DealInfo is not cleared and keeps whatever it held
            // before.
            if (DealInfos.Count > 0)
            {
                DealInfo = DealInfos[0];
            }
        }

        private void RegisterForChangeCom()
        {
            // The filter lets only refresh messages whose GroupId matches this view model trigger
            // a reload, so other groups' views are not reloaded.
            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Subscribe(async a => await OnRefresh(),
                a => a.GroupId == GroupId);
        }

        private void InitEntrustPropInfos()
        {
            var entrustPropInfos = new List<EntrustPropInfo>();
            EntrustPropInfo sh = new EntrustPropInfo { EntrustPropKey = "1", EntrustPropValue = "融资融券" };
            EntrustPropInfo bjb = new EntrustPropInfo { EntrustPropKey = "3", EntrustPropValue = "转股回售" };
            EntrustPropInfo bjs = new EntrustPropInfo { EntrustPropKey = "4", EntrustPropValue = "转股行权" };
            EntrustPropInfo bjz = new EntrustPropInfo { EntrustPropKey = "9", EntrustPropValue = "转托管" };
            EntrustPropInfo xgb = new EntrustPropInfo { EntrustPropKey = "0230", EntrustPropValue = "预约申购制" };
            EntrustPropInfo xgs = new EntrustPropInfo { EntrustPropKey = "0A30", EntrustPropValue = "预约申购制" };
            EntrustPropInfo xgz = new EntrustPropInfo { EntrustPropKey = "0C30", EntrustPropValue = "预约申购制" };
            EntrustPropInfo ggb = new EntrustPropInfo { EntrustPropKey = "0228", EntrustPropValue = "到期兑付" };
            EntrustPropInfo ggs = new EntrustPropInfo { EntrustPropKey = "0A28", EntrustPropValue = "到期兑付" };
            EntrustPropInfo ggz = new EntrustPropInfo { EntrustPropKey = "0C28", EntrustPropValue = "到期兑付" };
            // GroupId picks the choices: 177 gets key "1", 178 gets "3" and "4", 187 and 188 each
            // get three four-character keys, and any other GroupId leaves the list empty.
            if (GroupId == 177)
            {
                entrustPropInfos.Add(sh);
            }
            else if (GroupId == 178)
            {
                entrustPropInfos.Add(bjb);
                entrustPropInfos.Add(bjs);
            }
            else if (GroupId == 187)
            {
                entrustPropInfos.Add(xgb);
                entrustPropInfos.Add(xgs);
                entrustPropInfos.Add(xgz);
            }
            else if (GroupId == 188)
            {
                entrustPropInfos.Add(ggb);
                entrustPropInfos.Add(ggs);
                entrustPropInfos.Add(ggz);
            }

            EntrustPropTypeInfos = new ObservableCollection<EntrustPropInfo>(entrustPropInfos);
            // Assigning through the property setter runs InitBusinessType, so this line already
            // starts a refresh before OnOpened awaits its own.
            EntrustPropTypeInfo = EntrustPropTypeInfos[0];
        }

        /// <summary>
        /// The async void wrapper lets the synchronous setter callback start an awaited refresh
        /// without blocking.
        /// </summary>
        private async void InitBusinessType()
        {
            await OnRefresh();
        }

        /// <summary>
        /// Pairs the key that Refresh passes to the deal query with a text value for the entry.
        /// </summary>
        public class EntrustPropInfo
        {
            public string EntrustPropKey { get; set; }
            public string EntrustPropValue { get; set; }
        }
    }
}
