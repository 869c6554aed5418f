using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SELLAFEN;
using TORREBEX.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using ETFApplyRequest = SELLAFEN.ETFApplyRequest;
using ETFRedeemRequest = SELLAFEN.ETFRedeemRequest;
using ETFRedeemResponse = SELLAFEN.ETFRedeemResponse;

namespace Bribebex.PBOXFAST.ArbitrageTool.Models
{
    public partial class DataApi : IDataApi
    {
        public ETFApplyResonse ETFApply(ETFApplyRequest apply)
        {
            ETFApplyResonse response = new ETFApplyResonse();

            // The caller blocks on this event until the background task has finished. This turns
            // the awaitable ETF call into a synchronous method, so the response is only read after
            // the task has written to it.
            AutoResetEvent are = new AutoResetEvent(false);

            Task.Run(async () =>
            {
                var request = new FutuETFApplyRequest(FutuUser)
                {
                    ApplyCode = apply.ApplyCode,
                    ApplyAmount = apply.ApplyAmount,
                    ContractType = apply.ContractType,
                    Domain = apply.Domain,
                    Cash = apply.Cash,
                };

                var reply = await FutuUser.Api.ETFApply(request);
                if (!reply.HasError)
                {
                    // Only the first result item's IOPV is copied, and the loop stops there. If
                    // the reply has an error or no items, the caller gets a response with default
                    // values.
                    foreach (FutuETFApplyResponse p in reply.Result)
                    {
                        response.IOPV = p.IOPV;
                        break;
                    }
                }

                are.Set();
            });

            are.WaitOne();

            return response;
        }

        public ETFRedeemResponse ETFRedeem(ETFRedeemRequest redeem)
        {
            ETFRedeemResponse response = new ETFRedeemResponse();

            AutoResetEvent are = new AutoResetEvent(false);

            Task.Run(async () =>
            {
                var request = new FutuETFRedeemRequest(FutuUser)
                {
                    RedeemCode = redeem.ApplyCode,
                    RedeemAmount = redeem.ApplyAmount,
                    ContractType = redeem.ContractType,
                    Domain = redeem.Domain,
                    Cash = redeem.Cash,
                };

                var reply = await FutuUser.Api.ETFRedeem(request);
                if (!reply.HasError)
                {
                    // As with apply, only the first redeem result supplies IOPV. An error or an
                    // empty result leaves the defaults in place.
                    foreach (FutuETFRedeemResponse p in reply.Result)
                    {
                        response.IOPV = p.IOPV;
                        break;
                    }
                }

                are.Set();
            });

            are.WaitOne();

            return response;
        }

        public StockQryBalanceResponse QueryStockBalance(string account)
        {
            StockQryBalanceResponse response = new StockQryBalanceResponse();

            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                var req = new QryBalanceRequest(SecuUser)
                {
                    FundAccount = SecuUser.FundAccount,
                    Password = SecuUser.Password
                };
                var reply = await SecuUser.Api.QueryBalance(req);
                if (!reply.HasError)
                {
                    // Every returned record writes to the same response fields, so when there are
                    // several records the last one's values are what the caller sees.
                    foreach (var purchase in reply.Result)
                    {
                        response.TotalBalance = purchase.TotalAsset;
                        response.HoldBanlance = purchase.HoldBanlance;
                        response.TotalBalance = purchase.TotalBalance;
                    }
                }

                are.Set();
            });

            are.WaitOne();
            return response;
        }

        public List<StockEntrustQueryResponse> QueryStockDeal(string entrustNo)
        {
            AutoResetEvent are = new AutoResetEvent(false);
            List<StockEntrustQueryResponse> list = new List<StockEntrustQueryResponse>();
            Task.Run(async () =>
            {
                // The deal query is narrowed to this single entrust number.
                var req = new QueryByEntrustNoRequest(SecuUser)
                {
                    EntrustNos = new string[] { entrustNo },
                };
                var reply = await SecuUser.Api.QueryDealList(req);
                // On error the caller gets an empty list rather than an exception.
                if (!reply.HasError)
                {
                    foreach (var p in reply.Result)
                    {
                        list.Add(new StockEntrustQueryResponse()
                        {
                            AccountID = SecuUser.FundAccount,
                            DealNo = p.DealNo,
                            EntrustNo = p.EntrustNo,
                            StockName = p.StockName,
                            StockCode = p.StockCode,
                            DealBs = ResponseConvert.QryDealConvert(p.DealBs),
                            BusinessPrice = p.DealPrice,
                            BusinessAmount = p.DealVol,
                            BusinessBalance = p.DealBalance,
                            BusinessTime = p.DealTime
                        });
                    }
                }

                are.Set();
            });

            are.WaitOne();
            return list;
        }

        /// <summary>
        /// Fire-and-forget order placement. The returned request id is the only link to the
        /// outcome, which arrives later through SecuEntrustReturn (matched by RequestId) or
        /// SecuErrorResponse.
        /// </summary>
        public int StockEntrustAsync(StockEntrustRequest entrust)
        {
            var request = new EntrustRequest(SecuUser)
            {
                ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(entrust.ExchangeType),
                StockCode = entrust.StockCode,
                StockName = entrust.StockName,
                EntrustAmount = entrust.EntrustAmount,
                EntrustPrice = entrust.EntrustPrice,
                EntrustBs = ToTradeEntrustBs(entrust.EntrustBS),
                BatchNo = entrust.BatchNo,
                PtEntrustSrc = 1,
            };


            int requestId = RequestId.New();
            SecuUser.Api.EntrustAsync(request, requestId);
            return requestId;
        }

        public int StockWithdrawAsync(string entrustNo)
        {
            var request = new WithdrawRequest(SecuUser)
            {
                EntrustNo = entrustNo.ToString()
            };

            EntrustQryResponse kv;
            // The exchange type is filled in only when the entrust is already in the cached
            // entrust dictionary. Otherwise the withdraw request is sent with whatever exchange
            // type it was built with.
            if (SecuUser.TradeData.EntrustDictionary.TryGetValue(entrustNo, out kv))
            {
                request.ExchangeType = kv.ExchangeType;
            }

            // As with orders, the caller pairs this id with a later SecuErrorResponse to detect a
            // cancel that failed.
            int requestId = RequestId.New();
            SecuUser.SecuApiService.WithdrawAsync(request, requestId);
            return requestId;
        }

        /// <summary>
        /// 当秒回委托处理完后触发
        /// </summary>
        public event SecuEntrustReturnEventHandler SecuEntrustReturn;

        /// <summary>
        /// 错误信息
        /// </summary>
        public event SecuErrorEventHandler SecuErrorResponse;

        /// <summary>
        /// Converts a trade-layer entrust update into the query response shape and raises
        /// SecuEntrustReturn with it.
        /// </summary>
        public void UpdateSecuEntrust(EntrustQryResponse entrust)
        {
            // Updates that arrive with no logged-in user or no entrust are dropped silently.
            if (SecuUser == null || entrust == null)
            {
                return;
            }
            StockEntrustQueryResponse info = new StockEntrustQueryResponse()
            {
                AccountID = SecuUser.FundAccount,
                BatchNo = entrust.BatchNo,
                EntrustNo = entrust.EntrustNo,
                StockCode = entrust.StockCode,
                StockName = entrust.StockName,
                EntrustBS = ToQueryEntrustBs(entrust.EntrustBS),
                EntrustPrice = entrust.EntrustPrice,
                EntrustAmount = entrust.EntrustAmount,
                BusinessAmount = entrust.BusinessAmount,
                BusinessPrice = entrust.BusinessPrice,
                BusinessBalance = entrust.BusinessBalance,
                ReportTime = entrust.ReportTime,
                ErrorFlag = entrust.WithdrawErrorFlag ? SELLAFEN.ErrorFlagEnum.Yes : SELLAFEN.ErrorFlagEnum.No,
                EntrustStatus = ToEntrustStatus(entrust.EntrustStatus),
                EntrustTime = entrust.EntrustTime,
                EntrustDate = entrust.EntrustDate,
                CancelInfo = entrust.CancelInfo,
                CostPrice = entrust.CostPrice,
                WithdrawAmount = entrust.WithdrawAmount,
                RequestId = entrust.RequestId
            };

            // An exception thrown by a listener is logged and swallowed, so a failing subscriber
            // never propagates back into the code that delivered the update.
            try
            {
                //驱动计算器成交信息，和成交数量
                SecuEntrustReturn?.Invoke(info);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }
        }

        /// <summary>
        /// Turns a raw trade error into a StockErrorResponse that carries the request type, so
        /// listeners can tell a failed order from a failed cancel.
        /// </summary>
        public void OnSecuErrorResponse(int errorNo, string errorInfo, int functionNo, int requestId)
        {
            // With no subscribers the error is discarded.
            if (SecuErrorResponse != null)
            {
                StockErrorResponse e = new StockErrorResponse()
                {
                    RequestId = requestId,
                    ErrorNo = errorNo,
                    ErrorInfo = errorInfo,
                    RequestType = StockRequestType.StockEntrust
                };

                // These two function numbers mark cancel and batch-cancel errors. Any other
                // function number is reported as an order (StockEntrust) error by default.
                if (functionNo == 362200)
                {
                    e.RequestType = StockRequestType.StockWithdrawEntrust;
                }
                else if (functionNo == 362201)
                {
                    e.RequestType = StockRequestType.StockBatchWithdrawEntrust;
                }

                SecuErrorResponse(e);
            }
        }
    }
}
