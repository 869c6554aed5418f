/*
 * Runs the plugin behind an automated-strategy panel. It reads a license to decide whether the
 * panel and its three strategies are enabled, and it logs in to the quantization service. It then
 * polls the trading account on a one-shot timer, turns the broker's entrust, deal, position and
 * capital records into strategy-side records, and publishes them to the View panel through
 * AIRobotContext. The constructor sets the shared static state and wires the panel messages,
 * OnOpened starts the timer and the login, and OnClosed undoes both. A single IsIdle gate lets
 * only one query run at a time, whether it comes from the timer or from a history request; both
 * paths reopen the gate and push the next timer tick back to 30 seconds.
 */
using TORREBEX.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Bribebex.PTrade.SmartInvest;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Menu.AIRobot.ViewModels
{
    /// <summary>
    /// Plugin view model: besides its bound properties it owns the polling timer, the license
    /// result and the mapping from broker replies to the StrategyTrade* records that the View panel
    /// consumes.
    /// </summary>
    public class AIRobotViewModels : Plugin
    {
        /// <summary>
        /// 授权是否有效
        /// </summary>
        private bool m_isAuthorized;

        /// <summary>
        /// 授权到期日期
        /// </summary>
        private string m_licenseDate = "";

        /// <summary>
        /// One-shot timer whose period is Timeout.Infinite, so each query reschedules it through
        /// MakeTimerDueTime. It is null before the first OnOpened and after OnClosed.
        /// </summary>
        private System.Threading.Timer m_timer;

        /// <summary>
        /// 委托状态字典配置
        /// </summary>
        private ConfigItem m_entrustStatusConfig;

        //定时查询的数据类别
        private string m_queryCode = "110";

        /// <summary>
        /// These three filters drop rows whose ExchangeType is "34" or "35" from the live queries;
        /// the history branches repeat the same test inline.
        /// </summary>
        private Predicate<EntrustQryResponse> m_entrustFilter = v => v.ExchangeType != "34" && v.ExchangeType != "35";
        private Predicate<DealQryResponse> m_dealFilter = v => v.ExchangeType != "34" && v.ExchangeType != "35";
        private Predicate<PositionQryResponse> m_positionFilter = v => v.ExchangeType != "34" && v.ExchangeType != "35";

        public AIRobotViewModels()
        {
            // Stays false until OnOpened or OnQuantizationLogin confirms a quantization login.
            this.IsLogin = false;

            // USER_ID must be set before SetAIRobotStaticUserID runs, because the license account
            // check compares against it.
            AIRobotStatic.USER_ID = SecuUser.FundAccount;
            AIRobotStatic.accountType = AIRobotStatic.AccountType.Stock;
            AIRobotStatic.IsCanBackTest = TradeHelper.GetTerminalConfig(1006);

            // Chooses the query server from the stored "israbbitMq" setting.
            AIRobotStatic.SetQueryServer(SettingService.Read<bool>("israbbitMq"));

            SetAIRobotStaticUserID();
            AIRobotContext.ReadUserConfig();
            // Registers this plugin as publisher for the AIRobot and View panels, which are the
            // two targets of its later Publish calls.
            AIRobotContext.RegisterPublish(AIRobotPanel.AIRobot);
            AIRobotContext.RegisterPublish(AIRobotPanel.View);
            // Messages from the Monitor panel go to OnViewNotify, which handles the query-code
            // change and entrust history requests.
            AIRobotContext.AddObserver(AIRobotPanel.Shell, OnShellNotify);
            AIRobotContext.AddObserver(AIRobotPanel.RiskManage, OnRiskManageNotify);
            AIRobotContext.AddObserver(AIRobotPanel.Monitor, OnViewNotify);
            // Locking trading clears pop-up windows with false on the UI thread; OnClosed clears
            // them with true.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<LockTradeMessage>>().Subscribe(msg=>
            {
                Execute.OnUIThread(() =>
                {
                    AIRobotContext.ClearPopWindow(false);
                });
            });
        }

        //外壳传过来的消息
        private void OnShellNotify(AIRobotOperation operate, object e)
        {
            // Only AIRobotRoute is handled; the payload is expected to be an AIRobotRouteMessage.
            if (operate == AIRobotOperation.AIRobotRoute)
            {
                AIRobotContext.AIRobotRouteMessage routeMsg = e as AIRobotContext.AIRobotRouteMessage;
                var aggregator = IoC.Get<IEventAggregator>();
                // Menu and Path are checked independently, so one message can publish two
                // RouteMessages, the menu route first and then the plugin route with its Param.
                if (!String.IsNullOrEmpty(routeMsg.Menu))
                {
                    RouteMessage message = new RouteMessage
                    {
                        Type = RouteType.Menu,
                        Path = routeMsg.Menu
                    };

                    aggregator.GetEvent<PubSubEvent<RouteMessage>>().Publish(message);
                }

                if (!String.IsNullOrEmpty(routeMsg.Path))
                {
                    RouteMessage message = new RouteMessage
                    {
                        Type = RouteType.Plugin,
                        Path = routeMsg.Path,
                        Param = routeMsg.Param
                    };

                    aggregator.GetEvent<PubSubEvent<RouteMessage>>().Publish(message);
                }
            }
        }

        //风控页面传过来的消息
        private void OnRiskManageNotify(AIRobotOperation operate, object e)
        {
            if (operate == AIRobotOperation.RiskWarning)
            {
                // The payload is cast directly, so a RiskWarning must carry a string.
                Notification.Warn((string)e);
            }
        }

        //策略页面传过来的消息
        private void OnViewNotify(AIRobotOperation operate, object e)
        {
            // The payload becomes the new query code and the timer fires at once. If a query is
            // already running, that tick finds IsIdle false and does nothing, and the running
            // query's final MakeTimerDueTime sets the next tick to 30 s. The new code is then used
            // on that later tick.
            if (operate == AIRobotOperation.QueryOrderList)
            {
                m_queryCode = e as String;
                MakeTimerDueTime(0);
                return;
            }
            if (operate == AIRobotOperation.OperateEntrust)
            {
                MsgModel msgModel = e as MsgModel;
                if (msgModel != null)
                {
                    OperateEntrustRequestHander(msgModel);
                }
            }
        }

        /// <summary>
        /// Handles one-day history requests from the View panel. The request is dropped when
        /// another query holds the IsIdle gate. The result or the error text is published back on
        /// the UI thread.
        /// </summary>
        private async void OperateEntrustRequestHander(MsgModel msgModel)
        {
            if (IsIdle)
            {
                IsIdle = false;

                // "300003" asks for historical entrusts and "200037" for historical deals. Any
                // other type queries nothing but still reopens the gate and reschedules the timer.
                switch (msgModel.strType)
                {
                    //历史委托
                    case "300003":
                        var hisEntrustReply = await QueryHisEntrustInfo(msgModel.nDate);

                        if (hisEntrustReply.HasError)
                        {
                            Execute.OnUIThread(() =>
                            {
                                AIRobotContext.Publish(AIRobotPanel.View, AIRobotOperation.ReceiveOperateEntrustErrorInfo,
                                    hisEntrustReply.ErrorInfo);
                            });
                        }
                        else
                        {
                            // Applies the same "34"/"35" exclusion that m_entrustFilter applies to
                            // live entrusts.
                            var entrustInfos = hisEntrustReply.Result.Where(o =>
                                o.ExchangeType != "34" && o.ExchangeType != "35").ToList();
                            var infos = new List<StrategyTradeEntrustInfo>();
                            if (entrustInfos != null && entrustInfos.Count > 0)
                            {
                                foreach (var entrustInfo in entrustInfos)
                                {
                                    StrategyTradeEntrustInfo strategyTradeEntrustInfo = new StrategyTradeEntrustInfo();

                                    // Keeps the part before the first '&', so "12345&7" becomes
                                    // "12345"; a null EntrustNo stays null.
                                    strategyTradeEntrustInfo.entrust_no = entrustInfo.EntrustNo?.Split('&')[0];
                                    strategyTradeEntrustInfo.entrust_time =
                                        MyDateTime(entrustInfo.EntrustTime, entrustInfo.EntrustDate);
                                    // Amounts are signed by side: EntrustBS '1' (buy) keeps the
                                    // amount positive and every other value negates it, so a
                                    // 500-share sell becomes -500.
                                    strategyTradeEntrustInfo.order_amount = entrustInfo.EntrustBS == '1'
                                        ? entrustInfo.EntrustAmount
                                        : -entrustInfo.EntrustAmount;
                                    strategyTradeEntrustInfo.order_direction =
                                        entrustInfo.EntrustBS == '1' ? "买入" : "卖出";
                                    strategyTradeEntrustInfo.order_price = (decimal)entrustInfo.EntrustPrice;
                                    strategyTradeEntrustInfo.order_status = 委托状态(entrustInfo.EntrustStatus);
                                    // Exchange type "1" gets the ".SH" suffix and every other type
                                    // ".SZ", so "600000" on exchange "1" becomes "600000.SH".
                                    strategyTradeEntrustInfo.stock_code =
                                        $"{entrustInfo.StockCode}.{(entrustInfo.ExchangeType == "1" ? "SH" : "SZ")}";
                                    strategyTradeEntrustInfo.stock_name = entrustInfo.StockName;
                                    infos.Add(strategyTradeEntrustInfo);
                                }
                            }

                            // The list is published even when empty, so the panel receives an
                            // empty result rather than nothing.
                            Execute.OnUIThread(() =>
                            {
                                AIRobotContext.Publish(AIRobotPanel.View, AIRobotOperation.ReceiveHisEntrustInfo, infos);
                            });
                        }

                        break;
                    //成交
                    case "200037":
                        var hisDealReply = await QueryHisDealInfo(msgModel.nDate);
                        if (hisDealReply.HasError)
                        {
                            Execute.OnUIThread(() =>
                            {
                                AIRobotContext.Publish(AIRobotPanel.View, AIRobotOperation.ReceiveOperateDealErrorInfo,
                                    hisDealReply.ErrorInfo);
                            });
                        }
                        else
                        {
                            var dealInfos = hisDealReply.Result.Where(o =>
                                o.ExchangeType != "34" && o.ExchangeType != "35").ToList();

                            var infos = new List<StrategyTradeBusinessInfo>();

                            if (dealInfos != null && dealInfos.Count > 0)
                            {
                                foreach (var dealInfo in dealInfos)
                                {
                                    StrategyTradeBusinessInfo strategyTradeBusinessInfo = new StrategyTradeBusinessInfo();

                                    strategyTradeBusinessInfo.business_amount = dealInfo.EntrustBS == '1'
                                        ? dealInfo.BusinessAmount
                                        : -dealInfo.BusinessAmount;
                                    strategyTradeBusinessInfo.business_balance = (decimal)dealInfo.BusinessBalance;
                                    strategyTradeBusinessInfo.business_id = dealInfo.BusinessId.ToString();
                                    strategyTradeBusinessInfo.business_price = (decimal)dealInfo.BusinessPrice;
                                    // History deals take their date from InitDate, whereas the
                                    // live deal branch uses Date.
                                    strategyTradeBusinessInfo.business_time =
                                        MyDateTime(dealInfo.BusinessTime, dealInfo.InitDate);

                                    strategyTradeBusinessInfo.entrust_no = dealInfo.EntrustNo?.Split('&')[0];
                                    strategyTradeBusinessInfo.order_direction =
                                        dealInfo.EntrustBS == '1' ? "买入" : "卖出";
                                    strategyTradeBusinessInfo.stock_code =
                                        $"{dealInfo.StockCode}.{(dealInfo.ExchangeType == "1" ? "SH" : "SZ")}";
                                    strategyTradeBusinessInfo.stock_name = dealInfo.StockName;

                                    infos.Add(strategyTradeBusinessInfo);
                                }
                            }

                            Execute.OnUIThread(() =>
                            {
                                AIRobotContext.Publish(AIRobotPanel.View, AIRobotOperation.ReceiveHisDealInfo, infos);
                            });
                        }

                        break;
                }

                // Both branches reach this point after their awaits, so the gate reopens and the
                // next monitoring tick moves to 30 s from now.
                IsIdle = true;
                MakeTimerDueTime();
            }
        }

        /// <summary>
        /// StartDate and EndDate are both set to date, so the query covers exactly one day.
        /// </summary>
        async Task<Reply<HisEntrustQryResponse>> QueryHisEntrustInfo(int date)
        {
            var entrustReq = new HisEntrustQryRequest(SecuUser) { StartDate = date, EndDate = date };

            return await SecuUser.Api.QueryHisEntrust(entrustReq);
        }

        async Task<Reply<HisDealQryResponse>> QueryHisDealInfo(int date)
        {
            var dealReq = new HisDealQryRequest(SecuUser) { StartDate = date, EndDate = date };

            return await SecuUser.Api.QueryHisDeal(dealReq);
        }

        //查询监测数据并发布消息
        private async void OnMonitorCommand(object a)
        {
            if (IsIdle)
            {
                IsIdle = false;
                switch (m_queryCode)
                {
                    case "110":
                        //查询资金信息
                        var fundReply = await SecuUser.TradeData.QueryCapitalInfo();
                        if (fundReply.HasError)
                        {
                            Execute.OnUIThread(() =>
                            {
                                AIRobotContext.Publish(AIRobotPanel.View, AIRobotOperation.ReceiveAccountErrorInfo,
                                    fundReply.ErrorInfo);
                            });
                        }
                        else
                        {
                            // Error-free replies are read from SecuUser.TradeData's cached
                            // CapitalInfos, not from fundReply itself.
                            if (SecuUser.TradeData.CapitalInfos != null && SecuUser.TradeData.CapitalInfos.Count > 0)
                            {
                                // Takes the first capital row with MoneyType "0" or empty. If
                                // there is none, nothing is published and no error is reported.
                                var capitalInfo = SecuUser.TradeData.CapitalInfos.FirstOrDefault(o =>
                                    o.MoneyType == "0" || o.MoneyType == "");
                                if (capitalInfo != null)
                                {
                                    // Publishes [available balance, total assets] formatted to two
                                    // decimals, so 1234.5 is sent as "1234.50".
                                    string[] strArry =
                                    {
                                        capitalInfo.EnableBalance.ToString("f2"),
                                        capitalInfo.AssetBalance.ToString("f2")
                                    };
                                    Execute.OnUIThread(() =>
                                    {
                                        AIRobotContext.Publish(AIRobotPanel.View, AIRobotOperation.ReceiveAccountInfo,
                                            strArry);
                                    });
                                }
                            }
                        }

                        break;
                    case "300003":
                        //查询委托信息
                        var entrustReply = await SecuUser.TradeData.QueryEntrustInfo();
                        if (entrustReply.HasError)
                        {
                            Execute.OnUIThread(() =>
                            {
                                AIRobotContext.Publish(AIRobotPanel.View,
                                    AIRobotOperation.ReceiveOperateEntrustErrorInfo, entrustReply.ErrorInfo);
                            });
                        }
                        else
                        {
                            // After a successful query, the rows are read from TradeData's cache
                            // through m_entrustFilter.
                            var entrustInfos =
                                SecuUser.TradeData.GetEntrustInfos(m_entrustFilter);
                            List<StrategyTradeEntrustInfo> infos = new List<StrategyTradeEntrustInfo>();
                            if (entrustInfos != null && entrustInfos.Count > 0)
                            {
                                foreach (var entrustInfo in entrustInfos)
                                {
                                    StrategyTradeEntrustInfo strategyTradeEntrustInfo = new StrategyTradeEntrustInfo();

                                    strategyTradeEntrustInfo.entrust_no = entrustInfo.EntrustNo?.Split('&')[0];
                                    strategyTradeEntrustInfo.entrust_time =
                                        MyDateTime(entrustInfo.EntrustTime, entrustInfo.EntrustDate);
                                    strategyTradeEntrustInfo.order_amount = entrustInfo.EntrustBS == '1'
                                        ? entrustInfo.EntrustAmount
                                        : -entrustInfo.EntrustAmount;
                                    strategyTradeEntrustInfo.order_direction =
                                        entrustInfo.EntrustBS == '1' ? "买入" : "卖出";
                                    strategyTradeEntrustInfo.order_price = (decimal)entrustInfo.EntrustPrice;
                                    strategyTradeEntrustInfo.order_status = 委托状态(entrustInfo.EntrustStatus);
                                    strategyTradeEntrustInfo.stock_code =
                                        $"{entrustInfo.StockCode}.{(entrustInfo.ExchangeType == "1" ? "SH" : "SZ")}";
                                    strategyTradeEntrustInfo.stock_name = entrustInfo.StockName;
                                    infos.Add(strategyTradeEntrustInfo);
                                }
                            }

                            Execute.OnUIThread(() =>
                            {
                                AIRobotContext.Publish(AIRobotPanel.View, AIRobotOperation.ReceiveOperateEntrustInfo, infos);
                            });
                        }

                        break;

                    case "200037":
                        //查询成交信息
                        var dealReply = await SecuUser.TradeData.QueryDealInfo();

                        if (dealReply.HasError)
                        {
                            Execute.OnUIThread(() =>
                            {
                                AIRobotContext.Publish(AIRobotPanel.View,
                                    AIRobotOperation.ReceiveOperateDealErrorInfo, dealReply.ErrorInfo);
                            });
                        }
                        else
                        {
                            var dealInfos =
                                SecuUser.TradeData.GetDealInfos(m_dealFilter);

                            var infos = new List<StrategyTradeBusinessInfo>();

                            if (dealInfos != null && dealInfos.Count > 0)
                            {
                                foreach (var dealInfo in dealInfos)
                                {
                                    StrategyTradeBusinessInfo strategyTradeBusinessInfo = new StrategyTradeBusinessInfo();

                                    strategyTradeBusinessInfo.business_amount = dealInfo.EntrustBS == '1'
                                        ? dealInfo.BusinessAmount
                                        : -dealInfo.BusinessAmount;
                                    strategyTradeBusinessInfo.business_balance = (decimal)dealInfo.BusinessBalance;
                                    strategyTradeBusinessInfo.business_id = dealInfo.BusinessId.ToString();
                                    strategyTradeBusinessInfo.business_price = (decimal)dealInfo.BusinessPrice;
                                    strategyTradeBusinessInfo.business_time =
                                        MyDateTime(dealInfo.BusinessTime, dealInfo.Date);
                                    strategyTradeBusinessInfo.entrust_no = dealInfo.EntrustNo?.Split('&')[0];
                                    strategyTradeBusinessInfo.order_direction =
                                        dealInfo.EntrustBS == '1' ? "买入" : "卖出";
                                    strategyTradeBusinessInfo.stock_code =
                                        $"{dealInfo.StockCode}.{(dealInfo.ExchangeType == "1" ? "SH" : "SZ")}";
                                    strategyTradeBusinessInfo.stock_name = dealInfo.StockName;

                                    infos.Add(strategyTradeBusinessInfo);
                                }
                            }

                            Execute.OnUIThread(() =>
                            {
                                AIRobotContext.Publish(AIRobotPanel.View, AIRobotOperation.ReceiveOperateDealInfo, infos);
                            });
                        }
                        break;
                    case "300005":
                        //查询持仓信息
                        var positionReply = await SecuUser.TradeData.QueryPositionInfo();

                        if (positionReply.HasError)
                        {
                            Execute.OnUIThread(() =>
                            {
                                AIRobotContext.Publish(AIRobotPanel.View,
                                    AIRobotOperation.ReceiveOperatePositionErrorInfo, positionReply.ErrorInfo);
                            });
                        }
                        else
                        {
                            var positinInfos =
                                SecuUser.TradeData.GetPositionInfos(m_positionFilter);

                            var infos = new List<StrategyTradePositionInfo>();

                            if (positinInfos != null && positinInfos.Count > 0)
                            {
                                foreach (var positinInfo in positinInfos)
                                {
                                    StrategyTradePositionInfo strategyTradePositionInfo = new StrategyTradePositionInfo();

                                    strategyTradePositionInfo.cost_basis = (decimal)positinInfo.CostPrice;
                                    strategyTradePositionInfo.current_amount = positinInfo.CurrentAmount;
                                    strategyTradePositionInfo.enable_amount = positinInfo.EnableAmount;
                                    strategyTradePositionInfo.hold_amount = positinInfo.HoldAmount;
                                    strategyTradePositionInfo.income_balance = (decimal)positinInfo.IncomeBalance;
                                    strategyTradePositionInfo.last_price = (decimal)positinInfo.LastPrice;
                                    strategyTradePositionInfo.market_value = (decimal)positinInfo.MarketValue;
                                    // Position rows carry no timestamp here, so each one is
                                    // stamped with today's date at midnight.
                                    strategyTradePositionInfo.position_time = DateTime.Today;
                                    strategyTradePositionInfo.stock_code = $"{positinInfo.StockCode}.{(positinInfo.ExchangeType == "1" ? "SH" : "SZ")}";
                                    strategyTradePositionInfo.stock_name = positinInfo.StockName;

                                    infos.Add(strategyTradePositionInfo);
                                }
                            }

                            Execute.OnUIThread(() =>
                            {
                                AIRobotContext.Publish(AIRobotPanel.View,
                                    AIRobotOperation.ReceiveOperatePositionInfo, infos);
                            });
                        }
                        break;
                }
                // Reopens the gate and sets the next tick to 30 s, whichever branch ran or if none
                // did.
                IsIdle = true;
                MakeTimerDueTime();
            }
        }

        /// <summary>
        /// 设置下一次定时查询的时间
        /// </summary>
        private void MakeTimerDueTime(int dueTime = 30000)
        {
            // Change with period Infinite keeps the timer one-shot. The null check skips
            // rescheduling once OnClosed has cleared the field. The default of 30000 ms is 30
            // seconds; 0 fires at once.
            m_timer?.Change(dueTime, Timeout.Infinite);
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // Without authorization, the panel shows a prompt and starts neither subscriptions nor
            // polling.
            if (!m_isAuthorized)
            {
                IsLogin = false;
                ErrorPrompt = ResourceLocator.PageUriTable.vBLVsjOlq(200);
                return;
            }

            ErrorPrompt = ResourceLocator.PageUriTable.vBLVsjOlq(214);
            var aggregator = IoC.Get<IEventAggregator>();
            // Subscribes on every open; OnClosed unsubscribes the same handlers.
            aggregator.GetEvent<PubSubEvent<QuantizationLoginMessage>>().Subscribe(OnQuantizationLogin);
            aggregator.GetEvent<PubSubEvent<QuantizationReLoginMessage>>().Subscribe(OnQuantizationReLogin);

            // The timer is created once per open cycle, with its first tick 3000 ms (3 s) later.
            if (m_timer == null)
            {
                m_timer = new System.Threading.Timer(OnMonitorCommand, null, 3000, Timeout.Infinite);
            }

            // If the quantization service is already logged in, its server and cookie container
            // are reused and AutoLogin is skipped.
            if (Global.QuantizationContext.IsLogin)
            {
                AIRobotStatic.DoMain = Global.QuantizationContext.Server;
                AIRobotStatic.svrContainer = Global.QuantizationContext.CookieContainer;
                AIRobotStatic.Api.AIDateSetting(m_licenseDate);
                IsLogin = true;
                return;
            }

            // AutoLogin's outcome arrives later through OnQuantizationLogin. The cast requires
            // SecuUser to be this concrete User type.
            var user = (Bribebex.PBOXFAST.Infrastructure.User)SecuUser;
            QuantizationLoginHelper.AutoLogin(user.FundAccount, user.Password);
        }

        /// <summary>
        /// Tells the AIRobot panel to close, saves the user config and clears pop-ups before
        /// detaching events and the timer.
        /// </summary>
        public override void OnClosed()
        {
            AIRobotContext.Publish(AIRobotPanel.AIRobot, AIRobotOperation.ExecuteClose, null);
            AIRobotStatic.Config.AIRobotUserConfig.Save(ResourceLocator.PageUriTable.vBLVsjOlq(238));
            AIRobotContext.ClearPopWindow(true);
            var aggregator = IoC.Get<IEventAggregator>();
            aggregator.GetEvent<PubSubEvent<QuantizationLoginMessage>>().Unsubscribe(OnQuantizationLogin);
            aggregator.GetEvent<PubSubEvent<QuantizationReLoginMessage>>().Unsubscribe(OnQuantizationReLogin);
            // The field is cleared before the timer is disposed. A query that finishes afterwards
            // then finds m_timer null in MakeTimerDueTime and leaves the disposed timer alone.
            var timer = m_timer;
            m_timer = null;
            timer?.Dispose();
            base.OnClosed();
        }

        #region 主界面

        /// <summary>
        /// 用户手册
        /// </summary>
        public DelegateCommand UserManualCommand
        {
            get
            {
                // Each get builds a new DelegateCommand.
                return new DelegateCommand(() => { AIRobotContext.OpenUserManualWindow(); });
            }
        }

        /// <summary>
        /// IsLogin and ErrorPrompt are stored through the base GetValue/SetValue pair.
        /// </summary>
        public bool IsLogin
        {
            get { return GetValue(() => IsLogin); }
            set { SetValue(() => IsLogin, value); }
        }

        public string ErrorPrompt
        {
            get { return GetValue(() => ErrorPrompt); }
            set { SetValue(() => ErrorPrompt, value); }
        }

        /// <summary>
        /// 回测界面
        /// </summary>
        public DelegateCommand BackTestCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    AIRobotContext.OpenHisWindow();
                });
            }
        }

        #endregion

        #region 代码独写部分

        /// <summary>
        /// 读取授权信息，设置模块及各策略是否可见
        /// </summary>
        private void SetAIRobotStaticUserID()
        {
            // Everything sits in a try with an empty catch. A bad Base64 payload, a rejected key,
            // a failed decryption or a parse error ends the check silently. Flags set before the
            // failure stay set, and m_isAuthorized stays false otherwise.
            try
            {
                // When this system-config item holds the expected value, the panel and all three
                // strategies are enabled without reading a license file, and m_licenseDate stays
                // empty.
                var item = Global.SystemConfig.GetItem(ResourceLocator.PageUriTable.vBLVsjOlq(298));
                if (item?.Value == ResourceLocator.PageUriTable.vBLVsjOlq(376))
                {
                    m_isAuthorized = true;
                    AIRobotStatic.IsFirstStrategyVisible = true;
                    AIRobotStatic.IsSecondStrategyVisible = true;
                    AIRobotStatic.IsThirdStrategyVisible = true;
                    return;
                }

                // A missing license file leaves the panel unauthorized.
                string licensePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResourceLocator.PageUriTable.vBLVsjOlq(390));
                if (!File.Exists(licensePath))
                {
                    return;
                }

                using (StreamReader reader = new StreamReader(licensePath, Encoding.Default))
                {
                    string content = reader.ReadToEnd();
                    reader.Close();
                    if (string.IsNullOrEmpty(content))
                    {
                        return;
                    }

                    string key = ResourceLocator.PageUriTable.vBLVsjOlq(446);
                    // The file must hold Base64 text. It is decrypted with Rijndael in ECB mode
                    // with PKCS7 padding. The key's byte length must be one Rijndael accepts;
                    // otherwise the setter throws and the catch applies.
                    byte[] cipherBytes = Convert.FromBase64String(content);
                    RijndaelManaged rijndael = new RijndaelManaged
                    {
                        Key = Encoding.UTF8.GetBytes(key),
                        Mode = CipherMode.ECB,
                        Padding = PaddingMode.PKCS7
                    };
                    byte[] plainBytes = rijndael.CreateDecryptor().TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                    string license = Encoding.UTF8.GetString(plainBytes);
                    // The plaintext must be exactly 24 characters: 0-11 account, 12 module flag,
                    // 13-15 the three strategy flags, 16-23 expiry date.
                    if (license.Length != 24)
                    {
                        return;
                    }

                    //前12位为账号，不足12位以0补齐
                    if (license.Substring(0, 12) != ResourceLocator.PageUriTable.vBLVsjOlq(514))
                    {
                        // When the first 12 characters equal the value from the lookup, the
                        // account check is skipped. Otherwise the license must start with USER_ID
                        // and the remaining digits of the 12 must parse to zero. For example, user
                        // "1234567" requires "1234567" followed by "00000".
                        string userId = AIRobotStatic.USER_ID;
                        if (license.Substring(0, userId.Length) != userId)
                        {
                            return;
                        }
                        if (userId.Length < 12 && int.Parse(license.Substring(userId.Length, 12 - userId.Length)) != 0)
                        {
                            return;
                        }
                    }

                    //16位起的8位为到期日期
                    DateTime expireDate = DateTime.ParseExact(license.Substring(16, 8), ResourceLocator.PageUriTable.vBLVsjOlq(542), CultureInfo.CurrentCulture);
                    // The date is stored before the expiry test, so an expired license still
                    // records its date.
                    m_licenseDate = license.Substring(16, 8);
                    // The license stays valid through its expiry day; a date equal to today
                    // passes.
                    if (expireDate.Date < DateTime.Now.Date)
                    {
                        return;
                    }

                    // Each flag is read separately, and only the character '1' enables it. The
                    // strategy flags can therefore be on while the module flag leaves
                    // m_isAuthorized false.
                    if (license.Substring(12, 1) == "1")
                    {
                        m_isAuthorized = true;
                    }
                    if (license.Substring(13, 1) == "1")
                    {
                        AIRobotStatic.IsFirstStrategyVisible = true;
                    }
                    if (license.Substring(14, 1) == "1")
                    {
                        AIRobotStatic.IsSecondStrategyVisible = true;
                    }
                    if (license.Substring(15, 1) == "1")
                    {
                        AIRobotStatic.IsThirdStrategyVisible = true;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 将整数形式的日期和时间转换为时间
        /// </summary>
        private DateTime MyDateTime(int time, int date)
        {
            // Normalizes an integer time to six digits. Three digits or fewer are replaced by a
            // fixed string from the lookup. Longer than six drops the last three digits: 93000123
            // becomes "93000", then "093000". Four or five digits are left-padded with zeros, so
            // 1500 becomes "001500" and 93000 becomes "093000".
            string sTime = time.ToString();
            if (sTime.Length <= 3)
            {
                sTime = ResourceLocator.PageUriTable.vBLVsjOlq(568);
            }
            else if (sTime.Length == 5)
            {
                sTime = sTime.PadLeft(6, '0');
            }
            else if (sTime.Length > 6)
            {
                //去掉毫秒
                sTime = sTime.Remove(sTime.Length - 3, 3);
            }
            sTime = sTime.PadLeft(6, '0');

            string sDate = date.ToString();
            // A date that is not eight digits is replaced by today's date, in the same format
            // string the license expiry uses.
            if (sDate.Length != 8)
            {
                sDate = DateTime.Today.ToString(ResourceLocator.PageUriTable.vBLVsjOlq(542));
            }

            // Parses the date and time joined together. ParseExact throws when the string does not
            // match the format, and nothing in this method catches it.
            return DateTime.ParseExact(sDate + sTime, ResourceLocator.PageUriTable.vBLVsjOlq(584), CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// 委托单状态
        /// </summary>
        private string 委托状态(char cStatus)
        {
            // The status section is looked up only while the field is null. If the item is never
            // found, the lookup repeats on every call.
            if (m_entrustStatusConfig == null)
            {
                ConfigItem section = ((Bribebex.PBOXFAST.Infrastructure.Global)IoC.Get<IGlobal>())?.SystemConfig[ResourceLocator.PageUriTable.vBLVsjOlq(616)];
                m_entrustStatusConfig = section?.Items.Find(x => x.Value == ResourceLocator.PageUriTable.vBLVsjOlq(702));
            }

            // A status character with an entry in the config returns that entry's Name; otherwise
            // the character itself is returned, so an unmapped '8' yields "8".
            if (m_entrustStatusConfig?.HasItem(cStatus.ToString()) ?? false)
            {
                return m_entrustStatusConfig[cStatus.ToString()].Name;
            }
            return cStatus.ToString();
        }

        //量化服务登录结果
        private void OnQuantizationLogin(QuantizationLoginMessage msg)
        {
            // Login results for back-testing are ignored here.
            if (msg.IsBackTest)
            {
                return;
            }

            // On success, the service's server and cookie container are copied into AIRobotStatic
            // and the license date is pushed, the same steps OnOpened takes when the service is
            // already logged in.
            if (msg.IsLogin)
            {
                IsLogin = true;
                ErrorPrompt = ResourceLocator.PageUriTable.vBLVsjOlq(640);
                AIRobotStatic.DoMain = Global.QuantizationContext.Server;
                AIRobotStatic.svrContainer = Global.QuantizationContext.CookieContainer;
                AIRobotStatic.Api.AIDateSetting(m_licenseDate);
                return;
            }

            // On failure, the service's message is shown with a fixed suffix and the panel returns
            // to the logged-out state.
            ErrorPrompt = msg.Message + ResourceLocator.PageUriTable.vBLVsjOlq(652);
            IsLogin = false;
        }

        //量化服务重新登录结果
        private void OnQuantizationReLogin(QuantizationReLoginMessage msg)
        {
            // A successful non-back-test relogin only refreshes the server and cookies; IsLogin
            // and the license date are left as they are.
            if (!msg.IsBackTest && msg.IsSucceed)
            {
                AIRobotStatic.DoMain = Global.QuantizationContext.Server;
                AIRobotStatic.svrContainer = Global.QuantizationContext.CookieContainer;
            }
        }

        #endregion
    }
}
