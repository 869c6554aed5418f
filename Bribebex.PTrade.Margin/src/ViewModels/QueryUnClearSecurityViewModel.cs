/*
 * A view model plugin that queries margin compact records for the current credit user and holds
 * them in a bindable collection. Opening the view awaits the base OnRefresh, and the overridden
 * Refresh calls QueryContract. When the reply has an error, Refresh shows it and keeps the old
 * list; otherwise it replaces the list with the results.
 */
namespace Bribebex.PTrade.Margin.ViewModels
{
    using Bribebex.TradeApi;
    using Bribebex.PTrade.Core;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.WPF.Core;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    /// <summary>
    /// NonShared makes MEF create a separate instance for each import, so each opened view keeps
    /// its own collection.
    /// </summary>
    [Export("QueryUnClearSecurityViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryUnClearSecurityViewModel : QueryPlugin
    {
        public QueryUnClearSecurityViewModel()
        {
            // Starts with an empty collection so BeltInfos is not null before the first query
            // returns.
            this.BeltInfos = new ObservableCollection<MarginCompactQryResponse>();
        }

        /// <summary>
        /// The override keeps the void signature, so callers cannot await the refresh.
        /// </summary>
        public override async void OnOpened()
        {
            await this.OnRefresh();
        }

        protected async override Task Refresh()
        {
            Reply<MarginCompactQryResponse> response = await this.QueryContract();
            // On error, BeltInfos keeps its previous contents.
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo);
                return;
            }

            // A new collection replaces the old one in a single assignment instead of editing it
            // in place.
            this.BeltInfos = new ObservableCollection<MarginCompactQryResponse>(response.Result);
        }

        public async Task<Reply<MarginCompactQryResponse>> QueryContract()
        {
            // The request is built from CreUser and is sent through that same user's Api.
            MarginCompactQryRequest request = new MarginCompactQryRequest(this.CreUser)
            {
                CompactType = '1',
                QueryType = '0'
            };//合约号暂时为空

            return await this.CreUser.Api.QueryMarginCompact(request);
        }

        public ObservableCollection<MarginCompactQryResponse> BeltInfos
        {
            get { return this.GetValue(() => this.BeltInfos); }
            set { this.SetValue(() => this.BeltInfos, value); }
        }
    }
}
