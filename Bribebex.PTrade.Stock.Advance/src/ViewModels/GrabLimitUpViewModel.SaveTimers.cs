/*
 * Persists three lists of the limit-up grabbing tool, places a manual chase order from a monitor
 * row, and feeds queued quote snapshots to ProcessQuote. Each timer handler calls one save method
 * and then stops its own timer. Each save method does nothing until _isInitialized is set. It then
 * flattens its list into pipe-separated text and writes it through DataHelper.SaveUserToolJsonData
 * under a name keyed by fund account and init date. AddToolPlugin_OpenMonitorClicked validates the
 * input, may ask for confirmation, awaits EntrustAsync and logs the outcome with the reported
 * entrust numbers.
 */
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    using TORREBEX.Log;
    using TORREBEX.WPF.Core;
    using QUABERIX.Core;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows;
    using Bribebex.Core;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Stock.Advance.Models;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;

    public partial class GrabLimitUpViewModel : ToolPlugin
    {
        /// <summary>
        /// The save runs inside the handler, and _monitorTimer.Stop is called in finally, so it runs
        /// whether the save succeeded or threw.
        /// </summary>
        private void GrabLimitUpStocksTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                SaveGrabLimitUpStocks();
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
            finally
            {
                // After Stop, the timer raises no further Elapsed events until something starts
                // _monitorTimer again.
                _monitorTimer.Stop();
            }
        }

        /// <summary>
        /// Same pattern as the stocks handler: save the whitelist, log any failure, then always
        /// call _refreshTimer.Stop.
        /// </summary>
        private void GrabLimitUpWhitelistTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                SaveGrabLimitUpWhitelist();
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
            finally
            {
                _refreshTimer.Stop();
            }
        }

        /// <summary>
        /// Same pattern for the blocked list: _withdrawTimer.Stop is always called after the save
        /// attempt.
        /// </summary>
        private void GrabLimitUpForbidInstrumentTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                SaveGrabLimitUpForbidInstrument();
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
            finally
            {
                _withdrawTimer.Stop();
            }
        }

        private void AddToolPlugin_ReceiveQuoteSnapshotList(List<QUABERIX.Common.Models.QuoteSnapshot> quoteSnapshot)
        {
            // Duplicate snapshots are removed using QuoteCodeDistinctProvince as the comparer, and
            // the result replaces _subscribedCodes rather than being appended to it.
            _subscribedCodes = quoteSnapshot.Distinct<QUABERIX.Common.Models.QuoteCode>(new QuoteCodeDistinctProvince()).ToList();
        }

        /// <summary>
        /// GetConsumingEnumerable blocks while _snapshotQueue is empty and ends the loop only once
        /// the queue is marked complete for adding, so calling this method blocks the caller for as
        /// long as the queue stays open.
        /// </summary>
        private void GrabLimitUpstocksCode()
        {
            // 从揉搓行情队列中获取
            foreach (var quoteSnapshot in _snapshotQueue.GetConsumingEnumerable())
            {
                // Each snapshot gets its own try, so a failing quote is logged and skipped without
                // ending the consuming loop.
                try
                {
                    ProcessQuote(quoteSnapshot);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task AddToolPlugin_OpenMonitorClicked(object entrustInfo)
        {
            // Any argument that is not a GrabLimitUpMonitorInfo is ignored without a log entry.
            if (entrustInfo is GrabLimitUpMonitorInfo)
            {
                GrabLimitUpMonitorInfo info = entrustInfo as GrabLimitUpMonitorInfo;
                string stockCode = info.StockCode;
                string exchangeType = info.ExchangeType;
                string stockName = info.StockName;
                double entrustPrice = info.EntrustPrice;
                int entrustAmount = info.EntrustAmount;
                char entrustType = GetCreditEntrustType(info);
                // A zero price, compared with DoubleHelper's tolerance rather than ==, or a zero
                // amount stops here before any dialog or order, leaving only a warning in the log.
                if (DoubleHelper.DoubleEquals(entrustPrice, 0) || entrustAmount == 0)
                {
                    LogPlugin.AddLog("开始满级抢涨停自选委托，委托参数数值缺失", HSLogLevel.Warning);
                    return;
                }

                // bExist is true when the active account already has an entrust for the same stock
                // code whose EntrustStatus is contained in "2456". UseCredit selects the credit or
                // the normal account. bExist only decides whether and how the dialog appears; it
                // never blocks the order by itself.
                bool bExist = false;
                if (UseCredit)
                {
                    bExist = CreUser.TradeData.EntrustDictionary.Values.Count(e => e.StockCode == info.StockCode && "2456".Contains(e.EntrustStatus)) > 0;
                }
                else
                {
                    bExist = SecuUser.TradeData.EntrustDictionary.Values.Count(e => e.StockCode == info.StockCode && "2456".Contains(e.EntrustStatus)) > 0;
                }

                // The dialog shows if every order needs confirming, or if repeat confirmation is
                // on and a matching entrust exists. The non-short-circuit & gives the same result
                // as && here. With EntrustConfirm off, ReEntrustConfirm on and bExist false, the
                // order goes out with no dialog.
                if ((_parameter.EntrustConfirm || (_parameter.ReEntrustConfirm & bExist)))
                {
                    var EntrustConfirmTitle = bExist ? "重复委托确认" : "委托确认";
                    var entrustConfirmModel = new TradeConfirmInfo
                    {
                        EntrustBS = '1',
                        ExchangeType = exchangeType,
                        StockCode = stockCode,
                        StockName = stockName,
                        EntrustPrice = entrustPrice,
                        EntrustProp = EntrustPropConst.Normal,
                        EntrustAmount = entrustAmount,
                        EntrustType = entrustType,
                    };
                    var entrustConfirmVM = new EntrustConfirmViewModel()
                    {
                        ConfirmTitle = EntrustConfirmTitle,
                        EntrustInfo = entrustConfirmModel,
                        EntrustAmountContent = "母单委托数量(股)"
                    };
                    // ShowDialog returns a nullable bool. Only an explicit true continues; false
                    // or null returns without sending the order.
                    var ret = WindowManager.ShowDialog(entrustConfirmVM, null, true);
                    if (!(ret != null && ret == true))
                    {
                        return;
                    }
                }
                // The same text reaches the log and TipInfo before the order is awaited, so the
                // tip records the attempt even if the call later fails.
                string toolTipInfo = $"[{ToolMenuId}][{stockCode}]抢涨停满级自选委托";
                LogPlugin.AddLog(toolTipInfo, HSLogLevel.Information);
                TipInfo = toolTipInfo;

                Reply<BatchEntrustResponse> reply = await EntrustAsync(info);

                // 从reply中获取状态。
                string entrustNoView = string.Empty;
                // Numbers are gathered only when at least one order succeeded. Empty numbers are
                // skipped and the rest, formatted by GetEntrustNoView, are joined with single
                // spaces. For example, responses "A", "" and "B" give "A B" if GetEntrustNoView
                // returns them unchanged.
                if (reply.Response.SuccessNum > 0)
                {
                    for (int i = 0; i < reply.Response.Responses.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(reply.Response.Responses[i].EntrustNo))
                        {
                            string entrustNo = GetEntrustNoView(reply.Response.Responses[i].EntrustNo);
                            entrustNoView += string.IsNullOrEmpty(entrustNoView) ? entrustNo : $" {entrustNo}";
                        }
                    }
                }
                // A reply can report an error and still contain submitted orders, so the warning
                // appends any numbers collected above.
                if (reply.HasError)
                {
                    var errorInfo = string.IsNullOrEmpty(entrustNoView) ? $"抢涨停自选单：{stockCode} 委托失败，失败原因:{reply.ErrorInfo}！" : $"抢涨停自选单：{stockCode} 委托失败，失败原因:{reply.ErrorInfo}！已报的委托编号：{entrustNoView}";
                    LogPlugin.AddLog(errorInfo, HSLogLevel.Warning);
                }
                else
                {
                    // The total is SuccessNum plus FailNum; for example, 3 successes and 1 failure
                    // log a total of 4.
                    LogPlugin.AddLog($"抢涨停自选单:{stockCode} 共计:{reply.Response.SuccessNum + reply.Response.FailNum}个，成功{reply.Response.SuccessNum}个，失败{reply.Response.FailNum}个，编号：{entrustNoView}", HSLogLevel.Information);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddEntrustCommand_OnSelectAll(object sender, bool value)
        {
            // Every row gets the same IsChecked value; an empty collection leaves nothing to
            // change.
            for (int i = 0; i < this.CustomMonitorInfos.Count; i++)
            {
                this.CustomMonitorInfos[i].IsChecked = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ForbidCodeEntrustCommand_OnSelectAll(object sender, bool value)
        {
            // Same loop as the whitelist select-all, applied to the blocked list rows.
            for (int i = 0; i < this.ForbidCodeInfos.Count; i++)
            {
                this.ForbidCodeInfos[i].IsChecked = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveGrabLimitUpStocks()
        {
            // Before initialization the method returns silently and writes nothing.
            if (!_isInitialized)
            {
                return;
            }

            try
            {
                List<string> lsResult = new List<string>();
                // Keys are copied into an array first, so the loop walks a fixed set of keys even
                // if _triggeredInfoDict gains entries during the save.
                var GrabLimitUpTriggeredKeyArray = _triggeredInfoDict.Keys.ToArray();
                for (int i = 0; i < GrabLimitUpTriggeredKeyArray.Length; i++)
                {
                    var grabLimitUpTriggeredInfo = _triggeredInfoDict[GrabLimitUpTriggeredKeyArray[i]];

                    string entrustNo = string.Empty;
                    // 获得本单的所有委托编号
                    for (int j = 0; j < grabLimitUpTriggeredInfo.EntrustNos.Count; j++)
                    {
                        var entrustNo0 = grabLimitUpTriggeredInfo.EntrustNos[j];
                        // For EntrustNos "101" and "102" the field becomes "101 102"; with no
                        // numbers it stays empty and the saved line ends with "|".
                        entrustNo += string.IsNullOrEmpty(entrustNo) ? entrustNo0 : $" {entrustNo0}";
                    }

                    // 保存grabLimitUpTriggeredInfoDict：StockCode | ExchangeType | EntrustType | TriggerTime | EntrustNo
                    string strData = $"{grabLimitUpTriggeredInfo.StockCode}|{grabLimitUpTriggeredInfo.ExchangeType}|{grabLimitUpTriggeredInfo.EntrustType}|{grabLimitUpTriggeredInfo.TriggerTime}|{entrustNo}";
                    // One line per triggered entry, in the order of the copied keys.
                    lsResult.Add(strData);
                }

                // The file name comes from UserToolFileNameFormat filled with the fund account, the init date
                // and a list tag. This ties each file to one account and day, and the preload must
                // use the same three values.
                DataHelper.SaveUserToolJsonData(string.Format(UserToolFileNameFormat, this.SecuUser.FundAccount, this.SecuUser.InitDate, "GrabLimitUpStocks"), lsResult, TypeNameHandling.Auto);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveGrabLimitUpWhitelist()
        {

            // Like the other saves, this writes nothing until _isInitialized is set.
            if (!_isInitialized)
            {
                return;
            }

            try
            {
                string strData = string.Empty;
                for (int i = 0; i < CustomMonitorInfos.Count; i++)
                {
                    var grabLimitUpMonitorInfo = CustomMonitorInfos[i];
                    // Codes A, B and C give "A|B|C". Unlike the other two saves, this stores one
                    // string rather than a list of lines, and an empty whitelist saves an empty
                    // string.
                    strData += string.IsNullOrEmpty(strData) ? grabLimitUpMonitorInfo.StockCode : $"|{grabLimitUpMonitorInfo.StockCode}";
                }

                // The "GrabLimitUpWhitelist" tag keeps this file apart from the other two lists of
                // the same account and day, and any loader must split on "|" to rebuild the codes.
                DataHelper.SaveUserToolJsonData(string.Format(UserToolFileNameFormat, this.SecuUser.FundAccount, this.SecuUser.InitDate, "GrabLimitUpWhitelist"), strData, TypeNameHandling.Auto);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveGrabLimitUpForbidInstrument()
        {
            if (!_isInitialized)
            {
                return;
            }

            try
            {
                // One line per blocked entry, in ForbidCodeInfos order, with five pipe-separated
                // fields per line; an empty list is still written.
                List<string> lsResult = new List<string>();
                for (int i = 0; i < ForbidCodeInfos.Count; i++)
                {
                    var grabLimitUpForbidCodeInfo = ForbidCodeInfos[i];

                    // 拼成一行字符串（用|分割）：StockCode | StockName | MarketCode | ExchangeType | Source
                    string strData = $"{grabLimitUpForbidCodeInfo.StockCode}|{grabLimitUpForbidCodeInfo.StockName}|{grabLimitUpForbidCodeInfo.MarketCode}|{grabLimitUpForbidCodeInfo.ExchangeType}|{grabLimitUpForbidCodeInfo.Source}";
                    lsResult.Add(strData);
                }

                // The file tag is "GrabLimitUpForbidCode", not the method's ForbidInstrument
                // wording, so a loader must use this exact tag with the same fund account and init
                // date.
                DataHelper.SaveUserToolJsonData(string.Format(UserToolFileNameFormat, this.SecuUser.FundAccount, this.SecuUser.InitDate, "GrabLimitUpForbidCode"), lsResult, TypeNameHandling.Auto);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

    }
}
