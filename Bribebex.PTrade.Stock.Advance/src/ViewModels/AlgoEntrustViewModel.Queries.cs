/*
 * Loads baskets and wraps trade API queries for the algorithmic-trading view model.
 * LoadedBasketData rebuilds BasketDictionary and BasketInfos from an optional default basket plus
 * baskets saved as JSON under a per-fund-account folder. For each saved stock it refreshes the
 * enable amount from current positions and updates its last price. Each query helper builds a
 * request stamped with SecuUser, an op station derived from Service.ToolMenuId, and
 * Service.ExchangeType, sends it through SecuUser.Api and returns the Reply without inspecting it.
 * The scheme queries choose the H5 or regular API by Service.IsH5Mode, and UpdateEnableBalance
 * copies the queried available capital into the enable_balance strategy parameter.
 */
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    using Controls;


    using QUABERIX.Core;

    using Models;

    using Newtonsoft.Json;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.TradeApi;

    using Bribebex.WPF.Core;
    using Bribebex.WPF.Controls;

    /// <summary>
    /// 算法交易
    /// </summary>
    public partial class AlgoEntrustViewModel : Plugin
    {
        /// <summary>
        /// 加载篮子控制
        /// </summary>
        private async Task LoadedBasketData()
        {
            // Both collections are rebuilt from scratch on each call, so earlier baskets are
            // replaced rather than merged.
            BasketDictionary = new Dictionary<string, List<AlgoStockInfo>>();
            var basketInfosOC = new ObservableCollection<AlgoBasketInfo>();

            // The default basket, built from the current _selfSelectedStockDic, is offered only outside add
            // mode, and it always comes first so FirstOrDefault below selects it.
            if (!IsAdd)
            {
                BasketDictionary.Add(Languages.T(34078), _selfSelectedStockDic.Values.ToList());

                var defaultBasket = new AlgoBasketInfo()
                {
                    BasketKey = Languages.T(34078),
                    BasketName = Languages.T(34078),
                };
                basketInfosOC.Add(defaultBasket);
            }

            // The saved-basket folder depends on GroupId and the fund account; one GroupId reads
            // from CreditAlgoEntrust, the other from AlgoEntrust.
            string basketDir = "";
            if (GroupId == 201)
                basketDir = string.Format(@"SelfSelect\{0}\AlgoEntrust", SecuUser.FundAccount);
            else if (GroupId == 202)
                basketDir = string.Format(@"SelfSelect\{0}\CreditAlgoEntrust", SecuUser.FundAccount);

            // The stored form maps each basket's info to its stock list; when this yields null,
            // only the default basket, if any, is offered.
            var perBasketInfoOC = DataHelper.LoadUserToolJsonData<Dictionary<AlgoBasketInfo, ObservableCollection<AlgoStockInfo>>>(basketDir);
            if (perBasketInfoOC != null)
            {
                var perBasketStockInfos = new Dictionary<AlgoBasketInfo, ObservableCollection<AlgoStockInfo>>(perBasketInfoOC);

                // Awaited before the loop because stockpositions is read below to fill each
                // stock's EnableAmount.
                await LoadPositionInfos(); //update positions data, sync data with current hold positions

                foreach(var perBasketOC in perBasketStockInfos)
                {
                    string basketKey = perBasketOC.Key.BasketKey;
                    basketInfosOC.Add(perBasketOC.Key);
                    var basketStockInfos = new List<AlgoStockInfo>();

                    // Keyed by StockCode for lookups; ToDictionary throws if two positions share a
                    // StockCode.
                    var positionInfos = stockpositions.ToDictionary(p => p.StockCode, p => p);

                    foreach (AlgoStockInfo stockInfo in perBasketOC.Value)
                    {
                        // A saved stock that is absent from current positions keeps an
                        // EnableAmount of 0.
                        int enableAmount = 0;
                        PositionQryResponse positionInfo;
                        if (positionInfos.TryGetValue(stockInfo.StockCode, out positionInfo))
                            enableAmount = positionInfo.EnableAmount;

                        // A fresh object is built, so only code, name, exchange, direction and
                        // amount come from the file; EntrustBS is flattened out of the saved
                        // BasketEntrustBsInfo and EnableAmount comes from current positions.
                        var newStockInfo = new AlgoStockInfo()
                        {
                            StockCode = stockInfo.StockCode,
                            StockName = stockInfo.StockName,
                            ExchangeType = stockInfo.ExchangeType,
                            EntrustBS = stockInfo.BasketEntrustBsInfo.EntrustBS,
                            EntrustAmount = stockInfo.EntrustAmount,
                            EnableAmount = enableAmount,
                        };
                        basketStockInfos.Add(newStockInfo);
                    }

                    // Called on the new list before it is stored in BasketDictionary.
                    UpdateLastPrices(basketStockInfos);

                    // The first basket with a given key wins. A later duplicate key still appears
                    // in BasketInfos, since it was added above, but its stocks are not stored. A
                    // saved key equal to the default basket's key is skipped the same way.
                    if (!BasketDictionary.ContainsKey(basketKey))
                        BasketDictionary.Add(basketKey, basketStockInfos);
                }
            }

            // BasketInfos is replaced before BasketInfo is set, so the selection is an item of the
            // new list. With IsAdd true and nothing saved, the list is empty and BasketInfo
            // becomes null.
            BasketInfos = basketInfosOC.Select(p => { return p; }).GoObservableCollection();
            BasketInfo = BasketInfos.FirstOrDefault();
        }

        /// <summary>
        /// 查询算法交易策略
        /// </summary>
        private async Task<Reply<QueryStrategyInfoResponse>> QueryAlgoStrategy()
        {
            // Only the user, op station and exchange type are sent.
            var request = new QueryStrategyInfoRequest(SecuUser);
            request.OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser);
            request.ExchangeType = Service.ExchangeType;

            Reply<QueryStrategyInfoResponse> reply =  await SecuUser.Api.QueryStrategyInfos(request);
            return reply;
        }

        /// <summary>
        /// 查询算法交易参数
        /// </summary>
        private async Task<Reply<QueryStrategyParameterResponse>> QueryAlgoStrategyParameter(string algoSceneCode, int strategyProviderId, int strategyId)
        {
            // Same request shape as the strategy query, plus the scene code, provider id and
            // strategy id that pick whose parameters are returned.
            var request = new QueryStrategyParameterRequest(SecuUser);
            request.OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser);
            request.ExchangeType = Service.ExchangeType;
            request.AlgoSceneCode = algoSceneCode;
            request.StrategyProviderId = strategyProviderId;
            request.StrategyId = strategyId;

            Reply<QueryStrategyParameterResponse> reply = await SecuUser.Api.QueryStrategyParameters(request);
            return reply;
        }

        /// <summary>
        /// 查询智能合约业务
        /// </summary>
        private async Task<Reply<QuerySchemeInfoResponse>> QuerySchemeInfo()
        {
            // Both branches build the same request and differ only in the API method called, so
            // any change to request fields must be made in each.
            if (Service.IsH5Mode) //如果接入H5模式
            {
                var request = new QuerySchemeInfoRequest(SecuUser);
                request.OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser);
                request.ExchangeType = Service.ExchangeType;
                var h5SchemeInfoReply = await SecuUser.Api.QueryH5SchemeInfos(request);
                return h5SchemeInfoReply;
            }
            else
            {
                var request = new QuerySchemeInfoRequest(SecuUser);
                request.OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser);
                request.ExchangeType = Service.ExchangeType;
                var schemeInfoReply = await SecuUser.Api.QuerySchemeInfos(request);
                return schemeInfoReply;
            }
        }

        /// <summary>
        /// Mirrors QuerySchemeInfo: the same request fields are sent, and IsH5Mode chooses between
        /// the H5 and regular scheme-instance queries.
        /// </summary>
        private async Task<Reply<QuerySchemeInsInfoResponse>> QuerySchemeInsInfo()
        {
            if (Service.IsH5Mode) //如果接入H5模式
            {
                var request = new QuerySchemeInsInfoRequest(SecuUser);
                request.OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser);
                request.ExchangeType = Service.ExchangeType;
                var schemeInsReply = await SecuUser.Api.QueryH5SchemeInsInfos(request);
                return schemeInsReply;
            }
            else
            {
                var request = new QuerySchemeInsInfoRequest(SecuUser);
                request.OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser);
                request.ExchangeType = Service.ExchangeType;
                var schemeInsReply = await SecuUser.Api.QuerySchemeInsInfos(request);
                return schemeInsReply;
            }
        }


        /// <summary>
        /// Does nothing when StrategyParameters has no enable_balance entry; otherwise it refreshes
        /// capital info first, so the value reflects the latest query.
        /// </summary>
        private async Task UpdateEnableBalance()
        {
            var enableBalanceParam = StrategyParameters.FirstOrDefault(p => p.ParamName == "enable_balance");
            if (enableBalanceParam != null)
            {
                await SecuUser.TradeData.QueryCapitalInfo();
                // Stored as a string; it becomes null if CapitalInfo is still null after the
                // query.
                enableBalanceParam.Value = SecuUser.TradeData.CapitalInfo?.EnableBalance.ToString();
            }
        }

    }
}
