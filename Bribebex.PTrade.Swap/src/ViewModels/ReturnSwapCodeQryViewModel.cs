/*
 * Loads the list of swap codes for the current swap user and stores it on the user's shared trade
 * data, not on this view model. Refresh builds a request from SwapUser, awaits the user's API, and
 * either shows an error or replaces TradeData.CodeInfos. A row double-click publishes the chosen
 * code, tagged with this view's GroupId, through the event aggregator.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Swap.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Bribebex.PTrade.Swap.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ReturnSwapCodeQryViewModel", typeof(IPlugin))]
    public class ReturnSwapCodeQryViewModel : QueryPlugin
    {
        public ReturnSwapCodeQryViewModel()
        {
        }

        protected override async Task Refresh()
        {
            var request = new SwapCodeQryRequest(this.SwapUser);
            var reply = await QuerySwapCodes(request);
            // An error reply returns before the assignment, so CodeInfos keeps its previous
            // collection.
            if (reply.HasError)
            {
                MessageBox.Error(string.Format("询价列表信息查询失败：{0}", reply.ErrorInfo), "有备数据查询");
                return;
            }
            // The whole collection is replaced, so anything bound to CodeInfos sees a new
            // instance.
            SwapUser.TradeData.CodeInfos = new ObservableCollection<SwapCodeQryResponse>(reply.Result);
        }

        public ICommand RowDoubleClickCommand
        {
            // Each read of this property creates a new command object.
            get { return new DelegateCommand<SwapCodeQryResponse>(OnRowDoubleClick); }
        }

        private void OnRowDoubleClick(SwapCodeQryResponse obj)
        {
            // A double-click that hits no row passes null, and nothing is published.
            if (obj == null)
                return;
            // GroupId and Source let subscribers tell which view sent the code.
            EventAggregator.GetEvent<PubSubEvent<SwapCodeInputMessage>>()
                .Publish(new SwapCodeInputMessage()
                {
                    Code = obj,
                    GroupId = this.GroupId,
                    Source = this
                });
        }

        private async Task<Reply<SwapCodeQryResponse>> QuerySwapCodes(SwapCodeQryRequest request)
        {
            return await SwapUser.Api.SwapCodeQry(request);
        }
    }
}
