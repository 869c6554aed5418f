/*
 * Queries how many shares can be bought or sold for this panel and stores the result in
 * EnableAmountBuy or EnableAmountSell. Each method clears its amount first. It then runs
 * GetSecuMaxBuyQry, with direction '1' for buy or '2' for sell, when UseCredit is set, and another
 * query otherwise. After the await, the amount is written only if the side's current stock code
 * and exchange type still match the request, so a late reply for an earlier stock cannot overwrite
 * the current one.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 抢涨停、跌停委托面板
    /// </summary>
    public partial class GrabLimitUpEntrustPanelViewModel : ToolPlugin
    {
        /// <summary>
        /// 查询可买
        /// </summary>
        public async Task QueryEnableBuyAmount(string exchangeType, string stockCode, double entrustPrice, string entrustProp)
        {
            // Cleared before any check, so no stale amount remains shown while querying or when
            // the input check stops the query.
            EnableAmountBuy = null;
            if (!HasInputConfirm('1'))
                return;
            if (UseCredit)
            {
                //如果委托价格、委托属性发生变动，则要查新可买可卖的数量
                var result = await GetSecuMaxBuyQry(exchangeType, stockCode, entrustPrice, '1', entrustProp,
                    GetEntrustType(stockCode, exchangeType, '1'));
                //异步返回后，操作员切换了股票或者市场类别则不更新
                if (!result.HasError && StockCodeBuy == stockCode && ExchangeTypeBuy == exchangeType)
                {
                    // The credit buy query reads EnableBuyAmount, while the credit sell query
                    // below reads EnableAmount from the same kind of response.
                    EnableAmountBuy = result.Response.EnableBuyAmount;
                }
            }
            else
            {
                var result = await GetEnableBuyQuery(stockCode, exchangeType, entrustPrice, entrustProp);
                if (!result.HasError && StockCodeBuy == stockCode && ExchangeTypeBuy == exchangeType)
                {
                    EnableAmountBuy = result.Response.EnableBuyAmount;
                }
            }
        }

        /// <summary>
        /// 查询可卖
        /// </summary>
        /// <param name="inputConfirmResult"></param>
        /// <param name="entrustPrice"></param>
        /// <param name="entrustProp"></param>
        public async Task QueryEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            EnableAmountSell = null;
            // The sell side runs no HasInputConfirm check and takes the stock and exchange from
            // the already confirmed input.
            if (UseCredit)
            {
                //如果委托价格、委托属性发生变动，则要查新可买可卖的数量
                var result = await GetSecuMaxBuyQry(inputConfirmResult.ExchangeType, inputConfirmResult.StockCode,
                    entrustPrice, '2', entrustProp, GetEntrustType(inputConfirmResult.StockCode, inputConfirmResult.ExchangeType, '2'));
                //异步返回后，操作员切换了股票或者市场类别则不更新
                if (!result.HasError && StockCodeSell == inputConfirmResult.StockCode && ExchangeTypeSell == inputConfirmResult.ExchangeType)
                {
                    EnableAmountSell = result.Response.EnableAmount;
                }
            }
            else
            {
                var enableSellAmount =
                    await CompanyService.Instance.GetCompany(SecuUser).GetEnableSellAmount(inputConfirmResult, entrustPrice, entrustProp);
                // Only the stock code and exchange type are compared before the returned value is
                // stored.
                if (inputConfirmResult.StockCode == StockCodeSell && inputConfirmResult.ExchangeType == ExchangeTypeSell)
                {
                    EnableAmountSell = enableSellAmount;
                }
            }
        }
    }

}
