/*
 * Queries the option user's assets through TradeData when the plugin opens and on every
 * InitDataMessage, showing an error dialog if the reply reports a failure. Only HasError is read
 * here, and a successful reply is not stored by this class.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Option.ViewModels
{
    [Export("QueryOptionCapitalViewModel", typeof(IPlugin))]
    [NeedUserAttribute(UserType = UserType.Option)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryOptionCapitalViewModel : QueryPlugin
    {
        public override async void OnOpened()
        {
            SetSubscribe();
            await OnRefresh();
        }

        protected override async Task Refresh()
        {
            var response = await OptionUser.TradeData.QueryAsset();
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, "错误窗口");
                return;
            }
        }

        private void SetSubscribe()
        {
            // The handler runs on the UI thread because a failed refresh opens a dialog.
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(async msg =>
                   await OnRefresh(),
            null, ThreadOption.UIThread);
        }
    }
}
