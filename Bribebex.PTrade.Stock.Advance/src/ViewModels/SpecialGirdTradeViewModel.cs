/*
 * Runs a grid-trading tool: each monitored stock has a base price and a step, and every full step
 * the last price moves away from the base sends a sell (upward) or buy (downward) order of
 * EntrustAmount times the number of new steps. Quote events are only queued by the adapter
 * handler; a background task started in OnOpened, after LoadData, drains the queue and trades,
 * while a second task drains items queued by OnStop and sends withdrawals. MonitorInfos feeds the
 * grid view and _infoDictionary holds the same objects keyed by trade code, so add, alter, delete
 * and load must update both. SaveTradeData writes the dictionary values as JSON per fund account,
 * and OnClosed also writes a dated CSV. Every command is enabled only while IsReady is true.
 */
using DevExpress.Xpf.Editors.Helpers;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Microsoft.Win32;
using CsvHelper;
using CsvHelper.Configuration;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 网格交易
    /// </summary>
    [Export("SpecialGirdTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SpecialGirdTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// 用于传递行情
        /// </summary>
        private readonly BlockingCollection<QuoteSnapshot> _snapshots = new BlockingCollection<QuoteSnapshot>();
        /// <summary>
        /// 撤单
        /// </summary>
        private BlockingCollection<SpecialGridInfo> _stopOrders = new BlockingCollection<SpecialGridInfo>();
        /// <summary>
        /// 交易代码集合
        /// </summary>
        private ConcurrentDictionary<string, SpecialGridInfo> _infoDictionary = new ConcurrentDictionary<string, SpecialGridInfo>();
        /// <summary>
        /// 处理线程取消
        /// </summary>
        private CancellationTokenSource _procCts;

        /// <summary>
        /// Builds the query plugins and hooks the quote event at construction. IsReady starts false
        /// so that no command can run until LoadData has finished in OnOpened.
        /// </summary>
        public SpecialGirdTradeViewModel()
        {
            // Runs before MonitorInfos is created; it only touches the plugin properties, so the
            // order between the two does not matter.
            this.InitPlugins();

            this.MonitorInfos = new ObservableCollection<SpecialGridInfo>();
            //订阅行情变更
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
            // CanAdd, CanAlter and the other Can methods all return IsReady, so this single flag
            // disables every command.
            this.IsReady = false;
        }

        #region Properties
        /// <summary>
        /// 标识是否已经登录融资通-启动加载的使用
        /// </summary>
        public bool IsCreditLogin
        {
            get { return this.GetValue(() => this.IsCreditLogin); }
            set { this.SetValue(() => this.IsCreditLogin, value); }
        }
        /// <summary>
        /// 监控列表
        /// </summary>
        public ObservableCollection<SpecialGridInfo> MonitorInfos
        {
            get { return this.GetValue(() => this.MonitorInfos); }
            set { this.SetValue(() => this.MonitorInfos, value); }
        }
        /// <summary>
        /// 插件-股票委托
        /// </summary>
        public IQueryPlugin QueryStockEntrust
        {
            get { return this.GetValue(() => this.QueryStockEntrust); }
            set { this.SetValue(() => this.QueryStockEntrust, value); }
        }
        /// <summary>
        /// 插件-股票成交
        /// </summary>
        public IQueryPlugin QueryStockDeal
        {
            get { return this.GetValue(() => this.QueryStockDeal); }
            set { this.SetValue(() => this.QueryStockDeal, value); }
        }
        /// <summary>
        /// 插件-融资融券委托
        /// </summary>
        public IQueryPlugin QueryCrdtEntrust
        {
            get { return this.GetValue(() => this.QueryCrdtEntrust); }
            set { this.SetValue(() => this.QueryCrdtEntrust, value); }
        }
        /// <summary>
        /// 插件-融资融券成交
        /// </summary>
        public IQueryPlugin QueryCrdtDeal
        {
            get { return this.GetValue(() => this.QueryCrdtDeal); }
            set { this.SetValue(() => this.QueryCrdtDeal, value); }
        }
        /// <summary>
        /// 插件-港股通委托
        /// </summary>
        public IQueryPlugin QueryHKEntrust
        {
            get { return this.GetValue(() => this.QueryHKEntrust); }
            set { this.SetValue(() => this.QueryHKEntrust, value); }
        }
        /// <summary>
        /// 插件-港股通成交
        /// </summary>
        public IQueryPlugin QueryHKDeal
        {
            get { return this.GetValue(() => this.QueryHKDeal); }
            set { this.SetValue(() => this.QueryHKDeal, value); }
        }
        /// <summary>
        /// 查询交易插件集合
        /// </summary>
        public ObservableCollection<IQueryPlugin> Plugins
        {
            get { return this.GetValue(() => this.Plugins); }
            set { this.SetValue(() => this.Plugins, value); }
        }
        /// <summary>
        /// 选中查询插件
        /// </summary>
        public IQueryPlugin Plugin
        {
            get { return this.GetValue(() => this.Plugin); }
            set { this.SetValue(() => this.Plugin, value); }
        }
        /// <summary>
        /// 标识是否清除网格全选
        /// </summary>
        public bool IsSelectedAll
        {
            get { return this.GetValue(() => this.IsSelectedAll); }
            set
            {
                // The callback given to SetValue pushes the new value onto IsChecked of every
                // monitored row, so the header checkbox checks or clears the whole list.
                SetValue(() => this.IsSelectedAll, value, () =>
                {
                    this.MonitorInfos.ForEach(info => info.IsChecked = value);
                });
            }
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// 新增
        /// </summary>
        public ICommand AddCommand => new DelegateCommand(this.OnAdd, this.CanAdd);
        /// <summary>
        /// 修改
        /// </summary>
        public ICommand AlterCommand => new DelegateCommand(this.OnAlter, this.CanAlter);
        /// <summary>
        /// 删除
        /// </summary>
        public ICommand DeleteCommand => new DelegateCommand(this.OnDelete, this.CanDelete);
        /// <summary>
        /// 停止
        /// </summary>
        public ICommand StopCommand => new DelegateCommand(this.OnStop, this.CanStop);
        /// <summary>
        /// 启动
        /// </summary>
        public ICommand StartCommand => new DelegateCommand(this.OnStart, this.CanStart);
        /// <summary>
        /// 批量新增
        /// </summary>
        public ICommand BatchAddCommand => new DelegateCommand(this.OnBatchAdd, this.CanBatchAdd);
        /// <summary>
        /// 融资通登录
        /// </summary>
        public ICommand CreditLoginCommand => new AsyncCommand(OnCreditLogin, this.CanCreditLogin);

        #endregion Commands

        #region CommandProceeds

        /// <summary>
        /// command新增网格交易
        /// </summary>
        private void OnAdd()
        {
            // The dialog receives three delegates so it can check codes and the list size, and add
            // items itself, without holding a reference to this view model.
            SpecialGirdAddViewModel addViewModel = new SpecialGirdAddViewModel();

            // Returns true when the code is already monitored, which lets the dialog detect a
            // duplicate before the item is created.
            addViewModel.TradeCodeChecker = code => _infoDictionary.TryGetValue(code, out _);
            // A value of 0 or less always passes; otherwise it passes only while the list holds
            // fewer rows than value. For example, value 10 with 10 rows returns false.
            addViewModel.TradeSizeChecker = value => value <= 0 || this.MonitorInfos.Count < value;
            // Lets the dialog add items through CreateNewItem, which does the same list,
            // dictionary, save and subscribe steps as the branch below.
            addViewModel.CreateAction = model => this.CreateNewItem(model);
            addViewModel.IsAdd = true;
            var result = this.WindowManager.ShowDialog(addViewModel);
            // When IsMultiplex is set, nothing is added here; only the non-multiplex path adds the
            // dialog's GridInfo after OK.
            if (result == true && !addViewModel.IsMultiplex)
            {
                var newItem = addViewModel.CopyInfo(addViewModel.GridInfo);
                this.MonitorInfos.Add(newItem);
                // The dictionary is what ProcessQuote and SaveTradeData read, so an item present
                // only in MonitorInfos would neither trade nor be saved.
                _infoDictionary.TryAdd(newItem.TradeCode, newItem);
                this.SaveTradeData();
                //订阅行情
                SubscribeSnapshot(new QuoteCode(newItem.TradeCode, newItem.MarketCode));
            }
        }

        /// <summary>
        /// command修改网格交易
        /// </summary>
        private void OnAlter()
        {
            // Editing needs exactly one checked row that is not Running; each failed check shows a
            // message and returns.
            var items = this.MonitorInfos.Where(e => e.IsChecked).ToList();
            if (items.Count == 0)
            {
                MessageBox.Info("请选中一只股票", "提示");
                return;
            }

            if (items.Count > 1)
            {
                MessageBox.Info("一次只能修改一只股票", "提示");
                return;
            }

            if (items[0].TradeStatus == GridTradeStatus.Running)
            {
                MessageBox.Info("网格交易中，不能操作修改指令", "提示");
                return;
            }

            SpecialGirdAddViewModel addViewModel = new SpecialGirdAddViewModel();
            addViewModel.IsAdd = false;
            // The dialog edits a CopyInfo result, so nothing on the listed item changes unless the
            // dialog returns true.
            addViewModel.GridInfo = addViewModel.CopyInfo(items[0]);
            addViewModel.TradeCode = addViewModel.GridInfo.TradeCode;
            addViewModel.Precision = addViewModel.GridInfo.Precision;
            addViewModel.AmountStep = addViewModel.GridInfo.AmountStep;
            addViewModel.PriceStep = addViewModel.GridInfo.PriceStep;
            addViewModel.MinAmount = addViewModel.GridInfo.MinAmount;
            var result = this.WindowManager.ShowDialog(addViewModel);
            if (result == true)
            {
                // The listed object is looked up again by TradeCode and edited in place. The
                // dictionary holds that same object when it was added through these paths, so the
                // quote thread sees the new settings.
                var oldItem = this.MonitorInfos.FirstOrDefault(i => i.TradeCode == items[0].TradeCode);
                if (oldItem != null)
                {
                    // Only these settings are copied back. The code, market and step fields of the
                    // existing item are kept.
                    oldItem.ChangePriceOrPct = addViewModel.GridInfo.ChangePriceOrPct;
                    oldItem.ChangeType = addViewModel.GridInfo.ChangeType;
                    oldItem.BasePrice = addViewModel.GridInfo.BasePrice;
                    oldItem.EntrustAmount = addViewModel.GridInfo.EntrustAmount;
                    oldItem.BuyMode = addViewModel.GridInfo.BuyMode;
                    oldItem.SellMode = addViewModel.GridInfo.SellMode;
                    oldItem.IsStopAutoWithdraw = addViewModel.GridInfo.IsStopAutoWithdraw;
                    oldItem.IsAutoUpdateBasePrice = addViewModel.GridInfo.IsAutoUpdateBasePrice;
                    oldItem.IsAuctionEntrust = addViewModel.GridInfo.IsAuctionEntrust;
                    //删除交易价格
                    oldItem.ClearAllPrices();
                    // The new value and the comparison value are the same object. When the
                    // dictionary holds that instance, this call leaves it as it is, because the
                    // edits already live on the shared object.
                    _infoDictionary.TryUpdate(oldItem.TradeCode, oldItem, oldItem);
                }
                // Saves even when no matching row was found.
                this.SaveTradeData();
            }
        }

        /// <summary>
        /// 删除选中条
        /// </summary>
        private void OnDelete()
        {
            // One Running row among the checked ones blocks the whole delete, before the
            // confirmation is asked.
            var items = this.MonitorInfos.Where(e => e.IsChecked).ToList();
            if (items.Count == 0)
            {
                MessageBox.Info("请选中删除项", "提示");
                return;
            }

            if (items.Any(i => i.TradeStatus == GridTradeStatus.Running))
            {
                MessageBox.Info("网格交易中，请停止交易后再操作", "提示");
                return;
            }

            if (MessageBox.Confirm("确定要删除此任务？删除以后将不可以恢复。", "提示") == MessageBoxResult.Yes)
            {
                foreach (var item in items)
                {
                    // Only Stopped rows are unsubscribed and removed; checked rows in any other
                    // status are left in place without a message.
                    if (item.TradeStatus == GridTradeStatus.Stopped)
                    {
                        //取消订阅行情
                        CancelSubscribeSnapshot(new QuoteCode(item.TradeCode, item.MarketCode));
                        this.MonitorInfos.Remove(item);
                        // Removing from the dictionary too stops ProcessQuote from finding the
                        // code and keeps it out of the next SaveTradeData.
                        _infoDictionary.TryRemove(item.TradeCode, out _);
                    }
                }
                this.SaveTradeData();
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        private void OnStop()
        {
            // Only checked rows that are Running are affected; rows that are not checked or
            // already stopped are ignored.
            var items = this.MonitorInfos.Where(item => item.IsChecked && item.TradeStatus == GridTradeStatus.Running).ToList();
            if (items.Count == 0)
            {
                MessageBox.Info("网格交易未启动", "提示");
                return;
            }
            foreach (var item in items)
            {
                // ProcessQuote returns early for any item that is not Running, so the quote thread
                // stops placing orders for this item from its next snapshot on.
                item.TradeStatus = GridTradeStatus.Stopped;
                //撤单
                if (item.IsStopAutoWithdraw)
                {
                    // Withdrawal runs on the ProcessWithdraw task, so this method returns without
                    // waiting for any cancel request.
                    _stopOrders.Add(item);
                }
            }
        }

        /// <summary>
        /// 启动
        /// </summary>
        private void OnStart()
        {
            // The "already started" message appears whenever no checked row is Stopped, including
            // when nothing is checked at all.
            var items = this.MonitorInfos.Where(item => item.IsChecked && item.TradeStatus == GridTradeStatus.Stopped).ToList();
            if (items.Count == 0)
            {
                MessageBox.Info("网格交易已启动", "提示");
                return;
            }
            foreach (var item in items)
            {
                // Entrust numbers are cleared while the item is still Stopped. The quote thread
                // only appends numbers for Running items, so none can be added and then wiped by
                // this call.
                item.ClearEntrustNos();
                item.TradeStatus = GridTradeStatus.Running;
            }
        }

        /// <summary>
        /// 批量操作
        /// </summary>
        private async void OnBatchAdd()
        {
            // Batch import reads one CSV file. Each row is validated and enriched separately, and
            // a bad row is logged and skipped instead of failing the import.
            var openFileDialog = new OpenFileDialog()
            {
                Title = "打开批量网格交易csv",
                Filter = "所有csv文件|*.csv",
                Multiselect = false,
                RestoreDirectory = true
            };
            // Closing or cancelling the file dialog leaves the list unchanged.
            if (openFileDialog.ShowDialog() != true)
                return;
            try
            {
                var data = this.ReadCsv(openFileDialog.FileName);
                // A file with no records is reported as a failed import.
                if (data == null || data.Count <= 0)
                {
                    MessageBox.Error("导入失败，请检查交易记录", "提示");
                    return;
                }

                foreach (var item in data)
                {
                    // An empty or null result means the row passed validation and FillTradeInfo
                    // has filled in its market and step fields.
                    string errInfo = await this.InitTradeInfo(item);
                    if (string.IsNullOrEmpty(errInfo))
                    {
                        // TryAdd is the duplicate check. A code already monitored, or repeated
                        // later in the same file, keeps its first entry, and the later row is only
                        // logged.
                        if (_infoDictionary.TryAdd(item.TradeCode, item))
                        {
                            this.MonitorInfos.Add(item);
                            //订阅行情
                            SubscribeSnapshot(new QuoteCode(item.TradeCode, item.MarketCode));
                        }
                        else
                        {
                            LogPlugin.AddLog($"股票{item.TradeCode}已存在监控列表中", HSLogLevel.Info);
                        }
                    }
                    else
                    {
                        LogPlugin.AddLog($"{item.TradeCode}:{errInfo}", HSLogLevel.Info);
                    }
                }
                // Saved once after the whole loop rather than once per row.
                this.SaveTradeData();
            }
            catch (Exception ex)
            {
                // An exception from reading the file or from one row's queries ends the loop; it
                // is shown to the user and logged.
                MessageBox.Error($"导入失败" + ex.Message, "提示");
                UcfContext.LogException(ex);
            }
        }

        #region Credit
        /// <summary>
        /// 登录融资通
        /// </summary>
        /// <returns></returns>
        private async Task OnCreditLogin()
        {
            // Clearing IsReady disables every command, this one included, while the login is in
            // progress.
            this.IsReady = false;
            // With stored credentials the login runs directly; otherwise the configured credit
            // login view is shown and the user logs in there.
            if (this.GetCreditAccount(out string fundAccount, out string password))
            {
                await this.CreditLoginAsync(fundAccount, password);
            }
            else
            {
                // The name of the login view to resolve is read from settings rather than fixed
                // here.
                IBoot view = IoC.Get<IBoot>(SettingService.Read<string>(DictionaryKeys.LOGINVIEW_CREDIT));
                view.IsFirst = false;
                view.SetOption(UserType.Credit);
                var result = this.WindowManager.ShowDialog(view);
                if (result == true)
                {
                    this.LogPlugin.AddLog("登录融资通成功！", HSLogLevel.Info);
                }
            }
            // Reached on both paths, so the commands come back once the login attempt or the
            // dialog has ended.
            this.IsReady = true;
        }

        /// <summary>
        /// Errors are reported through the reply and logged; a failed login does not throw here,
        /// and the callers go on either way.
        /// </summary>
        private async Task CreditLoginAsync(string fundAccount, string password)
        {
            this.LogPlugin.AddLog($"执行登录账号{fundAccount}的融资通账号", HSLogLevel.Info);
            var reply = await LoginHelper.CreditLogin(fundAccount, password, false, true, SecuUser.SysnodeId);
            if (reply.HasError)
            {
                this.LogPlugin.AddLog(reply.ErrorInfo, HSLogLevel.Error);
            }
            else
            {
                this.LogPlugin.AddLog($"账号：{fundAccount} 融资登录成功", HSLogLevel.Info);
            }
        }

        /// <summary>
        /// Returns false, with both outputs left empty, when the config entry, the account
        /// attribute or the stored cipher is missing. It returns true only after the cipher has
        /// been decrypted into password.
        /// </summary>
        private bool GetCreditAccount(out string fundAccount, out string password)
        {
            fundAccount = string.Empty;
            password = string.Empty;
            // The config key is built from two constants and the current securities fund account,
            // so each fund account has its own stored credit login.
            string key = string.Format(DictionaryKeys.AUTO_RELOGIN_CREDIT_KEY, DictionaryKeys.AUTO_RELOGIN_CREDIT_COLUMN, SecuUser.FundAccount);
            var configItem = this.Global.UserConfig.GetItem(key);
            if (configItem == null)
            {
                return false;
            }

            fundAccount = configItem.GetAttribute(DictionaryKeys.AUTO_RELOGIN_CREDIT_ACCOUNT);
            if (string.IsNullOrEmpty(fundAccount))
            {
                return false;
            }

            var cipher = configItem.GetAttribute(DictionaryKeys.AUTO_RELOGIN_CREDIT_PWD);
            if (string.IsNullOrEmpty(cipher))
            {
                return false;
            }

            password = LicenseHelper.Decrypt(cipher);
            return true;
        }
        #endregion

        #endregion

        #region CommandPermissions

        /// <summary>
        /// 是否可以新增
        /// </summary>
        /// <returns></returns>
        private bool CanAdd() => this.IsReady;
        /// <summary>
        /// 是否可以修改,单只可修改
        /// </summary>
        /// <returns></returns>
        private bool CanAlter() => this.IsReady;
        /// <summary>
        /// 是否可以删除
        /// </summary>
        /// <returns></returns>
        private bool CanDelete() => this.IsReady;
        /// <summary>
        /// 是否可以停止
        /// </summary>
        /// <returns></returns>
        private bool CanStop() => this.IsReady;
        /// <summary>
        /// 是否可以运行
        /// </summary>
        /// <returns></returns>
        private bool CanStart() => this.IsReady;
        /// <summary>
        /// 是否可以批量新增
        /// </summary>
        /// <returns></returns>
        private bool CanBatchAdd() => this.IsReady;
        /// <summary>
        /// 是否可以登录融资通
        /// </summary>
        /// <returns></returns>
        private bool CanCreditLogin() => this.IsReady;
        #endregion CommandPermissions

        #region Overrides of ToolPlugin

        /// <summary>
        /// Declared async void because it overrides the plugin hook; the awaits below run in order,
        /// but the caller does not wait for them.
        /// </summary>
        public override async void OnOpened()
        {
            // Registers this plugin with the close service.
            Bribebex.PBOXFAST.Infrastructure.PluginCloseService.RegisterCloseService(this);
            // The constructor has already subscribed once; removing first keeps exactly one
            // handler attached even if the tool is opened again after OnClosed.
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
            // A non-null CreUser means a credit session already exists, so the flag is set without
            // waiting for a login message.
            if (CreUser != null)
            {
                this.IsCreditLogin = true;
            }

            //加载数据
            await LoadData();
            //开启行情处理,委托处理线程
            StartProcTask();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public override void OnClosed()
        {
            // Unhooking first stops new snapshots from being queued. Cancelling the token then
            // ends both consumer loops at their next take.
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            _procCts?.Cancel();
            this.SaveTradeData();
            // Subscriptions are released only after the JSON save, which uses the dictionary and
            // not the subscriptions.
            this.MonitorInfos.ForEach(item => CancelSubscribeSnapshot(new QuoteCode(item.TradeCode, item.MarketCode)));
            this.SaveTradeDataToCsv();

            base.OnClosed();
        }

        /// <summary>
        /// 注册消息
        /// </summary>
        protected override void RegisterMessages()
        {
            // Only logins of type Credit mark the credit session as present.
            this.SubscribeMessage<UserLoginMessage>(msg => this.IsCreditLogin = true, msg => msg.UserType == UserType.Credit);
            // On PostInitMessage every item's entrust numbers and grid prices are cleared, and a
            // log line records that trading has to be restarted.
            this.SubscribeMessage<PostInitMessage>(msg =>
            {
                this.MonitorInfos.ForEach(info =>
                {
                    info.ClearEntrustNos();
                    info.ClearAllPrices();
                });
                LogPlugin.AddLog("系统关闭前，网格交易是关闭状态，重新启动交易", HSLogLevel.Info);
            });
            // Called after this class's own subscriptions are registered.
            base.RegisterMessages();
        }

        #endregion Overrides of ToolPlugin

        #region Private Methods

        /// <summary>
        ///加载数据
        /// </summary>
        public void LoadTradeData()
        {
            // Uses the same per-account path that SaveTradeData writes, so each fund account
            // reloads only its own grid list.
            var data = DataHelper.LoadUserToolJsonData<ObservableCollection<SpecialGridInfo>>($"PTrade.Stock.Advance.SpecialGirdTrade/{this.SecuUser.FundAccount}");
            // A missing or unreadable file returns null and leaves the current list untouched.
            if (data != null)
            {
                // Replaces the whole collection, so the view rebinds to the loaded objects.
                this.MonitorInfos = data;
                // The dictionary is rebuilt from the loaded list. When a code appears twice in the
                // file, TryAdd keeps the first entry for trading and saving.
                _infoDictionary.Clear();
                foreach (var item in this.MonitorInfos)
                {
                    _infoDictionary.TryAdd(item.TradeCode, item);
                }
                foreach (var item in this.MonitorInfos)
                {
                    //订阅行情
                    QuoteHelper.SubscribeSnapshot(item.TradeCode, item.MarketCode, this, SubscribeType.LastNewest);
                    // Every loaded item is forced to Stopped, so no grid trades after a restart
                    // until the user starts it again.
                    item.TradeStatus = GridTradeStatus.Stopped;
                }
            }
        }

        /// <summary>
        /// 保存交易数据
        /// </summary>
        private void SaveTradeData()
        {
            // Saves the dictionary values rather than MonitorInfos, so the file follows the
            // dictionary's order and contents.
            string jsonFileName = $"PTrade.Stock.Advance.SpecialGirdTrade/{this.SecuUser.FundAccount}";
            var items = _infoDictionary.Values.ToList();
            DataHelper.SaveUserToolJsonData(jsonFileName, items);
        }

        /// <summary>
        /// 保存交易数据csv
        /// </summary>
        private void SaveTradeDataToCsv()
        {
            // The relative path expands to
            // StatisticalData/PTrade.Stock.Advance.SpecialGirdTrade/{fund account}/{yyyyMMdd}.csv,
            // giving one file per account per day.
            string filePath = @"StatisticalData/PTrade.Stock.Advance.SpecialGirdTrade/{0}/{1}.csv";
            var items = _infoDictionary.Values.ToList();
            var fileName = string.Format(filePath, this.SecuUser.FundAccount, DateTime.Now.ToString("yyyyMMdd"));
            // Creates any missing folders on the path before the file is opened.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            // FileMode.Create overwrites the file, so closing twice on the same day keeps only the
            // last snapshot of the list.
            using (FileStream fs = File.Open(fileName, FileMode.Create))
            using (StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding("GB2312")))
            {
                // Uses the same encoding and class map as ReadCsv, so a file written here can be
                // fed back through batch import.
                var config = new CsvConfiguration(CultureInfo.InvariantCulture);
                config.RegisterClassMap<SpecialGridInfoMap>();
                using (var csv = new CsvWriter(sw, config))
                {
                    csv.WriteRecords(items);
                }
            }
        }

        /// <summary>
        /// 行情推送处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="snapshot"></param>
        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            // The handler only enqueues, so the adapter's thread never waits on order calls. Every
            // published snapshot is queued, and ProcessQuote drops codes that are not monitored or
            // not Running.
            _snapshots.Add(snapshot);
        }

        /// <summary>
        /// 订阅行情
        /// </summary>
        /// <param name="quoteCode"></param>
        private void SubscribeSnapshot(QuoteCode quoteCode)
        {
            // LastNewest is passed for every subscription made by this tool.
            QuoteHelper.SubscribeSnapshot(quoteCode, this, SubscribeType.LastNewest);
        }

        /// <summary>
        /// 取消订阅行情
        /// </summary>
        /// <param name="quoteCode"></param>
        private void CancelSubscribeSnapshot(QuoteCode quoteCode)
        {
            // Cancels the subscription registered with this same instance as owner.
            QuoteHelper.CancelSubscribeSnapshot(quoteCode, this);
        }

        /// <summary>
        /// 更新基准价格
        /// </summary>
        /// <param name="info"></param>
        /// <param name="snapshot"></param>
        private void CheckAndUpdateBasePrice(SpecialGridInfo info, QuoteSnapshot snapshot)
        {
            // Only items with IsAutoUpdateBasePrice follow the previous close; the others keep the
            // base price they were given.
            if (info.IsAutoUpdateBasePrice == false)
                return;

            // A zero previous close in the snapshot is logged and ignored, so an empty quote field
            // cannot reset anything.
            if (DoubleHelper.DoubleEquals((double)snapshot.PreClose, 0d))
            {
                LogPlugin.AddLog($"{info.TradeCode}昨收价为：{info.PreClosePrice}，收到新的为：{snapshot.PreClose}，不更新昨收价", HSLogLevel.Info);
                return;
            }
            // The first non-zero previous close seen is only stored; the base price is not
            // touched.
            if (DoubleHelper.DoubleEquals((double)info.PreClosePrice, 0d))
            {
                info.PreClosePrice = snapshot.PreClose;
            }
            else if (!DoubleHelper.DoubleEquals((double)info.PreClosePrice, (double)snapshot.PreClose))
            {
                //如果跟昨收价不匹配，则更新基准价
                info.PreClosePrice = snapshot.PreClose;
                // A change in previous close resets the base. For example, a stored 10.00 and a
                // snapshot carrying 10.50 make both PreClosePrice and BasePrice 10.50; the sell
                // and buy counters are not changed here.
                info.BasePrice = info.PreClosePrice;
            }
        }

        /// <summary>
        /// 处理上涨
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="info"></param>
        /// <param name="detaPrice"></param>
        /// <returns></returns>
        private async Task OnUpProcess(QuoteSnapshot snapshot, SpecialGridInfo info, decimal detaPrice)
        {
            // After a sell has fired (SellTriggerPrice is non-zero), nothing happens until the
            // last price reaches SellLimitPrice, which is one step above the last trigger.
            if (info.SellTriggerPrice != 0 && DoubleHelper.DoubleLessThan((double)snapshot.LastPrice, (double)info.SellLimitPrice))
                return;

            //计算上涨幅度
            var triggerOffset = info.ChangePriceOrPct;
            // In percent mode the step is a percentage of the base price. For example, base 10
            // with 2 gives an offset of 10 × 2 × 0.01 = 0.2. In the other mode ChangePriceOrPct is
            // the offset itself. A zero offset would make the decimal division below throw.
            if (info.ChangeType == MonitorChangeType.PctChange)
            {
                triggerOffset = (info.BasePrice) * info.ChangePriceOrPct * 0.01M;
            }
            // The cast truncates toward zero. For example, a rise of 0.45 with offset 0.2 gives 2
            // steps.
            var times = (int)(detaPrice / triggerOffset);
            // Steps already sold are subtracted, so only newly crossed steps trade. With SellTimes
            // 1, those 2 steps leave times 1.
            if (info.SellTimes > 0)
            {
                times = times - info.SellTimes;
            }
            if (times < 1)
                return;
            // Continuing the example: SellTimes becomes 2, the trigger becomes 10 + 0.2 × 2 =
            // 10.4, the limit becomes 10.6, and one lot of EntrustAmount is sold. The counters
            // move before the order is sent, so they stay advanced even if the order reply has an
            // error.
            info.SellTimes += times;
            info.SellTriggerPrice = info.BasePrice + (triggerOffset * info.SellTimes);
            info.SellLimitPrice = info.BasePrice + (triggerOffset * (info.SellTimes + 1));
            await this.Entrust(snapshot, info, '2', times);
        }
        /// <summary>
        /// 处理下跌
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="info"></param>
        /// <param name="detaPrice"></param>
        /// <returns></returns>
        private async Task OnDropProcess(QuoteSnapshot snapshot, SpecialGridInfo info, decimal detaPrice)
        {
            // Mirrors the sell side: once a buy has fired, nothing happens until the price falls
            // to BuyLimitPrice, one step below the last trigger.
            if (info.BuyTriggerPrice != 0 && DoubleHelper.DoubleGreaterThan((double)snapshot.LastPrice, (double)info.BuyLimitPrice))
                return;

            //计算下跌幅度
            var triggerOffset = info.ChangePriceOrPct;
            if (info.ChangeType == MonitorChangeType.PctChange)
            {
                triggerOffset = (info.BasePrice) * info.ChangePriceOrPct * 0.01M;
            }
            // ProcessQuote also sends unchanged prices here with a change of 0, which gives times
            // 0 and returns below. For example, base 10, fixed offset 0.3 and last price 9.35 give
            // a change of 0.65, so times is 2.
            var times = (int)(detaPrice / triggerOffset);
            if (info.BuyTimes > 0)
            {
                times = times - info.BuyTimes;
            }
            if (times < 1)
                return;

            // In that example BuyTimes becomes 2, the trigger becomes 10 − 0.6 = 9.4 and the limit
            // 9.1, and 2 × EntrustAmount is bought.
            info.BuyTimes += times;
            info.BuyTriggerPrice = info.BasePrice - (triggerOffset * info.BuyTimes);
            info.BuyLimitPrice = info.BasePrice - (triggerOffset * (info.BuyTimes + 1));
            await this.Entrust(snapshot, info, '1', times);
        }

        /// <summary>
        /// 进行委托
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="item"></param>
        /// <param name="entrustBs"></param>
        /// <param name="times"></param>
        private async Task Entrust(QuoteSnapshot snapshot, SpecialGridInfo item, char entrustBs, int times)
        {
            // OnDropProcess passes '1' and OnUpProcess passes '2'. Any value other than '1' is
            // handled as a sell.
            if (entrustBs == '1') // 买入
            {
                // Each buy mode goes to its own order method; a mode not listed here sends
                // nothing.
                switch (item.BuyMode)
                {
                    case BuyModeType.FinBuy://融资买入
                        await EntrustMargin(snapshot, item, entrustBs, times);
                        break;
                    case BuyModeType.CollBuy://担保品买入
                        await EntrustCollateral(snapshot, item, entrustBs, times);
                        break;
                    case BuyModeType.Auto://自动选择买入方式
                        await EntrustOrOrCancel(snapshot, item, entrustBs, times);
                        break;
                    default:
                        break;
                }
            }
            else // 卖出
            {
                // The sell modes route the same way; a mode not listed here sends nothing.
                switch (item.SellMode)
                {
                    case SellModeType.Auto: //自动选择卖出方式
                        await EntrustOrOrCancel(snapshot, item, entrustBs, times);
                        break;
                    case SellModeType.CollSell:  //担保品卖出
                        await EntrustCollateral(snapshot, item, entrustBs, times);
                        break;
                    case SellModeType.FinSell://融资卖出
                        await EntrustMargin(snapshot, item, entrustBs, times);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 融资买入、卖出
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="item"></param>
        /// <param name="entrustBs"></param>
        /// <param name="times"></param>
        private async Task<Reply<EntrustResponse>> EntrustMargin(QuoteSnapshot snapshot, SpecialGridInfo item, char entrustBs, int times)
        {
            // The quantity is EntrustAmount times the steps crossed, and the price is the
            // snapshot's last price converted to double. EntrustType '6' is the one value that
            // differs from EntrustCollateral.
            var request = new MarginEntrustRequest(CreUser)
            {
                ExchangeType = item.ExchangeType,
                StockCode = item.TradeCode,
                EntrustAmount = item.EntrustAmount * times,
                EntrustPrice = (double)snapshot.LastPrice,
                EntrustBs = entrustBs, //买卖方向
                EntrustProp = MarketCodeConstant.StockType.SELF, //委托属性
                EntrustType = '6' //交易种类
            };
            request.AssetProp = CreUser.AssetProp;
            request.PtEntrustSrc = this.TradeMenuId;

            // Awaited, so the quote loop waits for the order reply before taking its next
            // snapshot.
            var reply = await this.CreUser.Api.MarginEntrust(request);
            if (reply.HasError)
            {
                LogPlugin.AddLog($"{item.TradeCode}融资委托失败：{reply.ErrorInfo}", HSLogLevel.Info);
            }
            else
            {
                // Recording the number lets OnStop's withdrawal find and cancel this order later.
                item.CrdtEntrusNos.Add(reply.Response.EntrustNo);
                LogPlugin.AddLog($"{item.TradeCode}融资委托成功，委托号：{reply.Response.EntrustNo}，委托价格{request.EntrustPrice}，委托数量{request.EntrustAmount}", HSLogLevel.Info);
            }
            // The reply is returned so that EntrustOrOrCancel can fall back to a collateral order
            // when this one fails.
            return reply;
        }

        /// <summary>
        /// 担保品买入、卖出
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="item"></param>
        /// <param name="entrustBs"></param>
        /// <param name="times"></param>
        private async Task<Reply<EntrustResponse>> EntrustCollateral(QuoteSnapshot snapshot, SpecialGridInfo item, char entrustBs, int times)
        {
            // Built the same way as EntrustMargin except for EntrustType '9'. The number is also
            // recorded on CrdtEntrusNos, so it is cancelled through the credit withdrawal path.
            var request = new MarginEntrustRequest(CreUser)
            {
                ExchangeType = item.ExchangeType,
                StockCode = item.TradeCode,
                EntrustAmount = item.EntrustAmount * times,
                EntrustPrice = (double)snapshot.LastPrice,
                EntrustBs = entrustBs, //买卖方向
                EntrustProp = MarketCodeConstant.StockType.SELF, //委托属性
                EntrustType = '9' //交易种类
            };
            request.AssetProp = CreUser.AssetProp;
            request.PtEntrustSrc = this.TradeMenuId;

            var reply = await this.CreUser.Api.MarginEntrust(request);
            if (reply.HasError)
            {
                LogPlugin.AddLog($"{item.TradeCode}担保品委托失败：{reply.ErrorInfo}", HSLogLevel.Info);
            }
            else
            {
                item.CrdtEntrusNos.Add(reply.Response.EntrustNo);
                LogPlugin.AddLog($"{item.TradeCode}担保品委托成功，委托号：{reply.Response.EntrustNo}，委托价格{request.EntrustPrice}，委托数量{request.EntrustAmount}", HSLogLevel.Info);
            }
            return reply;
        }

        /// <summary>
        /// 普通股票买入、卖出
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="item"></param>
        /// <param name="entrustBs"></param>
        /// <param name="times"></param>
        private async Task<Reply<EntrustResponse>> EntrustSecurities(QuoteSnapshot snapshot, SpecialGridInfo item, char entrustBs, int times)
        {
            // Goes through the ordinary securities account (SecuUser), without the asset property
            // and entrust source that the credit requests set.
            var request = new EntrustRequest(SecuUser)
            {
                ExchangeType = item.ExchangeType,
                StockCode = item.TradeCode,
                EntrustAmount = item.EntrustAmount * times,
                EntrustPrice = (double)snapshot.LastPrice,
                EntrustBs = entrustBs, //买卖方向
                EntrustProp = MarketCodeConstant.StockType.SELF, //委托属性
            };
            var reply = await this.SecuUser.Api.Entrust(request);
            if (reply.HasError)
            {
                LogPlugin.AddLog($"{item.TradeCode}普通股票委托失败：{reply.ErrorInfo}", HSLogLevel.Info);
            }
            else
            {
                // Stored on SecuEntrusNos, which EntrustOrOrCancel(item) checks against SecuUser's
                // order data.
                item.SecuEntrusNos.Add(reply.Response.EntrustNo);
                LogPlugin.AddLog($"{item.TradeCode}普通股票委托成功，委托号：{reply.Response.EntrustNo}，委托价格{request.EntrustPrice}，委托数量{request.EntrustAmount}", HSLogLevel.Info);
            }
            return reply;
        }

        /// <summary>
        /// 执行交易
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="item"></param>
        /// <param name="entrustBs"></param>
        /// <param name="times"></param>
        private async Task EntrustOrOrCancel(QuoteSnapshot snapshot, SpecialGridInfo item, char entrustBs, int times)
        {
            // IsOnlySecu is set by FillTradeInfo when neither credit probe succeeded, so such
            // items always use the ordinary account.
            if (item.IsOnlySecu) //只能普通股票交易
            {
                await this.EntrustSecurities(snapshot, item, entrustBs, times);
                return;
            }

            // A margin order is tried first; only when its reply has an error is a collateral
            // order sent. A failure of the collateral order is only logged.
            var reply = await this.EntrustMargin(snapshot, item, entrustBs, times); //融资委托
            if (reply.HasError)
            {
                await EntrustCollateral(snapshot, item, entrustBs, times);
            }
        }

        #endregion Private Methods

        #region 初始化插件

        /// <summary>
        /// Resolves four query plugins by export name, adds them in a fixed order and selects the
        /// first as the default tab.
        /// </summary>
        private void InitPlugins()
        {
            this.Plugins = new ObservableCollection<IQueryPlugin>();
            this.QueryStockEntrust = IoC.Get<IQueryPlugin>("QueryStockEntrustViewModel"); //普通委托
            this.QueryStockDeal = IoC.Get<IQueryPlugin>("QueryStockDealViewModel");//普通成交
            this.QueryCrdtEntrust = IoC.Get<IQueryPlugin>("QueryMarginEntrustViewModel");//融资委托
            this.QueryCrdtDeal = IoC.Get<IQueryPlugin>("QueryMarginDealViewModel");//融资成交
            //只显示本地交易
            this.QueryStockEntrust.Filter = o =>
            {
                var rsp = o as EntrustQryResponse;
                return rsp.ExchangeType != ExchangeType.HG && rsp.ExchangeType != ExchangeType.GG;
            };
            this.QueryStockDeal.Filter = (o) =>
            {
                var rsp = o as DealQryResponse;
                return rsp.ExchangeType != ExchangeType.HG && rsp.ExchangeType != ExchangeType.GG;
            };
            this.QueryStockEntrust.Title = "委托历史";
            this.QueryStockDeal.Title = "成交历史";
            this.QueryCrdtEntrust.Title = "委托历史(融资)";
            this.QueryCrdtDeal.Title = "成交历史(融资)";
            this.Plugins.Add(this.QueryStockEntrust);
            this.Plugins.Add(this.QueryStockDeal);
            this.Plugins.Add(this.QueryCrdtEntrust);
            this.Plugins.Add(this.QueryCrdtDeal);
            this.Plugin = this.Plugins[0];
        }

        #endregion 初始化插件

        #region 交易处理

        /// <summary>
        /// 加载行情并订阅
        /// </summary>
        private async Task LoadData()
        {
            // Keeps the commands disabled for the whole load.
            this.IsReady = false;
            // Polls once a second until the multi-account auto-login flag is set. There is no
            // timeout, so the tool stays not ready until then.
            if (!MultiAccountService.Instance.IsMulAccountAutoLogined)
            {
                LogPlugin.AddLog("网格交易，检测账号登录状态，请手动登录账户...", HSLogLevel.Info);
                do
                {
                    await Task.Delay(1000);
                } while (!MultiAccountService.Instance.IsMulAccountAutoLogined);
            }

            // A credit login is attempted only when the account has credit rights and no credit
            // session exists; without stored credentials this step is skipped silently.
            if (this.Global.HasCreditRight && this.CreUser == null)
            {
                if (this.GetCreditAccount(out string fundAccount, out string password))
                {
                    await this.CreditLoginAsync(fundAccount, password);
                }
            }
            this.LoadTradeData();
            LogPlugin.AddLog("网格交易，账户初始化完成...", HSLogLevel.Info);
            // Set only after the items are loaded, so no command acts on a list that is still
            // empty.
            this.IsReady = true;
        }

        /// <summary>
        /// 开启行情、撤单消息处理服务
        /// </summary>
        private void StartProcTask()
        {
            // Cancelling any previous source ends the consumers of an earlier open before the new
            // ones start.
            _procCts?.Cancel();
            _procCts = new CancellationTokenSource();
            var token = _procCts.Token;
            //处理行情
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    // GetConsumingEnumerable blocks while the queue is empty and throws
                    // OperationCanceledException when the token is cancelled; that exception ends
                    // the loop quietly.
                    foreach (var snapshot in this._snapshots.GetConsumingEnumerable(token))
                    {
                        try
                        {
                            // A failure on one snapshot is logged and the loop goes on with the
                            // next snapshot.
                            await this.ProcessQuote(snapshot);
                        }
                        catch (Exception e)
                        {
                            UcfContext.LogException(e);
                            LogPlugin.AddLog($"{e.Message}", HSLogLevel.Error);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
            });
            //处理撤单
            Task.Factory.StartNew(this.ProcessWithdraw);
        }

        /// <summary>
        /// 根据当前收到的行情进行交易进行处理
        /// </summary>
        /// <param name="snapshot"></param>
        private async Task ProcessQuote(QuoteSnapshot snapshot)
        {
            // Codes that are not in the dictionary give a null info, and the null-conditional
            // check then skips them together with items that are not Running.
            _infoDictionary.TryGetValue(snapshot.ProdCode, out SpecialGridInfo info);
            if (info?.TradeStatus != GridTradeStatus.Running)
                return;

            // During a call auction, only items with IsAuctionEntrust set may trade.
            if (!info.IsAuctionEntrust && QuoteHelper.IsCallAuction(snapshot))
            {
                LogPlugin.AddLog($"股票{snapshot.ProdCode}当前时间段处于集合竞价阶段，无法委托", HSLogLevel.Warn);
                return;
            }
            // Runs before the change is computed, so a reset base price applies to this same
            // snapshot.
            CheckAndUpdateBasePrice(info, snapshot);
            info.LastPrice = snapshot.LastPrice;
            info.ChangePercent = snapshot.ChangePct;
            // For example, base 10 and last 10.3 go up with 0.3; last 9.8 goes down with 0.2; an
            // equal price goes down with 0.
            var detaPrice = info.LastPrice - info.BasePrice; //价格变化
            if (DoubleHelper.DoubleGreaterThan((double)detaPrice, 0d)) //上涨
            {
                await this.OnUpProcess(snapshot, info, detaPrice);
            }
            else //下跌
            {
                await this.OnDropProcess(snapshot, info, Math.Abs(detaPrice));
            }
        }

        /// <summary>
        /// 撤单处理
        /// </summary>
        private void ProcessWithdraw()
        {
            // Reads the token of the source that StartProcTask created just before starting this
            // task.
            var token = _procCts.Token;
            try
            {
                foreach (var item in _stopOrders.GetConsumingEnumerable(token))
                {
                    try
                    {
                        // Calls the synchronous overload that sends the withdrawals. A failure for
                        // one item is logged and the loop continues.
                        this.EntrustOrOrCancel(item);
                    }
                    catch (Exception ex)
                    {
                        UcfContext.LogException(ex);
                        LogPlugin.AddLog($"撤单异常+{ex.Message}", HSLogLevel.Error);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Walks the three order-number lists of the item. Each number is looked up in the matching
        /// account's current order data, and a request is sent only when that order can still be
        /// cancelled.
        /// </summary>
        private void EntrustOrOrCancel(SpecialGridInfo item)
        {
            foreach (var entrusNo in item.CrdtEntrusNos)
            {
                // Numbers missing from the credit order data are skipped without a log.
                if (CreUser.TradeData.EntrustDictionary.TryGetValue(entrusNo, out var order) && order.CanCancel)
                {
                    var request = new MarginWithdrawRequest(CreUser)
                    {
                        EntrustNo = entrusNo,
                        ExchangeType = item.ExchangeType
                    };
                    var requestId = RequestId.New();
                    // The request is sent without awaiting its result; only the attempt is logged.
                    CompanyService.Instance.GetCompany(CreUser).MarginWithdrawAsync(request, requestId);
                    LogPlugin.AddLog($"股票{item.TradeCode}，发送融资撤单：{entrusNo}...", HSLogLevel.Info);
                }
            }

            foreach (var entrusNo in item.SecuEntrusNos)
            {
                // Ordinary orders are looked up in SecuUser's order data and cancelled through its
                // API service.
                if (SecuUser.TradeData.EntrustDictionary.TryGetValue(entrusNo, out var order))
                {
                    if (order.CanCancel)
                    {
                        var request = new WithdrawRequest(SecuUser)
                        {
                            EntrustNo = entrusNo,
                            EntrustProp = MarketCodeConstant.StockType.SELF,
                            ExchangeType = item.ExchangeType
                        };
                        var requestId = RequestId.New();
                        SecuUser.SecuApiService.WithdrawAsync(request, requestId);
                        LogPlugin.AddLog($"股票{item.TradeCode}，发送担保品/普通撤单：{entrusNo}...", HSLogLevel.Info);
                    }
                }
            }

            foreach (var entrusNo in item.HkEntrusNos)
            {
                // Hong Kong orders are looked up in a separate dictionary and cancelled through
                // HKWithdrawAsync.
                if (SecuUser.TradeData.HKEntrustDictionary.TryGetValue(entrusNo, out var order))
                {
                    if (order.CanCancel)
                    {
                        var request = new WithdrawRequest(SecuUser)
                        {
                            EntrustNo = entrusNo,
                            ExchangeType = item.ExchangeType
                        };
                        var requestId = RequestId.New();
                        SecuUser.SecuApiService.HKWithdrawAsync(request, requestId);
                        LogPlugin.AddLog($"股票{item.TradeCode}，发送港股撤单：{entrusNo}...", HSLogLevel.Info);
                    }
                }
            }
        }

        /// <summary>
        /// 批量导入网格交易csv
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private List<SpecialGridInfo> ReadCsv(string filePath)
        {
            // Uses the same class map and GB2312 encoding that SaveTradeDataToCsv writes.
            var config = new CsvConfiguration(CultureInfo.InvariantCulture);
            config.RegisterClassMap<SpecialGridInfoMap>();
            using (var reader = new StreamReader(filePath, Encoding.GetEncoding("GB2312")))
            using (var csv = new CsvReader(reader, config))
            {
                // GetRecords is lazy; ToList reads every row before the reader is disposed.
                return csv.GetRecords<SpecialGridInfo>().ToList();
            }
        }

        /// <summary>
        /// 初始化交易信息
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private async Task<string> InitTradeInfo(SpecialGridInfo item)
        {
            // Checks run in order and return the first failure. An empty string means the row
            // passed and moves on to FillTradeInfo.
            string errInfo = string.Empty;

            if (string.IsNullOrWhiteSpace(item.TradeCode))
            {
                errInfo = "证券代码不能为空";
                return errInfo;
            };

            if (string.IsNullOrWhiteSpace(item.MarketCode))
            {
                errInfo = "证券市场代码不能为空";
                return errInfo;
            };

            // These checks keep the grid step and the order size positive for imported rows.
            if (item.BasePrice <= 0)
            {
                errInfo = "基准价必须大于0";
                return errInfo;
            }

            if (item.ChangePriceOrPct <= 0)
            {
                errInfo = "价格变化或百分比必须大于0";
                return errInfo;
            }

            if (item.EntrustAmount <= 0)
            {
                errInfo = "委托数量必须大于0";
                return errInfo;
            }

            // Only reached after all five local checks have passed.
            errInfo = await this.FillTradeInfo(item);
            return errInfo;
        }

        private async Task<string> FillTradeInfo(SpecialGridInfo item)
        {
            // Returns null on success; OnBatchAdd tests with IsNullOrEmpty, so null and empty both
            // count as valid.
            string errInfo = null;
            // Queries the stock by code and exchange type; an error reply ends the row with its
            // message.
            var irRsp = await this.GetStockInfo(item.TradeCode, item.ExchangeType);
            if (irRsp.HasError)
            {
                errInfo = irRsp.ErrorInfo;
                return errInfo;
            }

            //判断是否可以融资、担保品交易
            if (this.CreUser == null || (await this.GetMarglorneVexInfo(item.ExchangeType, item.TradeCode, MarketCodeConstant.StockType.SELF, '1', '6')).HasError)
            {
                if (this.CreUser == null || (await this.GetMarglorneVexInfo(item.ExchangeType, item.TradeCode, MarketCodeConstant.StockType.SELF, '1', '9')).HasError)
                {
                    item.IsOnlySecu = true;
                }
            }

            //将属性补充完整
            item.StockType = irRsp.Response.StockType;
            // MarketCode is replaced with the value derived from ExchangeType, so the CSV's market
            // code only has to be non-empty to pass validation.
            item.MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType);
            // The price step, minimum quantity and quantity step depend on stock type, exchange
            // and node type. Precision is then derived from the price step.
            item.PriceStep = TradeHelper.GetPriceStep(item.StockType, item.ExchangeType, SecuUser.NodeType);
            item.MinAmount = TradeHelper.GetAmountMin(item.StockType, item.ExchangeType, SecuUser.NodeType);
            item.AmountStep = TradeHelperBase.GetAmountUnitStep(item.StockType, item.ExchangeType, SecuUser.NodeType);
            item.Precision = Utility.GetPrecision(item.PriceStep);
            return errInfo;
        }

        /// <summary>
        /// 查询证券信息
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <returns></returns>
        private async Task<Reply<InputConfirmResponse>> GetStockInfo(string stockCode, string exchangeType)
        {
            // Looks up the stock through the securities account's company service.
            var irReq = new InputConfirmRequest(this.SecuUser)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustProp = MarketCodeConstant.StockType.SELF
            };
            return await CompanyService.Instance.GetCompany(this.SecuUser).GetStockInfo(irReq);
        }

        /// <summary>
        /// 查询融资融券证券信息
        /// </summary>
        /// <param name="exchangeType"></param>
        /// <param name="stockCode"></param>
        /// <param name="entrustProp"></param>
        /// <param name="entrustBS"></param>
        /// <param name="entrustType"></param>
        /// <returns></returns>
        private async Task<Reply<InputConfirmResponse>> GetMarglorneVexInfo(string exchangeType, string stockCode, string entrustProp, char entrustBS, char entrustType)
        {
            // Uses CreUser without a null check; FillTradeInfo only calls this when CreUser is not
            // null.
            var request = new SecuCodeEnterRequest(this.CreUser)
            {
                EntrustProp = entrustProp
            };
            request.AssetProp = this.CreUser.AssetProp;
            request.StockCode = stockCode;
            request.EntrustBs = entrustBS;
            request.ExchangeType = exchangeType;
            request.PtEntrustSrc = this.TradeMenuId;
            request.EntrustType = entrustType;
            return await CompanyService.Instance.GetCompany(this.CreUser).GetMarglorneVexInfo(request);
        }

        /// <summary>
        /// 添加网格交易信息
        /// </summary>
        /// <param name="model"></param>
        private void CreateNewItem(SpecialGirdAddViewModel model)
        {
            // Called by the dialog through CreateAction; it performs the same add, save and
            // subscribe steps as the non-multiplex branch of OnAdd.
            var newItem = model.CopyInfo(model.GridInfo);
            this.MonitorInfos.Add(newItem);
            _infoDictionary.TryAdd(newItem.TradeCode, newItem);
            this.SaveTradeData();
            //订阅行情
            SubscribeSnapshot(new QuoteCode(newItem.TradeCode, newItem.MarketCode));
        }

        #endregion
    }
}
