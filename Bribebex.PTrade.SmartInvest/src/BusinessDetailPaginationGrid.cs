/*
 * A WPF grid control that lists a strategy's trade deal rows in DataSource. QueryPrompt holds a
 * status or error text, and RefreshCommand reruns the load. The control listens on two
 * AIRobotContext channels: trade notifications change the strategy id and trigger a reload, while
 * PTradeAIDeal pushes replace the rows directly. LoadData chooses its path from _currentDate. For
 * today it only publishes a DEAL query on AITradeQuery. Otherwise it queries the API for the
 * strategy on a worker thread and rebuilds the rows on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Core;

namespace Bribebex.PTrade.SmartInvest
{
    public class BusinessDetailPaginationGrid : ComponentBase
    {
        //数据源
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource", typeof(ObservableCollection<StrategyTradeBusinessViewModel>), typeof(BusinessDetailPaginationGrid),
            new PropertyMetadata(new ObservableCollection<StrategyTradeBusinessViewModel>()));

        /// <summary>
        /// Every load path clears this collection and refills it in place, so bound views see one
        /// Clear followed by one Add per row, never a new collection instance.
        /// </summary>
        [Description("DataSource"), Browsable(true)]
        public ObservableCollection<StrategyTradeBusinessViewModel> DataSource
        {
            get { return (ObservableCollection<StrategyTradeBusinessViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        //刷新命令
        public static readonly DependencyProperty RefreshCommandProperty = DependencyProperty.Register(
            "RefreshCommand", typeof(ICommand), typeof(BusinessDetailPaginationGrid));

        /// <summary>
        /// Assigned in OnApplyTemplate, so it is null until the template is applied, and any
        /// earlier value is overwritten there.
        /// </summary>
        [Description("刷新命令"), Browsable(true)]
        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        //查询提示信息
        public static readonly DependencyProperty QueryPromptProperty = DependencyProperty.Register(
            "QueryPrompt", typeof(string), typeof(BusinessDetailPaginationGrid), new PropertyMetadata(""));

        /// <summary>
        /// Empty while rows are shown, 没有数据 when a load returned no rows, otherwise an error text
        /// from the API or from a PTradeAIDealError payload.
        /// </summary>
        [Description("提示信息"), Browsable(true)]
        public string QueryPrompt
        {
            get { return (string)GetValue(QueryPromptProperty); }
            set { SetValue(QueryPromptProperty, value); }
        }

        //策略ID
        private string _strategyId;

        //上次日期
        private DateTime _lastDate = DateTime.Today;

        //当前日期
        private string _currentDate;

        //页数
        private int _curPageNo = 1;

        static BusinessDetailPaginationGrid()
        {
            // Makes WPF look up the default style keyed by this type in the theme resources, which
            // supplies the template that OnApplyTemplate reacts to.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BusinessDetailPaginationGrid), new FrameworkPropertyMetadata(typeof(BusinessDetailPaginationGrid)));
        }

        public BusinessDetailPaginationGrid()
        {
            // The registered default is a single collection object shared by every instance of the
            // control, so each control gets its own collection here before any rows are added.
            SetCurrentValue(DataSourceProperty, new ObservableCollection<StrategyTradeBusinessViewModel>());
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotTrade, StrategyTradeObserver);
            AIRobotContext.AddObserver(AIRobotPanel.PTradeAI, PTradeAIObserver);
            // Registers this control as a publisher on AITradeQuery, the channel that LoadData
            // publishes to for today's date.
            AIRobotContext.RegisterPublish(AIRobotPanel.AITradeQuery);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Must come before LoadData, whose first check returns while _currentDate is null.
            _currentDate = DateTime.Today.ToString("yyyyMMdd");
            LoadData();
            RefreshCommand = new RelayCommand(Refresh);
        }

        /// <summary>
        /// Any exception raised here is discarded, leaving the grid and prompt as they were. Only
        /// the scheduling of Query is covered, not Query's own body, which runs later inside the
        /// task.
        /// </summary>
        private void LoadData()
        {
            try
            {
                if (_currentDate == null)
                    return;
                else if (_currentDate == DateTime.Today.ToString("yyyyMMdd"))
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, "DEAL");
                else if (_strategyId == null)
                {
                    // Reached only when _currentDate is not today and no strategy is known, so the
                    // grid is emptied instead of queried.
                    DataSource.Clear();
                    QueryPrompt = "";
                }
                else
                    Task.Run(Query);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 策略面板状态变化
        /// </summary>
        private void StrategyTradeObserver(AIRobotOperation a, object e)
        {
            if (a == AIRobotOperation.Trade)
            {
                // A payload that is not a string becomes null, which clears the strategy id and
                // reloads. The same id as before causes no reload.
                string strategyId = e as string;
                if (_strategyId != strategyId)
                {
                    _strategyId = strategyId;
                    LoadData();
                }
            }
        }

        /// <summary>
        /// 监听PTradeAI状态同步策略下单面板时间
        /// </summary>
        private void PTradeAIObserver(AIRobotOperation a, object e)
        {
            try
            {
                if (a == AIRobotOperation.PTradeAIDeal)
                {
                    //判断是否跨天
                    if (_lastDate != DateTime.Today)
                    {
                        // Example: created on day D, the first push on D+1 finds _lastDate at D,
                        // moves both dates to D+1 and returns, so that push's rows are not shown.
                        // The next push fills the grid.
                        _lastDate = DateTime.Today;
                        // Left null before the template is applied, so the null check in LoadData
                        // keeps blocking loads.
                        if (_currentDate != null)
                            _currentDate = DateTime.Today.ToString("yyyyMMdd");
                        return;
                    }
                    // _currentDate is set in OnApplyTemplate and advanced on the first push of a
                    // new day; until the template is applied it is null and every push stops here.
                    if (_currentDate != DateTime.Today.ToString("yyyyMMdd"))
                        return;

                    // Cleared before the payload is checked, so a push that is not a transaction
                    // list still empties the grid.
                    DataSource.Clear();
                    List<StrategyTradeBusinessInfo> transactions = e as List<StrategyTradeBusinessInfo>;
                    if (transactions == null || transactions.Count == 0)
                    {
                        QueryPrompt = "没有数据";
                        return;
                    }

                    QueryPrompt = "";
                    StrategyTradeBusinessInfo transactionInfo = null;
                    StrategyTradeBusinessViewModel transactionVM = null;
                    for (int i = 0; i < transactions.Count; i++)
                    {
                        transactionInfo = transactions[i];
                        transactionVM = new StrategyTradeBusinessViewModel();
                        // ID is the 1-based position in the pushed list; three transactions get
                        // IDs 1, 2 and 3.
                        transactionVM.ID = i + 1;
                        transactionVM.entrust_no = transactionInfo.entrust_no;
                        transactionVM.business_id = transactionInfo.business_id;
                        // Formats the time as text for display, so it is no longer a DateTime and
                        // will not sort by time.
                        transactionVM.business_time = transactionInfo.business_time.ToString("yyyy-MM-dd HH:mm:ss");
                        transactionVM.business_amount = transactionInfo.business_amount;
                        transactionVM.order_direction = transactionInfo.order_direction;
                        transactionVM.business_price = transactionInfo.business_price;
                        transactionVM.business_balance = transactionInfo.business_balance;
                        transactionVM.stock_code = transactionInfo.stock_code;
                        transactionVM.stock_name = transactionInfo.stock_name;
                        DataSource.Add(transactionVM);
                    }
                }
                else if (a == AIRobotOperation.PTradeAIDealError)
                {
                    DataSource.Clear();
                    // A payload that is not a string sets the prompt to null.
                    QueryPrompt = e as string;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread started by LoadData. It reads _strategyId and _currentDate
        /// when it runs, not when it was scheduled, so a strategy change in between is queried
        /// instead.
        /// </summary>
        private void Query()
        {
            // _curPageNo is never changed from 1 in this class, so only the first page is
            // requested. The call blocks this worker thread until the API returns.
            AIRobotApiResult<StrategyTradeBusinessListInfo> ret = AIRobotStatic.Api.StrategyTradeBusinessInfoQry(_strategyId, _currentDate, _curPageNo);
            // DataSource and QueryPrompt belong to the UI, so all changes to them are queued onto
            // the control's dispatcher rather than made from the worker thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                DataSource.Clear();
                // A nonzero ErrorNo shows the API's ErrorInfo after the 查询失败 prefix, with the grid
                // left empty.
                if (ret.ErrorNo != 0)
                {
                    QueryPrompt = "查询失败：" + ret.ErrorInfo;
                    return;
                }
                QueryPrompt = "";
                List<StrategyTradeBusinessInfo> transactions = ret.Result.transactions;
                if (transactions == null || transactions.Count == 0)
                {
                    QueryPrompt = "没有数据";
                    return;
                }
                int count = transactions.Count;
                StrategyTradeBusinessInfo transactionInfo = null;
                StrategyTradeBusinessViewModel transactionVM = null;
                // Builds rows with the same field mapping and 1-based IDs as PTradeAIObserver.
                for (int i = 0; i < count; i++)
                {
                    transactionInfo = transactions[i];
                    transactionVM = new StrategyTradeBusinessViewModel();
                    transactionVM.ID = i + 1;
                    transactionVM.entrust_no = transactionInfo.entrust_no;
                    transactionVM.business_id = transactionInfo.business_id;
                    transactionVM.business_time = transactionInfo.business_time.ToString("yyyy-MM-dd HH:mm:ss");
                    transactionVM.business_amount = transactionInfo.business_amount;
                    transactionVM.order_direction = transactionInfo.order_direction;
                    transactionVM.business_price = transactionInfo.business_price;
                    transactionVM.business_balance = transactionInfo.business_balance;
                    transactionVM.stock_code = transactionInfo.stock_code;
                    transactionVM.stock_name = transactionInfo.stock_name;
                    DataSource.Add(transactionVM);
                }
            }));
        }

        /// <summary>
        /// Target of RefreshCommand. It reruns LoadData with the current date and strategy id.
        /// </summary>
        private void Refresh()
        {
            LoadData();
        }


        /// <summary>
        /// One display row. Values go through the base class GetValue/SetValue keyed by a lambda,
        /// and the names match the StrategyTradeBusinessInfo fields that both fill loops copy from.
        /// </summary>
        public class StrategyTradeBusinessViewModel : ViewModelBase
        {
            public int ID
            {
                get { return GetValue(() => ID); }
                set { SetValue(() => ID, value); }
            }
            public string entrust_no
            {
                get { return GetValue(() => entrust_no); }
                set { SetValue(() => entrust_no, value); }
            }
            public string business_id
            {
                get { return GetValue(() => business_id); }
                set { SetValue(() => business_id, value); }
            }
            public string business_time
            {
                get { return GetValue(() => business_time); }
                set { SetValue(() => business_time, value); }
            }
            public string stock_code
            {
                get { return GetValue(() => stock_code); }
                set { SetValue(() => stock_code, value); }
            }
            public string stock_name
            {
                get { return GetValue(() => stock_name); }
                set { SetValue(() => stock_name, value); }
            }
            public string order_direction
            {
                get { return GetValue(() => order_direction); }
                set { SetValue(() => order_direction, value); }
            }
            public long business_amount
            {
                get { return GetValue(() => business_amount); }
                set { SetValue(() => business_amount, value); }
            }
            public decimal business_price
            {
                get { return GetValue(() => business_price); }
                set { SetValue(() => business_price, value); }
            }
            public decimal business_balance
            {
                get { return GetValue(() => business_balance); }
                set { SetValue(() => business_balance, value); }
            }
        }
    }
}
