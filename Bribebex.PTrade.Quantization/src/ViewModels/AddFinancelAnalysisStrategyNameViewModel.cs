/*
 * Lets the user name a financial-analysis screening strategy and build a list of screening
 * conditions, each a field, a comparison operator and a numeric value, then saves them to the user
 * configuration. Conditions are added from the current field, operator and value selections, and
 * can be removed one by one or all at once through check boxes whose state is kept in step with a
 * select-all flag. On confirm, the strategy is written under a config item keyed "Strategy." plus
 * the strategy key, with one child item per condition. When opened for editing, the same config
 * item is read back to refill the name, mark and condition list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported to MEF under a named IPlugin contract; the NonShared policy gives each import its
    /// own instance, so each dialog starts with an empty condition list.
    /// </summary>
    [Export("AddFinancelAnalysisStrategyNameViewModel", typeof(IPlugin)),
     PartCreationPolicy(CreationPolicy.NonShared)]
    public class AddFinancelAnalysisStrategyNameViewModel : Plugin
    {
        /// <summary>
        /// The condition collection is created here so later Add, Delete and load calls never see a
        /// null list.
        /// </summary>
        public AddFinancelAnalysisStrategyNameViewModel()
        {
            this.ScreenConditionDataInfos = new ObservableCollection<ScreenConditionData>();
        }
        /// <summary>
        /// Clears the select-all flag on every open, then reloads saved conditions only when
        /// OperateType is "edit" and a non-empty key is set; any other mode starts from the empty
        /// list.
        /// </summary>
        public override void OnOpened()
        {
            this.IsSelectedAll = false;
            if (this.OperateType == "edit" && this.StrategyKey != null && this.StrategyKey != "")
            {
                this.GetScreenCondition(this.StrategyKey);
            }
        }
        /// <summary>
        /// Each command getter builds a new DelegateCommand on every read, bound to one of the
        /// private handlers below.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(new Action(this.DoShowOkCommand));
            }
        }
        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(new Action(this.DoShowCancelCommand));
            }
        }
        public ICommand AddCommand
        {
            get
            {
                return new DelegateCommand(new Action(this.DoAddCommand));
            }
        }
        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand(new Action(this.DoDeleteCommand));
            }
        }
        /// <summary>
        /// The check-box commands take the check box's new bool state as their parameter.
        /// </summary>
        public ICommand IsAllCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>(new Action<bool>(this.DoIsAllChecked));
            }
        }
        public ICommand IsCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>(new Action<bool>(this.DoIsChecked));
            }
        }
        /// <summary>
        /// Compared against "edit" in OnOpened to decide whether existing conditions are loaded.
        /// </summary>
        public string OperateType
        {
            get
            {
                return base.GetValue<string>(() => this.OperateType);
            }
            set
            {
                base.SetValue<string>(() => this.OperateType, value);
            }
        }
        /// <summary>
        /// Names the config item "Strategy." plus this key; an empty key is replaced with a
        /// timestamp when the strategy is saved.
        /// </summary>
        public string StrategyKey
        {
            get
            {
                return base.GetValue<string>(() => this.StrategyKey);
            }
            set
            {
                base.SetValue<string>(() => this.StrategyKey, value);
            }
        }
        public string StrategyName
        {
            get
            {
                return base.GetValue<string>(() => this.StrategyName);
            }
            set
            {
                base.SetValue<string>(() => this.StrategyName, value);
            }
        }
        /// <summary>
        /// Stored as the Value of the strategy's config item, while StrategyName is stored as its
        /// Name.
        /// </summary>
        public string StrategyMark
        {
            get
            {
                return base.GetValue<string>(() => this.StrategyMark);
            }
            set
            {
                base.SetValue<string>(() => this.StrategyMark, value);
            }
        }
        public ObservableCollection<ScreenConditionData> ScreenConditionDataInfos
        {
            get
            {
                return base.GetValue<ObservableCollection<ScreenConditionData>>(() => this.ScreenConditionDataInfos);
            }
            set
            {
                base.SetValue<ObservableCollection<ScreenConditionData>>(() => this.ScreenConditionDataInfos, value);
            }
        }
        /// <summary>
        /// Supplies both the field key and its display text for a new condition; read by
        /// DoAddCommand.
        /// </summary>
        public ComboxKeyValue CurScreenField
        {
            get
            {
                return base.GetValue<ComboxKeyValue>(() => this.CurScreenField);
            }
            set
            {
                base.SetValue<ComboxKeyValue>(() => this.CurScreenField, value);
            }
        }
        /// <summary>
        /// Holds one of the operator strings offered by ComboxScreenType and is concatenated into
        /// the condition text.
        /// </summary>
        public string CurScreenType
        {
            get
            {
                return base.GetValue<string>(() => this.CurScreenType);
            }
            set
            {
                base.SetValue<string>(() => this.CurScreenType, value);
            }
        }
        /// <summary>
        /// Nullable so that an empty value box can be detected; DoAddCommand does nothing while it
        /// has no value.
        /// </summary>
        public double? CurScreenValue
        {
            get
            {
                return base.GetValue<double?>(() => this.CurScreenValue);
            }
            set
            {
                base.SetValue<double?>(() => this.CurScreenValue, value);
            }
        }
        /// <summary>
        /// Kept in step with the individual check boxes by DoIsChecked, and decides in
        /// DoDeleteCommand whether the whole list is cleared at once.
        /// </summary>
        public bool IsSelectedAll
        {
            get
            {
                return base.GetValue<bool>(() => this.IsSelectedAll);
            }
            set
            {
                base.SetValue<bool>(() => this.IsSelectedAll, value);
            }
        }

        /// <summary>
        /// Operator choices; Key and Value are the same text, and that text becomes part of each
        /// condition string.
        /// </summary>
        public IEnumerable<ComboxKeyValue> ComboxScreenType
        {
            get
            {
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue
                    {
                        Key = ">=",
                        Value = ">="
                    },
                    new ComboxKeyValue
                    {
                        Key = "<=",
                        Value = "<="
                    },
                    new ComboxKeyValue
                    {
                        Key = "=",
                        Value = "="
                    }
                };
            }
        }

        /// <summary>
        /// Field choices: Key is the field identifier saved as the ScreenFieldKey attribute, and
        /// Value is the display label saved as the condition's config value.
        /// </summary>
        public IEnumerable<ComboxKeyValue> ComboxScreenField
        {
            get
            {
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue
                    {
                        Key = "AFE_Revenue",
                        Value = "营业收入"
                    },
                    new ComboxKeyValue
                    {
                        Key = "BurningRate",
                        Value = "燃烧率"
                    },
                    new ComboxKeyValue
                    {
                        Key = "CAP_available_for_common",
                        Value = "普通股权益"
                    },
                    new ComboxKeyValue
                    {
                        Key = "CapEx_Growth_(CapEx/Sales)",
                        Value = "资本投入率（CapEx/Sales）"
                    },
                    new ComboxKeyValue
                    {
                        Key = "CashFlowRatio",
                        Value = "现金流比"
                    },
                    new ComboxKeyValue
                    {
                        Key = "CF_Financing",
                        Value = "现金流量净额"
                    },
                    new ComboxKeyValue
                    {
                        Key = "COST",
                        Value = "年度总成本"
                    },
                    new ComboxKeyValue
                    {
                        Key = "CURRENT",
                        Value = "当期利润"
                    },
                    new ComboxKeyValue
                    {
                        Key = "DEPT",
                        Value = "年度总负债"
                    },
                    new ComboxKeyValue
                    {
                        Key = "DEPTOWNER",
                        Value = "年度总负债/股东权益"
                    },
                    new ComboxKeyValue
                    {
                        Key = "Discontinued_OperatingProfit",
                        Value = "非持续项目的营业利润"
                    },
                    new ComboxKeyValue
                    {
                        Key = "FCF",
                        Value = "自由现金流"
                    },
                    new ComboxKeyValue
                    {
                        Key = "FCFE",
                        Value = "股权自由现金流"
                    },
                    new ComboxKeyValue
                    {
                        Key = "HNTA",
                        Value = "有形资产周转率"
                    },
                    new ComboxKeyValue
                    {
                        Key = "Inventory",
                        Value = "存货"
                    },
                    new ComboxKeyValue
                    {
                        Key = "LongDebt",
                        Value = "长期借款"
                    },
                    new ComboxKeyValue
                    {
                        Key = "PAIDCAPITAL",
                        Value = "实收资本（或股本）"
                    },
                    new ComboxKeyValue
                    {
                        Key = "ProfitMargin",
                        Value = "销售净利率"
                    },
                    new ComboxKeyValue
                    {
                        Key = "PuffDebt",
                        Value = "INTERESTDEBT"
                    },
                    new ComboxKeyValue
                    {
                        Key = "Quick",
                        Value = "速动比率"
                    },
                    new ComboxKeyValue
                    {
                        Key = "RESERVEDFUND",
                        Value = "年度储备基金"
                    },
                    new ComboxKeyValue
                    {
                        Key = "ROEWA",
                        Value = "加权平均净资产收益率"
                    },
                    new ComboxKeyValue
                    {
                        Key = "Summary_DividendYield_",
                        Value = "股息支付率"
                    },
                    new ComboxKeyValue
                    {
                        Key = "TURNOVER",
                        Value = "年度总收入"
                    },
                    new ComboxKeyValue
                    {
                        Key = "ValuationRatio_10yr",
                        Value = "市盈率（10年）"
                    },
                    new ComboxKeyValue
                    {
                        Key = "WC",
                        Value = "营运资金"
                    }
                };
            }
        }

        /// <summary>
        /// Rejects an empty name or one equal to a fixed placeholder text with an error box and
        /// leaves the dialog open; otherwise it saves and then closes.
        /// </summary>
        private void DoShowOkCommand()
        {
            if (this.StrategyName == "" || this.StrategyName == "设计器")
            {
                MessageBox.Error(@"输入框不可为空！", "提示");
                return;
            }
            // A new strategy gets a 14-digit local timestamp, year down to seconds, as its key
            // before anything is written.
            if (this.StrategyKey == "")
            {
                this.StrategyKey = DateTime.Now.ToString("yyyyMMddHHmmss");
            }
            // Saving happens before TryClose, so the caller sees the config already updated when
            // the dialog closes with true.
            this.SetStrategyScreenCondition(this.StrategyKey);
            base.TryClose(true);
        }

        /// <summary>
        /// Passes false to TryClose and writes nothing to the config.
        /// </summary>
        private void DoShowCancelCommand()
        {
            base.TryClose(false);
        }

        /// <summary>
        /// Builds the condition text from field key, operator and value with no separators, for
        /// example "ROEWA", "&gt;=" and 15.5 give "ROEWA&gt;=15.5".
        /// </summary>
        private void DoAddCommand()
        {
            if (!this.CurScreenValue.HasValue)
            {
                return;
            }

            string text = this.CurScreenField.Key + this.CurScreenType + this.CurScreenValue;
            // That text is the duplicate check: an identical condition is silently ignored, while
            // the same field with a different operator or value is accepted.
            foreach (ScreenConditionData current in this.ScreenConditionDataInfos)
            {
                if (current.ScreenCondition == text)
                {
                    return;
                }
            }
            // New conditions start unchecked, and the text built above also becomes the child key
            // in the saved config.
            ScreenConditionData item = new ScreenConditionData
            {
                IsChecked = false,
                ScreenFieldKey = this.CurScreenField.Key,
                ScreenFieldValue = this.CurScreenField.Value,
                ScreenType = this.CurScreenType,
                ScreenValue = this.CurScreenValue.Value,
                ScreenCondition = text
            };
            this.ScreenConditionDataInfos.Add(item);
            // Because the new item is unchecked, a set select-all flag would no longer be true, so
            // it is cleared.
            if (this.IsSelectedAll)
            {
                this.IsSelectedAll = false;
            }
        }

        /// <summary>
        /// With select-all set, the whole list is cleared and the flag reset; otherwise only
        /// checked items are removed.
        /// </summary>
        private void DoDeleteCommand()
        {
            if (this.ScreenConditionDataInfos.Count <= 0)
            {
                return;
            }
            if (this.IsSelectedAll)
            {
                this.ScreenConditionDataInfos.Clear();
                this.IsSelectedAll = false;
                return;
            }
            // Walking backwards keeps RemoveAt from shifting items not yet visited; with three
            // items where the last two are checked, index 2 goes first, then index 1, leaving
            // index 0.
            for (int i = this.ScreenConditionDataInfos.Count - 1; i >= 0; i--)
            {
                if (this.ScreenConditionDataInfos[i].IsChecked)
                {
                    this.ScreenConditionDataInfos.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Copies the select-all check box's state to every item; the select-all flag itself is not
        /// changed here.
        /// </summary>
        private void DoIsAllChecked(bool isChecked)
        {
            foreach (ScreenConditionData current in this.ScreenConditionDataInfos)
            {
                current.IsChecked = isChecked;
            }
        }

        /// <summary>
        /// Unchecking any item clears the select-all flag. Checking an item sets the flag only if
        /// every item in the list already reads as checked; the loop returns at the first unchecked
        /// item and leaves the flag false.
        /// </summary>
        private void DoIsChecked(bool isChecked)
        {
            if (!isChecked && this.IsSelectedAll != isChecked)
            {
                this.IsSelectedAll = isChecked;
            }
            if (isChecked && this.IsSelectedAll != isChecked)
            {
                foreach (ScreenConditionData current in this.ScreenConditionDataInfos)
                {
                    if (current.IsChecked != isChecked)
                    {
                        return;
                    }
                }
                this.IsSelectedAll = isChecked;
            }
        }

        /// <summary>
        /// Either creates the strategy's config item with the mark as its value, or reuses the
        /// existing one after clearing its children, so conditions removed in the dialog do not
        /// remain in the saved config.
        /// </summary>
        private void SetStrategyScreenCondition(string strategyKey)
        {
            ConfigItem configItem = QuantizationStatic.UserConfig?.GetItem("Strategy." + strategyKey);
            if (configItem == null)
            {
                configItem = QuantizationStatic.UserConfig?.SetItem("Strategy." + strategyKey, this.StrategyMark);
                if (configItem != null)
                {
                    configItem.Name = this.StrategyName;
                }
            }
            else
            {
                configItem.Items.Clear();
                configItem.Value = this.StrategyMark;
                configItem.Name = this.StrategyName;
            }
            // Each condition becomes a child keyed by its condition text, holding the field's
            // display label as its value and the field key, operator and value as attributes that
            // GetScreenCondition reads back.
            foreach (ScreenConditionData current in this.ScreenConditionDataInfos)
            {
                configItem[current.ScreenCondition].Value = current.ScreenFieldValue;
                configItem[current.ScreenCondition].SetAttribute("ScreenFieldKey", current.ScreenFieldKey);
                configItem[current.ScreenCondition].SetAttribute("ScreenType", current.ScreenType);
                configItem[current.ScreenCondition].SetAttribute("ScreenValue", current.ScreenValue.ToString());
            }
            // The in-memory config changes are followed by a save through QuantizationStatic.
            QuantizationStatic.UserConfigSave();
        }

        /// <summary>
        /// The reverse of SetStrategyScreenCondition: name and mark come from the strategy item,
        /// and each child item becomes one unchecked condition.
        /// </summary>
        private void GetScreenCondition(string strategyKey)
        {
            ConfigItem configItem = QuantizationStatic.UserConfig?.GetItem("Strategy." + strategyKey);
            if (configItem != null && configItem.Items != null)
            {
                this.StrategyName = configItem.Name;
                this.StrategyMark = configItem.Value;
                // Items are added to the existing collection, which the constructor creates empty,
                // rather than replacing it.
                foreach (ConfigItem current in configItem.Items)
                {
                    ScreenConditionData item = new ScreenConditionData
                    {
                        IsChecked = false,
                        ScreenCondition = current.Key,
                        ScreenFieldValue = current.Value,
                        ScreenFieldKey = current.GetAttribute("ScreenFieldKey"),
                        ScreenType = current.GetAttribute("ScreenType"),
                        ScreenValue = Convert.ToDouble((current.GetAttribute("ScreenValue")))
                    };
                    this.ScreenConditionDataInfos.Add(item);
                }
            }
        }
    }
}
