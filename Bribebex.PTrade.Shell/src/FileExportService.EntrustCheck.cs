/*
 * Enriches entrust update messages with details queried from the trading API before they go on for
 * export, and gathers per-contract swap query results into single replies. CheckEntrustInfo reads
 * _messageQueue2 on a background task and queries each securities or margin entrust by its entrust
 * number, exchange type and stock code. It copies the first match's exchange type, price, amount
 * and property onto the message, then adds the message to _messageQueue. The four swap helpers
 * share one pattern: loop over the user's contract infos, send one request per contract, and merge
 * the results of the calls that succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        /// <summary>
        /// The returned task finishes only when the consuming loop inside Task.Run ends. If
        /// _messageQueue2 is null, nothing runs and the task completes at once.
        /// </summary>
        private async Task CheckEntrustInfo()
        {
			if (this._messageQueue2 != null)
			{
				await System.Threading.Tasks.Task.Run(async delegate ()
				{
					using (IEnumerator<MessageBase> enumerator = this._messageQueue2.GetConsumingEnumerable().GetEnumerator())
					{
						// Messages are handled one at a time, and each one's awaited query
						// finishes before the next message is read.
						while (enumerator.MoveNext())
						{
							MessageBase message = enumerator.Current;
							// The catch wraps each message, so an exception from the user lookup,
							// the query or the enqueue is logged and the loop moves on rather than
							// ending the background task.
							try
							{
								SecuEntrustUpdateMessage secuMessage = message as SecuEntrustUpdateMessage;
								if (secuMessage != null)
								{
									LogHelper.LogInfo(string.Format("开始查询委托编号:[{0}]-[{1}]的委托信息", secuMessage.FundAccount, secuMessage.EntrustInfo.EntrustNo), "交易信息导出");
									// This flag is set before the user lookup, so the message
									// counts as checked even when the user is missing, the query
									// fails or nothing is found. In those cases the message is not
									// added to _messageQueue.
									secuMessage.ExportChecked = true;
									User user = MultiAccountService.GetUser(UserType.Secu, secuMessage.FundAccount);
									if (user != null)
									{
										SecuUser secuUser = user as SecuUser;
										EntrustQryRequest request = new EntrustQryRequest(user as SecuUser)
										{
											LocateEntrustNo = secuMessage.EntrustInfo.EntrustNo,
											ExchangeType = secuMessage.EntrustInfo.ExchangeType,
											StockCode = secuMessage.EntrustInfo.StockCode
										};
										Reply<EntrustQryResponse> reply = await secuUser.Api.QueryEntrust(request);
										if (!reply.HasError)
										{
											// Only the first returned row is used. An empty result
											// leaves the message unforwarded and writes no log
											// line.
											EntrustQryResponse response = Enumerable.FirstOrDefault<EntrustQryResponse>(reply.Result);
											if (response != null)
											{
												secuMessage.EntrustInfo.ExchangeType = response.ExchangeType;
												secuMessage.EntrustInfo.EntrustPrice = response.EntrustPrice;
												secuMessage.EntrustInfo.EntrustAmount = response.EntrustAmount;
												secuMessage.EntrustInfo.EntrustProp = response.EntrustProp;
												this._messageQueue.Add(secuMessage);
												LogHelper.LogInfo(string.Format("账户[{0}]的委托编号:[{1}]的委托信息查询完成", secuMessage.FundAccount, secuMessage.EntrustInfo.EntrustNo), "交易信息导出");
											}
										}
										else
										{
											LogHelper.LogInfo(string.Format("账户[{0}]的委托编号:[{1}]的委托信息查询失败", secuMessage.FundAccount, secuMessage.EntrustInfo.EntrustNo), "交易信息导出");
										}
									}
								}
								else
								{
									// Margin messages follow the same steps as securities
									// messages, but they resolve a credit user and use the margin
									// entrust query.
									MarginEntrustUpdateMessage marginMessage = message as MarginEntrustUpdateMessage;
									if (marginMessage != null)
									{
										LogHelper.LogInfo(string.Format("开始查询委托编号:[{0}]-[{1}]的委托信息", marginMessage.FundAccount, marginMessage.EntrustInfo.EntrustNo), "交易信息导出");
										marginMessage.ExportChecked = true;
										User creditUser = MultiAccountService.GetUser(UserType.Credit, marginMessage.FundAccount);
										if (creditUser != null)
										{
											CreUser creUser = creditUser as CreUser;
											MarginEntrustQryRequest marginRequest = new MarginEntrustQryRequest(creditUser as CreUser)
											{
												LocateEntrustNo = marginMessage.EntrustInfo.EntrustNo,
												ExchangeType = marginMessage.EntrustInfo.ExchangeType,
												StockCode = marginMessage.EntrustInfo.StockCode
											};
											Reply<MarginEntrustQryResponse> marginReply = await creUser.Api.QueryMarginEntrust(marginRequest);
											if (!marginReply.HasError)
											{
												MarginEntrustQryResponse marginResponse = Enumerable.FirstOrDefault<MarginEntrustQryResponse>(marginReply.Result);
												if (marginResponse != null)
												{
													marginMessage.EntrustInfo.ExchangeType = marginResponse.ExchangeType;
													marginMessage.EntrustInfo.EntrustPrice = marginResponse.EntrustPrice;
													marginMessage.EntrustInfo.EntrustAmount = marginResponse.EntrustAmount;
													marginMessage.EntrustInfo.EntrustProp = marginResponse.EntrustProp;
													this._messageQueue.Add(marginMessage);
													LogHelper.LogInfo(string.Format("账户[{0}]的委托编号:[{1}]的委托信息查询完成", marginMessage.FundAccount, marginMessage.EntrustInfo.EntrustNo), "交易信息导出");
												}
											}
											else
											{
												LogHelper.LogInfo(string.Format("账户[{0}]的委托编号:[{1}]的委托信息查询失败", marginMessage.FundAccount, marginMessage.EntrustInfo.EntrustNo), "交易信息导出");
											}
										}
									}
								}
							}
							catch (Exception ex)
							{
								LogHelper.LogException(ex, "交易信息导出");
							}
						}
					}
				});
			}
        }

		/// <summary>
		/// Sends one query per contract, one after another. A contract whose reply has an error
		/// adds nothing and is not reported. With three contracts where the second fails, the
		/// result holds only the first and third contracts' rows, and the caller cannot tell that
		/// rows are missing.
		/// </summary>
		private async Task<Reply<SwapOptiPrePayQryResponse>> RequestSwapOptiPrepayData(SwapUser swaUser)
		{
			Reply<SwapOptiPrePayQryResponse> reply = new Reply<SwapOptiPrePayQryResponse>();
			foreach (SwapContractQryResponse item in swaUser.TradeData.GetContractInfos(null))
			{
				// ValueDate is taken from the _swapUser field rather than from the swaUser
				// parameter, so every request uses that field's InitDate.
				SwapOptiPrePayQryRequest request = new SwapOptiPrePayQryRequest(swaUser)
				{
					ContractId = item.ContractId,
					ValueDate = this._swapUser.InitDate
				};
				Reply<SwapOptiPrePayQryResponse> contractReply = await swaUser.Api.SwapOptiPrePayQry(request);
				if (!contractReply.HasError)
				{
					reply.Result.AddRange(contractReply.Result);
				}
			}
			return reply;
		}

		/// <summary>
		/// Uses the same per-contract loop, date source and error skipping as
		/// RequestSwapOptiPrepayData, but for deal details.
		/// </summary>
		private async Task<Reply<SwapDealDetailQryResponse>> RequestSwapDealDetail(SwapUser swaUser)
		{
			Reply<SwapDealDetailQryResponse> reply = new Reply<SwapDealDetailQryResponse>();
			foreach (SwapContractQryResponse item in swaUser.TradeData.GetContractInfos(null))
			{
				SwapDealDetailQryRequest request = new SwapDealDetailQryRequest(swaUser)
				{
					ContractId = item.ContractId,
					ValueDate = this._swapUser.InitDate
				};
				Reply<SwapDealDetailQryResponse> contractReply = await swaUser.Api.SwapDealDetailQry(request);
				if (!contractReply.HasError)
				{
					reply.Result.AddRange(contractReply.Result);
				}
			}
			return reply;
		}

		/// <summary>
		/// Uses the same per-contract loop, date source and error skipping as
		/// RequestSwapOptiPrepayData, but for prepayment flows.
		/// </summary>
		private async Task<Reply<SwapOptiPrepayFlowQryResponse>> RequestSwapOptiPrepayFlow(SwapUser swaUser)
		{
			Reply<SwapOptiPrepayFlowQryResponse> reply = new Reply<SwapOptiPrepayFlowQryResponse>();
			foreach (SwapContractQryResponse item in swaUser.TradeData.GetContractInfos(null))
			{
				SwapOptiPrepayFlowQryRequest request = new SwapOptiPrepayFlowQryRequest(swaUser)
				{
					ContractId = item.ContractId,
					ValueDate = this._swapUser.InitDate
				};
				Reply<SwapOptiPrepayFlowQryResponse> contractReply = await swaUser.Api.SwapOptiPrepayFlowQry(request);
				if (!contractReply.HasError)
				{
					reply.Result.AddRange(contractReply.Result);
				}
			}
			return reply;
		}

		/// <summary>
		/// Uses the same per-contract loop, date source and error skipping as
		/// RequestSwapOptiPrepayData, but for option structure details.
		/// </summary>
		private async Task<Reply<SwapOptiStruDetailQryResponse>> RequestSwapOptiStructureDetail(SwapUser swaUser)
		{
			Reply<SwapOptiStruDetailQryResponse> reply = new Reply<SwapOptiStruDetailQryResponse>();
			foreach (SwapContractQryResponse item in swaUser.TradeData.GetContractInfos(null))
			{
				SwapOptiStruDetailQryRequest request = new SwapOptiStruDetailQryRequest(swaUser)
				{
					ContractId = item.ContractId,
					ValueDate = this._swapUser.InitDate
				};
				Reply<SwapOptiStruDetailQryResponse> contractReply = await swaUser.Api.SwapOptiStruDetailQry(request);
				if (!contractReply.HasError)
				{
					reply.Result.AddRange(contractReply.Result);
				}
			}
			return reply;
		}
	}
}
