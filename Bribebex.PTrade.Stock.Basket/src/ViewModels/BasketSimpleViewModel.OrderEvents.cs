/*
 * Producers push securities, margin, futures and option entrust-update messages into the shared
 * blocking collection, and WatchOrderEvent drains it on one loop, dispatching each message by its
 * runtime type to the matching update handler or, for error messages, to DealErrMessage. Because
 * the handlers only enqueue, processing happens on whichever thread runs the watch loop rather
 * than on the publisher's thread. PostInitEvents rebuilds the export and backup files for the
 * current fund account and init date, and IsUserAccount filters imported basket rows.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.Concurrent;
using System.Windows;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.FileIO;
using TORREBEX.WPF.Core;
using TORREBEX.Log;
using TORREBEX.Plus;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.ViewModels;
using Bribebex.PTrade.Stock.Basket.Models;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketSimpleViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// 启动一个线程监视 线程安全集合里的内容
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WatchOrderEvent()
        {
            // GetConsumingEnumerable blocks until an item arrives and removes each item it yields,
            // so this loop only ends once the collection is marked complete for adding.
            foreach (var oEvent in _messageCollection.GetConsumingEnumerable())
            {
                // The try sits inside the loop so that a failing message is logged and skipped;
                // without it one exception would end the consumer and later messages would no
                // longer be processed.
                try
                {
                    // A message of any type not matched below is still consumed, but nothing is
                    // done with it.
                    if (oEvent is SecuEntrustUpdateMessage)
                    {
                        SecuEntrustUpdateMessage execEvent = oEvent as SecuEntrustUpdateMessage;
                        EntrustSecuUpdate(execEvent, execEvent.IsHKEntrust);
                    }
                    else if (oEvent is MarginEntrustUpdateMessage)
                    {
                        MarginEntrustUpdateMessage execEvent = oEvent as MarginEntrustUpdateMessage;
                        EntrustMarginUpdate(execEvent);
                    }
                    else if (oEvent is FutuEntrustUpdateMessage)
                    {
                        FutuEntrustUpdateMessage execEvent = oEvent as FutuEntrustUpdateMessage;
                        EntrustFutureUpdate(execEvent.EntrustInfo);
                    }
                    else if (oEvent is OptionEntrustUpdateMessage)
                    {
                        OptionEntrustUpdateMessage execEvent = oEvent as OptionEntrustUpdateMessage;
                        EntrustOptionUpdate(execEvent);
                    }
                    else if (oEvent is ErrorMessage)
                    {
                        ErrorMessage execEvent = oEvent as ErrorMessage;
                        DealErrMessage(execEvent);
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException("处理回报主动推送异常！");
                }
            }
        }

        /// <summary>
        /// 篮子指令委托成功回报主动推送
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SecuEntrustUpdateEvents(SecuEntrustUpdateMessage data)
        {
            // Only enqueues, so the publisher returns at once and the update is handled in order
            // with the other messages on the watch loop.
            _messageCollection.Add(data);
        }

        /// <summary>
        /// 篮子指令委托成功回报主动推送
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MarginEntrustUpdateEvents(MarginEntrustUpdateMessage data)
        {
            _messageCollection.Add(data);
        }

        /// <summary>
        /// 篮子指令期货委托成功回报主动推送
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FutuEntrustUpdateEvents(FutuEntrustUpdateMessage data)
        {
            _messageCollection.Add(data);
        }

        /// <summary>
        /// 篮子指令期权委托成功回报主动推送
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OptionEntrustUpdateEvents(OptionEntrustUpdateMessage data)
        {
            _messageCollection.Add(data);
        }

        /// <summary>
        /// App启动完后的初始化
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PostInitEvents(PostInitMessage data)
        {
            LogHelper.LogInfo("PostInitEvents", "[8536]");

            // The export file name is the fund account, a dot, the init date and ".csv", so each
            // account and trading day gets its own file.
            _backupFilePath = string.Format(@"{0}.{1}.csv", SecuUser.FundAccount, SecuUser.InitDate);
            // The writer is closed before its stream and both are null-checked, so a repeated init
            // releases earlier handles and a first init with none open does not throw.
            ExportStreamWriter?.Close();
            ExportFileStream?.Close();
            InitExportFile();

            importBackPath = string.Format(@"/ImportBack/{0}/{1}/", SecuUser.FundAccount, SecuUser.InitDate);
            // A failed directory creation is only logged; the backup file is still initialised
            // afterwards.
            if (!CreateDirectory(importBackPath))
            {
                LogHelper.LogInfo("篮子操作", "创建导入备份路径失败！");
            }

            InitBackupFile();
            LogHelper.LogInfo("PostInitEvents", "[8536]");
        }

        /// <summary>
        /// Begin：导入篮子逻辑
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsUserAccount(BasketImportEntrustInfo t)
        {
            // A row is kept only if it is not TWAP, belongs to the logged-in fund account, and its
            // status is found within "abc", so status b passes and status d is rejected.
            return t.AlgoType != AlgoTypeEnum.TWAP && t.FundAccount == SecuUser.FundAccount && "abc".Contains(t.EntrustStatus);
        }
    }
}
