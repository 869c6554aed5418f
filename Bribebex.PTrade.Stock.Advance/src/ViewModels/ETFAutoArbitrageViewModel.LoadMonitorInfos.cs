/*
 * Builds monitoring records for a list of ETF codes and publishes them to the view model. For each
 * known code it queries the ETF's components; if any come back, the arbitrage service computes the
 * record from fees and the replace ratio, and otherwise the record is filled from a quote
 * snapshot. Each result is stored in the shared monitorInfoDictionary keyed by fund code, and
 * MonitorTip reports progress. After the loop, MonitorInfos is rebuilt, its first entry is
 * selected, and IsDataLoaded is set.
 */
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFAutoArbitrageViewModel : ToolPlugin
    {
        private async void LoadMonitorInfos(List<string> resetETFCodeInfos)
        {
            List<ETFMonitorInfo> monitorInfoList = new List<ETFMonitorInfo>();
            int totalCount = resetETFCodeInfos.Count;
            int loadedCount = 0;
            foreach (string etfCode in resetETFCodeInfos)
            {
                // Counted before the lookup, so skipped codes still advance the progress; with
                // three codes the tip reads "Loading 1/3", then "2/3" and "3/3".
                loadedCount++;
                // Codes without a query response in etfCodeDictionary get no record.
                if (!etfCodeDictionary.ContainsKey(etfCode))
                {
                    continue;
                }

                ETFCodeQryResponse etfCodeInfo = etfCodeDictionary[etfCode];
                ETFMonitorInfo etfCodeMonitorInfo = new ETFMonitorInfo();
                Dictionary<string, ETFComponentInfo> componentInfoDictionary = new Dictionary<string, ETFComponentInfo>();
                Reply<ETFComponentQryResponse> componentReply = await QueryETFComponent(etfCodeInfo.StockCode, etfCodeInfo.ExchangeType);
                if (!componentReply.HasError && componentReply.Result.Count > 0)
                {
                    componentInfoDictionary = calculateETFComponentInfo(componentReply.Result);
                    // Passed by position, so the service depends on this order: stock buy fee,
                    // stock sell fee, ETF buy fee, ETF sell fee, replace ratio.
                    double[] calculateParameters = new double[] { buyStockFeeRate, sellStockFeeRate, buyETFFeeRate, sellETFFeeRate, replaceRatio };
                    etfCodeMonitorInfo = etfArbitageService.GetETFCodeMonitorInfo(etfCodeInfo, componentInfoDictionary.Values.ToList(), calculateParameters);
                }
                else
                {
                    etfCodeMonitorInfo.ETFCode = etfCodeInfo.FundCode;
                    etfCodeMonitorInfo.TradingDay = etfCodeInfo.TradingDay;
                    string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(etfCodeInfo.ExchangeType).FirstOrDefault();
                    QuoteHelper.GetSnapshot(etfCodeInfo.FundCode, marketCode, snapshot =>
                    {
                        // A zero last price falls back to the previous close.
                        etfCodeMonitorInfo.LastPrice = snapshot.LastPrice == decimal.Zero ? (double)snapshot.PreClose : (double)snapshot.LastPrice;
                        etfCodeMonitorInfo.IOPV = (double)snapshot.IOPV;
                        etfCodeMonitorInfo.PremiumSell = etfArbitageService.GetETFHandicapPrice(etfCodeInfo, snapshot, '2');
                        etfCodeMonitorInfo.DiscountBuy = etfArbitageService.GetETFHandicapPrice(etfCodeInfo, snapshot, '1');
                    }, null);
                    // Uses LastPrice as it stands once GetSnapshot returns; for example, 1.5 times
                    // a report unit of 1,000,000 gives 1,500,000.
                    etfCodeMonitorInfo.EstimateBalance = etfCodeMonitorInfo.LastPrice * etfCodeInfo.ReportUnit;
                }

                ETFAutoArbitrageMonitorInfo arbitrageMonitorInfo = new ETFAutoArbitrageMonitorInfo();
                arbitrageMonitorInfo.ETFCodeInfo = etfCodeInfo;
                arbitrageMonitorInfo.ETFMonitorInfo = etfCodeMonitorInfo;
                arbitrageMonitorInfo.ComponentInfoDictionary = componentInfoDictionary;
                // If the fund code is already present, the existing entry is kept and the new one
                // is not stored.
                monitorInfoDictionary.TryAdd(etfCodeInfo.FundCode, arbitrageMonitorInfo);
                monitorInfoList.Add(etfCodeMonitorInfo);
                MonitorTip = string.Format("Loading {0}/{1}", loadedCount, totalCount);
            }

            // The list is rebuilt from the shared dictionary rather than from this call's results.
            MonitorInfos = createAndGetETFAutoArbitrageMonitorInfos();
            if (MonitorInfos.Count > 0)
            {
                MonitorInfo = MonitorInfos[0];
            }

            // Since every code increments loadedCount, this holds once the loop finishes.
            // The awaited delay keeps "Loaded" visible for one second
            // before it is cleared.
            if (loadedCount == totalCount)
            {
                MonitorTip = "Loaded";
                await Task.Delay(1000);
                MonitorTip = string.Empty;
                IsDataLoaded = true;
            }
        }
    }
}
