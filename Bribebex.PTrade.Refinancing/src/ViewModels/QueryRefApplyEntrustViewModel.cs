using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Refinancing.ViewModels
{
    /// <summary>
    /// 融资申请委托明细: the refinancing apply screen's report tab (RefApplySloViewModel), the credit account's
    /// applies as the counter lists them; it reloads when the apply panel reports an apply of its group.
    /// </summary>
    [Export("RefQueryReportViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryRefApplyEntrustViewModel : QueryPlugin
    {
        public ObservableCollection<RefApplyEntrustQryResponse> EntrustInfos { get { return GetValue(() => EntrustInfos); } set { SetValue(() => EntrustInfos, value); } }

        public QueryRefApplyEntrustViewModel()
        {
            EntrustInfos = new ObservableCollection<RefApplyEntrustQryResponse>();
        }

        public override async void OnOpened()
        {
            this.EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Subscribe(async f => await Refresh(), f => f.GroupId == this.GroupId);
            await OnRefresh();
        }

        protected override async Task Refresh()
        {
            var reply = await CreUser.Api.QueryRefApplyEntrust(new RefApplyEntrustQryRequest(CreUser));
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "查询失败");
                return;
            }
            EntrustInfos = new ObservableCollection<RefApplyEntrustQryResponse>(reply.Result);
        }
    }
}
