/*
 * Works out the amounts the fast trade panel shows and submits, and handles the entrust shortcut.
 * The buy and sell refreshes clear the shown enable amount and query the company service for the
 * current user. They write the answer back only if the panel still shows the same stock and
 * exchange. SecuBatchEntrust sends a batch, files each accepted order in _quickEntrustInfoDict by
 * entrust number, and reports any failures in one message.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using TORREBEX.WPF.WebBrowser;
using Microsoft.Win32;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Views;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using System.ComponentModel.Composition;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
	public partial class FastTradePanelViewModel : ToolPlugin
	{
		/// <summary>
		/// EnableAmountBuy is cleared first so no stale figure shows during the query. It stays
		/// null if Check('1') fails or the query returns an error.
		/// </summary>
		private async Task RefreshEnableAmountBuy(string exchangeType, string stockCode, double entrustPrice, string entrustProp)
		{
			this.EnableAmountBuy = null;
			if (this.Check('1'))
			{
				Reply<EnableBuyQryResponse> reply = await this.GetEnableBuy(exchangeType, stockCode, entrustPrice, entrustProp);
				if (!reply.HasError)
				{
					// EntrustRadio is read as a percentage: a setting of 80 gives 0.8, so an
					// enable amount of 1000 becomes 800 before Utility.Round applies
					// EntrustAmountBuyInterval.
					double num = SettingService.Read<double>("EntrustRadio") / 100.0;
					double value = reply.Response.EnableBuyAmount * num;
					// The user may switch stock while the await runs, so the result is kept only
					// if the buy code and exchange still match the query.
					if (this.StockCodeBuy == stockCode && this.ExchangeTypeBuy == exchangeType)
					{
						this.EnableAmountBuy = new int?((int)Utility.Round(value, this.EntrustAmountBuyInterval, RoundType.Down));
					}
				}
			}
		}

		/// <summary>
		/// The company result is stored, even when it is null, but only if the sell panel still
		/// shows the stock and exchange that were queried.
		/// </summary>
		private async Task RefreshEnableAmountSell(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
		{
			this.EnableAmountSell = null;
			int? enableAmount = await CompanyService.Instance.GetCompany(this.SecuUser).GetEnableSellAmount(inputConfirmResult, entrustPrice, entrustProp);
			if (inputConfirmResult.StockCode == this.StockCodeSell && inputConfirmResult.ExchangeType == this.ExchangeTypeSell)
			{
				this.EnableAmountSell = enableAmount;
			}
		}

		/// <summary>
		/// A null EntrustAmountBuy counts as 0. If EntrustRadioCanhold is off, or the enable-buy
		/// query fails, the entered amount is returned unchanged.
		/// </summary>
		private async Task<int> GetEntrustAmountBuy(double entrustBuyPrice)
		{
			int result;
			if (!SettingService.Read<bool>("EntrustRadioCanhold"))
			{
				int? entrustAmountBuy = this.EntrustAmountBuy;
				result = ((entrustAmountBuy != null) ? entrustAmountBuy.GetValueOrDefault() : 0);
			}
			else
			{
				Reply<EnableBuyQryResponse> reply = await this.GetEnableBuy(this.ExchangeTypeBuy, this.StockCodeBuy, entrustBuyPrice, this.EntrustPropBuy);
				if (reply.HasError)
				{
					int? entrustAmountBuy = this.EntrustAmountBuy;
					result = ((entrustAmountBuy != null) ? entrustAmountBuy.GetValueOrDefault() : 0);
				}
				else
				{
					int enableBuyAmount = reply.Response.EnableBuyAmount;
					int? entrustAmountBuy = this.EntrustAmountBuy;
					// The entered amount is capped at the live enable amount: entering 3000 with
					// 2000 available returns 2000, and entering 1500 returns 1500.
					if (((entrustAmountBuy != null) ? entrustAmountBuy.GetValueOrDefault() : 0) <= enableBuyAmount)
					{
						entrustAmountBuy = this.EntrustAmountBuy;
						result = ((entrustAmountBuy != null) ? entrustAmountBuy.GetValueOrDefault() : 0);
					}
					else
					{
						result = enableBuyAmount;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// In a confirm element this submits only when ShortcutToBuyConfirm is set and the amount
		/// is positive; otherwise it moves focus. In the input boxes it submits directly.
		/// </summary>
		private async void OnEntrustShortcut(IShortcut shortcut)
		{
			if (this.FocusedPanel == FocusedPanel.BuyPanel)
			{
				if (this.FocusedElement == FocusedElement.BuyConfirm)
				{
					if (SettingService.Read<bool>("ShortcutToBuyConfirm") && this.EntrustAmountBuy != null && this.EntrustAmountBuy.GetValueOrDefault() > 0)
					{
						await this.Entrust('1');
					}
					else
					{
						MoveFocusHelper.MoveNextFocus(shortcut.Source);
					}
				}
				else if (this.FocusedElement == FocusedElement.BuyInputBoxes)
				{
					await this.Entrust('1');
				}
				else
				{
					MoveFocusHelper.MoveNextFocus(shortcut.Source);
				}
			}
			else if (this.FocusedPanel == FocusedPanel.SellPanel)
			{
				if (this.FocusedElement == FocusedElement.SellConfirm)
				{
					if (SettingService.Read<bool>("ShortcutToBuyConfirm") && this.EntrustAmountSell != null && this.EntrustAmountSell.GetValueOrDefault() > 0)
					{
						await this.Entrust('2');
					}
					else
					{
						MoveFocusHelper.MoveNextFocus(shortcut.Source);
					}
				}
				else if (this.FocusedElement == FocusedElement.SellInputBoxes)
				{
					await this.Entrust('2');
				}
				else
				{
					MoveFocusHelper.MoveNextFocus(shortcut.Source);
				}
			}
		}

		private async void SecuBatchEntrust(SecuBatchEntrustRequest request)
		{
			Reply<SecuBatchEntrustResponse> reply = await this.SecuUser.Api.SecuBatchEntrust(request);
			if (reply.HasError)
			{
				MessageBox.Error(reply.ErrorInfo, Language.Tinfo);
			}
			else
			{
				StringBuilder stringBuilder = new StringBuilder();
				// The response holds parallel pipe-separated lists, and index i picks the same
				// order from each one. Any EntrustResult character other than '0' marks that order
				// as rejected.
				for (int i = 0; i < reply.Response.EntrustResult.Length; i++)
				{
					if (reply.Response.EntrustResult[i] != '0')
					{
						stringBuilder.AppendLine(string.Format(Language.FastTradePanelViewModel_SecuBatchEntrust_batchorder, reply.Response.StockCodeStr.Split(new char[]
						{
							'|'
						})[i], reply.Response.EntrustAmountStr.Split(new char[]
						{
							'|'
						})[i], reply.Response.EntrustErrinfoStr.Split(new char[]
						{
							'|'
						})[i]));
					}
					else
					{
						string text = reply.Response.EntrustNoStr.Split(new char[]
						{
							'|'
						})[i];
						EntrustQryResponse value = new EntrustQryResponse
						{
							EntrustNo = text,
							StockCode = reply.Response.StockCodeStr.Split(new char[]
							{
								'|'
							})[i],
							EntrustAmount = int.Parse(reply.Response.EntrustAmountStr.Split(new char[]
							{
								'|'
							})[i])
						};
						// If the same entrust number is already present, TryAdd leaves the
						// existing entry unchanged.
						this._quickEntrustInfoDict.TryAdd(text, value);
					}
				}
				// When any order fails, a line with the total, succeeded and failed counts is put
				// ahead of the per-order lines. A success message appears only with no failures
				// and when CheckValue returns true.
				if (reply.Response.FailNum > 0)
				{
					stringBuilder.Insert(0, string.Format(Language.FastTradePanelViewModel_SecuBatchEntrust_Sumary, reply.Response.SuccessNum + reply.Response.FailNum, reply.Response.SuccessNum, reply.Response.FailNum));
					MessageBox.Error(stringBuilder.ToString(), Language.Tinfo);
				}
				else if (this.CheckValue())
				{
					MessageBox.Success(string.Format(Language.FastTradePanelViewModel_Entrust_EntrustSuccess, reply.Response.SuccessNum), Language.Success);
				}
			}
		}

		private async Task<Reply<InputConfirmResponse>> GetStockInfo(string exchangeType, string stockCode, string entrustProp)
		{
			return await CompanyService.Instance.GetCompany(this.SecuUser).GetStockInfo(new InputConfirmRequest(this.SecuUser)
			{
				PtEntrustSrc = this.TradeMenuId,
				ExchangeType = exchangeType,
				StockCode = stockCode,
				EntrustProp = entrustProp
			});
		}

		/// <summary>
		/// Used by both the buy refresh and GetEntrustAmountBuy. EntrustBs is fixed to '1', the
		/// same code the buy panel passes to Entrust.
		/// </summary>
		private async Task<Reply<EnableBuyQryResponse>> GetEnableBuy(string exchangeType, string stockCode, double price, string entrustProp)
		{
			return await CompanyService.Instance.GetCompany(this.SecuUser).GetEnableBuyQuery(new EnableBuyQryRequest(this.SecuUser)
			{
				PtEntrustSrc = this.TradeMenuId,
				StockCode = stockCode,
				ExchangeType = exchangeType,
				EntrustPrice = price,
				EntrustProp = entrustProp,
				EntrustBs = '1'
			});
		}
	}
}
