/*
 * Shows the selected AI robot's positions as row view models in DataSource, with QueryPrompt
 * holding a no-record or error text. The robot id arrives through the AIRobotTrade channel. A
 * change of id, the template being applied, or RefreshCommand each go through
 * OnStrategyTradePositionChanged. When the stored query date equals today, that method only
 * publishes a Position query on AITradeQuery, and rows come back later through
 * OnUpdateStrategyPositionInfo. Otherwise it queries the API on a worker thread, and
 * AsyncQueryRobotTradeEntrust rebuilds the rows on the dispatcher; both paths number rows from 1
 * and derive income_ratio the same way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TORREBEX.WPF.Core;
using Bribebex.WPF.Core;
using QUABERIX.Core;
using Bribebex.Core;

namespace Bribebex.PTrade.SmartInvest
{
    public class PositionDetailPaginationGrid : ComponentBase
    {

        /// <summary>
        /// Row view model for one position. Every property except font_color is stored through
        /// ViewModelBase's GetValue/SetValue, and the grid fills each row once when it rebuilds its
        /// collection.
        /// </summary>
        public class StrategyTradePositionViewModel : TORREBEX.WPF.Core.ViewModelBase
        {
            /// <summary>
            /// Static brushes shared by every row; font_color picks one of the three by the sign of
            /// income_balance.
            /// </summary>
            private static readonly System.Windows.Media.SolidColorBrush IncomeIncreaseColor =
                new System.Windows.Media.SolidColorBrush(
                    (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#EB4242"));

            private static readonly System.Windows.Media.SolidColorBrush IncomeShrinkColor =
                new System.Windows.Media.SolidColorBrush(
                    (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#3CA038"));

            private static readonly System.Windows.Media.SolidColorBrush IncomeEqualColor =
                new System.Windows.Media.SolidColorBrush(
                    (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#24B4AF"));

            /// <summary>
            /// 编号
            /// </summary>
            public int ID
            {
                get { return this.GetValue(() => ID); }
                set { this.SetValue(() => ID, value); }
            }

            /// <summary>
            /// 成交日期
            /// </summary>
            public string position_time
            {
                get { return this.GetValue(() => position_time); }
                set { this.SetValue(() => position_time, value); }
            }

            /// <summary>
            /// 证券代码
            /// </summary>
            public string stock_code
            {
                get { return this.GetValue(() => stock_code); }
                set { this.SetValue(() => stock_code, value); }
            }

            /// <summary>
            /// 证券名称
            /// </summary>
            public string stock_name
            {
                get { return this.GetValue(() => stock_name); }
                set { this.SetValue(() => stock_name, value); }
            }

            /// <summary>
            /// 持仓股数 
            /// </summary>
            public long current_amount
            {
                get { return this.GetValue(() => current_amount); }
                set { this.SetValue(() => current_amount, value); }
            }

            /// <summary>
            /// 可用股数 
            /// </summary>
            public long enable_amount
            {
                get { return this.GetValue(() => enable_amount); }
                set { this.SetValue(() => enable_amount, value); }
            }

            /// <summary>
            /// 冻结股数 
            /// </summary>
            public long hold_amount
            {
                get { return this.GetValue(() => hold_amount); }
                set { this.SetValue(() => hold_amount, value); }
            }

            /// <summary>
            /// 建仓成本 
            /// </summary>
            public decimal cost_basis
            {
                get { return this.GetValue(() => cost_basis); }
                set { this.SetValue(() => cost_basis, value); }
            }

            /// <summary>
            /// 最新价 
            /// </summary>
            public decimal last_price
            {
                get { return this.GetValue(() => last_price); }
                set { this.SetValue(() => last_price, value); }
            }

            /// <summary>
            /// 浮动盈亏
            /// </summary>
            public decimal income_balance
            {
                get { return this.GetValue(() => income_balance); }
                set { this.SetValue(() => income_balance, value); }
            }

            /// <summary>
            /// 盈亏比例
            /// </summary>
            public decimal income_ratio
            {
                // A percentage with two decimals that the grid computes from last_price and
                // cost_basis, not from income_balance.
                get { return this.GetValue(() => income_ratio); }
                set { this.SetValue(() => income_ratio, value); }
            }

            /// <summary>
            /// 持仓市值 
            /// </summary>
            public decimal market_value
            {
                get { return this.GetValue(() => market_value); }
                set { this.SetValue(() => market_value, value); }
            }

            /// <summary>
            /// 字体颜色
            /// </summary>
            public System.Windows.Media.SolidColorBrush font_color
            {
                get
                {
                    // Zero, including a row whose income_balance was never set, falls to
                    // IncomeEqualColor; for example 12.5 gives IncomeIncreaseColor and -3 gives
                    // IncomeShrinkColor.
                    if (this.income_balance > 0)
                    {
                        return IncomeIncreaseColor;
                    }
                    else if (this.income_balance < 0)
                    {
                        return IncomeShrinkColor;
                    }
                    else
                    {
                        return IncomeEqualColor;
                    }
                }
            }
        }

        /// <summary>
        /// The default value is one collection instance created at registration; each grid sets
        /// its own collection in the constructor.
        /// </summary>
        public static readonly System.Windows.DependencyProperty DataSourceProperty = System.Windows.DependencyProperty.Register("DataSource", typeof(ObservableCollection<StrategyTradePositionViewModel>), typeof(PositionDetailPaginationGrid), new PropertyMetadata(new ObservableCollection<StrategyTradePositionViewModel>()));

        /// <summary>
        /// RefreshCommand and AllSellCommand have no default value; OnApplyTemplate assigns both
        /// and replaces any value set earlier.
        /// </summary>
        public static readonly System.Windows.DependencyProperty RefreshCommandProperty = System.Windows.DependencyProperty.Register("RefreshCommand", typeof(ICommand), typeof(PositionDetailPaginationGrid));

        public static readonly System.Windows.DependencyProperty AllSellCommandProperty = System.Windows.DependencyProperty.Register("AllSellCommand", typeof(ICommand), typeof(PositionDetailPaginationGrid));

        /// <summary>
        /// Defaults to empty. The grid sets it to empty on success, to a no-record text on an empty
        /// result, or to an error text.
        /// </summary>
        public static readonly System.Windows.DependencyProperty QueryPromptProperty = System.Windows.DependencyProperty.Register("QueryPrompt", typeof(string), typeof(PositionDetailPaginationGrid), new PropertyMetadata(""));

        static PositionDetailPaginationGrid()
        {
            // Points the default style key at this type, so the template is looked up for
            // PositionDetailPaginationGrid rather than for ComponentBase.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PositionDetailPaginationGrid),
                new FrameworkPropertyMetadata(typeof(PositionDetailPaginationGrid)));
        }

        public PositionDetailPaginationGrid()
        {
            // Seeds the day tracker so the first PTradeAIPosition message on the same day is not
            // dropped by the day-change check.
            this.m_currChgDate = System.DateTime.Today;
            this.SetCurrentValue(DataSourceProperty, new ObservableCollection<StrategyTradePositionViewModel>());
            // Passed as the third argument of StrategyTradePositionInfoQry; nothing in this class
            // changes it after construction.
            this.m_pageSize = 1;
            //订阅消息
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotTrade, OnAIRobotTrade);
            // Subscriptions are made here, so messages can arrive before OnApplyTemplate. Until
            // then m_strategyTradeID is null, so the refresh path returns early and position
            // updates return at the today check.
            AIRobotContext.AddObserver(AIRobotPanel.PTradeAI, OnUpdateStrategyPositionInfo);
            //注册发布
            AIRobotContext.RegisterPublish(AIRobotPanel.AITradeQuery);
        }

        [System.ComponentModel.Description("DataSource")]
        [System.ComponentModel.Browsable(true)]
        public System.Collections.ObjectModel.ObservableCollection<StrategyTradePositionViewModel> DataSource
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<StrategyTradePositionViewModel>)this.GetValue(DataSourceProperty); }
            set { this.SetValue(DataSourceProperty, value); }
        }

        [System.ComponentModel.Description("刷新命令")]
        [System.ComponentModel.Browsable(true)]
        public System.Windows.Input.ICommand RefreshCommand
        {
            get { return (System.Windows.Input.ICommand)this.GetValue(RefreshCommandProperty); }
            set { this.SetValue(RefreshCommandProperty, value); }
        }

        [System.ComponentModel.Description("一键清仓")]
        [System.ComponentModel.Browsable(true)]
        public System.Windows.Input.ICommand AllSellCommand
        {
            get { return (System.Windows.Input.ICommand)this.GetValue(AllSellCommandProperty); }
            set { this.SetValue(AllSellCommandProperty, value); }
        }


        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("提示信息")]
        public string QueryPrompt
        {
            get { return (string)this.GetValue(QueryPromptProperty); }
            set { this.SetValue(QueryPromptProperty, value); }
        }

        /// <summary>
        /// 持仓变更回调事件,检查当前是否为当天交易日是则进行刷新查询
        /// </summary>
        private void OnStrategyTradePositionChanged()
        {
            // The empty catch swallows any exception, so a failure leaves the previous rows and
            // prompt in place.
            try
            {
                // Null means OnApplyTemplate has not run yet, so there is no query date to
                // compare.
                if (this.m_strategyTradeID == null) { return; }

                // OnApplyTemplate stores today's date, so this matches unless the calendar day has
                // changed since then. The today branch only sends a request and leaves the rows
                // untouched until a PTradeAIPosition reply arrives.
                if(this.m_strategyTradeID == System.DateTime.Today.ToString("yyyy-MM-dd"))
                {
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, "Position");
                }
                else
                {
                    if (this.m_robotID == null)
                    {
                        // With no robot there is nothing to query, so earlier rows and any message
                        // are cleared.
                        this.DataSource.Clear();
                        this.QueryPrompt = "";
                        return;
                    }
                    // The continuation runs only if the worker throws, for example inside the API
                    // call; an exception raised in the UI update the worker dispatches does not
                    // reach it. BeginInvoke moves the failure text onto the UI thread.
                    System.Threading.Tasks.Task.Run(new System.Action(this.AsyncQueryRobotTradeEntrust)).ContinueWith(t => this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.DataSource.Clear();
                        this.QueryPrompt = "查询失败:" + t.Exception.GetBaseException().Message;
                    })), System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
                }
                
            }
            catch
            {
            }
        }

        /// <summary>
        /// AI机器人交易消息通知
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="data"></param>
        private void OnAIRobotTrade(AIRobotOperation OP, object data)
        {
            if (OP == AIRobotOperation.Trade)
            {
                // A non-string payload yields null. That clears the stored robot and, on the
                // date-mismatch path, empties the grid.
                string id = data as string;
                // Repeated notifications for the same robot are ignored, so only a real switch
                // triggers a reload.
                if (this.m_robotID != id)
                {
                    this.m_robotID = id;
                    this.OnStrategyTradePositionChanged();
                }
            }
        }

        private void OnUpdateStrategyPositionInfo(AIRobotOperation OP, object data)
        {
            try
            {
                if(OP == AIRobotOperation.PTradeAIPosition)
                {
                    // On the first message after the day changes, the tracker moves to the new day
                    // and that message is discarded without touching the rows.
                    if (this.m_currChgDate != System.DateTime.Today)
                    {
                        this.m_currChgDate = System.DateTime.Today;
                        return;
                    }

                    // Replies are applied only while the query date is today, which is the case in
                    // which OnStrategyTradePositionChanged published the request.
                    if(this.m_strategyTradeID != System.DateTime.Today.ToString("yyyy-MM-dd"))
                    {
                        return;
                    }
           
                    // Rows are cleared before the payload is checked, so an empty or non-list
                    // payload leaves an empty grid with the no-record prompt.
                    this.DataSource.Clear();

                    var ret = data as System.Collections.Generic.List<StrategyTradePositionInfo>;

                    if (ret == null || ret.Count == 0)
                    {
                        this.QueryPrompt = "无记录";
                        return;
                    }

                    this.QueryPrompt = "";

                    for (int i = 0; i < ret.Count; i++)
                    {
                        var info = ret[i];
                        StrategyTradePositionViewModel vm = new StrategyTradePositionViewModel();
                        // IDs are 1-based positions in the received list and are reassigned on
                        // every rebuild.
                        vm.ID = i + 1;
                        vm.cost_basis = info.cost_basis;
                        vm.current_amount = info.current_amount;
                        vm.enable_amount = info.enable_amount;
                        vm.hold_amount = info.hold_amount;
                        vm.income_balance = info.income_balance;
                        vm.last_price = info.last_price;
                        vm.market_value = info.market_value;
                        // Uses the 24-hour clock; the formatted string is what the row displays.
                        vm.position_time = info.position_time.ToString("yyyy-MM-dd HH:mm:ss");
                        vm.stock_code = info.stock_code;
                        vm.stock_name = info.stock_name;

                        // A zero cost basis would throw DivideByZeroException on decimal division,
                        // so a zero or negative basis is reported as a 0 ratio.
                        if (info.cost_basis <= 0)
                        {
                            vm.income_ratio = 0;
                        }
                        else
                        {
                            // For example, last_price 11.00 and cost_basis 10.00 give (1.1 - 1) *
                            // 100 = 10.00, and last_price 9.87 gives -1.30 after rounding to two
                            // places.
                            vm.income_ratio = Math.Round((info.last_price / info.cost_basis - 1) * 100, 2);
                        }

                        this.DataSource.Add(vm);
                    }

                }
                else if(OP == AIRobotOperation.PTradeAIDealError)
                {
                    // An error message replaces the rows; a payload that is not a string leaves
                    // QueryPrompt null.
                    this.DataSource.Clear();
                    this.QueryPrompt = data as string;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets the query date to today's yyyy-MM-dd string and runs the first refresh. Because the
        /// date matches, that refresh publishes a Position query whether or not a robot has been
        /// chosen.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            //初始化设置日期为当天
            this.m_strategyTradeID = System.DateTime.Today.ToString("yyyy-MM-dd");
            //初始化查询日期通知条件
            OnStrategyTradePositionChanged();

            // The commands are created after the initial refresh, and again on every template
            // application.
            this.RefreshCommand = new RelayCommand(RefreshCommand_Executed);
            this.AllSellCommand = new RelayCommand(AllSellCommand_Executed);
        }

        /// <summary>
        /// 异步请求查询持仓数据
        /// </summary>
        private void AsyncQueryRobotTradeEntrust()
        {
            // This call blocks on a worker thread. The robot id is captured at call time, and the
            // result is dropped if the robot changes before it is applied.
            string robotID = this.m_robotID;
            // Runs synchronously on the worker thread. The query date and page size are read from
            // the fields at call time, and ErrorNo and ErrorInfo on the result are checked on the
            // UI thread below.
            var ret = AIRobotStatic.Api.StrategyTradePositionInfoQry(robotID, this.m_strategyTradeID, this.m_pageSize);
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this.m_robotID != robotID) { return; }
                this.DataSource.Clear();

                // A non-zero ErrorNo shows the API's error text and leaves the grid empty, since
                // the rows were already cleared.
                if (ret.ErrorNo != 0)
                {
                    this.QueryPrompt = "查询失败:" + ret.ErrorInfo;
                    return;
                }

                this.QueryPrompt = "";

                //上游返回的是数组形式的持仓数据
                List<StrategyTradePositionInfo> rets = ret.Result.positions;

                // A missing or empty positions list is treated as no records, the same as on the
                // message-driven path.
                if (rets == null || rets.Count == 0)
                {
                    this.QueryPrompt = "无记录";
                    return;
                }

                int count = rets.Count;
                StrategyTradePositionInfo info = null;
                StrategyTradePositionViewModel vm = null;

                // This row mapping repeats the one in OnUpdateStrategyPositionInfo, so a change to
                // the fields or to the income_ratio formula has to be made in both places.
                for (int i = 0; i < count; i++)
                {
                    info = rets[i];
                    vm = new StrategyTradePositionViewModel();
                    vm.ID = i + 1;
                    vm.cost_basis = info.cost_basis;
                    vm.current_amount = info.current_amount;
                    vm.enable_amount = info.enable_amount;
                    vm.hold_amount = info.hold_amount;
                    vm.income_balance = info.income_balance;
                    vm.last_price = info.last_price;
                    vm.market_value = info.market_value;
                    vm.position_time = info.position_time.ToString("yyyy-MM-dd HH:mm:ss");
                    vm.stock_code = info.stock_code;
                    vm.stock_name = info.stock_name;

                    if (info.cost_basis <= 0)
                    {
                        vm.income_ratio = 0;
                    }
                    else
                    {
                        vm.income_ratio = Math.Round((info.last_price / info.cost_basis - 1) * 100, 2);
                    }
         
                    this.DataSource.Add(vm);
                }
            }));
        }

        /// <summary>
        /// 手动刷新持仓命令
        /// </summary>
        private void RefreshCommand_Executed()
        {
            this.OnStrategyTradePositionChanged();
        }

        /// <summary>
        /// 一键清仓
        /// </summary>
        private void AllSellCommand_Executed()
        {
            // The guard uses the rows on screen: with no robot or an empty grid it reports no
            // positions and does not call the API.
            if (this.m_robotID == null || this.DataSource.Count <= 0) { Bribebex.WPF.Core.MessageBox.Info("当前机器人无持仓!", "一键清仓"); return; }

            if (Bribebex.WPF.Core.MessageBox.Confirm("是否一键清仓所有持仓?", "确认清仓") != Bribebex.WPF.Core.MessageBoxResult.Yes)
            {
                return;
            }

            // After confirmation the sell request runs synchronously on the UI thread, and the
            // grid is not reloaded here.
            var ret = AIRobotStatic.Api.PositionSellAll(this.m_robotID);

            if (ret.ErrorNo == 0)
            {
                // On success the API's ErrorInfo text is shown as the information message.
                Bribebex.WPF.Core.MessageBox.Info(ret.ErrorInfo, "提示");
            }
            else
            {
                Bribebex.WPF.Core.MessageBox.Error("异常:" + ret.ErrorInfo, "提示");
            }
        }
        /// <summary>
        /// Set only by OnAIRobotTrade; read by the refresh, query and sell paths.
        /// </summary>
        private string m_robotID;

        /// <summary>
        /// Calendar day last seen by the position handler, used to spot a day change.
        /// </summary>
        private System.DateTime m_currChgDate;
        /// <summary>
        /// Query date as a yyyy-MM-dd string; null before OnApplyTemplate, which sets it to today.
        /// </summary>
        private string m_strategyTradeID;
        private int m_pageSize;
    }
}
