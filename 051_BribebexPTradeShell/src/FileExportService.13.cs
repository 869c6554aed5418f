using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        private SecuUser _creditSecuUser;
        private string _path = "";
        private bool _secuExport = false;
        private DateTime _morning;
        private DateTime _morningend;
        private DateTime _afternoon;
        private DateTime _afternoonend;
        private bool _isTradeInit = false;
        private string _securuDate = "";
        private string _entrustDate = "";
        private string _endDate = "";
        private bool _creditExport = false;
        private string _creditDate = "";
        private string _endNotifyDate = "";
        private string _endEntrustDate = "";
        private bool _stockIsExport = false;
        private bool _stockCIsExport = false;
        private bool _stockBonusIsExport = false;
        private bool _marginIsExport = false;
        private bool _ofundIsExport = false;
        private bool _hkIsExport = false;
        private bool _swapIsExport = false;
        private bool _optionIsExport = false;
        private bool _creditIsExport = false;
        private bool _swapPosiIsExport = false;

        private async Task<Reply<SwapDealDetailQryResponse>> SwapTradeMenuItem_SwapDealDetailQryResponse(SwapUser swaUser)
        {
            // OptionType 1 and SearchState 0 match the filter used by the export queries, so these
            // results line up with what gets exported.
            SwapDealDetailQryRequest request = new SwapDealDetailQryRequest
            {
                AccountCode = swaUser.AccountCode,
                OptionType = 1,
                SearchState = 0
            };
            // ConfigureAwait(false) keeps the continuation off the UI thread, since the caller
            // does not need the WPF context.
            return await RequestAsync<Bribebex.TradeApi.SwapDealDetailQryResponse, SwapDealDetailQryRequest>(request, swaUser).ConfigureAwait(false);

        }

        private async Task<Reply<SwapOptiPrePayQryResponse>> SwapMenuItem_SwapOptiPrePayQryResponse(SwapUser swaUser)
        {


            SwapOptiPrePayQryRequest request = new SwapOptiPrePayQryRequest
            {
                AccountCode = swaUser.AccountCode,
                OptionType = 1,
                SearchState = 0
            };
            return await RequestAsync<Bribebex.TradeApi.SwapOptiPrePayQryResponse, SwapOptiPrePayQryRequest>(request, swaUser).ConfigureAwait(false);
        }

        private async Task<Reply<SwapOptiPrepayFlowQryResponse>> SwapMenuItem_SwapOptiPrepayFlowQryResponse(SwapUser swaUser)
        {

            SwapOptiPrepayFlowQryRequest request = new SwapOptiPrepayFlowQryRequest
            {
                AccountCode = swaUser.AccountCode,
                OptionType = 1,
                SearchState = 0
            };
            return await RequestAsync<Bribebex.TradeApi.SwapOptiPrepayFlowQryResponse, SwapOptiPrepayFlowQryRequest>(request, swaUser).ConfigureAwait(false);
        }

        private async Task<Reply<SwapOptiStruDetailQryResponse>> SwapMenuItem_SwapOptiStruDetailQryResponse(SwapUser swaUser)
        {
            SwapOptiStruDetailQryRequest request = new SwapOptiStruDetailQryRequest
            {
                AccountCode = swaUser.AccountCode,
                OptionType = 1,
                SearchState = 0
            };
            return await RequestAsync<Bribebex.TradeApi.SwapOptiStruDetailQryResponse, SwapOptiStruDetailQryRequest>(request, swaUser).ConfigureAwait(false);
        }

        /// <summary>
        /// Exports only when the exchange's current init date matches the user's init date, i.e.
        /// the user's data belongs to the current trading day.
        /// </summary>
        private bool IsOptionEntrustExport(OptionUser optionUser)
        {
            // Passing null asks the cached trade data for the exchange date entry with no request
            // filter; an absent entry means no export.
            ExchangeDateQryResponse response = optionUser.TradeDataDic.Get<ExchangeDateQryRequest, ExchangeDateQryResponse>(null) as ExchangeDateQryResponse;
            if (response == null)
            {
                return false;
            }
            return response.InitDate == optionUser.InitDate;
        }

        /// <summary>
        /// True only while the current time falls inside the morning or the afternoon window;
        /// exports are written only then.
        /// </summary>
        private bool IsSave()
        {
            bool result = false;
            // Both windows are open intervals compared on time of day only, so a moment exactly at
            // a start or end time does not count; the date parts of the four fields are ignored.
            DateTime now = DateTime.Now;
            if (now.TimeOfDay > _morning.TimeOfDay && now.TimeOfDay < _morningend.TimeOfDay)
                result = true;
            if (now.TimeOfDay > _afternoon.TimeOfDay && now.TimeOfDay < _afternoonend.TimeOfDay)
                result = true;
            return result;
        }
        private void OnConfigChanged(ConfigChangedMessage msg)
        {
            initConfigInfo(msg);
        }

        /// <summary>
        /// Both handlers below only forward their message; handling of each kind happens in the
        /// shared handler.
        /// </summary>
        private void OnNotifyMessageReceived(NotifyMessage msg)
        {
            OnNotifyReceived(msg);
        }
        private void OnSecuEntrustCallBack(SecuEntrustUpdateMessage message)
        {
            OnMessageReceived(message);
        }

        private void OnFutuEntrustCallBack(FutuEntrustUpdateMessage message)
        {
            OnMessageReceived(message);
        }

        private void OnOptionEntrustCallBack(OptionEntrustUpdateMessage message)
        {
            OnMessageReceived(message);
        }

        private void OnMarginEntrustCallBack(MarginEntrustUpdateMessage message)
        {
            OnMessageReceived(message);
        }

        private void OnSwapEntrustCallBack(SwapEntrustUpdateMessage message)
        {
            OnMessageReceived(message);
        }

        private void OnEntrustReplyMessage(EntrustReplyMessage message)
        {
            OnMessageReceived(message);
        }
        private void OnAlgoBarEntrustReturnMessage(AlgoBarEntrustReturnMessage message)
        {
            OnMessageReceived(message);
        }

        private void OnPostInit(PostInitMessage msg)
        {
            // The login and save steps for each export run only when its flag is already set; a
            // flag that is unset skips both steps.
            if (_isTradeInit)
            {
                SecuGoOnLogin();
                SecuGoOnSave();
            }
            if (_creditExport)
            {
                CreGoOnLogin();
                CreGoOnSave();
            }

            // All per-category exported flags are cleared after the resume steps, so each category
            // may be exported again after this init.
            _marginIsExport = false;
            _stockIsExport = false;
            _stockCIsExport = false;
            _stockBonusIsExport = false;
            _optionIsExport = false;
            _hkIsExport = false;
            _creditIsExport = false;
            _swapIsExport = false;
            _ofundIsExport = false;
            _swapPosiIsExport = false;
        }

        private void processStockMessagesSave()
        {
            // Blocks until a message arrives and ends only when the queue is marked complete; one
            // consumer per queue keeps messages in arrival order.
            foreach (var item in _messageQueue.GetConsumingEnumerable())
            {
                try
                {
                    if (_secuExport)
                    {
                        // Read before the item is written: false means this item was the last one
                        // queued at that moment, so the file can be treated as the end of a batch.
                        bool isContinue = _messageQueue.Count > 0;
                        fileproessStock(item, isContinue);
                        if (!isContinue)
                        {
                            int count = 0;
                            // Falls back to the base path when the entrust date is empty, and to
                            // the end date when the securities date is empty.
                            count = GetFileOrDirCount(string.IsNullOrEmpty(_entrustDate) ? _path : _endNotifyDate,
                                string.IsNullOrEmpty(_securuDate) ? _endDate : _securuDate);

                            // After a batch ends, if the target directory holds more than ten
                            // entries the loop pauses about 30 ms before taking the next message,
                            // which slows writing without dropping anything.
                            if (count > 10)
                                SpinWait.SpinUntil(() => false, 30);
                        }
                    }
                    else
                    {
                        handleStockChange(item);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex, "StockExport:processStockMessagesSave");
                }
            }
        }

        private void processCreditMessagesSave()
        {
            foreach (var item in _notifyQueue.GetConsumingEnumerable())
            {
                try
                {
                    // Even though this loop drains the credit notify queue, it is gated by the
                    // securities export flag; when that flag is off, items go to the change
                    // handler instead.
                    if (_secuExport)
                    {
                        // Same end-of-batch test as the stock loop, taken on the notify queue
                        // before the item is written.
                        bool isContinue = _notifyQueue.Count > 0;
                        fileproessCredit(item, isContinue);
                        if (!isContinue)
                        {
                            int count = 0;
                            count = GetFileOrDirCount(string.IsNullOrEmpty(_endNotifyDate) ? _path : _endNotifyDate,
                                string.IsNullOrEmpty(_creditDate) ? _endEntrustDate : _creditDate);
                            if (count > 10)
                                SpinWait.SpinUntil(() => false, 30);
                        }
                    }
                    else
                    {
                        handleCreditChange(item);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex, "CreditExport:processCreditMessagesSave");
                }
            }
        }

        private async Task SwapGoOnSave()
        {
            bool flag = false;
            // Rechecked before every query, because the awaited requests can run long enough for
            // the export window to close in between.
            flag = this.IsSave() && this.IsOptionEntrustExport(this._creditSecuUser as OptionUser);
            if (flag)
            {
                // The delegate fills in the request before sending, with OptionType 1 and
                // SearchState 0, the same values the swap query requests use.
                List<Bribebex.TradeApi.OptionPrePayQryResponse> result = await base.RequestAsync<Bribebex.TradeApi.OptionPrePayQryResponse>(delegate (Bribebex.TradeApi.OptionPrePayQryRequest m)
                {
                    m.OptionType = 1;
                    m.SearchState = 0;
                    return true;
                }, this._creditSecuUser, "OptionPrePayQryResponse").ConfigureAwait(false);
                // The same setting is read again as the last argument below, so this standalone
                // call only repeats that lookup.
                ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0");
                // Results are added to or replace the export for the current session under this
                // title.
                GoOnAddOrCover(result, this._creditSecuUser, "垫资委托查询(委外版", SearchScope.CurrentSession, ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0"));
            }
            flag = this.IsSave() && this.IsOptionEntrustExport(this._creditSecuUser as OptionUser);
            if (flag)
            {
                List<Bribebex.TradeApi.OptionPrepayFlowQryResponse> result2 = await base.RequestAsync<Bribebex.TradeApi.OptionPrepayFlowQryResponse>(delegate (Bribebex.TradeApi.OptionPrepayFlowQryRequest m)
                {
                    m.OptionType = 1;
                    m.SearchState = 0;
                    return true;
                }, this._creditSecuUser, "OptionPrepayFlowQryResponse").ConfigureAwait(false);
                ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0");
                GoOnAddOrCover(result2, this._creditSecuUser, "垫资流水查询(委外版", SearchScope.CurrentSession, ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0"));
            }
            flag = this.IsSave() && this.IsOptionEntrustExport(this._creditSecuUser as OptionUser);
            if (flag)
            {
                List<Bribebex.TradeApi.OptionStruDetailQryResponse> result3 = await base.RequestAsync<Bribebex.TradeApi.OptionStruDetailQryResponse>(delegate (Bribebex.TradeApi.OptionStruDetailQryRequest m)
                {
                    m.OptionType = 1;
                    m.SearchState = 0;
                    return true;
                }, this._creditSecuUser, "OptionStruDetailQryResponse").ConfigureAwait(false);
                ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0");
                GoOnAddOrCover(result3, this._creditSecuUser, "垫资不计提成交查询(委外版", SearchScope.CurrentSession, ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0"));
            }
        }
    }
}
