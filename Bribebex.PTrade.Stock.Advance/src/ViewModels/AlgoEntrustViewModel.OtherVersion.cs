// Left out (named in the README): members of other versions of the algo order panel, moved out of
// its pieces. .3's strategy and parameter queries (sent through AlgoBarService calls and
// parameterless requests no file holds, answered as reply.Success/Data) are done by .7's
// QueryAlgoStrategy and QueryAlgoStrategyParameter; .4's strategy load (grouping the strategies by
// a GroupId and the providers by an Enabled flag no reply holds) by .3's InitData; .7's basket
// update through the strategy stock-code query (a JSON payload, trade-rule, device and tool types
// and a deal price no file holds) by .8's LoadWhiteListAsync and .3's FilterWhiteList.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class AlgoEntrustViewModel : Plugin
    {
        private async Task<Reply<QueryStrategyInfoResponse>> QueryStrategyInfo()
        {

            var paramsObj = new QueryStrategyInfoRequest();
            if(kZQrt8CSuQ != null)
            {
                var requestObj = new QuerySchemeInfoRequest();
                requestObj.StrategyProviderId = kZQrt8CSuQ.StrategyProviderId.ToString();
                requestObj.StrategyId = kZQrt8CSuQ.StrategyId.ToString();
                Reply<QuerySchemeInfoResponse> reply = await Service.QuerySchemeInfo(requestObj);
                // On a failed scheme lookup the strategy query runs with an empty request.
                if (reply.Success && reply.Data != null)
                {
                    var data = reply.Data;
                    paramsObj.StrategyProviderIds=data.StrategyProviderId.ToString();
                    paramsObj.StrategyIds = data.StrategyId.ToString();
                }
            }
            var reply1 = await Service.QueryStrategyInfo(paramsObj);
            return reply1;
        }


        private async Task<Reply<QueryStrategyParameterResponse>> QueryStrategyParameter(string algoSceneCode,int strategyProviderId,int strategyId)
        {
            var paramsObj = new QueryStrategyParameterRequest();
            paramsObj.StrategyProviderIds = strategyProviderId.ToString();
            paramsObj.StrategyIds = strategyId.ToString();
            var reply = await Service.AllSchemeParameter(paramsObj);
            return reply;
        }

        public async Task LoadStrategyInfos()
        {
            var response = await Service.RefreshStrategyInfos();
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
                return;
            }
            // Cleared only after a successful refresh, so a failed request keeps the previous
            // strategies.
            BETB25dXjg.Clear();
            var strategyInfos = new List<AlgoStrategyInfo>();
            // Only groups 201 and 202 are loaded; any other GroupId leaves the strategy lookup
            // empty. Both branches apply the same filter.
            if (GroupId == 201)
            {
                strategyInfos = response.Response.StrategyInfos.Where(it => it.GroupId == GroupId)
                .ToList();
            }
            else if (GroupId == 202)
            {
                strategyInfos = response.Response.StrategyInfos.Where(it => it.GroupId == GroupId)
                .ToList();
            }

            // After the filter there is at most one group, keyed by GroupId.
            foreach (var group in strategyInfos.GroupBy(q => q.GroupId))
            {
                BETB25dXjg.Add(group.Key, group.ToList());
            }

            // Disabled providers are dropped, and the collection is replaced rather than updated
            // in place so bindings pick up the new instance.
            var strategyProviders = response.Response.StrategyProviders.Where(p => p.Enabled);

            StrategyProviders = new ObservableCollection<AlgoStrategyProvider>(strategyProviders);
        }

        /// <summary>
        /// 修改自选股名称
        /// </summary>
        private async Task ModfiyBasketInfo()
        {
            List<AlgoStockInfo> basketStockInfos;
            // Returns quietly when the selected basket has no stock list, for example a
            // duplicate-key basket skipped during loading.
            if (BasketKeysList.TryGetValue(BasketInfo.BasketKey, out basketStockInfos) == false)
                return;

            // The time-interval average-price rule always sends the fixed price "1"; every other
            // rule sends the price typed by the user.
            string dealPrice = AlgoTradeRuleTypeId == StrategyTradeRuleTypeToEnum.TimeIntervalAVGPrice ? "1" : AddStockInfo.DealPrice;

            var jsonData = new
            {
                DeviceType = Service.IsH5Mode ? TradeDeviceType.H5 : Service.Station,
                StrategyTradeRuleTypeId = AlgoTradeRuleTypeId,
                StrategyEnum = AlgoStrategyId,
                DealPrice = dealPrice,
                StrategyName = AlgoStrategyName,
                StrategyParams = Parameters,
            };

            var manageRequest = new QueryStrategyStockCodeRequest(SecuUser);
            manageRequest.OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser);
            manageRequest.ExchangeType = Service.ExchangeType;
            manageRequest.SetRequestJsonData(jsonData);
            //StrategyType：fmp_algo——FMP交易、algo——算法交易

            Reply<QueryStrategyStockCodeResponse> manageReply;
            bool isH5Mode = Service.IsH5Mode;
            if (isH5Mode)
                manageReply = await SecuUser.Api.QueryH5StrategyStockCodes(manageRequest);
            else
            {
                // StrategyType is set only for the non-H5 query; the margin tool asks for credit
                // algorithm codes, every other tool for ordinary ones.
                manageRequest.StrategyType = Service.ToolId == ToolIds.AlgoMargin ? ToolIds.CreditAlgo : ToolIds.Algo;
                manageReply = await SecuUser.Api.QueryStrategyStockCodes(manageRequest);
            }

            // A failed reply leaves the basket unchanged and raises nothing here.
            if (manageReply.Succeeded)
            {
                foreach (var whiteInfo in manageReply.Content)
                {
                    // A stock is matched on both code and market, since one code may exist on two
                    // exchanges.
                    var updateStockInfo = basketStockInfos.FirstOrDefault(p =>
                    {
                        return whiteInfo.StockCode.Equals(p.StockCode) && whiteInfo.MarketNo.Equals(p.ExchangeType);
                    });

                    // Only stocks the server returns are overwritten; basket entries it omits keep
                    // their previous amount, price and name.
                    updateStockInfo.EntrustAmount = whiteInfo.EntrustAmount;
                    updateStockInfo.DealPrice = whiteInfo.DealPrice;
                    updateStockInfo.StockName = whiteInfo.StockName;
                }
            }
        }
    }
}
