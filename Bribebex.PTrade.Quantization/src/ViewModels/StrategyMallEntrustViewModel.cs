/*
 * Loads a strategy's parameter list from the quantization API and turns each raw entry into an
 * editable StrategyMallParams item for the dialog to bind to. On OK, it copies the edited values
 * back into the raw entries and sends them as JSON. Mode selects the path: 0 and 1 come from the
 * StrategyMallData constructor and load template parameters, and mode 2 comes from the trade
 * constructor and loads trade parameters read-only. The two lists are kept in the same order and
 * are matched by ParamName. OnOpened must run before OK, or an empty JSON array is sent.
 */
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Linq;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using System.Windows.Input;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export("StrategyMallEntrustViewModel", typeof(IScreen)),
     PartCreationPolicy(CreationPolicy.NonShared)]
    public class StrategyMallEntrustViewModel : Plugin
    {
        /// <summary>
        /// Raw entries as the query returned them. ValidateParam overwrites their param_value in
        /// place, and this list, not ParamsInfos, is what gets serialized for submission.
        /// </summary>
        private List<StrategyMallNoteBook> info;

        /// <summary>
        /// ExecOrder handles mode 0 (add a trade) and mode 1 (save parameters). Passing 2 here
        /// sends OnOpened down the trade path, which returns at once because StrategyMallTradeInfo
        /// is unset.
        /// </summary>
        public StrategyMallEntrustViewModel(StrategyMallData data, int mode)
        {
            info = new List<StrategyMallNoteBook>();
            Mode = mode;
            StrategyMallInfo = data;
            IsEditMode = true;
            StrategyName = StrategyMallInfo.StrategyKey;
            ParamsInfos = new ObservableCollection<StrategyMallParams>();
        }

        /// <summary>
        /// Mode is fixed at 2, so ExecOrder matches no case and OK only closes the dialog.
        /// </summary>
        public StrategyMallEntrustViewModel(StrategyMallTradeData data)
        {
            info = new List<StrategyMallNoteBook>();
            Mode = 2;
            IsEditMode = false;
            StrategyMallTradeInfo = data;
            StrategyName = StrategyMallTradeInfo.StrategyId;
            ParamsInfos = new ObservableCollection<StrategyMallParams>();
        }

        #region IScreen

        public override void OnOpened()
        {
            // IsIdle works as a busy flag, so a second open while a load is running returns
            // without reloading.
            if (!IsIdle)
                return;

            IsIdle = false;
            if (Mode == 2)
            {
                InitTradeParams();
            }
            else
            {
                InitTemplateParams();
            }
            IsIdle = true;
        }
        #endregion

        #region Property

        public StrategyMallData StrategyMallInfo
        {
            get { return GetValue(() => StrategyMallInfo); }
            set { SetValue(() => StrategyMallInfo, value); }
        }

        public string StrategyName
        {
            get { return GetValue(() => StrategyName); }
            set { SetValue(() => StrategyName, value); }
        }

        public bool IsEditMode
        {
            get { return GetValue(() => IsEditMode); }
            set { SetValue(() => IsEditMode, value); }
        }

        public StrategyMallTradeData StrategyMallTradeInfo
        {
            get { return GetValue(() => StrategyMallTradeInfo); }
            set { SetValue(() => StrategyMallTradeInfo, value); }
        }

        public ObservableCollection<StrategyMallParams> ParamsInfos
        {
            get { return GetValue(() => ParamsInfos); }
            set { SetValue(() => ParamsInfos, value); }
        }

        public int Mode
        {
            get { return GetValue(() => Mode); }
            set { SetValue(() => Mode, value); }
        }

        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        #endregion

        #region Command

        public ICommand OKCommand
        {
            get { return new DelegateCommand(HandleOKCommand); }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(HandleCancelCommand); }
        }

        /// <summary>
        /// DialogResult becomes true even when the API reports a failure, because the failure paths
        /// only show a message box and return.
        /// </summary>
        private void HandleOKCommand()
        {
            IsIdle = false;
            ExecOrder();
            IsIdle = true;
            DialogResult = true;
        }

        private void HandleCancelCommand()
        {
            DialogResult = false;
        }

        #endregion

        #region Method

        private void ExecOrder()
        {
            // Any mode other than 0 or 1 skips validation and sends nothing.
            switch (Mode)
            {
                case 0:
                    TemplateTrade();
                    break;
                case 1:
                    TemplateParamsSave();
                    break;
            }
        }

        private void TemplateTrade()
        {
            // This must run before serializing, because it is the step that copies the edited
            // values from ParamsInfos into info.
            ParseDataAndValidate();
            var param = JsonConvert.SerializeObject(info);
            var result = QuantizationStatic.GetApi().StrategyMallAddTrade(QuantizationStatic.SmartTestId, StrategyMallInfo.StrategyKey, param);
            // This API reports success as the string Status "0", while the template calls check
            // the integer ErrorNo.
            if (result.Status != "0")
            {
                MessageBox.Error(result.Message, "失败");
                return;
            }

            //刷新策略商城
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<StrategyMallRefreshMessage>>()
                .Publish(new StrategyMallRefreshMessage(true));
        }

        private void TemplateParamsSave()
        {
            // The values are written back first for the same reason as in TemplateTrade. A failure
            // is shown and the success message is skipped.
            ParseDataAndValidate();
            var modifyParam = JsonConvert.SerializeObject(info);
            var result = QuantizationStatic.GetApi().StrategyMallTemplateParamsModify(QuantizationStatic.StrategyMallTemplateId, QuantizationStatic.SmartTestId, StrategyMallInfo.StrategyKey,
                                                          modifyParam);
            if (result.ErrorNo != 0)
            {
                MessageBox.Error(result.ErrorInfo, "失败");
                return;
            }
            MessageBox.Info("保存成功");
        }

        /// <summary>
        /// 初始化模板试算
        /// </summary>
        private bool InitTemplateParams()
        {
            // A missing strategy or key returns false and leaves both lists as they were.
            if (null == StrategyMallInfo || StrategyMallInfo.StrategyKey == null)
                return false;

            // Both lists are cleared so that reopening does not add the entries twice.
            ParamsInfos.Clear();
            info.Clear();
            var result = QuantizationStatic.GetApi().StrategyMallTemplateParamsQuery(QuantizationStatic.StrategyMallTemplateId, QuantizationStatic.StrategyMallPublicId, StrategyMallInfo.StrategyKey, QuantizationStatic.SmartTestId);
            var isResponseOk = result.ErrorNo == 0;
            if (isResponseOk)
            {
                int index = 0;
                // A successful response with a null list leaves both collections empty and still
                // returns true.
                if (result.Result.sm_notebook_list != null)
                {
                    info.AddRange(result.Result.sm_notebook_list);
                    foreach (var notebook in info)
                    {
                        var p = AddStrategyMallParam(notebook);
                        // Index follows the query order, so three entries get 0, 1 and 2.
                        p.Index = index++;
                        ParamsInfos.Add(p);
                    }
                }
            }
            else
            {
                MessageBox.Error(result.ErrorInfo, "失败");
            }

            return isResponseOk;
        }

        /// <summary>
        /// 新增策略商城参数
        /// </summary>
        private StrategyMallParams AddStrategyMallParam(StrategyMallNoteBook param)
        {
            var item = new StrategyMallParams();
            if (!string.IsNullOrEmpty(param.param_name))
            {
                item.ParamName = param.param_name;
            }
            // An unknown or empty param_type leaves ControlDefine at its default value.
            if (!string.IsNullOrEmpty(param.param_type))
            {
                // For this param_type the control is chosen by value_type, and an unknown
                // value_type leaves the default control.
                if (param.param_type == "名称")
                {
                    if (!string.IsNullOrEmpty(param.value_type))
                    {
                        if (param.value_type == "整数" || param.value_type == "小数"
                            || param.value_type == "百分比")
                        {
                            item.ControlDefine = StrategyMallControlDefine.NumberInput;

                            if (param.value_type == "百分比")
                            {
                                // Percent values are shown scaled by 100; ValidateParam uses
                                // value_type to scale them back.
                                item.RightDisplayText = "%";
                            }
                        }
                        else if (param.value_type == "字符")
                        {
                            item.ControlDefine = StrategyMallControlDefine.Input;
                        }
                        else if (param.value_type == "日期时间")
                        {
                            // The same converted mask is stored in both Mask and OptimizedMask,
                            // and the Value step below uses it to convert the default time.
                            var mask = "HH:mm:ss";
                            item.Mask = AlgoUtil.ConvertDateTimeMask(mask,false);
                            item.OptimizedMask = AlgoUtil.ConvertDateTimeMask(mask,false);
                            item.ControlDefine = StrategyMallControlDefine.TimeInput;
                        }
                        else if (param.value_type == "日期")
                        {
                            // The date mask is stored as it is, without conversion.
                            var dateMask = "yyyyMMdd";
                            item.Mask = dateMask;
                            item.OptimizedMask = dateMask;
                            item.ControlDefine = StrategyMallControlDefine.DateInput;
                        }
                    }
                }
                else if (param.param_type == "输入框")
                {
                    item.ControlDefine = StrategyMallControlDefine.Input;
                }
                else if (param.param_type == "下拉框")
                {
                    item.ControlDefine = StrategyMallControlDefine.Select;
                }
                else if (param.param_type == "多选框")
                {
                    item.ControlDefine = StrategyMallControlDefine.MultiSelect;
                }
                else if (param.param_type == "复选框")
                {
                    item.ControlDefine = StrategyMallControlDefine.Checkbox;
                }
            }

            if (!string.IsNullOrEmpty(param.param_explain))
            {
                item.DisplayName = param.param_explain;
            }

            if (!string.IsNullOrEmpty(param.param_value))
            {
                // For a checkbox, only "Y" counts as checked, and any other text is unchecked but
                // is still kept as the default.
                if (item.ControlDefine == StrategyMallControlDefine.Checkbox)
                {
                    item.IsChecked = param.param_value == "Y";
                    item.DefaultValue = param.param_value;
                }
                else if (param.value_type == "百分比")
                {
                    // Percentages are multiplied by 100 for display, so "0.05" becomes "5".
                    // double.Parse uses the current culture and throws on text that is not a
                    // number.
                    item.DefaultValue = (double.Parse(param.param_value) * 100).ToString();
                }
                else
                {
                    item.DefaultValue = param.param_value;
                }

            }
            if (!string.IsNullOrEmpty(param.description))
            {
                item.Description = param.description;
            }
            if (!string.IsNullOrEmpty(param.low_value))
            {
                // Non-numeric bounds or scale text throws here, which aborts the whole load.
                item.LowValue = double.Parse(param.low_value);
            }
            if (!string.IsNullOrEmpty(param.top_value))
            {
                item.TopValue = double.Parse(param.top_value);
            }
            if (!string.IsNullOrEmpty(param.field_scale))
            {
                item.FieldScale = int.Parse(param.field_scale);
            }
            // A unit set here replaces the "%" marker set above; saving still scales percent
            // values by value_type.
            if (!string.IsNullOrEmpty(param.param_unit))
            {
                item.RightDisplayText = param.param_unit;
            }

            // The initial Value is the converted time for a TimeInput, "0" for an Input with an
            // empty default, and otherwise the default, which may be null.
            if (item.ControlDefine == StrategyMallControlDefine.TimeInput)
            {
                item.Value = AlgoUtil.ConvertDateTime(item.DefaultValue, item.Mask);
            }
            else if (item.ControlDefine == StrategyMallControlDefine.Input)
            {
                item.Value = string.IsNullOrEmpty(item.DefaultValue) ? "0" : item.DefaultValue;
            }
            else
            {
                item.Value = item.DefaultValue;
            }

            // value_limit is a comma-separated option list. Every option goes into
            // StrategyParamSelects, and only a MultiSelect also gets the option objects and its
            // preselected set.
            if (!string.IsNullOrEmpty(param.value_limit))
            {
                // A null param_value becomes an empty string so that Split does not throw.
                var checkedParamSelects = (param.param_value ?? string.Empty).Split(',');
                var values = param.value_limit.Split(',');
                item.StrategyParamSelects = new List<string>();
                item.MultiParamSelects = new ObservableCollection<MultiParamSelect>();
                item.MultiParamSelectsCheckedItems = new ObservableCollection<MultiParamSelect>();
                for (var i = 0; i < values.Length; i++)
                {
                    var value = values[i];
                    item.StrategyParamSelects.Add(value);

                    if (item.ControlDefine != StrategyMallControlDefine.MultiSelect) continue;
                    var multiParamSelect = new MultiParamSelect { SelectValue = value };
                    item.MultiParamSelects.Add(multiParamSelect);
                    // Matching uses exact text after splitting on commas. For example, value_limit
                    // "A,B,C" with param_value "A,C" builds three options, with A and C checked.
                    if (checkedParamSelects.Contains(value))
                    {
                        item.MultiParamSelectsCheckedItems.Add(multiParamSelect);
                    }
                }
            }

            return item;

        }

        private void ParseDataAndValidate()
        {
            // Entries are processed in query order, and each one updates its own matching item.
            foreach (var notebook in info)
            {
                ValidateParam(notebook);
            }
        }

        /// <summary>
        /// 校验编辑完的参数
        /// </summary>
        private void ValidateParam(StrategyMallNoteBook param)
        {
            // Items are matched by name. An entry with no match keeps its queried value, and when
            // names repeat, the first item wins.
            var paramItem = ParamsInfos.FirstOrDefault(p => p.ParamName == param.param_name);
            if (paramItem != null)
            {
                if (paramItem.ControlDefine == StrategyMallControlDefine.Checkbox)
                {
                    // The checkbox state decides the value, and the item's Value is ignored.
                    param.param_value = paramItem.IsChecked ? "Y" : "N";
                    return;
                }
                if (paramItem.ControlDefine == StrategyMallControlDefine.MultiSelect)
                {
                    // Value is written as it is, and MultiParamSelectsCheckedItems is not read
                    // here.
                    param.param_value = paramItem.Value;
                    return;
                }
                // This reverses the ×100 from loading, so "5" is saved as "0.05". An empty value
                // skips the division and is copied unchanged.
                if (param.value_type == "百分比" && !string.IsNullOrEmpty(paramItem.Value))
                {
                    param.param_value = (double.Parse(paramItem.Value) / 100).ToString();
                    return;
                }

                param.param_value = paramItem.Value;
            }
        }

        /// <summary>
        /// 初始化交易试算参数
        /// </summary>
        private bool InitTradeParams()
        {
            // Without trade data the method returns false and leaves both lists untouched.
            if (null == StrategyMallTradeInfo)
                return false;

            ParamsInfos.Clear();
            info.Clear();
            // The trade query takes both template ids plus the trade id and strategy id of the
            // selected trade.
            var result = QuantizationStatic.GetApi().StrategyMallTradeParamsQuery(QuantizationStatic.StrategyMallTemplateId, QuantizationStatic.StrategyTestTemplateId, StrategyMallTradeInfo.TradeId, StrategyMallTradeInfo.StrategyId, QuantizationStatic.SmartTestId);
            var isResponseOk = result.ErrorNo == 0;
            if (isResponseOk)
            {
                int index = 0;
                if (result.Result.sm_notebook_list != null)
                {
                    info.AddRange(result.Result.sm_notebook_list);
                    foreach (var notebook in info)
                    {
                        var param = AddStrategyMallParam(notebook);
                        param.Index = index++;
                        // Clearing EditorFlag on every item keeps trade parameters read-only, in
                        // line with IsEditMode being false.
                        param.EditorFlag = false;
                        ParamsInfos.Add(param);
                    }
                }
            }
            else
            {
                MessageBox.Error(result.ErrorInfo, "失败");
            }

            return isResponseOk;
           
        }

        #endregion
    }
}
