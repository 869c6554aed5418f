/*
 * Shows the entrust list for the current trading account and lets the user cancel checked orders
 * or every cancellable one. For today's date, NotifyAIQueryData only publishes a query request on
 * the AI robot channel, and OnPTradeAI later rebuilds DataSource from the pushed list. Any other
 * currentDate is loaded by a blocking API call on a pool thread and applied through the
 * Dispatcher. OnTradeChanged stores the account type from trade messages and re-queries when it
 * changes. While isWithDraw is held during a cancel run, refreshes and incoming pushes skip their
 * work, so the rows being cancelled are not replaced.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SmartInvest
{
    public class EntrustDetailPaginationGrid : ComponentBase
    {
        #region
        static EntrustDetailPaginationGrid()
        {
            // Points the default style key at this type so WPF looks up the control's template
            // from the theme style keyed by EntrustDetailPaginationGrid; without it the key
            // inherited from the base class would apply.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EntrustDetailPaginationGrid),
                    new FrameworkPropertyMetadata(typeof(EntrustDetailPaginationGrid)));
        }

        /// <summary>
        /// DataSourceProperty依赖属性
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource",
                                        typeof(ObservableCollection<StrategyTradeEntrustViewModel>),
                                        typeof(EntrustDetailPaginationGrid),
                                        new PropertyMetadata(new ObservableCollection<StrategyTradeEntrustViewModel>()));

        /// <summary>
        /// 数据源
        /// </summary>
        [Description("DataSource")]
        [Browsable(true)]
        public ObservableCollection<StrategyTradeEntrustViewModel> DataSource
        {
            get { return (ObservableCollection<StrategyTradeEntrustViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// RefreshCommandProperty依赖属性
        /// </summary>
        public static readonly DependencyProperty RefreshCommandProperty =
            DependencyProperty.Register("RefreshCommand", typeof(ICommand), typeof(EntrustDetailPaginationGrid));

        /// <summary>
        /// 刷新命令
        /// </summary>
        [Browsable(true)]
        [Description("刷新命令")]
        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        /// <summary>
        /// WithDrawCommandProperty依赖属性
        /// </summary>
        public static readonly DependencyProperty WithDrawCommandProperty =
            DependencyProperty.Register("WithDrawCommand", typeof(ICommand), typeof(EntrustDetailPaginationGrid));

        /// <summary>
        /// 撤单命令
        /// </summary>
        [Browsable(true)]
        [Description("撤单命令")]
        public ICommand WithDrawCommand
        {
            get { return (ICommand)GetValue(WithDrawCommandProperty); }
            set { SetValue(WithDrawCommandProperty, value); }
        }

        /// <summary>
        /// AllWithDrawCommandProperty依赖属性
        /// </summary>
        public static readonly DependencyProperty AllWithDrawCommandProperty =
            DependencyProperty.Register("AllWithDrawCommand", typeof(ICommand), typeof(EntrustDetailPaginationGrid));

        /// <summary>
        /// 一键撤单命令
        /// </summary>
        [Browsable(true)]
        [Description("一键撤单命令")]
        public ICommand AllWithDrawCommand
        {
            get { return (ICommand)GetValue(AllWithDrawCommandProperty); }
            set { SetValue(AllWithDrawCommandProperty, value); }
        }

        /// <summary>
        /// QueryPromptProperty依赖属性
        /// </summary>
        public static readonly DependencyProperty QueryPromptProperty =
            DependencyProperty.Register("QueryPrompt", typeof(string), typeof(EntrustDetailPaginationGrid), new PropertyMetadata(""));

        /// <summary>
        /// 提示信息
        /// </summary>
        [Description("提示信息")]
        [Browsable(true)]
        public string QueryPrompt
        {
            get { return (string)GetValue(QueryPromptProperty); }
            set { SetValue(QueryPromptProperty, value); }
        }
        #endregion

        public EntrustDetailPaginationGrid()
        {
            // RefreshPanelTime holds the calendar day the control last saw; OnPTradeAI compares it
            // with DateTime.Today to notice the date rolling over while the panel stays open.
            RefreshPanelTime = DateTime.Today;
            // Gives each instance its own collection, since the default value in the property
            // metadata is a single instance that every control not setting DataSource would share.
            DataSource = new ObservableCollection<StrategyTradeEntrustViewModel>();
            // pageIndex is assigned only here, so every API query in QueryStrategyTradeEntrustList
            // asks for page 1.
            pageIndex = 1;
            // Account-type changes arrive as Trade operations on AIRobotTrade, and today's results
            // or errors arrive on PTradeAI; the control also registers as a publisher on
            // AITradeQuery, the channel NotifyAIQueryData sends its request to.
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotTrade, OnTradeChanged);
            AIRobotContext.AddObserver(AIRobotPanel.PTradeAI, OnPTradeAI);
            AIRobotContext.RegisterPublish(AIRobotPanel.AITradeQuery);
        }

        /// <summary>
        /// Account type string taken from the last Trade message; it stays null until one arrives,
        /// and while it is null the API query path only clears the list and WithDrawAction refuses
        /// to run.
        /// </summary>
        private string tradeType;

        private DateTime RefreshPanelTime;

        private int pageIndex;

        /// <summary>
        /// 是否正在撤单，刷新列表期间禁止刷新数据
        /// </summary>
        private bool isWithDraw = false;

        /// <summary>
        /// 通知AI客户端查询数据
        /// </summary>
        private void NotifyAIQueryData()
        {
            // Exceptions are swallowed, so a failed publish or a failed Task.Run leaves the list
            // as it was and shows no prompt.
            try
            {
                // Skips while a cancel run is in progress, and before OnApplyTemplate has set
                // currentDate.
                if (isWithDraw || currentDate == null)
                {
                    return;
                }
                // For today's date no direct call is made: the publish asks the AI client to push
                // its current entrust list, which OnPTradeAI then renders.
                if (currentDate == DateTime.Today.ToString("yyyyMMdd"))
                {
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, "FlushAITradeQryResult");
                    return;
                }
                else
                {
                    // Any other date goes to the API, which needs an account type; with none yet,
                    // the list and prompt are simply cleared.
                    if (tradeType == null)
                    {
                        DataSource.Clear();
                        QueryPrompt = "";
                        return;
                    }
                    //异步查询数据
                    Task.Run(new Action(QueryStrategyTradeEntrustList));
                    return;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 模拟或实盘账户切换
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="data"></param>
        private void OnTradeChanged(AIRobotOperation operation, object data)
        {
            // Other operations on this channel are ignored.
            if (operation == AIRobotOperation.Trade)
            {
                // A payload that is not a string becomes null; if an account type was set, that
                // counts as a change and clears tradeType.
                string type = data as string;
                // Re-querying only on an actual change avoids reloading when the same account type
                // is announced again.
                if (tradeType != type)
                {
                    tradeType = type;
                    NotifyAIQueryData();
                }
            }
        }

        /// <summary>
        /// AI客户端回调消息
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="data"></param>
        private void OnPTradeAI(AIRobotOperation operation, object data)
        {
            try
            {
                // Handles a pushed entrust list; it is discarded unless currentDate is today and
                // no cancel run is in progress.
                if (operation == AIRobotOperation.PTradeAIEntrust)
                {
                    // The first push after the calendar day has changed updates RefreshPanelTime
                    // and moves a panel that was on the old day to today before filling the list.
                    if (RefreshPanelTime != DateTime.Today)
                    {
                        // Only a panel still showing the previous day follows the rollover. For
                        // example, with RefreshPanelTime on the prior day and currentDate equal to
                        // that day's yyyyMMdd, currentDate becomes today's string and the push
                        // below is accepted.
                        if (currentDate == RefreshPanelTime.ToString("yyyyMMdd"))
                        {
                            currentDate = DateTime.Today.ToString("yyyyMMdd");
                        }
                        RefreshPanelTime = DateTime.Today;
                    }
                    // The push is treated as today's data, so it is dropped when currentDate names
                    // any other day.
                    if (currentDate != DateTime.Today.ToString("yyyyMMdd"))
                    {
                        return;
                    }
                    // Leaves the list untouched during a cancel run so the rows being cancelled
                    // are not replaced.
                    if (isWithDraw)
                    {
                        return;
                    }
                    // The list is cleared before the payload is checked, so a null, non-list or
                    // empty payload leaves an empty grid with the not-found prompt.
                    DataSource.Clear();
                    List<StrategyTradeEntrustInfo> tradeList = (data as List<StrategyTradeEntrustInfo>);
                    if (tradeList == null || tradeList.Count == 0)
                    {
                        QueryPrompt = "未查询到数据";
                        return;
                    }
                    QueryPrompt = "";
                    StrategyTradeEntrustInfo item = null;
                    StrategyTradeEntrustViewModel viewItem = null;
                    for (int i = 0; i < tradeList.Count; i++)
                    {
                        item = tradeList[i];
                        viewItem = new StrategyTradeEntrustViewModel();
                        viewItem.IsChecked = false;
                        // ID is a 1-based row number in push order, not a value from the data; for
                        // example, the third element gets 3.
                        viewItem.ID = i + 1;
                        viewItem.entrust_no = item.entrust_no;
                        // Only the time of day is kept; the date part of entrust_time is dropped.
                        viewItem.entrust_time = item.entrust_time.ToString("HH:mm:ss");
                        viewItem.order_amount = item.order_amount;
                        viewItem.order_direction = item.order_direction;
                        viewItem.order_price = item.order_price;
                        viewItem.order_status = item.order_status;
                        viewItem.stock_code = item.stock_code;
                        viewItem.stock_name = item.stock_name;
                        DataSource.Add(viewItem);
                    }
                }
                else if (operation == AIRobotOperation.PTradeAIEntrustError)
                {
                    // An error push empties the list and shows the pushed text, regardless of
                    // currentDate or a cancel run; a non-string payload sets the prompt to null.
                    DataSource.Clear();
                    QueryPrompt = data as string;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 查询格式化时间
        /// </summary>
        private string currentDate;

        /// <summary>
        /// Sets currentDate to today, requests the first load and only then creates the commands,
        /// so the buttons have no command to run until the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            currentDate = DateTime.Today.ToString("yyyyMMdd");
            NotifyAIQueryData();
            RefreshCommand = new RelayCommand(RefreshAction);
            WithDrawCommand = new RelayCommand(WithDrawAction);
            AllWithDrawCommand = new RelayCommand(AllWithDrawAction);
        }

        /// <summary>
        /// 请求委托数据
        /// </summary>
        private void QueryStrategyTradeEntrustList()
        {
            // Runs on a pool thread and reads tradeType, currentDate and pageIndex at call time;
            // the result is only touched inside the Dispatcher callback.
            AIRobotApiResult<StrategyTradeEntrustListInfo> ret = AIRobotStatic.Api.StrategyTradeEntrustInfoQry(tradeType, currentDate, pageIndex);
            // DataSource is bound to the UI, so it is changed only on the Dispatcher thread;
            // BeginInvoke queues the update without waiting for it.
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                DataSource.Clear();
                // A non-zero ErrorNo means failure: the list stays empty and the prompt carries
                // the API's ErrorInfo on a second line.
                if (ret.ErrorNo != 0)
                {
                    this.QueryPrompt = "获取成交列表失败\r\n" + ret.ErrorInfo;
                    return;
                }
                QueryPrompt = "";
                // On success the rows come from Result.orders, and a null or empty list shows the
                // not-found prompt; each row is built as in OnPTradeAI, with 1-based IDs and
                // HH:mm:ss times.
                List<StrategyTradeEntrustInfo> tradeList = ret.Result.orders;   //实际返回列表
                if (tradeList == null || tradeList.Count == 0)
                {
                    QueryPrompt = "未查询到数据";
                    return;
                }
                int length = tradeList.Count;
                StrategyTradeEntrustInfo item = null;
                StrategyTradeEntrustViewModel viewItem = null;
                for (int i = 0; i < length; i++)
                {
                    item = tradeList[i];
                    viewItem = new StrategyTradeEntrustViewModel();
                    viewItem.IsChecked = false;
                    viewItem.ID = i + 1;
                    viewItem.entrust_no = item.entrust_no;
                    viewItem.entrust_time = item.entrust_time.ToString("HH:mm:ss");
                    viewItem.order_amount = item.order_amount;
                    viewItem.order_direction = item.order_direction;
                    viewItem.order_price = item.order_price;
                    viewItem.order_status = item.order_status;
                    viewItem.stock_code = item.stock_code;
                    viewItem.stock_name = item.stock_name;
                    DataSource.Add(viewItem);
                }
            }));
        }

        /// <summary>
        /// Row view model bound to the grid; each property is stored through ViewModelBase's
        /// expression-keyed GetValue/SetValue, and IsChecked is the per-row selection that
        /// WithDrawAction reads.
        /// </summary>
        public class StrategyTradeEntrustViewModel : ViewModelBase
        {
            /// <summary>
            /// IsChecked
            /// </summary>
            public bool IsChecked
            {
                get { return GetValue(() => this.IsChecked); }
                set { SetValue(() => this.IsChecked, value); }
            }

            /// <summary>
            /// ID
            /// </summary>
            public Int32 ID
            {
                get { return GetValue(() => this.ID); }
                set { SetValue(() => this.ID, value); }
            }

            /// <summary>
            /// entrust_no
            /// </summary>
            public String entrust_no
            {
                get { return GetValue(() => this.entrust_no); }
                set { SetValue(() => this.entrust_no, value); }
            }

            /// <summary>
            /// entrust_time
            /// </summary>
            public String entrust_time
            {
                get { return GetValue(() => this.entrust_time); }
                set { SetValue(() => this.entrust_time, value); }
            }

            /// <summary>
            /// stock_code
            /// </summary>
            public String stock_code
            {
                get { return GetValue(() => this.stock_code); }
                set { SetValue(() => this.stock_code, value); }
            }

            /// <summary>
            /// stock_name
            /// </summary>
            public String stock_name
            {
                get { return GetValue(() => this.stock_name); }
                set { SetValue(() => this.stock_name, value); }
            }

            /// <summary>
            /// order_direction
            /// </summary>
            public String order_direction
            {
                get { return GetValue(() => this.order_direction); }
                set { SetValue(() => this.order_direction, value); }
            }

            /// <summary>
            /// order_amount
            /// </summary>
            public Int64 order_amount
            {
                get { return GetValue(() => this.order_amount); }
                set { SetValue(() => this.order_amount, value); }
            }

            /// <summary>
            /// order_price
            /// </summary>
            public decimal order_price
            {
                get { return GetValue(() => this.order_price); }
                set { SetValue(() => this.order_price, value); }
            }

            /// <summary>
            /// order_status
            /// </summary>
            public String order_status
            {
                get { return GetValue(() => this.order_status); }
                set { SetValue(() => this.order_status, value); }
            }
        }

        /// <summary>
        /// 查询委托列表
        /// </summary>
        private void RefreshAction()
        {
            // Refresh takes the same route as the first load, so it does nothing during a cancel
            // run, and for today it depends on the AI client pushing a new list.
            NotifyAIQueryData();
        }

        /// <summary>
        /// 发送撤单请求
        /// </summary>
        private void WithDrawAction()
        {
            // The flag is raised before any dialog, so pushes and refreshes that arrive while a
            // prompt or confirmation is open are ignored; each return below clears it again.
            isWithDraw = true;
            bool isClick = false;
            foreach (StrategyTradeEntrustViewModel item in DataSource)
            {
                if (item.IsChecked)
                {
                    isClick = true;
                    break;
                }
            }
            // Cancelling needs both an account type and at least one checked row; if either is
            // missing, the same tick-an-order prompt is shown.
            if (tradeType == null || !isClick)
            {
                Bribebex.WPF.Core.MessageBox.Info("请勾选委托", "提示");
                isWithDraw = false;
                return;
            }
            if (Bribebex.WPF.Core.MessageBox.Confirm("发送撤单请求", "确认") != Bribebex.WPF.Core.MessageBoxResult.Yes)
            {
                isWithDraw = false;
                return;
            }
            string MessageInfo = null;
            string StrInfo = null;
            foreach (StrategyTradeEntrustViewModel item in DataSource)
            {
                if (item.IsChecked)
                {
                    isClick = true;
                    // Only rows whose order_status is one of the four listed values are sent; any
                    // other checked row gets a failure line without an API call.
                    if (item.order_status != "未报" && item.order_status != "待报" && item.order_status != "正报" && item.order_status != "已报")
                    {
                        StrInfo = "合同编号:" + item.entrust_no + "撤单失败," + item.stock_code + ":订单已终结\r\n";
                        MessageInfo += StrInfo;
                    }
                    else
                    {
                        string market = null;
                        // The market comes from the code: a code containing .SH maps to the first
                        // market string, and anything else, including a code with no suffix, maps
                        // to the second.
                        if (item.stock_code.Contains(".SH"))
                        {
                            market = "沪A";
                        }
                        else
                        {
                            market = "深A";
                        }
                        // Cancellations are sent one at a time and synchronously on the UI thread,
                        // so the UI waits for each response; each result adds one line to the
                        // summary, so two checked rows produce two lines.
                        AIRobotApiResult ret = AIRobotStatic.Api.WithDrawEntrustStock(tradeType, item.entrust_no, market);
                        if (ret.ErrorNo == 0)
                        {
                            StrInfo = "合同编号:" + item.entrust_no + "撤单成功," + item.stock_code + "\r\n";
                            MessageInfo += StrInfo;
                        }
                        else
                        {
                            StrInfo = "合同编号:" + item.entrust_no + "撤单失败," + item.stock_code + ":" + ret.ErrorInfo + "\r\n";
                            MessageInfo += StrInfo;
                        }
                    }

                }
            }
            // The flag is cleared before the refresh so NotifyAIQueryData is not skipped.
            isWithDraw = false;
            if (isClick)
            {
                Bribebex.WPF.Core.MessageBox.Info(MessageInfo, "提示");
                NotifyAIQueryData();
            }
            else
            {
                Bribebex.WPF.Core.MessageBox.Info("请勾选委托", "提示");
            }
        }

        /// <summary>
        /// 一键撤单
        /// </summary>
        private void AllWithDrawAction()
        {
            // Unlike WithDrawAction, the confirmation comes first and the flag is raised only
            // after it, and check boxes are ignored: every row in a cancellable status is
            // cancelled.
            if (Bribebex.WPF.Core.MessageBox.Confirm("发送撤单请求", "确认") != Bribebex.WPF.Core.MessageBoxResult.Yes)
            {
                return;
            }
            isWithDraw = true;
            bool isAll = false;
            string MessageInfo = null;
            string StrInfo = null;
            foreach (StrategyTradeEntrustViewModel item in DataSource)
            {
                // Uses the same four cancellable statuses as WithDrawAction; rows in other
                // statuses are skipped and add no summary line.
                if (item.order_status == "未报" || item.order_status == "待报" || item.order_status == "正报" || item.order_status == "已报")
                {
                    isAll = true;
                    string market = null;
                    if (item.stock_code.Contains(".SH"))
                    {
                        market = "沪A";
                    }
                    else
                    {
                        market = "深A";
                    }
                    // Each request carries the current tradeType and a market chosen from the .SH
                    // suffix as in WithDrawAction, and its outcome is appended to the summary.
                    AIRobotApiResult ret = AIRobotStatic.Api.WithDrawEntrustStock(tradeType, item.entrust_no, market);
                    if (ret.ErrorNo == 0)
                    {
                        StrInfo = "合同编号:" + item.entrust_no + "撤单成功," + item.stock_code + "\r\n";
                        MessageInfo += StrInfo;
                    }
                    else
                    {
                        StrInfo = "合同编号:" + item.entrust_no + "撤单失败," + item.stock_code + ":" + ret.ErrorInfo + "\r\n";
                        MessageInfo += StrInfo;
                    }
                }
            }
            isWithDraw = false;
            // isAll stays false only when no row had a cancellable status, which includes an empty
            // list.
            if (isAll)
            {
                Bribebex.WPF.Core.MessageBox.Info(MessageInfo, "提示");
                NotifyAIQueryData();
            }
            else
            {
                Bribebex.WPF.Core.MessageBox.Info("当前无可撤委托单", "提示");
            }
        }
    }
}
