/*
 * Manages one pair of accounts, a counterparty account and a CTP account, and loads, restores and
 * saves portfolio monitoring state stored under that pair. AccountChanged collects both accounts
 * and calls OnOpened once the pair is complete. OnOpened builds the general and capital regions,
 * reads the saved status, fetches contract codes, loads the portfolio manager, and then loads the
 * monitor. The monitor's items are rewired, cleared of stale orders and subscribed again. OnClosed
 * stamps the close date and writes the monitor, manager and status back under the same key, and
 * swapping an account runs close and then open again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;
using QUABERIX.Component.Quote;
using ModulusFE;
using System.Threading;


namespace SELLAFEN.AlphaTrade
{
    /// <summary>
    /// Keeps both accounts in private fields and the child regions in dependency properties. Every
    /// Load and Save here uses the key portfolio account ID + "_" + client account ID, with a
    /// section named manager, monitor or status, so each account pair has its own saved state.
    /// </summary>
    public class AlphaTrade : QCControl
    {

        #region 依赖属性

        /// <summary>
        /// As dependency properties these values can only be read or written on the control's own
        /// thread, which is why the wrappers below route every access through the Dispatcher.
        /// </summary>
        public static readonly DependencyProperty GeneralProperty = DependencyProperty.Register("General", typeof(ATGeneral), typeof(AlphaTrade));

        public static readonly DependencyProperty PortfolioManagerProperty = DependencyProperty.Register("PortfolioManager", typeof(ATPortfolioManager), typeof(AlphaTrade));

        public static readonly DependencyProperty PortfolioMonitorRegionProperty = DependencyProperty.Register("PortfolioMonitorRegion", typeof(ATPortfolioMonitor), typeof(AlphaTrade));

        public static readonly DependencyProperty CapitalMonitorRegionProperty = DependencyProperty.Register("CapitalMonitorRegion", typeof(ATCapitalMonitor), typeof(AlphaTrade));

        #endregion

        #region local varible
        /// <summary>
        /// Filled by the polling loop in InitData, which keeps whatever the last query returned, so
        /// the list may still be null or empty after loading.
        /// </summary>
        private List<ContractCodeQueryResponse> m_ContractCodes;
        public List<ContractCodeQueryResponse> ContractCodes
        {
            get { return this.m_ContractCodes; }
            private set
            {
                this.m_ContractCodes = value;
            }
        }


        /// <summary>
        /// Found by name in the control template by InitWireChart; each chart stays null if the
        /// template has no part of that name, and setTimeSharingWireChart then configures none of
        /// the three.
        /// </summary>
        public QuaberixQuoteSpreadsChartByTick TimeSharingWireChart { get; set; }

        public QuaberixQuoteCustomChart DeviationCurveChart { get; set; }

        public QuaberixQuoteSpreadsChartByTick PortfolioMatchingSpreadChart { get; set; }


        /// <summary>
        /// Loaded from the saved status. While true, RemoveDiscardData clears orders even on a
        /// same-day reopen. OnOpened sets it to false after loading, and OnClosed also clears it
        /// when the saved close date is not today.
        /// </summary>
        private bool m_first_open = false;

        public List<string> TransferIdList { get; set; }

        /// <summary>
        /// True only when InitData loaded a saved portfolio manager. InitData4 restores saved
        /// monitor items only when this is set; otherwise it marks every portfolio not trading.
        /// </summary>
        private bool m_has_data = false;

        /// <summary>
        /// Time of the last close, read by InitAlphaTradeData and set by OnClosed; both OnClosed
        /// and RemoveDiscardData compare its date with today's. It holds DateTime's default until a
        /// status is loaded.
        /// </summary>
        private DateTime m_close_date;
        #endregion


        #region property shortcut


        /// <summary>
        /// Dispatcher.Invoke blocks the caller until the dispatcher has run the delegate, so
        /// callers on any thread get the stored value. Reads run at Send priority; writes use
        /// Invoke's default priority.
        /// </summary>
        public ATGeneral General
        {
            get
            {
                ATGeneral general = null;
                this.Dispatcher.Invoke(() =>
                {
                    general = (ATGeneral)this.GetValue(GeneralProperty);
                }, DispatcherPriority.Send);

                return general;
            }
            set
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.SetValue(GeneralProperty, value);
                });
            }
        }

        public ATPortfolioManager PortfolioManager
        {
            get
            {
                ATPortfolioManager manager = null;
                this.Dispatcher.Invoke(() =>
                {
                    manager = (ATPortfolioManager)this.GetValue(PortfolioManagerProperty);
                }, DispatcherPriority.Send);

                return manager;
            }
            set
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.SetValue(PortfolioManagerProperty, value);
                });
            }
        }

        public ATPortfolioMonitor PortfolioMonitorRegion
        {
            get
            {
                ATPortfolioMonitor monitor = null;

                this.Dispatcher.Invoke(() =>
                {
                    monitor = (ATPortfolioMonitor)this.GetValue(PortfolioMonitorRegionProperty);
                }, DispatcherPriority.Send);


                return monitor;
            }
            set
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.SetValue(PortfolioMonitorRegionProperty, value);
                });
            }
        }


        /// <summary>
        /// Unlike the other three getters, this one reads at the dispatcher's default priority
        /// rather than at Send.
        /// </summary>
        public ATCapitalMonitor CapitalMonitorRegion
        {
            get
            {
                ATCapitalMonitor monitor = null;
                this.Dispatcher.Invoke(() =>
                {
                    monitor = (ATCapitalMonitor)this.GetValue(CapitalMonitorRegionProperty);
                });

                return monitor;
            }
            set
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.SetValue(CapitalMonitorRegionProperty, value);
                });
            }
        }

        #endregion

        #region private account
        /// <summary>
        /// Set by AccountChanged: the portfolio account from a CounterPartyAccount and the client
        /// account from a CtpAccount. OnOpened loads nothing until both are non-null, and their IDs
        /// form the storage key.
        /// </summary>
        private Account m_portfolio_account;
        private Account m_client_account;

        #endregion


        /// <summary>
        /// Points the default style key at this type, so the theme style for AlphaTrade supplies
        /// the template in which InitWireChart looks up its named charts.
        /// </summary>
        static AlphaTrade()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AlphaTrade), new FrameworkPropertyMetadata(typeof(AlphaTrade)));
        }

        /// <summary>
        /// Serialises OnOpened, which runs both on the call that completes the account pair and
        /// after an account swap. OnClosed takes no lock.
        /// </summary>
        private Object lockFlag = new Object();
        /// <summary>
        /// The load steps run in a fixed order. InitAlphaTradeData must come before InitData4
        /// because RemoveDiscardData reads the close date and first-open flag it loads. InitData
        /// must also precede InitData4, which relies on m_has_data and PortfolioManager.
        /// </summary>
        protected override void OnOpened()
        {
            lock (lockFlag)
            {
                // This is a static DevExpress switch, so it affects every grid data controller in
                // the process, not just this control.
                DevExpress.Xpf.Core.DXGridDataController.DisableThreadingProblemsDetection = true;
                // Until both accounts are known there is no storage key, so nothing is loaded.
                if (m_portfolio_account == null) return;
                if (m_client_account == null) return;

                InitGeneral();

                //创建服务
                InitCapitalMonitor();

                InitAlphaTradeData();

                InitData();

                InitData4();

                // Reset only after InitData4 has used it, so the saved flag affects this one load.
                m_first_open = false;

                IsBusy = false;
            }
        }

        /// <summary>
        /// Saves the monitor and manager first, then the status, and only then lets the three
        /// regions close.
        /// </summary>
        protected override void OnClosed()
        {
            // Entrusts and trades of this day are kept for a same-day reopen; on a later day the
            // saved close date alone marks them stale for RemoveDiscardData.
            if (DateTimeHelper.DateTimeToLongDate(this.m_close_date) != DateTimeHelper.DateTimeToLongDate(DateTime.Now))
            {
                this.m_first_open = false;
            }
            // Example: closing at 15:10 and reopening at 15:30 the same day keeps the orders,
            // while reopening the next morning clears them in RemoveDiscardData.
            this.m_close_date = DateTime.Now;

            SaveData();
            SaveAlphaTradeData();
            if (General != null) General.OnClosed();
            if (this.CapitalMonitorRegion != null) this.CapitalMonitorRegion.OnClosed();
            if (this.PortfolioMonitorRegion != null) this.PortfolioMonitorRegion.OnClosed();
        }

        /// <summary>
        /// Each open replaces the region with a new instance attached to this container;
        /// InitCapitalMonitor does the same for the capital region.
        /// </summary>
        private void InitGeneral()
        {
            General = new ATGeneral();
            General.SetContainer(this);
        }

        private void InitCapitalMonitor()
        {
            CapitalMonitorRegion = new ATCapitalMonitor();
            CapitalMonitorRegion.SetContainer(this);
        }

        /// <summary>
        /// Blocks the calling thread while it polls for contract codes. It then loads the saved
        /// manager or creates a new one, and records in m_has_data whether saved data existed.
        /// </summary>
        private void InitData()
        {

            this.BusyText = "正在获取合约代码...";
            // Each pass queries, sleeps 500 ms and counts. The loop ends as soon as a non-empty
            // list is held, or on the sixth pass when times reaches 6, which is above 5. Loading
            // therefore waits for at most six queries and about three seconds of sleep, and then
            // continues with whatever it has.
            var times = 0;
            while (ContractCodes == null || ContractCodes.Count == 0)
            {
                ContractCodes = SELLAFEN.DataCenter.SELLAFENContext.EntrustData.QueryAllContractCode();
                System.Threading.Thread.Sleep(500);
                times++;
                if (times > 5)
                {
                    this.LogRegion.AddLog("未能获取合约代码", TORREBEX.Log.HSLogLevel.Error);
                    break;
                }
            }

            this.BusyText = "加载投资组合...";
            #region init PortfolioManger
            try
            {
                var path = System.IO.Path.Combine(this.GetRootPath(m_portfolio_account.AccountID + this.m_client_account.AccountID), "manager");
                // Reads this account pair's manager from the manager section; a null result means
                // nothing was saved.
                var manager = SELLAFEN.DataCenter.SELLAFENContext.EntrustData.Load<ATPortfolioManager>(m_portfolio_account.AccountID + "_" + this.m_client_account.AccountID, ATPortfolioMonitor._fileName, "manager");
                if (manager == null)
                {
                    manager = new ATPortfolioManager();
                    this.m_has_data = false;
                }
                else
                {
                    this.m_has_data = true;
                }

                manager.SetContainer(this);
                PortfolioManager = manager;
            }
            catch
            {
                // If loading throws, an empty manager is used and m_has_data stays false, so
                // InitData4 restores no items.
                PortfolioManager = new ATPortfolioManager();
                this.PortfolioManager.SetContainer(this);
                this.m_has_data = false;
                this.LogRegion.AddLog("未能获取基本设置", TORREBEX.Log.HSLogLevel.Error);
            }
            #endregion
        }

        private void InitWireChart()
        {
            // A missing template part leaves its property null. The info-panel handler is attached
            // only when the deviation chart exists, and the series are configured last.
            this.TimeSharingWireChart = this.Template.FindName("TimeSharingWireChart", this) as QuaberixQuoteSpreadsChartByTick;
            this.DeviationCurveChart = this.Template.FindName("DeviationCurveChart", this) as QuaberixQuoteCustomChart;
            if (DeviationCurveChart != null)
            {
                this.DeviationCurveChart.InfoPanelUpdated += new EventHandler<InfoPanelUpdatedEventArgs>(DeviationCurveChart_InfoPanelUpdated);
            }
            this.PortfolioMatchingSpreadChart = this.Template.FindName("PortfolioMatchingSpreadChart", this) as QuaberixQuoteSpreadsChartByTick;
            setTimeSharingWireChart();
        }

        /// <summary>
        /// 持仓匹配
        /// </summary>
        private void InitData4()
        {
            // Restores the monitor saved for this account pair or starts an empty one. When a
            // saved manager was also found, it rebuilds each item from the manager's portfolios.
            // Any exception drops all items and marks every portfolio not trading.
            this.BusyText = "正在载入持仓合约...";

            this.InitWireChart();

            var path = System.IO.Path.Combine(this.GetRootPath(m_portfolio_account.AccountID + this.m_client_account.AccountID), "monitor");
            // Uses the same key as the manager but the monitor section.
            PortfolioMonitorRegion = SELLAFEN.DataCenter.SELLAFENContext.EntrustData.Load<ATPortfolioMonitor>(m_portfolio_account.AccountID + "_" + this.m_client_account.AccountID, ATPortfolioMonitor._fileName, "monitor");
            if (PortfolioMonitorRegion == null)
            {
                PortfolioMonitorRegion = new ATPortfolioMonitor();
            }
            PortfolioMonitorRegion.SetContainer(this);
            try
            {
                System.Threading.Thread.Sleep(200);

                if (this.m_has_data)
                {
                    foreach (var item in PortfolioMonitorRegion.MonitorItems)
                    {
                        // Runs first, so stale orders are gone before the item is set up and
                        // subscribed again.
                        RemoveDiscardData(item);


                        // Points each sub-monitor back at the item that owns it before any of them
                        // is used below.
                        item.BuyingMonitor.ParentMonitor = item;
                        item.SellingMonitor.ParentMonitor = item;
                        item.TransferringMonitor.ParentMonitor = item;

                            // Only items whose Id matches a portfolio in the manager go through
                            // Setting, Update and Subscribe. Other items skip these steps but
                            // still get ReLoad in the second pass.
                            var portfolio = this.PortfolioManager.Portfolios.FirstOrDefault(p => p.Id == item.Id);
                            if (portfolio != null)
                            {
                                item.Setting();
                                item.Update();

                                //买卖切换初始化
                                if (item.TransferringMonitor != null)
                                {
                                    item.TransferringMonitor.GetTargetCombinationCollection();
                                    if (item.TransferringMonitor.TargetPortfolio != null)
                                    {
                                        // Replaces the saved target with the item that has the
                                        // same Id in the monitor just loaded, so both refer to one
                                        // object in MonitorItems. The target becomes null when no
                                        // item has that Id.
                                        item.TransferringMonitor.TargetPortfolio = this.PortfolioMonitorRegion.MonitorItems.Where(p => p.Id == item.TransferringMonitor.TargetPortfolio.Id).FirstOrDefault();
                                        item.TransferringMonitor.InitTransferring(portfolio);
                                        item.TransferringMonitor.UpdateBuyMarketValue(null);
                                        item.TransferringMonitor.UpdateBuyHedgingMarketValue(null);
                                        item.TransferringMonitor.UpdateBuyExposure();
                                    }

                                    // The pause before subscribing depends on size: a portfolio
                                    // with 51 or more details waits 2000 ms, and one with 50 or
                                    // fewer waits 300 ms. The pauses add up item by item, so ten
                                    // large portfolios add about 20 seconds to opening.
                                    if (portfolio.Details.Count > 50)
                                    {
                                        System.Threading.Thread.Sleep(2000);
                                    }
                                    else
                                    {
                                        System.Threading.Thread.Sleep(300);
                                    }
                                    item.Subscribe(portfolio);

                                    item.HedgingMonitorItem.SetMonitorItem(item);
                                }
                            }
                    }



                    // Runs as a second pass, so every ReLoad happens only after all items,
                    // including the targets of other items' transfers, have been rewired and
                    // subscribed.
                    foreach (var item in PortfolioMonitorRegion.MonitorItems)
                    {
                        item.BuyingMonitor.ReLoad();
                        item.SellingMonitor.ReLoad();
                        item.TransferringMonitor.ReLoad();
                    }

                    // Selects the first restored item, or null when there are none.
                    PortfolioMonitorRegion.MonitorItem = PortfolioMonitorRegion.MonitorItems.FirstOrDefault();

                    // Portfolios with no restored monitor item are marked not trading; those that
                    // have one keep the flag saved by SaveData.
                    if (this.PortfolioManager != null && this.PortfolioManager.Portfolios != null)
                    {
                        foreach (var item in this.PortfolioManager.Portfolios)
                        {
                            if (this.PortfolioMonitorRegion.MonitorItems.Where(p => p.Id == item.Id).FirstOrDefault() == null)
                                item.IsTrading = false;
                        }
                    }



                }
                else
                {
                    // Without a saved manager no item is rewired or subscribed, and every
                    // portfolio is marked not trading.
                    if (this.PortfolioManager != null && this.PortfolioManager.Portfolios != null)
                    {
                        foreach (var item in this.PortfolioManager.Portfolios)
                        {
                            item.IsTrading = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogRegion.AddLog("程序初始化异常", TORREBEX.Log.HSLogLevel.Error);
                SELLAFENUserContext.Logger.LogException(ex, null, TORREBEX.Log.HSLogLevel.Error);
                // Drops all items; SaveData and AccountChanged treat a null item list as empty.
                PortfolioMonitorRegion.MonitorItems = null;
                if (this.PortfolioManager != null && this.PortfolioManager.Portfolios != null)
                {
                    foreach (var item in this.PortfolioManager.Portfolios)
                    {
                        item.IsTrading = false;
                    }
                }
            }
        }

        /// <summary>
        /// Before writing, each item in Default status that still holds a transfer target has its
        /// transfer state reset. Each item not in Default status marks its portfolio as trading, a
        /// flag that InitData4 keeps only for portfolios that still have an item.
        /// </summary>
        private void SaveData()
        {
            try
            {
                var monitor = new ATPortfolioMonitor();

                monitor = this.PortfolioMonitorRegion;

                SELLAFENUserContext.Logger.LogInfo("正在存储持仓组合数据", null);

                foreach (var item in monitor.MonitorItems ?? Enumerable.Empty<ATPortfolioMonitorItem>())
                {

                    var portfolio = this.PortfolioManager.Portfolios.Where(p => p.Id == item.Id).FirstOrDefault();
                    // Example: an item in Default status with a transfer target has its targets
                    // nulled, its five counts zeroed and IsCloseFlag set before saving. An item in
                    // Default status with no target, or with no transferring monitor, is written
                    // unchanged.
                    if (item.TradeStatus == ATPortfolioTradeStatus.Default)
                    {
                        if (item.TransferringMonitor == null) continue;
                        if (item.TransferringMonitor.TargetPortfolio == null) continue;
                        item.TransferringMonitor.TargetPortfolio = null;
                        item.TransferringMonitor.BuyPortfolio = null;
                        item.TransferringMonitor.TargetMonitorItems = null;

                        item.TransferringMonitor.DetailTotalNumber = 0;
                        item.TransferringMonitor.CrossCount = 0;
                        item.TransferringMonitor.TargetSuspendedCount = 0;
                        item.TransferringMonitor.TargetTradingCount = 0;
                        item.TransferringMonitor.UnTradeCount = 0;
                        item.TransferringMonitor.IsCloseFlag = true;
                    }
                    else
                    {
                       
                        // Items whose portfolio is missing from the manager have no flag to set.
                        if (portfolio != null)
                            portfolio.IsTrading = true;

                    }
                }

                // Writes under the same key and sections that InitData and InitData4 read. If the
                // first save throws, the second is skipped, and the catch only logs at info level.
                SELLAFEN.DataCenter.SELLAFENContext.EntrustData.Save(m_portfolio_account.AccountID + "_" + this.m_client_account.AccountID, ATPortfolioMonitor._fileName, "monitor", monitor);

                SELLAFEN.DataCenter.SELLAFENContext.EntrustData.Save(m_portfolio_account.AccountID + "_" + this.m_client_account.AccountID, ATPortfolioMonitor._fileName, "manager", this.PortfolioManager);
            }
            catch
            {
                SELLAFENUserContext.Logger.LogInfo("持仓组合为空", null);
            }

        }

        private void setTimeSharingWireChart()
        {
            // Does nothing unless all three charts were found. The setup is posted with
            // BeginInvoke, so it runs after this method has returned. Each chart gets one red
            // series; Y-axis precision is 4 decimals for the first two charts and 6 for the
            // matching chart.
            if (this.TimeSharingWireChart == null || this.DeviationCurveChart == null || this.PortfolioMatchingSpreadChart==null)
                return;
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                //折线图
                this.TimeSharingWireChart.SetSymbol(new List<SpreadSeries>
                                {
                                    new SpreadSeries
                                    {
                                        LineColor = Colors.Red,
                                        Name = "单边滑点"
                                    }
                                }, "单边滑点");

                this.TimeSharingWireChart.YAxisScalePrecision = 4;

                this.DeviationCurveChart.SetSymbol("组合价差");
                // 添加图表分割线
                var chartPanel = this.DeviationCurveChart.CreateChartPanel("组合价差", ChartPanel.PositionType.Add);
                //折线y轴4小数点
                this.DeviationCurveChart.CreateSeries(chartPanel, new List<SpreadSeries>
                        {
                            new SpreadSeries
                            {
                                LineColor = Colors.Red,
                                Name = "组合价差"
                            }
                        }, "组合价差");
                // Scale alignment and calendar version are set on the underlying Chart object, not
                // on the wrapper.
                this.DeviationCurveChart.Chart.ScaleAlignment = ScaleAlignmentTypeEnum.MinAlignment;
                this.DeviationCurveChart.Chart.CalendarVersion = CalendarVersionType.v6;
                chartPanel.YAxisScalePrecision = 4;
                chartPanel.YAxisColorsBaseOnValue = null;
                chartPanel.YAxisColorsBaseOnSeries = null;


                this.PortfolioMatchingSpreadChart.SetSymbol(new List<SpreadSeries>
                                {
                                    new SpreadSeries
                                    {
                                        LineColor = Colors.Red,
                                        Name = "组合匹配差"
                                    }
                                }, "组合匹配差");
                //组合匹配差价差滑点图设置
                this.PortfolioMatchingSpreadChart.YAxisScalePrecision = 6;




            }));
        }

        private void RemoveDiscardData(ATPortfolioMonitorItem item)
        {
            // Clears the orders, trade records and manual order numbers of all three sub-monitors
            // when the saved close date is not today or the first-open flag is set. Example: a
            // close date of DateTime.MinValue, as when no status was saved, never matches today,
            // so everything is cleared. A close date of today with the flag false keeps
            // everything. Trade managers are cleared only where one exists.
            if (DateTimeHelper.DateTimeToLongDate(this.m_close_date) != DateTimeHelper.DateTimeToLongDate(DateTime.Now) || this.m_first_open)
            {
                item.BuyingMonitor.Entrusts.Clear();
                if (item.BuyingMonitor.TradeManager != null)
                    item.BuyingMonitor.TradeManager.Clear();
                item.BuyingMonitor.ManualEntrustNos.Clear();
                item.SellingMonitor.ManualEntrustNos.Clear();
                item.TransferringMonitor.ManualEntrustNos.Clear();


                item.SellingMonitor.Entrusts.Clear();
                if (item.TransferringMonitor.TradeManager != null)
                    item.TransferringMonitor.TradeManager.Clear();
                if (item.SellingMonitor.TradeManager != null)
                    item.SellingMonitor.TradeManager.Clear();

                item.TransferringMonitor.Entrusts.Clear();
            }
        }
        /// <summary>
        /// 读取两个页面持续状态
        /// </summary>
        private void InitAlphaTradeData()
        {
            try
            {
                var path = System.IO.Path.Combine(this.GetRootPath(m_portfolio_account.AccountID + this.m_client_account.AccountID), "status");
                // Reads the saved first-open flag and close date for this account pair. When
                // nothing was saved, the fields keep their current values, which on a new control
                // are false and DateTime's default.
                var status = DataCenter.SELLAFENContext.EntrustData.Load<SaveStatus>(m_portfolio_account.AccountID + "_" + this.m_client_account.AccountID, ATPortfolioMonitor._fileName, "status");
                if (status == null)
                {
                    status = new SaveStatus();
                    status.isFirstOpen = false;
                    status.closeDate = DateTime.MinValue;
                }
                else
                {
                    m_first_open = status.isFirstOpen;
                    m_close_date = status.closeDate;
                }

            }
            catch
            {
                // On failure only a log entry is added, and both fields keep their values.
                this.LogRegion.AddLog("未能获取程序状态", TORREBEX.Log.HSLogLevel.Error);
            }
        }

        /// <summary>
        /// 保存组合匹配和买卖切换页面的状态
        /// </summary>
        private void SaveAlphaTradeData()
        {

            try
            {
                // Writes the two values InitAlphaTradeData reads. OnClosed calls this after
                // updating m_close_date, so the stored date is the moment of closing.
                var path = System.IO.Path.Combine(this.GetRootPath(m_portfolio_account.AccountID + this.m_client_account.AccountID), "status");
                var status = new SaveStatus();
                status.isFirstOpen = m_first_open;
                status.closeDate = m_close_date;
                DataCenter.SELLAFENContext.EntrustData.Save(m_portfolio_account.AccountID + "_" + this.m_client_account.AccountID, ATPortfolioMonitor._fileName, "status", status);
            }
            catch
            {
                this.LogRegion.AddLog("未能保存程序状态", TORREBEX.Log.HSLogLevel.Error);
            }
        }

        /// <summary>
        /// Takes one account per call. Until the pair is complete it only stores the account, and
        /// the call that completes the pair triggers OnOpened. Once both are set, a new account of
        /// either type is refused while any monitor item is out of Default status; otherwise the
        /// old pair is closed, the account replaced and the new pair opened. Example: a CtpAccount
        /// arrives and is stored, then a CounterPartyAccount is stored and OnOpened runs.
        /// </summary>
        protected override Response AccountChanged(Account account)
        {
            bool opened = false;
            // Records the state before this call, so the final check opens only on the call that
            // completes the pair.
            if (this.m_portfolio_account != null && this.m_client_account != null)
            {
                opened = true;

            }

            try
            {
                switch (account.AccountType)
                {

                    case OptionGroupAccountType.CounterPartyAccount:
                        if (!opened)
                        {
                            this.m_portfolio_account = account;
                        }
                        else
                        {
                            // A null item list counts as empty, so the swap goes ahead.
                            foreach (var item in this.PortfolioMonitorRegion.MonitorItems ?? Enumerable.Empty<ATPortfolioMonitorItem>())
                            {
                                if (item.TradeStatus != ATPortfolioTradeStatus.Default)
                                {
                                    return new Response { HasError = true, ErrorInfo = "存在已成交的组合，不允许修改系统账户" };
                                }
                            }

                            // Closing before the field changes saves the old pair's state under
                            // the old key.
                            this.OnClosed();
                            this.m_portfolio_account = account;
                            this.OnOpened();
                            return new Response { };
                        }
                        break;
                    case OptionGroupAccountType.CtpAccount:
                        if (!opened)
                        {
                            this.m_client_account = account;
                        }
                        else
                        {

                            foreach (var item in this.PortfolioMonitorRegion.MonitorItems ?? Enumerable.Empty<ATPortfolioMonitorItem>())
                            {
                                if (item.TradeStatus != ATPortfolioTradeStatus.Default)
                                {
                                    return new Response { HasError = true, ErrorInfo = "存在已成交的组合，不允许修改系统账户" };
                                }
                            }

                            // Changing the client account saves and closes the state of the old
                            // pair, then opens and loads the new pair.
                            this.OnClosed();
                            this.m_client_account = account;
                            this.OnOpened();
                            return new Response { };
                        }
                        break;
                    default:
                        // Other account types are refused without changing anything.
                        return new Response { HasError = true, ErrorInfo = "向AlphaTrade传入不支持的账户类型" };

                }
            }
            catch
            {
                // Any exception during a swap, including one from OnClosed or OnOpened, is
                // returned as an error response rather than thrown.
                return new Response { HasError = true, ErrorInfo = "修改系统账户出错" };
            }


            if (this.m_portfolio_account != null && this.m_client_account != null && !opened)
            {
                opened = true;
                this.OnOpened();
            }

            return new Response { };
        }

        /// <summary>
        /// 获取账户信息
        /// </summary>
        public override Account GetAccount(OptionGroupAccountType accountType)
        {
            // Returns null for any other type, and for either supported type until AccountChanged
            // has set it.
            switch (accountType)
            {
                case OptionGroupAccountType.CounterPartyAccount:
                    return this.m_portfolio_account;

                case OptionGroupAccountType.CtpAccount:
                    return this.m_client_account;

            }
            return null;
        }
        protected override void ManualRefreshed()
        {
            base.ManualRefreshed();
        }



        private void DeviationCurveChart_InfoPanelUpdated(object sender, InfoPanelUpdatedEventArgs e)
        {
            // Replaces the chart's calendar entry with a date-time entry shown first, formatted as
            // year-month-day and 24-hour time to the second. Inserting at index 0 moves the date
            // to the top, and the old entry is removed by reference, so its position does not
            // matter.
            var updatedItem = e.Items.FirstOrDefault(i => i is CalendarInfoPanelItem);
            if (updatedItem != null)
            {
                e.Items.Insert(0, new DateTimeUserInfoPanelItem
                {
                    Value = (updatedItem as CalendarInfoPanelItem).DateTime.ToString("yyyy-MM-dd HH:mm:ss"),
                    Caption = "日期"
                });

                e.Items.Remove(updatedItem);
            }
        }
    }
}
