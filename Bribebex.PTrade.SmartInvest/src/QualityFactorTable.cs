/*
 * Shows the quality strategy elements, keeps them in step with the shared strategy in
 * AIRobotContext, and saves them to user config. OnApplyTemplate must run first: it subscribes to
 * the Combin, StrategyGrid and AIRobotMain panels, builds the list from the
 * "StrategyElement_Quality" application section overlaid with user settings, and creates
 * CheckCommand. A check change writes dividend_ratio or roe and publishes a Change. A
 * StrategyQuery reloads checks from the strategy, a StrategyReduce unchecks one key, and a Close
 * saves the list.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Core.Commands;
using TORREBEX.WPF.Controls;
namespace Bribebex.PTrade.SmartInvest
{
    public class QualityFactorTable : QUABERIX.Core.ComponentBase
    {

        [DescriptionAttribute("CheckCommand")]
        [Browsable(true)]
        public ICommand CheckCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (ICommand)base.GetValue(QualityFactorTable.CheckCommandProperty);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(QualityFactorTable.CheckCommandProperty, value);
            }
        }

        [DescriptionAttribute("DataSource")]
        [Browsable(true)]
        public ObservableCollection<StrategyElementVm> DataSource
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (ObservableCollection<StrategyElementVm>)base.GetValue(QualityFactorTable.DataSourceProperty);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(QualityFactorTable.DataSourceProperty, value);
            }
        }

        public QualityFactorTable()
        {
            // SetCurrentValue gives this instance its own list while still letting a binding or
            // local value set later replace it.
            base.SetCurrentValue(QualityFactorTable.DataSourceProperty, new ObservableCollection<StrategyElementVm>());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static QualityFactorTable()
        {
            // Each instance is given its own collection in the instance constructor, so
            // clearing it in OnApplyTemplate affects only that instance.
            QualityFactorTable.DataSourceProperty = DependencyProperty.Register(wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(10020), typeof(ObservableCollection<StrategyElementVm>), typeof(QualityFactorTable), new PropertyMetadata(new ObservableCollection<StrategyElementVm>()));
            QualityFactorTable.CheckCommandProperty = DependencyProperty.Register(wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(10044), typeof(ICommand), typeof(QualityFactorTable));
            // Makes WPF find this control's default template by its own type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(QualityFactorTable), new FrameworkPropertyMetadata(typeof(QualityFactorTable)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMainNotify(AIRobotOperation operation, object e)
        {
            // Only the main panel's Close triggers saving; other operations are ignored.
            if (operation == AIRobotOperation.Close)
            {
                this.SaveStrategyElement();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnElementChecked(StrategyElementVm element)
        {
            // Key 388 maps to dividend_ratio and key 526 to roe; any other key changes no field
            // but still publishes.
            string elementKey = element.ElementKey;
            if (elementKey == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(388))
            {
                // Unchecking resets the field to AIRobotStatic.default_value_decimal. For example,
                // checking the 526 element holding 12 sets roe to 12, and unchecking it puts back
                // the default.
                AIRobotContext.StrategyDetailInfo.strategy.dividend_ratio = (element.IsChecked ? element.ElementValue : AIRobotStatic.default_value_decimal);
            }
            else if (elementKey == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(526))
            {
                AIRobotContext.StrategyDetailInfo.strategy.roe = (element.IsChecked ? element.ElementValue : AIRobotStatic.default_value_decimal);
            }
            // Subscribers of the StrategyElement panel receive the whole strategy object after
            // each check change.
            AIRobotContext.Publish(AIRobotPanel.StrategyElement, AIRobotOperation.Change, AIRobotContext.StrategyDetailInfo.strategy);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStrategyGridNotify(AIRobotOperation operation, object e)
        {
            if (operation != AIRobotOperation.StrategyQuery)
            {
                return;
            }
            // A field above default_value_decimal checks its element and copies the value into it.
            // A field at or below the default only unchecks it, keeping the displayed value. Other
            // keys are left as they are.
            foreach (StrategyElementVm strategyElementVm in this.DataSource)
            {
                string elementKey = strategyElementVm.ElementKey;
                if (!(elementKey == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(388)))
                {
                    if (elementKey == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(526))
                    {
                        if (AIRobotContext.StrategyDetailInfo.strategy.roe > AIRobotStatic.default_value_decimal)
                        {
                            strategyElementVm.IsChecked = true;
                            strategyElementVm.ElementValue = AIRobotContext.StrategyDetailInfo.strategy.roe;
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
                    if (AIRobotContext.StrategyDetailInfo.strategy.dividend_ratio > AIRobotStatic.default_value_decimal)
                    {
                        strategyElementVm.IsChecked = true;
                        strategyElementVm.ElementValue = AIRobotContext.StrategyDetailInfo.strategy.dividend_ratio;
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
                // The event argument is used as the key to uncheck; a non-string argument becomes
                // null and matches only elements with a null key.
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
            // Each element is stored under its key in the "StrategyElement_Quality" user section,
            // with its value as decimal text and its checked state as "True" or "False" in the
            // Check attribute. OnApplyTemplate parses these forms back with Convert.
            int count = this.DataSource.Count;
            Bribebex.Core.ConfigItem configItem = AIRobotContext.GetUserConfig("StrategyElement_Quality", false);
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
            // Handlers are wired here, so they stay inactive until the control has a template.
            AIRobotContext.RegisterPublish(AIRobotPanel.StrategyElement);
            AIRobotContext.AddObserver(AIRobotPanel.Combin, new NotifyEventHandler(this.OnCombinNotify));
            AIRobotContext.AddObserver(AIRobotPanel.StrategyGrid, new NotifyEventHandler(this.OnStrategyGridNotify));
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotMain, new NotifyEventHandler(this.OnMainNotify));
            // Clearing before refilling keeps a repeated template application from duplicating
            // elements.
            this.DataSource.Clear();
            // This replaces the shared AIRobotContext.StrategyElementCollection with this
            // control's list, the same property MarketValueFactorTable assigns.
            AIRobotContext.StrategyElementCollection = this.DataSource;
            Bribebex.Core.ConfigItem item = AIRobotStatic.Config.AIRobotConfig.GetItem("StrategyElement_Quality");
            Bribebex.Core.ConfigItem configItem = AIRobotContext.GetUserConfig("StrategyElement_Quality", true);
            foreach (Bribebex.Core.ConfigItem elementItem in item.Items)
            {
                StrategyElementVm strategyElementVm = new StrategyElementVm();
                strategyElementVm.ElementNo = elementItem.GetAttribute("No");
                strategyElementVm.ElementKey = elementItem.Key;
                // Saved user settings override check and value. Without them the element starts
                // unchecked with the application section's default value.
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
                // Keys 388 and 526 get fixed condition texts; any other key displays itself as the
                // condition with an empty unit.
                if (key == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(388))
                {
                    strategyElementVm.ElementCondition = wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(10180);
                }
                else if (key == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(526))
                {
                    strategyElementVm.ElementCondition = wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(10202);
                }
                else
                {
                    strategyElementVm.ElementCondition = elementItem.Key;
                    strategyElementVm.ElementUnit = "";
                }
                this.DataSource.Add(strategyElementVm);
            }
            // Created once the list is filled; each invocation hands the clicked element to
            // OnElementChecked.
            this.CheckCommand = new TORREBEX.WPF.Core.RelayCommand<StrategyElementVm>(delegate (StrategyElementVm element)
            {
                this.OnElementChecked(element);
            });
        }


        public static readonly DependencyProperty DataSourceProperty;

        public static readonly DependencyProperty CheckCommandProperty;
    }
}
