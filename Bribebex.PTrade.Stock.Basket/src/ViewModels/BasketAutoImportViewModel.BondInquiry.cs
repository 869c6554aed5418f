/*
 * Sends several kinds of bond entrust for imported basket rows, one async method per kind, each
 * awaiting a different PTradeApi call. Each method first checks that the user is a SecuUser, then
 * parses the row's text fields into a typed request, awaits the reply and writes the entrust
 * number or the error text back onto the same BasketImportEntrustInfo object. Successful rows are
 * also stored in entrustInfoDictionary under a key of the form FundAccount_EntrustNo. Every path
 * that finishes without an exception adds the row to _resultEntrustBlockEntr. The quote, quote
 * response, ask and answer methods read the row's EntrustNo as a reference to an earlier entrust,
 * so those rows need a number from an entrust placed before them.
 */
using TORREBEX.Log;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Newtonsoft.Json;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using Bribebex.WPF.Controls;
using DevExpress.Xpf.Editors;
using TORREBEX.WPF.Controls;
using System.Windows.Forms;
using TORREBEX.Communication;
using TORREBEX.Plus;
using TORREBEX.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// 债券估值委托
        /// </summary>
        private async void BondValuationEntrust(User user, BasketImportEntrustInfo basketComponent)
        {
            // Every outcome of this method, whether a parse failure, an API error, success, or an
            // unsupported user, ends with exactly one _resultEntrustBlockEntr.Add, so each imported row shows
            // once with either an entrust number or an error text.
            if (user is SecuUser)
            {
                var secuUser = user as SecuUser;
                int amount;
                // int.TryParse accepts surrounding whitespace and a leading sign, but it rejects
                // "1,000", "100.5", null and empty text. When parsing fails, the method returns
                // before any request is built, so nothing is sent.
                if (!int.TryParse(basketComponent.EntrustAmountStr, out amount))
                {
                    basketComponent.EntrustErrInfo = "数量类型不对!";
                    basketComponent.DealFlag = "I";//未处理，创建状态
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }

                // AnonymousFlag becomes '1' only for the exact text "是". Null, empty text or any
                // other value gives '0'. SettleType is copied from EntrustProp without any check.
                var request = new BondInquiryEntrustRequest(secuUser)
                {
                    StockCode = basketComponent.ComponentCode,
                    EntrustAmount = amount,
                    TraderId = basketComponent.TraderId,
                    BondInvestorId = basketComponent.BondInvestorId,
                    OppoAgencyStr = basketComponent.OppoAgency,
                    OppoBondInvestorTypeStr = basketComponent.OppoBondInvestorType,
                    Remark = basketComponent.Remark,
                    AnonymousFlag = basketComponent.AnonymousFlag == "是" ? '1' : '0',
                    SettleType = basketComponent.EntrustProp,
                };

                char bsChar;
                // char.TryParse succeeds only for a string of exactly one character: "B" gives
                // 'B', while "BS" or empty text fails. The character is not checked against any
                // allowed set before it goes into the request.
                if (!char.TryParse(basketComponent.EntrustBSStr, out bsChar))
                {
                    basketComponent.EntrustErrInfo = "买卖标志类型不对!";
                    basketComponent.DealFlag = "I";//未处理，创建状态
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }
                request.EntrustBs = bsChar;

                // The method is async void. A fault thrown by the cast or by the API call is not
                // caught here, and the caller cannot await it, so that row is never added to
                // _resultEntrustBlockEntr.
                var reply = await ((PTradeApi)secuUser.Api).BondInquiryEntrust(request);
                // On an error reply, EntrustNo keeps whatever the row held before, and only the
                // error text and flag are written.
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "I";//未处理，创建状态
                }
                else
                {
                    // DealFlag is "I" on both branches, so only EntrustErrInfo, empty or not,
                    // shows whether the call succeeded. Clearing it here replaces any error text
                    // already on the row.
                    basketComponent.EntrustNo = reply.Response.EntrustNo;
                    basketComponent.DealFlag = "I";//未处理，创建状态
                    basketComponent.EntrustErrInfo = "";

                    // With FundAccount "A1" and EntrustNo "1001", the key is "A1_1001". If that
                    // key already exists, TryAdd keeps the earlier entry and returns false, and
                    // the result is ignored here.
                    entrustInfoDictionary.TryAdd(basketComponent.FundAccount + "_" + basketComponent.EntrustNo, basketComponent);
                }
                _resultEntrustBlockEntr.Add(basketComponent);
            }
            else
            {
                // A user that is not a SecuUser never reaches the API, and the row is recorded
                // with an error text instead.
                basketComponent.DealFlag = "I";//未处理，创建状态
                basketComponent.EntrustErrInfo = "该用户不支持该委托!";
                _resultEntrustBlockEntr.Add(basketComponent);
            }

        }

        /// <summary>
        /// 债券询量报价委托
        /// </summary>
        private async void BondInquiryQuoteEntrust(User user, BasketImportEntrustInfo basketComponent)
        {
            // Follows the same check, parse, call and record sequence as BondValuationEntrust, but
            // without a buy/sell flag.
            if (user is SecuUser)
            {
                var secuUser = user as SecuUser;

                int amount;
                if (!int.TryParse(basketComponent.EntrustAmountStr, out amount))
                {
                    basketComponent.EntrustErrInfo = "数量类型不对!";
                    basketComponent.DealFlag = "I";//未处理，创建状态
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }

                // ExecId takes the row's current EntrustNo, which is the number of the entrust
                // being quoted. On success that same field is overwritten with the new entrust
                // number, so the dictionary key uses the new number and the old one is no longer
                // kept on the row.
                var request = new BondInquiryQuoteEntrustRequest(secuUser)
                {
                    EntrustAmount = amount,
                    EntrustPrice = (double)basketComponent.EntrustPrice,
                    ExecId = basketComponent.EntrustNo
                };

                // EntrustPrice is cast explicitly to double above, because the request field is
                // double while the row's price is converted rather than assigned directly.
                var reply = await ((PTradeApi)secuUser.Api).BondInquiryQuoteEntrust(request);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "I";//未处理，创建状态
                }
                else
                {
                    basketComponent.EntrustNo = reply.Response.EntrustNo;
                    basketComponent.DealFlag = "I";//未处理，创建状态
                    basketComponent.EntrustErrInfo = "";

                    entrustInfoDictionary.TryAdd(basketComponent.FundAccount + "_" + basketComponent.EntrustNo, basketComponent);
                }
                _resultEntrustBlockEntr.Add(basketComponent);
            }
            else
            {
                basketComponent.DealFlag = "I";//未处理，创建状态
                basketComponent.EntrustErrInfo = "该用户不支持该委托!";
                _resultEntrustBlockEntr.Add(basketComponent);
            }

        }

        /// <summary>
        /// Has no amount or price to parse, so the only early exit is the user type check, and the
        /// request carries identifiers only.
        /// </summary>
        private async void BondInquiryQuoteQrespEntrust(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                var secuUser = user as SecuUser;

                // QuoteIdStr appends the literal "ZJ" to the row's EntrustNo, so "1001" becomes
                // "1001ZJ". QuotereqId comes from OrigReportID on the same row.
                var request = new BondInquiryQuoteQrespEntrustRequest(secuUser)
                {
                    QuoteIdStr = basketComponent.EntrustNo + "ZJ",
                    QuotereqId = basketComponent.OrigReportID
                };

                // After this call succeeds, EntrustNo is replaced by the reply's number, so the
                // row no longer holds the number that built QuoteIdStr.
                var reply = await ((PTradeApi)secuUser.Api).BondInquiryQuoteQrespEntrust(request);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "I";//未处理，创建状态
                }
                else
                {
                    basketComponent.EntrustNo = reply.Response.EntrustNo;
                    basketComponent.DealFlag = "I";//未处理，创建状态
                    basketComponent.EntrustErrInfo = "";

                    entrustInfoDictionary.TryAdd(basketComponent.FundAccount + "_" + basketComponent.EntrustNo, basketComponent);
                }
                _resultEntrustBlockEntr.Add(basketComponent);
            }
            else
            {
                basketComponent.DealFlag = "I";//未处理，创建状态
                basketComponent.EntrustErrInfo = "该用户不支持该委托!";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }

        #region  竞买
        /// <summary>
        /// Amount is the only field parsed here. Exchange, code, dates, deal way, minimum amount,
        /// investor and remark are copied from the row as they stand.
        /// </summary>
        private async void BondBidBookEntrust(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                var secuUser = user as SecuUser;


                int amount;
                if (!int.TryParse(basketComponent.EntrustAmountStr, out amount))
                {
                    basketComponent.EntrustErrInfo = "数量类型不对!";
                    basketComponent.DealFlag = "I";//未处理，创建状态
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }

                // MinDealAmount comes from FexMinVolume and BidTradeDate is passed as is. Neither
                // value is checked here, so any check on them happens only in the reply.
                var request = new BondBidBookEntrustRequest(secuUser)
                {
                    ExchangeType = basketComponent.ExchangeType,
                    StockCode = basketComponent.ComponentCode,
                    EntrustAmount = amount,
                    TraderId = basketComponent.TraderId,
                    AnonymousFlag = basketComponent.AnonymousFlag == "是" ? '1' : '0',
                    BidTradeDate = basketComponent.BidTradeDate,
                    MinDealAmount = basketComponent.FexMinVolume,
                    BondInvestorId = basketComponent.BondInvestorId,
                    Remark = basketComponent.Remark, 
                    BidDealWay = basketComponent.BidDealWay,
                    SettleType = basketComponent.EntrustProp,
                };

                // An error reply leaves EntrustNo unchanged, while a successful reply sets it and
                // registers the row in entrustInfoDictionary.
                var reply = await ((PTradeApi)secuUser.Api).BondBidBookEntrust(request);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "I";//未处理，创建状态
                }
                else
                {
                    basketComponent.EntrustNo = reply.Response.EntrustNo;
                    basketComponent.DealFlag = "I";//未处理，创建状态
                    basketComponent.EntrustErrInfo = "";

                    entrustInfoDictionary.TryAdd(basketComponent.FundAccount + "_" + basketComponent.EntrustNo, basketComponent);
                }
                _resultEntrustBlockEntr.Add(basketComponent);
            }
            else
            {
                basketComponent.DealFlag = "I";//未处理，创建状态
                basketComponent.EntrustErrInfo = "该用户不支持该委托!";
                _resultEntrustBlockEntr.Add(basketComponent);
            }

        }

        /// <summary>
        /// Sends an ask against an existing bid, so the row's EntrustNo must already hold the
        /// number of that earlier entrust.
        /// </summary>
        private async void BondBidAskEntrust(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                var secuUser = user as SecuUser;

                // OrigEntrustNo and JoinInitDate are the only fields set: the earlier entrust
                // number and the bid trade date from the row.
                var request = new BondBidAskEntrustRequest(user)
                {
                    OrigEntrustNo = basketComponent.EntrustNo,
                    JoinInitDate = basketComponent.BidTradeDate,
                };

                var reply = await ((PTradeApi)secuUser.Api).BondBidAskEntrust(request);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "I";//未处理，创建状态
                }
                else
                {
                    // The new entrust number overwrites OrigEntrustNo's source field, so only the
                    // new number is keyed in entrustInfoDictionary.
                    basketComponent.EntrustNo = reply.Response.EntrustNo;
                    basketComponent.DealFlag = "I";//未处理，创建状态
                    basketComponent.EntrustErrInfo = "";

                    entrustInfoDictionary.TryAdd(basketComponent.FundAccount + "_" + basketComponent.EntrustNo, basketComponent);
                }
                _resultEntrustBlockEntr.Add(basketComponent);
            }
            else
            {
                basketComponent.DealFlag = "I";//未处理，创建状态
                basketComponent.EntrustErrInfo = "该用户不支持该委托!";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }

        /// <summary>
        /// Answers an earlier bid, identified by the row's EntrustNo, with its own amount, price
        /// and anonymity flag.
        /// </summary>
        private async void BondBidAnsEntrust(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                var secuUser = user as SecuUser;

                int amount;
                if (!int.TryParse(basketComponent.EntrustAmountStr, out amount))
                {
                    basketComponent.EntrustErrInfo = "数量类型不对!";
                    basketComponent.DealFlag = "I";//未处理，创建状态
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }
                // EntrustPrice is assigned directly here, unlike the explicit double cast in
                // BondInquiryQuoteEntrust. AnonymousFlag follows the same rule as above, where
                // only "是" gives '1'.
                var request = new BondBidAnsEntrustRequest(secuUser)
                {
                    OrigEntrustNo = basketComponent.EntrustNo,
                    EntrustAmount = amount,
                    EntrustPrice = basketComponent.EntrustPrice,
                    AnonymousFlag = basketComponent.AnonymousFlag == "是" ? '1' : '0',
                    JoinInitDate = basketComponent.BidTradeDate,
                    Remark = basketComponent.Remark
                };

                var reply = await ((PTradeApi)secuUser.Api).BondBidAnsEntrust(request);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                }
                else
                {
                    // On success, the earlier entrust number on the row is replaced by the
                    // answer's own number before the dictionary key is built.
                    basketComponent.EntrustNo = reply.Response.EntrustNo;
                    basketComponent.DealFlag = "I";//未处理，创建状态
                    basketComponent.EntrustErrInfo = "";

                    entrustInfoDictionary.TryAdd(basketComponent.FundAccount + "_" + basketComponent.EntrustNo, basketComponent);
                }
                // Runs on both reply branches, so each answered row is recorded exactly once
                // whether the reply held an error or not.
                _resultEntrustBlockEntr.Add(basketComponent);
            }
            else
            {
                basketComponent.DealFlag = "I";//未处理，创建状态
                basketComponent.EntrustErrInfo = "该用户不支持该委托!";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }


        #endregion
    }
}
