using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// A query tab that lists the rows of one call's answer (033's and 018's written tabs): loaded as it
    /// opens, at each refresh and at each start-up load (which shows no error box).
    /// </summary>
    public abstract class ListQueryPlugin<T> : QueryPlugin where T : IResponse, new()
    {
        public ObservableCollection<T> Rows { get => GetValue(() => Rows); set => SetValue(() => Rows, value); }

        public override async void OnOpened()
        {
            SubscribeMessage<InitDataMessage>(async a => await OnHandleInit(), null, ThreadOption.BackgroundThread);
            await OnRefresh();
        }

        protected override async Task Refresh()
        {
            await Load();
        }

        protected override async Task HandleInit()
        {
            await Load(false);
        }

        /// <summary>The call whose answer the tab lists.</summary>
        protected abstract Task<Reply<T>> Query();

        private async Task Load(bool isPopError = true)
        {
            var result = await Query();
            if (result.HasError)
            {
                if (isPopError)
                    MessageBox.Error(result.ErrorInfo, "错误");
                return;
            }
            Rows = new ObservableCollection<T>(result.Result);
        }
    }
}
