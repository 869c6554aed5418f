/*
 * Handles the user actions around per-stock monitor entries and a list of stock codes barred from
 * them. It edits a monitor through a config dialog, deletes a custom monitor, and adds, imports,
 * exports a template for, batch-deletes and deletes forbidden codes. It also builds the query
 * panels of the cash and margin trading areas and asks for the product lists of five markets. Each
 * list (MonitorInfos, CustomMonitorInfos, ForbidCodeInfos) is paired with a dictionary keyed by
 * stock code: list changes happen under the matching lock object, and afterwards the dictionary is
 * either cleared and refilled from the list or has the one key added or removed. Changes to the
 * custom list are followed by SaveGrabLimitUpWhitelist, and changes to the forbidden list by
 * SaveGrabLimitUpForbidInstrument. A file import runs on a worker task that reports back through
 * TipInfo and IsReady.
 */
using CsvHelper;
using CsvHelper.Configuration;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 一键打板
    /// </summary>
    public partial class GrabLimitUpViewModel : ToolPlugin
    {
        #region function

        /// <summary>
        /// 监控-修改
        /// </summary>
        /// <param name="monitorInfo"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ModifyMonitor(GrabLimitUpMonitorInfo monitorInfo)
        {
            // A null entry does nothing and no dialog opens.
            if (monitorInfo == null)
            {
                return;
            }
            // The dialog is prefilled with every setting the monitor currently holds and has
            // IsModify set, so the user edits existing values rather than starting from defaults.
            GrabLimitUpConfigViewModel configViewModel = new GrabLimitUpConfigViewModel(_parameter, false);
            configViewModel.IsModify = true;
            configViewModel.UseTemplate = monitorInfo.UseTemplate;
            configViewModel.EntrustBalance = monitorInfo.EntrustBalance;
            configViewModel.EntrustHandicap = monitorInfo.EntrustHandicap;
            configViewModel.HandicapOffset = monitorInfo.HandicapOffset;
            configViewModel.SplitType = monitorInfo.SplitType;
            configViewModel.IsAutoEntrust = monitorInfo.IsAutoEntrust;
            configViewModel.BeginTime = monitorInfo.BeginTime;
            configViewModel.EndTime = monitorInfo.EndTime;
            configViewModel.AutoEntrustTriggerType = monitorInfo.AutoEntrustTriggerType;
            configViewModel.BidOneBalance = monitorInfo.BidOneBalance;
            configViewModel.BidOneAmount = monitorInfo.BidOneAmount;
            configViewModel.AutoWithdrawWaitTime = monitorInfo.AutoWithdrawWaitTime;
            configViewModel.ClosureValueType = monitorInfo.ClosureValueType;
            configViewModel.ClosureAmount = monitorInfo.ClosureAmount;
            configViewModel.ClosureBalance = monitorInfo.ClosureBalance;
            configViewModel.CrdtBuyEntrustType = monitorInfo.CrdtBuyEntrustType;
            configViewModel.CrdtSellEntrustType = monitorInfo.CrdtSellEntrustType;
            // ShowDialog returns a nullable bool, and only true counts as accepted; false or null
            // leaves monitorInfo exactly as it was.
            bool? result = base.WindowManager.ShowDialog(configViewModel, null, true, false);
            bool expected = true;
            // The non-short-circuit & evaluates both sides, but the result is the same as testing
            // result == true.
            if ((result.GetValueOrDefault() == expected) & result.HasValue)
            {
                // With the template chosen, the custom values typed in the dialog are ignored and
                // the shared _parameter is loaded into the monitor instead.
                if (configViewModel.UseTemplate)
                {
                    monitorInfo.UpdateParameterInfo(_parameter);
                    return;
                }
                // All dialog values are written back in one call. A cleared HandicapOffset (null)
                // is stored as 0.
                monitorInfo.SetCustomParameter(configViewModel.EntrustBalance, configViewModel.EntrustHandicap, configViewModel.HandicapOffset ?? 0, configViewModel.SplitType, configViewModel.IsAutoEntrust, configViewModel.BeginTime, configViewModel.EndTime, configViewModel.AutoEntrustTriggerType, configViewModel.BidOneBalance, configViewModel.BidOneAmount, configViewModel.AutoWithdrawWaitTime, configViewModel.ClosureValueType, configViewModel.ClosureAmount, configViewModel.ClosureBalance, configViewModel.CrdtBuyEntrustType, configViewModel.CrdtSellEntrustType);
            }
        }

        /// <summary>
        /// 监控-删除
        /// </summary>
        /// <param name="monitorInfo"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteMonitor(GrabLimitUpMonitorInfo monitorInfo)
        {
            // A null entry is ignored without any message.
            if (monitorInfo != null)
            {
                // If the user declines, the dictionary, the list and the saved whitelist are all
                // left unchanged.
                if (MessageBox.Confirm(string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64108), monitorInfo.StockCode), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31310)) != MessageBoxResult.Yes)
                {
                    return;
                }
                GrabLimitUpMonitorInfo grabLimitUpMonitorInfo;
                // The dictionary entry is removed by stock code, so whatever entry is stored under
                // that code goes, even if it is a different object; a missing key just makes
                // TryRemove return false.
                _customMonitorInfoDict.TryRemove(monitorInfo.StockCode, out grabLimitUpMonitorInfo);
                lock (_customLock)
                {
                    CustomMonitorInfos.Remove(monitorInfo);
                }
                // Saving comes after both removals, so the persisted whitelist no longer holds the
                // code.
                SaveGrabLimitUpWhitelist();
            }
        }

        /// <summary>
        /// 禁买代码-导入
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ImportForbidCodes()
        {
            // The try only covers the dialog and starting the task; errors while reading the file
            // are caught inside LoadForbidCodeFile and shown through TipInfo instead of a message
            // box.
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64132);
                bool? dialogResult = openFileDialog.ShowDialog();
                // Only an OK result goes on; cancel or a null result returns quietly.
                if (dialogResult.GetValueOrDefault() == true & dialogResult.HasValue)
                {
                    string fileName = openFileDialog.FileName;
                    if (fileName == null)
                    {
                        return;
                    }
                    // The busy state is set on the calling thread before the task starts;
                    // LoadForbidCodeFile's finally block is what sets IsReady back to true,
                    // whatever the outcome.
                    TipInfo = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63778);
                    base.IsReady = false;
                    // fileName is captured by the lambda, and the task runs the async void loader
                    // on the thread pool, so this method returns before the file is read.
                    Task.Run(new Action(() => LoadForbidCodeFile(fileName)));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
            }
        }

        /// <summary>
        /// 禁买代码-导出模板
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportForbidCodeTemplate()
        {
            // Builds a one-column table with four sample rows. Its column name and type come from
            // looked-up strings, and the type is resolved through Type.GetType.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32716), Type.GetType(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32728)));
            dataTable.Rows.Add(new object[] { dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63806) });
            dataTable.Rows.Add(new object[] { dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63824) });
            dataTable.Rows.Add(new object[] { dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63842) });
            dataTable.Rows.Add(new object[] { dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63860) });
            string saveFile = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64160);
            // The target path is also a looked-up string and not a user choice, so no save dialog
            // is shown.
            FileHelper.ExportCSVFile(dataTable, saveFile, false);
        }

        /// <summary>
        /// 禁买代码-添加
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddForbidCode()
        {
            try
            {
                // Both a chosen quote and a matching ForbidStockCode are needed: if
                // ForbidStockCode no longer equals the chosen quote's ProdCode, the add does
                // nothing and shows no message.
                if (ForbidQuoteCode == null || ForbidStockCode != ForbidQuoteCode.ProdCode)
                {
                    return;
                }
                // Duplicates are refused by key before any snapshot lookup.
                if (_forbidCodeInfoDict.ContainsKey(ForbidQuoteCode.ProdCode))
                {
                    MessageBox.Info(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64180), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                    return;
                }
                // The snapshot supplies the name, market code and exchange type stored in the new
                // entry; the lookup uses the market code of the chosen quote.
                QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(ForbidQuoteCode.ProdCode, ForbidQuoteCode.MarketCode, null);
                if (snapshot == null)
                {
                    MessageBox.Info(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63972), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                    return;
                }
                // Names that contain the looked-up marker text are refused; file import applies
                // the same test.
                if (snapshot.Name.Contains(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(34070)))
                {
                    MessageBox.Info(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64004), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                    return;
                }
                // The list is capped at 100 entries: with 100 already present, the next add is
                // refused and the limit is shown through the format string.
                if (ForbidCodeInfos.Count >= 100)
                {
                    MessageBox.Info(string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64210), 100), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                    return;
                }
                // The running monitor list is only searched while IsMonitoring is true and the
                // code is in _monitorInfoDict; otherwise MonitorInfos is left alone.
                if (IsMonitoring && _monitorInfoDict.ContainsKey(ForbidQuoteCode.ProdCode))
                {
                    // Count and the indexer are read outside _monitorLock; only the Remove call
                    // itself is locked.
                    for (int i = 0; i < MonitorInfos.Count; i++)
                    {
                        GrabLimitUpMonitorInfo grabLimitUpMonitorInfo = MonitorInfos[i];
                        if (grabLimitUpMonitorInfo.StockCode == ForbidQuoteCode.ProdCode)
                        {
                            string message = string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64250), snapshot.ProdCode);
                            base.LogPlugin.AddLog(message, HSLogLevel.Info, null);
                            object monitorLock = _monitorLock;
                            bool monitorLockTaken = false;
                            try
                            {
                                Monitor.Enter(monitorLock, ref monitorLockTaken);
                                MonitorInfos.Remove(grabLimitUpMonitorInfo);
                            }
                            finally
                            {
                                if (monitorLockTaken)
                                {
                                    Monitor.Exit(monitorLock);
                                }
                            }
                            // Remove shifts later items one place left, so the index steps back to
                            // check the item that moved in. Example: [A, B, A] with A forbidden
                            // gives i=0 remove → [B, A], i back to 0 keeps B, i=1 remove → [B],
                            // and the loop ends.
                            i--;
                        }
                    }
                    // Rebuilding from the list, not removing one key, leaves the dictionary
                    // holding exactly the remaining stock codes; if two items share a code, TryAdd
                    // keeps the first.
                    _monitorInfoDict.Clear();
                    for (int j = 0; j < MonitorInfos.Count; j++)
                    {
                        GrabLimitUpMonitorInfo grabLimitUpMonitorInfo2 = MonitorInfos[j];
                        _monitorInfoDict.TryAdd(grabLimitUpMonitorInfo2.StockCode, grabLimitUpMonitorInfo2);
                    }
                }
                // Custom monitors are checked whether or not IsMonitoring is set.
                if (_customMonitorInfoDict.ContainsKey(ForbidQuoteCode.ProdCode))
                {
                    for (int k = 0; k < CustomMonitorInfos.Count; k++)
                    {
                        GrabLimitUpMonitorInfo grabLimitUpMonitorInfo3 = CustomMonitorInfos[k];
                        if (grabLimitUpMonitorInfo3.StockCode == ForbidQuoteCode.ProdCode)
                        {
                            string message2 = string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64312), snapshot.ProdCode);
                            base.LogPlugin.AddLog(message2, HSLogLevel.Info, null);
                            object customLock = _customLock;
                            bool customLockTaken = false;
                            try
                            {
                                Monitor.Enter(customLock, ref customLockTaken);
                                CustomMonitorInfos.Remove(grabLimitUpMonitorInfo3);
                            }
                            finally
                            {
                                if (customLockTaken)
                                {
                                    Monitor.Exit(customLock);
                                }
                            }
                            // Same step-back after removal as in the loop over MonitorInfos above.
                            k--;
                        }
                    }
                    // Refills the custom dictionary from what is left in CustomMonitorInfos.
                    _customMonitorInfoDict.Clear();
                    for (int l = 0; l < CustomMonitorInfos.Count; l++)
                    {
                        GrabLimitUpMonitorInfo grabLimitUpMonitorInfo4 = CustomMonitorInfos[l];
                        _customMonitorInfoDict.TryAdd(grabLimitUpMonitorInfo4.StockCode, grabLimitUpMonitorInfo4);
                    }
                }
                // Source uses the same looked-up value as file import, so entries added either way
                // are marked alike.
                GrabLimitUpForbidCodeInfo grabLimitUpForbidCodeInfo = new GrabLimitUpForbidCodeInfo
                {
                    StockCode = snapshot.ProdCode,
                    StockName = snapshot.Name,
                    MarketCode = snapshot.MarketCode,
                    ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(snapshot.MarketCode),
                    Source = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64378)
                };
                object forbidLock = _forbidLock;
                bool forbidLockTaken = false;
                try
                {
                    Monitor.Enter(forbidLock, ref forbidLockTaken);
                    // The list is changed under _forbidLock, and the dictionary is updated
                    // afterwards outside it.
                    ForbidCodeInfos.Add(grabLimitUpForbidCodeInfo);
                }
                finally
                {
                    if (forbidLockTaken)
                    {
                        Monitor.Exit(forbidLock);
                    }
                }
                _forbidCodeInfoDict.TryAdd(grabLimitUpForbidCodeInfo.StockCode, grabLimitUpForbidCodeInfo);
                // Both files are saved because this add may also have removed the code from the
                // custom monitors.
                SaveGrabLimitUpWhitelist();
                SaveGrabLimitUpForbidInstrument();
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
            }
        }

        /// <summary>
        /// 禁买代码-批量删除
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BatchDeleteForbidCodes()
        {
            // An empty list returns before any message is shown.
            if (ForbidCodeInfos.Count == 0)
            {
                return;
            }
            // At least one checked row is needed; otherwise an info message is shown and nothing
            // is removed.
            if (ForbidCodeInfos.Count((GrabLimitUpForbidCodeInfo grabLimitUpForbidCodeInfo) => grabLimitUpForbidCodeInfo.IsChecked) == 0)
            {
                MessageBox.Info(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(34008), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                return;
            }
            // Declining the confirmation leaves every row in place.
            if (MessageBox.Confirm(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64080), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31310)) != MessageBoxResult.Yes)
            {
                return;
            }
            // Each checked row is removed under its own hold of _forbidLock, with the same
            // step-back after removal as in AddForbidCode.
            for (int i = 0; i < ForbidCodeInfos.Count; i++)
            {
                GrabLimitUpForbidCodeInfo grabLimitUpForbidCodeInfo = ForbidCodeInfos[i];
                if (grabLimitUpForbidCodeInfo.IsChecked)
                {
                    lock (_forbidLock)
                    {
                        ForbidCodeInfos.Remove(grabLimitUpForbidCodeInfo);
                    }
                    i--;
                }
            }
            // Rebuilt from the rows left, so unchecked codes stay forbidden in the dictionary too.
            _forbidCodeInfoDict.Clear();
            for (int j = 0; j < ForbidCodeInfos.Count; j++)
            {
                GrabLimitUpForbidCodeInfo grabLimitUpForbidCodeInfo2 = ForbidCodeInfos[j];
                _forbidCodeInfoDict.TryAdd(grabLimitUpForbidCodeInfo2.StockCode, grabLimitUpForbidCodeInfo2);
            }
            // Only the forbidden list is saved; the removed codes are not turned back into
            // monitors here, unlike DeleteForbidCode.
            SaveGrabLimitUpForbidInstrument();
        }

        /// <summary>
        /// 禁买代码-删除
        /// </summary>
        /// <param name="forbidCodeInfo"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteForbidCode(GrabLimitUpForbidCodeInfo forbidCodeInfo)
        {
            // A null forbidCodeInfo throws on the first line, and the catch shows it as an error
            // box.
            try
            {
                // The snapshot is fetched first: without one, the info message is shown and the
                // code stays on the forbidden list.
                QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(forbidCodeInfo.StockCode, forbidCodeInfo.MarketCode, null);
                if (snapshot == null)
                {
                    MessageBox.Info(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63972), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                    return;
                }
                // Removes every row with this stock code, not only the object passed in.
                for (int i = 0; i < ForbidCodeInfos.Count; i++)
                {
                    GrabLimitUpForbidCodeInfo grabLimitUpForbidCodeInfo = ForbidCodeInfos[i];
                    if (grabLimitUpForbidCodeInfo.StockCode == forbidCodeInfo.StockCode)
                    {
                        object forbidLock = _forbidLock;
                        bool forbidLockTaken = false;
                        try
                        {
                            Monitor.Enter(forbidLock, ref forbidLockTaken);
                            ForbidCodeInfos.Remove(grabLimitUpForbidCodeInfo);
                        }
                        finally
                        {
                            if (forbidLockTaken)
                            {
                                Monitor.Exit(forbidLock);
                            }
                        }
                        i--;
                    }
                }
                _forbidCodeInfoDict.Clear();
                for (int j = 0; j < ForbidCodeInfos.Count; j++)
                {
                    GrabLimitUpForbidCodeInfo grabLimitUpForbidCodeInfo2 = ForbidCodeInfos[j];
                    _forbidCodeInfoDict.TryAdd(grabLimitUpForbidCodeInfo2.StockCode, grabLimitUpForbidCodeInfo2);
                }
                GrabLimitUpTriggeredInfo grabLimitUpTriggeredInfo;
                // Any triggered record stored for the code is dropped, so the new monitor starts
                // without one.
                _triggeredInfoDict.TryRemove(forbidCodeInfo.StockCode, out grabLimitUpTriggeredInfo);
                // The released code becomes a custom monitor built from the current _parameter and
                // its snapshot, and it is started at once, whether or not it was being monitored
                // before.
                GrabLimitUpMonitorInfo newValue = new GrabLimitUpMonitorInfo(_parameter, snapshot);
                newValue.StartMonitor();
                object customLock = _customLock;
                bool customLockTaken = false;
                try
                {
                    Monitor.Enter(customLock, ref customLockTaken);
                    CustomMonitorInfos.Add(newValue);
                }
                finally
                {
                    if (customLockTaken)
                    {
                        Monitor.Exit(customLock);
                    }
                }
                // If the key is already present, TryAdd keeps the old dictionary entry while the
                // list still gains the new monitor.
                _customMonitorInfoDict.TryAdd(forbidCodeInfo.StockCode, newValue);
                // The custom monitors are subscribed and monitoring is started before both lists
                // are saved.
                SubscribeBatchCustomMonitorInfo();
                StartMonitoring();
                SaveGrabLimitUpWhitelist();
                SaveGrabLimitUpForbidInstrument();
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
            }
        }

        /// <summary>
        /// 导入禁买代码文件
        /// </summary>
        /// <param name="fileName"></param>
        private async void LoadForbidCodeFile(string fileName)
        {
            // text holds the status to show when the load ends. It only reaches TipInfo in the
            // finally block, so only its last value is shown; the per-row values are overwritten.
            string text = null;
            try
            {
                List<GrabLimitUpForbidCodeInfo> list = new List<GrabLimitUpForbidCodeInfo>();
                bool readToEnd = false;
                // The file is opened for reading only, with FileShare.Read, so other readers may
                // open it alongside.
                using (FileStream stream = new FileStream(fileName, FileMode.Open, System.IO.FileAccess.Read, FileShare.Read, 4096, FileOptions.Asynchronous | FileOptions.SequentialScan))
                {
                    // Encoding.Default applies unless the file starts with a byte order mark,
                    // which then sets the encoding; CSV parsing follows the current culture.
                    using (CsvReader csv = new CsvReader(new StreamReader(stream, Encoding.Default, true), new CsvConfiguration(CultureInfo.CurrentCulture)))
                    {
                        while (true)
                        {
                            text = string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64432), list.Count);
                            if (await csv.ReadAsync())
                            {
                                // Only the first column of each row is read; any other columns are
                                // ignored.
                                string result = csv.GetField<string>(0);
                                // Each code is looked up with the market code that the whole-market
                                // list gives it, as the batch entry does. A row whose code is not
                                // in that list, or has no snapshot, is skipped and only reported in
                                // text.
                                QuoteCode quoteCode = _subscribedCodes.FirstOrDefault((QuoteCode p) => p.ProdCode == result);
                                if (quoteCode != null && QuoteHelper.GetSnapshot(result, quoteCode.MarketCode, null) is QuoteSnapshot snapshot)
                                {
                                    // Same name test as AddForbidCode: such rows are skipped and
                                    // only reported in text.
                                    if (snapshot.Name.Contains(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(34070)))
                                    {
                                        text = string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64460), snapshot.Name, snapshot.ProdCode);
                                        continue;
                                    }
                                    // A code that is already forbidden is skipped.
                                    GrabLimitUpForbidCodeInfo existing = ForbidCodeInfos.FirstOrDefault((GrabLimitUpForbidCodeInfo info) => info.StockCode == snapshot.ProdCode);
                                    if (existing != null)
                                    {
                                        text = string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64524), snapshot.ProdCode);
                                        continue;
                                    }
                                    // A repeat within the same file is also skipped. Example: rows
                                    // A, A, B add A, skip the second A, add B, leaving list.Count
                                    // at 2.
                                    existing = list.FirstOrDefault((GrabLimitUpForbidCodeInfo info) => info.StockCode == snapshot.ProdCode);
                                    if (existing != null)
                                    {
                                        text = string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64604), snapshot.ProdCode);
                                        continue;
                                    }
                                    GrabLimitUpForbidCodeInfo item = new GrabLimitUpForbidCodeInfo
                                    {
                                        StockCode = snapshot.ProdCode,
                                        StockName = snapshot.Name,
                                        MarketCode = snapshot.MarketCode,
                                        ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(snapshot.MarketCode),
                                        Source = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64378)
                                    };
                                    // Rows are collected in a local list and only added to
                                    // ForbidCodeInfos once the whole file has been read.
                                    list.Add(item);
                                    continue;
                                }
                                text = string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64692), result);
                                continue;
                            }
                            // readToEnd is set only when the reader reaches the end of the file. If an
                            // exception is thrown part way, no rows are committed, so an import is
                            // all or nothing.
                            readToEnd = true;
                            text = string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64732), list.Count);
                            break;
                        }
                    }
                }
                // Reached with readToEnd false only if no rows are to be committed; every accepted
                // row is added in one go.
                if (readToEnd)
                {
                    text = string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64800), list.Count);
                    object forbidLock = _forbidLock;
                    bool forbidLockTaken = false;
                    try
                    {
                        // All rows are appended under a single hold of _forbidLock.
                        Monitor.Enter(forbidLock, ref forbidLockTaken);
                        for (int i = 0; i < list.Count; i++)
                        {
                            ForbidCodeInfos.Add(list[i]);
                        }
                    }
                    finally
                    {
                        if (forbidLockTaken)
                        {
                            Monitor.Exit(forbidLock);
                        }
                    }
                    // The dictionary is rebuilt from the whole list, so it takes in both the old
                    // rows and the new ones.
                    _forbidCodeInfoDict.Clear();
                    for (int j = 0; j < ForbidCodeInfos.Count; j++)
                    {
                        GrabLimitUpForbidCodeInfo grabLimitUpForbidCodeInfo = ForbidCodeInfos[j];
                        _forbidCodeInfoDict.TryAdd(grabLimitUpForbidCodeInfo.StockCode, grabLimitUpForbidCodeInfo);
                    }
                    // Only the forbidden list is saved; the monitor lists are not changed by an
                    // import.
                    SaveGrabLimitUpForbidInstrument();
                }
                // The one-second wait runs before the finally block, so IsReady stays false and
                // the earlier tip stays on screen for that second.
                await Task.Delay(1000);
            }
            catch (Exception ex)
            {
                // The error text replaces any progress text; rows read so far are dropped, not
                // committed.
                text = string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(64880), ex.Message);
            }
            finally
            {
                // Runs on the thread-pool thread that ran the load, both on success and after an
                // error.
                TipInfo = text;
                base.IsReady = true;
            }
        }

        /// <summary>
        /// 初始化交易区
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitTradeArea()
        {
            // A new entrust panel is created on each call.
            EntrustPanel = new GrabLimitUpEntrustPanelViewModel();
            // Both group panels of this area are resolved with the same IoC key, and each query
            // plugin is fetched by its own key; a key that resolves to a type other than
            // IQueryGroupPanel or IQueryPlugin throws InvalidCastException.
            SecuEntrustQueryView = (IQueryGroupPanel)IoC.Get<IPlugin>(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31604));
            IQueryPlugin iQueryPlugin = (IQueryPlugin)IoC.Get<IPlugin>(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(40746));
            iQueryPlugin.Title = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(37316);
            iQueryPlugin.ShowRefresh = false;
            // The two panels of the entrust group differ by filter: BoolExtension.IsEntrustView
            // for the first and IsExecuteView for the second.
            iQueryPlugin.Filter = (object item) => BoolExtension.IsEntrustView(item);
            // TradeMenuId is set only on the first and third query panels.
            iQueryPlugin.TradeMenuId = base.TradeMenuId;
            SecuEntrustQueryView.Panels.Add(iQueryPlugin);
            IQueryPlugin iQueryPlugin2 = (IQueryPlugin)IoC.Get<IPlugin>(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(40802));
            iQueryPlugin2.Title = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(37324);
            iQueryPlugin2.ShowRefresh = false;
            iQueryPlugin2.Filter = (object item) => BoolExtension.IsExecuteView(item);
            SecuEntrustQueryView.Panels.Add(iQueryPlugin2);
            SecuCapitalQueryView = (IQueryGroupPanel)IoC.Get<IPlugin>(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31604));
            IQueryPlugin iQueryPlugin3 = (IQueryPlugin)IoC.Get<IPlugin>(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(59834));
            iQueryPlugin3.Title = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(59892);
            // Only the capital panel shows a refresh button, and it is filtered by IsCapitalView.
            iQueryPlugin3.ShowRefresh = true;
            iQueryPlugin3.Filter = (object item) => BoolExtension.IsCapitalView(item);
            iQueryPlugin3.TradeMenuId = base.TradeMenuId;
            SecuCapitalQueryView.Panels.Add(iQueryPlugin3);
            IQueryPlugin iQueryPlugin4 = (IQueryPlugin)IoC.Get<IPlugin>(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(59900));
            iQueryPlugin4.Title = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(59956);
            iQueryPlugin4.ShowRefresh = false;
            // The fourth panel gets no filter and no TradeMenuId.
            SecuCapitalQueryView.Panels.Add(iQueryPlugin4);
        }

        /// <summary>
        /// 初始化融资融券交易区
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitMarginTradeArea()
        {
            // Margin version of InitTradeArea: the same group key, other plugin keys, no filters,
            // and it reuses the same title keys so the two areas carry matching titles.
            MarginEntrustQueryView = (IQueryGroupPanel)IoC.Get<IPlugin>(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31604));
            IQueryPlugin iQueryPlugin = (IQueryPlugin)IoC.Get<IPlugin>(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(40852));
            iQueryPlugin.Title = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(37316);
            iQueryPlugin.ShowRefresh = false;
            MarginEntrustQueryView.Panels.Add(iQueryPlugin);
            IQueryPlugin iQueryPlugin2 = (IQueryPlugin)IoC.Get<IPlugin>(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(40910));
            iQueryPlugin2.Title = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(37324);
            iQueryPlugin2.ShowRefresh = false;
            MarginEntrustQueryView.Panels.Add(iQueryPlugin2);
            // Selects the first panel of each group once it has been added.
            MarginEntrustQueryView.Select(iQueryPlugin);
            MarginCapitalQueryView = (IQueryGroupPanel)IoC.Get<IPlugin>(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31604));
            IQueryPlugin iQueryPlugin3 = (IQueryPlugin)IoC.Get<IPlugin>(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(61922));
            iQueryPlugin3.Title = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(59892);
            iQueryPlugin3.ShowRefresh = true;
            iQueryPlugin3.TradeMenuId = base.TradeMenuId;
            MarginCapitalQueryView.Panels.Add(iQueryPlugin3);
            IQueryPlugin iQueryPlugin4 = (IQueryPlugin)IoC.Get<IPlugin>(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(61852));
            iQueryPlugin4.Title = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(59956);
            iQueryPlugin4.ShowRefresh = false;
            MarginCapitalQueryView.Panels.Add(iQueryPlugin4);
            MarginCapitalQueryView.Select(iQueryPlugin3);
            // The group update and then the menu update are applied only after all panels are in
            // place.
            MarginCapitalQueryView.UpdateGroup(203);
            MarginEntrustQueryView.UpdateGroup(203);
            MarginCapitalQueryView.UpdateMenu(base.TradeMenuId);
            MarginEntrustQueryView.UpdateMenu(base.TradeMenuId);
        }

        /// <summary>
        /// 一键打板-查询全市场
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueryAllMarketProducts()
        {
            // Five QuoteCode items with only MarketCode set, one per market string and with no
            // product codes.
            List<QuoteCode> codes = new List<QuoteCode>
            {
                new QuoteCode
                {
                    MarketCode = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(33398)
                },
                new QuoteCode
                {
                    MarketCode = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(33422)
                },
                new QuoteCode
                {
                    MarketCode = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(33446)
                },
                new QuoteCode
                {
                    MarketCode = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(33494)
                },
                new QuoteCode
                {
                    MarketCode = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(33466)
                }
            };
            // The request goes to QuoteHelper.GetProductList, and the snapshot list it produces is
            // passed to AddToolPlugin_ReceiveQuoteSnapshotList.
            QuoteHelper.GetProductList(codes, new Action<List<QuoteSnapshot>>(AddToolPlugin_ReceiveQuoteSnapshotList), null);
        }

        #endregion function
    }
}
