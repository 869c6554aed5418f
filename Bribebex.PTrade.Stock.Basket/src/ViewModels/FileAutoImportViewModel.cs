/*
 * Watches a folder for the day's dBase order and cancel tables, sends their pending rows as
 * securities or swap orders and cancels, and writes the outcomes back into dBase tables in the
 * same folder. FileSystemWatcher events queue a table code, and one consumer task loads rows still
 * flagged "0", marks them taken in the file, and then either sends them at once when FastEntrust
 * is set or parks them in fileEntrustData for the Entrust command. Pushes and error replies are
 * queued to returnMessagebuffer and handled on one task, which matches them to rows through
 * entrustTemporary by request id and through ReturnDictionary by "account|entrust number". Results
 * then pass through further queues whose single consumers update the T_ table or upsert rows in
 * TT_ and CC_ over four OleDb connections. OnOpened starts the consumers and subscriptions, opens
 * the tables and loads saved history before any auto-start, and OnClosed stops them and saves the
 * settings and the grid.
 */
using DevExpress.Xpf.Editors.Helpers;

using TORREBEX.WPF.Core;

using QUABERIX.Common.Models;

using Newtonsoft.Json;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

using Bribebex.Core;
using Bribebex.License;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// The export registers this screen under the contract name "FileAutoImportViewModel". With
    /// CreationPolicy.NonShared each import gets a new instance, so each open screen has its own
    /// watcher, its own four connections, its own queues and its own consumer tasks.
    /// </summary>
    [Export("FileAutoImportViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FileAutoImportViewModel : ToolPlugin
    {
        /// <summary>
        /// Its EnableRaisingEvents flag serves as the watching state: ChangeWatchStatus toggles it,
        /// OnSetFilePath refuses to change folders while it is true, and OnClosed clears it. Its
        /// events arrive on worker threads and only enqueue a code into fileWatchBuffer.
        /// </summary>
        protected FileSystemWatcher fileSystemWatcher = null;

        /// <summary>
        /// Holds rows that were loaded from the tables but not sent yet. OnEntrust and
        /// OnSetFastEntrust take rows out of it, while LoadWTDBFFile, LoadCDDBFFile and
        /// LoadTradeData add to it from different threads. A ConcurrentBag cannot remove a given
        /// item, so RemoveFromEntrustData drains it and refills it instead.
        /// </summary>
        private ConcurrentBag<BasketImportEntrustInfo> fileEntrustData = new ConcurrentBag<BasketImportEntrustInfo>();

        /// <summary>
        /// 委托连接
        /// </summary>
        private OleDbConnection wtOledbCon = null;
        /// <summary>
        /// 撤单连接
        /// </summary>
        private OleDbConnection cdOledbCon = null;
        /// <summary>
        /// 委托查询连接
        /// </summary>
        private OleDbConnection wtcxOledbCon = null;
        /// <summary>
        /// 成交查询连接
        /// </summary>
        private OleDbConnection cjcxOledbCon = null;

        /// <summary>
        /// 委托文件名
        /// </summary>
        private string wtFileName;
        /// <summary>
        /// 撤单文件名
        /// </summary>
        private string cdFileName;
        /// <summary>
        /// 委托查询文件名
        /// </summary>
        private string wtcxFileName;
        /// <summary>
        /// 成交查询文件名
        /// </summary>
        private string cjcxFileName;

        /// <summary>
        /// Builds the create, query, update and insert SQL for all four tables and maps DataRows to
        /// BasketImportEntrustInfo through its four mapping dictionaries. The same instance is used
        /// from the UI thread and from every consumer task.
        /// </summary>
        private readonly PTradeDbfReader reader = new PTradeDbfReader();

        /// <summary>
        /// Rows whose order outcome must be written into the T_ row with the same quote number.
        /// This includes swap orders that succeeded, which carry an empty error text.
        /// ConcurrentInsertEntrustError is its only consumer.
        /// </summary>
        private readonly BlockingCollection<BasketImportEntrustInfo> entrustErrorBuffer = new BlockingCollection<BasketImportEntrustInfo>();

        /// <summary>
        /// Outcomes of cancel rows, written into the T_ table by ConcurrentEntrustWithdrawError. It
        /// is fed by WPQEntrustWTDBF, WithdrawOrder and SwapWithdrawOrder.
        /// </summary>
        private readonly BlockingCollection<BasketImportEntrustInfo> withdrawErrorBuffer = new BlockingCollection<BasketImportEntrustInfo>();

        /// <summary>
        /// Status snapshots to upsert into TT_ by entrust number and account. The push handlers
        /// queue clones, while UpdateTradeDataforDBF queues the live rows.
        /// </summary>
        private readonly BlockingCollection<BasketImportEntrustInfo> tradeReturnBuffer = new BlockingCollection<BasketImportEntrustInfo>();

        /// <summary>
        /// Fills that matched a basket row, each carrying that row's quote number and direction,
        /// waiting for the CC_ writer.
        /// </summary>
        private readonly BlockingCollection<DealReturn> dealReturnBuffer = new BlockingCollection<DealReturn>();

        /// <summary>
        /// Raw entrust pushes, notifications and wrapped error replies. ConcurrentHandlerReturn
        /// drains all of them, so lookups in entrustTemporary and ReturnDictionary happen in
        /// arrival order.
        /// </summary>
        private readonly BlockingCollection<MessageBase> returnMessagebuffer = new BlockingCollection<MessageBase>();

        /// <summary>
        /// Codes from InstructionsChanged: 1 asks for a reload of the order table and 2 for a
        /// reload of the cancel table. ConcurrentHandlerFileWatch loads the cancel table for any
        /// value other than 1.
        /// </summary>
        private readonly BlockingCollection<int> fileWatchBuffer = new BlockingCollection<int>();

        /// <summary>
        /// Rows sent by SecuEntrustOrder or WithdrawOrder that have no reply yet, keyed by request
        /// id. An entry leaves on the first matching push, when the row moves to ReturnDictionary,
        /// or on a matching error reply. Swap orders never enter it.
        /// </summary>
        private readonly ConcurrentDictionary<int, BasketImportEntrustInfo> entrustTemporary = new ConcurrentDictionary<int, BasketImportEntrustInfo>();

        /// <summary>
        /// Cached operator entrust way, where '\0' means not fetched yet. The first
        /// SecuEntrustOrder or WithdrawOrder call fetches it with that call's user and keeps it for
        /// every later request of this instance.
        /// </summary>
        private char tradeMenuEntrustWay;

        /// <summary>
        /// Rows with a known entrust number, keyed "fund account|entrust number"; for swap rows the
        /// contract id fills the account slot. The push and fill handlers act only on rows found
        /// here or in entrustTemporary, and TryAdd keeps the first row stored for a key.
        /// </summary>
        private ConcurrentDictionary<string, BasketImportEntrustInfo> ReturnDictionary = new ConcurrentDictionary<string, BasketImportEntrustInfo>();

        /// <summary>
        /// Stays DateTime.MinValue until LoadTradeData reads it from the settings or sets it to
        /// now. IsSaveDataOverTime compares it with the clock.
        /// </summary>
        private DateTime LastTradeDataTime = DateTime.MinValue;

        /// <summary>
        /// One shared token for all six consumer loops, with a fresh source created on each open
        /// and cancelled on close. Cancelling makes GetConsumingEnumerable throw
        /// OperationCanceledException, and because that exception is raised outside the per-item
        /// try, it ends each loop.
        /// </summary>
        private System.Threading.CancellationTokenSource consumerCancellation;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FileAutoImportViewModel()
        {
            // The grid starts empty here. LoadTradeData later replaces the whole collection, so
            // anything still holding the old instance stops seeing new rows.
            BasketComponentInfos = new ObservableCollection<BasketImportEntrustInfo>();

            // Settings are read before the file names and watcher are set up; ReadUserPara needs
            // SecuUser to be available at construction.
            ReadUserPara();

            // Table names carry the date of construction, so a view left open past midnight keeps
            // using the earlier day's files.
            wtFileName = $"T_{DateTime.Now:yyyyMMdd}.dbf";
            cdFileName = $"C_{DateTime.Now:yyyyMMdd}.dbf";
            // This class only writes TT_ and CC_ (status and fill results). T_ and C_ are read for
            // new instructions, and T_ also receives the outcomes.
            wtcxFileName = $"TT_{DateTime.Now:yyyyMMdd}.dbf";
            cjcxFileName = $"CC_{DateTime.Now:yyyyMMdd}.dbf";

            // The watcher is built without a Path and stays off until ChangeWatchStatus gives it
            // BasketFilePath.
            InitFileWatcher();

            // WatchStatus is display text only; ChangeWatchStatus and OnClosed keep it in step
            // with the watcher's EnableRaisingEvents.
            WatchStatus = "监视未开启";
        }       

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            base.OnOpened();
            

            // Consumer tasks are started before the callbacks are subscribed, so messages queued
            // early are drained as they arrive.
            HandleReturnCocurrent();
            EntrustReturnMsgHandle();

            // Tables are opened before history is loaded, because reconciliation in LoadTradeData
            // may queue writes to TT_ that use wtcxOledbCon.
            InitDbfFile();

            // LoadTradeData is async void and returns at its first await. The auto-start below can
            // therefore turn the watcher on before history is reconciled with the entrust query.
            LoadTradeData();

            // Auto-start only succeeds when all four connections opened in InitDbfFile.
            if(IsAutoRun)
                ChangeWatchStatus();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnClosed()
        {
            // Connections are closed before saving; the callback, the watcher and the consumer
            // tasks are stopped first, so queued items wait for the next open.
            UfxCallback.OnErrorResponse -= OnErrorResponse;
            fileSystemWatcher.EnableRaisingEvents = false;
            WatchStatus = "监视未开启";
            consumerCancellation?.Cancel();
            CloseInitDbfFile();
            
            // SaveUserPara and SaveTradeData both write under the "clientId/AutoFileEntrust/"
            // prefix, which ReadUserPara and LoadTradeData read on the next open.
            SaveUserPara();

            SaveTradeData();

            base.OnClosed();
        }

        public string WatchStatus
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue<string>(() => WatchStatus);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue<string>(() => WatchStatus, value);
        }

        public bool IsAllSelect
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue<bool>(() => IsAllSelect);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue<bool>(() => IsAllSelect, value);
        }

        /// <summary>
        /// The folder is both the Jet Data Source for all four connections and the watcher Path.
        /// OnSetFilePath lets it change only while watching is off, and then reopens the
        /// connections.
        /// </summary>
        public string BasketFilePath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue<string>(() => BasketFilePath);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue<string>(() => BasketFilePath, value, () => { });
        }

        /// <summary>
        /// When true, rows loaded from the tables are sent at once and the manual Entrust command
        /// is refused. The setter callback only logs the change.
        /// </summary>
        public bool FastEntrust
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue<bool>(() => FastEntrust);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue<bool>(() => FastEntrust, value, OnFastEntrustChanged);
        }

        /// <summary>
        /// Read once in OnOpened to decide whether to start watching. The setter callback also runs
        /// when ReadUserPara restores the value in the constructor, so the log line is written
        /// there too.
        /// </summary>
        public bool IsAutoRun
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue<bool>(() => IsAutoRun);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue<bool>(() => IsAutoRun, value,
                () =>
                {
                    // Turning auto-run on with no folder is refused and reset to false; the log
                    // line records the final value.
                    if (string.IsNullOrEmpty(BasketFilePath) && value)
                    {
                        MessageBox.Error("文件路径不能为空", Resources.Str("ReminderCaption"));
                        IsAutoRun = false;
                    }
                    LogHelper.LogInfo($"组合下单自动导入设置修改:{IsAutoRun}");
                });

        }

        /// <summary>
        /// Every loaded row shown in the grid, and the set that SaveTradeData stores. Its rows are
        /// the same objects held in fileEntrustData, entrustTemporary and ReturnDictionary, so the
        /// consumer tasks change grid rows in place from worker threads.
        /// </summary>
        public ObservableCollection<BasketImportEntrustInfo> BasketComponentInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue<ObservableCollection<BasketImportEntrustInfo>>(() => BasketComponentInfos);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue<ObservableCollection<BasketImportEntrustInfo>>(() => BasketComponentInfos, value);
        }

        public BasketImportEntrustInfo SelectedBasketComponentInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue<BasketImportEntrustInfo>(() => SelectedBasketComponentInfo);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue<BasketImportEntrustInfo>(() => SelectedBasketComponentInfo, value);
        }

        public ObservableCollection<BasketAutoImportLog> BasketAutoImportLogs
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue<ObservableCollection<BasketAutoImportLog>>(() => BasketAutoImportLogs);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue<ObservableCollection<BasketAutoImportLog>>(() => BasketAutoImportLogs, value);
        }

        /// <summary>
        /// Each read builds a new DelegateCommand around the handler method; the other command
        /// properties below follow the same pattern.
        /// </summary>
        public ICommand ChangeFileWatchStatus
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(ChangeWatchStatus);
            }
        }

        /// <summary>
        /// 成份股下单命令
        /// </summary>
        public ICommand EntrustCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => new DelegateCommand(OnEntrust);
        }

        /// <summary>
        /// 选择导出文件命令
        /// </summary>
        public ICommand SetFilePath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => new DelegateCommand<string>(OnSetFilePath);
        }

        public ICommand SetFastEntrust
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => new DelegateCommand(OnSetFastEntrust);
        }

        /// <summary>
        /// 删除成份股命令
        /// </summary>
        public ICommand DeleteComponent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => new DelegateCommand(OnDeleteComponent);
        }

        public ICommand HelpDocument
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => new DelegateCommand(OnHelpDocument);
        }

        public ICommand AllSelectBasketItemCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => new DelegateCommand(OnAllSelectBasketItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ChangeWatchStatus()
        {
            // Starting the watch needs a folder and all four table connections open; a closed
            // connection is reopened and the user must press again, so one press fixes at most one
            // connection.
            if (!fileSystemWatcher.EnableRaisingEvents)
            {
                if (string.IsNullOrEmpty(BasketFilePath))
                {
                    MessageBox.Error($"文件路径不能为空！", $"{Resources.Str("ReminderCaption")}");
                    return;
                }
                // InitWT assigns a new connection to wtOledbCon and tries to open it and create
                // T_. The user's next press checks the State of that new connection.
                if (wtOledbCon.State != ConnectionState.Open)
                {
                    InitWT();
                    MessageBox.Info($"内部指令{wtFileName}文件未真正打开，已自动为您打开，请重试！");
                    return;
                }
                if (cdOledbCon.State != ConnectionState.Open)
                {
                    InitCD();
                    MessageBox.Info($"内部指令{cdFileName}文件未真正打开，已自动为您打开，请重试！");
                    return;
                }

                if (wtcxOledbCon.State != ConnectionState.Open)
                {
                    InitWTCX();
                    MessageBox.Info($"内部指令{wtcxFileName}文件未真正打开，已自动为您打开，请重试！");
                    return;
                }

                if (cjcxOledbCon.State != ConnectionState.Open)
                {
                    InitCJCX();
                    MessageBox.Info($"内部指令{cjcxFileName}文件未真正打开，已自动为您打开，请重试！");
                    return;
                }
                WatchStatus = "监视已开启";
            }
            else
            {
                // Stopping needs no checks, and the connections stay open, so a restart only needs
                // the folder and the open states again.
                WatchStatus = "监视未开启";
            }
            // Path is set before EnableRaisingEvents is toggled, since the watcher needs a valid
            // folder when it is enabled.
            fileSystemWatcher.Path = BasketFilePath;
            // Because of the toggle, the branch above decides the direction: false becomes true
            // only after every check passes, and true becomes false at once.
            fileSystemWatcher.EnableRaisingEvents = !fileSystemWatcher.EnableRaisingEvents;
        }

        /// <summary>
        /// 成份股下单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnEntrust()
        {
            if (FastEntrust)
            {
                MessageBox.Error($"交易参数中启用自动下单，无法使用此功能！", $"{Resources.Str("ReminderCaption")}");
                return;
            }

            // The empty list is replaced right away by the checked rows of the bag. Rows that are
            // only in the grid, such as sent or deleted ones, are not in the bag and are not
            // resent here.
            List<BasketImportEntrustInfo> entrustInfos = new List<BasketImportEntrustInfo>();

            // Checked rows are taken out of the bag before sending so they are not sent twice.
            entrustInfos = fileEntrustData.Where(x => x.IsChecked).ToList();

            RemoveFromEntrustData(entrustInfos);

            // Unchecked rows stay in fileEntrustData for a later press.
            DoEntrustAll(entrustInfos);
        }

        /// <summary>
        /// 选择成份股下单文件路径
        /// </summary>
        /// <param name="type"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnSetFilePath(string type)
        {
            // Changing folders while watching would leave the watcher Path on the old folder while
            // the connections move to the new one, so it is refused.
            if (fileSystemWatcher.EnableRaisingEvents)
            {
                MessageBox.Error($"请先关闭文件监视！", $"{Resources.Str("ReminderCaption")}");
                return;
            }
            try
            {
                System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
                folderBrowserDialog.Description = $"请选择Excel导出文件夹路径,示例:E:\\\\xx";
                // ShowDialog is modal. Only OK with a non-empty folder changes anything below.
                var result = folderBrowserDialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    if (string.IsNullOrEmpty(folderBrowserDialog.SelectedPath))
                    {
                        MessageBox.Error($"文件路径不能为空！", $"{Resources.Str("ReminderCaption")}");
                        return;
                    }
                    BasketFilePath = folderBrowserDialog.SelectedPath;
                    // The old connections are closed first. InitDbfFile then opens four new ones
                    // on the new folder and creates today's tables there when they are missing.
                    CloseInitDbfFile();
                    InitDbfFile();
                  
                }
            }
            catch (Exception ex)
            {
                // An exception after BasketFilePath was assigned leaves the new folder in memory
                // but skips the saving below.
                MessageBox.Error($"文件路径设置失败！原因:{ex.Message}", $"{Resources.Str("ReminderCaption")}");
                return;
            }
            // This is reached also when the dialog is cancelled, so the current settings are
            // written again either way.
            SaveUserPara();
            Global.Save();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnSetFastEntrust()
        {
            // Acts only when FastEntrust is already true. Turning the option off leaves the queued
            // rows in place for the Entrust command.
            if (FastEntrust)
            {
                if (string.IsNullOrEmpty(BasketFilePath))
                {
                    // FastEntrust is reset before the message, so the option cannot stay on
                    // without a folder.
                    FastEntrust = false;
                    MessageBox.Error($"请先设置组合下单文件路径，再设置自动下单！", Resources.Str("ReminderCaption"));
                    return;
                }
                var entrustInfos = new List<BasketImportEntrustInfo>();

                // Enabling fast entrust sends all rows still waiting; rows already sent or failed
                // stay where they are.
                entrustInfos = fileEntrustData.Where(x => x.DealFlag == EntrustFlag.EntrustDataDefault).ToList();

                RemoveFromEntrustData(entrustInfos);

                DoEntrustAll(entrustInfos);
            }
        }

        /// <summary>
        /// 删除成份股
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnDeleteComponent()
        {
            // Index is stepped back after a removal so the next row, which moves into this slot,
            // is not skipped.
            var removed = new List<BasketImportEntrustInfo>();
            for (int i = 0; i < BasketComponentInfos.Count; i++)
            {
                if (BasketComponentInfos[i].IsChecked)
                {
                    BasketImportEntrustInfo basketComponent = BasketComponentInfos[i];
                    BasketComponentInfos.Remove(basketComponent);
                    removed.Add(basketComponent);
                    i--;
                }
            }
            // Deleted rows also leave fileEntrustData, so they are never sent. Rows already in
            // ReturnDictionary or entrustTemporary stay there, and their results are still written
            // to the tables though they no longer show.
            RemoveFromEntrustData(removed);
            IsAllSelect = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnHelpDocument()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnAllSelectBasketItem()
        {
            // Copies the select-all box onto every row. IsChecked is what OnEntrust and
            // OnDeleteComponent select on.
            foreach (var item in BasketComponentInfos)
            {
                item.IsChecked = IsAllSelect;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetEntrustText(BasketImportEntrustInfo basketComponentInfo)
        {
            // In swap mode and in securities mode the display texts for EntrustProp and
            // ExchangeType come from different dictionary ids. Only LoadWTDBFFile calls this, so
            // cancel rows get no texts.
            if (Global.IsSwapMode)
            {
                basketComponentInfo.EntrustPropText = SystemDictionaryHelper.GetDictionaryItemName(100005, basketComponentInfo.EntrustProp);
                basketComponentInfo.ExchangeTypeText = SystemDictionaryHelper.GetDictionaryItemName(100008, basketComponentInfo.ExchangeType);
            }
            else
            {
                basketComponentInfo.EntrustPropText = SystemDictionaryHelper.GetDictionaryItemName(1200, basketComponentInfo.EntrustProp);
                basketComponentInfo.ExchangeTypeText = SystemDictionaryHelper.GetDictionaryItemName(1301, basketComponentInfo.ExchangeType);
            }
        }

        #region Tuple

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void EntrustReturnMsgHandle()
        {
            // Error replies from UfxCallback are queued as ErrorMessage, so they are handled on
            // the same task and in the same order as pushes. OnClosed removes this handler.
            UfxCallback.OnErrorResponse += OnErrorResponse;

            SubscribeMessage<SecuEntrustUpdateMessage>(OnSecuEntrustUpdate);
            SubscribeMessage<MarginEntrustUpdateMessage>(OnMarginEntrustUpdate);
            SubscribeMessage<SwapEntrustUpdateMessage>(OnSwapEntrustUpdate);
            // Only notification types 1 to 5 are queued.
            SubscribeMessage<NotifyMessage>(OnQueryInfoNotify, x => (int)x.NotificationType >= 1 && (int)x.NotificationType <= 5);
            // Delivered on the UI thread; OnPostInit only writes two log lines.
            SubscribeMessage<PostInitMessage>(OnPostInit, null, ThreadOption.UIThread);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void HandleReturnCocurrent()
        {
            // A new source is created each time, so a reopened screen gets live consumers after
            // the previous ones were cancelled.
            consumerCancellation = new System.Threading.CancellationTokenSource();
            // The token given to Task.Run only stops a task that has not started yet; running
            // loops stop through the token in GetConsumingEnumerable. Each buffer has exactly one
            // consumer task.
            Task.Run(ConcurrentInsertEntrustError, consumerCancellation.Token);
            Task.Run(ConcurrentEntrustWithdrawError, consumerCancellation.Token);
            Task.Run(ConcurrentUpdateWTCXDBF, consumerCancellation.Token);
            Task.Run(ConcurrentUpdateCJCXDBF, consumerCancellation.Token);
            Task.Run(ConcurrentHandlerReturn, consumerCancellation.Token);
            Task.Run(ConcurrentHandlerFileWatch, consumerCancellation.Token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoEntrustAll(List<BasketImportEntrustInfo> entrustInfos)
        {
            // An empty list returns at once.
            if (entrustInfos.Count() == 0)
            {
                return;
            }
            // Rows are split into cancels and new orders per fund account; each group goes to its
            // own sender.
            foreach (var property in entrustInfos.GroupBy(x => new { x.IsWithdraw, x.FundAccount }))
            {
                // The grouping key is an anonymous type, which compares by value. For example,
                // rows (order, A), (order, A), (cancel, A) and (order, B) form three groups, and
                // the first group is sent as one batch of two.
                if (property.Count() > 0)
                {
                    if (property.First().IsWithdraw)
                    {
                        WPQEntrustWTDBF(property.ToList());
                    }
                    else
                    {
                        DoEntrust(property.ToList());
                    }

                }
            }
        }
        #endregion

        #region Business


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoEntrust(List<BasketImportEntrustInfo> entrustInfos)
        {
            User user = null;
            // In swap mode every batch uses the one SwapUser, whatever its account. If there is
            // none, each row is written back as an error and nothing is sent.
            if (Global.IsSwapMode)
            {
                if (SwapUser != null)
                {
                    user = SwapUser;
                }
                else
                {
                    entrustInfos.ForEach(x =>
                    {
                        x.DealFlag = EntrustFlag.EntrustDataError;
                        x.EntrustErrInfo = "用户信息为空";
                        entrustErrorBuffer.Add(x);
                    });
                    return;
                }
            }
            else
            {
                // Outside swap mode the whole batch uses the account of its first row;
                // DoEntrustAll groups rows by account, so a batch holds a single account.
                user = MultiAccountService.GetUser(entrustInfos.FirstOrDefault().FundAccount);
                // An account with no logged-in user fails the whole batch: each row has DealFlag
                // set to error and goes to entrustErrorBuffer.
                if (user == null)
                {
                    entrustInfos.ForEach(x =>
                    {
                        x.DealFlag = EntrustFlag.EntrustDataError;
                        x.EntrustErrInfo = "用户信息为空";
                        entrustErrorBuffer.Add(x);
                    });
                    return;
                }
            }

            foreach (var item in entrustInfos)
            {
                // The order time is the local time as an HHmmss integer, e.g. 09:30:15 gives
                // 93015.
                item.OrderTime = Convert.ToInt32(DateTime.Now.ToString("HHmmss"));
                // The user's asset property is copied onto the row before sending.
                item.AssetProp = user.AssetProp;
                // Only the exact words "买入" and "卖出" are sent; any other direction is silently
                // skipped and keeps its flag.
                switch (item.EntrustDirection)
                {
                    case "买入":
                        //字段写死
                        if (Global.IsSwapMode)
                        {
                            item.EntrustBSStr = "买入";
                            item.BusinClassStr = "主动买";
                            // Swap mode fills text fields and goes through SwapEntrustOrder, which
                            // awaits its reply asynchronously.
                            SwapEntrustOrder(item, user);
                        }
                        else
                        {
                            // Securities mode sends the side as a character, '1' for buy and '2'
                            // for sell, through SecuEntrustOrder.
                            item.EntrustBS = '1';
                            SecuEntrustOrder(item, user);
                        }

                        break;
                    case "卖出":
                        //字段写死
                        if (Global.IsSwapMode)
                        {
                            item.EntrustBSStr = "卖出";
                            item.BusinClassStr = "主动买";
                            SwapEntrustOrder(item, user);
                        }
                        else
                        {
                            item.EntrustBS = '2';
                            SecuEntrustOrder(item, user);
                        }

                        break;
                    default:
                        break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WPQEntrustWTDBF(List<BasketImportEntrustInfo> entrustInfos)
        {
            foreach (var item in entrustInfos)
            {
                // The cancel table's entrust number must be "account|direction|number", e.g.
                // "A1|买入|123" gives account A1, direction 买入, number 123; any other count of '|'
                // parts is written back as an error.
                var temp = item.EntrustNo.Split('|');
                if (temp.Length != 3)
                {
                    item.DealFlag = EntrustFlag.EntrustDataError;
                    item.EntrustErrInfo = "委托编号字段必须是['账号']|['方向']|['委托编号']格式";
                    withdrawErrorBuffer.Add(item);
                    continue;
                }
                // From here on the row's account, direction and entrust number come from the split
                // parts. EntrustNo then holds the plain number that the withdraw requests and the
                // ReturnDictionary keys use.
                item.FundAccount = temp[0];
                item.EntrustDirection = temp[1];
                item.EntrustNo = temp[2];


                User user = null;
                if (Global.IsSwapMode)
                {
                    if (SwapUser != null)
                    {
                        user = SwapUser;
                    }
                    else
                    {
                        item.DealFlag = EntrustFlag.EntrustDataError;
                        item.EntrustErrInfo = "权益模式下无此功能！";
                        withdrawErrorBuffer.Add(item);
                        continue;
                    }
                }
                else
                {
                    // Securities cancels look up the user by the account taken from the entrust
                    // number, not by an account column of the row.
                    user = MultiAccountService.GetUser(item.FundAccount);
                    if (user == null)
                    {
                        item.DealFlag = EntrustFlag.EntrustDataError;
                        item.EntrustErrInfo = "权益模式下无此功能！";
                        withdrawErrorBuffer.Add(item);
                        continue;
                    }
                }

                switch (item.EntrustDirection)
                {
                    // The long direction words choose the swap or securities withdraw by mode.
                    case "买入":
                        if (Global.IsSwapMode)
                        {
                            SwapWithdrawOrder(item, user);
                        }
                        else
                        {
                            WithdrawOrder(item, user);
                        }
                        break;
                    case "卖出":
                        if (Global.IsSwapMode)
                        {
                            SwapWithdrawOrder(item, user);
                        }
                        else
                        {
                            WithdrawOrder(item, user);
                        }
                        break;
                    // Short direction codes always go to the securities withdraw, even in swap
                    // mode.
                    case "买":
                    case "B":
                    case "b":
                    case "1":
                    case "卖":
                    case "S":
                    case "s":
                    case "2":
                        WithdrawOrder(item, user);
                        break;
                    // Any other direction sends nothing and queues nothing, so the T_ table gets
                    // no result for that row.
                    default:
                        break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitDbfFile()
        {
            // Each Init step logs its own errors, so one failed table does not stop the others. A
            // connection whose Open failed stays not Open, which ChangeWatchStatus checks. A table
            // that already exists makes only the create fail, and the connection stays Open.
            InitWT();
            InitCD();
            InitWTCX();
            InitCJCX();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CloseInitDbfFile()
        {
            // The null checks cover a close before any open. The next InitDbfFile builds new
            // connection objects instead of reopening these.
            wtOledbCon?.Close();
            cdOledbCon?.Close();
            wtcxOledbCon?.Close();
            cjcxOledbCon?.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitWT()
        {
            // The Jet provider treats the folder as the database, so each .dbf file in it is a
            // table named by its file name.
            string sConn = $@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={BasketFilePath}";

            wtOledbCon = new OleDbConnection(sConn);

            try
            {
                wtOledbCon.Open();

                // The create statement runs on every open; when the table already exists the
                // exception is only logged, so an existing file is kept.
                var sql = reader.GetCreateSql(wtFileName, reader.WTMappingDict);

                new OleDbCommand(sql, wtOledbCon).ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitCD()
        {
            // Same steps as InitWT with the cancel mapping; each table has its own connection to
            // the same folder.
            string sConn = $@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={BasketFilePath}";

            cdOledbCon = new OleDbConnection(sConn);
            try
            {
                cdOledbCon.Open();

                var sql = reader.GetCreateSql(cdFileName, reader.CDMappingDict);
                new OleDbCommand(sql, cdOledbCon).ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitWTCX()
        {
            string sConn = $@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={BasketFilePath}";

            wtcxOledbCon = new OleDbConnection(sConn);
            try
            {
                wtcxOledbCon.Open();

                // TT_ is created from the entrust-query mapping, and ConcurrentUpdateWTCXDBF later
                // upserts into it.
                var sql = reader.GetCreateSql(wtcxFileName, reader.WTCXMappingDict);
                new OleDbCommand(sql, wtcxOledbCon).ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitCJCX()
        {
            string sConn = $@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={BasketFilePath}";

            cjcxOledbCon = new OleDbConnection(sConn);
            try
            {
                cjcxOledbCon.Open();
                // CC_ uses the deal-query mapping, and ConcurrentUpdateCJCXDBF upserts fills into
                // it.
                var sql = reader.GetCreateSql(cjcxFileName, reader.CJCXMappingDict);
                new OleDbCommand(sql, cjcxOledbCon).ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadWTDBFFile()
        {
            var temp = new List<BasketImportEntrustInfo>();
            // Only rows whose flag column is "0" come back. Each one is turned into a model
            // through the order mapping before it is claimed.
            foreach (DataRow basketComponent in GetRecords(wtFileName, wtOledbCon).Rows)
            {
                var basketComponentInfo = reader.GetRecord(basketComponent, reader.WTMappingDict);

                List<Tuple<string, string, bool>> updateCondition = new List<Tuple<string, string, bool>>();
                // Each row is marked as taken (flag "0" changed by the update) before it is used;
                // a row whose update fails is left in the file and not loaded.
                updateCondition.Add(new Tuple<string, string, bool>("委托标志", "0", true));

                List<Tuple<string, string, bool>> querycondition = new List<Tuple<string, string, bool>>();

                // The update is matched by quote number alone, so rows sharing a quote number are
                // all marked at once.
                querycondition.Add(new Tuple<string, string, bool>("报价编号", basketComponentInfo.QuoteNo, true));

                if (UpdateDBFFile(wtFileName, wtOledbCon, updateCondition, querycondition))
                {
                    // New rows start checked and in the default state, so a manual Entrust press
                    // sends them without further selection.
                    basketComponentInfo.IsChecked = true;
                    basketComponentInfo.DealFlag = EntrustFlag.EntrustDataDefault;
                    SetEntrustText(basketComponentInfo);

                    temp.Add(basketComponentInfo);
                    // This runs on the file-watch consumer task, so adding to the grid is
                    // marshalled to the UI thread. The row is already in temp and may be sent
                    // before it appears.
                    Execute.OnUIThread(() => BasketComponentInfos.Add(basketComponentInfo));
                }
            }
            // FastEntrust is read once after the loop, so the whole batch is either sent now or
            // parked.
            if (FastEntrust)
            {
                DoEntrustAll(temp);
            }
            else
            {
                temp.ForEach(x => fileEntrustData.Add(x));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadCDDBFFile()
        {
            var temp = new List<BasketImportEntrustInfo>();
            foreach (DataRow basketComponent in GetRecords(cdFileName, cdOledbCon).Rows)
            {
                var basketComponentInfo = reader.GetRecord(basketComponent, reader.CDMappingDict);
                List<Tuple<string, string, bool>> updateCondition = new List<Tuple<string, string, bool>>();
                updateCondition.Add(new Tuple<string, string, bool>("委托标志", "0", true));

                List<Tuple<string, string, bool>> querycondition = new List<Tuple<string, string, bool>>();
                // Cancel rows are claimed by entrust number, which at this point still holds the
                // whole "account|direction|number" text.
                querycondition.Add(new Tuple<string, string, bool>("委托编号", basketComponentInfo.EntrustNo, true));
                // Unlike the order table, the cancel update also requires the flag to still be
                // "0".
                querycondition.Add(new Tuple<string, string, bool>("委托标志", "0", true));

                // IsWithdraw makes DoEntrustAll route the row to WPQEntrustWTDBF.
                basketComponentInfo.IsWithdraw = true;

                if (UpdateDBFFile(cdFileName, cdOledbCon, updateCondition, querycondition))
                {
                    temp.Add(basketComponentInfo);


                    basketComponentInfo.IsChecked = true;
                    basketComponentInfo.DealFlag = EntrustFlag.EntrustDataDefault;

                    Execute.OnUIThread(() => BasketComponentInfos.Add(basketComponentInfo));
                }
            }
            if (FastEntrust)
            {
                DoEntrustAll(temp);
            }
            else
            {
                temp.ForEach(x => fileEntrustData.Add(x));
            }
        }

        #endregion

        #region Auxiliary

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DataTable GetRecords(string tableName, OleDbConnection sqlConnection)
        {
            // Here we only get the records that the DealFlag is 0, that should be entrusted later.
            var conditions = new List<Tuple<string, string, bool>>();
            conditions.Add(new Tuple<string, string, bool>("委托标志", "0", true));
            var dataAdapter = new OleDbDataAdapter(reader.GetQuerySql(tableName, conditions), sqlConnection);

            var dataTable = new DataTable();
            dataAdapter.Fill(dataTable);

            return dataTable;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsConditionExistDbf(string tableName, OleDbConnection sqlConnection, List<Tuple<string, string, bool>> querycondition)
        {
            var dataAdapter = new OleDbDataAdapter(reader.GetQuerySql(tableName, querycondition), sqlConnection);

            var dataTable = new DataTable();
            dataAdapter.Fill(dataTable);

            // True when the query built from querycondition returns any row. The consumers use it
            // to choose between update and insert.
            if(dataTable.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool UpdateDBFFile(string tableName, OleDbConnection sqlConnection, List<Tuple<string, string, bool>> updateCondition, List<Tuple<string, string, bool>> querycondition)
        {
            bool isSuccess = true;
            try
            {
                // Any error is logged and reported as false; callers in the consumer loops ignore
                // the result.
                new OleDbCommand(reader.GetUpdateSql(tableName, updateCondition, querycondition), sqlConnection).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
                isSuccess = false;
            }
            return isSuccess;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InsertWTCXTableDataFile(BasketImportEntrustInfo item)
        {
            try
            {
                string insertSql = reader.GetInsertWTCXSql(wtcxFileName, item);
                // The SQL is logged under the "InsertWTDBFError" category before it runs, so the
                // log holds the statement even when execution fails.
                LogHelper.LogInfo(insertSql, "InsertWTDBFError");
                new OleDbCommand(insertSql, wtcxOledbCon).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The error is rethrown to the consumer loop, which logs it and moves to the next
                // item.
                throw ex;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InsertCJCXTableDataFile(DealReturn item)
        {
            try
            {
                string insertSql = reader.GetInsertCJCXSql(cjcxFileName, item);
                // Same as the TT_ insert, logged under "InsertCDDBFError" for CC_ rows.
                LogHelper.LogInfo(insertSql, "InsertCDDBFError");
                new OleDbCommand(insertSql, cjcxOledbCon).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private BasketImportEntrustInfo GetBasketEntrustInfoFromReturnDictionary(string EntrustNo)
        {
            BasketImportEntrustInfo basketImportEntrustInfo;
            // Returns null when the key is absent; SwapWithdrawOrder then leaves OriQuoteNo as it
            // was.
            if (ReturnDictionary.TryGetValue(EntrustNo, out basketImportEntrustInfo))
            {
                return basketImportEntrustInfo;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateEntrustInfo(EntrustQryResponse entrustQryResponse, BasketImportEntrustInfo basketImportEntrustInfo, SecuEntrustUpdateMessage message)
        {
            // The row's EntrustNo becomes the response's number as a string, the same number
            // UpdateWTCXAndCJCX builds its key from.
            basketImportEntrustInfo.EntrustNo = entrustQryResponse.EntrustNo.ToString();
            
            // Status and business figures come from the message. Number, time, date and error
            // texts come from the embedded EntrustQryResponse.
            basketImportEntrustInfo.EntrustStatus = message.EntrustStatus;
            basketImportEntrustInfo.BusinessAmount = message.BusinessAmount;
            basketImportEntrustInfo.BusinessPrice = message.BusinessPrice;
            basketImportEntrustInfo.BusinessBalance = message.BusinessBalance;
            // Times above 1000000 are treated as carrying three extra trailing digits and are cut
            // to HHmmss, e.g. 93015123 / 1000 = 93015 (09:30:15); a value such as 93015 is kept as
            // is.
            basketImportEntrustInfo.EntrustTime = entrustQryResponse.EntrustTime > 1000000 ? entrustQryResponse.EntrustTime / 1000 : entrustQryResponse.EntrustTime;
            basketImportEntrustInfo.EntrustDate = entrustQryResponse.InitDate;
            // DealFlag is set to EntrustDataError for every update, including successful ones, so
            // the row never goes back to EntrustDataDefault and is not placed again by
            // OnSetFastEntrust or by the history reload.
            basketImportEntrustInfo.DealFlag = EntrustFlag.EntrustDataError;
            basketImportEntrustInfo.WithdrawAmount = message.WithdrawAmount;
            // Status '9' copies CancelInfo in as the error text; any other status clears it.
            basketImportEntrustInfo.EntrustErrInfo = entrustQryResponse.EntrustStatus == '9' ? entrustQryResponse.CancelInfo : "";
            // The withdraw error text is kept only while WithdrawErrorFlag is set.
            basketImportEntrustInfo.WithdrawErrorInfo = entrustQryResponse.WithdrawErrorFlag ? entrustQryResponse.WithdrawErrorInfo : "";
            // Remaining quantity is zero for statuses in NoEntrustStatus, otherwise ordered minus
            // filled, e.g. 1000 - 300 = 700.
            basketImportEntrustInfo.OrderAmount = EntrustStatus.NoEntrustStatus.Contains(message.EntrustStatus) ? 0 : entrustQryResponse.EntrustAmount - message.BusinessAmount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateWTCXAndCJCX(SecuEntrustUpdateMessage message, bool IsHKEntrust)
        {
            var item = message.EntrustInfo;
            // Key format "fund account|entrust number" must match the keys built by
            // HandlerNotifyMsg, UpdateTradeDataforDBF and SwapEntrustOrder, or fills and status
            // updates will not find the row.
            string key = message.FundAccount + "|" + item.EntrustNo;
            // Pushes flagged as HK orders are ignored, so they never reach the TT table.
            if (!IsHKEntrust)
            {
                if (ReturnDictionary.TryGetValue(key, out BasketImportEntrustInfo basketImportEntrustInfo))
                {
                    // A row already in a final status ignores every later push, so a late or
                    // out-of-order message cannot overwrite it.
                    if (EntrustStatus.FinalEntrustStatus.Contains(basketImportEntrustInfo.EntrustStatus))
                    {
                        return;
                    }
                    else if (message.EntrustStatus == '5' && message.BusinessPrice * message.BusinessBalance * message.BusinessAmount == 0)
                    {
                        // A status '5' push whose price, balance and amount multiply to zero is
                        // dropped. For example, price 10.5, balance 0 and amount 0 give 0, so the
                        // stored row stays as it was.
                        return;
                    }

                    else if (basketImportEntrustInfo.EntrustStatus > message.EntrustStatus && 
                        !item.WithdrawErrorFlag &&
                    basketImportEntrustInfo.EntrustStatus != 'C' && message.EntrustStatus != '5' && message.EntrustStatus != '7')
                    {
                        // Pushes that would move the status backwards in character order are
                        // dropped, unless the push carries a withdraw error, the stored status is
                        // 'C', or the new status is '5' or '7'. For example, stored '8' with push
                        // '2' and no flag is dropped, while stored '2' with push '8' is applied.
                        return;
                    }
                    UpdateEntrustInfo(item, basketImportEntrustInfo, message);
                    // A clone is queued, so the TT_ writer uses the values of this moment even if
                    // a later push changes the row first.
                    tradeReturnBuffer.Add(ModelClone(basketImportEntrustInfo));
                }
                else if (entrustTemporary.TryGetValue(item.RequestId, out basketImportEntrustInfo))
                {
                    UpdateEntrustInfo(item, basketImportEntrustInfo, message);
                    tradeReturnBuffer.Add(ModelClone(basketImportEntrustInfo));
                    ReturnDictionary.TryAdd(key, basketImportEntrustInfo);
                    entrustTemporary.TryRemove(item.RequestId, out _);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandlerNotifyMsg(NotifyMessage msg)
        {
            if (msg.NotificationType == NotificationType.Secu)
            {
                // Only fills of rows in ReturnDictionary are queued; any other fill, including
                // fills of orders placed elsewhere, is dropped.
                var item = (DealReturn)msg.Message;
                string key = item.FundAccount + "|" + item.EntrustNo;
                if (ReturnDictionary.TryGetValue(key, out BasketImportEntrustInfo basketImportEntrustInfo))
                {
                    // QuoteNo and direction are copied from the basket row, because the CC_ writer
                    // builds its entrust-number key from account, direction and number.
                    item.QuoteNo = basketImportEntrustInfo.QuoteNo;
                    item.EntrustDirection = basketImportEntrustInfo.EntrustDirection;
                    dealReturnBuffer.Add(item);
                }
            }
            else if (msg.NotificationType == NotificationType.Swap)
            {
                var swapItem = msg.Message as SwapDealQryResponse;
                // The swap fill is copied into a DealReturn, so both kinds of fill go through the
                // same CC_ writer. QuoteNo and direction are added below only on a match.
                DealReturn item = new DealReturn()
                {                    
                    InitDate = swapItem.InitDate,
                    BusinessId = swapItem.BusinessId,
                    FundAccount = swapItem.FundAccount,
                    EntrustNo = swapItem.OrderId,
                    ExchangeType = swapItem.ExchangeType,
                    StockCode = swapItem.SecurityCode,
                    BusinessAmount = swapItem.BusinessAmount,
                    BusinessBalance = swapItem.BusinessBalance,
                    BusinessPrice = swapItem.BusinessPrice,
                    BusinessTime = swapItem.BusinessTime,
                };

                // Swap fills are matched by contract id, which SwapEntrustOrder keeps in
                // FundAccount when it adds to ReturnDictionary.
                string key = swapItem.ContractId + "|" + swapItem.OrderId;
                if (ReturnDictionary.TryGetValue(key, out BasketImportEntrustInfo basketImportEntrustInfo))
                {
                    item.QuoteNo = basketImportEntrustInfo.QuoteNo;
                    item.EntrustDirection = basketImportEntrustInfo.EntrustDirection;
                    dealReturnBuffer.Add(item);
                }
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateWTCXAndCJCX(SwapEntrustUpdateMessage message)
        {
            var item = message.EntrustInfo;
            // Swap pushes are matched only through ReturnDictionary. Rows enter it from
            // SwapEntrustOrder on success or from UpdateReturnDictionary after a history load.
            string key = item.ContractId + "|" + item.OrderId;
            if (ReturnDictionary.TryGetValue(key, out BasketImportEntrustInfo basketImportEntrustInfo))
            {
                // A swap push with status 'C' leaves the stored row untouched.
                if(item.OrderStatus == 'C')
                {
                    return;
                }
                else if (EntrustStatus.FinalEntrustStatus.Contains(basketImportEntrustInfo.EntrustStatus))
                {
                    // For a row that is already final, a non-empty CancelInfo still updates the
                    // error text, but nothing is queued for TT_.
                    if (!string.IsNullOrEmpty(item.CancelInfo))
                    {
                        basketImportEntrustInfo.EntrustErrInfo = item.CancelInfo;
                    }
                    return;
                }
                else if (basketImportEntrustInfo.EntrustStatus > item.OrderStatus &&
                    item.OrderStatus != '5' && item.OrderStatus != '7')
                {
                    // This is the same backward-status rule as the securities handler, without the
                    // withdraw-flag and 'C' exceptions. For example, when neither status is final,
                    // stored '4' with push '2' is dropped while push '5' is applied.
                    return;
                }

                basketImportEntrustInfo.EntrustNo = item.OrderId.ToString();
                basketImportEntrustInfo.EntrustStatus = item.OrderStatus;
                basketImportEntrustInfo.BusinessAmount = item.BusinessAmount;
                basketImportEntrustInfo.BusinessBalance = item.BusinessBalance;
                basketImportEntrustInfo.BusinessPrice = item.BusinessPrice;
                basketImportEntrustInfo.EntrustDate = item.EntrustDate;
                basketImportEntrustInfo.EntrustTime = item.EntrustTime > 1000000 ? item.EntrustTime / 1000 : item.EntrustTime;
                basketImportEntrustInfo.WithdrawAmount = item.WithdrawAmount;
                basketImportEntrustInfo.DealFlag = EntrustFlag.EntrustDataError;
                // CancelInfo is copied even when empty, so a later push clears an earlier message.
                basketImportEntrustInfo.EntrustErrInfo = item.CancelInfo;                
                // The remaining quantity follows the same rule as UpdateEntrustInfo but uses only
                // the swap push's figures.
                basketImportEntrustInfo.OrderAmount = EntrustStatus.NoEntrustStatus.Contains(item.OrderStatus) ? 0 : item.EntrustAmount - item.BusinessAmount;
                tradeReturnBuffer.Add(ModelClone(basketImportEntrustInfo));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandlerOtherMsg(ErrorMessage msg)
        {
            // TryRemove makes sure one request produces at most one error row; an error for an
            // unknown request id is ignored.
            if (entrustTemporary.TryRemove(msg.RequestId, out BasketImportEntrustInfo basketImportEntrustInfo))
            {
                // Function numbers 362201 and 362212 are also copied into WithdrawErrorInfo; every
                // error is still written through entrustErrorBuffer to the T table.
                if (msg.FunctionNo == 362201 || msg.FunctionNo == 362212)
                {
                    basketImportEntrustInfo.WithdrawErrorInfo = msg.ErrorInfo;
                }
                basketImportEntrustInfo.EntrustErrInfo = $"错误号[{msg.ErrorNo}]错误信息[{msg.ErrorInfo}]";
                basketImportEntrustInfo.DealFlag = EntrustFlag.EntrustDataError;
                // The error is written into the T_ row with the same quote number through
                // ConcurrentInsertEntrustError.
                entrustErrorBuffer.Add(basketImportEntrustInfo);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnErrorResponse(int ErrorNo, string ErrorInfo, int FunctionNo, int RequestId)
        {           
            // Runs on the callback thread and only wraps the four values. The RequestId is what
            // HandlerOtherMsg matches against entrustTemporary.
            ErrorMessage errorMessage = new ErrorMessage() {ErrorInfo = ErrorInfo, ErrorNo = ErrorNo,FunctionNo = FunctionNo, RequestId = RequestId };
            returnMessagebuffer.Add(errorMessage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private BasketImportEntrustInfo ModelClone(BasketImportEntrustInfo info)
        {
            // Produces an independent copy by a JSON round trip, so the queued snapshot keeps the
            // values it had when enqueued even if later pushes change the live row; only members
            // that Newtonsoft.Json serializes survive the copy.
            return JsonConvert.DeserializeObject<BasketImportEntrustInfo>(JsonConvert.SerializeObject(info));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveFromEntrustData(ICollection<BasketImportEntrustInfo> items)
        {
            var kept = new List<BasketImportEntrustInfo>();
            // Every item is taken out, and those not contained in items are put back. For example,
            // a bag holding a, b and c with items {b} ends up holding a and c. Membership is
            // decided by the collection's Contains.
            while (fileEntrustData.TryTake(out BasketImportEntrustInfo item))
            {
                if (!items.Contains(item))
                    kept.Add(item);
            }
            kept.ForEach(x => fileEntrustData.Add(x));
        }

        #endregion

        #region Setting
        /// <summary>
        /// 保存用户参数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void SaveUserPara()
        {
            Config cfg = Global.UserConfig;
            // Settings are kept per client under "clientId/AutoFileEntrust/".
            var keyPrefix = string.Format("{0}/{1}/", SecuUser.ClientId, "AutoFileEntrust");

            // Booleans are stored as the text from ToString, which ReadUserPara reads back with
            // Read<bool>.
            cfg.SetItem(keyPrefix + "IsAutoRun", IsAutoRun.ToString());
            cfg.SetItem(keyPrefix + "BasketFilePath", BasketFilePath);
            cfg.SetItem(keyPrefix + "FastEntrust", FastEntrust.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void ReadUserPara()
        {
            // The group is looked up without the trailing slash that SaveUserPara puts before each
            // item name.
            var keyPrefix = string.Format("{0}/{1}", SecuUser.ClientId, "AutoFileEntrust");

            // Without saved settings the folder is empty and auto-run is off; FastEntrust keeps
            // its default.
            if (Global.UserConfig.GetItem(keyPrefix) != null)
            {
                BasketFilePath = ConfigHelper.Read(keyPrefix, "BasketFilePath", "");
                // Auto-run is only restored when a folder is saved.
                if (string.IsNullOrEmpty(BasketFilePath))
                {
                    IsAutoRun = false;
                }
                else
                {
                    IsAutoRun = ConfigHelper.Read<bool>(keyPrefix, "IsAutoRun", false);
                }
                FastEntrust = ConfigHelper.Read<bool>(keyPrefix, "FastEntrust", false);
            }
            else
            {
                BasketFilePath = "";
                IsAutoRun = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitFileWatcher()
        {
            // Create a new FileSystemWatcher and set its properties.
            this.fileSystemWatcher = new FileSystemWatcher
            {
                Filter = "*.dbf",
                NotifyFilter = (NotifyFilters.FileName | NotifyFilters.Attributes | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.LastAccess | NotifyFilters.CreationTime),
                InternalBufferSize = 65536
            };

            // Add event handlers.
            this.fileSystemWatcher.Changed += InstructionsChanged;
            // Created and Changed feed the same handler, and one save of a table can raise several
            // events, each queuing a separate reload. The 65536-byte internal buffer set above
            // holds more pending notices before the watcher overflows.
            this.fileSystemWatcher.Created += InstructionsChanged;
            // The watcher is created disabled; ChangeWatchStatus sets Path and turns it on.
            fileSystemWatcher.EnableRaisingEvents = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InstructionsChanged(object sender, FileSystemEventArgs e)
        {
            // A match is by substring, so any file name containing today's T_ or C_ name triggers
            // a reload; 1 means the order table, 2 the cancel table. The TT_ and CC_ names do not
            // contain these names, because of the extra letter before the underscore.
            if (e.Name.Contains(wtFileName))
            {
                fileWatchBuffer.Add(1);
            }
            else if (e.Name.Contains(cdFileName))
            {
                fileWatchBuffer.Add(2);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsSaveDataOverTime()
        {
            bool isOvertime = false;
            DateTime nowTime = DateTime.Now;
            if (Global.IsSwapMode)
            {
                // In swap mode, data saved before 15:00 counts as expired once the clock passes
                // 15:00, so a trading day is treated as ending at 15:00; before 15:00 saved data
                // is kept only from today before 15:00 or the previous day after 15:00. Example:
                // saved at 14:00, now 15:30 same day: expired; saved at 15:10, now 15:30 same day:
                // kept.
                if (DateTime.Now.TimeOfDay > Convert.ToDateTime("15:00:00").TimeOfDay)
                {
                    if (LastTradeDataTime.TimeOfDay < Convert.ToDateTime("15:00:00").TimeOfDay)
                    {
                        isOvertime = true;
                    }
                    else
                    {
                        isOvertime = nowTime.Date != LastTradeDataTime.Date;
                    }
                }
                else
                {
                    // For example, with now at 10:00, data saved at 16:00 the day before is kept,
                    // data saved at 16:00 two days before has expired, and data saved at 09:00 the
                    // same day is kept. Exactly 15:00:00 also takes this branch, since the test
                    // above is strictly greater.
                    isOvertime = LastTradeDataTime.TimeOfDay < Convert.ToDateTime("15:00:00").TimeOfDay ? nowTime.Date != LastTradeDataTime.Date : nowTime.Date != LastTradeDataTime.Date.AddDays(1);
                }
            }
            else
            {
                // Outside swap mode, saved data expires at the calendar date change.
                isOvertime = nowTime.Date != LastTradeDataTime.Date;
            }
            return isOvertime;
        }

        #endregion

        #region Send Request

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SecuEntrustOrder(BasketImportEntrustInfo basketComponent, User user)
        {
            if (user is SecuUser)
            {
                var securityUser = user as SecuUser;
                var request =
                         new EntrustRequest(securityUser)
                         {
                             OpEntrustWay = (tradeMenuEntrustWay != '\0' ? tradeMenuEntrustWay : (tradeMenuEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, securityUser))),
                             ExchangeType = basketComponent.ExchangeType,
                             StockCode = basketComponent.ComponentCode,
                             EntrustAmount = (int)basketComponent.EntrustAmount,
                             EntrustPrice = (double)basketComponent.EntrustPrice,
                             EntrustBs = basketComponent.EntrustBS,
                             EntrustProp = basketComponent.EntrustProp,
                             QuoteNo = basketComponent.QuoteNo,
                             AssetNo = basketComponent.AssetNo,
                             CombiNo = basketComponent.CombiNo,
                             PtEntrustSrc = TradeMenuId,
                             OpStation = GetOpStation(securityUser),
                             StockAccount = basketComponent.StockAccount
                         };

                // AccountCode is set only when the row has one; otherwise the request keeps its
                // own value.
                if (!string.IsNullOrEmpty(basketComponent.AccountCode))
                    request.AccountCode = basketComponent.AccountCode;

                // The temporary entry is keyed by this request id so that the later push or error
                // response can be matched back to the row.
                var requestId = RequestId.New();
                // The row is marked as being sent and its old error text is cleared before the
                // asynchronous call.
                basketComponent.DealFlag = EntrustFlag.EntrustDataEntrusting;
                basketComponent.EntrustErrInfo = "";

                // The request id is registered before EntrustAsync, so a reply that arrives at
                // once can still find the row.
                entrustTemporary.TryAdd(requestId, basketComponent);

                securityUser.Api.EntrustAsync(request, requestId);
            }
            else
            {
                // If the user is not a SecuUser, the row is written back as an error and nothing
                // is sent.
                basketComponent.DealFlag = EntrustFlag.EntrustDataError;
                basketComponent.EntrustErrInfo = "权益模式下无此功能！";
                entrustErrorBuffer.Add(basketComponent);
            }
        }

        

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WithdrawOrder(BasketImportEntrustInfo basketComponent, User user)
        {
            if (user is SecuUser)
            {
                var securityUser = user as SecuUser;
                // The withdraw always uses EntrustProp "0", whatever the row holds, and identifies
                // the order only by entrust number and exchange type.
                var request =
                         new WithdrawRequest(securityUser)
                         {
                             OpEntrustWay = (tradeMenuEntrustWay != '\0' ? tradeMenuEntrustWay : (tradeMenuEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, securityUser))),
                             EntrustNo = basketComponent.EntrustNo,
                             EntrustProp = "0",
                             ExchangeType = basketComponent.ExchangeType,
                             AssetNo = basketComponent.AssetNo,
                             CombiNo = basketComponent.CombiNo,
                             PtEntrustSrc = TradeMenuId,
                             OpStation = GetOpStation(securityUser),
                         };
                if (!string.IsNullOrEmpty(basketComponent.AccountCode))
                    request.AccountCode = basketComponent.AccountCode;

                var requestId = RequestId.New();
                // Unlike SecuEntrustOrder, the temporary entry is registered before the flags are
                // changed; both are done before the async call so a fast reply can find the row.
                entrustTemporary.TryAdd(requestId, basketComponent);
                basketComponent.DealFlag = EntrustFlag.EntrustDataEntrusting;
                basketComponent.EntrustErrInfo = "";
                securityUser.SecuApiService.WithdrawAsync(request, requestId);
            }
            else
            {
                basketComponent.DealFlag = EntrustFlag.EntrustDataError;
                basketComponent.EntrustErrInfo = "权益模式下无此功能！";
                // Cancels with a non-SecuUser go to withdrawErrorBuffer, while orders go to
                // entrustErrorBuffer.
                withdrawErrorBuffer.Add(basketComponent);
            }            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void SwapEntrustOrder(BasketImportEntrustInfo basketComponent, User user)
        {
            if (user is SwapUser)
            {
                var swapUser = user as SwapUser;

                // OrderSide and OrderType are parsed from text with int.TryParse and become 0 when
                // the text is not a number. ContractId takes the row's FundAccount, so in swap
                // mode that column carries the contract id that keys ReturnDictionary. The quote
                // number is also sent as the entrust reference, which SwapWithdrawOrder later
                // sends back.
                SwapSecuEntrustRequest request = new SwapSecuEntrustRequest(swapUser)
                {

                    ExchangeType = basketComponent.ExchangeType,
                    SecurityCode = basketComponent.ComponentCode,
                    EntrustPrice = (double)basketComponent.EntrustPrice,
                    EntrustAmount = (int)basketComponent.EntrustAmount,
                    OrderSide = int.TryParse(basketComponent.EntrustBSStr, out int orderSide) ? orderSide : 0,
                    OrderType = int.TryParse(basketComponent.EntrustProp, out int orderType) ? orderType : 0,
                    ContractId = basketComponent.FundAccount,
                    AssetProp = user.AssetProp,
                    PtEntrustSrc = TradeMenuId,
                    OpStation = GetOpStation(swapUser),
                    QuoteNo = basketComponent.QuoteNo,
                    TouchMode = basketComponent.BusinClassStr,
                    EntrustReference = basketComponent.QuoteNo
                };

                // The method is async void, so callers in DoEntrust do not wait and exceptions
                // from the await are not seen by them.
                var reply = await swapUser.Api.SwapSecuEntrust(request);

                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = EntrustFlag.EntrustDataError;
                    // A rejected order reaches its T_ row through entrustErrorBuffer, carrying the
                    // reply's error text.
                    entrustErrorBuffer.Add(basketComponent);
                }
                else
                {
                    // On success the order id is known at once, so the row goes straight into
                    // ReturnDictionary under "contract|order id" and the result is written back
                    // through entrustErrorBuffer with an empty message.
                    basketComponent.EntrustNo = reply.Response.OrderId;
                    basketComponent.DealFlag = EntrustFlag.EntrustDataError;
                    basketComponent.EntrustErrInfo = "";
                    basketComponent.EntrustStatus = '0';
                    ReturnDictionary.TryAdd(basketComponent.FundAccount + "|" + basketComponent.EntrustNo, basketComponent);                    
                    entrustErrorBuffer.Add(basketComponent);
                }
            }
            else
            {
                basketComponent.DealFlag = EntrustFlag.EntrustDataError;
                basketComponent.EntrustErrInfo = "权益模式下无此功能！";
                entrustErrorBuffer.Add(basketComponent);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void SwapWithdrawOrder(BasketImportEntrustInfo basketComponent, User user)
        {
            if (user is SwapUser)
            {
                var swapUser = user as SwapUser;
                // The quote number of the original order is looked up so the withdraw request can
                // reference it; without a match OriQuoteNo keeps its previous value.
                var basketTemp = GetBasketEntrustInfoFromReturnDictionary(basketComponent.FundAccount + "|" + basketComponent.EntrustNo);
                if (basketTemp != null)
                    basketComponent.OriQuoteNo = basketTemp.QuoteNo;
                // The request is built from the split cancel row: the contract from the account
                // part and the order id from the number part.
                SwapSecuWithdrawRequest request = new SwapSecuWithdrawRequest(swapUser)
                {
                    ContractId = basketComponent.FundAccount,
                    OrderId = basketComponent.EntrustNo,
                    PtEntrustSrc = TradeMenuId,
                    EntrustReference = basketComponent.OriQuoteNo,
                    ExchangeType = basketComponent.ExchangeType,
                    StockCode = basketComponent.ComponentCode
                };

                // As in SwapEntrustOrder, this async void method returns to its caller at the
                // await.
                var reply = await swapUser.Api.SwapSecuWithdraw(request);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = EntrustFlag.EntrustDataError;
                    withdrawErrorBuffer.Add(basketComponent);
                }
                else
                {
                    // Success and failure both go to withdrawErrorBuffer; success carries an empty
                    // error text.
                    basketComponent.DealFlag = EntrustFlag.EntrustDataError;
                    basketComponent.EntrustErrInfo = "";
                    withdrawErrorBuffer.Add(basketComponent);
                }
            }
            else
            {
                basketComponent.DealFlag = EntrustFlag.EntrustDataError;
                basketComponent.EntrustErrInfo = "权益模式下无此功能！";
                withdrawErrorBuffer.Add(basketComponent);
            }
        }


        #endregion

        #region Data Saving and Loading


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async void LoadTradeData()
        {
            // The settings group under "clientId/AutoFileEntrust" holds LastTradeDataTime;
            // without it the data is treated as current.
            var queryTime = Global.UserConfig.GetItem(string.Format("{0}/{1}", SecuUser.ClientId, "AutoFileEntrust"));

            if (queryTime != null)
            {
                if (queryTime.HasItem("LastTradeDataTime"))
                {
                    // The stored value is parsed with Convert.ToDateTime, which uses the current
                    // culture.
                    LastTradeDataTime = Convert.ToDateTime(queryTime["LastTradeDataTime"].Value);
                }
                else
                {
                    LastTradeDataTime = DateTime.Now;
                }
            }
            else
            {
                LastTradeDataTime = DateTime.Now;
            }
            //如果保存的数据已过期，则不加载历史委托数据
            if (IsSaveDataOverTime())
            {
                // Expired history is not loaded, so the grid starts empty and nothing is added to
                // fileEntrustData.
                BasketComponentInfos = new ObservableCollection<BasketImportEntrustInfo>();
            }
            else
            {
                // History is stored per fund account and loaded only while it has not expired.
                var entrustFromHistory = DataHelper.LoadUserJsonData<ObservableCollection<BasketImportEntrustInfo>>($"Autofile_SecuEntrust_{SecuUser.FundAccount}", false, TypeNameHandling.Auto);

                if (entrustFromHistory != null)
                {
                    // Only rows never sent (EntrustDataDefault) are queued again for placement;
                    // all rows are shown.
                    entrustFromHistory.Where(v => v.DealFlag == EntrustFlag.EntrustDataDefault).ForEach(v => fileEntrustData.Add(v));
                    // The loaded collection replaces the grid's instance.
                    BasketComponentInfos = entrustFromHistory;
                    // The entrust query must finish before the dictionary is refreshed, because
                    // UpdateTradeDataforDBF reads SecuUser.TradeData.EntrustDictionary.
                    await SecuUser.TradeData.QueryEntrustInfo();

                    if (Global.IsSwapMode)
                    {
                        // In swap mode every row is registered without a query; in securities mode
                        // the rows are first reconciled with the entrust query.
                        UpdateReturnDictionary();
                    }
                    else
                    {
                        UpdateTradeDataforDBF();
                    }
                }
            }
            // The timestamp is moved to now after the load, so SaveTradeData stores the time this
            // session started.
            LastTradeDataTime = DateTime.Now;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void SaveTradeData()
        {
            Config cfg = Global.UserConfig;

            var keyPrefix = string.Format("{0}/{1}/", SecuUser.ClientId, "AutoFileEntrust");

            // The value stored is the session start set by LoadTradeData, so the next open judges
            // expiry from when this session opened.
            cfg.SetItem(keyPrefix + "LastTradeDataTime", LastTradeDataTime);

            // The whole grid is saved, sent and failed rows included, with type names where needed
            // so derived types can be read back.
            DataHelper.SaveUserJsonData<ObservableCollection<BasketImportEntrustInfo>>($"Autofile_SecuEntrust_{SecuUser.FundAccount}", BasketComponentInfos, TypeNameHandling.Auto);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTradeDataforDBF()
        {
            // Only sent rows of the logged-in fund account are reconciled.
            foreach (var item in BasketComponentInfos.Where(x => x.FundAccount == SecuUser.FundAccount && !string.IsNullOrEmpty(x.EntrustNo)).ToList())
            {
                // The check is a substring test on "1|2", so any exchange type that is contained
                // in "1|2" ("1", "2", "|", "1|2", or an empty string) passes.
                if ("1|2".Contains(item.ExchangeType))
                {
                    // Only rows whose stored status differs from the query are updated and queued.
                    // Unchanged rows are still registered below.
                    if (SecuUser.TradeData.EntrustDictionary.TryGetValue(item.EntrustNo, out EntrustQryResponse entrust)
                         && item.EntrustStatus != entrust.EntrustStatus)
                    {
                        item.EntrustStatus = entrust.EntrustStatus;
                        item.BusinessAmount = entrust.BusinessAmount;
                        item.BusinessBalance = entrust.BusinessBalance;
                        item.BusinessPrice = entrust.BusinessPrice;
                        item.WithdrawAmount = entrust.WithdrawAmount;

                        // The live row is queued here, not a clone as in the push handlers.
                        tradeReturnBuffer.Add(item);
                    }
                    // Every matching row is registered, so later pushes and fills find rows
                    // restored from history.
                    ReturnDictionary.TryAdd(SecuUser.FundAccount + "|" + item.EntrustNo, item);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateReturnDictionary()
        {
            foreach (var item in BasketComponentInfos)
            {
                // Every row is registered, including rows without an entrust number, which all
                // share the key "account|". TryAdd keeps only the first row for each key.
                ReturnDictionary.TryAdd(item.FundAccount + "|" + item.EntrustNo, item);                
            }
        }


        
        #endregion

        #region Temporary Code

        /// <summary>
        /// 记录自动下单设置的变更
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFastEntrustChanged()
        {
            LogHelper.LogInfo($"快速自动组合下单[{FastEntrust}]");
        }

        #endregion

        #region Message Subscription

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSecuEntrustUpdate(SecuEntrustUpdateMessage message)
        {
            // Each subscription handler only enqueues; matching and table writes happen on
            // ConcurrentHandlerReturn.
            returnMessagebuffer.Add(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMarginEntrustUpdate(MarginEntrustUpdateMessage message)
        {
            returnMessagebuffer.Add(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSwapEntrustUpdate(SwapEntrustUpdateMessage message)
        {
            returnMessagebuffer.Add(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnQueryInfoNotify(NotifyMessage message)
        {
            returnMessagebuffer.Add(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPostInit(PostInitMessage message)
        {
            LogHelper.LogInfo("组合下单自动导入初始化开始", "FileAutoImport");
            LogHelper.LogInfo("组合下单自动导入初始化结束", "FileAutoImport");
        }

        #endregion

        #region Concurrent
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConcurrentInsertEntrustError()
        {
            // GetConsumingEnumerable blocks while the queue is empty, so each consumer waits idle
            // until an item arrives or the token is cancelled.
            foreach (var item in entrustErrorBuffer.GetConsumingEnumerable(consumerCancellation.Token))
            {
                try
                {
                    // The entrust-number column gets EntrustNoDBF, the error-code column gets
                    // ErrorCode, and the text column gets EntrustErrInfo.
                    var updateCondition = new List<Tuple<string, string, bool>>();
                    // Results are written back into the T_ row found by quote number.
                    updateCondition.Add(new Tuple<string, string, bool>("委托编号", item.EntrustNoDBF, true));
                    updateCondition.Add(new Tuple<string, string, bool>("错误提示", item.ErrorCode, true));
                    updateCondition.Add(new Tuple<string, string, bool>("错误提示内容", item.EntrustErrInfo, true));

                    var querycondition = new List<Tuple<string, string, bool>>();
                    querycondition.Add(new Tuple<string, string, bool>("报价编号", item.QuoteNo, true));
                    // The bool result is not checked, so a failed write is only logged inside
                    // UpdateDBFFile and the item is dropped.
                    UpdateDBFFile(wtFileName, wtOledbCon, updateCondition, querycondition);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex, "执行委托错误");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConcurrentEntrustWithdrawError()
        {
            foreach (var item in withdrawErrorBuffer.GetConsumingEnumerable(consumerCancellation.Token))
            {
                try
                {
                    var updateCondition = new List<Tuple<string, string, bool>>();
                    // Cancel outcomes write the exchange type, code, withdraw flag and error text
                    // into the T_ row.
                    updateCondition.Add(new Tuple<string, string, bool>("交易所类型", item.ExchangeType, true));
                    updateCondition.Add(new Tuple<string, string, bool>("证券代码", item.ComponentCode, true));
                    updateCondition.Add(new Tuple<string, string, bool>("撤单标志", item.WithdrawFlag.ToString(), true));
                    updateCondition.Add(new Tuple<string, string, bool>("错误提示内容", item.EntrustErrInfo, true));

                    var querycondition = new List<Tuple<string, string, bool>>();
                    querycondition.Add(new Tuple<string, string, bool>("报价编号", item.QuoteNo, true));
                    // Withdraw results also go to the T_ table, matched by quote number.
                    UpdateDBFFile(wtFileName, wtOledbCon, updateCondition, querycondition);

                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex, "执行撤单错误");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConcurrentUpdateWTCXDBF()
        {
            foreach (var item in tradeReturnBuffer.GetConsumingEnumerable(consumerCancellation.Token))
            {
                try
                {
                    var updateCondition = new List<Tuple<string, string, bool>>();
                    updateCondition.Add(new Tuple<string, string, bool>("委托状态", item.EntrustStatus.ToString(), true));
                    updateCondition.Add(new Tuple<string, string, bool>("撤单的数量", item.WithdrawAmount.ToString(), false));
                    updateCondition.Add(new Tuple<string, string, bool>("错误提示内容", item.EntrustErrInfo, true));

                    var querycondition = new List<Tuple<string, string, bool>>();
                    // The upsert key is the entrust number in its DBF form plus the fund account.
                    querycondition.Add(new Tuple<string, string, bool>("委托编号", item.EntrustNoDBF, true));
                    querycondition.Add(new Tuple<string, string, bool>("客户账户", item.FundAccount, true));

                    // The TT_ row is updated when one exists for the entrust number and account,
                    // otherwise inserted; both run on the single consumer task, so the check and
                    // the write do not race with each other.
                    if (IsConditionExistDbf(wtcxFileName, wtcxOledbCon, querycondition))
                    {
                        UpdateDBFFile(wtcxFileName, wtcxOledbCon, updateCondition, querycondition);
                    }
                    else
                    {
                        InsertWTCXTableDataFile(item);
                    }

                    
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex, "同步WTCX文件错误");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConcurrentUpdateCJCXDBF()
        {
            foreach (var item in dealReturnBuffer.GetConsumingEnumerable(consumerCancellation.Token))
            {
                try
                {
                    var updateCondition = new List<Tuple<string, string, bool>>();
                    // In these conditions the third tuple value is false for the numeric fill
                    // columns and true for the text columns; how it is used is up to the reader's
                    // SQL builders.
                    updateCondition.Add(new Tuple<string, string, bool>("成交数量", item.BusinessAmount.ToString(), false));
                    updateCondition.Add(new Tuple<string, string, bool>("成交价格", item.BusinessPrice.ToString(), false));
                    updateCondition.Add(new Tuple<string, string, bool>("成交金额", item.BusinessBalance.ToString(), false));

                    var querycondition = new List<Tuple<string, string, bool>>();

                    // Each CC_ row is identified by business id, entrust key and account, so a
                    // repeated push for the same fill updates that row instead of adding a second
                    // one.
                    querycondition.Add(new Tuple<string, string, bool>("成交编号", item.BusinessId, true));
                    // Fills are matched in CC_ by the same "account|direction|number" form the
                    // cancel table uses.
                    querycondition.Add(new Tuple<string, string, bool>("委托编号", $"{item.FundAccount}|{item.EntrustDirection}|{item.EntrustNo}", true));
                    querycondition.Add(new Tuple<string, string, bool>("客户账户", item.FundAccount, true));

                    if (IsConditionExistDbf(cjcxFileName, cjcxOledbCon, querycondition))
                    {
                        UpdateDBFFile(cjcxFileName, cjcxOledbCon, updateCondition, querycondition);
                    }
                    else 
                    {
                        InsertCJCXTableDataFile(item);
                    }
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex, "同步CJCX文件错误");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConcurrentHandlerReturn()
        {
            // All push and error messages go through this one task, so they are handled in arrival
            // order and the dictionaries are changed from one thread here.
            foreach (var item in returnMessagebuffer.GetConsumingEnumerable(consumerCancellation.Token))
            {
                try
                {
                    if (item is SecuEntrustUpdateMessage)
                    {
                        var msg = item as SecuEntrustUpdateMessage;
                        UpdateWTCXAndCJCX(msg, msg.IsHKEntrust);
                    }
                    else if (item is SwapEntrustUpdateMessage)
                    {
                        var msg = item as SwapEntrustUpdateMessage;
                        UpdateWTCXAndCJCX(msg);
                    }
                    else if (item is ErrorMessage)
                    {
                        var msg = item as ErrorMessage;
                        HandlerOtherMsg(msg);
                    }
                    else if (item is NotifyMessage)
                    {
                        var msg = item as NotifyMessage;
                        // Any other MessageBase type falls through every branch and is dropped
                        // without a log.
                        HandlerNotifyMsg(msg);
                    }
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex, "处理返回数据错误");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConcurrentHandlerFileWatch()
        {
            // File events are handled one at a time, so the two tables are never loaded at the
            // same time.
            foreach (var msg in fileWatchBuffer.GetConsumingEnumerable(consumerCancellation.Token))
            {
                try
                {
                    // A failed load of one table is logged, and the loop goes on with the next
                    // code.
                    if (msg == 1)
                    {
                        LoadWTDBFFile();
                    }
                    else
                    {
                        LoadCDDBFFile();
                    }                    
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex, "处理文件监视错误");
                }
            }
        }
        #endregion
    }


}
