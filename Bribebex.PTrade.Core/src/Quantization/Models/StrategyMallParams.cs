using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    /// <summary>
    /// One option of a multi-select parameter; SelectValue is a plain property and raises no change
    /// notification.
    /// </summary>
    public class MultiParamSelect: TORREBEX.WPF.Core.ViewModelBase
    {
        public string SelectValue { get; set; }
    }
    /// <summary>
    /// Editable definition of one strategy parameter. Only Value, VisibleFlag, EditorFlag and
    /// IsChecked notify views; the other fields are plain properties, expected to be set once while
    /// the editor is built.
    /// </summary>
    public class StrategyMallParams : BindableBase
    {
        public StrategyMallParams()
        {
            // Parameters start visible and editable until the definition says otherwise.
            VisibleFlag = true;
            EditorFlag = true;
        }

        /// <summary>
        /// 顺序索引【用于非多参数参数的值输出，非从服务中请求获得】
        /// </summary>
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
                // ValueChanged is raised inside the change callback, so it fires only when
                // SetValue runs that callback, not on every assignment. It is internal, so only
                // this assembly can subscribe.
                SetValue(() => Value, value, () =>
                {
                    ValueChanged?.Invoke(this,EventArgs.Empty);
                });
            }
        }

        internal event EventHandler ValueChanged;

        /// <summary>
        /// 数值范围起始值
        /// </summary>
        public double LowValue { get; set; }

        /// <summary>
        /// 数值范围结束值
        /// </summary>
        public double TopValue { get; set; }

        /// <summary>
        /// 数值精度
        /// </summary>
        public int FieldScale { get; set; }

        /// <summary>
        /// 是否必填
        /// </summary>
        public bool MandatoryFlag { get; set; }

        /// <summary>
        /// DisplayFlag
        /// </summary>
        public bool VisibleFlag
        {
            get { return GetValue(() => VisibleFlag); }
            set { SetValue(() => VisibleFlag, value); }
        }

        /// <summary>
        /// EditFlag
        /// </summary>
        public bool EditorFlag
        {
            get { return GetValue(() => EditorFlag); }
            set { SetValue(() => EditorFlag, value); }
        }

        /// <summary>
        /// 选中标识
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 排序Order
        /// </summary>
        public double DisplayOrder { get; set; }

        /// <summary>
        /// 如百分比符号
        /// </summary>
        public string RightDisplayText { get; set; }

        /// <summary>
        /// 默认显示格式
        /// </summary>
        public string Mask { get; set; }

        /// <summary>
        /// 优化Mask  copy from Mask
        /// </summary>
        public string OptimizedMask { get; set; }

        /// <summary>
        /// 参数说明
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 页面构建元素类型
        /// </summary>
        public StrategyMallControlDefine ControlDefine { get; set; }


        /// <summary>
        /// 多参数之间选择关系  独立参数 & 或者 | 
        /// </summary>
        public List<string> StrategyParamSelects { get; set; }

        /// <summary>
        /// 多选可选数据
        /// </summary>
        public ObservableCollection<MultiParamSelect> MultiParamSelects { get; set; }

        /// <summary>
        /// 多选用户选中的的数据
        /// </summary>
        public ObservableCollection<MultiParamSelect> MultiParamSelectsCheckedItems { get; set; }


    }

}
