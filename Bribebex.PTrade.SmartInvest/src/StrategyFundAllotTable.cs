/*
 * Builds a WPF list control of fund-allotment and profit-target rows, each with a key, a value and
 * a checkbox, and keeps those rows in step with the shared
 * AIRobotContext.StrategyDetailInfo.entrust object. OnApplyTemplate must run first: it registers
 * the control as publisher on EntrustElement, subscribes the notify handlers to other panels, and
 * fills DataSource from the system config merged with saved user config. A user toggle goes
 * through CheckCommand to ApplyFundAllotCheck, which writes entrust fields, applies the exclusion
 * rules between the capital rows and publishes the changed entrust. Notifications push entrust
 * values back into rows, reset or force checks, and on close save every row to user config.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.ComponentModel;

using Bribebex.WPF.Core;
using Bribebex.Core;
using TORREBEX.WPF.Core;


/**
 * 智能投顾-收益目标分配模块(预期收益分配，订单资金分配，持仓比例分配)
 */
namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 收益目标分配表，三种资金分配界面逻辑
    /// </summary>
    public class StrategyFundAllotTable : QUABERIX.Core.ComponentBase
    {
        /// <summary>
        /// Set only by OnCustomStrategyNotify from the selected strategy's IsChecked; while true,
        /// CheckCommand forces any row the user touches back to unchecked and shows a message
        /// instead of applying it.
        /// </summary>
        private bool initialization;

        #region 依赖属性
        /// <summary>
        /// The metadata default is one collection shared by every instance of the type, so the
        /// constructor assigns each control its own. OnApplyTemplate also hands this same instance
        /// to AIRobotContext.StrategyFundAllotCollection, so assigning a new collection afterwards
        /// would not reach the context.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty= DependencyProperty.Register("DataSource",
            typeof(ObservableCollection<StrategyFundAllotVm>), typeof(StrategyFundAllotTable),
            new PropertyMetadata(new ObservableCollection<StrategyFundAllotVm>()));

        /// <summary>
        /// Has no default value; it stays null until OnApplyTemplate assigns the RelayCommand, so
        /// bindings made earlier see no command.
        /// </summary>
        public static readonly DependencyProperty CheckCommandProperty = DependencyProperty.Register("CheckCommand",
            typeof(ICommand), typeof(StrategyFundAllotTable));

        [Description("DataSource"), Browsable(true)]
        public ObservableCollection<StrategyFundAllotVm> DataSource
        {
            get => (ObservableCollection<StrategyFundAllotVm>)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        [Description("CheckCommand"), Browsable(true)]
        public ICommand CheckCommand
        {
            get
            {
                return (ICommand)GetValue(CheckCommandProperty);
            }

            set
            {
                SetValue(CheckCommandProperty, value);
            }
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static StrategyFundAllotTable()
        {
            // Makes WPF look up the control's template under its own type key in theme resources
            // rather than the base class key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategyFundAllotTable), new FrameworkPropertyMetadata(typeof(StrategyFundAllotTable)));
        }

        /// <summary>
        //// 实例构造函数
        /// </summary>
        public StrategyFundAllotTable()
        {
            // Gives this instance a private collection so rows are never added to the shared
            // metadata default.
            DataSource = new ObservableCollection<StrategyFundAllotVm>();
        }

        #endregion

        #region 方法

        /// <summary>
        /// 关闭智投系统保存资金分配配置项
        /// </summary>
        private void OnAIRobotMainNotify(AIRobotOperation operation, object data)
        {
            // Only Close from the main panel saves; every other operation sent by AIRobotMain is
            // ignored.
            if (operation == AIRobotOperation.Close)
            {
                SaveStrategyFundAllot();
            }
        }

        /// <summary>
        /// 切换菜单收益目标切换checkbox状态
        /// </summary>
        private void ApplyFundAllotCheck(StrategyFundAllotVm allotVm)
        {
            // Copies the row's AllotValue into the matching entrust field when checked, or
            // default_value_decimal when unchecked. The capital rows are linked: capital_use_ratio
            // and capital_of_transaction are switched on and off together, and
            // capital_of_per_share excludes both. Linked rows are changed directly with their
            // entrust fields written explicitly, so this method does not call itself for them.
            switch (allotVm.AllotKey)
            {
                case AIRobotStatic.buy_refer_ratio:
                    AIRobotContext.StrategyDetailInfo.entrust.buy_refer_ratio = allotVm.IsChecked ? allotVm.AllotValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotStatic.profit_refer_ratio:
                    AIRobotContext.StrategyDetailInfo.entrust.profit_refer_ratio = allotVm.IsChecked ? allotVm.AllotValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotStatic.loss_refer_ratio:
                    AIRobotContext.StrategyDetailInfo.entrust.loss_refer_ratio = allotVm.IsChecked ? allotVm.AllotValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotStatic.capital_use_ratio:
                    // Checking capital_use_ratio turns capital_of_transaction on with that row's
                    // current AllotValue and clears capital_of_per_share; unchecking it clears
                    // only capital_of_transaction.
                    AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio = allotVm.IsChecked ? allotVm.AllotValue : AIRobotStatic.default_value_decimal;

                    //持仓单个个股or批次个股只能有一个被选中
                    if (allotVm.IsChecked)
                    {
                        // No break here, so the loop visits every row and both linked keys are
                        // handled in one pass.
                        foreach (StrategyFundAllotVm item in DataSource)
                        {
                            if (item.AllotKey == AIRobotStatic.capital_of_per_share)
                            {
                                // Changing IsChecked on the row does not update entrust by itself,
                                // which is why the next line resets the field explicitly.
                                item.IsChecked = false;
                                AIRobotContext.StrategyDetailInfo.entrust.capital_of_per_share = AIRobotStatic.default_value_decimal;
                            }
                            else if (item.AllotKey == AIRobotStatic.capital_of_transaction)
                            {
                                item.IsChecked = true;
                                AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction = item.AllotValue;
                            }
                        }
                    }
                    else
                    {
                        foreach (StrategyFundAllotVm item in DataSource)
                        {
                            if (item.AllotKey == AIRobotStatic.capital_of_transaction)
                            {
                                item.IsChecked = false;
                                AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction = AIRobotStatic.default_value_decimal;
                                // Stops at the first capital_of_transaction row; any later row
                                // with the same key would be left as it is.
                                break;
                            }
                        }
                    }
                    break;
                case AIRobotStatic.capital_of_per_share:
                    AIRobotContext.StrategyDetailInfo.entrust.capital_of_per_share = allotVm.IsChecked ? allotVm.AllotValue : AIRobotStatic.default_value_decimal;
                    // Checking per-share clears both capital_use_ratio and capital_of_transaction;
                    // unchecking it leaves the other rows alone.
                    if (allotVm.IsChecked)
                    {
                        //持仓比例只能分配一个维度
                        foreach (StrategyFundAllotVm sfavm in DataSource)
                        {
                            if (sfavm.AllotKey == AIRobotStatic.capital_use_ratio)
                            {
                                sfavm.IsChecked = false;
                                AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio = AIRobotStatic.default_value_decimal;
                            }
                            else if (sfavm.AllotKey == AIRobotStatic.capital_of_transaction)
                            {
                                sfavm.IsChecked = false;
                                AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction = AIRobotStatic.default_value_decimal;
                            }
                        }
                    }
                    break;
                case AIRobotStatic.max_position:
                    AIRobotContext.StrategyDetailInfo.entrust.max_position = allotVm.IsChecked ? allotVm.AllotValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotStatic.capital_of_transaction:
                    AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction = allotVm.IsChecked ? allotVm.AllotValue : AIRobotStatic.default_value_decimal;
                    // Mirrors the capital_use_ratio case. For example, checking
                    // capital_of_transaction with value X stores X, clears capital_of_per_share
                    // and checks capital_use_ratio, copying that row's own AllotValue into
                    // entrust.capital_use_ratio.
                    if (allotVm.IsChecked)
                    {
                        //持仓比例只能分配一个维度
                        foreach (StrategyFundAllotVm sfavm in DataSource)
                        {
                            if (sfavm.AllotKey == AIRobotStatic.capital_of_per_share)
                            {
                                sfavm.IsChecked = false;
                                AIRobotContext.StrategyDetailInfo.entrust.capital_of_per_share = AIRobotStatic.default_value_decimal;
                            }
                            else if (sfavm.AllotKey == AIRobotStatic.capital_use_ratio)
                            {
                                sfavm.IsChecked = true;
                                AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio = sfavm.AllotValue;
                            }
                        }
                    }
                    // Unchecking capital_of_transaction also unchecks capital_use_ratio and resets
                    // its entrust field, so the pair never stays half-checked.
                    if (!allotVm.IsChecked)
                    {
                        //持仓比例只能分配一个维度
                        foreach (StrategyFundAllotVm sfavm in DataSource)
                        {
                            if (sfavm.AllotKey == AIRobotStatic.capital_use_ratio)
                            {
                                sfavm.IsChecked = false;
                                AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio = AIRobotStatic.default_value_decimal;
                                break;
                            }
                        }
                    }
                    break;
                case AIRobotStatic.hold_days:
                    AIRobotContext.StrategyDetailInfo.entrust.hold_days = allotVm.IsChecked ? allotVm.AllotValue : AIRobotStatic.default_value_decimal;
                    break;
            }
            // Publishes once after all field changes, even for a key that matched no case, in
            // which case entrust is sent unchanged.
            AIRobotContext.Publish(AIRobotPanel.EntrustElement, AIRobotOperation.Change, AIRobotContext.StrategyDetailInfo.entrust);
        }

        /// <summary>
        /// 当在初始化策略下单时重置资金分配选中状态
        /// </summary>
        private void ResetCheckedFundAllot()
        {
            // Only rows that are currently checked are unchecked and passed through
            // ApplyFundAllotCheck, so each one resets its entrust field and publishes. A linked
            // row unchecked by an earlier call, such as capital_of_transaction after
            // capital_use_ratio, is already unchecked when the loop reaches it and is skipped.
            // Only IsChecked changes, not the collection, so the foreach is not invalidated.
            foreach (StrategyFundAllotVm item in DataSource)
            {
                if (item.IsChecked)
                {
                    item.IsChecked = false;
                    ApplyFundAllotCheck(item);
                }
            }
        }

        /// <summary>
        /// 更换选股策略重置资金分配选中状态
        /// </summary>
        private void OnCustomStrategyNotify(AIRobotOperation operation, object data)
        {
            // Only Change is handled; other operations from CustomStrategy leave the flag and the
            // rows as they are.
            if (AIRobotOperation.Change == operation)
            {
                CustomStrategyVm selectedStrategy = data as CustomStrategyVm;

                // Data that is not a CustomStrategyVm, including null, clears the flag and
                // re-enables user checks.
                if (selectedStrategy == null)
                {
                    initialization = false;
                }
                else
                { 
                    initialization = selectedStrategy.IsChecked;
                } 

                if(initialization)
                {
                    // Entering the initialization state clears every checked row and its entrust
                    // value before user edits are blocked.
                    ResetCheckedFundAllot();
                }
            }
        } 

        /// <summary>
        /// 收益目标值改变，为当前有效策略设置值
        /// </summary>
        private void OnStrategyQueryNotify(AIRobotOperation operation, object data)
        {
            // Works in the opposite direction to ApplyFundAllotCheck: it reads entrust into the
            // rows without publishing and without applying the capital exclusion rules. A field
            // greater than default_value_decimal checks its row and copies the value. For example,
            // a stored hold_days above the default shows the row checked with that number.
            if (operation == AIRobotOperation.StrategyQuery)
            {
                foreach (StrategyFundAllotVm allotVm in DataSource)
                {
                    switch (allotVm.AllotKey)
                    {
                        case AIRobotStatic.buy_refer_ratio:
                            if (AIRobotContext.StrategyDetailInfo.entrust.buy_refer_ratio > AIRobotStatic.default_value_decimal)
                            {
                                allotVm.IsChecked = true;
                                allotVm.AllotValue = AIRobotContext.StrategyDetailInfo.entrust.buy_refer_ratio;
                            }
                            else
                            {
                                // The row keeps its previous AllotValue when unchecked, so the
                                // value shown is the last one used, not the default.
                                allotVm.IsChecked = false;
                            }
                            break;
                        case AIRobotStatic.capital_use_ratio:
                            if (AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio > AIRobotStatic.default_value_decimal)
                            {
                                allotVm.IsChecked = true;
                                allotVm.AllotValue = AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio;
                            }
                            else
                            {
                                allotVm.IsChecked = false;
                            }
                            break;
                        case AIRobotStatic.profit_refer_ratio:
                            if (AIRobotContext.StrategyDetailInfo.entrust.profit_refer_ratio > AIRobotStatic.default_value_decimal)
                            {
                                allotVm.IsChecked = true;
                                allotVm.AllotValue = AIRobotContext.StrategyDetailInfo.entrust.profit_refer_ratio;
                            }
                            else
                            {
                                allotVm.IsChecked = false;
                            }
                            break;
                        case AIRobotStatic.loss_refer_ratio:
                            if (AIRobotContext.StrategyDetailInfo.entrust.loss_refer_ratio > AIRobotStatic.default_value_decimal)
                            {
                                allotVm.IsChecked = true;
                                allotVm.AllotValue = AIRobotContext.StrategyDetailInfo.entrust.loss_refer_ratio;
                            }
                            else
                            {
                                allotVm.IsChecked = false;
                            }
                            break;
                        case AIRobotStatic.capital_of_per_share:
                            if (AIRobotContext.StrategyDetailInfo.entrust.capital_of_per_share > AIRobotStatic.default_value_decimal)
                            {
                                allotVm.IsChecked = true;
                                allotVm.AllotValue = AIRobotContext.StrategyDetailInfo.entrust.capital_of_per_share;
                            }
                            else
                            {
                                allotVm.IsChecked = false;
                            }
                            break;
                        case AIRobotStatic.max_position:
                            if (AIRobotContext.StrategyDetailInfo.entrust.max_position > AIRobotStatic.default_value_decimal)
                            {
                                allotVm.IsChecked = true;
                                allotVm.AllotValue = AIRobotContext.StrategyDetailInfo.entrust.max_position;
                            }
                            else
                            {
                                allotVm.IsChecked = false;
                            }
                            break;
                        case AIRobotStatic.capital_of_transaction:
                            if (AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction > AIRobotStatic.default_value_decimal)
                            {
                                allotVm.IsChecked = true;
                                allotVm.AllotValue = AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction;
                            }
                            else
                            {
                                allotVm.IsChecked = false;
                            }
                            break;
                        case AIRobotStatic.hold_days:
                            if (AIRobotContext.StrategyDetailInfo.entrust.hold_days > AIRobotStatic.default_value_decimal)
                            {
                                allotVm.IsChecked = true;
                                allotVm.AllotValue = AIRobotContext.StrategyDetailInfo.entrust.hold_days;
                            }
                            else
                            {
                                allotVm.IsChecked = false;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 切换组合或启动交易股指定选股策略，取消原策略资金分配选中状态且改变配数值
        /// </summary>
        ///<param name="operation">被触发的操作类型</param>
        ///<param name="data">操作涉及的数据</param>
        private void OnFundAllotNotify(AIRobotOperation operation, object data)
        {
            // Unchecks only the rows whose key equals the string in data; entrust is not touched
            // and nothing is published. Data that is not a string gives a null key, which matches
            // only rows whose AllotKey is null.
            if (operation == AIRobotOperation.FundAllotReduce)
            {
                // 批次结束或策略修改引起资金分配减少
                string allotKey = data as string;
                foreach (StrategyFundAllotVm allotVm in DataSource)
                {
                    if (allotVm.AllotKey == allotKey)
                    {
                        allotVm.IsChecked = false;
                    }
                }
            }
            else if (operation == AIRobotOperation.FundAllotAllCheck)
            {
                //重置收益目标资金分配所有checkbox选中，并获取该批次策略相应的值
                foreach (StrategyFundAllotVm allotVm in DataSource)
                {
                    // Only buy_refer_ratio, profit_refer_ratio, loss_refer_ratio and hold_days are
                    // forced on with their current values; capital_use_ratio,
                    // capital_of_per_share, capital_of_transaction and max_position keep whatever
                    // state they had.
                    switch (allotVm.AllotKey)
                    {
                        case AIRobotStatic.buy_refer_ratio:
                            AIRobotContext.StrategyDetailInfo.entrust.buy_refer_ratio = allotVm.AllotValue;
                            allotVm.IsChecked = true;
                            break;
                        case AIRobotStatic.profit_refer_ratio:
                            AIRobotContext.StrategyDetailInfo.entrust.profit_refer_ratio = allotVm.AllotValue;
                            allotVm.IsChecked = true;
                            break;
                        case AIRobotStatic.loss_refer_ratio:
                            AIRobotContext.StrategyDetailInfo.entrust.loss_refer_ratio = allotVm.AllotValue;
                            allotVm.IsChecked = true;
                            break;
                        case AIRobotStatic.hold_days:
                            AIRobotContext.StrategyDetailInfo.entrust.hold_days = allotVm.AllotValue;
                            allotVm.IsChecked = true;
                            break;
                    }
                }
                // Published once after the loop, so observers see all four fields updated
                // together.
                AIRobotContext.Publish(AIRobotPanel.EntrustElement, AIRobotOperation.Change, AIRobotContext.StrategyDetailInfo.entrust);
            }
        }
        #endregion

        /// <summary>
        /// 关闭智投系统保存资金分配配置项
        /// </summary>
        public void SaveStrategyFundAllot()
        {
            // Writes every row back into the user config section read at startup, indexed by
            // AllotKey, so OnApplyTemplate can restore the value and checkbox state next time.
            var capital_Count=DataSource.Count;
            var SFAconfig = AIRobotContext.GetUserConfig(AIRobotStatic.cfg_StrategyFundAllot, false);

            for (int i = 0; i < capital_Count; i++)
            {
                var FundAllotConfig = DataSource[i];
                // Stored as a string and read back with Convert.ToDecimal when the template is
                // applied.
                SFAconfig[FundAllotConfig.AllotKey].Value = FundAllotConfig.AllotValue.ToString();
                // bool.ToString gives "True" or "False", which Convert.ToBoolean parses back at
                // startup.
                SFAconfig[FundAllotConfig.AllotKey].SetAttribute(AIRobotStatic.IsChecked, FundAllotConfig.IsChecked.ToString());
            }
        }

        #region QUABERIX.Core.ComponentBase成员

        /// <summary>
        //// Applies the template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Calls the base template logic first, before the subscriptions and rows are set up.
            base.OnApplyTemplate();

            // Registers the panel that ApplyFundAllotCheck and OnFundAllotNotify publish entrust
            // changes on.
            AIRobotContext.RegisterPublish(AIRobotPanel.EntrustElement); //下单面板(收益目标栏):资金分配改变 订阅
            // Combin and AIRobotTrade share one handler, which tells them apart only by the
            // operation it receives, not by which panel sent it.
            AIRobotContext.AddObserver(AIRobotPanel.Combin, OnFundAllotNotify); //AI组合选择：重置所有资金分配checkbox 配数值 
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotTrade, OnFundAllotNotify); //启动交易：重置所有资金分配checkbox 配数值
            AIRobotContext.AddObserver(AIRobotPanel.StrategyGrid, OnStrategyQueryNotify); //策略列表(右):策略查询
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotMain, OnAIRobotMainNotify);  //启动交易(下)：保存资金分配配置项
            AIRobotContext.AddObserver(AIRobotPanel.CustomStrategy, OnCustomStrategyNotify); //策略设置，切换策略初始化，策略下单设置默认值

            //初始化收益目标，加载选股策略界面收益目标模板
            DataSource.Clear();
            // The context shares this collection instance, so the rows added below and any later
            // IsChecked or AllotValue changes can be seen through it.
            AIRobotContext.StrategyFundAllotCollection = DataSource;
            // The system config item decides which rows exist and their order; the user config
            // only overrides state and value for keys it already contains.
            var SysCfgItem = AIRobotStatic.Config.AIRobotConfig.GetItem(AIRobotStatic.cfg_StrategyFundAllot);
            var config = AIRobotContext.GetUserConfig(AIRobotStatic.cfg_StrategyFundAllot, true);//获取资金分配收益目标配置
            foreach (var i in SysCfgItem.Items)
            {
                StrategyFundAllotVm item = new StrategyFundAllotVm();
                item.AllotNo = i.GetAttribute(AIRobotStatic.AllotSort);
                item.AllotKey = i.Key;
                // A saved user entry supplies both state and value; without one the row starts
                // unchecked with the system default value, so a system item with value "5" and no
                // saved entry gives an unchecked row with AllotValue 5.
                if (config != null && config.HasItem(i.Key))
                {
                    // Any string other than true or false, in any letter case, makes
                    // Convert.ToBoolean throw a FormatException, so a malformed saved entry stops
                    // row loading at that item.
                    item.IsChecked = Convert.ToBoolean(config[i.Key].GetAttribute(AIRobotStatic.IsChecked));
                    item.AllotValue = Convert.ToDecimal(config[i.Key].Value);
                }
                else 
                {
                    item.IsChecked = false;
                    item.AllotValue = Convert.ToDecimal(i.Value);
                }
                // Known keys get their label constant and keep whatever AllotUnit the view model
                // already has; an unknown key is shown with the key itself as its label and an
                // empty unit.
                switch (i.Key)
                {
                    case AIRobotStatic.buy_refer_ratio:
                        item.AllotCondition = AIRobotStatic.buy_refer_ratio_condition;
                        break;
                    case AIRobotStatic.capital_use_ratio:
                        item.AllotCondition = AIRobotStatic.capital_use_ratio_condition;
                        break;
                    case AIRobotStatic.profit_refer_ratio:
                        item.AllotCondition = AIRobotStatic.profit_refer_ratio_condition;
                        break;
                    case AIRobotStatic.loss_refer_ratio:
                        item.AllotCondition = AIRobotStatic.loss_refer_ratio_condition;
                        break;
                    case AIRobotStatic.capital_of_per_share:
                        item.AllotCondition = AIRobotStatic.capital_of_per_share_condition;
                        break;
                    case AIRobotStatic.max_position:
                        item.AllotCondition = AIRobotStatic.max_position_condition;
                        break;
                    case AIRobotStatic.capital_of_transaction:
                        item.AllotCondition = AIRobotStatic.capital_of_transaction_condition;
                        break;
                    case AIRobotStatic.hold_days:
                        item.AllotCondition = AIRobotStatic.hold_days_condition;
                        break;
                    default:
                        item.AllotCondition = i.Key;
                        item.AllotUnit = "";
                        break;
                }
                DataSource.Add(item);
            }
            // Created only after the rows exist. The parameter is expected to be the row's view
            // model; ApplyFundAllotCheck reads the row's IsChecked as it stands when the command
            // runs.
            CheckCommand = new RelayCommand<StrategyFundAllotVm>(sfavm => 
            {
                if (initialization)
                {
                    // Forces the row back to unchecked whatever the user clicked, so entrust is
                    // not changed during initialization.
                    sfavm.IsChecked = false;
                    Bribebex.WPF.Core.MessageBox.Info(AIRobotStatic.mb_AllotAllocation, AIRobotStatic.mb_title_info);
                }
                else
                {
                    this.ApplyFundAllotCheck(sfavm);
                }
            });
        }
        #endregion
    }
}
