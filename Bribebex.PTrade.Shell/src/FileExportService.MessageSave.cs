/*
 * Holds the export state flags and the message handlers for the file export service. Entrust
 * updates, entrust replies and algo returns are all forwarded to OnMessageReceived, notify
 * messages to OnNotifyReceived, and config changes to initConfigInfo. Two consumer loops drain
 * _messageQueue and _notifyQueue, and _secuExport decides whether each item is written out
 * directly or passed to the order or clear-up path. OnPostInit resumes login and saving for the
 * enabled exports and then clears the per-type export flags.
 */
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
        private bool _secuExport = false;
        /// <summary>
        /// _isTradeInit and _creditExport decide which login-and-save pair OnPostInit resumes.
        /// </summary>
        private bool _isTradeInit = false;
        private bool _creditExport = false;
        /// <summary>
        /// These per-type flags are cleared together on every PostInitMessage.
        /// </summary>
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

        /// <summary>
        /// Only the time of day is compared, so dates are ignored and both bounds are exclusive.
        /// With a window of 09:00–11:30, exactly 11:30 returns false. A window whose start is later
        /// than its end never matches.
        /// </summary>
        private bool IsSave()
        {
            bool result = false;
            DateTime now = DateTime.Now;
            if (now.TimeOfDay > _settingTime1.TimeOfDay && now.TimeOfDay < _settingTime2.TimeOfDay)
                result = true;
            if (now.TimeOfDay > _settingTime3.TimeOfDay && now.TimeOfDay < _settingTime4.TimeOfDay)
                result = true;
            return result;
        }
        private void OnConfigChanged(ConfigChangedMessage msg)
        {
            initConfigInfo(msg);
        }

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
            // Login runs before save inside each branch, and both branches can run on the same
            // message.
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

            // These resets happen whether or not either export was resumed above.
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
            // GetConsumingEnumerable blocks while the queue is empty and ends only once the queue
            // is marked complete, so this loop occupies its thread until then.
            foreach (var item in _messageQueue.GetConsumingEnumerable())
            {
                try
                {
                    if (_secuExport)
                    {
                        // isContinue is true when more items are already waiting, which tells
                        // ExportHoldPosiCsv whether the current batch continues.
                        bool isContinue = _messageQueue.Count > 0;
                        ExportHoldPosiCsv(item, isContinue);
                        if (!isContinue)
                        {
                            int count = 0;
                            // Each argument falls back to a second field when the first is null or
                            // empty, for example _text01 when _text06 is empty.
                            count = loadFileCount(string.IsNullOrEmpty(_text06) ? _text01 : _text06,
                                string.IsNullOrEmpty(_text05) ? _text07 : _text05);

                            // SpinUntil with a condition that never becomes true simply waits
                            // about 30 ms. It throttles only when more than 10 files are counted.
                            if (count > 10)
                                SpinWait.SpinUntil(() => false, 30);
                        }
                    }
                    else
                    {
                        ExportOrder(item);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are caught per item, so a failing item is logged and the loop
                    // keeps consuming.
                    LogHelper.LogException(ex, "StockExport:processStockMessagesSave");
                }
            }
        }

        /// <summary>
        /// Follows the same drain, flag and throttle pattern as processStockMessagesSave but for
        /// _notifyQueue. It is also gated by _secuExport, and its file-count arguments fall back
        /// between _text09/_text01 and _text08/_text10.
        /// </summary>
        private void processCreditMessagesSave()
        {
            foreach (var item in _notifyQueue.GetConsumingEnumerable())
            {
                try
                {
                    if (_secuExport)
                    {
                        bool isContinue = _notifyQueue.Count > 0;
                        Trade_NotifyProcess(item, isContinue);
                        if (!isContinue)
                        {
                            int count = 0;
                            count = loadFileCount(string.IsNullOrEmpty(_text09) ? _text01 : _text09,
                                string.IsNullOrEmpty(_text08) ? _text10 : _text08);
                            if (count > 10)
                                SpinWait.SpinUntil(() => false, 30);
                        }
                    }
                    else
                    {
                        Biz_NotifyToClearUpDataReturned(item);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex, "CreditExport:processCreditMessagesSave");
                }
            }
        }

    }
}
