/*
 * Sends ETF subscription and redemption orders for one row of ETFTrendViewModels, and queries ETF
 * codes and ETF components through the trading API. Each order method first marks the row's
 * entrust as successful. It then builds a request from currentETFCodeInfo, the row's calculated
 * amount and ETFPrice, and awaits the API. On success it records which row the returned entrust
 * number belongs to; on failure it clears the flag, logs the error, restores button captions and
 * calls NotExistedData. Both order methods are async void, so their callers go on without waiting
 * for the reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using DevExpress.Xpf.Core;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        private async void ETFSwap(int tradeNo, string tradeType)
        {
            // The flag is set to true before the request is sent, and only the error branch sets
            // it back to false.
            ETFTrendViewModels[tradeNo].ETFProcessInfo.RedemptionEntrustIsSuccess = true;
            var request = new ETFApplyRequest(SecuUser)
            {
                ExchangeType = currentETFCodeInfo.ExchangeType,
                StockCode = currentETFCodeInfo.StockCode,
                EntrustAmount = ETFTrendViewModels[tradeNo].ETFTradeInfo.ETFCalculateEntrustAmount,
                EntrustPrice = ETFPrice,
                EntrustBs = '1',
                EntrustProp = "0"
            };
            // TradeMenuId is passed on as the entrust source.
            request.PtEntrustSrc = TradeMenuId;
            var response = await SecuUser.SecuApiService.ETFApply(request);
            if (!response.HasError)
            {
                // This map lets a later entrust number be traced back to its row index. If a
                // number is already present, its first row index is kept and this one is not
                // added.
                if (!ETFTradeNoDict.ContainsKey(response.Response.EntrustNo))
                    ETFTradeNoDict.TryAdd(response.Response.EntrustNo, tradeNo);
                // Only the plain subscription type shows a dialog. The combined type and the loop
                // type finish silently on success.
                if (tradeType == "申购")
                {
                    Bribebex.WPF.Core.MessageBox.Info(string.Format("{0} {1}委托成功！", currentETFCodeInfo.StockCode, "申购"), "提示");
                }
            }
            else
            {
                ETFTrendViewModels[tradeNo].ETFProcessInfo.RedemptionEntrustIsSuccess = false;
                TipContent = "委托失败";
                logBuilder.AppendLine(string.Format("合约代码：{0} 委托数量：{1} 委托失败：{2}", request.StockCode, request.EntrustAmount, response.ErrorInfo));

                // When the combined button or the loop button still shows the confirm caption,
                // this puts back its idle caption. Other trade types, or other captions, leave the
                // buttons unchanged.
                if (tradeType == "申购加篮子" && BuyBasketAndPurchaseButtonContent == "确定")
                {
                    BuyBasketAndPurchaseButtonContent = "申购并买篮子";
                }
                else if (tradeType == "循环申购" && AutoPurchaseButtonContent == "确定")
                {
                    AutoPurchaseButtonContent = "循环申购";
                }
                // Runs last, after the flag, tip text, log and captions have been updated for this
                // row.
                NotExistedData(tradeNo);
            };
        }
        private async void ETFSwapRedemption(int tradeNo, string tradeType)
        {
            ETFTrendViewModels[tradeNo].ETFProcessInfo.RedemptionEntrustIsSuccess = true;
            // Mirrors ETFSwap but sends a redemption with EntrustBs '2' instead of '1', and goes
            // through ETFRedeem.
            var request = new ETFRedeemRequest(SecuUser)
            {
                ExchangeType = currentETFCodeInfo.ExchangeType,
                StockCode = currentETFCodeInfo.StockCode,
                EntrustAmount = ETFTrendViewModels[tradeNo].ETFTradeInfo.ETFCalculateEntrustAmount,
                EntrustPrice = ETFPrice,
                EntrustBs = '2',
                EntrustProp = "0"
            };
            request.PtEntrustSrc = TradeMenuId;
            var response = await SecuUser.SecuApiService.ETFRedeem(request);
            if (!response.HasError)
            {
                if (!ETFTradeNoDict.ContainsKey(response.Response.EntrustNo))
                    ETFTradeNoDict.TryAdd(response.Response.EntrustNo, tradeNo);
                // Only the plain redemption type shows a dialog. The combined and loop types
                // finish silently on success.
                if (tradeType == "赎回")
                {
                    Bribebex.WPF.Core.MessageBox.Info(string.Format("{0} {1}委托成功！", currentETFCodeInfo.StockCode, "赎回"), "提示");
                }
            }
            else
            {
                ETFTrendViewModels[tradeNo].ETFProcessInfo.RedemptionEntrustIsSuccess = false;
                TipContent = "委托失败";
                logBuilder.AppendLine(string.Format("合约代码：{0} 委托数量：{1} 委托失败：{2}", request.StockCode, request.EntrustAmount, response.ErrorInfo));

                // Restores the combined or loop redemption button caption only if it still reads
                // the confirm caption.
                if (tradeType == "申购并赎回" && BuyETFAndRedeemButtonContent == "确定")
                {
                    BuyETFAndRedeemButtonContent = "申购并赎回";
                }
                else if (tradeType == "循环赎回" && AutoRedeemButtonContent == "确定")
                {
                    AutoRedeemButtonContent = "循环赎回";
                }
                NotExistedData(tradeNo);
            };
        }
        private async Task<Reply<ETFCodeQryResponse>> QueryETFCode()
        {
            // The request carries only the user, with no code filter set.
            var request = new ETFCodeQryRequest(SecuUser);
            // The reply is returned as is, with any error left in it for the caller to check.
            var response = await SecuUser.Api.QueryETFCode(request);
            return response;
        }

        private async Task<Reply<ETFComponentQryResponse>> QueryETFComponent(string stockCode, string exchangeType)
        {
            var request = new ETFComponentQryRequest(SecuUser) { StockCode = stockCode, ExchangeType = exchangeType };
            // Uses SecuUser.Api, as QueryETFCode does, rather than the SecuApiService that the
            // order methods use.
            var response = await SecuUser.Api.QueryETFComponent(request);
            return response;
        }

    }
}
