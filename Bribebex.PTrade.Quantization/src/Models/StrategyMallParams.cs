/*
 * Holds one strategy parameter's definition and its current value so a WPF view can bind to it
 * through BindableBase. Value, VisibleFlag, EditorFlag and IsChecked are stored through
 * GetValue/SetValue. The other properties are plain auto-properties whose setters bypass SetValue.
 * Setting Value also raises the internal ParamValueChanged event from the callback handed to
 * SetValue, so code in the same assembly can react to edits. Single-select options, multi-select
 * options and the checked multi-select items are kept in three separate collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class StrategyMallParams : BindableBase
    {
        /// <summary>
        /// New parameters start visible and editable, and IsChecked is left unset here.
        /// </summary>
        public StrategyMallParams()
        {
            this.VisibleFlag = true;
            this.EditorFlag = true;
        }


        public int Index { get; set; }
        /// <summary>
        /// 参数名称
        /// </summary>
        public string ParamName { get; set; }
        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 默认值
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string Value
        {
            get { return GetValue(() => Value); }
            set
            {
                // The third argument is a callback given to SetValue, and it raises
                // ParamValueChanged with this instance as sender and empty event arguments.
                SetValue(() => Value, value, () =>
                {
                    // Invoking the event with no subscribers would throw, so the call is skipped
                    // when no handler is attached.
                    if (ParamValueChanged != null)
                    {
                        ParamValueChanged(this, EventArgs.Empty);
                    }
                });
            }
        }


        /// <summary>
        /// 最小值
        /// </summary>
        public double LowValue { get; set; }

        /// <summary>
        /// 最大值
        /// </summary>
        public double TopValue { get; set; }

        /// <summary>
        /// 保留小数
        /// </summary>
        public int FieldScale { get; set; }


        /// <summary>
        /// 是否必填
        /// </summary>
        public bool MandatoryFlag { get; set; }

        /// <summary>
        /// 是否可见
        /// </summary>
        public bool VisibleFlag
        {
            get { return GetValue(() => VisibleFlag); }
            set
            {
                SetValue(() => VisibleFlag, value); 
            }
        }

        /// <summary>
        /// 是否可编辑
        /// </summary>
        public bool EditorFlag
        {
            get { return GetValue(() => EditorFlag); }
            set
            {
                SetValue(() => EditorFlag, value);
            }
        }

        /// <summary>
        /// 多选是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set
            {
                SetValue(() => IsChecked, value);
            }
        }


        /// <summary>
        /// 显示排序
        /// </summary>
        public double DisplayOrder { get; set; }

        /// <summary>
        /// 右边文本
        /// </summary>
        public string RightDisplayText { get; set; }

        public string Mask { get; set; }

        public string OptimizedMask { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 控件定义
        /// </summary>
        public StrategyMallControlDefine ControlDefine { get; set; }

        /// <summary>
        /// 下拉选择
        /// </summary>
        public List<string> StrategyParamSelects { get; set; }

        /// <summary>
        /// 多选下拉选择
        /// </summary>
        public ObservableCollection<MultiParamSelect> MultiParamSelects { get; set; }
        /// <summary>
        /// 多选下拉选择已选中
        /// </summary>
        public ObservableCollection<MultiParamSelect> MultiParamSelectsCheckedItems { get; set; }



        /// <summary>
        /// Being internal, only code in this assembly can subscribe, and the Value setter's
        /// callback is the only place that raises it.
        /// </summary>
        internal event EventHandler ParamValueChanged;

    }
}
