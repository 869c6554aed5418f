/*
 * Places and withdraws stock orders through SecuUser and turns order updates and error callbacks
 * into the events raised by DataApi. Each outgoing call builds a request, takes a fresh id from
 * RequestId.New, starts the async call and returns that id at once. Callers can then match later
 * updates or errors by that id. UpdateSecuEntrust converts an order record and raises
 * SecuEntrustReturn, and OnSecuErrorResponse raises SecuErrorResponse with a request type chosen
 * from the function number.
 */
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




        public int StockEntrustAsync(StockEntrustRequest entrust)
        {
            // The market code and buy/sell value are translated into the trade layer's own codes,
            // and PtEntrustSrc is fixed at 1 for every order.
            var request = new EntrustRequest(SecuUser)
            {
                ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(entrust.ExchangeType),
                StockCode = entrust.StockCode,
                StockName = entrust.StockName,
                EntrustAmount = entrust.EntrustAmount,
                EntrustPrice = entrust.EntrustPrice,
                EntrustBs = StructToEntrustBSTranslate(entrust.EntrustBS),
                BatchNo = entrust.BatchNo,
                PtEntrustSrc = 1,
            };


            // The id is returned before any reply arrives, so the result must be read from the
            // events.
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

            // The exchange type comes from the cached order record with the same order number; if
            // none is cached, the request keeps its default exchange type.
            EntrustQryResponse kv;
            if (SecuUser.TradeData.EntrustDictionary.TryGetValue(entrustNo, out kv))
            {
                request.ExchangeType = kv.ExchangeType;
            }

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

        public void UpdateSecuEntrust(EntrustQryResponse entrust)
        {
            // With no user or no record, nothing is raised and the update is dropped.
            if (SecuUser == null || entrust == null)
            {
                return;
            }
            // The buy/sell value is translated back, the boolean withdraw error flag becomes Yes
            // or No, and RequestId is passed through so a subscriber can match the order.
            StockEntrustQueryResponse info = new StockEntrustQueryResponse()
            {
                AccountID = SecuUser.FundAccount,
                BatchNo = entrust.BatchNo,
                EntrustNo = entrust.EntrustNo,
                StockCode = entrust.StockCode,
                StockName = entrust.StockName,
                EntrustBS = UfxEntrustBSTranslate(entrust.EntrustBS),
                EntrustPrice = entrust.EntrustPrice,
                EntrustAmount = entrust.EntrustAmount,
                BusinessAmount = entrust.BusinessAmount,
                BusinessPrice = entrust.BusinessPrice,
                BusinessBalance = entrust.BusinessBalance,
                ReportTime = entrust.ReportTime,
                ErrorFlag = entrust.WithdrawErrorFlag ? SELLAFEN.ErrorFlagEnum.Yes : SELLAFEN.ErrorFlagEnum.No,
                EntrustStatus = GetEntrustState(entrust.EntrustStatus),
                EntrustTime = entrust.EntrustTime,
                EntrustDate = entrust.EntrustDate,
                CancelInfo = entrust.CancelInfo,
                CostPrice = entrust.CostPrice,
                WithdrawAmount = entrust.WithdrawAmount,
                RequestId = entrust.RequestId
            };

            // A handler's exception is logged and swallowed here, so it does not reach the code
            // that delivered the update.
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

        public void OnSecuErrorResponse(int errorNo, string errorInfo, int functionNo, int requestId)
        {
            // With no subscriber, the error is discarded.
            if (SecuErrorResponse != null)
            {
                // StockEntrust is the default; for example, function number 362201 becomes
                // StockBatchWithdrawEntrust, and any number other than the two checked stays
                // StockEntrust.
                StockErrorResponse e = new StockErrorResponse()
                {
                    RequestId = requestId,
                    ErrorNo = errorNo,
                    ErrorInfo = errorInfo,
                    RequestType = StockRequestType.StockEntrust
                };

                if (functionNo == 362200)
                {
                    e.RequestType = StockRequestType.StockWithdrawEntrust;
                }
                else if (functionNo == 362201)
                {
                    e.RequestType = StockRequestType.StockBatchWithdrawEntrust;
                }

                // There is no try/catch here, so, unlike in UpdateSecuEntrust, a handler's
                // exception reaches the caller.
                SecuErrorResponse(e);
            }
        }
    }
}
