/*
 * Sends one imported batch of order entries to the trading back end. DealEntrusts picks a single
 * trading user for the whole batch from the first entry. It uses the node type, swap detection or
 * a multi-account lookup, and if no user resolves it fails every entry with an error text.
 * Otherwise it either hands a swap batch over as a group, or checks each entry and routes it by
 * its EntrustBs direction to a sending method after filling in side, open/close and property
 * fields. Failed entries are collected in the shared _resultEntrustBlockEntr list. ConfirmEntrust
 * and IsFundAccountMatch are per-entry helpers that use the same logged-in users.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.PTrade.Stock.Basket.Views;
namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
	public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification
	{
		private void DealEntrusts(List<BasketImportEntrustInfo> basket)
		{
// Only the first entry decides the user and route for the whole batch, so a batch that mixes
// accounts or product kinds is sent under the first entry's user.
BasketImportEntrustInfo temp = basket.FirstOrDefault();
			User user = null;
// For this node type the user follows the first entry's direction, using the numeric order of
// EntrustBsEnum. OpenHedging and every value above it go to FutuUser. The range FutuBuyOpen
// through OptionSellOpen goes to OptionUser. Everything else goes to SecuUser.
if(SecuUser.NodeType== NodeType.SecondCombiSub)
{
if(temp.EntrustBs >= EntrustBsEnum.OpenHedging)
{
user =FutuUser;
}
else if(temp.EntrustBs >= EntrustBsEnum.FutuBuyOpen && temp.EntrustBs <= EntrustBsEnum.OptionSellOpen)
{
user = OptionUser;
}
else {user=SecuUser;}
// Null here means the futures or option user chosen above is not logged in, and the whole batch is
// failed before anything is sent.
if (user == null)
					{
						basket.ForEach(b => { b.DealFlag = UploadState.Faild; b.EntrustErrInfo = "账户资产单元信息错误"; });
						return;
					}
// FundAccount must carry at least three '^'-separated parts, account code, asset number and
// combination number in that order, or the index reads throw IndexOutOfRangeException. Only the
// first entry receives the split values.
string[] split=temp.FundAccount.Split('^');
temp.AccountCode=split[0];
temp.AssetNo =split[1];
temp.CombiNo=split[2];
}
else if (SecuUser.NodeType == NodeType.SwapSet)
			{
// The capital account is looked up first in the securities user's asset units, then in the credit
// user's, so a match under SecuUser wins when both hold it.
var accountInfo = SecuUser.TradeData.AmAssetInfos.FirstOrDefault(c => c.CapitalAccount == temp.FundAccount);
if (accountInfo == null)
accountInfo = CreUser.TradeData.AmAssetInfos.FirstOrDefault(c => c.CapitalAccount == temp.FundAccount);
if(accountInfo != null)//Obtain corresponding user
{
// An AssetProp other than '0' or '7' leaves user null, and the whole batch then fails as an
// invalid asset unit.
if (accountInfo.AssetProp == '0') //Spot funds
user = SecuUser;
else if(accountInfo.AssetProp == '7') //Credit fund
user = CreUser;
// Reached when the asset unit exists but its AssetProp is neither spot nor credit.
if (user == null)
{
basket.ForEach(b => { b.DealFlag = UploadState.Faild; b.EntrustErrInfo = "无效的资产单元"; });
return;
}
// The combination number replaces the account code on every entry, not just the first, so the
// whole batch is sent under the resolved unit.
basket.ForEach(b =>
{
b.AccountCode = accountInfo.CombiNo;
});
}
				else
				{
					basket.ForEach(b => { b.DealFlag = UploadState.Faild; b.EntrustErrInfo = "无效的资产单元"; });
					return;
				}
			}
			else if (IsSwap(basket.FirstOrDefault()))
			{
				if (SwapUser != null)
					user = SwapUser;
				else {
					basket.ForEach(b => { b.DealFlag = UploadState.Faild; b.EntrustErrInfo = "缺少互换令牌用户信息"; });
					return;
				}
			}
			else
			{
				// The default route asks the multi-account service for the user matching the first
				// entry's user type and fund account.
				user = MultiAccountService.GetUser(temp.UserType, temp.FundAccount);
				if (user == null)
				{
					basket.ForEach(b => { b.DealFlag = UploadState.Faild; b.EntrustErrInfo = "账户资产单元信息错误"; });
					return;
				}

				// This gate applies only when needStyleAssetRight is set and the resolved user is
				// a securities user. The user must hold menu "9067" with sub-menu "16554". Both
				// keys are tested with ContainsKey before the indexer, so a missing menu fails the
				// batch instead of throwing.
				if (needStyleAssetRight && user is SecuUser)
				{
					if (!user.UserMenus.ContainsKey("9067") || !user.UserMenus["9067"].SubMenus.ContainsKey("16554"))
					{
						basket.ForEach(b => { b.DealFlag = UploadState.Faild; b.EntrustErrInfo = "未开通风格资产讲解权限"; });
						return;
					}
				}
			}

			// A basket with a batch number and user type Swap is sent as a unit through the
			// swap calls and returns here, so none of the per-entry checks below (trade date,
			// option contract, confirmation) run for it.
			if (!string.IsNullOrEmpty(temp.BatchNum) && temp.UserType == UserType.Swap)
			{
				// A batch withdraw goes to ManualWithDrawEntrustInfo as one call with the whole
				// list and the user.
				if (temp.EntrustBs == EntrustBsEnum.SwapWithdraw)
				{
					foreach (var b in basket)
					{
						// OrderTime is the local clock as an integer HHmmss, for example 14:05:09
						// gives 140509. A morning time such as 09:30:00 parses from "093000" to
						// 93000.
						b.OrderTime = Convert.ToInt32(DateTime.Now.ToString("HHmmss"));
						// Each entry takes the asset property of the user resolved above, so the
						// whole batch is sent under the same asset property.
						b.AssetProp = user.AssetProp;
					}
					ManualWithDrawEntrustInfo(basket, user);
				}
				else
				{
					// Only the four swap directions map to a business flag, 301 to 304. Any other
					// EntrustBs reaches ManualImportEntrustInfo with a flag of 0.
					int businessFlag = 0;
					switch (temp.EntrustBs)
					{
						case EntrustBsEnum.SwapBuy:
							businessFlag = 301;
							break;
						case EntrustBsEnum.SwapSell:
							businessFlag = 302;
							break;
						case EntrustBsEnum.SwapOverSell:
							businessFlag = 303;
							break;
						case EntrustBsEnum.SwapCloseSell:
							businessFlag = 304;
							break;
					}
					foreach (var b in basket)
					{
						b.OrderTime = Convert.ToInt32(DateTime.Now.ToString("HHmmss"));
						b.AssetProp = user.AssetProp;
					}
					// The whole list and the single flag go out in one call, so every entry is
					// sent under the first entry's direction.
					ManualImportEntrustInfo(user, basket, businessFlag);
				}
				return;
			}

			// Per-entry path: the checks below form one else-if chain, so the first one that fails
			// decides the error text and later checks are not run for that entry.
			foreach (var eif in basket)
			{
				// A TradeDate of 0 means no date was given and passes. Any other value must equal
				// the login date, for example 20240105 against an InitDate of 20240105. This
				// failure is only logged and is not added to _resultEntrustBlockEntr, unlike the failures
				// below.
				if (eif.TradeDate != 0 && eif.TradeDate != SecuUser.InitDate)
				{
					eif.DealFlag = UploadState.Faild;
					eif.EntrustErrInfo = "委托批次的交易日期与登录日期不匹配";
					LogHelper.LogInfo(string.Format("委托批次的交易日期与登录日期不匹配:资金账户={0},主单标识={1},委托批次日期={2},登录日期={3}", eif.FundAccount, eif.QuoteNo, eif.TradeDate, SecuUser.InitDate));
				}
				else if(user.NodeType == NodeType.OptSet && !IsOptContractExist(eif, user))
				{
					eif.DealFlag = UploadState.Faild;
					eif.EntrustErrInfo = "期权合约不存在";
					_resultEntrustBlockEntr.Add(eif);
				}
				else if (eif.AlgoType == AlgoTypeEnum.TWAP && eif.EntrustBs != EntrustBsEnum.SecuBuy && eif.EntrustBs != EntrustBsEnum.SecuSell)
				{
					eif.DealFlag = UploadState.Faild;
					eif.EntrustErrInfo = "非法的委托格式数据";
					_resultEntrustBlockEntr.Add(eif);
				}
				else if (holdSingle && eif.AlgoType == AlgoTypeEnum.None)
				{
					eif.DealFlag = UploadState.Faild;
					eif.EntrustErrInfo = "算法委托无法确认";
					_resultEntrustBlockEntr.Add(eif);
				}
				else if (eif.AlgoType != AlgoTypeEnum.None || !needConfirmEntrust || ConfirmEntrust(eif))
				{
					// A non-empty EntrustHandicap replaces the imported price with one from
					// GetPrice. A result of zero or below fails the entry, and continue skips the
					// stamping and the dispatch below.
					if (!string.IsNullOrEmpty(eif.EntrustHandicap))
					{
						eif.EntrustPrice = GetPrice(eif); //买一卖一
						if (eif.EntrustPrice <= 0)
						{
							eif.DealFlag = UploadState.Faild;
							eif.EntrustErrInfo = "委托价格不合法";
							_resultEntrustBlockEntr.Add(eif);
							continue;
						}
					}
					// Every entry that reaches the switch, including ones later rejected by the
					// default case, is stamped with the current time and the user's asset property
					// first.
					eif.OrderTime = Convert.ToInt32(DateTime.Now.ToString("HHmmss"));
					eif.AssetProp = user.AssetProp;
					// Dispatch by direction. Most cases set EntrustBS ('1' buy, '2' sell) and,
					// where needed, EntrustOC, EntrustProp, EntrustType and CashGroupProp before
					// calling the sender. Cases that call AssembleEntrustPropExt do so after those
					// fields are set and before sending.
					switch (eif.EntrustBs)
					{
						case EntrustBsEnum.SecuBuy:
							// Non-TWAP buys go through AssembleEntrustPropExt and Entrust with the
							// user. TWAP buys go to TwapEntrustStocks, which is not passed the
							// user and skips AssembleEntrustPropExt.
							if (eif.AlgoType != AlgoTypeEnum.TWAP) //是否是算法
							{
								eif.EntrustBS = '1';
								AssembleEntrustPropExt(eif);
                                Entrust(eif, user);
							}
							else if (eif.AlgoType == AlgoTypeEnum.TWAP)
							{
								eif.EntrustBS = '1';
								TwapEntrustStocks(eif);
							}
							break;
						case EntrustBsEnum.SecuSell:
							if (eif.AlgoType != AlgoTypeEnum.TWAP) //是否是算法
							{
								eif.EntrustBS = '2';
								AssembleEntrustPropExt(eif);
								Entrust(eif, user);
							}
							else if (eif.AlgoType == AlgoTypeEnum.TWAP)
							{
								eif.EntrustBS = '2';
								TwapEntrustStocks(eif);
							}
							break;
						case EntrustBsEnum.StockApptNew:
							DoEntrust(user, eif);
							break;
						// Futures directions combine EntrustBS with EntrustOC 'O' open or 'C'
						// close. The hedging variants further down also set CoveredFlag to '1',
						// and close-today uses 'X'.
						case EntrustBsEnum.FutuBuyOpen:
							eif.EntrustBS = '1';
							eif.EntrustOC = 'O';
							AssembleEntrustPropExt(eif);
							FuturesEntrustApply(eif, user);
							break;
						case EntrustBsEnum.FutuBuyClose:
							eif.EntrustBS = '1';
							eif.EntrustOC = 'C';
							AssembleEntrustPropExt(eif);
							FuturesEntrustApply(eif, user);
							break;
						case EntrustBsEnum.FutuSellOpen:
							eif.EntrustBS = '2';
							eif.EntrustOC = 'O';
							AssembleEntrustPropExt(eif);
							FuturesEntrustApply(eif, user);
							break;
						case EntrustBsEnum.FutuSellClose:
							eif.EntrustBS = '2';
							eif.EntrustOC = 'C';
							AssembleEntrustPropExt(eif);
							FuturesEntrustApply(eif, user);
							break;
						case EntrustBsEnum.FutuSellOpenHedging:
							eif.EntrustBS = '2';
							eif.EntrustOC = 'O';
							eif.CoveredFlag = '1';
							AssembleEntrustPropExt(eif);
							FuturesEntrustApply(eif, user);
							break;
						case EntrustBsEnum.FutuBuyCloseHedging:
							eif.EntrustBS = '1';
							eif.EntrustOC = 'C';
							eif.CoveredFlag = '1';
							AssembleEntrustPropExt(eif);
							FuturesEntrustApply(eif, user);
							break;
						case EntrustBsEnum.FutuSellClosetoday:
							eif.EntrustBS = '2';
							eif.EntrustOC = 'X';
							AssembleEntrustPropExt(eif);
							FuturesEntrustApply(eif, user);
							break;
						// Buy-open options go to OptionEntrustApply as imported, without setting
						// EntrustBS or calling AssembleEntrustPropExt.
						case EntrustBsEnum.OptionBuyOpen:
							OptionEntrustApply(eif, user);
							break;
						// Option buy-close and sell-open only set the side and go through
						// OptionCoverTransfer, not OptionEntrustApply.
						case EntrustBsEnum.OptionBuyClose:
							eif.EntrustBS = '1';
							OptionCoverTransfer(eif, user);
							break;
						case EntrustBsEnum.OptionSellOpen:
							eif.EntrustBS = '2';
							OptionCoverTransfer(eif, user);
							break;
						// In the combination and close cases below, an imported EntrustProp is
						// kept, and only an exactly empty string is replaced with the default. A
						// null EntrustProp is not equal to "" and stays null.
						case EntrustBsEnum.OptionBuyOpenCombi:
							eif.EntrustBS = '1';
							eif.EntrustProp = eif.EntrustProp == "" ? "8" : eif.EntrustProp;
							eif.EntrustType = '9';
							eif.CashGroupProp = '1';
							AssembleEntrustPropExt(eif);
							EntrustApply(eif, user);
							break;
						case EntrustBsEnum.OptionSellCloseCombi:
							eif.EntrustBS = '2';
							eif.EntrustProp = eif.EntrustProp == "" ? "8" : eif.EntrustProp;
							eif.EntrustType = '9';
							eif.CashGroupProp = '1';
							AssembleEntrustPropExt(eif);
							EntrustApply(eif, user);
							break;
						// The intention cases default an empty EntrustProp to "i", and the
						// specific-platform ones to "2c". They send through DoEntrust without
						// AssembleEntrustPropExt.
						case EntrustBsEnum.SecuIsBuy: //普通平台证券买入意向
							eif.EntrustBS = '1';
							eif.EntrustProp = eif.EntrustProp == "" ? "i" : eif.EntrustProp;
							eif.EntrustType = '9';
							eif.CashGroupProp = '1';
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.SecuIsSell: //普通平台证券卖出意向
							eif.EntrustBS = '2';
							eif.EntrustProp = eif.EntrustProp == "" ? "i" : eif.EntrustProp;
							eif.EntrustType = '9';
							eif.CashGroupProp = '1';
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.SecuBFABuy: //特定平台证券买入意向
							eif.EntrustBS = '1';
							eif.EntrustProp = eif.EntrustProp == "" ? "2c" : eif.EntrustProp;
							eif.EntrustType = '9';
							eif.CashGroupProp = '1';
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.SecuBFASell: //特定平台证券卖出意向
							eif.EntrustBS = '2';
							eif.EntrustProp = eif.EntrustProp == "" ? "2c" : eif.EntrustProp;
							eif.EntrustType = '9';
							eif.CashGroupProp = '1';
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.SecuBuyClosetoday:
							eif.EntrustBS = '1';
							eif.EntrustProp = eif.EntrustProp == "" ? "8" : eif.EntrustProp;
							eif.EntrustType = '6';
							eif.CashGroupProp = '1';
							AssembleEntrustPropExt(eif);
							EntrustApply(eif, user);
							break;
						case EntrustBsEnum.SecuSellClosetoday:
							eif.EntrustBS = '2';
							eif.EntrustProp = eif.EntrustProp == "" ? "8" : eif.EntrustProp;
							eif.EntrustType = '7';
							eif.CashGroupProp = '1';
							AssembleEntrustPropExt(eif);
							EntrustApply(eif, user);
							break;
						case EntrustBsEnum.SecuBuyClose:
							eif.EntrustBS = '1';
							eif.EntrustProp = eif.EntrustProp == "" ? "8" : eif.EntrustProp;
							eif.EntrustType = '7';
							eif.CashGroupProp = '1';
							AssembleEntrustPropExt(eif);
							EntrustApply(eif, user);
							break;
						case EntrustBsEnum.OptionSellCloseCombiToday:
							eif.EntrustBS = '2';
							eif.EntrustProp = eif.EntrustProp == "" ? "8" : eif.EntrustProp;
							eif.EntrustType = '6';
							eif.CashGroupProp = '1';
							AssembleEntrustPropExt(eif);
							EntrustApply(eif, user);
							break;
						case EntrustBsEnum.OptionBuyOpenCombiToday:
							eif.EntrustBS = '1';
							eif.EntrustProp = eif.EntrustProp == "" ? "8" : eif.EntrustProp;
							eif.EntrustType = '6';
							eif.CashGroupProp = '2';
							AssembleEntrustPropExt(eif);
							EntrustApply(eif, user);
							break;
						case EntrustBsEnum.OptionSellOpenCombiToday:
							eif.EntrustBS = '2';
							eif.EntrustProp = eif.EntrustProp == "" ? "8" : eif.EntrustProp;
							eif.CashGroupProp = '2';
							eif.EntrustType = '7';
							AssembleEntrustPropExt(eif);
							EntrustApply(eif, user);
							break;
						case EntrustBsEnum.SecuSellClose:
							eif.EntrustBS = '2';
							eif.EntrustProp = eif.EntrustProp == "" ? "8" : eif.EntrustProp;
							eif.CashGroupProp = '2';
							eif.EntrustType = '6';
							AssembleEntrustPropExt(eif);
							EntrustApply(eif, user);
							break;
						case EntrustBsEnum.OptionBuyCloseCombi:
							eif.EntrustBS = '1';
							eif.EntrustProp = eif.EntrustProp == "" ? "8" : eif.EntrustProp;
							eif.CashGroupProp = '2';
							eif.EntrustType = '7';
							AssembleEntrustPropExt(eif);
							EntrustApply(eif, user);
							break;
						case EntrustBsEnum.OptionSellOpenCombi:
							eif.EntrustBS = '2';
							eif.EntrustProp = eif.EntrustProp == "" ? "2c" : eif.EntrustProp;
							eif.CashGroupProp = '2';
							eif.EntrustType = '9';
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.OptionBuyCloseCombiToday:
							eif.EntrustBS = '1';
							eif.EntrustProp = eif.EntrustProp == "" ? "2c" : eif.EntrustProp;
							eif.CashGroupProp = '2';
							eif.EntrustType = '9';
							DoEntrust(user, eif);
							break;
						// The four ABasket cases differ only in side and MaxPriceLevel, 0 for the
						// plain variants and 1 for the PriceLevel ones, and all send through
						// HKEntrust.
						case EntrustBsEnum.ABasketSecuBuy:
							eif.EntrustBS = '1';
							eif.MaxPriceLevel = 0;
							AssembleEntrustPropExt(eif);
							HKEntrust(eif, user);
							break;
						case EntrustBsEnum.ABasketSecuSell:
							eif.EntrustBS = '2';
							eif.MaxPriceLevel = 0;
							AssembleEntrustPropExt(eif);
							HKEntrust(eif, user);
							break;
						case EntrustBsEnum.ABasketSecuSellPriceLevel:
							eif.EntrustBS = '2';
							eif.MaxPriceLevel = 1;
							AssembleEntrustPropExt(eif);
							HKEntrust(eif, user);
							break;
						case EntrustBsEnum.ABasketSecuBuyPriceLevel:
							eif.EntrustBS = '1';
							eif.MaxPriceLevel = 1;
							AssembleEntrustPropExt(eif);
							HKEntrust(eif, user);
							break;
						case EntrustBsEnum.MarginSecuSell:
							eif.EntrustBS = '2';
							// Margin orders always overwrite EntrustProp with "D", whatever was
							// imported, and skip AssembleEntrustPropExt.
							eif.EntrustProp = "D";
							Entrust(eif, user);
							break;
						case EntrustBsEnum.MarginSecuBuy:
							eif.EntrustBS = '1';
							eif.EntrustProp = "D";
							Entrust(eif, user);
							break;
						// Bond deals leave every field as imported and hand the entry to
						// BondDealWithProcess.
						case EntrustBsEnum.TradeBond:
							BondDealWithProcess(user, eif);
							break;
						case EntrustBsEnum.SecuBuyCloseTodayInfo:
							eif.EntrustBS = '1';
							AssembleEntrustPropExt(eif);
							Entrust(eif, user);
							break;
						case EntrustBsEnum.SecuSellCloseTodayInfo:
							eif.EntrustBS = '2';
							AssembleEntrustPropExt(eif);
							Entrust(eif, user);
							break;
						case EntrustBsEnum.SecuIPOSub:
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.CreditPledgeIn:
							CreditPledgeInEntrust(eif, user);
							break;
						case EntrustBsEnum.CreditPledgeOut:
							CreditPledgeOutEntrust(eif, user);
							break;
						case EntrustBsEnum.MarginCompactApply:
							MarginCompactApply(eif, user);
							break;
						// The stock-index futures cases below use EntrustOC '1' and '2' rather
						// than 'O' and 'C'. HedgeType is '0', '1' or '2' for the plain, reserved
						// and speculate groups. None of them calls AssembleEntrustPropExt.
						case EntrustBsEnum.OpenHedging:   //股指期货开平
							eif.HedgeType = '0';
							eif.EntrustOC = '1';
							eif.EntrustBS = '1';
							FuturesEntrustApply(eif, user);
							break;
						case EntrustBsEnum.CloseHedging:  //股指期货开平
							eif.HedgeType = '0';
							eif.EntrustOC = '2';
							eif.EntrustBS = '2';
							FuturesEntrustApply(eif, user);
							break;
						case EntrustBsEnum.TodayOpenHedging://股指期货今平
							eif.HedgeType = '0';
							eif.EntrustOC = '1';
							eif.EntrustBS = '2';
							FuturesEntrustApply(eif, user);
							break;
						case EntrustBsEnum.TodayCloseHedging:  //股指期货今开
							eif.HedgeType = '0';
							eif.EntrustOC = '2';
							eif.EntrustBS = '1';
							FuturesEntrustApply(eif, user);
							break;
						case EntrustBsEnum.ReservedOpenHedging:   //股指期货保值开平
							eif.HedgeType = '1';
							eif.EntrustOC = '1';
							eif.EntrustBS = '1';
							FuturesEntrustApply(eif, user);
							break;
						case EntrustBsEnum.ReservedCloseHedging:  //股指期货保值开平
							eif.HedgeType = '1';
							eif.EntrustOC = '2';
							eif.EntrustBS = '2';
							FuturesEntrustApply(eif, user);
							break;
						case EntrustBsEnum.ReservedTodayOpenHedging://股指期货保值今平
							eif.HedgeType = '1';
							eif.EntrustOC = '1';
							eif.EntrustBS = '2';
							FuturesEntrustApply(eif, user);
							break;
						case EntrustBsEnum.ReservedTodayCloseHedging:  //股指期货保值今开
							eif.HedgeType = '1';
							eif.EntrustOC = '2';
							eif.EntrustBS = '1';
							FuturesEntrustApply(eif, user);
							break;
						case EntrustBsEnum.SpeculateOpenHedging://股指期货投机开平
							eif.HedgeType = '2';
							eif.EntrustOC = '1';
							eif.EntrustBS = '1';
							FuturesEntrustApply(eif, user);
							break;
						case EntrustBsEnum.SpeculateCloseHedging://股指期货投机开平
							eif.HedgeType = '2';
							eif.EntrustOC = '2';
							eif.EntrustBS = '2';
							FuturesEntrustApply(eif, user);
							break;
						case EntrustBsEnum.SpeculateTodayOpenHedging://股指期货投机开平
							eif.HedgeType = '2';
							eif.EntrustOC = '1';
							eif.EntrustBS = '2';
							FuturesEntrustApply(eif, user);
							break;
						case EntrustBsEnum.SpeculateTodayCloseHedging://股指期货投机开平
							eif.HedgeType = '2';
							eif.EntrustOC = '2';
							eif.EntrustBS = '1';
							FuturesEntrustApply(eif, user);
							break;
						// In the economy-type cases below, the buy and sell variants set
						// EntrustBS. The undirected variants (ExpNormalAlgoEntrust, the intention,
						// fixed, block and extend ones) keep whatever EntrustBS the entry already
						// carries.
						case EntrustBsEnum.ExpCpAlgoBuyEntrust:
							{
								eif.EntrustBS = '1';
								SchemeOrderEntrust(user, eif);//经济型特定平台算法买入

							}
							break;
						case EntrustBsEnum.ExpCpAlgoSellEntrust:
							{
								eif.EntrustBS = '2';
								SchemeOrderEntrust(user, eif);//经济型特定平台算法买出
							}
							break;
						case EntrustBsEnum.ExpNormalAlgoEntrust:
							{
								SchemeOrderEntrust(user, eif);//经济型普通算法交易
							}
							break;
						case EntrustBsEnum.ExpNormalAlgoBuyEntrust:
							{
								eif.EntrustBS = '1';
								SchemeOrderEntrust(user, eif);//经济型普通算法买入
							}
							break;
						case EntrustBsEnum.ExpNormalAlgoSellEntrust:
							{
								eif.EntrustBS = '2';
								SchemeOrderEntrust(user, eif);//经济型普通算法卖出
							}
							break;
						case EntrustBsEnum.ExpNormalIntentionEntrust:
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExpNormalIntentionBuyEntrust:
							{
								eif.EntrustBS = '1';
								DoEntrust(user, eif);//经济型普通意向买入
							}
							break;
						case EntrustBsEnum.ExpNormalIntentionSellEntrust:
							{
								eif.EntrustBS = '2';
								DoEntrust(user, eif);//经济型普通意向卖出
							}
							break;
						case EntrustBsEnum.ExpCpIntentionEntrust:
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExpCpIntentionBuyEntrust:
							{
								eif.EntrustBS = '1';
								DoEntrust(user, eif);//经济型特定平台意向买入
							}
							break;
						case EntrustBsEnum.ExpCpIntentionSellEntrust:
							{
								eif.EntrustBS = '2';
								DoEntrust(user, eif);//经济型特定平台意向卖出
							}
							break;
						case EntrustBsEnum.ExpCpFixedBuyEntrust:
							eif.EntrustBS = '1';
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExpCpFixedSellEntrust:
							eif.EntrustBS = '2';
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExpNormalFixedBuyEntrust:
							eif.EntrustBS = '1';
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExpNormalFixedSellEntrust:
							eif.EntrustBS = '2';
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExpFixedEntrust:
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExpBlockBuyEntrust:
							eif.EntrustBS = '1';
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExpBlockSellEntrust:
							eif.EntrustBS = '2';
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExpBlockEntrust:
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExpExtendEntrustA:
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExpExtendEntrustB:
							DoEntrust(user, eif);
							break;
						// Fixed-price and protocol trades set the text field EntrustBSStr instead
						// of the EntrustBS character before DoEntrust.
						case EntrustBsEnum.FixedPriceBuy:
							{
								eif.EntrustBSStr = "fxbuy"; //定价买入
								DoEntrust(user, eif);
							}
							break;
						case EntrustBsEnum.FixedPriceSell:
							{
								eif.EntrustBSStr = "fxsell"; //定价卖出
								DoEntrust(user, eif);
							}
							break;
						case EntrustBsEnum.ProtocolBuy:
							{
								eif.EntrustBSStr = "xybuy"; //协议买入
								DoEntrust(user, eif);
							}
							break;
						case EntrustBsEnum.ProtocolSell:
							{
								eif.EntrustBSStr = "xysell"; //协议卖出
								DoEntrust(user, eif);
							}
							break;
						case EntrustBsEnum.AutoObligationRelease: //自动履约释放委托
							{
								DoEntrust(user, eif);
							}
							break;
						case EntrustBsEnum.DRSent: //DR上交所交易发送
							{
								DoEntrust(user, eif);
							}
							break;
						case EntrustBsEnum.DRECSent: //DR上交所交易发送
							{
								DoEntrust(user, eif);
							}
							break;
						case EntrustBsEnum.DRSwapSent: //DR上交所交易发送
							{
								DoEntrust(user, eif);
							}
							break;
						case EntrustBsEnum.DRSZSent: //DR深交所交易发送
							{
								DoEntrust(user, eif);
							}
							break;
						case EntrustBsEnum.IPODArg://IPO专享申请
							{
								DoEntrust(user, eif);
							}
							break;
						case EntrustBsEnum.IPODDel://IPO专享撤单	
							{
								DoEntrust(user, eif);
							}
							break;
						case EntrustBsEnum.IPOSwapArg://IPO置换申请
							{
								DoEntrust(user, eif);
							}
							break;
						case EntrustBsEnum.IPOSwapDel://IPO置换撤单	
							{
								DoEntrust(user, eif);
							}
							break;
						// ArbiArg and ArbiDel share the senders used by RefStkLend and
						// RefStkWithdraw further down.
						case EntrustBsEnum.ArbiArg://转融通申请
							{
								RefStkLendEntrust(user, eif);
							}
							break;
						case EntrustBsEnum.ArbiDel://转融通撤单	
							{
								RefStkWithdrawEntrust(user, eif);
							}
							break;
						case EntrustBsEnum.ExtendBusinessA:
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExtendBusinessB:
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExtendBusinessC:
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExtendBusinessD:
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExtendBusinessE:
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExtendBusinessF:
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExtendBusinessG:
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExtendBusinessH:
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExtendBusinessI:
							DoEntrust(user, eif);
							break;
						case EntrustBsEnum.ExtendBusinessJ:
							DoEntrust(user, eif);
							break;
						// This version's own directions (codes 3 to 111), each sent by the piece that sends its kind of
						// order; the side is set as for the cases above ('1' buy, '2' sell, 'O'/'C' open and close).
						case EntrustBsEnum.SecuWith:
						// Stacked case labels share one body, so SecuWith and AHWithdraw are both
						// sent through Withdraw. The same applies to the limit and price pairs
						// below.
						case EntrustBsEnum.AHWithdraw:
							Withdraw(eif, user);
							break;
						case EntrustBsEnum.AHEntrustBuy:
							eif.EntrustBS = '1';
							Entrust(eif, user);
							break;
						case EntrustBsEnum.AHEntrustSell:
							eif.EntrustBS = '2';
							Entrust(eif, user);
							break;
						case EntrustBsEnum.HKBuyLimit:
						case EntrustBsEnum.HKBuyPrice:
							eif.EntrustBS = '1';
							HKEntrust(eif, user);
							break;
						case EntrustBsEnum.HKSellLimit:
						case EntrustBsEnum.HKSellPrice:
							eif.EntrustBS = '2';
							HKEntrust(eif, user);
							break;
						case EntrustBsEnum.HKWithdraw:
							HKWithdraw(eif, user);
							break;
						// The Opt cases set the same side, open/close and CoveredFlag fields as
						// the futures cases above, but send through OptionEntrustApply.
						case EntrustBsEnum.OptBuyO:
							eif.EntrustBS = '1';
							eif.EntrustOC = 'O';
							AssembleEntrustPropExt(eif);
							OptionEntrustApply(eif, user);
							break;
						case EntrustBsEnum.OptBuyC:
							eif.EntrustBS = '1';
							eif.EntrustOC = 'C';
							AssembleEntrustPropExt(eif);
							OptionEntrustApply(eif, user);
							break;
						case EntrustBsEnum.OptSellO:
							eif.EntrustBS = '2';
							eif.EntrustOC = 'O';
							AssembleEntrustPropExt(eif);
							OptionEntrustApply(eif, user);
							break;
						case EntrustBsEnum.OptSellC:
							eif.EntrustBS = '2';
							eif.EntrustOC = 'C';
							AssembleEntrustPropExt(eif);
							OptionEntrustApply(eif, user);
							break;
						case EntrustBsEnum.OptCovO:
							eif.EntrustBS = '2';
							eif.EntrustOC = 'O';
							eif.CoveredFlag = '1';
							AssembleEntrustPropExt(eif);
							OptionEntrustApply(eif, user);
							break;
						case EntrustBsEnum.OptCovC:
							eif.EntrustBS = '1';
							eif.EntrustOC = 'C';
							eif.CoveredFlag = '1';
							AssembleEntrustPropExt(eif);
							OptionEntrustApply(eif, user);
							break;
						case EntrustBsEnum.OptWith:
							OptionCancle(eif, user);
							break;
						// Collateral submit and return reuse the same pledge-in and pledge-out
						// senders as CreditPledgeIn and CreditPledgeOut.
						case EntrustBsEnum.CrdCollSub:
							CreditPledgeInEntrust(eif, user);
							break;
						case EntrustBsEnum.CrdCollRet:
							CreditPledgeOutEntrust(eif, user);
							break;
						case EntrustBsEnum.CrdCashCou:
						case EntrustBsEnum.CrdCashCouS:
							DoOle(eif, user);
							break;
						case EntrustBsEnum.CrdCashRepay:
						case EntrustBsEnum.CrdCashRepayS:
							BatchMarginCashReturn(user, eif);
							break;
						case EntrustBsEnum.CrdtWithdraw:
							MarginEntrustApply(eif, user);
							break;
						case EntrustBsEnum.FutuWithdraw:
							FuturesCancle(eif, user);
							break;
						case EntrustBsEnum.CompactApply:
							BatchMarginCompactApply(user, eif);
							break;
						case EntrustBsEnum.ThirdBoardBuy:
							eif.EntrustBS = '1';
							ThirdBoardEntrust(eif, user);
							break;
						case EntrustBsEnum.ThirdBoardSell:
							eif.EntrustBS = '2';
							ThirdBoardEntrust(eif, user);
							break;
						case EntrustBsEnum.ThirdBoardWithdraw:
							ThirdBoardWithdraw(eif, user);
							break;
						case EntrustBsEnum.ExtfinBpnBuy:
							eif.EntrustBS = '1';
							EntrustExtfinBpn(user, eif);
							break;
						case EntrustBsEnum.ExtfinBpnSell:
							eif.EntrustBS = '2';
							EntrustExtfinBpn(user, eif);
							break;
						case EntrustBsEnum.ExtfinBprBuy:
							eif.EntrustBS = '1';
							EntrustExtfinBpr(user, eif);
							break;
						case EntrustBsEnum.ExtfinBprSell:
							eif.EntrustBS = '2';
							EntrustExtfinBpr(user, eif);
							break;
						// These calls are plain statements in this non-async method, so the loop
						// moves on to the next entry without waiting on any result they return.
						case EntrustBsEnum.ExtfinCbsBprBuy:
							eif.EntrustBS = '1';
							CbsEntrustImportAsync(user, eif);
							break;
						case EntrustBsEnum.ExtfinCbsBprSell:
							eif.EntrustBS = '2';
							CbsEntrustImportAsync(user, eif);
							break;
						case EntrustBsEnum.ExtfinWithdraw:
							WithdrawAllEntrustAsync(user, eif);
							break;
						case EntrustBsEnum.SecBprBuy:
							eif.EntrustBS = '1';
							ImportEntrustAsync(user, eif);
							break;
						case EntrustBsEnum.SecBprSell:
							eif.EntrustBS = '2';
							ImportEntrustAsync(user, eif);
							break;
						case EntrustBsEnum.SecBprWithdraw:
							ExecuteEntrustAsync(user, eif);
							break;
						case EntrustBsEnum.Algo:
							SchemeOrderEntrust(user, eif);
							break;
						case EntrustBsEnum.AlgoForced:
							SchemeForceCancelEntrust(user, eif);
							break;
						// Swap directions reach this switch only when the batch branch above was
						// skipped, that is when BatchNum is empty or UserType is not Swap. Each
						// entry is then sent on its own.
						case EntrustBsEnum.SwapBuy:
						case EntrustBsEnum.SwapSell:
						case EntrustBsEnum.SwapOverSell:
						case EntrustBsEnum.SwapCloseSell:
							ManualImportEntrustNormal(user, eif);
							break;
						case EntrustBsEnum.SwapWithdraw:
							WithDrawEntrust(user, eif);
							break;
						case EntrustBsEnum.RefStkLend:
							RefStkLendEntrust(user, eif);
							break;
						case EntrustBsEnum.RefStkWithdraw:
							RefStkWithdrawEntrust(user, eif);
							break;
						case EntrustBsEnum.RefStkApply:
							RefExtConfirmEntrust(user, eif);
							break;
						case EntrustBsEnum.SmartAlgoEntrust:
							StrategySchemeEntrust(user, eif);
							break;
						case EntrustBsEnum.SmartAlgoForced:
							WithdrawStrategyScheme(user, eif);
							break;
						case EntrustBsEnum.BondConsultEntrust:
							ConsultBondEntrust(user, eif);
							break;
						case EntrustBsEnum.BondConsultComfirm:
							ConfirmBondConsultEntrust(user, eif);
							break;
						case EntrustBsEnum.BondClickEntrust:
							ClickBondEntrust(user, eif);
							break;
						case EntrustBsEnum.BondClickComfirm:
							ConfirmBondClickEntrust(user, eif);
							break;
						case EntrustBsEnum.BondInquiryEntrust:
							BondValuationEntrust(user, eif);
							break;
						case EntrustBsEnum.BondInquiryQuote:
							BondInquiryQuoteEntrust(user, eif);
							break;
						case EntrustBsEnum.BondInquiryQuoteQresp:
							BondInquiryQuoteQrespEntrust(user, eif);
							break;
						case EntrustBsEnum.BondBidBook:
							BondBidBookEntrust(user, eif);
							break;
						case EntrustBsEnum.BondBidAsk:
							BondBidAskEntrust(user, eif);
							break;
						case EntrustBsEnum.BondBidAns:
							BondBidAnsEntrust(user, eif);
							break;
						case EntrustBsEnum.BondWithdraw:
							WithdarwAfterDelay(user, eif);
							break;
						case EntrustBsEnum.IncomeBond:
							EntrustIncomeBond(user, eif);
							break;
						case EntrustBsEnum.IncomeBondWithdraw:
							WithdrawIncomeBond(user, eif);
							break;
						case EntrustBsEnum.IncomeBondPutback:
							EntrustIncomeBondPutBack(user, eif);
							break;
						case EntrustBsEnum.IncomePutbackWithdraw:
							WithdrawIncomeBondPutBack(user, eif);
							break;
						// Any direction without a case is failed and recorded, so it is reported
						// back instead of being dropped silently.
						default://未定义类型，在导出时提示用户参数错误
							eif.DealFlag = UploadState.Faild;
							eif.EntrustErrInfo = "非法的委托格式数据";
							_resultEntrustBlockEntr.Add(eif);
							break;
					}
				}
			}
        }

        /// <summary>
        /// Called from the per-entry chain before the handicap price and the switch run. The dialog
        /// therefore shows the imported price and the imported EntrustBS, not the values set later.
        /// Price is converted to double and amount to int for the dialog model.
        /// </summary>
        protected bool ConfirmEntrust(BasketImportEntrustInfo info)
        {
			BasketEntrustConfirmViewModel vm = new BasketEntrustConfirmViewModel
			{
				ExchangeType = info.ExchangeType,
				StockCode = info.ComponentCode,
				EntrustBS = info.EntrustBS,
				EntrustProp = info.EntrustProp,
				EntrustPrice = (double)info.EntrustPrice,
				EntrustAmount = (int)info.EntrustAmount,
				EntrustMode = info.EntrustBs
			};

			// ShowDialog returns a nullable bool. Only true counts as confirmation, so false and
			// null (the dialog closed without a choice) both return false.
			bool? dialogResult = WindowManager.ShowDialog(vm);
			if ((dialogResult == true))
			{
				return true;
			}
			return false;
		}

        /// <summary>
        /// Checks one entry's fund account against the logged-in user for its type: credit against
        /// CreUser, option against OptionUser, and every other type, swap and futures included,
        /// against SecuUser. On a mismatch or a missing user it writes only EntrustErrInfo and
        /// returns false, leaving DealFlag to the caller.
        /// </summary>
        private bool IsFundAccountMatch(BasketImportEntrustInfo b,UserType ut)
        {
            if (ut == UserType.Credit)
            {
                if (CreUser == null)
                {
                    b.EntrustErrInfo = "不存在信用账户";
                    return false;
                }
                if (CreUser.FundAccount != b.FundAccount)
                {
                    b.EntrustErrInfo = "委托批次的资金账户与登录账号的信用账户不匹配";
                    return false;
                }
				return true;
			}
            else if (ut == UserType.Option)
            {
                if (OptionUser == null)
                {
                    b.EntrustErrInfo = "不存在期权账户";
                    return false;
                }
                if (OptionUser.FundAccount != b.FundAccount)
                {
                    b.EntrustErrInfo = "委托批次的资金账户与登录账号的期权账户不匹配";
                    return false;
                }
                return true;
            }
			else
			{
				// No null check is made on SecuUser here, unlike the credit and option branches,
				// which test their users first.
				if (SecuUser.FundAccount != b.FundAccount)
				{
					b.EntrustErrInfo = "委托批次的资金账户与登录账号的证券账户不匹配";
					return false;
				}
				return true;
			}
		}
	}
}
