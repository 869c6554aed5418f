/*
 * Sends one imported basket line at a time as a refinancing-lending order, a lending withdrawal, a
 * lending extension confirmation, an algorithm scheme order, a scheme force-cancel or a
 * smart-strategy scheme entrust. Each method checks that the user is a SecuUser, builds the
 * request from fields of the BasketImportEntrustInfo line, awaits the trade API and writes the
 * outcome back onto the same line. Each path that returns normally marks the line with
 * DealFlagProcessed and appends it once to _resultEntrustBlockEntr, whether it failed or
 * succeeded. Only lending and scheme orders also register the line in entrustInfoDictionary. The
 * methods are async void, so callers cannot await them, and lines reach _resultEntrustBlockEntr as
 * replies arrive rather than in call order.
 */
using System;
using System.Collections.Generic;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using System.Collections.Concurrent;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// 篮子的自动导入视图
    /// </summary>
    public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        #region 前台绑定对象

        /// <summary>
        /// 用户集合对应的篮子导入信息字典
        /// </summary>
        public ConcurrentDictionary<string, BasketImportEntrustInfo> entrustInfoDictionary = new ConcurrentDictionary<string, BasketImportEntrustInfo>();

        #endregion

        /// <summary>
        /// DealFlagProcessed marks a line as finished whatever the result, and the error texts go
        /// into EntrustErrInfo when no request could be sent.
        /// </summary>
        private const string DealFlagProcessed = "[deal-flag-processed]";
        private const string EntrustAmountErrorText = "[entrust-amount-error]";
        private const string NotSecuUserErrorText = "[not-secu-user-error]";
        private const string KeySeparator = "[key-separator]";
        private const string RefBusiCodeNormal = "[ref-busi-code-normal]";
        private const string RefBusiCodeConfer = "[ref-busi-code-confer]";
        private const string RetryAlgoType = "[retry-algo-type]";

        /// <summary>
        /// 转融券出借委托
        /// </summary>
        private async void RefStkLendEntrust(User user, BasketImportEntrustInfo basketComponent)
        {
            // A user that is not a SecuUser gets no request at all; the else branch only marks the
            // line processed with NotSecuUserErrorText.
            if (user is SecuUser)
            {
                SecuUser secuUser = user as SecuUser;
                int entrustAmount;
                // The amount must parse as an int: "1000" gives 1000, but "", "1000.5" or a value
                // above int.MaxValue fails, and the line is closed with EntrustAmountErrorText
                // before any request is built.
                if (!int.TryParse(basketComponent.EntrustAmountStr, out entrustAmount))
                {
                    basketComponent.EntrustErrInfo = EntrustAmountErrorText;
                    basketComponent.DealFlag = DealFlagProcessed;
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }

                RefStkLendRequest request = new RefStkLendRequest(secuUser) { ExchangeType = basketComponent.ExchangeType };
                request.CbpconferId = basketComponent.CbpconferId;
                request.EntrustAmount = entrustAmount;
                request.StockCode = basketComponent.ComponentCode;
                request.RefTerm = basketComponent.RefTerm;
                request.QuoteNo = basketComponent.QuoteNo;
                // For lending lines the price column carries the base rate, converted to double
                // for the request.
                request.RefbaseRate = (double)basketComponent.EntrustPrice;
                // The business code follows the conference id: a null or empty CbpconferId gives
                // RefBusiCodeNormal, and any other value, even whitespace, gives
                // RefBusiCodeConfer.
                if (string.IsNullOrEmpty(basketComponent.CbpconferId))
                {
                    request.RefbusiCode = RefBusiCodeNormal;
                }
                else
                {
                    request.RefbusiCode = RefBusiCodeConfer;
                }

                // Lending, withdrawal, extension and scheme calls need the PTradeApi type, so the
                // cast throws if the user's Api is some other implementation. The lending goes out as
                // 040's lending screen sends it (FUNC_REFSTK_LEND), whose fields are the ones set here.
                Reply<RefStkLendResponse> reply = await ((PTradeApi)secuUser.Api).RefStkLendAsync(request);
                // On an error reply the line keeps its imported EntrustNo and gets the server's
                // error text.
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = DealFlagProcessed;
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }

                // On success the line takes the new entrust number and status '0', and its error
                // text is cleared. With fund account F and entrust number N it is then filed under
                // F + KeySeparator + N for later lookup.
                basketComponent.EntrustNo = reply.Response.EntrustNo;
                basketComponent.DealFlag = DealFlagProcessed;
                basketComponent.EntrustErrInfo = "";
                basketComponent.EntrustStatus = '0';
                entrustInfoDictionary.TryAdd(basketComponent.FundAccount + KeySeparator + basketComponent.EntrustNo, basketComponent);
                _resultEntrustBlockEntr.Add(basketComponent);
            }
            else
            {
                basketComponent.DealFlag = DealFlagProcessed;
                basketComponent.EntrustErrInfo = NotSecuUserErrorText;
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }

        /// <summary>
        /// 转融券出借撤单
        /// </summary>
        private async void RefStkWithdrawEntrust(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                SecuUser secuUser = user as SecuUser;
                // Only the entrust number from the line is sent; the withdrawal reply gives no new
                // number, so EntrustNo is left as imported. It is the lending's cancel (FUNC_REFSTK_WITHDRAW).
                RefLendWithdrawRequest request = new RefLendWithdrawRequest(secuUser) { EntrustNo = basketComponent.EntrustNo };
                // A successful withdrawal touches neither EntrustStatus nor entrustInfoDictionary;
                // it only clears the error text.
                Reply<RefLendWithdrawResponse> reply = await ((PTradeApi)secuUser.Api).RefLendWithdraw(request);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = DealFlagProcessed;
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }

                basketComponent.DealFlag = DealFlagProcessed;
                basketComponent.EntrustErrInfo = "";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
            else
            {
                basketComponent.DealFlag = DealFlagProcessed;
                basketComponent.EntrustErrInfo = NotSecuUserErrorText;
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }

        /// <summary>
        /// 转融券展期确认
        /// </summary>
        private async void RefExtConfirmEntrust(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                SecuUser secuUser = user as SecuUser;
                // The extension request takes the contract ids from OrigReportID and OppReportID
                // and its rate from ExpireYearRate, not from EntrustPrice as lending does.
                RefExtConfirmRequest request = new RefExtConfirmRequest(secuUser);
                request.CbpconferId = basketComponent.CbpconferId;
                request.CompactId = basketComponent.OrigReportID;
                request.OppcsfcCompactId = basketComponent.OppReportID;
                request.RefbaseRate = basketComponent.ExpireYearRate;
                request.RefTerm = basketComponent.RefTerm;
                // The amount comes from the numeric EntrustAmount through an explicit narrowing
                // cast, not from the parsed EntrustAmountStr used by lending.
                request.EntrustAmount = (int)basketComponent.EntrustAmount;
                Reply<RefExtConfirmResponse> reply = await ((PTradeApi)secuUser.Api).RefExtConfirm(request);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = DealFlagProcessed;
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }

                basketComponent.DealFlag = DealFlagProcessed;
                // The reply's entrust number is stored, but unlike lending the line gets no
                // EntrustStatus and is not added to entrustInfoDictionary.
                basketComponent.EntrustNo = reply.Response.EntrustNo;
                basketComponent.EntrustErrInfo = "";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
            else
            {
                basketComponent.DealFlag = DealFlagProcessed;
                basketComponent.EntrustErrInfo = NotSecuUserErrorText;
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }

        /// <summary>
        /// 算法方案下单
        /// </summary>
        private async void SchemeOrderEntrust(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                SecuUser secuUser = user as SecuUser;
                // The request is built from the same user object, and AlgoType is cast to int to
                // select the strategy.
                SchemeOrderRequest request = new SchemeOrderRequest(user)
                {
                    StrategyId = (int)basketComponent.AlgoType,
                    StrategyParams = basketComponent.StrategyParams,
                    SchemeStocks = basketComponent.SchemeStocks
                };
                // The operating-station string comes from GetOpStation for this SecuUser.
                request.OpStation = GetOpStation(secuUser);
                Reply<SchemeOrderResponse> reply = await ((PTradeApi)secuUser.Api).SchemeOrder(request);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = DealFlagProcessed;
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }

                // The numeric scheme code is kept as text in AlgorithmId. That text is the key
                // suffix here and is parsed back to a number by SchemeForceCancelEntrust.
                basketComponent.AlgorithmId = reply.Response.SchemeCode.ToString();
                basketComponent.DealFlag = DealFlagProcessed;
                basketComponent.EntrustErrInfo = "";
                entrustInfoDictionary.TryAdd(basketComponent.FundAccount + KeySeparator + basketComponent.AlgorithmId, basketComponent);
                _resultEntrustBlockEntr.Add(basketComponent);
            }
            else
            {
                basketComponent.DealFlag = DealFlagProcessed;
                basketComponent.EntrustErrInfo = NotSecuUserErrorText;
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }

        /// <summary>
        /// 算法方案强制撤单
        /// </summary>
        private async void SchemeForceCancelEntrust(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                SecuUser secuUser = user as SecuUser;
                // AlgorithmId is parsed with long.Parse, so an empty or non-numeric value throws
                // before any request is sent, and the line is then never added to the result
                // collection.
                List<string> schemeCodes = new List<string>() { basketComponent.AlgorithmId };
                SchemeForceCancelRequest request = new SchemeForceCancelRequest(secuUser);
                request.SchemeCodes = schemeCodes.ConvertAll(long.Parse);
                // The first attempt goes out with an empty AlgoType. If it fails, the same request
                // object is resent once with RetryAlgoType.
                request.AlgoType = "";
                Reply<SchemeForceCancelResponse> reply = await ((PTradeApi)secuUser.Api).SchemeForceCancel(request);
                if (reply.HasError)
                {
                    request.AlgoType = RetryAlgoType;
                    Reply<SchemeForceCancelResponse> retryReply = await ((PTradeApi)secuUser.Api).SchemeForceCancel(request);
                    // If both attempts fail, the error shown comes from the first reply, not the
                    // retry. If either attempt succeeds, the error text is cleared.
                    if (retryReply.HasError)
                    {
                        basketComponent.EntrustErrInfo = reply.ErrorInfo;
                        basketComponent.DealFlag = DealFlagProcessed;
                        _resultEntrustBlockEntr.Add(basketComponent);
                    }
                    else
                    {
                        basketComponent.DealFlag = DealFlagProcessed;
                        basketComponent.EntrustErrInfo = "";
                        _resultEntrustBlockEntr.Add(basketComponent);
                    }
                }
                else
                {
                    basketComponent.DealFlag = DealFlagProcessed;
                    basketComponent.EntrustErrInfo = "";
                    _resultEntrustBlockEntr.Add(basketComponent);
                }
            }
            else
            {
                basketComponent.DealFlag = DealFlagProcessed;
                basketComponent.EntrustErrInfo = NotSecuUserErrorText;
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }

        /// <summary>
        /// 智能策略方案委托
        /// </summary>
        private async void StrategySchemeEntrust(User user, BasketImportEntrustInfo basketComponent)
        {
            // Here the API is called through the Api property's own type, without the PTradeApi
            // cast used above, so any Api implementation that offers StrategySchemeEntrust works.
            SecuUser secuUser = user as SecuUser;
            if (secuUser != null)
            {
                StrategySchemeEntrustRequest request = new StrategySchemeEntrustRequest(secuUser)
                {
                    StrategyNo = (int)basketComponent.AlgoType,
                    SchemeCodeInfos = basketComponent.SmartStocks,
                    StrategyParam = basketComponent.ParamStr
                };
                Reply<StrategySchemeEntrustResponse> reply = await secuUser.Api.StrategySchemeEntrust(request);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = DealFlagProcessed;
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }

                // The returned scheme number becomes AlgorithmId, but this line is not registered
                // in entrustInfoDictionary.
                basketComponent.AlgorithmId = reply.Response.SchemeNo;
                basketComponent.DealFlag = DealFlagProcessed;
                basketComponent.EntrustErrInfo = "";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
            else
            {
                basketComponent.DealFlag = DealFlagProcessed;
                basketComponent.EntrustErrInfo = NotSecuUserErrorText;
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }
    }
}
