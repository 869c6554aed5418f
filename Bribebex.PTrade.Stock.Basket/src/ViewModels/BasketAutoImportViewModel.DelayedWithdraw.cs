/*
 * Submits imported bond orders, withdraws them, and runs two consumer loops that re-check orders
 * after a fixed wait or withdraw them after a per-item delay. Every outcome is appended to
 * _resultEntrustBlockEntr, and accepted submissions are also keyed into entrustInfoDictionary. An
 * empty EntrustErrInfo is the shared signal between these methods: the submit and withdraw paths
 * clear it on success, and both loops skip any component where it is set. The loops read
 * _entrustCheckQueue and _delayedWithdrawQueue item by item, so a long wait on one item holds back
 * every item queued after it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using System.Windows;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Newtonsoft.Json;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Submits one imported bond order. Every outcome, success included, ends up in
        /// _resultEntrustBlockEntr; only accepted orders also go into entrustInfoDictionary.
        /// </summary>
        private async void DealEntrust(User user, BasketImportEntrustInfo basketComponent)
        {
            // Only SecuUser accounts can submit here; any other user type gets the error message
            // from the else branch and is still recorded.
            if (user is SecuUser)
            {
                var securityUser = user as SecuUser;

                // OrderNo arrives as text, so a non-numeric value is rejected before any request
                // is built, and the component is recorded with an error.
                if (!int.TryParse(basketComponent.OrderNo, out var orderNo))
                {
                    basketComponent.EntrustErrInfo = MessageHelper.Instance.GetMessage(22396);
                    basketComponent.DealFlag = MessageHelper.Instance.GetMessage(7004);

                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }

                // 委托逻辑
                var request = new BondBidAnsEntrustRequest(securityUser)
                {
                    EntrustPrice = basketComponent.EntrustPrice,
                    AnonymousFlag = basketComponent.AnonymousFlag == MessageHelper.Instance.GetMessage(3080) ? '1' : '0',
                    OrderNo = orderNo,
                    ChannelNo = basketComponent.EntrustNo
                };

                // Because the method is async void, the caller cannot await its completion, and an
                // exception from this call is not passed back to the caller.
                var entrustData = await securityUser.Api.BondBidAnsEntrust(request);

                if (entrustData.HasError)
                {
                    basketComponent.EntrustErrInfo = entrustData.ErrorInfo;
                    basketComponent.DealFlag = MessageHelper.Instance.GetMessage(7004);
                    _resultEntrustBlockEntr.Add(basketComponent);
                }
                else
                {
                    // The entrust number returned by the API replaces the one that was sent as
                    // ChannelNo, so later lookups and withdrawals use the number from the API.
                    basketComponent.EntrustNo = entrustData.Response.EntrustNo;
                    basketComponent.DealFlag = MessageHelper.Instance.GetMessage(7004);
                    // Clearing the error text here is what lets CheckEntrustStatusAsync and
                    // ProcessDelayedWithdrawAsync treat the order as actually submitted.
                    basketComponent.EntrustErrInfo = "";

                    // The key joins FundAccount, a separator message and EntrustNo; TryAdd keeps
                    // any existing entry with the same key and does not overwrite it.
                    entrustInfoDictionary.TryAdd(basketComponent.FundAccount + MessageHelper.Instance.GetMessage(7782) + basketComponent.EntrustNo, basketComponent);

                    _resultEntrustBlockEntr.Add(basketComponent);
                }
            }
            else
            {
                basketComponent.DealFlag = MessageHelper.Instance.GetMessage(7004);
                basketComponent.EntrustErrInfo = MessageHelper.Instance.GetMessage(7988);

                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }

        /// <summary>
        /// Withdraws one order by its entrust number. As in DealEntrust, the component is added to
        /// _resultEntrustBlockEntr on every path.
        /// </summary>
        private async void WithdarwAfterDelay(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                var securityUser = user as SecuUser;

                // The withdrawal is keyed only by EntrustNo, so the component must already hold
                // the number written by a successful DealEntrust.
                var request = new BondTradeWithdrawEnterRequest(securityUser)
                {
                    EntrustNo = basketComponent.EntrustNo
                };

                var result = await securityUser.Api.BondTradeWithdrawEnter(request);

                if (result.HasError)
                {
                    basketComponent.EntrustErrInfo = result.ErrorInfo;
                    basketComponent.DealFlag = MessageHelper.Instance.GetMessage(7004);

                    _resultEntrustBlockEntr.Add(basketComponent);
                }
                else
                {
                    basketComponent.DealFlag = MessageHelper.Instance.GetMessage(7004);
                    basketComponent.EntrustErrInfo = "";
                    _resultEntrustBlockEntr.Add(basketComponent);
                }
            }
            else
            {
                basketComponent.DealFlag = MessageHelper.Instance.GetMessage(7004);
                basketComponent.EntrustErrInfo = MessageHelper.Instance.GetMessage(7988);

                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }

        private async Task CheckEntrustStatusAsync()
        {
            // MoveNext blocks while the queue is empty and returns false only after adding is
            // completed and the queue is drained; the explicit enumerator is disposed in the
            // finally block.
            var enumerator = _entrustCheckQueue.GetConsumingEnumerable().GetEnumerator();

            try
            {
                while (enumerator.MoveNext())
                {
                    var basketComponent = enumerator.Current;

                    try
                    {
                        var user = MultiAccountService.GetUser(basketComponent.UserType, basketComponent.FundAccount);

                        // An item whose account cannot be resolved is dropped without being
                        // recorded or logged.
                        if (user == null) continue;

                        // The wait runs per item and in sequence, so three queued items take at
                        // least 30 seconds in total before the last one is checked.
                        await Task.Delay(10000);

                        // 如果报错了，实际没有提交数据
                        if (!string.IsNullOrEmpty(basketComponent.EntrustErrInfo)) continue;

                        if (user is SecuUser securityUser)
                        {
                            var entrustInfo = securityUser.TradeData.EntrustDictionary[basketComponent.EntrustNo];

                            // The status passes if it occurs within the text of message 22424; any
                            // other status marks the order as failed.
                            if (!MessageHelper.Instance.GetMessage(22424).Contains(entrustInfo.EntrustStatus))
                            {
                                basketComponent.EntrustErrInfo = MessageHelper.Instance.GetMessage(22436);
                                basketComponent.WithdrawErrorInfo = MessageHelper.Instance.GetMessage(22436);
                                // The component is added again, so it appears in the results a
                                // second time after the entry made when it was submitted.
                                _resultEntrustBlockEntr.Add(basketComponent);
                            }
                        }
                        else if (user is CreUser creditUser)
                        {
                            // Credit and option accounts go through the same status test against
                            // their own entrust dictionaries.
                            var entrustInfo = creditUser.TradeData.EntrustDictionary[basketComponent.EntrustNo];

                            if (!MessageHelper.Instance.GetMessage(22424).Contains(entrustInfo.EntrustStatus))
                            {
                                basketComponent.EntrustErrInfo = MessageHelper.Instance.GetMessage(22436);
                                basketComponent.WithdrawErrorInfo = MessageHelper.Instance.GetMessage(22436);
                                _resultEntrustBlockEntr.Add(basketComponent);
                            }
                        }
                        else if (user is OptionUser optionUser)
                        {
                            var entrustInfo = optionUser.TradeData.EntrustDictionary[basketComponent.EntrustNo];

                            if (!MessageHelper.Instance.GetMessage(22424).Contains(entrustInfo.EntrustStatus))
                            {
                                basketComponent.EntrustErrInfo = MessageHelper.Instance.GetMessage(22436);
                                basketComponent.WithdrawErrorInfo = MessageHelper.Instance.GetMessage(22436);
                                _resultEntrustBlockEntr.Add(basketComponent);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one item is logged and the loop carries on with the next
                        // item.
                        LogHelper.LogException(ex, MessageHelper.Instance.GetMessage(22476));
                    }
                }
            }
            finally
            {
                enumerator.Dispose();
            }
        }

        private async Task ProcessDelayedWithdrawAsync()
        {
            var enumerator = _delayedWithdrawQueue.GetConsumingEnumerable().GetEnumerator();

            try
            {
                while (enumerator.MoveNext())
                {
                    var delayItem = enumerator.Current;

                    // Each queued item pairs a delay (Item1) with the component to withdraw
                    // (Item2).
                    var basketComponent = delayItem.Item2;

                    try
                    {
                        var user = MultiAccountService.GetUser(basketComponent.UserType, basketComponent.FundAccount);

                        if (user == null) continue;

                        // Orders whose submission already failed are skipped, because nothing was
                        // placed that could be withdrawn.
                        if (!string.IsNullOrEmpty(basketComponent.EntrustErrInfo)) continue;

                        // Only SecuUser accounts are withdrawn; items for other account types are
                        // taken off the queue and no action is taken.
                        if (user is SecuUser securityUser)
                        {
                            // Delays run one after another: an item with a 5 s delay queued behind
                            // one with 10 s is withdrawn about 15 s after the first delay starts.
                            await DelayAsync(delayItem.Item1);

                            Withdraw(basketComponent, securityUser);
                        }
                    }
                    catch (Exception ex)
                    {
                        // As in the status loop, an exception is logged and the next item is
                        // processed.
                        LogHelper.LogException(ex, MessageHelper.Instance.GetMessage(22580));
                    }
                }
            }
            finally
            {
                enumerator.Dispose();
            }
        }
    }
}
