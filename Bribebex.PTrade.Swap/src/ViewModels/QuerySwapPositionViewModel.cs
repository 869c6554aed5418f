/*
 * Displays the swap position list: opening triggers a refresh, and Refresh asks the swap user's
 * trade data to query positions, then shows the error text or swaps in a new PositionInfos
 * collection built from the fetched positions.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Swap.ViewModels
{
    /// <summary>
    /// 查询持仓Vm
    /// </summary>
    [Export("QuerySwapPositionViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuerySwapPositionViewModel : QueryPlugin, IQueryEntrustPlugin
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public QuerySwapPositionViewModel()
        {
            // Loads the swap language resources so lookups such as the TIP message caption have
            // text.
            TextManager.ResManager.Load("Resources/SwapLanguage");
            // An empty starting collection keeps the view's source non-null before any query runs.
            PositionInfos = new ObservableCollection<SwapPositionQryResponse>();
        }

        /// <summary>
        /// 数据来源
        /// </summary>
        public ObservableCollection<SwapPositionQryResponse> PositionInfos
        {
            get { return GetValue(() => PositionInfos); }
            set { SetValue(() => PositionInfos, value); }
        }

        /// <summary>
        /// 打开时刷新
        /// </summary>
        public override async void OnOpened()
        {
            await OnRefresh();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <returns></returns>
        protected async override Task Refresh()
        {
            // A missing swap user skips the query entirely, leaving PositionInfos unchanged.
            if (SwapUser != null)
            {
                var response = await SwapUser.TradeData.QueryPositionInfo();
                if (response.HasError)
                {
                    MessageBox.Error(response.ErrorInfo, TextManager.Lang("TIP"));
                }
                else
                {
                    // Positions are re-read only when the query reports no error; otherwise the
                    // old rows remain.
                    UpdatePositionInfo();
                }
            }
        }

        private void UpdatePositionInfo()
        {
            var datas = SwapUser.TradeData.GetPositionInfos();
            // Builds a fresh collection from the fetched positions and assigns it through the
            // property in one step.
            PositionInfos = new ObservableCollection<SwapPositionQryResponse>(datas);
        }
    }
}
