/*
 * Shows fund balances in a grid that is driven by robot-context messages instead of direct calls.
 * The constructor subscribes OnRobotNotify to the PTradeAI panel and registers this control as a
 * publisher on the AITradeQuery panel. The refresh command, created when the template is applied,
 * publishes a fund query on that panel. The reply comes back through OnRobotNotify, which either
 * replaces the grid's single row or clears the rows and puts the error text in QueryPrompt.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Core;
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Web;


namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 资金查询
    /// </summary>
    public  class FundDetailGrid : ComponentBase
    {
        /// <summary>
        /// Each instance is given its own ObservableCollection in the constructor, so grids that
        /// never set DataSource do not share rows with one another.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
          DependencyProperty.Register("DataSource", typeof(ObservableCollection<StrategyTradeFundViewModel>), typeof(FundDetailGrid), new PropertyMetadata(new ObservableCollection<StrategyTradeFundViewModel>()));


        [Browsable(true)]
        [Description("DataSource")]
        public ObservableCollection<StrategyTradeFundViewModel> DataSource
        {
            get { return (ObservableCollection<StrategyTradeFundViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }


        /// <summary>
        /// Registered with no default value, so it stays null until OnApplyTemplate assigns it, and
        /// a control bound to it earlier has nothing to run.
        /// </summary>
        public static readonly DependencyProperty RefreshCommandProperty =
            DependencyProperty.Register("RefreshCommand", typeof(ICommand), typeof(FundDetailGrid));

        [Browsable(true)]
        [Description("刷新命令")]
        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        /// <summary>
        /// Empty by default; it holds the error text from a PTradeAIFundError message and is
        /// emptied again when a PTradeAIFund message arrives.
        /// </summary>
        public static readonly DependencyProperty QueryPromptProperty =
            DependencyProperty.Register("QueryPrompt", typeof(String), typeof(FundDetailGrid), new PropertyMetadata(""));

        [Browsable(true)]
        [Description("提示信息")]
        public string QueryPrompt
        {
            get { return (string)GetValue(QueryPromptProperty); }
            set { SetValue(QueryPromptProperty, value); }
        }

        /// <summary>
        /// Points DefaultStyleKey at this type so the control takes its template from a style keyed
        /// by FundDetailGrid.
        /// </summary>
        static FundDetailGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FundDetailGrid),
                new FrameworkPropertyMetadata(typeof(FundDetailGrid)));            
        }

        public FundDetailGrid()
        {
            SetValue(DataSourceProperty, new ObservableCollection<StrategyTradeFundViewModel>());

            // 启用数据触发
            AIRobotContext.AddObserver(AIRobotPanel.PTradeAI, OnRobotNotify);


            // 启用查询发布
            AIRobotContext.RegisterPublish(AIRobotPanel.AITradeQuery);
        }
        /// <summary>
        /// 数据触发
        /// </summary>
        private void OnRobotNotify(AIRobotOperation operation, Object data) 
        {
            // Only the two fund operations are handled; any other operation leaves the rows and
            // the prompt as they are.
            if (operation == AIRobotOperation.PTradeAIFund)
            {
                QueryPrompt = "";
                string[] array = data as string[];
                // The payload is a positional array and only exactly 8 elements are accepted; any
                // other length keeps the previous row, although the prompt has already been
                // cleared.
                if (array.Length == 8)
                {
                    // Clearing before adding keeps the grid at one row, so each accepted reply
                    // replaces the last one instead of appending.
                    DataSource.Clear();

                    StrategyTradeFundViewModel m = new StrategyTradeFundViewModel();
                    // Positions map in order: {"A","B","C",...} gives MoneyType "A", EnableBalance
                    // "B", CurrentBalance "C"; the strings are stored as received, with no
                    // parsing.
                    m.MoneyType = array[0];
                    m.EnableBalance = array[1];
                    m.CurrentBalance = array[2];
                    m.FetchBalance = array[3];
                    m.FundBalance = array[4];
                    m.MarketValue = array[5];
                    m.AssetBalance = array[6];
                    m.ExchangeType = array[7];

                    DataSource.Add(m);
                
                }


            }
           else  if (operation == AIRobotOperation.PTradeAIFundError)
            {
                // Rows are removed first so old balances never appear next to the error; a payload
                // that is not a string sets the prompt to null.
                DataSource.Clear();
                
                QueryPrompt = (data as String);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            

            // Each template application replaces the command; running it only publishes the
            // request, and the grid changes only when a reply reaches OnRobotNotify.
            RefreshCommand=new RelayCommand(()=>{ 
            // 启动请求
                AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, Bribebex.PTrade.SmartInvest.AIRobotQueryType.TRADE_QUERY_TYPE_FUND);
            });
        }

        /// <summary>
        /// Row model for one fund record, filled by position in OnRobotNotify; each property goes
        /// through ViewModelBase's expression-keyed GetValue/SetValue.
        /// </summary>
        public class StrategyTradeFundViewModel : ViewModelBase
        {
            public string MoneyType
            {
                get { return GetValue<string>(() => MoneyType); }
                set { SetValue<string>(() => MoneyType, value); }
            }

            public string EnableBalance
            {
                get { return GetValue<string>(() => EnableBalance); }
                set { SetValue<string>(() => EnableBalance, value); }
            }

            public string CurrentBalance
            {
                get { return GetValue<string>(() => CurrentBalance); }
                set { SetValue<string>(() => CurrentBalance, value); }
            }

            public string FetchBalance
            {
                get { return GetValue<string>(() => FetchBalance); }
                set { SetValue<string>(() => FetchBalance, value); }
            }

            public string FundBalance
            {
                get { return GetValue<string>(() => FundBalance); }
                set { SetValue<string>(() => FundBalance, value); }
            }

            public string MarketValue
            {
                get { return GetValue<string>(() => MarketValue); }
                set { SetValue<string>(() => MarketValue, value); }
            }

            public string AssetBalance
            {
                get { return GetValue<string>(() => AssetBalance); }
                set { SetValue<string>(() => AssetBalance, value); }
            }

            public string ExchangeType
            {
                get { return GetValue<string>(() => ExchangeType); }
                set { SetValue<string>(() => ExchangeType, value); }
            }

        }
    }
}
