/*
 * This is the main arbitrage control, a QCControl whose region views live in dependency properties
 * read through the UI dispatcher. OnApplyTemplate finds the chart and the start button and creates
 * the trade adapter. OnOpened queries the contract list with retries, then loads and corrects the
 * setting on the UI thread, wires the regions and subscribes to quote-adapter events. OnClosed
 * removes those handlers before saving. The futures account stored by AccountChanged is what
 * GetAccount returns, and it keys every load and save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using QUABERIX.Core.Common;


using SELLAFEN.CrossFutureArbitrage.Themes;

using SELLAFEN.DataCenter;
using QUABERIX.Component.Quote;
using TORREBEX.Log;
using QUABERIX.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;


namespace SELLAFEN.CrossFutureArbitrage
{
    /// <summary>
    /// 主界面类
    /// </summary>
    public partial class CrossFutureArbitrage : QCControl
    {
        /// <summary>
        /// 交易指令管理器
        /// </summary>
        public OrderManager OrderManagerRegion { get; private set; }

        /// <summary>
        /// 交易监视器
        /// </summary>
        public CF_TradeMonitor CF_TradeMonitorRegion
        {
            // Reads through Dispatcher.Invoke so any thread may call the getter; the caller blocks
            // until the UI thread has run the read. The other region getters follow the same
            // pattern.
            get
            {
                CF_TradeMonitor messageBox = null;
                this.Dispatcher.Invoke(() => { messageBox = (CF_TradeMonitor)GetValue(CF_TradeMonitorRegionProperty); });
                return messageBox;
            }
            // SetValue is not marshalled, so like every DependencyObject write it must run on the
            // UI thread.
            private set
            {
                SetValue(CF_TradeMonitorRegionProperty, value);
            }
        }

        /// <summary>
        /// '套利策略'监视器
        /// </summary>
        public CF_ArbitrageInfoMonitor CF_ArbitrageInfoMonitorRegion
        {
            get
            {
                CF_ArbitrageInfoMonitor messageBox = null;
                this.Dispatcher.Invoke(() => { messageBox = (CF_ArbitrageInfoMonitor)GetValue(CF_ArbitrageInfoMonitorRegionProperty); });
                return messageBox;
            }
            private set
            {
                SetValue(CF_ArbitrageInfoMonitorRegionProperty, value);
            }
        }

        /// <summary>
        /// 方案区域
        /// </summary>
        public Schemes SchemesRegion
        {
            get
            {
                Schemes messageBox = null;
                this.Dispatcher.Invoke(() => { messageBox = (Schemes)GetValue(SchemesRegionProperty); });
                return messageBox;
            }
            private set
            {
                SetValue(SchemesRegionProperty, value);
            }
        }

        /// <summary>
        /// '虚拟内交叉套利'监视器
        /// </summary>
        public CFAMonitor CFAMonitorRegion
        {
            get
            {
                CFAMonitor messageBox = null;
                this.Dispatcher.Invoke(() => { messageBox = (CFAMonitor)GetValue(CFAMonitorRegionProperty); });
                return messageBox;
            }
            set
            {
                SetValue(CFAMonitorRegionProperty, value);
            }
        }

        /// <summary>
        /// 期 现 跨市场 套利 设置信息
        /// </summary>
        public CrossFutureSetting CrossFutureSetting
        {
            get
            {
                CrossFutureSetting messageBox = null;
                this.Dispatcher.Invoke(() => { messageBox = (CrossFutureSetting)GetValue(CrossFutureSettingProperty); });
                return messageBox;
            }
            private set
            {
                SetValue(CrossFutureSettingProperty, value);
            }
        }

        /// <summary>
        /// 交易适配器
        /// </summary>
        public CF_TradeAdapter CF_TradeAdapter { get; set; }
        
        #region 依赖属性
        /// <summary>
        /// 期 现 跨市场 套利 设置信息
        /// </summary>
        public static readonly DependencyProperty CrossFutureSettingProperty
            = DependencyProperty.Register("CrossFutureSetting", typeof(CrossFutureSetting), typeof(CrossFutureArbitrage));
        /// <summary>
        /// Each default value here is a single instance created when the type is initialised. It is
        /// shared by every CrossFutureArbitrage that never sets its own value.
        /// </summary>
        public static readonly DependencyProperty SchemesRegionProperty
                   = DependencyProperty.Register("SchemesRegion", typeof(Schemes), typeof(CrossFutureArbitrage), new FrameworkPropertyMetadata(new Schemes()));
        public static readonly DependencyProperty CF_TradeMonitorRegionProperty
               = DependencyProperty.Register("CF_TradeMonitorRegion", typeof(CF_TradeMonitor), typeof(CrossFutureArbitrage), new FrameworkPropertyMetadata(new CF_TradeMonitor()));
        public static readonly DependencyProperty CFAMonitorRegionProperty
                         = DependencyProperty.Register("CFAMonitorRegion", typeof(CFAMonitor), typeof(CrossFutureArbitrage), new FrameworkPropertyMetadata(new CFAMonitor()));
        public static readonly DependencyProperty CF_ArbitrageInfoMonitorRegionProperty
              = DependencyProperty.Register("CF_ArbitrageInfoMonitorRegion", typeof(CF_ArbitrageInfoMonitor), typeof(CrossFutureArbitrage), new FrameworkPropertyMetadata(new CF_ArbitrageInfoMonitor()));

        #endregion
        
  
        /// <summary>
        /// 跨期 行情表特殊显示控件格
        /// </summary>
        public QUABERIX.Component.Quote.QuaberixQuoteSpreadsChartByTick Chart { get; set; }
        
        static CrossFutureArbitrage()
        {
            // Makes the control's default style, and with it the template searched in
            // OnApplyTemplate, be looked up by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CrossFutureArbitrage), new FrameworkPropertyMetadata(typeof(CrossFutureArbitrage)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            

            // A new trade adapter is created each time the template is applied; InitMvvm relies on
            // it being set.
            CF_TradeAdapter = new CF_TradeAdapter();
            
            this.Chart = this.Template.FindName("DG_Chart", this) as QUABERIX.Component.Quote.QuaberixQuoteSpreadsChartByTick;
            // The template must provide a Button named ButtonSetting, because the handler is
            // attached without a null check. DG_Chart may be missing, since SetChartSymbol checks
            // Chart for null.
            button_Start = Template.FindName("ButtonSetting", this) as System.Windows.Controls.Button;
            button_Start.Click += new RoutedEventHandler(Button_Start_Click);

         }

        public void ClearChart()
        {
            // Unlike SetChartSymbol, this requires Chart to be non-null; after clearing, the two
            // spread series are set again.
            Chart.ClearChart();
            SetChartSymbol();
        }

        protected override void OnOpened()
        {
            try
            {


                ConfigFill();

                SetChartSymbol();

                BusyText = "正在获取认购合约列表";
          
                    // At most three queries are made. Each null or empty result sleeps 500 ms and
                    // increments count, and the third failure (count 3 > 2) logs an error after
                    // about 1.5 s of waiting. The loop then leaves with whatever the last query
                    // returned. An empty but non-null list still reaches ContractInfoCorrect,
                    // where every portfolio with elements is flagged.
                    List<ContractCodeQueryResponse> codes = null;

                    int count = 0;

                    while (true)
                    {
                        codes = SELLAFENContext.EntrustData.QueryAllContractCode();
                        if (codes != null && codes.Count > 0)
                            break;
                        System.Threading.Thread.Sleep(500);

                        count++;
                        if (count > 2)
                        {
                            LogRegion.AddLog("获取认购合约列表失败", HSLogLevel.Error);
                            break;
                        }
                    }

                    // Invoke is synchronous, so the setting is loaded, corrected and the regions
                    // are wired before UpdateSetting below runs.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        CrossFutureSetting = Load();

                        // If the query never succeeded, codes is null and correction is skipped so
                        // the remaining setup still runs.
                        if (codes != null)
                            ContractInfoCorrect(codes);

                        InitMvvm();
                    });


                SchemesRegion.UpdateSetting();



           

                // Handlers are attached on every open and detached again in OnClosed.
                QUABERIX.Core.QuaberixContext.QuoteAdapter.OnSessionStatusChanged += QuoteAdapter_OnSessionStatusChanged;
                QuaberixContext.QuoteAdapter.OnMarketInitialized += QuoteAdapter_OnMarketInitialized;

            }
            catch (Exception ex)
            {
                // A failure stops the remaining steps and is only logged, and the finally block
                // still clears the busy mask.
                LogRegion.AddLog(ex.Message, HSLogLevel.Error);
            }
            finally
            {
                IsBusy = false;
            }

            IsBusy = false;
        }


        void QuoteAdapter_OnMarketInitialized(object arg1, ServerInfo arg2, MarketInfo arg3)
        {
            // Monitor items are cleared when an element of portfolio A or B has a Market string
            // containing this market's Mic. Their chart data is emptied and then saved.
            string marketName = arg3.Mic;

            foreach (CFAMonitorItem item in this.CFAMonitorRegion.MonitorItems)
            {
                // An exception on one item is swallowed so the remaining items are still checked.
                try
                {
                    // Items without trade sections are never cleared.
                    if (null == item.TradeSections || 0 == item.TradeSections.Count)
                        continue;


                    bool isEffect = false;
                    foreach (var temp in item.MonitorStrategy.PortA.PortfolioElementCollection)
                    {
                        // This is a substring test, so a Market value of "AB,CD" matches Mic "CD".
                        // PortB is searched only when PortA had no match.
                        if (temp.Market.Contains(marketName))
                        {
                            isEffect = true;
                            break;
                        }
                    }
                    if (!isEffect)
                    {
                        foreach (var temp in item.MonitorStrategy.PortB.PortfolioElementCollection)
                        {
                            if (temp.Market.Contains(marketName))
                            {
                                isEffect = true;
                                break;
                            }
                        }
                    }

                    if (isEffect)
                    {
                        item.ChartData.Clear();
                        item.Save();
                    }
                }
                catch
                {

                }
            }

        }

        protected override void OnClosed()
        {
            // Removes the handlers added in OnOpened so a later open does not attach them twice,
            // then persists state through Save.
            QUABERIX.Core.QuaberixContext.QuoteAdapter.OnSessionStatusChanged -= QuoteAdapter_OnSessionStatusChanged;
            QuaberixContext.QuoteAdapter.OnMarketInitialized -= QuoteAdapter_OnMarketInitialized;
            Save();
        }

        public Account futuAccount { get; set; }

        /// <summary>
        /// 适配器连接状态改变事件
        /// </summary>
        /// <param name="sender">对象</param>
        /// <param name="sessionStatus">连接状态</param>
        private void QuoteAdapter_OnSessionStatusChanged(object sender, ServerInfo serverInfo, MarketInfo marketInfo, SessionStatus sessionStatus)
        {
            string status = "";
            // Any status outside the four listed logs the unknown-status text; the log write goes
            // through the UI dispatcher.
            switch (sessionStatus)
            {
                case SessionStatus.SESSION_LOGIN: status = "行情服务器登陆"; break;
                case SessionStatus.SESSION_LOGOUT: status = "行情服务器退出"; break;
                case SessionStatus.SESSION_READY: status = "行情服务器就绪"; break;
                case SessionStatus.SESSION_UNAVAILABLE: status = "行情服务器不可用"; break;
                default: status = "行情服务器状态未知"; break;
            }
            Application.Current.Dispatcher.Invoke(() => { LogRegion.AddLog(status, HSLogLevel.Warn); });

        }

        protected override Response AccountChanged(Account account)
        {
            // Only futures accounts are accepted; any other type gets an error response and leaves
            // futuAccount unchanged.
            if (account.AccountType != OptionGroupAccountType.Futures)
            {
                return new Response() { HasError = true };
            }
            else
            {
                futuAccount = account;
                return new Response();
            }
        }

        public override Account GetAccount(OptionGroupAccountType accountType)
        {
            // The requested type is ignored, and the result is null until AccountChanged has
            // accepted a futures account.
            return futuAccount;
        }


        #region 内部函数
        #region IEventBus
        /// <summary>
        /// 事件队列
        /// </summary>
        private OEventQueue m_queue { get; set; }

        /// <summary>
        /// 线程锁
        /// </summary>
        private object m_lock_IEventBus = new object();
        public OEventQueue GetEventQueue()
        {
            // This is double-checked lazy creation. The outer test skips the lock once the queue
            // exists, and the inner test stops two threads that both saw null from creating two
            // queues.
            if (null == m_queue)
            {
                lock (m_lock_IEventBus)
                {
                    if (null == m_queue)
                    {
                        m_queue = new OEventQueue();
                    }
                }
            }
            return m_queue;
        }
        #endregion
        #endregion

    }
}
