/*
 * Submits one imported basket row as a bond or strategy-scheme request through the logged-in
 * securities user's trading API, choosing the request by handler. Each handler is async void, so
 * its caller starts it and moves on. Each one checks that the user is a SecuUser, parses the row's
 * text fields, builds and awaits the request, and writes the outcome back onto the row. Accepted
 * entrusts are indexed in entrustInfoDictionary by fund account and entrust number. The row is
 * then appended to _resultEntrustBlockEntr. The confirm handlers send the row's current EntrustNo
 * as the counterpart identifier, so that field must already hold the earlier quote's number.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Security.Principal;
using System.Security.AccessControl;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using QUABERIX.Common.Models;
using TORREBEX.Plus;
using TORREBEX.WPF.Core;
using TORREBEX.WPF.Controls;
using Bribebex.Core;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Algorithm;
using Bribebex.Debug;
using CsvHelper;
using Newtonsoft.Json;
using QUABERIX.Component.Quote;
using TORREBEX.Log;
using Bribebex.TradeApi;
using Bribebex.PTrade.Stock.Basket.Models;
using System.Security.Cryptography;
using Microsoft.VisualBasic;
using DevExpress.Xpf.Grid;

namespace Bribebex.PTrade.Stock.Basket.ViewModels {
    public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification {
        /// <summary>
        /// Withdraws the algorithm scheme named by the row's AlgorithmId. Every path, including a
        /// missing securities login, sets DealFlag to state 4 and adds the row to
        /// _resultEntrustBlockEntr, so each row is recorded exactly once whatever the outcome.
        /// </summary>
        private async void WithdrawStrategyScheme(User user, BasketImportEntrustInfo basketComponent) {
			if(user is SecuUser) {
				var securities = user as SecuUser;
				var strategySchemeWithdrawRequest = new StrategySchemeWithdrawRequest(securities) {
					SchemeNo = basketComponent.AlgorithmId
				};
				// async void: callers cannot await this or observe exceptions, so completion is
				// signalled only by the row reaching _resultEntrustBlockEntr.
				var strategySchemeWithdrawReply = await securities.Api.StrategySchemeWithdraw(strategySchemeWithdrawRequest);

				// DealFlag is the same on both branches, so EntrustErrInfo is the only field that
				// separates an error from success; an empty string means the withdrawal was
				// accepted.
				if(strategySchemeWithdrawReply.HasError) {
					basketComponent.EntrustErrInfo = strategySchemeWithdrawReply.ErrorInfo;
					basketComponent.DealFlag = 4.TradeStateToDescription();
					_resultEntrustBlockEntr.Add(basketComponent);
				} else {
					basketComponent.DealFlag = 4.TradeStateToDescription();
					basketComponent.EntrustErrInfo = "";
					_resultEntrustBlockEntr.Add(basketComponent);
				}
			} else {
				basketComponent.DealFlag = 4.TradeStateToDescription();
				basketComponent.EntrustErrInfo = "未登陆证券账户, 无法进行当前操作！！！";
				_resultEntrustBlockEntr.Add(basketComponent);
			}
		}

		/// <summary>
		/// Queries bond inquiries for the row's report type, trader and investor. Unlike the other
		/// handlers, any exception is swallowed here, and then the row is never added to
		/// _resultEntrustBlockEntr.
		/// </summary>
		private async void InquiryBondEntrust(User user, BasketImportEntrustInfo basketComponent) {
			try {
				if(user is SecuUser) {
					var securities = user as SecuUser;
					var response = await securities.Api.BondInquiryEntrust(new BondInquiryEntrustRequest(securities) {
						ReportType = basketComponent.ReportType,
						TraderId = basketComponent.TraderId,
						BondInvestorId = basketComponent.BondInvestorId,
						BondInvestorType = basketComponent.BondInvestorType
					});
					
					if(response.HasError) {
						basketComponent.EntrustErrInfo = response.ErrorInfo;
						basketComponent.DealFlag = 4.TradeStateToDescription();
						_resultEntrustBlockEntr.Add(basketComponent);
					} else {
						basketComponent.DealFlag = 4.TradeStateToDescription();
						basketComponent.EntrustErrInfo = "";
						// A successful inquiry is only logged. Nothing from the reply is copied
						// onto the row, unlike the entrust handlers, which store the returned
						// EntrustNo.
						LogBondInquiryReply("", response);
						_resultEntrustBlockEntr.Add(basketComponent);
					}
				} else {
					basketComponent.DealFlag = 4.TradeStateToDescription();
					basketComponent.EntrustErrInfo = "未登陆证券账户, 无法进行当前操作！！！";
					_resultEntrustBlockEntr.Add(basketComponent);
				}
			} catch(Exception e) {
			}
		}

		/// <summary>
		/// Places a bond consult (negotiated) entrust built from the row. Parse failures are
		/// recorded on the row and end the call before any request is sent.
		/// </summary>
		private async void ConsultBondEntrust(User user, BasketImportEntrustInfo basketComponent) {
			if(user is SecuUser) {
				var securities = user as SecuUser;
				int entrustAmount = 0;
				char bsWay;

				// Int32.TryParse fails on null, empty, non-integer or out-of-range text. For
				// example, "100" becomes 100, while "1.5" or "abc" is rejected with the
				// numeric-quantity message.
				if(!Int32.TryParse(basketComponent.EntrustAmountStr, out entrustAmount)) {
					basketComponent.EntrustErrInfo = "委托数量必须为数字！！！";
					basketComponent.DealFlag = 4.TradeStateToDescription();
					_resultEntrustBlockEntr.Add(basketComponent);
					return;
				}

				// Char.TryParse succeeds only when the string is exactly one character. "1" gives
				// '1', but "", null or "12" is rejected.
				if(!Char.TryParse(basketComponent.EntrustBSStr, out bsWay)) {
					basketComponent.EntrustErrInfo = "买卖标志必须为合法的买卖标志！！！";
					basketComponent.DealFlag = 4.TradeStateToDescription();
					_resultEntrustBlockEntr.Add(basketComponent);
					return;
				}

				// The price goes through an explicit cast to double, and the row's EntrustProp is
				// sent as SettleType.
				var requestBond = new BondConsultEntrustRequest(securities) {
					ExchangeType = basketComponent.ExchangeType,
					StockCode = basketComponent.ComponentCode,
					EntrustAmount = entrustAmount,
					EntrustPrice = (double)basketComponent.EntrustPrice,
					EntrustBs = bsWay,
					TraderId = basketComponent.TraderId,
					BondInvestorId = basketComponent.BondInvestorId,
					BondInvestorType = basketComponent.BondInvestorType,
					OppoTraderId = basketComponent.OppoTraderId,
					OppoBondInvestorId = basketComponent.OppoBondInvestorId,
					CbpConferId = basketComponent.CbpconferId,
					Remark = basketComponent.Remark,
					SettleType = basketComponent.EntrustProp
				};

				var response = await securities.Api.BondConsultEntrust(requestBond);

				if(response.HasError) {
					basketComponent.EntrustErrInfo = response.ErrorInfo;
					basketComponent.DealFlag = 4.TradeStateToDescription();
					_resultEntrustBlockEntr.Add(basketComponent);
				} else {
					basketComponent.EntrustNo = response.Response.EntrustNo;
					basketComponent.DealFlag = 4.TradeStateToDescription();
					basketComponent.EntrustErrInfo = "";
					// The key joins fund account and entrust number with '@', so account "F1" and
					// number "123" give "F1@123". If that key already exists, TryAdd leaves the
					// earlier row in place and this row is not indexed.
					entrustInfoDictionary.TryAdd(basketComponent.FundAccount + "@" + basketComponent.EntrustNo, basketComponent);

					_resultEntrustBlockEntr.Add(basketComponent);
				}
			} else {
				basketComponent.DealFlag = 4.TradeStateToDescription();
				basketComponent.EntrustErrInfo = "未登陆证券账户, 无法进行当前操作！！！";
				_resultEntrustBlockEntr.Add(basketComponent);
			}
		}

		/// <summary>
		/// Confirms a consult entrust. It identifies the quote only by the row's current EntrustNo
		/// and the one-character report type.
		/// </summary>
		private async void ConfirmBondConsultEntrust(User user, BasketImportEntrustInfo basketComponent) {
			if(user is SecuUser) {
				var securities = user as SecuUser;

				char tradeReportType;
				// BidDealWay must be a single character, and that character is sent unchanged as
				// TradeReportType.
				if(!Char.TryParse(basketComponent.BidDealWay, out tradeReportType)) {
					basketComponent.EntrustErrInfo = "交易报价方式必须为单字符！！！";
					basketComponent.DealFlag = 4.TradeStateToDescription();
					_resultEntrustBlockEntr.Add(basketComponent);
					return;
				}

				// ExecId is taken from EntrustNo, so the row must already carry the number of the
				// consult being confirmed.
				var consuRequest = new BondConsultComfirmEntrustRequest(securities) {
					ExecId = basketComponent.EntrustNo,
					TradeReportType = tradeReportType
				};

				var response = await securities.Api.BondConsultComfirmEntrust(consuRequest);
				
				if(response.HasError) {
					basketComponent.EntrustErrInfo = response.ErrorInfo;
					basketComponent.DealFlag = 4.TradeStateToDescription();
					_resultEntrustBlockEntr.Add(basketComponent);
				} else {
					// On success, EntrustNo is replaced by the confirmation's number. The
					// dictionary entry below is keyed by that new number, not by the original
					// quote number.
					basketComponent.EntrustNo = response.Response.EntrustNo;
					basketComponent.DealFlag = 4.TradeStateToDescription();
					basketComponent.EntrustErrInfo = "";
					entrustInfoDictionary.TryAdd(basketComponent.FundAccount + "@" + basketComponent.EntrustNo, basketComponent);

					_resultEntrustBlockEntr.Add(basketComponent);
				}
			} else {
				basketComponent.DealFlag = 4.TradeStateToDescription();
				basketComponent.EntrustErrInfo = "未登陆证券账户, 无法进行当前操作！！！";
				_resultEntrustBlockEntr.Add(basketComponent);
			}
		}

		/// <summary>
		/// Places a bond click entrust. It uses the same quantity and side parsing as the consult
		/// handler but a smaller request with no counterparty fields.
		/// </summary>
		private async void ClickBondEntrust(User user, BasketImportEntrustInfo basketComponent) {
			if(user is SecuUser) {
				var securities = user as SecuUser;
				int entrustAmount;
				char entrustBs;

				if(!Int32.TryParse(basketComponent.EntrustAmountStr, out entrustAmount)) {
					basketComponent.EntrustErrInfo = "委托数量必须为数字！！！";
					basketComponent.DealFlag = 4.TradeStateToDescription();
					_resultEntrustBlockEntr.Add(basketComponent);
					return;
				}

				if(!Char.TryParse(basketComponent.EntrustBSStr, out entrustBs)) {
					basketComponent.EntrustErrInfo = "买卖标志必须为合法的买卖标志！！！";
					basketComponent.DealFlag = 4.TradeStateToDescription();
					_resultEntrustBlockEntr.Add(basketComponent);
					return;
				}

				// AnonymousFlag becomes '1' only when the row's text is exactly "匿名"; any other
				// value, including null, sends '0'.
				var requestBond = new BondClickEntrustRequest(securities) {
					ExchangeType = basketComponent.ExchangeType,
					StockCode = basketComponent.ComponentCode,
					EntrustAmount = entrustAmount,
					EntrustPrice = (double)basketComponent.EntrustPrice,
					EntrustBs = entrustBs,
					TraderId = basketComponent.TraderId,
					BondInvestorId = basketComponent.BondInvestorId,
					AnonymousFlag = (basketComponent.AnonymousFlag == "匿名" ? '1' : '0'),
					SettleType = basketComponent.EntrustProp
				};

				var response = await securities.Api.BondClickEntrust(requestBond);

				if(response.HasError) {
					basketComponent.EntrustErrInfo = response.ErrorInfo;
					basketComponent.DealFlag = 4.TradeStateToDescription();
					_resultEntrustBlockEntr.Add(basketComponent);
				} else {
					basketComponent.EntrustNo = response.Response.EntrustNo;
					basketComponent.DealFlag = 4.TradeStateToDescription();
					basketComponent.EntrustErrInfo = "";
					entrustInfoDictionary.TryAdd(basketComponent.FundAccount + "@" + basketComponent.EntrustNo, basketComponent);

					_resultEntrustBlockEntr.Add(basketComponent);
				}
			} else {
				basketComponent.DealFlag = 4.TradeStateToDescription();
				basketComponent.EntrustErrInfo = "未登陆证券账户, 无法进行当前操作！！！";
				_resultEntrustBlockEntr.Add(basketComponent);
			}
		}

		/// <summary>
		/// Responds to an existing click quote. The quantity and side are parsed the same way as
		/// when placing one.
		/// </summary>
		private async void ConfirmBondClickEntrust(User user, BasketImportEntrustInfo basketComponent) {
			if(user is SecuUser) {
				var securities = user as SecuUser;
				int entrustAmount;
				char entrustBs;

				if(!Int32.TryParse(basketComponent.EntrustAmountStr, out entrustAmount)) {
					basketComponent.EntrustErrInfo = "委托数量必须为数字！！！";
					basketComponent.DealFlag = 4.TradeStateToDescription();
					_resultEntrustBlockEntr.Add(basketComponent);
					return;
				}

				// The side field is checked with Char.TryParse, but its failure text is the
				// report-type message used by the consult confirmation.
				if(!Char.TryParse(basketComponent.EntrustBSStr, out entrustBs)) {
					basketComponent.EntrustErrInfo = "交易报价方式必须为单字符！！！";
					basketComponent.DealFlag = 4.TradeStateToDescription();
					_resultEntrustBlockEntr.Add(basketComponent);
					return;
				}

				// QuoteId is the row's current EntrustNo, and SettlePeriod is sent only by this
				// handler.
				var requestBond = new BondClickRspEntrustRequest(securities) {
					StockCode = basketComponent.ComponentCode,  
					ExchangeType = basketComponent.ExchangeType, 
					EntrustAmount = entrustAmount, 
					EntrustPrice = (double)basketComponent.EntrustPrice,
					EntrustBs = entrustBs,
					QuoteId = basketComponent.EntrustNo,
					SettleType = basketComponent.EntrustProp,
					SettlePeriod = basketComponent.SettlePeriod
				};

				var response = await securities.Api.BondClickComfirmEntrust(requestBond);

				if(response.HasError) {
					basketComponent.EntrustErrInfo = response.ErrorInfo;
					basketComponent.DealFlag = 4.TradeStateToDescription();
					_resultEntrustBlockEntr.Add(basketComponent);
				} else {
					// A successful reply overwrites EntrustNo with the new entrust number, so the
					// quote number that was sent is no longer kept on the row.
					basketComponent.EntrustNo = response.Response.EntrustNo;
					basketComponent.DealFlag = 4.TradeStateToDescription();
					basketComponent.EntrustErrInfo = "";
					entrustInfoDictionary.TryAdd(basketComponent.FundAccount + "@" + basketComponent.EntrustNo, basketComponent);

					_resultEntrustBlockEntr.Add(basketComponent);
				}
			} else {
				basketComponent.DealFlag = 4.TradeStateToDescription();
				basketComponent.EntrustErrInfo = "未登陆证券账户, 无法进行当前操作！！！";
				_resultEntrustBlockEntr.Add(basketComponent);
			}
		}
    }
}
