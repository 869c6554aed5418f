/*
 * Holds the stock, futures and option position monitors and the commands that create, start and
 * stop grid monitor items inside the GridTrade container. SetContainer must run first. It binds
 * each monitor to whichever accounts the container returns, and for futures and options it starts
 * background loops that poll the contract lists until they are filled. TradePrepareCommand shows a
 * settings dialog. On confirmation, AddMonitorItem builds a typed item, seeds its trigger
 * directions and positions from the monitors' hold snapshots, registers it and subscribes it. The
 * all-start and all-stop commands walk every registered item after a Yes/No prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SELLAFEN;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using System.Dynamic;
using System.Windows;
using Newtonsoft.Json;
using QUABERIX.Common.Models;
using SELLAFEN.DataCenter;
using SELLAFEN.GridTrade.Themes;
using System.Threading;
using TORREBEX.Log;
using DevExpress.Xpf.Core;

namespace SELLAFEN.GridTrade
{
    /// <summary>
    /// Properties are stored through the base class's GetValue/SetValue, keyed by the expression
    /// that names each property.
    /// </summary>
    public class GTGeneral : Region
    {
        /// <summary>
        /// The flags start false so that the first SetContainer call launches the contract-polling
        /// tasks; the monitors are created here so SetContainer can bind them straight away.
        /// </summary>
        public GTGeneral()
        {
            IsStockInit = false;
            IsFutuInit = false;
            IsOptionInit = false;
            StockInfoMonitor = new StockInfoMonitor();
            FutureInfoMonitor = new FutureInfoMonitor();
            OptionInfoMonitor = new OptionInfoMonitor();
        }

        public StockInfoMonitor StockInfoMonitor
        {
            get { return GetValue(() => StockInfoMonitor); }
            set { SetValue(() => StockInfoMonitor, value); }
        }

        public FutureInfoMonitor FutureInfoMonitor
        {
            get { return GetValue(() => FutureInfoMonitor); }
            set { SetValue(() => FutureInfoMonitor, value); }
        }

        public OptionInfoMonitor OptionInfoMonitor
        {
            get { return GetValue(() => OptionInfoMonitor); }
            set { SetValue(() => OptionInfoMonitor, value); }
        }

        public bool IsStockInit
        {
            get { return GetValue(() => IsStockInit); }
            set { SetValue(() => IsStockInit, value); }
        }

        /// <summary>
        /// Besides marking the futures account as bound, this flag keeps a repeated SetContainer
        /// call from starting a second futures polling task.
        /// </summary>
        public bool IsFutuInit
        {
            get { return GetValue(() => IsFutuInit); }
            set { SetValue(() => IsFutuInit, value); }
        }

        /// <summary>
        /// Same role as IsFutuInit, but for the stock-option account and its option-code polling
        /// task.
        /// </summary>
        public bool IsOptionInit
        {
            get { return GetValue(() => IsOptionInit); }
            set { SetValue(() => IsOptionInit, value); }
        }

        /// <summary>
        /// The getter builds a new RelayCommand on every read; the dialog settings travel as an
        /// ExpandoObject.
        /// </summary>
        [JsonIgnore]
        public ICommand TradePrepareCommand => new RelayCommand(() =>
        {
            dynamic settings = new ExpandoObject();
            settings.ResizeMode = ResizeMode.NoResize;
            settings.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            settings.Title = "报单组设置";

            // Throws InvalidCastException if the container is not a GridTrade.
            GridTrade gridTrade = (GridTrade)Container;

            // The new setting is stored on gridTrade before the dialog opens, so AddMonitorItem
            // reads gridTrade.TradePrepareSetting and manager as the same object.
            gridTrade.TradePrepareSetting = new GTTradePrepareSetting();
            var manager = gridTrade.TradePrepareSetting;

            manager.SetContainer(gridTrade);

            // ShowDialog yields a bool?; only true adds an item, while false or null runs the
            // setting's optional Action on a thread-pool task.
            var result = WindowHelper.ShowDialog(gridTrade.WindowType, manager, GridTradeThemeKeys.GTTradePrepareSettingTemplateKey, settings, gridTrade.Owner);

            if (result == true)
            {
                AddMonitorItem(gridTrade, manager);
            }
            else
            {
                if (manager.Action != null)
                {
                    Task.Factory.StartNew(() => manager.Action());
                }
            }
        });

        /// <summary>
        /// Order matters: the item is typed and given an account, then filled from the setting,
        /// then its triggers are built and directed, then positions are imported, then it is
        /// registered and finally subscribed.
        /// </summary>
        private void AddMonitorItem(GridTrade gridTrade, GTTradePrepareSetting manager)
        {
            GTMonitorItem monitorItem = null;


            // Stock and StockOption underlyings both produce a stock item on the Stock account;
            // for any type not listed, monitorItem stays null and the SetContainer call below
            // throws NullReferenceException.
            if (gridTrade.TradePrepareSetting.UnderlyingCodeType == UnderlyingTypeEnum.Stock || gridTrade.TradePrepareSetting.UnderlyingCodeType == UnderlyingTypeEnum.StockOption)
            {
                monitorItem = new GTStockMonitorItem();
                monitorItem.TradeAccount = gridTrade.GetAccount(OptionGroupAccountType.Stock);
            }
            else if (gridTrade.TradePrepareSetting.UnderlyingCodeType == UnderlyingTypeEnum.Futures)
            {
                monitorItem = new GTFuturesMonitorItem();
                monitorItem.TradeAccount = gridTrade.GetAccount(OptionGroupAccountType.Futures);
            }
            else if (gridTrade.TradePrepareSetting.UnderlyingCodeType == UnderlyingTypeEnum.Option)
            {
                // ConfirmIsStockOption decides from the market code whether the option trades on
                // the StockOption account or the Futures account.
                monitorItem = new GTOptionMonitorItem();
                (monitorItem as GTOptionMonitorItem).ConfirmIsStockOption(manager.MarketCode);

                (monitorItem as GTOptionMonitorItem).OrderMarket = manager.OrderMarket;

                if ((monitorItem as GTOptionMonitorItem).IsStockOption == true)
                {
                    monitorItem.TradeAccount = gridTrade.GetAccount(OptionGroupAccountType.StockOption);
                }
                else
                {
                    monitorItem.TradeAccount = gridTrade.GetAccount(OptionGroupAccountType.Futures);
                }
            }

            monitorItem.SetContainer(gridTrade);
            monitorItem.TradePrepareSetting = manager;

            monitorItem.IsAllowEditor = true;
            // Requires a selected snapshot; its trade sections are copied into a new list.
            monitorItem.tradeSections = manager.SelectedSnapshot.MarketInfo.TradeSections.ToList();
            monitorItem.UnderlyingCode = monitorItem.TradePrepareSetting.MonitorCode;
            monitorItem.UnderlyingName = monitorItem.TradePrepareSetting.StockName;
            // Market keeps only the text before the first dot, so "AB.CD" gives "AB"; a code with
            // no dot is kept whole.
            monitorItem.Market = monitorItem.TradePrepareSetting.MarketCode.Split('.')[0];
            monitorItem.OrderCode = monitorItem.TradePrepareSetting.OrderCode;

            // InitTriggerList and then Init run before the direction loop, which reads TriggerList
            // after both calls.
            monitorItem.InitTriggerList();

            monitorItem.Init();

            // Direction follows the trigger's side of the initial grid value. With InitGridValue
            // 10, a TriggerValue of 10.5 becomes Sell, 9.5 becomes Buy, and exactly 10 gets no
            // direction (null).
            foreach (var gTTriggerItem in monitorItem.TriggerList)
            {
                if (gTTriggerItem.TriggerValue > gTTriggerItem.InitGridValue)
                {
                    gTTriggerItem.BSDirection = EntrustBS.Sell;
                }
                else if (gTTriggerItem.TriggerValue == gTTriggerItem.InitGridValue)
                {
                    gTTriggerItem.BSDirection = null;
                }
                else
                {
                    gTTriggerItem.BSDirection = EntrustBS.Buy;
                }

                // Every trigger gets this flag, whatever its direction.
                gTTriggerItem.HandicapIsModify = true;
            }

            // A new item always starts stopped, with its button text set to "开始" (start) and its
            // display refreshed to match.
            monitorItem.RunStatus = RunOpertor.Stop;
            monitorItem.Opertor = "开始";
            monitorItem.ChangeShow(monitorItem.RunStatus);

            //汇入持仓
            if (gridTrade.TradePrepareSetting.UnderlyingCodeType == UnderlyingTypeEnum.Option)
            {
                // Option long side is the hold record with HoldType 0; when no record matches,
                // every position is 0. The current long hold is zeroed and the previous long hold
                // takes the enable amount.
                var optionInfo = OptionInfoMonitor.HoldInfos.Where(s => s.OptionCode == monitorItem.OrderCode && s.HoldType == 0).FirstOrDefault();
                monitorItem.AvailablePosition = optionInfo == null ? 0 : optionInfo.EnableAmount;
                monitorItem.Position = optionInfo == null ? 0 : optionInfo.HoldAmount;

                (monitorItem as GTOptionMonitorItem).NowLongHold = 0;

                (monitorItem as GTOptionMonitorItem).LastlongHold = optionInfo == null ? 0 : optionInfo.EnableAmount;

                // The short side uses the Short hold record, filling the sell positions the same
                // way.
                optionInfo = OptionInfoMonitor.HoldInfos.Where(s => s.OptionCode == monitorItem.OrderCode && s.HoldType == OptionHoldDirection.Short).FirstOrDefault();
                monitorItem.SellAvailablePosition = optionInfo == null ? 0 : optionInfo.EnableAmount;
                monitorItem.SellPosition = optionInfo == null ? 0 : optionInfo.HoldAmount;

                (monitorItem as GTFuturesMonitorItem).NoShortHold = 0;

                (monitorItem as GTFuturesMonitorItem).LastShortHold = optionInfo == null ? 0 : optionInfo.EnableAmount;
            }
            else if (gridTrade.TradePrepareSetting.UnderlyingCodeType == UnderlyingTypeEnum.Futures)
            {
                // Futures: the Buy record gives the long positions, splitting today's enable
                // amount (NowLongHold) from the older enable amount (LastlongHold).
                var futuureInfo = FutureInfoMonitor.HoldInfos.Where(s => s.ContractCode == monitorItem.OrderCode && s.EntrustBS == EntrustBS.Buy).FirstOrDefault();
                monitorItem.AvailablePosition = futuureInfo == null ? 0 : futuureInfo.EnableAmount;
                monitorItem.Position = futuureInfo == null ? 0 : futuureInfo.HoldAmount;

                (monitorItem as GTFuturesMonitorItem).NowLongHold = futuureInfo == null ? 0 : futuureInfo.TodayEnableAmount;

                (monitorItem as GTFuturesMonitorItem).LastlongHold = futuureInfo == null ? 0 : futuureInfo.OldEnableAmount;

                // The Sell record fills the short-side fields with the same today/older split.
                futuureInfo = FutureInfoMonitor.HoldInfos.Where(s => s.ContractCode == monitorItem.OrderCode && s.EntrustBS == EntrustBS.Sell).FirstOrDefault();
                monitorItem.SellAvailablePosition = futuureInfo == null ? 0 : futuureInfo.EnableAmount;
                monitorItem.SellPosition = futuureInfo == null ? 0 : futuureInfo.HoldAmount;

                (monitorItem as GTFuturesMonitorItem).NoShortHold = futuureInfo == null ? 0 : futuureInfo.TodayEnableAmount;

                (monitorItem as GTFuturesMonitorItem).LastShortHold = futuureInfo == null ? 0 : futuureInfo.OldEnableAmount;
            }
            else
            {
                // Stock positions match on UnderlyingCode, not OrderCode, and use CurrentAmount
                // for Position; if HoldInfos is null, the positions are left unset.
                if (StockInfoMonitor.HoldInfos != null)
                {
                    var stockInfo = StockInfoMonitor.HoldInfos.Where(s => s.StockCode == monitorItem.UnderlyingCode).FirstOrDefault();
                    monitorItem.AvailablePosition = stockInfo == null ? 0 : stockInfo.EnableAmount;
                    monitorItem.Position = stockInfo == null ? 0 : stockInfo.CurrentAmount;
                }
            }

            // The item is added and then made current; the lines below reach it through
            // MonitorManagerRegion.MonitorItem.
            gridTrade.MonitorManagerRegion.MonitorItems.Add(monitorItem);
            gridTrade.MonitorManagerRegion.MonitorItem = monitorItem;

            // The deal-import setting takes code, name, market code and type from the prepare
            // setting, plus a back-reference to the item and the container.
            gridTrade.MonitorManagerRegion.MonitorItem.DealImportSetting.StockCode = monitorItem.TradePrepareSetting.MonitorCode;
            gridTrade.MonitorManagerRegion.MonitorItem.DealImportSetting.StockName = monitorItem.TradePrepareSetting.StockName;
            gridTrade.MonitorManagerRegion.MonitorItem.DealImportSetting.MarketCode = monitorItem.TradePrepareSetting.MarketCode;
            gridTrade.MonitorManagerRegion.MonitorItem.DealImportSetting.UnderlyingCodeType = monitorItem.TradePrepareSetting.UnderlyingCodeType;
            gridTrade.MonitorManagerRegion.MonitorItem.DealImportSetting.MonitorItem = monitorItem;
            gridTrade.MonitorManagerRegion.MonitorItem.DealImportSetting.SetContainer(gridTrade);

            // Subscribe comes last, after positions and settings are in place.
            gridTrade.MonitorManagerRegion.MonitorItem.Subscribe();
        }

        [JsonIgnore]
        public ICommand AllStartCommand => new RelayCommand(() =>
        {
            // Locks this instance, the same lock SetContainer takes.
            lock (this)
            {
                GridTrade gridTrade = (GridTrade)Container;

                // With no items the command returns without showing the prompt.
                if (gridTrade.MonitorManagerRegion.MonitorItems.Count == 0)
                {
                    return;
                }

                MessageBoxResult result = gridTrade.MessageBox.Show("确定开始所有交易吗", "确认", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    foreach (GTMonitorItem monitorItem in gridTrade.MonitorManagerRegion.MonitorItems)
                    {
                        // Items without an OrderCode, or already running, are skipped, so Start is
                        // called at most once per item per run of this command.
                        if (string.IsNullOrEmpty(monitorItem.OrderCode) || monitorItem.RunStatus == RunOpertor.Start)
                        {
                            continue;
                        }
                        monitorItem.RunStatus = RunOpertor.Start;
                        monitorItem.Opertor = "停止";
                        monitorItem.ChangeShow(monitorItem.RunStatus);
                        monitorItem.Start();
                        // One log line is written per item started.
                        gridTrade.LogRegion.AddLog(monitorItem.UnderlyingCode + "开始交易", HSLogLevel.Info);
                    }
                    gridTrade.MonitorManagerRegion.MonitorItem = gridTrade.MonitorManagerRegion.MonitorItem;
                }
            }
        });

        [JsonIgnore]
        public ICommand AllStopCommand => new RelayCommand(() =>
        {
            GridTrade gridTrade = (GridTrade)Container;

            if (gridTrade.MonitorManagerRegion.MonitorItems.Count == 0)
            {
                return;
            }

            MessageBoxResult result = gridTrade.MessageBox.Show("确定停止所有交易吗", "确认", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                // Every item is set to stopped and Stop is called on it, including items that were
                // not running.
                foreach (GTMonitorItem monitorItem in gridTrade.MonitorManagerRegion.MonitorItems)
                {
                    monitorItem.RunStatus = RunOpertor.Stop;
                    monitorItem.Opertor = "开始";
                    monitorItem.ChangeShow(monitorItem.RunStatus);
                    monitorItem.Stop();
                    gridTrade.LogRegion.AddLog(monitorItem.UnderlyingCode + "停止交易", HSLogLevel.Info);
                }
            }
        });

        /// <summary>
        /// 期货合约
        /// </summary>
        public List<ContractCodeQueryResponse> FutureCodes { get; set; }

        /// <summary>
        /// 期权合约
        /// </summary>
        public List<OptionCodeItem> StockOptionCodes { get; set; }

        /// <summary>
        /// The base call runs first so Container is set. The container must be a QCControl, and
        /// each monitor is bound only if its account exists.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);

            lock (this)
            {
                var account = ((QCControl)container).GetAccount(OptionGroupAccountType.Stock);
                if (account != null)
                {
                    // The stock monitor has no polling task; the flag only records that its
                    // account was bound.
                    IsStockInit = true;
                    StockInfoMonitor.SetContainer(container);
                    StockInfoMonitor.SetAccount(account);
                }

                account = ((QCControl)container).GetAccount(OptionGroupAccountType.Futures);
                if (account != null)
                {
                    FutureInfoMonitor.SetContainer(container);
                    FutureInfoMonitor.SetAccount(((QCControl)container).GetAccount(OptionGroupAccountType.Futures));

                    // The polling task starts only on the first binding; IsFutuInit is set right
                    // after, so a later call skips it.
                    if (!IsFutuInit)
                    {
                        Task.Factory.StartNew(() =>
                         {
                             // Queries at once, then every 500 ms, until a non-empty list arrives;
                             // until then FutureCodes may still be null. The loop also sleeps once
                             // after a successful query.
                             while (FutureCodes == null || FutureCodes.Count == 0)
                             {
                                 FutureCodes = SELLAFENContext.EntrustData.QueryAllContractCode();
                                 Thread.Sleep(500);
                             }
                         });
                    }
                    IsFutuInit = true;
                }

                account = ((QCControl)container).GetAccount(OptionGroupAccountType.StockOption);
                if (account != null)
                {
                    OptionInfoMonitor.SetContainer(container);
                    OptionInfoMonitor.SetAccount(((QCControl)container).GetAccount(OptionGroupAccountType.StockOption));

                    // Option codes are polled the same way, looping until QueryOptionCodes returns
                    // a non-empty list.
                    if (!IsOptionInit)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            while (StockOptionCodes == null || StockOptionCodes.Count == 0)
                            {
                                StockOptionCodes = SELLAFENContext.EntrustData.QueryOptionCodes();
                                Thread.Sleep(500);
                            }
                        });
                    }
                    IsOptionInit = true;
                }
            }
        }

        /// <summary>
        /// The null-conditional calls skip a monitor that was set to null through its public
        /// setter.
        /// </summary>
        public override void OnClosed()
        {
            StockInfoMonitor?.OnClosed();

            FutureInfoMonitor?.OnClosed();
        }
    }
}
