/*
 * A WPF templated control that shows a list of risk-element checkboxes. It builds the rows from
 * the "RemoveRisk" config section and restores each row's checked state from the user config.
 * Ticking a box writes 1 or 0 into the matching field of AIRobotContext.StrategyDetailInfo.risk
 * and publishes that risk object as a RiskElement Change. A StrategyQuery from the strategy grid
 * copies those fields back into the checkboxes, and a RiskReduce from Combin unchecks one row by
 * key. A Close from the main panel saves every row's state to the user config. The same DataSource
 * instance is shared through AIRobotContext.RemoveRiskElementCollection.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Bribebex.Core;
using TORREBEX.WPF.Core;
using System.ComponentModel;

namespace Bribebex.PTrade.SmartInvest
{
    public class RemoveRiskElementTable : QUABERIX.Core.ComponentBase
    {
        /// <summary>
        /// 数据 
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(ObservableCollection<RemoveRiskElementVm>), typeof(RemoveRiskElementTable), new PropertyMetadata(new ObservableCollection<RemoveRiskElementVm>()));

        /// <summary>
        /// 复选框点击事件命令
        /// </summary>
        public static readonly DependencyProperty CheckCommandProperty = DependencyProperty.Register("CheckCommand", typeof(ICommand), typeof(RemoveRiskElementTable));

        /// <summary>
        /// 数据
        /// </summary>
        [Browsable(true)]
        [Description("DataSource")]
        public ObservableCollection<RemoveRiskElementVm> DataSource { get { return (ObservableCollection<RemoveRiskElementVm>)GetValue(RemoveRiskElementTable.DataSourceProperty); } set { SetValue(RemoveRiskElementTable.DataSourceProperty, value); } }

        /// <summary>
        /// 复选框点击事件命令
        /// </summary>
        [Browsable(true)]
        [Description("CheckCommand")]
        public ICommand CheckCommand { get { return (ICommand)GetValue(RemoveRiskElementTable.CheckCommandProperty); } set { SetValue(RemoveRiskElementTable.CheckCommandProperty, value); } }

        /// <summary>
        /// Overrides the default style key so the control takes its default template from the style
        /// keyed by its own type.
        /// </summary>
        static RemoveRiskElementTable()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RemoveRiskElementTable), new FrameworkPropertyMetadata(typeof(RemoveRiskElementTable)));
        }

        public RemoveRiskElementTable()
        {
            // The metadata default is one collection created at registration and shared by every
            // instance. Giving each control its own collection keeps rows added by one table out
            // of another. SetCurrentValue also leaves the property's value source intact.
            SetCurrentValue(RemoveRiskElementTable.DataSourceProperty, new ObservableCollection<RemoveRiskElementVm>());
        }

        /// <summary>
        /// 重写了OnApplyTemplate
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Registers RiskElement as the channel that CheckCommand publishes on, then subscribes
            // the three handlers below.
            AIRobotContext.RegisterPublish(AIRobotPanel.RiskElement);
            AIRobotContext.AddObserver(AIRobotPanel.Combin, new NotifyEventHandler(OnCombinNotify));
            AIRobotContext.AddObserver(AIRobotPanel.StrategyGrid, new NotifyEventHandler(this.OnStrategyGridNotify));
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotMain, new NotifyEventHandler(this.OnMainNotify));

            //添加固定的止损标签
            {
                // Clearing first stops a repeated template application from adding each config row
                // a second time. The cleared collection is then handed to the context, so other
                // code sees the live rows.
                DataSource.Clear();
                AIRobotContext.RemoveRiskElementCollection = DataSource;
                var config = AIRobotStatic.Config.AIRobotConfig.GetItem("RemoveRisk");
                // userConfig can be null. In that case, or when a key has no entry, the row starts
                // unchecked.
                var userConfig = AIRobotContext.GetUserConfig("RemoveRisk", true);

                // Rows follow the order of the config items, with one row per item.
                foreach (var risk in config.Items)
                {
                    var item = new RemoveRiskElementVm();
                    item.ElementNo = risk.GetAttribute("No");
                    item.ElementKey = risk.Key;
                    // Shortens the config label for display; for example, "20日均线" becomes "20日".
                    item.ElementValue = this.GetName(risk.Value);
                    item.ElementRemark = risk.GetAttribute("Remark");

                    if (userConfig != null && userConfig.HasItem(risk.Key))
                    {
                        // The attribute holds the "True"/"False" text written by
                        // SaveRemoveRiskElement. Convert.ToBoolean ignores case and returns false
                        // for null, but throws FormatException for any other text.
                        item.IsChecked = Convert.ToBoolean(userConfig[risk.Key].GetAttribute("Check"));
                    }
                    else
                    {
                        item.IsChecked = false;
                    }   

                    //风险因子
                    this.DataSource.Add(item);
                }
            }

            // Receives the clicked row and turns its current IsChecked into 1 or 0 on the field of
            // the same name. For example, ticking indus_ma20_up sets risk.indus_ma20_up to 1. A
            // key outside the six moving-average cases, such as a stop-loss row, changes no field.
            CheckCommand = new RelayCommand<RemoveRiskElementVm>((vm) =>
            {
                switch(vm.ElementKey){
                    case "indus_ma5_up":
                    {
                        AIRobotContext.StrategyDetailInfo.risk.indus_ma5_up = (vm.IsChecked ? 1 : 0);
                        break;
                    }
                    case "indus_ma10_up":
                    {
                        AIRobotContext.StrategyDetailInfo.risk.indus_ma10_up = (vm.IsChecked ? 1 : 0);
                        break;
                    }
                    case "indus_ma20_up":
                    {
                        AIRobotContext.StrategyDetailInfo.risk.indus_ma20_up = (vm.IsChecked ? 1 : 0);
                        break;
                    }
                    case "indus_ma30_up":
                    {
                        AIRobotContext.StrategyDetailInfo.risk.indus_ma30_up = (vm.IsChecked ? 1 : 0);
                        break;
                    }
                    case "indus_ma60_up":
                    {
                        AIRobotContext.StrategyDetailInfo.risk.indus_ma60_up = (vm.IsChecked ? 1 : 0);
                        break;
                    }
                    case "indus_ma120_up":
                    {
                        AIRobotContext.StrategyDetailInfo.risk.indus_ma120_up = (vm.IsChecked ? 1 : 0);
                        break;
                    }
                }

                // This publish runs for every click, including keys the switch did not match, so
                // subscribers always receive the whole risk object.
                AIRobotContext.Publish(AIRobotPanel.RiskElement,AIRobotOperation.Change,AIRobotContext.StrategyDetailInfo.risk);
            });
        }

        /// <summary>
        /// Persists the checkbox states when the main panel reports Close. Every other operation is
        /// ignored.
        /// </summary>
        void OnMainNotify(AIRobotOperation a, object e)
        {
            if (a == AIRobotOperation.Close)
            {
                this.SaveRemoveRiskElement();
            }
        }

        /// <summary>
        /// Runs after a strategy query has refreshed StrategyDetailInfo. It mirrors each risk field
        /// into the row with the same key.
        /// </summary>
        private void OnStrategyGridNotify(AIRobotOperation a, object e)
        {
            if (a != AIRobotOperation.StrategyQuery)
            {
                return;
            }

            // Rows whose key has no case keep their current state.
            foreach (var item in DataSource)
            {
                switch(item.ElementKey){
                    case "indus_ma5_up":
                    {
                        // Any value above 0 checks the row, while 0 or a negative value unchecks
                        // it. The same rule holds in each case below.
                        if(AIRobotContext.StrategyDetailInfo.risk.indus_ma5_up > 0)
                        {
                            item.IsChecked = true;
                        }
                        else
                        {
                            item.IsChecked = false;
                        }
                        break;
                    }
                    case "indus_ma10_up":
                    {
                        if(AIRobotContext.StrategyDetailInfo.risk.indus_ma10_up > 0)
                        {
                            item.IsChecked = true;
                        }
                        else
                        {
                            item.IsChecked = false;
                        }
                        break;
                    }
                    case "indus_ma20_up":
                    {
                        if(AIRobotContext.StrategyDetailInfo.risk.indus_ma20_up > 0)
                        {
                            item.IsChecked = true;
                        }
                        else
                        {
                            item.IsChecked = false;
                        }
                        break;
                    }
                    case "indus_ma30_up":
                    {
                        if(AIRobotContext.StrategyDetailInfo.risk.indus_ma30_up > 0)
                        {
                            item.IsChecked = true;
                        }
                        else
                        {
                            item.IsChecked = false;
                        }
                        break;
                    }
                    case "indus_ma60_up":
                    {
                        if(AIRobotContext.StrategyDetailInfo.risk.indus_ma60_up > 0)
                        {
                            item.IsChecked = true;
                        }
                        else
                        {
                            item.IsChecked = false;
                        }
                        break;
                    }
                    case "indus_ma120_up":
                    {
                        if(AIRobotContext.StrategyDetailInfo.risk.indus_ma120_up > 0)
                        {
                            item.IsChecked = true;
                        }
                        else
                        {
                            item.IsChecked = false;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// On RiskReduce, the payload is taken as an element key, and every row with that key is
        /// unchecked. Only the display state changes here. The command is not run, so
        /// StrategyDetailInfo is not written by this handler.
        /// </summary>
        private void OnCombinNotify(AIRobotOperation a, object e)
        {
            if (a == AIRobotOperation.RiskReduce)
            {
                // A payload that is not a string gives a null key.
                var key = e as string;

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
        /// Maps the known moving-average labels to their short form by dropping the "均线" suffix.
        /// "止损线" and any unknown value come back unchanged.
        /// </summary>
        private string GetName(string value){
            switch(value){
                case "止损线":{
                    return "止损线";
                }
                case "5日均线":{
                    return "5日";
                }
                case "10日均线":{
                    return "10日";
                }
                case "20日均线":{
                    return "20日";
                }
                case "30日均线":{
                    return "30日";
                }
                case "60日均线":{
                    return "60日";
                }
                case "120日均线":{
                    return "120日";
                }
                default:{
                    return value;
                }
            }
        }

        /// <summary>
        /// Writes each row's IsChecked as "True" or "False" into the "Check" attribute of the
        /// user-config entry named by its ElementKey. OnApplyTemplate reads these values back on
        /// the next load.
        /// </summary>
        public void SaveRemoveRiskElement()
        {
            //将止损标签保存本地
            int count = DataSource.Count;
            // The row count is taken before the loop, so the loop relies on DataSource not
            // changing while it runs.
            var removeRisk = AIRobotContext.GetUserConfig("RemoveRisk", false);

            for (int i = 0; i < count; i++)
            {
                var dataItem = DataSource[i];
                removeRisk[dataItem.ElementKey].SetAttribute("Check", dataItem.IsChecked.ToString());
            }
        }
    }
}
