/*
 * Shows the new-stock subscription list in a templated control and places subscription orders for
 * it, either on demand or automatically at a configured time. InitData fills DataSource from
 * AIRobotStatic.Api.GetNewStockInfo and uses QueryPrompt to report a failed or empty query. The
 * command properties, created in OnApplyTemplate, drive refresh, subscribe-all with a result
 * summary, and the settings and query dialogs. ReadConfig loads the hour, minute, end date and
 * auto-buy flag into fields. When auto-buy is on and the end date has not passed, it starts a
 * one-shot timer; each tick hops to the UI thread, checks the clock and re-arms the timer itself,
 * so polling runs until Dispose or a config change drops the timer.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Core;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    ///  新股申购表格
    /// </summary>
    public class NewStockDetailGrid : ComponentBase, IDisposable
    {

        #region 依赖属性
        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource",
                typeof(ObservableCollection<NewStockViewModel>),
                typeof(NewStockDetailGrid),
                new PropertyMetadata(new ObservableCollection<NewStockViewModel>(), null));

        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty RefreshCommandProperty =
            DependencyProperty.Register("RefreshCommand",
                typeof(ICommand),
                typeof(NewStockDetailGrid));

        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty QueryPromptProperty =
            DependencyProperty.Register("QueryPrompt",
                typeof(string),
                typeof(NewStockDetailGrid),
                new PropertyMetadata(""));

        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty AllBuyCommandProperty =
            DependencyProperty.Register("AllBuyCommand",
                typeof(ICommand),
                typeof(NewStockDetailGrid));

        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty SettingCommandProperty =
            DependencyProperty.Register("SettingCommand",
                typeof(ICommand),
                typeof(NewStockDetailGrid));

        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty QueryCommandProperty =
            DependencyProperty.Register("QueryCommand",
                typeof(ICommand),
                typeof(NewStockDetailGrid));
        #endregion

        #region 定时成交队列
        //定时
        private Timer _timerLoop;

        /// <summary>
        /// Compared with DateTime.Now.Hour in LoopCommand_Execute; the automatic subscription fires
        /// only when both this and _minute match the current time.
        /// </summary>
        private int _hour;

        /// <summary>
        /// Compared with DateTime.Now.Minute together with _hour.
        /// </summary>
        private int _minute;

        /// <summary>
        /// Automatic subscription runs only while the current time is at or before this value.
        /// ReadConfig also checks it to decide whether to create the timer at all.
        /// </summary>
        private DateTime _endDate;

        /// <summary>
        /// When false, ReadConfig disposes the timer, so no automatic order is ever placed.
        /// </summary>
        private bool _autoBuy;
        #endregion


        #region 依赖属性封装
        /// <summary>
        /// DataSource
        /// </summary>
        [Description("DataSource")]
        [Browsable(true)]
        public ObservableCollection<NewStockViewModel> DataSource
        {
            // Returns the per-instance collection set in the constructor, not the shared metadata
            // default.
            get { return (ObservableCollection<NewStockViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
        /// <summary>
        /// 刷新命令
        /// </summary>
        [Description("刷新命令")]
        [Browsable(true)]
        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }
        /// <summary>
        /// 提示信息
        /// </summary>
        [Description("提示信息")]
        [Browsable(true)]
        public string QueryPrompt
        {
            // Empty after a query that returns rows; otherwise holds the error or no-data text set
            // by InitData.
            get { return (string)GetValue(QueryPromptProperty); }
            set { SetValue(QueryPromptProperty, value); }
        }
        /// <summary>
        /// AllBuyCommand
        /// </summary>
        [Description("AllBuyCommand")]
        [Browsable(true)]
        public ICommand AllBuyCommand
        {
            get { return (ICommand)GetValue(AllBuyCommandProperty); }
            set { SetValue(AllBuyCommandProperty, value); }
        }
        /// <summary>
        /// SettingCommand
        /// </summary>
        [Description("SettingCommand")]
        [Browsable(true)]
        public ICommand SettingCommand
        {
            get { return (ICommand)GetValue(SettingCommandProperty); }
            set { SetValue(SettingCommandProperty, value); }
        }
        /// <summary>
        /// QueryCommand
        /// </summary>
        [Description("QueryCommand")]
        [Browsable(true)]
        public ICommand QueryCommand
        {
            get { return (ICommand)GetValue(QueryCommandProperty); }
            set { SetValue(QueryCommandProperty, value); }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 静态构造
        /// </summary>
        static NewStockDetailGrid()
        {
            // Points the default style key at this type, so the theme style keyed by
            // NewStockDetailGrid supplies the template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NewStockDetailGrid),
                new FrameworkPropertyMetadata(typeof(NewStockDetailGrid)));
        }

        /// <summary>
        /// 构造
        /// </summary>
        public NewStockDetailGrid()
        {
            // The metadata default collection is one object shared by every instance, so each grid
            // gets its own collection here before InitData fills it.
            SetCurrentValue(DataSourceProperty, new ObservableCollection<NewStockViewModel>());
            // The API query and config read run synchronously during construction. If auto-buy is
            // active, the timer is started from here, before any template is applied.
            InitData();
            ReadConfig();
        }
        #endregion

        /// <summary>
        /// 表格数据行
        /// </summary>
        public class NewStockViewModel : ViewModelBase
        {

            /// <summary>
            /// A 1-based row number assigned by InitData from list position, not a value from the
            /// server.
            /// </summary>
            public int ID
            {
                get { return GetValue<int>(() => ID); }
                set { SetValue(() => ID, value); }
            }
            /// <summary>
            /// 证券代码
            /// </summary>
            public string stock_code
            {
                get { return GetValue<string>(() => stock_code); }
                set { SetValue(() => stock_code, value); }
            }
            public string stock_name
            {
                get { return GetValue<string>(() => stock_name); }
                set { SetValue(() => stock_name, value); }
            }
            public string stkcode_status
            {
                get { return GetValue<string>(() => stkcode_status); }
                set { SetValue(() => stkcode_status, value); }
            }
            public string up_price
            {
                get { return GetValue<string>(() => up_price); }
                set { SetValue(() => up_price, value); }
            }
            public string down_price
            {
                get { return GetValue<string>(() => down_price); }
                set { SetValue(() => down_price, value); }
            }
            public string high_amount
            {
                get { return GetValue<string>(() => high_amount); }
                set { SetValue(() => high_amount, value); }
            }
            public string low_amount
            {
                get { return GetValue<string>(() => low_amount); }
                set { SetValue(() => low_amount, value); }
            }
            public string issue_date
            {
                get { return GetValue<string>(() => issue_date); }
                set { SetValue(() => issue_date, value); }
            }
            /// <summary>
            /// Sent as order_price when entrusting, copied as the same string.
            /// </summary>
            public string last_price
            {
                get { return GetValue<string>(() => last_price); }
                set { SetValue(() => last_price, value); }
            }
            /// <summary>
            /// Sent as order_amount, so each order is for the full enable amount.
            /// </summary>
            public string enable_amount
            {
                get { return GetValue<string>(() => enable_amount); }
                set { SetValue(() => enable_amount, value); }
            }
            /// <summary>
            /// 市场
            /// </summary>
            public string exchange_type
            {
                // Copied into the entrust info so each order goes to the row's market.
                get { return GetValue<string>(() => exchange_type); }
                set { SetValue(() => exchange_type, value); }
            }
        }

        /// <summary>
        /// 当模板应用时
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            //更新命令
            RefreshCommand = new RelayCommand(RefreshCommand_Execute);
            // Despite its name, SingleBuyCommand_Execute refreshes and then orders every row. The
            // commands are only created once the template is applied, so they are null before
            // that.
            AllBuyCommand = new RelayCommand(() => 
            {
                SingleBuyCommand_Execute();
            });
            SettingCommand = new RelayCommand(() => 
            {
                NewStockSettingWindow window = new NewStockSettingWindow();
                window.Owner = QuaberixContext.MainWidow;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                var r = window.ShowDialog();
                // ShowDialog returns bool?; only an explicit true rereads the config, so
                // cancelling or closing leaves the current timer state untouched.
                if (r == true)
                {
                    //重新读取配置
                    ReadConfig();
                }
            });
            QueryCommand = new RelayCommand(() => 
            {
                NewStockQueryWindow window = new NewStockQueryWindow();
                window.Owner = QuaberixContext.MainWidow;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // Modal; the result is ignored and the grid is not refreshed afterwards.
                window.ShowDialog();
            });
        }

        #region IDiposable成员
        /// <summary>
        /// 回收
        /// </summary>
        public void Dispose()
        {
            // Nulling the field turns later LoopTimer calls into no-ops, so a pending tick cannot
            // re-arm a disposed timer.
            if (_timerLoop != null)
            {
                _timerLoop.Dispose();
                _timerLoop = null;
            }
        }
        #endregion

        #region 自定义方法
        /// <summary>
        /// 定时触发
        /// </summary>
        public void LoopTimer(int dueTime = 30000)
        {
            // Re-arms the timer for one firing dueTime ms from now, with the period set to
            // Infinite. It does nothing when no timer exists, which happens when auto-buy is off
            // or after Dispose.
            if (_timerLoop != null)
            {
                _timerLoop?.Change(dueTime, Timeout.Infinite);
            }
        }
        /// <summary>
        /// 定时器回调
        /// </summary>
        /// <param name="state"></param>
        private void TimerCallBack_Execute(object state)
        {
            // Timer callbacks run on a thread-pool thread; BeginInvoke queues the work onto the
            // control's dispatcher, so DataSource and UI changes happen on the UI thread.
            this.Dispatcher.BeginInvoke(LoopCommand_Execute);
        }


        #region 委托回调函数
        /// <summary>
        /// 数据初始化
        /// </summary>
        private void InitData()
        {
            // Clearing first means a failed or empty query leaves an empty grid rather than stale
            // rows.
            DataSource.Clear();
            var r = AIRobotStatic.Api.GetNewStockInfo();
            // A non-zero ErrorNo counts as failure; Result is not read in that case.
            if (r.ErrorNo != 0)
            {
                QueryPrompt = "查询新股申购信息错误！";
                return;
            }
            QueryPrompt = "";
            var list = r.Result.ipo_stock_list;
            if (list == null || list.Count == 0)
            {
                QueryPrompt = "没有上证所、深交所新股申购信息！";
                return;
            }
            int max = list.Count;
            NewStockInfo info = null;
            NewStockViewModel vm = null;
            for (int i = 0; i < max; i++)
            {
                info = list[i];
                // Each server record becomes one row. For example, the third item (i = 2) gets ID
                // 3.
                vm = new NewStockViewModel()
                {
                    down_price = info.down_price,
                    high_amount = info.high_amount,
                    enable_amount = info.enable_amount,
                    ID = i + 1,
                    issue_date = info.issue_date,
                    last_price = info.last_price,
                    low_amount = info.low_amount,
                    stkcode_status = info.stkcode_status,
                    stock_code = info.stock_code,
                    stock_name = info.stock_name,
                    up_price = info.up_price,
                    exchange_type = info.exchange_type
                };
                DataSource.Add(vm);
            }
        }
        /// <summary>
        /// 读取配置消息
        /// </summary>
        private void ReadConfig()
        {
            if (AIRobotStatic.Config != null)
            {
                // Uses the user's own section first and falls back to the global AIRobotConfig
                // section when the user section has no items.
                var section = AIRobotContext.GetUserConfig(AIRobotKeyNames.NewStock, true);
                if (section.Items.Count == 0)
                {
                    section = AIRobotStatic.Config.AIRobotConfig[AIRobotKeyNames.NewStock];
                }
                // If both sections are empty, the fields keep their previous values. On the first
                // call those are the defaults, so _autoBuy is false and no timer starts.
                if (section.Items.Count > 0)
                {
                    try
                    {
                        // Any exception while reading or converting the four values resets all of
                        // them in the catch block.
                        _endDate = Convert.ToDateTime(section[AIRobotKeyNames.NewStockEndDate].Value);
                        _hour = Convert.ToInt32(section[AIRobotKeyNames.NewStockHour].Value);
                        _minute = Convert.ToInt32(section[AIRobotKeyNames.NewStockMinute].Value);
                        _autoBuy = Convert.ToBoolean(section[AIRobotKeyNames.NewStockAutoBuy].Value);
                    }
                    catch
                    {
                        // Setting the end date to yesterday, together with _autoBuy false,
                        // guarantees the check below drops the timer.
                        _endDate = DateTime.Now.AddDays(-1);
                        _hour = 0;
                        _minute = 0;
                        _autoBuy = false;
                    }
                }
                // Example: _autoBuy true and _endDate tomorrow gives a new timer created disarmed,
                // and LoopTimer(1000) makes the first check one second later.
                if (_autoBuy && _endDate >= DateTime.Now)
                {
                    // Disposes any earlier timer so that rereading the config after the settings
                    // dialog never leaves two timers polling.
                    _timerLoop?.Dispose();
                    _timerLoop = new Timer(new TimerCallback(TimerCallBack_Execute), null, Timeout.Infinite, Timeout.Infinite);
                    LoopTimer(1000);
                }
                else
                {
                    _timerLoop?.Dispose();
                    _timerLoop = null;
                }
            }
        }
        /// <summary>
        /// 自动申购
        /// </summary>
        private void BuyCommand_Execute()
        {
            NewStockEntrustInfo info = null;
            NewStockViewModel vm = null;

            // Used by the timed path. The results of EntrustNewStock are not examined and no
            // message is shown, so failed orders pass unnoticed.
            int max = DataSource.Count;
            if (max <= 0)
            {
                return;
            }
            for (int i = 0; i < max; i++)
            {
                info = new NewStockEntrustInfo();
                vm = DataSource[i];
                info.exchange_type = vm.exchange_type;
                // Same field mapping as SingleBuyCommand_Execute: full enable_amount at
                // last_price.
                info.order_amount = vm.enable_amount;
                info.order_price = vm.last_price;
                info.stock_code = vm.stock_code;
                //申购进行全额
                AIRobotStatic.Api.EntrustNewStock(info);
            }
        }
        /// <summary>
        /// 刷新
        /// </summary>
        private void RefreshCommand_Execute()
        {
            InitData();
        }
        /// <summary>
        /// 全部申购
        /// </summary>
        private void SingleBuyCommand_Execute()
        {
            //先进行数据刷新
            InitData();

            // Starts as null. String concatenation treats null as empty, so the first += produces
            // just the first line.
            string strMessage = null;
            string str = null;
            NewStockEntrustInfo info = null;
            NewStockViewModel vm = null;

            // Counted after the refresh, so the orders reflect the latest query. A failed query
            // leaves zero rows and shows the no-subscription notice.
            int max = DataSource.Count;
            if (max <= 0)
            {
                MessageBox.Info("当前无新股申购", "系统消息");
                return;
            }
            for (int i = 0; i < max; i++)
            {
                info = new NewStockEntrustInfo();
                vm = DataSource[i];
                info.exchange_type = vm.exchange_type;
                info.order_amount = vm.enable_amount;
                info.order_price = vm.last_price;
                info.stock_code = vm.stock_code;
                //申购进行全额
                var data =AIRobotStatic.Api.EntrustNewStock(info);
                // Each row adds one line: the entrust_no on success, the ErrorInfo on failure. For
                // example, two rows with one failure give one success line and one failure line.
                if(data.ErrorNo==0)
                {
                    str = "证券代码: " + info.stock_code + " 委托成功(" + data.Result.entrust_no + ")\n";
                    strMessage += str;
                }
                else
                {
                    str = "证券代码: " + info.stock_code + " 委托失败(" + data.ErrorInfo + ")\n";
                    strMessage += str;
                }
            }

            // One summary dialog is shown after every row has been entrusted, not one dialog per
            // order.
            MessageBox.Info(strMessage, "申购委托结果");
        }

        /// <summary>
        /// 定时触发监控
        /// </summary>
        private void LoopCommand_Execute()
        {
            DateTime dt = DateTime.Now;
            // With the default 30-second re-arm, checks normally land inside the configured
            // minute. Example: _hour 9 and _minute 30 match on a tick at 09:30:12.
            if (_hour == dt.Hour && _minute == dt.Minute && _endDate >= dt)
            {
                InitData();
                BuyCommand_Execute();
                // Waits 2 minutes so the next check falls after the matched minute, preventing a
                // second round of orders in the same minute.
                LoopTimer(120000);
            }
            else
            {
                // Re-arms for the default 30000 ms. Without this re-arm the one-shot timer would
                // stop polling.
                LoopTimer();
            }
        }



        #endregion
        #endregion
    }
}
