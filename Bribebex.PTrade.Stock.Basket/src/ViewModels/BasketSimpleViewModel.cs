/*
 * Turns pasted basket order text into entrust records for a WPF trade tool and manages the queues,
 * lookup tables, files and query plugins around them. The constructor creates all shared state
 * first: blocking queues, concurrent result tables and the settings map. It then reads
 * configuration, loads query plugins, opens the export and backup files and starts the background
 * handlers, so every worker starts after the data it may touch exists. OnEntrust only queues the
 * raw text; on the worker side GetImportBasketsFromText splits it into lines and tab-separated
 * cells and fills one record per line through parseSimpleQuickParameter and
 * parseSimpleDetailParameter. OnOpened subscribes to account and trade events and starts the
 * entrust query, and OnClosed closes the streams, saves data and unsubscribes, so the two are
 * meant to run as a pair.
 */
using CsvHelper;
using CsvHelper.Configuration;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.Debug;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.PTrade.Stock.Basket.ViewModels;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    [Export("BasketSimpleViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BasketSimpleViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        #region Fileds

        /// <summary>
        /// Result lookup keyed by an integer reference; the five tables below are keyed by serial
        /// number string, one per kind of result (batch, single, cancel, share transfer, algo), and
        /// their concurrent type allows use from the background tasks the constructor starts.
        /// </summary>
        private ConcurrentDictionary<int, BasketImportEntrustInfo> _singleEntrustResultInfosByReference;
        private ConcurrentDictionary<string, BasketImportEntrustInfo> _batchEntrustResultInfosBySerialNo;
        private ConcurrentDictionary<string, BasketImportEntrustInfo> _singleEntrustResultInfosBySerialNo;
        private ConcurrentDictionary<string, BasketImportEntrustInfo> _cancelResultInfosBySerialNo;
        private ConcurrentDictionary<string, BasketImportEntrustInfo> _sharesTransferResultInfosBySerialNo;
        private ConcurrentDictionary<string, BasketImportEntrustInfo> _algoResultInfosBySerialNo;
        /// <summary>
        /// Filled once by ReadConfigMap from the potConfig node; maps the key of an optional
        /// "key+value" cell to the name of a BasketImportEntrustInfo property that
        /// parseSimpleDetailParameter sets by reflection.
        /// </summary>
        private Dictionary<string, string> _configMap;

        //-- -- 流
        protected FileStream ExportFileStream;
        protected StreamWriter ExportStreamWriter;
        protected FileStream BackupFileStream;
        /// <summary>
        /// Built in the constructor from fund account and init date, so each account gets its own
        /// backup file per trading day.
        /// </summary>
        private string _backupFilePath;
        protected string importBackPath;
        protected StreamWriter BackupStreamWriter;

        /// <summary>
        /// '1' when the IsEncryption setting is true, otherwise '0'; set once in the constructor.
        /// </summary>
        protected char registeFlag;
        //-- -- 处理cs回调的队列
        private readonly BlockingCollection<MessageBase> _messageCollection;

        //-- -- 字段列表
        private char _csvPageSizeOrderNo;
        private char _csvPageSizeStockCode;
        private char _csvPageSizeSecuAccount;
        private char _csvPageSizeFundAccount;
        private int _multiAccountIndex;
        private DataTable _receivedTable;
        private DataTable _compTable;

        /// <summary>
        /// Each item is one whole paste from OnEntrust and may hold many basket lines.
        /// </summary>
        private readonly BlockingCollection<string> _entrustErrorMessages;//-- -- 委托错误消息队列
        private readonly BlockingCollection<BasketImportEntrustInfo> _delayedCompleteInfoCol;//-- -- 等待处理的返回信息
        /// <summary>
        /// Direction codes listed here use the short three-cell layout in
        /// parseSimpleQuickParameter, and their optional cells start at index 3 instead of 6.
        /// </summary>
        private int[] _unsupportedBasketBusiness;//-- -- 当前路由器不支持的篮子业务
        #endregion Fileds

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BasketSimpleViewModel()
        {
                _messageCollection = new BlockingCollection<MessageBase>();
                _entrustErrorMessages = new BlockingCollection<string>();
                _delayedCompleteInfoCol = new BlockingCollection<BasketImportEntrustInfo>();
                _unsupportedBasketBusiness = new int[] { 3, 11, 39, 40, 51, 68, 71, 74, 81, 84, 86 };
                InitCsvColumnPageSize();
                InitMultiAccountIndex();
                Plugins = new ObservableCollection<IQueryPlugin>();
                _singleEntrustResultInfosByReference = new ConcurrentDictionary<int, BasketImportEntrustInfo>();
                _batchEntrustResultInfosBySerialNo = new ConcurrentDictionary<string, BasketImportEntrustInfo>();
                _singleEntrustResultInfosBySerialNo = new ConcurrentDictionary<string, BasketImportEntrustInfo>();
                _cancelResultInfosBySerialNo = new ConcurrentDictionary<string, BasketImportEntrustInfo>();
                _sharesTransferResultInfosBySerialNo = new ConcurrentDictionary<string, BasketImportEntrustInfo>();
                _algoResultInfosBySerialNo = new ConcurrentDictionary<string, BasketImportEntrustInfo>();
                BasketComponentInfos = new ObservableCollection<BasketImportEntrustInfo>();
                BasketAutoImportLogs = new ObservableCollection<BasketAutoImportLog>();
                _configMap = new Dictionary<string, string>();

                // int.Parse throws if the menu constant is not numeric, which would stop
                // construction here.
                TradeMenuId = int.Parse(Constant.MENU_TRADE);

                if (SettingService.Read<bool>("IsEncryption"))
                    registeFlag = '1';
                else
                    registeFlag = '0';
                // With fund account A and init date D, the backup file becomes
                // 委托备份\BasketEntrustBackup_A_D.txt and the import file
                // 租赁参数\BasketImportBack_A_D.txt.
                var fundAccount = SecuUser.FundAccount;
                var date = SecuUser.InitDate;
                //-- --委托备忘录
                _backupFilePath = $@"委托备份\BasketEntrustBackup_{fundAccount}_{date}.txt";
                //-- --委托错误路径
                importBackPath = $@"租赁参数\BasketImportBack_{fundAccount}_{date}.txt";
                //-- --数据库
                DataService = PluginDataService.Create("BasketResultData");

                // The config map must be read before StartEntrustTextHandling launches the parsing
                // worker, because parsing of optional cells depends on it; the worker is started
                // last, after plugins and files are set up.
                ReadConfigMap();
                InitPlugins();
                InitExportFile();
                InitBackupFile();        
                HandleMessageCocurrent();
                HandleReturnCocurrent();
                StartEntrustTextHandling();
        }

        #region Commands

        /// <summary>
        /// A new DelegateCommand is created on every read of the property, so each binding read
        /// gets its own instance.
        /// </summary>
        public ICommand EntrustCommand => new DelegateCommand(OnEntrust);

        public ICommand RefreshCommand => new AsyncCommand(RefreshPluginDataAsync);

        #endregion Commands

        #region Properties

        /// <summary>
        /// Bound input text; OnEntrust reads it into the queue and then clears it.
        /// </summary>
        public string EntrustText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => EntrustText);

            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => EntrustText, value);
        }

        /// <summary>
        /// Created in the constructor under the name BasketResultData and closed in OnClosed.
        /// </summary>
        public PluginDataService DataService
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => DataService);

            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => DataService, value);
        }

        /// <summary>
        ///     股票当日委托
        /// </summary>
        public IQueryPlugin QueryStockEntrust
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => QueryStockEntrust);

            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => QueryStockEntrust, value);
        }

        /// <summary>
        ///     换股当日委托
        /// </summary>
        public IQueryPlugin QuerySwapStockEntrust
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => QuerySwapStockEntrust);

            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => QuerySwapStockEntrust, value);
        }

        /// <summary>
        ///     融资融券当日委托
        /// </summary>
        public IQueryPlugin QueryCrdtEntrust
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => QueryCrdtEntrust);

            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => QueryCrdtEntrust, value);
        }

        /// <summary>
        ///     ETF当日委托
        /// </summary>
        public IQueryPlugin QueryOptiEntrust
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => QueryOptiEntrust);

            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => QueryOptiEntrust, value);
        }

        /// <summary>
        /// Created empty in the constructor; Plugin below is the selected query that RefreshCommand
        /// refreshes.
        /// </summary>
        public ObservableCollection<IQueryPlugin> Plugins
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => Plugins);

            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => Plugins, value);
        }

        public IQueryPlugin Plugin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => Plugin);

            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => Plugin, value);
        }

        /// <summary>
        /// Created empty in the constructor.
        /// </summary>
        public ObservableCollection<BasketImportEntrustInfo> BasketComponentInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => BasketComponentInfos);

            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => BasketComponentInfos, value);
        }

        public ObservableCollection<BasketAutoImportLog> BasketAutoImportLogs
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => BasketAutoImportLogs);

            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => BasketAutoImportLogs, value);
        }

        #endregion Properties

        #region Methods

        /// <summary>
        ///     委托
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnEntrust()
        {
            // Null or empty input queues nothing and leaves the text as it is.
            if (string.IsNullOrEmpty(EntrustText))
                return;
            // The text is read into the queue before it is cleared, so the queued string keeps the
            // full paste while the box is emptied.
            _entrustErrorMessages.Add(EntrustText);
            EntrustText = "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task RefreshPluginDataAsync()
        {
            // Refresh is skipped when no plugin is selected or the selected one is busy, so
            // repeated clicks do not overlap refreshes.
            if (Plugin == null)
                return;
            if (!Plugin.IsIdle)
                return;
            await Plugin.OnRefresh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            // Paired with EntrustErrorMsgHandleCancel in OnClosed.
            EntrustErrorMsgHandle();
            MultiAccountService.Instance.OnMultiAccountChange += Instance_OnMultiAccountChange;
            MultiAccountService.Instance.OnAutoLogined += Instance_OnAutoLogined;
            // The trade-complete handler is attached only if the batch order object exists at open
            // time.
            if (TradeService.Instance.StockEntrustBatchOrder != null)
                TradeService.Instance.StockEntrustBatchOrder.TradeComplete += StockAccount_TradeComplete;

            // A first refresh runs at once; the task below then polls every 300 ms until the
            // plugin reports idle and issues one more refresh through the WPF dispatcher, which
            // runs it on the UI thread.
            QueryStockEntrust.OnRefresh();

            Task.Factory.StartNew(() =>
            {
                while (true)
                    if (QueryStockEntrust.IsIdle)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() => { QueryStockEntrust.OnRefresh(); });
                        break;
                    }
                    else
                    {
                        Thread.Sleep(300);
                    }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnClosed()
        {
            // Each writer is closed before its stream; SaveTradeData and the data service close
            // after the files, and base.OnClosed runs last.
            EntrustErrorMsgHandleCancel();
            ExportStreamWriter?.Close();
            ExportFileStream?.Close();
            BackupStreamWriter?.Close();
            BackupFileStream?.Close();
            SaveTradeData();
            DataService.Close();
            MultiAccountService.Instance.OnMultiAccountChange -= Instance_OnMultiAccountChange;
            MultiAccountService.Instance.OnAutoLogined -= Instance_OnAutoLogined;
            base.OnClosed();
        }

        #endregion Methods
        #region Psmethods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadConfigMap()
        {
            // If the potConfig node is missing the map stays empty, and any optional "key+value"
            // cell later fails with the configuration error; Dictionary.Add throws on a duplicate
            // key.
            var settingConfig = Config.Open("设置");
            var tabsettingNode = settingConfig["potConfig"];
            if (tabsettingNode != null)
            {
                foreach (var item in tabsettingNode.Items)
                {
                    _configMap.Add(item.Key, item.Value);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartEntrustTextHandling()
        {
            // The worker runs on the thread pool and is not awaited, so the constructor returns
            // while it runs.
            Task.Run(() => ProcessingImportData());
        }

        /// <summary>
        ///     加载篮子导入的租赁
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void InitPlugins()
        {
                // QuerySwapStockEntrust is not assigned here; the method is virtual, so a derived
                // class can load a different set.
                QueryStockEntrust = IoC.Get<IQueryPlugin>(Constants.QueryStockEntrust);
                QueryCrdtEntrust = IoC.Get<IQueryPlugin>(Constants.QueryCreditEntrust);
                QueryOptiEntrust = IoC.Get<IQueryPlugin>(Constants.QueryOptiEntrust);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<BasketImportEntrustInfo> GetImportBasketsFromText(string AllBasketsText)
        {
            var list = new List<BasketImportEntrustInfo>();
            //-- --除去末尾篮子分隔符
            var basketsText = AllBasketsText.Trim().Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.None).ToList();

            try
            {
                basketsText.ForEach(basketText =>
                {
                    // Blank lines produce no record, so the result can be shorter than the number
                    // of lines.
                    if (string.IsNullOrWhiteSpace(basketText))
                        return;
                    // Cells come from the cleaned text, while the comment check below uses the raw
                    // line with only leading whitespace removed.
                    StringHelper.RemoveSpecialCharacters(basketText, out var basketTextEnd);
                    var cellses = basketTextEnd.Split(new char[] { '\t' }, StringSplitOptions.None);
                    var info = new BasketImportEntrustInfo();

                    //-- 兼容以三个星号开头的注释行，避免出现提示格式错误，并在日志中记录出来
                    var commentStr = basketText.TrimStart();
                    // A line starting with "***" is kept as an unchecked record and logged with
                    // list.Count, the index it is about to take in the list.
                    if (commentStr.StartsWith("***"))
                    {
                        //-- 保留注释行
                        info.DealFlag = "注释行";
                        info.IsChecked = false;
                        LogHelper.LogInfo($"注释行{list.Count}：" + basketText);
                    }
                    else
                    {
                        // Only a line that is no comment is parsed, so a comment line need not
                        // pass the column checks.
                        parseSimpleQuickParameter(cellses, info);
                        //-- -- 处理剩余字段 例如： 交易类别:融资融券；AssetNo: 集团交易独有；
                        parseSimpleDetailParameter(cellses, info);
                        info.DealFlag = "提交";
                        info.IsChecked = true;
                    }

                    // Each non-blank line adds exactly one record; an exception on any line leaves
                    // the method, so the caller gets no partial list.
                    list.Add(info);
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void parseSimpleQuickParameter(string[] cellses, BasketImportEntrustInfo info)
        {
            // The first cell must parse as an integer and be a defined EntrustBsEnum value, or the
            // whole paste is rejected.
            if (!int.TryParse(cellses[0], out var entrustBs))
                throw new BasketSimpleException("请双击刷新！");
            if (!Enum.IsDefined(typeof(EntrustBsEnum), entrustBs))
                throw new BasketSimpleException("请双击刷新！");
            //-- -- 处理cells
            if (_unsupportedBasketBusiness.Contains(entrustBs))
            {
                // Short layout for codes in the array: direction, exchange type, entrust number,
                // for example "3\t1\t12345".
                if (cellses.Count() < 3)
                    throw new BasketSimpleException("长度不足！");
                info.EntrustBs = (EntrustBsEnum)int.Parse(cellses[0]);
                info.ExchangeTypeStr = cellses[1];
                info.EntrustNo = cellses[2];
            }
            else
            {
                // Full layout for any other defined code: direction, stock code, exchange type,
                // price, amount, entrust property; for example "d\t600000\t1\t10.50\t100\t0"
                // stores the price "10.50" and the amount "100" as text.
                if (cellses.Count() < 6)
                    throw new BasketSimpleException("长度不足！");
                info.EntrustBs = (EntrustBsEnum)int.Parse(cellses[0]);
                info.StockCodeStr = cellses[1];
                info.ExchangeTypeStr = cellses[2];
                info.EntrustPriceStr = cellses[3];
                info.EntrustAmountStr = cellses[4];
                info.EntrustProp = cellses[5];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void parseSimpleDetailParameter(string[] cellses, BasketImportEntrustInfo info)
        {
            // Optional cells follow the fixed ones; each must be "key+value", where the key maps
            // through _configMap to a property name and the value is converted to that property's
            // type. For example, with k mapped to an int property, "k+5" sets it to 5, while
            // "a+b+c" splits into three parts and throws.
            if (_unsupportedBasketBusiness.Contains((int)info.EntrustBs))
            {
                if (cellses.Count() > 3)
                {
                    for (var i = 3; i < cellses.Count(); i++)
                    {
                        var keyvalue = cellses[i].Split(new char[] { '+' });
                        if (keyvalue.Count() == 2)
                        {
                            if (!_configMap.TryGetValue(keyvalue[0], out var propertyname))
                                throw new BasketSimpleException($"第{i}个选择项配置错误！");
                            var valueProperty = info.GetType().GetProperty(propertyname);
                            Type valueType = valueProperty.PropertyType;
                            // Convert.ChangeType throws when the text does not fit the property
                            // type, which aborts the paste like the checks above.
                            valueProperty.SetValue(info, Convert.ChangeType(keyvalue[1], valueType));
                        }
                        else
                        {
                            throw new BasketSimpleException($"第{i}个选择项长度不足！");
                        }
                    }
                }
            }
            else
            {
                if (cellses.Count() > 6)
                {
                    for (var i = 6; i < cellses.Count(); i++)
                    {
                        var keyvalue = cellses[i].Split(new char[] { '+' });
                        if (keyvalue.Count() == 2)
                        {
                            if (!_configMap.TryGetValue(keyvalue[0], out var propertyname))
                                throw new BasketSimpleException($"第{i}个选择项配置错误！");
                            var valueProperty = info.GetType().GetProperty(propertyname);
                            Type valueType = valueProperty.PropertyType;
                            valueProperty.SetValue(info, Convert.ChangeType(keyvalue[1], valueType));
                        }
                        else
                        {
                            throw new BasketSimpleException($"第{i}个选择项长度不足！");
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FormatSimpleEntrustInfo(BasketImportEntrustInfo info)
        {
            // Marks the record ready, resolves its fund account and copies EntrustProp to
            // EntrustPropPT before the direction-specific setup.
            info.DealFlag = "准备委托";
            info.IsChecked = true;
            info.FundAccount = GetFundAccount(Convert.ToInt32(info.EntrustBs), info.FundAccount);
            info.EntrustPropPT = info.EntrustProp;
            switch (info.EntrustBs)
            {
                case (EntrustBsEnum.Algo):
                    InitBasketImportEntrust(info);
                    break;

                default:
                    InitBasketImportEntrust1(info);
                    // Since && binds tighter than ||, the filter runs for codes of 54 and above or
                    // from 4 to 13: code 8 or 60 is filtered, code 2 or 20 is not.
                    if ((int)info.EntrustBs >= 54 || (int)info.EntrustBs >= 4 && (int)info.EntrustBs <= 13)
                    {
                        EntrustPropFilter(info);
                    }
                    break;
            }
        }

        /// <summary>
        ///     按照委托方向分组打印委托文件，并无需按照证券代码合并委托
        /// </summary>
        /// <param name="infos"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrintSimpleEntrustBackupFile(List<BasketImportEntrustInfo> infos)
        {
            // An empty list writes nothing.
            if (infos.Count() == 0)
                return;

            // One group per direction name, each written by its own call; records are not merged
            // by stock code.
            infos.GroupBy(t => t.EntrustBs.ToString()).ToList().ForEach(e =>
            {
                PrintSimpleEntrustBackupGroup(e.ToList());
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckIsOpen(string filePath)
        {
            try
            {
                // Returns true only if the file can be opened and disposed at once; any failure,
                // including a missing file, returns false.
                using (FileStream fs = new FileStream(filePath, FileMode.Open))
                    return true;
            }
            catch//打不开说明文件已经被其它应用打开了
            {
                return false;
            }
        }
        #endregion
    }
}
