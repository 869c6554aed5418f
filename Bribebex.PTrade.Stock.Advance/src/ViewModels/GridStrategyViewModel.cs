/*
 * Manages a list of grid trades for one securities account. It loads saved trades per fund
 * account, lets the user create, edit, delete, start and stop them through dialogs and commands,
 * and saves them as JSON per account. Quote snapshots from the shared quote adapter go to the
 * trade whose code matches. Each trade's GridTradeOrderRequired event becomes an entrust or
 * withdraw request sent asynchronously through the account's API. Re-initialization is bracketed
 * by PreInit and PostInit messages: running trades are stopped and remembered, the data service is
 * saved and cleared, then reloaded and those trades restarted, with IsReady gating the commands in
 * between.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.ViewModels;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared creation policy gives each resolution its own instance, with its own trade
    /// collections and its own handler on the quote adapter's OnPublished event.
    /// </summary>
    [Export("GridStrategyViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GridStrategyViewModel : ToolPlugin
    {
        #region 属性字段

        /// <summary>
        /// 重新初始化前运行中的交易
        /// </summary>
        private IEnumerable<GridStrategyInfo> runningTradeInfos;

        /// <summary>
        /// 交易列表
        /// </summary>
        protected ConcurrentDictionary<string, GridStrategyInfo> TradeDictionary = new ConcurrentDictionary<string, GridStrategyInfo>();

        public GridStrategyDataService DataService
        {
            get { return GetValue(() => DataService); }
            set { SetValue(() => DataService, value); }
        }

        public ObservableCollection<GridStrategyInfo> TradeInfos
        {
            get { return GetValue(() => TradeInfos); }
            set { SetValue(() => TradeInfos, value); }
        }

        public GridStrategyInfo CurrentTradeInfo
        {
            get { return GetValue(() => CurrentTradeInfo); }
            set
            {
                // The callback tells the data service which trade is current, so the service
                // follows the grid's selection.
                SetValue(() => CurrentTradeInfo, value, () =>
                {
                    // A null selection, as after the last trade is deleted, is passed on as an
                    // empty trade id.
                    var tradeId = value == null ? string.Empty : value.TradeId;
                    DataService?.UpdateCurrentTrade(tradeId);
                });
            }
        }

        /// <summary>
        /// Each read of these expression-bodied properties builds a new DelegateCommand. Every
        /// command can execute only while IsReady is true, which OnPreInit clears and OnPostInit
        /// sets again.
        /// </summary>
        public ICommand NewTradeCommand => new DelegateCommand(NewTrade, () => IsReady);

        public ICommand ModifyTradeCommand => new DelegateCommand<GridStrategyInfo>(ModifyTrade, info => IsReady);

        public ICommand DeleteTradeCommand => new DelegateCommand<GridStrategyInfo>(DeleteTrade, info => IsReady);

        public ICommand StartCommand => new DelegateCommand<GridStrategyInfo>(StartTrade, info => IsReady);

        public ICommand StopCommand => new DelegateCommand<GridStrategyInfo>(StopTrade, info => IsReady);

        public ICommand QueryHisEntrustCommand => new DelegateCommand<GridStrategyInfo>(QueryHisEntrust, info => IsReady);

        public ICommand StartAllCommand => new DelegateCommand(StartAll, () => IsReady);

        public ICommand StopAllCommand => new DelegateCommand(StopAll, () => IsReady);

        #endregion

        public GridStrategyViewModel()
        {
            DataService = new GridStrategyDataService();
            TradeInfos = new ObservableCollection<GridStrategyInfo>();
            // OnClosed removes this handler again.
            QuaberixContext.QuoteAdapter.OnPublished += OnSnapshotReceived;
            // int.Parse throws if the constant is not numeric. The value is stamped on every
            // entrust and withdraw as PtEntrustSrc.
            TradeMenuId = int.Parse(Constant.TOOL_GRID_STRATEGY);
        }

        private void OnSnapshotReceived(object sender, QuoteSnapshot snapshot)
        {
            // Linear scan in which only the first trade with a matching code gets the snapshot.
            // CheckTradeCode is handed to the new-trade dialog to flag codes already in the list.
            var info = TradeDictionary.Values.FirstOrDefault(t => t.TradeCode == snapshot.ProdCode);
            info?.HandleSnapshot(snapshot);
        }

        /// <summary>
        /// Turns an order requested by a trade into an API call. EntrustType '0' sends a new
        /// entrust with the order's exchange, code, side, amount and price. '2' sends a withdraw
        /// for the order's EntrustNo. Any other type is dropped. Both requests carry the tool's
        /// entrust way, TradeMenuId as source and the operator station.
        /// </summary>
        private void HandleGridTradeOrder(IGridTradeInfo info, GridTradeOrderEventArgs e)
        {
            var order = e.Order;
            if (order.EntrustType == '0')
            {
                var request = new EntrustRequest(SecuUser);
                request.OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser);
                request.ExchangeType = order.ExchangeType;
                request.StockCode = order.StockCode;
                request.EntrustBs = order.EntrustBS;
                request.EntrustAmount = order.EntrustAmount;
                request.EntrustPrice = order.EntrustPrice;
                request.PtEntrustSrc = this.TradeMenuId;
                request.OpStation = GetOpStation(SecuUser);

                // Only entrusts are recorded with the data service against their order, and this
                // happens before the request is sent. The withdraw request id below is not
                // recorded.
                var requestId = RequestId.New();
                DataService.AddRequest(requestId, order);
                SecuUser.Api.EntrustAsync(request, requestId);
            }
            else if (order.EntrustType == '2')
            {
                var request = new WithdrawRequest(SecuUser)
                {
                    ExchangeType = order.ExchangeType,
                    EntrustNo = order.EntrustNo
                };
                request.OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser);
                request.PtEntrustSrc = this.TradeMenuId;
                request.OpStation = GetOpStation(SecuUser);
                var requestId = RequestId.New();
                SecuUser.SecuApiService.WithdrawAsync(request, requestId);
            }
        }

        /// <summary>
        /// On OK, copies every dialog field into a new trade in Ready progress and wires its order
        /// source and order handler. It then adds the trade to both collections, selects it,
        /// subscribes to its snapshots and fills its long position from current holdings. Cancel or
        /// closing the dialog leaves everything unchanged.
        /// </summary>
        private void NewTrade()
        {
            var vm = new GridStrategyParameterViewModel();
            vm.TradeCodeChecker = CheckTradeCode;
            // The available balance comes from capital info that QueryUser refreshed during
            // initialization.
            vm.EnableBalance = SecuUser.TradeData.CapitalInfo.EnableBalance;
            var result = WindowManager.ShowDialog(vm, null, true);
            if (result.HasValue && result.Value)
            {
                var info = new GridStrategyInfo();
                info.LogPlugin = LogPlugin;
                info.FundAccount = SecuUser.FundAccount;
                info.MarketCode = vm.QuoteCode.MarketCode;
                info.ExchangeType = vm.ExchangeType;
                info.TradeCode = vm.TradeCode;
                info.TradeName = vm.TradeName;
                info.TradeClass = vm.TradeClass;
                info.TradeProgress = GridTradeProgress.Ready;
                var parameter = new GridStrategyParameter();
                parameter.Precision = vm.Precision;
                parameter.PriceStep = vm.PriceStep;
                parameter.AmountStep = vm.AmountStep;
                parameter.MinAmount = vm.MinAmount;
                parameter.MaxAmount = vm.MaxAmount;
                parameter.AmountUnit = vm.AmountUnit;
                parameter.Multiplier = vm.Multiplier;
                parameter.GridValueType = vm.GridValueType;
                parameter.GridValue = vm.GridValue;
                parameter.GridPercent = vm.GridPercent;
                parameter.GridLimit = vm.GridLimit;
                parameter.OrderAmountMode = vm.OrderAmountMode;
                parameter.OrderAmount = vm.OrderAmount;
                parameter.OrderBalance = vm.OrderBalance;
                parameter.ReserveRatio = vm.ReserveRatio;
                parameter.AutoBuildPosition = vm.AutoBuildPosition;
                parameter.BuildAmountMode = vm.BuildAmountMode;
                parameter.EnableBalancePercent = vm.EnableBalancePercent;
                parameter.BuyAmount = vm.BuyAmount;
                parameter.BuyHandicap = vm.BuyHandicap;
                parameter.BuyHandicapOffset = vm.BuyHandicapOffset;
                parameter.WithdrawDelay = vm.WithdrawDelay;
                info.Parameter = parameter;
                // Orders are read through the data service by delegate rather than held by the
                // trade.
                info.GetOrders = DataService.GetOrders;
                info.GridTradeOrderRequired += HandleGridTradeOrder;
                TradeInfos.Add(info);
                TradeDictionary.TryAdd(info.TradeId, info);
                // Selecting the new trade runs the setter's callback, which updates the data
                // service's current trade.
                CurrentTradeInfo = info;
                QuaberixContext.QuoteAdapter.Subscribe(info.TradeCode, info.MarketCode, this, SubscribeType.Snapshot);
                ResetPosition(info);
            }
        }

        /// <summary>
        /// The dialog is seeded from the existing parameter. On OK, the grid, order-size,
        /// position-building and withdraw fields are written back into the same parameter object,
        /// which is edited in place rather than replaced. Precision, price and amount steps, amount
        /// limits, unit and multiplier set at creation stay as they were.
        /// </summary>
        private void ModifyTrade(GridStrategyInfo info)
        {
            var vm = new GridStrategyParameterViewModel(info.Parameter);
            vm.ExchangeType = info.ExchangeType;
            vm.TradeCode = info.TradeCode;
            vm.TradeClass = info.TradeClass;
            var result = WindowManager.ShowDialog(vm, null, true);
            if (result.HasValue && result.Value)
            {
                var parameter = info.Parameter;
                parameter.GridValueType = vm.GridValueType;
                parameter.GridValue = vm.GridValue;
                parameter.GridPercent = vm.GridPercent;
                parameter.GridLimit = vm.GridLimit;
                parameter.OrderAmountMode = vm.OrderAmountMode;
                parameter.OrderAmount = vm.OrderAmount;
                parameter.OrderBalance = vm.OrderBalance;
                parameter.ReserveRatio = vm.ReserveRatio;
                parameter.AutoBuildPosition = vm.AutoBuildPosition;
                parameter.BuildAmountMode = vm.BuildAmountMode;
                parameter.EnableBalancePercent = vm.EnableBalancePercent;
                parameter.BuyAmount = vm.BuyAmount;
                parameter.BuyHandicap = vm.BuyHandicap;
                parameter.BuyHandicapOffset = vm.BuyHandicapOffset;
                parameter.WithdrawDelay = vm.WithdrawDelay;
            }
        }

        /// <summary>
        /// Unsubscribes the trade's quotes, then removes it from both collections. Selection is
        /// reset only when the list becomes empty.
        /// </summary>
        private void DeleteTrade(GridStrategyInfo info)
        {
            QuaberixContext.QuoteAdapter.Subscribe(info.TradeCode, info.MarketCode, this, SubscribeType.UnSubscribe);
            GridStrategyInfo temp;
            TradeDictionary.TryRemove(info.TradeId, out temp);
            TradeInfos.Remove(info);
            if (TradeInfos.Count <= 0)
            {
                CurrentTradeInfo = null;
            }
        }

        private void StartTrade(GridStrategyInfo info)
        {
            info.Start();
        }

        private void StopTrade(GridStrategyInfo info)
        {
            info.Stop();
        }

        /// <summary>
        /// Opens a non-modal window listing the trade's past entrusts, labelled with this tool's
        /// Name.
        /// </summary>
        private void QueryHisEntrust(GridStrategyInfo info)
        {
            var viewModel = new GridTradeHisEntrustViewModel();
            viewModel.TradeType = this.Name;
            viewModel.TradeInfo = info;
            WindowManager.ShowWindow(viewModel);
        }

        /// <summary>
        /// Works over the dictionary, so only trades registered there by id are started.
        /// </summary>
        private void StartAll()
        {
            foreach (var info in TradeDictionary.Values)
            {
                info.Start();
            }
        }

        private void StopAll()
        {
            foreach (var info in TradeDictionary.Values)
            {
                info.Stop();
            }
        }

        /// <summary>
        /// Timing updates are taken only for this view model's own fund account.
        /// </summary>
        protected override void RegisterMessages()
        {
            SubscribeMessage<PreInitMessage>(OnPreInit);
            SubscribeMessage<PostInitMessage>(OnPostInit);
            SubscribeMessage<TimingUpdateMessage>(OnTimingUpdateReceived, message => message.FundAccount == SecuUser.FundAccount);
            base.RegisterMessages();
        }

        /// <summary>
        /// The data service's log and lookup callbacks are set before InitTradeData registers the
        /// user, so they are in place for anything the service does during registration.
        /// </summary>
        protected override async Task InitData()
        {
            LogPlugin.ShowDate = true;
            DataService.LogPlugin = LogPlugin;
            DataService.GetUserTrades = GetUserTrades;
            DataService.GetTradeInfo = GetTradeInfo;
            await InitTradeData();
        }

        /// <summary>
        /// Trade lists are written to JSON for every registered user whatever the readiness. The
        /// data service's own save runs only when IsReady is true, so not between PreInit and
        /// PostInit, where OnPreInit has already saved it.
        /// </summary>
        protected override void SaveData(bool isTimeSave = false)
        {
            SaveTradeData();
            if (IsReady)
            {
                DataService?.SaveData();
            }
            base.SaveData(isTimeSave);
        }

        /// <summary>
        /// Stops every trade and detaches the snapshot handler before the base class closes.
        /// </summary>
        public override void OnClosed()
        {
            foreach (var info in TradeDictionary.Values)
            {
                info.Stop();
            }
            QuaberixContext.QuoteAdapter.OnPublished -= OnSnapshotReceived;
            base.OnClosed();
        }

        /// <summary>
        /// Loading does not select a trade, so the final update runs only if CurrentTradeInfo was
        /// set before this point.
        /// </summary>
        private async Task InitTradeData()
        {
            await QueryUser(SecuUser);
            ResetPosition();
            if (DataService != null && CurrentTradeInfo != null)
            {
                DataService.UpdateCurrentTrade(CurrentTradeInfo.TradeId);
            }
        }

        /// <summary>
        /// Capital info is queried first so EnableBalance is current for the new-trade dialog.
        /// Saved trades come from the file named FundAccount_Name, for example 1001_Grid for
        /// account 1001 and name Grid. They are handed to the data service even when null. A failed
        /// registration logs an error and returns before any trade is added.
        /// </summary>
        private async Task QueryUser(SecuUser user)
        {
            LogPlugin.AddLog("正在获取交易数据...");

            await SecuUser.TradeData.QueryCapitalInfo();

            //已登陆的账号从本地读取交易数据
            var infos = DataHelper.LoadUserToolJsonData<ObservableCollection<GridStrategyInfo>>(string.Format("{0}_{1}", user.FundAccount, this.Name));

            //注册
            var registed = await DataService.RegisterUser(user, infos);
            if (!registed)
            {
                LogPlugin.AddLog(string.Format("账户[{0}]注册数据服务失败", user.FundAccount), TORREBEX.Log.HSLogLevel.Error);
                return;
            }

            if (infos == null)
            {
                //没数据
                return;
            }

            LogPlugin.AddLog(string.Format("账户[{0}]数据获取成功", user.FundAccount));
            // Each loaded trade is wired like a new one, added to both collections, and the list
            // is saved back for this account.
            foreach (var info in infos)
            {
                InitTradeInfo(info);
                TradeDictionary.TryAdd(info.TradeId, info);
                TradeInfos.Add(info);
            }
            SaveTradeData(user);
        }

        /// <summary>
        /// Loaded trades always start Stopped whatever state was saved; only a user command or
        /// OnPostInit's restart list runs them again. The log, order source, order handler and
        /// quote subscription are attached here because the loaded objects arrive without them.
        /// </summary>
        private void InitTradeInfo(GridStrategyInfo info)
        {
            info.LogPlugin = LogPlugin;
            info.TradeStatus = GridTradeStatus.Stopped;
            info.GetOrders = DataService.GetOrders;
            info.GridTradeOrderRequired += HandleGridTradeOrder;
            QuaberixContext.QuoteAdapter.Subscribe(info.TradeCode, info.MarketCode, this, SubscribeType.Snapshot);
        }

        /// <summary>
        /// Writes one file per user registered with the data service, each holding only that
        /// account's trades from TradeInfos.
        /// </summary>
        private void SaveTradeData()
        {
            foreach (var pair in DataService.Users)
            {
                SaveTradeData(pair.Value);
            }
        }

        private void SaveTradeData(IUser user)
        {
            var trades = TradeInfos.Where(t => t.FundAccount == user.FundAccount).ToList();
            DataHelper.SaveUserToolJsonData(string.Format("{0}_{1}", user.FundAccount, this.Name), trades);
        }

        /// <summary>
        /// Returns true when no trade in the list uses the code. For example, with a trade on
        /// 600000, checking 600000 gives false. Matching is by code alone, ignoring exchange and
        /// account.
        /// </summary>
        private bool CheckTradeCode(string code)
        {
            return !TradeInfos.Any(info => info.TradeCode == code);
        }

        /// <summary>
        /// Callback for the data service: ids of this account's trades, in list order.
        /// </summary>
        private List<string> GetUserTrades(IUser user)
        {
            return TradeInfos.Where(info => info.FundAccount == user.FundAccount).Select(info => info.TradeId).ToList();
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        private GridStrategyInfo GetTradeInfo(string tradeId)
        {
            return TradeDictionary.ContainsKey(tradeId) ? TradeDictionary[tradeId] : null;
        }

        /// <summary>
        /// Refreshes the long position of every trade in the list.
        /// </summary>
        private void ResetPosition()
        {
            foreach (var info in TradeInfos)
            {
                ResetPosition(info);
            }
        }

        /// <summary>
        /// Option trades are skipped. The first position with the same exchange and code supplies
        /// the current and enable amounts. With no match, the trade's previous amounts are left as
        /// they are.
        /// </summary>
        private void ResetPosition(GridStrategyInfo info)
        {
            if (info.TradeClass == GridTradeClass.Option)
            {
                return;
            }
            var position = SecuUser.TradeData.PositionInfos.FirstOrDefault(p => p.ExchangeType == info.ExchangeType && p.StockCode == info.TradeCode);
            if (position != null)
            {
                info.LongHoldAmount = position.CurrentAmount;
                info.LongEnableAmount = position.EnableAmount;
            }
        }

        /// <summary>
        /// Clears IsReady so commands are disabled, then stops the running trades and remembers
        /// them, and finally saves and clears the data service cache.
        /// </summary>
        private void OnPreInit(PreInitMessage message)
        {
            IsReady = false;
            LogPlugin.AddLog("正在停止网格交易");
            // ToList fixes the selection now. A lazy query would be evaluated again in OnPostInit
            // after Stop had changed TradeStatus, and would then find nothing to restart.
            runningTradeInfos = TradeDictionary.Values.Where(i => i.TradeStatus == GridTradeStatus.Running).ToList();
            if (runningTradeInfos != null)
            {
                foreach (var info in runningTradeInfos)
                {
                    info.Stop();
                }
            }

            //保存交易数据
            DataService.SaveData();
            DataService.ClearCache();
        }

        /// <summary>
        /// Reloads the trades grouped by fund account for each registered user. A failed reload
        /// logs an error and returns early, leaving IsReady false and the remembered trades
        /// stopped. On success, the selection is pushed to the service again, the remembered trades
        /// restart and the commands become available.
        /// </summary>
        private async void OnPostInit(PostInitMessage message)
        {
            LogPlugin.AddLog("初始化交易数据完成，开始交易");
            foreach (var group in TradeDictionary.Values.GroupBy(info => info.FundAccount))
            {
                var user = DataService.Users[group.Key];
                var reloaded = await DataService.Reload((SecuUser)user, group);
                if (!reloaded)
                {
                    LogPlugin.AddLog("交易数据重新加载失败", TORREBEX.Log.HSLogLevel.Error);
                    return;
                }
            }
            if (CurrentTradeInfo != null)
            {
                DataService.UpdateCurrentTrade(CurrentTradeInfo.TradeId);
            }
            if (runningTradeInfos != null && runningTradeInfos.Count() > 0)
            {
                foreach (var info in runningTradeInfos)
                {
                    info.Start();
                }
            }
            LogPlugin.AddLog("检查快速下单设置");
            IsReady = true;
        }

        /// <summary>
        /// Refreshes positions of all trades from the account's current holdings on each timing
        /// update.
        /// </summary>
        private void OnTimingUpdateReceived(TimingUpdateMessage message)
        {
            ResetPosition();
        }
    }
}
