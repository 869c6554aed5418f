/*
 * Submits and cancels manually imported basket rows for swap accounts through the account's Api,
 * either one row per call or as one batch call. Every path ends by marking the rows as processed
 * and appending them to _resultEntrustBlockEntr, with error text or an empty string in
 * EntrustErrInfo. Successful submissions are also recorded in entrustInfoDictionary under the key
 * "FundAccount_EntrustNo". All four methods are async void, so a caller cannot await them. Their
 * outcome is visible only through these shared collections and the mutated row objects.
 */
using CsvHelper;
using DevExpress.Xpf.Grid;
using TORREBEX.Plus;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using Microsoft.Win32;
using Newtonsoft.Json;
using Bribebex.PTrade.Algorithm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration.Install;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using DelegateCommand = Bribebex.WPF.Core.DelegateCommand;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Every path ends by adding the row to _resultEntrustBlockEntr exactly once, with DealFlag set
        /// to processed and EntrustErrInfo holding either the failure text or an empty string.
        /// </summary>
        private async void ManualImportEntrustNormal(User user, BasketImportEntrustInfo basketComponent)
        {
            // Rejects the row before any type check or request when its fund account matches no
            // ContractId in SwapUser.TradeData.ContractInfos.
            if (!SwapUser.TradeData.ContractInfos.Any(s => s.ContractId == basketComponent.FundAccount))
            {
                basketComponent.DealFlag = "已处理";
                basketComponent.EntrustErrInfo = "无效的资金账号";
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }
            if (user is SwapUser)
            {
                var userSelf = user as SwapUser;
                // EntrustInfoCheckData returns (passed, message). On failure its message becomes
                // the row's error text in the else branch below, and no order is sent.
                Tuple<bool, string> result = await EntrustInfoCheckData(basketComponent, userSelf);
                if (result.Item1)
                {
                    // Unparsable side or order-type text falls back to 0. For example,
                    // EntrustBSStr "1" gives OrderSide 1 and "abc" gives 0. QuoteNo is sent both
                    // as QuoteNo and as EntrustReference. Price and amount are cast from the row's
                    // values, so a fractional amount such as 100.7 is truncated to 100.
                    var req = new SwapSecuEntrustRequest(userSelf)
                    {
                        ExchangeType = basketComponent.ExchangeType,
                        SecurityCode = basketComponent.ComponentCode,
                        EntrustPrice = (double)basketComponent.EntrustPrice,
                        EntrustAmount = (int)basketComponent.EntrustAmount,
                        OrderSide = int.TryParse(basketComponent.EntrustBSStr, out int orderSide) ? orderSide : 0,
                        OrderType = int.TryParse(basketComponent.EntrustProp, out int orderType) ? orderType : 0,
                        ContractId = basketComponent.FundAccount,
                        AssetProp = user.AssetProp,
                        PtEntrustSrc = TradeMenuId,
                        OpStation = GetOpStation(userSelf),
                        QuoteNo = basketComponent.QuoteNo,
                        AlgoParam = basketComponent.SwapParamStr,
                        Remark = basketComponent.Remark,
                        TouchMode = basketComponent.BusinClassStr,
                        EntrustReference = basketComponent.QuoteNo,
                        ProductionName = basketComponent.AdditionalInfo,
                        MoneyType = basketComponent.MoneyType
                    };

                    Reply<SwapSecuEntrustResponse> apiResult = await userSelf.Api.SwapSecuEntrust(req);
                    if (apiResult.HasError)
                    {
                        basketComponent.EntrustErrInfo = apiResult.ErrorInfo;
                        basketComponent.DealFlag = "已处理";
                        _resultEntrustBlockEntr.Add(basketComponent);
                    }
                    else
                    {
                        // The returned OrderId becomes the row's EntrustNo and part of the
                        // dictionary key. For example, account "A1" with order "123" gives
                        // "A1_123". With TryAdd, a key that already exists keeps its earlier row,
                        // but this row is still added to the results.
                        basketComponent.EntrustNo = apiResult.Response.OrderId;
                        basketComponent.DealFlag = "已处理";
                        basketComponent.EntrustErrInfo = "";
                        basketComponent.EntrustStatus = '0';
                        entrustInfoDictionary.TryAdd(basketComponent.FundAccount + "_" + basketComponent.EntrustNo, basketComponent);
                        _resultEntrustBlockEntr.Add(basketComponent);
                    }
                   
                }
                else
                {
                    basketComponent.EntrustErrInfo = result.Item2;
                    basketComponent.DealFlag = "已处理";
                    _resultEntrustBlockEntr.Add(basketComponent);
                }
            }
            else
            {
                basketComponent.DealFlag = "已处理";
                basketComponent.EntrustErrInfo = "账户类型不支持";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }

        /// <summary>
        /// Cancels one order, identified by the row's FundAccount and EntrustNo. The original quote
        /// number goes in EntrustReference, and the exchange and code are sent alongside. Non-swap
        /// users get the unsupported-account text without any request.
        /// </summary>
        private async void WithDrawEntrust(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SwapUser swapUser)
            {
                var req = new SwapSecuWithdrawRequest(swapUser)
                {
                    ContractId = basketComponent.FundAccount,
                    OrderId = basketComponent.EntrustNo,
                    PtEntrustSrc = TradeMenuId,
                    EntrustReference = basketComponent.OriQuoteNo,
                    ExchangeType = basketComponent.ExchangeType,
                    StockCode = basketComponent.ComponentCode
                };
                
                Reply<SwapSecuWithdrawResponse> result = await swapUser.Api.SwapSecuWithdraw(req);
                if (result.HasError)
                {
                    basketComponent.EntrustErrInfo = result.ErrorInfo;
                    basketComponent.DealFlag = "已处理";
                    _resultEntrustBlockEntr.Add(basketComponent);
                }
                else
                {
                    // A successful cancel only clears the error text. EntrustStatus and
                    // entrustInfoDictionary are left unchanged here.
                    basketComponent.DealFlag = "已处理";
                    basketComponent.EntrustErrInfo = "";
                    _resultEntrustBlockEntr.Add(basketComponent);
                }
            }
            else
            {
                basketComponent.DealFlag = "已处理";
                basketComponent.EntrustErrInfo = "账户类型不支持";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }
        /// <summary>
        /// Sends all rows as one batch order in the direction given by entrustBs. Shared header
        /// fields such as exchange, code, price, algo parameters and order type come from the first
        /// row only, so differing values in later rows are not sent. Only account, amount, quote
        /// number and direction are sent per row.
        /// </summary>
        private async void ManualImportEntrustInfo(User user, List<BasketImportEntrustInfo> infos, int entrustBs)
        {
            if (IsFundAccountValid(infos))
            {
                // The cast is not checked, unlike the single-row path. A non-swap user leaves
                // swapUser null.
                SwapUser swapUser = user as SwapUser;
                var firstInfo = infos.FirstOrDefault();
                var req = new SwapSecuBatchEntrustRequest(swapUser)
                {
                    ExchangeType = firstInfo.ExchangeType,
                    SecurityCode = firstInfo.ComponentCode,
                    EntrustPrice = (double)firstInfo.EntrustPrice,
                    OpStation = GetOpStation(swapUser),
                    AlgoParam = firstInfo.SwapParamStr,
                    Remark = firstInfo.Remark,
                    TouchMode = firstInfo.BusinClassStr,
                    MoneyType = firstInfo.MoneyType,
                    SwapOrderSide = entrustBs,
                    SwapOrderType = int.TryParse(firstInfo.EntrustProp, out int order) ? order : 0
                };

                // Adds one tuple per row, in list order. Duplicate fund accounts produce separate
                // tuples.
                foreach (var info in infos)
                {
                    req.SwapEntrustClob.Add(new Tuple<string, int, string, string>(
                        info.FundAccount,
                        (int)info.EntrustAmount,
                        info.QuoteNo, // 元素3：quoteNo
                        entrustBs.ToString() // the batch's direction (the fourth packed field, entrust_directions)
                    ));
                }
                Reply<SwapSecuBatchEntrustResponse> result = await swapUser.Api.SwapSecuBatchEntrust(req);
                if (result.HasError)
                {
                    // A batch-level error fails every row with the same message.
                    foreach (var info in infos)
                    {
                        info.EntrustErrInfo = result.ErrorInfo;
                        info.DealFlag = "已处理";
                        _resultEntrustBlockEntr.Add(info);
                    }
                }
                else
                {
                    // Works on a copy so that removing matched rows does not alter infos. Each row
                    // can therefore be claimed by only one response. Example: rows [X, X, Y] and
                    // responses with ContractIds X, X give the first two rows order numbers, and Y
                    // stays unmatched.
                    var waiting = infos.ToList();
                    foreach (var response in result.Result)
                    {

                        // Each response is matched back to a row by fund account alone, taking the
                        // first row with that ContractId not yet matched, as the reply carries no other key tying
                        // it to a row.
                        var info = waiting.FirstOrDefault(e => e.FundAccount == response.ContractId);
                        if (info != null)
                        {
                            waiting.Remove(info);
                            info.EntrustNo = response.EntrustNo;
                            info.DealFlag = "已处理";
                            info.EntrustErrInfo = "";
                            // Matched batch rows get status '2', whereas the single-row path sets
                            // '0'.
                            info.EntrustStatus = '2';
                            entrustInfoDictionary.TryAdd(info.FundAccount + "_" + info.EntrustNo, info);
                            _resultEntrustBlockEntr.Add(info);
                        }
                    }
                    // Rows still carrying the waiting-to-entrust flag got no response. Matched
                    // rows already hold the processed flag, so they are skipped, and each row is
                    // added at most once. The unmatched rows receive the special-order failure
                    // message.
                    foreach (var info in infos)
                    {
                        if (info.DealFlag == ResourceHelper.GetString(StringResources.WaitEntrust))
                        {
                            info.EntrustErrInfo = ResourceHelper.GetString(StringResources.SpecialOrderEntrusFailed);
                            info.DealFlag = "已处理";
                            _resultEntrustBlockEntr.Add(info);
                        }
                    }

                }
            }
            else
            {
                // When IsFundAccountValid fails, every row in the batch is rejected, not just the
                // invalid ones.
                foreach (var component in infos)
                {
                    component.DealFlag = "已处理";
                    component.EntrustErrInfo = "无效的资金账号";
                    _resultEntrustBlockEntr.Add(component);
                }
            }
        }

        /// <summary>
        /// Cancels all rows' orders in one request. It uses the user's FundAccount rather than each
        /// row's account, and sends the EntrustNo values in list order.
        /// </summary>
        private async void ManualWithDrawEntrustInfo(List<BasketImportEntrustInfo> infos, User user)
        {
            SwapUser swapUser = user as SwapUser;
            var req = new SwapBatchWithdrawRequest(swapUser)
            {
                FundAccount = user.FundAccount
            };
            foreach (var item in infos)
            {
                req.EntrustNoList.Add(item.EntrustNo);
            }
            var result = await swapUser.Api.SwapBatchWithdraw(req);
            
            // The reply is treated as all-or-nothing. On error every row gets the same message,
            // and otherwise every row is marked processed with empty error text, without
            // inspecting per-order results.
            if (result.HasError)
            {
                foreach (var info in infos)
                {
                    info.EntrustErrInfo = result.ErrorInfo;
                    info.DealFlag = "已处理";
                    _resultEntrustBlockEntr.Add(info);
                }
            }
            else
            {
                foreach (var info in infos)
                {
                    info.DealFlag = "已处理";
                    info.EntrustErrInfo = "";
                    _resultEntrustBlockEntr.Add(info);
                }
            }
        }

    }
}
