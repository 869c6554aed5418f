/*
 * Gathers account data through the trade API and opens a DevExpress multi-grid export settings
 * dialog, owned by the main window, for holdings, historical deals, pending orders, capital flow
 * and realtime balance. The Show methods forward to the matching Export method. Each Export method
 * prepares a list, passes it as the single entry of the dialog's Grids with portrait orientation,
 * and shows the dialog. Holding export merges restricted-share trading and subscription records
 * into the positions, matching on stock code, exchange type and stock account. Several queries run
 * once per asset account for FA21 nodes and concatenate the replies, and those per-account loops
 * skip replies with errors.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Grid;
using System;
using Bribebex.Core;
using Bribebex.Debug;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using CsvHelper;
using System.Collections.Generic;
using CsvHelper.Configuration;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Shell
{
    /// <summary>
    /// Each export call builds its own dialog instance, so calls share no dialog state and can be
    /// made in any order.
    /// </summary>
    public class FileExportService
    {
        /// <summary>
        /// 当前客户端用户类型标识,最高位
        /// </summary>
        private int _loginFlagHigh = 0;
        /// <summary>
        /// 当前客户端用户类型标识,最低位
        /// </summary>
        private int _loginFlagLow = 0;

        /// <summary>
        /// The three queries run one after another, and the caller's list is changed in place.
        /// Callers get control back at the first await, and the dialog opens only after all three
        /// queries return.
        /// </summary>
        public async void ExportHolding(Bribebex.PBOXFAST.Infrastructure.SecuUser secu, List<PositionQryResponse> positions)
        {
            // 获取持仓
            var positionResponse = await secu.Api.QueryPositions(new PositionQryRequest(secu));
            // Queried positions are used only when the caller passed an empty list. A non-empty
            // list is kept as given, and a failed query leaves an empty list empty before the
            // merges run.
            if (!positionResponse.HasError && positions.Count == 0)
            {
                positions.AddRange(positionResponse.Result);
            }
            // 查询限售股交易的持仓
            var limitShareHolderQuoteResponse = await secu.Api.QueryLimitShareHolderQuote(new LimitShareHolderQuoteQryRequest(secu));
            if (!limitShareHolderQuoteResponse.HasError && limitShareHolderQuoteResponse.Result.Count > 0)
            {
                foreach (var item in limitShareHolderQuoteResponse.Result)
                {
                    // FirstOrDefault takes the first row with the same stock code, exchange type
                    // and stock account. If two positions share that key, only the first is
                    // updated.
                    var exist = positions.FirstOrDefault(e => e.StockCode == item.StockCode && e.ExchangeType == item.ExchangeType && e.StockAccount == item.StockAccount);
                    if (exist != null)
                    {
                        // This replaces the enable amount rather than adding to it. For example, a
                        // position with EnableAmount 1000 and a quote with EnableAmount 300 ends
                        // with 300.
                        exist.EnableAmount = item.EnableAmount;
                    }
                }
            }
            // 查询限售股申购的持仓
            var rep = await secu.Api.QueryLimitInfo(new LimitInfoQryRequest(secu));
            if (!rep.HasError && rep.Result.Count > 0)
            {
                foreach (var item in rep.Result)
                {
                    var exist = positions.FirstOrDefault(e => e.StockCode == item.StockCode && e.ExchangeType == item.ExchangeType && e.StockAccount == item.StockAccount);
                    // A subscription record with no matching position becomes a new row that
                    // carries only its current amount. EnableAmount, CostBalance, CostPrice and
                    // ImpawnAmount are zero.
                    if (exist == null)
                    {
                        var position = new PositionQryResponse()
                        {
                            StockCode = item.StockCode,
                            FundAccount = secu.FundAccount,
                            ExchangeType = item.ExchangeType,
                            StockName = item.StockName,
                            CurrentAmount = item.CurrentAmount,
                            EnableAmount = 0,
                            CostBalance = 0,
                            CostPrice = 0,
                            StockAccount = item.StockAccount,
                            ImpawnAmount = 0,
                        };
                        positions.Add(position);
                    }
                    else
                    {
                        // This adds to the existing amount, so a position of 500 plus a
                        // subscription of 200 gives CurrentAmount 700. A second record with the
                        // same key also adds, because the row created for the first record is
                        // found by the lookup.
                        exist.CurrentAmount += item.CurrentAmount;
                    }
                }
            }
            // 导出保存
            var dialog = new FileExportMultiGridSettingsChoiceDialog
            {
                Grids = new List<object>
                        {
                            positions,
                        },
                Orientation = PageOrientation.Portrait
            };
            // Holdings and realtime balance exports set PrintAfterExport; the other exports leave
            // it unset.
            dialog.PrintAfterExport = true;
            var result = dialog.ShowDialog(GlobalApplicationState.Instance.AppView.MainWindow);
        }

        /// <summary>
        /// 合并限售股交易及限售股申购的持仓
        /// </summary>
        private async Task MergeLimitPositions(Bribebex.PBOXFAST.Infrastructure.SecuUser secu, List<PositionQryResponse> positions)
        {
            // 查询限售股交易的持仓
            var limitShareHolderQuoteResponse = await secu.Api.QueryLimitShareHolderQuote(new LimitShareHolderQuoteQryRequest(secu));
            // This repeats the two merge steps of ExportHolding without filling the list from the
            // position query and without opening a dialog. The caller's list is updated in place.
            if (!limitShareHolderQuoteResponse.HasError && limitShareHolderQuoteResponse.Result.Count > 0)
            {
                foreach (var quote in limitShareHolderQuoteResponse.Result)
                {
                    var matched = positions.FirstOrDefault(e => e.StockCode == quote.StockCode && e.ExchangeType == quote.ExchangeType && e.StockAccount == quote.StockAccount);
                    if (matched != null)
                    {
                        // The quote's enable amount overwrites the matched row's value, as in
                        // ExportHolding.
                        matched.EnableAmount = quote.EnableAmount;
                    }
                }
            }
            // 查询限售股申购的持仓
            var limitInfoResponse = await secu.Api.QueryLimitInfo(new LimitInfoQryRequest(secu));
            if (!limitInfoResponse.HasError && limitInfoResponse.Result.Count > 0)
            {
                foreach (var info in limitInfoResponse.Result)
                {
                    var matched = positions.FirstOrDefault(e => e.StockCode == info.StockCode && e.ExchangeType == info.ExchangeType && e.StockAccount == info.StockAccount);
                    // Unmatched records are appended as new rows. Later records with the same key
                    // then match that row and add to its CurrentAmount.
                    if (matched == null)
                    {
                        matched = new PositionQryResponse()
                        {
                            StockCode = info.StockCode,
                            FundAccount = secu.FundAccount,
                            ExchangeType = info.ExchangeType,
                            StockName = info.StockName,
                            CurrentAmount = info.CurrentAmount,
                            EnableAmount = 0,
                            CostBalance = 0,
                            CostPrice = 0,
                            StockAccount = info.StockAccount,
                            ImpawnAmount = 0,
                        };
                        positions.Add(matched);
                    }
                    else
                    {
                        matched.CurrentAmount += info.CurrentAmount;
                    }
                }
            }
        }

        /// <summary>
        /// 合并限售股申购的持仓（含市值）
        /// </summary>
        private async Task MergeLimitInfoPositions(Bribebex.PBOXFAST.Infrastructure.SecuUser secu, List<PositionQryResponse> positions)
        {
            // 查询限售股申购的持仓
            var limitInfoResponse = await secu.Api.QueryLimitInfo(new LimitInfoQryRequest(secu));
            // Only subscription records are merged here, and MarketValue is carried as well. A new
            // row copies the record's MarketValue, and an existing row adds to it.
            if (!limitInfoResponse.HasError && limitInfoResponse.Result.Count > 0)
            {
                foreach (var info in limitInfoResponse.Result)
                {
                    var matched = positions.FirstOrDefault(e => e.StockCode == info.StockCode && e.ExchangeType == info.ExchangeType && e.StockAccount == info.StockAccount);
                    if (matched == null)
                    {
                        matched = new PositionQryResponse()
                        {
                            StockCode = info.StockCode,
                            FundAccount = secu.FundAccount,
                            ExchangeType = info.ExchangeType,
                            StockName = info.StockName,
                            CurrentAmount = info.CurrentAmount,
                            EnableAmount = 0,
                            CostBalance = 0,
                            CostPrice = 0,
                            StockAccount = info.StockAccount,
                            MarketValue = info.MarketValue,
                            ImpawnAmount = 0,
                        };
                        positions.Add(matched);
                    }
                    else
                    {
                        matched.CurrentAmount += info.CurrentAmount;
                        // For example, a row with CurrentAmount 100 and MarketValue 1000, plus a
                        // record of 50 and 600, becomes 150 and 1600.
                        matched.MarketValue += info.MarketValue;
                    }
                }
            }
        }

        /// <summary>
        /// Exports request.List as given, without any query. A null request throws before the
        /// dialog is built.
        /// </summary>
        public async void ExportTransaction(Bribebex.PBOXFAST.Infrastructure.SecuUser secu, Bribebex.Core.View.HistoricalDealResponse request)
        {
            var dialog = new FileExportMultiGridSettingsChoiceDialog
            {
                Grids = new List<object>
                {
                    request.List,
                },
                Orientation = PageOrientation.Portrait
            };
            var result = dialog.ShowDialog(GlobalApplicationState.Instance.AppView.MainWindow);
        }

        /// <summary>
        /// Passes the request's own user and list to ExportPendingOrders and awaits it, so the
        /// dialog opens once that method's queries finish.
        /// </summary>
        public async void ExportPendingOrder(Bribebex.TradeApi.EntrustsuccessQryResponse request, string client = null)
        {
            await ExportPendingOrders(request.SecUser, request.List);
        }

        /// <summary>
        /// Returns a Task, unlike the other exporters, so a caller can await the queries and the
        /// dialog call.
        /// </summary>
        public async Task ExportPendingOrders(Bribebex.PBOXFAST.Infrastructure.SecuUser secUser, List<Bribebex.TradeApi.EntrustQryResponse> items)
        {
            // 如果是客户端，直接使用参数里面的数据
            // 否则请求预发单数据
            if (secUser.Api == null)
            {
                var dialog = new FileExportMultiGridSettingsChoiceDialog
                {
                    Grids = new List<object>
                    {
                        items,
                    },
                    Orientation = PageOrientation.Portrait
                };
                var result = dialog.ShowDialog(GlobalApplicationState.Instance.AppView.MainWindow);
            }
            else
            {
                // This reply starts empty and is filled first from the pre-sent order queries,
                // then from the caller's items. Its Result list becomes the exported grid.
                var reply = new Reply<EntrustQryResponse>();

                // Only when the API is both agent and super fund is one query issued per asset
                // account. Results from all accounts are concatenated, and accounts whose query
                // errs contribute nothing.
                if (secUser.Api.IsAgent && secUser.Api.IsSuperFund)
                {
                    // 投顾超级资金账户预发单数据
                    Reply<PreSecuprtEntrustQryResponse> replyPre;
                    foreach (var item in secUser.TradeData.AmAssetInfos)
                    {
                        // Each account's query is awaited before the next one starts, so the total
                        // time grows with the number of accounts.
                        var respon = await secUser.Api.QueryPreSupportEntrustPlatform(new PrentrustTimeQryRequest(secUser) { AccountCode = item.AccountCode });
                        if (!respon.HasError)
                        {
                            respon.Result.ForEach(e =>
                            {
                                // ApplyDate maps to EntrustDate and CurrTime maps to EntrustTime.
                                // FundAccount comes from the user, not from the record.
                                reply.Result.Add(new EntrustQryResponse()
                                {
                                    FundAccount = secUser.FundAccount,
                                    EntrustNo = e.EntrustNo,//委托编号
                                    EntrustDate = e.ApplyDate,//委托日期
                                    EntrustTime = e.CurrTime,//委托时间
                                    EntrustStatus = e.EntrustStatus,//委托状态
                                    EntrustProp = e.EntrustProp,//委托属性
                                    EntrustType = e.EntrustType,//委托类型
                                    EntrustPrice = e.EntrustPrice,//委托价格
                                    EntrustAmount = e.EntrustAmount,//委托数量
                                    ExchangeType = e.ExchangeType,//交易市场
                                    EntrustBS = e.EntrustBS,//买卖方向
                                    StockCode = e.StockCode,//证券代码
                                    CancelInfo = e.CancelInfo,//状态说明（客户端显示）
                                    CbpconferID = e.CbpconferID,//全局委托号
                                });
                            });
                        }
                    }
                }
                else
                {
                    // One query covers the whole user, with the same field mapping as the
                    // per-account branch. On error no rows are added, and only the caller's items
                    // remain.
                    var replyPre1 = await secUser.Api.QueryPreSupportEntrustPlatform(new PrentrustTimeQryRequest(secUser));
                    if (!replyPre1.HasError)
                    {
                        replyPre1.Result.ForEach(e =>
                        {
                            reply.Result.Add(new EntrustQryResponse()
                            {
                                FundAccount = secUser.FundAccount,
                                EntrustNo = e.EntrustNo,//委托编号
                                EntrustDate = e.ApplyDate,//委托日期
                                EntrustTime = e.CurrTime,//委托时间
                                EntrustStatus = e.EntrustStatus,//委托状态
                                EntrustProp = e.EntrustProp,//委托属性
                                EntrustType = e.EntrustType,//委托类型
                                EntrustPrice = e.EntrustPrice,//委托价格
                                EntrustAmount = e.EntrustAmount,//委托数量
                                ExchangeType = e.ExchangeType,//交易市场
                                EntrustBS = e.EntrustBS,//买卖方向
                                StockCode = e.StockCode,//证券代码
                                CancelInfo = e.CancelInfo,//状态说明（客户端显示）
                                CbpconferID = e.CbpconferID,//全局委托号
                            });
                        });
                    }
                }

                // Caller items are merged after the queried rows, so when a queried row and an
                // item match, the queried row is the one kept.
                foreach (var item in items)
                {
                    // An item counts as a duplicate when its stock code, entrust date, entrust
                    // time and price all equal those of a row already in the result. Entrust
                    // number is not compared. Added items join reply.Result, so a later item that
                    // equals an earlier one on these four fields is dropped too.
                    var exist = reply.Result.FirstOrDefault(e => e.StockCode == item.StockCode && e.EntrustDate == item.EntrustDate && e.EntrustTime == item.EntrustTime && e.EntrustPrice == item.EntrustPrice);
                    if (null == exist)
                        reply.Result.Add(item);
                }

                var dialog = new FileExportMultiGridSettingsChoiceDialog
                {
                    Grids = new List<object>
                    {
                        reply.Result,
                    },
                    Orientation = PageOrientation.Portrait
                };
                var result = dialog.ShowDialog(GlobalApplicationState.Instance.AppView.MainWindow);
            }
        }

        /// <summary>
        /// Wraps the single order in a new one-element list, so the dialog gets the same list shape
        /// as the multi-order export.
        /// </summary>
        public async void ExportSinglePendingOrder(Bribebex.PBOXFAST.Infrastructure.SecuUser secUser, EntrustQryResponse item)
        {
            var dialog = new FileExportMultiGridSettingsChoiceDialog
            {
                Grids = new List<object>
                    {
                        new List<EntrustQryResponse>(){item},
                    },
                Orientation = PageOrientation.Portrait
            };
            var result = dialog.ShowDialog(GlobalApplicationState.Instance.AppView.MainWindow);
        }

        /// <summary>
        /// Chooses among three capital-flow query paths. GetCapitalFlow has the same branching but
        /// returns the reply instead of showing it.
        /// </summary>
        public async void ExportFund(Bribebex.PBOXFAST.Infrastructure.SecuUser secuUser)
        {
            Reply<CapitalFlowQryResponse> reply;
            // UF20 is checked first, so an FA21 node whose API queries from UF20 takes the single
            // UF20 call.
            if (IsUF20(secuUser))
            {
                reply = await secuUser.Api.QueryCapitalFlowUF20(new CapitalFlowQryRequest(secuUser));
            }
            else
            {
                if (secuUser.NodeType == NodeType.FA21)
                {
                    // For FA21 nodes the reply is built locally from one query per asset account.
                    // Accounts whose query errs are left out.
                    reply = new Reply<CapitalFlowQryResponse>();
                    foreach (var item in secuUser.TradeData.AmAssetInfos)
                    {
                        var rep = await secuUser.Api.QueryCapitalFlow(new CapitalFlowQryRequest(secuUser) { AccountCode = item.AccountCode });
                        if (!rep.HasError)
                        {
                            reply.Result.AddRange(rep.Result);
                        }
                    }
                }
                else
                {
                    // The reply is used as returned, so its Result goes to the dialog even when
                    // HasError is set.
                    reply = await secuUser.Api.QueryCapitalFlow(new CapitalFlowQryRequest(secuUser));
                }
            }

            var dialog = new FileExportMultiGridSettingsChoiceDialog
            {
                Grids = new List<object>
                {
                    reply.Result,
                },
                Orientation = PageOrientation.Portrait
            };
            var result = dialog.ShowDialog(GlobalApplicationState.Instance.AppView.MainWindow);
        }

        /// <summary>
        /// The UF20 choice comes in as an argument rather than being read from the API. Apart from
        /// that, the branching matches ExportFund.
        /// </summary>
        public async Task<Reply<CapitalFlowQryResponse>> GetCapitalFlow(bool isUF20, Bribebex.PBOXFAST.Infrastructure.SecuUser secuUser)
        {
            Reply<CapitalFlowQryResponse> reply;
            if (isUF20)
            {
                reply = await secuUser.Api.QueryCapitalFlowUF20(new CapitalFlowQryRequest(secuUser));
            }
            else
            {
                if (secuUser.NodeType == NodeType.FA21)
                {
                    reply = new Reply<CapitalFlowQryResponse>();
                    foreach (var item in secuUser.TradeData.AmAssetInfos)
                    {
                        var rep = await secuUser.Api.QueryCapitalFlow(new CapitalFlowQryRequest(secuUser) { AccountCode = item.AccountCode });
                        if (!rep.HasError)
                        {
                            reply.Result.AddRange(rep.Result);
                        }
                    }
                }
                else
                {
                    reply = await secuUser.Api.QueryCapitalFlow(new CapitalFlowQryRequest(secuUser));
                }
            }

            return reply;
        }

        #region private
        /// <summary>
        /// True when the user's API is set to query from UF20. It reads secuUser.Api, so a user
        /// without an API throws here.
        /// </summary>
        private static bool IsUF20(Bribebex.PBOXFAST.Infrastructure.SecuUser secuUser)
        {
            return secuUser.Api.QueryMethod == QueryMethod.FromUF20;
        }

        /// <summary>
        /// Passes the reply through unchanged, including any error.
        /// </summary>
        public async Task<Reply<PurchaseQuotaQryResponse>> GetPurchaseQuota_API(Bribebex.PBOXFAST.Infrastructure.SecuUser secUser)
        {
            var rep = await secUser.Api.QueryPurchaseQuota(new PurchaseQuotaQryRequest(secUser));
            return rep;
        }

        /// <summary>
        /// HK capital is queried through the company that CompanyService resolves for this user,
        /// not through secuUser.Api.
        /// </summary>
        public async Task<Reply<CapitalQryResponse>> GetPocketFund(Bribebex.PBOXFAST.Infrastructure.SecuUser secuUser)
        {
            var request = new CapitalQryRequest(secuUser);
            var rep = await CompanyService.Instance.GetCompany(secuUser).QueryHKCapital();
            return rep;
        }

        /// <summary>
        /// For FA21 nodes, all per-account holder queries are started before any is awaited, then
        /// awaited together. Other nodes make a single query.
        /// </summary>
        public async Task<Reply<HolderQryResponse>> GetStockHolder(Bribebex.PBOXFAST.Infrastructure.SecuUser secuUser)
        {
            var reply = new Reply<HolderQryResponse>();

            if (secuUser.NodeType == NodeType.FA21)
            {
                var tasks = new Task<Reply<HolderQryResponse>>[secuUser.TradeData.AmAssetInfos.Count];
                int index = 0;
                foreach (var item in secuUser.TradeData.AmAssetInfos)
                {
                    Task<Reply<HolderQryResponse>> task = null;
                    // The API flag QueryStockHolderQutoes selects the quotes query over the plain
                    // holder query for every account.
                    if (secuUser.Api.QueryStockHolderQutoes)
                        task = secuUser.Api.QueryStockHolderQuotes(new HolderQryRequest(secuUser) { AccountCode = item.AccountCode });
                    else
                        task = secuUser.Api.QueryStockHolder(new HolderQryRequest(secuUser) { AccountCode = item.AccountCode });
                    // The array length is taken from AmAssetInfos.Count before the loop. The
                    // collection must keep that count while tasks are created, or the index runs
                    // past the end or leaves null slots.
                    tasks[index++] = task;
                }
                // If any query throws, WhenAll rethrows here and no partial result is returned.
                await Task.WhenAll(tasks);
                foreach (var item in tasks)
                {
                    // Replies that are null, that carry errors, or that are empty are skipped. The
                    // rest are appended in account order.
                    if (item.Result != null && !item.Result.HasError && item.Result.Result.Count > 0)
                    {
                        reply.Result.AddRange(item.Result.Result);
                    }
                }
            }
            else
            {
                Reply<HolderQryResponse> rep = null;
                if (secuUser.Api.QueryStockHolderQutoes == true)
                    rep = await secuUser.Api.QueryStockHolderQuotes(new HolderQryRequest(secuUser));
                else
                    rep = await secuUser.Api.QueryStockHolder(new HolderQryRequest(secuUser));
                // An errored reply adds nothing, so the returned reply's Result stays empty.
                if (!rep.HasError)
                {
                    reply.Result.AddRange(rep.Result);
                }
            }

            return reply;
        }

        // 导出实时盈亏
        public void ExportRealtimeBalance(Bribebex.PBOXFAST.Infrastructure.SecuUser secu, IList<PositionQryResponse> positions)
        {
            // Exports the caller's positions as given, with no query and no merge.
            var dialog = new FileExportMultiGridSettingsChoiceDialog
            {
                Grids = new List<object>
                {
                    positions,
                },
                Orientation = PageOrientation.Portrait
            };
            dialog.PrintAfterExport = true;
            var result = dialog.ShowDialog(GlobalApplicationState.Instance.AppView.MainWindow);
        }

        // 导出套保头寸
        public void ExportHedgingPosition(Bribebex.PBOXFAST.Infrastructure.SecuUser secu, IList<PositionQryResponse> positions)
        {
        }
        #endregion

        #region 显示
        public void ShowHoldingExportSettings(SecuUser secu)
        {
            // Passes a new empty list, which is filled with the queried holdings before the
            // restricted holdings are merged.
            ExportHolding(secu, new List<PositionQryResponse>());
        }

        /// <summary>
        /// If the caller's list already holds rows, the position query adds nothing, and only the
        /// restricted-share merges change the list.
        /// </summary>
        public void ShowHoldingExportSettings(SecuUser secu, List<PositionQryResponse> positions)
        {
            ExportHolding(secu, positions);
        }

        // 导出实时盈亏
        public void ShowRealtimeBalanceExportSetting(SecuUser secu, IList<PositionQryResponse> positions)
        {
            ExportRealtimeBalance(secu, positions);
        }

        // 导出套保头寸
        public void ShowHedgingPositionExportSetting(SecuUser secu, IList<PositionQryResponse> positions)
        {
            ExportHedgingPosition(secu, positions);
        }

        public void ShowTransactionExportSetting(SecuUser secu, Bribebex.Core.View.HistoricalDealResponse request)
        {
            ExportTransaction(secu, request);
        }

        public void ShowPendingOrderExportSettings(Bribebex.TradeApi.EntrustsuccessQryResponse request)
        {
            // The single-argument call leaves client at its default of null and exports the
            // request's own list.
            ExportPendingOrder(request);
        }

        public void ShowPendingOrderExportSettings(Bribebex.TradeApi.EntrustsuccessQryResponse request, List<Bribebex.TradeApi.EntrustQryResponse> items)
        {
            // Uses request.SecUser with the separate items list instead of request.List. The
            // returned Task is not awaited, so this method returns before the queries finish.
            ExportPendingOrders(request.SecUser, items);
        }

        public void ShowSinglePendingOrderExportSettings(Bribebex.PBOXFAST.Infrastructure.SecuUser request, EntrustQryResponse item)
        {
            ExportSinglePendingOrder(request, item);
        }

        public void ShowFundExportSetting(Bribebex.PBOXFAST.Infrastructure.SecuUser secu)
        {
            // Returns at the first await inside ExportFund. The capital-flow query and the dialog
            // continue asynchronously.
            ExportFund(secu);
        }
        #endregion
    }
}
