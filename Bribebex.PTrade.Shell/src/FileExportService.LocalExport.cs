/*
 * Writes a margin-rate CSV to local disk and builds or adjusts security position lists for a user.
 * The export picks a configured or default file name and folder, appends the user's InitDate,
 * writes a mapped header, then writes one row per record from QueryMarginRateAsync.
 * ApendBondImpawnData returns a fresh copy of the user's positions with bond impawn amounts merged
 * in. The other three methods change the list they are given in place: they add unseen stocks, cap
 * EnableAmount by reduction quotas, or fold in limit-stock amounts. Each method awaits remote
 * queries on secu.Api.
 */
using CsvHelper;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Globalization;

namespace Bribebex.PTrade.Shell
{

    public partial class FileExportService
    {

        /// <summary>
        /// Declared async void, so callers cannot await it. Failures inside the try block,
        /// including failures from the awaited query, are caught and logged.
        /// </summary>
        public async void ExportFIleToLocalAsync()
        {
            // Uses the default name when the configured name is null or empty, then appends the
            // user's InitDate, so each init date gets its own file.
            var filename = (string.IsNullOrEmpty(this.localExportFileName) ? this.localExportDefaultName : this.localExportFileName) + "" + this._secuUser.InitDate + "";
            // Uses the same fallback rule for the folder: _text01 is used when localExportFolder
            // is null or empty.
            var folder = string.IsNullOrEmpty(this.localExportFolder) ? this._text01 : this.localExportFolder;
            var path = folder + "" + filename;

            try
            {
                // FileMode.Create truncates any existing file at this path, so a second export for
                // the same date overwrites the first.
                using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Write))
                using (var writer = new StreamWriter(fileStream, Encoding.Default))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    // The map must be registered before WriteHeader, because the header's names
                    // and column order come from it.
                    csv.Configuration.RegisterClassMap<FutuQryMarginRateResponseMap>();
                    csv.WriteHeader<FutuQryMarginRateResponse>();
                    // Ends the header row. Without this call, the first record would continue on
                    // the header line.
                    csv.NextRecord();

                    // The file has already been created and truncated before this query runs.
                    var rsp = await this.QueryMarginRateAsync(_futuUser);
                    rsp.Result.ToList().ForEach(item =>
                    {
                        csv.WriteRecord(item);
                        csv.NextRecord();

                    });
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged here and are never rethrown.
                LogHelper.LogException(ex, "导出标准券折算率失败");
            }
        }

        /// <summary>
        /// Returns a new list rather than changing secu's own positions.
        /// </summary>
        public async Task<IEnumerable<Bribebex.TradeApi.PositionQryResponse>> ApendBondImpawnData(Bribebex.PBOXFAST.Infrastructure.SecuUser secu)
        {
            // The JSON round-trip yields new objects, so the edits below leave
            // secu.TradeData.PositionInfos unchanged.
            var positions = JsonConvert.DeserializeObject<List<Bribebex.TradeApi.PositionQryResponse>>(JsonConvert.SerializeObject(secu.TradeData.PositionInfos));

            // Queries impawn data only when at least one position has exchange type "1" or "2" and
            // the node type is one of the four listed. Otherwise the copy is returned as is.
            if (positions.Any(e => e.ExchangeType == "1" || e.ExchangeType == "2") &&
                (secu.NodeType == NodeType.DMA || secu.NodeType == NodeType.Be || secu.NodeType == NodeType.Mlcj || secu.NodeType == NodeType.SecufastStandardDmaC))
            {

                var bondImpawnReply = await secu.Api.QueryBondImpawn(new BondImpawnQryRequest(secu));

                if (bondImpawnReply.Result.Count > 0)
                {
                    foreach (var item in bondImpawnReply.Result)
                    {
                        // A match needs the same code, exchange type and stock account.
                        var posi = positions.FirstOrDefault(e => e.StockCode == item.StockCode &&
                                                                    e.ExchangeType == item.ExchangeType &&
                                                                    e.StockAccount == item.StockAccount);
                        if (posi != null)
                        {
                            // Example: CurrentAmount 1000 with an impawn amount of 200 becomes
                            // 1200, and ImpawnAmount becomes 200. If several items match one
                            // position, ImpawnAmount keeps only the last amount, while
                            // CurrentAmount keeps growing.
                            var amount = this.GetBondAvailableAmount(secu.NodeType, item);
                            posi.CurrentAmount = posi.CurrentAmount + amount;
                            posi.ImpawnAmount = amount;
                        }
                        else
                        {
                            // These two codes are skipped only when they match no existing
                            // position. Matched items with these codes were already merged above.
                            if (item.StockCode == "888880" || item.StockCode == "888881")
                            {
                                continue;
                            }
                            // A position built only from impawn data has EnableAmount 0 and fixed
                            // negative values in both cost fields.
                            posi = new Bribebex.TradeApi.PositionQryResponse
                            {
                                StockCode = item.StockCode,
                                FundAccount = secu.FundAccount,
                                ExchangeType = item.ExchangeType,
                                StockName = item.StockName,
                                CurrentAmount = this.GetBondAvailableAmount(secu.NodeType, item),
                                EnableAmount = 0,
                                CostBalance = -987654321d,
                                CostPrice = -987654321d,
                                StockAccount = item.StockAccount,
                                ImpawnAmount = this.GetBondAvailableAmount(secu.NodeType, item)
                            };

                            positions.Add(posi);
                        }
                    }
                }
            }
            return positions;
        }

        /// <summary>
        /// Adds stock-query rows whose code and exchange type are not yet in the list. Stock
        /// account is not compared here, unlike the merges in ApendBondImpawnData and
        /// ApendSHSZLimitStock.
        /// </summary>
        public async Task ApendExchangeNoRealQuota(Bribebex.PBOXFAST.Infrastructure.SecuUser secu,
                                                   List<Bribebex.TradeApi.PositionQryResponse> positions)
        {
            // The cast requires secu.Api to be a PTradeApi. Any other implementation throws
            // InvalidCastException, and this method does not catch it.
            var reply = await ((Bribebex.TradeApi.PTradeApi)secu.Api).QuerySecufastStock(new SecufastStockQryRequest(secu));
            // On error the list is left unchanged and the error is only logged.
            if (reply.HasError)
            {
                LogHelper.LogInfo(reply.ErrorInfo, "秒速股票查询发生错误");
            }
            else
            {
                foreach (var item in reply.Result)
                {
                    if (!positions.Any(x => x.StockCode == item.StockCode && x.ExchangeType == item.ExchangeType))
                    {
                        var posi = new Bribebex.TradeApi.PositionQryResponse
                        {
                            ExchangeType = item.ExchangeType,
                            FundAccount = item.FundAccount,
                            StockCode = item.StockCode,
                            StockName = item.StockName,
                            CurrentAmount = item.CurrentAmount,
                            EnableAmount = item.EnableAmount,
                            IncomeBalance = item.IncomeBalance,
                            CostPrice = item.CostPrice,
                            MarketValue = item.MarketValue,
                            StockAccount = item.StockAccount,
                            StockType = item.StockType
                        };

                        positions.Add(posi);
                    }
                }
            }
        }

        /// <summary>
        /// Caps EnableAmount using two reduction queries run one after the other, and copies each
        /// matching BlockRealQuota onto the position.
        /// </summary>
        public async Task ApendRealQuota(Bribebex.PBOXFAST.Infrastructure.SecuUser secu, List<Bribebex.TradeApi.PositionQryResponse> positions)
        {
            var reply = await secu.Api.QuerySHReduction(new SHReductionQryRequest(secu));
            if (reply.HasError)
            {
                LogHelper.LogInfo(reply.ErrorInfo, "查询沪市上限股票证券信息发生错误");
            }
            else
            {
                foreach (var posi in positions)
                {
                    // Matches on code and exchange type only. The first matching row wins.
                    var sh_reduction = reply.Result.FirstOrDefault(e => e.StockCode == posi.StockCode &&
                                                                         e.ExchangeType == posi.ExchangeType);
                    if (sh_reduction != null)
                    {
                        // Example: EnableAmount 500 with RealQuota 300 becomes 300. With RealQuota
                        // 800 it stays 500.
                        posi.EnableAmount = Math.Min(posi.EnableAmount, sh_reduction.RealQuota);

                        posi.BlockRealQuota = sh_reduction.BlockRealQuota;
                    }
                }
            }

            // Runs even if the first query failed. A position found in both replies keeps the
            // smaller of the two quotas and the second reply's BlockRealQuota.
            var reductionReply = await secu.Api.QuerySZReduction(new SZReductionQryRequest(secu));
            if (reductionReply.HasError)
            {
                LogHelper.LogInfo(reductionReply.ErrorInfo, "查询沪市上限股票证券信息发生错误");
            }
            else
            {
                foreach (var posi in positions)
                {
                    var summary = reductionReply.Result.FirstOrDefault(e => e.StockCode == posi.StockCode &&
                                                                         e.ExchangeType == posi.ExchangeType);
                    if (summary != null)
                    {
                        posi.EnableAmount = Math.Min(posi.EnableAmount, summary.RealQuota);

                        posi.BlockRealQuota = summary.BlockRealQuota;
                    }
                }
            }
        }

        public async Task ApendSHSZLimitStock(Bribebex.PBOXFAST.Infrastructure.SecuUser secu, List<Bribebex.TradeApi.PositionQryResponse> positions)
        {
            var reply = await secu.Api.QueryExtsecuLimitStock(new ExtsecuLimitStockQryRequest(secu));
            // An error or an empty reply leaves the list unchanged, and nothing is logged.
            if (!reply.HasError && reply.Result.Count > 0)
            {
                foreach (var item in reply.Result)
                {
                    // Matches on code, exchange type and stock account, like the impawn merge.
                    var posi = positions.FirstOrDefault(e => e.StockCode == item.StockCode &&
                                                             e.ExchangeType == item.ExchangeType &&
                                                             e.StockAccount == item.StockAccount);
                    if (posi == null)
                    {
                        // A new row has zero cost and zero enable amount. Its market value comes
                        // from the limit-stock data, converted to double.
                        posi = new Bribebex.TradeApi.PositionQryResponse
                        {
                            StockCode = item.StockCode,
                            FundAccount = secu.FundAccount,
                            ExchangeType = item.ExchangeType,
                            StockName = item.StockName,
                            CurrentAmount = item.CurrentAmount,
                            EnableAmount = 0,
                            CostBalance = 0d,
                            CostPrice = 0d,
                            StockAccount = item.StockAccount,
                            MarketValue = (double)item.LimitSecuMarketValue,
                            ImpawnAmount = 0
                        };
                        positions.Add(posi);
                    }
                    else
                    {
                        // Adds to the existing figures rather than replacing them. Example:
                        // CurrentAmount 1000 plus 300 gives 1300, and MarketValue 10000 plus 3000
                        // gives 13000.
                        posi.CurrentAmount += item.CurrentAmount;
                        posi.MarketValue += (double)item.LimitSecuMarketValue;
                    }
                }
            }
        }
    }
}
