/*
 * Turns a list of AlgoStockInfo rows and a string parameter map into algorithm scheme requests and
 * sends them, then reads back scheme history. SchemeOrder builds one request per stock, each with
 * a buy leg and a sell leg. It may also split one allotted parameter value across the stocks by
 * price weight before passing every request to Service.BatchSchemeOrder. T0Order packs every stock
 * into a single request sent through the PTradeApi, and SchemeUpdate does the same for the
 * existing scheme held in selectschemeresponse. Both add a reverse-direction leg only when
 * IsDayTradeStrategy is set. QueryalgorithmSchemes refreshes TrialOperationNum and
 * _querySchemeInfoResponses from QuerySchemeInfo.
 */
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Properties;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class AlgoEntrustViewModel : Plugin
    {
        /// <summary>
        /// 按股票逐一批量委托算法方案
        /// </summary>
        /// <param name="stockInfos"></param>
        /// <param name="strategyParams"></param>
        /// <returns></returns>
        private async Task<Reply> SchemeOrder(List<AlgoStockInfo> stockInfos, Dictionary<string, string> strategyParams)
        {
            var entrustAlgortiList = new List<SchemeOrderRequest>();
            // Last() throws on an empty list, so at least one stock must be passed; the last item
            // later takes the remainder of the split value.
            var lastInfo = stockInfos.Last();
            // Running total of the split values handed to every stock before the last one.
            double algorithAmount = 0;
            foreach (var item in stockInfos)
            {
                var stocks = new List<AlgoSchemeStock>();
                var stock = new AlgoSchemeStock
                {
                    ReportCode = item.StockCode,
                    MarketNo = item.ExchangeType,
                    EntrustDirection = item.EntrustBS.ToString(),
                    StockTargetType = '2',
                    InsAmount = item.EntrustAmount,
                    InsPrice = item.EntrustPrice,
                    BusinClass = '1'
                };
                stocks.Add(stock);
                // Opposite leg with the same code, price and amount: direction '1' becomes '2',
                // and any other direction becomes '1'.
                var reverseStock = new AlgoSchemeStock
                {
                    ReportCode = item.StockCode,
                    MarketNo = item.ExchangeType,
                    EntrustDirection = item.EntrustBS == '1' ? '2'.ToString() : '1'.ToString(),
                    StockTargetType = '2',
                    InsAmount = item.EntrustAmount,
                    InsPrice = item.EntrustPrice,
                    BusinClass = '1'
                };
                stocks.Add(reverseStock);
                // The available amount is looked up in StockInfos by matching stock code, not in
                // the stockInfos argument.
                var enableAmount = StockInfos.FirstOrDefault(i => i.StockCode == reverseStock.ReportCode).EnableAmount.ToString();
                if (enableAmount != null && strategyParams.ContainsKey(Properties.Resources.Y8ltIpb4hCU(123978)))
                {
                    // This writes into the caller's dictionary, so the value stays for later
                    // iterations and after the method returns; the copy below fixes it per
                    // request.
                    strategyParams[Properties.Resources.Y8ltIpb4hCU(123978)] = enableAmount;
                }
                // Each request gets its own copy, so the per-stock split value written below does
                // not leak into other requests.
                var newStrategyParams = new Dictionary<string, string>(strategyParams);
                if (EnableAuthBalance)
                    if (newStrategyParams.TryGetValue(Properties.Resources.Y8ltIpb4hCU(123400), out var adviceSchemeAuthBalance))
                    {
                        // Only the first pair accepted by KeyVauleBlackListFilter is rescaled;
                        // when none is accepted, the default pair has a null Key and the
                        // parameters stay as copied.
                        var pair = newStrategyParams.FirstOrDefault(this.KeyVauleBlackListFilter);
                        if (pair.Key != null)
                        {
                            var value = pair.Value.CastTo<double>();
                            double paramsValue;
                            if (!item.Equals(lastInfo))
                            {
                                // The share is value × (PreClosePrice × EntrustAmount × 0.2 / auth
                                // balance), rounded to 2 decimals. For example, value 1000, price
                                // 10, amount 500 and balance 5000 give 1000 × 1000 / 5000 = 200.
                                paramsValue = Math.Round(value * (item.PreClosePrice * item.EntrustAmount * 0.2 / double.Parse(adviceSchemeAuthBalance)), 2);
                                algorithAmount += paramsValue;
                            }
                            else
                            {
                                // The last stock takes what is left, so the shares add up to
                                // value; with 1000 and one earlier share of 200 it gets 800.
                                paramsValue = Math.Round(value - algorithAmount, 2);
                            }
                            newStrategyParams[pair.Key] = paramsValue.ToString();
                        }
                    }
                var request = new SchemeOrderRequest(SecuUser)
                {
                    ExchangeType = Service.ExchangeType,
                    StrategyId = SelectedStrategyInfo.StrategyId,
                    StrategyParams = newStrategyParams,
                    SchemeStocks = stocks,
                    OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser)
                }; 
                entrustAlgortiList.Add(request);
            }

            // All per-stock requests are sent together, and the single Reply from the service is
            // what the caller receives.
            return await Service.BatchSchemeOrder(entrustAlgortiList);
        }

        /// <summary>
        /// 委托算法方案
        /// </summary>
        /// <param name="stockInfos"></param>
        /// <param name="strategyParams"></param>
        /// <returns></returns>
        private async Task<Reply> T0Order(List<AlgoStockInfo> stockInfos, Dictionary<string, string> strategyParams)
        {
            var stocks = new List<AlgoSchemeStock>();
            foreach (var item in stockInfos)
            {
                var stock = new AlgoSchemeStock
                {
                    ReportCode = item.StockCode,
                    MarketNo = item.ExchangeType,
                    EntrustDirection = item.EntrustBS.ToString(),
                    StockTargetType = '2',
                    InsAmount = item.EntrustAmount,
                    InsPrice = item.EntrustPrice,
                    BusinClass = '1'
                };
                stocks.Add(stock);
                // Day-trade strategies get a paired leg in the opposite direction, as in
                // SchemeOrder.
                if (IsDayTradeStrategy)
                {
                    var reverseStock = new AlgoSchemeStock
                    {
                        ReportCode = item.StockCode,
                        MarketNo = item.ExchangeType,
                        EntrustDirection = item.EntrustBS == '1' ? '2'.ToString() : '1'.ToString(),
                        StockTargetType = '2',
                        InsAmount = item.EntrustAmount,
                        InsPrice = item.EntrustPrice,
                        BusinClass = '1'
                    };
                    stocks.Add(reverseStock);
                }
            }

            // The count of input stocks, not of legs, is added only when the key is absent, and it
            // goes into the caller's dictionary.
            if (IsDayTradeJinNaStrategy && !strategyParams.ContainsKey(Properties.Resources.Y8ltIpb4hCU(123952)))
            {
                strategyParams.Add(Properties.Resources.Y8ltIpb4hCU(123952), stockInfos.Count.ToString());
            }

            var request = new SchemeOrderRequest(SecuUser)
            {
                ExchangeType = Service.ExchangeType,
                StrategyId = SelectedStrategyInfo.StrategyId,
                StrategyParams = strategyParams,
                SchemeStocks = stocks,
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser)
            };

            // The request goes straight through the account's API, cast to PTradeApi, rather than
            // through Service.
            return await ((PTradeApi)SecuUser.Api).SchemeOrder(request);
        }

        /// <summary>
        /// 算法修改
        /// </summary>
        /// <param name="stockInfos"></param>
        /// <param name="strategyParams"></param>
        /// <returns></returns>
        private async Task<Reply> SchemeUpdate(List<AlgoStockInfo> stockInfos, Dictionary<string, string> strategyParams)
        {
            var stocks = new List<AlgoSchemeStock>();
            foreach (var item in stockInfos)
            {
                var stock = new AlgoSchemeStock
                {
                    ReportCode = item.StockCode,
                    MarketNo = item.ExchangeType,
                    EntrustDirection = item.EntrustBS.ToString(),
                    StockTargetType = '2',
                    InsAmount = item.EntrustAmount,
                    InsPrice = item.EntrustPrice,
                    BusinClass = '1'
                };
                stocks.Add(stock);
                if (IsDayTradeStrategy)
                {
                    var reverseStock = new AlgoSchemeStock
                    {
                        ReportCode = item.StockCode,
                        MarketNo = item.ExchangeType,
                        EntrustDirection = item.EntrustBS == '1' ? '2'.ToString() : '1'.ToString(),
                        StockTargetType = '2',
                        InsAmount = item.EntrustAmount,
                        InsPrice = item.EntrustPrice,
                        BusinClass = '1'
                    };
                    stocks.Add(reverseStock);
                }
            }

            // The update targets the scheme held in selectschemeresponse, so one must be selected
            // before this runs.
            var request = new SchemeUpdateRequest(SecuUser)
            {
                ExchangeType = Service.ExchangeType,
                SchemeCode = selectschemeresponse.SchemeCode,
                StrategyParams = strategyParams,
                SchemeStocks = stocks,
                OriginNo = selectschemeresponse.OriginNo,
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser),
                StrategyId = SelectedStrategyInfo.StrategyId
            };

            return await ((PTradeApi)SecuUser.Api).SchemeUpdate(request);
        }

        #region 查询算法历史

        /// <summary>
        /// 查询算法历史
        /// </summary>
        /// <returns></returns>
        public async Task QueryalgorithmSchemes()
        {
            var response = await QuerySchemeInfo();
            // On error the message is shown, and the previous count and list stay as they were.
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, Properties.Resources.Y8ltIpb4hCU(32376));
                return;
            }

            // Total of TryTimes over every returned scheme.
            TrialOperationNum = response.Result.Sum(s => s.TryTimes);
            // The results are copied into a new list, so the stored list is separate from the
            // response's collection.
            _querySchemeInfoResponses = new List<QuerySchemeInfoResponse>(response.Result);
        }

        #endregion
    }
}
