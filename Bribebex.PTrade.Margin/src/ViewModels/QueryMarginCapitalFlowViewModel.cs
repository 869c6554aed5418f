/*
 * Queries margin capital-flow records and shows them in a bound collection. On opening, the view
 * model subscribes to InitDataMessage on a background thread and then refreshes. The refresh path
 * and the init path both end in QueryDatas; the init path runs it with error popups turned off.
 * QueryDatas picks one or both remote queries by the user's node type and gathers the successful
 * results. It then replaces CapitalFlowInfos on the UI thread after CapitalFlowComparer removes
 * duplicates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 资金流水明细查询类 |v1.0 2023-12-18|new
    /// </summary>
    [Export("QueryMarginCapitalFlowViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryMarginCapitalFlowViewModel:QueryPlugin
    {
        /// <summary>
        /// Replaced with a new collection on each query rather than edited in place.
        /// </summary>
        public ObservableCollection<CapitalFlowQryResponse> CapitalFlowInfos { get => GetValue(() => CapitalFlowInfos); set => SetValue(() => CapitalFlowInfos, value); }



        /// <summary>
        /// 页面打开自动刷新
        /// </summary>
        public async override void OnOpened()
        {
            // The subscription is made before the first awaited refresh starts.
            SubscribeMessage<InitDataMessage>(HandleInitData, null, ThreadOption.BackgroundThread);

            await OnRefresh();
        }

        /// <summary>
        /// 查询资金流水 |v1.0 2023-12-18|new
        /// </summary>
        /// <returns></returns>
        protected async override Task Refresh()
        {
            await QueryDatas();
        }


        /// <summary>
        /// 初始化后立即查询 |v1.0 2023-12-18|new
        /// </summary>
        protected async override Task HandleInit()
        {
            await QueryDatas(false);
        }


        /// <summary>
        /// 查询资金流水信息 |v1.0 2023-12-18|new
        /// </summary>
        /// <param name="isPopError"></param>
        /// <returns></returns>
        private async Task QueryDatas(bool isPopError = true)
        {
            List<CapitalFlowQryResponse> temp = new List<CapitalFlowQryResponse>();

            // Every node type except DTGHLOCALMM runs the general capital-flow query.
            if (CreUser.NodeType != NodeType.DTGHLOCALMM)  //柜台本地路线，不支持银期资金查询
            {
                Reply<CapitalFlowQryResponse> result = await QueryCapitalFlow();

                if (result.HasError)
                {
                    // When isPopError is false (the init path), a failed source is skipped
                    // silently and the other source's rows still appear.
                    if (isPopError)
                        MessageBox.Error(result.ErrorInfo, "查询失败");
                }
                else
                    temp.AddRange(result.Result);
            }


            // DTGHLOCALMM runs only this query, DTGHSERVERMM runs both queries, and all other node
            // types run only the general one.
            if (CreUser.NodeType == NodeType.DTGHLOCALMM || CreUser.NodeType == NodeType.DTGHSERVERMM)  //只有柜台本地和柜台云，查询付款码收款码模式系统和风控系统划转
            {
                CapitalFlowQryRequest request = new CapitalFlowQryRequest(CreUser);

                Reply<CapitalFlowQryResponse> result = await QueryCapitalFlowUF20(request);

                if (result.HasError)
                {
                    if (isPopError)
                        MessageBox.Error(result.ErrorInfo, "查询失败");
                }
                else
                    temp.AddRange(result.Result);
            }

            // If both queries return the same record for DTGHSERVERMM, Distinct keeps the first
            // copy, which comes from the general query since it was added first.
            Execute.OnUIThread(() =>
            {
                // If both queries fail or return nothing, the list becomes empty rather than
                // keeping the old rows.
                CapitalFlowInfos = new ObservableCollection<CapitalFlowQryResponse>(temp.Distinct(new CapitalFlowComparer()));
            });
        }



        /// <summary>
        /// 调用接口，查询资金流水信息 |v1.0 2023-12-18|new
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<CapitalFlowQryResponse>> QueryCapitalFlow()
        {
            CapitalFlowQryRequest request = new CapitalFlowQryRequest(CreUser);
            return await CreUser.Api.QueryCapitalFlow(request);
        }


        /// <summary>
        /// 调用接口，查询最近两天的资金流水信息 付款码|v1.0 2023-12-26|new
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<CapitalFlowQryResponse>> QueryCapitalFlowUF20(CapitalFlowQryRequest request)
        {
            return await CreUser.Api.QueryCapitalFlowUF20(request);
        }


        /// <summary>
        /// 处理页面初始化数据信息 |v1.0 2023-12-18|new
        /// </summary>
        /// <param name="message"></param>
        private async void HandleInitData(InitDataMessage message)
        {
            // Called on the background thread chosen at subscription; QueryDatas still sets the
            // collection through Execute.OnUIThread.
            await OnHandleInit();
        }
    }
}
