using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    /// <summary>
    /// 委托查询: the day's OTC fund orders (份额委托查询), the order tab that OTCFundViewModel asks for as
    /// OTCEntrustQueryPlugin and OTCFundDirectViewModel as QueryOTCDirectEntrustViewModel (its executed
    /// direct orders are OTC orders of the day), shown by QueryOTCEntrustView. Each opened screen gets its
    /// own list.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("OTCEntrustQueryPlugin", typeof(IPlugin))]
    [Export("QueryOTCDirectEntrustViewModel", typeof(IPlugin))]
    public class QueryOTCEntrustViewModel : QueryPlugin
    {
        public QueryOTCEntrustViewModel()
        {
            this.Title = "委托查询";
            this.EntrustInfos = new ObservableCollection<SecumEntrustQryResponse>();
        }

        public ObservableCollection<SecumEntrustQryResponse> EntrustInfos
        {
            get { return this.GetValue(() => EntrustInfos); }
            set { this.SetValue(() => EntrustInfos, value); }
        }

        public override async void OnOpened()
        {
            await OnRefresh();
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            // The order panel and the dividend-way dialog announce an OTC order they sent with Type '0'.
            this.SubscribeMessage<OTCEntrustedMessage>(async (msg) => { await OnRefresh(); }, (msg) => msg.Type == '0', ThreadOption.UIThread);
        }

        protected override async Task Refresh()
        {
            string today = DateTime.Now.ToString(GlobalConst.DATE_FORMAT);
            var result = await OTCFundService.Instance.Api.QuerySecumEntrust(new SecumEntrustQryRequest(this.SecuUser) { BeginDate = today, EndDate = today });
            if (result.HasError)
                MessageBox.Error(result.ErrorInfo, "出错了!");
            else
                this.EntrustInfos = new ObservableCollection<SecumEntrustQryResponse>(result.Result);
        }
    }
}
