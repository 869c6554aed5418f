/*
 * Shows the capital figures (total assets, market value and available funds) for a trading screen
 * and wires its child panels together. The constructor gets the market, entrust, quotation,
 * stock-choice, option and monitor plugins from the IoC container and puts each into group 168. It
 * then builds a query group panel with five filtered query tabs, and only after that subscribes to
 * refreshes. Three triggers refresh the capital figures: InitDataMessage events, a 3-second timer
 * that only acts during trading hours, and RefreshCommand. All three go through QueryCapitalData,
 * whose IsIdle flag drops a request while an earlier one is still running.
 */
using TORREBEX.Log;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.Core;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using Newtonsoft.Json;
using System.Timers;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// NonShared makes MEF build a new instance for each import, so each instance has its own timer
    /// and its own event subscription.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("RSIStrategyMainViewModel", typeof(IPlugin))]
    public class RSIStrategyMainViewModel : Plugin
    {
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why its handler
        /// hands the query off to the UI thread.
        /// </summary>
        private Timer timer = new Timer();
        /// <summary>
        /// 构造函数
        /// </summary>
        public RSIStrategyMainViewModel()
        {
            // This view model and every child panel and query tab are given the same group number,
            // 168, so all of them share one group.
            this.UpdateGroup(168);
            //行情显示窗口
            MarketPlugin = IoC.Get<IPlugin>("50ETFMarket");
            //委托界面 
            EntrustPanel = IoC.Get<IEntrustPanel>("StockEntrustPanelViewModel");
            // This is a direct cast, so it throws InvalidCastException if the plugin registered
            // under this name does not implement IQuotationPanel.
            QuotationPanel = (IQuotationPanel)IoC.Get<IPlugin>("QuotationPanelViewModel");
            ChooseStockPlugin = IoC.Get<IPlugin>("OptionSingleStock");
            OptionStockPlugin = IoC.Get<IPlugin>("StockOptionSortPlugin");
            StrategyMonitorPlugin = IoC.Get<IPlugin>("StockStrategyMonitorPlugin");
            QuotationPanel.UpdateGroup(168);
            MarketPlugin.UpdateGroup(168);
            EntrustPanel.UpdateGroup(168);   //委托下单主窗口界面
            ChooseStockPlugin.UpdateGroup(168);         //价差选择页面
            OptionStockPlugin.UpdateGroup(168);         //属性选择页面
            StrategyMonitorPlugin.UpdateGroup(168);     //策略监控页面

            //查询组信息
            InitQueryGroupPanel();
            // Subscriber runs last because it queries right away and starts the timer, and by then
            // all panels have been assigned.
            this.Subscriber();
        }

        public override void OnOpened()
        {

        }

        #region 绑定属性

        public IPlugin MarketPlugin
        {
            get { return this.GetValue(() => MarketPlugin); }
            set { SetValue(() => MarketPlugin, value); }
        }
        public IQueryGroupPanel QueryGroupPanel
        {
            get { return this.GetValue(() => QueryGroupPanel); }
            set { SetValue(() => QueryGroupPanel, value); }
        }

        public IPlugin ChooseStockPlugin
        {
            get { return this.GetValue(() => ChooseStockPlugin); }
            set { SetValue(() => ChooseStockPlugin, value); }
        }

        public IPlugin OptionStockPlugin
        {
            get { return this.GetValue(() => OptionStockPlugin); }
            set { SetValue(() => OptionStockPlugin, value); }
        }

        public IPlugin StrategyMonitorPlugin
        {
            get { return this.GetValue(() => StrategyMonitorPlugin); }
            set { SetValue(() => StrategyMonitorPlugin, value); }
        }

        public IEntrustPanel EntrustPanel
        {
            get { return this.GetValue(() => EntrustPanel); }
            set { SetValue(() => EntrustPanel, value); }
        }
        
        public IQuotationPanel QuotationPanel
        {
            get { return this.GetValue(() => QuotationPanel); }
            set { SetValue(() => QuotationPanel, value); }
        }

        /// <summary>
        /// 总资产
        /// </summary>
        public double AssetBalance
        {
            get { return this.GetValue(() => AssetBalance); }
            set { SetValue(() => AssetBalance, value); }
        }

        /// <summary>
        /// 股票市值
        /// </summary>
        public double MarketValue
        {
            get { return this.GetValue(() => MarketValue); }
            set { SetValue(() => MarketValue, value); }
        }

        /// <summary>
        /// 可用资金
        /// </summary>
        public double EnableBalance
        {
            get { return this.GetValue(() => EnableBalance); }
            set { SetValue(() => EnableBalance, value); }
        }

        /// <summary>
        /// Each read of the property builds a new DelegateCommand. Overlapping clicks are not
        /// blocked here but by the IsIdle check in QueryCapitalData.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    QueryCapitalData();
                });
            }
        }
        #endregion 绑定属性

        /// <summary>
        /// 子组初始化
        /// </summary>
        private void InitQueryGroupPanel()
        {
            // QueryGroupPanel must be set before the tabs below are added to its Panels, in that
            // order, which sets the tab order.
            QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>("QueryGroupPanel");

            var entrustQry = (IQueryPlugin)IoC.Get<IPlugin>("QueryStockEntrustViewModel");
            entrustQry.Title = "当日委托";
            entrustQry.ShowRefresh = false;
            entrustQry.UpdateGroup(168);//组号-普通
            // Rows whose ExchangeType is "A" or "R" are hidden and all other rows are shown. All
            // five tabs use the same rule, each casting to its own response type.
            entrustQry.Filter = o =>
            {
                EntrustQryResponse data = o as EntrustQryResponse;
                return data.ExchangeType != "A" && data.ExchangeType != "R";
            };

            QueryGroupPanel.Panels.Add(entrustQry);

            var dealQry = (IQueryPlugin)IoC.Get<IPlugin>("QueryStockDealViewModel");
            dealQry.Title = "当日成交";
            dealQry.ShowRefresh = false;
            dealQry.UpdateGroup(168);//组号-普通
            dealQry.Filter = o =>
            {
                DealQryResponse data = o as DealQryResponse;
                return data.ExchangeType != "A" && data.ExchangeType != "R";
            };

            QueryGroupPanel.Panels.Add(dealQry);

            var stockHoldingQry = (IQueryPlugin)IoC.Get<IPlugin>("QueryStockPositionViewModel");
            stockHoldingQry.Title = "当前持仓";
            // Only the first two tabs have ShowRefresh turned off; the position and the two
            // history tabs show a refresh control.
            stockHoldingQry.ShowRefresh = true;
            stockHoldingQry.UpdateGroup(168);//组号-普通
            stockHoldingQry.Filter = o =>
            {
                PositionQryResponse data = o as PositionQryResponse;
                return data.ExchangeType != "A" && data.ExchangeType != "R";
            };

            QueryGroupPanel.Panels.Add(stockHoldingQry);

            var historyEntrustQry = (IQueryPlugin)IoC.Get<IPlugin>("HistoryEntrustQryPanel");
            historyEntrustQry.Title = "当前委托";
            historyEntrustQry.ShowRefresh = true;
            historyEntrustQry.UpdateGroup(168);//组号-普通
            historyEntrustQry.Filter = o =>
            {
                HisEntrustQryResponse data = o as HisEntrustQryResponse;
                return data.ExchangeType != "A" && data.ExchangeType != "R";
            };

            QueryGroupPanel.Panels.Add(historyEntrustQry);


            var historyDealQry = (IQueryPlugin)IoC.Get<IPlugin>("HistoryDealQryPanel");
            historyDealQry.Title = "历史成交";
            historyDealQry.ShowRefresh = true;
            historyDealQry.UpdateGroup(168);//组号-普通
            historyDealQry.Filter = o =>
            {
                HisDealQryResponse data = o as HisDealQryResponse;
                return data.ExchangeType != "A" && data.ExchangeType != "R";
            };

            QueryGroupPanel.Panels.Add(historyDealQry);
        }

        private void Subscriber()
        {
            // ThreadOption.UIThread delivers InitDataMessage on the UI thread, which the IsIdle
            // guard needs.
            this.EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(
                SubscibeInitData
                , null
                , ThreadOption.UIThread
                );
            // This first query fills the figures at once instead of waiting for the first timer
            // tick.
            QueryCapitalData();
            //开启轮询查询，3秒分查一次
            timer.Interval = 3000;
            timer.Elapsed += new ElapsedEventHandler(SubscibeInitData);
            timer.Start();
        }

        /// <summary>
        /// This handler works on the clock value from the line below and only queries inside two
        /// inclusive windows, 91500–113010 and 130000–150010. For example, 11:30:05 gives 113005
        /// and queries, while 12:00:00 gives 120000 and does nothing.
        /// </summary>
        private void SubscibeInitData(object sender, ElapsedEventArgs e)
        {
            // The clock is read as HHmmss, so 9:15:00 parses to 91500, matching the window tests
            // below.
            int currentTime = int.Parse(DateTime.Now.ToString("HHmmss"));
            if ((currentTime >= 91500 && currentTime <= 113010) || (currentTime >= 130000 && currentTime <= 150010))
            {
                // BeginOnUIThread queues the call without waiting, so the timer thread is never
                // blocked. If a query outlasts 3 seconds, the next tick finds IsIdle false and is
                // dropped.
                Execute.BeginOnUIThread(QueryCapitalData);
            }
        }


        /// <summary>
        /// As async void, callers cannot await this method or see its errors, so every failure has
        /// to be handled inside.
        /// </summary>
        private async void QueryCapitalData()
        {
            // Checking and clearing IsIdle on the UI thread keeps two queries from ever running at
            // once. A call made during a query returns at once and is not queued.
            if (this.IsIdle)
            {
                this.IsIdle = false;

                // Timer ticks are passed to the UI thread, and the InitDataMessage subscription
                // and RefreshCommand call this on the UI thread too.
                try
                {
                    await this.SecuUser.TradeData.QueryCapitalInfo();

                    // The figures are read from the CapitalInfos collection after the await; only
                    // its first entry is used.
                    ObservableCollection<CapitalQryResponse> cap = this.SecuUser.TradeData.CapitalInfos;

                    // If the collection is null or empty, the three properties keep their earlier
                    // values.
                    if (cap != null && cap.Count > 0)
                    {
                        AssetBalance = cap[0].AssetBalance;
                        MarketValue = cap[0].MarketValue;
                        EnableBalance = cap[0].EnableBalance;
                    }
                }
                catch (Exception ex)
                {
                    // A failed query is only written to debug output and the shown values stay as
                    // they were.
                    System.Diagnostics.Debug.WriteLine(ex);
                }
                finally
                {
                    // IsIdle is restored whether or not the query succeeded.
                    this.IsIdle = true;
                }
            }
        }

        /// <summary>
        /// 查询资金信息、总资产，持仓市值，可用资金等。
        /// </summary>
        private void SubscibeInitData(InitDataMessage obj)
        {
            // The InitDataMessage handler ignores the message contents and runs the same guarded
            // query.
            QueryCapitalData();
        }
    }
}
