/*
 * Loads the option user's assignment records into a bindable collection when the plugin opens and
 * again each time an InitDataMessage is published. OnOpened registers the subscription before the
 * first refresh. Refresh awaits the API reply and always swaps in a new collection instead of
 * editing the existing one, so the property setter raises the change for the view.
 */
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Option.ViewModels
{
    [Export("QueryOpitonAssignViewModel", typeof(IPlugin))]
    [NeedUserAttribute(UserType = UserType.Option)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryOpitonAssignViewModel : QueryPlugin
    {
        public ObservableCollection<OptionQryAssignResponse> AssignInfos
        {
            get { return GetValue(() => AssignInfos); }
            set { SetValue(() => AssignInfos, value); }
        }

        public QueryOpitonAssignViewModel()
        {
            // Starts empty so bindings have a non-null source before any query returns.
            AssignInfos = new ObservableCollection<OptionQryAssignResponse>();
        }

        public override async void OnOpened()
        {
            SetSubscribe();
            await OnRefresh();
        }

        protected override async Task Refresh()
        {
            var response = await QueryOpitonAssign();
            if (response.HasError)
            {
                // Swapping in an empty list on failure keeps rows from an earlier query from
                // showing beside the error dialog.
                AssignInfos =  new ObservableCollection<OptionQryAssignResponse>();
                MessageBox.Error(response.ErrorInfo, "错误窗口");
                return;
            }
            else
            {
                AssignInfos =  new ObservableCollection<OptionQryAssignResponse>(response.Result);
            }
        }

        private void SetSubscribe()
        {
            // The handler runs on the UI thread because Refresh reassigns the bound collection.
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(async msg =>
                   await OnRefresh(),
            null, ThreadOption.UIThread);
        }

        public async Task<Reply<OptionQryAssignResponse>> QueryOpitonAssign()
        {
            return await OptionUser.Api.QueryOpitonAssign(new OptionQryAssignRequest(OptionUser));
        }
    }
}
