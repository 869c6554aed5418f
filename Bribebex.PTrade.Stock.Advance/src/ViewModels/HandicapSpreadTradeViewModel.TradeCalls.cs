/*
 * Wraps the trade calls this handicap spread tool uses: looking up a stock, placing an order,
 * cancelling one order or several, and filtering the order list. Each request is built for the
 * current SecuUser. Order and cancel requests also carry the entrust way from ToolMenuId,
 * TradeMenuId as the source and the station from GetOpStation. Each Reply is returned as received,
 * so callers must check it for success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using TORREBEX.Log;
using TORREBEX.Plus;
using TORREBEX.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using User = Bribebex.PBOXFAST.Infrastructure.User;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class HandicapSpreadTradeViewModel : ToolPlugin
	{
		private async Task<Reply<InputConfirmResponse>> GetStockInfo(string exchangeType, string stockCode)
		{
			// The lookup goes through the company service for this user, not through the user's
			// Api. It uses the same entrust property value as Entrust.
			InputConfirmRequest inputConfirmRequest = new InputConfirmRequest(this.SecuUser)
			{
				ExchangeType = exchangeType,
				StockCode = stockCode,
				EntrustProp = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31488)
			};
			inputConfirmRequest.PtEntrustSrc = this.TradeMenuId;
			Reply<InputConfirmResponse> reply = await CompanyService.Instance.GetCompany(this.SecuUser).GetStockInfo(inputConfirmRequest);
			return reply;
		}

		/// <summary>
		/// entrustBS is passed straight through as the buy/sell flag, and price and amount are not
		/// checked here.
		/// </summary>
		private async Task<Reply<EntrustResponse>> Entrust(string stockCode, string exchangeType, double entrustPrice, int entrustAmount, char entrustBS)
		{
			EntrustRequest entrustRequest = new EntrustRequest(this.SecuUser);
			entrustRequest.OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, this.SecuUser);
			entrustRequest.StockCode = stockCode;
			entrustRequest.ExchangeType = exchangeType;
			entrustRequest.EntrustPrice = entrustPrice;
			entrustRequest.EntrustAmount = entrustAmount;
			entrustRequest.EntrustBs = entrustBS;
			entrustRequest.EntrustProp = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31488);
			entrustRequest.PtEntrustSrc = this.TradeMenuId;
			entrustRequest.OpStation = this.GetOpStation(this.SecuUser);
			EntrustRequest request = entrustRequest;
			Reply<EntrustResponse> reply = await this.SecuUser.Api.Entrust(request);
			return reply;
		}

		private async Task<Reply<WithdrawResponse>> Withdraw(EntrustQryResponse entrustInfo)
		{
			WithdrawRequest withdrawRequest = new WithdrawRequest(this.SecuUser);
			withdrawRequest.OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, this.SecuUser);
			withdrawRequest.EntrustNo = entrustInfo.EntrustNo;
			// EntrustProp and ExchangeType are copied from the queried order, so the cancel
			// matches how that order was placed.
			withdrawRequest.EntrustProp = entrustInfo.EntrustProp;
			withdrawRequest.ExchangeType = entrustInfo.ExchangeType;
			withdrawRequest.PtEntrustSrc = this.TradeMenuId;
			withdrawRequest.OpStation = this.GetOpStation(this.SecuUser);
			WithdrawRequest request = withdrawRequest;
			Reply<WithdrawResponse> reply = await this.SecuUser.SecuApiService.Withdraw(request);
			return reply;
		}

		private async Task<Reply<BatchWithdrawResponse>> BatchWithdraw(List<EntrustQryResponse> list)
		{
			// Each order becomes its own request through CreateWithdrawRequest, and all of them
			// are sent in one batch call.
			List<WithdrawRequest> requests = list.Select<EntrustQryResponse, WithdrawRequest>(this.CreateWithdrawRequest).ToList();
			Reply<BatchWithdrawResponse> reply = await this.SecuUser.BatchWithdraw(requests);
			return reply;
		}

		/// <summary>
		/// Because this is async void, callers cannot await it, and an exception from the refresh
		/// does not reach them.
		/// </summary>
		private async void ApplyOnlyShowCanCancelFilter()
		{
			if (this.OnlyShowCanCancel)
			{
				// The filter casts every item to EntrustQryResponse and keeps only orders that can
				// be cancelled. A null filter shows all orders.
				this.DataService.Filter = (object a) => ((EntrustQryResponse)a).CanCancel;
			}
			else
			{
				this.DataService.Filter = null;
			}
			// The refresh runs after the filter is set, so the reloaded list uses the new filter.
			await this.RefreshSecuEntrustInfos();
		}
	}
}
