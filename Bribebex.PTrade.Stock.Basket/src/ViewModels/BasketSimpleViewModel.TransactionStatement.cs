/*
 * Sends one row of an imported basket to the trading API as one of five request kinds: a regular
 * entrust, a repurchase entrust, a request referring to an original report, a settlement order, or
 * a withdrawal. Each method checks that the user is a SecuUser, builds the matching request from
 * the row, awaits the PTradeApi call, and writes the outcome back onto the same row. On every path
 * that returns normally, the row's DealFlag is set and the row is added to
 * _delayedCompleteInfoCol. Failures are also written through ImportLog. The resolved entrust way
 * is cached in secuEntrustWay and shared by all five methods.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using DevExpress.Xpf.Grid;
using TORREBEX.Log;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Core.Models;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.PTrade.Stock.Basket.Views;
using Bribebex.PTrade.Stock.Models;


using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Microsoft.VisualBasic;
using System.Security.Cryptography;
using Bribebex.WPF.Controls;


namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketSimpleViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Submits a regular order for one basket row. Because the method is async void, the caller
        /// cannot await it, so several rows can be in flight at once. Their results reach
        /// _delayedCompleteInfoCol in the order replies come back, not in call order.
        /// </summary>
        private async void BatchEntrust(User user, BasketImportEntrustInfo basketComponent)
        {
            // Only a SecuUser gets a request. Any other User is marked failed locally with a
            // permission message, and no call is made.
            if (user is SecuUser)
            {
                var u = user as SecuUser;
                // For OpEntrustWay, '\0' in secuEntrustWay means the value is not yet resolved.
                // The first call computes it from ToolMenuId and this user through
                // TradeHelper.GetMenuEntrustWay and stores it with the assignment expression;
                // later calls reuse it. Because it is a single field, the value resolved for the
                // first user is also sent for later users. Price and amount are converted to
                // double and int for the request.
                IncomeEntrustRequest request = new IncomeEntrustRequest(u)
                    {
                        OpEntrustWay = this.secuEntrustWay != '\0' ? this.secuEntrustWay : (this.secuEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, u)),
                        ExchangeType = basketComponent.ExchangeType,
                        StockCode = basketComponent.ComponentCode,
                        EntrustPrice = (double)basketComponent.EntrustPrice,
                        EntrustAmount = (int)basketComponent.EntrustAmount,
                        EntrustBs = basketComponent.EntrustBS,
                        EntrustProp = basketComponent.EntrustProp,
                        AssetProp = user.AssetProp,
                        PtEntrustSrc =this.TradeMenuId,
                        OppoAgency = basketComponent.OppoAgency,
                        CbpconferId = basketComponent.CbpconferId,
                        OppoTraderId = basketComponent.OppoTraderId,
                        OpStation = this.GetOpStation(u),                      
                        QuoteNo = basketComponent.QuoteNo
                    };
                // u.Api is cast to PTradeApi. If it is another type, an InvalidCastException
                // leaves this async void method, and the row is neither flagged nor queued.
                Bribebex.TradeApi.Reply<EntrustResponse> reply = await ((PTradeApi)u.Api).IncomeEntrust(request);
                // The reply carries either an error (HasError with ErrorInfo) or a Response, and
                // only the success branch reads Response.
                if (reply.HasError)
                {
                    // The server's error text overwrites any earlier message on the row.
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    // DealFlag gets the same processed marker on success and failure. It records
                    // that the row was handled, and only EntrustErrInfo tells the two outcomes
                    // apart.
                    basketComponent.DealFlag = "已处理";
                    // Each call adds the row to _delayedCompleteInfoCol exactly once, whichever
                    // branch runs, so a row submitted twice is queued twice.
                    this._delayedCompleteInfoCol.Add(basketComponent);
                    // The log line holds the row's fund account, its component code and the
                    // reason, which here is the server's error text.
                    ImportLog(string.Format("资金账户{0},产品{1},失败原因：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, 
                        basketComponent.EntrustErrInfo));
                }
                else
                {
                    // The response's entrust number is stored as text. CancelTransactionStatement
                    // later reads this same field to name the order it withdraws.
                    basketComponent.EntrustNo = reply.Response.EntrustNo.ToString();
                    basketComponent.DealFlag = "已处理";
                    // Clearing the message stops a failure text from an earlier attempt on the
                    // same row from sitting beside a success.
                    basketComponent.EntrustErrInfo = "";
                    this._delayedCompleteInfoCol.Add(basketComponent);
                }
            }
            else
            {
                // No request is sent, but the row is still flagged and queued, so it is reported
                // the same way as a server failure.
                basketComponent.DealFlag = "已处理";
                basketComponent.EntrustErrInfo = "用户权限不足";
                this._delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("资金账户{0},产品{1},失败原因：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, 
                    basketComponent.EntrustErrInfo));
            }

        }

        /// <summary>
        /// Submits a repurchase entrust for a row, carrying amount, balance, direction, expiry
        /// yearly rate, repurchase date and counterparty identifiers. Flagging, queueing and
        /// logging match BatchEntrust.
        /// </summary>
        private async void RepurchaseTransactionStatement(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                var u = user as SecuUser;
                // Unlike BatchEntrust, this request sends no price, OpStation or QuoteNo. The
                // row's RepurchaseDate fills DateBack, and TraderId and AgencyNo come from the
                // row.
                ExtfinBpnEntrustRequest request = new ExtfinBpnEntrustRequest(u)
                {
                    OpEntrustWay = this.secuEntrustWay != '\0' ? this.secuEntrustWay : (this.secuEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, u)),
                    ExchangeType = basketComponent.ExchangeType,
                    StockCode = basketComponent.ComponentCode,//证券代码
                    EntrustAmount = (int)basketComponent.EntrustAmount,//委托数量
                    EntrustBalance = basketComponent.EntrustBalance,//委托金额
                    EntrustBs = basketComponent.EntrustBS,//买卖方向
                    ExpireYearRate = basketComponent.ExpireYearRate,//到期年收益率
                    DateBack = basketComponent.RepurchaseDate,//回购日期
                    CbpconferId = basketComponent.CbpconferId,//报价
                    OppoAgency = basketComponent.OppoAgency,//对手方交易商代码
                    OppoTraderId = basketComponent.OppoTraderId,//对手方交易员代码
                    OppoBondInvestorId = basketComponent.OppoBondInvestorId,//对手方账户号
                    TraderId = basketComponent.TraderId,//交易员代码
                    AgencyNo = basketComponent.AgencyNo,
                    AssetProp = user.AssetProp,
                    PtEntrustSrc = this.TradeMenuId
                };
                // The same PTradeApi cast applies here. A failed cast leaves the row unflagged and
                // unqueued.
                Bribebex.TradeApi.Reply<ExtfinBpnEntrustResponse> reply = await ((PTradeApi)u.Api).ExtfinBpnEntrust(request);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "已处理";
                    this._delayedCompleteInfoCol.Add(basketComponent);
                    ImportLog(string.Format("资金账户{0},产品{1},失败原因：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, 
                        basketComponent.EntrustErrInfo));
                }
                else
                {
                    // The number stored here is what a later withdrawal of this row reads.
                    basketComponent.EntrustNo = reply.Response.EntrustNo.ToString();
                    basketComponent.DealFlag = "已处理";
                    basketComponent.EntrustErrInfo = "";
                    this._delayedCompleteInfoCol.Add(basketComponent);
                }
            }
            else
            {
                basketComponent.DealFlag = "已处理";
                basketComponent.EntrustErrInfo = "用户权限不足";
                this._delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("资金账户{0},产品{1},失败原因：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, 
                    basketComponent.EntrustErrInfo));
            }

        }

        /// <summary>
        /// Sends a request that refers to an earlier report only through the row's OrigReportID and
        /// OriginalDate. No code, amount or direction from the row is sent. Result handling matches
        /// BatchEntrust.
        /// </summary>
        private async void OpenTransactionStatement(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                var u = user as SecuUser;
                // Only the entrust way and the two original-report keys are set, so both must
                // already be filled on the row.
                ExtfinBprEntrustRequest request = new ExtfinBprEntrustRequest(u)
                {
                    OpEntrustWay = this.secuEntrustWay != '\0' ? this.secuEntrustWay : (this.secuEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, u)),
                    OrigReportId = basketComponent.OrigReportID,
                    OriginalDate=basketComponent.OriginalDate
                };
                // Logging still prints FundAccount and ComponentCode from the row, even though
                // neither is part of this request.
                Bribebex.TradeApi.Reply<ExtfinBprEntrustResponse> reply = await ((PTradeApi)u.Api).ExtfinBprEntrust(request);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "已处理";
                    this._delayedCompleteInfoCol.Add(basketComponent);
                    ImportLog(string.Format("资金账户{0},产品{1},失败原因：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, 
                        basketComponent.EntrustErrInfo));
                }
                else
                {
                    // On success, the entrust number of this new request is stored, replacing any
                    // number the row held before.
                    basketComponent.EntrustNo = reply.Response.EntrustNo.ToString();
                    basketComponent.DealFlag = "已处理";
                    basketComponent.EntrustErrInfo = "";
                    this._delayedCompleteInfoCol.Add(basketComponent);
                }
            }
            else
            {
                basketComponent.DealFlag = "已处理";
                basketComponent.EntrustErrInfo = "用户权限不足";
                this._delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("资金账户{0},产品{1},失败原因：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, 
                    basketComponent.EntrustErrInfo));
            }

        }

        /// <summary>
        /// Sends a settlement order tied to an original report, identified by OrigReportID and
        /// OriginalDate, with terms taken from the row: repurchase date, balance, expiry yearly
        /// rate and direction. Result handling matches BatchEntrust.
        /// </summary>
        private async void CallSettlementOrder(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                var u = user as SecuUser;
                // Unlike the regular and repurchase entrusts, this request sets no ExchangeType,
                // StockCode or PtEntrustSrc.
                ExtfinCbsEntrustRequest request = new ExtfinCbsEntrustRequest(u)
                {
                    OpEntrustWay = this.secuEntrustWay != '\0' ? this.secuEntrustWay : (this.secuEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, u)),
                    DateBack = basketComponent.RepurchaseDate,
                    EntrustBalance = basketComponent.EntrustBalance,
                    ExpireYearRate = basketComponent.ExpireYearRate,
                    OriginalDate = basketComponent.OriginalDate,
                    OrigReportId = basketComponent.OrigReportID,
                    EntrustBs = basketComponent.EntrustBS
                };
                Bribebex.TradeApi.Reply<ExtfinCbsEntrustResponse> reply = await ((PTradeApi)u.Api).ExtfinCbsEntrust(request);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "已处理";
                    this._delayedCompleteInfoCol.Add(basketComponent);
                    ImportLog(string.Format("资金账户{0},产品{1},失败原因：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, 
                        basketComponent.EntrustErrInfo));
                }
                else
                {
                    // The stored entrust number belongs to this settlement request, not to the
                    // original report it refers to.
                    basketComponent.EntrustNo = reply.Response.EntrustNo.ToString();
                    basketComponent.DealFlag = "已处理";
                    basketComponent.EntrustErrInfo = "";
                    this._delayedCompleteInfoCol.Add(basketComponent);
                }
            }
            else
            {
                basketComponent.DealFlag = "已处理";
                basketComponent.EntrustErrInfo = "用户权限不足";
                this._delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("资金账户{0},产品{1},失败原因：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, 
                    basketComponent.EntrustErrInfo));
            }

        }

        /// <summary>
        /// Withdraws an earlier order identified by the row's EntrustNo and ExchangeType. EntrustNo
        /// must already hold a number, such as one stored by a successful call of the methods
        /// above.
        /// </summary>
        private async void CancelTransactionStatement(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                var u = user as SecuUser;
                // Nothing here checks EntrustNo before sending, so an empty value reaches the
                // server, and the reply decides the outcome.
                ExtfinWithdrawRequest request = new ExtfinWithdrawRequest(u)
                {
                    OpEntrustWay = this.secuEntrustWay != '\0' ? this.secuEntrustWay : (this.secuEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, u)),
                    EntrustNo = basketComponent.EntrustNo, //委托编号
                    ExchangeType = basketComponent.ExchangeType,
                    PtEntrustSrc = this.TradeMenuId
                };
                Bribebex.TradeApi.Reply<ExtfinWithdrawResponse> reply = await ((PTradeApi)u.Api).ExtfinWithdraw(request);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "已处理";
                    this._delayedCompleteInfoCol.Add(basketComponent);
                    ImportLog(string.Format("资金账户{0},产品{1},失败原因：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, 
                        basketComponent.EntrustErrInfo));
                }
                else
                {                    
                    // A successful withdrawal leaves EntrustNo unchanged, so the row still shows
                    // the number of the order that was withdrawn.
                    basketComponent.DealFlag = "已处理";
                    basketComponent.EntrustErrInfo = "";
                    this._delayedCompleteInfoCol.Add(basketComponent);
                }
            }
            else
            {
                // A non-SecuUser gets the same permission message here as in the other four
                // methods.
                basketComponent.DealFlag = "已处理";
                basketComponent.EntrustErrInfo = "用户权限不足";
                this._delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("资金账户{0},产品{1},失败原因：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, 
                    basketComponent.EntrustErrInfo));
            }

        }
    }
}
