/*
 * Each nested class runs one asynchronous trade-API call for the owner's SecuUser: an entrust
 * query, a historical deal query, a located entrust query, a position query or order placement. It
 * then copies the reply into a list or response object supplied through its fields, and signals
 * its AutoResetEvent. The fields owner, are and the output list or response must be assigned
 * before the async method runs, because each method dereferences them without checks. A thread
 * blocked on the event can read the output once it is signalled, since Set always comes after the
 * copying.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SELLAFEN;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.ArbitrageTool.Models
{
    public partial class DataApi : IDataApi
    {
        private sealed partial class EntrustQueryClosure
        {
            /// <summary>
            /// Builds an unfiltered entrust request, awaits the reply and appends one
            /// StockEntrustQueryResponse per returned row to list. Each row is stamped with the
            /// owner's FundAccount, and its buy/sell code and status are converted through the
            /// owner's translation helpers.
            /// </summary>
            internal async Task QueryAsync()
            {
                var request = new EntrustQryRequest(owner.SecuUser);
                var reply = await owner.SecuUser.Api.QueryEntrust(request);

                // On an error reply nothing is appended and list keeps whatever it already held,
                // but the event below is still set so a waiting thread is released.
                if (!reply.HasError)
                {
                    foreach (var iter in reply.Result)
                    {
                        list.Add(new StockEntrustQueryResponse()
                        {
                            AccountID = owner.SecuUser.FundAccount,
                            BatchNo = iter.BatchNo,
                            EntrustNo = iter.EntrustNo,
                            CostPrice = iter.CostPrice,
                            StockCode = iter.StockCode,
                            StockName = iter.StockName,
                            EntrustBS = owner.UfxEntrustBSTranslate(iter.EntrustBS),
                            EntrustPrice = iter.EntrustPrice,
                            EntrustAmount = iter.EntrustAmount,
                            BusinessAmount = iter.BusinessAmount,
                            BusinessPrice = iter.BusinessPrice,
                            BusinessBalance = iter.BusinessBalance,
                            ReportTime = iter.ReportTime,
                            EntrustStatus = owner.GetEntrustState(iter.EntrustStatus),
                            EntrustTime = iter.EntrustTime,
                            EntrustDate = iter.EntrustDate,
                            CancelInfo = iter.CancelInfo
                        });
                    }
                }

                // Signalled only after the loop, so a waiter never sees a half-filled list.
                are.Set();
            }
        }

        /// <summary>
        /// Carries a start/end date range and an output list for the historical deal query; the
        /// same fill-then-signal pattern applies.
        /// </summary>
        private sealed class HisDealQueryClosure
        {
            public DataApi owner;
            public int start;
            public int end;
            public List<StockHistEntrustQueryResponse> list;
            public AutoResetEvent are;

            internal async Task QueryAsync()
            {
                var request = new HisDealQryRequest(owner.SecuUser);
                // start and end are passed through unchanged as integers, with no range or
                // ordering check here.
                request.StartDate = start;
                request.EndDate = end;
                var reply = await owner.SecuUser.Api.QueryHisDeal(request);

                if (!reply.HasError)
                {
                    foreach (var iter in reply.Result)
                    {
                        // Historical rows fill EntrustTime from the deal's BusinessTime and add
                        // InitDate, while omitting entrust number, batch number, status and
                        // account.
                        list.Add(new StockHistEntrustQueryResponse()
                        {
                            InitDate = iter.InitDate,
                            EntrustBS = owner.UfxEntrustBSTranslate(iter.EntrustBS),
                            StockCode = iter.StockCode,
                            StockName = iter.StockName,
                            BusinessPrice = iter.BusinessPrice,
                            BusinessAmount = iter.BusinessAmount,
                            BusinessBalance = iter.BusinessBalance,
                            EntrustTime = iter.BusinessTime
                        });
                    }
                }

                are.Set();
            }
        }

        /// <summary>
        /// Queries entrusts positioned by either an entrust number or a batch number instead of
        /// returning the full list.
        /// </summary>
        private sealed class LocateEntrustQueryClosure
        {
            public DataApi owner;
            public string entrustNo;
            public int? batchNo;
            public List<StockEntrustQueryResponse> list;
            public AutoResetEvent are;

            internal async Task QueryAsync()
            {
                var request = new EntrustQryRequest(owner.SecuUser);

                // A null entrustNo leaves LocateEntrustNo at whatever the request constructor set.
                if (entrustNo != null)
                    request.LocateEntrustNo = entrustNo;

                // The batch branch runs after the entrust branch and overwrites it: with entrustNo
                // "123" and batchNo 45, LocateEntrustNo ends up "45" and ActionIn becomes 2.
                if (batchNo.HasValue)
                {
                    // Interpolating a nullable int that has a value yields its plain digits, so
                    // batch 45 becomes "45".
                    request.LocateEntrustNo = $"{batchNo}";
                    request.ActionIn = 2;
                }

                var reply = await owner.SecuUser.Api.QueryEntrust(request);

                if (!reply.HasError)
                {
                    foreach (var iter in reply.Result)
                    {
                        list.Add(new StockEntrustQueryResponse()
                        {
                            BatchNo = iter.BatchNo,
                            EntrustNo = iter.EntrustNo,
                            StockCode = iter.StockCode,
                            StockName = iter.StockName,
                            EntrustBS = owner.UfxEntrustBSTranslate(iter.EntrustBS),
                            EntrustPrice = iter.EntrustPrice,
                            EntrustAmount = iter.EntrustAmount,
                            BusinessAmount = iter.BusinessAmount,
                            BusinessPrice = iter.BusinessPrice,
                            BusinessBalance = iter.BusinessBalance,
                            ReportTime = iter.ReportTime,
                            AccountID = owner.SecuUser.FundAccount,
                            EntrustStatus = owner.GetEntrustState(iter.EntrustStatus),
                            EntrustTime = iter.EntrustTime,
                            EntrustDate = iter.EntrustDate,
                            CancelInfo = iter.CancelInfo,
                            CostPrice = iter.CostPrice
                        });
                    }
                }

                are.Set();
            }
        }

        /// <summary>
        /// Loads current holdings into list, one StockHoldInfoQueryResponse per position row, with
        /// fields copied one to one and no translation.
        /// </summary>
        private sealed class PositionQueryClosure
        {
            public DataApi owner;
            public List<StockHoldInfoQueryResponse> list;
            public AutoResetEvent are;

            internal async Task QueryAsync()
            {
                var request = new PositionQryRequest(owner.SecuUser);

                var reply = await owner.SecuUser.Api.QueryPosition(request);


                // As with the other queries, an error reply adds nothing but still falls through
                // to Set.
                if (!reply.HasError)
                {
                    foreach (var iter in reply.Result)
                    {
                        list.Add(new StockHoldInfoQueryResponse()
                        {
                            StockCode = iter.StockCode,
                            StockName = iter.StockName,
                            HoldAmount = iter.HoldAmount,
                            CurrentAmount = iter.CurrentAmount,
                            EnableAmount = iter.EnableAmount,
                            FrozenAmount = iter.FrozenAmount,
                            CostPrice = iter.CostPrice,
                            AvBuyPrice = iter.AvBuyPrice,
                            CostBalance = iter.CostBalance,
                            DelistFlag = iter.DelistFlag,
                            DelistDate = iter.DelistDate,
                            IncomeBalance = iter.IncomeBalance,
                            MarketValue = iter.MarketValue,
                        });
                    }
                }

                are.Set();
            }
        }

        /// <summary>
        /// Places a single order and writes the outcome into the caller's response object in place,
        /// so response must be non-null before EntrustAsync runs.
        /// </summary>
        private sealed class EntrustClosure
        {
            public DataApi owner;
            public StockEntrustRequest entrust;
            public StockEntrustResponse response;
            public AutoResetEvent are;

            internal async Task EntrustAsync()
            {
                // Buy/sell is mapped with StructToEntrustBSTranslate, the market code is converted
                // to an exchange type, and PtEntrustSrc is fixed at 1 for every order.
                var request = new EntrustRequest(owner.SecuUser)
                {
                    StockCode = entrust.StockCode,
                    StockName = entrust.StockName,
                    EntrustBs = owner.StructToEntrustBSTranslate(entrust.EntrustBS),
                    EntrustPrice = entrust.EntrustPrice,
                    EntrustAmount = entrust.EntrustAmount,
                    BatchNo = entrust.BatchNo,
                    ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(entrust.ExchangeType),
                    EntrustProp = entrust.EntrustProp,
                    PtEntrustSrc = 1
                };

                var reply = await owner.SecuUser.Api.Entrust(request);
                // On failure only HasError and ErrorInfo are written; the other response fields
                // keep their prior values.
                if (reply.HasError)
                {
                    response.HasError = true;
                    response.ErrorInfo = reply.ErrorInfo;
                }
                else
                {
                    response.EntrustTime = reply.Response.EntrustTime;
                    response.EntrustNo = reply.Response.EntrustNo;
                    // The date comes from the local clock formatted as yyyyMMdd and parsed to an
                    // eight-digit integer, not from the reply.
                    response.EntrustDate = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
                    // BatchNo, StockCode and EntrustBS are echoed from the request, so they
                    // reflect what was sent rather than anything the server returned.
                    response.BatchNo = entrust.BatchNo;
                    response.StockCode = entrust.StockCode;
                    response.EntrustBS = entrust.EntrustBS;
                }

                // Set after the response is fully written on both paths, so a waiter can read
                // HasError first and then the other fields.
                are.Set();
            }
        }
    }
}
