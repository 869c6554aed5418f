/*
 * Submits single basket lines to the trading back end as margin stock returns, margin cash
 * returns, stock-platform entrusts or option covered transfers. Each method picks its path from
 * the runtime type of the user passed in, fills a request from the BasketImportEntrustInfo line
 * and account data, awaits the matching Api call and writes the result back onto the line. Most
 * paths then add the line to the shared _delayedCompleteInfoCol collection, and failures are also
 * written to ImportLog. The creditEntrustWay, secuEntrustWay and optionEntrustWay fields are
 * shared caches that are filled on first use.
 */
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketSimpleViewModel : Core.ToolPlugin, IPartImportsSatisfiedNotification
    {

        /// <summary>
        /// Sends a margin stock-return request for one basket line when the user is a credit user.
        /// Any other user type goes to the final else branch, which fails the line without calling
        /// the Api.
        /// </summary>
        private async void EntrustMarginSecuReturn(BasketImportEntrustInfo basketComponent, Bribebex.PBOXFAST.Infrastructure.User user)
        {
            if (user is CreUser)
            {
                CreUser cre = user as CreUser;

                var request = new MarginSecuReturnRequest(cre);
                // '\0' marks the cached entrust way as not yet resolved. Once it is set from the
                // first credit user, the same value is reused on every later call, whatever user
                // is passed then.
                if (creditEntrustWay == '\0')
                    creditEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, cre);
                request.OpEntrustWay = creditEntrustWay;
                request.StockCode = basketComponent.ComponentCode;
                request.ExchangeType = basketComponent.ExchangeType;
                // Uses the first stock account whose exchange matches the line's exchange type; if
                // the credit user has none for that exchange, the line is recorded as failed.
                var stockAccountInfo = cre.TradeData.StockAccountInfos.FirstOrDefault(x => x.ExchangeType == basketComponent.ExchangeType);
                if (stockAccountInfo == null)
                {
                    // This failure returns before any request is sent, so the line is added to the
                    // collection here rather than at the shared add below.
                    basketComponent.DealFlag = "F";
                    basketComponent.EntrustErrInfo = "该信用账户无对应市场的股东账户";
                    _delayedCompleteInfoCol.Add(basketComponent);
                    ImportLog(string.Format("篮子【基金-{0}】【{1}】【{2}】委托失败！！！", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                    return;
                }
                request.StockAccount = stockAccountInfo.StockAccount;
                // If EntrustAmount is a fractional type, the cast truncates toward zero: 150.9 is
                // sent as 150.
                request.EntrustAmount = (int)basketComponent.EntrustAmount;
                request.EntrustProp = basketComponent.EntrustProp;
                request.EntrustType = basketComponent.EntrustType;
                request.CashGroupProp = basketComponent.CashGroupProp;
                // On input, the line's EntrustNo field carries the contract id being repaid, not
                // an order number.
                request.CompactId = basketComponent.EntrustNo;
                request.EntrustBs = basketComponent.EntrustBS;
                request.WithdrawFlag = '0';
                request.AssetProp = cre.AssetProp;
                request.PtEntrustSrc = TradeMenuId;

                // This is an async void method, so callers cannot await it, and results arrive in
                // _delayedCompleteInfoCol in completion order rather than basket order.
                var cre_reply = await cre.Api.MarginSecuReturn(request);
                if (cre_reply.HasError)
                {
                    basketComponent.EntrustErrInfo = cre_reply.ErrorInfo;
                    basketComponent.DealFlag = "F";
                    ImportLog(string.Format("篮子【基金-{0}】【{1}】【{2}】委托失败！！！", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                }
                else
                {
                    // On success, the contract id held in EntrustNo is overwritten with the order
                    // number from the reply, so the line no longer holds the compact id
                    // afterwards.
                    basketComponent.EntrustNo = cre_reply.Response.EntrustNo.ToString();
                    // DealFlag is "F" on success as well as on failure. A success is told apart
                    // only by the empty EntrustErrInfo.
                    basketComponent.DealFlag = "F";
                    basketComponent.EntrustErrInfo = "";
                }
                // The line is added to _delayedCompleteInfoCol exactly once, whichever branch ran.
                _delayedCompleteInfoCol.Add(basketComponent);
            }
            else
            {
                // A non-credit user cannot place a margin return, so the line is failed locally
                // and no request is made.
                basketComponent.DealFlag = "F";
                basketComponent.EntrustErrInfo = "请选择信用账户资金";
                _delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("篮子【基金-{0}】【{1}】【{2}】委托失败！！！", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
            }
        }

        /// <summary>
        /// Sends a margin cash-return request for one basket line when the user is a credit user.
        /// It shares the lazily resolved creditEntrustWay with the stock-return path.
        /// </summary>
        private async void EntrustMarginCashReturn(BasketImportEntrustInfo basketComponent, Bribebex.PBOXFAST.Infrastructure.User user)
        {
            if (user is Bribebex.PBOXFAST.Infrastructure.CreUser)
            {
                CreUser cre = user as CreUser;
                var request = new MarginCashReturnRequest(cre);
                if (creditEntrustWay == '\0')
                    creditEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, cre);
                request.OpEntrustWay = creditEntrustWay;
                request.MoneyType = "0";
                // The line's EntrustAmount is passed on unconverted as the cash balance to repay,
                // unlike the stock paths, which cast it to int.
                request.OccurBalance = basketComponent.EntrustAmount;
                request.CashGroupProp = basketComponent.CashGroupProp;
                // As in the stock-return path, EntrustNo supplies the contract id that the cash is
                // applied to.
                request.CompactId = basketComponent.EntrustNo;
                request.AssetProp = cre.AssetProp;
                request.PtEntrustSrc = TradeMenuId;

                var cre_reply = await cre.Api.MarginCashReturn(request);
                if (cre_reply.HasError)
                {
                    basketComponent.EntrustErrInfo = cre_reply.ErrorInfo;
                    basketComponent.DealFlag = "F";
                    _delayedCompleteInfoCol.Add(basketComponent);
                    ImportLog(string.Format("篮子【基金-{0}】【{1}】【{2}】委托失败！！！", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                }
                else
                {
                    // Unlike the stock-return path, success leaves EntrustNo unchanged, so the
                    // line keeps the contract id it was sent with.
                    basketComponent.DealFlag = "F";
                    basketComponent.EntrustErrInfo = "";
                    _delayedCompleteInfoCol.Add(basketComponent);
                }
            }
            else
            {
                basketComponent.DealFlag = "F";
                basketComponent.EntrustErrInfo = "请选择信用账户资金";
                _delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("篮子【基金-{0}】【{1}】【{2}】委托失败！！！", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
            }
        }

        /// <summary>
        /// Places a stock-platform entrust for one basket line when the user is a stock user. It
        /// uses its own cached secuEntrustWay, separate from the credit cache.
        /// </summary>
        private async void EntrustSecuprt(BasketImportEntrustInfo basketComponent, Bribebex.PBOXFAST.Infrastructure.User user)
        {
            if (user is Bribebex.PBOXFAST.Infrastructure.SecuUser)
            {
                var cre = user as Bribebex.PBOXFAST.Infrastructure.SecuUser;

                var request = new SecuprtEntrustRequest(cre);
                if (secuEntrustWay == '\0')
                    secuEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, cre);
                request.OpEntrustWay = secuEntrustWay;
                request.ExchangeType = basketComponent.ExchangeType;
                request.StockCode = basketComponent.ComponentCode;
                // The price is converted to double for the request. The amount is cast to int,
                // which truncates any fractional part.
                request.EntrustPrice = (double)basketComponent.EntrustPrice;
                request.EntrustAmount = (int)basketComponent.EntrustAmount;
                request.EntrustBS = basketComponent.EntrustBS;
                request.EntrustProp = basketComponent.EntrustProp;
                request.AssetProp = user.AssetProp;
                request.PtEntrustSrc = this.TradeMenuId;

                // These counterparty and seat fields are copied straight from the imported line
                // without checks, so empty values are sent as they are.
                request.RelationName = basketComponent.RelationName;
                request.CbpconferId = basketComponent.CbpconferId;
                request.PropSeatNo = basketComponent.PropSeatNo;
                request.Relation_Tel = basketComponent.RelationTel;

                request.OpStation = GetOpStation(cre);
                request.QuoteNo = basketComponent.QuoteNo;

                // This casts the same user object again, so it calls the same Api instance as cre.
                var cre_reply = await (user as Bribebex.PBOXFAST.Infrastructure.SecuUser).Api.SecuprtEntrust(request);
                if (cre_reply.HasError)
                {
                    basketComponent.EntrustErrInfo = cre_reply.ErrorInfo;
                    basketComponent.DealFlag = "F";
                    _delayedCompleteInfoCol.Add(basketComponent);
                    ImportLog(string.Format("篮子【基金-{0}】【{1}】【{2}】委托失败！！！", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                }
                else
                {
                    // The order number from the reply replaces whatever EntrustNo the imported
                    // line carried.
                    basketComponent.EntrustNo = cre_reply.Response.EntrustNo.ToString();
                    basketComponent.DealFlag = "F";
                    basketComponent.EntrustErrInfo = "";
                    _delayedCompleteInfoCol.Add(basketComponent);
                }
            }
            else
            {
                // Any non-stock user, including a credit user, is rejected here before a request
                // is built.
                basketComponent.DealFlag = "F";
                basketComponent.EntrustErrInfo = "请选择股票账户资金";
                _delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("篮子【基金-{0}】【{1}】【{2}】委托失败！！！", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
            }
        }


        /// <summary>
        /// For a stock user the body does nothing, so the line is never added to _delayedCompleteInfoCol;
        /// only a non-stock user produces a failure record.
        /// </summary>
        private async void EntrustOptionSecuprt(BasketImportEntrustInfo basketComponent, Bribebex.PBOXFAST.Infrastructure.User user)
        {
            if (user is SecuUser)
            {
            }
            else
            {
                basketComponent.DealFlag = "F";
                basketComponent.EntrustErrInfo = "请选择股票账户资金";
                _delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("篮子【基金-{0}】【{1}】【{2}】委托失败！！！", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                return;
            }
        }
        /// <summary>
        /// 期权备兑
        /// </summary>
        private async void EntrustOptionCoveredTrans(BasketImportEntrustInfo basketComponent, Bribebex.PBOXFAST.Infrastructure.User user)
        {
            // A covered transfer needs both a stock user and a linked option user. Only the stock
            // user is passed in, so the option user is looked up next.
            if (user is SecuUser)
            {
                // The option account is matched on ClientId among the MultiAccountService option
                // users. If several share a ClientId, the first one wins.
                var optionUser = MultiAccountService.Instance.MultiOptionUsers.FirstOrDefault(e => e.ClientId == (user as SecuUser).ClientId);
                if (optionUser == null)
                {
                    basketComponent.DealFlag = "F";
                    basketComponent.EntrustErrInfo = "该股票账户无法找到对应的期权账户";
                    _delayedCompleteInfoCol.Add(basketComponent);
                    ImportLog(string.Format("篮子【基金-{0}】【{1}】【{2}】委托失败！！！", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                    return;
                }
                var cre = optionUser as OptionUser;

                var request = new OptionCoveredTransRequest(cre);
                // The entrust way is resolved from the matched option user and cached in
                // optionEntrustWay, which is separate from the stock and credit caches.
                if (optionEntrustWay == '\0')
                    optionEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, cre);
                request.OpEntrustWay = optionEntrustWay;
                request.ExchangeType = basketComponent.ExchangeType;
                request.StockCode = basketComponent.ComponentCode;
                request.EntrustAmount = (int)basketComponent.EntrustAmount;

                // Both fund accounts are sent: the stock user's account as FundAccount and the
                // matched option account as FundAccountOpt.
                request.FundAccount = user.FundAccount;
                request.FundAccountOpt = cre.FundAccount;
                // The line's buy/sell field is reused as the lock direction, so the import
                // supplies the direction value in EntrustBS.
                request.LockDirection = basketComponent.EntrustBS;

                // The request goes through the option user's Api, not the stock user's.
                var cre_reply = await cre.Api.OptionCoveredTrans(request);

                if (cre_reply.HasError)
                {
                    basketComponent.EntrustErrInfo = cre_reply.ErrorInfo;
                    basketComponent.DealFlag = "F";
                    _delayedCompleteInfoCol.Add(basketComponent);
                    ImportLog(string.Format("篮子【基金-{0}】【{1}】【{2}】委托失败！！！", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                }
                else
                {
                    // On success, the reply's order number is stored in EntrustNo, and the line is
                    // recorded with an empty error text, the same as the other successful paths.
                    basketComponent.EntrustNo = cre_reply.Response.EntrustNo.ToString();
                    basketComponent.DealFlag = "F";
                    basketComponent.EntrustErrInfo = "";
                    _delayedCompleteInfoCol.Add(basketComponent);
                }
            }
            else
            {
                // Without a stock user there is no ClientId to look up, so the line is failed
                // before any option account search.
                basketComponent.DealFlag = "F";
                basketComponent.EntrustErrInfo = "请选择股票账户资金";
                _delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("篮子【基金-{0}】【{1}】【{2}】委托失败！！！", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                return;
            }
        }
    }
}
