/*
 * Wraps three trade API calls for the multi-strategy view model, each tied to the current
 * SecuUser. The enable-buy query is built from order parameters and routed through that user's
 * company service. The two multi-strategy calls pass caller-built requests straight to the user's
 * API, and every helper returns the reply as received.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System.Windows;
using System.Windows.Threading;
using TORREBEX.Plus;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;
using DevExpress.Xpf.Grid;
using System.Security.Cryptography;
using TORREBEX.WPF.Core;
using TORREBEX.Log;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class MultiStrategyTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// Price, property and buy/sell flag go into the request as passed, with no checks here.
        /// </summary>
        private async Task<Reply<EnableBuyQryResponse>> GetEnableBuyQuery(string stockCode, string exchangeType, double price, string entrustProp, char entrustBs)
        {
            var request = new EnableBuyQryRequest(this.SecuUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = price,
                EntrustProp = entrustProp,
                EntrustBs = entrustBs
            };
            // The company is resolved from SecuUser on every call, so a changed user applies to
            // the next query.
            return await CompanyService.Instance.GetCompany(this.SecuUser).GetEnableBuyQuery(request);
        }
        private async Task<Reply<MultiStrategyDataSetResponse>> MultiStrategyDataSet(MultiStrategyDataSetRequest request)
        {
            return await this.SecuUser.Api.MultiStrategyDataSet(request);
        }
        private async Task<Reply<MultiStrategyDataQryResponse>> MultiStrategyDataQry(MultiStrategyDataQryRequest request)
        {
            return await this.SecuUser.Api.MultiStrategyDataQry(request);
        }
    }
}
