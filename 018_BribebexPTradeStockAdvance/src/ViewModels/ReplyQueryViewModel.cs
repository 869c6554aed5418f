using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// A query tab of 018's tools that lists the rows of one trade API query, asked as it opens and at each
    /// refresh; an error is shown and leaves the rows as they were.
    /// </summary>
    public abstract class ReplyQueryViewModel<T> : QueryPlugin where T : IResponse, new()
    {
        public ObservableCollection<T> Rows { get => GetValue(() => Rows); set => SetValue(() => Rows, value); }

        public override async void OnOpened()
        {
            await OnRefresh();
        }

        /// <summary>The tab's query (an answer of no rows where there is nothing to ask).</summary>
        protected abstract Task<Reply<T>> Query();

        protected override async Task Refresh()
        {
            var reply = await Query();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, Properties.Resources.Title_Error);
                return;
            }
            Rows = new ObservableCollection<T>(reply.Result);
        }
    }
}
