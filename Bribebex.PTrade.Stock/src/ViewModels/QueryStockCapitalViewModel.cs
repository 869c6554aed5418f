/*
 * Defines query plugins that other code looks up by export name. The capital plugin runs the same
 * capital-info query in four situations: when it opens, on each InitDataMessage, on a refresh and
 * on a timed re-query. The two deal plugins differ only in the IsGroup flag.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryStockCapitalViewModel", typeof(IPlugin))]
    public class QueryStockCapitalViewModel : QueryPlugin, IQueryCapitalPlugin
    {
        /// <summary>
        /// Subscribes before the first load, so that data reinitialised later triggers a fresh
        /// capital query on the UI thread. Then it loads once through OnRefresh and only after that
        /// starts the periodic timer.
        /// </summary>
        public override async void OnOpened()
        {
            SubscribeMessage<InitDataMessage>(async a =>
            {
                await SecuUser.TradeData.QueryCapitalInfo();
            }, null, ThreadOption.UIThread);
            await OnRefresh();
            StartReQueryTimer();
        }

        protected override async Task Refresh()
        {
            var queryData = await SecuUser.TradeData.QueryCapitalInfo();
            // Errors from a refresh are shown in a dialog, while ReQuery only logs them.
            if (queryData.HasError)
            {
                MessageBox.Error(queryData.ErrorInfo, V38RwZFK1Ev9oqvtbG.n1N9FvYcQAxHciMD7T.h6tWehcasp(19108));
            }
        }

        protected override async void ReQuery()
        {
            // The task is not awaited, so ReQuery returns at once. IsIdle stays false while the
            // query runs.
            Task.Run(async () =>
            {
                 IsIdle = false;
                var queryData = await SecuUser.TradeData.QueryCapitalInfo();
                if (queryData.HasError)
                {
                    LogHelper.LogError(string.Format(V38RwZFK1Ev9oqvtbG.n1N9FvYcQAxHciMD7T.h6tWehcasp(29692), queryData.ErrorInfo), null);
                }
                IsIdle = true;
            });            
        }
    }

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryStockDealViewModel", typeof(IPlugin))]
    // The reverse-repo screen's deal tab (ReverseRepoEntrustViewModel, 成交), filtered as its order tab.
    [Export("VIEW_QUERY_REVERSEREPO_DEAL", typeof(IPlugin))]
    public class QueryStockDealViewModel : QueryStockDealBase
    {
        public QueryStockDealViewModel()
        {
            
        }
    }

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryStockDealGroupViewModel", typeof(IPlugin))]
    public class QueryStockDealGroupViewModel : QueryStockDealBase
    {
        public QueryStockDealGroupViewModel()
        {
            // This flag is the only difference from QueryStockDealViewModel.
            IsGroup = true;
        }
    }
}
