/*
 * Handles the basket auto-import tool's config reloads, TWAP signal logging, algorithm shutdown,
 * file-path setup, property-change logging, entrust-list upkeep, and two consumer loops.
 * ProcessData drains _resultEntrustBlockEntr and hands each item to FillExportInfo.
 * ProcessEntrustData drains _updateMessageQueue and sends each message to a handler chosen by its
 * runtime type. Both loops use GetConsumingEnumerable, which blocks while waiting for items and
 * ends only when the collection is marked complete for adding, so each loop needs a thread of its
 * own. An exception on one item is logged and the loop goes on with the next item.
 */
using CsvHelper;
using CsvHelper.Configuration;
using DevExpress.Xpf.Core;
using TORREBEX.Log;
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Timers;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Algorithm;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.PTrade.Stock.Basket.Views;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketAutoImportViewModel : Bribebex.PTrade.Core.ToolPlugin, IPartImportsSatisfiedNotification
    {
        #region 配置变更 OnConfigChanged

        /// <summary>
        /// 配置变更
        /// </summary>
        private void OnConfigChanged(ConfigChangedMessage message)
        {
            // A config change reloads the whole configuration and does not apply a partial update.
            LoadConfig();
        }

        #endregion

        #region TWAP 接收信号事件 RealTimerSynchronized

        /// <summary>
        /// TWAP 接收信号事件
        /// </summary>
        private void RealTimerSynchronized(object b, ElapsedEventArgs c)
        {
            // WriteAllText replaces the file on each timer tick, so the file holds only the latest
            // timestamp. The name is appended straight to BasketFilePath, so that path must
            // already end with a directory separator.
            File.WriteAllText(BasketFilePath + "twapsignal.log", string.Format("TWAP Condition Upadted at {0}.", DateTime.Now), System.Text.Encoding.Default);          
        }

        #endregion

        #region 停止算法 StopAlgorithm(BasketImportEntrustInfo b)

        /// <summary>
        /// 停止算法
        /// </summary>
        private void StopAlgorithm(BasketImportEntrustInfo b)
        {
            // The algorithm is stopped first and then the handlers are detached. Any order-created
            // or progress events raised after this no longer reach this view model.
            b.AlgoInfo.Stop();
            b.AlgoInfo.AlgorithmOrderCreated -= AlgorithmOrderCreatedEventHandler;
            b.AlgoInfo.AlgorithmProgressChanged -= AlgorithmProgressEventHandler;
        }

        #endregion

        #region 导入成交备份路径生成 InitImportBackPath()

        /// <summary>
        /// 导入成交备份路径
        /// </summary>
        private void InitImportBackPath()
        {
            // The date comes from the moment of the call, so the backup path stays on the day it
            // was built until this runs again.
            this.importBackPath = string.Format(ConstantUtil.Constant.BASKETIMPORT_BACKPATH, BasketFilePath, DateTime.Now.Date.ToString(ConstantUtil.Constant.DATE_FORMAT_YYYYMMDD));
        }
        #endregion

        #region 文件路径生成 InitExportFilePath()

        private void InitExportFilePath()
        {
            // The export path is built from FileExportPath and the user's InitDate, so each init
            // date has its own file.
            exportFilePath = string.Format(ConstantUtil.Constant.BASKET_EXPORTIMPORT_STREAMPATH,
                FileExportPath, SecuUser.InitDate);

            // The writer is closed before the stream under it. The null checks let the first call
            // run before any file has been opened.
            ExportStreamWriter?.Close();
            ExportFileStream?.Close();
            // isExportFileOpen records whether InitExportFile succeeded, so a failure to open is
            // kept in state and not thrown here.
            isExportFileOpen = InitExportFile();

        }

        #endregion
        /// <summary>
        /// Logs the new FastEntrust value each time it changes.
        /// </summary>
        private void OnFastEntrustChanged()
        {
            LogHelper.LogInfo(string.Format(ConstantUtil.Constant.BASKETPROP_FASTENTRUST,
                         FastEntrust));
        }
        /// <summary>
        /// Logs the new IsClearData value each time it changes.
        /// </summary>
        private void OnIsClearDataChanged()
        {
            LogHelper.LogInfo(string.Format(ConstantUtil.Constant.BASKETPROP_ISCLEARDATA,
                    IsClearData));
        }
        #region 选中的篮子 OnSelectedBasketComponentInfoChanged()
        private void OnSelectedBasketComponentInfoChanged()
        {
            // Does nothing when no query detail view model is attached.
            QueryStockEntrustDetail?.UpdateBasketComponentInfo(SelectedBasketComponentInfo);
        }
        #endregion

        #region 删掉不在操作 RemoveExportInfo(BasketImportEntrustInfo b)

        /// <summary>
        /// TWAP entries stay in basketEntrustListImport, and every other algorithm type is removed.
        /// </summary>
        private void RemoveExportInfo(BasketImportEntrustInfo b)
        {
            if (b.AlgoType != AlgoTypeEnum.TWAP)
            {
                basketEntrustListImport.Remove(b);
            }
        }

        #endregion

        #region 删掉不在操作 RemoveStoppedExportInfo(BasketImportEntrustInfo b)
        /// <summary>
        /// Uses the same rule as RemoveExportInfo: only non-TWAP entries are removed.
        /// </summary>
        private void RemoveStoppedExportInfo(BasketImportEntrustInfo b)
        {
            if (b.AlgoType != AlgoTypeEnum.TWAP)
            {
                basketEntrustListImport.Remove(b);
            }
        }

        #endregion

        #region 添加到列表中 AddBasketComponentInfo(BasketImportEntrustInfo b)
        /// <summary>
        /// The entry goes into both the displayed collection and the query view model's bag, so the
        /// two stay in step.
        /// </summary>
        private void AddBasketComponentInfo(BasketImportEntrustInfo b)
        {
            BasketComponentInfos.Add(b);
            basketAutoImportQueryViewModel.basketImportEntrustBag.Add(b);
        }

        #endregion

        #region 处理数据 ProcessData()
        private void ProcessData()
        {
            // Each result item goes through FillExportInfo, and a failing item does not stop the
            // loop.
            foreach (var b in _resultEntrustBlockEntr.GetConsumingEnumerable())
            {
                try
                {
                    FillExportInfo(b);
                }
                catch (Exception e)
                {
                    UcfContext.LogException(e, ConstantUtil.Constant.BASKET_EXPORTIMPORT_PROCESSDATA);
                }
            }
        }
        #endregion

        #region 处理委托数据 ProcessEntrustData()

        private void ProcessEntrustData()
        {
            foreach (var e in _updateMessageQueue.GetConsumingEnumerable())
            {
                try
                {
                    #region 开始处理
                    // The first type check that matches picks the handler. A message of any other
                    // type is dropped without being logged.
                    if (e is SecuEntrustUpdateMessage)
                    {
                        //证券
                        var em = e as SecuEntrustUpdateMessage;
                        // The message is passed together with its IsHKEntrust flag, so the
                        // securities handler can treat Hong Kong entrusts apart.
                        EntrustUpdate_SecuOnEntrustResp(em, em.IsHKEntrust);
                    }
                    else if (e is MarginEntrustUpdateMessage)
                    {
                        //融资融券
                        var em = e as MarginEntrustUpdateMessage;
                        EntrustUpdate_MarginEntrustOnEntrustResp(em);
                    }
                    else if (e is FutuEntrustUpdateMessage)
                    {
                        //期货
                        var em = e as FutuEntrustUpdateMessage;
                        // The futures handler gets only the EntrustInfo inside the message, not
                        // the whole message.
                        EntrustUpdate_FutuEntrustOnEntrustResp(em.EntrustInfo);
                    }
                    else if (e is OptionEntrustUpdateMessage)
                    {
                        //期权备兑
                        var em = e as OptionEntrustUpdateMessage;
                        EntrustUpdate_OptionEntrustOnEntrustResp(em);
                    }
                    else if (e is SwapEntrustUpdateMessage)
                    {
                        //互换
                        var em = e as SwapEntrustUpdateMessage;
                        EntrustUpdate_SwapEntrustOnEntrustResp(em);
                    }
                    else if (e is AlgoBarSumReturnMessage)
                    {
                        var em = e as AlgoBarSumReturnMessage;
                        AlgoBarSumReturnHandle(em);
                    }
                    else if (e is AlgoBarStatusMessage)
                    {
                        var em = e as AlgoBarStatusMessage;
                        AlgoBarStatusHandle(em);
                    }
                    else if (e is ErrorMessage)
                    {
                        var em = e as ErrorMessage;
                        hand_OnErrorMsgReceived(em);
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // Any handler failure is logged under the entrust-data tag, and the loop keeps
                    // consuming.
                    UcfContext.LogException(ex, ConstantUtil.Constant.BASKET_EXPORTIMPORT_ENTRUSTDATA);
                }
            }
        }
        #endregion
    }
}
