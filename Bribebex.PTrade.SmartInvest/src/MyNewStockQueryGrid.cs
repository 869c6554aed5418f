/*
 * Lists new-stock allotment results by calling the robot API directly and using the result it
 * returns. Applying the template runs Query once and then wires RefreshCommand to run it again, so
 * every load and every refresh rebuilds the whole list from a new API call. Query sets both
 * DataSource and QueryPrompt: the prompt shows the API error, a no-data message, or nothing when
 * rows were loaded.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Bribebex.PTrade.SmartInvest;
using System.Web;
using System.ComponentModel;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 中签查询
    /// </summary>
    public  class MyNewStockQueryGrid : ComponentBase
    {
        public static readonly DependencyProperty DataSourceProperty =
          DependencyProperty.Register("DataSource", typeof(ObservableCollection<NewStockLuckViewModel>), typeof(MyNewStockQueryGrid), new PropertyMetadata(new ObservableCollection<NewStockLuckViewModel>()));

       
        [Browsable(true)]
        [Description("DataSource")]
        public ObservableCollection<NewStockLuckViewModel> DataSource
        {
            get { return (ObservableCollection<NewStockLuckViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public static readonly DependencyProperty RefreshCommandProperty =
           DependencyProperty.Register("RefreshCommand", typeof(ICommand), typeof(MyNewStockQueryGrid));

        [Browsable(true)]
        [Description("刷新命令")]
        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        public static readonly DependencyProperty QueryPromptProperty =
            DependencyProperty.Register("QueryPrompt", typeof(String), typeof(MyNewStockQueryGrid), new PropertyMetadata(""));

        [Browsable(true)]
        [Description("提示信息")]
        public string QueryPrompt
        {
            get { return (string)GetValue(QueryPromptProperty); }
            set { SetValue(QueryPromptProperty, value); }
        }

        static MyNewStockQueryGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MyNewStockQueryGrid),
                new FrameworkPropertyMetadata(typeof(MyNewStockQueryGrid)));
        }

        /// <summary>
        /// Query runs before RefreshCommand is assigned, so the first load happens as soon as the
        /// template is applied, with no user action; applying the template again queries again and
        /// replaces the command.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            Query();


            RefreshCommand=new RelayCommand(Refresh);
        }
        private void Query()
        {
            // Rows are cleared before the call, so both the error path and the empty-list path end
            // with an empty grid instead of old results.
            DataSource.Clear();
            AIRobotApiResult<NewStockLuckInfoList> a = AIRobotStatic.Api.GetNewStockLuckInfo();
            // Any nonzero ErrorNo counts as a failure: the prompt gets a fixed prefix plus the
            // API's ErrorInfo, and no rows are added.
            if (a.ErrorNo != 0)
            {
                QueryPrompt ="申购信息查询错误："+a.ErrorInfo;
            }
            else
            {

                // Cleared on success so an earlier error message does not stay visible above new
                // rows.
                QueryPrompt = "";
                                
                List<NewStockLuckInfo> list = a.Result.ipo_result_list;
                
                // A null list and an empty list are treated alike: the prompt reports that there
                // is no data and the grid stays empty.
                if (list == null || list.Count == 0 )
                {
                    QueryPrompt="没有打新数据"; 
                    return;
                }
                
                int count = list.Count;
                NewStockLuckInfo item = null;
                NewStockLuckViewModel m = null;
                for (int i = 0; i < count; i++)
                {
                    item = list[i];

                    m = new NewStockLuckViewModel();
                    // ID is a 1-based row number taken from list order, so the third item gets ID
                    // 3; it does not come from the API data.
                    m.ID = i+1;
                    m.init_date = item.init_date;
                    m.stock_code = item.stock_code;
                    m.stock_name = item.stock_name;
                    // The account type chooses the source fields. Simulation and PTrade accounts
                    // use business_price and occur_amount, and every other account type fills the
                    // same two columns from lucky_balance and ipo_lucky_amount.
                    if(AIRobotStatic.accountType == AIRobotStatic.AccountType.AccountType_Simulation || AIRobotStatic.accountType == AIRobotStatic.AccountType.AccountType_PTrade)
                    {
                        m.business_price = item.business_price;
                        m.occur_amount = item.occur_amount;
                    }
                    else
                    {
                        m.business_price = item.lucky_balance;
                        m.occur_amount = item.ipo_lucky_amount;
                    }
                    
                    DataSource.Add(m);
                }
            }
        }

        /// <summary>
        /// Bound through RefreshCommand; it only reruns Query, so a refresh behaves exactly like
        /// the first load.
        /// </summary>
        private void Refresh()
        {
            Query();
        }

        /// <summary>
        /// Row model for one result; setters go through ViewModelBase's expression-keyed SetValue,
        /// and every value except ID is kept as the API's string.
        /// </summary>
        public class NewStockLuckViewModel : ViewModelBase
        {
            public int ID
            {
                get { return GetValue<int>(() => ID); }
                set { SetValue<int>(() => ID, value); }
            }

            public string stock_code
            {
                get { return GetValue<string>(() => stock_code); }
                set { SetValue<string>(() => stock_code, value); }
            }

            public string stock_name
            {
                get { return GetValue<string>(() => stock_name); }
                set { SetValue<string>(() => stock_name, value); }
            }

            public string business_price
            {
                get { return GetValue<string>(() => business_price); }
                set { SetValue<string>(() => business_price, value); }
            }

            public string occur_amount
            {
                get { return GetValue<string>(() => occur_amount); }
                set { SetValue<string>(() => occur_amount, value); }
            }

            public string init_date
            {
                get { return GetValue<string>(() => init_date); }
                set { SetValue<string>(() => init_date, value); }
            }
        
        }
        
    }
}
