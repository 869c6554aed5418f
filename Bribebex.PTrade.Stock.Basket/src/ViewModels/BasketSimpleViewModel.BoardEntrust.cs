/*
 * Sends each imported basket line to the trade API as an order or cancel request chosen by its
 * market, and records failures on the line. Most send paths build a request from the line's
 * fields, create a fresh request id, register the line in _singleEntrustResultInfosByReference
 * under that id, mark it with the in-progress DealFlag (lookup 5058) and then call the
 * asynchronous API. When the user is not of the kind a path needs, the line is instead given the
 * failure DealFlag (lookup 7004), queued on _delayedCompleteInfoCol and logged. Errors reported
 * for a request are packed by OnEntrustOrCancelErrInfo into ErrorMessage values on
 * _messageCollection. DealErrMessage maps such a message back to its line through the request id,
 * records the text, queues the line and drops the id. The cached entrust ways secuEntrustWay and
 * creditEntrustWay are shared by every request built here.
 */
using System;
using System.Runtime.CompilerServices;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
	public partial class BasketSimpleViewModel
	{
		/// <summary>
		/// 错误消息处理
		/// </summary>
		/// <param name="b">错误消息</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DealErrMessage(ErrorMessage b)
		{
			// The same out variable is reused by the TryRemove call at the end, whose result is
			// not needed.
			BasketImportEntrustInfo info;
			// Only errors whose RequestId is still registered are handled; an id that was never
			// added, or was already removed, is ignored without any change to a line.
			if (_singleEntrustResultInfosByReference.TryGetValue(b.RequestId, out info))
			{
				// RemoveCrdSuccessEntrust sends a cancel only when the line has a CompactId, and
				// registers that cancel under a new request id mapped to this same line, so that
				// id stays in the map after the removal below.
				if (info.EntrustBs == EntrustBsEnum.CrdCollRet)
				{
					// 委托失败删除信用融资归还中成功的委托
					RemoveCrdSuccessEntrust(info);
				}
				// Only for these two function numbers is the error text also kept in
				// WithdrawErrorInfo; EntrustErrInfo below is set for every handled error.
				if (b.FunctionNo == 362201 || b.FunctionNo == 362212)
				{
					info.WithdrawErrorInfo = b.ErrorInfo;
				}
				// The format string from lookup 7810 receives ErrorNo and ErrorInfo as its two
				// arguments; the result is reused in the log line below.
				info.EntrustErrInfo = string.Format(xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7810), b.ErrorNo, b.ErrorInfo);
				// This is the same DealFlag value that every local failure branch in this file
				// assigns.
				info.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
				_delayedCompleteInfoCol.Add(info);
				ImportLog(string.Format(xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(11730), info.FundAccount, info.ComponentCode, info.EntrustErrInfo));
				// Removing the id last means a second error for the same request id finds nothing
				// and changes nothing.
				_singleEntrustResultInfosByReference.TryRemove(b.RequestId, out info);
			}
		}

		/// <summary>
		/// 委托或撤单失败，放入错误消息队列等待处理
		/// </summary>
		/// <param name="errorNo">错误码</param>
		/// <param name="errorInfo">错误信息</param>
		/// <param name="funcNo">功能号</param>
		/// <param name="requestId">请求编号</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnEntrustOrCancelErrInfo(int errorNo, string errorInfo, int funcNo, int requestId)
		{
			// Nothing on the line changes here; the error is only queued, and DealErrMessage does
			// the line update for an ErrorMessage by matching RequestId against the id given to
			// the failed API call.
			var errinfo = new ErrorMessage
			{
				ErrorInfo = errorInfo,
				ErrorNo = errorNo,
				FunctionNo = funcNo,
				RequestId = requestId
			};
			_messageCollection.Add(errinfo);
		}

		/// <summary>
		/// 场内基金委托
		/// </summary>
		/// <param name="basketComponent">篮子成分</param>
		/// <param name="user">用户</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnExchangeFundEntrust(BasketImportEntrustInfo basketComponent, User user)
		{
			if (user is SecuUser)
			{
				var su = user as SecuUser;
				// While secuEntrustWay is 0 it is fetched from TradeHelper.GetMenuEntrustWay and
				// stored, so later requests reuse it; if the helper returns 0 it is fetched again
				// next time. Amount and price are cast to Int32 and Double.
				var request = new EntrustRequest(su) { OpEntrustWay = secuEntrustWay != 0 ? secuEntrustWay : (secuEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, su)), ExchangeType = basketComponent.ExchangeType, StockCode = basketComponent.ComponentCode, EntrustAmount = (Int32)basketComponent.EntrustAmount, EntrustPrice = (Double)basketComponent.EntrustPrice, EntrustBs = basketComponent.EntrustBS, EntrustProp = basketComponent.EntrustProp, QuoteNo = basketComponent.QuoteNo, AccountCode = basketComponent.AccountCode, AssetNo = basketComponent.AssetNo, CombiNo = basketComponent.CombiNo, PtEntrustSrc = TradeMenuId, OpStation = GetOpStation(su) };

				// Each request gets its own id, which is the key that ties any later error back to
				// this line.
				var requestId = RequestId.New();
				// 设置请求，委托处理中
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(5058);
				basketComponent.EntrustErrInfo = "";
				// Registration happens before the send, so an error for this id handled by
				// DealErrMessage can find the line.
				_singleEntrustResultInfosByReference.TryAdd(requestId, basketComponent);
				su.Api.EntrustAsync(request, requestId);
				
				// Only the exchange fund, international board stock and third board entrust paths
				// also register the id with DataService.AddRequest.
				DataService.AddRequest(su, requestId);
			}
			else
			{
				// A user that is not a SecuUser cannot take this request; the line fails locally
				// with message lookup 7988 and is logged with lookup 11730 formatted from fund
				// account, component code and error text. No request id is created, so
				// DealErrMessage never sees this line.
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
				basketComponent.EntrustErrInfo = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7988);
				_delayedCompleteInfoCol.Add(basketComponent);
				ImportLog(string.Format(xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(11730), basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
			}
		}

		/// <summary>
		/// 国际板股票委托
		/// </summary>
		/// <param name="basketComponent">篮子成分</param>
		/// <param name="user">用户</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnInterBoardStkEntrust(BasketImportEntrustInfo basketComponent, User user)
		{
			// The entrust property must be listed in Configs.StockBoardTrdEntrustProp; otherwise
			// the line fails before the user is checked, with message lookup 8032 instead of 7988.
			if (Configs.StockBoardTrdEntrustProp.Contains(basketComponent.EntrustProp))
			{
				if (user is SecuUser)
				{
					var su = user as SecuUser;
					// Unlike the fund path, MaxPriceLevels is carried over from the line and the
					// request goes to HKEntrustAsync.
					var request = new EntrustRequest(su) { OpEntrustWay = secuEntrustWay != 0 ? secuEntrustWay : (secuEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, su)), ExchangeType = basketComponent.ExchangeType, StockCode = basketComponent.ComponentCode, EntrustPrice = (Double)basketComponent.EntrustPrice, EntrustAmount = (Int32)basketComponent.EntrustAmount, EntrustBs = basketComponent.EntrustBS, EntrustProp = basketComponent.EntrustProp, MaxPriceLevels = basketComponent.MaxPriceLevel, QuoteNo = basketComponent.QuoteNo, AccountCode = basketComponent.AccountCode, AssetNo = basketComponent.AssetNo, CombiNo = basketComponent.CombiNo, PtEntrustSrc = TradeMenuId, OpStation = GetOpStation(su) };

					var requestId = RequestId.New();
					// Here the id is registered before the flag is set, the reverse of the fund
					// path; in both the line is registered before the send.
					_singleEntrustResultInfosByReference.TryAdd(requestId, basketComponent);
					// 设置请求，委托处理中
					basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(5058);
					basketComponent.EntrustErrInfo = "";
					su.Api.HKEntrustAsync(request, requestId);
					
					DataService.AddRequest(su, requestId);
				}
				else
				{
					basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
					basketComponent.EntrustErrInfo = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7988);
					_delayedCompleteInfoCol.Add(basketComponent);
					ImportLog(string.Format(xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(11730), basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
				}
			}
			else
			{
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
				basketComponent.EntrustErrInfo = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(8032);
				_delayedCompleteInfoCol.Add(basketComponent);
				ImportLog(string.Format(xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(11730), basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
			}
		}

		/// <summary>
		/// 国际板债券委托
		/// </summary>
		/// <param name="basketComponent">篮子成分</param>
		/// <param name="user">用户</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnInterBoardBondEntrust(BasketImportEntrustInfo basketComponent, User user)
		{
			if (user is SecuUser)
			{
				var su = user as SecuUser;
				// A WithdrawRequest is built with a fixed entrust property from lookup 3264 rather
				// than the line's own, the line's EntrustNo is passed as the request's EntrustNo,
				// and it is sent through SecuApiService.WithdrawAsync.
				var request = new WithdrawRequest(su) { OpEntrustWay = secuEntrustWay != 0 ? secuEntrustWay : (secuEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, su)), EntrustNo = basketComponent.EntrustNo, EntrustProp = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(3264), ExchangeType =  basketComponent.ExchangeType, AccountCode = basketComponent.AccountCode, AssetNo = basketComponent.AssetNo, CombiNo = basketComponent.CombiNo, PtEntrustSrc = TradeMenuId, OpStation = GetOpStation(su) };

				var requestId = RequestId.New();
				_singleEntrustResultInfosByReference.TryAdd(requestId, basketComponent);
				// 设置请求，委托处理中
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(5058);
				basketComponent.EntrustErrInfo = "";
				su.SecuApiService.WithdrawAsync(request, requestId);
				
			}
			else
			{
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
				basketComponent.EntrustErrInfo = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7988);
				_delayedCompleteInfoCol.Add(basketComponent);
				ImportLog(string.Format(xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(11730), basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
			}
		}

		/// <summary>
		/// 国际板撤单
		/// </summary>
		/// <param name="basketComponent">篮子成分</param>
		/// <param name="user">用户</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnInterBoardWithdraw(BasketImportEntrustInfo basketComponent, User user)
		{
			if (user is SecuUser)
			{
				var su = user as SecuUser;
				// Same shape as the bond path, but the line's own EntrustProp is kept and the call
				// is HKWithdrawAsync.
				var request = new WithdrawRequest(su) { OpEntrustWay = secuEntrustWay != 0 ? secuEntrustWay : (secuEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, su)), EntrustNo = basketComponent.EntrustNo, EntrustProp = basketComponent.EntrustProp, ExchangeType = basketComponent.ExchangeType, AccountCode = basketComponent.AccountCode, AssetNo = basketComponent.AssetNo, CombiNo = basketComponent.CombiNo, PtEntrustSrc = TradeMenuId, OpStation = GetOpStation(su) };

				var requestId = RequestId.New();
				_singleEntrustResultInfosByReference.TryAdd(requestId, basketComponent);

				// 设置请求，委托处理中
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(5058);
				basketComponent.EntrustErrInfo = "";
				su.SecuApiService.HKWithdrawAsync(request, requestId);
			}
			else
			{
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
				basketComponent.EntrustErrInfo = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7988);
				_delayedCompleteInfoCol.Add(basketComponent);
				ImportLog(string.Format(xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(11730), basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
			}
		}

		/// <summary>
		/// A股股票期权委托
		/// </summary>
		/// <param name="basketComponent">篮子成分</param>
		/// <param name="user">用户</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected async void AHEntrust(BasketImportEntrustInfo basketComponent, User user)
		{
			if (user is SecuUser)
			{
				var su = user as SecuUser;
				// The option request carries no price or side: CoverFlag is fixed at "0", the
				// component code becomes CoverContractId, the amount is sent in its string form,
				// and the line's EntrustNo goes into OrgiEntrustNo.
				var request = new OptAcctStockEntrustRequest(su)
				{
					OpEntrustWay = secuEntrustWay != 0 ? secuEntrustWay : (secuEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, su)),
					//原委托编号
					OrgiEntrustNo = basketComponent.EntrustNo,
					//备兑标记
					CoverFlag = "0",
					//备兑合约编号
					CoverContractId = basketComponent.ComponentCode,
					//备兑数量
					CoverQuantity = basketComponent.EntrustAmount.ToString(),
					AccountCode = basketComponent.AccountCode,
					AssetNo = basketComponent.AssetNo,
					CombiNo = basketComponent.CombiNo,
					PtEntrustSrc = TradeMenuId,
					OpStation = GetOpStation(su)
				};

				var requestId = RequestId.New();
				_singleEntrustResultInfosByReference.TryAdd(requestId, basketComponent);
				// 设置请求，委托处理中
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(5058);
				basketComponent.EntrustErrInfo = "";
				// The method is async void, so it returns to its caller at the first incomplete
				// await and the caller cannot wait for this call.
				await su.Api.OptAcctStockEntrustAsync(request, requestId);
			}
			else
			{
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
				basketComponent.EntrustErrInfo = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7988);
				_delayedCompleteInfoCol.Add(basketComponent);
				ImportLog(string.Format(xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(11730), basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
			}
		}

		/// <summary>
		/// A股股票期权交易撤单
		/// </summary>
		/// <param name="basketComponent">篮子成分</param>
		/// <param name="user">用户</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private async void OnOptAcctStockEntrstWithdraw(BasketImportEntrustInfo basketComponent, User user)
		{
			if (user is SecuUser)
			{
				var su = user as SecuUser;
				// EntrustNo here is taken from the line's ExchangeNo, not from its EntrustNo as in
				// the other cancel paths.
				var request = new OptAcctStockEntrustWithdrawRequest(su)
				{
					OpEntrustWay = secuEntrustWay != 0 ? secuEntrustWay : (secuEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, su)),
					EntrustNo = basketComponent.ExchangeNo,
					AccountCode = basketComponent.AccountCode,
					AssetNo = basketComponent.AssetNo,
					CombiNo = basketComponent.CombiNo,
					PtEntrustSrc = TradeMenuId,
					OpStation = GetOpStation(su)
				};

				var requestId = RequestId.New();
				_singleEntrustResultInfosByReference.TryAdd(requestId, basketComponent);
				// 设置请求，委托处理中
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(5058);
				basketComponent.EntrustErrInfo = "";
				await su.Api.OptAcctStockEntrustWithdrawAsync(request, requestId);
			}
			else
			{
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
				basketComponent.EntrustErrInfo = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7988);
				_delayedCompleteInfoCol.Add(basketComponent);
				ImportLog(string.Format(xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(11730), basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
			}
		}

		/// <summary>
		/// 第三方交易板委托
		/// </summary>
		/// <param name="basketComponent">篮子成分</param>
		/// <param name="user">用户</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnThirdTradeEntrust(BasketImportEntrustInfo basketComponent, User user)
		{
			if (user is SecuUser)
			{
				var su = user as SecuUser;
				// The fields match the exchange fund path; only the API call on su.Api differs.
				var request = new EntrustRequest(su) { OpEntrustWay = secuEntrustWay != 0 ? secuEntrustWay : (secuEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, su)), ExchangeType = basketComponent.ExchangeType, StockCode = basketComponent.ComponentCode, EntrustAmount = (Int32)basketComponent.EntrustAmount, EntrustPrice = (Double)basketComponent.EntrustPrice, EntrustBs = basketComponent.EntrustBS, EntrustProp = basketComponent.EntrustProp, QuoteNo = basketComponent.QuoteNo, AccountCode = basketComponent.AccountCode, AssetNo = basketComponent.AssetNo, CombiNo = basketComponent.CombiNo, PtEntrustSrc = TradeMenuId, OpStation = GetOpStation(su) };

				var requestId = RequestId.New();
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(5058);
				basketComponent.EntrustErrInfo = "";
				// su.Api must be a PTradeApi, since the next call casts it and the cast throws for
				// any other API type.
				_singleEntrustResultInfosByReference.TryAdd(requestId, basketComponent);
				((PTradeApi)su.Api).ThirdBoardEntrustAsync(request, requestId);
				
				DataService.AddRequest(su, requestId);
			}
			else
			{
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
				basketComponent.EntrustErrInfo = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7988);
				_delayedCompleteInfoCol.Add(basketComponent);
				ImportLog(string.Format(xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(11730), basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
			}
		}

		/// <summary>
		/// 第三方交易板撤单
		/// </summary>
		/// <param name="basketComponent">篮子成分</param>
		/// <param name="user">用户</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnThirdTradeWithdraw(BasketImportEntrustInfo basketComponent, User user)
		{
			if (user is SecuUser)
			{
				var su = user as SecuUser;
				// No EntrustProp is set on this cancel, unlike the international board cancels.
				var request = new WithdrawRequest(su) { OpEntrustWay = secuEntrustWay != 0 ? secuEntrustWay : (secuEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, su)), EntrustNo = basketComponent.EntrustNo, ExchangeType = basketComponent.ExchangeType, AccountCode = basketComponent.AccountCode, AssetNo = basketComponent.AssetNo, CombiNo = basketComponent.CombiNo, PtEntrustSrc = TradeMenuId, OpStation = GetOpStation(su) };
				var requestId = RequestId.New();
				_singleEntrustResultInfosByReference.TryAdd(requestId, basketComponent);
				// 设置请求，委托处理中
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(5058);
				// As in the third board entrust path, su.Api is cast to PTradeApi on the next
				// call.
				basketComponent.EntrustErrInfo = "";
				((PTradeApi)su.Api).ThirdBoardWithdrawAsync(request, requestId);
			}
			else
			{
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
				basketComponent.EntrustErrInfo = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7988);
				_delayedCompleteInfoCol.Add(basketComponent);
				ImportLog(string.Format(xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(11730), basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
			}
		}

		/// <summary>
		/// 信用交易委托
		/// </summary>
		/// <param name="basketComponent">篮子成分</param>
		/// <param name="user">用户</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnMrgEntrust(BasketImportEntrustInfo basketComponent, User user)
		{
			// Credit orders need a CreUser and use the separate creditEntrustWay cache, filled the
			// same way as secuEntrustWay.
			if (user is CreUser)
			{
				var su = user as CreUser;
				// The line's EntrustNo is sent as CompactId, RegisteSureFlag comes from the shared
				// registeFlag field, and AssetProp comes from the user rather than the line.
				var request = new MarginEntrustRequest(su) { OpEntrustWay = creditEntrustWay != 0 ? creditEntrustWay : (creditEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, su)), ExchangeType = basketComponent.ExchangeType, StockCode = basketComponent.ComponentCode, EntrustAmount = (Int32)basketComponent.EntrustAmount, EntrustPrice = (Double)basketComponent.EntrustPrice, EntrustBs = basketComponent.EntrustBS, EntrustProp = basketComponent.EntrustProp, EntrustType = basketComponent.EntrustType, AssetProp = su.AssetProp, RegisteSureFlag = registeFlag, CompactId = basketComponent.EntrustNo, CashGroupProp = basketComponent.CashGroupProp, QuoteNo = basketComponent.QuoteNo, PtEntrustSrc = TradeMenuId, OpStation = GetOpStation(su) };

				var requestId = RequestId.New();
				_singleEntrustResultInfosByReference.TryAdd(requestId, basketComponent);
				// 设置请求，委托处理中
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(5058);
				basketComponent.EntrustErrInfo = "";
				su.Api.MarginEntrustAsync(request, requestId);
			}
			else
			{
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
				basketComponent.EntrustErrInfo = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7988);
				_delayedCompleteInfoCol.Add(basketComponent);
				ImportLog(string.Format(xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(11730), basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
			}
		}

		/// <summary>
		/// 信用交易撤单
		/// </summary>
		/// <param name="basketComponent">篮子成分</param>
		/// <param name="user">用户</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnMrgWithdraw(BasketImportEntrustInfo basketComponent, User user)
		{
			if (user is CreUser)
			{
				var su = user as CreUser;
				var request = new MarginWithdrawRequest(su) { OpEntrustWay = creditEntrustWay != 0 ? creditEntrustWay : (creditEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, su)), EntrustNo = basketComponent.EntrustNo, ExchangeType = basketComponent.ExchangeType, AssetProp = su.AssetProp, PtEntrustSrc = TradeMenuId, OpStation = GetOpStation(su) };

				var requestId = RequestId.New();
				_singleEntrustResultInfosByReference.TryAdd(requestId, basketComponent);
				// 设置请求，委托处理中
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(5058);
				basketComponent.EntrustErrInfo = "";
				// The cancel goes through the company object that CompanyService returns for this
				// user, not through su.Api.
				CompanyService.Instance.GetCompany(su).MarginWithdrawAsync(request, requestId);
			}
			else
			{
				basketComponent.DealFlag = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
				basketComponent.EntrustErrInfo = xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7988);
				_delayedCompleteInfoCol.Add(basketComponent);
				ImportLog(string.Format(xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(11730), basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
			}
		}

		/// <summary>
		/// 当委托失败时，由于信用融资归还中放入委托界面已经被提交的委托，此时要删除清理掉已经放进界面的委托
		/// </summary>
		/// <param name="b"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private async void RemoveCrdSuccessEntrust(BasketImportEntrustInfo b)
		{
			// Without a CompactId nothing is sent and the method returns having done nothing.
			if (!string.IsNullOrEmpty(b.CompactId))
			{
				// The credit account is the logged-in credit user of the line's fund account.
				var user = (CreUser)MultiAccountService.GetUser(UserType.Credit, b.FundAccount);
				// The cancel always targets ExchangeType.Sse and sends the CompactId as EntrustNo;
				// OpStation is the local IP rather than GetOpStation, and no entrust way is set.
				// GetUser must return a credit user, since a null fails here on user.AssetProp.
				var request = new MarginWithdrawRequest(user) { EntrustNo = b.CompactId, ExchangeType = ExchangeType.Sse, AssetProp = user.AssetProp, OpStation = AppEnvironment.GetLocalIP() };
				var requestId = RequestId.New();
				// The new id maps to the same line, so an error on this cancel also resolves to it
				// through DealErrMessage.
				_singleEntrustResultInfosByReference.TryAdd(requestId, b);
				user.Api.MarginWithdrawAsync(request, requestId);
			}
		}

		/// <summary>
		/// 信用融资归还委托成功处理
		/// </summary>
		/// <param name="basketComponent">委托信息</param>
		/// <param name="user">用户</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private async void CrdtReturnEntrust(BasketImportEntrustInfo basketComponent, User user)
		{
			// user must be a CreUser, since each cast throws otherwise. The request is a buy with
			// Entrust.margin and CashGroupProp.Common fixed, sending the line's EntrustNo as
			// QuoteNo and its CompactId as CompactId.
			var request = new MarginEntrustRequest((CreUser)user)
			{
				QuoteNo = basketComponent.EntrustNo,
				EntrustProp = Entrust.margin,
				ExchangeType = basketComponent.ExchangeType,
				StockCode = basketComponent.ComponentCode,
				EntrustPrice = (Double)basketComponent.EntrustPrice,
				EntrustAmount = (Int32)basketComponent.EntrustAmount,
				EntrustBs = EntrustBs.Buy,
				EntrustType = basketComponent.EntrustType,
				AssetProp = ((CreUser)user).AssetProp,
				RegisteSureFlag = registeFlag,
				CompactId = basketComponent.CompactId,
				CashGroupProp = CashGroupProp.Common,
				OpEntrustWay = creditEntrustWay != 0 ? creditEntrustWay : (creditEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, user)),
				PtEntrustSrc = TradeMenuId,
				OpStation = GetOpStation(user)
			};
			// Unlike the other send paths, DealFlag and EntrustErrInfo are left as they are; only
			// the id registration happens before the call.
			var requestId = RequestId.New();
			// 委托处理中
			_singleEntrustResultInfosByReference.TryAdd(requestId, basketComponent);
			((CreUser)user).Api.MarginEntrustAsync(request, requestId);
		}
	}
}
