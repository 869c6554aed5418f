/*
 * Shows the market-value strategy elements, keeps their checked state and value in step with the
 * shared strategy in AIRobotContext, and saves them to user config. OnApplyTemplate must run
 * first: it subscribes to the Combin, StrategyGrid and AIRobotMain panels, builds the element list
 * from application config overlaid with user config, and creates CheckCommand. Changes flow both
 * ways. A check made in the grid writes one strategy field and publishes a Change. A StrategyQuery
 * from the grid reloads the checks from the strategy, and a Close from the main panel persists the
 * list.
 */
using TORREBEX.WPF.Controls;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Bribebex.PTrade.SmartInvest
{
    public class MarketValueFactorTable : QUABERIX.Core.ComponentBase
    {
        /// <summary>
        /// The list of elements bound by the template; the same instance is also handed to
        /// AIRobotContext.StrategyElementCollection.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        /// <summary>
        /// Holds the command the template invokes with a StrategyElementVm when its check changes;
        /// it stays null until OnApplyTemplate.
        /// </summary>
        public static readonly DependencyProperty CheckCommandProperty;

        [DescriptionAttribute("CheckCommand")]
        [Browsable(true)]
        public ICommand CheckCommand
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (ICommand)base.GetValue(MarketValueFactorTable.CheckCommandProperty);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(MarketValueFactorTable.CheckCommandProperty, value);
            }
        }

        [DescriptionAttribute("DataSource")]
        [Browsable(true)]
        public ObservableCollection<StrategyElementVm> DataSource
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (ObservableCollection<StrategyElementVm>)base.GetValue(MarketValueFactorTable.DataSourceProperty);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(MarketValueFactorTable.DataSourceProperty, value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static MarketValueFactorTable()
        {
            // The default collection lives in shared metadata; each instance sets its own list
            // in its constructor, so OnApplyTemplate clears and refills only that instance's list.
            MarketValueFactorTable.DataSourceProperty = DependencyProperty.Register(wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(10020), typeof(ObservableCollection<StrategyElementVm>), typeof(MarketValueFactorTable), new PropertyMetadata(new ObservableCollection<StrategyElementVm>()));
            MarketValueFactorTable.CheckCommandProperty = DependencyProperty.Register(wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(10044), typeof(ICommand), typeof(MarketValueFactorTable));
            // Makes WPF look up this control's default template by its own type instead of the
            // base class's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MarketValueFactorTable), new FrameworkPropertyMetadata(typeof(MarketValueFactorTable)));
        }

        public MarketValueFactorTable()
        {
            // SetCurrentValue gives this instance its own list without becoming a local value, so
            // a later binding or local assignment still takes precedence.
            base.SetCurrentValue(MarketValueFactorTable.DataSourceProperty, new ObservableCollection<StrategyElementVm>());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMainNotify(AIRobotOperation operation, object e)
        {
            // Any other operation from the main panel is ignored; on Close the current checks and
            // values are written to user config.
            if (operation == AIRobotOperation.Close)
            {
                this.SaveStrategyElement();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnElementChecked(StrategyElementVm element)
        {
            // Four keys map to strategy fields: 318 to total_value_low, 352 to total_value_high,
            // 536 to circulation and 562 to circulation_low. Any other key changes no field but
            // still publishes.
            string elementKey = element.ElementKey;
            if (elementKey == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(318))
            {
                // An unchecked element resets its field to AIRobotStatic.default_value_decimal.
                // For example, checking the 352 element holding 100 sets total_value_high to 100,
                // and unchecking it puts back the default.
                AIRobotContext.StrategyDetailInfo.strategy.total_value_low = (element.IsChecked ? element.ElementValue : AIRobotStatic.default_value_decimal);
            }
            else if (elementKey == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(352))
            {
                AIRobotContext.StrategyDetailInfo.strategy.total_value_high = (element.IsChecked ? element.ElementValue : AIRobotStatic.default_value_decimal);
            }
            else if (elementKey == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(536))
            {
                AIRobotContext.StrategyDetailInfo.strategy.circulation = (element.IsChecked ? element.ElementValue : AIRobotStatic.default_value_decimal);
            }
            else if (elementKey == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(562))
            {
                AIRobotContext.StrategyDetailInfo.strategy.circulation_low = (element.IsChecked ? element.ElementValue : AIRobotStatic.default_value_decimal);
            }
            // Subscribers of the StrategyElement panel receive the whole strategy object after
            // every check change.
            AIRobotContext.Publish(AIRobotPanel.StrategyElement, AIRobotOperation.Change, AIRobotContext.StrategyDetailInfo.strategy);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStrategyGridNotify(AIRobotOperation operation, object e)
        {
            if (operation != AIRobotOperation.StrategyQuery)
            {
                return;
            }
            // A field above default_value_decimal checks its element and copies the stored value
            // into it. A field at or below the default unchecks the element but leaves the shown
            // value untouched, so the last typed number is kept. Elements with other keys are
            // skipped.
            foreach (StrategyElementVm strategyElementVm in this.DataSource)
            {
                string elementKey = strategyElementVm.ElementKey;
                if (!(elementKey == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(318)))
                {
                    if (elementKey == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(352))
                    {
                        if (AIRobotContext.StrategyDetailInfo.strategy.total_value_high > AIRobotStatic.default_value_decimal)
                        {
                            strategyElementVm.IsChecked = true;
                            strategyElementVm.ElementValue = AIRobotContext.StrategyDetailInfo.strategy.total_value_high;
                        }
                        else
                        {
                            strategyElementVm.IsChecked = false;
                        }
                        continue;
                    }
                    if (elementKey == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(536))
                    {
                        if (AIRobotContext.StrategyDetailInfo.strategy.circulation > AIRobotStatic.default_value_decimal)
                        {
                            strategyElementVm.IsChecked = true;
                            strategyElementVm.ElementValue = AIRobotContext.StrategyDetailInfo.strategy.circulation;
                        }
                        else
                        {
                            strategyElementVm.IsChecked = false;
                        }
                        continue;
                    }
                    if (elementKey == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(562))
                    {
                        if (AIRobotContext.StrategyDetailInfo.strategy.circulation_low > AIRobotStatic.default_value_decimal)
                        {
                            strategyElementVm.IsChecked = true;
                            strategyElementVm.ElementValue = AIRobotContext.StrategyDetailInfo.strategy.circulation_low;
                        }
                        else
                        {
                            strategyElementVm.IsChecked = false;
                        }
                        continue;
                    }
                }
                else
                {
                    if (AIRobotContext.StrategyDetailInfo.strategy.total_value_low > AIRobotStatic.default_value_decimal)
                    {
                        strategyElementVm.IsChecked = true;
                        strategyElementVm.ElementValue = AIRobotContext.StrategyDetailInfo.strategy.total_value_low;
                        continue;
                    }
                    strategyElementVm.IsChecked = false;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCombinNotify(AIRobotOperation operation, object e)
        {
            if (operation == AIRobotOperation.StrategyReduce)
            {
                // The event argument is taken as an element key; when it is not a string the key
                // becomes null, and only elements whose key is null are unchecked.
                string strElementKey = e as string;
                foreach (StrategyElementVm current in this.DataSource)
                {
                    if (current.ElementKey == strElementKey)
                    {
                        current.IsChecked = false;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveStrategyElement()
        {
            // Writes each element under its key in the "StrategyElement_MarketValue" user section.
            // The value goes in as decimal text, and the checked state goes in as "True" or
            // "False" in the Check attribute. These forms are read back by Convert.ToDecimal and
            // Convert.ToBoolean in OnApplyTemplate under the current culture.
            int count = this.DataSource.Count;
            Bribebex.Core.ConfigItem configItem = AIRobotContext.GetUserConfig("StrategyElement_MarketValue", false);
            for (int i = 0; i < count; i++)
            {
                StrategyElementVm strategyElementVm = this.DataSource[i];
                configItem[strategyElementVm.ElementKey].Value = strategyElementVm.ElementValue.ToString();
                configItem[strategyElementVm.ElementKey].SetAttribute("Check", strategyElementVm.IsChecked.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Subscriptions are made here and not in the constructor, so the handlers are wired
            // only once the control has a template.
            AIRobotContext.RegisterPublish(AIRobotPanel.StrategyElement);
            AIRobotContext.AddObserver(AIRobotPanel.Combin, new NotifyEventHandler(this.OnCombinNotify));
            AIRobotContext.AddObserver(AIRobotPanel.StrategyGrid, new NotifyEventHandler(this.OnStrategyGridNotify));
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotMain, new NotifyEventHandler(this.OnMainNotify));
            // Clearing first keeps a repeated template application from duplicating the elements.
            this.DataSource.Clear();
            // The shared collection in AIRobotContext now points to this control's list;
            // QualityFactorTable assigns the same property from its own OnApplyTemplate.
            AIRobotContext.StrategyElementCollection = this.DataSource;
            // The application section defines which elements exist, their "No" attribute and their
            // default values; the user section only overrides check and value.
            Bribebex.Core.ConfigItem item = AIRobotStatic.Config.AIRobotConfig.GetItem("StrategyElement_MarketValue");
            Bribebex.Core.ConfigItem configItem = AIRobotContext.GetUserConfig("StrategyElement_MarketValue", true);
            foreach (Bribebex.Core.ConfigItem elementItem in item.Items)
            {
                StrategyElementVm strategyElementVm = new StrategyElementVm();
                strategyElementVm.ElementNo = elementItem.GetAttribute("No");
                strategyElementVm.ElementKey = elementItem.Key;
                // A key with saved user settings takes its stored check and value. Otherwise the
                // element starts unchecked with the application default; for example, a default of
                // "5" with no user entry gives an unchecked element valued 5.
                if (configItem != null && configItem.HasItem(elementItem.Key))
                {
                    strategyElementVm.IsChecked = Convert.ToBoolean(configItem[elementItem.Key].GetAttribute("Check"));
                    strategyElementVm.ElementValue = Convert.ToDecimal(configItem[elementItem.Key].Value);
                }
                else
                {
                    strategyElementVm.IsChecked = false;
                    strategyElementVm.ElementValue = Convert.ToDecimal(elementItem.Value);
                }
                string key = elementItem.Key;
                // The four known keys get fixed condition texts; any other key shows its own key
                // as the condition and has its unit cleared.
                if (key == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(318))
                {
                    strategyElementVm.ElementCondition = wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(10080);
                }
                else if (key == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(352))
                {
                    strategyElementVm.ElementCondition = wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(10106);
                }
                else if (key == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(536))
                {
                    strategyElementVm.ElementCondition = wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(10132);
                }
                else if (key == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(562))
                {
                    strategyElementVm.ElementCondition = wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(10156);
                }
                else
                {
                    strategyElementVm.ElementCondition = elementItem.Key;
                    strategyElementVm.ElementUnit = "";
                }
                this.DataSource.Add(strategyElementVm);
            }
            // Created after the list is filled; each invocation passes the clicked element to
            // OnElementChecked.
            this.CheckCommand = new TORREBEX.WPF.Core.RelayCommand<StrategyElementVm>(delegate (StrategyElementVm element)
            {
                this.OnElementChecked(element);
            });
        }
    }
}
