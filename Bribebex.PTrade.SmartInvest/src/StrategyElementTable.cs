/*
 * A WPF control that lists stock screening elements and keeps the shared strategy in
 * AIRobotContext in step with the rows that are checked. When its template is applied it registers
 * itself as the StrategyElement publisher and subscribes to the Combin, StrategyGrid and
 * AIRobotMain messages. It then fills DataSource from the default config node, using the user's
 * saved values where they exist. Checking a row writes that row into the strategy and publishes a
 * Change. A StrategyQuery message copies strategy values back into the rows, and a Close message
 * saves the rows to the user config.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using QUABERIX.Core;
using System;
using Bribebex.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 算法要素表
    /// </summary>
    public class StrategyElementTable : ComponentBase
    {
        /// <summary>
        /// 算法要素数据源
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(ObservableCollection<StrategyElementVm>), typeof(StrategyElementTable),
            new PropertyMetadata(new ObservableCollection<StrategyElementVm>()));
        /// <summary>
        /// 算法要素数据源
        /// </summary>
        [System.ComponentModel.Description("DataSource")]
        [System.ComponentModel.Browsable(true)]
        public ObservableCollection<StrategyElementVm> DataSource
        {
            get { return (ObservableCollection<StrategyElementVm>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Registered with no default, so CheckCommand is null until OnApplyTemplate assigns it.
        /// </summary>
        public static readonly DependencyProperty CheckCommandProperty =
            DependencyProperty.Register("CheckCommand", typeof(ICommand), typeof(StrategyElementTable));
        /// <summary>
        /// 要素勾选命令
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("CheckCommand")]
        public ICommand CheckCommand
        {
            get { return (ICommand)GetValue(CheckCommandProperty); }
            set { SetValue(CheckCommandProperty, value); }
        }

        static StrategyElementTable()
        {
            // Points the default style key at this type, so WPF looks up the theme style and
            // template keyed by StrategyElementTable.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategyElementTable), new FrameworkPropertyMetadata(typeof(StrategyElementTable)));
        }

        public StrategyElementTable()
        {
            // The metadata default is one collection shared by every instance that never sets its
            // own, so each table gets a separate collection here.
            SetCurrentValue(DataSourceProperty, new ObservableCollection<StrategyElementVm>());
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The publisher is registered before the observers and before any row exists;
            // OnChecked later publishes under this same StrategyElement key.
            AIRobotContext.RegisterPublish(AIRobotPanel.StrategyElement);
            AIRobotContext.AddObserver(AIRobotPanel.Combin, (a, b) => { OnStrategyElementQuery(a, b); });
            AIRobotContext.AddObserver(AIRobotPanel.StrategyGrid, (a, b) => { OnStrategyQuery(a, b); });
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotMain, (a, b) => { OnStrategyAIRobotOperate(a, b); });
            // Clearing first means that applying the template again rebuilds the rows instead of
            // appending a second copy of every element.
            this.DataSource.Clear();
            // The context is handed this same collection instance, so every row added below, and
            // every later IsChecked or ElementValue change, is visible through
            // StrategyElementCollection.
            AIRobotContext.StrategyElementCollection = this.DataSource;
            var configitem = AIRobotStatic.Config.AIRobotConfig.GetItem(AIRobotStatic.Strategy_Stock_Second_Element);//获取节点
            // The user node can be null, which the check below allows for; SaveStrategyElement
            // fetches the same node with false instead of true.
            var userconfigItem = AIRobotContext.GetUserConfig(AIRobotStatic.Strategy_Stock_Second_Element, true);//用户需要的配置节点
            foreach (var item in configitem.Items)
            {
                var viewModel = new StrategyElementVm();
                viewModel.ElementNo = item.GetAttribute(AIRobotStatic.default_element_key);//序号
                viewModel.ElementKey = item.Key;
                // A saved user entry overrides the default, both for the checked flag and for the
                // value. A key with no saved entry starts unchecked with the default config value.
                // Both parses throw if the stored text is not a valid boolean or decimal.
                if (userconfigItem != null && userconfigItem.HasItem(item.Key))
                {
                    viewModel.IsChecked = Convert.ToBoolean(userconfigItem[item.Key].GetAttribute(AIRobotStatic.default_element_key_ischoosed));
                    viewModel.ElementValue = Convert.ToDecimal(userconfigItem[item.Key].Value);//value
                }
                else
                {
                    viewModel.IsChecked = false;
                    viewModel.ElementValue = Convert.ToDecimal(item.Value);//value
                }
                // Only the four pb/pe keys get a comparison operator. The low keys get "lt" and
                // the high keys get "gt", which matches the max and min labels. Every other key
                // uses its own key as the condition and gets an empty unit, and the pb/pe rows
                // leave ElementUnit unset.
                switch (item.Key)
                {
                    case AIRobotStatic.Element_stock_pb_times_low://市净率最大值
                        viewModel.ElementCondition = "lt";//维度条件
                        break;
                    case AIRobotStatic.Element_stock_pb_times_high://市净率最小值
                        viewModel.ElementCondition = "gt";//维度条件
                        break;
                    case AIRobotStatic.Element_stock_pe_times_low://市盈率最大值
                        viewModel.ElementCondition = "lt";//维度条件
                        break;
                    case AIRobotStatic.Element_stock_pe_times_high://市盈率最小值
                        viewModel.ElementCondition = "gt";//维度条件
                        break;
                    default:
                        viewModel.ElementCondition = item.Key;//维度条件
                        viewModel.ElementUnit = "";
                        break;
                }
                this.DataSource.Add(viewModel);
            }
            // The command is created after the rows exist. The row passed in as its parameter is
            // the one handed to OnChecked.
            this.CheckCommand = new RelayCommand<StrategyElementVm>((a) =>
            {
                OnChecked(a);
            });
        }

        /// <summary>
        /// Maps a row onto the matching strategy field. Checked copies ElementValue into the field,
        /// and unchecked resets it to default_value_decimal. For example, unchecking pe_times_high
        /// with value 30 sets pe_times_high to the default, not 30. Keys other than the four pb/pe
        /// ones leave the strategy unchanged, but a Change is still published on every call.
        /// </summary>
        private void OnChecked(StrategyElementVm vm)
        {
            switch (vm.ElementKey)
            {
                case AIRobotStatic.Element_stock_pb_times_low://市净率最大值
                    AIRobotContext.StrategyDetailInfo.strategy.pb_times_low = vm.IsChecked ? vm.ElementValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotStatic.Element_stock_pb_times_high://市净率最小值
                    AIRobotContext.StrategyDetailInfo.strategy.pb_times_high = vm.IsChecked ? vm.ElementValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotStatic.Element_stock_pe_times_low://市盈率最大值
                    AIRobotContext.StrategyDetailInfo.strategy.pe_times_low = vm.IsChecked ? vm.ElementValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotStatic.Element_stock_pe_times_high://市盈率最小值
                    AIRobotContext.StrategyDetailInfo.strategy.pe_times_high = vm.IsChecked ? vm.ElementValue : AIRobotStatic.default_value_decimal;
                    break;
            }
            AIRobotContext.Publish(AIRobotPanel.StrategyElement, AIRobotOperation.Change, AIRobotContext.StrategyDetailInfo.strategy);
        }
        /// <summary>
        /// 取消被移除要素的选中状态
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="obj"></param>
        private void OnStrategyElementQuery(AIRobotOperation operation, object obj)
        {
            // Only StrategyReduce is handled. The payload is read as the element key, and every
            // row with that key is unchecked; only the row state changes here, and the strategy
            // fields are not written.
            if (operation == AIRobotOperation.StrategyReduce)
            {
                var key = obj as string;
                foreach (var item in DataSource)
                {
                    if (item.ElementKey == key)
                    {
                        item.IsChecked = false;

                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the row state from the current strategy. A field counts as set only if it is
        /// strictly greater than default_value_decimal, so a field equal to the default unchecks
        /// its row. An unchecked row keeps whatever ElementValue it already showed.
        /// </summary>
        private void OnStrategyQuery(AIRobotOperation operation, object obj)
        {
            if (operation != AIRobotOperation.StrategyQuery)
            {
                return;
            }
            foreach (var item in DataSource)
            {
                switch (item.ElementKey)
                {
                    case AIRobotStatic.Element_stock_pb_times_low://市净率最大值
                        if (AIRobotContext.StrategyDetailInfo.strategy.pb_times_low > AIRobotStatic.default_value_decimal)
                        {
                            item.IsChecked = true;
                            item.ElementValue = AIRobotContext.StrategyDetailInfo.strategy.pb_times_low;
                        }
                        else
                        {
                            item.IsChecked = false;
                        }
                        break;
                    case AIRobotStatic.Element_stock_pb_times_high://市净率最小值
                        if (AIRobotContext.StrategyDetailInfo.strategy.pb_times_high > AIRobotStatic.default_value_decimal)
                        {
                            item.IsChecked = true;
                            item.ElementValue = AIRobotContext.StrategyDetailInfo.strategy.pb_times_high;
                        }
                        else
                        {
                            item.IsChecked = false;
                        }
                        break;
                    case AIRobotStatic.Element_stock_pe_times_low://市盈率最大值
                        if (AIRobotContext.StrategyDetailInfo.strategy.pe_times_low > AIRobotStatic.default_value_decimal)
                        {
                            item.IsChecked = true;
                            item.ElementValue = AIRobotContext.StrategyDetailInfo.strategy.pe_times_low;
                        }
                        else
                        {
                            item.IsChecked = false;
                        }
                        break;
                    case AIRobotStatic.Element_stock_pe_times_high://市盈率最小值
                        if (AIRobotContext.StrategyDetailInfo.strategy.pe_times_high > AIRobotStatic.default_value_decimal)
                        {
                            item.IsChecked = true;
                            item.ElementValue = AIRobotContext.StrategyDetailInfo.strategy.pe_times_high;
                        }
                        else
                        {
                            item.IsChecked = false;
                        }
                        break;
                }
            }
        }

        private void OnStrategyAIRobotOperate(AIRobotOperation operation, object obj)
        {
            // Only a Close from the main panel triggers a save; every other operation is ignored.
            if (operation == AIRobotOperation.Close)
            {
                SaveStrategyElement();
            }
        }

        /// <summary>
        /// 保存算法要素
        /// </summary>
        public void SaveStrategyElement()
        {
            // Writes every row back under its ElementKey. The value is stored with
            // decimal.ToString and the flag as "True" or "False", the same forms that
            // OnApplyTemplate parses with Convert on the next load.
            var count = DataSource.Count;
            var userconfigItem = AIRobotContext.GetUserConfig(AIRobotStatic.Strategy_Stock_Second_Element, false);//用户需要的配置节点
            for (var i = 0; i < count; i++)
            {
                var item = DataSource[i];
                userconfigItem[item.ElementKey].Value = item.ElementValue.ToString();
                userconfigItem[item.ElementKey].SetAttribute(AIRobotStatic.default_element_key_ischoosed, item.IsChecked.ToString());
            }
        }
    }
}
